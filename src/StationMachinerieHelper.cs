/*
 * Colours the water fountain's fill and drink buttons by whether the first battery's energy covers
 * the demand, counting each energy unit as ML_PER_ENERGY millilitres. The fill button compares
 * against the first bottle's free space, and the drink button against the summed thirst deficit of
 * all player characters. Both leave the colour untouched when a needed item or player is missing.
 */
using System.Collections.Generic;
using UnityEngine;

public class StationMachinerieHelper
{
    public const int ML_PER_ENERGY = 100;
    public const int NUTIRION_PASTE_COST = 10;
    public static void WaterFountainUpdateFillButton(ButtonElement button, GameSlotInventory bottleInv, GameSlotInventory batteryInv )
    {
        List<GameItem> bottles = GraphUtils.FindAllChildrenType<GameItem>(bottleInv, (item) => item.IsTag("LIQUID_CONTAINER_TAG"));
        List<GameItem> batteries = GraphUtils.FindAllChildrenType<GameItem>(batteryInv, (item) => item.IsTag("power_source_item"));
        if(bottles.Count == 0 || batteries.Count == 0) { return; }
        int energy = batteries[0].GetTagReadonly("power_source_item_energy").GetInt();
        int emptyMl = bottles[0].GetTagReadonly("LIQUID_CONTAINER_MAX").GetInt() - bottles[0].GetTagReadonly("LIQUID_CONTAINER_CURRENT").GetInt();
        // Green needs strictly more than the free space: 3 energy gives 300 ml, so a 500 ml bottle
        // holding 250 is green, but one holding 200 is orange.
        if(energy * ML_PER_ENERGY > emptyMl)
         {
            button.SetColor(ButtonElement.Color.Green);
        }
        else{
            button.SetColor(ButtonElement.Color.Orange);
        }
    }

    public static void WaterFountainUpdateDrinkButton(ButtonElement button, GameSlotInventory batteryInv )
    {
        List<GameCharacterItem> players = GameMaster.current.raidManager.GetAllPlayerCharacters();
        List<GameItem> batteries = GraphUtils.FindAllChildrenType<GameItem>(batteryInv, (item) => item.IsTag("power_source_item"));
        if(players.Count == 0 || batteries.Count == 0) { return; }
        int emptyMl = 0;
        // The deficit sums maxThirst minus currentThirst over every player character.
        foreach(var player in players)
        {
            emptyMl += player.maxThirst - player.currentThirst;
        }
        int energy = batteries[0].GetTagReadonly("power_source_item_energy").GetInt();

        if(emptyMl  < energy * ML_PER_ENERGY)
        {
            button.SetColor(ButtonElement.Color.Green);
        }
        else
        {
            button.SetColor(ButtonElement.Color.Orange);
        }
    }
}
