/*
 * Serializable link from a table group id string to its TableGroup.
 */
using UnityEngine;

[System.Serializable]
public struct TableGroupEntry
{
    public string tableGroupId;
    public TableGroup tableGroup;
}
