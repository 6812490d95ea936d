/*
 * Sets up cigarette items for visual inspection and builds the dialogues the player uses to
 * confront or question a client about them. Four value tags (seal, logo, lettering, box) each hold
 * an int: 0 is what SetGenuine writes, and any other number differs from the genuine look. The
 * matching *_ISSUE tags are separate on/off flags that say which deviations exist. The presets
 * write values and flags either at random (SetConterfeit) or as fixed scripted sets. The confront,
 * talk and debug methods read only the issue tags and feature data back, never the value ints.
 */
using System;
using System.Collections.Generic;

public class InsCigaretteHelper
{
    /// <summary>
    /// Marks an item as a cigarette; CreateDebugTooltip checks it before listing any issues.
    /// </summary>
    public const string CIGARETTE_TAG = "CIGARETTE_TAG";

    /// <summary>
    /// Value tags: ModifyTag stores an int in each, and 0 matches the genuine preset.
    /// </summary>
    public const string CIGARETTE_SEAL = "CIGARETTE_SEAL";
    public const string CIGARETTE_LOGO = "CIGARETTE_LOGO";
    public const string CIGARETTE_LETTERING = "CIGARETTE_LETTERING";
    public const string CIGARETTE_BOX = "CIGARETTE_BOX";

    /// <summary>
    /// Issue flags. Their names are also the reason strings that CreateConfrontDialogue accepts,
    /// and the debug tooltip prints them verbatim.
    /// </summary>
    public const string CIGARETTE_LETTERING_ISSUE = "CIGARETTE_LETTERING_ISSUE";
    public const string CIGARETTE_COLOR_ISSUE = "CIGARETTE_COLOR_ISSUE";
    public const string CIGARETTE_SEAL_ISSUE = "CIGARETTE_SEAL_ISSUE";
    public const string CIGARETTE_LOGO_ISSUE = "CIGARETTE_LOGO_ISSUE";
    public const string CIGARETTE_BOX_ISSUE = "CIGARETTE_BOX_ISSUE";

    /// <summary>
    /// LOGO_COUNT and LETTERING_COUNT are the upper arguments passed to GetRandomIntExculsive in
    /// SetConterfeit.
    /// </summary>
    public const int LETTERING_COUNT = 8;
    public const int LOGO_COUNT = 5;
    public const int SEAL_COUNT = 2;
    public const int BOX_COUNT = 1;
    public const int COLOR_COUNT = 4;

    /// <summary>
    /// Only marks the item as a cigarette; the appearance tags are written later by one of the Set*
    /// presets.
    /// </summary>
    public static void InitCigarette(GameItem gameItem)
    {
        gameItem.EnableTag(CIGARETTE_TAG);
    }

    /// <summary>
    /// Writes 0 into all four value tags and enables no issue tag, so a confront fails unless an
    /// issue tag was already on the item.
    /// </summary>
    public static void SetGenuine(GameItem gameItem)
    {
        gameItem.ModifyTag(CIGARETTE_SEAL, state =>
        {
            state.Enable().SetInt(0);
        });
        gameItem.ModifyTag(CIGARETTE_LOGO, state =>
        {
            state.Enable().SetInt(0);
        });
        gameItem.ModifyTag(CIGARETTE_LETTERING, state =>
        {
            state.Enable().SetInt(0);
        });
        gameItem.ModifyTag(CIGARETTE_BOX, state =>
        {
            state.Enable().SetInt(0);
        });
    }

