/// <summary>
/// Builds the medical item catalogue: InitDirectory maps each string id to a lambda that runs one
/// builder method, so every call of that lambda builds the item again from Empty(). Each builder
/// sets a sprite and shape, a localized name and text, a unitValue and item types, then passes the
/// item to helper classes that attach pill, contraband, chemical, narcotic, audio or tool
/// behaviour. Most injectors share the parameterised Injector method, whose switch picks the
/// per-colour shape, effects and value before a common tail adds the shared tags, proficiency and
/// audio. Bandages and the chem scanner install delegates that decide whether and how the item is
/// activated or aimed at another item. The bandage delegates read and write the player's wound
/// state in PlayerStore.
/// </summary>
public class MedsItemDirectory : ItemDirectory
{
    /// <summary>
    /// Lower bound of the purity range for the PinkAlt injector. It is passed, with the upper bound
    /// below, to SetNomoreInjectorPurity when that injector is built.
    /// </summary>
    public const int NOMORE_PROTOTYPE_MIN_PURITY  = 45;
    /// <summary>
    /// Upper bound of the same purity range. With the lower bound, the PinkAlt injector's
    /// composition is drawn between 45 and 60.
    /// </summary>
    public const int NOMORE_PROTOTYPE_MAX_PURITY  = 60;

    /// <summary>
    /// Every registration stores a lambda rather than a built item, so no builder runs here. The id
    /// string is the lookup key, and several ids reuse the same builder with different arguments.
    /// </summary>
    protected override void InitDirectory()
    {
        // The black injector has its own builder instead of going through the Injector switch, so
        // its Black case does not apply to this id.
        Add("black_injector", () => SynaprestInjector());
        // Injector takes the colour, which picks shape, effects and value; the localized display
        // name; and an ability string.
        Add("pink_injector", () => Injector(InjectorColor.Pink, LocHelper.GetLocalizedItem("item_pink_injector_name"), "pink_injector"));
        Add("pink_alt_injector", () => Injector(InjectorColor.PinkAlt, LocHelper.GetLocalizedItem("item_pink_alt_injector_name"), "pink_injector_alt"));
        // This id builds through ImmunivaxInjector rather than the Large_Purple case of Injector.
        // It repeats that case's shape, value and InsInjectorHelper calls, and also adds a name, a
        // manufacturer, audio and the Immunivax consumable setup.
        Add("large_purple_injector", () => ImmunivaxInjector());
        // The pure white and white ids pass the same ability string and differ only in the colour
        // branch they select.
        Add("pure_white_injector", () => Injector(InjectorColor.Pure_White, LocHelper.GetLocalizedItem("item_pure_white_injector_name"), "experimental_injector_white"));
        Add("green_injector", () => Injector(InjectorColor.Green, LocHelper.GetLocalizedItem("item_green_injector_name"), "experimental_injector_green"));
        Add("turquoise_injector", () => Injector(InjectorColor.Turquoise, LocHelper.GetLocalizedItem("item_turquoise_injector_name"), "combat_stim"));
        Add("blue_injector", () => Injector(InjectorColor.Blue, LocHelper.GetLocalizedItem("item_blue_injector_name"), "blue_injector"));
        Add("red_injector", () => Injector(InjectorColor.Red, LocHelper.GetLocalizedItem("item_red_injector_name"), "experimental_injector_red"));
        Add("white_injector", () => Injector(InjectorColor.White, LocHelper.GetLocalizedItem("item_white_injector_name"), "experimental_injector_white"));
        Add("purple_injector", () => Injector(InjectorColor.Purple, LocHelper.GetLocalizedItem("item_purple_injector_name"), "experimental_injector_purple"));
        Add("blood_red_injector", () => Injector(InjectorColor.Blood_Red, LocHelper.GetLocalizedItem("item_blood_red_injector_name"), "blood_red_injector"));
        // Pills, dusts, bandages, blood bags and tools each have a dedicated builder method below.
        Add("birth_control_pill", () => BirthControlPill());
        Add("fanta_pill", () => FentanylPill());
        Add("phagimycin_pill", () => PhagimycinPill());
        Add("unlicensed_phagimycin_pill", () => UnlicensedPhagimycinPill());
        Add("zyanide_pill", () => ZyanidePill());
        Add("smelling_salt", () => SmellingSalt());
        Add("bandage_item", () => Bandage());
        Add("hemostatic_bandage_item", () => HemostaticBandage());
        Add("topical_bandage_item", () => TopicalBandage());
        Add("blood_bag", () => BloodBag());
        Add("blue_blood_bag", () => BlueBloodBag());
        Add("dream_dust", () => DreamDust());
        Add("nightmare_dust", () => NightmareDust());
        Add("caffeine_pill", () => CaffeinePill());
        Add("salve", () => HealingSalve());
        Add("rubbing_alcohol", () => RubbingAlcohol());
        Add("zerochew", () => ZeroChew());
        Add("chem_scanner", () => ChemScanner());
        Add("surgery_tool", () => SurgeryToolset());
    }

