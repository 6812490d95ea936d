/*
 * Lists the player store's requests in a grid, one prefab instance per request. OpenUI shows the
 * panel and calls OnChange, which destroys the existing entries and builds new ones from
 * PlayerStore.Instance.storeRequests.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PCUIManager : MonoBehaviour
{
    public GridLayoutGroup gridLayout;

    /// <summary>
    /// Created in Start, so OnChange must not run before Start has run.
    /// </summary>
    List<StoreRequestElement> storeRequestElements;
    public StorePC storePC;

    public GameObject prefab;

    public GameObject panel;

    public static PCUIManager Instance { get; private set; }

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
        storeRequestElements = new List<StoreRequestElement>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OpenUI() {
        panel.SetActive(true);
        EmporiumAudioPlayer.Instance.PlayMatched();
        OnChange();
    }

    public void HideUI() {
        panel.SetActive(false);
        EmporiumAudioPlayer.Instance.PlayUnMatched();
    }

    public void ToggleUI() {
        if (panel.activeSelf) {
            HideUI();
        }else {

            OpenUI();
        }
    }

    public void OnChange() {



        // Entries are rebuilt from scratch rather than matched to requests, so their order always
        // follows the request list.
        for (int i = storeRequestElements.Count - 1; i >= 0; i--) {
            Destroy(storeRequestElements[i].gameObject);
        }

        storeRequestElements.Clear();

        foreach (StoreRequest request in PlayerStore.Instance.storeRequests) {
            GameObject gameObject = Instantiate(prefab, gridLayout.transform);
            StoreRequestElement element = gameObject.GetComponent<StoreRequestElement>();

            element.Init(request);

            storeRequestElements.Add(element);
        }
    }


}
