/*
 * Builds and evaluates tag-driven state for ribwich game items. The Init* methods write a full set
 * of int tags onto a GameItem: production month and year, facility number, meat, pickles, wrap,
 * bun, two logos and two marker tags. The Is* and Get* methods read the same tags back to decide
 * whether the item is opened, counterfeit or deluxe, and what it is worth. InitCounterfeit first
 * writes a genuine item, then SetRandomCounterfeitMistake applies exactly one kind of mistake,
 * which IsCounterfeit then reports. All randomness comes from RNG, and the one static field
 * written at runtime is the lazily built cache of normal-quality facility numbers.
 */
using System.Collections.Generic;
using System;

public class RibwichHelper{

	/// <summary>
	/// Valid production years form two ranges, 425–429 (period 1) and 432–438 (period 2); years 430
	/// and 431 fall in neither, and GenerateIncorrectProductionDate uses that gap as one of its
	/// wrong-year bands.
	/// </summary>
	public const int FIRST_PRODUCTION_DATE_YEAR_MIN = 425;
	public const int FIRST_PRODUCTION_DATE_YEAR_MAX = 429;
	public const int SECOND_PRODUCTION_DATE_YEAR_MIN = 432;
	public const int SECOND_PRODUCTION_DATE_YEAR_MAX = 438;

	/// <summary>
	/// Facility numbers that earn HIGH_QUALITY_FACILITY_BONUS in GetFacilityBonus; they share no
	/// entry with LOW_QUALITY_FACILITY_NUMBERS, so the check order there does not change any
	/// result.
	/// </summary>
	public static readonly int[] HIGH_QUALITY_FACILITY_NUMBERS = new int[]{1, 2, 5, 8, 21, 34};

	/// <summary>
	/// Facility numbers that earn LOW_QUALITY_FACILITY_PENALTY in GetFacilityBonus.
	/// </summary>
	public static readonly int[] LOW_QUALITY_FACILITY_NUMBERS = new int[]{7, 15, 18, 26, 31};

	/// <summary>
	/// Cache of every number from 1 to TOTAL_FACILITY_NUMBERS that is in neither quality list,
	/// built on first use by GenerateNormalQualityPackingFacilityNumber; with the current lists it
	/// holds 35 - 6 - 5 = 24 numbers.
	/// </summary>
	private static int[] _normalQualityNumbers;

	/// <summary>
	/// Upper bound of valid facility numbers, which run from 1 to 35;
	/// GenerateIncorrectFacilityNumber draws from above it.
	/// </summary>
	public const int TOTAL_FACILITY_NUMBERS = 35;

    /// <summary>
    /// Marks an item as a ribwich; every Is* check and GetCorrectValue return false or 0 when it is
    /// absent, so it must be enabled before those results mean anything.
    /// </summary>
    public const string RIBWICH_TAG = "RIBWICH_TAG";

    public const string RIBWICH_WRAP_TAG = "RIBWICH_WRAP_TAG";
    /// <summary>
    /// Wrap states: CORRECT for sealed items, and the two OPEN values for items from InitOpened;
    /// IsOpened treats either open value as opened.
    /// </summary>
    public const int RIBWICH_WRAP_NONE = -1;
    public const int RIBWICH_WRAP_CORRECT = 0;
    public const int RIBWICH_WRAP_OPEN_LEFT = 1;
    public const int RIBWICH_WRAP_OPEN_RIGHT = 2;

    public const string RIBWICH_PICKLES_TAG = "RIBWICH_PICKLES_TAG";
    /// <summary>
    /// Pickles must match the bun: IsValidDeluxeEdition accepts only NORMAL with a normal bun or
    /// EXTRA with a deluxe bun.
    /// </summary>
    public const int RIBWICH_PICKLES_NONE = -1;
    public const int RIBWICH_PICKLES_NORMAL = 0;
    public const int RIBWICH_PICKLES_EXTRA = 1;

    public const string RIBWICH_MEAT_TAG = "RIBWICH_MEAT_TAG";
    public const int RIBWICH_MEAT_NORMAL = 0;
    public const int RIBWICH_MEAT_DOUBLE = 1;

    public const string RIBWICH_BUN_TAG = "RIBWICH_BUN_TAG";
    public const int RIBWICH_BUN_NORMAL = 0;
    public const int RIBWICH_BUN_DELUXE = 1;

    /// <summary>
    /// Any value other than RIBWICH_DAVRE_LOGO_CORRECT makes IsCounterfeit return true;
    /// counterfeits get a nonzero value drawn with INCORRECT_DAVRE_LOGO_COUNT as its bound.
    /// </summary>
    public const string RIBWICH_DAVRE_LOGO_TAG = "RIBWICH_DAVRE_LOGO_TAG";
    public const int RIBWICH_DAVRE_LOGO_CORRECT = 0;

