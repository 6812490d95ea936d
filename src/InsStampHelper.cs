/*
 * Sets up and evaluates stamp items for the inspection mechanic. Init marks an item as a stamp and
 * registers it as inspectable, then SetGenuine or SetCounterfeit writes integer states on the part
 * tags (seal, logo, chip, lettering, amount). Logo, chip and lettering are 0 when genuine, and the
 * seal is 0 or -1 depending on whether the amount reaches 160. Counterfeits also get one issue tag
 * per faulty part. The dialogue builders react to the genuine-stamp feature and to the player's
 * chosen issue, and the debug tooltip lists issue tags in dev mode.
 */
using QFSW.QC;
using System;
using UnityEngine;
using UnityEngine.Events;

public class InsStampHelper
{
    /// <summary>
    /// Marks an item as a stamp; CreateDebugTooltip prints issue lines only for items carrying this
    /// tag.
    /// </summary>
    public const string FOOD_STAMP_TAG = "FOOD_STAMP_TAG";
    public const string STAMP_SEAL = "STAMP_SEAL";
    public const string STAMP_LOGO = "STAMP_LOGO";
    public const string STAMP_CHIP = "STAMP_CHIP";
    public const string STAMP_LETTERING = "STAMP_LETTERING";
    public const string STAMP_AMOUNT = "STAMP_AMOUNT";

    /// <summary>
    /// Each issue tag names a faulty part of a counterfeit; the same strings are the reason values
    /// compared in CreateConfrontDialogue and printed by the debug tooltip.
    /// </summary>
    public const string STAMP_SEAL_ISSUE = "STAMP_SEAL_ISSUE";
    public const string STAMP_LOGO_ISSUE = "STAMP_LOGO_ISSUE";
    public const string STAMP_CHIP_ISSUE = "STAMP_CHIP_ISSUE";
    public const string STAMP_LETTERING_ISSUE = "STAMP_LETTERING_ISSUE";
    public const string STAMP_AMOUNT_ISSUE = "STAMP_AMOUNT_ISSUE";


    /// <summary>
    /// Upper bounds for the variant draws in SetCounterfeit: a part's draw runs from 0 up to its
    /// count, and a draw of 0 is then replaced by -1.
    /// </summary>
    public const int STAMP_SEAL_COUNT = 2;
    public const int STAMP_LOGO_COUNT = 6;
    public const int STAMP_CHIP_COUNT = 4;
    public const int STAMP_LETTERING_COUNT = 9;

    /// <summary>
    /// Enables the stamp tag and hands the item to InspectableHelper for its inspectable setup.
    /// </summary>
    public static void Init(GameItem gameItem)
    {
        gameItem.EnableTag(FOOD_STAMP_TAG);
        InspectableHelper.InitInspectableItem(gameItem);
    }

    /// <summary>
    /// Writes the genuine state of every part: logo, chip and lettering are set to 0, the amount
    /// tag stores amount, and the seal depends on the amount.
    /// </summary>
    public static void SetGenuine(GameItem gameItem, int amount)
    {


        gameItem.ModifyTag(STAMP_LOGO, state =>
        {
            state.Enable().SetInt(0);
        });

        gameItem.ModifyTag(STAMP_CHIP, state =>
        {
            state.Enable().SetInt(0);
        });

        gameItem.ModifyTag(STAMP_LETTERING, state =>
        {
            state.Enable().SetInt(0);
        });

        // A stamp of 160 or more carries the seal (state 0), and below that the correct state is
        // -1. For example, amount 200 gives 0 and amount 100 gives -1.
        if (amount >= 160)
        {
            gameItem.ModifyTag(STAMP_SEAL, state =>
            {
                state.Enable().SetInt(0);
            });
        }

        else
        {
            gameItem.ModifyTag(STAMP_SEAL, state =>
            {
                state.Enable().SetInt(-1);
            });
        }
       

        gameItem.ModifyTag(STAMP_AMOUNT, state =>
        {
            state.Enable().SetInt(amount);
        });

        // The display name is formatted with the amount, and unitValue is 75% of the amount
        // truncated by the cast to long, so 150 gives 112.5 and then 112.
        gameItem.name = LocHelper.GetLocalizedMechanic("ins_stamp_name", amount);
        gameItem.unitValue = (long)(0.75 * amount);
    }


