/// <summary>
/// Registers one item under "nuts_metal", a metal nuts pile with a count defaulting to 1. It is set
/// up as a material through its game type, its type and an enabled tag, with a unit value of 14 and
/// small-metal audio.
/// </summary>
public class ConstructionItemDirectory : ItemDirectory
{
    public const string CONSTRUCTION_MATERIAL_TAG = "CONSTRUCTION_MATERIAL_TAG";
    protected override void InitDirectory()
    {
        Add("nuts_metal", () => Nuts());
    }

    private GameItem Nuts(int count = 1)
    {
        var item = Empty()
                   .SetSpriteAndShape("Items/items_construction",   "nuts_metal_pile");
        item.unitCount = count;
        item.name = LocHelper.GetLocalizedItem("item_nuts_metal_name");
        item.SetGameItemType("MATERIAL");
        item.unitValue = 14;
        item.SetType("MATERIAL_TAG");
        item.EnableTag("MATERIAL", false);
        AudioHelper.InitTinyMetal(item);
        return item;
    }
}
