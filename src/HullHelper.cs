/*
 * Creates hull items and keeps their hull stats as tags on a GameItem: current integrity, maximum
 * integrity, armor and a maintenance rate. The four Init methods mark an item as a hull and write
 * one class's defaults. The repair, damage and max-reduction methods read those tags, adjust the
 * values and write them back. The tooltip and query methods only read them. The other methods read
 * the values the Init methods write, so an item is expected to go through one of the Init methods
 * first.
 */
using UnityEngine;
using static RenderHandler;

public class HullHelper {
	
	#region STATIC CONSTS
	
	/// <summary>
	/// These strings are the tag keys that every method here reads and writes. The maintenance key
	/// ends in INT but holds a double, set with SetDouble and read with GetDouble.
	/// </summary>
	public const string HULL_INTEGRITY_INT = "HULL_INTEGRITY_INT";
	public const string HULL_INTEGRITY_MAX_INT = "HULL_INTEGRITY_MAX_INT";
	public const string HULL_ARMOR_INT = "HULL_ARMOR_INT";
	public const string HULL_MAINTNANCE_RATE_INT = "HULL_MAINTNANCE_RATE_INT";

	public const int MAKESHIFT_HULL_DEFAULT_INTEGRITY = 50;
	/// <summary>
	/// Negative armor makes DamageHull add to each hit, so a makeshift hull takes 11 from a raw hit
	/// of 10.
	/// </summary>
	public const int MAKESHIFT_HULL_DEFAULT_ARMOR = -1;
	/// <summary>
	/// The maintenance rate multiplies repair amounts in RepairHull, so a repair of 10 restores 15
	/// on a makeshift hull.
	/// </summary>
	public const double MAKESHIFT_HULL_DEFAULT_MAINTNANCE_RATE = 1.5;

	public const int CIVILIAN_HULL_DEFAULT_INTEGRITY = 100;
	public const int CIVILIAN_HULL_DEFAULT_ARMOR = 0;
	public const double CIVILIAN_HULL_DEFAULT_MAINTNANCE_RATE = 1;

	public const int HEAVY_DUTY_HULL_DEFAULT_INTEGRITY = 125;
	public const int HEAVY_DUTY_HULL_DEFAULT_ARMOR = 1;
	public const double HEAVY_DUTY_HULL_DEFAULT_MAINTNANCE_RATE = 1;

	public const int ARMORED_HULL_DEFAULT_INTEGRITY = 150;
	public const int ARMORED_HULL_DEFAULT_ARMOR = 3;
	/// <summary>
	/// A rate of 0.5 halves repairs, and the result is truncated, so a repair of 1 on an armored
	/// hull restores (int)0.5, which is 0.
	/// </summary>
	public const double ARMORED_HULL_DEFAULT_MAINTNANCE_RATE = 0.5;

	#endregion

	#region FACTORIES

	public static void InitMakeshiftHull(GameItem item, GameInventory invModule) {

        //set default hull type stuff
        item.EnableTag("SYSTEM_TAG");
        item.EnableTag("SYSTEM_TAG_HULL");
        // The type string is the same as the hull tag name that is enabled just above.
        item.SetType("SYSTEM_TAG_HULL");

        // Max and current integrity get the same value, so a new hull starts undamaged:
        // IsHullIntact returns true and GetMissingHull returns 0.
        item.ModifyTag(
            tagName: HULL_INTEGRITY_MAX_INT,
            modifier: state => state.Enable().SetInt(MAKESHIFT_HULL_DEFAULT_INTEGRITY)
        );
        item.ModifyTag(
            tagName: HULL_INTEGRITY_INT,
            modifier: state => state.Enable().SetInt(MAKESHIFT_HULL_DEFAULT_INTEGRITY)
        );
        item.ModifyTag(
            tagName: HULL_ARMOR_INT,
            modifier: state => state.Enable().SetInt(MAKESHIFT_HULL_DEFAULT_ARMOR)
        );
        item.ModifyTag(
            tagName: HULL_MAINTNANCE_RATE_INT,
            modifier: state => state.Enable().SetDouble(MAKESHIFT_HULL_DEFAULT_MAINTNANCE_RATE)
        );
	}

