/*
 * Gives food items their behaviour through tags and delegates: calories, canned and meat flags, a
 * freshness counter, and target-item handlers for water sources and cup noodles. Tooltips and
 * freshness labels read those same tags back. Splitting a food item spreads its "add_thirst" value
 * over the current party.
 */
using System;


public static class FoodItemHelper {
	
	public const string EDITABLE_TAG 				= "editable_item";
	public const int REQUIRED_WATER_VOLUME_RAMEN 	= 375;
	public const string BIO_PRINTABLE_TAG 			= "BIO_PRINTABLE_TAG";
	public const string FRESHNESS_TAG				= "FRESHNESS_TAG";
	public const string CANNED_FOOD_TAG				= "CANNED_FOOD_TAG";
	public const string MEAT_FOOD_TAG				= "MEAT_FOOD_TAG";
	public const string CALORIE_VALUE_TAG			= "CALORIE_VALUE_TAG";

	/// <summary>
	/// An item counts as meat either through MEAT_FOOD_TAG or through any non-empty MEAT_TYPE_TAG
	/// string.
	/// </summary>
	public static bool IsMeatFood(GameItem item){
		if (item.IsTag(FoodItemHelper.MEAT_FOOD_TAG)) {
			return true;
		} else {

			var tag = item.GetTagReadonly("MEAT_TYPE_TAG").GetString();
			if(tag != null && tag != ""){
				return true;
			}
		}

		return false;
	}

	public static void CreateFoodItemTooltip(RichTextBuilder builder, GameItem item) {

		if(item.IsTag(FoodItemHelper.CALORIE_VALUE_TAG)) {

			int value = item.GetTagReadonly(FoodItemHelper.CALORIE_VALUE_TAG).GetInt();
			// Only MEAT_FOOD_TAG selects the meat text, so an item that is meat only through
			// MEAT_TYPE_TAG gets the plain calorie line.
			var key = item.IsTag(MEAT_FOOD_TAG) ? "mech_food_calories_meat" : "mech_food_calories";
			builder.AddLine(" " + LocHelper.GetLocalizedMechanic(key, value), true, RenderHandler.ColorPalette.LightCyan);

		}
	}


	public static void InitWaterSource(GameItem item){

		// Can pour inside the canteen?
		item.mayThisTargetItemFunc 	+= (s, t) => t.IsTag("canteen");
		item.canThisTargetItemFunc 	+= (s, t) => t.IsTag("canteen");
		// The handlers are added with +=, so they run alongside any handlers already attached; the
		// water source item is destroyed once the canteen is filled.
		item.onThisTargetItemFunc 	+= delegate(GameItem s, GameItem t) {
			if (t.IsTag("canteen")) {
				CanteenHelper.FillCanteen(t, s);
				s.Destroy();
			}
		};
	}


	public static void CanCookCupNoodle(GameItem item){

		// Can Cook Cup Noodle?
		item.mayThisTargetItemFunc 	+= (s, t) => "cup_noodle".Equals(t?.identifier);
		item.canThisTargetItemFunc 	+= (s, t) => "cup_noodle".Equals(t?.identifier);
		item.onThisTargetItemFunc 	+= delegate (GameItem s, GameItem t) {
			// The "cooked" check keeps a noodle from being cooked twice, and water is removed only
			// after CanRemoveVolume confirms 375 units are there.
			if ("cup_noodle".Equals(t.identifier) && !t.IsTag("cooked") && LiquidContainerHelper.CanRemoveVolume(s, FoodItemHelper.REQUIRED_WATER_VOLUME_RAMEN)) {
				t.EnableTag("cooked");
				FoodItemDirectory.TransformEdible(t, FoodItemHelper.REQUIRED_WATER_VOLUME_RAMEN);
				LiquidContainerHelper.RemoveVolume(s, FoodItemHelper.REQUIRED_WATER_VOLUME_RAMEN);
			}
		};

	}
	
	public static void InitFreshFood(GameItem item, int freshness = 10) {
		item.EnableTag("FRESH_FOOD_TAG");
		item.ModifyTag(FoodItemHelper.FRESHNESS_TAG, state => { state.Enable().SetInt(freshness); });
	}

	public static void CloneFreshness(GameItem source, GameItem target){
		
		target.EnableTag("FRESH_FOOD_TAG");
		// Copies the source's freshness at the time of the call; later changes to the source do
		// not carry over.
		target.ModifyTag(FoodItemHelper.FRESHNESS_TAG, state => { state.Enable().SetInt(source.GetTagReadonly(FoodItemHelper.FRESHNESS_TAG).valueInt); });
	
	}
	public static string GetFreshnessString(GameItem item){
	
		int freshness = item.GetTagReadonly(FoodItemHelper.FRESHNESS_TAG).valueInt;

		// For example, 0 or less gives "rotten", 1–3 "spoiling", 4–7 "stale", 8–12 no label, and
		// 13 or more "fresh", so the default freshness of 10 shows nothing.
		if (freshness <= 0) {
			return "rotten";
		} else if (freshness <= 3) {
			return "spoiling";
		} else if (freshness <= 7) {
			return "stale";
		} else if (freshness <= 12 ) {
			return "";
		}
		return "fresh";
	}

	public static void SplitFood(GameItem item) {
		var members = MetaHelper.GetCurrentPartyGCI();
		// Integer division drops the remainder: 10 thirst shared by 3 members gives each 3, and
		// each result is capped at maxThirst.
		var thirstGain = item.GetTagReadonly("add_thirst").valueInt / members.Count;

		foreach (var gci in members) {
			gci.currentThirst += thirstGain;
			if (gci.currentThirst > gci.maxThirst) {
				gci.currentThirst = gci.maxThirst;
			}
		}
	}

	public static bool CanThisFoodBeSplited(GameItem item) {
		// Zero counts as splittable; only a negative thirst value is refused.
		return item.GetTagReadonly("add_thirst").valueInt >= 0;
	}

	public static void SetCalories(this GameItem item, int calories)
	{
		item.ModifyTag(FoodItemHelper.CALORIE_VALUE_TAG, state => { state.Enable().SetInt(calories); });
	}
	public static void InitFoodItem(this GameItem item, int calories, bool isCanned = false, bool isMeat = false) {

		
		// These flags are only ever switched on, so calling again with false leaves tags set by an
		// earlier call.
		if(isCanned) {
			item.EnableTag(FoodItemHelper.CANNED_FOOD_TAG);
		}
		if(isMeat) {
			item.EnableTag(FoodItemHelper.MEAT_FOOD_TAG);
		}

		item.ModifyTag(FoodItemHelper.CALORIE_VALUE_TAG, state => { state.Enable().SetInt(calories); });

	}

}
