/*
 * Builds a cage item whose window holds a grid for animals, a feed-dispenser slot with a blend
 * button, and a butcher slot wired through MachineAutoButcher. Cage state lives in three integer
 * tags (health, max health and size). The cycle-end handler, repair, upgrade, tooltip and
 * escape-chance code all read these tags. Size sets the grid's row count on load and on upgrade.
 * At each cycle end, living animals wear the cage down, and low health then raises the escape
 * chance. The lookup helpers find the grid and slots by body-storage index 0, 1 and 2, the order
 * in which CreateCageWindow passes its panels.
 */
using System;
using UnityEngine;

public class AnimalCage
{
	public const string CAGE_TAG = "CAGE_TAG";

	public const string ALLOWED_IN_CAGE_TAG = "ALLOWED_IN_CAGE_TAG";

	public const string CAGE_HEALTH_TAG = "CAGE_HEALTH_TAG";

	public const string CAGE_MAX_HEALTH_TAG = "CAGE_MAX_HEALTH_TAG";

	public const string CAGE_SIZE_TAG = "CAGE_SIZE_TAG";

	public const int STARTING_HEALTH = 100;

	public const int MAX_HEALTH = 100;

	/// <summary>
	/// Wear is divided by this using integer division, so a cycle with under 4 units of wear costs
	/// no health.
	/// </summary>
	public const int CAGE_WEAR_DIVISOR = 4;

	/// <summary>
	/// Repair restores this percentage of the current max health, e.g. 50% of 120 gives 60.
	/// </summary>
	public const int REPAIR_PERCENT_OF_MAX = 50;

	/// <summary>
	/// Each size upgrade adds this to both max health and current health.
	/// </summary>
	public const int UPGRADE_HEALTH_BONUS = 20;

	/// <summary>
	/// The grid always keeps this width; the size tag stores only the height, which starts at
	/// STARTING_HEIGHT.
	/// </summary>
	public const int STARTING_WIDTH = 10;

	public const int STARTING_HEIGHT = 3;

	/// <summary>
	/// Upper bound on the size tag, so a cage starting at height 3 can be upgraded at most 5 times.
	/// </summary>
	public const int MAX_SIZE = 8;

	public const int SIZE_PER_UPGRADE = 1;

	/// <summary>
	/// At or above this health the escape chance is 0; below it the chance runs from 5 up to 25 as
	/// health falls to zero.
	/// </summary>
	public const int ESCAPE_HEALTH_THRESHOLD = 20;

	public const int ESCAPE_CHANCE_AT_THRESHOLD = 5;

	public const int ESCAPE_CHANCE_AT_ZERO = 25;

	private const int COL_CAGE = 0;

	private const int COL_DISPENSER = 1;

	private const int COL_BUTCHER = 2;

