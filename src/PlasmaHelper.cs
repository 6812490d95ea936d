/*
 * Builds plasma-cell game items by writing string values into a fixed set of tags (casing
 * conditions, color, seal), and prices an item by reading those tags back. InitPlasmaItem marks
 * the item as inspectable, appraisable and a plasma cell, then writes a full default set of tags.
 * Each Init*Plasma variant then overwrites some or all of those tags, several of them through
 * RNG.Roll branches, so a variant should run after the defaults exist. GetCorrectValue turns the
 * stored strings into a price from a 300 base with a floor of 90, and GetRandomFakePrice and
 * PrintDebugFuel both go through it.
 */
using UnityEngine;

public class PlasmaHelper
{
    /// <summary>
    /// Tag key whose presence marks an item as a plasma cell; GetCorrectValue returns 0 for any
    /// item without it.
    /// </summary>
    public const string PLASMA_CELL_TAG = "PLASMA_CELL_TAG";
    public const string PLASMA_CASING = "PLASMA_CASING";

    /// <summary>
    /// Tag keys for the four casing conditions; each holds NONE or the matching condition value
    /// below.
    /// </summary>
    public const string PLASMA_CASING_CONDITION_CRACK = "PLASMA_CASING_CONDITION_CRACK";
    public const string PLASMA_CASING_CONDITION_UNCOVERED = "PLASMA_CASING_CONDITION_UNCOVERED";
    public const string PLASMA_CASING_CONDITION_REINFORCED = "PLASMA_CASING_CONDITION_REINFORCED";
    public const string PLASMA_CASING_CONDITION_WEAR = "PLASMA_CASING_CONDITION_WEAR";

    public const string PLASMA_SERIAL = "PLASMA_SERIAL";
    public const string PLASMA_COLOR = "PLASMA_COLOR";
    public const string PLASMA_SEAL = "PLASMA_SEAL";

    /// <summary>
    /// Values written into the seal tag; NONE is also the neutral value for every casing-condition
    /// tag.
    /// </summary>
    public const string NONE = "NONE";
    public const string CRACK = "CRACK";
    public const string LL = "LL";
    public const string ZHONGHUA = "ZHONGHUA";
    public const string REPUBLIC = "REPUBLIC";
    public const string IGNITION_LAB = "IGNITION_LAB";

    /// <summary>
    /// Values written into the color tag; POOR1 and POOR2 are priced the same.
    /// </summary>
    public const string STANDARD = "STANDARD";
    public const string HIGH_QUALITY = "HIGH_QUALITY";
    public const string POOR1 = "POOR1";
    public const string POOR2 = "POOR2";

    /// <summary>
    /// Values written into the casing-condition tags; WEAR and WEAR_HEAVY share the wear tag.
    /// </summary>
    public const string WEAR = "WEAR";
    public const string WEAR_HEAVY = "WEAR_HEAVY";
    public const string UNCOVERED = "UNCOVERED";
    public const string REINFORCED = "REINFORCED";

    public static void InitPlasmaItem(GameItem gameItem)
    {
        gameItem.EnableTag("INSPECTABLE_TAG", false);
        // The 300 passed here equals the base price GetCorrectValue starts from.
        AppraisalHelper.InitAppraisalItem(gameItem, 300);

        // Enabled before the defaults so GetCorrectValue prices the item instead of returning 0.
        gameItem.EnableTag(PLASMA_CELL_TAG, false);
        InitDefaultPlasma(gameItem);
    }

    /// <summary>
    /// Writes every tag GetCorrectValue reads, so a later variant that sets only some of them
    /// leaves the rest readable. These defaults price at 300 plus the LL bonus of 60, giving 360.
    /// </summary>
    public static void InitDefaultPlasma(GameItem gameItem)
    {
        gameItem.ModifyTag(PLASMA_CASING, (state) =>
            state.Enable().SetString(""));

        gameItem.ModifyTag(PLASMA_CASING_CONDITION_CRACK, (state) =>
            state.Enable().SetString(NONE));
        gameItem.ModifyTag(PLASMA_CASING_CONDITION_WEAR, (state) =>
            state.Enable().SetString(NONE));
        gameItem.ModifyTag(PLASMA_CASING_CONDITION_UNCOVERED, (state) =>
            state.Enable().SetString(NONE));
        gameItem.ModifyTag(PLASMA_CASING_CONDITION_REINFORCED, (state) =>
            state.Enable().SetString(NONE));

        gameItem.ModifyTag(PLASMA_COLOR, (state) =>
            state.Enable().SetString(STANDARD));
        gameItem.ModifyTag(PLASMA_SEAL, (state) =>
            state.Enable().SetString(LL));
    }

