/*
 * Shows notes for the item currently being negotiated: its name, its type icons and one clickable
 * entry per discovered feature. Callers request a refresh with UpdateUI, which only sets a flag.
 * LateUpdate performs the rebuild while the panel is visible, and Toggle and OpenUI flush a
 * pending request when the panel is shown. UpdateNow either clears the panel or rebuilds the
 * feature list from the prefab after destroying the previous entries.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class NotebookUIManager : MonoBehaviour
{
    public AudioSource audioSourcePickup;
    public AudioSource audioSourceDrop;
    public AudioSource audioSourceWriting;

    public GameObject panelObject;

    public TextMeshProUGUI itemName;

    public GameObject layoutGroup;
    public NotebookElement notebookElementPrefab;

    public GameObject contrabandType;
    public GameObject medicalType;
    public GameObject houseHoldType;
    public GameObject foodType;
    public GameObject materialType;
    public GameObject weaponType;
    public GameObject waterType;


    /// <summary>
    /// Set by UpdateUI and cleared at the start of UpdateNow, so several requests in one frame
    /// cause a single rebuild.
    /// </summary>
    private bool updateQueued;

    public static NotebookUIManager Instance { get; private set; }
    private void Awake() {
        if (Instance != null && Instance != this) {
            Destroy(this);
            return;
        }
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public void UpdateUI() {
        updateQueued = true;
    }

    /// <summary>
    /// LateUpdate runs after every Update call, so changes made during the frame are included;
    /// while the panel is hidden the request stays pending.
    /// </summary>
    void LateUpdate() {
        if (updateQueued && panelObject != null && panelObject.activeInHierarchy) {
            UpdateNow();
        }
    }

    /// <summary>
    /// Used when the panel opens, so a refresh requested while it was hidden happens at once
    /// instead of waiting for LateUpdate.
    /// </summary>
    private void FlushQueuedUpdate() {
        if (!updateQueued) {
            return;
        }
        UpdateNow();
    }

    private void UpdateNow() {
        updateQueued = false;

        var heldItem = PlayerStore.Instance != null ? PlayerStore.Instance.currentNegociatedItem : null;


        // The panel is cleared when the back inventory holds no items or when no item is being
        // negotiated; either condition alone is enough.
        if (EmporiumEntry.Instance.backInvinvElement.childItems.Count == 0 || heldItem == null) {
            ClearUI();
            return;
        }
        var gameItem = heldItem;

        itemName.text = gameItem.GetDisplayName(false);
        HandleType(gameItem);
        // Unity's Destroy takes effect at the end of the frame, so the old entries still exist
        // while the new ones are added.
        DestroyLayoutGroup();

        // PopulateUI

        foreach (ItemFeature itemFeature in gameItem.itemFeatures) {
            // Undiscovered features get no entry, so the list grows as features are discovered and
            // UpdateUI is called again.
            if (!itemFeature.IsFeatureDiscovered()) {
                continue;
            }
            // Each entry keeps a reference to its feature, which NotebookElement uses when the
            // entry is clicked.
            NotebookElement notebookElement = Instantiate<NotebookElement>(notebookElementPrefab, layoutGroup.transform);
            notebookElement.tmp.text = itemFeature.GetActualDisplay();
            notebookElement.itemFeature = itemFeature;
        }
    }






    public void DestroyLayoutGroup() {
        for (int i = layoutGroup.transform.childCount - 1; i >= 0; i--) {
            Destroy(layoutGroup.transform.GetChild(i).gameObject);
        }
    }

    public void ClearUI() {
        DestroyLayoutGroup();
        itemName.text = "";
        ClearType();
    }


    public void Toggle() {
        panelObject.SetActive(!panelObject.activeSelf);
        if (panelObject.activeSelf) {
            FlushQueuedUpdate();
            audioSourcePickup.Play();
        } else {
            audioSourceDrop.Play();
        }
    }

    public void CloseUI() {
        if (panelObject.activeSelf) {
            panelObject.SetActive(false);
            audioSourceDrop.Play();
        }
    }

    public void OpenUI() {
        panelObject.SetActive(true);
        FlushQueuedUpdate();
    }



    public void OnFeatureDiscovered() {
        audioSourceWriting.Play();
    }

    public void ClearType() {
        contrabandType.SetActive(false);
        medicalType.SetActive(false);
        houseHoldType.SetActive(false);
        foodType.SetActive(false);
        materialType.SetActive(false);
        weaponType.SetActive(false);
        waterType.SetActive(false);

    }

    /// <summary>
    /// Each type check is independent, so an item whose type matches several keys shows several
    /// icons; ClearType first removes the icons of the previous item.
    /// </summary>
    public void HandleType(GameItem gameItem) {
        ClearType();
        if (gameItem.GetGameItemType().Contains("CONTRABAND")) {
            contrabandType.SetActive(true);
        }
        if (gameItem.GetGameItemType().Contains("MEDICAL")) {
            medicalType.SetActive(true);
        }
        if (gameItem.GetGameItemType().Contains("HOUSEHOLD_GOOD")) {
            houseHoldType.SetActive(true);
        }
        if (gameItem.GetGameItemType().Contains("FOOD")) {
            foodType.SetActive(true);
        }
        if (gameItem.GetGameItemType().Contains("MATERIAL")) {
            materialType.SetActive(true);
        }
        if (gameItem.GetGameItemType().Contains("WEAPON")) {
            weaponType.SetActive(true);
        }
        if (gameItem.GetGameItemType().Contains("WATER")) {
            waterType.SetActive(true);
        }

    }
}
