/*
 * Maps item kinds and game events to sound identifier strings. The Init methods write some of
 * these identifiers into a GameItem's sound fields: drag start and end, use, activate, select,
 * container open and close, and toggle. Each method touches only the fields it names, so several
 * can be applied to one item, and the last write to a shared field wins. The parameterless helpers
 * play one identifier at once through AudioManager.Instance, using Play for clicks, the jump and
 * the siren and Play2 for water and dropper sounds. Every Init method dereferences item, so a null
 * item throws NullReferenceException.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Static with no state of its own: every method either writes strings into the GameItem it is
/// given or forwards one identifier to the AudioManager singleton.
/// </summary>
public static class AudioHelper
{
    /// <summary>
    /// Audio to use with generic items that can be consumed (like an apple or carrot).
    /// </summary>
    public const string APPLE_BITE = "apple_bite";

    /// <summary>
    /// Audio to use with packaged items (like a bag of chips).
    /// </summary>
    public const string PLASTIC_UNWRAP = "unwrap";

    /// <summary>
    /// The string value, not the constant name, is what AudioManager.CanPlay checks against the
    /// AudioDirectory, so renaming a constant is harmless but editing its value changes which clip
    /// is looked up.
    /// </summary>
    public const string PILL_BOTTLE_OPEN = "pill_bottle_pop";

    public const string DRAG_PILL = "drag_pill";

    public const string WATER_BOTTLE_OPEN = "water_bottle_open";

    public const string INJECTOR_MOVE = "injector_move";

    public const string INJECTOR_MOVE2 = "injector_move2";

    public const string INJECTOR_SELECT = "injector_select";

    public const string SODA_OPEN = "soda_open";

    public const string SODA_MOVE1 = "can_move1";

    public const string SODA_MOVE2 = "can_move2";

    public const string MELEE_BLUNT_IMPACT = "blunt_impact";

    public const string CANNED_FOOD_OPEN = "food_can_open";

    public const string PUMP_ACTION = "pump_action";

    public const string SHOTGUN_FIRE = "shotgun_fire";

    public const string SOFT_AIRLOCK = "soft_airlock";

    public const string ZIPPER = "zipper";

    public const string ZIPPER3 = "zipper3";

    public const string INTERFACE_CLICK = "interface_click";

    public const string LIGHT_CLICK = "light_click";

    public const string CLICK_VINTAGE = "click_vintage";

    public const string NOTIF_NAV_READY = "NOTIF_NAV_READY";

    public const string PING_SONAR = "PING_SONAR";

    public const string PING_SONAR2 = "PING_SONAR2";

    public const string EFFECT_BOOK_DROP = "effect_book_drop";

    public const string EFFECT_BOOK_PICKUP = "effect_book_pickup";

    public const string EFFECT_LIGHT_SWITCH = "effect_light_switch";

    public const string EFFECT_PAPER_DROP = "effect_paper_drop";

    public const string EFFECT_PAPER_PICKUP = "effect_paper_pickup";

    public const string EFFECT_BUTTON1 = "effect_button1";

    public const string EFFECT_BUTTON2 = "effect_button2";

    public const string EFFECT_BUTTON3 = "effect_button3";

    public const string EFFECT_BUTTON4 = "effect_button4";

    /// <summary>
    /// POUR_WATER and POUR_WATER2 hold different strings; the pour and dropper-drop helpers below
    /// play POUR_WATER2.
    /// </summary>
    public const string POUR_WATER = "POUR_WATER";

    public const string POUR_WATER2 = "pour_water2";

    public const string DUMP_WATER = "dump_water";

    public const string USE_FAUCET = "use_faucet";

    public const string USE_WATER_FILTER = "use_water_filter";

    public const string USE_BANDAGE = "use_bandage";

    public const string ALARM_SIREN = "alarm_siren";

    public const string OPEN_DOSSIER = "open_dossier";
    public const string CLOSE_DOSSIER = "close_dossier";

    public const string EAT = "eat";
    public const string DRINK = "drink";

    public const string SWALLOW_PILL = "swallow_pill";

    public const string INJECTOR_USE = "injector_use";

    public const string OPEN_CASE_PLASTIC = "OPEN_CASE_PLASTIC";
    public const string OPEN_CASE_PLASTIC1 = "OPEN_CASE_PLASTIC1";
    public const string CLOSE_CASE_PLASTIC1 = "CLOSE_CASE_PLASTIC1";

    public const string SHUTTLE_JUMP = "shuttle_jump";
    public const string SHIP_DOCK = "SHIP_DOCK";
    public const string SHIP_UNDOCK = "SHIP_UNDOCK";
    public const string MINING_DRILL = "MINING_DRILL";
    public const string WELD = "WELD";

    public const string ARMOUR_DRAG = "armour_drag";
    public const string ARMOUR_DRAG2 = "armour_drag2";

    public const string FOOD_DRAG = "food_drag";
    public const string FOOD_DRAG2 = "food_drag2";

    public const string MP9_FIRE = "mp9_fire";
    public const string MP9_SELECT = "mp9_select";
    public const string UMP_FIRE = "ump_fire";

    public const string PISTOL_FIRE = "pistol_fire";
    public const string PISTOL_SELECT = "pistol_select";

    public const string PISTOL_MOVE1 = "pistol_move1";
    public const string PISTOL_MOVE2 = "pistol_move2";

    public const string CLOTH_MOVE1 = "cloth_move1";
    public const string CLOTH_MOVE2 = "cloth_move2";
    public const string BANDAGE_USE = "bandage_use";

    public const string GRENADE_EXPLOSION = "grenade_explosion";
    public const string GRENADE_PIN = "grenade_pin";
    /// <summary>
    /// GRENADE_MOVE1 and GRENADE_MOVE2 hold the same strings as SODA_MOVE1 and SODA_MOVE2, so
    /// grenades and cans resolve to the same clips.
    /// </summary>
    public const string GRENADE_MOVE1 = "can_move1";
    public const string GRENADE_MOVE2 = "can_move2";

    public const string KNIFE_STAB = "knife_stab";
    public const string KNIFE_SELECT = "knife_select";

    public const string POUCH_OPEN = "pouch_open";
    public const string POUCH_CLOSE = "pouch_close";
    public const string POUCH_MOVE1 = "pouch_move1";
    public const string POUCH_MOVE2 = "pouch_move2";
    public const string BACKPACK_MOVE1 = "backpack_move1";
    public const string BACKPACK_MOVE2 = "backpack_move2";

    public const string MOD_PISTOL_RELOAD_LIGHT = "pistol_reload_light";
    public const string MOD_PISTOL_RELOAD = "pistol_reload";
    public const string MOD_SMG_RELOAD = "smg_reload";
    public const string MODDING1 = "modding1";
    public const string MODDING2 = "modding2";
    public const string MODDING_PLASTIC1 = "moddingPlastic1";
    public const string MODDING_PLASTIC2 = "moddingPlastic2";
    public const string MOD_COCKING2_1 = "cocking2-1";
    public const string MOD_COCKING2_2 = "cocking2-2";
    public const string COUNTDOWN = "countdown";

    public const string EXPLOSION_DEBRIS = "explosionDebris";
    public const string BLENDER = "blender";
    public const string GUNSHOT = "gunshot";
    public const string SCRATCH = "scratch";
    
    public const string CLOSE_DOOR = "close_door";

    public const string DEBRIS = "debris";
    public const string DEBRIS_IMPACT = "debris_impact";
    public const string DEBRIS_IMPACT2 = "debris_impact2";

    public const string PISTOL_BURST = "pistol_burst";

    public const string PERFUME_SPRAY = "perfume_spray";

    public const string TURBO = "turbo";

    /// <summary>
    /// Same value as SHOTGUN_FIRE, so either constant looks up the same clip; InitShotgun uses
    /// SHOTGUN_FIRE.
    /// </summary>
    public const string SHOTGUN_FIRE2 = "shotgun_fire";
    public const string SHOTGUN_PUMP = "shotgun_pump";
    public const string SHOTGUN_COCK = "shotgun_cock";

    public const string BODY_COLLAPSE = "body_collapse_floor";
    public const string RAT_PICKUP = "rat_pickup";
    public const string RAT_DROP = "rat_drop";
    public const string RAT_KILL = "rat_kill";
    public const string RAT_HAPPY = "rat_happy";

    /// <summary>
    /// From here on, each material has a DRAG/DROP pair that the matching Init method below writes
    /// to soundDragStart and soundDragEnd respectively.
    /// </summary>
    public const string BATTERY_DRAG = "battery_drag";
    public const string BATTERY_DROP = "battery_drop";
    public const string BATTERY_INSERT = "battery_insert";
    public const string BATTERY_REMOVED = "battery_removed";

    public const string BLADE_DRAG = "blade_drag";
    public const string BLADE_DROP = "blade_drop";

    public const string BOOK_DRAG = "book_drag";
    public const string BOOK_DROP = "book_drop";

    public const string CARTON_BOX_DRAG = "carton_box_drag";
    public const string CARTON_BOX_DROP = "carton_box_drop";

    public const string CARTON_CARD_DRAG = "carton_card_drag";
    public const string CARTON_CARD_DROP = "carton_card_drop";

    public const string GLASS_DRAG = "glass_drag";
    public const string GLASS_DROP = "glass_drop";

    public const string METAL_MACHINE_DRAG = "metal_machine_drag";
    public const string METAL_MACHINE_DROP = "metal_machine_drop";

    public const string MODULE_DRAG = "module_drag";
    public const string MODULE_DROP = "module_drop";
    public const string MODULE_INSERT = "module_insert";
    public const string MODULE_REMOVE = "module_remove";

    public const string PAPER_SHEET_DRAG = "paper_sheet_drag";
    public const string PAPER_SHEET_DROP = "paper_sheet_drop";

    public const string PLASTIC_CARD_DRAG = "plastic_card_drag";
    public const string PLASTIC_CARD_DROP = "plastic_card_drop";

    public const string PLASTIC_CONTAINER_DRAG = "plastic_container_drag";
    public const string PLASTIC_CONTAINER_DROP = "plastic_container_drop";

    public const string PLASTIC_VIAL_OPEN = "plastic_vial_open";
    public const string PLASTIC_VIAL_CLOSE = "plastic_vial_close";

    public const string SCANNER_DRAG = "scanner_drag";
    public const string SCANNER_DROP = "scanner_drop";
    public const string SCANNER_ACTIVATE = "scanner_activate";

    public const string SOLID_METAL_DRAG = "solid_metal_drag";
    public const string SOLID_METAL_DROP = "solid_metal_drop";

    public const string CASSETTE_DRAG = "cassette_drag";
    public const string CASSETTE_DROP = "cassette_drop";
    public const string CASSETTE_INSERT = "cassette_insert";
    public const string CASSETTE_REMOVE = "cassette_remove";

    public const string TINY_ITEM_DRAG = "tiny_item_drag";
    public const string TINY_ITEM_DROP = "tiny_item_drop";

    public const string TINY_METAL_DRAG = "tiny_metal_drag";
    public const string TINY_METAL_DROP = "tiny_metal_drop";

    public const string GLASS_VIAL_DRAG = "glass_vial_drag";
    public const string GLASS_VIAL_DROP = "glass_vial_drop";

    public const string SMALL_MACHINE_DRAG = "small_machine_drag";
    public const string SMALL_MACHINE_DROP = "small_machine_drop";

    public const string SMALL_MODULE_DRAG = "small_module_drag";
    public const string SMALL_MODULE_DROP = "small_module_drop";

    public const string LEAFY_DRAG = "leafy_drag";
    public const string LEAFY_DROP = "leafy_drop";

    public const string PRODUCE_DRAG = "produce_drag";
    public const string PRODUCE_DROP = "produce_drop";

    public const string SMALL_GUN_DRAG = "small_gun_drag";
    public const string SMALL_GUN_DROP = "small_gun_drop";

    public const string GUN_DRAG = "gun_drag";
    public const string GUN_DROP = "gun_drop";

    public const string HEAVY_GUN_DRAG = "heavy_gun_drag";
    public const string HEAVY_GUN_DROP = "heavy_gun_drop";

    public const string MEATY_DRAG = "meaty_drag";
    public const string MEATY_DROP = "meaty_drop";

    public const string GUN_MOD_DRAG = "gun_mod_drag";
    public const string GUN_MOD_DROP = "gun_mod_drop";

    public const string PLASTIC_MACHINERY_DRAG = "plastic_machinery_drag";
    public const string PLASTIC_MACHINERY_DROP = "plastic_machinery_drop";

    public const string SOFT_PLASTIC_ITEM_DRAG = "soft_plastic_item_drag";
    public const string SOFT_PLASTIC_ITEM_DROP = "soft_plastic_item_drop";

    public const string SCRAP_METAL_DRAG = "scrap_metal_drag";
    public const string SCRAP_METAL_DROP = "scrap_metal_drop";

    public const string WATER_FILTER_DRAG = "water_filter_drag";
    public const string WATER_FILTER_DROP = "water_filter_drop";

    public const string EMPTY_PLASTIC_BOTTLE_DRAG = "empty_plastic_bottle_drag";
    public const string EMPTY_PLASTIC_BOTTLE_DROP = "empty_plastic_bottle_drop";

    public const string FULL_PLASTIC_BOTTLE_DRAG = "full_plastic_bottle_drag";
    public const string FULL_PLASTIC_BOTTLE_DROP = "full_plastic_bottle_drop";

    public const string TEXTILE_DRAG = "textile_drag";
    public const string TEXTILE_DROP = "textile_drop";

    /// <summary>
    /// Open/close pairs go into soundContainerOpen and soundContainerClose; the _LIGHT machine pair
    /// is used for plastic machinery, the plain pair for metal and small machines.
    /// </summary>
    public const string TRASHCAN_OPEN = "trash_open";
    public const string TRASHCAN_CLOSE = "trash_close";

    public const string OPEN_MACHINE = "open_machine";
    public const string CLOSE_MACHINE = "close_machine";

    public const string OPEN_MACHINE_LIGHT = "open_machine_light";
    public const string CLOSE_MACHINE_LIGHT = "close_machine_light";

    /// <summary>
    /// Writes the same literal to both drag fields and leaves every other field as it was. Called
    /// after another Init method, it replaces that method's drag sounds. For example, InitPistol
    /// then SetToDefault keeps PISTOL_SELECT and PISTOL_FIRE, but both drag fields become
    /// move_item_default.
    /// </summary>
    public static void SetToDefault(GameItem item)
    {
        item.soundDragStart = "move_item_default";
        item.soundDragEnd = "move_item_default";
    }

    /// <summary>
    /// Pills use one clip for both drag events and one clip for both use and activate, so soundUse
    /// and soundActivate match after this call.
    /// </summary>
    public static void InitPillAudio(GameItem item)
    {
        item.soundDragStart = DRAG_PILL;
        item.soundDragEnd = DRAG_PILL;
        item.soundUse = SWALLOW_PILL;
        item.soundActivate = SWALLOW_PILL;
    }

    /// <summary>
    /// Drag start takes INJECTOR_MOVE2 and drag end takes INJECTOR_MOVE, the reverse of the numeric
    /// order; use and activate share INJECTOR_USE, which DropperDraw also plays.
    /// </summary>
    public static void InitInjectorAudio(GameItem item)
    {
        item.soundUse = INJECTOR_USE;
        item.soundActivate = INJECTOR_USE;
        item.soundDragStart = INJECTOR_MOVE2;
        item.soundDragEnd = INJECTOR_MOVE;
        item.soundSelect = INJECTOR_SELECT;
    }

    /// <summary>
    /// Sets only the container-open sound; the close and drag fields keep their previous values.
    /// </summary>
    public static void InitPillBottleAudio(GameItem item)
    {
        item.soundContainerOpen = PILL_BOTTLE_OPEN;
    }

    /// <summary>
    /// Opening and closing use two different zipper clips; the drag sounds come from the POUCH_MOVE
    /// constants, with MOVE2 on drag start and MOVE1 on drag end.
    /// </summary>
    public static void InitBackpack(GameItem item)
    {
        item.soundContainerOpen = ZIPPER3;
        item.soundDragEnd = POUCH_MOVE1;
        item.soundDragStart = POUCH_MOVE2;
        item.soundContainerClose = ZIPPER;
    }

    public static void InitCase(GameItem item)
    {
        item.soundContainerOpen = OPEN_CASE_PLASTIC1;
        item.soundContainerClose = CLOSE_CASE_PLASTIC1;
    }

    /// <summary>
    /// Takes its drag sounds from the BACKPACK_MOVE constants, in the same MOVE2-on-start and
    /// MOVE1-on-end order as InitBackpack.
    /// </summary>
    public static void InitPouch(GameItem item)
    {
        item.soundContainerOpen = POUCH_OPEN;
        item.soundDragEnd = BACKPACK_MOVE1;
        item.soundDragStart = BACKPACK_MOVE2;
        item.soundContainerClose = POUCH_CLOSE;
    }

    /// <summary>
    /// Sets the eat sound and then delegates to InitFoodAudio for the drag pair, so one call fills
    /// three fields; calling InitFoodAudio alone leaves soundUse untouched.
    /// </summary>
    public static void InitEdibleAudio(GameItem item)
    {
        item.soundUse = EAT;
        InitFoodAudio(item);
    }

    public static void InitFoodAudio(GameItem item)
    {
        item.soundDragEnd = FOOD_DRAG2;
        item.soundDragStart = FOOD_DRAG;
    }

    /// <summary>
    /// Only soundUse changes; unlike InitEdibleAudio, this adds no drag sounds, so those keep their
    /// previous values unless another Init call sets them.
    /// </summary>
    public static void InitDrinkableAudio(GameItem item)
    {
        item.soundUse = DRINK;
    }

    /// <summary>
    /// Unwrapping goes into soundActivate rather than soundUse, so this can be combined with
    /// InitEdibleAudio without overwriting the eat sound.
    /// </summary>
    public static void InitPackagedAudio(GameItem item)
    {
        item.soundActivate = PLASTIC_UNWRAP;
    }

    /// <summary>
    /// The opening clip is stored in soundSelect, not soundContainerOpen, so it does not collide
    /// with container sounds set by another call.
    /// </summary>
    public static void InitPlasticBottle(GameItem item)
    {
        item.soundSelect = WATER_BOTTLE_OPEN;
    }

    /// <summary>
    /// Same pattern as InitPlasticBottle: the can-opening clip is stored as the select sound.
    /// </summary>
    public static void InitCannedFood(GameItem item)
    {
        item.soundSelect = CANNED_FOOD_OPEN;
    }

    /// <summary>
    /// Init audio for 12 oz aluminum cans.
    /// </summary>
    /// <param name="item"></param>
    public static void InitAluminumCan(GameItem item)
    {
        // The opening sound goes in soundSelect like the other drink containers; the drag pair
        // holds the same two strings that InitGrenade writes.
        item.soundSelect = SODA_OPEN;
        item.soundDragStart = SODA_MOVE1;
        item.soundDragEnd = SODA_MOVE2;
    }

    /// <summary>
    /// Sets pickup and drop only; RAT_KILL and RAT_HAPPY are not written by this method.
    /// </summary>
    public static void InitRat(GameItem item)
    {
        item.soundDragStart = RAT_PICKUP;
        item.soundDragEnd = RAT_DROP;
    }

    public static void InitBluntWeapon(GameItem item)
    {
        item.soundUse = MELEE_BLUNT_IMPACT;
    }

    /// <summary>
    /// As in the firearm methods below, the readying clip goes in soundSelect and the hit goes in
    /// soundUse.
    /// </summary>
    public static void InitSharpWeapon(GameItem item)
    {
        item.soundUse = KNIFE_STAB;
        item.soundSelect = KNIFE_SELECT;
    }

    /// <summary>
    /// Uses PUMP_ACTION and SHOTGUN_FIRE; SHOTGUN_PUMP and SHOTGUN_COCK are not assigned by any
    /// method in this class.
    /// </summary>
    public static void InitShotgun(GameItem item)
    {
        item.soundSelect = PUMP_ACTION;
        item.soundUse = SHOTGUN_FIRE;
    }

    public static void InitSMG(GameItem item)
    {
        item.soundSelect = MP9_SELECT;
        item.soundUse = MP9_FIRE;
    }

    /// <summary>
    /// Shares MP9_SELECT with InitSMG and differs only in the fire clip, so changing MP9_SELECT
    /// affects both.
    /// </summary>
    public static void InitUMP(GameItem item)
    {
        item.soundSelect = MP9_SELECT;
        item.soundUse = UMP_FIRE;
    }

    /// <summary>
    /// The only firearm method that also sets drag sounds. InitSmallGun, InitGun and InitHeavyGun
    /// set drag sounds only, so calling one of them after InitPistol replaces the pistol's drag
    /// pair while keeping its select and fire clips.
    /// </summary>
    public static void InitPistol(GameItem item)
    {
        item.soundSelect = PISTOL_SELECT;
        item.soundUse = PISTOL_FIRE;
        item.soundDragStart = PISTOL_MOVE1;
        item.soundDragEnd = PISTOL_MOVE2;
    }

    /// <summary>
    /// Door activation plays the airlock clip; no other field changes.
    /// </summary>
    public static void InitDoor(GameItem item)
    {
        item.soundActivate = SOFT_AIRLOCK;
    }

    /// <summary>
    /// Plays on the main AudioSource, which holds one clip at a time, so a click cuts off whatever
    /// that source was playing; the bool from Play is discarded, and an unknown identifier only
    /// logs a warning.
    /// </summary>
    public static void UIAudioClicked()
    {
        AudioManager.Instance.Play(INTERFACE_CLICK);
    }

    public static void UIAudioVintageClicked()
    {
        AudioManager.Instance.Play(CLICK_VINTAGE);
    }

    public static void ShuttleJump()
    {
        AudioManager.Instance.Play(SHUTTLE_JUMP);
    }

    /// <summary>
    /// Uses the second source, so water sounds replace each other but leave main-source clicks and
    /// the siren playing; DropperDrop plays this same POUR_WATER2 clip.
    /// </summary>
    public static void PourWater()
    {
        AudioManager.Instance.Play2(POUR_WATER2);
    }

    public static void DumpWater()
    {
        AudioManager.Instance.Play2(DUMP_WATER);
    }

    /// <summary>
    /// Reuses the injector clip for drawing into a dropper.
    /// </summary>
    public static void DropperDraw()
    {
        AudioManager.Instance.Play2(INJECTOR_USE);
    }

    public static void DropperDrop()
    {
        AudioManager.Instance.Play2(POUR_WATER2);
    }

    public static void UseFaucet()
    {
        AudioManager.Instance.Play2(USE_FAUCET);
    }

    public static void UseWaterFilter()
    {
        AudioManager.Instance.Play2(USE_WATER_FILTER);
    }

    /// <summary>
    /// Shares the main source with the UI clicks, so a later click replaces the siren.
    /// </summary>
    public static void AlarmSiren()
    {
        AudioManager.Instance.Play(ALARM_SIREN);
    }

    /// <summary>
    /// Dossier open and close go into the container fields, just as the case and trashcan sounds
    /// do.
    /// </summary>
    public static void InitDossier(GameItem item)
    {
        item.soundContainerOpen = OPEN_DOSSIER;
        item.soundContainerClose = CLOSE_DOSSIER;
    }

    /// <summary>
    /// Drag start takes ARMOUR_DRAG2 and drag end takes ARMOUR_DRAG.
    /// </summary>
    public static void InitArmour(GameItem item)
    {
        item.soundDragStart = ARMOUR_DRAG2;
        item.soundDragEnd = ARMOUR_DRAG;
    }

    /// <summary>
    /// Writes USE_BANDAGE to soundUse; BANDAGE_USE is a separate constant with a different string,
    /// and this method does not use it.
    /// </summary>
    public static void InitBandage(GameItem item)
    {
        item.soundDragStart = CLOTH_MOVE1;
        item.soundDragEnd = CLOTH_MOVE2;
        item.soundUse = USE_BANDAGE;
    }

    /// <summary>
    /// The drag sounds are written as literals equal to GRENADE_MOVE1 and GRENADE_MOVE2, so editing
    /// those constants does not change what this method assigns.
    /// </summary>
    public static void InitGrenade(GameItem item)
    {
        item.soundUse = GRENADE_EXPLOSION;
        item.soundSelect = GRENADE_PIN;
        item.soundDragStart = "can_move1";
        item.soundDragEnd = "can_move2";
    }

    /// <summary>
    /// The only method in this class that sets soundToggle; it reuses the vintage click that
    /// UIAudioVintageClicked plays.
    /// </summary>
    public static void InitEquipment(GameItem item)
    {
        item.soundToggle = CLICK_VINTAGE;
    }

    public static void InitBattery(GameItem item)
    {
        item.soundDragStart = BATTERY_DRAG;
        item.soundDragEnd = BATTERY_DROP;
    }

    public static void InitBlade(GameItem item)
    {
        item.soundDragStart = BLADE_DRAG;
        item.soundDragEnd = BLADE_DROP;
    }

    public static void InitBook(GameItem item)
    {
        item.soundDragStart = BOOK_DRAG;
        item.soundDragEnd = BOOK_DROP;
    }

    public static void InitCartonBox(GameItem item)
    {
        item.soundDragStart = CARTON_BOX_DRAG;
        item.soundDragEnd = CARTON_BOX_DROP;
    }

    public static void InitCartonCard(GameItem item)
    {
        item.soundDragStart = CARTON_CARD_DRAG;
        item.soundDragEnd = CARTON_CARD_DROP;
    }

    public static void InitGlass(GameItem item)
    {
        item.soundDragStart = GLASS_DRAG;
        item.soundDragEnd = GLASS_DROP;
    }

    /// <summary>
    /// Metal and small machines get the same open and close clips and differ only in their drag
    /// sounds; InitPlasticMachinery uses the light open/close variants.
    /// </summary>
    public static void InitMetalMachine(GameItem item)
    {
        item.soundDragStart = METAL_MACHINE_DRAG;
        item.soundDragEnd = METAL_MACHINE_DROP;
        item.soundContainerOpen = OPEN_MACHINE;
        item.soundContainerClose = CLOSE_MACHINE;
    }

    public static void InitModule(GameItem item)
    {
        item.soundDragStart = MODULE_DRAG;
        item.soundDragEnd = MODULE_DROP;
    }

    public static void InitPaperSheet(GameItem item)
    {
        item.soundDragStart = PAPER_SHEET_DRAG;
        item.soundDragEnd = PAPER_SHEET_DROP;
    }

    public static void InitPlasticCard(GameItem item)
    {
        item.soundDragStart = PLASTIC_CARD_DRAG;
        item.soundDragEnd = PLASTIC_CARD_DROP;
    }

    public static void InitPlasticContainer(GameItem item)
    {
        item.soundDragStart = PLASTIC_CONTAINER_DRAG;
        item.soundDragEnd = PLASTIC_CONTAINER_DROP;
    }

    /// <summary>
    /// Sets only container sounds; the drag fields keep their previous values.
    /// </summary>
    public static void InitPlasticVial(GameItem item)
    {
        item.soundContainerOpen = PLASTIC_VIAL_OPEN;
        item.soundContainerClose = PLASTIC_VIAL_CLOSE;
    }

    /// <summary>
    /// Declared as an extension method, so it can be called as item.InitScanner() as well as
    /// AudioHelper.InitScanner(item). InitTinyItem, InitLeafy and InitProduce are the other
    /// extension methods here.
    /// </summary>
    public static void InitScanner(this GameItem item)
    {
        item.soundDragStart = SCANNER_DRAG;
        item.soundDragEnd = SCANNER_DROP;
        item.soundActivate = SCANNER_ACTIVATE;
    }

    public static void InitSolidMetal(GameItem item)
    {
        item.soundDragStart = SOLID_METAL_DRAG;
        item.soundDragEnd = SOLID_METAL_DROP;
    }

    /// <summary>
    /// Assigns drag sounds only; CASSETTE_INSERT and CASSETTE_REMOVE are not written to the item.
    /// </summary>
    public static void InitCassette(GameItem item)
    {
        item.soundDragStart = CASSETTE_DRAG;
        item.soundDragEnd = CASSETTE_DROP;
    }

    public static void InitTinyItem(this GameItem item)
    {
        item.soundDragStart = TINY_ITEM_DRAG;
        item.soundDragEnd = TINY_ITEM_DROP;
    }

    public static void InitTinyMetal(GameItem item)
    {
        item.soundDragStart = TINY_METAL_DRAG;
        item.soundDragEnd = TINY_METAL_DROP;
    }

    public static void InitGlassVial(GameItem item)
    {
        item.soundDragStart = GLASS_VIAL_DRAG;
        item.soundDragEnd = GLASS_VIAL_DROP;
    }

    public static void InitSmallMachine(GameItem item)
    {
        item.soundDragStart = SMALL_MACHINE_DRAG;
        item.soundDragEnd = SMALL_MACHINE_DROP;
        item.soundContainerOpen = OPEN_MACHINE;
        item.soundContainerClose = CLOSE_MACHINE;
    }

    public static void InitSmallModule(GameItem item)
    {
        item.soundDragStart = SMALL_MODULE_DRAG;
        item.soundDragEnd = SMALL_MODULE_DROP;
    }

    public static void InitLeafy(this GameItem item)
    {
        item.soundDragStart = LEAFY_DRAG;
        item.soundDragEnd = LEAFY_DROP;
    }

    public static void InitProduce(this GameItem item)
    {
        item.soundDragStart = PRODUCE_DRAG;
        item.soundDragEnd = PRODUCE_DROP;
    }

    public static void InitSmallGun(GameItem item)
    {
        item.soundDragStart = SMALL_GUN_DRAG;
        item.soundDragEnd = SMALL_GUN_DROP;
    }

    public static void InitGun(GameItem item)
    {
        item.soundDragStart = GUN_DRAG;
        item.soundDragEnd = GUN_DROP;
    }

    public static void InitHeavyGun(GameItem item)
    {
        item.soundDragStart = HEAVY_GUN_DRAG;
        item.soundDragEnd = HEAVY_GUN_DROP;
    }

    public static void InitMeaty(GameItem item)
    {
        item.soundDragStart = MEATY_DRAG;
        item.soundDragEnd = MEATY_DROP;
    }

    public static void InitGunMod(GameItem item)
    {
        item.soundDragStart = GUN_MOD_DRAG;
        item.soundDragEnd = GUN_MOD_DROP;
    }

    public static void InitPlasticMachinery(GameItem item)
    {
        item.soundDragStart = PLASTIC_MACHINERY_DRAG;
        item.soundDragEnd = PLASTIC_MACHINERY_DROP;
        item.soundContainerOpen = OPEN_MACHINE_LIGHT;
        item.soundContainerClose = CLOSE_MACHINE_LIGHT;
    }

    public static void InitSoftPlasticItem(GameItem item)
    {
        item.soundDragStart = SOFT_PLASTIC_ITEM_DRAG;
        item.soundDragEnd = SOFT_PLASTIC_ITEM_DROP;
    }

    public static void InitScrapMetal(GameItem item)
    {
        item.soundDragStart = SCRAP_METAL_DRAG;
        item.soundDragEnd = SCRAP_METAL_DROP;
    }

    public static void InitWaterFilter(GameItem item)
    {
        item.soundDragStart = WATER_FILTER_DRAG;
        item.soundDragEnd = WATER_FILTER_DROP;
    }

    public static void InitEmptyPlasticBottle(GameItem item)
    {
        item.soundDragStart = EMPTY_PLASTIC_BOTTLE_DRAG;
        item.soundDragEnd = EMPTY_PLASTIC_BOTTLE_DROP;
    }

    /// <summary>
    /// Empty and full bottles use different drag pairs, and nothing here switches between them, so
    /// an item keeps whichever pair was written last.
    /// </summary>
    public static void InitFullPlasticBottle(GameItem item)
    {
        item.soundDragStart = FULL_PLASTIC_BOTTLE_DRAG;
        item.soundDragEnd = FULL_PLASTIC_BOTTLE_DROP;
    }

    public static void InitTextile(GameItem item)
    {
        item.soundDragStart = TEXTILE_DRAG;
        item.soundDragEnd = TEXTILE_DROP;
    }

    /// <summary>
    /// Container-only, like InitCase and InitPlasticVial; the drag fields are left unchanged.
    /// </summary>
    public static void InitTrashcan(GameItem item)
    {
        item.soundContainerOpen = TRASHCAN_OPEN;
        item.soundContainerClose = TRASHCAN_CLOSE;
    }
}
