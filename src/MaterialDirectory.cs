/*
 * Builds material items on request: each string key registered in InitDirectory maps to a factory
 * that starts from base.Empty() and fills in the sprite, localized text, type markers, value and
 * audio. Interactive materials also get delegate hooks. A may/can predicate pair decides whether
 * the item can be dropped onto a target, and an on-handler passes the pair (source, target) to the
 * helper for that target's kind. Chemical supplies are instead activated from a slot and unpack
 * into bottles through UnpackOrWarn, which asks for confirmation unless the RETIRED_CHEMIST
 * upgrade is unlocked. The static target checks and handlers are public.
 */
using System;
using UnityEngine;


public class MaterialDirectory : ItemDirectory
{
    /// <summary>
    /// Marker enabled on both ore items through EnableTag.
    /// </summary>
    public const string ORE_TAG = "ORE_TAG";
    /// <summary>
    /// Marker enabled through EnableTag on scrap metal and junk, so both carry it even though their
    /// values and uses differ.
    /// </summary>
    public const string SCRAP_METAL = "SCRAP_METAL";
    /// <summary>
    /// Passed to SetType, not EnableTag, on ingots, electronics and flux agents.
    /// </summary>
    public const string MATERIAL_TAG = "MATERIAL_TAG";

    /// <summary>
    /// Registers one delegate per key. Keys do not always match factory names: "common_ore" builds
    /// MetalOre and "common_electronic" builds Electronic. Each delegate calls its factory, which
    /// starts from base.Empty(), so each call yields a newly built item rather than a shared one.
    /// </summary>
    protected override void InitDirectory()
    {
        base.Add("metal_ingot", delegate ()
        {
            return this.MetalIngot();
        });
        base.Add("common_chemical", delegate ()
        {
            return this.CommonChemicalSupplies();
        });
        base.Add("restricted_chemical", delegate ()
        {
            return this.RestrictedChemicalSupplies();
        });
        base.Add("common_medical", delegate ()
        {
            return this.CommonMedicalSupplies();
        });
        base.Add("restricted_medical", delegate ()
        {
            return this.RestrictedMedicalSupplies();
        });
        base.Add("scrap_metal", delegate ()
        {
            return this.ScrapMetal();
        });
        base.Add("junk", delegate ()
        {
            return this.Junk();
        });
        base.Add("common_ore", delegate ()
        {
            return this.MetalOre();
        });
        base.Add("rare_ore", delegate ()
        {
            return this.RareMetalOre();
        });
        base.Add("common_electronic", delegate ()
        {
            return this.Electronic();
        });
        base.Add("rare_electronic", delegate ()
        {
            return this.RareElectronic();
        });
        base.Add("hypertech_electronic", delegate ()
        {
            return this.HypertechElectronic();
        });
        base.Add("wire", delegate ()
        {
            return this.Wire();
        });
        base.Add("printer_plastic", delegate ()
        {
            return this.PrinterPlastic();
        });
        base.Add("flux_agent", delegate ()
        {
            return this.FluxAgent();
        });
        base.Add("advanced_flux_agent", delegate ()
        {
            return this.AdvancedFluxAgent();
        });
        base.Add("gun_part", delegate ()
        {
            return this.GunPart();
        });
        base.Add("nuclear_waste", delegate ()
        {
            return this.NuclearWaste();
        });
    }

