/*
 * Runs the phone dialing screen as a singleton. Digits from on-screen buttons or the numeric
 * keypad build up currentNumber. 2.25 seconds after the last digit, Update calls StartCalling,
 * which rings for a randomly rolled number of seconds. HandleCall then either rejects the call or
 * starts a 1.5 second pickup sequence that ends in StartPhoneDialog. While isTalking is set, new
 * digits and the call timers are frozen until OnPhoneDialogEnd or StopCall resets the shared
 * timers, flags and number. AutoCall skips the dialing and ringing steps, but only for numbers
 * WillAnswerCall accepts, and it must stay in step with HandleCall's checks.
 */
using TMPro;
using UnityEngine;

public class PhoneUIManager : MonoBehaviour
{
    public static PhoneUIManager Instance { get; private set; }
    public GameObject phonePanel;

    public AudioSource phonePickup;
    public AudioSource phoneDrop;
    public AudioSource phoneCalling;
    public AudioSource phoneNoNumber;
    public AudioSource phoneClientDrop;
    public AudioSource phoneClientPickup;

    public PhoneBookUIManager phoneBookUIManager;

    /// <summary>
    /// Digits dialed so far as a plain number, so leading zeros are lost: dialing 0 then 5 gives 5.
    /// Zero means nothing is dialed.
    /// </summary>
    private long currentNumber = 0;

    /// <summary>
    /// Seconds left before the dialed number is called. StopCall sets it to -1 so Update's positive
    /// check ignores it.
    /// </summary>
    private float clickTimer = 0f;
    private const float clickWindow = 2.25f;

    bool isCalling = false;
    float callingTimer = 0f;
    /// <summary>
    /// Ring duration in seconds, rolled in StartCalling and compared with callingTimer.
    /// </summary>
    float callTimerRoll; 

