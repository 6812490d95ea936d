/*
 * Builds two station machines that run on an inserted power source. One is a water fountain that
 * refills a liquid container or restores every player character's thirst; the other is a dispenser
 * that produces a food item. Each factory takes a prebuilt window with its slots and buttons from
 * DirectoryUtils, blocks removal of the machine item, and wires button callbacks. Those callbacks
 * find the first tagged item in each slot, compute an amount, then remove energy through
 * PowerHelper. In the fountain, one energy unit is worth 100 millilitres of water or 100 thirst
 * points.
 */
using System.Collections.Generic;
using UnityEngine;

public class StationMachinery : ItemDirectory
{
	protected override void InitDirectory()
	{
		Add("water_fountain", () => CreateWaterFountain());
		Add("nutrition_paste_dispencer", () => CreateNutritionPasteDispencer());
	}

	#region Individual directory item

	/// <summary>
	/// isPaying changes only the display name. The registration passes no argument, so the
	/// registered entry gets the default of false.
	/// </summary>
	private GameItem CreateWaterFountain(bool isPaying = false)
	{
		(PixelWindow window, GameSlotInventory itemInventoryLeft, GameSlotInventory itemInventoryRight, ButtonElement fillButton, ButtonElement drinkButton) = DirectoryUtils.CreateWaterFountainWindow();
		GameItem item = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_machine", "automatic_meat_processor");
		itemInventoryLeft.SetBackgroundFadeSprite("Items/items_food", "water_bottle_full_premium", 0.5f, 0.5f);
		itemInventoryRight.SetBackgroundFadeSprite("Items/itematlas", "energy_credit", 0.5f, 0.5f);

		item.mayInventoryRemoveItemFunc = (GameItem _, GameInventory _) => false;
		fillButton.SetColor(ButtonElement.Color.Red);
		drinkButton.SetColor(ButtonElement.Color.Red);
		// Button colours track slot contents. An addition to either slot has the helper
		// re-evaluate the fill button, and an addition to the energy slot also re-evaluates the
		// drink button. A removal turns the buttons that depend on that slot red.
		itemInventoryLeft.onSlotAddItemEndFunc += delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
		{
			StationMachinerieHelper.WaterFountainUpdateFillButton(fillButton, itemInventoryLeft, itemInventoryRight);
		};
		itemInventoryLeft.onSlotRemoveItemEndFunc += delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
		{
			fillButton.SetColor(ButtonElement.Color.Red);
		};
		itemInventoryRight.onSlotAddItemEndFunc += delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
		{
			StationMachinerieHelper.WaterFountainUpdateFillButton(fillButton, itemInventoryLeft, itemInventoryRight);
			StationMachinerieHelper.WaterFountainUpdateDrinkButton(drinkButton, itemInventoryRight);
		};

		itemInventoryRight.onSlotRemoveItemEndFunc += delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
		{
			fillButton.SetColor(ButtonElement.Color.Red);
			drinkButton.SetColor(ButtonElement.Color.Red);
		};

		if (isPaying)
		{
			item.name = "Paying Water Fountain";
		}
		else
		{
			item.name = "Water Fountain";
		}
		// The left slot admits only items tagged LIQUID_CONTAINER_TAG and the right slot only
		// items tagged power_source_item, the same tags the callbacks search for.
		ContainerHelper.AllowOnlyTaggedItem(itemInventoryLeft, "LIQUID_CONTAINER_TAG", false, false);
		ContainerHelper.AllowOnlyTaggedItem(itemInventoryRight, "power_source_item", false, false);

		// Conversion rate captured by both button callbacks: 100 millilitres or thirst points per
		// energy unit.
		int mlPerEnergy = 100;
		fillButton.SetCallback(() =>
		{
			List<GameItem> liquidContainer = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryLeft, (item) => item.IsTag("LIQUID_CONTAINER_TAG"));
			List<GameItem> energyContainer = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryRight, (item) => item.IsTag("power_source_item"));
			// Both slots must hold a tagged item, or the press does nothing; only the first match
			// in each slot is used.
			if (liquidContainer.Count != 0 && energyContainer.Count != 0)
			{
				int capacity = energyContainer[0].GetTagReadonly("power_source_item_energy").GetInt();
				int containerEmptySpace = liquidContainer[0].GetTagReadonly("LIQUID_CONTAINER_MAX").GetInt() - liquidContainer[0].GetTagReadonly("LIQUID_CONTAINER_CURRENT").GetInt();
				int potentialLIQUID = mlPerEnergy * capacity;
				int energyUsed = 0;
				int liquidUsed = 0;
				// Here liquidUsed holds the energy units removed and energyUsed the millilitres
				// added. With 3 energy and 250 ml free, 300 > 250, so 250 ml are added and 250 /
				// 100 = 2 energy removed. With 2 energy and 500 ml free, 200 ml are added and both
				// units are removed.
				if (potentialLIQUID > containerEmptySpace)
				{
					energyUsed = containerEmptySpace;
					liquidUsed = containerEmptySpace / mlPerEnergy;
				}
				else
				{
					energyUsed = potentialLIQUID;
					liquidUsed = capacity;
				}

				PowerHelper.TryRemoveEnergy(energyContainer[0], liquidUsed);
				LiquidContainerHelper.AddLiquid(liquidContainer[0], energyUsed);

			}

		});
		drinkButton.SetCallback(() =>
		{
			List<GameCharacterItem> characters = GameMaster.current.raidManager.GetAllPlayerCharacters();
			List<GameItem> energyContainer = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryRight, (item) => item.IsTag("power_source_item"));
			if (characters.Count != 0 && energyContainer.Count != 0)
			{
				int thirstNeeded = 0;
				foreach (GameCharacterItem character in characters)
				{
					thirstNeeded += (character.maxThirst - character.currentThirst);
				}
				int availableEnergy = energyContainer[0].GetTagReadonly("power_source_item_energy").GetInt();
				int requiredEnergy = 0;
				// When the total deficit is below what the energy can cover, every character is
				// filled and energy is charged by integer division. For example, a 250-point
				// deficit with 5 energy costs 2 units.
				if (thirstNeeded < availableEnergy * mlPerEnergy)
				{
					requiredEnergy = thirstNeeded / mlPerEnergy;
					foreach (GameCharacterItem character in characters)
					{
						character.currentThirst = character.maxThirst;
					}
				}
				else
				{
					// Otherwise 100 is handed out per energy unit, round-robin, skipping full
					// characters and capping each at max. With 3 energy and 2 characters, the first
					// gains 200 and the second 100. The loop always ends because the deficit is at
					// least 100 per energy unit, so someone is still thirsty while energy remains.
					while (availableEnergy >= 1)
					{
						foreach (GameCharacterItem character in characters)
						{
							if (availableEnergy >= 1 && character.currentThirst < character.maxThirst)
							{
								character.currentThirst += mlPerEnergy;
								if (character.currentThirst > character.maxThirst)
								{
									character.currentThirst = character.maxThirst;
								}

								availableEnergy = availableEnergy - 1;
								requiredEnergy++;
							}
						}
					}

				}

				// Energy is removed in one call after thirst is applied, and the drink sound plays
				// on every press that passes the check, whichever branch ran.
				PowerHelper.TryRemoveEnergy(energyContainer[0], requiredEnergy);
				AudioManager.Instance.TryPlayOne(new string[] { "drink" });
			}


		});
		return item;
	}

	private GameItem CreateNutritionPasteDispencer()
	{
		(PixelWindow window, GameSlotInventory itemInventoryLeft, GameSlotInventory itemInventoryRight, ButtonElement button) = DirectoryUtils.CreatePasteDispencerWindow();
		GameItem item = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_machine", "automatic_meat_processor");
		item.name = "Nutrition Paste Dispencer";
		item.mayInventoryRemoveItemFunc = (GameItem _, GameInventory _) => false;
		itemInventoryLeft.SetBackgroundFadeSprite("Items/items_food", "water_bottle_full_premium", 0.5f, 0.5f);
		itemInventoryRight.SetBackgroundFadeSprite("Items/itematlas", "energy_credit", 0.5f, 0.5f);
		button.SetCallback(() =>
		{
			List<GameItem> containers = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryRight, (item) => item.IsTag("power_source_item"));
			List<GameItem> energyContainer = GraphUtils.FindAllChildrenType<GameItem>(itemInventoryRight, (item) => item.IsTag("power_source_item"));
			// Each press needs at least 10 energy in the first power source and costs exactly 10.
			// The produced galaxy_blend item is offered to the left slot.
			if (containers.Count != 0 && energyContainer.Count != 0 && containers[0].GetTagReadonly("power_source_item_energy").GetInt() >= 10)
			{
				GraphUtils.TryAcceptAll(itemInventoryLeft, DirectoryMaster.Item("galaxy_blend", true), -1);
				PowerHelper.TryRemoveEnergy(containers[0], 10);
			}
		});
		return item;
	}

	#endregion

}