    /// <summary>
    /// Builds a random counterfeit. It first resets the four values to the genuine 0, then runs
    /// passes of independent rolls until some pass hits at least one part.
    /// </summary>
    public static void SetConterfeit(GameItem gameItem)
    {
        // Chances handed to RNG.Roll once per pass for each part; several parts can hit in the
        // same pass.
        int sealRate = 10;
        int logoRate = 20;
        int letteringRate = 30;
        int boxRate = 20;

        // Loop guard: the while keeps rerolling until this is set, so a counterfeit never comes
        // out with zero issue tags.
        bool atLeastOne = false;

        // The reset runs first so that a part with no hit keeps the genuine 0, even if the item
        // carried older values.
        gameItem.ModifyTag(CIGARETTE_SEAL, state =>
        {
            state.Enable().SetInt(0);
        });
        gameItem.ModifyTag(CIGARETTE_LOGO, state =>
        {
            state.Enable().SetInt(0);
        });
        gameItem.ModifyTag(CIGARETTE_LETTERING, state =>
        {
            state.Enable().SetInt(0);
        });
        gameItem.ModifyTag(CIGARETTE_BOX, state =>
        {
            state.Enable().SetInt(0);
        });

        int randomIndex = RNG.GetRandomIntExculsive(0, 100);
        // Passes with no hit change nothing, so only the first pass with any hit leaves marks. For
        // example, if that pass hits logo and box, the item gets both LOGO_ISSUE and COLOR_ISSUE
        // and the loop ends after it.
        while (!atLeastOne)
        {

            if (RNG.Roll(sealRate))
            {
                atLeastOne = true;
                gameItem.EnableTag(CIGARETTE_SEAL_ISSUE);
                // A seal hit stores 1 or -1, chosen by Roll(50), and never the genuine 0.
                if (RNG.Roll(50))
                {
                    gameItem.ModifyTag(CIGARETTE_SEAL, state =>
                    {
                        state.Enable().SetInt(1);
                    });
                }
                else
                {
                    gameItem.ModifyTag(CIGARETTE_SEAL, state =>
                    {
                        state.Enable().SetInt(-1);
                    });
                }
            }
            if (RNG.Roll(logoRate))
            {
                atLeastOne = true;
                gameItem.EnableTag(CIGARETTE_LOGO_ISSUE);
                int logoRoll = RNG.GetRandomIntExculsive(0, LOGO_COUNT);

                // A roll of 0 would equal the genuine value, so it is moved to -1. The stored logo
                // therefore never reads as genuine while its issue tag is on.
                if (logoRoll == 0)
                {
                    logoRoll = -1;
                }
                gameItem.ModifyTag(CIGARETTE_LOGO, state =>
                {
                    state.Enable().SetInt(logoRoll);
                });
            }


            if (RNG.Roll(letteringRate))
            {
                atLeastOne = true;
                gameItem.EnableTag(CIGARETTE_LETTERING_ISSUE);
                int letteringRoll = RNG.GetRandomIntExculsive(0, LETTERING_COUNT);
                // Same remap as the logo: a 0 would look genuine, so it becomes -1.
                if (letteringRoll == 0)
                {
                    letteringRoll = -1;
                }
                gameItem.ModifyTag(CIGARETTE_LETTERING, state =>
                {
                    state.Enable().SetInt(letteringRoll);
                });
            }

            // The box roll changes the CIGARETTE_BOX value but flags CIGARETTE_COLOR_ISSUE.
            // Confronting on color, not box, is what counts as correct for this deviation.
            if (RNG.Roll(boxRate))
            {
                atLeastOne = true;
                gameItem.EnableTag(CIGARETTE_COLOR_ISSUE);
                int colorRoll = RNG.GetRandomInt(1, 4); 
                gameItem.ModifyTag(CIGARETTE_BOX, state =>
                {
                    state.Enable().SetInt(colorRoll);
                });
            }
        }
    }

    /// <summary>
    /// Scripted counterfeit: seal 1 and logo 2 with their issue tags, lettering and box left at 0.
    /// The seal and logo reasons confront correctly; lettering, color and box do not, unless those
    /// tags were already on.
    /// </summary>
    public static void SetConterfeitStory(GameItem gameItem)
    {
        gameItem.ModifyTag(CIGARETTE_SEAL, state =>
        {
            state.Enable().SetInt(1);
        });
        gameItem.EnableTag(CIGARETTE_SEAL_ISSUE);
        gameItem.ModifyTag(CIGARETTE_LOGO, state =>
        {
            state.Enable().SetInt(2);
        });
        gameItem.EnableTag(CIGARETTE_LOGO_ISSUE);
        gameItem.ModifyTag(CIGARETTE_LETTERING, state =>
        {
            state.Enable().SetInt(0);
        });
        gameItem.ModifyTag(CIGARETTE_BOX, state =>
        {
            state.Enable().SetInt(0);
        });
    }

