/// <summary>
/// Extension methods that give an item a chemical makeup scaled from a fixed reference weight. Each
/// computes factor = weightGrams / reference, then sets every chemical to a fixed amount times that
/// factor through ChemicalHelper. The potato and dream cap methods also set the item up as food,
/// with nutrition derived from the weight. The nightmare cap and coffee bean methods set chemical
/// contents only.
/// </summary>
public static class ChemicalCompositionHelper
{
    public static void SetPotatoComposition(this GameItem item, float weightGrams) 
    { 
        // Potato amounts are given per 100 g. For 150 g the factor is 1.5, water becomes 117.825,
        // and nutrition is (int)(150 * 1.2) = 180, truncated toward zero.
        float factor = weightGrams / 100f;
        int nutrition = (int)(weightGrams * 1.2f);
        FoodItemHelper.InitFoodItem(item, nutrition);
        ChemicalHelper.InitChemItem(item);
        ChemicalHelper.SetChemContentML(item, "water", 78.55f * factor);
        ChemicalHelper.SetChemContentML(item, "starch", 17.33f * factor);
        ChemicalHelper.SetChemContentML(item, "protein", 2.00f * factor);
        ChemicalHelper.SetChemContentML(item, "sugar", 0.67f * factor);
        ChemicalHelper.SetChemContentML(item, "mineral", 0.67f * factor);
        ChemicalHelper.SetChemContentML(item, "organic_waste", 0.33f * factor);
        ChemicalHelper.SetChemContentML(item, "microbe", 0.33f * factor);
        ChemicalHelper.SetChemContentML(item, "physical_contaminant", 0.12f * factor);
    }

    public static void SetDreamCapComposition(this GameItem item, float weightGrams, bool isComestible = false)
    {
        // Dream cap amounts are given per 32.5 g, so 65 g doubles every listed amount.
        float factor = weightGrams / 32.5f;
        ChemicalHelper.InitChemItem(item);
        
        int nutrition = (int)(weightGrams * 3f);
        
        // The comestible form doubles nutrition to 6 per gram and replaces the dream_cap_mush
        // entry with plant_matter. All other chemicals stay the same.
        if (isComestible)
        {
            nutrition = (int)(weightGrams * 6f);
            ChemicalHelper.SetChemContentML(item, "plant_matter", 22.00f * factor);
        }
        else
        {
            ChemicalHelper.SetChemContentML(item, "dream_cap_mush", 27.333f * factor);
        }

        FoodItemHelper.InitFoodItem(item, nutrition);
        ChemicalHelper.SetChemContentML(item, "water", 4.00f * factor);
        ChemicalHelper.SetChemContentML(item, "protein", 2.00f * factor);
        ChemicalHelper.SetChemContentML(item, "mineral", 0.50f * factor);
        ChemicalHelper.SetChemContentML(item, "microbe", 2.00f * factor);
        ChemicalHelper.SetChemContentML(item, "physical_contaminant", 2.00f * factor);
    }

    public static void SetNightmareCapComposition(this GameItem item, float weightGrams)
    {
        // No food setup happens here, unlike the dream cap, so only chemical contents are set.
        float factor = weightGrams / 32.5f;
        ChemicalHelper.InitChemItem(item);
        ChemicalHelper.SetChemContentML(item, "nightmare_cap_mush", 18.00f * factor);
        ChemicalHelper.SetChemContentML(item, "water", 8.00f * factor);
        ChemicalHelper.SetChemContentML(item, "protein", 2.00f * factor);
        ChemicalHelper.SetChemContentML(item, "mineral", 0.50f * factor);
        ChemicalHelper.SetChemContentML(item, "microbe", 5.00f * factor);
        ChemicalHelper.SetChemContentML(item, "physical_contaminant", 2.00f * factor);
    }

    public static void SetCoffeeBeanComposition(this GameItem item, float weightGrams)
    {
        // Coffee bean amounts are given per 50 g. For 25 g the factor is 0.5, so caffeine becomes
        // 1.375.
        float factor = weightGrams / 50f;
        ChemicalHelper.InitChemItem(item);
        ChemicalHelper.SetChemContentML(item, "water", 2.00f * factor);
        ChemicalHelper.SetChemContentML(item, "fat", 5.00f * factor);
        ChemicalHelper.SetChemContentML(item, "coffee_mush", 16.15f * factor);
        ChemicalHelper.SetChemContentML(item, "caffeine", 2.75f * factor);
        ChemicalHelper.SetChemContentML(item, "physical_contaminant", 5.00f * factor);
        ChemicalHelper.SetChemContentML(item, "protein", 5.00f * factor);
    }
}
