/*
 * Serializable pairing of a perk name with its icon Sprite, editable in Unity inspector lists.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public struct PerkIconEntry
{
    public string perkName;
    public Sprite Sprite;
}