    /// <summary>
    /// Moves only the lettering to 6 and enables no issue tag. Because confront checks read issue
    /// tags, no reason counts as correct here unless one was enabled earlier.
    /// </summary>
    public static void SetConterfeitScreenshop(GameItem gameItem)
    {
        gameItem.ModifyTag(CIGARETTE_SEAL, state =>
        {
            state.Enable().SetInt(0);
        });
        gameItem.ModifyTag(CIGARETTE_LOGO, state =>
        {
            state.Enable().SetInt(0);
        });
        gameItem.ModifyTag(CIGARETTE_LETTERING, state =>
        {
            state.Enable().SetInt(6);
        });
        gameItem.ModifyTag(CIGARETTE_BOX, state =>
        {
            state.Enable().SetInt(0);
        });
    }

    public static void SetRandom(GameItem gameItem)
    {
        RNG.Roll(25);
    }

    /// <summary>
    /// Builds a two-line client dialogue: a fixed claim that the item is not genuine, then one line
    /// naming every issue tag present.
    /// </summary>
    public static Dialogue GetCustomerConfrontDialogue(GameItem gameItem)
    {
        Dialogue dialogue = new Dialogue();
        dialogue.priority = 6;

        dialogue.SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_not_genuine"));


        // Issue texts are added in the fixed order lettering, color, seal, logo, box, then joined
        // with ", ". With no issue tags the list is empty and String.Join yields an empty string.
        List<string> listStrings = new List<string>();
        if (gameItem.IsTag(CIGARETTE_LETTERING_ISSUE))
        {
            listStrings.Add(LocHelper.GetLocalizedMechanic("ins_cig_issue_lettering"));
        }

        if (gameItem.IsTag(CIGARETTE_COLOR_ISSUE))
        {
            listStrings.Add(LocHelper.GetLocalizedMechanic("ins_cig_issue_color"));
        }
        if (gameItem.IsTag(CIGARETTE_SEAL_ISSUE))
        {
            listStrings.Add(LocHelper.GetLocalizedMechanic("ins_cig_issue_seal"));
        }
        if (gameItem.IsTag(CIGARETTE_LOGO_ISSUE))
        {
            listStrings.Add(LocHelper.GetLocalizedMechanic("ins_cig_issue_logo"));
        }
        if (gameItem.IsTag(CIGARETTE_BOX_ISSUE))
        {
            listStrings.Add(LocHelper.GetLocalizedMechanic("ins_cig_issue_box"));
        }

        string issues = String.Join(", ", listStrings);

        dialogue.NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_issues_with", issues));

        return dialogue;
    }

