using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;

public class MapUIManager : MonoBehaviour
{
  public static MapUIManager Instance { get; private set; }

  [Tooltip("UI3/Prefab/TransitSystem.prefab, from Build > Generate Transit UI Prefab.")]
  public GameObject transitPrefab;
  public GameObject mapPanel;
  public GameObject confirmationPanel;

  public const string PANEL_WINDOW_ID = "afterhour_location";

  // The location currently being visited (null while on the map). A return runs
  // Return() -> (pending y/n) -> ReturnNow() -> Leave() -> OnReturning(); Travel() is the outbound path.
  public AfterhourLocation Current { get; private set; }
  public bool IsOutside => Current != null;

  // Id of the last location visited tonight; cleared when the map opens.
  public string LastVisitedTonightId { get; private set; } = "";

  // Where the location panel sits on the meta canvas (anchored position of the window).
  [Tooltip("Where the location panel sits on the meta canvas (anchored position of the window).")]
  public Vector2 panelPosition = new Vector2(620f, 260f);

  // The vanilla scenes and panels (the location classes return these as their StageObject and PanelObject)
  [Header("The vanilla scenes and panels (the location classes return these as their StageObject and PanelObject)")]
  public GameObject commissaryScene;
  public GameObject upgradeStoreScene;
  public GameObject scavengingScene;
  public GameObject UICommissaryPanel;
  public GameObject UIUpgradeMerchantPanel;
  public GameObject UIScavengingPanel;
  public TextMeshProUGUI scavTimeRemainingTMP;
  public TextMeshProUGUI minorWoundChanceTMP;
  public TextMeshProUGUI majorWoundChanceTMP;

  private bool inTransit;

  public bool isOutside => Current != null;
  public bool IsInTransit => inTransit;

  void Awake()
  {
    // Only this component is destroyed, not its GameObject. The first instance stays the
    // singleton.
    if (Instance != null && Instance != this)
    {
      Destroy(this);
    }
    else
    {
      Instance = this;
    }
  }

  private void Update()
  {
    // Keeps the credit display in sync with the player's cash while it is shown.
    if (StoreUIManager.Instance.storeCreditDisplay.creditDisplayText.IsActive())
    {
      StoreUIManager.Instance.storeCreditDisplay.creditDisplayText.text =
        PlayerStore.Instance.GetCash().ToString() + GeneralHelper.CreditIcon();
    }

    if (Current != null)
    {
      // Catching here keeps a faulty location from throwing out of Update. It is logged on every
      // frame it fails.
      try { Current.Tick(); }
      catch (Exception e) { Debug.LogError($"[MapUIManager] '{Current.Id}' Tick threw: {e}"); }
    }
  }

  public void OpenUI()
  {
    AudioManager.Instance.Play2("close_door");

    StoreUIManager.Instance.StartBlackscreenSequence(true, delegate ()
    {
      LastVisitedTonightId = "";
      TransitUI.Open(transitPrefab);
      // The transit panel becomes the map panel; TransitUI.Close hides it.
      if (TransitUI.Root != null)
      {
        mapPanel = TransitUI.Root;
      }
      EmporiumEntry.Instance.OnLeaveStore();
      StoreShutterButton.Instance.ForceImmediateClose();
    });
  }

  // restoreStoreUI is false when leaving the store directly for an afterhour.
  public void CloseUI(bool restoreStoreUI = true)
  {
    TransitUI.Close();
    // When mapPanel is the transit root, TransitUI.Close has already hidden it.
    if (mapPanel != null && mapPanel != TransitUI.Root)
    {
      mapPanel.SetActive(false);
    }

    // Just arrived back at the store
    EmporiumEntry.Instance.OnArriveStore(true);

    // This is called when the player returns to the store or presses "Close" on the UI.
    if (restoreStoreUI)
    {
      EmporiumEntry.Instance.RestoreStoreUIAfterReturn();
    }
  }

  // Closes the map and opens the end-of-day screen.
  public void Sleep()
  {
    // The store UI is restored before the end-of-day screen opens.
    CloseUI(true);
    PaperUIManager.Instance.CloseAllPaperUIForSleep();
    EndOfDayUIManager.Instance.OpenUI();
    if (TutorialUIManager.Instance != null)
    {
      TutorialUIManager.Instance.OnSleep();
    }
  }

