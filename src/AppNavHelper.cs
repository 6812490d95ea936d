/// <summary>
/// Static helpers that roll and value navigation processing units through tags on a GameItem. Value
/// is read back from the tags alone, so every roll must set each tag that GetCorrectValue reads.
/// </summary>
public class AppNavHelper
{
    public const string NAVIGATION_PROCESSING_UNIT_TAG = "NAVIGATION_PROCESSING_UNIT_TAG";
    public const string NPU_CASING_TAG = "NPU_CASING_TAG";       // 0=Absent, 1=Damaged, 2=Pristine, 3=Official
    public const string NPU_CPU_TAG = "NPU_CPU_TAG";         // 0=Absent, 1=Damaged, 2=Pristine, 3=Official
    // No NPU_MOTHERBOARD_TAG - irrelevant to all packed quality
    public const string NPU_BRAND_TAG = "NPU_BRAND_TAG";       // 0=Absent, 1=Navy, 2=Corporate
    public const string NPU_SPU1_TAG = "NPU_SPU1_TAG";        // 0=Absent, 1=Generic, 2=Navy, 3=Corporate
    public const string NPU_SPU2_TAG = "NPU_SPU2_TAG";        // 0=Absent, 1=Generic, 2=Navy, 3=Corporate
    public const string NPU_SERIAL_TAG = "NPU_SERIAL_TAG";      // string: full serial number or empty

    // Navy NPU-specific
    public const string NPU_LETTERING_TAG = "NPU_LETTERING_TAG";   // string: OEM branding or empty

    public const string NPU_LOGO_TAG = "NPU_LOGO_TAG";        // bool: true=legitimate logo present

    public const string NPU_OPERATIONAL_TAG = "NPU_OPERATIONAL_TAG";  // bool: checked as tag not holder check


    /*
        Init item when it's actually spawned in as a holder or on the floor nicely organised for price value.
        For when common value needs to be reset.
        Initing with default parameters is not for packed gameitem, that's a seperate function from CreatePacked.
    */
    public static void InitItem(GameItem gameItem)
    {
        gameItem.EnableTag("INSPECTABLE_TAG", false);
        // 1000 is the default appraisal value, as the helper asks for at default skill.
        AppraisalHelper.InitAppraisalItem(gameItem, 1000);

        // This tag must be on before InitRandom. Without it, IsOperational returns false for every
        // roll, and GetCorrectValue returns 0.
        gameItem.EnableTag(NAVIGATION_PROCESSING_UNIT_TAG, false);

        InitDefault(gameItem);
    }

    public static void InitDefault(GameItem gameItem)
    {
    }

    /*
        Inits the item to a random navigation processing unit. Execute this after initing it to a default state.
    */
    public static void InitRandom(GameItem gameItem)
    {
        // Each roll runs only if the ones before it failed, so later odds are conditional. If
        // Roll(n) is n percent: navy 20%, corporate 0.8*0.2 = 16%, fake navy 0.64*0.15 = 9.6%,
        // fake corporate 0.544*0.15 = 8.16%, generic 46.24%.
        if (RNG.Roll(20))
        {
            InitNavyNPU(gameItem);
            return;
        }
        if (RNG.Roll(20))
        {
            InitCorporateNPU(gameItem);
            return;
        }
        if (RNG.Roll(15))
        {
            InitFakeNavyNPU(gameItem);
            return;
        }
        if (RNG.Roll(15))
        {
            InitFakeCorporateNPU(gameItem);
            return;
        }

        InitGenericNPU(gameItem);
    }

    /// <summary>
    /// Every entry differs from the valid "Republic Navy", so any pick marks a fake. New entries
    /// must keep that. Weights total 200.
    /// </summary>
    private static readonly (string Value, int Weight)[] NavyOptions =
{
    ("Republic Navi", 25),
    ("Repulic Navy", 25),
    ("Big Navy", 25),
    ("epublic Navy", 25),
    ("Repubic Navy", 20),
    ("Replubic Navy", 15),
    ("Republic Nvy", 15),
    ("Republik Navy", 10),
    ("Navi of Republic", 10),
    ("Republic", 30),
};