    /// <summary>
    /// Leaves PLASMA_CASING as InitDefaultPlasma set it. With every condition NONE, HIGH_QUALITY
    /// color and IGNITION_LAB seal, the result always meets the lab bonus: 300 + 150 + 750 = 1200.
    /// </summary>
    public static void InitLabPlasma(GameItem gameItem)
    {
        gameItem.ModifyTag(PLASMA_SEAL, (state) =>
            state.Enable().SetString(IGNITION_LAB));
        gameItem.ModifyTag(PLASMA_CASING_CONDITION_CRACK, (state) =>
            state.Enable().SetString(NONE));
        gameItem.ModifyTag(PLASMA_CASING_CONDITION_UNCOVERED, (state) =>
            state.Enable().SetString(NONE));
        gameItem.ModifyTag(PLASMA_CASING_CONDITION_REINFORCED, (state) =>
            state.Enable().SetString(NONE));
        gameItem.ModifyTag(PLASMA_CASING_CONDITION_WEAR, (state) =>
            state.Enable().SetString(NONE));
        gameItem.ModifyTag(PLASMA_COLOR, (state) =>
            state.Enable().SetString(HIGH_QUALITY));
    }

    /// <summary>
    /// Only the reinforced tag is random here; everything else meets the ZHONGHUA bonus condition,
    /// so the value is 300 + 120 = 420, or 480 when REINFORCED is set.
    /// </summary>
    public static void InitZhongHuaPlasma(GameItem gameItem)
    {
        gameItem.ModifyTag(PLASMA_SEAL, (state) =>
            state.Enable().SetString(ZHONGHUA));
        gameItem.ModifyTag(PLASMA_CASING_CONDITION_CRACK, (state) =>
            state.Enable().SetString(NONE));
        gameItem.ModifyTag(PLASMA_CASING_CONDITION_UNCOVERED, (state) =>
            state.Enable().SetString(NONE));

        // A passing roll leaves the casing unreinforced; only the failing branch sets REINFORCED.
        if (RNG.Roll(75))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_REINFORCED, (state) =>
                state.Enable().SetString(NONE));
        else
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_REINFORCED, (state) =>
                state.Enable().SetString(REINFORCED));
        gameItem.ModifyTag(PLASMA_CASING_CONDITION_WEAR, (state) =>
            state.Enable().SetString(NONE));
        gameItem.ModifyTag(PLASMA_COLOR, (state) =>
            state.Enable().SetString(STANDARD));
    }

    /// <summary>
    /// Color is never HIGH_QUALITY here, so the LL seal bonus of 60 always applies.
    /// </summary>
    public static void InitLLPlasma(GameItem gameItem)
    {
        if (RNG.Roll(75))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_CRACK, (state) =>
                state.Enable().SetString(NONE));
        else
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_CRACK, (state) =>
                state.Enable().SetString(CRACK));

        if (RNG.Roll(75))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_UNCOVERED, (state) =>
                state.Enable().SetString(NONE));
        else
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_UNCOVERED, (state) =>
                state.Enable().SetString(UNCOVERED));

        if (RNG.Roll(75))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_REINFORCED, (state) =>
                state.Enable().SetString(NONE));
        else
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_REINFORCED, (state) =>
                state.Enable().SetString(REINFORCED));
        // Each else-if makes a fresh roll, so WEAR needs the first Roll(33) to fail and the second
        // to pass, and WEAR_HEAVY needs both to fail.
        if (RNG.Roll(33))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_WEAR, (state) =>
                state.Enable().SetString(NONE));
        else if (RNG.Roll(33))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_WEAR, (state) =>
                state.Enable().SetString(WEAR));
        else
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_WEAR, (state) =>
                state.Enable().SetString(WEAR_HEAVY));
        if (RNG.Roll(33))
            gameItem.ModifyTag(PLASMA_COLOR, (state) =>
                state.Enable().SetString(STANDARD));
        else if (RNG.Roll(33))
            gameItem.ModifyTag(PLASMA_COLOR, (state) =>
                state.Enable().SetString(POOR1));
        else
            gameItem.ModifyTag(PLASMA_COLOR, (state) =>
                state.Enable().SetString(POOR2));

        gameItem.ModifyTag(PLASMA_SEAL, (state) =>
            state.Enable().SetString(LL));
    }

    /// <summary>
    /// Crack is forced to NONE and color to STANDARD, so the REPUBLIC bonus always applies. Worst
    /// case, with heavy wear and an uncovered casing: 300 - 90 - 30 + 120 = 300; best case,
    /// reinforced with no other conditions: 300 + 60 + 120 = 480.
    /// </summary>
    public static void InitRepublicPlasma(GameItem gameItem)
    {
        gameItem.ModifyTag(PLASMA_SEAL, (state) =>
            state.Enable().SetString(REPUBLIC));
        gameItem.ModifyTag(PLASMA_CASING_CONDITION_CRACK, (state) =>
            state.Enable().SetString(NONE));

        if (RNG.Roll(75))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_UNCOVERED, (state) =>
                state.Enable().SetString(NONE));
        else
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_UNCOVERED, (state) =>
                state.Enable().SetString(UNCOVERED));

        if (RNG.Roll(75))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_REINFORCED, (state) =>
                state.Enable().SetString(NONE));
        else
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_REINFORCED, (state) =>
                state.Enable().SetString(REINFORCED));

        if (RNG.Roll(33))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_WEAR, (state) =>
                state.Enable().SetString(NONE));
        else if (RNG.Roll(33))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_WEAR, (state) =>
                state.Enable().SetString(WEAR));
        else
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_WEAR, (state) =>
                state.Enable().SetString(WEAR_HEAVY));

        gameItem.ModifyTag(PLASMA_COLOR, (state) =>
            state.Enable().SetString(STANDARD));
    }

    /// <summary>
    /// Rolls every condition, the color and the seal independently; the seal can be NONE but never
    /// LL, so an LL bonus cannot come from this method alone.
    /// </summary>
    public static void InitRandomPlasma(GameItem gameItem)
    {
        if (RNG.Roll(75))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_CRACK, (state) =>
                state.Enable().SetString(NONE));
        else
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_CRACK, (state) =>
                state.Enable().SetString(CRACK));

        if (RNG.Roll(75))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_UNCOVERED, (state) =>
                state.Enable().SetString(NONE));
        else
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_UNCOVERED, (state) =>
                state.Enable().SetString(UNCOVERED));

        if (RNG.Roll(75))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_REINFORCED, (state) =>
                state.Enable().SetString(NONE));
        else
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_REINFORCED, (state) =>
                state.Enable().SetString(REINFORCED));

        if (RNG.Roll(33))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_WEAR, (state) =>
                state.Enable().SetString(NONE));
        else if (RNG.Roll(33))
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_WEAR, (state) =>
                state.Enable().SetString(WEAR));
        else
            gameItem.ModifyTag(PLASMA_CASING_CONDITION_WEAR, (state) =>
                state.Enable().SetString(WEAR_HEAVY));

        // Same cascade as the wear roll, but with four outcomes: each later value needs all
        // earlier Roll(25) calls to fail, and POOR2 is the fallback.
        if (RNG.Roll(25))
            gameItem.ModifyTag(PLASMA_COLOR, (state) =>
                state.Enable().SetString(STANDARD));
        else if (RNG.Roll(25))
            gameItem.ModifyTag(PLASMA_COLOR, (state) =>
                state.Enable().SetString(HIGH_QUALITY));
        else if (RNG.Roll(25))
            gameItem.ModifyTag(PLASMA_COLOR, (state) =>
                state.Enable().SetString(POOR1));
        else
            gameItem.ModifyTag(PLASMA_COLOR, (state) =>
                state.Enable().SetString(POOR2));

        // A NONE seal matches no branch of the seal bonus in GetCorrectValue.
        if (RNG.Roll(25))
            gameItem.ModifyTag(PLASMA_SEAL, (state) =>
                state.Enable().SetString(NONE));
        else if (RNG.Roll(25))
            gameItem.ModifyTag(PLASMA_SEAL, (state) =>
                state.Enable().SetString(ZHONGHUA));
        else if (RNG.Roll(25))
            gameItem.ModifyTag(PLASMA_SEAL, (state) =>
                state.Enable().SetString(REPUBLIC));
        else
            gameItem.ModifyTag(PLASMA_SEAL, (state) =>
                state.Enable().SetString(IGNITION_LAB));
    }

    public static int GetRandomFakePrice(GameItem gameItem, int LowerOffset, int upperOffset)
    {
        return GetCorrectValue(gameItem);
    }

    /// <summary>
    /// Applies condition and color adjustments first and then at most one seal bonus, since the
    /// seal checks are an else-if chain. Example: LL seal, heavy wear, cracked, POOR1 color gives
    /// 300 - 90 - 150 - 150 + 60 = -30, which the floor raises to 90.
    /// </summary>
    public static int GetCorrectValue(GameItem gameItem)
    {
        // Returns 0 rather than the floor value for items that are not plasma cells.
        if (!gameItem.IsTag(PlasmaHelper.PLASMA_CELL_TAG))
            return 0;

        int correctBasePrice = 300;
        string casing = gameItem.GetTagReadonly(PLASMA_CASING).GetString();
        string casingWear = gameItem.GetTagReadonly(PLASMA_CASING_CONDITION_WEAR).GetString();
        string casingCrack = gameItem.GetTagReadonly(PLASMA_CASING_CONDITION_CRACK).GetString();
        string casingUncovered = gameItem.GetTagReadonly(PLASMA_CASING_CONDITION_UNCOVERED).GetString();

        string casingReinforced = gameItem.GetTagReadonly(PLASMA_CASING_CONDITION_REINFORCED).GetString();

        string color = gameItem.GetTagReadonly(PLASMA_COLOR).GetString();
        string seal = gameItem.GetTagReadonly(PLASMA_SEAL).GetString();

        // Wear penalties are exclusive: WEAR costs 45 and WEAR_HEAVY costs 90, never both.
        if (casingWear == WEAR)
        {
            correctBasePrice -= 45;
        }
        else if (casingWear == WEAR_HEAVY)
        {
            correctBasePrice -= 90;
        }

        if (casingCrack == CRACK)
        {
            correctBasePrice -= 150;
        }

        if (casingUncovered == UNCOVERED)
        {
            correctBasePrice -= 30;
        }

        if (casingReinforced == REINFORCED)
        {
            correctBasePrice += 60;
        }

        // STANDARD leaves the price as is; any color string outside these four values also leaves
        // it unchanged.
        if (color == STANDARD)
        {
            correctBasePrice = correctBasePrice;
        }
        else if (color == POOR1 || color == POOR2)
        {
            correctBasePrice -= 150;
        }
        else if (color == HIGH_QUALITY)
        {
            correctBasePrice += 150;
        }

        // The LL bonus is withheld only for HIGH_QUALITY color.
        if (seal == LL && (color == STANDARD || color == POOR1 || color == POOR2))
        {
            correctBasePrice += 60;
        }
        else if (seal == ZHONGHUA && casingWear == NONE && casingCrack == NONE && casingUncovered == NONE &&
                 color == STANDARD)
        {
            correctBasePrice += 120;
        }
        else if (seal == REPUBLIC && casingCrack != CRACK && color == STANDARD)
        {
            correctBasePrice += 120;
        }
        else if (seal == IGNITION_LAB && casingReinforced == NONE && casingWear == NONE && casingCrack == NONE &&
                 casingUncovered == NONE && color == HIGH_QUALITY)
        {
            correctBasePrice += 750;
        }

        // Any tagged plasma cell is worth at least 90, however many penalties stack.
        return Mathf.Max(correctBasePrice, 90);
    }

    /// <summary>
    /// Logs each tag without checking PLASMA_CELL_TAG, then the computed value, which is 0 for an
    /// item that lacks that tag.
    /// </summary>
    public static void PrintDebugFuel(GameItem gameItem)
    {
        string wear = gameItem.GetTagReadonly(PLASMA_CASING_CONDITION_WEAR).GetString();
        string crack = gameItem.GetTagReadonly(PLASMA_CASING_CONDITION_CRACK).GetString();
        string uncovered = gameItem.GetTagReadonly(PLASMA_CASING_CONDITION_UNCOVERED).GetString();
        string reinforced = gameItem.GetTagReadonly(PLASMA_CASING_CONDITION_REINFORCED).GetString();

        string color = gameItem.GetTagReadonly(PLASMA_COLOR).GetString();
        string seal = gameItem.GetTagReadonly(PLASMA_SEAL).GetString();

        Debug.Log("Wear " + wear);
        Debug.Log("Crack " + crack);
        Debug.Log("Uncovered Screw " + uncovered);
        Debug.Log("Reinforced " + reinforced);
        Debug.Log("Color " + color);
        Debug.Log("Seal " + seal);

        Debug.Log("Correct Value " + GetCorrectValue(gameItem));
    }
}
