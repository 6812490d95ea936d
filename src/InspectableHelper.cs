/// <summary>
/// Shared inspection steps. InitInspectableItem tags an item, and once visual inspection is
/// introduced the tooltip shows a hint for it. OnConfrontSuccess marks the item as confronted, adds
/// the success discount feature and notifies the inspection UI. IsConfrontCorrect accepts a reason
/// exactly when it names an enabled tag.
/// </summary>
public class InspectableHelper
{
    public const string INSPECTABLE_TAG = "INSPECTABLE_TAG";
    public const string ALREADY_CONFRONTED_TAG = "ALREADY_CONFRONTED_TAG";

    public static void InitInspectableItem(GameItem gameItem)
    {
        gameItem.EnableTag(INSPECTABLE_TAG);
    }

    public static void CreateInspectableTooltip(RichTextBuilder builder,GameItem item){
        if(item.IsTag(INSPECTABLE_TAG) && PlayerStore.Instance.isVisualInspectionIntroduced){
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_inspectable_tooltip"), true, RenderHandler.ColorPalette.LightOrange,italic:true);
        }
    }

    public static void OnConfrontSuccess(GameItem gameItem)
    {
        gameItem.EnableTag(ALREADY_CONFRONTED_TAG);
        gameItem.AddItemFeature(ItemFeatureList.ConfrontSucessDiscount());

        InspectionUIManager.Instance.OnConfrontSuccess();
    }

    public static bool IsConfrontCorrect(string reason, GameItem item)
    {
        if (item.IsTag(reason))
        {
            return true;
        }
        return false;
    }

}
