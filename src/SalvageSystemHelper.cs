/*
 * Turns one salvage action on a wreck into weighted random item drops placed into a container. It
 * returns the explosion damage and the raised debris level, which the caller passes back in on the
 * next call.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class SalvageSystemHelper
{
    public const int DEBRIS_RISE_RATE = 20;

    public static (int _, int newDebrisLevel) SalvageWreck(GameItem container, int debrisLevel, int salvagePower, int wreckState, int shipSize)
    {
        string[] ids;
        int[] odds;
        
        // wreckState selects the weight table, and any value other than 0 or 1 uses the last one.
        // In state 0 the weights sum to 19, so scrap_metal is picked 10 times in 19.
        if (wreckState == 0)
        {
            ids = new string[] { "scrap_metal", "steel_sheet", "wire", "nuts_metal" };
            odds = new int[]
            {
                10, 2, 4, 3
            };
        }
        else if(wreckState == 1)
        {
            ids = new string[] { "scrap_metal", "steel_sheet", "wire", "nuts_metal", "exotic_fuel", "energy_credit", "common_electronic", "rare_electronic" };
            odds = new int[]
            {
                6, 16, 4, 4, 1, 1, 1, 1,
            };
        }
        else
        {
            ids = new string[] { "scrap_metal", "steel_sheet", "wire", "nuts_metal", "exotic_fuel", "energy_credit", "common_electronic", "rare_electronic" };
            odds = new int[]
            {
                1, 8, 3, 3, 1, 1, 1, 1,
            };
        }

        int quantity = (shipSize +1) * salvagePower;
        int explodeDamage = 0;

        // The debris level doubles as a percent chance. Damage uses the level before it rises, so
        // 60 gives 15. Because the rise only happens below 100, the level can end anywhere from
        // 100 to 119.
        if (RNG.Roll(debrisLevel))
        {
            explodeDamage = debrisLevel / 4;
        }
        // debris up
        if (debrisLevel < 100)
        {
            debrisLevel += DEBRIS_RISE_RATE;
        }

        // Each full 100 above 100 yields one guaranteed item, and the rest becomes a percent roll.
        // For example, shipSize 2 and power 70 give 210, which means two items plus a 10% chance
        // of a third. Exactly 100 skips the loop, and that roll always succeeds.
        while (quantity > 100)
        {
            quantity -= 100;
            GameItem _buffer = DirectoryMaster.Item(RNG.GetOddString(odds, ids));
            GraphUtils.TryAcceptAll(container, _buffer);
        }
        if (RNG.Roll(quantity))
        {
            GameItem _buffer = DirectoryMaster.Item(RNG.GetOddString(odds, ids));
            GraphUtils.TryAcceptAll(container, _buffer);
        }

        return (explodeDamage, debrisLevel);
    }
}
