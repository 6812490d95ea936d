/// <summary>
/// Builds the container items for this directory. Each key registered in InitDirectory maps to a
/// factory, and most factories create a grid inventory with DirectoryUtils.CreateInventoryWindow,
/// attach its window to a new item, then set sprite, localized text, value and tags. Back-worn bags
/// start from EquippableBack and end with ContainerHelper.InitBackpackItem. The loot boxes hand
/// their inventory to LockHelper.InitLockedContainerItem, and the seed packet and beer case limit
/// what their inventory accepts. Each factory call returns a new item with its own inventory, and
/// the beer case's inventory handlers capture only their own box.
/// </summary>
public class ContainerItemDirectory : ItemDirectory {
    protected override void InitDirectory() {
		// Each entry stores a lambda, so no item is built while the directory is filled, and every
		// run of a lambda yields a new item.
		Add("save_bag", () => SaveBag());
		Add("back_inv_save_bag", () => BackInvSaveBag());
		Add("hidden_save_bag", () => HiddenInvSaveBag());
		Add("showcase_save_bag", () => ShowcaseInvSaveBag());
		Add("sold_save_bag", () => SoldInvSaveBag());

		Add("fanny_pack", () => FannyPack());
		Add("satchel", () => Satchel());

		Add("kids_backpack", () => KidsBackpack());
		Add("kids_backpack_large", () => KidsBackpackLarge());
		Add("backpack_small", () => BackpackSmall());
		Add("backpack_medium", () => BackpackMedium());
		Add("backpack_medium_military", () => BackpackMediumMilitary());
		Add("backpack_large", () => BackpackLarge());
		Add("backpack_large_military", () => BackpackLargeMilitary());
		Add("nutrifruit_seed_packet", () => NutrifruitSeedPacket());
		Add("sec_box", () => SecLootBox());
		Add("evidence_box", () => EvidenceLootBox());
		// Unlike evidence_box, the evidence box handed to the locker helper is built at 10 by 7
		// instead of the default 7 by 5.
		Add("lou_locker", () => LouOperativeHelper.CreateLocker(EvidenceLootBox(10, 7)));
		Add("med_box", () => MedLootBox());
		Add("eng_box", () => EngLootBox());
		Add("service_box", () => ServiceLootBox());
		
		Add("beerCase", () => BeerCase());
		Add("luxury_supply_crate", () => LuxurySupplyCrate());
	}

	/// <summary>
	/// No content window is attached, so this crate gets no inventory. It is set up as stolen goods
	/// with 100 passed to StolenHelper and has IMPORTANT_TAG enabled.
	/// </summary>
	private GameItem LuxurySupplyCrate() {
		var item = Empty().SetSpriteAndShape("Items/items_container", "eleanor_box");
		item.name = LocHelper.GetLocalizedItem("item_luxury_supply_crate_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_luxury_supply_crate_desc");
		item.unitValue = 300;
		item.SetGameItemType("LUXURY_ITEM");
		item.SetGameItemType("HOUSEHOLD_GOOD");
		StolenHelper.InitStolenItem(item, 100);
		item.EnableTag("IMPORTANT_TAG", false);
		return item;
	}

	/// <summary>
	/// Shared starting point for every back-worn bag below: a blank item with the backpack and
	/// equippable tags enabled, to which each caller adds a content window and sprite.
	/// </summary>
	GameItem EquippableBack() {
		var item = Empty();
		item.EnableTag("backpack", false);
		item.EnableTag("equippable", false);
		return item;
	}

	GameItem BackpackSmall() {
		// A 6 by 6 grid. The inventory is held until the item is fully set up, then passed with it
		// to ContainerHelper.InitBackpackItem.
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(6, 6);
		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "simple_backpack");
		AudioHelper.InitBackpack(item);
		item.unitValue = 300;
		item.name = LocHelper.GetLocalizedItem("item_backpack_small_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_backpack_small_desc");

		ContainerHelper.InitBackpackItem(inventory, item);

