/*
 * Drives a phone conversation as a linked chain of Dialogue nodes. StartDialogue shows the first
 * node in the client or player bubble. Once a bubble's text has finished showing,
 * OnCurrentTextDisplayed decides whether to show choices, queue a timed advance, wait for a click
 * or schedule the close, and ContinueConversation steps to nextDialogue. Bubble clicks reach
 * OnAdvancePressed, which skips a running typewriter before advancing. Delayed steps go through
 * ScheduleFlow, where conversationEpoch drops callbacks from a conversation that was since
 * restarted, ended or interrupted, and advanceSerial drops stale auto-advances within one
 * conversation.
 */
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class DialoguePhoneUIManager : MonoBehaviour
{
    public static DialoguePhoneUIManager Instance { get; private set; }

    /// <summary>
    /// The node being shown or last shown. Null means no conversation is running, and most flow
    /// methods return early on it.
    /// </summary>
    public Dialogue currentDialog;
    public TextBubble clientBubble;
    public TextBubble playerBubble;
    public GameObject clientNameBubble;
    public Image clientNameBubbleImage;
    public TextMeshProUGUI clientNameTMP;
    /// <summary>
    /// Indexed in step with currentDialog.choices in DisplayChoice, so it needs at least as many
    /// entries as the longest choice list.
    /// </summary>
    public List<DialogChoiceBubble> dialogChoiceBubbles;
    /// <summary>
    /// A dialogue whose title equals this string goes to the player bubble; any other title goes to
    /// the client bubble.
    /// </summary>
    public const string PLAYER = "PLAYER";
    public int isConversationActiveFlag = 0;

    /// <summary>
    /// Only coroutines started through ScheduleFlow are added here;
    /// StopAllTrackedDialogueCoroutines stops them and empties the list.
    /// </summary>
    private List<Coroutine> activeCoroutines = new();

    private readonly DialogBubbleScaler bubbleScaler = new DialogBubbleScaler();

    // Generation epoch: bumped on every StartDialogue / InterruptDialog / EndConversation,
    // so stray pending coroutines from an earlier conversation cannot mutate the new one.
    private int conversationEpoch = 0;

    // Set when the player skipped the typewriter of the current bubble.
    public bool isSkipCurrentDialog = false;

    // True when the current bubble finished displaying and we're waiting for a click to advance.
    public bool isWaitingForManualAdvance = false;

    // True when an auto-advance (timer) is already queued for the current bubble.
    private bool isAutoAdvancePending = false;

    // Bumped whenever a new auto-advance is queued or a manual advance happens, so
    // later coroutine invocations can detect being obsolete and no-op.
    private int advanceSerial = 0;

    // True when currentDialog has reached the end of its chain (no nextDialogue).
    private bool isEndPending = false;

    // The dialogue whose bubble is currently on screen. Cleared in OnCurrentTextDisplayed
    // once the typewriter finishes. ContinueConversation uses it to detect an advance
    // that arrived mid-typewriter, so the bubble's endAction is not lost.
    private Dialogue displayingUncompletedDialog = null;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // A duplicate destroys only this component, not its GameObject, and returns before
            // Instance is reassigned.
            Destroy(this);
            return;
        }

        Instance = this;
    }

    /// <summary>
    /// Runs action after delay seconds unless the epoch changed in between. Example: scheduled at
    /// epoch 3, EndConversation raises it to 4, and the callback sees 3 != 4 and does nothing.
    /// </summary>
    private void ScheduleFlow(float delay, Action action)
    {
        int epoch = conversationEpoch;
        activeCoroutines.Add(StartCoroutine(MetaHelper.WaitAndDo(delay, () =>
        {
            if (epoch != conversationEpoch) return;
            action();
        })));
    }

    /// <summary>
    /// Captures advanceSerial at queue time. If a click reaches ContinueConversation first,
    /// ClearPendingAdvance raises the serial (say 7 to 8), and this timer sees 7 != 8 and skips its
    /// own advance.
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

    /// <summary>
    /// Invalidates queued auto-advances and resets all per-bubble advance flags. It leaves
    /// conversationEpoch alone, so other ScheduleFlow callbacks such as DisplayChoice still run.
    /// </summary>
    private void ClearPendingAdvance()
    {
        advanceSerial++;
        isAutoAdvancePending = false;
        isWaitingForManualAdvance = false;
        isEndPending = false;
        isSkipCurrentDialog = false;
    }

    private bool IsAnyBubbleTyping()
    {
        return IsBubbleTyping(clientBubble) || IsBubbleTyping(playerBubble);
    }

    /// <summary>
    /// Requires the bubble to be active in the hierarchy, so a hidden bubble whose typewriter still
    /// reports isShowingText does not count as typing.
    /// </summary>
    private static bool IsBubbleTyping(TextBubble bubble)
    {
        return bubble.gameObject.activeInHierarchy
            && bubble.typewriter.isShowingText;
    }

    private void StopAllTypewriters()
    {
        clientBubble.typewriter.StopShowingText();
        playerBubble.typewriter.StopShowingText();
    }

    /// <summary>
    /// Uses activeSelf, so a typewriter is skipped only on a bubble that is switched on.
    /// </summary>
    private void SkipTypewriters()
    {
        if (clientBubble.gameObject.activeSelf)
            clientBubble.typewriter.SkipTypewriter();
        if (playerBubble.gameObject.activeSelf)
            playerBubble.typewriter.SkipTypewriter();
    }

    // Input handler invoked when the player clicks the dialogue.
    //   - While a typewriter is running: the press skips the typewriter.
    //   - When the bubble is idle: advance to the next dialogue, or
    //     finish the conversation if this is the last bubble.
    public void OnAdvancePressed()
    {
        // First priority: if any bubble is mid-typewriter, treat this press as a "skip
        // typewriter" action regardless of whether the conversation is otherwise idle.
        if (IsAnyBubbleTyping())
        {
            // The flag makes OnCurrentTextDisplayed use its short 0.01-second advance or a click
            // wait instead of the speed-scaled delay; choice nodes go to DisplayChoice either way,
            // so they leave it unset.
            if (currentDialog != null && !IsChoice())
                isSkipCurrentDialog = true;
            SkipTypewriters();
            return;
        }

        // Choice nodes move on only through SelectChoice, so clicks do nothing once their text is
        // shown.
        if (currentDialog == null || IsChoice()) return;

        // Last bubble is fully shown — close and fire its endAction.
        if (isEndPending)
        {
            FinishConversationNow();
            return;
        }

        // Either an auto-advance is queued (interrupt it) or we're waiting manually.
        if (isWaitingForManualAdvance || isAutoAdvancePending)
        {
            // ContinueConversation raises advanceSerial, so a timer already queued for this bubble
            // won't advance a second time.
            ContinueConversation();
        }
    }

    /// <summary>
    /// Keeps the node before EndConversation nulls currentDialog, then runs its endAction after the
    /// UI is closed. The epoch bump also cancels the delayed EndConversation queued by
    /// OnCurrentTextDisplayed.
    /// </summary>
    private void FinishConversationNow()
    {
        Dialogue dialogToEnd = currentDialog;
        EndConversation();
        if (dialogToEnd != null)
            dialogToEnd.ExecuteEndAction();
    }

    private void Start()
    {
        bubbleScaler.Register(clientBubble);
        // The name bubble scales together with clientBubble.
        bubbleScaler.Register(clientNameBubble, clientBubble);
        bubbleScaler.Register(playerBubble);
        for (int i = 0; i < dialogChoiceBubbles.Count; i++)
        {
            // Choice bubbles after the first are registered against the first one, in the same way
            // as the name bubble against clientBubble.
            bubbleScaler.Register(dialogChoiceBubbles[i], i == 0 ? null : dialogChoiceBubbles[0]);
        }
        ApplyBubbleScale();

        // Hook both bubbles and the name bubble so the player can advance by clicking
        // anywhere on the visible dialog.
        DialogBubbleClickAdvance.Attach(clientBubble.gameObject, OnBubbleClicked);
        DialogBubbleClickAdvance.Attach(playerBubble.gameObject, OnBubbleClicked);
        DialogBubbleClickAdvance.Attach(clientNameBubble, OnBubbleClicked);
    }

    public void ApplyBubbleScale()
    {
        bubbleScaler.Apply();
    }

    private void OnBubbleClicked()
    {
        // Dismisses the tutorial's advance hint before the click is handled.
        if (TutorialUIManager.Instance != null)
            TutorialUIManager.Instance.DismissAdvanceDialogHint();
        OnAdvancePressed();
    }

    private void Update()
    {
    }

    public Dialogue GetCurrentDialog()
    {
        return currentDialog;
    }

    public void UpdateDialogHistory(string text)
    {
        // Tags are stripped before queueing, and the history is capped at 100: adding a 101st line
        // dequeues the oldest.
        PlayerStore.Instance.dialogHistory.Enqueue(DialogUIManager.RemoveTag(text));
        if (PlayerStore.Instance.dialogHistory.Count > 100)
            PlayerStore.Instance.dialogHistory.Dequeue();
        if (RecorderUIManager.Instance != null)
            RecorderUIManager.Instance.RefreshUI();
    }

    public void StartDialogue(Dialogue dialogue)
    {
        // Bumped before anything else, so pending callbacks from a previous conversation are
        // dropped before startAction runs.
        conversationEpoch++;
        currentDialog = dialogue;
        ClearPendingAdvance();
        if (currentDialog.startAction != null)
        {
            Debug.Log("Start Action Executed!");
            currentDialog.startAction();
        }
        if (TutorialUIManager.Instance != null)
            TutorialUIManager.Instance.ShowAdvanceDialogHintIfArmed();
        if (currentDialog.title.Equals(PLAYER))
        {
            DisplayerPlayerText(currentDialog);
        }
        else
        {
            DisplayClientText(currentDialog);
        }
    }

    public void OnCurrentTextDisplayed()
    {
        // Cleared first, so ContinueConversation does not run this node's endAction a second time.
        displayingUncompletedDialog = null;

        if (currentDialog == null) return;

        if (currentDialog.endAction != null)
        {
            // Kept in a local because currentDialog will have moved by the time the 1.1-second
            // delay ends; this coroutine is started directly, so the epoch check does not apply to
            // it.
            Dialogue currentDialogTemp = currentDialog;
            StartCoroutine(MetaHelper.WaitAndDo(1.1f, () =>
            {
                Debug.Log("Phone End Action Executed!");
                currentDialogTemp.ExecuteEndAction();
            }));
        }

        if (IsChoice())
        {
            isSkipCurrentDialog = false;
            // Choices appear after the speed-scaled 0.85 base plus the typewriter delay, through
            // ScheduleFlow so a restart drops them.
            ScheduleFlow(DialogUIManager.ScaleByDialogSpeed(0.85f) + DialogUIManager.GetTypewriterDelay(), DisplayChoice);
        }
        else if (!IsCurrentDialogEnd())
        {
            // A skipped bubble does not wait out the reading delay: with auto-advance on it moves
            // on after 0.01 seconds, otherwise it waits for a click.
            if (isSkipCurrentDialog)
            {
                isSkipCurrentDialog = false;

                if (EmporiumOption.Instance.autoNextDialog)
                    ScheduleAutoAdvance(0.01f);
                else
                    isWaitingForManualAdvance = true;
            }
            else if (EmporiumOption.Instance.autoNextDialog)
            {
                ScheduleAutoAdvance(DialogUIManager.ScaleByDialogSpeed(0.99f) + DialogUIManager.GetTypewriterDelay());
            }
            else
            {
                isWaitingForManualAdvance = true;
            }
        }
        else
        {
            // currentDialog is the last bubble (no nextDialogue): close the
            // conversation after a delay.
            isSkipCurrentDialog = false;
            // Lets a click during this delay close at once through FinishConversationNow, which
            // also runs the endAction; the timed EndConversation does not run it here.
            isEndPending = true;
            ScheduleFlow(DialogUIManager.ScaleByDialogSpeed(1f) + DialogUIManager.GetTypewriterDelay(), EndConversation);
        }
    }

    public bool IsCurrentDialogEnd()
    {
        // Also true when no conversation is running, so callers can treat a null dialog like the
        // end of the chain.
        if (currentDialog == null) return true;
        if (currentDialog.nextDialogue == null) return true;
        return false;
    }

    public void ContinueConversation()
    {
        // Cancels any timer or click wait queued for the bubble being left before the step is
        // taken.
        ClearPendingAdvance();

        if (currentDialog == null)
        {
            currentDialog = null;
            return;
        }

        // If the bubble we're leaving is the one still on screen, the swap interrupted
        // its typewriter, so its own endAction would be lost. Fire it now so the
        // action still happens.
        if (currentDialog == displayingUncompletedDialog)
        {
            displayingUncompletedDialog = null;
            currentDialog.ExecuteEndAction();
        }

        // After SelectChoice, currentDialog is the chosen choice's node, whose text was already
        // shown on its choice bubble, so the flow goes on from that node's nextDialogue.
        currentDialog = currentDialog.nextDialogue;

        if (currentDialog != null && currentDialog.startAction != null)
        {
            Debug.Log("Start Action Executed!");
            currentDialog.startAction();
        }

        // Running off the end of the chain closes the conversation without calling an endAction
        // here.
        if (currentDialog == null)
        {
            EndConversation();
            return;
        }

        if (currentDialog.title.Equals(PLAYER))
        {
            DisplayerPlayerText(currentDialog);
        }
        else
        {
            DisplayClientText(currentDialog);
        }
    }

    public void ResumeIfWaitingForAdvance()
    {
        // Acts only when a click wait is pending, a next node exists, the node is not a choice,
        // and neither typewriter is still showing text.
        if (!isWaitingForManualAdvance) return;
        if (IsCurrentDialogEnd() || IsChoice()) return;

        if (clientBubble.typewriter.isShowingText || playerBubble.typewriter.isShowingText) return;

        if (isSkipCurrentDialog)
        {
            isSkipCurrentDialog = false;
            // The skip flag's endAction runs before ContinueConversation moves currentDialog away.
            currentDialog.ExecuteEndAction();
        }

        ContinueConversation();
    }

    public void EndConversation()
    {
        // The epoch bump makes every pending ScheduleFlow callback a no-op. Choice bubbles are not
        // hidden here; HideAllDialogUI and InterruptDialog do that.
        conversationEpoch++;
        ClearPendingAdvance();

        currentDialog = null;

        Debug.Log("Conversation Ended!");
        clientBubble.gameObject.SetActive(false);
        playerBubble.gameObject.SetActive(false);
        clientNameBubble.SetActive(false);
    }

    public bool IsChoice()
    {
        // Reads currentDialog without a null check. Each caller here checks it first;
        // ResumeIfWaitingForAdvance does so through IsCurrentDialogEnd's short-circuit.
        if (currentDialog.choices.Count == 0) return false;
        return true;
    }

    public void DisplayChoice()
    {
        for (int i = 0; i < currentDialog.choices.Count; i++)
        {
            dialogChoiceBubbles[i].gameObject.SetActive(true);
            // Item2 is the choice's target node. Its line is resolved before plainText is copied,
            // and IsChoiceEnabledAt decides whether the bubble can be pressed.
            LocGenderHelper.ResolveDialogueLine(currentDialog.choices[i].Item2,
                LocGenderHelper.LocGender.Neutral,
                LocGenderHelper.LocRegister.Formal);
            dialogChoiceBubbles[i].TMP.text = currentDialog.choices[i].Item2.plainText;
            dialogChoiceBubbles[i].SetInteractable(currentDialog.IsChoiceEnabledAt(i));
        }

    }

    public void HideChoiceBubble()
    {
        foreach (var choice in dialogChoiceBubbles)
        {
            choice.gameObject.SetActive(false);
        }
    }

    public void HideAllDialogUI()
    {
        HideChoiceBubble();
        clientBubble.gameObject.SetActive(false);
        playerBubble.gameObject.SetActive(false);
        clientNameBubble.SetActive(false);
    }

    public void SelectChoice(int index)
    {
        // An out-of-range index or a finished conversation only hides the bubbles. A disabled
        // choice returns and leaves them shown.
        if (currentDialog == null || index >= currentDialog.choices.Count)
        {
            HideChoiceBubble();
            return;
        }
        if (!currentDialog.IsChoiceEnabledAt(index))
            return;

        if (currentDialog.choices[index].Item3 != null)
        {
            Debug.Log("Choice Action Executed!");
            // The choice's own action runs before currentDialog moves to the chosen node.
            currentDialog.choices[index].Item3();
        }
        currentDialog = currentDialog.choices[index].Item2;
        HideChoiceBubble();
        // ContinueConversation runs 0.5 seconds later through ScheduleFlow, so an interrupt or
        // restart in between cancels it.
        ScheduleFlow(0.5f, ContinueConversation);
    }

    // 节点相关

    public void DisplayClientText(Dialogue dialogue)
    {
        // Marks this node as uncompleted until OnCurrentTextDisplayed. An advance mid-typewriter
        // then fires its endAction in ContinueConversation.
        displayingUncompletedDialog = dialogue;
        LocGenderHelper.ResolveDialogueLine(dialogue,
            LocGenderHelper.LocGender.Neutral,
            LocGenderHelper.LocRegister.Formal);
        // Both typewriters are stopped and both bubbles hidden before the new text starts, so only
        // one bubble types at a time.
        StopAllTypewriters();
        clientBubble.gameObject.SetActive(false);
        playerBubble.gameObject.SetActive(false);
        clientBubble.typewriter.StopShowingText();

        if (PhoneUIManager.Instance.currentPhoneClient != null)
        {
            clientNameBubble.SetActive(true);
            clientNameTMP.text = "<i>" + PhoneUIManager.Instance.currentPhoneClient.GetLocalizedDisplayName() + "</i>";
            UpdateDialogHistory("<color=#eb4034>" + PhoneUIManager.Instance.currentPhoneClient.GetLocalizedDisplayName() + ":</color> " + dialogue.plainText);
        }
        else
        {
            clientNameTMP.gameObject.SetActive(false);
            UpdateDialogHistory("<color=#eb4034>Customer :</color> " + dialogue.plainText);
        }

        clientBubble.typewriter.hideAppearancesOnSkip = false;
        clientBubble.gameObject.SetActive(true);
        clientBubble.typewriter.ShowText(dialogue.plainText);
        SetClientBubbleColor();

        // With the typewriter effect off, the text is skipped to its end right after ShowText,
        // with hideAppearancesOnSkip switched on for that skip.
        if (!EmporiumOption.Instance.enableTypewriterEffect)
        {
            clientBubble.typewriter.hideAppearancesOnSkip = true;
            clientBubble.typewriter.SkipTypewriter();
        }
    }

    /// <summary>
    /// Sprites are looked up by key: the key with a "p" suffix goes on the client bubble background
    /// and the plain key on the name bubble, as with "defaultp" and "default".
    /// </summary>
    public void SetClientBubbleColor()
    {
        if (PhoneUIManager.Instance.currentPhoneClient != null)
        {
            var defaultColor = "";
            if (StoreUIManager.Instance.dialogBubbleList.IsContainKey(defaultColor))
            {
                clientBubble.backgroundImage.sprite = StoreUIManager.Instance.dialogBubbleList.GetSprite(defaultColor + "p");
                clientNameBubbleImage.sprite = StoreUIManager.Instance.dialogBubbleList.GetSprite(defaultColor);
            }
            else
            {
                clientNameBubbleImage.sprite = StoreUIManager.Instance.dialogBubbleList.GetSprite("default");
                clientBubble.backgroundImage.sprite = StoreUIManager.Instance.dialogBubbleList.GetSprite("defaultp");
            }
        }
        else
        {
            clientNameBubbleImage.sprite = StoreUIManager.Instance.dialogBubbleList.GetSprite("default");
            clientBubble.backgroundImage.sprite = StoreUIManager.Instance.dialogBubbleList.GetSprite("defaultp");
        }


    }

    /// <summary>
    /// Same flow as DisplayClientText, but the name bubble is hidden and the history line is
    /// labelled as the player's.
    /// </summary>
    public void DisplayerPlayerText(Dialogue dialogue)
    {
        displayingUncompletedDialog = dialogue;
        LocGenderHelper.ResolveDialogueLine(dialogue,
            LocGenderHelper.LocGender.Neutral,
            LocGenderHelper.LocRegister.Formal);
        StopAllTypewriters();
        clientBubble.gameObject.SetActive(false);
        playerBubble.gameObject.SetActive(false);
        clientNameBubble.SetActive(false);

        playerBubble.typewriter.hideAppearancesOnSkip = false;
        playerBubble.gameObject.SetActive(true);
        playerBubble.typewriter.ShowText(dialogue.plainText);
        UpdateDialogHistory("<color=#6ecf5f>Player:</color> " + dialogue.plainText);

        if (!EmporiumOption.Instance.enableTypewriterEffect)
        {
            playerBubble.typewriter.hideAppearancesOnSkip = true;
            playerBubble.typewriter.SkipTypewriter();
        }
    }

    /// <summary>
    /// Shows text outside the Dialogue chain. No history line is added and
    /// displayingUncompletedDialog is not set, and the name comes from the current client's
    /// blueprint.
    /// </summary>
    public void PlayClientSingleText(string text)
    {
        clientBubble.gameObject.SetActive(true);
        clientBubble.typewriter.ShowText(text);
        clientNameBubble.SetActive(true);
        clientNameTMP.text = PlayerStore.Instance.currentClientInstance.GetClientBlueprint().displayName;
    }
    public void PlayPlayerSingleText()
    {

    }

    public void CurrentClientLeave(float time = 1)
    {
        // Waits time seconds, 1 by default, in a coroutine that is not tracked, then dismisses the
        // current client.
        StartCoroutine(MetaHelper.WaitAndDo(time, () =>
        {
            PlayerStore.Instance.DismissCurrentClient(false, true, true);
        }));
    }

    public void InterruptDialog()
    {
        // Unlike EndConversation, this also forgets the uncompleted bubble, hides the choice
        // bubbles and stops the tracked coroutines.
        conversationEpoch++;
        ClearPendingAdvance();
        displayingUncompletedDialog = null;
        clientBubble.typewriter.StopShowingText();
        playerBubble.typewriter.StopShowingText();
        currentDialog = null;
        clientBubble.gameObject.SetActive(false);
        clientNameBubble.gameObject.SetActive(false);
        playerBubble.gameObject.SetActive(false);
        foreach (var choice in dialogChoiceBubbles)
        {
            choice.gameObject.SetActive(false);
        }

        StopAllTrackedDialogueCoroutines();
    }

    public void StopAllTrackedDialogueCoroutines()
    {
        // Null handles are skipped, and the list is emptied afterwards so stopped handles don't
        // pile up.
        foreach (var coroutine in activeCoroutines)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }
        activeCoroutines.Clear();
    }

}