    private GameItem MetalIngot()
    {
        // SetSpriteAndShape returns the item, so the empty item and its sprite setup are chained
        // into one statement.
        GameItem metalIngot = base.Empty().SetSpriteAndShape("Items/items_material", "metal_ingot");
        metalIngot.name = LocHelper.GetLocalizedItem("item_metal_ingot_name");
        metalIngot.SetType(MaterialDirectory.MATERIAL_TAG);
        metalIngot.SetGameItemType("MATERIAL");
        // Ingots and chemical supplies set their price through SetValue, while most other
        // materials here assign unitValue directly.
        metalIngot.SetValue(50L);
        AudioHelper.InitSolidMetal(metalIngot);
        IngotPurityHelper.InitIngotItem(metalIngot);
        // Selection is unconditional. Whether a drop does anything is left to the target
        // predicates below.
        metalIngot.maySelectSlotItemFunc = ((GameItem _, GameInventory _, SlotMarker _) => true);
        metalIngot.canSelectSlotItemFunc = ((GameItem item, GameInventory _, SlotMarker _) => true);
        // The may and can predicates share CanIngotTarget, so both checks give the same answer for
        // any source and target.
        metalIngot.mayThisTargetItemFunc = ((GameItem s, GameItem t) => MaterialDirectory.CanIngotTarget(s, t));
        metalIngot.canThisTargetItemFunc = ((GameItem s, GameItem t) => MaterialDirectory.CanIngotTarget(s, t));
        // The handler is reached for targets the can predicate accepted and dispatches only on the
        // target's kind.
        metalIngot.onThisTargetItemFunc = delegate (GameItem s, GameItem t)
        {
            MaterialDirectory.OnIngotTarget(s, t);
        };
        return metalIngot;
    }