    /// <summary>
    /// Sets the name, value and amount tag from amount, then repeats passes of independent rolls
    /// until at least one part has been made faulty. A single pass can fault several parts, and the
    /// loop ends after the first pass that faults any. Each rarity local is passed to RNG.Roll for
    /// its part, and parts that never roll are not touched by this method.
    /// </summary>
    public static void SetCounterfeit(GameItem gameItem, int amount)
    {
        int sealRarity = 10;
        int logoRarity = 20;
        int letterRarity = 20;
        int amountRarity = 12;
        int chipRarity = 20;

        gameItem.name = LocHelper.GetLocalizedMechanic("ins_stamp_name", amount);
        gameItem.unitValue = (long)(0.75 * amount);
        gameItem.ModifyTag(STAMP_AMOUNT, state =>
        {
            state.Enable().SetInt(amount);
        });



        bool rolled = false;

        // newAmount feeds the seal check below, so a shifted amount also shifts which seal state
        // counts as correct.
        int newAmount = amount;

        while (rolled == false)
        {
            if (RNG.Roll(logoRarity))
            {
                rolled = true;
                gameItem.EnableTag(STAMP_LOGO_ISSUE);
                // Replacing 0 with -1 means a faulty logo never stores 0, the genuine value. A
                // draw of 0 is stored as -1, and a draw of 3 stays 3.
                int logoRoll = RNG.GetRandomIntExculsive(0, STAMP_LOGO_COUNT);
                if (logoRoll == 0)
                {
                    logoRoll = -1;
                }
                gameItem.ModifyTag(STAMP_LOGO, state =>
        {
            state.Enable().SetInt(logoRoll);
        });
            }

            if (RNG.Roll(chipRarity))
            {
                rolled = true;
                gameItem.EnableTag(STAMP_CHIP_ISSUE);
                // Uses the same scheme as the logo: a draw of 0 becomes -1, so a faulty chip never
                // reads as genuine.
                int chipRoll = RNG.GetRandomIntExculsive(0, STAMP_CHIP_COUNT);
                if (chipRoll == 0)
                {
                    chipRoll = -1;
                }
                gameItem.ModifyTag(STAMP_CHIP, state =>
        {
            state.Enable().SetInt(chipRoll);
        });
            }

            if (RNG.Roll(letterRarity))
            {
                rolled = true;
                gameItem.EnableTag(STAMP_LETTERING_ISSUE);
                // Lettering uses the same remapping over the larger STAMP_LETTERING_COUNT range.
                int letterRoll = RNG.GetRandomIntExculsive(0, STAMP_LETTERING_COUNT);
                if (letterRoll == 0)
                {
                    letterRoll = -1;
                }
                gameItem.ModifyTag(STAMP_LETTERING, state =>
        {
            state.Enable().SetInt(letterRoll);
        });
            }

            if (RNG.Roll(amountRarity))
            {
                // The amount fault adds 10 to the face amount and rewrites the amount tag, name
                // and unitValue to match. For example, 150 becomes 160 with a unitValue of 120.
                newAmount = amount + 10;
                rolled = true;
                gameItem.EnableTag(STAMP_AMOUNT_ISSUE);
                gameItem.ModifyTag(STAMP_AMOUNT, state =>
        {
            state.Enable().SetInt(newAmount);
        });
                gameItem.name = LocHelper.GetLocalizedMechanic("ins_stamp_name", newAmount);
                gameItem.unitValue = (long)(0.75 * newAmount);
            }

            // The seal is first set to the state that is correct for newAmount, not for the
            // original amount. When 150 is raised to 160 the seal becomes 0, so the seal alone
            // does not reveal the amount fault.
            if (newAmount >= 160)
            {
                gameItem.ModifyTag(STAMP_SEAL, state =>
        {
            state.Enable().SetInt(0);
        });
            }
        
            else
            {
                gameItem.ModifyTag(STAMP_SEAL, state =>
        {
            state.Enable().SetInt(-1);
        });
            }

            // A seal fault inverts the correct state for newAmount, giving -1 where 0 belongs and
            // 0 where -1 belongs. Because this branch also sets rolled, the loop ends and the
            // reset above cannot undo the fault.
            if (RNG.Roll(sealRarity))
            {
                rolled = true;
                gameItem.EnableTag(STAMP_SEAL_ISSUE);
                if (newAmount >= 160)
                {
                    gameItem.ModifyTag(STAMP_SEAL, state =>
        {
            state.Enable().SetInt(-1);
        });
            }
                else
                {
                        gameItem.ModifyTag(STAMP_SEAL, state =>
        {
            state.Enable().SetInt(0);
        });
                }

            }
        
        }
       
    }

