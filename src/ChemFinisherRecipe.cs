/*
 * Defines a fixed catalogue of finishing recipes. Each recipe pairs an output item with a minimum
 * liquid volume, a dry requirement and the chemical that counts as its active ingredient. The
 * static list is built once, when the type is first used, and lookups by identifier go through it.
 * CanOutput checks a container against one recipe. The composition methods write a random mix into
 * an item: a purity band picks the active ingredient's share of the recipe volume, and three
 * filler chemicals share the rest.
 */
using System;
using System.Collections.Generic;

public class ChemFinisherRecipe {
    public string identifier;
    public string displayName;
    public int requiredVolume;
    public bool isRequireDry;
    public string activeIngredientId;
    /// <summary>
    /// Shared by the nightmare_dust and pink_alt_injector recipes, so changing it changes both.
    /// </summary>
    public const int NOMORE_INJECTOR_VOLUME = 4000;

    /// <summary>
    /// InitRecipes runs once as a static initializer, so each displayName holds the localized text
    /// returned at that moment and is not looked up again later.
    /// </summary>
    public static List<ChemFinisherRecipe> chemFinisherRecipes = InitRecipes();
    public static List<ChemFinisherRecipe> InitRecipes() {
        List<ChemFinisherRecipe> recipes = new List<ChemFinisherRecipe>();
        ChemFinisherRecipe dreamDust = new ChemFinisherRecipe {
            identifier = "dream_dust",
            displayName = LocHelper.GetLocalizedItem("item_dream_dust_name", Array.Empty<object>()),
            requiredVolume = 2000,
            isRequireDry = true,
            activeIngredientId = "dream_cap_extract"
        };
        recipes.Add(dreamDust);
        ChemFinisherRecipe nightmareDust = new ChemFinisherRecipe {
            identifier = "nightmare_dust",
            displayName = LocHelper.GetLocalizedItem("item_nightmare_dust_name", Array.Empty<object>()),
            requiredVolume = NOMORE_INJECTOR_VOLUME,
            isRequireDry = true,
            activeIngredientId = "nightmare_extract"
        };
        recipes.Add(nightmareDust);
        ChemFinisherRecipe caffeinePill = new ChemFinisherRecipe {
            identifier = "caffeine_pill",
            displayName = LocHelper.GetLocalizedItem("item_caffeine_pill_name", Array.Empty<object>()),
            requiredVolume = 5000,
            isRequireDry = true,
            activeIngredientId = "caffeine"
        };
        recipes.Add(caffeinePill);
        ChemFinisherRecipe zyanidePill = new ChemFinisherRecipe {
            identifier = "zyanide_pill",
            displayName = LocHelper.GetLocalizedItem("item_zyanide_pill_name", Array.Empty<object>()),
            requiredVolume = 600,
            isRequireDry = true,
            activeIngredientId = "zyanide"
        };
        recipes.Add(zyanidePill);
        ChemFinisherRecipe controPill = new ChemFinisherRecipe {
            identifier = "birth_control_pill",
            displayName = LocHelper.GetLocalizedItem("item_birth_control_pill_name", Array.Empty<object>()),
            requiredVolume = 100,
            isRequireDry = true,
            activeIngredientId = "contraceptive"
        };
        recipes.Add(controPill);
        ChemFinisherRecipe fantaPill = new ChemFinisherRecipe {
            identifier = "fanta_pill",
            displayName = LocHelper.GetLocalizedItem("item_fanta_pill_name", Array.Empty<object>()),
            requiredVolume = 500,
            isRequireDry = true,
            activeIngredientId = "fanta"
        };
        recipes.Add(fantaPill);
        ChemFinisherRecipe injectorPink = new ChemFinisherRecipe {
            identifier = "pink_alt_injector",
            displayName = LocHelper.GetLocalizedItem("item_pink_alt_injector_name", Array.Empty<object>()),
            requiredVolume = NOMORE_INJECTOR_VOLUME,
            isRequireDry = true,
            activeIngredientId = "nomore"
        };
        recipes.Add(injectorPink);
        return recipes;
    }

    public bool CanOutput(GameItem container) {
        // Volume is checked first, so a 600 recipe rejects a container holding 599 and accepts one
        // holding 600 or more.
        if(WaterHelper.GetTotalVolume(container) < requiredVolume) return false;
        // The wet check applies only when isRequireDry is set, and every recipe built by
        // InitRecipes sets it.
        if(isRequireDry && WaterHelper.IsWet(container)) return false;
        return true;
    }

    public static ChemFinisherRecipe GetRecipeById(string id) {
        // List.Find returns the first recipe whose identifier matches exactly, or null when none
        // does.
        return chemFinisherRecipes.Find((recipe) => recipe.identifier.Equals(id));
    }

    public static void SetCompositionStreetStandard(GameItem chemicalItem, string id) {
        // Street standard means an active share of 60 to 80 percent of the recipe's required
        // volume.
        SetCompositionByPurity(chemicalItem, 60, 80, id);
    }

    public static void SetCompositionByPurity(GameItem chemicalItem, int minPurity, int maxPurity, string id) {
        ChemFinisherRecipe targetRecipe = GetRecipeById(id);
        SetCompositionByPurity(chemicalItem, minPurity, maxPurity, targetRecipe.requiredVolume, targetRecipe.activeIngredientId);
    }

    public static void SetCompositionByPurity(GameItem chemicalItem, int minPurity, int maxPurity, int requiredVolume, string activeIngredientId) {
        // Rounding the lower bound up and the upper bound down keeps both limits inside the purity
        // band; for a 2000 recipe at 60 to 80 percent this gives 1200 and 1600.
        int minVolume = (int)Math.Ceiling(requiredVolume * (minPurity / 100.0));
        int maxVolume = (int)Math.Floor(requiredVolume * (maxPurity / 100.0));
        int activeIngredientVolume = RNG.GetRandomIntExculsive(minVolume, maxVolume);

        // Everything the active ingredient does not take is split among the three fillers; for
        // example, 2000 minus an active draw of 1400 leaves 600.
        int remainingVolume = requiredVolume - activeIngredientVolume;

        var contents = new List<string>{ 
            "physical_contaminant",
            "chemical_contaminant",
            "starch"
        };

        var resultWater = new Dictionary<string, int>();
        resultWater[activeIngredientId] = activeIngredientVolume;

        int contentCount = contents.Count;
        int remainingWater = remainingVolume;

        // Each filler except the last takes a random draw bounded by what is still unassigned, and
        // the last takes whatever remains. The fillers therefore add up to remainingVolume and the
        // whole mix to requiredVolume; with 600 left, draws of 250 and 100 leave 250 for starch.
        for (int i = 0; i < contentCount; i++) {
            int water;
            if (i == contentCount - 1) {
                water = remainingWater;
            } 
            else {
                water = RNG.GetRandomIntExculsive(0, remainingWater + 1);
            }

            resultWater[contents[i]] = water;
            remainingWater -= water;
        }

        // Writes each chemical and its amount to the item through ChemicalHelper.
        foreach (var x in resultWater) {
            ChemicalHelper.SetChemContentUL(chemicalItem, x.Key, x.Value);
        }
    }
}