    bool isTalking = false; 


    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Only this component is destroyed, not its GameObject, and the first instance stays
            // registered.
            Destroy(this);
        } 
        else
        {
            Instance = this;
        }

    }

    /// <summary>
    /// Counts down the pickup pause between an answered call and the dialog start; it only runs
    /// once isCalling is false.
    /// </summary>
    float sequenceTimer = 0f;

    public StorePhoneClient currentPhoneClient = null;

    public TextMeshProUGUI numberDisplay;
    public TextMeshProUGUI statusDisplay;

    /// <summary>
    /// True only while AutoCall's synchronous StartPhoneDialog call is running, so code reached
    /// from it can tell a quick-dial call apart.
    /// </summary>
    public bool isQuickDialCall { get; private set; } = false;

    private PhoneButton[] phoneButtons;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The dial window stops counting while a dialog is open, so typing cannot trigger a new
        // call mid-conversation.
        if (clickTimer > 0f && !isTalking)
        {
            clickTimer -= Time.deltaTime;
            if (clickTimer <= 0f)
            {
                StartCalling();
            }
        }

        if (isCalling && !isTalking)
        {
            callingTimer += Time.deltaTime;
            
            if (callingTimer >= callTimerRoll)
            {
                phoneCalling.Stop();
                isCalling = false;
                // The field is passed explicitly; HandleCall's parameter shadows it and it writes
                // this.currentNumber to reset.
                HandleCall(currentNumber);
            }
        }


        if (sequenceTimer > 0f && !isCalling)
        {
            sequenceTimer -= Time.deltaTime;
            
            if (sequenceTimer <= 0f)
            {
                StartPhoneDialog(currentNumber);
            }
        }

        if (phonePanel.activeSelf)
        {
            // A zero number shows an empty display instead of "0".
            numberDisplay.text = (currentNumber != 0) ? currentNumber.ToString() : "";
            
            // Only one keypad digit is handled per frame; the else-if chain favors the lowest
            // digit if several keys go down together.
            if (Input.GetKeyDown(KeyCode.Keypad0)) PressKeypad(0);
            else if (Input.GetKeyDown(KeyCode.Keypad1)) PressKeypad(1);
            else if (Input.GetKeyDown(KeyCode.Keypad2)) PressKeypad(2);
            else if (Input.GetKeyDown(KeyCode.Keypad3)) PressKeypad(3);
            else if (Input.GetKeyDown(KeyCode.Keypad4)) PressKeypad(4);
            else if (Input.GetKeyDown(KeyCode.Keypad5)) PressKeypad(5);
            else if (Input.GetKeyDown(KeyCode.Keypad6)) PressKeypad(6);
            else if (Input.GetKeyDown(KeyCode.Keypad7)) PressKeypad(7);
            else if (Input.GetKeyDown(KeyCode.Keypad8)) PressKeypad(8);
            else if (Input.GetKeyDown(KeyCode.Keypad9)) PressKeypad(9);
        }

    }

    public void StartCalling()
    {
        Debug.Log(currentNumber);
        phoneCalling.Play();
        isCalling = true;
        callingTimer = 0f;
        statusDisplay.text = LocHelper.GetLocalizedUI("ui_phone_calling");
        // The ring length is a whole number of seconds from the RNG helper, so every call rings
        // for a different time.
        callTimerRoll = RNG.GetRandomIntExculsive(1, 6);
    }

    /// <summary>
    /// Checks run in a fixed order: not responding, doesn't reach, client already at the store,
    /// then a supplier blocked by the LLAVOIDED perk. Any match clears the number and gives a
    /// no-answer result. Unknown numbers play the no-number sound. A number that passes every check
    /// starts the pickup sequence.
    /// </summary>
    public void HandleCall(long currentNumber)
    {
        // Call handled. Reset
        Debug.Log("Handle Call");

        // First, check for RespondChance
        if (StorePhoneClient.IsNumberExist(currentNumber) && PlayerStore.Instance.PhoneClientDict[currentNumber].phoneState == StorePhoneClient.PhoneState.NotResponding)
        {
            this.currentNumber = 0;
            phoneClientDrop.Play();
            statusDisplay.text = LocHelper.GetLocalizedUI("ui_phone_no_answer");
        }
        // Second, see if number doesn't reach
        else if (StorePhoneClient.IsNumberExist(currentNumber) && PlayerStore.Instance.PhoneClientDict[currentNumber].phoneState == StorePhoneClient.PhoneState.DoesntReach)
        {
            this.currentNumber = 0;
            NoNumber();
        }
        else if (StorePhoneClient.IsPhoneClientAtStore(currentNumber))
        {
            this.currentNumber = 0;
            phoneClientDrop.Play();
            statusDisplay.text = LocHelper.GetLocalizedUI("ui_phone_no_answer");
        }
        else if (StorePhoneClient.IsNumberExist(currentNumber))
        {
            var client = StorePhoneClient.GetPhoneClientByNumber(currentNumber);
            bool blocksSupplier = client != null
                && client.phoneClientType == StorePhoneClient.PhoneClientType.Supplier
                && StoreReputation.IsPerkUnlocked("LLAVOIDED");

            if (blocksSupplier)
            {
                this.currentNumber = 0;
                phoneClientDrop.Play();
                statusDisplay.text = LocHelper.GetLocalizedUI("ui_phone_no_answer");
            }
            else
            {
                // currentNumber is left set here, because StartPhoneDialog reads it when
                // sequenceTimer runs out.
                StartPhoneDialogSequence();
            }
        }
        else
        {
            NoNumber();
        }
    }

    public void StartPhoneDialogSequence()
    {
        phoneClientPickup.Play();
        sequenceTimer = 1.5f;
        statusDisplay.text = LocHelper.GetLocalizedUI("ui_phone_in_call");
    }

    /// <summary>
    /// If the client's GetCallDialog returns null, no dialog starts and isTalking stays false.
    /// </summary>
    public void StartPhoneDialog(long currentNumber)
    {
        // Call handled. Reset. Start Interactions
        if (!PlayerStore.Instance.PhoneClientDict.ContainsKey(currentNumber))
        {
            Debug.Log("A number that should exist is not found");
            return;
        }
        Dialogue dialogueToSend = PlayerStore.Instance.PhoneClientDict[currentNumber].GetCallDialog();
        if (dialogueToSend != null)
        {
            currentPhoneClient = PlayerStore.Instance.PhoneClientDict[currentNumber];
            currentPhoneClient.dialedBefore = true;
            isTalking = true;
            DialoguePhoneUIManager.Instance.StartDialogue(dialogueToSend);
        }
    }

    public void OnPhoneDialogEnd(bool playEndSound = true)
    {
        if (playEndSound)
        {
            phoneClientDrop.Play();
        }
        isTalking = false;
        currentNumber = 0;
        currentPhoneClient = null;
        statusDisplay.text = LocHelper.GetLocalizedUI("ui_phone_ready");
    }

    public void NoNumber()
    {
        phoneNoNumber.Play();
        currentNumber = 0;
        statusDisplay.text = LocHelper.GetLocalizedUI("ui_phone_no_answer");
    }



    public void OpenUI()
    {
        if (!phonePanel.activeSelf)
        {
            phonePickup.Play();
        }
        phonePanel.SetActive(true);

        // The phone book panel appears only if at least one known client is listed in it.
        if (IsPhoneBookShown()) {
            phoneBookUIManager.OpenUI();
        }
        else
        {
            phoneBookUIManager.CloseUI();
        }
        statusDisplay.text = LocHelper.GetLocalizedUI("ui_phone_ready");
    }

    public void CloseUI()
    {
        phoneBookUIManager.CloseUI();
        DialoguePhoneUIManager.Instance.InterruptDialog();
        phonePanel.SetActive(false);
        phoneDrop.Play();
        StopCall();
    }

    void PressKeypad(int number)
    {
        if (phoneButtons == null)
        {
            // The buttons are collected once, inactive ones included, so buttons added under the
            // panel later are not found.
            phoneButtons = phonePanel.GetComponentsInChildren<PhoneButton>(true);
        }

        foreach (PhoneButton phoneButton in phoneButtons)
        {
            if (phoneButton.number == number)
            {
                phoneButton.SimulateClick();
                return;
            }
        }

        // With no matching button, the digit is still dialed directly.
        PressNumber(number);
    }

    public void PressNumber(int number)
    {
        long actualNumber = number;
        // -1 acts as the hang-up key and clears the whole call state.
        if (number == -1)
        {
            StopCall();
        } 
        else
        {
            if (isTalking == false)
            {
                clickTimer = clickWindow;
                statusDisplay.text = LocHelper.GetLocalizedUI("ui_phone_dialing");
                currentNumber = currentNumber * 10 + actualNumber;
                // The number holds at most nine digits; a tenth drops the oldest one. Example:
                // 123456789 then 0 gives 1234567890, which is trimmed to "234567890". A leading
                // zero left by the trim vanishes on parsing.
                if (currentNumber > 999999999)
                {
                    string temp = currentNumber.ToString();
                    temp = temp.Substring(1);
                    currentNumber = long.Parse(temp);
                }
            }
        }
    }

    public void AutoCall(long number)
    {
        // StopCall clears any earlier call, dialog and timers before the new number is set.
        StopCall();
        currentNumber = number;

        // Check if the call will be answered before committing to a dialog. Quick dial still
        // bypasses the RespondChance roll for answerable numbers, but unanswered numbers (e.g. no
        // longer a LL) should ring out instead of opening the dialog anyway.
        if (WillAnswerCall(number))
        {
            isQuickDialCall = true;
            StartPhoneDialog(number);
            isQuickDialCall = false;

            // isTalking is only set when StartPhoneDialog found a dialog to open.
            if (isTalking)
            {
                phoneClientPickup.Play();
                statusDisplay.text = LocHelper.GetLocalizedUI("ui_phone_in_call");
            }
            else
            {
                // No dialog started. Ring out so the call treatment matches a regular unanswered number.
                phoneClientPickup.Play();
                // Restarting the dial window makes Update run the normal ring and HandleCall path
                // for this number.
                clickTimer = clickWindow;
            }
        }
        else
        {
            phoneClientPickup.Play();
            clickTimer = clickWindow; // let Update resolve it as unanswered via HandleCall
        }
    }

    // Mirrors the RespondChance/DoesntReach/AtStore/LLAVOIDED gates inside HandleCall, so quick dial
    // only honors numbers that would have picked up anyway.
    public static bool WillAnswerCall(long number)
    {
        // Each check uses the same order and conditions as HandleCall, so an answered quick dial
        // matches what normal dialing would do.
        if (!StorePhoneClient.IsNumberExist(number)) return false;
        if (PlayerStore.Instance.PhoneClientDict[number].phoneState == StorePhoneClient.PhoneState.NotResponding) return false;
        if (PlayerStore.Instance.PhoneClientDict[number].phoneState == StorePhoneClient.PhoneState.DoesntReach) return false;
        if (StorePhoneClient.IsPhoneClientAtStore(number)) return false;

        var client = StorePhoneClient.GetPhoneClientByNumber(number);
        bool blocksSupplier = client != null
            && client.phoneClientType == StorePhoneClient.PhoneClientType.Supplier
            && StoreReputation.IsPerkUnlocked("LLAVOIDED");
        if (blocksSupplier) return false;

        return true;
    }

    public void StopCall()
    {
        Debug.Log("Interrupt Call");
        clickTimer = -1;
        callingTimer = 0;
        sequenceTimer = 0;
        currentNumber = 0;
        // The dialog is interrupted before isTalking is cleared, so nothing is left talking on a
        // closed dialog.
        DialoguePhoneUIManager.Instance.InterruptDialog();
        isTalking = false;
        isCalling = false;
        phoneCalling.Stop();
        phoneNoNumber.Stop();
        phoneClientPickup.Stop();
        statusDisplay.text = LocHelper.GetLocalizedUI("ui_phone_ready");
    }


    public bool IsPhoneBookShown()
    {
        foreach (StorePhoneClient client in PlayerStore.Instance.PhoneClientDict.Values)
        {
            if (client.ShownInPhoneBook())
            {
                return true;
            }
        }
        return false;
    }
}