    /// <summary>
    /// Answers a confront for one reason. The reason string is mapped to its localized issue text,
    /// then IsConfrontCorrect picks the success or the failure branch.
    /// </summary>
    public static Dialogue CreateConfrontDialogue(string reason, GameItem gameItem)
    {
        Dialogue dialogue = new Dialogue();
        dialogue.priority = 6;
        // Stays empty for a reason outside the five issue constants; only the unique-item branch
        // receives this text.
        string issue = "";
        if (reason.Equals(InsCigaretteHelper.CIGARETTE_LETTERING_ISSUE))
        {
            issue = LocHelper.GetLocalizedMechanic("ins_cig_issue_lettering");
        }
        if (reason.Equals(InsCigaretteHelper.CIGARETTE_COLOR_ISSUE))
        {
            issue = LocHelper.GetLocalizedMechanic("ins_cig_issue_color");
        }
        if (reason.Equals(InsCigaretteHelper.CIGARETTE_SEAL_ISSUE))
        {
            issue = LocHelper.GetLocalizedMechanic("ins_cig_issue_seal");
        }
        if (reason.Equals(InsCigaretteHelper.CIGARETTE_LOGO_ISSUE))
        {
            issue = LocHelper.GetLocalizedMechanic("ins_cig_issue_logo");
        }
        if (reason.Equals(InsCigaretteHelper.CIGARETTE_BOX_ISSUE))
        {
            issue = LocHelper.GetLocalizedMechanic("ins_cig_issue_box");
        }

        if (IsConfrontCorrect(reason, gameItem))
        {
            // Ordinary items get the generic success. When the first line starts, the
            // genuine-cigarette feature is exposed and OnConfrontSuccess marks the item confronted
            // and adds the discount. A second line then offers a lower price.
            if (!UniqueItemHelper.IsHaveUniqueId(gameItem))
            {
                dialogue.SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_confront_correct"))
                .SetStartAction(() =>
               {
                   gameItem.FindItemFeatureByCategory("CATEGORY_GENUINE_CIGARETTE").ExposeFeature();

                   InspectableHelper.OnConfrontSuccess(gameItem);
               }).NextDialogue()
               .SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_confront_lower_price"));
            }
            else
            {
                // Items with a unique id get scripted lines keyed by that id instead.
                SetUniqueGoodExposeDialog(gameItem,dialogue,issue);
            }
        }
        else
        {
            // Wrong reason: only the UI failure hook runs, and the item's tags and features stay
            // as they were.
            dialogue.SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_confront_wrong"))
            .SetStartAction(() =>
           {
               InspectionUIManager.Instance.OnConfrontFailed();
           });
        }
        return dialogue;
    }

    /// <summary>
    /// Lets the player ask whether the item is genuine; the feature's real condition identifier
    /// decides the outcome.
    /// </summary>
    public static Dialogue CreateTalkDialogue(GameItem gameItem)
    {
        Dialogue dialogue = new Dialogue();

        ItemFeature feature =  gameItem.FindItemFeatureByCategory("CATEGORY_GENUINE_CIGARETTE");


        // For a genuine item, the start action records a confront success, exposes the feature and
        // raises the current client's reputation by 2. For any other identifier the client only
        // denies.
        if (feature.realCondition.identifier.Equals("genuineCigarette"))
        {
            dialogue.SetText("PLAYER", LocHelper.GetLocalizedMechanic("ins_cig_talk_genuine"))
           .SetStartAction(() =>
           {
               InspectableHelper.OnConfrontSuccess(gameItem);

               gameItem.FindItemFeatureByCategory("CATEGORY_GENUINE_CIGARETTE").ExposeFeature();

               StoreReputation.ModCurrentClientReputation(2, true);
           }).NextDialogue()
           .SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_talk_thanks"));
        }
        else
        {
            dialogue.SetText("PLAYER", LocHelper.GetLocalizedMechanic("ins_cig_talk_genuine"))
            .NextDialogue()
             .SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_talk_genuine_deny"));
        }


        return dialogue;
    }