    /// <summary>
    /// The expected value depends on the production period: period 2 items must hold
    /// RIBWICH_RIBWICH_LOGO_CORRECT and period 1 items must hold -1, otherwise IsCounterfeit
    /// returns true.
    /// </summary>
    public const string RIBWICH_RIBWICH_LOGO_TAG = "RIBWICH_RIBWICH_LOGO_TAG";
    public const int RIBWICH_RIBWICH_LOGO_CORRECT = 0;

    public const string RIBWICH_PRODUCTION_MONTH_TAG = "RIBWICH_PRODUCTION_MONTH_TAG";
    public const string RIBWICH_PRODUCTION_YEAR_TAG = "RIBWICH_PRODUCTION_YEAR_TAG";
    public const string RIBWICH_FACILITY_NUMBER_TAG = "RIBWICH_FACILITY_NUMBER_TAG";
    /// <summary>
    /// These two marker tags are set to 0 on every genuine item; a value of -1 on either is a
    /// counterfeit mistake that IsCounterfeit detects.
    /// </summary>
    public const string RIBWICH_PRODUCTION_TAG = "RIBWICH_PRODUCTION_TAG";
    public const string RIBWICH_FACILITY_TAG = "RIBWICH_FACILITY_TAG";   

	/// <summary>
	/// Pricing used by GetCorrectValue: opened and counterfeit items get a flat price, and all
	/// others start at BASE_PRICE and add each bonus or penalty that applies.
	/// </summary>
	public const int BASE_PRICE = 150;
    
    public const int OPENED_PRICE = 40;

    /// <summary>
    /// Floor applied at the end of GetCorrectValue to the summed price.
    /// </summary>
    public const int MIN_VALUE = 40;

    public const int COUNTERFEIT_PRICE = 40;

    public const int FIRST_MONTH_BONUS = 50;

    public const int FIRST_PRODUCTION_RUN_BONUS = 80;

    public const int DOUBLE_MEAT_BONUS = 800;

    public const int DELUXE_BONUS = 300;

    public const int HIGH_QUALITY_FACILITY_BONUS = 50;

    public const int LOW_QUALITY_FACILITY_PENALTY = -50;

    /// <summary>
    /// Bounds passed to RNG.GetRandomInt when SetRandomCounterfeitMistake picks a wrong logo value.
    /// </summary>
    public const int INCORRECT_DAVRE_LOGO_COUNT = 7;

    public const int INCORRECT_RIBWICH_LOGO_COUNT = 3;

    /// <summary>
    /// Sets up a fresh item as a genuine normal ribwich. RIBWICH_TAG is enabled so the Is* methods
    /// will read the item, then InitCorrectNormal writes every ribwich tag. The other Init* methods
    /// write the same full set of tags, so calling one after this replaces every tag value set
    /// here, though not unitValue.
    /// </summary>
    public static void Init(GameItem gameItem){
        gameItem.EnableTag("INSPECTABLE_TAG", false);
        gameItem.unitValue = BASE_PRICE;
        
        AppraisalHelper.InitAppraisalItem(gameItem, BASE_PRICE);
        
        gameItem.EnableTag(RIBWICH_TAG, false);

        InitCorrectNormal(gameItem);
    }