		return item;
	}

	/// <summary>
	/// The save bags have value 0, a fixed English name instead of a localized one, and no audio or
	/// InitBackpackItem call. They differ only in grid size, here 24 by 10.
	/// </summary>
	GameItem SaveBag() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(24, 10);

		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "simple_backpack");
		item.unitValue = 0;
		item.name = "Save Bag";

		return item;
	}

	GameItem BackInvSaveBag() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(18, 4);

		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "simple_backpack");
		item.unitValue = 0;
		item.name = "Back Inv Save Bag";

		return item;
	}

	GameItem HiddenInvSaveBag() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(2, 2);

		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "simple_backpack");
		item.unitValue = 0;
		item.name = "Hidden Save Bag";

		return item;
	}

	GameItem ShowcaseInvSaveBag() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(9, 7);

		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "simple_backpack");
		item.unitValue = 0;
		item.name = "Hidden Save Bag";

		return item;
	}

	GameItem SoldInvSaveBag() {
		// The largest grid in this file, 40 by 40 cells.
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(40, 40);

		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "simple_backpack");
		item.unitValue = 0;
		item.name = "Hidden Save Bag";

		return item;
	}

	GameItem BackpackMedium() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(6, 9);
		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "simple_backpack_medium");
		AudioHelper.InitBackpack(item);
		item.unitValue = 450;
		item.name = LocHelper.GetLocalizedItem("item_backpack_medium_name");

		ContainerHelper.InitBackpackItem(inventory, item);

		return item;
	}

	GameItem BackpackMediumMilitary() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(6, 9);
		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "simple_backpack_medium_military");
		AudioHelper.InitBackpack(item);
		// The military variants add armor stats on top of the plain bag. This one has efficiency 5
		// and costs 3 accuracy and 2 dodge.
		ArmorHelper.InitArmorItem(item: item, defaultArmorValue: 200, efficiency: 5, mitigation: 50, protection: 0, resilience: 0, accuracyModifier: -3, dodgeModifier: -2);
		item.unitValue = 130;
		item.name = LocHelper.GetLocalizedItem("item_backpack_medium_military_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_backpack_medium_military_desc");

		ContainerHelper.InitBackpackItem(inventory, item);

		return item;
	}

	GameItem BackpackLarge() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(8, 9);
		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "simple_backpack_large");
		AudioHelper.InitBackpack(item);
		item.unitValue = 650;
		item.name = LocHelper.GetLocalizedItem("item_backpack_large_name");

		ContainerHelper.InitBackpackItem(inventory, item);

		return item;
	}

	GameItem BackpackLargeMilitary() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(7, 11);
		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "simple_backpack_large_military");
		AudioHelper.InitBackpack(item);
		// The large military bag uses a 7 by 11 grid instead of the plain large bag's 8 by 9. It
		// has efficiency 10 and heavier penalties: 4 accuracy and 3 dodge.
		ArmorHelper.InitArmorItem(item: item, defaultArmorValue: 200, efficiency: 10, mitigation: 50, protection: 0, resilience: 0, accuracyModifier: -4, dodgeModifier: -3);
		item.unitValue = 280;
		item.name = LocHelper.GetLocalizedItem("item_backpack_large_military_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_backpack_large_military_desc");

		ContainerHelper.InitBackpackItem(inventory, item);

		return item;
	}

	GameItem FannyPack() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(3, 3);
		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "fanny_pack");	
		item.EnableTag("backpack", false);
		item.EnableTag("equippable", false);
		// The fanny pack and satchel are the only items in this directory flagged as combat
		// backpacks.
		item.isCombatBackpack = true;
		item.unitValue = 50;
		AudioHelper.InitBackpack(item);
		item.name = LocHelper.GetLocalizedItem("item_fanny_pack_name");

		ContainerHelper.InitBackpackItem(inventory, item);

		return item;
	}

	GameItem Satchel() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(6, 3);
		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "satchel");	
		item.EnableTag("backpack", false);
		item.EnableTag("equippable", false);
		item.isCombatBackpack = true;
		item.unitValue = 150;
		AudioHelper.InitBackpack(item);
		item.name = LocHelper.GetLocalizedItem("item_satchel_name");

		ContainerHelper.InitBackpackItem(inventory, item);

		return item;
	}

	GameItem KidsBackpack() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(5, 5);
		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "junor_backpack1");
		
		AudioHelper.InitBackpack(item);
		item.unitValue = 200;
		item.name = LocHelper.GetLocalizedItem("item_kids_backpack_name");

		ContainerHelper.InitBackpackItem(inventory, item);

		return item;
	}

	GameItem KidsBackpackLarge() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(5, 6);
		var item = EquippableBack().SetContentWindow(window).SetSpriteAndShape("Items/items_backpack2", "junor_backpack2");
	
		AudioHelper.InitBackpack(item);
		item.unitValue = 250;
		item.name = LocHelper.GetLocalizedItem("item_kids_backpack_large_name");

		ContainerHelper.InitBackpackItem(inventory, item);

		return item;
	}

	GameItem NutrifruitSeedPacket() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(3, 3);
		// Built from Empty rather than EquippableBack, so the packet holds items but lacks the
		// backpack and equippable tags.
		var item = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_hydroponic_plant", "nutrifruit_seed_packet");
		
		item.name = LocHelper.GetLocalizedItem("item_nutrifruit_seed_packet_name");
		item.EnableManufacturer("pastel");
		item.unitValue = 1;
		item.SetGameItemType("SEED");

		ContainerHelper.InitContainerItem(inventory, item);
		// Only SEED-tagged items are accepted.
		ContainerHelper.AllowOnlyTaggedItem(inventory, "SEED");
		item.EnableTag("STORABLE_PACKAGE_TAG", false);
		// The tag is set here and again on whichever item onLoaded passes in, so a loaded packet
		// carries it as well.
		item.onLoaded += (GameItem loaded) => loaded.EnableTag("STORABLE_PACKAGE_TAG", false);

		return item;
	}

	GameItem SecLootBox() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(7, 5);

		var item = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_container", "sec_box");
		item.name = LocHelper.GetLocalizedItem("item_sec_box_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_sec_box_desc");

		// The security box is contraband at level 3 and locked with LOCK_ID_SEC, the same lock id
		// the evidence box uses.
		ContrabandHelper.InitContrabandItem(item, 3);
		item.unitValue = 200;
		LockHelper.InitLockedContainerItem(item, "LOCK_ID_SEC", inventory);

		return item;
	}
	
	GameItem EngLootBox() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(7, 5);

		var item = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_container", "eng_box");
		item.name = LocHelper.GetLocalizedItem("item_eng_box_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_eng_box_desc");
		item.flavorText = LocHelper.GetLocalizedItem("item_eng_box_flavor");

		item.unitValue = 200;
		// The eng, med and service boxes are locked, but unlike the sec and evidence boxes they
		// get no contraband setup.
		LockHelper.InitLockedContainerItem(item, "LOCK_ID_ENG", inventory);

		return item;
	}
	
	GameItem MedLootBox() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(7, 5);

		var item = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_container", "med_box");
		item.name = LocHelper.GetLocalizedItem("item_med_box_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_med_box_desc");
		item.flavorText = LocHelper.GetLocalizedItem("item_med_box_flavor");

		item.unitValue = 200;
		LockHelper.InitLockedContainerItem(item, "LOCK_ID_MED", inventory);

		return item;
	}

	GameItem EvidenceLootBox(int width = 7, int height = 5) {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(width, height);

		var item = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_container", "evidence_box");
		item.name = LocHelper.GetLocalizedItem("item_evidence_box_name");
		item.flavorText = LocHelper.GetLocalizedItem("item_evidence_box_flavor");
		item.shortDescription = LocHelper.GetLocalizedItem("item_evidence_box_desc");

		// Contraband level 2, one below the sec box.
		ContrabandHelper.InitContrabandItem(item, 2);
		item.unitValue = 200;
		LockHelper.InitLockedContainerItem(item, "LOCK_ID_SEC", inventory);

		return item;
	}
	
	GameItem ServiceLootBox() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(7, 5);

		var item = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_container", "service_box");
		item.name = LocHelper.GetLocalizedItem("item_service_box_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_service_box_desc");
		item.flavorText = LocHelper.GetLocalizedItem("item_service_box_flavor");
		
		item.unitValue = 175;
		LockHelper.InitLockedContainerItem(item, "LOCK_ID_SER", inventory);

		return item;
	}

	GameItem BeerCase() {
		var (window, inventory) = DirectoryUtils.CreateInventoryWindow(8, 4);

		// The frame starts at beer_case_0, which matches the empty inventory. UpdateBeerCaseSprite
		// later swaps the frame to the current item count.
		var box = Empty().SetContentWindow(window).SetSpriteAndShape($"Items/beer_case", $"beer_case_0");
		box.name = LocHelper.GetLocalizedItem("item_beer_case_name");

		box.EnableManufacturer("spacer");
		box.SetGameItemType("SUBSTANCE");
		box.SetGameItemType("ALCOHOL");
		box.SetGameItemType("BREVAGE");
		box.EnableTag("PRE_CONTAINER_TAG", false);	

		// Only items tagged RED_IMP_BEER_TAG may be placed in the case.
		ContainerHelper.AllowOnlyTaggedItem(inventory, "RED_IMP_BEER_TAG", true, false);

		// Handlers on both add and remove keep the sprite in step with the contents. Each one
		// captures this box, so the item redrawn is the one that owns the inventory.
		inventory.onSlotAddItemEndFunc += delegate(GameItem addedItem, GameInventory parentInventory, SlotMarker? slot)
		{
		    UpdateBeerCaseSprite(box, parentInventory);
		};
		
		inventory.onSlotRemoveItemEndFunc += (GameItem addedItem, GameInventory parentInventory, SlotMarker? slot) => UpdateBeerCaseSprite(box, parentInventory);

		box.unitValue = 1;

		return box;
	}

	/// <summary>
	/// Picks the frame from the child count: three items inside give beer_case_3. A frame must
	/// exist for every count the 8 by 4 grid can hold.
	/// </summary>
	private void UpdateBeerCaseSprite(GameItem gameItem, GameInventory itemInventory) {
		var children = itemInventory.childItems.Count;
		gameItem.SetSpriteAndShape($"Items/beer_case", $"beer_case_{children}");
	}
}
