/*
 * Builds every phone call in the game as a static factory that returns a Dialogue graph for
 * PhoneUIManager to play. Each supplier has the same three calls. An intro call ends by switching
 * that supplier's StorePhoneClient to Regular, calling UseService and queuing a free courier. A
 * regular call offers a basic order, a second order only once amountSpent reaches a threshold, and
 * a quit choice. A cooldown call reads currentCooldown. Reply lines for a branch are added inside
 * its AddChoice callback, and when PhoneUIManager.Instance.isQuickDialCall is set several builders
 * return the node after the greeting instead of the root.
 */
using QFSW.QC;
using UnityEngine;

/// <summary>
/// Holds no instance state: every member is a constant or a static builder, so callers use the
/// methods without an instance of this component.
/// </summary>
public class PhoneDialogList : MonoBehaviour {

    /// <summary>
    /// Order quantities only feed the localized order text. Delivery days feed both that text and
    /// the QueueFuturClient delay, so the promised delivery and the queued courier stay in step.
    /// For example, Red Imp order 2 says 16 units in 2 days and queues courrierRedImp 2 out.
    /// </summary>
    const int RED_IMP_ORDER1_QUANTITY = 8;
    const int RED_IMP_ORDER1_DELIVERY_DAYS = 1;

    const int RED_IMP_ORDER2_QUANTITY = 16;
    const int RED_IMP_ORDER2_DELIVERY_DAYS = 2;
    const int RED_IMP_UNLOCK_THRESHOLD = 400;

    const int CHEM_ORDER1_QUANTITY = 8;
    const int CHEM_ORDER1_DELIVERY_DAYS = 1;

    const int CHEM_ORDER2_QUANTITY = 16;
    const int CHEM_ORDER2_DELIVERY_DAYS = 2;
    const int CHEM_UNLOCK_THRESHOLD = 400;

    const int MINING_ORDER1_QUANTITY = 6;
    const int MINING_ORDER1_DELIVERY_DAYS = 1;

    const int MINING_ORDER2_QUANTITY = 12;
    const int MINING_ORDER2_DELIVERY_DAYS = 2;
    /// <summary>
    /// amountSpent level at which MiningRegular adds the second order choice: at 349 the menu shows
    /// order 1 and quit, at 350 it also shows order 2.
    /// </summary>
    const int MINING_UNLOCK_THRESHOLD = 350;

    const int PHARMA_ORDER1_QUANTITY = 5;
    const int PHARMA_ORDER1_DELIVERY_DAYS = 1;

    const int PHARMA_ORDER2_QUANTITY = 9;
    const int PHARMA_ORDER2_DELIVERY_DAYS = 2;
    /// <summary>
    /// amountSpent level at which PharmaRegular adds the second order choice; at 499 it is hidden,
    /// at 500 it appears.
    /// </summary>
    const int PHARMA_UNLOCK_THRESHOLD = 500;

    /// <summary>
    /// Only quoted in the odin_dropby line when the player accepts the merchant's offer.
    /// </summary>
    const int REV_MERCHANT_DELIVERY_DAYS = 2;

    /// <summary>
    /// Delay passed to QueueFuturClient for the free courier at the end of the Red Imp, chemist and
    /// mining intro calls.
    /// </summary>
    const int INTRO_COURIER_DELAY = 1;

    /// <summary>
    /// Single-line fallback call that ends the phone dialog when it closes and changes no client
    /// state.
    /// </summary>
    public static Dialogue BugDialog(){
        Dialogue dialogue = new Dialogue();

        string DN = "[BUG]";

        dialogue.SetText(DN,"If you are seeing this, then there is a bug")
            .SetEndAction(() => { PhoneUIManager.Instance.OnPhoneDialogEnd(true); });

        return dialogue;
    }

    /// <summary>
    /// Three scripted lines with no choices; the only effect is ending the phone dialog when the
    /// last line closes.
    /// </summary>
    public static Dialogue PhoneDialogTest(){

        Dialogue dialogue = new Dialogue();

        string DN1 = "[Unknown]";
        string DN2 = "PLAYER";

        dialogue.SetText(DN1,"Hello, we know who you are.")
            .NextDialogue()
            .SetText(DN1,"We are Watching you.")
            .NextDialogue()
            .SetText(DN2,"Who is this??")
            .SetEndAction(() => {  PhoneUIManager.Instance.OnPhoneDialogEnd(true);   });

        return dialogue;
    }

