using System.Collections.Generic;
using System.Text.RegularExpressions;
using Febucci.UI;
using QFSW.QC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives one conversation at a time. A conversation is a chain of Dialogue lines linked by
/// nextDialogue, shown in the client, player or security bubble, with optional choices and start
/// and end actions per line.
/// </summary>
public class DialogUIManager : MonoBehaviour
{
    public Dialogue currentDialog;
    // Current conversation status
    public TextBubble clientBubble;
    public TextBubble playerBubble;
    public TextBubble secBubble;

    public GameObject clientNameBubble;
    public GameObject secNameBubble;
    public Image clientNameBubbleImage;
    public TextMeshProUGUI clientNameTMP;

    public List<DialogChoiceBubble> dialogChoiceBubbles;
    public List<Coroutine> activeCoroutines = new List<Coroutine>();
    // Lines whose end action was scheduled with a delay and has not run yet.
    private readonly List<Dialogue> scheduledEndActionLines = new List<Dialogue>();

    /// <summary>
    /// A line's title picks its bubble: PLAYER and SEC go to their own bubbles, and any other title
    /// goes to the client bubble. Titles must not be null, since they are compared with Equals.
    /// </summary>
    public const string PLAYER = "PLAYER"; // Thief Player: you, the player character“CAT-1973”; Shop Player: Shopkeeper, the player character “BOY-702”.
    public const string SEC = "SEC";       // Security Personnel

