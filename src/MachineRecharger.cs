/*
 * Builds a recharger machine item whose grid inventory accepts only owned, non-disposable items
 * tagged as power sources. While power is on, its cycle-end callback charges each held power
 * source. Inventory add and remove callbacks revalidate the item and play insert or remove sounds.
 * The sprite callback stacks each held item's sprite, then the recharger top, then one green or
 * orange light per item when power is on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MachineRecharger
{
	public const int CHARGE_RATE = 3;

	public static GameItem Recharger()
	{
		var (pixelWindow, itemInventory) = CreateMachineInventoryWindow();
		// An item is accepted only if all three checks pass: it is owned, it is not a disposable
		// power source, and it carries the power_source_item tag.
		itemInventory.mayInventoryAddItemFunc = (GameItem item, GameInventory tarInventory) => GeneralHelper.IsItemOwned(item) && !PowerHelper.IsDisposablePowerSource(item) && item.IsTag("power_source_item");
		GameItem gameItem = ItemDirectory.CreateEmptyItem().SetContentWindow(pixelWindow).SetSpriteAndShape("Items/items_tool", "recharger_base");
		gameItem.name = LocHelper.GetLocalizedItem("item_recharger_name");
		gameItem.shortDescription = LocHelper.GetLocalizedItem("item_recharger_desc");
		gameItem.EnableTag("IMPORTANT_TAG", false);
		gameItem.unitValue = 150L;
		gameItem.SetGameItemType("MACHINE");
		gameItem.EnableTag("CONTAINER_TAG", false);
		gameItem.EnableTag("manufacture", false);
		AudioHelper.InitSmallMachine(gameItem);
		gameItem.onCycleEndSlotItemFunc = (GameItem item, GameInventory parentInventory, SlotMarker slot) => {
			if (PlayerStore.Instance.isPowerOn)
			{
				List<GameItem> childItems = itemInventory.childItems;
				foreach (GameItem gameItem2 in childItems)
				{
					// Children without the power source tag are skipped and receive no charge.
					if (!gameItem2.IsTag("power_source_item"))
					{
						continue;
					}
					// The charge per cycle is doubled from 3 to 6 once commercial power is
					// unlocked.
					if (NetworkUpgrade.IsCommercialPowerUnlocked())
					{
						PowerHelper.ChargeBattery(gameItem2, 6, false);
					}
					else
					{
						PowerHelper.ChargeBattery(gameItem2, 3, false);
					}
				}
			}
			// Validate runs at every cycle end, whether or not power is on.
			gameItem.Validate();
		};
		itemInventory.onSlotAddItemEndFunc = (GameItem item, GameInventory parentInventory, SlotMarker slot) =>
		{
			gameItem.Validate();
		};
		itemInventory.onSlotRemoveItemEndFunc = (GameItem item, GameInventory parentInventory, SlotMarker slot) =>
			{
				gameItem.Validate();
			};
		// Delegate.Combine appends the sound handler to any handler already set on
		// onSlotAddItemFunc, so earlier handlers keep running.
		itemInventory.onSlotAddItemFunc = (Action<GameItem, GameInventory, SlotMarker>)Delegate.Combine(itemInventory.onSlotAddItemFunc, (GameItem item, GameInventory _, SlotMarker _) =>
			{
				AudioManager.Instance.Play3("battery_insert");
			});
		itemInventory.onSlotRemoveItemFunc = (Action<GameItem, GameInventory, SlotMarker>)Delegate.Combine(itemInventory.onSlotRemoveItemFunc, (GameItem item, GameInventory _, SlotMarker _) =>
			{
				AudioManager.Instance.Play3("battery_removed");
			});
		gameItem.getItemSpriteModifierForItemFunc = (GameItem e) =>
		{
			List<ItemSpriteModifier> list = new List<ItemSpriteModifier>();
			int num = 0;
			List<GameItem> childItems = itemInventory.childItems;
			foreach (GameItem gameItem2 in childItems)
			{
				// Each child sprite is shifted 16 pixels right per position in the list; for
				// example, the third item (num 2) sits at x 32.
				list.Add(new ItemSpriteModifier(RenderHandler.LoadFromAtlas(gameItem2.spriteAtlasPath, gameItem2.spritePath), new Vector2(num * 16, 0f), 0, false, 0, false, Color.white));
				num++;
			}
			list.Add(new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/items_tool", "recharger_top"), new Vector2(0f, 0f), 0, false, 0, false, Color.white));
			// With power off, the result holds only the child sprites and the top, with no
			// indicator lights.
			if (!PlayerStore.Instance.isPowerOn)
			{
				return list;
			}
			num = 0;
			childItems = itemInventory.childItems;
			foreach (GameItem gameItem2 in childItems)
			{
				if (PowerHelper.IsPowerSourceFull(gameItem2))
				{
					// Each light sits 7 pixels into its item's 16-pixel column and 8 pixels down,
					// so the second item's light is at (23, -8). The light is green when the item
					// is full and orange otherwise.
					list.Add(new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/items_tool", "recharger_g"), new Vector2(7 + num * 16, -8f), 0, false, 0, false, Color.white));
				}
				else
				{
					list.Add(new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/items_tool", "recharger_o"), new Vector2(7 + num * 16, -8f), 0, false, 0, false, Color.white));
				}
				num++;
			}
			return list;
		};
		return gameItem;
	}

	public static (PixelWindow window, GameInventory inventoryOut) CreateMachineInventoryWindow(bool isDraggable = true, bool isCentered = true)
	{
		// The same grid object is shown in the window panel and returned to the caller. Callbacks
		// set on the returned inventory therefore act on the window's slots.
		GameGridInventory gameGridInventory = new GameGridInventory(4, 2);
		return (window: MachineHelper.CreateMachineryWindow(isDraggable, new MachineryPanel[] { MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_recharger_label_battery"), gameGridInventory, "batteries", true) }), inventoryOut: gameGridInventory);
	}
}
