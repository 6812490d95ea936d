/*
 * Drives the early-days tutorial as a state machine held in tutorialStage. Each public event
 * method acts only when the stage matches: it hides the current hint object, shows the next one
 * and advances the stage. The main chain runs 110, then 0 through 18, with a buy and sell detour
 * through 49 to 58, a separate wholesale step at 201, and 999 once the chain is finished. The
 * display case, bargain, nightly service, sort and dialog-advance hints use their own flags
 * instead of the stage. Some hints are reparented onto generated tablets, so closing them needs
 * extra care.
 */
using QFSW.QC;
using UnityEngine;
using UnityEngine.UI;

public class TutorialUIManager : MonoBehaviour {
	private bool closeShutterHintPlayed;
	private bool nightlyServicePlayed;
	/// <summary>
	/// Set when the shutter opens on day two (stage 13) and used up by the next NoMoreCustomer,
	/// which then starts the evening hints.
	/// </summary>
	private bool isSecondDay;
	/// <summary>
	/// Counts OnSleep calls while the tutorial is on: the first sleep starts day two, and any later
	/// one ends the chain at 999.
	/// </summary>
	private int sleepCount;
	/// <summary>
	/// OnSleep turns the tutorial off for good only once this day-six hint has played.
	/// </summary>
	private bool displayCaseTutorialPlayed;
	/// <summary>
	/// -1 is the state before TutorialStart; no stage comparison below matches it, but handlers
	/// that assign the stage outright still act.
	/// </summary>
	private int tutorialStage = -1;
	public bool isIntroBrowsingUpgrade;
	private bool advanceDialogHintArmed;
	/// <summary>
	/// Marks the sort hint as pending so CloseAllTutorial can turn it back on; only sorting or
	/// sleeping clears it.
	/// </summary>
	private bool sortMenuHintActive;

	public GameObject tutorialOpenShutterDoor;
	public GameObject tutorial2;
	public GameObject tutorial21;
	public GameObject tutorial3;
	public GameObject tutorialCloseShutterDoor;
	public GameObject tutorialDoubleClick;
	public GameObject tutorialDrag;
	public GameObject tutorialQuickTransfer;
	public GameObject tutorialRecorder;
	public GameObject tutorialDossier;
	public GameObject tutorialBuyDrag;
	public GameObject tutorialBuyTablet;
	public GameObject tutorialSellDrag;
	public GameObject tutorialSleep;
	public GameObject tutorialTransferButton;
	public GameObject tutorialBarter;
	public GameObject tutorialNightlyService;
	public GameObject tutorialAfterhoursActivity;
	public GameObject tutorialDisplayCase;
	public GameObject tutorialClienteleUI;
	public GameObject tutorialBargain;
	public GameObject tutorialBargain2;
	public GameObject tutorialReputation;
	public GameObject tutorialAdvanceDialog;
	public GameObject tutorialMultiSelect;
	public GameObject tutorialSortMenu;

	/// <summary>
	/// These initialisers can read the static defaults declared below, because static fields are
	/// set before any instance exists.
	/// </summary>
	[Header("Tablet hint placement (on the generated tablets)")]
	public TabletHintPlacement bargainHintPlacement = DEFAULT_BARGAIN_HINT;
	public TabletHintPlacement bargain2HintPlacement = DEFAULT_BARGAIN2_HINT;
	public TabletHintPlacement nightlyServiceHintPlacement = DEFAULT_NIGHTLY_HINT;

	/// <summary>
	/// Anchor (1,1) is the tablet's top-right corner and pivot (1,0) is the hint's bottom-right, so
	/// offset (150,-150) puts that hint corner 150 right of and 150 below the tablet corner.
	/// </summary>
	public static readonly TabletHintPlacement DEFAULT_BARGAIN_HINT = new TabletHintPlacement(
			new Vector2(1f, 1f), new Vector2(1f, 0f), new Vector2(150f, -150f));

	public static readonly TabletHintPlacement DEFAULT_BARGAIN2_HINT = new TabletHintPlacement(
			new Vector2(0f, 1f), new Vector2(1f, 0f), new Vector2(1150f, 0f));

