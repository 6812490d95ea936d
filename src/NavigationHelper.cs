/*
 * Builds the list of points of interest that a navigation scan offers. ScanForEncounters first
 * adds a one-shot reward cargo pod, then debug entries, then one roll per scan slot of the active
 * nav system. Each roll yields either a weighted random space encounter from the shared
 * spaceEncounters table or a freshly prepared station. The weighted pick briefly adds nav-module
 * bonuses to the table's static spawnOdd values and restores them afterwards, so Apply and Reset
 * must stay paired around every draw. The nav system is found by searching the ship, and its
 * charge state gates scanning.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NavigationHelper
{
    /// <summary>
    /// Kept outside spaceEncounters and given no spawnOdd, so GenerateRandomSpaceEncounter never
    /// returns it.
    /// </summary>
    public static OverworldSpace tutorialSpace = new OverworldSpace
    {
        displayName = "Empty Space",
        identifier = "tutorial_space",
        customSpritePath = "asteroid"
    };
    /// <summary>
    /// Weight table for random space encounters. Each entry is a shared static object, so a change
    /// to spawnOdd is seen by every caller until it is reset. Identifiers must be unique for the
    /// nav-module bonus lookup, while display names such as "Ship Signature" repeat freely. All 22
    /// entries start at weight 10.
    /// </summary>
    public static OverworldSpace[] spaceEncounters =
    {
        new OverworldSpace
        {
            displayName = "Mineral Rich Asteroid",
            identifier = "mining_asteroid",
            customSpritePath = "asteroid",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Distress Signal",
            identifier = "distree_signal",
            customSpritePath = "signal",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Ship Signature",
            identifier = "bandit_ship",
            customSpritePath = "small_ship",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Spa Ads Broadcast",
            identifier = "spa_ship",
            customSpritePath = "signal",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Ship Signature",
            identifier = "butcher_xeno_ship",
            customSpritePath = "small_ship",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Cargo Pods",
            identifier = "cargo_pod",
            customSpritePath = "cargo_pod",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Debris Field",
            identifier = "debris_field",
            customSpritePath = "debris_field",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Large Ship Signature",
            identifier = "stolen_fuel_tanker",
            customSpritePath = "large_ship",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Small Ship signature",
            identifier = "ghost_ship",
            customSpritePath = "small_ship",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Hospital Ship Transponder",
            identifier = "hospital_ship",
            customSpritePath = "hospital",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "pastel Broadcast Signal",
            identifier = "nutrifruit_drone",
            customSpritePath = "signal",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Small Ship Signature",
            identifier = "refugee_ship",
            customSpritePath = "small_ship",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Shipwreck",
            identifier = "shipwreck",
            customSpritePath = "small_ship",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Fleet Signature",
            identifier = "cargo_caravan_convoy",
            customSpritePath = "fleet",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Fleet Signature",
            identifier = "space_battle",
            customSpritePath = "fleet",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Merchant Ship Broadcast",
            identifier = "merchant_ship",
            customSpritePath = "merchant",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Merchant Ship Broadcast",
            identifier = "scalper_ship",
            customSpritePath = "merchant",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Small Ship Signature",
            identifier = "navy_supply_ship",
            customSpritePath = "small_ship",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Small Ship Signature",
            identifier = "mining_ship",
            customSpritePath = "small_ship",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Small Ship Signature",
            identifier = "salvage_ship",
            customSpritePath = "small_ship",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Repair Ship Broadcast",
            identifier = "repair_ship",
            customSpritePath = "repair_ship",
            spawnOdd = 10
        },
        new OverworldSpace
        {
            displayName = "Drug Lab Ship Broadcast",
            identifier = "drug_lab_ship",
            customSpritePath = "drug_lab_ship",
            spawnOdd = 10
        }
    };

    public static OverworldPOI currentEncounter;
    /// <summary>
    /// Replaced by each ScanForEncounters call with the same list instance that call returns.
    /// </summary>
    public static List<OverworldPOI> currentScannedEncounters;

    /// <summary>
    /// Each scan roll yields a space encounter with this chance and a station otherwise.
    /// </summary>
    public const int CHANCE_TO_GET_SPACE_ENCOUNTER = 75; //out of 100

    public const string SPAWN_CARGO_POD_WORLD_TAG = "SPAWN_CARGO_POD_WORLD_TAG";

    //config
    public const int BASE_NAV_SCAN_ALT = 2;
    public const int MAX_NAV_SCAN_ALT = 5;

    /// <summary>
    /// Scanning is gated on MachineryHelper reporting the active nav system's draw as charged.
    /// </summary>
    public static bool CanScan()
    {
        return MachineryHelper.IsDrawSystemCharged(GetActiveNavSystem());
    }

    /// <summary>
    /// The result holds the scan count, plus one entry for a pending reward pod, plus two in debug
    /// mode. For example, a scan count of 3 with the cargo pod tag set and debug off gives 4
    /// entries, with the pod first.
    /// </summary>
    public static List<OverworldPOI> ScanForEncounters()
    {
        int maxEncounter = GetScanCount(GetActiveNavSystem());
        List<OverworldPOI> encounters = new List<OverworldPOI>();

        // Debug-only entry at distance 1; it is built on every call but added only in debug mode.
        OverworldPOI debugEncounter = new OverworldSpace
        {
            displayName = "Test Event",
            distance = 1,
            identifier = "mining_asteroid",
            customSpritePath = "medical_ship"
        };

        // Runs before the rolls, so a reward pod is always first in the list and its world tag is
        // consumed by this scan.
        SpawnRewardEncounter(encounters);

        if (GameMaster.current.isDebugMode)
		{
			encounters.Add(debugEncounter);
			encounters.Add(new OverworldStation().PrepareEncounter(true));
		}
		
		// One independent roll per scan slot; a count of 0 or less adds no random entries.
		for (int i = 0; i < maxEncounter; i++)
        {
            if (RNG.Roll(CHANCE_TO_GET_SPACE_ENCOUNTER))
            {
                encounters.Add(GenerateRandomSpaceEncounter());
            }
            else
            {
                encounters.Add(new OverworldStation().PrepareEncounter());
            }
        }

        currentScannedEncounters = encounters;
        return encounters;
    }

    //|| Nav Drive Functions ||//
    public static void ResetNavProgress()
    {
        MachineryHelper.ResetProgress(GetActiveNavSystem());
    }

    public static int GetScanCount(GameItem navSystem)
    {
        return navSystem.GetTagReadonly("NAVIGATION_ALTERNATIF_INT").GetInt(); ;
    }

    /// <summary>
    /// Ceiling division of the remaining charge by the power drawn per turn. With drawPower 3,
    /// current 2 and target 9, 7 remains, so (3 + 7 - 1) / 3 = 3 turns. A zero target, a charge
    /// already met or zero draw power all return 1 instead of dividing by zero.
    /// </summary>
    public static int GetTurnUntilCharged(GameItem navSystem)
    {
        int drawPower = navSystem.GetTagReadonly("machinery_drawn_power").GetInt();
        int chargeCurrent = navSystem.GetTagReadonly("DRAW_CURRENT_INT").GetInt();
        int chargeTarget = navSystem.GetTagReadonly("DRAW_TARGET_INT").GetInt();

        int remainingCharge = chargeTarget - chargeCurrent;
        
        if (chargeTarget == 0 || remainingCharge <= 0 || drawPower == 0)
            return 1;

        return (drawPower + remainingCharge - 1) / drawPower;
    }

    public static GameItem GetActiveNavSystem()
    {
        // Searches every GameItem under the ship and returns the first navigation item that is
        // also tagged as slotted, so an unslotted navigation item is skipped; null when none
        // matches.
        List<GameItem> allShipItem = GraphUtils.FindAllChildrenType<GameItem>(GameMaster.current.shipManager.ship);

        foreach (var item in allShipItem)
        {
            if (item.IsTag("SYSTEM_TAG_NAVIGATION") && item.IsTag("IN_SLOT_BOOL"))
            {
                return item;
            }
        }

        return null;
    }
    //|| ===END ==== ||//



    public static OverworldSpace GenerateRandomSpaceEncounter()
    {
        // Order matters: bonuses are added to the shared weights, then the index is drawn from a
        // spawnOdd array built in table order so it maps back to spaceEncounters, then the weights
        // are restored. For example, one module adding 20 to mining_asteroid makes the weights 30
        // plus twenty-one 10s, 240 in all, for this roll only.
        ApplySpaceEncounterOddModifier();
        OverworldSpace roll = spaceEncounters[RNG.GetOdd(spaceEncounters.Select(x => x.spawnOdd).ToArray())];
        ResetSpaceEncounterOddModifier();
        return roll;
    }

    public static void ApplySpaceEncounterOddModifier()
    { 
        //adjust odd by nav tech (need to do this every new turn)
       List<GameItem> navSystemItems = GraphUtils.FindAllChildrenType<GameItem>(GetActiveNavSystem());
       foreach (var item in navSystemItems)
        {
            if (item.IsTag("MODULE_TYPE_NAVIGATION") && item.IsTag("DETECTION_ENCOUNTER_NAME"))
            {
                string encounterId = item.GetTagReadonly("DETECTION_ENCOUNTER_NAME").GetString();
                int encounterMod = item.GetTagReadonly("DETECTION_ENCOUNTER_VALUE_INT").GetInt();

                foreach (var spaceEncounter in spaceEncounters)
                {
                    // Matches on identifier, not display name; an identifier missing from the
                    // table changes nothing.
                    if(encounterId.Equals(spaceEncounter.identifier)) spaceEncounter.spawnOdd += encounterMod;
                }
            }
        }
    }

    public static void ResetSpaceEncounterOddModifier()
    {
        foreach (var spaceEncounter in spaceEncounters)
        {
            // Restores defaultSpawnOdd rather than undoing each bonus, so any other change made to
            // spawnOdd between Apply and Reset is discarded as well.
            spaceEncounter.spawnOdd = spaceEncounter.defaultSpawnOdd;
        }
    }

    public static void SpawnRewardEncounter(List<OverworldPOI> encounters)
    {
        // With no GameMaster or no world tags, nothing is added.
        if (GameMaster.current != null && GameMaster.current.worldTags != null && 
            GameMaster.current.worldTags.IsTag(SPAWN_CARGO_POD_WORLD_TAG))
        {
            // Disabling the tag first makes the pod one-shot: the next scan finds the tag off and
            // adds no pod until the tag is set again.
            GameMaster.current.worldTags.DisableTag(SPAWN_CARGO_POD_WORLD_TAG);

            // Placed at distance 1 and given no custom sprite path, unlike the cargo_pod entry in
            // the weight table.
            OverworldPOI ocp_drop = new OverworldSpace
            {
                displayName = "Cargo Pod",
                distance = 1,
                identifier = "cargo_pod"
            };
            encounters.Add(ocp_drop);
        }
    }
}