    public static string GenerateValidNavyLettering()
    {
        return "Republic Navy";
    }

    public static string GenerateInvalidNavyLettering()
    {
        return RNG.GetOdd(NavyOptions);
    }

    public static string GenerateValidNavySerial()
    {
        return "M941 Serial " + RNG.GetRandomInt(100, 999).ToString() + "-" + RNG.GetRandomInt(100, 999).ToString();
    }

    /// <summary>
    /// Each case breaks one part of the valid "M941 Serial ddd-ddd" form: the model number, group
    /// width, group length, missing numbers or missing prefix. For example "M941 Serial 4821-7734"
    /// has four-digit groups.
    /// </summary>
    public static string GenerateInvalidNavySerial()
    {
        int roll = RNG.GetRandomInt(1, 5);
        switch (roll)
        {
            case 1:
                int num = RNG.GetRandomInt(100, 999);
                while (num == 941) // skip the valid model number
                    num = RNG.GetRandomInt(100, 999);
                return string.Format("M{0} Serial {1}-{2}", num, RNG.GetRandomInt(100, 999), RNG.GetRandomInt(100, 999));
            case 2:
                return string.Format("M941 Serial {0}-{1}", RNG.GetRandomInt(1000, 9999), RNG.GetRandomInt(1000, 9999));
            case 3:
                return string.Format("M941 Serial {0}-{1}", RNG.GetRandomInt(1, 9), RNG.GetRandomInt(1, 9));
            case 4:
                return "M941 Serial";
            case 5:
                return string.Format("{0}-{1}", RNG.GetRandomInt(100, 999), RNG.GetRandomInt(100, 999));
            default:
                return "M941 Serial";
        }
    }
    public static string GenerateValidCorporateSerial()
    {
        return "NPU-" + RNG.GetRandomInt(1000, 9999).ToString() + "-" + RNG.GetRandomInt(1000, 9999).ToString();
    }

    /// <summary>
    /// Valid form is "NPU-dddd-dddd". Each case breaks one part: the prefix, five-digit groups,
    /// groups of at most two digits, no numbers, or no prefix.
    /// </summary>
    public static string GenerateInvalidCorporateSerial()
    {
        int roll = RNG.GetRandomInt(1, 5);
        // None of these prefixes is "NPU", so case 1 always yields a wrong prefix.
        string[] validOptions = { "NUP", "CPU", "NPUU", "N-PU" };

        switch (roll)
        {
            case 1:
                return $"{validOptions[RNG.GetRandomInt(0, validOptions.Length - 1)]}-{RNG.GetRandomInt(1000, 9999)}-{RNG.GetRandomInt(1000, 9999)}";
            case 2:
                return $"NPU-{RNG.GetRandomInt(10000, 99999)}-{RNG.GetRandomInt(10000, 99999)}";
            case 3:
                // For example "NPU-7-42": the groups never reach four digits.
                return $"NPU-{RNG.GetRandomInt(0, 99)}-{RNG.GetRandomInt(0, 99)}";
            case 4:
                return "NPU-";
            case 5:
                return $"{RNG.GetRandomInt(1000, 9999)}-{RNG.GetRandomInt(1000, 9999)}";
            default:
                return "NPU-";
        }
    }

