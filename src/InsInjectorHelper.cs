/*
 * Generates injector items in genuine, expired, counterfeit and unusable conditions and answers
 * confrontations about them. Value tags hold the look: indicator, body, label and color as ints,
 * and serial, company and model as strings. ISSUE_* tags flag what is wrong. Each non-genuine
 * preset first calls SetGenuine, then overwrites one part and enables one issue tag. Serials are a
 * three-digit prefix followed by four digits, and prefixes in RECALLED_PREFIX mark recalled stock,
 * which IsOnlyIssueRecalled reads back.
 */
using System.Linq;
public class InsInjectorHelper
{

    //This is the main condition aka if this is true (tag enabled) we are using injector condition to check it
    public const string INS_INJECTOR_TAG = "INS_INJECTOR_TAG";

    /// <summary>
    /// Serial prefixes treated as recalled. GenerateCorrectSerial avoids them,
    /// GenerateRecalledSerial draws only from them, and IsOnlyIssueRecalled matches against them,
    /// so editing the list changes all three.
    /// </summary>
    public static int[] RECALLED_PREFIX = { 250, 251, 301, 355, 385, 386, 421 };

    /// <summary>
    /// Issue flags; their names double as confront reasons and as debug tooltip text.
    /// </summary>
    public const string ISSUE_INDICATOR = "ISSUE_INDICATOR";
    public const string ISSUE_LABEL = "ISSUE_LABEL";
    public const string ISSUE_COLOR = "ISSUE_COLOR";
    public const string ISSUE_SERIAL = "ISSUE_SERIAL";
    public const string ISSUE_BODY = "ISSUE_BODY";

    /// <summary>
    /// Value tags written by the presets.
    /// </summary>
    public const string INJECTOR_INDICATOR = "INJECTOR_INDICATOR";
    public const string INJECTOR_LABEL = "INJECTOR_LABEL";
    public const string INJECTOR_COLOR = "INJECTOR_COLOR";
    public const string INJECTOR_BODY = "INJECTOR_BODY";
    public const string INJECTOR_SERIAL = "INJECTOR_SERIAL";
    public const string INJECTOR_COMPANY = "INJECTOR_COMPANY";
    public const string INJECTOR_MODEL = "INJECTOR_MODEL";

    /// <summary>
    /// Genuine label strings; the incorrect lists further down are near-miss spellings of these.
    /// </summary>
    public const string CORRECT_COMPANY = "Carmicheal Pharmaceutical";
    public const string CORRECT_MODEL = "Immunivax";

    /// <summary>
    /// Marks the item as an injector and as inspectable; its appearance comes from a preset.
    /// </summary>
    public static void Init(GameItem gameItem)
    {
        gameItem.EnableTag(INS_INJECTOR_TAG);

        InspectableHelper.InitInspectableItem(gameItem);
    }

    /// <summary>
    /// Baseline look: the ints are 0 except color at -1, with a fresh non-recalled serial and the
    /// correct company and model. Every other preset starts from this.
    /// </summary>
    public static void SetGenuine(GameItem gameItem)
    {
        gameItem.ModifyTag(INJECTOR_INDICATOR, state =>
        {
            state.Enable().SetInt(0);
        });

        gameItem.ModifyTag(INJECTOR_BODY, state =>
        {
            state.Enable().SetInt(0);
        });

        gameItem.ModifyTag(INJECTOR_LABEL, state =>
        {
            state.Enable().SetInt(0);
        });

        gameItem.ModifyTag(INJECTOR_COLOR, state =>
        {
            state.Enable().SetInt(-1);
        });

        gameItem.ModifyTag(INJECTOR_SERIAL, state =>
        {
            state.Enable().SetString(GenerateCorrectSerial());
        });

        gameItem.ModifyTag(INJECTOR_COMPANY, state =>
        {
            state.Enable().SetString(CORRECT_COMPANY);
        });

        gameItem.ModifyTag(INJECTOR_MODEL, state =>
        {
            state.Enable().SetString(CORRECT_MODEL);
        });
    }