    /// <summary>
    /// Builds a chemical pill whose composition and product come from the "birth_control_pill"
    /// street recipe and the "contraceptive" product.
    /// </summary>
    private GameItem BirthControlPill()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "items_medical_15");
        gameItem.name = LocHelper.GetLocalizedItem("item_birth_control_pill_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_birth_control_pill_flavor");
        // The second argument to InitPillItem is true here. ZyanidePill is the only pill builder
        // that passes false.
        MedicalHelper.InitPillItem(gameItem, true);
        // Adds one combat ability effect, looked up by the literal id "null".
        gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("null"));
        gameItem.unitValue = 15;
        gameItem.SetGameItemType("MEDICAL");
        // The chemical setup runs in a fixed order: InitChemItem, then the street-standard
        // composition keyed by the item id, then the product name, then the feedback intent. The
        // same order appears in the other chemical items.
        ChemicalHelper.InitChemItem(gameItem, true, true);
        ChemFinisherRecipe.SetCompositionStreetStandard(gameItem, "birth_control_pill");
        ChemicalProductHelper.InitChemicalProduct(gameItem, "contraceptive");
        ChemicalFeedbackHelper.InitChemicalIntentItem(gameItem, ChemicalFeedbackHelper.ChemicalIntent.BIRTH_CONTROL);
        return gameItem;
    }

    /// <summary>
    /// The licensed phagimycin pill has no chemical or contraband setup. It is a plain pill with a
    /// manufacturer and a value of 25.
    /// </summary>
    private GameItem PhagimycinPill()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "pill1");
        gameItem.name = LocHelper.GetLocalizedItem("item_phagimycin_pill_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_phagimycin_pill_flavor");
        MedicalHelper.InitPillItem(gameItem, true);
        gameItem.EnableManufacturer("carmicheal");
        gameItem.unitValue = 25;
        return gameItem;
    }

    /// <summary>
    /// The unlicensed variant uses a different sprite, a different manufacturer and contraband
    /// level 2. Its value is 5 against the licensed pill's 25, and it sets the MEDICAL type
    /// explicitly.
    /// </summary>
    private GameItem UnlicensedPhagimycinPill()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "pill2");
        gameItem.name = LocHelper.GetLocalizedItem("item_unlicensed_phagimycin_pill_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_unlicensed_phagimycin_pill_flavor");
        MedicalHelper.InitPillItem(gameItem, true);
        ContrabandHelper.InitContrabandItem(gameItem, 2);
        gameItem.EnableManufacturer("spacer");
        gameItem.unitValue = 5;
        gameItem.SetGameItemType("MEDICAL");
        return gameItem;
    }

    /// <summary>
    /// A contraband pill typed POISON. Its chemical content is set to 1.0 ml of "zyanide", in
    /// addition to the street-standard composition.
    /// </summary>
    private GameItem ZyanidePill()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "items_medical_12");
        gameItem.name = LocHelper.GetLocalizedItem("item_zyanide_pill_name");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_zyanide_pill_desc");
        MedicalHelper.InitPillItem(gameItem, false);
        gameItem.unitValue = 33;
        gameItem.SetGameItemType("POISON");
        ContrabandHelper.InitContrabandItem(gameItem, 2);
        ChemicalHelper.InitChemItem(gameItem, true, true);
        ChemFinisherRecipe.SetCompositionStreetStandard(gameItem, "zyanide_pill");
        ChemicalProductHelper.InitChemicalProduct(gameItem, "zyanide");
        // Runs after SetCompositionStreetStandard, so this content value is applied on top of the
        // recipe's composition.
        ChemicalHelper.SetChemContentML(gameItem, "zyanide", 1.0);
        ChemicalFeedbackHelper.InitChemicalIntentItem(gameItem, ChemicalFeedbackHelper.ChemicalIntent.POISON);
        return gameItem;
    }

    /// <summary>
    /// The item carries three types at once (MEDICAL, NARCOTIC, SUBSTANCE) and is set up as a level
    /// 3 narcotic and level 3 contraband.
    /// </summary>
    private GameItem FentanylPill()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "oxycodone_pill");
        gameItem.name = LocHelper.GetLocalizedItem("item_fanta_pill_name");
        MedicalHelper.InitPillItem(gameItem, true);
        gameItem.EnableManufacturer("spacer");
        gameItem.unitValue = 12;
        ContrabandHelper.InitContrabandItem(gameItem, 3);
        gameItem.SetGameItemType("MEDICAL");
        // SetGameItemType is called once per type, and an item can hold several types together.
        gameItem.SetGameItemType("NARCOTIC");
        gameItem.SetGameItemType("SUBSTANCE");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_fanta_pill_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_fanta_pill_flavor");
        // The narcotic level here is 3. Dream dust and the pink injector use 1.
        ConsumableHelper.InitNarcotic(gameItem, 3);
        ChemicalHelper.InitChemItem(gameItem, true, true);
        ChemFinisherRecipe.SetCompositionStreetStandard(gameItem, "fanta_pill");
        ChemicalProductHelper.InitChemicalProduct(gameItem, "fanta");
        ChemicalFeedbackHelper.InitChemicalIntentItem(gameItem, ChemicalFeedbackHelper.ChemicalIntent.NARCOTIC);
        return gameItem;
    }

    /// <summary>
    /// Although it is set up as a pill, the zero chew is retyped as FOOD and HOUSEHOLD_GOOD.
    /// </summary>
    private GameItem ZeroChew()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "zerochew");
        gameItem.name = LocHelper.GetLocalizedItem("item_zerochew_name");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_zerochew_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_zerochew_flavor");
        MedicalHelper.InitPillItem(gameItem, true);
        gameItem.EnableManufacturer("carmicheal");
        AudioHelper.InitTinyItem(gameItem);
        gameItem.unitValue = 8;
        gameItem.SetGameItemType("FOOD");
        gameItem.SetGameItemType("HOUSEHOLD_GOOD");
        // The removal runs after the helper and type calls, so any MEDICAL type they may have set
        // is dropped from the finished item.
        gameItem.RemoveGameItemType("MEDICAL");
        return gameItem;
    }

    /// <summary>
    /// Smelling salt combines tiny-item audio with pill audio. It carries the medical tag and the
    /// MEDICAL type, but has no pill or chemical setup.
    /// </summary>
    private GameItem SmellingSalt()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "smelling_salt");
        gameItem.name = LocHelper.GetLocalizedItem("item_smelling_salt_name");
        AudioHelper.InitTinyItem(gameItem);
        gameItem.EnableManufacturer("carmicheal");
        AudioHelper.InitPillAudio(gameItem);
        gameItem.unitValue = 15;
        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_smelling_salt_desc");
        gameItem.SetGameItemType("MEDICAL");
        return gameItem;
    }

    /// <summary>
    /// The blood bag uses edible audio and requires medical proficiency. No activation delegates
    /// are set in this builder.
    /// </summary>
    private GameItem BloodBag()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "blood_bag");
        gameItem.name = LocHelper.GetLocalizedItem("item_blood_bag_name");
        gameItem.SetGameItemType("MEDICAL");
        AudioHelper.InitEdibleAudio(gameItem);
        gameItem.unitValue = 33;
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_blood_bag_desc");
        gameItem.EnableProficiency("MEDICAL_PROFICIENCY");
        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        return gameItem;
    }

    /// <summary>
    /// Same setup as BloodBag, plus the LUXURY_ITEM type, a manufacturer and flavor text. Its value
    /// is 250 against 33.
    /// </summary>
    private GameItem BlueBloodBag()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "blue_blood_bag");
        gameItem.name = LocHelper.GetLocalizedItem("item_blue_blood_bag_name");
        gameItem.SetGameItemType("MEDICAL");
        gameItem.SetGameItemType("LUXURY_ITEM");
        AudioHelper.InitEdibleAudio(gameItem);
        gameItem.EnableManufacturer("ashvins");
        gameItem.unitValue = 250;
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_blue_blood_bag_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_blue_blood_bag_flavor");
        gameItem.EnableProficiency("MEDICAL_PROFICIENCY");
        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        return gameItem;
    }

    /// <summary>
    /// A narcotic dust with contraband level 2 and narcotic level 1. Its composition comes from the
    /// "dream_dust" street recipe, and it is packaged with glass vial audio.
    /// </summary>
    private GameItem DreamDust()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "dream_dust");
        gameItem.name = LocHelper.GetLocalizedItem("item_dream_dust_name");
        gameItem.SetGameItemType("MEDICAL");
        gameItem.SetGameItemType("NARCOTIC");
        gameItem.SetGameItemType("SUBSTANCE");
        ContrabandHelper.InitContrabandItem(gameItem, 2);
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_dream_dust_flavor");
        gameItem.unitValue = 18;
        ConsumableHelper.InitNarcotic(gameItem, 1);
        ChemicalHelper.InitChemItem(gameItem, true, true);
        ChemFinisherRecipe.SetCompositionStreetStandard(gameItem, "dream_dust");
        ChemicalProductHelper.InitChemicalProduct(gameItem, "dream_cap_extract");
        ChemicalFeedbackHelper.InitChemicalIntentItem(gameItem, ChemicalFeedbackHelper.ChemicalIntent.NARCOTIC);
        AudioHelper.InitGlassVial(gameItem);
        return gameItem;
    }
    
    /// <summary>
    /// Typed only as POISON, with contraband level 3. It has the same chemical setup sequence as
    /// the other chemical items, using the "nightmare_extract" product and the POISON intent.
    /// </summary>
    private GameItem NightmareDust()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "nightmare_dust");
        gameItem.name = LocHelper.GetLocalizedItem("item_nightmare_dust_name");
        gameItem.SetGameItemType("POISON");
        ContrabandHelper.InitContrabandItem(gameItem, 3);
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_nightmare_dust_flavor");
        gameItem.unitValue = 36;
        AudioHelper.InitGlassVial(gameItem);
        ChemicalHelper.InitChemItem(gameItem, true, true);
        ChemFinisherRecipe.SetCompositionStreetStandard(gameItem, "nightmare_dust");
        ChemicalProductHelper.InitChemicalProduct(gameItem, "nightmare_extract");
        ChemicalFeedbackHelper.InitChemicalIntentItem(gameItem, ChemicalFeedbackHelper.ChemicalIntent.POISON);
        return gameItem;
    }

    /// <summary>
    /// A chemical item with the MEDICAL intent and MEDICAL plus HOUSEHOLD_GOOD types. It is not
    /// initialised as a pill item.
    /// </summary>
    private GameItem CaffeinePill()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "cafeine_pill");
        gameItem.name = LocHelper.GetLocalizedItem("item_caffeine_pill_name");
        gameItem.SetGameItemType("MEDICAL");
        gameItem.SetGameItemType("HOUSEHOLD_GOOD");
        gameItem.EnableManufacturer("spacer");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_caffeine_pill_flavor");
        gameItem.unitValue = 10;
        ChemicalHelper.InitChemItem(gameItem, true, true);
        ChemFinisherRecipe.SetCompositionStreetStandard(gameItem, "caffeine_pill");
        ChemicalProductHelper.InitChemicalProduct(gameItem, "caffeine");
        ChemicalFeedbackHelper.InitChemicalIntentItem(gameItem, ChemicalFeedbackHelper.ChemicalIntent.MEDICAL);
        return gameItem;
    }

    /// <summary>
    /// A plain medical item with a manufacturer, flavor text and a value of 80. No helpers or
    /// delegates are attached.
    /// </summary>
    private GameItem HealingSalve()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "salve");
        gameItem.name = LocHelper.GetLocalizedItem("item_salve_name");
        gameItem.SetGameItemType("MEDICAL");
        gameItem.EnableManufacturer("spacer");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_salve_flavor");
        gameItem.unitValue = 80;
        return gameItem;
    }

    /// <summary>
    /// A plain medical item with no manufacturer and a value of 35.
    /// </summary>
    private GameItem RubbingAlcohol()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "black_bottle");
        gameItem.name = LocHelper.GetLocalizedItem("item_rubbing_alcohol_name");
        gameItem.SetGameItemType("MEDICAL");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_rubbing_alcohol_flavor");
        gameItem.unitValue = 35;
        return gameItem;
    }

    /// <summary>
    /// Usable only when the player owns the item and the player's wound is not stable. Using it
    /// stabilises the wound and uses up the item.
    /// </summary>
    private GameItem Bandage()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "bandage_small");
        gameItem.name = LocHelper.GetLocalizedItem("item_bandage_name");
        // The can and may predicates hold the same test. While isWoundStable is true, both return
        // false and the bandage is refused.
        gameItem.canActivateSlotItemFunc = delegate (GameItem item, GameInventory _, SlotMarker _)
        {
            return GeneralHelper.IsItemOwned(item) && !PlayerStore.Instance.healthData.isWoundStable;
        };
        gameItem.mayActivateSlotItemFunc = delegate (GameItem item, GameInventory _, SlotMarker _)
        {
            return GeneralHelper.IsItemOwned(item) && !PlayerStore.Instance.healthData.isWoundStable;
        };
        // Sets the wound stable first, then destroys this item, then notifies healthData that a
        // healing item was used. After this runs, the predicates above reject every bandage until
        // isWoundStable is false again.
        gameItem.onActivateSlotItemFunc = delegate (GameItem item, GameInventory _, SlotMarker _)
        {
            PlayerStore.Instance.healthData.isWoundStable = true;
            item.Destroy();
            PlayerStore.Instance.healthData.OnHealingItemUsed();
        };
        gameItem.EnableProficiency("MEDICAL_PROFICIENCY");
        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        AudioHelper.InitTextile(gameItem);
        gameItem.SetGameItemType("MEDICAL");
        gameItem.unitValue = 8;
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_bandage_desc");
        return gameItem;
    }

    /// <summary>
    /// Same activation rules as Bandage, but it also lowers the wound state by one and is valued at
    /// 16.
    /// </summary>
    private GameItem HemostaticBandage()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "hemostatic_bandage_small");
        gameItem.name = LocHelper.GetLocalizedItem("item_hemostatic_bandage_name");
        gameItem.canActivateSlotItemFunc = delegate (GameItem item, GameInventory _, SlotMarker _)
        {
            return GeneralHelper.IsItemOwned(item) && !PlayerStore.Instance.healthData.isWoundStable;
        };
        gameItem.mayActivateSlotItemFunc = delegate (GameItem item, GameInventory _, SlotMarker _)
        {
            return GeneralHelper.IsItemOwned(item) && !PlayerStore.Instance.healthData.isWoundStable;
        };
        // Example: with woundState at 2 and the wound not stable, activation sets isWoundStable to
        // true, woundState to 1, removes the item and raises OnHealingItemUsed.
        gameItem.onActivateSlotItemFunc = delegate (GameItem item, GameInventory _, SlotMarker _)
        {
            PlayerStore.Instance.healthData.isWoundStable = true;
            // The decrement does not check for a lower bound in this method.
            PlayerStore.Instance.healthData.woundState--;
            item.Destroy();
            PlayerStore.Instance.healthData.OnHealingItemUsed();
        };
        gameItem.EnableProficiency("MEDICAL_PROFICIENCY");
        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        AudioHelper.InitTextile(gameItem);
        gameItem.SetGameItemType("MEDICAL");
        gameItem.unitValue = 16;
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_hemostatic_bandage_desc");
        return gameItem;
    }
    /// <summary>
    /// Has the same delegates and value as the hemostatic bandage. This builder does not call
    /// EnableProficiency.
    /// </summary>
    private GameItem TopicalBandage()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "topical_bandage_small");
        gameItem.name = LocHelper.GetLocalizedItem("item_topical_bandage_name");
        gameItem.canActivateSlotItemFunc = delegate (GameItem item, GameInventory _, SlotMarker _)
        {
            return GeneralHelper.IsItemOwned(item) && !PlayerStore.Instance.healthData.isWoundStable;
        };
        gameItem.mayActivateSlotItemFunc = delegate (GameItem item, GameInventory _, SlotMarker _)
        {
            return GeneralHelper.IsItemOwned(item) && !PlayerStore.Instance.healthData.isWoundStable;
        };
        gameItem.onActivateSlotItemFunc = delegate (GameItem item, GameInventory _, SlotMarker _)
        {
            PlayerStore.Instance.healthData.isWoundStable = true;
            PlayerStore.Instance.healthData.woundState--;
            item.Destroy();
            PlayerStore.Instance.healthData.OnHealingItemUsed();
        };
        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        AudioHelper.InitTextile(gameItem);
        gameItem.SetGameItemType("MEDICAL");
        gameItem.unitValue = 16;
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_topical_bandage_desc");
        return gameItem;
    }

    /// <summary>
    /// Builds the large purple injector. InsInjectorHelper.Init runs before SetGenuine, and
    /// ConsumableHelper.InitImmunivax runs last, after the types are set.
    /// </summary>
    private GameItem ImmunivaxInjector() 
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "injector_purple_large");
        gameItem.name = LocHelper.GetLocalizedItem("item_large_purple_injector_name");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_large_purple_injector_desc");
        gameItem.unitValue = 160;
        InsInjectorHelper.Init(gameItem);
        InsInjectorHelper.SetGenuine(gameItem);
        gameItem.EnableManufacturer("carmicheal");
        AudioHelper.InitInjectorAudio(gameItem);
        gameItem.SetGameItemType("MEDICAL");
        ConsumableHelper.InitImmunivax(gameItem);
        return gameItem;
    }

    /// <summary>
    /// The highest-valued item in this directory, at 350. It is typed MEDICAL and LUXURY_ITEM, and
    /// ConsumableHelper.InitSynaprest supplies its use behaviour.
    /// </summary>
    private GameItem SynaprestInjector()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_medical", "injector_black");
        gameItem.name = LocHelper.GetLocalizedItem("item_black_injector_name");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_black_injector_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_black_injector_flavor");
        gameItem.unitValue = 350;
        AudioHelper.InitInjectorAudio(gameItem);
        gameItem.SetGameItemType("MEDICAL");
        gameItem.SetGameItemType("LUXURY_ITEM");
        gameItem.EnableManufacturer("pastel");
        ConsumableHelper.InitSynaprest(gameItem);
        return gameItem;
    }


    /// <summary>
    /// Replaces whatever liquid the item holds with a fresh composition drawn from the given purity
    /// range, then grades the result. RemoveAllLiquid must come first so the new composition is not
    /// combined with earlier contents. GradeProduct comes last so the grade reflects the new
    /// composition. It is public and static, so it can be called on any GameItem without an
    /// instance of this directory.
    /// </summary>
    public static void SetNomoreInjectorPurity(GameItem item, int minPurity, int maxPurity)
    {
        ChemicalHelper.RemoveAllLiquid(item);
        // The purity bounds pass straight through; the PinkAlt injector supplies 45 and 60.
        ChemFinisherRecipe.SetCompositionByPurity(item, minPurity, maxPurity, 4000, "nomore");
        ChemicalProductHelper.GradeProduct(item);
    }

    /// <summary>
    /// Selects the branch in Injector that sets an injector's shape, effects and value.
    /// </summary>
    private enum InjectorColor
    {
        White,
        Black,
        Red,
        Green,
        Turquoise,
        Purple,
        Blue,
        Blood_Red,
        Large_Purple,
        Pure_White,
        Pink,
        PinkAlt,
    }

    /// <summary>
    /// Builds any injector variant. The item gets a default manufacturer and shape, the switch
    /// overrides them per colour, and the shared tail applies the chosen shape, the name and the
    /// common tags.
    /// </summary>
    GameItem Injector(InjectorColor color = InjectorColor.White, string name = "Injector", string ability = null)
    {
        GameItem gameItem = Empty();
        // This default shape is kept for any colour whose case does not assign one.
        string shape = "injector_white";
        // Set before the switch. The Red and Blue cases call EnableManufacturer again with another
        // name.
        gameItem.EnableManufacturer("carmicheal");
        switch (color)
        {
            case InjectorColor.Pure_White:
                shape = "injector_pure_white_s";
                gameItem.shortDescription = LocHelper.GetLocalizedItem("item_pure_white_injector_desc");
                gameItem.SetGameItemType("NARCOTIC");
                gameItem.unitValue = 30;
                break;
            case InjectorColor.White:
                shape = "injector_white";
                // Effects are appended in order to the item's effects list. Purple adds four
                // entries taken from the White, Green and Red cases.
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("white_stim_heal"));
                gameItem.unitValue = 75;
                break;
            // This case only sets the shape. It adds no effects and leaves unitValue untouched.
            case InjectorColor.Black:
                shape = "injector_black";
                break;
            case InjectorColor.Red:
                shape = "injector_red";
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("red_stim_heal"));
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("red_stim_bleed"));
                gameItem.EnableManufacturer("vision");
                gameItem.unitValue = 35;
                break;
            case InjectorColor.Green:
                shape = "injector_green";
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("green_stim_heal"));
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("antitoxin"));
                gameItem.unitValue = 50;
                break;
            case InjectorColor.Turquoise:
                shape = "injector_turquoise";
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("combat_stim_acc_buff"));
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("combat_stim_cc_buff"));
                gameItem.unitValue = 40;
                break;
            case InjectorColor.Purple:
                shape = "injector_purple";
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("white_stim_heal"));
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("green_stim_heal"));
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("red_stim_heal"));
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("red_stim_bleed"));
                gameItem.unitValue = 80;
                break;
            // Duplicates the setup in ImmunivaxInjector, apart from the name, manufacturer and
            // Immunivax consumable.
            case InjectorColor.Large_Purple:
                shape = "injector_purple_large";
                gameItem.shortDescription = LocHelper.GetLocalizedItem("item_large_purple_injector_desc");
                gameItem.unitValue = 160;
                InsInjectorHelper.Init(gameItem);
                InsInjectorHelper.SetGenuine(gameItem);
                break;
            case InjectorColor.Blue:
                shape = "injector_blue";
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("blue_stim_heal"));
                gameItem.EnableManufacturer("vision");
                gameItem.unitValue = 25;
                break;
            case InjectorColor.Blood_Red:
                shape = "injector_blood_red";
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("blood_red_max_health"));
                gameItem.effects.Add(DirectoryMaster.CombatAbilityEffect("blood_red_heal"));
                gameItem.unitValue = 65;
                break;
            case InjectorColor.Pink:
                shape = "injector_pink";
                gameItem.shortDescription = LocHelper.GetLocalizedItem("item_pink_injector_desc");
                gameItem.unitValue = 50;
                gameItem.SetGameItemType("NARCOTIC");
                gameItem.SetGameItemType("SUBSTANCE");
                // This case adds the NARCOTIC and SUBSTANCE types here. The shared tail adds
                // MEDICAL as well, so the pink injector carries all three.
                ConsumableHelper.InitNarcotic(gameItem, 1);
                break;
            case InjectorColor.PinkAlt:
                shape = "injector_pink_alt";
                gameItem.shortDescription = LocHelper.GetLocalizedItem("item_pink_alt_injector_desc");
                gameItem.unitValue = 50;
                gameItem.SetGameItemType("MEDICAL");
                ConsumableHelper.InitNarcoticRelief(gameItem, 1);
                // InitChemItem runs before the purity call, so the item is already a chemical item
                // when its liquid is cleared and recomposed. The product name and feedback intent
                // are set after grading.
                ChemicalHelper.InitChemItem(gameItem, true, true);
                MedsItemDirectory.SetNomoreInjectorPurity(gameItem, MedsItemDirectory.NOMORE_PROTOTYPE_MIN_PURITY, MedsItemDirectory.NOMORE_PROTOTYPE_MAX_PURITY);
                ChemicalProductHelper.InitChemicalProduct(gameItem, "nomore");
                ChemicalFeedbackHelper.InitChemicalIntentItem(gameItem, ChemicalFeedbackHelper.ChemicalIntent.MEDICAL);
                break;
        }
        // A null ability becomes "nothing". Passing null and passing "nothing" give the same value
        // from this point on.
        if (ability == null)
        {
            ability = "nothing";
        }
        // Applied after the switch so that each case only chooses the shape string and the sprite
        // is set once.
        gameItem.SetSpriteAndShape("Items/items_medical", shape);
        gameItem.name = name;
        // Every injector gets a bonusAccuracy of 1000, whatever its colour.
        gameItem.bonusAccuracy = 1000;
        gameItem.EnableTag("injector", false);
        gameItem.EnableProficiency("MEDICAL_PROFICIENCY");
        gameItem.EnableTag("ITEM_MEDICAL_TAG", false);
        // The MEDICAL type is added to every injector here, including the colours typed NARCOTIC
        // in the switch.
        gameItem.SetGameItemType("MEDICAL");
        AudioHelper.InitInjectorAudio(gameItem);
        return gameItem;
    }

    /// <summary>
    /// Builds a scanner that can be aimed at any item carrying a liquid container, chemical item or
    /// chemical product tag. Aiming it opens the chem scanner UI for that item and plays the
    /// activation sound.
    /// </summary>
    private GameItem ChemScanner()
    {
        GameItem gameItem = Empty()
            .SetSpriteAndShape("Items/items_amenities", "chem_scanner");
        gameItem.name = LocHelper.GetLocalizedItem("item_chem_scanner_name");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_chem_scanner_desc");
        gameItem.EnableManufacturer("carmicheal");
        // Uses SetValue rather than assigning unitValue as the other builders do.
        gameItem.SetValue(400);
        AudioHelper.InitScanner(gameItem);
        // This tag is placed on the scanner itself, which sets it apart from the owned-only checks
        // used by the bandages.
        gameItem.EnableTag("CAN_USE_ON_NON_OWNED_TAG", false);
        // Both selection predicates always return true, so the scanner can always be picked up
        // from a slot.
        gameItem.maySelectSlotItemFunc = delegate (GameItem s, GameInventory _, SlotMarker _)
        {
            return true;
        };
        gameItem.canSelectSlotItemFunc = delegate (GameItem s, GameInventory _, SlotMarker _)
        {
            return true;
        };
        // The may and can target predicates use the same three-tag test, so a target passes if it
        // has any one of these tags.
        gameItem.mayThisTargetItemFunc = delegate (GameItem s, GameItem t)
        {
            if (t.IsTag("LIQUID_CONTAINER_TAG")
            || t.IsTag("CHEM_ITEM_TAG")
            || t.IsTag("CHEMICAL_PRODUCT_TAG"))
            {
                return true;
            }
            return false;
        };
        gameItem.canThisTargetItemFunc = delegate (GameItem s, GameItem t)
        {
            if (t.IsTag("LIQUID_CONTAINER_TAG")
            || t.IsTag("CHEM_ITEM_TAG")
            || t.IsTag("CHEMICAL_PRODUCT_TAG"))
            {
                return true;
            }
            return false;
        };
        // The tag test is repeated here, so a target without these tags does nothing, even if this
        // callback is reached.
        gameItem.onItemTargetItemFunc = delegate (GameItem s, GameItem t)
        {
            if (t.IsTag("LIQUID_CONTAINER_TAG")
            || t.IsTag("CHEM_ITEM_TAG")
            || t.IsTag("CHEMICAL_PRODUCT_TAG"))
            {
                // Opens the UI with both the scanner and the target, then plays the sound. For any
                // other target, neither happens.
                ChemScannerUIManager.Instance.Open(s, t);
                AudioManager.Instance.Play3("scanner_activate");
            }
        };
        return gameItem;
    }


    /// <summary>
    /// Builds a medical tool typed MEDICAL and MEDICAL_TOOL. Two helpers then attach the egg
    /// surgery and animal surgery behaviour, in that order, to the same item.
    /// </summary>
    private GameItem SurgeryToolset()
    {
        GameItem gameItem = Empty()
        .SetSpriteAndShape("Items/items_tool", "surgery_toolkit");
        gameItem.name = LocHelper.GetLocalizedItem("item_surgery_tool_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_surgery_tool_flavor");
        gameItem.SetGameItemType("MEDICAL");
        gameItem.SetGameItemType("MEDICAL_TOOL");
        gameItem.unitValue = 200;
        AquacultureHelper.InitEggSurgeryTool(gameItem);
        HusbandryHelper.InitAnimalSurgeryTool(gameItem);
        return gameItem;
    }

}