    /*
        Sets it to a random generic low quality NPU.
    */
    public static void InitGenericNPU(GameItem gameItem)
    {
        // Brand: no brand
        gameItem.ModifyTag(NPU_BRAND_TAG, state =>
        {
            state.Enable().SetInt(0);
        });

        // CPU: absent
        gameItem.ModifyTag(NPU_CPU_TAG, state =>
        {
            // CPU 0 makes every generic unit non-operational through IsOperational.
            state.Enable().SetInt(0);
        });

        // SPU1: absent, 50% random
        gameItem.ModifyTag(NPU_SPU1_TAG, state =>
        {
            state.Enable().SetInt(0);  // start with nothing
        });
        if (RNG.Roll(50))
        {
            gameItem.ModifyTag(NPU_SPU1_TAG, state =>
            {
                // Any SPU grade can land on a generic unit, so a Navy or Corporate SPU alone does
                // not prove a genuine unit.
                state.Enable().SetInt(RNG.GetRandomInt(1, 3));
            });
        }

        // SPU2: mostly absent, 25% random
        gameItem.ModifyTag(NPU_SPU2_TAG, state =>
        {
            state.Enable().SetInt(0);  // start with nothing
        });
        if (RNG.Roll(25))
        {
            gameItem.ModifyTag(NPU_SPU2_TAG, state =>
            {
                state.Enable().SetInt(RNG.GetRandomInt(1, 3));
            });
        }

        // Casing: randomized, ranges from Absent to Official
        gameItem.ModifyTag(NPU_CASING_TAG, state =>
        {
            // Casing is rolled the same way for all five kinds, so it never separates genuine from
            // fake.
            state.Enable().SetInt(RNG.GetRandomInt(0, 3));
        });

        // Operational status is derived from the CPU
        gameItem.ModifyTag(NPU_OPERATIONAL_TAG, state =>
        {
            // This must come after the CPU tag is set, because IsOperational reads it. Moving it
            // earlier stores a stale state.
            state.Enable().SetBool(IsOperational(gameItem));
        });
    }

    /*
        Sets it to a random navy NPU.
    */
    public static void InitNavyNPU(GameItem gameItem)
    {
        // Brand: Navy
        gameItem.ModifyTag(NPU_BRAND_TAG, state =>
        {
            state.Enable().SetInt(1);  // Navy
        });

        // CPU: pristine
        gameItem.ModifyTag(NPU_CPU_TAG, state =>
        {
            // The pristine CPU (2) matches Navy SPUs (2), so GetCorrectValue doubles their SPU
            // bonus.
            state.Enable().SetInt(2);  // Pristine
        });

        // SPU1: absent, 50% Navy
        gameItem.ModifyTag(NPU_SPU1_TAG, state =>
        {
            state.Enable().SetInt(0);  // start with nothing
        });
        if (RNG.Roll(50))
        {
            gameItem.ModifyTag(NPU_SPU1_TAG, state =>
            {
                state.Enable().SetInt(2);  // Navy
            });
        }

        // SPU2: mostly absent, 25% Navy
        gameItem.ModifyTag(NPU_SPU2_TAG, state =>
        {
            state.Enable().SetInt(0);
        });
        if (RNG.Roll(25))
        {
            gameItem.ModifyTag(NPU_SPU2_TAG, state =>
            {
                state.Enable().SetInt(2);  // Navy
            });
        }

        // Casing: randomized, ranges from Absent to Official
        gameItem.ModifyTag(NPU_CASING_TAG, state =>
        {
            state.Enable().SetInt(RNG.GetRandomInt(0, 3));
        });

        // Serial: Valid navy format
        gameItem.ModifyTag(NPU_SERIAL_TAG, state =>
        {
            state.Enable().SetString(GenerateValidNavySerial());
        });

        // Lettering: valid navy lettering
        gameItem.ModifyTag(NPU_LETTERING_TAG, state =>
        {
            state.Enable().SetString(GenerateValidNavyLettering());
        });

        // Operational status is derived from the CPU
        gameItem.ModifyTag(NPU_OPERATIONAL_TAG, state =>
        {
            state.Enable().SetBool(IsOperational(gameItem));
        });
    }

