/// <summary>
/// Adds vending recipes that cost energy from any item tagged "power_source_item" and stop after
/// stock uses; the default stock of -1 never runs out.
/// </summary>
public class VendingRecipeManager : RecipeManager
{
    public RecipeManager AddVendingAnyEnergy(int energy, string outputIdentifier, int outputAmount = 1, int stock = -1)
    {
        var recipe = new CraftingRecipe()
            .AddToolTag("Any Battery", energy, "power_source_item")
            .SetCraftingConstantFunc(outputIdentifier, outputAmount)
            .SetRemainingCraftAmount(stock);

        AddRecipe(recipe);
        return this;
    }
}
