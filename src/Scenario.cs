/*
 * Plain data holder for a faction key, ship, selectable characters and items, a point total and a
 * description.
 */
using UnityEngine;
using UnityEngine.UI;

public class Scenario
{
    public string faction;
    public GameItem ship;
    public GameGridScrollableInventory selectableCharacters;
    public GameGridScrollableInventory selectableItems;
    
    public long totalPoints = 0;

    public RichTextBuilder richTextDescription;
}