	public static GameItem CreateAnimalCage()
	{
		PixelWindow contentWindow;
		GameInventory invCage;
		GameSlotInventory dispenserSlot;
		MachineryButton blendButton;
		GameSlotInventory slot;
		MachineryButton button;
		(contentWindow, invCage, dispenserSlot, blendButton, slot, button) = CreateCageWindow();
		GameItem machine = ItemDirectory.CreateEmptyItem().SetContentWindow(contentWindow).SetSpriteAndShape("Items/items_husbandry", "animal_cage");
		machine.name = LocHelper.GetLocalizedMechanic("husbandry_cage_name");
		machine.shortDescription = LocHelper.GetLocalizedMechanic("husbandry_cage_desc");
		machine.unitValue = 250L;
		machine.EnableTag("CAGE_TAG");
		// The three state tags are seeded here; the size tag starts at STARTING_HEIGHT to match
		// the grid built in CreateCageWindow.
		machine.ModifyTag("CAGE_HEALTH_TAG", delegate(TagState state)
		{
			state.Enable().SetInt(STARTING_HEALTH);
		});
		machine.ModifyTag("CAGE_MAX_HEALTH_TAG", delegate(TagState state)
		{
			state.Enable().SetInt(MAX_HEALTH);
		});
		machine.ModifyTag("CAGE_SIZE_TAG", delegate(TagState state)
		{
			state.Enable().SetInt(STARTING_HEIGHT);
		});
		AudioHelper.InitMetalMachine(machine);
		machine.EnableTag("CONTAINER_TAG");
		machine.EnableTag("IMPORTANT_TAG");
		// Items are accepted only when both cage and item are owned and the item is not a
		// container; machines are let in only if tagged ALLOWED_IN_CAGE_TAG.
		invCage.mayInventoryAddItemFunc = (Func<GameItem, GameInventory, bool>)((GameItem item, GameInventory _) => GeneralHelper.IsItemOwned(machine) && GeneralHelper.IsItemOwned(item) && !item.IsTag("CONTAINER_TAG") && (!item.IsGameItemType("MACHINE") || item.IsTag("ALLOWED_IN_CAGE_TAG")));
		machine.onCycleEndSlotItemFunc = delegate(GameItem curItem, GameInventory curInv, SlotMarker marker)
		{
			// Only living animals count toward wear, and one overcrowded animal doubles the wear
			// for the whole cage. Example: live sizes 3 and 5 with one overcrowded gives 8*2/4 = 4
			// damage, or 8/4 = 2 without overcrowding.
			GameGridInventory cageInventory = GetCageInventory(curItem);
			int livingSize = 0;
			bool anyOvercrowded = false;
			foreach (GameItem childItem in cageInventory.childItems)
			{
				if (childItem.IsTag("ANIMAL_ITEM_TAG") && !childItem.IsTag("ANIMAL_IS_DEAD_TAG"))
				{
					livingSize += childItem.GetItemSize();
					if (childItem.GetTagReadonly("ANIMAL_OVERCROWDING_TAG").GetInt() > 0)
					{
						anyOvercrowded = true;
					}
				}
			}
			// An empty cage, or one holding only dead animals, takes no wear.
			if (livingSize > 0)
			{
				int health = curItem.GetTagReadonly("CAGE_HEALTH_TAG").GetInt();
				int wear = (anyOvercrowded ? (livingSize * 2) : livingSize);
				wear /= CAGE_WEAR_DIVISOR;
				// Health is clamped at zero rather than going negative.
				int hp = Mathf.Max(0, health - wear);
				curItem.ModifyTag("CAGE_HEALTH_TAG", delegate(TagState state)
				{
					state.SetInt(hp);
				});
			}
		};
		// The grid is rebuilt at the starting height, so on load it is reshaped to the saved size
		// tag and then validated.
		machine.onLoaded = delegate(GameItem item)
		{
			item.EnableTag("IMPORTANT_TAG", setDirty: false);
			int cageSize = item.GetTagReadonly("CAGE_SIZE_TAG").GetInt();
			GameGridInventory cageInventory = GetCageInventory(item);
			cageInventory.SetShape(STARTING_WIDTH, cageSize);
			cageInventory.Validate();
			machine.contentWindow.Validate();
			machine.Validate();
		};
		// The dispenser slot takes only owned items tagged FEED_DISPENSER_TAG.
		dispenserSlot.mayInventoryAddItemFunc = (Func<GameItem, GameInventory, bool>)((GameItem item, GameInventory _) => GeneralHelper.IsItemOwned(machine, item) && item.IsTag("FEED_DISPENSER_TAG"));
		dispenserSlot.SetBackgroundFadeSprite("Items/items_husbandry", "animal_feeder");
		// Hides the blend button whenever no dispenser is slotted. It runs on slot add and remove,
		// after load, and once at creation.
		void RefreshBlendButton()
		{
			blendButton.SetHidden(DispenserIn(dispenserSlot) == null);
		}
		blendButton.SetCallback(delegate
		{
			GameItem gameItem = DispenserIn(dispenserSlot);
			if (gameItem != null)
			{
				MachineFeedDispenser.Blend(gameItem, MachineFeedDispenser.GetStorageGrid(gameItem));
			}
		});
		dispenserSlot.onSlotAddItemEndFunc = delegate
		{
			RefreshBlendButton();
		};
		dispenserSlot.onSlotRemoveItemEndFunc = delegate
		{
			RefreshBlendButton();
		};
		// Combined with the earlier onLoaded delegate instead of replacing it, so the grid reshape
		// still runs on load.
		machine.onLoaded = (Action<GameItem>)Delegate.Combine(machine.onLoaded, (Action<GameItem>)delegate
		{
			RefreshBlendButton();
		});
		RefreshBlendButton();
		MachineAutoButcher.SetupHostSlot(machine, slot, button);
		return machine;
	}