    /// <summary>
    /// Genuine look with the indicator set to 1 and flagged.
    /// </summary>
    public static void SetExpired(GameItem gameItem)
    {
        SetGenuine(gameItem);

        gameItem.ModifyTag(INJECTOR_INDICATOR, state =>
        {
            state.Enable().SetInt(1);
        });
        gameItem.EnableTag(ISSUE_INDICATOR);

    }
    /// <summary>
    /// Cascading rolls choose one defect: Roll(25) for serial, else Roll(33) for body color, else
    /// Roll(50) for model, else company.
    /// </summary>
    public static void SetCounterfeit(GameItem gameItem)
    {
        SetGenuine(gameItem);

        if (RNG.Roll(25))
        {
            //serial
            gameItem.ModifyTag(INJECTOR_SERIAL, state =>
            {
                state.Enable().SetString(GenerateInCorrectSerial());
            });
            gameItem.EnableTag(ISSUE_SERIAL);

        }
        else if (RNG.Roll(33))
        {
            //body color
            gameItem.ModifyTag(INJECTOR_BODY, state =>
            {
                state.Enable().SetInt(-1);
            });
            gameItem.EnableTag(ISSUE_COLOR);
            // The color defect writes body -1 and a color from GetRandomInt(0, 1), replacing the
            // genuine -1, under ISSUE_COLOR.
            gameItem.ModifyTag(INJECTOR_COLOR, state =>
            {
                state.Enable().SetInt(RNG.GetRandomInt(0, 1));
            });

        }

        else if (RNG.Roll(50))
        {
            //label model incorrect
            gameItem.EnableTag(ISSUE_LABEL);
            // Model and company defects share ISSUE_LABEL, so the label reason covers both.
            gameItem.ModifyTag(INJECTOR_MODEL, state =>
            {
                state.Enable().SetString(GenerateIncorrectModel());
            });

        }
        else
        {
            //vendor  
            gameItem.EnableTag(ISSUE_LABEL);
            gameItem.ModifyTag(INJECTOR_COMPANY, state =>
            {
                state.Enable().SetString(GenerateIncorrectCompany());
            });
        }



    }
    /// <summary>
    /// Same cascade with one defect: indicator 3 (Roll(33)), else a body value from GetRandomInt(1,
    /// 3) with ISSUE_BODY (Roll(50)), else a recalled serial.
    /// </summary>
    public static void SetUnusable(GameItem gameItem)
    {
        SetGenuine(gameItem);
        if (RNG.Roll(33))
        {
            //indicator
            gameItem.ModifyTag(INJECTOR_INDICATOR, state =>
            {
                state.Enable().SetInt(3);
            });
            gameItem.EnableTag(ISSUE_INDICATOR);

        }
        else if (RNG.Roll(50))
        {
            //body color
            gameItem.ModifyTag(INJECTOR_BODY, state =>
            {
                state.Enable().SetInt(RNG.GetRandomInt(1, 3));
            });
            gameItem.EnableTag(ISSUE_BODY);
        }
        else
        {
            //serial
            gameItem.ModifyTag(INJECTOR_SERIAL, state =>
            {
                // A recalled serial keeps the normal prefix-plus-four-digit shape, so only its
                // prefix shows the defect; IsOnlyIssueRecalled relies on this.
                state.Enable().SetString(GenerateRecalledSerial());
            });
            gameItem.EnableTag(ISSUE_SERIAL);
        }



    }

    /// <summary>
    /// Returns the directory item without applying any preset here.
    /// </summary>
    public static GameItem CreateRealInjector()
    {
        GameItem gameItem = DirectoryMaster.Item("large_purple_injector", true);

        return gameItem;
    }

    public static GameItem CreateUnusableInjector()
    {

        GameItem gameItem = DirectoryMaster.Item("large_purple_injector", true);

        SetUnusable(gameItem);
        return gameItem;
    }

