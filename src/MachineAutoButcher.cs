/*
 * Builds an item that culls creatures from the cage or RAS it sits in, or from the inventory
 * carrying it, and puts cuts, roe or whole carcasses into its own output tray. Every setting lives
 * as a tag on the item. Two pages of controls, built from the CagePage and TankPage specs, write
 * those tags when changed, and SyncPage pushes tag values back into the controls. Run reads the
 * tags on each call and, per species, chooses what to slaughter while keeping a quota of young
 * breeders; each choice goes to ProcessAnimal or ProcessFish. A static clipboard moves settings
 * between machines, and fitCheckItem briefly widens the tray filter during a fit test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class MachineAutoButcher
{
    /// <summary>
    /// Marks an item as an auto butcher; host slots, drop targets, ButcherIn and CreateTooltip all
    /// test for it.
    /// </summary>
    public const string AUTO_BUTCHER_TAG = "AUTO_BUTCHER_TAG";
    public const string IDENTIFIER = "auto_butcher";
    public const string ATLAS = "Items/items_tool2";
    public const string SPRITE = "gibber";

    public const int OUTPUT_WIDTH = 10;
    public const int OUTPUT_HEIGHT = 10;

    // Highest "only keep" value on either page; the ceiling of the keep female / keep male sliders.
    public const int KEEP_MAX = 10;

    // Shared harvest-mode menu order; the tag on each page stores that page's index.
    public const int HARVEST_OFF = 0;
    /// <summary>
    /// These indexes must follow the order of HARVEST_CAPTION_KEYS, because the radio list built
    /// from those keys reports a position and that position is stored as the mode. Carcasses mode
    /// takes only dead creatures, and sick ones on the cage page; weight and age modes also pick
    /// from the living.
    /// </summary>
    public const int HARVEST_CARCASSES = 1;
    public const int HARVEST_WEIGHT = 2;
    public const int HARVEST_AGE = 3;
    /// <summary>
    /// One caption per mode; the array length also bounds the index SyncPage accepts from a tag.
    /// </summary>
    private static readonly string[] HARVEST_CAPTION_KEYS = new string[]
    {
        "mech_auto_butcher_harvest_off",
        "mech_auto_butcher_harvest_carcasses",
        "mech_auto_butcher_harvest_weight",
        "mech_auto_butcher_harvest_age",
    };
    private static int HarvestModeCount { get => HARVEST_CAPTION_KEYS.Length; }
    /// <summary>
    /// True for weight and age (indexes 2 and 3), the modes that pick living creatures and use the
    /// keep quotas; off and carcasses give false.
    /// </summary>
    private static bool HarvestsLive(int harvest) { return harvest >= HARVEST_WEIGHT; }

    /// <summary>
    /// New machines and freshly built pages start with harvesting off, so nothing is killed until a
    /// mode is chosen.
    /// </summary>
    private const int HARVEST_DEFAULT = HARVEST_OFF;

    // Cage settings tags.
    public const string CAGE_HARVEST_INT = "AUTO_BUTCHER_CAGE_HARVEST_INT";
    public const string CAGE_WEIGHT_MIN_INT = "AUTO_BUTCHER_CAGE_WEIGHT_MIN_INT";
    public const string CAGE_WEIGHT_MAX_INT = "AUTO_BUTCHER_CAGE_WEIGHT_MAX_INT";
    public const string CAGE_AGE_MIN_INT = "AUTO_BUTCHER_CAGE_AGE_MIN_INT";
    public const string CAGE_AGE_MAX_INT = "AUTO_BUTCHER_CAGE_AGE_MAX_INT";
    public const string CAGE_KEEP_FEMALES_INT = "AUTO_BUTCHER_CAGE_KEEP_FEMALES_INT";
    public const string CAGE_KEEP_MALES_INT = "AUTO_BUTCHER_CAGE_KEEP_MALES_INT";
    public const string CAGE_SPARE_PREGNANT_BOOL = "AUTO_BUTCHER_CAGE_SPARE_PREGNANT_BOOL";
    public const string CAGE_COUNT_PROTECTED_BOOL = "AUTO_BUTCHER_CAGE_COUNT_PROTECTED_BOOL";
    public const string CAGE_CULL_SICK_BOOL = "AUTO_BUTCHER_CAGE_CULL_SICK_BOOL";
    public const string CAGE_CULL_PRION_BOOL = "AUTO_BUTCHER_CAGE_CULL_PRION_BOOL";

    // Tank settings tags.
    public const string TANK_HARVEST_INT = "AUTO_BUTCHER_TANK_HARVEST_INT";
    public const string TANK_WEIGHT_MIN_INT = "AUTO_BUTCHER_TANK_WEIGHT_MIN_INT";
    public const string TANK_WEIGHT_MAX_INT = "AUTO_BUTCHER_TANK_WEIGHT_MAX_INT";
    public const string TANK_AGE_MIN_INT = "AUTO_BUTCHER_TANK_AGE_MIN_INT";
    public const string TANK_AGE_MAX_INT = "AUTO_BUTCHER_TANK_AGE_MAX_INT";
    public const string TANK_KEEP_FEMALES_INT = "AUTO_BUTCHER_TANK_KEEP_FEMALES_INT";
    public const string TANK_KEEP_MALES_INT = "AUTO_BUTCHER_TANK_KEEP_MALES_INT";
    public const string TANK_SPARE_EGG_LAYERS_BOOL = "AUTO_BUTCHER_TANK_SPARE_EGG_LAYERS_BOOL";
    public const string TANK_COUNT_PROTECTED_BOOL = "AUTO_BUTCHER_TANK_COUNT_PROTECTED_BOOL";
    public const string TANK_FILLET_CARCASSES_BOOL = "AUTO_BUTCHER_TANK_FILLET_CARCASSES_BOOL";
    public const string TANK_CUTS_TO_DISPENSER_BOOL = "AUTO_BUTCHER_TANK_CUTS_TO_DISPENSER_BOOL";
    public const string TANK_COLLECT_ROE_BOOL = "AUTO_BUTCHER_TANK_COLLECT_ROE_BOOL";

    /// <summary>
    /// Written at the end of each Run that gets past its early returns, read by GetLastRunText, and
    /// left out of CopySettings.
    /// </summary>
    public const string LAST_COUNT_INT = "AUTO_BUTCHER_LAST_COUNT_INT";
    public const string LAST_ROE_INT = "AUTO_BUTCHER_LAST_ROE_INT"; // roe batches moved by the most recent run

    public const string DROP_TO_BUTCHER_BOOL = "AUTO_BUTCHER_DROP_TO_BUTCHER_BOOL"; // drag a creature onto a running Auto Butcher
    public const string KILL_STORE_ONLY_BOOL = "AUTO_BUTCHER_KILL_STORE_ONLY_BOOL"; // kill and store whole instead of butchering

    private const int SLIDER_WIDTH = 60;

    // The 'i' link beside the count-protected toggle, and the key of its hover text.
    private const string COUNT_PROTECTED_LINK_ID = "auto_butcher_count_protected";
    private const string COUNT_PROTECTED_INFO_KEY = "mech_auto_butcher_info_count_protected";

    private const int CONTROL_BUTTON_WIDTH = 72;

    // Index of the cuts-to-dispenser toggle on the tank page.
    private const int TANK_CUTS_TO_DISPENSER_INDEX = 2;

    // Room in a feed dispenser, in kcal.
    private const int DISPENSER_CAPACITY_KCAL = 40000;

    // One of the machine's two settings pages. The two are identical except for their target
    // (a cage's animals or a tank's fish) and their defaults.
    private class PageSpec
    {
        public string captionKey;
        /// <summary>
        /// Names of the tags holding this page's settings on the machine; the same names key the
        /// clipboard dictionaries.
        /// </summary>
        public string harvestTag;
        public string weightMinTag;
        public string weightMaxTag;
        public string ageMinTag;
        public string ageMaxTag;
        public string keepFemalesTag;
        public string keepMalesTag;
        public string countProtectedTag;
        /// <summary>
        /// Parallel arrays: entry i of each describes the same toggle, so they must keep the same
        /// length and order.
        /// </summary>
        public string[] toggleTags;
        public string[] toggleCaptionKeys;
        public bool[] toggleDefaults;
        /// <summary>
        /// Slider bounds and defaults. A max tag holding weightMax or ageMax means no upper limit
        /// (see ReadRange).
        /// </summary>
        public int weightMin;
        public int weightMax;
        public int weightStep;
        public int weightDefault;
        public int ageMin;
        public int ageMax;
        public int ageDefault;
        /// <summary>
        /// Initial keep quotas, shared by both pages because neither spec sets them.
        /// </summary>
        public int keepFemalesDefault = 2;
        public int keepMalesDefault = 1;
    }

    /// <summary>
    /// Cage weights and ages come from the animal's weight and age tags; a step of 50 snaps the
    /// weight slider between 100 and 1000.
    /// </summary>
    private static readonly PageSpec CagePage = new PageSpec
    {
        captionKey = "mech_auto_butcher_tab_cage",
        harvestTag = CAGE_HARVEST_INT,
        weightMinTag = CAGE_WEIGHT_MIN_INT,
        weightMaxTag = CAGE_WEIGHT_MAX_INT,
        ageMinTag = CAGE_AGE_MIN_INT,
        ageMaxTag = CAGE_AGE_MAX_INT,
        countProtectedTag = CAGE_COUNT_PROTECTED_BOOL,
        keepFemalesTag = CAGE_KEEP_FEMALES_INT,
        keepMalesTag = CAGE_KEEP_MALES_INT,
        toggleTags = new string[] { CAGE_SPARE_PREGNANT_BOOL, CAGE_CULL_SICK_BOOL, CAGE_CULL_PRION_BOOL },
        toggleCaptionKeys = new string[]
        {
            "mech_auto_butcher_toggle_spare_pregnant",
            "mech_auto_butcher_toggle_cull_sick",
            "mech_auto_butcher_toggle_cull_prion",
        },
        toggleDefaults = new bool[] { true, true, true },
        weightMin = 100,
        weightMax = 1000,
        weightStep = 50,
        weightDefault = 400,
        ageMin = 1,
        ageMax = 30,
        ageDefault = 10,
    };

    /// <summary>
    /// Tank weight is compared against AquacultureHelper.GetWeightGrams. Cuts-to-dispenser is third
    /// in toggleTags, which TANK_CUTS_TO_DISPENSER_INDEX relies on, and both it and roe collection
    /// start off.
    /// </summary>
    private static readonly PageSpec TankPage = new PageSpec
    {
        captionKey = "mech_auto_butcher_tab_tank",
        harvestTag = TANK_HARVEST_INT,
        weightMinTag = TANK_WEIGHT_MIN_INT,
        weightMaxTag = TANK_WEIGHT_MAX_INT,
        ageMinTag = TANK_AGE_MIN_INT,
        ageMaxTag = TANK_AGE_MAX_INT,
        countProtectedTag = TANK_COUNT_PROTECTED_BOOL,
        keepFemalesTag = TANK_KEEP_FEMALES_INT,
        keepMalesTag = TANK_KEEP_MALES_INT,
        toggleTags = new string[]
        {
            TANK_SPARE_EGG_LAYERS_BOOL, TANK_FILLET_CARCASSES_BOOL, TANK_CUTS_TO_DISPENSER_BOOL, TANK_COLLECT_ROE_BOOL,
        },
        toggleCaptionKeys = new string[]
        {
            "mech_auto_butcher_toggle_spare_egg_layers",
            "mech_auto_butcher_toggle_fillet_carcasses",
            "mech_auto_butcher_toggle_cuts_to_dispenser",
            "mech_auto_butcher_toggle_collect_roe",
        },
        toggleDefaults = new bool[] { true, true, false, false },
        weightMin = 100,
        weightMax = 5000,
        weightStep = 100,
        weightDefault = 600,
        ageMin = 1,
        ageMax = 100,
        ageDefault = 20,
    };

    // Display order and tab order are the same.
    private static readonly PageSpec[] Pages = new PageSpec[] { CagePage, TankPage };

    /// <summary>
    /// The live controls of one page plus a getter for the machine they edit; the getter may return
    /// null until CreateAutoButcher has assigned the item.
    /// </summary>
    private class PageControls
    {
        public PageSpec spec;
        public Func<GameItem> machine;
        public MachineryStack root;
        public MachineryRadioList harvest;
        public MachineryRangeSlider weight;
        public MachineryText weightValue;
        public MachineryRangeSlider age;
        public MachineryText ageValue;
        public MachineryText keepFemalesLabel;
        public MachineryText keepMalesLabel;
        public MachineryRadioButton countProtected;
        public MachineryText countProtectedInfo;
        public MachinerySlider keepFemales;
        public MachineryText keepFemalesValue;
        public MachinerySlider keepMales;
        public MachineryText keepMalesValue;
        public MachineryRadioButton[] toggles;
    }

    // A weight or age range; with no upper bound when its top sits at the slider's maximum.
    private readonly struct Range
    {
        public readonly int low;
        public readonly int high;
        public readonly bool uncapped;

        public Range(int low, int high, bool uncapped)
        {
            this.low = low;
            this.high = high;
            this.uncapped = uncapped;
        }

        /// <summary>
        /// Both bounds are inclusive. Example: low 400 and high 1000 on the cage page is uncapped,
        /// so a weight of 1200 passes; with high 800, 1200 fails while 400 and 800 pass.
        /// </summary>
        public bool Contains(float value)
        {
            return value >= low && (uncapped || value <= high);
        }
    }

    // --- Clipboard ---

    public static bool HasClipboard { get => clipboardInts != null; }

    /// <summary>
    /// Static, so one copy is shared by every auto butcher in the running game; null until the
    /// first CopySettings, which is what HasClipboard tests.
    /// </summary>
    private static Dictionary<string, int> clipboardInts;
    private static Dictionary<string, bool> clipboardBools;

    // The creature whose fit in the tray is being checked.
    private static GameItem fitCheckItem;

    // ---------------------------------------------------------------------

    public static GameItem CreateAutoButcher()
    {
        // Starts as null so the lambdas below capture the variable and see the item once it is
        // created further down.
        GameItem machine = null;

        // The tray's add filter is set later, after the machine exists, because it needs the
        // ownership check on machine.
        GameGridInventory outputGrid = new GameGridInventory(OUTPUT_WIDTH, OUTPUT_HEIGHT);
        outputGrid.slotPriorityFunc = (GameItem item, GameInventory inv, SlotMarker slotMarker) => 2;

        MachineryTabs tabs = new MachineryTabs();
        // Each page gets a getter rather than the item, since the item is only created after the
        // window that contains the pages.
        PageControls cageControls = BuildPage(CagePage, () => machine);
        tabs.AddTab(LocHelper.GetLocalizedMechanic(CagePage.captionKey), cageControls.root);
        PageControls tankControls = BuildPage(TankPage, () => machine);
        tabs.AddTab(LocHelper.GetLocalizedMechanic(TankPage.captionKey), tankControls.root);

        MachineryButton butcherNow = new MachineryButton(
            LocHelper.GetLocalizedMechanic("mech_auto_butcher_btn_butcher_now"), null, CONTROL_BUTTON_WIDTH)
            .SetFillWidth(false);
        MachineryButton copyButton = new MachineryButton(
            LocHelper.GetLocalizedMechanic("mech_auto_butcher_btn_copy"), null, CONTROL_BUTTON_WIDTH)
            .SetFillWidth(false);
        MachineryButton pasteButton = new MachineryButton(
            LocHelper.GetLocalizedMechanic("mech_auto_butcher_btn_paste"), null, CONTROL_BUTTON_WIDTH)
            .SetFillWidth(false);
        MachineryButton butcherContent = new MachineryButton(
            LocHelper.GetLocalizedMechanic("mech_auto_butcher_btn_butcher_content"), null, CONTROL_BUTTON_WIDTH)
            .SetFillWidth(false);

        // Tracks whether the paste button is visible, so RefreshPasteButton calls SetHidden only
        // when that changes.
        bool pasteShown = false;

        // Dropping a creature on the machine is on by default; kill + store keeps creatures
        // whole instead of butchering them.
        MachineryRadioButton dropToggle = new MachineryRadioButton(
            LocHelper.GetLocalizedMechanic("mech_auto_butcher_toggle_drop"), true, (on) =>
            {
                machine?.ModifyTag(DROP_TO_BUTCHER_BOOL, (state) => state.Enable().SetBool(on), false);
            });

        // Declared before assignment so SyncAll can use it. Its callback re-greys both pages
        // because kill + store disables the tank page's cuts-to-dispenser toggle.
        MachineryRadioButton storeToggle = null;
        storeToggle = new MachineryRadioButton(
            LocHelper.GetLocalizedMechanic("mech_auto_butcher_toggle_kill_store"), false, (on) =>
        {
            machine?.ModifyTag(KILL_STORE_ONLY_BOOL, (state) => state.Enable().SetBool(on), false);

            RefreshEnabled(cageControls);
            if (tankControls != null)
                RefreshEnabled(tankControls);
        });

        PixelWindow window = MachineHelper.CreateMachineryWindow(true,
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_auto_butcher_label_settings"), tabs, "settings", true),
            // The output drawer holds the cuts, the roe and, in kill + store mode, whole carcasses.
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_auto_butcher_label_output"),
                MachineryStack.Vertical(
                    new MachineryIntake(outputGrid, true, true),
                    butcherNow, butcherContent, copyButton, pasteButton, dropToggle, storeToggle), "output", true));

        machine = ItemDirectory.CreateEmptyItem(null)
            .SetContentWindow(window)
            .SetSpriteAndShape(ATLAS, SPRITE);

        machine.name = LocHelper.GetLocalizedItem("item_auto_butcher_name");
        machine.shortDescription = LocHelper.GetLocalizedItem("item_auto_butcher_desc");
        machine.flavorText = LocHelper.GetLocalizedItem("item_auto_butcher_flavor");
        machine.unitValue = 400;
        // Every other part of the file recognises the machine by this tag.
        machine.EnableTag(AUTO_BUTCHER_TAG, false);
        machine.SetGameItemType("MACHINE");

        // Writes every setting tag before SyncAll runs, so the controls read defined values.
        foreach (PageSpec page in Pages)
            InitSettings(machine, page);

        // Run results start at zero so the tooltip has a count before the first run.
        machine.ModifyTag(LAST_COUNT_INT, (state) => state.Enable().SetInt(0), false);
        machine.ModifyTag(LAST_ROE_INT, (state) => state.Enable().SetInt(0), false);
        machine.ModifyTag(DROP_TO_BUTCHER_BOOL, (state) => state.Enable().SetBool(true), false);
        machine.ModifyTag(KILL_STORE_ONLY_BOOL, (state) => state.Enable().SetBool(false), false);

        AudioHelper.InitMetalMachine(machine);

        // Only what the machine itself puts out may go into the tray.
        outputGrid.mayInventoryAddItemFunc =
            (item, inv) => GeneralHelper.IsItemOwned(machine, item) && IsTrayItem(item);

        // The button is created visible, so marking it shown here lets the first
        // RefreshPasteButton hide it when nothing has been copied yet.
        pasteShown = true;

        // A manual run plays the blender sound if anything was butchered; SyncAll then refreshes
        // the controls and the paste button.
        butcherNow.SetCallback(() =>
        {
            Run(machine, true);
            SyncAll();
        });

        // Works only on carcasses already in the tray; the sound plays only when at least one was
        // cut up.
        butcherContent.SetCallback(() =>
        {
            if (ButcherContent(machine))
                AudioManager.Instance.Play3("blender");
        });

        copyButton.SetCallback(() =>
        {
            CopySettings(machine);
            AudioManager.Instance.Play3("click_vintage");
            SyncAll();
        });

        // While the clipboard is empty, paste does nothing: no click sound and no sync.
        pasteButton.SetCallback(() =>
        {
            if (!PasteSettings(machine))
                return;

            AudioManager.Instance.Play3("click_vintage");
            SyncAll();
        });

        // After loading, the controls are rebuilt from the saved tags.
        machine.onLoaded += (item) => SyncAll();

        // A copy made on another machine shows the paste button here within a second.
        machine.onOneSecondItemFunc = (item, inv, slotMarker) => RefreshPasteButton();

        // Putting the machine into a slot switches the window to the page for its new host.
        machine.onSlotAddItemFunc += (item, inv, slotMarker) => ShowHostedTab();

        window.openCallback += () => ShowHostedTab();

        // Automatic runs happen at the end of each cycle with manual false, so they make no sound.
        machine.onCycleEndLateSlotItemFunc = (self, inv, slot) => Run(self, false);

        SyncAll();

        return machine;

        // Polled each second because the clipboard is static and another machine's copy button can
        // fill it.
        void RefreshPasteButton()
        {
            bool shown = HasClipboard;
            if (shown == pasteShown)
                return;

            pasteShown = shown;
            pasteButton.SetHidden(!shown);
        }

        // Sync with whatever the tags say.
        void SyncAll()
        {
            SyncPage(machine, cageControls);
            if (tankControls != null)
                SyncPage(machine, tankControls);
            dropToggle.SetOn(machine.GetTagReadonly(DROP_TO_BUTCHER_BOOL).GetBool(), false);
            storeToggle.SetOn(IsKillAndStoreOnly(machine), false);
            RefreshEnabled(cageControls);
            if (tankControls != null)
                RefreshEnabled(tankControls);
            RefreshPasteButton();
        }

        // Opens the page that matches the hosting cage or tank.
        void ShowHostedTab()
        {
            GameItem host = GetHost(machine);
            if (host == null)
                return;

            // A cage host opens tab 0. Any other host, which GetHost limits to a RAS, opens tab 1,
            // and Mathf.Min keeps that index within the tabs present.
            tabs.Select(host.IsTag("CAGE_TAG") ? 0 : Mathf.Min(1, tabs.count - 1), false);
        }
    }

    // --- Trays ---

    // Meat, dead carcasses, skin grafts and roe; the creature being fit-checked passes too.
    private static bool IsTrayItem(GameItem item)
    {
        // Lets FitsTray ask whether a creature that is still alive would fit before it is killed;
        // without this, a live animal would be refused below.
        if (item == fitCheckItem) return true;

        if (item.IsTag("MEAT_TYPE_TAG") || FoodItemHelper.IsMeatFood(item)) return true;

        // Animal items count only once dead, so a live animal cannot be dragged into the tray.
        if (item.IsTag("ANIMAL_ITEM_TAG")) return HusbandryHelper.IsAnimalDead(item);

        if (AquacultureHelper.IsCarcass(item)) return true;

        if (item.identifier == "tilapia_skin_graft") return true;
        if (item.IsTag("FISH_ROE_TAG")) return true;

        return false;
    }

    // --- Settings ---

    private static void InitSettings(GameItem machine, PageSpec spec)
    {
        // Each range starts at its default low and the slider maximum high, so it starts uncapped:
        // cage weight reads 400+ and cage age 10+.
        machine.ModifyTag(spec.harvestTag, (state) => state.Enable().SetInt(HARVEST_DEFAULT), false);
        machine.ModifyTag(spec.weightMinTag, (state) => state.Enable().SetInt(spec.weightDefault), false);
        machine.ModifyTag(spec.weightMaxTag, (state) => state.Enable().SetInt(spec.weightMax), false);
        machine.ModifyTag(spec.ageMinTag, (state) => state.Enable().SetInt(spec.ageDefault), false);
        machine.ModifyTag(spec.ageMaxTag, (state) => state.Enable().SetInt(spec.ageMax), false);
        machine.ModifyTag(spec.keepFemalesTag, (state) => state.Enable().SetInt(spec.keepFemalesDefault), false);
        machine.ModifyTag(spec.keepMalesTag, (state) => state.Enable().SetInt(spec.keepMalesDefault), false);
        machine.ModifyTag(spec.countProtectedTag, (state) => state.Enable().SetBool(true), false);

        // value is copied out of the array so the lambda doesn't capture the loop counter i.
        for (int i = 0; i < spec.toggleTags.Length; i++)
        {
            bool value = spec.toggleDefaults[i];
            machine.ModifyTag(spec.toggleTags[i], (state) => state.Enable().SetBool(value), false);
        }
    }

    private static PageControls BuildPage(PageSpec spec, Func<GameItem> machine)
    {
        PageControls page = new PageControls { spec = spec, machine = machine };

        // One localized caption per harvest mode, in index order.
        List<string> captions = HARVEST_CAPTION_KEYS.Select((key) => LocHelper.GetLocalizedMechanic(key)).ToList();
        page.harvest = new MachineryRadioList(captions, HARVEST_DEFAULT);

        // The caption starts in its 'X+' form, since the initial high equals the maximum.
        page.weightValue = new MachineryText(WeightCaption(spec.weightDefault, spec.weightMax, spec), 6, HorizontalAlignmentOptions.Left, false);
        page.weight = new MachineryRangeSlider(spec.weightDefault, spec.weightMax)
            .SetRange(spec.weightMin, spec.weightMax, spec.weightStep);

        page.ageValue = new MachineryText(AgeCaption(spec.ageDefault, spec.ageMax, spec), 6, HorizontalAlignmentOptions.Left, false);
        page.age = new MachineryRangeSlider(spec.ageDefault, spec.ageMax)
            .SetRange(spec.ageMin, spec.ageMax, 1f);

        page.keepFemalesLabel = new MachineryText(LocHelper.GetLocalizedMechanic("mech_auto_butcher_keep_females"), 6, HorizontalAlignmentOptions.Left, true).SetFillWidth(false);
        page.keepMalesLabel = new MachineryText(LocHelper.GetLocalizedMechanic("mech_auto_butcher_keep_males"), 6, HorizontalAlignmentOptions.Left, true).SetFillWidth(false);

        page.keepFemalesValue = new MachineryText(spec.keepFemalesDefault.ToString(), 6, HorizontalAlignmentOptions.Left, false).SetFillWidth(false);
        page.keepFemales = new MachinerySlider(spec.keepFemalesDefault, SLIDER_WIDTH).SetRange(0, KEEP_MAX, 1).SetFillWidth(false);

        page.keepMalesValue = new MachineryText(spec.keepMalesDefault.ToString(), 6, HorizontalAlignmentOptions.Left, false).SetFillWidth(false);
        page.keepMales = new MachinerySlider(spec.keepMalesDefault, SLIDER_WIDTH).SetRange(0, KEEP_MAX, 1).SetFillWidth(false);

        // Only the weight and age modes read this, so it is greyed in the others.
        page.countProtected = new MachineryRadioButton(
            LocHelper.GetLocalizedMechanic("mech_auto_butcher_toggle_count_protected"),
            true,
            value => machine()?.ModifyTag(spec.countProtectedTag, state => state.Enable().SetBool(value), false));

        // Hover text explaining the toggle beside it.
        page.countProtectedInfo = new MachineryText("", 6, HorizontalAlignmentOptions.Left, true).SetFillWidth(false).WithInfoLink(
            COUNT_PROTECTED_LINK_ID, () => LocHelper.GetLocalizedMechanic(COUNT_PROTECTED_INFO_KEY));

        // tag is copied per iteration, so each callback writes its own tag rather than one picked
        // by the loop counter.
        page.toggles = new MachineryRadioButton[spec.toggleTags.Length];
        for (int i = 0; i < spec.toggleTags.Length; i++)
        {
            string tag = spec.toggleTags[i];
            page.toggles[i] = new MachineryRadioButton(
                LocHelper.GetLocalizedMechanic(spec.toggleCaptionKeys[i]),
                spec.toggleDefaults[i],
                (value) => machine()?.ModifyTag(tag, (state) => state.Enable().SetBool(value), false));
        }

        // Changing the mode stores its index and re-greys the rows that mode does not use.
        page.harvest.group.onChanged = index =>
        {
            machine()?.ModifyTag(spec.harvestTag, (state) => state.Enable().SetInt(index), false);
            RefreshEnabled(page);
        };
        // Slider values are floats; they are rounded once, and the same ints go into both tags and
        // the caption.
        page.weight.onChanged = (lowValue, highValue) =>
        {
            int low = Mathf.RoundToInt(lowValue);
            int high = Mathf.RoundToInt(highValue);
            machine()?.ModifyTag(spec.weightMinTag, (state) => state.Enable().SetInt(low), false);
            machine()?.ModifyTag(spec.weightMaxTag, (state) => state.Enable().SetInt(high), false);
            page.weightValue.SetText(WeightCaption(low, high, spec));
        };
        page.age.onChanged = (lowValue, highValue) =>
        {
            int low = Mathf.RoundToInt(lowValue);
            int high = Mathf.RoundToInt(highValue);
            machine()?.ModifyTag(spec.ageMinTag, (state) => state.Enable().SetInt(low), false);
            machine()?.ModifyTag(spec.ageMaxTag, (state) => state.Enable().SetInt(high), false);
            page.ageValue.SetText(AgeCaption(low, high, spec));
        };
        page.keepFemales.onChanged = (value) =>
        {
            int count = Mathf.RoundToInt(value);
            machine()?.ModifyTag(spec.keepFemalesTag, (state) => state.Enable().SetInt(count), false);
            page.keepFemalesValue.SetText(count.ToString());
        };
        page.keepMales.onChanged = (value) =>
        {
            int count = Mathf.RoundToInt(value);
            machine()?.ModifyTag(spec.keepMalesTag, (state) => state.Enable().SetInt(count), false);
            page.keepMalesValue.SetText(count.ToString());
        };

        // Toggles are appended after the fixed rows in toggleTags order, the order
        // TANK_CUTS_TO_DISPENSER_INDEX refers to.
        MachineryStack stack = MachineryStack.Vertical(
            new MachineryText(LocHelper.GetLocalizedMechanic("mech_auto_butcher_label_harvest"), 6, HorizontalAlignmentOptions.Left, true),
            page.harvest,
            page.weightValue,
            page.weight,
            page.ageValue,
            page.age,
            new MachineryText(LocHelper.GetLocalizedMechanic("mech_auto_butcher_label_keep"), 6, HorizontalAlignmentOptions.Left, true),
            MachineryStack.Horizontal(page.countProtected, page.countProtectedInfo),
            MachineryStack.Horizontal(page.keepFemalesLabel, page.keepFemales, page.keepFemalesValue),
            MachineryStack.Horizontal(page.keepMalesLabel, page.keepMales, page.keepMalesValue));

        foreach (MachineryRadioButton toggle in page.toggles)
            stack.Add(toggle);

        stack.SetAlign(MachineryStack.Align.Start);
        page.root = stack;

        // Greys rows at once for the default mode (off), so the ranges, keep rows and
        // count-protected toggle start disabled.
        RefreshEnabled(page);

        return page;
    }

    private static void RefreshEnabled(PageControls page)
    {
        int harvest = page.harvest.selected;
        bool active = HarvestsLive(harvest);

        // Each range row only matters in its own mode; the keep rows only in the weight and age modes.
        SetRangeRowEnabled(page.weight, page.weightValue, harvest == HARVEST_WEIGHT);
        SetRangeRowEnabled(page.age, page.ageValue, harvest == HARVEST_AGE);
        SetRowEnabled(page.keepFemalesLabel, page.keepFemales, page.keepFemalesValue, active);
        SetRowEnabled(page.keepMalesLabel, page.keepMales, page.keepMalesValue, active);
        page.countProtected.SetDisabled(!active);

        // Reference comparison with the static spec; only the tank page has the cuts-to-dispenser
        // toggle that the index points at.
        if (page.spec == TankPage)
        {
            // The getter can return null while the window is being built; the toggle then stays
            // enabled.
            GameItem machine = page.machine?.Invoke();

            // Kill + store keeps fish whole, so no cuts go to the dispenser.
            bool killStore = machine != null && IsKillAndStoreOnly(machine);
            page.toggles[TANK_CUTS_TO_DISPENSER_INDEX].SetDisabled(killStore);
        }
    }

    // --- Range captions ---
    //
    // A range whose top sits at the slider's maximum has no upper bound and reads as 'X+'.

    private static string WeightCaption(int low, int high, PageSpec spec)
    {
        // Example: cage weight 400 to 1000 uses the min key and reads as 400+, while 400 to 950
        // uses the range key with both numbers.
        if (high < spec.weightMax)
            return LocHelper.GetLocalizedMechanic("mech_auto_butcher_weight_range", low, high);

        return LocHelper.GetLocalizedMechanic("mech_auto_butcher_weight_min", low);
    }

    private static string AgeCaption(int low, int high, PageSpec spec)
    {
        if (high < spec.ageMax)
            return LocHelper.GetLocalizedMechanic("mech_auto_butcher_age_range", low, high);

        return LocHelper.GetLocalizedMechanic("mech_auto_butcher_age_min", low);
    }

    private static void SetRangeRowEnabled(MachineryRangeSlider slider, MachineryText value, bool enabled)
    {
        slider.SetDisabled(!enabled);
        value.SetColor(enabled ? MachineryStyle.BODY_TEXT : MachineryStyle.BUTTON_TEXT_DISABLED);
    }

    /// <summary>
    /// label may be null; the slider and the value text must be present.
    /// </summary>
    private static void SetRowEnabled(MachineryText label, MachinerySlider slider, MachineryText value, bool enabled)
    {
        slider.SetDisabled(!enabled);

        Color color = enabled ? MachineryStyle.BODY_TEXT : MachineryStyle.BUTTON_TEXT_DISABLED;
        label?.SetColor(color);
        value.SetColor(color);
    }

    private static void SyncPage(GameItem machine, PageControls page)
    {
        PageSpec spec = page.spec;

        // Clamped, so a tag holding an index outside the four modes selects off or age instead of
        // a missing entry.
        int harvest = Mathf.Clamp(machine.GetTagReadonly(spec.harvestTag).GetInt(), 0, HarvestModeCount - 1);
        if (page.harvest.selected != harvest)
            page.harvest.Select(harvest, false);

        int weightLow = machine.GetTagReadonly(spec.weightMinTag).GetInt();
        int weightHigh = machine.GetTagReadonly(spec.weightMaxTag).GetInt();
        // The caption reads the values back from the slider rather than from the tags, so it
        // matches what the slider now holds.
        page.weight.SetInts(weightLow, weightHigh, false);
        page.weightValue.SetText(WeightCaption(page.weight.GetLowInt(), page.weight.GetHighInt(), spec));

        int ageLow = machine.GetTagReadonly(spec.ageMinTag).GetInt();
        int ageHigh = machine.GetTagReadonly(spec.ageMaxTag).GetInt();
        page.age.SetInts(ageLow, ageHigh, false);
        page.ageValue.SetText(AgeCaption(page.age.GetLowInt(), page.age.GetHighInt(), spec));

        int keepFemales = machine.GetTagReadonly(spec.keepFemalesTag).GetInt();
        page.keepFemales.SetInt(keepFemales, false);
        page.keepFemalesValue.SetText(keepFemales.ToString());

        int keepMales = machine.GetTagReadonly(spec.keepMalesTag).GetInt();
        page.keepMales.SetInt(keepMales, false);
        page.keepMalesValue.SetText(keepMales.ToString());

        for (int i = 0; i < spec.toggleTags.Length; i++)
            page.toggles[i].SetOn(machine.GetTagReadonly(spec.toggleTags[i]).GetBool(), false);

        page.countProtected.SetOn(machine.GetTagReadonly(spec.countProtectedTag).GetBool(), false);

        // Re-greys the rows, because the mode selected above may have changed.
        RefreshEnabled(page);
    }

    // --- Copy / paste ---

    public static void CopySettings(GameItem machine)
    {
        // New dictionaries each time, so a copy replaces the previous clipboard entirely.
        clipboardInts = new Dictionary<string, int>();
        clipboardBools = new Dictionary<string, bool>();

        // Every setting tag of both pages is copied, whichever page is visible.
        foreach (PageSpec page in Pages)
        {
            clipboardInts[page.harvestTag] = machine.GetTagReadonly(page.harvestTag).GetInt();
            clipboardInts[page.weightMinTag] = machine.GetTagReadonly(page.weightMinTag).GetInt();
            clipboardInts[page.weightMaxTag] = machine.GetTagReadonly(page.weightMaxTag).GetInt();
            clipboardInts[page.ageMinTag] = machine.GetTagReadonly(page.ageMinTag).GetInt();
            clipboardInts[page.ageMaxTag] = machine.GetTagReadonly(page.ageMaxTag).GetInt();
            clipboardInts[page.keepFemalesTag] = machine.GetTagReadonly(page.keepFemalesTag).GetInt();
            clipboardInts[page.keepMalesTag] = machine.GetTagReadonly(page.keepMalesTag).GetInt();

            foreach (string tag in page.toggleTags)
                clipboardBools[tag] = machine.GetTagReadonly(tag).GetBool();

            clipboardBools[page.countProtectedTag] = machine.GetTagReadonly(page.countProtectedTag).GetBool();
        }

        clipboardBools[DROP_TO_BUTCHER_BOOL] = machine.GetTagReadonly(DROP_TO_BUTCHER_BOOL).GetBool();
        clipboardBools[KILL_STORE_ONLY_BOOL] = machine.GetTagReadonly(KILL_STORE_ONLY_BOOL).GetBool();
        // LAST_COUNT_INT is a result of running, not a setting; don't copy it.
    }

    /// <summary>
    /// Writes every copied tag onto the target. Returns false only when nothing was ever copied;
    /// callers then skip the sound and the sync.
    /// </summary>
    public static bool PasteSettings(GameItem machine)
    {
        if (!HasClipboard) return false;

        foreach (KeyValuePair<string, int> pair in clipboardInts)
        {
            int value = pair.Value;
            machine.ModifyTag(pair.Key, (state) => state.Enable().SetInt(value), false);
        }

        foreach (KeyValuePair<string, bool> pair in clipboardBools)
        {
            bool value = pair.Value;
            machine.ModifyTag(pair.Key, (state) => state.Enable().SetBool(value), false);
        }

        return true;
    }

    // --- Hosting ---

    // The cage or RAS whose butcher slot holds this machine, or null.
    public static GameItem GetHost(GameItem machine)
    {
        // Only a machine whose parent inventory is exactly the host's butcher slot has a host; one
        // lying in a cage's grid or any other inventory gets null.
        GameInventory inv = machine?.parentInventory;
        GameItem host = inv?.GetParentItem();
        if (host == null) return null;

        if (host.IsTag("CAGE_TAG") && AnimalCage.GetButcherSlot(host) == inv)
            return host;

        if (host.IsTag("RAS_TAG") && MachineRAS.GetButcherSlot(host) == inv)
            return host;

        return null;
    }

    // The machine's output tray.
    public static GameGridInventory GetOutputGrid(GameItem machine)
    {
        return MachineHelper.GetBodyStorage(machine, 0) as GameGridInventory;
    }

    // --- Butcher slot ---

    private static GameItem ButcherIn(GameSlotInventory slot)
    {
        GameItem child = slot?.childItem;
        return child != null && child.IsTag(AUTO_BUTCHER_TAG) ? child : null;
    }

    public static void SetupHostSlot(GameItem host, GameSlotInventory butcherSlot, MachineryButton butcherButton)
    {
        // The host's slot accepts only auto butchers owned together with the host.
        butcherSlot.mayInventoryAddItemFunc = (item, inv) =>
            GeneralHelper.IsItemOwned(host, item) && item.IsTag(AUTO_BUTCHER_TAG);

        // The machine's own sprite, faded, marks the empty slot.
        butcherSlot.SetBackgroundFadeSprite(ATLAS, SPRITE, 0.5f, 0.5f);

        // The button only shows while a machine sits in the slot.
        void refresh() => butcherButton.SetHidden(ButcherIn(butcherSlot) == null);

        // The host's button runs the slotted machine as a manual run, so the blender sound plays
        // when something was butchered.
        butcherButton.SetCallback(() =>
        {
            GameItem child = ButcherIn(butcherSlot);
            if (child == null) return;

            Run(child, true);
        });

        butcherSlot.onSlotAddItemEndFunc = (item, inv, slotMarker) => refresh();
        butcherSlot.onSlotRemoveItemEndFunc = (item, inv, slotMarker) => refresh();
        host.onLoaded += (item) => refresh();

        refresh();
    }

    // --- Dropping a creature onto the running machine ---

    // Lets a creature be dropped onto a machine to have it butchered or stored.
    public static void InitDropOnButcher(GameItem creature)
    {
        // The may and can hooks decide whether the machine is offered and allowed as a target; can
        // also refuses a creature element that is already destroyed. The drop itself re-checks
        // ownership and the target before acting.
        creature.mayThisTargetItemFunc += (self, target) =>
            GeneralHelper.IsItemOwned(self, target) && IsDropTarget(target);

        creature.canThisTargetItemFunc += (self, target) =>
            GeneralHelper.IsItemOwned(self, target) && IsDropTarget(target) &&
            (!(self is GameItemElement element) || !element.IsDestroyed());

        creature.onThisTargetItemFunc += (self, target) =>
        {
            if (GeneralHelper.IsItemOwned(self, target) && IsDropTarget(target))
                ButcherDropped(target, self);
        };
    }

    // Only a machine with dropping switched on takes a creature.
    private static bool IsDropTarget(GameItem target)
    {
        return target != null && target.IsTag(AUTO_BUTCHER_TAG) &&
            target.GetTagReadonly(DROP_TO_BUTCHER_BOOL).GetBool();
    }

    public static bool IsKillAndStoreOnly(GameItem machine)
    {
        return machine.GetTagReadonly(KILL_STORE_ONLY_BOOL).GetBool();
    }

    // Marked or custom-named creatures are never butchered.
    public static bool IsProtected(GameItem creature)
    {
        return AnimalMarkHelper.IsMarked(creature) || GeneralHelper.HasCustomName(creature);
    }

    private static void ButcherDropped(GameItem machine, GameItem creature)
    {
        GameGridInventory tray = GetOutputGrid(machine);
        if (tray == null) return;

        bool isAnimal = creature.IsTag("ANIMAL_ITEM_TAG");
        // The kill sound is looked up before processing, because by then the creature is dead or
        // destroyed; only a live animal gets one.
        string killSound = isAnimal && !HusbandryHelper.IsAnimalDead(creature)
            ? HusbandryHelper.GetSpecies(creature)?.killSoundEffect
            : null;

        // A creature that is neither animal nor fish stays Skipped and nothing happens. A dropped
        // fish gets no dispenser, so all its pieces go to the tray.
        Outcome outcome = Outcome.Skipped;
        if (isAnimal)
            outcome = ProcessAnimal(machine, creature, tray);
        else if (AquacultureHelper.IsFish(creature))
            outcome = ProcessFish(machine, creature, tray, null);

        if (outcome == Outcome.Butchered)
        {
            if (killSound != null)
                AudioManager.Instance.Play2(killSound);
            AudioManager.Instance.Play3("blender");
            return;
        }

        // A skipped creature gives no notice; only a full tray is reported.
        if (outcome == Outcome.TrayFull)
            StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("mech_auto_butcher_notify_tray_full"), "default");
    }

    // --- Butchering ---

    private enum Outcome { Butchered, TrayFull, Skipped }

    // Butchers or fillets the unprotected carcasses lying in the tray.
    public static bool ButcherContent(GameItem machine)
    {
        GameGridInventory tray = GetOutputGrid(machine);
        if (tray == null) return false;

        bool any = false;
        // Loops over a copy, so any change the butcher calls make to the tray's contents doesn't
        // disturb the loop.
        foreach (GameItem item in tray.childItems.ToList())
        {
            // Protected carcasses are left whole, as are items that are neither dead animals nor
            // carcasses.
            if (IsProtected(item)) continue;

            if (item.IsTag("ANIMAL_ITEM_TAG") && HusbandryHelper.IsAnimalDead(item))
            {
                HusbandryHelper.OnButcher(item, null);
                any = true;
            }
            else if (AquacultureHelper.IsCarcass(item))
            {
                AquacultureHelper.OnFillet(item, null);
                any = true;
            }
        }

        return any;
    }

    /// <summary>
    /// The source of creatures depends on where the machine sits. count and roe are gathered across
    /// the passes and stored in the last-run tags.
    /// </summary>
    public static void Run(GameItem machine, bool manual)
    {
        GameGridInventory tray = GetOutputGrid(machine);
        if (tray == null) return;

        GameItem host = GetHost(machine);
        int count = 0;
        int roe = 0;

        if (host == null)
        {
            // Carried: work on whatever shares the machine's inventory.
            GameInventory inv = machine.parentInventory;
            // A carried machine that isn't owned, or whose inventory has no items, does nothing
            // and leaves the last-run tags unchanged.
            if (inv?.childItems == null || !GeneralHelper.IsItemOwned(machine)) return;

            List<GameItem> items = inv.childItems
                .Where((item) => item != machine && GeneralHelper.IsItemOwned(item)).ToList();
            // Both passes get the same list: RunCage uses only animal-tagged items, RunTank only
            // fish and roe, and there is no dispenser here.
            RunCage(machine, items, tray, ref count);
            RunTank(machine, items, null, tray, ref count, ref roe);
        }
        else if (host.IsTag("CAGE_TAG"))
        {
            GameGridInventory cage = AnimalCage.GetCageInventory(host);
            if (cage != null)
                RunCage(machine, cage.childItems, tray, ref count);
        }
        else if (host.IsTag("RAS_TAG"))
        {
            GameGridInventory tank = MachineRAS.GetTankGrid(host);
            if (tank != null)
                RunTank(machine, tank.childItems, GetRasDispenser(machine, host), tray, ref count, ref roe);
        }

        machine.ModifyTag(LAST_COUNT_INT, (state) => state.Enable().SetInt(count), false);
        machine.ModifyTag(LAST_ROE_INT, (state) => state.Enable().SetInt(roe), false);

        // Roe alone plays no sound; only butchered or stored creatures do.
        if (manual && count > 0)
            AudioManager.Instance.Play3("blender");
    }

    private static void RunCage(GameItem machine, IEnumerable<GameItem> items, GameGridInventory tray, ref int count)
    {
        // Every cage setting is read from its tag up front.
        int harvest = machine.GetTagReadonly(CAGE_HARVEST_INT).GetInt();
        Range weight = ReadRange(machine, CagePage, true);
        Range age = ReadRange(machine, CagePage, false);
        int keepFemales = machine.GetTagReadonly(CAGE_KEEP_FEMALES_INT).GetInt();
        int keepMales = machine.GetTagReadonly(CAGE_KEEP_MALES_INT).GetInt();
        bool sparePregnant = machine.GetTagReadonly(CAGE_SPARE_PREGNANT_BOOL).GetBool();
        bool countProtected = machine.GetTagReadonly(CAGE_COUNT_PROTECTED_BOOL).GetBool();
        bool cullSick = machine.GetTagReadonly(CAGE_CULL_SICK_BOOL).GetBool();
        bool cullPrion = machine.GetTagReadonly(CAGE_CULL_PRION_BOOL).GetBool();

        // Off returns before anything else, so dead and sick animals are left alone too.
        if (harvest == HARVEST_OFF) return;

        List<GameItem> animals = items.Where((a) => a.IsTag("ANIMAL_ITEM_TAG")).ToList();
        // In the carcasses, weight and age modes, dead animals are always slaughtered unless
        // protected.
        List<GameItem> slaughter = animals.Where((a) => HusbandryHelper.IsAnimalDead(a) && !IsProtected(a)).ToList();
        List<GameItem> alive = animals.Where((a) => !HusbandryHelper.IsAnimalDead(a)).ToList();

        foreach (GameItem animal in alive.ToList())
        {
            // && binds tighter than ||, so this is (cullSick and diseased) or (cullPrion and
            // prion). Culled sick animals leave alive, so they are neither candidates nor keepers
            // below.
            bool sick = cullSick && animal.IsTag("ANIMAL_DISEASED_TAG") || cullPrion && animal.IsTag("ANIMAL_PRION_TAG");
            if (sick && !IsProtected(animal))
            {
                slaughter.Add(animal);
                alive.Remove(animal);
            }
        }

        if (HarvestsLive(harvest))
        {
            // Quotas apply per species, grouped by the species tag string.
            foreach (IGrouping<string, GameItem> species in alive.GroupBy((a) => a.GetTagReadonly("ANIMAL_SPECIES_TAG").GetString()))
            {
                // Living animals outside the chosen range are never candidates and are left
                // untouched; only candidates can be slaughtered.
                List<GameItem> candidates = species.Where((a) => IsCageCandidate(a, harvest, weight, age)).ToList();
                Func<GameItem, string> sex = (a) => a.GetTagReadonly("ANIMAL_SEXE_TAG").GetString();

                // Example: keep females 2, with one protected female outside the range and
                // count-protected on, passes a quota of 1. If more protected creatures exist than
                // the setting allows, the quota goes negative and no extra breeders are kept.
                CountProtectedOutside(species, candidates, sex, countProtected, out int protectedFemales, out int protectedMales);

                // Candidates that PickKeepers does not keep are slaughtered. Neutered animals
                // can't fill a quota slot, so they are culled unless protected or spared as
                // pregnant.
                HashSet<GameItem> kept = PickKeepers(
                    candidates,
                    keepFemales - protectedFemales,
                    keepMales - protectedMales,
                    sex,
                    (a) => a.GetTagReadonly("ANIMAL_AGE_TAG").GetInt(),
                    (a) => !a.IsTag("ANIMAL_NEUTERED_TAG"),
                    (a) => IsProtected(a) || sparePregnant && a.IsTag("ANIMAL_PREGNANT_TAG"),
                    (a) => countProtected || !IsProtected(a));

                slaughter.AddRange(candidates.Where((a) => !kept.Contains(a)));
            }
        }

        // count rises only on Butchered, which also covers a whole animal stored in kill + store
        // mode.
        foreach (GameItem animal in slaughter)
        {
            if (ProcessAnimal(machine, animal, tray) == Outcome.Butchered)
                count++;
        }
    }

    private static bool IsCageCandidate(GameItem animal, int harvest, Range weight, Range age)
    {
        // Only the weight and age modes reach this switch; any other value is never a candidate.
        switch (harvest)
        {
            case HARVEST_WEIGHT:
                return weight.Contains(animal.GetTagReadonly("ANIMAL_WEIGHT_TAG").GetFloat());
            case HARVEST_AGE:
                return age.Contains(animal.GetTagReadonly("ANIMAL_AGE_TAG").GetInt());
            default:
                return false;
        }
    }

    /// <summary>
    /// Example: tank age tags 5 and 100 give an uncapped range, because 100 is the tank's ageMax; 5
    /// and 60 give a range capped at 60.
    /// </summary>
    private static Range ReadRange(GameItem machine, PageSpec spec, bool forWeight)
    {
        int low = machine.GetTagReadonly(forWeight ? spec.weightMinTag : spec.ageMinTag).GetInt();
        int high = machine.GetTagReadonly(forWeight ? spec.weightMaxTag : spec.ageMaxTag).GetInt();
        int max = forWeight ? spec.weightMax : spec.ageMax;
        return new Range(low, high, high >= max);
    }

    // Protected creatures of the species that are not candidates still fill the keep quota.
    private static void CountProtectedOutside(IEnumerable<GameItem> species, List<GameItem> candidates,
        Func<GameItem, string> sex, bool countProtected, out int females, out int males)
    {
        // Both counts are zero when count-protected is off. Only protected creatures outside the
        // candidates are counted, because candidates go through PickKeepers; sexes other than
        // FEMALE and MALE are not counted.
        females = 0;
        males = 0;
        if (!countProtected) return;

        foreach (GameItem creature in species)
        {
            if (candidates.Contains(creature) || !IsProtected(creature)) continue;

            if (sex(creature) == "FEMALE")
                females++;
            else if (sex(creature) == "MALE")
                males++;
        }
    }

    // The protected candidates, plus the youngest breeders of each sex up to the keep counts.
    private static HashSet<GameItem> PickKeepers(List<GameItem> candidates, int keepFemales, int keepMales,
        Func<GameItem, string> sex, Func<GameItem, int> age, Func<GameItem, bool> canBreed,
        Func<GameItem, bool> protectedOne, Func<GameItem, bool> countsTowardQuota)
    {
        // Every protected candidate is kept first, whatever the quota. Callers count any
        // unprotected spare, such as a pregnant animal or egg layer, toward the quota, and
        // protected ones only when count-protected is on.
        HashSet<GameItem> kept = new HashSet<GameItem>(candidates.Where(protectedOne));

        int females = kept.Count((a) => sex(a) == "FEMALE" && countsTowardQuota(a));
        // Youngest first, by the age function. Example: quota 2 with one counted protected female
        // already kept adds only the youngest breeding female.
        foreach (GameItem female in candidates
            .Where((a) => sex(a) == "FEMALE" && canBreed(a) && !kept.Contains(a))
            .OrderBy(age))
        {
            if (females >= keepFemales) break;
            kept.Add(female);
            females++;
        }

        int males = kept.Count((a) => sex(a) == "MALE" && countsTowardQuota(a));
        foreach (GameItem male in candidates
            .Where((a) => sex(a) == "MALE" && canBreed(a) && !kept.Contains(a))
            .OrderBy(age))
        {
            if (males >= keepMales) break;
            kept.Add(male);
            males++;
        }

        return kept;
    }

    private static Outcome ProcessAnimal(GameItem machine, GameItem animal, GameGridInventory tray)
    {
        if (!IsKillAndStoreOnly(machine))
            return TryButcherAnimal(animal, tray);

        return TryStoreAnimal(animal, tray);
    }

    private static Outcome TryStoreAnimal(GameItem animal, GameGridInventory tray)
    {
        // A creature element that is already destroyed is skipped.
        if (animal is GameItemElement element && element.IsDestroyed())
            return Outcome.Skipped;

        // Checked before killing, so a creature that would not fit stays alive and the run reports
        // a full tray.
        if (!FitsTray(tray, animal))
            return Outcome.TrayFull;

        // Killed first because, with fitCheckItem cleared again, the tray filter admits an animal
        // only once it is dead.
        if (!HusbandryHelper.IsAnimalDead(animal))
            HusbandryHelper.OnAnimalDead(animal, false);

        // If the whole carcass still can't go into the tray, it is butchered into cuts instead.
        if (GraphUtils.CanAccept(tray, animal) && GraphUtils.TryAcceptAll(tray, animal, -1) == 0)
            return Outcome.Butchered;

        return TryButcherAnimal(animal, tray);
    }

    private static bool FitsTray(GameGridInventory tray, GameItem creature)
    {
        // Set while CanAccept runs so the tray filter, through IsTrayItem, admits this creature
        // even though it is alive; finally clears it even if the check throws.
        fitCheckItem = creature;
        try
        {
            return GraphUtils.CanAccept(tray, creature);
        }
        finally
        {
            fitCheckItem = null;
        }
    }

    private static Outcome TryButcherAnimal(GameItem animal, GameGridInventory tray)
    {
        if (animal is GameItemElement element && element.IsDestroyed())
            return Outcome.Skipped;

        // A null list means there is nothing to cut, and the animal is left as it is.
        List<GameItem> cuts = HusbandryHelper.CreateButcherCuts(animal);
        if (cuts == null)
            return Outcome.Skipped;

        // Cuts are placed before the butcher is completed. If any piece fails, all pieces, placed
        // or not, are destroyed and the animal stays untouched.
        if (!PlaceAll(tray, cuts))
        {
            DiscardAll(cuts);
            return Outcome.TrayFull;
        }

        HusbandryHelper.CompleteButcher(animal);
        return Outcome.Butchered;
    }

    private static GameItem GetRasDispenser(GameItem machine, GameItem ras)
    {
        // Null unless the tank page's dispenser toggle is on and the RAS's dispenser slot holds a
        // feed dispenser; with null, every piece goes to the tray.
        if (!machine.GetTagReadonly(TANK_CUTS_TO_DISPENSER_BOOL).GetBool())
            return null;

        GameItem dispenser = MachineRAS.GetDispenserSlot(ras)?.childItem;
        if (dispenser == null || !dispenser.IsTag("FEED_DISPENSER_TAG"))
            return null;

        return dispenser;
    }

    private static void RunTank(GameItem machine, IEnumerable<GameItem> items, GameItem dispenser,
        GameGridInventory tray, ref int count, ref int roe)
    {
        // Turned into a list once, because the sequence is walked several times below.
        items = items.ToList();

        // Roe is gathered before the off check, so it moves even while harvesting is off. Only
        // unfertilised batches are taken, and the loop stops at the first batch the tray can't
        // take in full.
        if (machine.GetTagReadonly(TANK_COLLECT_ROE_BOOL).GetBool())
        {
            foreach (GameItem batch in items.Where((c) => c.IsTag("FISH_ROE_TAG") && !c.IsTag("FISH_FERTILIZED_TAG")).ToList())
            {
                if (!GraphUtils.CanAccept(tray, batch)) break;
                if (GraphUtils.TryAcceptAll(tray, batch, -1) > 0) break;
                roe++;
            }
        }

        int harvest = machine.GetTagReadonly(TANK_HARVEST_INT).GetInt();
        Range weight = ReadRange(machine, TankPage, true);
        Range age = ReadRange(machine, TankPage, false);
        int keepFemales = machine.GetTagReadonly(TANK_KEEP_FEMALES_INT).GetInt();
        int keepMales = machine.GetTagReadonly(TANK_KEEP_MALES_INT).GetInt();
        bool spareEggLayers = machine.GetTagReadonly(TANK_SPARE_EGG_LAYERS_BOOL).GetBool();
        bool countProtected = machine.GetTagReadonly(TANK_COUNT_PROTECTED_BOOL).GetBool();
        bool filletCarcasses = machine.GetTagReadonly(TANK_FILLET_CARCASSES_BOOL).GetBool();

        if (harvest == HARVEST_OFF) return;

        List<GameItem> fish = items.Where(AquacultureHelper.IsFish).ToList();
        // Dead fish are taken only with fillet carcasses on; otherwise carcasses mode selects
        // nothing from the tank.
        List<GameItem> slaughter = filletCarcasses
            ? fish.Where((f) => AquacultureHelper.IsDead(f) && !IsProtected(f)).ToList()
            : new List<GameItem>();

        if (HarvestsLive(harvest))
        {
            List<GameItem> alive = fish.Where((f) => !AquacultureHelper.IsDead(f)).ToList();
            foreach (IGrouping<string, GameItem> species in alive.GroupBy((f) => f.GetTagReadonly("FISH_SPECIES_TAG").GetString()))
            {
                List<GameItem> candidates = species.Where((f) => IsTankCandidate(f, harvest, weight, age)).ToList();
                Func<GameItem, string> sex = (f) => f.GetTagReadonly("FISH_SEX_TAG").GetString();

                CountProtectedOutside(species, candidates, sex, countProtected, out int protectedFemales, out int protectedMales);

                // Every fish counts as able to breed. With spare egg layers on, a fish with a
                // positive egg target is spared.
                HashSet<GameItem> kept = PickKeepers(
                    candidates,
                    keepFemales - protectedFemales,
                    keepMales - protectedMales,
                    sex,
                    (f) => f.GetTagReadonly("FISH_AGE_TAG").GetInt(),
                    (f) => true,
                    (f) => IsProtected(f) || spareEggLayers && AquacultureHelper.GetEggTargetGrams(f) > 0,
                    (f) => countProtected || !IsProtected(f));

                slaughter.AddRange(candidates.Where((f) => !kept.Contains(f)));
            }
        }

        foreach (GameItem f in slaughter)
        {
            if (ProcessFish(machine, f, tray, dispenser) == Outcome.Butchered)
                count++;
        }
    }

    private static bool IsTankCandidate(GameItem fish, int harvest, Range weight, Range age)
    {
        switch (harvest)
        {
            case HARVEST_WEIGHT:
                return weight.Contains(AquacultureHelper.GetWeightGrams(fish));
            case HARVEST_AGE:
                return age.Contains(fish.GetTagReadonly("FISH_AGE_TAG").GetInt());
            default:
                return false;
        }
    }

    private static Outcome ProcessFish(GameItem machine, GameItem fish, GameGridInventory tray, GameItem dispenser)
    {
        if (!IsKillAndStoreOnly(machine))
            return TryButcherFish(fish, tray, dispenser);

        return TryStoreFish(fish, tray);
    }

    private static Outcome TryStoreFish(GameItem fish, GameGridInventory tray)
    {
        if (fish is GameItemElement element && element.IsDestroyed())
            return Outcome.Skipped;

        if (!FitsTray(tray, fish))
            return Outcome.TrayFull;

        if (!AquacultureHelper.IsDead(fish))
            AquacultureHelper.OnFishDead(fish);

        if (GraphUtils.CanAccept(tray, fish) && GraphUtils.TryAcceptAll(tray, fish, -1) == 0)
            return Outcome.Butchered;

        // This fallback passes no dispenser, so every piece goes to the tray.
        return TryButcherFish(fish, tray, null);
    }

    // Fish meat goes to the dispenser while it has room; everything else goes to the tray.
    private static Outcome TryButcherFish(GameItem fish, GameGridInventory tray, GameItem dispenser)
    {
        if (fish is GameItemElement element && element.IsDestroyed())
            return Outcome.Skipped;

        List<GameItem> pieces = AquacultureHelper.CreateFilletPieces(fish);
        if (pieces == null)
            return Outcome.Skipped;

        List<GameItem> toDispenser = new List<GameItem>();
        List<GameItem> toTray = new List<GameItem>();
        // Example: a dispenser holding 38,500 kcal leaves 1,500 of room. Meat pieces of 800, 900
        // and 600 kcal: 800 goes to the dispenser (700 left), 900 goes to the tray, 600 goes to
        // the dispenser (100 left). With no dispenser, every piece goes to the tray.
        int room = dispenser == null ? 0 : DISPENSER_CAPACITY_KCAL - dispenser.GetTagReadonly("STORED_KCAL_TAG").GetInt();

        foreach (GameItem piece in pieces)
        {
            // Non-meat pieces get -1, so they fail the kcal >= 0 test and always go to the tray.
            int kcal = IsFishMeat(piece) ? piece.GetTagReadonly("CALORIE_VALUE_TAG").GetInt() : -1;
            if (dispenser != null && kcal >= 0 && kcal <= room)
            {
                toDispenser.Add(piece);
                room -= kcal;
            }
            else
            {
                toTray.Add(piece);
            }
        }

        // Only the tray pieces are placed before the fish is destroyed. On failure every piece,
        // including those meant for the dispenser, is discarded and the fish survives.
        if (!PlaceAll(tray, toTray))
        {
            DiscardAll(pieces);
            return Outcome.TrayFull;
        }

        fish.Destroy();

        // A piece the dispenser refuses is added to the tray instead.
        foreach (GameItem piece in toDispenser)
        {
            if (!MachineFeedDispenser.TryBlendItem(dispenser, piece))
                GraphUtils.EmporiumTryAdd(tray, piece);
        }

        return Outcome.Butchered;
    }

    private static bool IsFishMeat(GameItem piece)
    {
        if (!piece.IsTag("CALORIE_VALUE_TAG")) return false;

        // Caviar and sturgeon roe carry calories but are kept out of the dispenser.
        return piece.identifier != "caviar" && piece.identifier != "sturgeon_roe";
    }

    private static bool PlaceAll(GameGridInventory tray, List<GameItem> pieces)
    {
        // Stops at the first piece that fails and leaves earlier pieces placed; callers then call
        // DiscardAll. A piece with no parent inventory after being accepted counts as a failure.
        foreach (GameItem piece in pieces)
        {
            if (piece == null) continue;

            if (!GraphUtils.CanAccept(tray, piece))
                return false;

            if (GraphUtils.TryAcceptAll(tray, piece, -1) > 0 || piece.parentInventory == null)
                return false;
        }

        return true;
    }

    private static void DiscardAll(List<GameItem> pieces)
    {
        foreach (GameItem piece in pieces)
        {
            if (piece == null) continue;

            // Placed pieces are destroyed directly; unplaced ones go through DestroyIfUnplaced.
            if (piece.parentInventory != null)
                piece.Destroy();
            else
                GraphUtils.DestroyIfUnplaced(piece, null);
        }
    }

    // --- Description line ---

    private static string GetLastRunText(GameItem machine)
    {
        int count = machine.GetTagReadonly(LAST_COUNT_INT).GetInt();
        int roe = machine.GetTagReadonly(LAST_ROE_INT).GetInt();

        if (roe <= 0)
            return LocHelper.GetLocalizedMechanic("mech_auto_butcher_tooltip_last_run", count);

        // Roe is mentioned only when the run moved any.
        return LocHelper.GetLocalizedMechanic("mech_auto_butcher_tooltip_last_run_roe", count, roe);
    }

    /// <summary>
    /// Adds a blank line and the last-run summary, only to an auto butcher's tooltip; other items
    /// are left unchanged.
    /// </summary>
    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!item.IsTag(AUTO_BUTCHER_TAG)) return;

        builder.AddLine(" ", true);
        builder.AddLine(GetLastRunText(item), true, RenderHandler.ColorPalette.LightGreen);
    }
}