  public void OpenGoOutsideConfirm()
  {
    confirmationPanel.SetActive(true);
  }

  // Hides the confirmation panel and hands over to the afterhour response.
  public void OnGoOutsideConfirm()
  {
    confirmationPanel.SetActive(false);
    StoreResponse.ShowAfterhourResponse();
  }

  public bool IsShowingGoOutsideConfirm()
  {
    return EmporiumEntry.Instance.backInvinvElement.childItems.Count > 0;
  }

  // True if the panel belongs to the map or to the current location's panel.
  public bool IsAfterhourPanel(GameObject panel)
  {
    if (panel == null)
    {
      return false;
    }
    if (mapPanel != null && panel.transform.IsChildOf(mapPanel.transform))
    {
      return true;
    }
    if (locationPanel != null && locationPanel.IsAlive &&
        panel.transform.IsChildOf(locationPanel.root.transform))
    {
      return true;
    }
    if (activePanelObject != null && panel.transform.IsChildOf(activePanelObject.transform))
    {
      return true;
    }
    return false;
  }

  // ---------- entry and exit ----------

  // Goes to a location behind a blackscreen: hands over from the store, shows the
  // location's stage and panel and records the visit.
  public void Travel(AfterhourLocation location)
  {
    // Both guards drop the call without feedback. inTransit stays true from the line below until
    // OnGoingOutside clears it inside the fade, so a second click during the blackscreen is
    // ignored.
    if (location == null || inTransit)
    {
      return;
    }
    if (!location.IsAvailable())
    {
      return;
    }
    // Set before the fade starts. OnGoingOutside clears it once the handoff runs, not when the
    // fade ends.
    inTransit = true;

    StoreUIManager.Instance.StartBlackscreenSequence(true, delegate ()
    {
      ModHook.FireOnAfterhourArriveEarly(location.Id);

      OnGoingOutside(location);

      // Current is set only after OnGoingOutside has run, so IsOutside is still false while the
      // store hands over.
      Current = location;
      LastVisitedTonightId = location.Id;

      ShowStage(location);
      try { location.Arrive(); }
      catch (Exception e) { Debug.LogError($"[MapUIManager] '{location.Id}' Arrive threw: {e}"); }
      OpenLocationPanel(location);

      // The visit is counted after Arrive and the panel have been set up. A throwing Arrive is
      // only logged and still counts as a visit.
      AfterhourLocationState persisted = PlayerStore.Instance.GetAfterhourState(location.Id);
      persisted.visits++;
      persisted.lastVisitDay = StoreStation.Instance.dayCounter;

      // Runs after the backpack may have been moved into the afterhour bag.
      EmporiumEntry.Instance.Validate(true);

      if (!string.IsNullOrEmpty(location.AmbienceId))
      {
        StoreSoundPlayer.Instance.PlayAmbient(location.AmbienceId);
      }

      ModHook.FireOnAfterhourArriveLate(location.Id);
    }, delegate ()
    {
      // This is the second callback given to the blackscreen sequence; it only posts a notice.
      if (StoreClientData.IsButcherHunting())
      {
        StoreUIManager.Instance.Notify(
          LocHelper.GetLocalizedMechanic("mech_afterhour_butcher_watching"), "default");
      }
    });
  }

  // ---------- return ----------

  // Leaves the current location, asking first when items are still on the ground.
  public void Return()
  {
    if (Current == null)
    {
      return;
    }

    // The location's own leave warning, when it has one, replaces the generic
    // "items on ground" text (still OK/Cancel either way).
    if (EmporiumEntry.Instance.afterhourInventory.childItems.Count > 0)
    {
      string warning = null;
      // A throwing GetLeaveWarning leaves warning null, so CheckItemLeftOnGround falls back to the
      // generic text.
      try { warning = Current.GetLeaveWarning(); }
      catch (Exception e) { Debug.LogError($"[MapUIManager] '{Current.Id}' GetLeaveWarning threw: {e}"); }
      // ReturnNow runs only on OK. Cancel closes the prompt and keeps the player at the location.
      CheckItemLeftOnGround(ReturnNow, warning);
      return;
    }

    ReturnNow();
  }