    public static GameItem CreateExpiredInjector()
    {
        GameItem gameItem = DirectoryMaster.Item("large_purple_injector", true);

        SetExpired(gameItem);
        return gameItem;
    }
    public static GameItem CreateCounterfeit()
    {
        GameItem gameItem = DirectoryMaster.Item("large_purple_injector", true);

        SetCounterfeit(gameItem);
        return gameItem;
    }
    /// <summary>
    /// Draws prefixes in 125–455 up to ten times and stops at the first one not in RECALLED_PREFIX.
    /// safety stays below 10 only when the loop broke on a good prefix. If all ten draws were
    /// recalled, the fixed 133, which is not in the list, is used instead. For example, prefix 200
    /// and suffix 4821 give "2004821".
    /// </summary>
    public static string GenerateCorrectSerial()
    {
        int start = 0;
        var safety = 0;
        while (safety < 10)
        {
            start = RNG.GetRandomInt(125, 455);
            if (!RECALLED_PREFIX.Contains(start))
            {
                break;
            }
            safety++;
        }
        int seed = 133;
        if (safety < 10)
        {
            seed = start;
        }
        int second = RNG.GetRandomInt(1000, 9999);
        return seed + "" + second;
    }
    /// <summary>
    /// Picks a listed prefix by a random index over the whole array, then appends four digits.
    /// </summary>
    public static string GenerateRecalledSerial()
    {
        int start = RECALLED_PREFIX[RNG.GetRandomIntExculsive(0, RECALLED_PREFIX.Length)];
        int second = RNG.GetRandomInt(1000, 9999);
        return start + "" + second;
    }
    /// <summary>
    /// Each of four Roll(20) checks returns a differently malformed serial: six digits, eight
    /// digits, or a prefix just below or above the 125–455 range. If none hits, the empty string is
    /// returned.
    /// </summary>
    public static string GenerateInCorrectSerial()
    {
        int rate = 20;
        if (RNG.Roll(rate))
        {
            return "" + RNG.GetRandomInt(100000, 999999);
        }

        if (RNG.Roll(rate))
        {
            return "" + RNG.GetRandomInt(10000000, 99999999);
        }
        if (RNG.Roll(rate))
        {
            return RNG.GetRandomInt(100, 124) + "" + RNG.GetRandomInt(1000, 9999);
        }
        if (RNG.Roll(rate))
        {
            return RNG.GetRandomInt(456, 999) + "" + RNG.GetRandomInt(1000, 9999);
        }

        return "";
    }
    /// <summary>
    /// Returns one entry chosen by a random index over the whole array; GenerateIncorrectModel
    /// works the same way.
    /// </summary>
    public static string GenerateIncorrectCompany()
    {
        string[] incorrecCompany = {
            "Micheal Pharmaceutical",
            "Carmicheal Inc.",
            "Carmiicheal Phamaceutical",
            "Carmicheal Pharmaceutical Ltd.",
            "Crmichal Pharmaceutical",
            "Carmicheal's Meds",
            "Carmicheal",
            ""
        };
        return incorrecCompany[RNG.GetRandomIntExculsive(0, incorrecCompany.Length)];
    }
    public static string GenerateIncorrectModel()
    {
        string[] incorrecModel = {
            "Immunivaxine",
            "Immunovax",
            "Imunivax",
            "ImmuniPro",
            "ImmuniVax 3000",
            "Im univax",
            "Immunivx",
            "Immunevax",
            "Imm nivax",
            ""
        };
        return incorrecModel[RNG.GetRandomIntExculsive(0, incorrecModel.Length)];
    }