	/// <summary>
	/// Returns null only if the cage fails to spawn. If the dispenser fails to spawn, the cage
	/// comes back with an empty slot. The shabby flag applies to both items.
	/// </summary>
	public static GameItem SpawnCageWithDispenser(bool shabby = false)
	{
		GameItem gameItem = ItemSpawner.Spawn("animal_cage");
		if (gameItem == null)
		{
			return null;
		}
		if (shabby)
		{
			ItemFeatureHelper.SetShabby(gameItem);
		}
		GameItem gameItem2 = ItemSpawner.Spawn("livestock_feed_dispenser");
		if (gameItem2 != null)
		{
			if (shabby)
			{
				ItemFeatureHelper.SetShabby(gameItem2);
			}
			GraphUtils.TryAcceptAllOrDestroy(GetDispenserSlot(gameItem), gameItem2, "rancher starter cage");
		}
		return gameItem;
	}

	/// <summary>
	/// Example: health 10 gives Lerp(25, 5, 0.5) = 15; health 19 gives 6; health 0 gives 25.
	/// </summary>
	public static int GetEscapeChance(GameItem cage)
	{
		int health = cage.GetTagReadonly("CAGE_HEALTH_TAG").GetInt();
		if (health >= ESCAPE_HEALTH_THRESHOLD)
		{
			return 0;
		}
		return Mathf.RoundToInt(Mathf.Lerp(ESCAPE_CHANCE_AT_ZERO, ESCAPE_CHANCE_AT_THRESHOLD, (float)health / ESCAPE_HEALTH_THRESHOLD));
	}

	public static (PixelWindow contentWindow, GameInventory invCage, GameSlotInventory dispenserSlot, MachineryButton blendButton, GameSlotInventory butcherSlot, MachineryButton butcherButton) CreateCageWindow()
	{
		// The grid gets slot priority 1 while the dispenser and butcher slots get 2.
		GameGridInventory gameGridInventory = new GameGridInventory(STARTING_WIDTH, STARTING_HEIGHT);
		gameGridInventory.EnableTag("CAGE_TAG");
		gameGridInventory.slotPriorityFunc = (Func<GameItem, GameInventory, SlotMarker, int>)((GameItem _, GameInventory _, SlotMarker _) => 1);
		GameSlotInventory dispenserSlot = new GameSlotInventory();
		dispenserSlot.slotPriorityFunc = (Func<GameItem, GameInventory, SlotMarker, int>)((GameItem _, GameInventory _, SlotMarker _) => 2);
		MachineryButton blendButton = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_ras_btn_blend"));
		GridPixelElement gridPixelElement = new GridPixelElement(1, 2);
		gridPixelElement.SetSpacing(0, 4);
		gridPixelElement.Attach(new MachineryIntake(dispenserSlot, vents: true, styleInventories: true), 0, 0);
		gridPixelElement.Attach(blendButton, 0, 1);
		GameSlotInventory slot = new GameSlotInventory();
		slot.slotPriorityFunc = (Func<GameItem, GameInventory, SlotMarker, int>)((GameItem _, GameInventory _, SlotMarker _) => 2);
		MachineryButton button = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_auto_butcher_btn_butcher_now"));
		GridPixelElement gridPixelElement2 = new GridPixelElement(1, 2);
		gridPixelElement2.SetSpacing(0, 4);
		gridPixelElement2.Attach(new MachineryIntake(slot, vents: true, styleInventories: true), 0, 0);
		gridPixelElement2.Attach(button, 0, 1);
		// Panels are passed in the order cage, dispenser, butcher, the order the Get helpers rely
		// on when looking them up by index.
		return (contentWindow: MachineHelper.CreateMachineryWindow(canMove: true, new int[3] { 1, 0, 2 }, MachineHelper.Panel(LocHelper.GetLocalizedMechanic("husbandry_cage_inv_label"), gameGridInventory, "cage"), new MachineryPanel(LocHelper.GetLocalizedMechanic("mech_ras_label_dispenser"), gridPixelElement, "dispenser"), new MachineryPanel(LocHelper.GetLocalizedMechanic("mech_auto_butcher_label_slot"), gridPixelElement2, "butcher")), invCage: gameGridInventory, dispenserSlot, blendButton, butcherSlot: slot, butcherButton: button);
	}

