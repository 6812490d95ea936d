/*
 * Serializable link from a table id string to its LootTable.
 */
using UnityEngine;

[System.Serializable]
public struct TableEntry
{
    public string tableId;
    public LootTable lootTable;
}