    /// <summary>
    /// In dev mode only, lists each issue tag of an injector by its constant name in red.
    /// </summary>
    public static void CreateDebugTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag(INS_INJECTOR_TAG) && PlayerStore.Instance.devMode)
        {
            if (item.IsTag(ISSUE_INDICATOR))
            {
                builder.AddLine(InsInjectorHelper.ISSUE_INDICATOR, true, RenderHandler.ColorPalette.Red);
            }
            if (item.IsTag(ISSUE_LABEL))
            {
                builder.AddLine(InsInjectorHelper.ISSUE_LABEL, true, RenderHandler.ColorPalette.Red);
            }
            if (item.IsTag(ISSUE_COLOR))
            {
                builder.AddLine(InsInjectorHelper.ISSUE_COLOR, true, RenderHandler.ColorPalette.Red);
            }
            if (item.IsTag(ISSUE_SERIAL))
            {
                builder.AddLine(InsInjectorHelper.ISSUE_SERIAL, true, RenderHandler.ColorPalette.Red);
            }
            if (item.IsTag(ISSUE_BODY))
            {
                builder.AddLine(InsInjectorHelper.ISSUE_BODY, true, RenderHandler.ColorPalette.Red);
            }
        }

    }

    /// <summary>
    /// Same shape as the cigarette confront, but correctness comes from
    /// InspectableHelper.IsConfrontCorrect and success exposes the injector feature. The color
    /// reason reuses the cigarette color text, and the reply lines use cigarette keys.
    /// </summary>
    public static Dialogue CreateConfrontDialogue(string reason, GameItem gameItem)
    {
        Dialogue dialogue = new Dialogue();
        dialogue.priority = 6;
        string issue = "";
        if (reason.Equals(InsInjectorHelper.ISSUE_INDICATOR))
        {
            issue = LocHelper.GetLocalizedMechanic("ins_inj_issue_indicator");
        }
        if (reason.Equals(InsInjectorHelper.ISSUE_LABEL))
        {
            issue = LocHelper.GetLocalizedMechanic("ins_inj_issue_label");
        }
        if (reason.Equals(InsInjectorHelper.ISSUE_SERIAL))
        {
            issue = LocHelper.GetLocalizedMechanic("ins_inj_issue_serial");
        }
        if (reason.Equals(InsInjectorHelper.ISSUE_BODY))
        {
            issue = LocHelper.GetLocalizedMechanic("ins_inj_issue_body");
        }
        if (reason.Equals(InsInjectorHelper.ISSUE_COLOR))
        {
            issue = LocHelper.GetLocalizedMechanic("ins_cig_issue_color");
        }

        if (InspectableHelper.IsConfrontCorrect(reason, gameItem))
        {
            if (!UniqueItemHelper.IsHaveUniqueId(gameItem))
            {
                dialogue.SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_confront_correct"))
                .SetStartAction(() =>
                {
                    gameItem.FindItemFeatureByCategory("CATEGORY_GENUINE_INJECTOR").ExposeFeature();

                    InspectableHelper.OnConfrontSuccess(gameItem);
                }).NextDialogue()
                .SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_confront_lower_price"));
            }
        }
        else
        {
            dialogue.SetText("CLIENT", LocHelper.GetLocalizedMechanic("ins_cig_confront_wrong"))
            .SetStartAction(() =>
            {
                InspectionUIManager.Instance.OnConfrontFailed();
            });
        }


        return dialogue;
    }

    /// <summary>
    /// True only when the serial is the sole defect and its first three characters parse to a
    /// listed prefix. For example, "3857712" gives 385, which is listed, while "4561234" gives 456,
    /// which is not. A six-digit malformed serial such as 250123 also starts with a listed prefix
    /// and returns true.
    /// </summary>
    public static bool IsOnlyIssueRecalled(GameItem gameItem)
    {
        if (gameItem == null)
        {
            return false;
        }

        // Any other issue tag means more than a recall is wrong.
        if (gameItem.IsTag(ISSUE_BODY) || gameItem.IsTag(ISSUE_COLOR) || gameItem.IsTag(ISSUE_LABEL) || gameItem.IsTag(ISSUE_INDICATOR))
        {
            return false;
        }

        if (gameItem.IsTag(ISSUE_SERIAL))
        {
            var currentValue = gameItem.GetTagReadonly(INJECTOR_SERIAL).GetString();
            // Guards Substring(0, 3) against a missing or short serial.
            if (string.IsNullOrEmpty(currentValue) || currentValue.Length < 3)
            {
                return false;
            }

            if (int.TryParse(currentValue.Substring(0, 3), out int input))
            {
                return RECALLED_PREFIX.Contains(input);
            }

        }

        return false;
    }

}