	/// <summary>
	/// Yields null when storage 0 is not a grid inventory.
	/// </summary>
	public static GameGridInventory GetCageInventory(GameItem cage)
	{
		return MachineHelper.GetBodyStorage(cage, 0) as GameGridInventory;
	}

	public static GameSlotInventory GetDispenserSlot(GameItem cage)
	{
		// Takes the first slot-inventory child of the dispenser panel's element; null if the panel
		// is not a GridPixelElement or holds no slot.
		return (MachineHelper.GetBodyStorage(cage, 1) as GridPixelElement)?.children.Find((GraphNodeStorage n) => n is GameSlotInventory) as GameSlotInventory;
	}

	public static GameSlotInventory GetButcherSlot(GameItem cage)
	{
		return (MachineHelper.GetBodyStorage(cage, 2) as GridPixelElement)?.children.Find((GraphNodeStorage n) => n is GameSlotInventory) as GameSlotInventory;
	}

	/// <summary>
	/// Tolerates a null slot and returns the child only if it carries FEED_DISPENSER_TAG.
	/// </summary>
	private static GameItem DispenserIn(GameSlotInventory dispenserSlot)
	{
		GameItem gameItem = dispenserSlot?.childItem;
		if (gameItem == null || !gameItem.IsTag("FEED_DISPENSER_TAG"))
		{
			return null;
		}
		return gameItem;
	}

	/// <summary>
	/// Takes the cage's grid rather than the cage item; the grid's own CAGE_TAG (set in
	/// CreateCageWindow) is checked before climbing to the parent item.
	/// </summary>
	public static GameItem GetSlottedDispenser(GameInventory cageGrid)
	{
		if (cageGrid == null || !cageGrid.IsTag("CAGE_TAG"))
		{
			return null;
		}
		return DispenserIn(GetDispenserSlot(cageGrid.GetParentItem()));
	}

	public static bool CanUpgradeSize(GameItem cage)
	{
		if (cage == null)
		{
			return false;
		}
		return cage.GetTagReadonly("CAGE_SIZE_TAG").GetInt() < MAX_SIZE;
	}

	public static bool CanRepair(GameItem cage)
	{
		if (cage == null)
		{
			return false;
		}
		int health = cage.GetTagReadonly("CAGE_HEALTH_TAG").GetInt();
		int maxHealth = cage.GetTagReadonly("CAGE_MAX_HEALTH_TAG").GetInt();
		return health < maxHealth;
	}