    /// <summary>
    /// Writes a genuine normal item: a date from one of the two valid periods, any facility number
    /// from 1 to 35, normal meat, pickles and bun, a sealed wrap, a correct Davre logo and both
    /// marker tags at 0. Its value then depends only on date and facility; e.g. June 435 at
    /// facility 21 gives 150 + 50 = 200.
    /// </summary>
    public static void InitCorrectNormal(GameItem gameItem){
        (int productionDateMonth, int productionDateYear) productionDate = GenerateCorrectProductionDate();

        gameItem.ModifyTag(RIBWICH_PRODUCTION_MONTH_TAG, delegate (TagState state){
            state.Enable().SetInt(productionDate.productionDateMonth);
        });

        gameItem.ModifyTag(RIBWICH_PRODUCTION_YEAR_TAG, delegate (TagState state){
            state.Enable().SetInt(productionDate.productionDateYear);
        });

        gameItem.ModifyTag(RIBWICH_FACILITY_NUMBER_TAG, delegate (TagState state){
            // Draws from the whole 1 to 35 range, so a genuine item can land on a high or low
            // quality facility and get the matching bonus or penalty.
            state.Enable().SetInt(GenerateRandomPackingFacilityNumber());
        });

        gameItem.ModifyTag(RIBWICH_MEAT_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_MEAT_NORMAL);
        });

        gameItem.ModifyTag(RIBWICH_PICKLES_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_PICKLES_NORMAL);
        });

        gameItem.ModifyTag(RIBWICH_WRAP_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_WRAP_CORRECT);
        });

        gameItem.ModifyTag(RIBWICH_BUN_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_BUN_NORMAL);
        });

        gameItem.ModifyTag(RIBWICH_DAVRE_LOGO_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_DAVRE_LOGO_CORRECT);
        });

        gameItem.ModifyTag(RIBWICH_PRODUCTION_TAG, delegate (TagState state){
            state.Enable().SetInt(0);
        });

        gameItem.ModifyTag(RIBWICH_FACILITY_TAG, delegate (TagState state){
            state.Enable().SetInt(0);
        });

        // The period is never 0 here because the date came from GenerateCorrectProductionDate;
        // period 2 items get the correct Ribwich logo and period 1 items get -1, matching what
        // IsCounterfeit expects.
        int productionPeriod = GetProductionPeriod(productionDate);
        if(productionPeriod == 2){
            gameItem.ModifyTag(RIBWICH_RIBWICH_LOGO_TAG, delegate (TagState state){
                state.Enable().SetInt(RIBWICH_RIBWICH_LOGO_CORRECT);
            });
        }

        else{
            gameItem.ModifyTag(RIBWICH_RIBWICH_LOGO_TAG, delegate (TagState state){
                state.Enable().SetInt(-1);
            });
        }
    }

    /// <summary>
    /// Writes the same tags as InitCorrectNormal except that meat is RIBWICH_MEAT_DOUBLE, which
    /// adds DOUBLE_MEAT_BONUS in GetCorrectValue; e.g. March 427 at facility 10 gives 150 + 800 +
    /// 80 = 1030.
    /// </summary>
    public static void InitCorrectDoubleMeat(GameItem gameItem){
        (int productionDateMonth, int productionDateYear) productionDate = GenerateCorrectProductionDate();

        gameItem.ModifyTag(RIBWICH_PRODUCTION_MONTH_TAG, delegate (TagState state){
            state.Enable().SetInt(productionDate.productionDateMonth);
        });

        gameItem.ModifyTag(RIBWICH_PRODUCTION_YEAR_TAG, delegate (TagState state){
            state.Enable().SetInt(productionDate.productionDateYear);
        });

        gameItem.ModifyTag(RIBWICH_FACILITY_NUMBER_TAG, delegate (TagState state){
            state.Enable().SetInt(GenerateRandomPackingFacilityNumber());
        });

        gameItem.ModifyTag(RIBWICH_MEAT_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_MEAT_DOUBLE);
        });

        gameItem.ModifyTag(RIBWICH_PICKLES_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_PICKLES_NORMAL);
        });

        gameItem.ModifyTag(RIBWICH_WRAP_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_WRAP_CORRECT);
        });

        gameItem.ModifyTag(RIBWICH_BUN_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_BUN_NORMAL);
        });

        gameItem.ModifyTag(RIBWICH_DAVRE_LOGO_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_DAVRE_LOGO_CORRECT);
        });

        gameItem.ModifyTag(RIBWICH_PRODUCTION_TAG, delegate (TagState state){
            state.Enable().SetInt(0);
        });

        gameItem.ModifyTag(RIBWICH_FACILITY_TAG, delegate (TagState state){
            state.Enable().SetInt(0);
        });

        int productionPeriod = GetProductionPeriod(productionDate);
        if(productionPeriod == 2){
            gameItem.ModifyTag(RIBWICH_RIBWICH_LOGO_TAG, delegate (TagState state){
                state.Enable().SetInt(RIBWICH_RIBWICH_LOGO_CORRECT);
            });
        }
        
        else{
            gameItem.ModifyTag(RIBWICH_RIBWICH_LOGO_TAG, delegate (TagState state){
                state.Enable().SetInt(-1);
            });
        }
    }

    /// <summary>
    /// Writes a genuine deluxe item: a deluxe bun together with extra pickles. That is the pair
    /// IsDeluxeEdition needs for DELUXE_BONUS, and one of the two pairs IsValidDeluxeEdition
    /// accepts. Everything else matches InitCorrectNormal.
    /// </summary>
    public static void InitCorrectDeluxeEdition(GameItem gameItem){
        (int productionDateMonth, int productionDateYear) productionDate = GenerateCorrectProductionDate();

        gameItem.ModifyTag(RIBWICH_PRODUCTION_MONTH_TAG, delegate (TagState state){
            state.Enable().SetInt(productionDate.productionDateMonth);
        });

        gameItem.ModifyTag(RIBWICH_PRODUCTION_YEAR_TAG, delegate (TagState state){
            state.Enable().SetInt(productionDate.productionDateYear);
        });

        gameItem.ModifyTag(RIBWICH_FACILITY_NUMBER_TAG, delegate (TagState state){
            state.Enable().SetInt(GenerateRandomPackingFacilityNumber());
        });

        gameItem.ModifyTag(RIBWICH_MEAT_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_MEAT_NORMAL);
        });

        gameItem.ModifyTag(RIBWICH_PICKLES_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_PICKLES_EXTRA);
        });

        gameItem.ModifyTag(RIBWICH_WRAP_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_WRAP_CORRECT);
        });

        gameItem.ModifyTag(RIBWICH_BUN_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_BUN_DELUXE);
        });

        gameItem.ModifyTag(RIBWICH_DAVRE_LOGO_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_DAVRE_LOGO_CORRECT);
        });

        gameItem.ModifyTag(RIBWICH_PRODUCTION_TAG, delegate (TagState state){
            state.Enable().SetInt(0);
        });

        gameItem.ModifyTag(RIBWICH_FACILITY_TAG, delegate (TagState state){
            state.Enable().SetInt(0);
        });

        int productionPeriod = GetProductionPeriod(productionDate);
        if(productionPeriod == 2){
            gameItem.ModifyTag(RIBWICH_RIBWICH_LOGO_TAG, delegate (TagState state){
                state.Enable().SetInt(RIBWICH_RIBWICH_LOGO_CORRECT);
            });
        }
        
        else{
            gameItem.ModifyTag(RIBWICH_RIBWICH_LOGO_TAG, delegate (TagState state){
                state.Enable().SetInt(-1);
            });
        }
    }

    /// <summary>
    /// Writes a deluxe-style item whose wrap is open to the left or right, chosen by RNG.Roll(50).
    /// All other tags are genuine, but GetCorrectValue checks IsOpened first and returns
    /// OPENED_PRICE, so the bonuses these tags would earn never apply.
    /// </summary>
    public static void InitOpened(GameItem gameItem){
        (int productionDateMonth, int productionDateYear) productionDate = GenerateCorrectProductionDate();

        gameItem.ModifyTag(RIBWICH_PRODUCTION_MONTH_TAG, delegate (TagState state){
            state.Enable().SetInt(productionDate.productionDateMonth);
        });

        gameItem.ModifyTag(RIBWICH_PRODUCTION_YEAR_TAG, delegate (TagState state){
            state.Enable().SetInt(productionDate.productionDateYear);
        });

        gameItem.ModifyTag(RIBWICH_FACILITY_NUMBER_TAG, delegate (TagState state){
            state.Enable().SetInt(GenerateRandomPackingFacilityNumber());
        });

        gameItem.ModifyTag(RIBWICH_MEAT_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_MEAT_NORMAL);
        });

        gameItem.ModifyTag(RIBWICH_PICKLES_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_PICKLES_EXTRA);
        });

        gameItem.ModifyTag(RIBWICH_WRAP_TAG, delegate (TagState state){
            state.Enable().SetInt(RNG.Roll(50) ? RIBWICH_WRAP_OPEN_LEFT : RIBWICH_WRAP_OPEN_RIGHT);
        });

        gameItem.ModifyTag(RIBWICH_BUN_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_BUN_DELUXE);
        });

        gameItem.ModifyTag(RIBWICH_DAVRE_LOGO_TAG, delegate (TagState state){
            state.Enable().SetInt(RIBWICH_DAVRE_LOGO_CORRECT);
        });

        gameItem.ModifyTag(RIBWICH_PRODUCTION_TAG, delegate (TagState state){
            state.Enable().SetInt(0);
        });

        gameItem.ModifyTag(RIBWICH_FACILITY_TAG, delegate (TagState state){
            state.Enable().SetInt(0);
        });

        int productionPeriod = GetProductionPeriod(productionDate);
        if(productionPeriod == 2){
            gameItem.ModifyTag(RIBWICH_RIBWICH_LOGO_TAG, delegate (TagState state){
                state.Enable().SetInt(RIBWICH_RIBWICH_LOGO_CORRECT);
            });
        }
        
        else{
            gameItem.ModifyTag(RIBWICH_RIBWICH_LOGO_TAG, delegate (TagState state){
                state.Enable().SetInt(-1);
            });
        }
    }

    /// <summary>
    /// Builds a counterfeit by first writing a genuine deluxe or normal base, chosen by
    /// RNG.Roll(20), and then applying one mistake to it. The base has to be written first because
    /// SetRandomCounterfeitMistake reads the production date tags to choose its logo branch.
    /// </summary>
    public static void InitCounterfeit(GameItem gameItem){
        if(RNG.Roll(20)){
            InitCorrectDeluxeEdition(gameItem);
            SetRandomCounterfeitMistake(gameItem, true);
        }
        else{
            InitCorrectNormal(gameItem);
            SetRandomCounterfeitMistake(gameItem, false);
        }
    }

    /// <summary>
    /// Applies one counterfeit mistake through an else-if chain of rolls. The first branch whose
    /// conditions pass wins, and the final else always changes the facility number, so every call
    /// alters at least one tag. Each branch breaks one rule in IsCounterfeit: a bun and pickles
    /// mismatch, a wrong logo, a -1 marker, a date outside the valid ranges, or a facility number
    /// above TOTAL_FACILITY_NUMBERS. The month and year tags must already be set.
    /// </summary>
    public static void SetRandomCounterfeitMistake(GameItem gameItem, bool isDeluxe){
        (int productionDateMonth, int productionDateYear) incorrectDate = GenerateIncorrectProductionDate();

        // Only deluxe bases can take this mistake: setting either the bun or the pickles back to
        // normal leaves a mixed pair that IsValidDeluxeEdition rejects.
        if(isDeluxe && RNG.Roll(25)){
            if(RNG.Roll(50)){
                gameItem.ModifyTag(RIBWICH_BUN_TAG, delegate (TagState state){
                    state.Enable().SetInt(RIBWICH_BUN_NORMAL);
                });
            }
            else{
                gameItem.ModifyTag(RIBWICH_PICKLES_TAG, delegate (TagState state){
                    state.Enable().SetInt(RIBWICH_PICKLES_NORMAL);
                });
            }
        }

        else if(GetProductionPeriod((gameItem.GetTagReadonly(RIBWICH_PRODUCTION_MONTH_TAG).GetInt(), gameItem.GetTagReadonly(RIBWICH_PRODUCTION_YEAR_TAG).GetInt())) == 2 && RNG.Roll(20)){
            // Reached only for period 2 items when the roll passes. A wrong Ribwich logo value is
            // picked, and 0 is bumped to 1 so it can never equal RIBWICH_RIBWICH_LOGO_CORRECT.
            int selected = RNG.GetRandomInt(0, INCORRECT_RIBWICH_LOGO_COUNT);
            if(selected == 0){
                selected = 1;
            }
            gameItem.ModifyTag(RIBWICH_RIBWICH_LOGO_TAG, delegate (TagState state){
                state.Enable().SetInt(selected);
            });
        }

        else if(GetProductionPeriod((gameItem.GetTagReadonly(RIBWICH_PRODUCTION_MONTH_TAG).GetInt(), gameItem.GetTagReadonly(RIBWICH_PRODUCTION_YEAR_TAG).GetInt())) == 1 && RNG.Roll(20)){
            // Period 1 items should carry -1, so giving them the period 2 correct value 0 is
            // itself the mistake.
            gameItem.ModifyTag(RIBWICH_RIBWICH_LOGO_TAG, delegate (TagState state){
                state.Enable().SetInt(RIBWICH_RIBWICH_LOGO_CORRECT);
            });
        }

        else if(RNG.Roll(20)){
            // The same bump of 0 to 1 as above, so the Davre logo always differs from
            // RIBWICH_DAVRE_LOGO_CORRECT.
            int selected = RNG.GetRandomInt(0, INCORRECT_DAVRE_LOGO_COUNT);
            if(selected == 0){
                selected = 1;
            }
            gameItem.ModifyTag(RIBWICH_DAVRE_LOGO_TAG, delegate (TagState state){
                state.Enable().SetInt(selected);
            });
        }

        else if(RNG.Roll(5)){
            // A value of -1 on either marker tag is what IsCounterfeit checks for.
            gameItem.ModifyTag(RIBWICH_PRODUCTION_TAG, delegate (TagState state){
                state.Enable().SetInt(-1);
            });
        }

        else if(RNG.Roll(5)){
            gameItem.ModifyTag(RIBWICH_FACILITY_TAG, delegate (TagState state){
                state.Enable().SetInt(-1);
            });
        }

        else if(RNG.Roll(20)){
            // Month and year are written together from the incorrect date drawn at the top, so
            // IsValidProductionDate fails and GetProductionPeriod returns 0.
            gameItem.ModifyTag(RIBWICH_PRODUCTION_MONTH_TAG, delegate (TagState state){
                state.Enable().SetInt(incorrectDate.productionDateMonth);
            });

            gameItem.ModifyTag(RIBWICH_PRODUCTION_YEAR_TAG, delegate (TagState state){
                state.Enable().SetInt(incorrectDate.productionDateYear);
            });
        }

        else{
            // Fallback when every earlier roll fails: a facility number above
            // TOTAL_FACILITY_NUMBERS fails IsValidFacilityNumber.
            gameItem.ModifyTag(RIBWICH_FACILITY_NUMBER_TAG, delegate (TagState state){
                state.Enable().SetInt(GenerateIncorrectFacilityNumber());
            });
        }
    }

    /// <summary>
    /// Returns 0 for non-ribwich items, a flat price for opened or counterfeit ones, and otherwise
    /// BASE_PRICE plus bonuses. Opened is tested before counterfeit, so an opened counterfeit gets
    /// OPENED_PRICE. For example, a deluxe item from January 425 at facility 5 gives 150 + 300 + 50
    /// + 80 + 50 = 630, and a normal item from 435 at facility 7 gives 150 - 50 = 100.
    /// </summary>
    public static int GetCorrectValue(GameItem gameItem){
        if(!gameItem.IsTag(RIBWICH_TAG)){
            return 0;
        }

        int correctPrice = BASE_PRICE;

        if(IsOpened(gameItem)){
            return OPENED_PRICE;
        }
        if(IsCounterfeit(gameItem)){
            return COUNTERFEIT_PRICE;
        }

        if(gameItem.GetTagReadonly(RIBWICH_MEAT_TAG).GetInt() == RIBWICH_MEAT_DOUBLE){
            correctPrice = correctPrice + DOUBLE_MEAT_BONUS;
        }

        if(IsDeluxeEdition(gameItem)){
            correctPrice = correctPrice + DELUXE_BONUS;
        }

        // Only January 425 and December 438 earn this bonus; see IsFirstOrLastProductionMonth.
        if(IsFirstOrLastProductionMonth(gameItem.GetTagReadonly(RIBWICH_PRODUCTION_MONTH_TAG).GetInt(), gameItem.GetTagReadonly(RIBWICH_PRODUCTION_YEAR_TAG).GetInt())){
            correctPrice = correctPrice + FIRST_MONTH_BONUS;
        }

        // This checks the year alone; the month was already validated by IsCounterfeit above.
        if(IsFirstProduction(gameItem.GetTagReadonly(RIBWICH_PRODUCTION_YEAR_TAG).GetInt())){
            correctPrice = correctPrice + FIRST_PRODUCTION_RUN_BONUS;
        }

        int facilityNumber = gameItem.GetTagReadonly(RIBWICH_FACILITY_NUMBER_TAG).GetInt();
        correctPrice = correctPrice + GetFacilityBonus(facilityNumber);

        if(correctPrice < MIN_VALUE){
            correctPrice = MIN_VALUE;
        }

        return correctPrice;
    }

    /// <summary>
    /// True when the wrap holds either open value; CORRECT and NONE both count as not opened.
    /// </summary>
    public static bool IsOpened(GameItem gameItem){
        if(!gameItem.IsTag(RIBWICH_TAG)){
            return false;
        }

        int ribwichWrap = gameItem.GetTagReadonly(RIBWICH_WRAP_TAG).GetInt();
        return ribwichWrap == RIBWICH_WRAP_OPEN_LEFT || ribwichWrap == RIBWICH_WRAP_OPEN_RIGHT;
    }

    /// <summary>
    /// Returns true at the first rule that fails, in this order: date within a valid period,
    /// facility number from 1 to 35, Davre logo correct, Ribwich logo matching the period, both
    /// marker tags not -1, and a consistent bun and pickles pair. Returns false for non-ribwich
    /// items.
    /// </summary>
    public static bool IsCounterfeit(GameItem gameItem){
        if(!gameItem.IsTag(RIBWICH_TAG)){
            return false;
        }

        if(!IsValidProductionDate(gameItem.GetTagReadonly(RIBWICH_PRODUCTION_MONTH_TAG).GetInt(), gameItem.GetTagReadonly(RIBWICH_PRODUCTION_YEAR_TAG).GetInt())){
            return true;
        }

        if(!IsValidFacilityNumber(gameItem.GetTagReadonly(RIBWICH_FACILITY_NUMBER_TAG).GetInt())){
            return true;
        }

        if(gameItem.GetTagReadonly(RIBWICH_DAVRE_LOGO_TAG).GetInt() != RIBWICH_DAVRE_LOGO_CORRECT){
            return true;
        }

        // The date passed validation above, so the period here is 1 or 2; period 2 needs the
        // correct logo value 0 and period 1 needs -1.
        int productionPeriod = GetProductionPeriod((gameItem.GetTagReadonly(RIBWICH_PRODUCTION_MONTH_TAG).GetInt(), gameItem.GetTagReadonly(RIBWICH_PRODUCTION_YEAR_TAG).GetInt()));
        if(productionPeriod == 2){
            if(gameItem.GetTagReadonly(RIBWICH_RIBWICH_LOGO_TAG).GetInt() != RIBWICH_RIBWICH_LOGO_CORRECT){
                return true;
            }
        }
        else if(productionPeriod == 1){
            if(gameItem.GetTagReadonly(RIBWICH_RIBWICH_LOGO_TAG).GetInt() != -1){
                return true;
            }
        }

        if(gameItem.GetTagReadonly(RIBWICH_PRODUCTION_TAG).GetInt() == -1){
            return true;
        }

        if(gameItem.GetTagReadonly(RIBWICH_FACILITY_TAG).GetInt() == -1){
            return true;
        }

        // A deluxe bun with normal pickles, or the reverse, is counterfeit; both normal or both
        // deluxe and extra are accepted.
        if(!IsValidDeluxeEdition(gameItem)){
            return true;
        }

        return false;
    }

    /// <summary>
    /// The month must be 1 to 12 and the year in 425–429 or 432–438; e.g. (5, 430) fails on the
    /// year gap and (13, 427) fails on the month.
    /// </summary>
    public static bool IsValidProductionDate(int month, int year){
        if(month < 1 || month > 12){
            return false;
        }

        if((year >= FIRST_PRODUCTION_DATE_YEAR_MIN && year <= FIRST_PRODUCTION_DATE_YEAR_MAX) ||
           (year >= SECOND_PRODUCTION_DATE_YEAR_MIN && year <= SECOND_PRODUCTION_DATE_YEAR_MAX)){
            return true;
        }

        return false;
    }

    /// <summary>
    /// Picks period 1 or period 2 with RNG.Roll(50), then a month and year inside that period, so
    /// the result passes IsValidProductionDate.
    /// </summary>
    public static (int productionMonth, int productionYear) GenerateCorrectProductionDate(){
        if(RNG.Roll(50)){
            return GenerateFirstProductionDate();
        }
        return GenerateSecondProductionDate();
    }

    public static (int productionMonth, int productionYear) GenerateFirstProductionDate(){
        int randomizedMonth = RNG.GetRandomInt(1, 12);
        int randomizedYear = RNG.GetRandomInt(FIRST_PRODUCTION_DATE_YEAR_MIN, FIRST_PRODUCTION_DATE_YEAR_MAX);
        return (randomizedMonth, randomizedYear);
    }

    public static (int productionMonth, int productionYear) GenerateSecondProductionDate(){
        int randomizedMonth = RNG.GetRandomInt(1, 12);
        int randomizedYear = RNG.GetRandomInt(SECOND_PRODUCTION_DATE_YEAR_MIN, SECOND_PRODUCTION_DATE_YEAR_MAX);
        return (randomizedMonth, randomizedYear);
    }

    /// <summary>
    /// Produces a date that fails IsValidProductionDate in one of two ways: a month from 13 to 15
    /// with a year inside a valid period, or a month from 1 to 12 with a year outside both periods.
    /// </summary>
    public static (int productionMonth, int productionYear) GenerateIncorrectProductionDate(){
        int randomizedMonth = RNG.GetRandomInt(1, 12);
        int randomizedYear = 0;

        if(RNG.Roll(20)){ //Months are wrong
            randomizedMonth = RNG.GetRandomInt(13, 15);
            if(RNG.Roll(50)){
                randomizedYear = RNG.GetRandomInt(FIRST_PRODUCTION_DATE_YEAR_MIN, FIRST_PRODUCTION_DATE_YEAR_MAX);
            }
            else{
                randomizedYear = RNG.GetRandomInt(SECOND_PRODUCTION_DATE_YEAR_MIN, SECOND_PRODUCTION_DATE_YEAR_MAX);
            }
        }
        else{
            // The 1 to 100 draw is split at 33 and 66 into three year bands: before the first
            // period (420–424), in the gap between periods (430–431), and after the second
            // (439–443).
            int wrongYearCase = RNG.GetRandomInt(1, 100);
            if(wrongYearCase <= 33){
                randomizedYear = RNG.GetRandomInt(420, 424);
            }
            else if(wrongYearCase <= 66){
                randomizedYear = RNG.GetRandomInt(430, 431);
            }
            else{
                randomizedYear = RNG.GetRandomInt(439, 443);
            }
        }

        return (randomizedMonth, randomizedYear);
    }

    public static int GenerateHighQualityPackingFacilityNumber(){
        return RNG.GetRandomElement(HIGH_QUALITY_FACILITY_NUMBERS);
    }

    /// <summary>
    /// Builds the normal-quality list on the first call and stores it in _normalQualityNumbers;
    /// later calls reuse the stored array without reading the quality lists again.
    /// </summary>
    public static int GenerateNormalQualityPackingFacilityNumber(){
        if(_normalQualityNumbers == null){
            // Every number in either quality list is excluded, so the numbers left over from 1 to
            // 35, such as 3, 4 and 6, form the normal set.
            HashSet<int> notNormalQualityHashSet = new HashSet<int>(HIGH_QUALITY_FACILITY_NUMBERS);
            notNormalQualityHashSet.UnionWith(LOW_QUALITY_FACILITY_NUMBERS);

            List<int> normalQualityNumbersList = new List<int>();
            for(int i = 1; i <= TOTAL_FACILITY_NUMBERS; i++){
                if(!notNormalQualityHashSet.Contains(i)){
                    normalQualityNumbersList.Add(i);
                }
            }

            _normalQualityNumbers = normalQualityNumbersList.ToArray();
        }

        return RNG.GetRandomElement(_normalQualityNumbers);
    }

    public static int GenerateLowQualityPackingFacilityNumber(){
        return RNG.GetRandomElement(LOW_QUALITY_FACILITY_NUMBERS);
    }

    /// <summary>
    /// Draws from the full valid range, regardless of facility quality.
    /// </summary>
    public static int GenerateRandomPackingFacilityNumber(){
        return RNG.GetRandomInt(1, TOTAL_FACILITY_NUMBERS);
    }

    /// <summary>
    /// Draws above TOTAL_FACILITY_NUMBERS, so the result fails IsValidFacilityNumber.
    /// </summary>
    public static int GenerateIncorrectFacilityNumber(){
        return RNG.GetRandomInt(TOTAL_FACILITY_NUMBERS + 1, 45);
    }

    public static bool IsValidFacilityNumber(int facilityNumber){
        return facilityNumber > 0 && facilityNumber <= TOTAL_FACILITY_NUMBERS;
    }

    /// <summary>
    /// High quality gives +50, low quality gives -50, and any other number, including out-of-range
    /// ones, gives 0; e.g. 21 gives 50, 26 gives -50 and 40 gives 0.
    /// </summary>
    public static int GetFacilityBonus(int facilityNumber){
        if(Array.Exists(HIGH_QUALITY_FACILITY_NUMBERS, element => element == facilityNumber)){
            return HIGH_QUALITY_FACILITY_BONUS;
        }

        if(Array.Exists(LOW_QUALITY_FACILITY_NUMBERS, element => element == facilityNumber)){
            return LOW_QUALITY_FACILITY_PENALTY;
        }
        
        return 0;
    }

    /// <summary>
    /// Returns 1 or 2 for a valid month in the first or second year range, and 0 otherwise; e.g.
    /// (5, 427) gives 1, (5, 435) gives 2, and both (5, 430) and (13, 427) give 0.
    /// </summary>
    public static int GetProductionPeriod((int month, int year) productionDate){
        int month = productionDate.month;
        int year = productionDate.year;

        if(month < 1 || month > 12){
            return 0;
        }

        if(year >= FIRST_PRODUCTION_DATE_YEAR_MIN && year <= FIRST_PRODUCTION_DATE_YEAR_MAX){
            return 1;
        }

        if(year >= SECOND_PRODUCTION_DATE_YEAR_MIN && year <= SECOND_PRODUCTION_DATE_YEAR_MAX){
            return 2;
        }

        return 0;
    }

    public static bool IsFirstProduction(int year){
        return year >= FIRST_PRODUCTION_DATE_YEAR_MIN && year <= FIRST_PRODUCTION_DATE_YEAR_MAX;
    }

    /// <summary>
    /// True only for January 425, the first month of period 1, and December 438, the last month of
    /// period 2.
    /// </summary>
    public static bool IsFirstOrLastProductionMonth(int month, int year){
        int productionPeriod = GetProductionPeriod((month, year));

        if(productionPeriod == 1 && month == 1 && year == FIRST_PRODUCTION_DATE_YEAR_MIN){
            return true;
        }
        if(productionPeriod == 2 && month == 12 && year == SECOND_PRODUCTION_DATE_YEAR_MAX){
            return true;
        }

        return false;
    }

    /// <summary>
    /// Requires both the deluxe bun and extra pickles; a mixed pair is not deluxe here and makes
    /// the item counterfeit in IsValidDeluxeEdition.
    /// </summary>
    public static bool IsDeluxeEdition(GameItem gameItem){
        if(!gameItem.IsTag(RIBWICH_TAG)){
            return false;
        }

        return gameItem.GetTagReadonly(RIBWICH_BUN_TAG).GetInt() == RIBWICH_BUN_DELUXE && gameItem.GetTagReadonly(RIBWICH_PICKLES_TAG).GetInt() == RIBWICH_PICKLES_EXTRA;
    }

    /// <summary>
    /// Accepts only the two consistent bun and pickles pairs, and returns false for non-ribwich
    /// items.
    /// </summary>
    public static bool IsValidDeluxeEdition(GameItem gameItem){
        if(!gameItem.IsTag(RIBWICH_TAG)){
            return false;
        }

        int bun = gameItem.GetTagReadonly(RIBWICH_BUN_TAG).GetInt();
        int pickles = gameItem.GetTagReadonly(RIBWICH_PICKLES_TAG).GetInt();

        return (bun == RIBWICH_BUN_DELUXE && pickles == RIBWICH_PICKLES_EXTRA) ||
               (bun == RIBWICH_BUN_NORMAL && pickles == RIBWICH_PICKLES_NORMAL);
    }

    /// <summary>
    /// In dev mode, adds a red line with the computed value, then one red line for each flag that
    /// applies. The gate checks for the bun tag, and each line reuses the same predicates that
    /// GetCorrectValue and IsCounterfeit use.
    /// </summary>
    public static void CreateDebugTooltip(RichTextBuilder builder, GameItem item){
		if(item.IsTag(RIBWICH_BUN_TAG) && PlayerStore.Instance.devMode){
			builder.AddLine("Correct Value " + GetCorrectValue(item), true, RenderHandler.ColorPalette.Red);

			if(IsCounterfeit(item)){
				builder.AddLine("Counterfeit", true, RenderHandler.ColorPalette.Red);
			}
			if(IsOpened(item)){
				builder.AddLine("Opened", true, RenderHandler.ColorPalette.Red);
			}
			if(item.GetTagReadonly(RIBWICH_MEAT_TAG).GetInt() == RIBWICH_MEAT_DOUBLE){
				builder.AddLine("Double Meat", true, RenderHandler.ColorPalette.Red);
			}
			if(IsDeluxeEdition(item)){
				builder.AddLine("Deluxe Edition", true, RenderHandler.ColorPalette.Red);
			}
			if(!IsValidFacilityNumber(item.GetTagReadonly(RIBWICH_FACILITY_NUMBER_TAG).GetInt())){
				builder.AddLine("-Invalid Facility Number", true, RenderHandler.ColorPalette.Red);
			}
			if(!IsValidProductionDate(item.GetTagReadonly(RIBWICH_PRODUCTION_MONTH_TAG).GetInt(), item.GetTagReadonly(RIBWICH_PRODUCTION_YEAR_TAG).GetInt())){
				builder.AddLine("-Invalid Production Date", true, RenderHandler.ColorPalette.Red);
			}
		}
	}
}
