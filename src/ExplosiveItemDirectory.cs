/// <summary>
/// Defines grenade and explosive items. The smoke grenade and flashbang may be selected from any
/// slot and may target only items tagged enemy. On targeting they ask the raid manager to cast
/// their ability and destroy themselves only when the cast succeeds. C4Breaching and C4Set are
/// contraband munitions with no targeting hooks, and lou_bomb comes from LouBombHelper.
/// </summary>
public class ExplosiveItemDirectory : ItemDirectory {
    protected override void InitDirectory() {
		Add("smoke_grenade", () => SmokeGrenade());
		Add("flashbang_grenade", () => Flashbang());
		Add("c4", () => C4Breaching());
		Add("c4_set", () => C4Set());
		Add("lou_bomb", () => LouBombHelper.CreateBomb());
	}

	GameItem SmokeGrenade() {
		var item = Empty().SetSpriteAndShape("Items/itematlas", "small_smoke");
		item.name = LocHelper.GetLocalizedItem("item_smoke_grenade_name");

		item.maySelectSlotItemFunc = (GameItem item, GameInventory inventory, SlotMarker? slot) => true;
		item.canSelectSlotItemFunc = (GameItem item, GameInventory inventory, SlotMarker? slot) => true;
		// The may and can checks both test the same enemy tag.
		item.mayItemTargetItemFunc = (GameItem s, GameItem t) => t.IsTag("enemy");
		item.canItemTargetItemFunc = (GameItem s, GameItem t) => t.IsTag("enemy");
		item.onItemTargetItemFunc = (GameItem s, GameItem t) => {
			var success = GameMaster.current.raidManager.CastAbility(s, t);
			// A failed cast keeps the grenade, and only a successful one consumes it.
			if (success) s.Destroy();
		};
		item.unitValue = 60;
		AudioHelper.InitGrenade(item);
		ContrabandHelper.InitContrabandItem(item, 2);

		item.SetGameItemType("WEAPON");
		item.SetGameItemType("MUNITION");
		item.EnableProficiency("TACTICAL_PROFICIENCY");
		
		item.SetType("TACTICAL_EQUIPMENT_TAG");

		return item;
	}

	/// <summary>
	/// A C4 whose only valid target is the character item found above it by FindParentType. It
	/// carries the c4 combat ability and is consumed on a successful cast, like the grenades.
	/// </summary>
	GameItem C4() {
		var item = Empty().SetSpriteAndShape("Items/itematlas", "c4");
		item.maySelectSlotItemFunc = (GameItem item, GameInventory inventory, SlotMarker? slot) => true;
		item.canSelectSlotItemFunc = (GameItem item, GameInventory inventory, SlotMarker? slot) => true;
		item.mayItemTargetItemFunc = (GameItem s, GameItem t) => GraphUtils.FindParentType<GameCharacterItem>(s) == t;
		item.canItemTargetItemFunc = (GameItem s, GameItem t) => GraphUtils.FindParentType<GameCharacterItem>(s) == t;
		item.onItemTargetItemFunc = (GameItem s, GameItem t) => {
			var success = GameMaster.current.raidManager.CastAbility(s, t);
			if (success) s.Destroy();
		};
		item.ability = DirectoryMaster.CombatAbility("c4");
		item.unitValue = 80;
		return item;
	}
	
	/// <summary>
	/// Breaching C4 shares the c4 sprite but sets no select, target or ability functions. It gets
	/// only a name, value 250, weapon and munition types and contraband level 3.
	/// </summary>
	GameItem C4Breaching() {
		var item = Empty().SetSpriteAndShape("Items/itematlas", "c4");
		item.name = LocHelper.GetLocalizedItem("item_c4_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_c4_desc");
		item.unitValue = 250;
		item.SetGameItemType("WEAPON");
		item.SetGameItemType("MUNITION");
		ContrabandHelper.InitContrabandItem(item, 3);
		return item;
	}
	
	GameItem C4Set() {
		var item = Empty().SetSpriteAndShape("Items/itematlas", "c4");
		item.name = LocHelper.GetLocalizedItem("item_c4_set_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_c4_set_desc");
		item.unitValue = 250;
		item.SetGameItemType("WEAPON");
		item.SetGameItemType("MUNITION");
		ContrabandHelper.InitContrabandItem(item, 3);
		return item;
	}

	GameItem Flashbang() {
		var item = Empty().SetSpriteAndShape("Items/itematlas", "small_flash");
		item.name = LocHelper.GetLocalizedItem("item_flashbang_grenade_name");

		item.maySelectSlotItemFunc = (GameItem item, GameInventory inventory, SlotMarker? slot) => true;
		item.canSelectSlotItemFunc = (GameItem item, GameInventory inventory, SlotMarker? slot) => true;
		item.mayItemTargetItemFunc = (GameItem s, GameItem t) => t.IsTag("enemy");
		item.canItemTargetItemFunc = (GameItem s, GameItem t) => t.IsTag("enemy");
		item.onItemTargetItemFunc = (GameItem s, GameItem t) => {
			var success = GameMaster.current.raidManager.CastAbility(s, t);
			if (success) s.Destroy();
		};
		item.unitValue = 85;
		ContrabandHelper.InitContrabandItem(item, 2);
		AudioHelper.InitGrenade(item);

		item.EnableProficiency("TACTICAL_PROFICIENCY");
		
		item.SetType("TACTICAL_EQUIPMENT_TAG");

		item.SetGameItemType("WEAPON");
		item.SetGameItemType("MUNITION");

		return item;
	}
}
