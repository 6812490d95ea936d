/*
 * Controls the store's shutter: a click opens it in the morning or closes it while the store is
 * open, and Update slides the shutter and a UI blocker between endpoints set in Start. Opening
 * runs the morning routine that puts items on the table and runs several daily checks. Closing
 * ends the day, starts a shutdown dialogue and schedules the client's dismissal. isClosed and
 * elapsedTime are the shared animation state: ToggleShutterDoor flips and resets them, LerpShutter
 * advances them, and ForceImmediateClose snaps them back. PlayerStore.lockShutterButtonFlag is
 * raised during transitions, which makes clicks return early and the tooltip ask to wait.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StoreShutterButton : TooltipInterface, IClickable, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public GameObject shutterGameObject;
    public GameObject blockerGameObject;
    public Image blockerMaskObject;

    public Vector3 startPosition;
    public Vector3 endPosition;

    public Vector3 blockerStartPosition;
    public Vector3 blockerEndPosition;

    /// <summary>
    /// Seconds since the last toggle, divided by duration to get the lerp fraction.
    /// </summary>
    private float elapsedTime = 0.0f;
    /// <summary>
    /// Length of the slide in seconds. It is also the delay before the blocker mask hides after
    /// opening and before the front area hides after closing. The client dismissal comes at
    /// duration plus 1.25 and the closing clunk at duration minus 0.2.
    /// </summary>
    private float duration = 2.75f;
    /// <summary>
    /// Starts true, matching the shutter's scene position that Start records as the closed
    /// endpoint.
    /// </summary>
    private bool isClosed = true;

    public AudioSource audioSource;
    public AudioSource audioSourceShutterOpen;
    public AudioSource audioSourceShutterClose;
    public AudioSource audioSourceShutterClosed;
    [Header("Button Sprites")]
    public SpriteRenderer buttonRenderer;
    public Sprite spriteNormal;
    public Sprite spriteHover;
    public Sprite spriteClick;
    /// <summary>
    /// Lets OnPointerUp pick the hover sprite when the pointer is still over the button.
    /// </summary>
    private bool isHoveringButton = false;

    public static StoreShutterButton Instance { get; private set; }
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }

        // The shutter starts visible. Start reads its position to set the lerp endpoints.
        shutterGameObject.SetActive(true);
    }
    public void OnClick()
    {
        // The tutorial is told about the click before the lock and state checks, so it hears even
        // clicks that are then ignored.
        TutorialUIManager.Instance.ShutterClicked();

        if (PlayerStore.Instance.lockShutterButtonFlag > 0) return;
        if (PlayerStore.Instance.isClientBeingArrested || PlayerStore.Instance.isHandlingShootout) return;

        // Only MORNING opens and only OPEN closes. In any other state, or when CanStartDay or
        // CanEndDay refuses (devMode bypasses the latter), the click does nothing.
        if (PlayerStore.Instance.storeState == PlayerStore.StoreState.MORNING)
        {
            if (PlayerStore.Instance.CanStartDay())
            {
                OpenShutter();
                return;
            }
        }
        else if (PlayerStore.Instance.storeState == PlayerStore.StoreState.OPEN)
        {
            if (PlayerStore.Instance.CanEndDay() || PlayerStore.Instance.devMode)
            {
                CloseShutter();
                return;
            }
        }
    }

    public void CloseShutter()
    {
        // With clients still waiting, the player confirms through a panel; EndAndClose hides that
        // panel again.
        if (PlayerStore.Instance.storeClientManager.clientStack.Count == 0)
        {
            EndAndClose();
        }
        else
        {
            ShowConfirmCloseUI();
        }
    }

    public void OpenShutter()
    {
        PlayerStore.Instance.OnShutterOpened();
        PlayerStore.Instance.OpenShutter();
        ToggleShutterDoor();
        // Held for the slide; the delayed callback lowers it and hides the blocker mask after
        // duration seconds.
        PlayerStore.Instance.lockShutterButtonFlag++;

        OnShutterDoorOpenMorning();

        EmporiumEntry.Instance.ShowFrontArea();
        PlayerStore.Instance.OnLateShutterOpen();
        StartCoroutine(MetaHelper.WaitAndDo(duration, () =>
        {
            PlayerStore.Instance.lockShutterButtonFlag--;
            blockerMaskObject.gameObject.SetActive(false);
        }));
        // Validate runs last, after the morning routine has put its items on the table.
        EmporiumEntry.Instance.Validate(force: true);
    }

    public void OnShutterDoorOpenMorning()
    {
        // Mod hook: Fire events for shutter opened (used by CoreLib)
        ModHook.FireOnShutterOpenedEarly();

        // Newspaper
        if (PlayerStore.Instance.isNewspaperUnlocked && !StartingPerk.IsUnsubscribed())
        {
            // The newspaper goes to the trash only when that option is on and the trash has an
            // inventory window. Otherwise newspaperItem stays null and the paper goes on the
            // table.
            GameInventory trashInventory = EmporiumOption.NewspaperToTrash ? EmporiumEntry.Instance.trashcan?.contentWindow?.child as GameInventory : null;
            GameItem newspaperItem = trashInventory != null ? DirectoryMaster.Item("newspaper") : null;
            // A positive TryAcceptAll result is treated as the trash not holding the paper. The
            // spare item is destroyed if unplaced, and a newspaper is put on the table instead.
            if (newspaperItem == null || GraphUtils.TryAcceptAll(trashInventory, newspaperItem) > 0)
            {
                if (newspaperItem != null)
                {
                    GraphUtils.DestroyIfUnplaced(newspaperItem, null);
                }
                PlayerStore.Instance.AddDirectSellingItemToTable("newspaper");
            }
        }

        // Permit
        HandlePermit();

        // Rev codeword request
        if (NetworkUpgrade.IsMarketplaceRequestsUnlocked() && StoreReputation.IsPerkUnlocked("REV_REQUEST") && !StoreReputation.GetPerkByID("REV_REQUEST").firstTimeUnlockActionDone)
        {
            // firstTimeUnlockActionDone makes this codeword a one-time handout after the perk
            // unlocks.
            PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateRevCodeword());
            StoreReputation.GetPerkByID("REV_REQUEST").firstTimeUnlockActionDone = true;
        }

        // The intro handouts depend on the exact value of dayCounter, so each set comes only on
        // that day's morning; skipIntro turns all of them off.
        if (!PlayerStore.Instance.skipIntro)
        {
            int day = StoreStation.Instance.dayCounter;
            if (day == 2)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("tutorial_book");
                PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNote13());
            }
            if (day == 4)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("labeler");
                PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateLabelerNote());
            }
            if (day == 6)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteUpgrade());
                PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNote21());
            }
            if (day == 9)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteContraband());
                PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteInspection());
                PlayerStore.Instance.isContrabandIntroduced = true;
            }
            // Day 11 also needs the commissary not to be banned by the starting perk. It puts the
            // logo checker straight into invElement instead of on the table.
            if (day == 11 && !StartingPerk.IsBannedCommissary())
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteStamp());
                PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteCommissary());
                PlayerStore.Instance.isStampIntroduced = true;
                PlayerStore.Instance.AddDirectSellingItemToTable("stamp_guide");
                GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("logo_checker"));
            }
            if (day == 13)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteStolenItem());
                PlayerStore.Instance.isStolenItemIntroduced = true;
            }
            if (day == 25)
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("injector_guide");
                PlayerStore.Instance.isInjectorIntroduced = true;
            }
        }

        StartingPerkContent.HandleSecretAdmirerOnOpenShutter();

        StartingPerkContent.HandleWelfareProgram();
        ShareholderHelper.HandleDividends();
        AppraisalRankHelper.ReissueLostCertificate();

        PlayerStore.Instance.CheckSkinningKnifeReward();
        PlayerStore.Instance.CheckButcherCleaver();
        LouOperativeHelper.OnMorning();
        LotteryHelper.CheckGamblersCoinReward();

        // Example: a count of 3 puts three nuclear_waste items on the table, then the count is
        // cleared so they are not added again the next morning.
        for (int i = 0; i < PlayerStore.GetStoreClientData().nuclearWasteLeftOnCounter; i++)
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("nuclear_waste");
        }
        PlayerStore.GetStoreClientData().nuclearWasteLeftOnCounter = 0;

        // Mod hook: Fire events for store opened (used by CoreLib)
        ModHook.FireOnShutterOpenedLate();
    }

    public void HandlePermit()
    {
        Shotgun.ReturnIfLostWithPermit();

        if (NetworkUpgrade.IsGunPermitIUnlocked() && StoreReputation.GetSecReputation() >= 20 && !PermitHelper.HavePermit("FIREARM", 1))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("permit_gun_1");
            PermitHelper.GrantedFromPermit(DirectoryMaster.Item("permit_gun_1"));
        }
        if (NetworkUpgrade.IsGunPermitIIUnlocked() && StoreReputation.GetSecReputation() >= 50 && !PermitHelper.HavePermit("FIREARM", 2))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("permit_gun_2");
            PermitHelper.GrantedFromPermit(DirectoryMaster.Item("permit_gun_2"));
        }
        if (NetworkUpgrade.IsGunPermitIIIUnlocked() && StoreReputation.GetSecReputation() >= 80 && !PermitHelper.HavePermit("FIREARM", 3))
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("permit_gun_3");
            PermitHelper.GrantedFromPermit(DirectoryMaster.Item("permit_gun_3"));
        }
    }

    public void EndAndClose()
    {
        // Mod hook: Fire events for shutter closed (used by CoreLib)
        ModHook.FireOnShutterClosedEarly();

        PlayerStore.Instance.visitLeftTonight = 1;
        StoreUIManager.Instance.closeShutterConfirmationPanel.SetActive(false);
        PlayerStore.Instance.RemoveNotOwnedItemFromTable();
        PlayerStore.Instance.lockShutterButtonFlag++;
        PlayerStore.Instance.healthData.wentToAfterhoursLastNight = false;
        DialogUIManager.Instance.InterruptDialog();
        DialogUIManager.Instance.HideChoiceBubble();
        // The shutdown dialogue starts only when a client is present and the list returns a
        // dialogue for them.
        if (PlayerStore.Instance.currentClientInstance != null)
        {
            Dialogue exited = StoreClientDialogList.CreateShutterDownClose(PlayerStore.Instance.currentClientInstance.GetClientBlueprint().displayName);
            if (exited != null)
            {
                DialogUIManager.Instance.StartDialogue(exited, false);
            }
        }
        PlayerStore.Instance.EndDay();
        ToggleShutterDoor();
        StartCoroutine(MetaHelper.WaitAndDo(duration, () =>
        {
            EmporiumEntry.Instance.HideFrontArea();
        }));

        // Captured so the delayed dismissal, 4 seconds later with the default duration, is skipped
        // if another client has become current by then; that timer runs on StoreUIManager.
        StoreClientInstance clientAtClose = PlayerStore.Instance.currentClientInstance;
        StoreUIManager.Instance.StartCoroutine(MetaHelper.WaitAndDo(duration + 1.25f, () =>
        {
            if (PlayerStore.Instance.currentClientInstance != clientAtClose) return;
            StoreUIManager.Instance.HideClient();
            // The dismissal animates only if the player is still in the store when the timer
            // fires.
            bool wasInStore = PlayerStore.Instance.playerLocation == PlayerStore.PlayerLocation.IN_STORE;
            PlayerStore.Instance.DismissCurrentClient(false, true, true, animate: wasInStore);
        }));
        // The closed clunk starts at 2.55 seconds, just before the 2.75-second slide ends.
        StartCoroutine(MetaHelper.WaitAndDo(duration - 0.2f, () =>
        {
            audioSourceShutterClosed.Play();
        }));

        // Mod hook: Fire events for shutter closed late (used by CoreLib)
        ModHook.FireOnShutterClosedLate();
    }

    public void ShowConfirmCloseUI()
    {
        StoreUIManager.Instance.closeShutterConfirmationPanel.SetActive(true);
    }

    public void ToggleShutterDoor()
    {
        // Each toggle plays the shared click sound plus the open or close sound for the direction
        // being entered.
        if (shutterGameObject != null)
        {
            audioSource.Play();
            if (isClosed)
            {
                audioSourceShutterOpen.Play();
            }
            else
            {
                audioSourceShutterClose.Play();
                // Closing shows the blocker mask again, which OpenShutter hid once its slide
                // finished.
                blockerMaskObject.gameObject.SetActive(true);
            }
            isClosed = !isClosed;
            elapsedTime = 0f; // Reset the elapsed time on toggle
        }
        else
        {
            Debug.Log("ERROR: ShutterGameObject is null");
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // The shutter's scene position is the closed endpoint, and open is 2.42 world units
        // higher. The blocker moves 241 units in local space alongside it.
        startPosition = shutterGameObject.transform.position;
        endPosition = shutterGameObject.transform.position;
        endPosition += new Vector3(0.0f, 2.42f, 0.0f);
        blockerStartPosition = blockerGameObject.transform.localPosition;
        blockerEndPosition = blockerGameObject.transform.localPosition;
        blockerEndPosition += new Vector3(0.0f, 241.0f, 0.0f);

        // The index is read before reparenting. The blocker's parent is then moved under the front
        // inventory window's parent and placed right after its handler, so in Unity UI it draws
        // above that window.
        int siblingIndex = EmporiumEntry.Instance.frontInvWindow.handler.gameObject.transform.GetSiblingIndex();

        Instance.blockerGameObject.transform.parent.transform.SetParent(EmporiumEntry.Instance.frontInvWindow.handler.gameObject.transform.parent, false);

        blockerMaskObject.rectTransform.anchoredPosition = new Vector2(480.0f, blockerMaskObject.rectTransform.anchoredPosition.y);

        Instance.blockerGameObject.transform.parent.transform.SetSiblingIndex(siblingIndex + 1);

        SetButtonSprite(spriteNormal);
    }

    // Update is called once per frame
    void Update()
    {
        LerpShutter(shutterGameObject);
    }

    public void LerpShutter(GameObject targetObject)
    {
        // Each branch runs until both objects sit at their target. Vector3.Lerp clamps t to 0..1,
        // so once elapsedTime passes duration they land exactly on the endpoints and the checks
        // stop. Example: 1.375 seconds after opening, t is 0.5 and the shutter is 1.21 units up.
        if (!isClosed && (shutterGameObject.transform.position != endPosition || blockerGameObject.transform.localPosition != blockerEndPosition))
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / duration;
            shutterGameObject.transform.position = Vector3.Lerp(startPosition, endPosition, t);
            blockerGameObject.transform.localPosition = Vector3.Lerp(blockerStartPosition, blockerEndPosition, t);
        }
        if (isClosed && (shutterGameObject.transform.position != startPosition || blockerGameObject.transform.localPosition != blockerStartPosition))
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / duration;
            shutterGameObject.transform.position = Vector3.Lerp(endPosition, startPosition, t);
            blockerGameObject.transform.localPosition = Vector3.Lerp(blockerEndPosition, blockerStartPosition, t);
        }
    }

    public void ForceImmediateClose()
    {
        // Sets the end state directly, with elapsedTime zeroed, so neither LerpShutter branch runs
        // on the next frame.
        isClosed = true;
        elapsedTime = 0f;
        shutterGameObject.transform.position = startPosition;
        blockerGameObject.transform.localPosition = blockerStartPosition;
        if (audioSource != null) audioSource.Stop();
        if (audioSourceShutterClose != null) audioSourceShutterClose.Stop();
        if (audioSourceShutterClosed != null) audioSourceShutterClosed.Stop();
    }

    #region Sprite: Hover effects
    public void OnPointerEnter(PointerEventData eventData)
    {
        isHoveringButton = true;
        SetButtonSprite(spriteHover);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHoveringButton = false;
        SetButtonSprite(spriteNormal);
    }

    #region Sprite: Click effects
    public void OnPointerDown(PointerEventData eventData)
    {
        SetButtonSprite(spriteClick);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        SetButtonSprite(isHoveringButton ? spriteHover : spriteNormal);
    }
    #endregion

    private void SetButtonSprite(Sprite sprite)
    {
        // Null renderer or sprite fields are skipped, so an unassigned sprite leaves the current
        // one showing.
        if (buttonRenderer != null && sprite != null)
        {
            buttonRenderer.sprite = sprite;
        }
    }
    #endregion
    public override string GetTooltip()
    {
        // States other than OPEN and MORNING show the ended text. In MORNING only the lock makes
        // it ask to wait, while in OPEN an arrest or shootout does too.
        if (PlayerStore.Instance.storeState == PlayerStore.StoreState.OPEN)
        {
            if (PlayerStore.Instance.lockShutterButtonFlag > 0 || PlayerStore.Instance.isClientBeingArrested || PlayerStore.Instance.isHandlingShootout)
            {
                return LocHelper.GetLocalizedUI("inte_shutter_please_wait");
            }
            else if (PlayerStore.Instance.CanEndDay())
            {
                return LocHelper.GetLocalizedUI("inte_shutter_dismiss");
            }
            else
            {
                return LocHelper.GetLocalizedUI("inte_shutter_cant");
            }
        }
        else if (PlayerStore.Instance.storeState == PlayerStore.StoreState.MORNING)
        {
            if (PlayerStore.Instance.lockShutterButtonFlag > 0)
            {
                return LocHelper.GetLocalizedUI("inte_shutter_please_wait");
            }
            else
            {
                return LocHelper.GetLocalizedUI("inte_shutter_start");
            }
        }
        else
        {
            return LocHelper.GetLocalizedUI("inte_shutter_ended");
        }
    }

    public override bool IsTooltipEnabled()
    {
        if (PlayerStore.Instance.cinematicMode) { return false; }
        return true;
    }
}
