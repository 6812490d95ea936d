/*
 * Shows the current store events on a newspaper panel, choosing one of four layouts by how many
 * events are visible. Opening through ToggleUI calls PopulateUI, which fetches the active events,
 * drops hidden ones and substitutes a single all-quiet event when none remain. SelectLayout then
 * hides every layout and activates the one that matches the count. ActivateLayout stores the
 * chosen layout's element list, and PopulateUI fills it slot by slot. The manager reaches itself
 * and is reached by others through a static Instance set in Awake.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewsUIManager : MonoBehaviour {


    public AudioSource audioSourcePickup;
    public AudioSource audioSourceDrop;
    // Start is called before the first frame update

    public GameObject uiGameObject;

    /// <summary>
    /// Holds every element across all layouts; only HideAllElement walks it, while populating uses
    /// the per-layout lists.
    /// </summary>
    public List<NewsUIElement> allElements;

    private GameObject activeLayout;
    private List<NewsUIElement> activeLayoutElements;

    public GameObject layout1;
    public GameObject layout2;
    public GameObject layout3;
    public GameObject layout4;

    public List<NewsUIElement> layout1Elements;
    public List<NewsUIElement> layout2Elements;
    public List<NewsUIElement> layout3Elements;
    public List<NewsUIElement> layout4Elements;



    public static NewsUIManager Instance { get; private set; }


    /// <summary>
    /// A second manager destroys only its own component, leaving the existing Instance in place.
    /// </summary>
    private void Awake() {
        if (Instance != null && Instance != this) {
            Destroy(this);
            return;
        }
        Instance = this;

    }
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    /// <summary>
    /// Opening always repopulates, so the paper shows the events as they are at the moment it
    /// opens.
    /// </summary>
    public void ToggleUI() {
        if (uiGameObject.activeSelf) {
            audioSourceDrop.Play();
            uiGameObject.SetActive(false);
        } else {
            audioSourcePickup.Play();
            uiGameObject.SetActive(true);
            PopulateUI();
        }
    }

    public void CloseUI() {
        if (uiGameObject.activeSelf) {
            uiGameObject.SetActive(false);
            audioSourceDrop.Play();
        }
    }


    /// <summary>
    /// Zero or one event uses layout1, two and three map to layouts 2 and 3, and four or more all
    /// share layout4.
    /// </summary>
    public void SelectLayout(List<StoreEvent> storeEvents) {
        HideAllLayouts();
        if (storeEvents.Count <= 1) {
            ActivateLayout(layout1, layout1Elements);
        } else if (storeEvents.Count == 2) {
            ActivateLayout(layout2, layout2Elements);
        } else if (storeEvents.Count == 3) {
            ActivateLayout(layout3, layout3Elements);
        } else {
            ActivateLayout(layout4, layout4Elements);
        }
    }

    public void HideAllElement() {
        foreach (NewsUIElement element in allElements) {
            element.gameObject.SetActive(false);
            element.ClearElement();
        }
    }

    public void PopulateUI() {
        var busyEvents = StoreStation.Instance.storeEventManager.GetActiveEvents();
        busyEvents.RemoveAll(e => e.isHiddenFromNewsPaper);


        // With nothing to show, an all-quiet event is activated through the event manager and
        // shown alone, so layout1 is chosen.
        if (busyEvents.Count == 0) {
            StoreEvent noEvents = EventListCosmetic.AllQuiet();
            StoreStation.Instance.storeEventManager.ActivateEvent(noEvents, false, true);
            busyEvents.Add(noEvents);
        }

        SelectLayout(busyEvents);

        if (activeLayoutElements == null) {
            return;
        }
        // Events beyond the layout's slots are not shown: six events on a layout with four
        // elements fill only the first four.
        var eventsAmount = Mathf.Min(busyEvents.Count, activeLayoutElements.Count);

        for (int i = 0; i < eventsAmount; i++) {
            activeLayoutElements[i].gameObject.SetActive(true);
            activeLayoutElements[i].PopulateUI(busyEvents[i]);
        }
    }



    /// <summary>
    /// Every element of the chosen layout is hidden and cleared first, so slots with no matching
    /// event stay empty instead of keeping an earlier event.
    /// </summary>
    private void ActivateLayout(GameObject layout, List<NewsUIElement> elements) {
        activeLayout = layout;
        activeLayoutElements = elements;
        layout.SetActive(true);
        foreach (NewsUIElement element in elements) {
            element.gameObject.SetActive(false);
            element.ClearElement();
        }
    }

    private void HideAllLayouts() {
        layout1.SetActive(false);
        layout2.SetActive(false);
        layout3.SetActive(false);
        layout4.SetActive(false);
    }
}
