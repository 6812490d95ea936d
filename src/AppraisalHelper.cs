using System.Collections.Generic;
using UnityEngine;

public class AppraisalHelper
{
    // General reuseable appraisal helper
    public const string APPRAISAL_ITEM = "APPRAISAL_ITEM"; // bool
    /// <summary>
    /// The tag key is the string "APPRAISAL_DEFAULT_VALUE", not the constant's name. Any lookup by
    /// that string hits this tag.
    /// </summary>
    public const string APPRAISAL_CURRENT_VALUE = "APPRAISAL_DEFAULT_VALUE"; // int
    public const string APPRAISAL_CLIENT_VALUE = "APPRAISAL_CLIENT_VALUE"; // int

    /*
       Sets the item to be an APPRAISAL_ITEM and sets the default value to the value you want players to enter at 1 hacker skill. Please make all appraisal value start at a value of a 1000 at default skill. Always sets the values regardless of the before setting
    */
    public static void InitAppraisalItem(GameItem gameItem, int defaultValue)
    {
        gameItem.EnableTag(APPRAISAL_ITEM, false);
        SetDefaultAppraisalValue(gameItem, defaultValue);
    }

    // Item appraised value
    public static void SetDefaultAppraisalValue(GameItem gameItem, int defaultValue)
    {
        gameItem.ModifyTag(APPRAISAL_CURRENT_VALUE, state =>
        {
            state.Enable().SetInt(defaultValue);
        });

        gameItem.ModifyTag(APPRAISAL_CLIENT_VALUE, state =>
        {
            state.Enable().SetInt(defaultValue);
        });
    }

    public static void GetStartNegociationDialog(GameItem gameItem)
    {
        Dialogue dialogue = new Dialogue();

        dialogue.SetText("CLIENT", "This item's base value is worth at least " + gameItem.unitValue.ToString() + " credits");
    }

    public static void GetStartNegotiationDialog(GameItem gameItem)
    {
        List<string> options = new List<string>
        {
            "This item's base value is worth at least " + gameItem.unitValue.ToString() + " credits.",
            "I believe this item should fetch around " + gameItem.unitValue.ToString() + " credits.",
            "The value of this item is approximately " + gameItem.unitValue.ToString() + " credits.",
            "I think this item is around " + gameItem.unitValue.ToString() + " credits."
        };

        // The upper bound is options.Count, so it must be exclusive to keep the index in range.
        int index = RNG.GetRandomIntExculsive(0, options.Count);
        Dialogue dialogue = new Dialogue();
        dialogue.SetText("CLIENT", options[index]);
    }

    public static int GetCorrectBaseValue(GameItem gameItem)
    {
        // Non-appraisal items give 0 without logging.
        if (!gameItem.IsTag(APPRAISAL_ITEM)) return 0;

        AppraisalItemType type = AppraisalItemRegistry.Find(gameItem);
        // A type that is not registered also gives 0. A type whose value really is 0 triggers the
        // same log.
        int value = type != null ? type.getCorrectValue(gameItem) : 0;

        if (value == 0) Debug.Log("Correct Value not Found, is the item's type registered in AppraisalItemRegistry (ModHelper.AddAppraisalItem)?");
        return value;
    }

    public static void CreateAppraisalTooltip(RichTextBuilder builder, GameItem item)
    {
        // If appraisaltag is on
        if (item.IsTag(APPRAISAL_ITEM) && PlayerStore.Instance.devMode)
        {
            int value = AppraisalHelper.GetCorrectBaseValue(item);
            // Add line to reveal true value (DEV CHEATS FOR TESTING).
            builder.AddLine("TRUE VALUE  : " + value.ToString(), true, RenderHandler.ColorPalette.LightOrange, default(bool), default(bool), default(bool), default(bool), RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
        }

        if (item.IsTag(AppraisalHelper.APPRAISAL_ITEM))
        {
            builder.AddLine(LocHelper.GetLocalizedUI("mech_appraisal_item_tip"), true, RenderHandler.ColorPalette.LightOrange, default(bool), default(bool), default(bool), default(bool), RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
        }
    }
}
