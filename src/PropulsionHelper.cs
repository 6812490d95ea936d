/*
 * Moves the ship toward a target using the propulsion system found in the ship's graph, and keeps
 * the travel state in that item's integer tags. SetPropulsionTarget resets progress and stores the
 * distance, then each UpdatePropulsion call adds the speed tag until progress reaches the
 * distance. Fuel is the unit count of the first exotic_fuel child of the active system, and each
 * unit covers PROPULSION_FUEL_DRAIN_INT of distance.
 */
using System;

public class PropulsionHelper
{
    public const int BASE_SPEED = 10;
    public const int BASE_FUEL_CONSUMPTION = 10;

    public static bool HasEnoughFuel(int distance)
    {
        GameItem propulsionSystem = GetActivePropulsionSystem();
        if (propulsionSystem == null)
        {
            return false;
        }

        // Despite its tag name, this value is used as the distance that one fuel unit covers.
        int fuelConsumptionPerUnit = propulsionSystem.GetTagReadonly("PROPULSION_FUEL_DRAIN_INT").GetInt();
        var fuelCell = GraphUtils.FindAllChildrenType<GameItem>(propulsionSystem, item => item.identifier.Equals("exotic_fuel"));
        if(fuelCell.Count <= 0)
        {
            return false;
        }
        // Only the first exotic_fuel child counts: 3 units at 10 per unit give 30, which is enough
        // for a distance of 25 but not for 31.
        int totalFuelCapacity = fuelCell[0].unitCount * fuelConsumptionPerUnit;
        if (totalFuelCapacity >= distance)
        {
            return true;
        }
        return false;
    }

    public static bool RemoveFuel(int fuelUnitToRemove)
    {
        var fuelCell = GraphUtils.FindAllChildrenType<GameItem>(GetActivePropulsionSystem(), item => item.identifier.Equals("exotic_fuel"));
        // Leaves the count unchanged when removing the fuel would take it below zero.
        if(fuelCell[0].unitCount < fuelUnitToRemove)
        {
            return false;
        }
        fuelCell[0].SetUnitCount(fuelCell[0].unitCount - fuelUnitToRemove);
        return true;
    }

    public static void SetPropulsionTarget(GameItem propulsionSystem, int distanceToTarget)
    {
        // Progress is reset here so that UpdatePropulsion measures from the new start rather than
        // from the previous trip.
        propulsionSystem.ModifyTag("PROPULSION_PROGRESS_CURRENT_INT", state => state.SetInt(0));
        propulsionSystem.ModifyTag("PROPULSION_DISTANCE_INT", state => state.SetInt(distanceToTarget));
    }

    public static bool UpdatePropulsion(GameItem propulsionSystem)
    {
        bool arrived = false;
        int propulsionSpeed = GetPropulsionSpeed(propulsionSystem);
        int currentProgress = propulsionSystem.GetTagReadonly("PROPULSION_PROGRESS_CURRENT_INT").GetInt();
        int distanceToTarget = propulsionSystem.GetTagReadonly("PROPULSION_DISTANCE_INT").GetInt();
        int newProgress = currentProgress + propulsionSpeed;
        // Progress is clamped to the distance: progress 25 with speed 10 and distance 30 stores 30
        // and reports arrival.
        if (newProgress >= distanceToTarget)
        {
            newProgress = distanceToTarget;
            arrived = true;
        }

        propulsionSystem.ModifyTag("PROPULSION_PROGRESS_CURRENT_INT", state => state.SetInt(newProgress));
        return arrived;
    }

    public static int GetPropulsionSpeed(GameItem propulsionSystem)
    {
        return propulsionSystem.GetTagReadonly("PROPULSION_SPEED_INT").GetInt();
    }

    public static void CreatePropulsionSystemTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.IsTag("SYSTEM_TAG_PROPULSION"))
        {
            int propulsionSpeed = item.GetTagReadonly("PROPULSION_SPEED_INT").GetInt();
            int fuelPerUnit = item.GetTagReadonly("PROPULSION_FUEL_DRAIN_INT").GetInt();
            builder.AddLine("Ship Speed: " + propulsionSpeed + " " + "Units/Turn", true, RenderHandler.ColorPalette.LightCyan);
            builder.AddLine("Fuel Use: " + fuelPerUnit + " " + "Units/Fuel Cell", true, RenderHandler.ColorPalette.LightCyan);
            MachineryHelper.AddTooltipModuleBonus(builder, item, LocHelper.GetLocalizedMechanic("mech_module_stat_travel_speed"), LocHelper.GetLocalizedMechanic("mech_module_stat_fuel_consumption"), null);
        }
    }
    public static GameItem GetActivePropulsionSystem()
    {
        foreach (GameItem item in GraphUtils.FindAllChildrenType<GameItem>(GameMaster.current.shipManager.ship))
        {
            // Returns the first propulsion item in the traversal that is also slotted, so
            // unslotted propulsion items are ignored.
            if (item.IsTag("SYSTEM_TAG_PROPULSION") && item.IsTag("IN_SLOT_BOOL"))
            {
                return item;
            }
        }
        return null;
    }
}
