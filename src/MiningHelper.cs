/*
 * Simulates one mining action on an asteroid, whose yield drops the more times it has been mined.
 * Each attempt spends mining power on ore rolls, and every ore is rare with an 8% chance. Accident
 * damage depends only on timeMined. AddMinedOre turns the resulting counts into items, and
 * GetDangerLevel describes the accident risk in words.
 */
using System;
using UnityEngine;

public class MiningHelper
{
    public const int RARE_MINERAL_SPAWN_CHANCE = 8; //8%

    public const int ACCIDENT_RATE = 20; //20%

    //try to mine, return the result of the mine action 
    public static (int dmg, int quantity, int purity) MineAsteroid(int timeMined, int mineralLevel, int miningPower)
    {
        int normalMineralYield = 0;
        int rareMineralYield = 0;

        int kMiningPower = miningPower;

        // With mineralLevel 3, timeMined 0 gives 3+2-0+1 = 6 attempts, while timeMined 9 gives
        // 6-log10(10)*3 = 3. The cast below truncates, and a value under one gives no attempts.
        double numberOfTry = (mineralLevel + 2) - (Math.Log10(timeMined + 1) * 3) + 1;

        for (int i = 0; i < (int)numberOfTry; i++)
        {
            // Power is restored every attempt because the loop below uses it up. For 250, two ores
            // are guaranteed (250→150→50), and the remaining 50 becomes a percent roll.
            miningPower = kMiningPower;

            while (miningPower > 100)
            {
                miningPower -= 100;
                (normalMineralYield, rareMineralYield) = SpawnOre(normalMineralYield, rareMineralYield);
            }

            if (RNG.Roll(miningPower))
            {
                (normalMineralYield, rareMineralYield) = SpawnOre(normalMineralYield, rareMineralYield);
            }
        }

        // Despite the tuple names, this carries accident damage, the normal ore count and the rare
        // ore count.
        return (CheckAccident(timeMined), normalMineralYield, rareMineralYield);
    }

    public static (int, int) SpawnOre(int normalOre, int rareOre)
    {
        //8% to get rare ore
        if (RNG.Roll(RARE_MINERAL_SPAWN_CHANCE))
        {
            return (normalOre, rareOre + 1);
        }
        else
        {
            return (normalOre + 1, rareOre);
        }
    }

    public static int CheckAccident(int timeMined)
    {
        // From timeMined 5 on, the chance reaches 100 and the damage is the fixed 20. Below that,
        // timeMined 3 rolls a 60% chance and deals 6 damage on success.
        if (timeMined * ACCIDENT_RATE >= 100)
        {
            return ACCIDENT_RATE;
        }
        if (RNG.Roll(timeMined * ACCIDENT_RATE))
        {
            return timeMined * 2;
        }

        return 0;
    }

    public static void AddMinedOre(GameItem container, int normalOre, int rareOre)
    {
        GameItem si;
        for (int i = 0; i < normalOre; i++)
        {
            si = DirectoryMaster.Item("common_ore");
            GraphUtils.TryAcceptAll(container, si);
        }
        for (int i = 0; i < rareOre; i++)
        {
            si = DirectoryMaster.Item("rare_ore");
            GraphUtils.TryAcceptAll(container, si);
        }
    }

    public static string GetDangerLevel(int timeMined)
    {
        // The bands mirror CheckAccident: 0–1 low, 2 significant, 3–4 high, and 5 or more is where
        // the accident chance reaches 100.
        if (timeMined < 2) return "low risk of accident";
        if (timeMined == 2) return "significant risk of accident";
        if (timeMined <= 4) return "high risk of accident";
        return "garanteed accident";
    }
}
