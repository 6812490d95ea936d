/*
 * Builds the catalogue of gun attachment items. InitDirectory registers one factory lambda per
 * string key, and each Create method builds a GameItem from the items_mod atlas. Each one sets a
 * localized name, a price and two six-number stat lists through GunModHelper, and some also limit
 * which parent weapons accept the item. Attachments that change their look or footprint on a
 * weapon also get callbacks: a sprite callback that fills a list of ItemSpriteModifier entries,
 * and a shape callback that returns a GridShapeBuilder or null. Both callbacks branch on the
 * parent's id with IsID and keep their per-weapon positions in static helpers that hold no state.
 */
using System.Collections.Generic;
using UnityEngine;

public class GunModDirectory : ItemDirectory
{
    /// <summary>
    /// Parent ids passed to GunModHelper.AllowOnlyWeapon by CreatePistolSwitch only. The same four
    /// ids head the pistol branches in the sprite and shape helpers below. A weapon id added here
    /// draws nothing from a helper that has no branch for it.
    /// </summary>
    readonly string[] ALLOW_GUN_PISTOL = { "printed_gun", "handmade_pistol", "heavy_handmade_pistol", "glock_receiver" };
    /// <summary>
    /// Used only by CreateBarrel; its single id is also the only branch in SetBarrelShape and
    /// SetBarrelMod.
    /// </summary>
    readonly string[] ALLOW_GUN_BARREL = { "smg" };
    /// <summary>
    /// Shared by CreateBipod and CreateGL, whose inline callbacks also test for this one id alone.
    /// </summary>
    readonly string[] ALLOW_GUN_UNDERBARREL = { "smg" };
    /// <summary>
    /// Used only by CreateGrip; SetGripShape and SetGripMod have branches for exactly these two ids
    /// and return null or nothing for any other.
    /// </summary>
    readonly string[] ALLOW_GUN_GRIP = { "smg", "shotgun" };
    /// <summary>
    /// Shared by Create10MMMag, Create10MMMagHigh and Create10MMMagExt. Their helpers branch on the
    /// same two ids, each with its own sprite position.
    /// </summary>
    readonly string[] ALLOW_GUN_10MM_PISTOL = { "heavy_handmade_pistol", "glock_receiver" };
    /// <summary>
    /// Shared by the three mag_10mm_smg creators, whose shape and sprite code also branches only on
    /// this id.
    /// </summary>
    readonly string[] ALLOW_GUN_SMG = { "smg" };
    /// <summary>
    /// Shared by the three mag_22 creators; their helpers branch on printed_gun and handmade_pistol
    /// only.
    /// </summary>
    readonly string[] ALLOW_GUN_22 = { "printed_gun", "handmade_pistol" };
    /// <summary>
    /// Shared by CreateStock and CreateShortStock; both of their shape and sprite helpers list
    /// these two ids, in the order shotgun then smg.
    /// </summary>
    readonly string[] ALLOW_GUN_STOCK = { "smg", "shotgun" };

    /// <summary>
    /// Registers 31 keys, each paired with a lambda that calls one Create method. An item is
    /// therefore built only when its lambda is invoked, and every invocation runs the whole Create
    /// method again and starts from a fresh Empty() item. Keys do not always follow method names:
    /// silencer2 maps to CreateSilencerAdv, gl to CreateGL, rds to CreateRDS. Search by key string
    /// when tracing where an item is made.
    /// </summary>
    protected override void InitDirectory()
    {
        Add("rds", () => CreateRDS());
        Add("rds_makeshift", () => CreateRDSMakeshift());
        Add("silencer", () => CreateSilencer());
        Add("silencer2", () => CreateSilencerAdv());
        Add("silencer_makeshift", () => CreateSilencerMakeshift());
        Add("barrel", () => CreateBarrel());
        Add("compensator", () => CreateCompensator());
        Add("mag_10mm", () => Create10MMMag());
        Add("mag_10mm_high", () => Create10MMMagHigh());
        Add("mag_10mm_ext", () => Create10MMMagExt());
        Add("mag_22", () => Create22Mag());
        Add("mag_22_high", () => Create22MagHigh());
        Add("mag_22_ext", () => Create22MagExt());
        Add("mag_10mm_smg", () => Create10MMMagSMG());
        Add("mag_10mm_smg_high", () => Create10MMMagSMGHigh());
        Add("mag_10mm_smg_box", () => Create10MMMagSMGBox());
        Add("laser", () => CreateLaser());
        Add("laser2", () => CreateLaser2());
        Add("laser_toy", () => CreateLaserToy());
        Add("bipod", () => CreateBipod());
        Add("gl", () => CreateGL());
        Add("grip", () => CreateGrip());
        Add("stock", () => CreateStock());
        Add("short_stock", () => CreateShortStock());
        Add("internal_springs", () => CreateInternalSprings());
        Add("internal_springs_improved", () => CreateInternalSpringsImproved());
        Add("trigger_group", () => CreateTriggerGroup());
        Add("match_barrel", () => CreateMatchBarrel());
        Add("pistol_switch", () => CreatePistolSwitch());
        Add("ammo_display", () => CreateAmmoDisplay());
        Add("grip_gel", () => CreateGripGel());
        // Runs after every Add, so both spring keys are registered before they are grouped. The
        // first argument is the group name, which here equals the first member key. The two member
        // strings must stay identical to the internal_springs and internal_springs_improved keys
        // added above.
        GunModHelper.RegisterExclusiveGroup("internal_springs", "internal_springs", "internal_springs_improved");
    }
    