    /*
        Sets it to a random corporate NPU.
    */
    public static void InitCorporateNPU(GameItem gameItem)
    {
        // Brand: Corp
        gameItem.ModifyTag(NPU_BRAND_TAG, state =>
        {
            state.Enable().SetInt(2);  // Corporate
        });

        // CPU: official
        gameItem.ModifyTag(NPU_CPU_TAG, state =>
        {
            // The official CPU (3) matches Corporate SPUs (3), so each SPU adds 200 instead of
            // 100.
            state.Enable().SetInt(3);  // Official
        });

        // SPU1: absent, 75% Corporate
        gameItem.ModifyTag(NPU_SPU1_TAG, state =>
        {
            state.Enable().SetInt(0);  // start with nothing
        });
        if (RNG.Roll(75))
        {
            gameItem.ModifyTag(NPU_SPU1_TAG, state =>
            {
                state.Enable().SetInt(3);  // Corporate
            });
        }

        // SPU2: absent, 50% Corporate
        gameItem.ModifyTag(NPU_SPU2_TAG, state =>
        {
            state.Enable().SetInt(0);
        });
        if (RNG.Roll(50))
        {
            gameItem.ModifyTag(NPU_SPU2_TAG, state =>
            {
                state.Enable().SetInt(3);  // Corporate
            });
        }

        // Casing: randomized, ranges from Absent to Official
        gameItem.ModifyTag(NPU_CASING_TAG, state =>
        {
            state.Enable().SetInt(RNG.GetRandomInt(0, 3));
        });

        // Serial: Valid corporate format
        gameItem.ModifyTag(NPU_SERIAL_TAG, state =>
        {
            state.Enable().SetString(GenerateValidCorporateSerial());
        });

        // Operational status is derived from the CPU
        gameItem.ModifyTag(NPU_OPERATIONAL_TAG, state =>
        {
            state.Enable().SetBool(IsOperational(gameItem));
        });
    }

    /*
        Sets it to a random bad fake navy NPU.
    */
    public static void InitFakeNavyNPU(GameItem gameItem)
    {
        // Brand: absent — missing brand marking is the main appraisal hint
        gameItem.ModifyTag(NPU_BRAND_TAG, state =>
        {
            // Brand 0 is the only brand tag that differs from the genuine navy roll. CPU and
            // operational state match it.
            state.Enable().SetInt(0);  // Absent
        });

        // CPU: Pristine
        gameItem.ModifyTag(NPU_CPU_TAG, state =>
        {
            state.Enable().SetInt(2);  // Pristine
        });

        // SPU1: absent, 75% Corporate
        gameItem.ModifyTag(NPU_SPU1_TAG, state =>
        {
            state.Enable().SetInt(0);  // start with nothing
        });
        if (RNG.Roll(75))
        {
            gameItem.ModifyTag(NPU_SPU1_TAG, state =>
            {
                // The Corporate SPU (3) does not match the pristine CPU (2), so its bonus is not
                // doubled.
                state.Enable().SetInt(3);  // Corporate spoofing can appear on these
            });
        }

        // SPU2: absent, 50% Corporate
        gameItem.ModifyTag(NPU_SPU2_TAG, state =>
        {
            state.Enable().SetInt(0);
        });
        if (RNG.Roll(50))
        {
            gameItem.ModifyTag(NPU_SPU2_TAG, state =>
            {
                state.Enable().SetInt(3);  // Corporate spoofing can appear on these
            });
        }

        // Casing: randomized, ranges from Absent to Official
        gameItem.ModifyTag(NPU_CASING_TAG, state =>
        {
            state.Enable().SetInt(RNG.GetRandomInt(0, 3));
        });

        // Serial: no or wrong type of serial
        gameItem.ModifyTag(NPU_SERIAL_TAG, state =>
        {
            state.Enable().SetString(GenerateInvalidNavySerial());
        });

        // Lettering: invalid navy lettering
        gameItem.ModifyTag(NPU_LETTERING_TAG, state =>
        {
            state.Enable().SetString(GenerateInvalidNavyLettering());
        });


        // Operational status is derived from the CPU
        gameItem.ModifyTag(NPU_OPERATIONAL_TAG, state =>
        {
            state.Enable().SetBool(IsOperational(gameItem));
        });
    }

