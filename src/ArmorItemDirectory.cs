/// <summary>
/// Registers one item under "armor_lining", built with localized name and texts, the "pastel"
/// manufacturer, armor stats passed to ArmorHelper.InitArmorItem as 100, 4 and five zeros, armour
/// audio and a unit value of 60.
/// </summary>
public class ArmorItemDirectory : ItemDirectory
{
    protected override void InitDirectory()
    {
        Add("armor_lining", () => ArmorLining());
    }

    private GameItem ArmorLining()
    {
        var item = Empty()
            .SetSpriteAndShape("Items/items_armor", "armor_lining");
        item.name = LocHelper.GetLocalizedItem("item_armor_lining_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_armor_lining_desc");
        item.flavorText = LocHelper.GetLocalizedItem("item_armor_lining_flavor");
        item.EnableManufacturer("pastel");
        ArmorHelper.InitArmorItem(item, 100, 4, 0, 0, 0, 0, 0);
        AudioHelper.InitArmour(item);
        item.unitValue = 60;

        return item;
    }
}
