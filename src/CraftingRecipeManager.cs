/// <summary>
/// Adds shorthand recipes that turn one or more material filters into a fixed output item.
/// Single-identifier forms require materialAmount units of that item. Filter forms add every given
/// filter as a material, and all of them must be satisfied. Each recipe is placed in
/// availableRecipes through the base AddRecipe, and every overload returns the manager for
/// chaining.
/// </summary>
public class CraftingRecipeManager : RecipeManager
{

    public RecipeManager AddRecipe(string outputIdentifier, string materialIdentifier, int materialAmount = 1)
        => AddRecipe(outputIdentifier, 1, materialIdentifier, materialAmount);

    public RecipeManager AddRecipe(string outputIdentifier, int outputAmount, string materialIdentifier, int materialAmount = 1)
    {
        AddRecipe(new CraftingRecipe()
            .AddMaterialIdentifier(materialIdentifier, materialAmount)
            .SetCraftingConstantFunc(outputIdentifier, outputAmount)
        );
        return this;
    }

    public RecipeManager AddRecipe(string outputIdentifier, CraftingFilter materialTagsFilter, params CraftingFilter[] otherMaterialTagsFilter)
        => AddRecipe(outputIdentifier, 1, materialTagsFilter, otherMaterialTagsFilter);

    public RecipeManager AddRecipe(string outputIdentifier, int outputAmount, CraftingFilter materialTagsFilter, params CraftingFilter[] otherMaterialTagsFilter)
    {
        var recipe = new CraftingRecipe().AddMaterial(materialTagsFilter).SetCraftingConstantFunc(outputIdentifier, outputAmount);
        foreach (var filter in otherMaterialTagsFilter) recipe.AddMaterial(filter);
        AddRecipe(recipe);
        return this;
    }
}
