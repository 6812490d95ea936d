/*
 * Holds fixed integer X and Y coordinates for the SMG's barrel, magazine, underbarrel, rail and
 * stock mods.
 */
using UnityEngine;
using Febucci.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class GunmodPosition
{
    public const int SMG_BARREL_X = 109;
    public const int SMG_BARREL_Y = -6;
    public const int SMG_MAGAZINE_X = 41;
    public const int SMG_MAGAZINE_Y = -27;
    public const int SMG_UNDERBARREL_X = 68;
    public const int SMG_UNDERBARREL_Y = -18;
    public const int SMG_RAIL_X = 32;
    public const int SMG_RAIL_Y = -7;
    public const int SMG_STOCK_X = 3;
    public const int SMG_STOCK_Y = -8;
}