    /// <summary>
    /// The two choice nodes start with only the player's line. The operator's replies and the end
    /// action are appended inside each AddChoice callback, so a branch has no follow-up lines until
    /// its callback has run.
    /// </summary>
    public static Dialogue PhoneDialogSec(){
        Dialogue dialogueRoot = new Dialogue();

        string DN = "Security Phone Operator";

        string PlayerDN = "PLAYER";

        Dialogue dialogueReport  = new Dialogue();
        dialogueReport.SetText(PlayerDN, "[Report Wanted Criminal]");

        Dialogue dialogueStop  = new Dialogue();
        dialogueStop.SetText(PlayerDN, "[Stop]");

        dialogueRoot.SetText(DN,"This is Security Department")
            .NextDialogue()
            .SetText(DN,"How may I help you.")
            .AddChoice(DirectoryMaster.Item("$"),"", "", dialogueReport, () => {
                // Reporting calls PlayerStore.OnCustomerReported before ending the phone dialog;
                // the stop branch below ends the call without reporting anything.
                dialogueReport.NextDialogue().SetText(DN,"Understand, We will check it out.")
                    .NextDialogue()
                    .SetText(DN,"We will let you know tonight how it went.")
                    .SetEndAction(() => { PlayerStore.Instance.OnCustomerReported(); PhoneUIManager.Instance.OnPhoneDialogEnd(true); });
            }, null)
            .AddChoice(DirectoryMaster.Item("$"),"", "", dialogueStop, () => {
                dialogueStop.NextDialogue().SetText(DN,"Do not waste our time.")
                .NextDialogue()
                .SetText(DN,"You can be fined for this.")
                .SetEndAction(() => {  PhoneUIManager.Instance.OnPhoneDialogEnd(true); });
            }, null);

        return dialogueRoot;
    }

    /// <summary>
    /// No choices: the greeting's end action ends the phone dialog, closes the phone UI and then
    /// opens the commissary UI, moving the player from the call to the commissary screen.
    /// </summary>
    public static Dialogue CommissaryPhoneDialog(){
        Dialogue dialogue = new Dialogue();

        string DN = "Commissary Automated Phone System";

        dialogue.SetText(DN,"Hello, you have reached the Commissary Automated Phone System.")
        .SetEndAction(() => {
            PhoneUIManager.Instance.OnPhoneDialogEnd(true);

            PhoneUIManager.Instance.CloseUI();

            CommissaryUIManager.Instance.OpenUI();
        });

        return dialogue;
    }

    /// <summary>
    /// Keeps a handle on the second node (nextDialog) so that a quick-dial call can start there and
    /// skip the wild1 greeting.
    /// </summary>
    public static Dialogue PhoneWild(){
        Dialogue dialogueRoot = new Dialogue();
        string DN = LocHelper.GetLocalizedName("name_joe_assistant");
        string PlayerDN = "PLAYER";
        Dialogue dialogueReport = new Dialogue();
        dialogueReport.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("browse_wild_service"));