    /// <summary>
    /// Shows the order every Create method here follows. It starts with Empty() and
    /// SetSpriteAndShape on the items_mod atlas, then sets name and unitValue, one GunModHelper
    /// slot initializer, then InitGunMod and InitGunModBaseStats. In every item in this file the
    /// two six-number lists have zeros in the same positions and the same sign in each nonzero one,
    /// and the base-stat value is always the smaller in size. Here that pairing is 25 with 10 in
    /// the third position.
    /// </summary>
    GameItem CreateInternalSprings()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "special_mod");
        item.name = LocHelper.GetLocalizedItem("item_internal_springs_name");
        item.unitValue = 40;
        item.shortDescription = LocHelper.GetLocalizedItem("item_internal_springs_desc");
        GunModHelper.InitGunModSpecial(item);
        GunModHelper.InitGunMod(item, 0, 0, 25, 0, 0, 0);
        GunModHelper.InitGunModBaseStats(item, 0, 0, 10, 0, 0, 0);
        return item;
    }

    /// <summary>
    /// Same slot and same single nonzero position as CreateInternalSprings, with roughly half its
    /// numbers (12 and 5 against 25 and 10) and a unitValue of 20 against 40. Its special_mod1
    /// sprite makes it the only InitGunModSpecial item not drawn with special_mod.
    /// </summary>
    GameItem CreateInternalSpringsImproved()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "special_mod1");
        item.name = LocHelper.GetLocalizedItem("item_internal_springs_improved_name");
        item.unitValue = 20;
        item.shortDescription = LocHelper.GetLocalizedItem("item_internal_springs_improved_desc");
        GunModHelper.InitGunModSpecial(item);
        GunModHelper.InitGunMod(item, 0, 0, 12, 0, 0, 0);
        GunModHelper.InitGunModBaseStats(item, 0, 0, 5, 0, 0, 0);
        return item;
    }

    /// <summary>
    /// Only the fifth stat position is set, 25 in InitGunMod and 8 in the base stats. No
    /// AllowOnlyWeapon call is made, and neither a sprite nor a shape callback is assigned. This is
    /// true of every InitGunModSpecial item except CreatePistolSwitch, which adds a weapon
    /// restriction.
    /// </summary>
    GameItem CreateTriggerGroup()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "special_mod");
        item.name = LocHelper.GetLocalizedItem("item_trigger_group_name");
        item.unitValue = 50;
        item.shortDescription = LocHelper.GetLocalizedItem("item_trigger_group_desc");
        GunModHelper.InitGunModSpecial(item);
        GunModHelper.InitGunMod(item, 0, 0, 0, 0, 25, 0);
        GunModHelper.InitGunModBaseStats(item, 0, 0, 0, 0, 8, 0);
        return item;
    }

    /// <summary>
    /// Only the sixth position is set, 35 and 10. It is initialized with InitGunModSpecial rather
    /// than InitGunModBarrel, so it does not share the slot setup of the silencer, barrel and
    /// compensator items below.
    /// </summary>
    GameItem CreateMatchBarrel()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "special_mod");
        item.name = LocHelper.GetLocalizedItem("item_match_barrel_name");
        item.unitValue = 75;
        item.shortDescription = LocHelper.GetLocalizedItem("item_match_barrel_desc");
        GunModHelper.InitGunModSpecial(item);
        GunModHelper.InitGunMod(item, 0, 0, 0, 0, 0, 35);
        GunModHelper.InitGunModBaseStats(item, 0, 0, 0, 0, 0, 10);
        return item;
    }

    /// <summary>
    /// The only InitGunModSpecial item passed to AllowOnlyWeapon, limited to the four
    /// ALLOW_GUN_PISTOL ids. It pairs +90 in the first position with -25 and -90 in the third and
    /// fourth. The base stats keep the same pattern at 25, -8 and -25.
    /// </summary>
    GameItem CreatePistolSwitch()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "special_mod");
        item.name = LocHelper.GetLocalizedItem("item_pistol_switch_name");
        item.unitValue = 40;
        item.shortDescription = LocHelper.GetLocalizedItem("item_pistol_switch_desc");
        GunModHelper.InitGunModSpecial(item);
        GunModHelper.InitGunMod(item, 90, 0, -25, -90, 0, 0);
        GunModHelper.InitGunModBaseStats(item, 25, 0, -8, -25, 0, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_PISTOL, item);
        return item;
    }

    /// <summary>
    /// Three positions are nonzero: 30, 15 and 15 in InitGunMod against 9, 5 and 5 in the base
    /// stats. The other six special items each set one or, for the pistol switch, three.
    /// </summary>
    GameItem CreateAmmoDisplay()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "special_mod");
        item.name = LocHelper.GetLocalizedItem("item_ammo_display_name");
        item.unitValue = 70;
        item.shortDescription = LocHelper.GetLocalizedItem("item_ammo_display_desc");
        GunModHelper.InitGunModSpecial(item);
        GunModHelper.InitGunMod(item, 0, 30, 15, 0, 15, 0);
        GunModHelper.InitGunModBaseStats(item, 0, 9, 5, 0, 5, 0);
        return item;
    }

    /// <summary>
    /// Like CreateTriggerGroup it touches only the fifth position, but with 30 and 9 instead of 25
    /// and 8, and a unitValue of 70 instead of 50.
    /// </summary>
    GameItem CreateGripGel()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "special_mod");
        item.name = LocHelper.GetLocalizedItem("item_grip_gel_name");
        item.unitValue = 70;
        item.shortDescription = LocHelper.GetLocalizedItem("item_grip_gel_desc");
        GunModHelper.InitGunModSpecial(item);
        GunModHelper.InitGunMod(item, 0, 0, 0, 0, 30, 0);
        GunModHelper.InitGunModBaseStats(item, 0, 0, 0, 0, 9, 0);
        return item;
    }

    /// <summary>
    /// Rail-slot item that assigns only a sprite callback; no parentItemShapeModifierForItemFunc is
    /// set, unlike the barrel-slot items. Its stats sit in the second and sixth positions, 20 and
    /// 25 against 5 and 10.
    /// </summary>
    GameItem CreateRDS()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "rds_item");
        item.name = LocHelper.GetLocalizedItem("item_rds_name");
        item.unitValue = 60;
        item.shortDescription = LocHelper.GetLocalizedItem("item_rds_desc");
        GunModHelper.InitGunModRail(item);
        GunModHelper.InitGunMod(item, 0, 20, 0, 0, 0, 25);
        GunModHelper.InitGunModBaseStats(item, 0, 5, 0, 0, 0, 10);
        // The callback receives the item, the inventory, three values discarded with _, and the
        // parent weapon; only parent is read. A new list is created on each call, so nothing
        // carries over between calls. A parent that SetRDSMod does not list returns an empty list,
        // not null.
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetRDSMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Appends an rds_view2 modifier for each listed id that IsID matches. The checks are separate
    /// if statements rather than else-if, so every true test adds its own entry. Positions are (16,
    /// 4) for printed_gun, heavy_handmade_pistol and glock_receiver, (16, 5) for handmade_pistol,
    /// and x 32 for smg (y 5) and shotgun (y 4).
    /// </summary>
    public static void SetRDSMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("printed_gun"))
        {
            // The trailing arguments 0, false, 0, false and new Color() repeat on every modifier
            // in this file except one; new Color() is Unity's default Color, with r, g, b and a
            // all zero.
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "rds_view2"),
                new Vector2(16, 4),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "rds_view2"),
                new Vector2(16, 5),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("heavy_handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "rds_view2"),
                new Vector2(16, 4),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("glock_receiver"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "rds_view2"),
                new Vector2(16, 4),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("smg"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "rds_view2"),
                new Vector2(32, 5),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("shotgun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "rds_view2"),
                new Vector2(32, 4),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Rail optic with a unitValue of 25 against 60 for CreateRDS. It has negative second and third
    /// values (-5, -15) and a sixth of 15 instead of 25. SetGameItemType tags it MAKESHIFT, as it
    /// does CreateSilencerMakeshift and CreateLaserToy.
    /// </summary>
    GameItem CreateRDSMakeshift()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "rds_makeshift_item");
        item.name = LocHelper.GetLocalizedItem("item_rds_makeshift_name");
        item.unitValue = 25;
        item.shortDescription = LocHelper.GetLocalizedItem("item_rds_makeshift_desc");
        GunModHelper.InitGunModRail(item);
        GunModHelper.InitGunMod(item, 0, -5, -15, 0, 0, 15);
        GunModHelper.InitGunModBaseStats(item, 0, -2, -5, 0, 0, 5);
        item.SetGameItemType("MAKESHIFT");
        // Same callback shape as in CreateRDS, but it routes to SetMakeshiftRDSMod, whose
        // positions differ.
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetMakeshiftRDSMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Draws rds_makeshift_view. Its positions cannot be copied from SetRDSMod: printed_gun is (17,
    /// 5), handmade_pistol (16, 7), heavy_handmade_pistol (16, 5), glock_receiver (20, 5), smg (32,
    /// 5) and shotgun (38, 5). An unlisted parent leaves the list untouched.
    /// </summary>
    public static void SetMakeshiftRDSMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("printed_gun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "rds_makeshift_view"),
                new Vector2(17, 5),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "rds_makeshift_view"),
                new Vector2(16, 7),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("heavy_handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "rds_makeshift_view"),
                new Vector2(16, 5),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("glock_receiver"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "rds_makeshift_view"),
                new Vector2(20, 5),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("smg"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "rds_makeshift_view"),
                new Vector2(32, 5),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("shotgun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "rds_makeshift_view"),
                new Vector2(38, 5),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Barrel-slot item passed true to InitGunModBarrel, as are the other two silencers; the barrel
    /// and compensator pass false. It is the first item in this file to assign both a shape
    /// callback and a sprite callback. Its stats are +25 second, +15 fourth and -5 fifth.
    /// </summary>
    GameItem CreateSilencer()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "silencer_item");
        item.name = LocHelper.GetLocalizedItem("item_silencer_name");
        item.unitValue = 55;
        item.shortDescription = LocHelper.GetLocalizedItem("item_silencer_desc");
        GunModHelper.InitGunModBarrel(item, true);
        GunModHelper.InitGunMod(item, 0, 25, 0, 15, -5, 0);
        GunModHelper.InitGunModBaseStats(item, 0, 8, 0, 5, -2, 0);
        // The item read inside the callback is the callback's own item parameter, so its
        // modifiedShape is taken at call time rather than from the item built above. For an
        // unlisted parent the callback returns null.
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            return SetSilencerModShape(parent, item);
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetSilencerMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Builds a GridShapeBuilder whose fill covers the item's current modifiedShape width and
    /// height with the value 1. It then calls SetTransform with a first argument of 4 for the four
    /// pistol ids and 7 for smg and shotgun; the other arguments are 0, false, 0 throughout.
    /// Example: a modifiedShape 2 wide and 1 high on the smg gives a 2 by 1 fill transformed by (7,
    /// 0). SetSilencerAdvShape, SetSilencerMakeshiftShape and SetCompensatorShape match it branch
    /// for branch.
    /// </summary>
    static GridShapeBuilder SetSilencerModShape(GameItem parent, GameItem item)
    {
        if (parent.IsID("printed_gun"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("handmade_pistol"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("heavy_handmade_pistol"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("glock_receiver"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("smg"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(7, 0, false, 0);
        }

        if (parent.IsID("shotgun"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(7, 0, false, 0);
        }

        // Any parent id not tested above ends here, and callers get no builder for it.
        return null;
    }

    /// <summary>
    /// Adds one silencer_view modifier per matching id. The pistols sit at x 60 to 63 with y from
    /// -1 to -4; smg and shotgun both use x 109, the same x every muzzle sprite in this file uses
    /// on those two weapons. Only the y differs there: -6 on the smg, -4 on the shotgun.
    /// </summary>
    static void SetSilencerMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("printed_gun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "silencer_view"),
                new Vector2(62, -3),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "silencer_view"),
                new Vector2(60, -1),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("heavy_handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "silencer_view"),
                new Vector2(62, -3),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("glock_receiver"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "silencer_view"),
                new Vector2(63, -4),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("smg"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "silencer_view"),
                new Vector2(109, -6),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("shotgun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "silencer_view"),
                new Vector2(109, -4),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Registered under the key silencer2. It raises CreateSilencer's second and fourth values from
    /// 25 and 15 to 40 and 25 and deepens the fifth from -5 to -10, at a unitValue of 90. Shape and
    /// sprite come from their own Adv helpers.
    /// </summary>
    GameItem CreateSilencerAdv()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "silencer2_item");
        item.name = LocHelper.GetLocalizedItem("item_silencer2_name");
        item.unitValue = 90;
        item.shortDescription = LocHelper.GetLocalizedItem("item_silencer2_desc");
        GunModHelper.InitGunModBarrel(item, true);
        GunModHelper.InitGunMod(item, 0, 40, 0, 25, -10, 0);
        GunModHelper.InitGunModBaseStats(item, 0, 12, 0, 8, -3, 0);
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            return SetSilencerAdvShape(parent, item);
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetSilencerAdvMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Gives the same builder as SetSilencerModShape for every id: first SetTransform argument 4 on
    /// the pistols, 7 on smg and shotgun, null for any other parent.
    /// </summary>
    public static GridShapeBuilder SetSilencerAdvShape(GameItem parent, GameItem item)
    {
        if (parent.IsID("printed_gun"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("handmade_pistol"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("heavy_handmade_pistol"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("glock_receiver"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("smg"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(7, 0, false, 0);
        }

        if (parent.IsID("shotgun"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(7, 0, false, 0);
        }

        return null;
    }

    /// <summary>
    /// Draws silencer2_view a pixel or two off from the plain silencer. The positions are
    /// printed_gun (62, -5), handmade_pistol (60, -2), heavy_handmade_pistol (61, -4),
    /// glock_receiver (62, -5), smg (109, -6) and shotgun (109, -5).
    /// </summary>
    public static void SetSilencerAdvMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("printed_gun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "silencer2_view"),
                new Vector2(62, -5),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "silencer2_view"),
                new Vector2(60, -2),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("heavy_handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "silencer2_view"),
                new Vector2(61, -4),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("glock_receiver"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "silencer2_view"),
                new Vector2(62, -5),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("smg"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "silencer2_view"),
                new Vector2(109, -6),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("shotgun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "silencer2_view"),
                new Vector2(109, -5),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Built from the bottle_item sprite, with a unitValue of 15. It has three negative stat
    /// positions (-50, -35, -30 in InitGunMod, -15, -10, -9 in the base stats) against one positive
    /// (+10 and +3 in the fourth). It is tagged MAKESHIFT after the stats are set.
    /// </summary>
    GameItem CreateSilencerMakeshift()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "bottle_item");
        item.name = LocHelper.GetLocalizedItem("item_silencer_makeshift_name");
        item.unitValue = 15;
        item.shortDescription = LocHelper.GetLocalizedItem("item_silencer_makeshift_desc");
        GunModHelper.InitGunModBarrel(item, true);
        GunModHelper.InitGunMod(item, 0, -50, -35, 10, -30, 0);
        GunModHelper.InitGunModBaseStats(item, 0, -15, -10, 3, -9, 0);
        item.SetGameItemType("MAKESHIFT");
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            return SetSilencerMakeshiftShape(parent, item);
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetSilencerMakeshiftMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Same branches and transforms as SetSilencerModShape, so all three silencers occupy the same
    /// relative spot on a given parent.
    /// </summary>
    public static GridShapeBuilder SetSilencerMakeshiftShape(GameItem parent, GameItem item)
    {
        if (parent.IsID("printed_gun"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("handmade_pistol"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("heavy_handmade_pistol"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("glock_receiver"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("smg"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(7, 0, false, 0);
        }

        if (parent.IsID("shotgun"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(7, 0, false, 0);
        }

        return null;
    }

    /// <summary>
    /// Draws bottle_view. The pistols use x 61 or 62 with y from -1 to -3, and smg and shotgun
    /// share (109, -3). No other silencer helper gives those two weapons identical positions.
    /// </summary>
    public static void SetSilencerMakeshiftMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("printed_gun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "bottle_view"),
                new Vector2(62, -2),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "bottle_view"),
                new Vector2(61, -1),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("heavy_handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "bottle_view"),
                new Vector2(62, -2),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("glock_receiver"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "bottle_view"),
                new Vector2(62, -3),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("smg"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "bottle_view"),
                new Vector2(109, -3),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("shotgun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "bottle_view"),
                new Vector2(109, -3),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Barrel-slot item passed false to InitGunModBarrel and limited by AllowOnlyWeapon to the smg.
    /// It trades -20 in the fifth position for +25 in the sixth. Both callbacks delegate to helpers
    /// that handle only the smg.
    /// </summary>
    GameItem CreateBarrel()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "barrel_item");
        item.name = LocHelper.GetLocalizedItem("item_barrel_name");
        item.unitValue = 60;
        item.shortDescription = LocHelper.GetLocalizedItem("item_barrel_desc");
        GunModHelper.InitGunModBarrel(item, false);
        GunModHelper.InitGunMod(item, 0, 0, 0, 0, -20, 25);
        GunModHelper.InitGunModBaseStats(item, 0, 0, 0, 0, -6, 8);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_BARREL, item);
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            return SetBarrelShape(parent, item);
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetBarrelMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// A single smg branch that reuses the 7 transform of the muzzle shapes. Any other parent,
    /// including the pistols, returns null.
    /// </summary>
    public static GridShapeBuilder SetBarrelShape(GameItem parent, GameItem item)
    {
        if (parent.IsID("smg"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(7, 0, false, 0);
        }
        return null;
    }

    /// <summary>
    /// Adds barrel_view at (109, -3) for the smg; any other parent leaves the list empty.
    /// </summary>
    public static void SetBarrelMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("smg"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "barrel_view"),
                new Vector2(109, -3),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Barrel-slot item passed false to InitGunModBarrel, like CreateBarrel, but with no
    /// AllowOnlyWeapon call. It therefore has shape and sprite branches for all six parent ids. Its
    /// largest value is +30 in the fourth position.
    /// </summary>
    GameItem CreateCompensator()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "compensator_item");
        item.name = LocHelper.GetLocalizedItem("item_compensator_name");
        item.unitValue = 50;
        item.shortDescription = LocHelper.GetLocalizedItem("item_compensator_desc");
        GunModHelper.InitGunModBarrel(item, false);
        GunModHelper.InitGunMod(item, 0, 10, 0, 30, -5, 0);
        GunModHelper.InitGunModBaseStats(item, 0, 3, 0, 9, -2, 0);
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            return SetCompensatorShape(parent, item);
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetCompensatorMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Identical in branches and transforms to the silencer shape helpers: 4 on the four pistols, 7
    /// on smg and shotgun, null otherwise.
    /// </summary>
    public static GridShapeBuilder SetCompensatorShape(GameItem parent, GameItem item)
    {
        if (parent.IsID("printed_gun"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("handmade_pistol"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("heavy_handmade_pistol"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("glock_receiver"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(4, 0, false, 0);
        }

        if (parent.IsID("smg"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(7, 0, false, 0);
        }

        if (parent.IsID("shotgun"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                .SetTransform(7, 0, false, 0);
        }

        return null;
    }

    /// <summary>
    /// Draws compensator_view. printed_gun and glock_receiver share (63, -5), heavy_handmade_pistol
    /// is (62, -5), handmade_pistol (61, -4), smg (109, -6) and shotgun (109, -5).
    /// </summary>
    public static void SetCompensatorMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("printed_gun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "compensator_view"),
                new Vector2(63, -5),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "compensator_view"),
                new Vector2(61, -4),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("heavy_handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "compensator_view"),
                new Vector2(62, -5),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("glock_receiver"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "compensator_view"),
                new Vector2(63, -5),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("smg"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "compensator_view"),
                new Vector2(109, -6),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("shotgun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "compensator_view"),
                new Vector2(109, -5),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Under-rail item with no weapon restriction and only a sprite callback. It sets +20 in both
    /// the second and fifth positions (6 and 6 in the base stats).
    /// </summary>
    GameItem CreateLaser()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "laser_item");
        item.name = LocHelper.GetLocalizedItem("item_laser_name");
        item.unitValue = 50;
        item.shortDescription = LocHelper.GetLocalizedItem("item_laser_desc");
        GunModHelper.InitGunModUnderRail(item);
        GunModHelper.InitGunMod(item, 0, 20, 0, 0, 20, 0);
        GunModHelper.InitGunModBaseStats(item, 0, 6, 0, 0, 6, 0);
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetLaserMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Adds laser_view with y offsets well below zero (-15 to -21), unlike the rail optics' small
    /// positive y. The smg sits at (88, -18) and the shotgun at (91, -19).
    /// </summary>
    public static void SetLaserMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("printed_gun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser_view"),
                new Vector2(43, -18),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser_view"),
                new Vector2(37, -15),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("heavy_handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser_view"),
                new Vector2(42, -19),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("glock_receiver"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser_view"),
                new Vector2(43, -21),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("smg"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser_view"),
                new Vector2(88, -18),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("shotgun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser_view"),
                new Vector2(91, -19),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Same slot and callback wiring as CreateLaser at twice the unitValue (100). It uses 25
    /// instead of 20 in the second and fifth positions and adds +10 in the sixth.
    /// </summary>
    GameItem CreateLaser2()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "laser2_item");
        item.name = LocHelper.GetLocalizedItem("item_laser2_name");
        item.unitValue = 100;
        item.shortDescription = LocHelper.GetLocalizedItem("item_laser2_desc");
        GunModHelper.InitGunModUnderRail(item);
        GunModHelper.InitGunMod(item, 0, 25, 0, 0, 25, 10);
        GunModHelper.InitGunModBaseStats(item, 0, 8, 0, 0, 8, 3);
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetLaser2Mod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Uses exactly the same six positions as SetLaserMod and differs only in drawing laser2_view,
    /// so moving one laser's position needs the same change here to keep them aligned.
    /// </summary>
    public static void SetLaser2Mod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("printed_gun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser2_view"),
                new Vector2(43, -18),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser2_view"),
                new Vector2(37, -15),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("heavy_handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser2_view"),
                new Vector2(42, -19),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("glock_receiver"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser2_view"),
                new Vector2(43, -21),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("smg"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser2_view"),
                new Vector2(88, -18),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("shotgun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser2_view"),
                new Vector2(91, -19),
                0, false, 0, false, new Color()));
        }
    }


    /// <summary>
    /// Under-rail item tagged MAKESHIFT, with a unitValue of 18. It pairs negative second and third
    /// values (-10, -15) with +15 in the fifth and assigns only a sprite callback.
    /// </summary>
    GameItem CreateLaserToy()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "laser_toy_item");
        item.name = LocHelper.GetLocalizedItem("item_laser_toy_name");
        item.unitValue = 18;
        item.shortDescription = LocHelper.GetLocalizedItem("item_laser_toy_desc");
        GunModHelper.InitGunModUnderRail(item);
        GunModHelper.InitGunMod(item, 0, -10, -15, 0, 15, 0);
        GunModHelper.InitGunModBaseStats(item, 0, -3, -5, 0, 5, 0);
        item.SetGameItemType("MAKESHIFT");
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetLaserToyMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Draws laser_toy_view at positions of its own rather than the laser ones; on the shotgun it
    /// sits at (77, -20), against 91 for the other two lasers.
    /// </summary>
    public static void SetLaserToyMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("printed_gun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser_toy_view"),
                new Vector2(36, -14),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser_toy_view"),
                new Vector2(34, -10),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("heavy_handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser_toy_view"),
                new Vector2(34, -14),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("glock_receiver"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser_toy_view"),
                new Vector2(35, -17),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("smg"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser_toy_view"),
                new Vector2(88, -12),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("shotgun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "laser_toy_view"),
                new Vector2(77, -20),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Under-rail item limited to the smg. Its callbacks are written inline rather than through
    /// static helpers, and both test only for smg. Its stats are +40 fourth and -20 fifth.
    /// </summary>
    GameItem CreateBipod()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "bipod_item");
        item.name = LocHelper.GetLocalizedItem("item_bipod_name");
        item.unitValue = 40;
        item.shortDescription = LocHelper.GetLocalizedItem("item_bipod_desc");
        GunModHelper.InitGunModUnderRail(item);
        GunModHelper.InitGunMod(item, 0, 0, 0, 40, -20, 0);
        GunModHelper.InitGunModBaseStats(item, 0, 0, 0, 12, -6, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_UNDERBARREL, item);
        // On the smg the footprint keeps the item's own width and height and is transformed by (3,
        // 2), the same transform CreateGL uses. Every other parent gets null.
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            if (parent.IsID("smg"))
            {
                return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                    .SetTransform(3, 2, false, 0);
            }
            return null;
        };
        // bipod_view is placed at (58, -17), the same position SetGripMod uses for the grip on the
        // smg.
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();

            if (parent.IsID("smg"))
            {
                list.Add(new ItemSpriteModifier(
                    RenderHandler.LoadFromAtlas("Items/items_mod", "bipod_view"),
                    new Vector2(58, -17),
                    0, false, 0, false, new Color()));
            }

            return list;
        };
        return item;
    }

    /// <summary>
    /// Highest unitValue in this file (150). It balances +75 in the first position against -75 in
    /// the fifth and is limited to the smg. Its inline shape callback uses the same (3, 2)
    /// transform as the bipod; its sprite sits at (54, -17).
    /// </summary>
    GameItem CreateGL()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "gl_item");
        item.name = LocHelper.GetLocalizedItem("item_gl_name");
        item.unitValue = 150;
        item.shortDescription = LocHelper.GetLocalizedItem("item_gl_desc");
        GunModHelper.InitGunModUnderRail(item);
        GunModHelper.InitGunMod(item, 75, 30, 0, 25, -75, 0);
        GunModHelper.InitGunModBaseStats(item, 20, 9, 0, 8, -20, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_UNDERBARREL, item);
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            if (parent.IsID("smg"))
            {
                return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                    .SetTransform(3, 2, false, 0);
            }
            return null;
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();

            if (parent.IsID("smg"))
            {
                list.Add(new ItemSpriteModifier(
                    RenderHandler.LoadFromAtlas("Items/items_mod", "gl_view"),
                    new Vector2(54, -17),
                    0, false, 0, false, new Color()));
            }

            return list;
        };
        return item;
    }

    /// <summary>
    /// Under-rail item limited to smg and shotgun. It sets +15 in the second, fourth and fifth
    /// positions, and both callbacks go through static helpers.
    /// </summary>
    GameItem CreateGrip()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "grip_item");
        item.name = LocHelper.GetLocalizedItem("item_grip_name");
        item.unitValue = 40;
        GunModHelper.InitGunModUnderRail(item);
        GunModHelper.InitGunMod(item, 0, 15, 0, 15, 15, 0);
        GunModHelper.InitGunModBaseStats(item, 0, 5, 0, 5, 5, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_GRIP, item);
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            return SetGripShape(parent, item);
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetGripMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Unlike every other builder in this file, this one widens the fill by one column instead of
    /// using the item's width as is. Example: a modifiedShape 2 wide and 1 high becomes a 3 by 1
    /// fill. That fill is transformed by (4, 1) on the smg and (3, 1) on the shotgun; any other
    /// parent gets null.
    /// </summary>
    public static GridShapeBuilder SetGripShape(GameItem parent, GameItem item)
    {
        if (parent.IsID("smg"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width + 1, item.modifiedShape.height, 1)
                                .SetTransform(4, 1, false, 0);
        }

        if (parent.IsID("shotgun"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width + 1, item.modifiedShape.height, 1)
                                .SetTransform(3, 1, false, 0);
        }
        return null;
    }

    /// <summary>
    /// Adds grip_view at (58, -17) on the smg and (45, -18) on the shotgun; no pistol branch
    /// exists.
    /// </summary>
    public static void SetGripMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("smg"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "grip_view"),
                new Vector2(58, -17),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("shotgun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "grip_view"),
                new Vector2(45, -18),
                0, false, 0, false, new Color()));
        }
    }
    
    /// <summary>
    /// Magazine-slot item limited to the two 10mm pistol ids, with only a first-position value
    /// (+10, base +3). No shape callback is set, so only the ext variant changes footprint.
    /// </summary>
    GameItem Create10MMMag()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "10mm_mag_item");
        item.name = LocHelper.GetLocalizedItem("item_mag_10mm_name");
        item.unitValue = 30;
        item.shortDescription = LocHelper.GetLocalizedItem("item_mag_10mm_desc");
        GunModHelper.InitGunModMagazine(item);
        GunModHelper.InitGunMod(item, 10, 0, 0, 0, 0, 0);
        GunModHelper.InitGunModBaseStats(item, 3, 0, 0, 0, 0, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_10MM_PISTOL, item);
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            Set10MMMagMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Adds 10mm_mag_view at (-2, -40) on heavy_handmade_pistol and (-2, -36) on glock_receiver.
    /// The negative x and large negative y set it apart from the muzzle and rail sprites.
    /// </summary>
    public static void Set10MMMagMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("heavy_handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "10mm_mag_view"),
                new Vector2(-2, -40),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("glock_receiver"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "10mm_mag_view"),
                new Vector2(-2, -36),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Doubles the first value to +20 and adds +10 second and -10 fifth. Its sprite callback calls
    /// Set10MMMagExtMod, which draws the same 10mm_mag_view at the same positions as Set10MMMagMod.
    /// </summary>
    GameItem Create10MMMagHigh()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "10mm_mag_high_item");
        item.name = LocHelper.GetLocalizedItem("item_mag_10mm_high_name");
        item.unitValue = 40;
        item.shortDescription = LocHelper.GetLocalizedItem("item_mag_10mm_high_desc");
        GunModHelper.InitGunModMagazine(item);
        GunModHelper.InitGunMod(item, 20, 10, 0, 0, -10, 0);
        GunModHelper.InitGunModBaseStats(item, 6, 3, 0, 0, -3, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_10MM_PISTOL, item);
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            // Calls Set10MMMagExtMod, not Set10MMMagExtModShape; the latter is the one
            // CreateMag10MMExt itself uses.
            Set10MMMagExtMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Produces exactly what Set10MMMagMod produces for both ids. In this file only
    /// Create10MMMagHigh calls it.
    /// </summary>
    public static void Set10MMMagExtMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("heavy_handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "10mm_mag_view"),
                new Vector2(-2, -40),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("glock_receiver"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "10mm_mag_view"),
                new Vector2(-2, -36),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// The largest of the 10mm pistol magazines, at +40 first and a unitValue of 50. It is the only
    /// one of the three that assigns a shape callback, adding a row to its footprint on both
    /// accepted pistols.
    /// </summary>
    GameItem Create10MMMagExt()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "10mm_mag_ext_item");
        item.name = LocHelper.GetLocalizedItem("item_mag_10mm_ext_name");
        item.unitValue = 50;
        item.shortDescription = LocHelper.GetLocalizedItem("item_mag_10mm_ext_desc");
        GunModHelper.InitGunModMagazine(item);
        GunModHelper.InitGunMod(item, 40, 20, 0, 0, -15, 0);
        GunModHelper.InitGunModBaseStats(item, 12, 6, 0, 0, -5, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_10MM_PISTOL, item);
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            return Set10MMMagExtShape(parent, item);
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            Set10MMMagExtModShape(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Fills the item's width and one more than its height, so a 1 by 2 modifiedShape becomes a 1
    /// by 3 fill. The transform is (0, 0) on both pistols; any other id returns null.
    /// </summary>
    public static GridShapeBuilder Set10MMMagExtShape(GameItem parent, GameItem item)
    {
        if (parent.IsID("heavy_handmade_pistol"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height + 1, 1)
                                .SetTransform(0, 0, false, 0);
        }

        if (parent.IsID("glock_receiver"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height + 1, 1)
                                .SetTransform(0, 0, false, 0);
        }

        return null;
    }

    /// <summary>
    /// Despite its name it builds no shape. It only adds 10mm_mag_ext_view sprites, at (-3, -34) on
    /// heavy_handmade_pistol and (-2, -31) on glock_receiver.
    /// </summary>
    public static void Set10MMMagExtModShape(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("heavy_handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "10mm_mag_ext_view"),
                new Vector2(-3, -34),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("glock_receiver"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "10mm_mag_ext_view"),
                new Vector2(-2, -31),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// The first of three magazines limited to the smg. EnableManufacturer is given the same key
    /// here as for the other two smg magazines and both stocks. Both callbacks are inline and
    /// handle only the smg.
    /// </summary>
    GameItem Create10MMMagSMG()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "10mm_mag_smg_item");
        item.name = LocHelper.GetLocalizedItem("item_mag_10mm_smg_name");
        item.EnableManufacturer("meridian");
        item.unitValue = 55;
        item.shortDescription = LocHelper.GetLocalizedItem("item_mag_10mm_smg_desc");
        GunModHelper.InitGunModMagazine(item);
        GunModHelper.InitGunMod(item, 12, 0, 0, 0, 0, 0);
        GunModHelper.InitGunModBaseStats(item, 4, 0, 0, 0, 0, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_SMG, item);
        // On the smg the footprint keeps the item's own size and is transformed by (3, 1); other
        // parents get null.
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            if (parent.IsID("smg"))
            {
                return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                    .SetTransform(3, 1, false, 0);
            }
            return null;
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            if (parent.IsID("smg"))
            {
                list.Add(new ItemSpriteModifier(
                    RenderHandler.LoadFromAtlas("Items/items_mod", "10mm_mag_smg_view"),
                    new Vector2(40, -27),
                    0, false, 0, false, new Color()));
            }

            return list;
        };
        return item;
    }

    /// <summary>
    /// Steps the first value up to +25 with +10 second and -10 fifth. Its inline shape uses a (2,
    /// 2) transform, and its sprite callback draws 10mm_mag_smg_high_view at (41, -27).
    /// </summary>
    GameItem Create10MMMagSMGHigh()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "10mm_mag_smg_high_item");
        item.name = LocHelper.GetLocalizedItem("item_mag_10mm_smg_high_name");
        item.EnableManufacturer("meridian");
        item.unitValue = 70;
        item.shortDescription = LocHelper.GetLocalizedItem("item_mag_10mm_smg_high_desc");
        GunModHelper.InitGunModMagazine(item);
        GunModHelper.InitGunMod(item, 25, 10, 0, 0, -10, 0);
        GunModHelper.InitGunModBaseStats(item, 8, 3, 0, 0, -3, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_SMG, item);
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            if (parent.IsID("smg"))
            {
                return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height, 1)
                                    .SetTransform(2, 2, false, 0);
            }
            return null;
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            if (parent.IsID("smg"))
            {
                list.Add(new ItemSpriteModifier(
                    RenderHandler.LoadFromAtlas("Items/items_mod", "10mm_mag_smg_high_view"),
                    new Vector2(41, -27),
                    0, false, 0, false, new Color()));
            }

            return list;
        };
        return item;
    }

    /// <summary>
    /// The largest first value among the magazines (+75, base +20), paired with -15 third and -20
    /// fifth. Unlike the other two smg magazines, it delegates shape and sprite to static helpers.
    /// </summary>
    GameItem Create10MMMagSMGBox()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "10mm_mag_smg_box_item");
        item.name = LocHelper.GetLocalizedItem("item_mag_10mm_smg_box_name");
        item.EnableManufacturer("meridian");
        item.unitValue = 85;
        item.shortDescription = LocHelper.GetLocalizedItem("item_mag_10mm_smg_box_desc");
        GunModHelper.InitGunModMagazine(item);
        GunModHelper.InitGunMod(item, 75, 20, -15, 0, -20, 0);
        GunModHelper.InitGunModBaseStats(item, 20, 6, -5, 0, -6, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_SMG, item);
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            return SetSMGMagShape(parent, item);
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetSMGMagMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Adds one row to the fill, so a 1 by 2 modifiedShape becomes 1 by 3, and transforms it by (2,
    /// 1) on the smg; any other parent returns null.
    /// </summary>
    public static GridShapeBuilder SetSMGMagShape(GameItem parent, GameItem item)
    {
        if (parent.IsID("smg"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height + 1, 1)
                                .SetTransform(2, 1, false, 0);
        }
        return null;
    }

    /// <summary>
    /// Loads the atlas entry 10mm_mag_smg_box_item, the same name CreateMag10MMSMGBox passes to
    /// SetSpriteAndShape. It places it at (33, -25) on the smg.
    /// </summary>
    public static void SetSMGMagMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("smg"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "10mm_mag_smg_box_item"),
                new Vector2(33, -25),
                0, false, 0, false, new Color()));
        }
    }


    /// <summary>
    /// The cheapest magazine at a unitValue of 15. It is limited to printed_gun and handmade_pistol
    /// and sets only +15 in the first position, with a sprite callback and no shape callback.
    /// </summary>
    GameItem Create22Mag()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "22_mag_item");
        item.name = LocHelper.GetLocalizedItem("item_mag_22_name");
        item.unitValue = 15;
        item.shortDescription = LocHelper.GetLocalizedItem("item_mag_22_desc");
        GunModHelper.InitGunModMagazine(item);
        GunModHelper.InitGunMod(item, 15, 0, 0, 0, 0, 0);
        GunModHelper.InitGunModBaseStats(item, 5, 0, 0, 0, 0, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_22, item);
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            Set22MagMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Adds 22_mag_view at (-2, -38) on printed_gun and (0, -37) on handmade_pistol.
    /// </summary>
    public static void Set22MagMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("printed_gun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "22_mag_view"),
                new Vector2(-2, -38),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "22_mag_view"),
                new Vector2(0, -37),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Doubles the first value to +30 and adds +10 second and -10 fifth. It uses its own sprite
    /// helper, which matches Set22MagMod exactly.
    /// </summary>
    GameItem Create22MagHigh()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "22_mag_high_item");
        item.name = LocHelper.GetLocalizedItem("item_mag_22_high_name");
        item.unitValue = 25;
        item.shortDescription = LocHelper.GetLocalizedItem("item_mag_22_high_desc");
        GunModHelper.InitGunModMagazine(item);
        GunModHelper.InitGunMod(item, 30, 10, 0, 0, -10, 0);
        GunModHelper.InitGunModBaseStats(item, 9, 3, 0, 0, -3, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_22, item);
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            Set22MagHighMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Same sprite and same two positions as Set22MagMod, so the high magazine looks like the
    /// standard one on both pistols.
    /// </summary>
    public static void Set22MagHighMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("printed_gun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "22_mag_view"),
                new Vector2(-2, -38),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "22_mag_view"),
                new Vector2(0, -37),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Largest of the three mag_22 items (+60 first, base +18). It is the only one with a shape
    /// callback, which grows its footprint by a row.
    /// </summary>
    GameItem Create22MagExt()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "22_mag_ext_item");
        item.name = LocHelper.GetLocalizedItem("item_mag_22_ext_name");
        item.unitValue = 35;
        item.shortDescription = LocHelper.GetLocalizedItem("item_mag_22_ext_desc");
        GunModHelper.InitGunModMagazine(item);
        GunModHelper.InitGunMod(item, 60, 20, 0, 0, -20, 0);
        GunModHelper.InitGunModBaseStats(item, 18, 6, 0, 0, -6, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_22, item);
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            return Set22MagExtShape(parent, item);
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            Set22MagExtModShape(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Same rule as Set10MMMagExtShape: item width, height plus one, and a transform of (0, 0) on
    /// both accepted ids. A 1 by 2 modifiedShape becomes a 1 by 3 fill.
    /// </summary>
    public static GridShapeBuilder Set22MagExtShape(GameItem parent, GameItem item)
    {
        if (parent.IsID("printed_gun"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height + 1, 1)
                                .SetTransform(0, 0, false, 0);
        }

        if (parent.IsID("handmade_pistol"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height + 1, 1)
                                .SetTransform(0, 0, false, 0);
        }

        return null;
    }

    /// <summary>
    /// Builds no shape despite its name. It adds 22_mag_ext_view at (-1, -39) on printed_gun and
    /// (1, -38) on handmade_pistol.
    /// </summary>
    public static void Set22MagExtModShape(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("printed_gun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "22_mag_ext_view"),
                new Vector2(-1, -39),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("handmade_pistol"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "22_mag_ext_view"),
                new Vector2(1, -38),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Stock-slot item limited to shotgun and smg. Its +50 in the fourth position is the largest
    /// positive fourth value in this file, offset by -30 in the fifth.
    /// </summary>
    GameItem CreateStock()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "stock_item");
        item.name = LocHelper.GetLocalizedItem("item_stock_name");
        item.EnableManufacturer("meridian");
        item.unitValue = 40;
        item.shortDescription = LocHelper.GetLocalizedItem("item_stock_desc");
        GunModHelper.InitGunModStock(item);
        GunModHelper.InitGunMod(item, 0, 20, 0, 50, -30, 0);
        GunModHelper.InitGunModBaseStats(item, 0, 6, 0, 15, -9, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_STOCK, item);
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            return SetStockShape(parent, item);
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetStockMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Adds a row to the fill and transforms it with a first argument of -2 on both weapons, the
    /// only builders here with a negative first argument besides the short stock. Its two branches
    /// give identical builders.
    /// </summary>
    public static GridShapeBuilder SetStockShape(GameItem parent, GameItem item)
    {
        if (parent.IsID("shotgun"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height + 1, 1)
                                .SetTransform(-2, 0, false, 0);
        }

        if (parent.IsID("smg"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height + 1, 1)
                                .SetTransform(-2, 0, false, 0);
        }
        return null;
    }

    /// <summary>
    /// Places stock_view at (-36, -4) on the shotgun and (-40, -3) on the smg. The negative x puts
    /// it on the opposite side of the parent from the x 109 muzzle sprites.
    /// </summary>
    public static void SetStockMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("shotgun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "stock_view"),
                new Vector2(-36, -4),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("smg"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "stock_view"),
                new Vector2(-40, -3),
                0, false, 0, false, new Color()));
        }
    }

    /// <summary>
    /// Same slot and restriction as CreateStock, with a unitValue of 35. It uses +20 in the fourth
    /// position instead of +50 and turns the fifth from -30 into +10.
    /// </summary>
    GameItem CreateShortStock()
    {
        GameItem item = Empty()
            .SetSpriteAndShape("Items/items_mod", "short_stock_item");
        item.name = LocHelper.GetLocalizedItem("item_short_stock_name");
        item.EnableManufacturer("meridian");
        item.unitValue = 35;
        item.shortDescription = LocHelper.GetLocalizedItem("item_short_stock_desc");
        GunModHelper.InitGunModStock(item);
        GunModHelper.InitGunMod(item, 0, 20, 0, 20, 10, 0);
        GunModHelper.InitGunModBaseStats(item, 0, 6, 0, 6, 3, 0);
        GunModHelper.AllowOnlyWeapon(ALLOW_GUN_STOCK, item);
        item.parentItemShapeModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            return SetShortStockShape(parent, item);
        };
        item.parentItemSpriteModifierForItemFunc = (GameItem item, GameInventory inventory, SlotMarker _, GridShape _, TagSystem _, GameItem parent) =>
        {
            List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
            SetShortStockMod(parent, list);

            return list;
        };
        return item;
    }

    /// <summary>
    /// Like SetStockShape but with a first SetTransform argument of -1 instead of -2 on both
    /// weapons, still with one extra row of height.
    /// </summary>
    public static GridShapeBuilder SetShortStockShape(GameItem parent, GameItem item)
    {
        if (parent.IsID("shotgun"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height + 1, 1)
                                .SetTransform(-1, 0, false, 0);
        }

        if (parent.IsID("smg"))
        {
            return new GridShapeBuilder().SetDataFill(item.modifiedShape.width, item.modifiedShape.height + 1, 1)
                                .SetTransform(-1, 0, false, 0);
        }
        return null;
    }

    /// <summary>
    /// Places short_stock_view at (-21, -4) on the shotgun and (-24, -4) on the smg, closer to zero
    /// than the full stock's -36 and -40.
    /// </summary>
    public static void SetShortStockMod(GameItem parent, List<ItemSpriteModifier> list)
    {
        if (parent.IsID("shotgun"))
        {
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "short_stock_view"),
                new Vector2(-21, -4),
                0, false, 0, false, new Color()));
        }

        if (parent.IsID("smg"))
        {
            // The only ItemSpriteModifier in this file whose second integer argument is -1 instead
            // of 0; the shotgun branch above keeps 0.
            list.Add(new ItemSpriteModifier(
                RenderHandler.LoadFromAtlas("Items/items_mod", "short_stock_view"),
                new Vector2(-24, -4),
                0, false, -1, false, new Color()));
        }
    }
}