    /*
        Sets it to a random fake corporate NPU, WRONG NAMED SERIAL NUMBER FORMAT.
    */
    public static void InitFakeCorporateNPU(GameItem gameItem)
    {
        // Brand: absent — missing brand marking is the main appraisal hint
        gameItem.ModifyTag(NPU_BRAND_TAG, state =>
        {
            // Brand 0 here, while the genuine corporate roll sets 2. This is 200 less in
            // GetCorrectValue.
            state.Enable().SetInt(0);  // Absent
        });

        // CPU: Official
        gameItem.ModifyTag(NPU_CPU_TAG, state =>
        {
            state.Enable().SetInt(3);  // Official
        });

        // SPU1: absent, 50% Navy
        gameItem.ModifyTag(NPU_SPU1_TAG, state =>
        {
            state.Enable().SetInt(0);  // start with nothing
        });
        if (RNG.Roll(50))
        {
            gameItem.ModifyTag(NPU_SPU1_TAG, state =>
            {
                // The Navy SPU (2) does not match the official CPU (3), so it adds only 50.
                state.Enable().SetInt(2);  // Navy
            });
        }

        // SPU2: mostly absent, 25% Navy
        gameItem.ModifyTag(NPU_SPU2_TAG, state =>
        {
            state.Enable().SetInt(0);
        });
        if (RNG.Roll(25))
        {
            gameItem.ModifyTag(NPU_SPU2_TAG, state =>
            {
                state.Enable().SetInt(2);  // Navy
            });
        }

        // Casing: randomized, ranges from Absent to Official
        gameItem.ModifyTag(NPU_CASING_TAG, state =>
        {
            state.Enable().SetInt(RNG.GetRandomInt(0, 3));
        });

        // Serial: no or wrong type of serial
        gameItem.ModifyTag(NPU_SERIAL_TAG, state =>
        {
            state.Enable().SetString(GenerateInvalidCorporateSerial());
        });


        // Operational status is derived from the CPU
        gameItem.ModifyTag(NPU_OPERATIONAL_TAG, state =>
        {
            state.Enable().SetBool(IsOperational(gameItem));
        });
    }

    /*
        Determines whether the NPU is operational based on CPU presence.
        A missing CPU is the pass/fail gate for operation (mid quality should be usable for packing but sold differently).
        This is the single source of truth — other methods should call
        this rather than checking tags directly.
    */
    public static bool IsOperational(GameItem gameItem)
    {
        if (!gameItem.IsTag(NAVIGATION_PROCESSING_UNIT_TAG)) return false;

        if (gameItem.GetTagReadonly(NPU_CPU_TAG).GetInt() == 0) return false;

        return true;
    }
    /*
        Calculates the true base value of the NPU based on all its tags.
        Only consumes tags, will never set them. Safe to call at any point after NPU is fully initialized.
        All gameItems here are not held.
        
        Components remain valuable even when dead — the silicon still has resale
        value regardless of whether this specific unit is operational.
    */
    public static int GetCorrectValue(GameItem gameItem)
    {
        if (!gameItem.IsTag(AppNavHelper.NAVIGATION_PROCESSING_UNIT_TAG)) return 0;

        // base value
        int value = 500;
        // Dead units keep half the base, because their components are still valued below.
        if (!IsOperational(gameItem)) value -= 250; // get money for dead units though cause of their valuable components

        int brand = gameItem.GetTagReadonly(NPU_BRAND_TAG).GetInt();
        if (brand == 1) value += 100; // Navy
        if (brand == 2) value += 200; // Corporate

        int cpu = gameItem.GetTagReadonly(NPU_CPU_TAG).GetInt();
        if (cpu == 1) value += 50;
        if (cpu == 2) value += 100;
        if (cpu == 3) value += 200;

        int spu1 = gameItem.GetTagReadonly(NPU_SPU1_TAG).GetInt();
        // Here cpu == 1 would pair with Generic SPUs. None of the Init methods in this file sets
        // CPU 1.
        if (spu1 == 1) { value += 25;  if (cpu == 1) value += 25;  }
        if (spu1 == 2) { value += 50;  if (cpu == 2) value += 50;  }
        if (spu1 == 3) { value += 100; if (cpu == 3) value += 100; }

        int spu2 = gameItem.GetTagReadonly(NPU_SPU2_TAG).GetInt();
        if (spu2 == 1) { value += 25;  if (cpu == 1) value += 25;  }
        if (spu2 == 2) { value += 50;  if (cpu == 2) value += 50;  }
        if (spu2 == 3) { value += 100; if (cpu == 3) value += 100; }

        int casing = gameItem.GetTagReadonly(NPU_CASING_TAG).GetInt();
        if (casing == 1) value += 25;
        if (casing == 2) value += 50;
        if (casing == 3) value += 100;

        return value;
    }
}
