/*
 * Defines technician backpack items of two kinds. Modules are configured through
 * TechnicianBackpackHelper.InitComplexeModule, and compact systems are combat items that also
 * carry the technical proficiency. All of them share the coin sprite from the item atlas, so they
 * differ only in name and in the arguments passed to the helpers.
 */
using UnityEngine;

public class TechnicianBackpackDirectory : ItemDirectory
{
	protected override void InitDirectory()
	{
	}

	#region Individual directory item

	/// <summary>
	/// The modules differ only in the numeric and flag arguments given to InitComplexeModule; the
	/// effectiveness variant forwards its caller's value as the last argument.
	/// </summary>
	private GameItem Capacitor()
	{
		GameItem item = Empty().SetSpriteAndShape("Items/itematlas", "coin");
		item.name = "Capacitor";
		TechnicianBackpackHelper.InitComplexeModule(item, 0, 5, false, 0, 0);
		return item;
	}

	private GameItem Charger()
	{
		GameItem item = Empty().SetSpriteAndShape("Items/itematlas", "coin");
		item.name = "Charger";
		TechnicianBackpackHelper.InitComplexeModule(item, 1, 0, false, 0, 0);
		return item;
	}

	private GameItem ComplexeEfficiencyModule()
	{
		GameItem item = Empty().SetSpriteAndShape("Items/itematlas", "coin");
		item.name = "Compact Efficiency Module";
		TechnicianBackpackHelper.InitComplexeModule(item, 0, 0, true, -1, 0);
		return item;
	}

	private GameItem ComplexeEffectivenessModule(int effectiveness)
	{
		GameItem item = Empty().SetSpriteAndShape("Items/itematlas", "coin");
		item.name = "Compact Effectiveness Module";
		TechnicianBackpackHelper.InitComplexeModule(item, 0, 0, true, 1, effectiveness);
		return item;
	}

	/// <summary>
	/// Each compact system runs the same four steps in this order: combat-item setup with one
	/// attack identifier, InitComplexeSystem with a numeric value (5 here), the UMP audio setup,
	/// then the technical proficiency.
	/// </summary>
	private GameItem TurretCompactSystem()
	{
		GameItem item = Empty().SetSpriteAndShape("Items/itematlas", "coin");
		PlayerAbilityItemDirectory.InitCombatItem(item, new string[] { "ump_attack" }, 0, "Turret Compact System", false, true);
		TechnicianBackpackHelper.InitComplexeSystem(item, 5);
		AudioHelper.InitUMP(item);
		item.EnableProficiency("TECHNICAL_PROFICIENCY");
		return item;
	}

	/// <summary>
	/// Differs from the other systems only in its attack identifier and the value 10 passed to
	/// InitComplexeSystem.
	/// </summary>
	private GameItem LaserAutocanonSystem()
	{
		GameItem item = Empty().SetSpriteAndShape("Items/itematlas", "coin");
		PlayerAbilityItemDirectory.InitCombatItem(item, new string[] { "laser_autocanon_attack" }, 0, "Laser Autocanon Compact System", false, true);
		TechnicianBackpackHelper.InitComplexeSystem(item, 10);
		AudioHelper.InitUMP(item);
		item.EnableProficiency("TECHNICAL_PROFICIENCY");
		return item;
	}

	private GameItem LoudspeakerCompactSystem()
	{
		GameItem item = Empty().SetSpriteAndShape("Items/itematlas", "coin");
		PlayerAbilityItemDirectory.InitCombatItem(item, new string[] { "ump_attack" }, 0, "Loud Speaker Compact System", false, true);
		TechnicianBackpackHelper.InitComplexeSystem(item, 5);
		AudioHelper.InitUMP(item);
		item.EnableProficiency("TECHNICAL_PROFICIENCY");
		return item;
	}

	private GameItem TargetPainterCompactSystem()
	{
		GameItem item = Empty().SetSpriteAndShape("Items/itematlas", "coin");
		PlayerAbilityItemDirectory.InitCombatItem(item, new string[] { "ump_attack" }, 0, "Target Painter Compact System", false, true);
		TechnicianBackpackHelper.InitComplexeSystem(item, 5);
		AudioHelper.InitUMP(item);
		item.EnableProficiency("TECHNICAL_PROFICIENCY");
		return item;
	}

	#endregion

}