    /// <summary>
    /// A reason is correct exactly when it names a tag that is enabled on the item.
    /// </summary>
    public static bool IsConfrontCorrect(string reason, GameItem item)
    {
        if (item.IsTag(reason))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// In dev mode only, lists each issue tag of a cigarette by its constant name in red.
    /// </summary>
    public static void CreateDebugTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(CIGARETTE_TAG) && PlayerStore.Instance.devMode)
        {
            if(item.IsTag(CIGARETTE_LETTERING_ISSUE)){
                builder.AddLine(InsCigaretteHelper.CIGARETTE_LETTERING_ISSUE, true, RenderHandler.ColorPalette.Red);
            }
            if(item.IsTag(CIGARETTE_COLOR_ISSUE)){
                builder.AddLine(InsCigaretteHelper.CIGARETTE_COLOR_ISSUE, true, RenderHandler.ColorPalette.Red);
            }
            if(item.IsTag(CIGARETTE_SEAL_ISSUE)){
                builder.AddLine(InsCigaretteHelper.CIGARETTE_SEAL_ISSUE, true, RenderHandler.ColorPalette.Red);
            }
            if(item.IsTag(CIGARETTE_LOGO_ISSUE)){
                builder.AddLine(InsCigaretteHelper.CIGARETTE_LOGO_ISSUE, true, RenderHandler.ColorPalette.Red);
            }
            if(item.IsTag(CIGARETTE_BOX_ISSUE)){
                builder.AddLine(InsCigaretteHelper.CIGARETTE_BOX_ISSUE, true, RenderHandler.ColorPalette.Red);
            }
        }

    }
    /// <summary>
    /// Scripted preset: seal 1 and logo 3 with their issue tags, lettering and box left at 0.
    /// </summary>
    public static void SetConterfeitGeorgio1(GameItem gameItem)
    {
        gameItem.ModifyTag(InsCigaretteHelper.CIGARETTE_SEAL, state =>
        {
            state.Enable().SetInt(1);
        });
        gameItem.EnableTag(InsCigaretteHelper.CIGARETTE_SEAL_ISSUE);
        gameItem.ModifyTag(InsCigaretteHelper.CIGARETTE_LOGO, state =>
        {
            state.Enable().SetInt(3);
        });
        gameItem.EnableTag(InsCigaretteHelper.CIGARETTE_LOGO_ISSUE);
        gameItem.ModifyTag(InsCigaretteHelper.CIGARETTE_LETTERING, state =>
        {
            state.Enable().SetInt(0);
        });
        gameItem.ModifyTag(InsCigaretteHelper.CIGARETTE_BOX, state =>
        {
            state.Enable().SetInt(0);
        });
    }

    /// <summary>
    /// Scripted preset with every part off: seal, logo and lettering at -1, box at 1, and all five
    /// issue tags enabled, so any of the five reasons confronts correctly.
    /// </summary>
    public static void SetConterfeitGeorgio2(GameItem gameItem)
    {
        gameItem.ModifyTag(InsCigaretteHelper.CIGARETTE_SEAL, state =>
        {
            state.Enable().SetInt(-1);
        });
        gameItem.EnableTag(InsCigaretteHelper.CIGARETTE_SEAL_ISSUE);
        gameItem.ModifyTag(InsCigaretteHelper.CIGARETTE_LOGO, state =>
        {
            state.Enable().SetInt(-1);
        });
        gameItem.EnableTag(InsCigaretteHelper.CIGARETTE_LOGO_ISSUE);
        gameItem.ModifyTag(InsCigaretteHelper.CIGARETTE_LETTERING, state =>
        {
            state.Enable().SetInt(-1);
        });
        gameItem.EnableTag(InsCigaretteHelper.CIGARETTE_LETTERING_ISSUE);

        gameItem.ModifyTag(InsCigaretteHelper.CIGARETTE_BOX, state =>
        {
            state.Enable().SetInt(1);
        });
        gameItem.EnableTag(InsCigaretteHelper.CIGARETTE_BOX_ISSUE);
        gameItem.EnableTag(InsCigaretteHelper.CIGARETTE_COLOR_ISSUE);
    }

    /// <summary>
    /// Scripted success lines for two unique ids. In both, exposing the feature and recording the
    /// success happen through SetEndAction on the final line, whereas the generic path uses
    /// SetStartAction on the first.
    /// </summary>
    public static void SetUniqueGoodExposeDialog(GameItem gameItem,Dialogue dialogue,string reason)
    {

        if (UniqueItemHelper.IsUniqueId(gameItem, "georgio2_cigarette1"))
        {
            dialogue.SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_georgio_didnt_know"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_georgio_lower_price"))
            .SetEndAction(()=>{
                   gameItem.FindItemFeatureByCategory("CATEGORY_GENUINE_CIGARETTE").ExposeFeature();
                   InspectableHelper.OnConfrontSuccess(gameItem);    
            });

        }
        else if (UniqueItemHelper.IsUniqueId(gameItem, "georgio2_cigarette2"))
        {
            dialogue.SetText("PLAYER", LocHelper.GetLocalizedMechanic("ins_cig_georgio_everything_wrong"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_georgio_ok"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_georgio_lower_price"))
            .SetEndAction(()=>{
                   gameItem.FindItemFeatureByCategory("CATEGORY_GENUINE_CIGARETTE").ExposeFeature();
                   InspectableHelper.OnConfrontSuccess(gameItem);    
            });

        }
    }



}