    /// <summary>
    /// Builds the talk dialogue from the item's CATEGORY_GENUINE_STAMP feature. When its real
    /// condition identifier is genuineStamp, the client thanks the player, and the end action
    /// exposes the feature, raises current client reputation by 2 and reports confront success.
    /// Otherwise the client only denies, and there is no end action.
    /// </summary>
    public static Dialogue CreateTalkDialogue(GameItem gameItem)
    {
        Dialogue returnDialogue = new Dialogue();

        if (gameItem.FindItemFeatureByCategory("CATEGORY_GENUINE_STAMP").realCondition.identifier.Equals("genuineStamp"))
        {
            returnDialogue.SetText("PLAYER", LocHelper.GetLocalizedMechanic("ins_cig_talk_genuine"))
         .NextDialogue()
         .SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_talk_thanks"))
         .SetEndAction(() =>
         {
             gameItem.FindItemFeatureByCategory("CATEGORY_GENUINE_STAMP").ExposeFeature(false);
             StoreReputation.ModCurrentClientReputation(2);
             InspectableHelper.OnConfrontSuccess(gameItem);
         });
        }
        else
        {
            returnDialogue.SetText("PLAYER", LocHelper.GetLocalizedMechanic("ins_cig_talk_genuine"))
                   .NextDialogue()
                   .SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_talk_genuine_deny"));

                       

        }
       


        return returnDialogue;

        
    }

    /// <summary>
    /// Builds the client's reply to a confront with priority 6. InspectableHelper.IsConfrontCorrect
    /// picks the branch from the chosen reason, such as one of the issue tags, and the item.
    /// </summary>
    public static Dialogue CreateConfrontDialogue(string reason, GameItem gameItem)
    {
        Dialogue confrontCounterfeitDialogue = new Dialogue();
        confrontCounterfeitDialogue.priority = 6;
        if (reason.Equals(STAMP_LETTERING_ISSUE))
            LocHelper.GetLocalizedMechanic("ins_cig_issue_lettering");
        if (reason.Equals(STAMP_LOGO_ISSUE))
            LocHelper.GetLocalizedMechanic("ins_cig_issue_logo");
        if (reason.Equals(STAMP_SEAL_ISSUE))
            LocHelper.GetLocalizedMechanic("ins_cig_issue_seal");
        if (reason.Equals(STAMP_AMOUNT_ISSUE))
            LocHelper.GetLocalizedMechanic("ins_stamp_issue_amount");
        if (reason.Equals(STAMP_CHIP_ISSUE))
            LocHelper.GetLocalizedMechanic("ins_stamp_issue_chip");
        
        
        if (InspectableHelper.IsConfrontCorrect(reason, gameItem))
        {
            // A correct confront plays two client lines; when the dialogue ends, it exposes the
            // genuine-stamp feature and reports success to InspectableHelper.
            confrontCounterfeitDialogue.SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_stamp_confront_correct"))
                .NextDialogue()
                .SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_stamp_confront_lower_price"))
                .SetEndAction(() =>
                {
                    gameItem.FindItemFeatureByCategory("CATEGORY_GENUINE_STAMP").ExposeFeature(false);
                    InspectableHelper.OnConfrontSuccess(gameItem);
                });
        }
        else
        {
            
            // A wrong confront plays one client line and reports the failure to
            // InspectionUIManager when the dialogue ends.
            confrontCounterfeitDialogue.SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_confront_wrong"))
                .SetEndAction(() =>
                {
                    InspectionUIManager.Instance.OnConfrontFailed();
                }); ;
        }

        return confrontCounterfeitDialogue;




    }

    /// <summary>
    /// Adds one red line per issue tag present, only for stamp items while PlayerStore is in dev
    /// mode. Genuine stamps from SetGenuine carry no issue tags, so they add nothing.
    /// </summary>
    public static void CreateDebugTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(FOOD_STAMP_TAG) && PlayerStore.Instance.devMode)
        {
            if (item.IsTag(STAMP_SEAL_ISSUE))
                builder.AddLine(STAMP_SEAL_ISSUE, true, RenderHandler.ColorPalette.Red);
            if (item.IsTag(STAMP_LOGO_ISSUE))
                builder.AddLine(STAMP_LOGO_ISSUE, true, RenderHandler.ColorPalette.Red);
            if (item.IsTag(STAMP_CHIP_ISSUE))
                builder.AddLine(STAMP_CHIP_ISSUE, true, RenderHandler.ColorPalette.Red);
            if (item.IsTag(STAMP_AMOUNT_ISSUE))
                builder.AddLine(STAMP_AMOUNT_ISSUE, true, RenderHandler.ColorPalette.Red);
            if (item.IsTag(STAMP_LETTERING_ISSUE))
                builder.AddLine(STAMP_LETTERING_ISSUE, true, RenderHandler.ColorPalette.Red);
        }
    }
    }