	public static readonly TabletHintPlacement DEFAULT_NIGHTLY_HINT = new TabletHintPlacement(
			new Vector2(0.5f, 1f), new Vector2(0f, 0f), new Vector2(-250f, -175f));

	/// <summary>
	/// Value type: assigning a default copies it, so inspector edits never change the static
	/// defaults.
	/// </summary>
	[System.Serializable]
	public struct TabletHintPlacement {
		public Vector2 anchor;
		public Vector2 pivot;
		public Vector2 offset;

		public TabletHintPlacement(Vector2 anchor, Vector2 pivot, Vector2 offset) {
			this.anchor = anchor;
			this.pivot = pivot;
			this.offset = offset;
		}
	}

	public static TutorialUIManager Instance { get; private set; }

	/// <summary>
	/// Keeps the first instance; a later duplicate destroys only its component, not its GameObject.
	/// </summary>
	private void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(this);
		} else {
			Instance = this;
		}
	}

	/// <summary>
	/// Reached from the component's inspector context menu, to undo hand-tuned placements.
	/// </summary>
	[ContextMenu("Reset tablet hint placements")]
	private void ResetTabletHintPlacements() {
		bargainHintPlacement = DEFAULT_BARGAIN_HINT;
		bargain2HintPlacement = DEFAULT_BARGAIN2_HINT;
		nightlyServiceHintPlacement = DEFAULT_NIGHTLY_HINT;
	}

	public void Start() {
	}

	public void TutorialStart() {
		// Stage 999 means the chain already ended, so starting again only hides every hint.
		if (!PlayerStore.Instance.tutorialEnable || tutorialStage == 999)
		{
			CloseAllTutorial();
			return;
		}

		// Waits at 110 until the control hint overlay is closed; OnHintClosed then shows the first
		// shutter hint at stage 0.
		tutorialStage = 110;
		StoreUIManager.Instance.ToggleControlHintOverlay();
	}

	public void ShutterClicked() {
		if (!PlayerStore.Instance.tutorialEnable) {
			return;
		}

		// The first opening of the shutter shows tutorial2, which waits for BellRing.
		if (tutorialStage == 0) {
			tutorialOpenShutterDoor.SetActive(false);
			tutorial2.SetActive(true);
			tutorialStage++;
			return;
		}

		// Closing the shutter on day one leads to the sleep hint at stage 12.
		if (tutorialStage == 11) {
			tutorialCloseShutterDoor.SetActive(false);
			tutorialStage++;
			tutorialSleep.SetActive(true);
			return;
		}

		// Stage 13 comes from the first OnSleep; the flag set here lets the next NoMoreCustomer
		// start the day-two evening.
		if (tutorialStage == 13) {
			tutorialOpenShutterDoor.SetActive(false);
			isSecondDay = true;
			tutorialStage = 14;
			return;
		}

		// Closing on day two shows the after-hours hint and waits at 16 for OnStoreDoorClicked.
		if (tutorialStage == 15) {
			tutorialCloseShutterDoor.SetActive(false);
			
			tutorialAfterhoursActivity.SetActive(true);
			tutorialStage = 16;
		}
	}

	public void OnHintClosed() {
		if (tutorialStage == 110) {
			tutorialOpenShutterDoor.SetActive(true);
			tutorialStage = 0;
		}
	}

	/// <summary>
	/// Each ring ends the bell prompt: stage 1 goes to 2, 9 goes to 49 (buy customer), 53 goes to
	/// 54 (sell customer), and 58 goes back to 10.
	/// </summary>
	public void BellRing() {
		if (tutorialStage == 1) {
			tutorial2.SetActive(false);
			tutorialStage++;
			return;
		}

		if (tutorialStage == 9) {
			tutorial2.SetActive(false);
			tutorialStage = 49;
			return;
		}

		if(tutorialStage == 53) {
			tutorial2.SetActive(false);
			tutorialStage = 54;
			return;
		}

		if(tutorialStage == 58) {
			tutorial2.SetActive(false);
			tutorialStage = 10;
			return;
		}
	}

	public void BuyCustomerArrived() {
		// The stage is assigned outright, so the check below always passes and both hints appear
		// whatever stage came before.
		tutorialStage = 49;
		CloseAllTutorial();
		if (tutorialStage == 49) {
			tutorialMultiSelect.SetActive(true);
			tutorialBuyDrag.SetActive(true);
			tutorialStage = 50;
		}
	}

	public void BuyItemDrag() {
		// One drag handler serves the buy step (50) and the sell step (55); the stages differ, so
		// at most one branch runs.
		if (tutorialStage == 50) {
			tutorialBuyDrag.SetActive(false);
			tutorialStage = 52;
		}

		if (tutorialStage == 55) {
			tutorialSellDrag.SetActive(false);
			tutorialStage = 57;
		}
	}

	public void BuyTabletOpened() {
		// Opening the tablet completes the same step a drag does, moving 51 to 52 or 56 to 57.
		if (tutorialStage == 51) {
			tutorialBuyTablet.SetActive(false);
			tutorialStage = 52;
		}

		if (tutorialStage == 56) {
			tutorialBuyTablet.SetActive(false);
			tutorialStage = 57;
		}
	}

	public void BuyDealed() {
		// After the first purchase the bell prompt returns at 53 and, unless the sort menu is
		// disabled in options, the sort hint becomes pending.
		if (tutorialStage == 52) {
			tutorialStage = 53;
			tutorial2.SetActive(true);
			if (!EmporiumOption.SortMenuDisabled) {
				sortMenuHintActive = true;
				if (tutorialSortMenu != null) {
					tutorialSortMenu.SetActive(true);
				}
			}
		}

		if (tutorialStage == 57) {
			tutorialStage = 58;
			tutorial2.SetActive(true);
		}
	}

	public void OnSellArrived() {
		// As in BuyCustomerArrived, the stage is assigned outright, so the sell-drag hint always
		// shows and the stage ends at 55.
		tutorialStage = 54;
		if (tutorialStage == 54) {
			tutorialSellDrag.SetActive(true);
			tutorialStage = 55;
		}
	}

	public void InteractHint() {
		if (tutorialStage == 4) {
			tutorial3.SetActive(true);
			tutorial21.SetActive(true);
			tutorialStage++;
		}
	}

	public void OnPageRead() {
		if (tutorialStage == 5) {
			tutorial3.SetActive(false);
			tutorial21.SetActive(false);
			tutorialDoubleClick.SetActive(true);
			tutorialStage++;

		}
	}

	public void OnDoubleClick() {
		// The stage ends at 8 and skips the dossier step at 7, so OnRecorderOpen is the next
		// handler that matches.
		if (tutorialStage == 6) {
			tutorialDoubleClick.SetActive(false);
			tutorialStage++;
			tutorialStage = 8;
			tutorialRecorder.SetActive(true);
		}
	}

	public void OnMentorDone() {
		// Sets stage 3 whatever the stage was, so OnControlClick can always continue from here.
		tutorialStage = 3;
		tutorialQuickTransfer.SetActive(true);
	}

	public void OnDrag() {
		if (tutorialStage == 2) {
			tutorialDrag.SetActive(false);
			tutorialStage++;
			tutorialQuickTransfer.SetActive(true);
		}
	}

	public void OnControlClick() {
		if (tutorialStage == 3) {
			tutorialQuickTransfer.SetActive(false);
			tutorialStage = 5;
			tutorial3.SetActive(true);
			tutorial21.SetActive(true);
		}
	}

	public void OnDossierInserted() {
		if (tutorialStage == 7) {
			tutorialDossier.SetActive(false);
			tutorialStage++;
			tutorialRecorder.SetActive(true);
		}
	}

	public void OnRecorderOpen() {
		if (tutorialStage == 8) {
			tutorialRecorder.SetActive(false);
			tutorialStage++;
			tutorial2.SetActive(true);
		}
	}

	public void NoMoreCustomer() {
		// If the shutter is already closed, the close-shutter hint is skipped and the stage jumps
		// straight to where closing would lead (12 or 16).
		var isClosed = PlayerStore.Instance.storeState == PlayerStore.StoreState.CLOSED;
		// The day-one branch runs only once, however often customers run out.
		if (!closeShutterHintPlayed)
		{
			closeShutterHintPlayed = true;
			
			if (isClosed)
			{
				tutorialSleep.SetActive(true);
				tutorialStage = 12;
			}
			else
			{
				tutorialCloseShutterDoor.SetActive(true);
				tutorialStage = 11;
			}
			return;
		}
		
		// isSecondDay is used up here, so the day-two branch also runs once.
		if (isSecondDay)
		{
			isSecondDay = false;
			if (isClosed)
			{
				tutorialAfterhoursActivity.SetActive(true);
				tutorialStage = 16;
			}
			else
			{
				tutorialCloseShutterDoor.SetActive(true);
				tutorialStage = 15;
			}
		}
	}

	public void BackFromOutside() {
	}

	public void OnSleep() {
		// Clearing the pending sort hint before CloseAllTutorial keeps it from being restored.
		sortMenuHintActive = false;
		CloseAllTutorial();

		if (!PlayerStore.Instance.tutorialEnable) {
			return;
		}
			
		sleepCount++;
			
		// The first sleep shows the open-shutter hint at 13. Later sleeps set 999, but the
		// tutorial flag goes off only if the day-six hint has played, so OnDayBegin can still show
		// it.
		if (sleepCount == 1) {
			tutorialOpenShutterDoor.SetActive(true);
			tutorialStage = 13;
		} else {
			tutorialStage = 999;
			if (displayCaseTutorialPlayed) {
				PlayerStore.Instance.tutorialEnable = false;
			} 
		}
	}

	public void OnDayBegin() {
		if (!PlayerStore.Instance.tutorialEnable) {
			return;
		}
		// Shown once, on day 6; OnItemAddedToDisplayCase and OnClienteleUIOpened carry it forward.
		if (StoreStation.Instance.dayCounter == 6 && !displayCaseTutorialPlayed) {
			displayCaseTutorialPlayed = true;
			tutorialDisplayCase.SetActive(true);
		}
	}

	public void OnInventorySorted() {
		sortMenuHintActive = false;
		if (tutorialSortMenu != null && tutorialSortMenu.activeSelf) {
			tutorialSortMenu.SetActive(false);
		}
	}

	public void OnMultiSelect() {
		if (tutorialMultiSelect != null && tutorialMultiSelect.activeSelf) {
			tutorialMultiSelect.SetActive(false);
		}
	}

	public void OnItemAddedToDisplayCase() {
		if (!PlayerStore.Instance.tutorialEnable) {
			return;
		}
		if (tutorialDisplayCase.activeSelf) {
			tutorialDisplayCase.SetActive(false);
			tutorialClienteleUI.SetActive(true);
		}
	}

	public void OnClienteleUIOpened() {
		if (!PlayerStore.Instance.tutorialEnable) {
			return;
		}
		if (tutorialClienteleUI.activeSelf) {
			tutorialClienteleUI.SetActive(false);
		}
	}

	public void OnStoreDoorClicked() {
		if (tutorialStage == 16) {
			tutorialAfterhoursActivity.SetActive(false);
			tutorialStage = 17;
		}
	}

	public void OnReturnFromAfterhours() {
		if(tutorialStage == 17)
		{
			tutorialSleep.SetActive(true);
			tutorialStage = 18;
		}
	}

	public void OnLeaveStore() {
		// OnArriveStore shows this hint again only at 12 and 18, the stages that wait for sleep.
		if (tutorialSleep != null) {
			tutorialSleep.SetActive(false);
		}
	}

	public void OnArriveStore() {
		if (tutorialSleep != null) {
			if (tutorialStage == 12 || tutorialStage == 18) {
				tutorialSleep.SetActive(true);
			}
		}
	}

	public void OnWholesaleCustomerBought() {
		// Outside the main chain: 201 waits for the transfer button and then becomes 202, which no
		// handler here checks.
		tutorialTransferButton.SetActive(true);
		tutorialStage = 201;
	}

	public void OnTransferButtonClicked() {
		if (tutorialStage == 201) {
			tutorialTransferButton.SetActive(false);
			tutorialStage++;
		}
	}

	public void OnBarterTutorialStart() {
		tutorialBarter.SetActive(true);
	}

	public void CloseBarterTutorial() {
		tutorialBarter.SetActive(false);
	}

	// Moves the hint under its tablet's root and places it there.
	private static void AttachHintToTablet(GameObject hint, GameObject tabletRoot,
			TabletHintPlacement placement) {
		// Does nothing if either object or the RectTransform is missing, so callers may pass a
		// null tablet.
		if (hint == null || tabletRoot == null) {
			return;
		}
		RectTransform hintRect = hint.GetComponent<RectTransform>();
		if (hintRect == null) {
			return;
		}
		if (hintRect.parent != tabletRoot.transform) {
			// With worldPositionStays false, the local values set below apply in the tablet's
			// space.
			hintRect.SetParent(tabletRoot.transform, false);
		}
		// Equal min and max anchors collapse to one point, so anchoredPosition becomes the pivot's
		// offset from that point.
		hintRect.anchorMin = placement.anchor;
		hintRect.anchorMax = placement.anchor;
		hintRect.pivot = placement.pivot;
		hintRect.anchoredPosition = placement.offset;
		hintRect.localScale = Vector3.one;
		// Last sibling draws above the tablet's other children.
		hintRect.SetAsLastSibling();
	}

	// The store scene generates both tablets on scene start, so use this during play rather
	// than on a paused editor scene. Returns a short status message.
	public string ShowTabletHintForDebug(string name, bool show) {
		GameObject hint;
		GameObject tablet;
		TabletHintPlacement placement;
		// Unknown names return null, which the caller can tell apart from the status strings.
		switch (name) {
		case "nightly":
			hint = tutorialNightlyService;
			tablet = EndOfDayUIManager.Instance == null ? null : EndOfDayUIManager.Instance.UI;
			placement = nightlyServiceHintPlacement;
			break;
		case "bargain":
			hint = tutorialBargain;
			tablet = NegociationUIManager.Instance == null ? null : NegociationUIManager.Instance.uiObject;
			placement = bargainHintPlacement;
			break;
		case "bargain2":
			hint = tutorialBargain2;
			tablet = NegociationUIManager.Instance == null ? null : NegociationUIManager.Instance.uiObject;
			placement = bargain2HintPlacement;
			break;
		default:
			return null;
		}

		if (hint == null) {
			return "The '" + name + "' bubble is not assigned on TutorialUIManager.";
		}

		if (!show) {
			hint.SetActive(false);
			return name + " bubble hidden.";
		}

		if (tablet == null) {
			return "Its tablet does not exist yet (the store scene creates it on start).";
		}

		AttachHintToTablet(hint, tablet, placement);
		hint.SetActive(true);
		RectTransform rect = hint.GetComponent<RectTransform>();
		// Reports both the requested placement and the values the RectTransform holds afterwards.
		string detail = rect == null ? ""
				: string.Format(" placement anchor={0} pivot={1} offset={2};" +
						" now parent={3} anchorMin={4} pivot={5} anchoredPosition={6} size={7}",
						placement.anchor, placement.pivot, placement.offset,
						rect.parent.name, rect.anchorMin, rect.pivot, rect.anchoredPosition,
						rect.sizeDelta);
		return (tablet.activeSelf ? name + " bubble shown on " + tablet.name + "."
				: name + " bubble shown on " + tablet.name + "; it appears once that tablet is open.")
				+ detail;
	}

	public void OnEndOfDayOpen() {
		// Runs once per manager instance, and only when the end-of-day tablet offers a toggleable
		// service.
		if (PlayerStore.Instance.tutorialEnable && !nightlyServicePlayed && EndOfDayUIManager.Instance != null && EndOfDayUIManager.Instance.HasToggleableService) {
			AttachHintToTablet(tutorialNightlyService,
					EndOfDayUIManager.Instance == null ? null : EndOfDayUIManager.Instance.UI,
					nightlyServiceHintPlacement);
			tutorialNightlyService.SetActive(true);
			nightlyServicePlayed = true;
		}
	}

	public void DisableNightlyServiceTutorial() {
		tutorialNightlyService.SetActive(false);
	}

	//==================Bargain===================

	public void CloseAllTutorial() {
		// Goes through the singleton's direct children, hiding every hint still parented here.
		foreach (Transform child in Instance.gameObject.transform) {
			child.gameObject.SetActive(false);
		}

		// Bargain hints may have been moved onto a tablet and are no longer children, so they are
		// hidden by reference.
		if (tutorialBargain != null) {
			tutorialBargain.SetActive(false);
		}

		if (tutorialBargain2 != null) {
			tutorialBargain2.SetActive(false);
		}

		// Turns the pending sort hint back on, so closing everything does not cancel it.
		if (sortMenuHintActive && PlayerStore.Instance.tutorialEnable
				&& tutorialSortMenu != null && !EmporiumOption.SortMenuDisabled) {
			tutorialSortMenu.SetActive(true);
		}
	}

	public void OnLunArrived() {
		CloseAllTutorial();
	}

	public void OnTutorialCustomerArrived() {
		CloseAllTutorial();
	}

	public void OnBargainTutorialCustomerArrived() {
		// With this perk the bargain hints are skipped: only the reputation hint shows, and the
		// tutorial is marked played at once.
		if (StartingPerk.IsAwfulNegotiator()) {
			if (PlayerStore.Instance.tutorialEnable && !PlayerStore.Instance.bargainTutorialPlayed) {
				PlayerStore.Instance.bargainTutorialPlayed = true;
				tutorialReputation.SetActive(true);	
			}
			return;
		}
		// The flag stays unset so that OnBargainUIOpened can swap in the second hint.
		if (PlayerStore.Instance.tutorialEnable && !PlayerStore.Instance.bargainTutorialPlayed) {
			AttachHintToTablet(tutorialBargain,
					NegociationUIManager.Instance == null ? null : NegociationUIManager.Instance.uiObject,
					bargainHintPlacement);
			tutorialBargain.SetActive(true);	
		}
	}

	public void OnBargainUIOpened() {
		if (PlayerStore.Instance.tutorialEnable && !PlayerStore.Instance.bargainTutorialPlayed) {
			// Once set, later calls here and in OnBargainTutorialCustomerArrived skip the hints.
			PlayerStore.Instance.bargainTutorialPlayed = true;
			tutorialBargain.SetActive(false);
			AttachHintToTablet(tutorialBargain2,
					NegociationUIManager.Instance == null ? null : NegociationUIManager.Instance.uiObject,
					bargain2HintPlacement);
			tutorialBargain2.SetActive(true);
			tutorialReputation.SetActive(true);
		}
	}

	public void OnBargainUIClosed() {
		if (PlayerStore.Instance.tutorialEnable) {
			tutorialBargain2.SetActive(false);
		}
	}

	public void OnReputationTutorialOpened() {
		if (PlayerStore.Instance.tutorialEnable) {
			tutorialReputation.SetActive(false);
			tutorialBargain2.SetActive(false);
		}
	}

	public void ArmAdvanceDialogHint() {
		advanceDialogHintArmed = true;
	}

	public void ShowAdvanceDialogHintIfArmed() {
		// Hidden while dialog advances automatically, but it stays armed, so a later call can
		// still show it.
		if (advanceDialogHintArmed && !EmporiumOption.Instance.autoNextDialog) {
			tutorialAdvanceDialog.SetActive(true);
		}
	}

	public void DismissAdvanceDialogHint() {
		// Hides only while armed, so repeated dismissals do nothing.
		if (advanceDialogHintArmed) {
			advanceDialogHintArmed = false;
			tutorialAdvanceDialog.SetActive(false);
		}
	}
}
