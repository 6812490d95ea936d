/*
 * An asset holding a weighted list of loot table assets; Roll picks a table, then rolls that
 * table.
 */
using RNGNeeds;
using UnityEngine;

[CreateAssetMenu(fileName = "table", menuName = "DSE/Loot Table Group")]
public class TableGroup : ScriptableObject
{
    public ProbabilityList<LootTable> tableGroup;

    public string Roll()
    {
        return tableGroup.PickValue().Roll();
    }
}