  public void ReturnNow()
  {
    // Public, so it can be called directly without the leave warning. The inTransit check stops a
    // second return during the fade.
    if (Current == null || inTransit)
    {
      return;
    }
    inTransit = true;

    // Captured because OnReturning clears Current before the late hook runs.
    AfterhourLocation location = Current;
    StoreUIManager.Instance.StartBlackscreenSequence(true, delegate ()
    {
      ModHook.FireOnAfterhourLeaveEarly(location.Id);

      // Teardown order is panel, then the location's Leave, then the stage, then the store
      // handoff.
      CloseLocationPanel();
      try { location.Leave(); }
      catch (Exception e) { Debug.LogError($"[MapUIManager] '{location.Id}' Leave threw: {e}"); }
      HideStage();

      OnReturning();
      ModHook.FireOnAfterhourLeaveLate(location.Id);
    });
  }

  // ---------- vanilla handoff, in and out ----------

  // Leaves the store: closes its panels, moves the backpack into the afterhour bag
  // when the location uses it, and records the outing.
  private void OnGoingOutside(AfterhourLocation location)
  {
    // First steps toward leaving this shop
    CloseUI(false);
    PaperUIManager.Instance.CloseAllPaperUI();
    EmporiumEntry.Instance.CloseItemWindowUIWindow();

    EmporiumEntry.Instance.OnLeaveStore();

    // The outbound trip clears inTransit here, before Arrive runs; the return trip clears it in
    // OnReturning.
    inTransit = false;

    // Recorded at departure so OnReturning undoes exactly what was done here, whatever
    // UsesAfterhourBag reports later.
    bagShown = location.UsesAfterhourBag;
    if (bagShown)
    {
      EmporiumEntry.Instance.ShowAfterhourInv();
      EmporiumEntry.Instance.TransferBackpackToInv();
    }

    PlayerStore.Instance.healthData.wentToAfterhoursLastNight = true;
    PlayerStore.Instance.lastAfterhourOutingDay = StoreStation.Instance.dayCounter;

    // This makes the shutter immediately closed.
    StoreShutterButton.Instance.blockerGameObject.transform.parent.gameObject.SetActive(false);
  }

  private bool bagShown;

  // Comes back to the store: hands the afterhour bag back when it was used and
  // restores the store's UI and ambience.
  private void OnReturning()
  {
    AfterhourLocation wasLocation = Current;       // needed after the property clears
    // Clear state that may have been left over from the Afterhour:
    Current = null;
    EmporiumEntry.Instance.OnArriveStore(false);

    // Bye
    PaperUIManager.Instance.CloseAllPaperUI();
    EmporiumEntry.Instance.CloseItemWindowUIWindow();
    AudioManager.Instance.Play2("close_door");

    inTransit = false;
    if (bagShown)
    {
      EmporiumEntry.Instance.HideAfterhourInv();
      // With no remembered location, dumped waste is not counted.
      EmporiumEntry.Instance.TransferAfterhourToInv(wasLocation != null && wasLocation.CountsDumpedWaste);
    }
    // Reset so the next trip starts without a bag.
    bagShown = false;

    // This makes the shutter be opened again
    StoreShutterButton.Instance.blockerGameObject.transform.parent.gameObject.SetActive(true);
    StoreSoundPlayer.Instance.PlayStoreAmbient();

    // Back inside your store! Refresh the UI.
    EmporiumEntry.Instance.RestoreStoreUIAfterReturn();
    if (TutorialUIManager.Instance != null) { TutorialUIManager.Instance.OnReturnFromAfterhours(); }
  }

  // ---------- presentation ----------

  private SpriteRenderer stage;
  private GameObject activeStageObject;