	public static void InitCivilianHull(GameItem item, GameInventory invModule) {

        //set default hull type stuff
		item.EnableTag("SYSTEM_TAG");
		item.EnableTag("SYSTEM_TAG_HULL");
        item.SetType("SYSTEM_TAG_HULL");

		item.ModifyTag(
			tagName: HULL_INTEGRITY_MAX_INT,
			modifier: state => state.Enable().SetInt(CIVILIAN_HULL_DEFAULT_INTEGRITY)
		);
		item.ModifyTag(
			tagName: HULL_INTEGRITY_INT,
			modifier: state => state.Enable().SetInt(CIVILIAN_HULL_DEFAULT_INTEGRITY)
		);
		item.ModifyTag(
			tagName: HULL_ARMOR_INT,
			modifier: state => state.Enable().SetInt(CIVILIAN_HULL_DEFAULT_ARMOR)
		);	
		item.ModifyTag(
			tagName: HULL_MAINTNANCE_RATE_INT,
			modifier: state => state.Enable().SetDouble(CIVILIAN_HULL_DEFAULT_MAINTNANCE_RATE)
		);
	}

	public static void InitHeavyDutyHull(GameItem item, GameInventory invModule) {

        //set default hull type stuff
		item.EnableTag("SYSTEM_TAG");
		item.EnableTag("SYSTEM_TAG_HULL");
        item.SetType("SYSTEM_TAG_HULL");

		item.ModifyTag(
			tagName: HULL_INTEGRITY_MAX_INT,
			modifier: state => state.Enable().SetInt(HEAVY_DUTY_HULL_DEFAULT_INTEGRITY)
		);
		item.ModifyTag(
			tagName: HULL_INTEGRITY_INT,
			modifier: state => state.Enable().SetInt(HEAVY_DUTY_HULL_DEFAULT_INTEGRITY)
		);
		item.ModifyTag(
			tagName: HULL_ARMOR_INT,
			modifier: state => state.Enable().SetInt(HEAVY_DUTY_HULL_DEFAULT_ARMOR)
		);	
		item.ModifyTag(
			tagName: HULL_MAINTNANCE_RATE_INT,
			modifier: state => state.Enable().SetDouble(HEAVY_DUTY_HULL_DEFAULT_MAINTNANCE_RATE)
		);
	}

	public static void InitArmoredHull(GameItem item, GameInventory invModule) {

        //set default hull type stuff
        item.EnableTag("SYSTEM_TAG");
		item.EnableTag("SYSTEM_TAG_HULL");
        item.SetType("SYSTEM_TAG_HULL");

        item.ModifyTag(
			tagName: HULL_INTEGRITY_MAX_INT,
			modifier: state => state.Enable().SetInt(ARMORED_HULL_DEFAULT_INTEGRITY)
		);
		item.ModifyTag(
			tagName: HULL_INTEGRITY_INT,
			modifier: state => state.Enable().SetInt(ARMORED_HULL_DEFAULT_INTEGRITY)
		);
		item.ModifyTag(
			tagName: HULL_ARMOR_INT,
			modifier: state => state.Enable().SetInt(ARMORED_HULL_DEFAULT_ARMOR)
		);	
		item.ModifyTag(
			tagName: HULL_MAINTNANCE_RATE_INT,
			modifier: state => state.Enable().SetDouble(ARMORED_HULL_DEFAULT_MAINTNANCE_RATE)
		);
	}

	#endregion

	#region INT MANIPULATION

	//NOTE: heals up to max
	public static void RepairHull(GameItem item, int repairAmount) {

		//gather starting data
        int current = item.GetTagReadonly(tagName: HULL_INTEGRITY_INT).GetInt();
		int max = item.GetTagReadonly(tagName: HULL_INTEGRITY_MAX_INT).GetInt();
		double maint = item.GetTagReadonly(tagName: HULL_MAINTNANCE_RATE_INT).GetDouble();

		//calc healing
		current += (int)(repairAmount * maint);
		// The repair is scaled by the maintenance rate, truncated toward zero, then capped at max.
		// For example, current 40, max 50, repair 10 at rate 1.5 gives 40 + 15 = 55, which is
		// capped to 50.
		if(current > max) {
			current = max;
		}

        //modify tag
        item.ModifyTag(
            tagName: HULL_INTEGRITY_INT,
            modifier: state => state.Enable().SetInt(current)
            );
    }

	public static void RemoveMaxHull(GameItem item, int amount) {

		//collect initial data
        int current = item.GetTagReadonly(tagName: HULL_INTEGRITY_INT).GetInt();
		int max = item.GetTagReadonly(tagName: HULL_INTEGRITY_MAX_INT).GetInt();

		//gather new value
		int newMax = max - amount;
		// Max never drops below 1. For example, max 50 minus 80 gives -30, which is clamped to 1.
		if(newMax < 1) {
			newMax = 1;
		}

		//modify tag for *max* hull value
		item.ModifyTag(
			tagName: HULL_INTEGRITY_MAX_INT,
			modifier: state => state.Enable().SetInt(newMax)
		);

		//if *current* "hull" is **greater** than *max* hull, drag it down to the new value
		if(newMax < current) {
			// Current is only lowered here, never raised. With current 40 and a new max of 30,
			// current becomes 30. With current 20, it stays 20 and the hull now reads as damaged
			// by 10.
			item.ModifyTag(
				tagName: HULL_INTEGRITY_INT,
				modifier: state => state.Enable().SetInt(newMax)
			);
		}
	}