    /// <summary>
    /// Tests four upgrade kinds in order and returns true at the first whose condition holds. The
    /// source is never inspected. The vending-machine check asks about the core's parent item
    /// (GetParentItem), while OnIngotTarget upgrades the core itself. The water-tank case needs no
    /// tag: WaterTankHelper.CanUpgrade alone decides. Example: a cage whose size cannot be upgraded
    /// skips the cage branch and still returns true if WaterTankHelper.CanUpgrade accepts it.
    /// </summary>
    public static bool CanIngotTarget(GameItem source, GameItem target)
    {
        if (target.identifier.Equals("vending_machine_core") && VendingMachineHelper.CanUpgradedCapacity(GeneralHelper.GetParentItem(target)))
        {
            return true;
        }
        if (target.IsTag("CAGE_TAG") && AnimalCage.CanUpgradeSize(target))
        {
            return true;
        }
        if (WaterTankHelper.CanUpgrade(target))
        {
            return true;
        }
        if (target.IsTag("RAS_TAG") && MachineRAS.CanUpgradeHeight(target))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Branches on kind only, in the same order as CanIngotTarget, and does not re-run the Can*
    /// checks; the can predicate is what gates the upgrade. The ingot is passed as the second
    /// argument to each helper. A target matching no branch is left unchanged.
    /// </summary>
    public static void OnIngotTarget(GameItem source, GameItem target)
    {
        if (target.identifier.Equals("vending_machine_core"))
        {
            VendingMachineHelper.UpgradeCapacity(target, source);
            return;
        }
        if (target.IsTag("CAGE_TAG"))
        {
            AnimalCage.UpgradeSize(target, source);
            return;
        }
        if (WaterTankHelper.IsTank(target))
        {
            WaterTankHelper.Upgrade(target, source);
            return;
        }
        if (target.IsTag("RAS_TAG"))
        {
            MachineRAS.UpgradeHeight(target, source);
            return;
        }
    }

    private GameItem CommonChemicalSupplies()
    {
        // i is captured by the activation closure below, so the deferred unpack destroys this
        // instance rather than the curItem argument.
        GameItem i = base.Empty();
        i.SetSpriteAndShape("Items/items_material", "chemical1");
        i.name = LocHelper.GetLocalizedItem("item_common_chemical_name");
        i.SetGameItemType("CHEMICAL_SUPPLIES");
        i.SetValue(50L);
        i.shortDescription = LocHelper.GetLocalizedItem("item_common_chemical_desc");
        i.flavorText = LocHelper.GetLocalizedItem("item_common_chemical_flavor");
        // Activation is offered only while GeneralHelper.IsItemOwned reports the supplies as
        // owned. The may and can predicates are identical.
        i.canActivateSlotItemFunc = ((GameItem s, GameInventory _, SlotMarker _) => GeneralHelper.IsItemOwned(s));
        i.mayActivateSlotItemFunc = ((GameItem s, GameInventory _, SlotMarker _) => GeneralHelper.IsItemOwned(s));
        // The unpack may run later than this call, after the confirmation panel's "yes", so curInv
        // is captured now and used whenever the closure runs.
        i.onActivateSlotItemFunc = delegate (GameItem curItem, GameInventory curInv, SlotMarker marker)
        {
            // One crate yields five bottles: two mini alcohol, one lipobond agent, one acid and
            // one base, each offered to the same inventory through EmporiumTryAdd.
            MaterialDirectory.UnpackOrWarn(delegate
            {
                i.Destroy();
                GraphUtils.EmporiumTryAdd(curInv, PreBuildChemHelper.CreateMiniAlcoholBottle());
                GraphUtils.EmporiumTryAdd(curInv, PreBuildChemHelper.CreateMiniAlcoholBottle());
                GraphUtils.EmporiumTryAdd(curInv, PreBuildChemHelper.CreateLipobondAgentBottle());
                GraphUtils.EmporiumTryAdd(curInv, PreBuildChemHelper.CreateAcidBottle());
                GraphUtils.EmporiumTryAdd(curInv, PreBuildChemHelper.CreateBaseBottle());
            });
        };
        return i;
    }

    /// <summary>
    /// If NetworkUpgrade reports RETIRED_CHEMIST as unlocked, unpack runs immediately. Otherwise a
    /// yes/no panel opens with the localized warning. "Yes" closes the panel and then unpacks; "no"
    /// only closes it. The callback therefore runs once at most per activation, and not at all if
    /// declined.
    /// </summary>
    private static void UnpackOrWarn(Action unpack)
    {
        if (NetworkUpgrade.IsUnlocked("RETIRED_CHEMIST"))
        {
            unpack();
            return;
        }
        GenericConfirmationUIManager.Instance.OpenPanel(LocHelper.GetLocalizedMechanic("mech_chemical_supplies_unpack_warning"), LocHelper.GetLocalizedMainMenu("yes"), LocHelper.GetLocalizedMainMenu("no"), delegate ()
        {
            GenericConfirmationUIManager.Instance.ClosePanel();
            unpack();
        }, delegate ()
        {
            GenericConfirmationUIManager.Instance.ClosePanel();
        });
    }

    private GameItem RestrictedChemicalSupplies()
    {
        // Same structure as CommonChemicalSupplies, with contraband setup and a different bottle
        // set.
        GameItem i = base.Empty();
        i.SetSpriteAndShape("Items/items_material", "chemical2");
        i.name = LocHelper.GetLocalizedItem("item_restricted_chemical_name");
        i.SetGameItemType("CHEMICAL_SUPPLIES");
        ContrabandHelper.InitContrabandItem(i, 2);
        // Passed as an int, where the common supplies pass the long literal 50L.
        i.SetValue(100);
        i.shortDescription = LocHelper.GetLocalizedItem("item_restricted_chemical_desc");
        i.flavorText = LocHelper.GetLocalizedItem("item_restricted_chemical_flavor");
        i.canActivateSlotItemFunc = ((GameItem s, GameInventory _, SlotMarker _) => GeneralHelper.IsItemOwned(s));
        i.mayActivateSlotItemFunc = ((GameItem s, GameInventory _, SlotMarker _) => GeneralHelper.IsItemOwned(s));
        // The unpack yields three bottles: two precursor bottles and one reducing-agent bottle.
        i.onActivateSlotItemFunc = delegate (GameItem curItem, GameInventory curInv, SlotMarker marker)
        {
            MaterialDirectory.UnpackOrWarn(delegate
            {
                i.Destroy();
                GraphUtils.EmporiumTryAdd(curInv, PreBuildChemHelper.CreateFantaPrecusorBottle());
                GraphUtils.EmporiumTryAdd(curInv, PreBuildChemHelper.CreateFantaPrecusorBottle());
                GraphUtils.EmporiumTryAdd(curInv, PreBuildChemHelper.CreateReducingAgentBottle());
            });
        };
        return i;
    }

    /// <summary>
    /// A passive item with no select, target or activation hooks. It carries a value, the MEDICAL
    /// type and flavor text.
    /// </summary>
    private GameItem CommonMedicalSupplies()
    {
        GameItem gameItem = base.Empty();
        gameItem.SetSpriteAndShape("Items/items_material", "med1");
        gameItem.name = LocHelper.GetLocalizedItem("item_common_medical_name");
        gameItem.SetValue(40L);
        gameItem.SetGameItemType("MEDICAL");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_common_medical_flavor");
        return gameItem;
    }

    /// <summary>
    /// Sets only the sprite, name and flavor text. No value, type or hooks are assigned here, so
    /// those stay as base.Empty() left them.
    /// </summary>
    private GameItem RestrictedMedicalSupplies()
    {
        GameItem gameItem = base.Empty();
        gameItem.SetSpriteAndShape("Items/items_material", "med2");
        gameItem.name = LocHelper.GetLocalizedItem("item_restricted_medical_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_restricted_medical_flavor");
        return gameItem;
    }

    private GameItem ScrapMetal()
    {
        // Scrap metal and Junk are set up almost the same way, but differ in value (10 vs 3), text
        // and what they can target.
        GameItem item = base.Empty();
        item.SetSpriteAndShape("Items/items_material", "scrap_metal");
        item.name = LocHelper.GetLocalizedItem("item_scrap_metal_name");
        item.SetGameItemType("MATERIAL");
        item.SetGameItemType("BASIC_MATERIAL");
        item.SetGameItemType("JUNK");
        item.EnableTag(MaterialDirectory.SCRAP_METAL, false);
        AudioHelper.InitScrapMetal(item);
        item.shortDescription = LocHelper.GetLocalizedItem("item_scrap_metal_desc");
        item.unitValue = 10L;
        item.maySelectSlotItemFunc = ((GameItem _, GameInventory _, SlotMarker _) => true);
        item.canSelectSlotItemFunc = ((GameItem item, GameInventory _, SlotMarker _) => true);
        // Delegate.Combine appends to whatever predicate is already on the item, and returns just
        // the new delegate if the field is null. When a multicast Func is invoked, every delegate
        // runs but only the last one's return value is kept, so CanScrapMetalTargetItem decides
        // the outcome.
        item.mayThisTargetItemFunc = (Func<GameItem, GameItem, bool>)Delegate.Combine(item.mayThisTargetItemFunc, new Func<GameItem, GameItem, bool>((GameItem s, GameItem t) => MaterialDirectory.CanScrapMetalTargetItem(s, t)));
        item.canThisTargetItemFunc = (Func<GameItem, GameItem, bool>)Delegate.Combine(item.canThisTargetItemFunc, new Func<GameItem, GameItem, bool>((GameItem s, GameItem t) => MaterialDirectory.CanScrapMetalTargetItem(s, t)));
        // Combined Actions all run in order, so any handler already present runs before
        // OnScrapMetalTargetItem.
        item.onThisTargetItemFunc = (Action<GameItem, GameItem>)Delegate.Combine(item.onThisTargetItemFunc, new Action<GameItem, GameItem>(delegate (GameItem s, GameItem t)
        {
            MaterialDirectory.OnScrapMetalTargetItem(s, t);
        }));
        return item;
    }

    /// <summary>
    /// Returns true at the first matching case: a small bottled water (always accepted), a
    /// repairable cage, a repairable reactor, an upgradable fridge, an upgradable toolbox, an
    /// upgradable water tank, or an RAS whose width can grow. The source is never inspected. Scrap
    /// widens an RAS, while ingots raise its height.
    /// </summary>
    public static bool CanScrapMetalTargetItem(GameItem source, GameItem target)
    {
        if (target.IsID("small_bottled_water"))
        {
            return true;
        }
        if (target.IsTag("CAGE_TAG") && AnimalCage.CanRepair(target))
        {
            return true;
        }
        if (ReactorHelper.CanRepair(target))
        {
            return true;
        }
        if (target.IsTag("FRIDGE_TAG") && MachineFridge.CanUpgradeStorage(target))
        {
            return true;
        }
        if (ToolboxHelper.CanUpgradeToolbox(target))
        {
            return true;
        }
        if (WaterTankHelper.CanUpgrade(target))
        {
            return true;
        }
        if (target.IsTag("RAS_TAG") && MachineRAS.CanUpgradeWidth(target))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Dispatches by target kind in a fixed order, with the first match winning. Apart from the
    /// bottled-water recipe, each branch hands the pair to a helper with the target first and the
    /// scrap second. A target matching no branch is left unchanged.
    /// </summary>
    public static void OnScrapMetalTargetItem(GameItem source, GameItem target)
    {
        if (target.IsID("small_bottled_water"))
        {
            // The parent inventory is read before either item is destroyed, so the makeshift
            // silencer from DirectoryMaster is added to the inventory the bottle was in.
            GameInventory gameInventory = target.parentInventory;
            source.Destroy();
            target.Destroy();
            GraphUtils.EmporiumTryAdd(gameInventory, DirectoryMaster.Item("silencer_makeshift", true));
            return;
        }
        if (target.IsTag("CAGE_TAG"))
        {
            // The cage branch always calls Repair. Unlike the ingot path, which calls UpgradeSize,
            // it never reaches an upgrade.
            AnimalCage.Repair(target, source);
            return;
        }
        // Dispatch uses IsReactor, while the predicate used CanRepair. A reactor is routed here
        // whenever it is a reactor, and RepairWithScrap handles it.
        if (ReactorHelper.IsReactor(target))
        {
            ReactorHelper.RepairWithScrap(target, source);
            return;
        }
        if (target.IsTag("FRIDGE_TAG"))
        {
            MachineFridge.UpgradeStorage(target, source);
            return;
        }
        if (WaterTankHelper.IsTank(target))
        {
            WaterTankHelper.Upgrade(target, source);
            return;
        }
        if (target.IsTag("RAS_TAG"))
        {
            MachineRAS.UpgradeWidth(target, source);
            return;
        }
    }

    private GameItem Junk()
    {
        // Junk's only targeting use is reactor repair: both predicates defer to
        // ReactorHelper.CanRepair on the target, and the handler calls RepairWithJunk with the
        // target first.
        GameItem item = base.Empty();
        item.SetSpriteAndShape("Items/items_material", "scrap_metal_2");
        item.name = LocHelper.GetLocalizedItem("item_junk_name");
        item.SetGameItemType("MATERIAL");
        item.SetGameItemType("BASIC_MATERIAL");
        item.SetGameItemType("JUNK");
        item.EnableTag(MaterialDirectory.SCRAP_METAL, false);
        item.flavorText = LocHelper.GetLocalizedItem("item_junk_flavor");
        item.unitValue = 3L;
        AudioHelper.InitScrapMetal(item);
        item.maySelectSlotItemFunc = ((GameItem _, GameInventory _, SlotMarker _) => true);
        item.canSelectSlotItemFunc = ((GameItem _, GameInventory _, SlotMarker _) => true);
        // Appended with Delegate.Combine like scrap metal, so the reactor check supplies the final
        // return value of the combined predicate.
        item.mayThisTargetItemFunc = (Func<GameItem, GameItem, bool>)Delegate.Combine(item.mayThisTargetItemFunc, new Func<GameItem, GameItem, bool>((GameItem s, GameItem t) => ReactorHelper.CanRepair(t)));
        item.canThisTargetItemFunc = (Func<GameItem, GameItem, bool>)Delegate.Combine(item.canThisTargetItemFunc, new Func<GameItem, GameItem, bool>((GameItem s, GameItem t) => ReactorHelper.CanRepair(t)));
        item.onThisTargetItemFunc = (Action<GameItem, GameItem>)Delegate.Combine(item.onThisTargetItemFunc, new Action<GameItem, GameItem>(delegate (GameItem s, GameItem t)
        {
            ReactorHelper.RepairWithJunk(t, s);
        }));
        return item;
    }

    /// <summary>
    /// Common ore carries ORE_TAG, solid-metal audio and both MATERIAL and BASIC_MATERIAL types, at
    /// unitValue 15.
    /// </summary>
    private GameItem MetalOre()
    {
        GameItem gameItem = base.Empty();
        gameItem.SetSpriteAndShape("Items/items_material", "ore1");
        gameItem.name = LocHelper.GetLocalizedItem("item_common_ore_name");
        gameItem.unitValue = 15L;
        gameItem.EnableTag(MaterialDirectory.ORE_TAG, false);
        AudioHelper.InitSolidMetal(gameItem);
        gameItem.SetGameItemType("MATERIAL");
        gameItem.SetGameItemType("BASIC_MATERIAL");
        return gameItem;
    }

    /// <summary>
    /// Rare ore is worth 30, twice common ore. It sets only the MATERIAL type and no audio
    /// initialisation.
    /// </summary>
    private GameItem RareMetalOre()
    {
        GameItem gameItem = base.Empty();
        gameItem.SetSpriteAndShape("Items/items_material", "ore2");
        gameItem.name = LocHelper.GetLocalizedItem("item_rare_ore_name");
        gameItem.unitValue = 30L;
        gameItem.EnableTag(MaterialDirectory.ORE_TAG, false);
        gameItem.SetGameItemType("MATERIAL");
        return gameItem;
    }

    /// <summary>
    /// Common electronics are the only material here whose drop handler calls several helpers in a
    /// row with no branching.
    /// </summary>
    private GameItem Electronic()
    {
        GameItem item = base.Empty();
        item.SetSpriteAndShape("Items/items_material", "electronic1");
        item.name = LocHelper.GetLocalizedItem("item_common_electronic_name");
        item.unitValue = 33L;
        item.flavorText = LocHelper.GetLocalizedItem("item_common_electronic_flavor");
        item.SetType(MaterialDirectory.MATERIAL_TAG);
        item.SetGameItemType("MATERIAL");
        item.maySelectSlotItemFunc = ((GameItem _, GameInventory _, SlotMarker _) => true);
        item.canSelectSlotItemFunc = ((GameItem item, GameInventory _, SlotMarker _) => true);
        // ModuleHelper.CanElectronicPartTarget alone gates the drop, for both predicates.
        item.mayThisTargetItemFunc = ((GameItem s, GameItem t) => ModuleHelper.CanElectronicPartTarget(s, t));
        item.canThisTargetItemFunc = ((GameItem s, GameItem t) => ModuleHelper.CanElectronicPartTarget(s, t));
        // All ten helpers are called in sequence with the target first and the part second, with
        // no early return. Whether each one acts on t is decided inside that helper, so a change
        // to the order changes which helper sees the target first.
        item.onThisTargetItemFunc = delegate (GameItem s, GameItem t)
        {
            ModuleHelper.RestoreModule(t, s);
            ModuleHelper.RepairExtractor(t, s);
            VendingMachineHelper.UpgradeAttractiveness(t, s);
            ScavHelper.UpgradeScavScanner(t, s);
            HusbandryHelper.UpgradeVacuumRobot(t, s);
            MachineFridge.UpgradePowerEfficiency(t, s);
            MachineBottlePrinter.UpgradePrinter(t, s);
            CurrentConverterHelper.UpgradeEfficiency(t, s);
            MachineRAS.UpgradePowerEfficiency(t, s);
            ReactorHelper.Upgrade(t, s);
        };
        return item;
    }

    /// <summary>
    /// Rare electronics are passive, with no select or target hooks, at unitValue 350.
    /// </summary>
    private GameItem RareElectronic()
    {
        GameItem gameItem = base.Empty();
        gameItem.SetSpriteAndShape("Items/items_material", "electronic2");
        gameItem.name = LocHelper.GetLocalizedItem("item_rare_electronic_name");
        gameItem.unitValue = 350L;
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_rare_electronic_flavor");
        gameItem.SetType(MaterialDirectory.MATERIAL_TAG);
        gameItem.SetGameItemType("MATERIAL");
        return gameItem;
    }

    /// <summary>
    /// Hypertech electronics, at unitValue 2500, are accepted by a hypertech battery whose output
    /// can grow or by a mind reprogrammer that can take a charge.
    /// </summary>
    private GameItem HypertechElectronic()
    {
        GameItem item = base.Empty();
        item.SetSpriteAndShape("Items/items_material", "electronic3");
        item.name = LocHelper.GetLocalizedItem("item_hypertech_electronic_name");
        item.flavorText = LocHelper.GetLocalizedItem("item_hypertech_electronic_flavor");
        item.shortDescription = LocHelper.GetLocalizedItem("item_hypertech_electronic_desc");
        item.unitValue = 2500L;
        item.SetType(MaterialDirectory.MATERIAL_TAG);
        item.SetGameItemType("MATERIAL");
        item.maySelectSlotItemFunc = ((GameItem _, GameInventory _, SlotMarker _) => true);
        item.canSelectSlotItemFunc = ((GameItem item, GameInventory _, SlotMarker _) => true);
        item.mayThisTargetItemFunc = ((GameItem s, GameItem t) => HypertechBatteryHelper.CanUpgradeOutput(t) || MindReprogrammerHelper.CanAddCharge(t));
        item.canThisTargetItemFunc = ((GameItem s, GameItem t) => HypertechBatteryHelper.CanUpgradeOutput(t) || MindReprogrammerHelper.CanAddCharge(t));
        // The handler re-checks both conditions and stops after the first one it applies, so one
        // drop affects only one target. Example: if t passes both checks, only the battery output
        // is upgraded and no charge is added.
        item.onThisTargetItemFunc = delegate (GameItem s, GameItem t)
        {
            if (HypertechBatteryHelper.CanUpgradeOutput(t))
            {
                HypertechBatteryHelper.UpgradeOutput(t, s);
                return;
            }
            if (MindReprogrammerHelper.CanAddCharge(t))
            {
                MindReprogrammerHelper.AddCharge(t, s);
            }
        };
        return item;
    }

    private GameItem Wire()
    {
        GameItem gameItem = base.Empty();
        // The sprite comes from the construction sheet, unlike the other materials, which use
        // items_material.
        gameItem.SetSpriteAndShape("Items/items_construction", "wire");
        gameItem.name = LocHelper.GetLocalizedItem("item_wire_name");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_wire_desc");
        gameItem.unitValue = 16L;
        gameItem.SetGameItemType("MATERIAL");
        gameItem.SetGameItemType("BASIC_MATERIAL");
        return gameItem;
    }

    private GameItem PrinterPlastic()
    {
        GameItem gameItem = base.Empty();
        gameItem.SetSpriteAndShape("Items/items_material", "printer_plastic");
        gameItem.name = LocHelper.GetLocalizedItem("item_printer_plastic_name");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_printer_plastic_desc");
        gameItem.unitValue = 12L;
        gameItem.SetGameItemType("MATERIAL");
        gameItem.SetGameItemType("BASIC_MATERIAL");
        // The only factory here that enables PRINTER_MATERIAL_TAG.
        gameItem.EnableTag("PRINTER_MATERIAL_TAG", false);
        return gameItem;
    }

    /// <summary>
    /// Holds only for a repairable gun tagged ADV_GUN_TAG. The part must be owned, and the gun must
    /// be owned or a service gun. Example: an owned part on an unowned service gun returns true; an
    /// unowned part returns false whatever the gun.
    /// </summary>
    private static bool CanRepairWithPart(GameItem part, GameItem gun)
    {
        if (gun.IsTag("ADV_GUN_TAG") && GunHelper.CanRepair(gun))
        {
            if (!GeneralHelper.IsItemOwned(part))
            {
                return false;
            }
            if (GeneralHelper.IsItemOwned(gun) || GunHelper.IsServiceGun(gun))
            {
                return true;
            }
        }
        return false;
    }

    private GameItem GunPart()
    {
        GameItem item = base.Empty();
        item.SetSpriteAndShape("Items/items_material", "gun_part");
        item.name = LocHelper.GetLocalizedItem("item_gun_part_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_gun_part_desc");
        item.flavorText = LocHelper.GetLocalizedItem("item_gun_part_flavor");
        item.unitValue = 25L;
        item.SetGameItemType("MATERIAL");
        AudioHelper.InitTinyMetal(item);
        item.maySelectSlotItemFunc = ((GameItem _, GameInventory _, SlotMarker _) => true);
        item.canSelectSlotItemFunc = ((GameItem item, GameInventory _, SlotMarker _) => true);
        // Enables CAN_USE_ON_NON_OWNED_TAG on the part; CanRepairWithPart separately accepts
        // unowned service guns.
        item.EnableTag("CAN_USE_ON_NON_OWNED_TAG", false);
        // The drop is allowed if either a gun repair (CanRepairWithPart) or a frame finish
        // (GunFrameHelper.CanFinish) is possible. Both predicates are appended with
        // Delegate.Combine, so this expression gives the returned value.
        item.mayThisTargetItemFunc = (Func<GameItem, GameItem, bool>)Delegate.Combine(item.mayThisTargetItemFunc, new Func<GameItem, GameItem, bool>((GameItem s, GameItem t) => MaterialDirectory.CanRepairWithPart(s, t) || GunFrameHelper.CanFinish(t, s)));
        item.canThisTargetItemFunc = (Func<GameItem, GameItem, bool>)Delegate.Combine(item.canThisTargetItemFunc, new Func<GameItem, GameItem, bool>((GameItem s, GameItem t) => MaterialDirectory.CanRepairWithPart(s, t) || GunFrameHelper.CanFinish(t, s)));
        // Priority is frame finishing, then service-gun repair, then TryRepairGun for any other
        // target. A frame that can be finished is never treated as a gun repair.
        item.onThisTargetItemFunc = (Action<GameItem, GameItem>)Delegate.Combine(item.onThisTargetItemFunc, new Action<GameItem, GameItem>(delegate (GameItem s, GameItem t)
        {
            if (GunFrameHelper.CanFinish(t, s))
            {
                GunFrameHelper.Finish(t, s);
                return;
            }
            if (GunHelper.IsServiceGun(t))
            {
                GunHelper.RepairServiceGun(t, s);
                return;
            }
            GunHelper.TryRepairGun(t, s);
        }));
        return item;
    }

    /// <summary>
    /// No type or select/target hooks are set. The item is worth 0 and carries the
    /// HAZARDOUS_WASTE_TAG and VENDING_BLACKLISTED_TAG tags.
    /// </summary>
    private GameItem NuclearWaste()
    {
        GameItem item = base.Empty();
        item.SetSpriteAndShape("Items/items_material", "nuclear_waste");
        item.name = LocHelper.GetLocalizedItem("item_nuclear_waste_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_nuclear_waste_desc");
        item.flavorText = LocHelper.GetLocalizedItem("item_nuclear_waste_flavor");
        item.unitValue = 0L;
        item.EnableTag("HAZARDOUS_WASTE_TAG", false);
        item.EnableTag("VENDING_BLACKLISTED_TAG", false);
        AudioHelper.InitMetalMachine(item);
        return item;
    }

    /// <summary>
    /// A passive item like AdvancedFluxAgent, differing in sprite, text and value (4 here, 300
    /// there).
    /// </summary>
    private GameItem FluxAgent()
    {
        GameItem item = base.Empty();
        item.SetSpriteAndShape("Items/items_material", "flux_agent");
        item.name = LocHelper.GetLocalizedItem("item_flux_agent_name");
        item.unitValue = 4L;
        item.shortDescription = LocHelper.GetLocalizedItem("item_flux_agent_desc");
        item.SetType(MaterialDirectory.MATERIAL_TAG);
        item.SetGameItemType("MATERIAL");
        AudioHelper.InitSolidMetal(item);
        return item;
    }

    /// <summary>
    /// Matches FluxAgent step for step except for sprite, text and the 300 unitValue.
    /// </summary>
    private GameItem AdvancedFluxAgent()
    {
        GameItem item = base.Empty();
        item.SetSpriteAndShape("Items/items_material", "flux_agent_advanced");
        item.name = LocHelper.GetLocalizedItem("item_advanced_flux_agent_name");
        item.unitValue = 300L;
        item.shortDescription = LocHelper.GetLocalizedItem("item_advanced_flux_agent_desc");
        item.SetType(MaterialDirectory.MATERIAL_TAG);
        item.SetGameItemType("MATERIAL");
        AudioHelper.InitSolidMetal(item);
        return item;
    }
}