  private void ShowStage(AfterhourLocation location)
  {
    // Clears the previous location's stage first, so only one backdrop is ever active.
    HideStage();

    // A location's own stage object wins over the background sprite.
    var stageObject = location.StageObject;
    if (stageObject != null)
    {
      activeStageObject = stageObject;
      stageObject.SetActive(true);
      return;
    }

    // The sprite renderer is created once and reused for every later location.
    if (stage == null)
    {
      var go = new GameObject("AfterhourStage");
      go.transform.position = Vector3.zero;
      stage = go.AddComponent<SpriteRenderer>();
    }
    // Missing art just means no backdrop.
    stage.sprite = ResolveBackground(location.BackgroundKey);
    stage.sortingOrder = location.BackgroundSortingOrder;
    // The backdrop object is active only while it has a sprite.
    stage.gameObject.SetActive(stage.sprite != null);
    if (stage.sprite == null)
    {
      Debug.LogWarning($"[MapUIManager] No background sprite for '{location.BackgroundKey}' (location '{location.Id}')");
    }
  }

  private void HideStage()
  {
    if (activeStageObject != null)
    {
      activeStageObject.SetActive(false);
    }
    activeStageObject = null;
    if (stage != null) { stage.gameObject.SetActive(false); }
  }

  // The background sprite comes from the custom UI manager; no key or no manager means no backdrop.
  private Sprite ResolveBackground(string key)
  {
    if (string.IsNullOrEmpty(key))
    {
      return null;
    }
    if (CustomUIManager.Instance != null)
    {
      return CustomUIManager.Instance.GetSprite(key);
    }
    return null;
  }

  // ---------- the location's themed simple window ----------

  private CustomUIWindow locationPanel;
  private GameObject activePanelObject;

  private void OpenLocationPanel(AfterhourLocation location)
  {
    // Closes any previous window or panel object, so at most one location panel exists.
    CloseLocationPanel();
    // A location's own panel wins over the builder.
    var panelObject = location.PanelObject;
    if (panelObject != null)
    {
      activePanelObject = panelObject;
      panelObject.SetActive(true);
      return;
    }

    // Without the manager no window is built, so there is no generated return button either.
    if (CustomUIManager.Instance == null) { return; }   // no window to build

    string title;
    try { title = location.GetPanelTitle(); }
    catch (Exception e)
    {
      Debug.LogError($"[MapUIManager] '{location.Id}' GetPanelTitle threw: {e}");
      // A failing title falls back to the location id.
      title = location.Id;
    }

    var utility = CustomUIManager.Instance.CreateWindow(PANEL_WINDOW_ID, title);
    try { location.BuildPanel(utility); }
    catch (Exception e) { Debug.LogError($"[MapUIManager] '{location.Id}' BuildPanel threw: {e}"); }

    // The return button is added after the guarded BuildPanel, so a throwing build still leaves a
    // way back.
    utility.AddSpace(8f);
    // Goes through Return, not ReturnNow, so the items-left-behind prompt still applies.
    utility.AddButton(LocHelper.GetLocalizedUI("afterhour_return_action"), Return);

    utility.SetPosition(panelPosition);
    // The shown window is kept for IsAfterhourPanel and CloseLocationPanel.
    locationPanel = utility.Show();
  }

  private void CloseLocationPanel()
  {
    if (activePanelObject != null)
    {
      activePanelObject.SetActive(false);
    }
    activePanelObject = null;
    // The window may already have been closed elsewhere, so IsAlive is checked before closing it.
    if (locationPanel != null && locationPanel.IsAlive) { locationPanel.Close(); }
    locationPanel = null;
  }

  // ---------- vanilla controller surface ----------

  // Entry points for the vanilla scene buttons; leaving any location goes through Return().
  public void LeaveCommissary()
  {
    Return();
  }

  public void LeaveUpgradeMerchant()
  {
    Return();
  }

  public void LeaveScavenging()
  {
    Return();
  }

  public void CommissaryTradeButton()
  {
    CommissaryUIManager.Instance.OpenUI();
  }

  public void ScavengeButtonClick()
  {
    ScavHelper.ScavengeDumpingGrounds();
    UpdateScavUI();
  }

