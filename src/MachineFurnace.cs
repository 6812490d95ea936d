/*
 * Builds a smelting furnace with a battery slot, module grid, input grid, output grid and a note
 * slot. Each machine cycle can turn scrap metal or common ore into metal ingots, or, with the junk
 * module installed, junk into scrap metal. Installed modules shape what the input accepts, how
 * many inputs a smelt needs and the ingot quality cap. The output grid rejects every item except
 * inside the cycle callback, where it briefly accepts owned MATERIAL items so the furnace can
 * place its results. Module add and remove callbacks recompute module effects and power usage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class MachineFurnace
{
	public static GameItem Furnace()
	{
		(PixelWindow, GameSlotInventory, GameInventory, GameGridInventory, GameInventory, GameSlotInventory) obj = CreateMachineInventoryWindow(8, 8);
		// Tuple order is window, battery, module, input, output, note, so Item4 is the input grid.
		GameInventory gameInventory = obj.Item4;
		PixelWindow pixelWindow = obj.Item1;
		GameSlotInventory itemInventoryBattery = obj.Item2;
		GameInventory itemInventoryModule = obj.Item3;
		GameInventory itemInventoryLeft = gameInventory;
		GameInventory itemInventoryRight = obj.Item5;
		GameSlotInventory itemInventoryNote = obj.Item6;
		itemInventoryNote.mayInventoryAddItemFunc = (GameItem item, GameInventory _) => item.identifier.Equals("postit");
		itemInventoryNote.SetBackgroundFadeSprite("Items/items_tool", "postit", 0.5f, 0.5f);
		// Junk is accepted only while a junk module is installed. All other inputs are fixed
		// identifiers, and every input must be owned.
		itemInventoryLeft.mayInventoryAddItemFunc = (GameItem item, GameInventory _) => GeneralHelper.IsItemOwned(item) && ((item.identifier.Equals("junk") && HaveJunkModule(itemInventoryModule)) || item.identifier.Equals("scrap_metal") || item.identifier.Equals("common_ore") || item.identifier.Equals("flux_agent") || item.identifier.Equals("advanced_flux_agent"));
		// The player cannot drop anything into the output grid; the cycle callback opens it only
		// for its own results.
		itemInventoryRight.mayInventoryAddItemFunc = (GameItem _, GameInventory _) => false;
		GameItem furnace = ItemDirectory.CreateEmptyItem().SetContentWindow(pixelWindow).SetSpriteAndShape("Items/items_tool2", "furnace");
		furnace.name = LocHelper.GetLocalizedItem("item_furnace_name");
		furnace.shortDescription = LocHelper.GetLocalizedItem("item_furnace_desc");
		furnace.unitValue = 200L;
		furnace.EnableTag("CONTAINER_TAG");
		furnace.EnableTag("STANDARD_MACHINE_TAG");
		furnace.EnableTag("manufacture");
		MachineHelper.SetupBatterySlot(itemInventoryBattery, furnace);
		// The furnace is set up with a base power draw of 8.
		MachineryHelper.InitMachinery(furnace, 8);
		string[] includedTags = new string[2] { "MODULE_TYPE_UNIVERSAL", "MODULE_TYPE_FURNACE" };
		// Only items tagged as universal or furnace modules may enter the module grid.
		ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, includedTags, true);
		itemInventoryModule.onSlotAddItemEndFunc = delegate(GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
		{
			ModuleEffectHelper.OnAddedModuleToGrid(addedItem, furnace, itemInventoryModule.childItems);
			if (addedItem.IsTag("MODULE_TAG"))
			{
				ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, furnace);
				ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, furnace);
			}
			// Power usage is refreshed after every module change, because module effects feed the
			// machine's draw.
			MachineryHelper.UpdatePowerUsageProcessTypeMachine(furnace);
		};
		itemInventoryModule.onSlotRemoveItemEndFunc = delegate(GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
		{
			ModuleEffectHelper.OnRemovedModuleFromGrid(addedItem, furnace, itemInventoryModule.childItems);
			if (addedItem.IsTag("MODULE_TAG"))
			{
				ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, furnace);
				ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, furnace);
			}
			MachineryHelper.UpdatePowerUsageProcessTypeMachine(furnace);
		};
		furnace.onCycleEndSlotItemFunc = delegate(GameItem item, GameInventory parentInventory, SlotMarker slot)
		{
			// The output grid is opened for this cycle only and locked again at the end of the
			// callback, after both the smelting and slag paths.
			itemInventoryRight.mayInventoryAddItemFunc = (GameItem output, GameInventory _) => GeneralHelper.IsItemOwned(output) && output.IsGameItemType("MATERIAL");
			// A throwaway ingot tests whether the output has room and is destroyed right away.
			// Without room, nothing is processed.
			GameItem testIngot = DirectoryMaster.Item("metal_ingot", true);
			bool canAcceptIngot = GraphUtils.CanAccept(itemInventoryRight, testIngot);
			testIngot.Destroy();
			if (canAcceptIngot)
			{
				List<GameItem> scrapMetalItems = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryLeft, (GameItem child) => child.identifier == "scrap_metal");
				List<GameItem> commonOreItems = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryLeft, (GameItem child) => child.identifier == "common_ore");
				List<GameItem> list = scrapMetalItems.Concat(commonOreItems).ToList();
				GameItem fluxAgentItem = GraphUtils.FindChildType<GameItem>(itemInventoryLeft, (GameItem child) => child.identifier == "flux_agent");
				GameItem advancedFluxAgentItem = GraphUtils.FindChildType<GameItem>(itemInventoryLeft, (GameItem child) => child.identifier == "advanced_flux_agent");
				GameItem blastModule = GraphUtils.FindChildType<GameItem>(itemInventoryModule, (GameItem child) => child.identifier == "furnace_module_blast");
				GameItem slagModule = GraphUtils.FindChildType<GameItem>(itemInventoryModule, (GameItem child) => child.identifier == "furnace_module_junk");
				bool isCycleEnded = false;
				// A normal smelt needs 2 metal inputs. With the blast module it needs 3 and yields
				// a second ingot.
				int requiredItemCount = 2;
				if (blastModule != null)
				{
					requiredItemCount = 3;
				}
				if (list.Count >= requiredItemCount && itemInventoryBattery.childItem != null)
				{
					int drawPower = MachineryHelper.GetMachinePowerUsage(item);
					if (PowerHelper.DrawPowerSource(itemInventoryBattery.childItem, drawPower))
					{
						// The cap is the quality bonus in whole hundreds, e.g. 250 gives 2, and
						// the blast module lowers it by 1. Advanced flux lifts a cap below 1 to 1
						// without being used up. Plain flux does the same but is destroyed, and
						// only when it is actually needed.
						int qualityCap = MachineryHelper.GetCurrentQualityBonus(furnace) / 100;
						if (blastModule != null)
						{
							qualityCap--;
						}
						if (advancedFluxAgentItem != null)
						{
							if (qualityCap < 1)
							{
								qualityCap = 1;
							}
						}
						else if (fluxAgentItem != null && qualityCap < 1)
						{
							qualityCap = 1;
							fluxAgentItem.Destroy();
						}
						// The inputs are taken from the end of a list of scrap followed by ore, so
						// ore is used first. With 3 scrap, 2 ore and 2 needed, both ores are
						// smelted.
						List<GameItem> inputMaterials = list.GetRange(list.Count - requiredItemCount, requiredItemCount);
						GameItem ingot = DirectoryMaster.Item("metal_ingot", true);
						IngotPurityHelper.SetPurityFromInput(ingot, inputMaterials, qualityCap);
						GraphUtils.EmporiumTryAdd(itemInventoryRight, ingot);
						if (blastModule != null)
						{
							GameItem bonusIngot = DirectoryMaster.Item("metal_ingot", true);
							IngotPurityHelper.SetPurityFromInput(bonusIngot, inputMaterials, qualityCap);
							GraphUtils.EmporiumTryAdd(itemInventoryRight, bonusIngot);
						}
						foreach (GameItem inputMaterial in inputMaterials)
						{
							inputMaterial.Destroy();
						}
						isCycleEnded = true;
						MachineHelper.OnMachineActioned(furnace, itemInventoryModule);
					}
				}
				// Slag processing runs only when no smelt happened this cycle. It turns 6 junk
				// into 4 scrap metal, checking room with a single probe scrap.
				if (!isCycleEnded && slagModule != null)
				{
					List<GameItem> slagItems = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryLeft, (GameItem child) => child.identifier == "junk");
					if (slagItems.Count >= 6 && itemInventoryBattery.childItem != null)
					{
						GameItem testScrap = DirectoryMaster.Item("scrap_metal", true);
						bool canAcceptScrap = GraphUtils.CanAccept(itemInventoryRight, testScrap);
						testScrap.Destroy();
						int drawPower2 = MachineryHelper.GetMachinePowerUsage(item);
						if (canAcceptScrap && PowerHelper.DrawPowerSource(itemInventoryBattery.childItem, drawPower2))
						{
							for (int j = 0; j < 6; j++)
							{
								slagItems[j].Destroy();
							}
							for (int i = 0; i < 4; i++)
							{
								GameItem scrapMetal = DirectoryMaster.Item("scrap_metal", true);
								GraphUtils.EmporiumTryAdd(itemInventoryRight, scrapMetal);
							}
							MachineHelper.OnMachineActioned(furnace, itemInventoryModule);
						}
					}
				}
			}
			itemInventoryRight.mayInventoryAddItemFunc = (GameItem _, GameInventory _) => false;
		};
		return furnace;
	}

	public static void Produce()
	{
	}

	public static (PixelWindow, GameSlotInventory, GameInventory, GameGridInventory, GameInventory, GameSlotInventory) CreateMachineInventoryWindow(int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth = 5)
	{
		GameSlotInventory itemInventoryBattery = new GameSlotInventory();
		// The module grid's shape comes from a mask string with a width of 7, while the input and
		// output grids are 9x6.
		GameGridInventory itemInventoryModule = new GameGridInventory("10000010001000001110000010001000001", 7);
		GameGridInventory itemInventoryLeft = new GameGridInventory(9, 6);
		GameGridInventory itemInventoryRight = new GameGridInventory(9, 6);
		GameSlotInventory itemInventoryNote = new GameSlotInventory();
		PixelWindow pixelWindow = MachineHelper.CreateMachineryWindow(isDraggable, MachineHelper.PowerPanel(itemInventoryBattery), MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_furnace_label_module"), itemInventoryModule, "module", styleInventories: true), MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_furnace_label_input"), itemInventoryLeft, "input", styleInventories: true), MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_furnace_label_output"), itemInventoryRight, "output", styleInventories: true), MachineHelper.NotePanel(itemInventoryNote));
		return (pixelWindow, itemInventoryBattery, itemInventoryModule, itemInventoryLeft, itemInventoryRight, itemInventoryNote);
	}

	public static GameItem CreateNote()
	{
		// Produces the furnace instruction note: an important zero-value document built on the
		// "postit" item, which the note slot accepts.
		GameItem gameItem = DirectoryMaster.Item("postit", true);
		gameItem.name = LocHelper.GetLocalizedItem("item_furnace_instruction_name");
		gameItem.flavorText = LocHelper.GetLocalizedItem("item_furnace_instruction_flavor");
		gameItem.shortDescription = LocHelper.GetLocalizedItem("item_furnace_instruction_short");
		gameItem.SetGameItemType("DOCUMENT");
		gameItem.EnableTag("IMPORTANT_TAG");
		gameItem.unitValue = 0L;
		return gameItem;
	}

	public static bool HaveJunkModule(GameInventory moduleInventory)
	{
		// Returns whether the module grid holds an item with the junk module identifier. The input
		// filter and the slag path both depend on this.
		return GraphUtils.FindChildType<GameItem>(moduleInventory, (GameItem item) => item.identifier == "furnace_module_junk") != null;
	}
}