	/// <summary>
	/// Does nothing at max size, in which case the ingot is not consumed. Example: size 3, health
	/// 90/100 becomes size 4, health 110/120, a 10x4 grid, and unit value +40.
	/// </summary>
	public static void UpgradeSize(GameItem cage, GameItem ingot)
	{
		if (!CanUpgradeSize(cage))
		{
			return;
		}
		int cageSize = cage.GetTagReadonly("CAGE_SIZE_TAG").GetInt();
		int size = Mathf.Min(cageSize + SIZE_PER_UPGRADE, MAX_SIZE);
		cage.ModifyTag("CAGE_SIZE_TAG", delegate(TagState state)
		{
			state.SetInt(size);
		});
		int newMaxHealth = cage.GetTagReadonly("CAGE_MAX_HEALTH_TAG").GetInt() + UPGRADE_HEALTH_BONUS;
		cage.ModifyTag("CAGE_MAX_HEALTH_TAG", delegate(TagState state)
		{
			state.SetInt(newMaxHealth);
		});
		int hp = Mathf.Min(cage.GetTagReadonly("CAGE_HEALTH_TAG").GetInt() + UPGRADE_HEALTH_BONUS, newMaxHealth);
		cage.ModifyTag("CAGE_HEALTH_TAG", delegate(TagState state)
		{
			state.SetInt(hp);
		});
		GetCageInventory(cage).SetShape(STARTING_WIDTH, size);
		cage.contentWindow.Validate();
		cage.unitValue += 40L;
		StartingPerkContent.ConsumeUpgradeMaterial(ingot);
		EmporiumAudioPlayer.Instance.ratchet.Play();
	}

	/// <summary>
	/// Does nothing when health is already full, so the scrap is destroyed only if a repair
	/// happens. Example: 30/120 becomes 90/120; 100/120 is capped at 120.
	/// </summary>
	public static void Repair(GameItem cage, GameItem scrapMetal)
	{
		if (!CanRepair(cage))
		{
			return;
		}
		int health = cage.GetTagReadonly("CAGE_HEALTH_TAG").GetInt();
		int maxHealth = cage.GetTagReadonly("CAGE_MAX_HEALTH_TAG").GetInt();
		int repairAmount = maxHealth * REPAIR_PERCENT_OF_MAX / 100;
		int hp = Mathf.Min(health + repairAmount, maxHealth);
		cage.ModifyTag("CAGE_HEALTH_TAG", delegate(TagState state)
		{
			state.SetInt(hp);
		});
		scrapMetal.Destroy();
	}

	public static void CreateTooltip(RichTextBuilder builder, GameItem item)
	{
		if (!item.IsTag("CAGE_TAG"))
		{
			return;
		}
		int health = item.GetTagReadonly("CAGE_HEALTH_TAG").GetInt();
		int maxHealth = item.GetTagReadonly("CAGE_MAX_HEALTH_TAG").GetInt();
		int cageSize = item.GetTagReadonly("CAGE_SIZE_TAG").GetInt();
		// Example: size 5 leaves 3 upgrades to show in the expand hint.
		int upgradesLeft = MAX_SIZE - cageSize;
		builder.AddLine(" ");
		builder.Add(LocHelper.GetLocalizedMechanic("husbandry_cage_durability"), RenderHandler.ColorPalette.LightCyan);
		builder.AddProgressBar((float)health / (float)maxHealth, 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan, null, " ");
		builder.AddLine("(" + health + "/" + maxHealth + ")", ignoreEmpty: true, RenderHandler.ColorPalette.LightCyan);
		MachineFeedDispenser.CreateSlottedTooltip(builder, DispenserIn(GetDispenserSlot(item)));
		builder.AddLine(" ");
		// For repair and expansion, either the hint or the matching finished message is shown,
		// never both.
		if (CanRepair(item))
		{
			builder.AddLine(LocHelper.GetLocalizedMechanic("husbandry_cage_repair_hint"), ignoreEmpty: true, RenderHandler.ColorPalette.LightBlue);
		}
		if (CanUpgradeSize(item))
		{
			builder.AddLine(LocHelper.GetLocalizedMechanic("husbandry_cage_expand_hint", upgradesLeft), ignoreEmpty: true, RenderHandler.ColorPalette.LightBlue);
		}
		if (!CanUpgradeSize(item))
		{
			builder.AddLine(LocHelper.GetLocalizedMechanic("husbandry_cage_max_size"), ignoreEmpty: true, RenderHandler.ColorPalette.Cyan);
		}
		if (!CanRepair(item))
		{
			builder.AddLine(LocHelper.GetLocalizedMechanic("husbandry_cage_fully_repaired"), ignoreEmpty: true, RenderHandler.ColorPalette.Cyan);
		}
	}
}
