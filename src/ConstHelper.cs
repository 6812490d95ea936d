// Collection of common tag and item ID constants.
public class ConstHelper
{
    /// <summary>
    /// Matching depends on these exact strings, and several do not follow their constant names. For
    /// example, WATER_BOTTLE_ITEM_TAG holds LIQUID_CONTAINER_TAG and ENERGY_CREDIT_ITEM_TAG holds
    /// power_source_item.
    /// </summary>
    public const string FOOD_ITEM_TAG = "FOOD";
    public const string WATER_BOTTLE_ITEM_TAG = "LIQUID_CONTAINER_TAG";
    /// <summary>
    /// MEDICAL_ITEM_TAG and MEDICAL_SUPPLY_TAG are separate keys with different strings, so an item
    /// carrying one does not match the other.
    /// </summary>
    public const string MEDICAL_ITEM_TAG = "ITEM_MEDICAL_TAG";
    public const string ARMOR_ITEM_TAG = "armor_item";
    public const string ENERGY_CREDIT_ITEM_TAG = "power_source_item";
    public const string CONTRABAND_ITEM_TAG = "CONTRABAND_ITEM_TAG";
    public const string CONSTRUCTION_MATERIAL_ITEM_TAG = "CONSTRUCTION_MATERIAL_TAG";
    public const string MATERIAL_ITEM_TAG = "MATERIAL_TAG";
    public const string AMENITY_ITEM_TAG = "AMENITY_ITEM_TAG";
    public const string FUEL_ITEM_TAG = "EXOTIC_FUEL_TAG";
    public const string NAV_DISK_TAG = "NAV_DISK_TAG";
    public const string POUCH_ITEM_TAG = "POUCH_TAG";
    public const string ALCOHOL_TAG = "ALCOHOL_TAG";
    public const string DRUG_TAG = "DRUG_TAG";
    public const string CIGARETTE_TAG = "CIGARETTE_TAG";
    public const string SEED_TAG = "SEED_TAG";
    public const string SNACK_TAG = "SNACK_TAG";
    public const string FRESH_FOOD_TAG = "FRESH_FOOD_TAG";
    public const string KNIFE_TAG = "KNIFE_TAG";
    public const string ELECTRONIC_PART_TAG = "ELECTRONIC_PART_TAG";
    public const string MEDICAL_SUPPLY_TAG = "MEDICAL_SUPPLY_TAG";
}
