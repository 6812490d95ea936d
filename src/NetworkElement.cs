/*
 * Draws one network upgrade node and keeps it in step with the upgrade stored under id in the
 * player store, re-reading it every frame through UpdateElement. Hover and press nudge the content
 * down for a button feel, while an unlocked node stays put on hover and release. A press always
 * forwards the id to the wild UI manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NetworkElement : MonoBehaviour
{
    public Button button;

    public GameObject upgradeContent;

    public Sprite unlockedSprite;

    public Image image;
    public Image icon;

    public bool isUnlocked = false;

    public string id;

    public GameObject repeatableIcon;

    public TextMeshProUGUI costTMP;

    public GameObject checkIcon;

    public GameObject padlockIcon;

    public Material greyMaterial;

    public Image costArea;
    public Sprite costAreaNormal;
    public Sprite costAreaBought;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        UpdateElement();
    }

    /// <summary>
    /// Local offsets for the content: 2 units down when hovered and 4 when pressed, with zero as
    /// the resting place.
    /// </summary>
    private Vector2 hoverPosition = new Vector2(0, -2);
    private Vector2 pressedPosition = new Vector2(0, -4);

    public void OnHover()
    {
        if (isUnlocked)
        {
            return;
        }

        upgradeContent.transform.localPosition = hoverPosition;
    }

    public void OnPressed()
    {
        // An empty id is only logged; the click is still forwarded.
        if (id.Equals(""))
        {
            Debug.Log("Network Element Id not Set");
        }
        WildUIManager.Instance.OnElementClicked(id);
        upgradeContent.transform.localPosition = pressedPosition;
    }

    public void OnReleased()
    {
        if (isUnlocked)
        {
            return;
        }
        upgradeContent.transform.localPosition = Vector2.zero;
    }

    public void Unlock()
    {
        image.sprite = unlockedSprite;
        upgradeContent.transform.localPosition = Vector2.zero;
        isUnlocked = true;
        icon.material = greyMaterial;
        costArea.sprite = costAreaBought;
    }

    public void UpdateElement()
    {
        // While the upgrade is unlocked, Unlock runs again every frame, which also pulls the
        // content back to rest after a press.
        if (PlayerStore.Instance.networkUpgrade[id].IsUnlocked())
        {
            Unlock();

            checkIcon.SetActive(true);
            padlockIcon.SetActive(false);

            icon.material = greyMaterial;
            costArea.sprite = costAreaBought;
        }
        else
        {
            checkIcon.SetActive(false);
            padlockIcon.SetActive(false);
            icon.material = null;
            costArea.sprite = costAreaNormal;
        }
        
        if (PlayerStore.Instance.networkUpgrade[id].isRepeatable)
        {
            repeatableIcon.SetActive(true);
        }
        else
        {
            repeatableIcon.SetActive(false);
        }

        costTMP.text = PlayerStore.Instance.networkUpgrade[id].GetCost().ToString();
    }

    /// <summary>
    /// Sets the cost text as soon as the node is enabled, before the first Update runs.
    /// </summary>
    public void OnEnable()
    {
        costTMP.text = PlayerStore.Instance.networkUpgrade[id].GetCost().ToString();
    }
}