        Dialogue dialogueStop = new Dialogue();
        dialogueStop.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("end_call"));

        Dialogue nextDialog = dialogueRoot.SetText(DN, LocHelper.GetLocalizedDialoguePhone("wild1"))
            .NextDialogue();

        nextDialog.SetText(DN, LocHelper.GetLocalizedDialoguePhone("wild2"))

            .AddChoice(DirectoryMaster.Item("$"), "", "", dialogueReport, () => {
                // This branch acts in a start action, not an end action. As the wild3 reply
                // begins, it opens WildNetworkUI, closes the phone UI and ends the phone dialog
                // with false. It is the only place in this class that passes false.
                dialogueReport.NextDialogue().SetText(DN, LocHelper.GetLocalizedDialoguePhone("wild3")).SetStartAction(() => {

                    WildNetworkUI.Open(false);

                    PhoneUIManager.Instance.CloseUI();

                    PhoneUIManager.Instance.OnPhoneDialogEnd(false);
                });
            }, null)
            .AddChoice(DirectoryMaster.Item("$"), "", "", dialogueStop, () => {
                dialogueStop.NextDialogue().SetText(DN, LocHelper.GetLocalizedDialoguePhone("goodbye"))
                .SetEndAction(() => {  PhoneUIManager.Instance.OnPhoneDialogEnd(true); });
            }, null);

        // Quick dial starts on the menu node, so the player sees wild2 and the two choices at
        // once.
        if(PhoneUIManager.Instance.isQuickDialCall){
            return nextDialog;
        }

        return dialogueRoot;
    }

    /// <summary>
    /// Six scripted lines with no choices; all game effects sit in the end action of the last line.
    /// </summary>
    public static Dialogue RedImpRepIntro() {
    Dialogue dialogueRoot = new Dialogue();
    string DN = LocHelper.GetLocalizedName("name_red_imp_rep");

    dialogueRoot.SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_rep_intro1"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_rep_intro2"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_rep_intro3"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_rep_intro4"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_rep_intro5"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_rep_intro6"))
        
        .SetEndAction(() => {
            // Ends the phone dialog first, then moves the brewer client out of its intro state to
            // Regular and places the first order through UseService without setting stockType.
            PhoneUIManager.Instance.OnPhoneDialogEnd(true);

            // game initialization
            StorePhoneClient.GetBrewerPhoneClient().phoneState = StorePhoneClient.PhoneState.Regular;

            // first free order
            StorePhoneClient.GetBrewerPhoneClient().UseService();

            // The intro order uses the free courier key and INTRO_COURIER_DELAY (1) rather than
            // courrierRedImp and an order's delivery days.
            PlayerStore.Instance.QueueFuturClient("courrierRedImpFree", INTRO_COURIER_DELAY);
        });

    return dialogueRoot;
}

    /// <summary>
    /// The root greets with red_imp_rep2 and links through SetNextDialogue to nextDialog2, which
    /// holds the menu. Choices are added in order: order1 always, order2 only when spending allows,
    /// and quit last. The menu therefore has two or three entries.
    /// </summary>
    public static Dialogue RedImpRepRegular() {
        Dialogue dialogueRoot = new Dialogue();
        string DN = LocHelper.GetLocalizedName("name_red_imp_rep");
        string PlayerDN = "PLAYER";

        Dialogue order1 = new Dialogue();
        order1.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("red_imp_order1", RED_IMP_ORDER1_QUANTITY, RED_IMP_ORDER1_DELIVERY_DAYS));

        Dialogue order2 = new Dialogue();
        order2.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("red_imp_order2", RED_IMP_ORDER2_QUANTITY, RED_IMP_ORDER2_DELIVERY_DAYS));

        Dialogue nextDialog2 = new Dialogue();
        nextDialog2.SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_rep3"));

        Dialogue quit = new Dialogue();
        quit.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("end_call"));

        dialogueRoot.SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_rep2"))
            .SetNextDialogue(nextDialog2);

        nextDialog2.AddChoice(DirectoryMaster.Item("$"), "", "", order1, () => {
            // Each order branch records stockType (0 regular, 1 premium) and calls UseService. It
            // then queues courrierRedImp with the same delivery days quoted in that order's text
            // and appends red_imp_rep4 as the rep's reply.
            StorePhoneClient.GetBrewerPhoneClient().stockType = 0; // order type regular
            StorePhoneClient.GetBrewerPhoneClient().UseService();

            PlayerStore.Instance.QueueFuturClient("courrierRedImp", RED_IMP_ORDER1_DELIVERY_DAYS);

            order1.NextDialogue().SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_rep4"))
                .SetEndAction(() => { PhoneUIManager.Instance.OnPhoneDialogEnd(true); });
        }, null);

        // Logs amountSpent as read at build time, the same value the unlock check below compares.
        Debug.Log("Amount Spent: " + StorePhoneClient.GetBrewerPhoneClient().amountSpent);

        // The check runs once while the menu is built, so spending during this call does not
        // reveal order2 until a later call builds a new menu. Example: amountSpent 399 gives
        // order1 and quit; 400 adds order2 between them.
        if (StorePhoneClient.GetBrewerPhoneClient().amountSpent >= 400) {
            nextDialog2.AddChoice(DirectoryMaster.Item("$"), "", "", order2, () => {
                StorePhoneClient.GetBrewerPhoneClient().stockType = 1; // order type premium
                StorePhoneClient.GetBrewerPhoneClient().UseService();

                PlayerStore.Instance.QueueFuturClient("courrierRedImp", RED_IMP_ORDER2_DELIVERY_DAYS);

                order2.NextDialogue().SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_rep4"))
                    .SetEndAction(() => { PhoneUIManager.Instance.OnPhoneDialogEnd(true); });
            }, null);
        }

        // The quit branch answers with the end_call line again rather than a goodbye line, and
        // changes no client state.
        nextDialog2.AddChoice(DirectoryMaster.Item("$"), "", "", quit, () => {
            quit.NextDialogue().SetText(DN, LocHelper.GetLocalizedDialoguePhone("end_call"))
                .SetEndAction(() => { PhoneUIManager.Instance.OnPhoneDialogEnd(true); });
        }, null);

        // Quick dial returns the menu node, skipping the red_imp_rep2 greeting.
        if (PhoneUIManager.Instance.isQuickDialCall) {
            return nextDialog2;
        }

        return dialogueRoot;
    }

    /// <summary>
    /// currentCooldown is read while the dialogue is built, so red_imp_out2 shows the value at that
    /// moment, not when the line is displayed.
    /// </summary>
    public static Dialogue RedImpRepCooldown() {
        Dialogue dialogueRoot = new Dialogue();
        string DN = LocHelper.GetLocalizedName("name_red_imp_rep");

        dialogueRoot.SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_rep2"))
            .NextDialogue()
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_out1"))
            .NextDialogue()
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_out2", StorePhoneClient.GetBrewerPhoneClient().currentCooldown))
            .NextDialogue()
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("red_imp_out3"))
            .SetEndAction(() => { PhoneUIManager.Instance.OnPhoneDialogEnd(true); });

        return dialogueRoot;
    }

    /// <summary>
    /// Follows the Red Imp intro pattern with the fifth line spoken by the player. The end action
    /// switches the chem client to Regular, calls UseService and queues courrierChemFree after
    /// INTRO_COURIER_DELAY.
    /// </summary>
    public static Dialogue ChemistIntro() {
    Dialogue dialogueRoot = new Dialogue();
    string DN = LocHelper.GetLocalizedName("name_ashish");
    string PlayerDN = "PLAYER";

    dialogueRoot.SetText(DN, LocHelper.GetLocalizedDialoguePhone("ashish_intro1"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("ashish_intro2"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("ashish_intro3"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("ashish_intro4"))
        .NextDialogue()
        .SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("ashish_intro5"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("ashish_intro6"))

        .SetEndAction(() => {
            PhoneUIManager.Instance.OnPhoneDialogEnd(true);

            // game initialization
            StorePhoneClient.GetChemPhoneClient().phoneState = StorePhoneClient.PhoneState.Regular;
            StorePhoneClient.GetChemPhoneClient().UseService();

            PlayerStore.Instance.QueueFuturClient("courrierChemFree", INTRO_COURIER_DELAY);
        });

    return dialogueRoot;
}

    /// <summary>
    /// Mirrors RedImpRepRegular for the chem client. The greeting ashish_regular1 leads to the menu
    /// on nextDialog2, with order1, order2 once amountSpent reaches 400, and quit. Unlike the Red
    /// Imp quit, the reply here is goodbye.
    /// </summary>
    public static Dialogue ChemistRegular() {
        Dialogue dialogueRoot = new Dialogue();
        string DN = LocHelper.GetLocalizedName("name_ashish");
        string PlayerDN = "PLAYER";

        Dialogue order1 = new Dialogue();
        order1.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("chem_order1", CHEM_ORDER1_QUANTITY, CHEM_ORDER1_DELIVERY_DAYS));

        Dialogue order2 = new Dialogue();
        order2.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("chem_order2", CHEM_ORDER2_QUANTITY, CHEM_ORDER2_DELIVERY_DAYS));

        Dialogue nextDialog2 = new Dialogue();
        nextDialog2.SetText(DN, LocHelper.GetLocalizedDialoguePhone("ashish_regular2"));

        Dialogue quit = new Dialogue();
        quit.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("end_call"));

        dialogueRoot.SetText(DN, LocHelper.GetLocalizedDialoguePhone("ashish_regular1"))
            .SetNextDialogue(nextDialog2);

        // Order 1 queues courrierChem CHEM_ORDER1_DELIVERY_DAYS (1) out; order 2 below uses
        // CHEM_ORDER2_DELIVERY_DAYS (2). Both end on the same ashish_ready reply.
        nextDialog2.AddChoice(DirectoryMaster.Item("$"), "", "", order1, () => {
            StorePhoneClient.GetChemPhoneClient().stockType = 0; // order type regular
            StorePhoneClient.GetChemPhoneClient().UseService();

            PlayerStore.Instance.QueueFuturClient("courrierChem", CHEM_ORDER1_DELIVERY_DAYS);

            order1.NextDialogue().SetText(DN, LocHelper.GetLocalizedDialoguePhone("ashish_ready"))
                .SetEndAction(() => { PhoneUIManager.Instance.OnPhoneDialogEnd(true); });
        }, null);

        // Evaluated once at build time: with 400 or more spent, order2 sits between order1 and
        // quit in the menu.
        if (StorePhoneClient.GetChemPhoneClient().amountSpent >= 400) {
            nextDialog2.AddChoice(DirectoryMaster.Item("$"), "", "", order2, () => {
                StorePhoneClient.GetChemPhoneClient().stockType = 1; // order type premium
                StorePhoneClient.GetChemPhoneClient().UseService();

                PlayerStore.Instance.QueueFuturClient("courrierChem", CHEM_ORDER2_DELIVERY_DAYS);

                order2.NextDialogue().SetText(DN, LocHelper.GetLocalizedDialoguePhone("ashish_ready"))
                    .SetEndAction(() => { PhoneUIManager.Instance.OnPhoneDialogEnd(true); });
            }, null);
        }

        nextDialog2.AddChoice(DirectoryMaster.Item("$"), "", "", quit, () => {
            quit.NextDialogue().SetText(DN, LocHelper.GetLocalizedDialoguePhone("goodbye"))
                .SetEndAction(() => { PhoneUIManager.Instance.OnPhoneDialogEnd(true); });
        }, null);

        // Quick dial skips ashish_regular1 and opens straight on the order menu.
        if (PhoneUIManager.Instance.isQuickDialCall) {
            return nextDialog2;
        }

        return dialogueRoot;
    }

    /// <summary>
    /// Three lines with no choices; the third embeds the chem client's currentCooldown as read when
    /// the call is built.
    /// </summary>
    public static Dialogue ChemistCooldown() {
        Dialogue dialogueRoot = new Dialogue();
        string DN = LocHelper.GetLocalizedName("name_ashish");

        dialogueRoot.SetText(DN, LocHelper.GetLocalizedDialoguePhone("ashish_cooldown1"))
            .NextDialogue()
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("ashish_cooldown2"))
            .NextDialogue()
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("ashish_cooldown3", StorePhoneClient.GetChemPhoneClient().currentCooldown))
            .SetEndAction(() => { PhoneUIManager.Instance.OnPhoneDialogEnd(true); });

        return dialogueRoot;
    }

        /// <summary>
        /// Seven scripted lines, the sixth spoken by the player. The end action switches the mining
        /// client to Regular, uses the service and queues courrierMiningFree after
        /// INTRO_COURIER_DELAY.
        /// </summary>
        public static Dialogue MiningIntro() {
    Dialogue dialogueRoot = new Dialogue();

    string DN = LocHelper.GetLocalizedName("name_caulson");
    string PlayerDN = "PLAYER";

    dialogueRoot.SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_intro1"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_intro2"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_intro3"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_intro4"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_intro5"))
        .NextDialogue()
        .SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("caulson_intro6"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_intro7"))

        .SetEndAction(() => {
            PhoneUIManager.Instance.OnPhoneDialogEnd(true);

            // game init
            StorePhoneClient.GetMiningPhoneClient().phoneState = StorePhoneClient.PhoneState.Regular;
            StorePhoneClient.GetMiningPhoneClient().UseService();

            PlayerStore.Instance.QueueFuturClient("courrierMiningFree", INTRO_COURIER_DELAY);
        });

    return dialogueRoot;
}

    /// <summary>
    /// Same menu pattern for the mining client, with smaller quantities (6 and 12) and
    /// MINING_UNLOCK_THRESHOLD (350) gating the second order.
    /// </summary>
    public static Dialogue MiningRegular() {
        Dialogue dialogueRoot = new Dialogue();

        string DN = LocHelper.GetLocalizedName("name_caulson");
        string PlayerDN = "PLAYER";

        Dialogue order1 = new Dialogue();
        order1.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("mining_order1", MINING_ORDER1_QUANTITY, MINING_ORDER1_DELIVERY_DAYS));

        Dialogue order2 = new Dialogue();
        order2.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("mining_order2", MINING_ORDER2_QUANTITY, MINING_ORDER2_DELIVERY_DAYS));

        Dialogue quit = new Dialogue();
        quit.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("end_call"));

        Dialogue nextDialog2 = new Dialogue();
        nextDialog2.SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_regular2"));

        dialogueRoot.SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_regular1"))
            .SetNextDialogue(nextDialog2);

        // stockType 0 marks this as the regular order and 1 in the gated branch marks the premium
        // one, matching the other suppliers' menus.
        nextDialog2.AddChoice(DirectoryMaster.Item("$"), "", "", order1, () => {
            StorePhoneClient.GetMiningPhoneClient().stockType = 0;
            StorePhoneClient.GetMiningPhoneClient().UseService();

            PlayerStore.Instance.QueueFuturClient("courrierMining", MINING_ORDER1_DELIVERY_DAYS);

            order1.NextDialogue()
                .SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_ready"))
                .SetEndAction(() => {
                    PhoneUIManager.Instance.OnPhoneDialogEnd(true);
                });
        }, null);

        // always allow order1, unlock order2 when threshold reached
        if (StorePhoneClient.GetMiningPhoneClient().amountSpent >= MINING_UNLOCK_THRESHOLD) {
            // Queues courrierMining MINING_ORDER2_DELIVERY_DAYS (2) out, twice the delay of order
            // 1.
            nextDialog2.AddChoice(DirectoryMaster.Item("$"), "", "", order2, () => {
                StorePhoneClient.GetMiningPhoneClient().stockType = 1;
                StorePhoneClient.GetMiningPhoneClient().UseService();

                PlayerStore.Instance.QueueFuturClient("courrierMining", MINING_ORDER2_DELIVERY_DAYS);

                order2.NextDialogue()
                    .SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_ready"))
                    .SetEndAction(() => {
                        PhoneUIManager.Instance.OnPhoneDialogEnd(true);
                    });
            }, null);
        }

        // quit
        nextDialog2.AddChoice(DirectoryMaster.Item("$"), "", "", quit, () => {
            quit.NextDialogue()
                .SetText(DN, LocHelper.GetLocalizedDialoguePhone("goodbye"))
                .SetEndAction(() => {
                    PhoneUIManager.Instance.OnPhoneDialogEnd(true);
                });
        }, null);

        // Quick dial returns the menu node and skips caulson_regular1.
        if (PhoneUIManager.Instance.isQuickDialCall) {
            return nextDialog2;
        }

        return dialogueRoot;
    }

    /// <summary>
    /// Five lines ending on a player line; the third embeds currentCooldown as read when the
    /// dialogue is built.
    /// </summary>
    public static Dialogue MiningCooldown() {
        Dialogue dialogueRoot = new Dialogue();

        string DN = LocHelper.GetLocalizedName("name_caulson");
        string playerDN = "PLAYER";

        dialogueRoot
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_cooldown1"))
            .NextDialogue()
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_cooldown2"))
            .NextDialogue()
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_cooldown3", StorePhoneClient.GetMiningPhoneClient().currentCooldown))
            .NextDialogue()
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("caulson_cooldown4"))
            .NextDialogue()
            .SetText(playerDN, LocHelper.GetLocalizedDialoguePhone("caulson_cooldown5"))
            .SetEndAction(() => {
                PhoneUIManager.Instance.OnPhoneDialogEnd(true);
            });

        return dialogueRoot;
    }

    /// <summary>
    /// Nine scripted lines, the eighth spoken by the player. The end action switches the pharma
    /// client to Regular and uses the service.
    /// </summary>
    public static Dialogue PharmaIntro() {
    Dialogue dialogueRoot = new Dialogue();

    string DN = LocHelper.GetLocalizedName("name_dale");
    string PlayerDN = "PLAYER";

    dialogueRoot.SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_intro1"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_intro2"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_intro3"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_intro4"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_intro5"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_intro6"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_intro7"))
        .NextDialogue()
        .SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("dale_intro8"))
        .NextDialogue()
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_intro9"))

        .SetEndAction(() => {
            PhoneUIManager.Instance.OnPhoneDialogEnd(true);

            // game initialization
            StorePhoneClient.GetPharmaPhoneClient().phoneState = StorePhoneClient.PhoneState.Regular;
            StorePhoneClient.GetPharmaPhoneClient().UseService();

            // The free pharma courier is queued with PHARMA_ORDER1_DELIVERY_DAYS, not
            // INTRO_COURIER_DELAY, so changing that order constant also moves this intro delivery.
            PlayerStore.Instance.QueueFuturClient("courrierPharmaFree", PHARMA_ORDER1_DELIVERY_DAYS);
        });

    return dialogueRoot;
}

    /// <summary>
    /// The root holds two greeting lines, dale_regular1 and dale_regular2, before linking to the
    /// menu. A quick-dial call skips both.
    /// </summary>
    public static Dialogue PharmaRegular() {
        Dialogue dialogueRoot = new Dialogue();

        string DN = LocHelper.GetLocalizedName("name_dale");
        string PlayerDN = "PLAYER";

        Dialogue order1 = new Dialogue();
        order1.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("pharma_order1", PHARMA_ORDER1_QUANTITY, PHARMA_ORDER1_DELIVERY_DAYS));

        Dialogue order2 = new Dialogue();
        order2.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("pharma_order2", PHARMA_ORDER2_QUANTITY, PHARMA_ORDER2_DELIVERY_DAYS));

        Dialogue quit = new Dialogue();
        quit.SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("end_call"));

        Dialogue nextDialog2 = new Dialogue();
        nextDialog2.SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_regular3"));

        dialogueRoot.SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_regular1"))
            .NextDialogue()
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_regular2"))
            .SetNextDialogue(nextDialog2);

        // Regular pharma order: 5 units in PHARMA_ORDER1_DELIVERY_DAYS (1), with stockType 0 and a
        // courrierPharma courier queued for that delay.
        nextDialog2.AddChoice(DirectoryMaster.Item("$"), "", "", order1, () => {
            StorePhoneClient.GetPharmaPhoneClient().UseService();
            StorePhoneClient.GetPharmaPhoneClient().stockType = 0;

            PlayerStore.Instance.QueueFuturClient("courrierPharma", PHARMA_ORDER1_DELIVERY_DAYS);

            order1.NextDialogue()
                .SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_ready"))
                .SetEndAction(() => {
                    PhoneUIManager.Instance.OnPhoneDialogEnd(true);
                });
        }, null);

        // Needs 500 spent, the highest threshold of the four suppliers; below it the menu offers
        // only order1 and quit.
        if (StorePhoneClient.GetPharmaPhoneClient().amountSpent >= PHARMA_UNLOCK_THRESHOLD) {
            nextDialog2.AddChoice(DirectoryMaster.Item("$"), "", "", order2, () => {
                StorePhoneClient.GetPharmaPhoneClient().UseService();
                StorePhoneClient.GetPharmaPhoneClient().stockType = 1;

                PlayerStore.Instance.QueueFuturClient("courrierPharma", PHARMA_ORDER2_DELIVERY_DAYS);

                order2.NextDialogue()
                    .SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_ready"))
                    .SetEndAction(() => {
                        PhoneUIManager.Instance.OnPhoneDialogEnd(true);
                    });
            }, null);
        }

        nextDialog2.AddChoice(DirectoryMaster.Item("$"), "", "", quit, () => {
            quit.NextDialogue()
                .SetText(DN, LocHelper.GetLocalizedDialoguePhone("goodbye"))
                .SetEndAction(() => {
                    PhoneUIManager.Instance.OnPhoneDialogEnd(true);
                });
        }, null);

        // Quick dial returns nextDialog2, landing on dale_regular3 and the choices.
        if (PhoneUIManager.Instance.isQuickDialCall) {
            return nextDialog2;
        }

        return dialogueRoot;
    }

    /// <summary>
    /// Three lines ending on a player line; dale_cooldown2 embeds currentCooldown as read at build
    /// time.
    /// </summary>
    public static Dialogue PharmaCooldown() {
        Dialogue dialogueRoot = new Dialogue();

        string DN = LocHelper.GetLocalizedName("name_dale");
        string PlayerDN = "PLAYER";

        dialogueRoot
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_cooldown1"))
            .NextDialogue()
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("dale_cooldown2", StorePhoneClient.GetPharmaPhoneClient().currentCooldown))
            .NextDialogue()
            .SetText(PlayerDN, LocHelper.GetLocalizedDialoguePhone("dale_cooldown3"))
            .SetEndAction(() => {
                PhoneUIManager.Instance.OnPhoneDialogEnd(true);
            });

        return dialogueRoot;
    }

    /// <summary>
    /// Single-line cooldown for any caller given its display name. Unlike the supplier-specific
    /// cooldowns, it also closes the phone UI when it ends.
    /// </summary>
    public static Dialogue GenericCooldown(string displayName){
        Dialogue dialogueRoot = new Dialogue();

        dialogueRoot.SetText(displayName,LocHelper.GetLocalizedDialoguePhone("generic_cooldown"))
            .SetEndAction(() => {
                PhoneUIManager.Instance.OnPhoneDialogEnd(true);
                PhoneUIManager.Instance.CloseUI();
            });

        return dialogueRoot;
    }

    /// <summary>
    /// Checks, in order, the REV_BLACKLISTED perk, an active crackdown event, and otherwise builds
    /// the normal offer. Each match returns early, so a blacklisted player hears the blacklist
    /// lines even during a crackdown. All checks run when the call is built.
    /// </summary>
    public static Dialogue RevMerchantPhoneDialog() {
    Dialogue dialogueRoot = new Dialogue();

    string DN = LocHelper.GetLocalizedName("name_odin");
    string playerDN = "PLAYER";

    if (StoreReputation.IsPerkUnlocked("REV_BLACKLISTED")) {
        dialogueRoot
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("odin_blacklisted1"))
            .NextDialogue()
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("odin_blacklisted2"))
            .NextDialogue()
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("odin_blacklisted3"))
            .SetEndAction(() => {
                PhoneUIManager.Instance.OnPhoneDialogEnd(true);
                // After the call ends, the merchant client is set to NotResponding; this is the
                // only branch that changes its phone state.
                StorePhoneClient.GetRevMerchantClient().phoneState = StorePhoneClient.PhoneState.NotResponding;
            });
        return dialogueRoot;
    }

    // During a crackdown the merchant gives two lines with no choices, uses no service and queues
    // nothing.
    if (StoreStation.Instance.storeEventManager.IsEventActive("crackdown")) {
        dialogueRoot
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("odin_crackdown1"))
            .NextDialogue()
            .SetText(DN, LocHelper.GetLocalizedDialoguePhone("odin_crackdown2"))
            .SetEndAction(() => {
                PhoneUIManager.Instance.OnPhoneDialogEnd(true);
            });
        return dialogueRoot;
    }

    Dialogue yes = new Dialogue();
    yes.SetText(playerDN, LocHelper.GetLocalizedDialoguePhone("odin_yes"));

    Dialogue no = new Dialogue();
    no.SetText(playerDN, LocHelper.GetLocalizedDialoguePhone("odin_no"));

    dialogueRoot
        .SetText(DN, LocHelper.GetLocalizedDialoguePhone("odin_regular1"))
        .AddChoice(DirectoryMaster.Item("$"), "", "", yes, () => {
            // Accepting uses the merchant service and queues wanted4Normal with a delay of 2, the
            // same number REV_MERCHANT_DELIVERY_DAYS puts into the odin_dropby reply.
            StorePhoneClient.GetRevMerchantClient().UseService();
            PlayerStore.Instance.QueueFuturClient("wanted4Normal", 2);

            yes.NextDialogue()
                .SetText(DN, LocHelper.GetLocalizedDialoguePhone("odin_hold"))
                .NextDialogue()
                .SetText(DN, LocHelper.GetLocalizedDialoguePhone("odin_dropby", REV_MERCHANT_DELIVERY_DAYS))
                .SetEndAction(() => {
                    PhoneUIManager.Instance.OnPhoneDialogEnd(true);
                });
        }, null)
        .AddChoice(DirectoryMaster.Item("$"), "", "", no, () => {
            // Declining only appends odin_goodbye and ends the dialog; no service is used and
            // nothing is queued.
            no.NextDialogue()
                .SetText(DN, LocHelper.GetLocalizedDialoguePhone("odin_goodbye"))
                .SetEndAction(() => {
                    PhoneUIManager.Instance.OnPhoneDialogEnd(true);
                });
        }, null);

    return dialogueRoot;
}
}