    public static DialogUIManager Instance { get; private set; }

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
    }

    // Flow delays scheduled through ScheduleFlow ride a tracked coroutine that
    // checks an epoch captured when it was scheduled. Any flow change (new line,
    // end, interrupt) bumps the epoch, so a delayed follow-up of a superseded
    // conversation does nothing.
    private int conversationEpoch;
    // Bumped on every advance. A pending auto advance records the serial at
    // schedule time, so it is a no-op once another advance happened first.
    private int advanceSerial;
    private void ScheduleFlow(float delay, System.Action action)
    {
        int epoch = conversationEpoch;
        // Tracked in activeCoroutines so StopAllTrackedDialogueCoroutines can cancel it outright.
        // The epoch check covers callbacks that are not stopped.
        activeCoroutines.Add(StartCoroutine(MetaHelper.WaitAndDo(delay, () =>
        {
            if (epoch != conversationEpoch) return;
            action();
        })));
    }

    /// <summary>
    /// The pending flag lets OnAdvancePressed advance before the delay ends. The serial check then
    /// makes the delayed call a no-op, so a line never advances twice.
    /// </summary>
    private void ScheduleAutoAdvance(float delay)
    {
        isAutoAdvancePending = true;
        int serial = advanceSerial;
        ScheduleFlow(delay, () =>
        {
            if (serial != advanceSerial) return;
            ContinueConversation();
        });
    }

    private void ClearPendingAdvance()
    {
        // Bumping the serial is what cancels a scheduled auto advance. Its coroutine keeps running
        // and returns early.
        advanceSerial++;
        isAutoAdvancePending = false;
        isWaitingForManualAdvance = false;
        isEndPending = false;
        isSkipCurrentDialog = false;
    }

    private bool IsAnyBubbleTyping()
    {
        return IsBubbleTyping(clientBubble) || IsBubbleTyping(playerBubble) || IsBubbleTyping(secBubble);
    }

    private static bool IsBubbleTyping(TextBubble bubble)
    {
        // Deactivated bubbles may keep a stale isShowingText flag, so gate on the object being shown.
        return bubble.gameObject.activeInHierarchy && bubble.typewriter.isShowingText;
    }

    // Skip only bubbles on screen.
    private void SkipTypewriters()
    {
        if (clientBubble.gameObject.activeSelf) clientBubble.typewriter.SkipTypewriter();
        if (secBubble.gameObject.activeSelf) secBubble.typewriter.SkipTypewriter();
        if (playerBubble.gameObject.activeSelf) playerBubble.typewriter.SkipTypewriter();
    }

    public void OnAdvancePressed()
    {
        // The first press only completes the text being typed. A second press advances.
        if (IsAnyBubbleTyping())
        {
            if (currentDialog != null && !IsChoice())
            {
                // Choice lines are left unflagged so their choices still appear after the normal
                // pause.
                isSkipCurrentDialog = true;
            }
            SkipTypewriters();
            return;
        }

        // A choice line ignores advance input; only SelectChoice moves it on.
        if (currentDialog == null || IsChoice()) return;

        if (isEndPending)
        {
            // The final line ends at once instead of waiting for its scheduled EndConversation.
            FinishConversationNow();
        }
        else if (isWaitingForManualAdvance || isAutoAdvancePending)
        {
            ContinueConversation();
        }
    }

    // Ends the conversation immediately and settles the final line's end action.
    private void FinishConversationNow()
    {
        // Captured first because EndConversation clears currentDialog.
        var finishedLine = currentDialog;
        EndConversation();
        if (finishedLine != null && finishedLine.endAction != null)
        {
            finishedLine.ExecuteEndAction();
            CheckOwned();
        }
    }

    public void ApplyBubbleScale()
    {
        bubbleScaler.Apply();
    }

    void Start()
    {
        // Records the normal-mode heights before anything moves the bubbles. SetNormalMode
        // restores these.
        defaultModeY = clientBubble.transform.localPosition.y;
        defaultModeYName = clientNameBubble.transform.localPosition.y;
        bubbleScaler.Register(clientBubble);
        bubbleScaler.Register(clientNameBubble, clientBubble);
        bubbleScaler.Register(secBubble);
        bubbleScaler.Register(secNameBubble, secBubble);
        bubbleScaler.Register(playerBubble);
        // Every choice bubble after the first follows the first one.
        for (int i = 0; i < dialogChoiceBubbles.Count; i++)
        {
            bubbleScaler.Register(dialogChoiceBubbles[i], i == 0 ? null : dialogChoiceBubbles[0]);
        }
        ApplyBubbleScale();
        DialogBubbleClickAdvance.Attach(clientBubble.gameObject, OnBubbleClicked);
        DialogBubbleClickAdvance.Attach(playerBubble.gameObject, OnBubbleClicked);
        DialogBubbleClickAdvance.Attach(secBubble.gameObject, OnBubbleClicked);
        DialogBubbleClickAdvance.Attach(clientNameBubble, OnBubbleClicked);
        DialogBubbleClickAdvance.Attach(secNameBubble, OnBubbleClicked);
    }

    void OnBubbleClicked()
    {
        // 开局手册:对话完成推进是教学第一步,点击气泡本身即"我看了提示并推进".
        if (TutorialUIManager.Instance != null) TutorialUIManager.Instance.DismissAdvanceDialogHint();
        OnAdvancePressed();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateDialogHistory(string text)
    {
        PlayerStore.Instance.dialogHistory.Enqueue(RemoveTag(text));
        // The history keeps at most 100 entries, so the 101st enqueue drops the oldest.
        if (PlayerStore.Instance.dialogHistory.Count > 100)
        {
            PlayerStore.Instance.dialogHistory.Dequeue();
        }

        if (RecorderUIManager.Instance != null)
        {
            RecorderUIManager.Instance.RefreshUI();
        }
    }

    public static string RemoveTag(string text)
    {
        // Removes every tag except opening and closing b, u and i. For
        // "<color=#eb4034>Player:</color> <b>hi</b><br>" the result is "Player: <b>hi</b>". The
        // "<br>" tag goes too, because the letter after b fails the word boundary.
        string pattern = @"<(?!/?(?:b|u|i)\b)[^>]*>";
        return Regex.Replace(text, pattern, "");
    }

    public bool StartDialogue(Dialogue dialogue, bool forcedStart = false)
    {
        if (dialogue == null) return false;
        // A line held for manual advance whose remaining lines carry no
        // consequence does not block an equal or lower priority dialogue.
        if (currentDialog != null)
        {
            // Equal priority counts as busy. With a priority 5 line showing, a new 5 is refused
            // and a 6 replaces it, unless forcedStart is set.
            bool isBusy = currentDialog.priority >= dialogue.priority;
            if (isBusy && isWaitingForManualAdvance && !HasPendingChainConsequence(currentDialog))
            {
                isBusy = false;
            }
            if (isBusy && forcedStart == false)
            {
                return false;
            }
        }

        // Starting a new conversation over a never-completed line must settle that
        // line first, or its consequence (item gift etc.) is silently dropped.
        if (currentDialog != null && currentDialog == displayingUncompletedDialog)
        {
            displayingUncompletedDialog = null;
            currentDialog.ExecuteEndAction();
        }

        // Bumped first so delayed flow from the previous conversation does nothing once this one
        // starts.
        conversationEpoch++;
        currentDialog = dialogue;
        StallWatchdog.Crumb("dialogue " + StallWatchdog.Short(dialogue.plainText, 60));
        // Clears flags left by the previous line, including a pending auto advance.
        ClearPendingAdvance();
        // 开局手册:第一条空闲时的对话出口得真能显示 + "点这里"(先于startAction,
        // 一次性账务动作/分支仍生效).
        if (TutorialUIManager.Instance != null) TutorialUIManager.Instance.ShowAdvanceDialogHintIfArmed();
        // The start action runs before the line is shown or its text resolved.
        if (currentDialog != null && currentDialog.startAction != null)
        {
            Debug.Log("Start Action Executed!");
            currentDialog.startAction();
        }

        if (currentDialog.title.Equals(PLAYER))
        {
            DisplayerPlayerText(currentDialog);
        }
        else if (currentDialog.title.Equals(SEC))
        {
            DisplaySecText(currentDialog);
        }
        else
        {
            DisplayClientText(currentDialog);
        }

        return true;
    }

    // Whether a later line still carries a consequence: a start action, an
    // unexecuted end action, or choices.
    private static bool HasPendingChainConsequence(Dialogue dialogue)
    {
        // Walks only the nextDialogue chain after the given line. The line itself and lines
        // reached through choices are not checked.
        for (Dialogue next = dialogue.nextDialogue; next != null; next = next.nextDialogue)
        {
            if (next.startAction != null) return true;
            if (next.endAction != null && !next.isEndActionExecuted) return true;
            if (next.choices.Count > 0) return true;
        }
        return false;
    }

    public void CheckOwned()
    {
        EmporiumEntry.Instance.RemoveNonOwnedItem();
    }

    /// <summary>
    /// Runs when the current line is fully shown. It schedules the end action, then shows choices,
    /// waits to advance, or schedules the end.
    /// </summary>
    public void OnCurrentTextDisplayed()
    {
        // The line is fully displayed: it can no longer be interrupted uncompleted.
        displayingUncompletedDialog = null;

        if (currentDialog == null)
        {
            return;
        }

        if (currentDialog.endAction != null)
        {
            Dialogue scheduledLine = currentDialog;
            scheduledEndActionLines.Add(scheduledLine);
            // Not added to activeCoroutines and not epoch-checked, so interrupting or ending the
            // conversation never cancels it. FlushScheduledEndActions can run it early.
            StartCoroutine(MetaHelper.WaitAndDo(scheduledLine.endActionDelay, () =>
            {
                scheduledEndActionLines.Remove(scheduledLine);
                Debug.Log("End Action Executed!");
                // End only this still-displayed final line. EndConversation clears
                // currentDialog, so a slow terminal action cannot end a replacement line.
                if (currentDialog == scheduledLine && scheduledLine.nextDialogue == null && scheduledLine.choices.Count == 0)
                {
                    EndConversation();
                }
                // Outside the currentDialog check above: a line whose delay
                // outlives the conversation must still deliver its consequence.
                scheduledLine.ExecuteEndAction();
                CheckOwned();
            }));
        }

        if (IsChoice())
        {
            isSkipCurrentDialog = false;
            // With dialogSpeed 0.5 and the typewriter on, this is 0.85 seconds. With the
            // typewriter off, 2 more seconds are added.
            ScheduleFlow(ScaleByDialogSpeed(0.85f) + GetTypewriterDelay(), DisplayChoice);
        }
        else if (!IsCurrentDialogEnd())
        {
            if (isSkipCurrentDialog)
            {
                isSkipCurrentDialog = false;
                // A skipped line settles its end action now, before the short auto advance.
                currentDialog.ExecuteEndAction();
                if (EmporiumOption.Instance.autoNextDialog)
                {
                    // At 0.01 seconds the next line follows almost at once, since the player
                    // already asked to move on.
                    ScheduleAutoAdvance(0.01f);
                }
                else
                {
                    isWaitingForManualAdvance = true;
                }
            }
            else
            {
                if (EmporiumOption.Instance.autoNextDialog)
                {
                    ScheduleAutoAdvance(ScaleByDialogSpeed(0.99f) + GetTypewriterDelay());
                }
                else
                {
                    isWaitingForManualAdvance = true;
                }
            }
        }
        else
        {
            isSkipCurrentDialog = false;
            isEndPending = true;
            // OnAdvancePressed can end it sooner through isEndPending.
            ScheduleFlow(ScaleByDialogSpeed(1f) + GetTypewriterDelay(), EndConversation);
        }
    }

    /// <summary>
    /// Highest speed (1.0) uses basePause unchanged; lowest speed (0.0) uses 1.5x basePause.
    /// </summary>
    public static float ScaleByDialogSpeed(float basePause)
    {
        // The factor runs from 1.5 at speed 0 to 0.5 at speed 1, so a 0.99 second pause becomes
        // 1.485 or 0.495 seconds. Out-of-range speeds are clamped first.
        float t = Mathf.Clamp01(EmporiumOption.Instance.dialogSpeed);
        return basePause * (1.5f - t);
    }

    public static float GetTypewriterDelay()
    {
        if (!EmporiumOption.Instance.enableTypewriterEffect)
        {
            // Without the typewriter the whole line appears at once, so 2 scaled seconds (1 to 3)
            // of reading time are added.
            return ScaleByDialogSpeed(2);
        }
        return 0;
    }

    // True while line is still the shown, uncompleted line.
    public bool IsLineStillDisplaying(Dialogue line)
    {
        return line != null && currentDialog == line && displayingUncompletedDialog == line;
    }

    public bool IsCurrentDialogEnd()
    {
        // No current line counts as the end.
        if (currentDialog == null || currentDialog.nextDialogue == null) return true;
        return false;
    }

    public void ContinueConversation()
    {
        // Invalidates this advance's own pending flags first.
        ClearPendingAdvance();

        // assume the player/NPC is in the middle of a conversation, force end if necessary (logic error)
        if (!isSecMonologuePlaying)
        {
            // Outside a security monologue, advancing needs a current line, a present client and
            // no shot. Otherwise only the reference is dropped, and the bubbles are left as they
            // are.
            if (currentDialog == null || PlayerStore.Instance.currentClientInstance == null || StoreUIManager.Instance.isShot)
            {
                RemoveCurrentDialog();
                return;
            }
        }

        // Advancing past a line still being typed settles its end action first.
        if (currentDialog != null && currentDialog == displayingUncompletedDialog)
        {
            displayingUncompletedDialog = null;
            currentDialog.ExecuteEndAction();
        }
        currentDialog = currentDialog.nextDialogue;
        // As in StartDialogue, the start action runs before the line is shown.
        if (currentDialog != null && currentDialog.startAction != null)
        {
            currentDialog.startAction();
        }

        if (currentDialog == null)
        {
            EndConversation();
        }
        else if (currentDialog.title.Equals(PLAYER))
        {
            DisplayerPlayerText(currentDialog);
        }
        else if (currentDialog.title.Equals(SEC))
        {
            DisplaySecText(currentDialog);
        }
        else
        {
            DisplayClientText(currentDialog);
        }
    }

    // In manual advance mode: once no typewriter is showing text and the line
    // can move on, advance once.
    public void ResumeIfWaitingForAdvance()
    {
        if (!isWaitingForManualAdvance) return;
        if (IsChoice() || IsCurrentDialogEnd()) return;
        if (clientBubble.typewriter.isShowingText
            || playerBubble.typewriter.isShowingText
            || secBubble.typewriter.isShowingText) return;
        // A line skipped mid-typing settles its end action before the advance.
        if (isSkipCurrentDialog)
        {
            isSkipCurrentDialog = false;
            currentDialog.ExecuteEndAction();
        }
        ContinueConversation();
    }

    public void EndConversation()
    {
        // Bumping the epoch makes every scheduled flow step of this conversation inert. Their
        // coroutines are not stopped here.
        conversationEpoch++;
        ClearPendingAdvance();
        Debug.Log("<color=blue>Conversation Ended!</color>");
        HideBubbles();
        HideChoiceBubble();
        // Cleared last. Delayed end-action callbacks compare against it to tell whether their line
        // is still shown.
        currentDialog = null;
    }

    public bool IsChoice()
    {
        if (currentDialog == null) return false;
        return currentDialog.choices.Count != 0;
    }

    public void HideChoiceBubble()
    {
        foreach (var bubble in dialogChoiceBubbles)
        {
            bubble.gameObject.SetActive(false);
        }
    }

    public void HideAllDialogUI()
    {
        HideChoiceBubble();
        this.clientBubble.gameObject.SetActive(false);
        this.playerBubble.gameObject.SetActive(false);
        clientNameBubble.SetActive(false);
    }

    public void SelectChoice(int index)
    {
        Debug.Log("Choice Selected");
        // this automatically handles choices that ended the conversation: no valid line to follow so close the bubble.
        if (currentDialog == null || index >= currentDialog.choices.Count)
        {
            // A missing line or an out-of-range index only hides the choices; the conversation is
            // not ended here.
            HideChoiceBubble();
        }
        else if (!currentDialog.IsChoiceEnabledAt(index))
        {
            // A disabled choice is ignored and the choices stay up.
            return;
        }
        else
        {
            if (currentDialog.choices[index].Item3 != null)
            {
                Debug.Log("Choice Action Executed!");
                currentDialog.choices[index].Item3();
            }
            // The chosen line's text served as its choice label, so it is not shown again. After
            // the pause, ContinueConversation moves on to its nextDialogue.
            currentDialog = currentDialog.choices[index].Item2;
            HideChoiceBubble();
            ScheduleFlow(0.5f, ContinueConversation);
        }
    }

    public void DisplayChoice()
    {
        // A line must not have more choices than dialogChoiceBubbles holds.
        for (int i = 0; i < currentDialog.choices.Count; i++)
        {
            dialogChoiceBubbles[i].gameObject.SetActive(true);
            // Resolved before plainText is read, as for spoken lines.
            LocGenderHelper.ResolveDialogueLine(currentDialog.choices[i].Item2);
            dialogChoiceBubbles[i].TMP.text = currentDialog.choices[i].Item2.plainText;
            dialogChoiceBubbles[i].SetInteractable(currentDialog.IsChoiceEnabledAt(i));
        }
    }

    public void DisplayClientText(Dialogue dialogue)
    {
        // Mark the line as displayed and not yet completed.
        displayingUncompletedDialog = dialogue;
        LocGenderHelper.ResolveDialogueLine(dialogue);
        // Only one speaker bubble is shown at a time.
        HideBubbles();
        clientBubble.typewriter.StopShowingText();
        if (PlayerStore.Instance.currentClientInstance != null) {
            clientNameBubble.SetActive(true);
            this.clientNameTMP.text = PlayerStore.Instance.currentClientInstance.GetClientBlueprint().displayName;
            UpdateDialogHistory("<color=#eb4034>" + PlayerStore.Instance.currentClientInstance.GetClientBlueprint().displayName + ":</color> " + dialogue.plainText);
        }
        else {
            clientNameBubble.SetActive(false);
            UpdateDialogHistory("<color=#eb4034>Customer :</color> " + dialogue.plainText);
        }
        // Reset on every line so a typewriter setting changed mid-game applies to the next line.
        clientBubble.typewriter.hideAppearancesOnSkip = false;
        clientBubble.gameObject.SetActive(true);
        clientBubble.typewriter.ShowText(dialogue.plainText);
        // With the typewriter off, the text is skipped to full at once with its appearance effects
        // hidden.
        if (!EmporiumOption.Instance.enableTypewriterEffect)
        {
            clientBubble.typewriter.hideAppearancesOnSkip = true;
            clientBubble.typewriter.SkipTypewriter();
        }

        SetClientBubbleColor();

    }

    /// <summary>
    /// Same order as DisplayClientText, except that the history names the security officer and the
    /// security name bubble is shown.
    /// </summary>
    public void DisplaySecText(Dialogue dialogue)
    {
        displayingUncompletedDialog = dialogue;
        LocGenderHelper.ResolveDialogueLine(dialogue);
        clientBubble.typewriter.StopShowingText();
        HideBubbles();
        if (PlayerStore.Instance.currentClientInstance != null)
        {
            this.clientNameTMP.text = PlayerStore.Instance.currentClientInstance.GetClientBlueprint().displayName;   // update once
            UpdateDialogHistory("<color=#eb4034>" + LocHelper.GetLocalizedClientName("name_security_officer") + ":</color> " + dialogue.plainText);
        } else
        {
            clientNameBubble.SetActive(false);
            UpdateDialogHistory("<color=#eb4034>Customer :</color> " + dialogue.plainText);
        }
        secBubble.typewriter.hideAppearancesOnSkip = false;
        secNameBubble.gameObject.SetActive(true);
        secBubble.gameObject.SetActive(true);
        secBubble.typewriter.ShowText(dialogue.plainText);

        SetClientBubbleColor();
        if (!EmporiumOption.Instance.enableTypewriterEffect)
        {
            secBubble.typewriter.hideAppearancesOnSkip = true;
            secBubble.typewriter.SkipTypewriter();
        }
    }

    // Picks the client bubble sprites from the bubble color or, by default, the faction.
    public void SetClientBubbleColor()
    {
        if (PlayerStore.Instance.currentClientInstance != null)
        {
            string color = PlayerStore.Instance.currentClientInstance.GetClientBlueprint().bubbleColor;
            StoreClient client = PlayerStore.Instance.currentClientInstance.GetClientBlueprint();
            // An unset, empty or "DEFAULT" bubble color falls back to the faction. Tourists share
            // the upper-level look.
            if (color == null || color.Equals("") || color.Equals("DEFAULT"))
            {
                if (client.clientFaction.Equals("FACTION_SECURITY"))
                {
                    SetColor("sec");
                }
                else if (client.clientFaction.Equals("FACTION_BLACK_MARKET"))
                {
                    SetColor("dark");
                }
                else if (client.clientFaction.Equals("FACTION_REVOLUTION"))
                {
                    SetColor("greenrev");
                }
                else if (client.clientFaction.Equals("FACTION_UPPER_LEVEL"))
                {
                    SetColor("upper");
                }
                else if (client.clientFaction.Equals("FACTION_TOURIST"))
                {
                    SetColor("upper");
                }
                else
                {
                    SetColor("default");
                }
            }
            else
            {
                if (StoreUIManager.Instance.dialogBubbleList.IsContainKey(color))
                {
                    // The name bubble uses the color key and the speech bubble uses the same key
                    // with "p" appended, for example "sec" and "secp".
                    clientBubble.backgroundImage.sprite = StoreUIManager.Instance.dialogBubbleList.GetSprite(color + "p");
                    clientNameBubbleImage.sprite = StoreUIManager.Instance.dialogBubbleList.GetSprite(color);
                }
                else
                {
                    clientNameBubbleImage.sprite = StoreUIManager.Instance.dialogBubbleList.GetSprite("default");
                    clientBubble.backgroundImage.sprite = StoreUIManager.Instance.dialogBubbleList.GetSprite("defaultp");
                }
            }
        }
        else
        {
            SetColor("default");
        }
    }

    private void SetColor(string color)
    {
        clientBubble.backgroundImage.sprite = StoreUIManager.Instance.dialogBubbleList.GetSprite(color + "p");
        clientNameBubbleImage.sprite = StoreUIManager.Instance.dialogBubbleList.GetSprite(color);
    }

    public void DisplayerPlayerText(Dialogue dialogue)
    {
        displayingUncompletedDialog = dialogue;
        LocGenderHelper.ResolveDialogueLine(dialogue);
        playerBubble.typewriter.StopShowingText();
        HideBubbles();
        playerBubble.gameObject.SetActive(true);
        playerBubble.typewriter.hideAppearancesOnSkip = false;
        playerBubble.typewriter.ShowText(dialogue.plainText);
        if (!EmporiumOption.Instance.enableTypewriterEffect)
        {
            playerBubble.typewriter.hideAppearancesOnSkip = true;
            playerBubble.typewriter.SkipTypewriter();
        }
        UpdateDialogHistory("<color=#6ecf5f>Player:</color> " + dialogue.plainText);
    }

    public void HideBubbles()
    {
        StopAllTypewriters();        // Firstly stop all typewriters (prevent concurrent sound).
        clientNameBubble.SetActive(false);
        secNameBubble.SetActive(false);
        clientBubble.gameObject.SetActive(false);
        playerBubble.gameObject.SetActive(false);
        secBubble.gameObject.SetActive(false);
    }

    private void StopAllTypewriters()
    {
        // (.StopShowingText() also stop multiple Invoke calling)
        clientBubble.typewriter.StopShowingText();
        playerBubble.typewriter.StopShowingText();
        secBubble.typewriter.StopShowingText();
    }

    // SINGLE TEXT EVENT
    public void PlayClientSingleText(string text)
    {
        // Bypasses the conversation state: there is no history entry and no line tracking, and
        // other bubbles stay as they are. A current client must exist, since its name is read
        // below.
        clientBubble.gameObject.SetActive(true);
        // Single-text events bypass DisplayClientText, so resolve the customer's
        // grammatical gender here against the current bubble client.
        clientBubble.typewriter.ShowText(LocGenderHelper.ResolveForCurrentClient(text));
        clientNameBubble.SetActive(true);
        this.clientNameTMP.text = PlayerStore.Instance.currentClientInstance.GetClientBlueprint().displayName;
    }

    public void PlayPlayerSingleText()
    {

    }

    public void CurrentClientLeave(float time = 1)
    {
        // Zero dismisses at once, and any other value waits that long. The delayed dismissal is
        // not tracked, so InterruptDialog does not cancel it.
        if (time == 0)
        {
            PlayerStore.Instance.DismissCurrentClient(false, true, true);
        }
        else
        {
            StartCoroutine(MetaHelper.WaitAndDo(time, () =>
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            }));
        }
    }

    // Runs every pending delayed end action at once.
    public void FlushScheduledEndActions()
    {
        if (scheduledEndActionLines.Count == 0) return;
        // Copied and cleared first so the loop does not run over a list that end actions may
        // change.
        var pending = new List<Dialogue>(scheduledEndActionLines);
        scheduledEndActionLines.Clear();
        foreach (var line in pending)
        {
            // Same rule as the delayed callback: only a still-shown final line without choices
            // ends the conversation.
            if (currentDialog == line && line.nextDialogue == null && line.choices.Count == 0)
            {
                EndConversation();
            }
            line.ExecuteEndAction();
        }
        // One ownership check after all actions rather than one per line.
        CheckOwned();
    }

    // A conversation can be set aside and resumed later.
    public bool HasPausedConversation => pausedDialog != null;

    private Dialogue pausedDialog;
    private bool pausedLineWasDisplayed;

    public void PauseConversation()
    {
        pausedDialog = currentDialog;
        // Whether the paused line had already been fully displayed.
        pausedLineWasDisplayed = pausedDialog != null && displayingUncompletedDialog != pausedDialog;
        // Goes through InterruptDialog, so a line still being typed has its end action settled
        // now.
        InterruptDialog();
        HideChoiceBubble();
    }

    public void ClearPausedConversation()
    {
        pausedDialog = null;
    }

    // Reopens the paused conversation. A line that was still being typed is
    // shown again; a fully displayed line either shows its choices again or
    // moves on to the next line.
    public bool ResumeConversation()
    {
        var paused = pausedDialog;
        bool wasDisplayed = pausedLineWasDisplayed;
        // Cleared before the checks, so a resume without a client discards the paused line.
        pausedDialog = null;
        if (paused == null || PlayerStore.Instance.currentClientInstance == null) return false;
        // Clears anything started since the pause, settling its end action if it was mid-typing.
        InterruptDialog();
        conversationEpoch++;
        currentDialog = paused;
        ClearPendingAdvance();
        // A fully shown line with choices is shown again so its choices reappear; a line without
        // choices advances.
        if (wasDisplayed)
        {
            if (paused.choices.Count > 0)
            {
                DisplayLine(paused);
            }
            else
            {
                ContinueConversation();
            }
        }
        else
        {
            DisplayLine(paused);
        }
        return true;
    }

    private void DisplayLine(Dialogue line)
    {
        if (line.title.Equals(PLAYER))
        {
            DisplayerPlayerText(line);
        }
        else if (line.title.Equals(SEC))
        {
            DisplaySecText(line);
        }
        else
        {
            DisplayClientText(line);
        }
    }

    public void InterruptDialog()
    {
        // The epoch bump makes pending flow steps inert, and StopAllTrackedDialogueCoroutines
        // below also stops them. Delayed end actions keep running.
        conversationEpoch++;
        // Interrupting a line still being typed must settle its end action: it may
        // have paid, or spent a one-time trigger the rest of the script hinges on.
        if (currentDialog != null && currentDialog == displayingUncompletedDialog)
        {
            displayingUncompletedDialog = null;
            currentDialog.ExecuteEndAction();
            CheckOwned();
        }
        ClearPendingAdvance();
        displayingUncompletedDialog = null;

        clientBubble.typewriter.StopShowingText();
        playerBubble.typewriter.StopShowingText();
        secBubble.typewriter.StopShowingText();
        RemoveCurrentDialog();
        clientBubble.gameObject.SetActive(false);
        clientNameBubble.gameObject.SetActive(false);
        secBubble.gameObject.SetActive(false);
        secNameBubble.gameObject.SetActive(false);
        playerBubble.gameObject.SetActive(false);
        StopAllTrackedDialogueCoroutines();
    }

    public void RemoveCurrentDialog()
    {
        Debug.Log("Current Dialog Removed");
        currentDialog = null;
    }

    public void RemoveCustomerDialogue()
    {
        if (PlayerStore.Instance.currentClientInstance != null &&
            PlayerStore.Instance.currentClientInstance.GetClientBlueprint().mainDialogue != null)
        {
            PlayerStore.Instance.currentClientInstance.GetClientBlueprint().mainDialogue = null;
        }
    }

    public void SetCurrentDialog(Dialogue dialogue)
    {
        currentDialog = dialogue;
    }

    public Dialogue GetCurrentDialog()
    {
        return currentDialog;
    }

    public void StopAllTrackedDialogueCoroutines()
    {
        if (activeCoroutines.Count > 0)
        {
            Debug.Log("Dialog Correctly Ended thanks to Stop coroutine Function");
        }

        foreach (var coroutine in activeCoroutines)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }
        activeCoroutines.Clear();
    }

    /// <summary>
    /// Builds a one-line dialogue. The priority rule of StartDialogue applies and its result is
    /// discarded, so a refused line is dropped without notice.
    /// </summary>
    public static void PlayQuickDialogue(int priority, string speaker, string text)
    {
        Dialogue dialogue = new Dialogue();
        dialogue.SetText(speaker, text);
        dialogue.priority = priority;
        Instance.StartDialogue(dialogue);
    }

    /// <summary>
    /// call this if we're in normal mode (not in shooting mode)
    /// </summary>
    public void SetNormalMode()
    {
        // Restores the heights recorded in Start; x and z are kept.
        clientBubble.transform.localPosition = new Vector3(clientBubble.transform.localPosition.x, defaultModeY, clientBubble.transform.localPosition.z);
        clientNameBubble.transform.localPosition = new Vector3(clientNameBubble.transform.localPosition.x, defaultModeYName, clientNameBubble.transform.localPosition.z);
        ApplyBubbleScale();
    }

    /// <summary>
    /// call this if we're in shooting mode
    /// </summary>
    public void SetShootingMode()
    {
        clientBubble.transform.localPosition = new Vector3(clientBubble.transform.localPosition.x, shootingModeY, clientBubble.transform.localPosition.z);
        clientNameBubble.transform.localPosition = new Vector3(clientNameBubble.transform.localPosition.x, shootingModeYName, clientNameBubble.transform.localPosition.z);
        ApplyBubbleScale();
    }

    private float defaultModeY;
    private float defaultModeYName;
    /// <summary>
    /// Shooting-mode heights in local units for the client bubble and its name bubble.
    /// </summary>
    private float shootingModeY = 54;
    private float shootingModeYName = 70;
    private readonly DialogBubbleScaler bubbleScaler = new DialogBubbleScaler();
    // Advance gate: when on, a finished line waits for Z/click/button
    // instead of advancing by itself.
    public bool isSkipCurrentDialog = false;
    /// <summary>
    /// Set while a fully shown line waits for input. While it is set, StartDialogue lets an equal
    /// or lower priority dialogue take over if the rest of the chain carries no consequence.
    /// </summary>
    public bool isWaitingForManualAdvance = false;
    // The next line is queued on an auto-advance delay (not held for input).
    private bool isAutoAdvancePending;
    // The final line is shown and its EndConversation is scheduled.
    private bool isEndPending;

    public int isConversationActiveFlag = 0;

    /// <summary>
    /// While set, ContinueConversation skips its client and shot checks.
    /// </summary>
    public bool isSecMonologuePlaying = false;

    // The line that is shown but not yet fully displayed.
    private Dialogue displayingUncompletedDialog = null;
    // One singular Dialogue may be used in different dialog state.
    // Eg.1: Price Set & Wait for Decision
    // Eg.2: Price Set & Angry & Leave
    // WARNING: Action will be repeat! (Not Expected!)
}