	// NOTE: Given a raw "amount" of damage, subtract the armor from that damage.
	//       Edge case: -1 armor. Negative armor will actually *increase* damage taken.
	//
	// NOTE: Returns boolean indicating whether or not the hull integrity value 
	//       has dropped to 0 or below.
	//
	//       If this returns `true`, then caller should generally accees
	//       game logic, such as destruction.
	public static bool DamageHull(GameItem item, int damageAmount) {

		//Collect initial data
        int current = item.GetTagReadonly(tagName: HULL_INTEGRITY_INT).GetInt();
        int armor = item.GetTagReadonly(tagName: HULL_ARMOR_INT).GetInt();
		
		//process damage
		damageAmount -= armor;
		// Damage is floored at zero, so armor larger than the hit cannot heal. Armor 3 against a
		// hit of 2 gives -1, which becomes 0. Armor -1 against a hit of 10 gives 11.
		if(damageAmount < 0) {
			damageAmount = 0;
		}

		//process amount
		current -= damageAmount;
		// Integrity is stored as 0 rather than a negative number, and true is returned both at
		// exactly zero and on overshoot. For example, current 5 and damage 8 stores 0 and returns
		// true.
		if(current <= 0) {
			item.ModifyTag(
				tagName: HULL_INTEGRITY_INT,
				modifier: state => state.SetInt(0)
				);
			return true;
		}

        //modify tag
		else {
			item.ModifyTag(
				tagName: HULL_INTEGRITY_INT,
				modifier: state => state.SetInt(current)
				);
			return false;
		}
	}

	#endregion

	#region TOOLTIP GENERATION

	public static void CreateHullSystemTooltip(RichTextBuilder builder, GameItem item) {
		
		//fetch data
			int currentHull = item.GetTagReadonly(HullHelper.HULL_INTEGRITY_INT).GetInt();
			int maxHull = item.GetTagReadonly(HullHelper.HULL_INTEGRITY_MAX_INT).GetInt();
			// The maintenance rate is shown as its raw double value, for example 1.5 or 0.5.
			double maintnance = item.GetTagReadonly(HullHelper.HULL_MAINTNANCE_RATE_INT).GetDouble();
			int armor = item.GetTagReadonly(HullHelper.HULL_ARMOR_INT).GetInt();
		
		//Seperator
			builder.AddLine(" ", true, ColorPalette.LightCyan);
		
		//Hull *integrity* bar
			builder.Add(
				"Hull Integrity: ", ColorPalette.LightCyan
				);
			// The fill fraction divides current by max as floats, so 25 of 50 gives 0.5 instead of
			// the 0 that integer division would give.
			builder.AddProgressBar(
				currentHull / (float)maxHull, 10, 
				ColorPalette.LightCyan, 
				ColorPalette.VeryDarkCyan, 
				null, " ", true, false
				);
			builder.AddLine(
				"(" + currentHull + "/" + ((float)maxHull) + ")", true, ColorPalette.LightCyan
				);

		//Hull *total values*
			builder.AddLine(
				"Maintnance Rate: " + maintnance, true, ColorPalette.LightCyan
			);
			builder.AddLine(
				"Armor: " + armor, true, ColorPalette.LightCyan
			);
	}

	#endregion

	#region LOGIC

	//if max hull & current hull are equal, hull is not damaged
	public static bool IsHullIntact(GameItem item) {
		int current = item.GetTagReadonly(HullHelper.HULL_INTEGRITY_INT).GetInt();
		int max = item.GetTagReadonly(HullHelper.HULL_INTEGRITY_MAX_INT).GetInt();
		// Only exact equality counts as intact. GetMissingHull returns zero in exactly the same
		// cases.
		if(current == max) {
			return true;
		}
		return false;
	}

	//same as above, but also *gets* the remainig dif
	public static int GetMissingHull(GameItem item) {
		int current = item.GetTagReadonly(HullHelper.HULL_INTEGRITY_INT).GetInt();
		int max = item.GetTagReadonly(HullHelper.HULL_INTEGRITY_MAX_INT).GetInt();
		// The result is positive when the hull is damaged. For example, max 50 and current 35
		// gives 15, which is the amount RepairHull would need after the maintenance rate is
		// applied.
		return max - current;
	}

	#endregion
}