  // Refreshes the attempts and wound-chance readouts on the scavenging panel.
  public void UpdateScavUI()
  {
    if (scavTimeRemainingTMP == null) { return; }

    string attempts = PlayerStore.Instance.healthData.isWoundedFresh
      ? LocHelper.GetLocalizedMechanic("afterhour_attempts_wounded")
      : LocHelper.GetLocalizedMechanic("afterhour_attempts_remaining", ScavHelper.GetScavTimeLeft());
    // Chances are shown with two decimals, e.g. 0.1234 becomes "0.12".
    string minorWound = LocHelper.GetLocalizedMechanic("afterhour_minor_wound_chance", ScavHelper.GetMinorWoundChance().ToString("F2"));
    string majorWound = LocHelper.GetLocalizedMechanic("afterhour_major_wound_chance", ScavHelper.GetMajorWoundChance().ToString("F2"));

    if (scavTimeRemainingTMP.text != attempts) { scavTimeRemainingTMP.text = attempts; }
    if (minorWoundChanceTMP.text != minorWound) { minorWoundChanceTMP.text = minorWound; }
    if (majorWoundChanceTMP.text != majorWound) { majorWoundChanceTMP.text = majorWound; }
  }

  public void ActivateClientOutsideStore()
  {
    PlayerStore.Instance.currentClientInstance = StoreClientInstance.CreateClientInstance(StoreClientList.CreateInventor());
    StoreClientMono.Instance.image.sprite = SpriteDict.Instance.ShowClientSprite(PlayerStore.Instance.currentClientInstance.GetClientBlueprint().GetSprite());
    StoreUIManager.Instance.HideClient();
    PlayerStore.Instance.isClientArrived = true;
  }

  public void DeactivateClientOutsideStore()
  {
    PlayerStore.Instance.currentClientInstance = null;
    NegociationUIManager.Instance.currentNegociatedItem = null;
    PlayerStore.Instance.isClientArrived = false;
    StoreUIManager.Instance.ResetClientPosition();
  }

  public void TransferBackInvToCounter()
  {
    foreach (GameItem item in EmporiumEntry.Instance.backInvinvElement.childItems)
    {
      EmporiumEntry.Instance.backInvinvElement.Expel(item);
      EmporiumEntry.Instance.backInvinvElementCounter.UncheckedAccept(item);
    }
  }

  public void TransferCounterToBackInv()
  {
    foreach (GameItem item in EmporiumEntry.Instance.backInvinvElementCounter.childItems)
    {
      EmporiumEntry.Instance.backInvinvElementCounter.Expel(item);
      EmporiumEntry.Instance.backInvinvElement.UncheckedAccept(item);
    }
  }

  // Callers may supply their own body text (Return() passes the location's leave
  // warning); the entry points leave it unset for the generic alert.
  public bool CheckItemLeftOnGround(Action action = null, string bodyText = null)
  {
    if (EmporiumEntry.Instance.afterhourInventory.childItems.Count > 0)
    {
      // Only a null bodyText falls back to the generic warning.
      string body = bodyText ?? LocHelper.GetLocalizedMechanic("afterhour_items_lost_warning");
      string yesText = LocHelper.GetLocalizedMechanic("afterhour_confirm_leave");
      string noText = LocHelper.GetLocalizedMechanic("afterhour_confirm_cancel");
      // OK closes the prompt first, then runs the action, if there is one.
      GenericConfirmationUIManager.Instance.OpenPanel(body, yesText, noText,
        delegate () { GenericConfirmationUIManager.Instance.ClosePanel(); if (action != null) { action(); } },
        () => GenericConfirmationUIManager.Instance.ClosePanel());
      // True means the prompt is showing and the action is deferred to OK. False means no items,
      // no prompt, and the action is not run at all.
      return true;
    }

    return false;
  }

  // Moves the cash readout for the Dr. Jackson location, and back to its default.
  public void SetCreditDisplayPositionToDrJackson()
  {
    StoreUIManager.Instance.storeCreditDisplay.creditDisplayText.rectTransform.anchoredPosition = new Vector2(-525.9f, 215.9f);

    ColorUtility.TryParseHtmlString("#CC7755", out Color lilac);
    StoreUIManager.Instance.storeCreditDisplay.creditDisplayText.color = lilac;
  }

  public void ResetCreditDisplayPosition()
  {
    StoreUIManager.Instance.storeCreditDisplay.creditDisplayText.rectTransform.anchoredPosition = StoreUIManager.Instance.storeCreditDisplay.DefaultAnchoredPosition;
    StoreUIManager.Instance.storeCreditDisplay.creditDisplayText.color = StoreUIManager.Instance.storeCreditDisplay.DefaultColor;
  }
}
