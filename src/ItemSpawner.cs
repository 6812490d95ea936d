/*
 * Turns an item id into a GameItem, preferring a prebuilt factory registered under that id and
 * otherwise falling back to a DirectoryMaster lookup. The table variants roll the id first.
 */
using UnityEngine;

public class ItemSpawner
{
	public static GameItem Spawn(string itemID)
	{
		if (itemID != null && PreBuiltItemHelper.preBuiltItems.ContainsKey(itemID))
		{
			return PreBuiltItemHelper.preBuiltItems[itemID]();
		}
		else
		{
			return DirectoryMaster.Item(itemID);
		}
	}
	public static GameItem SpawnFromTableGroup(string tableGroupID)
	{
		return Spawn(TableGroupMaster.Roll(tableGroupID));
	}
	public static GameItem SpawnFromTable(string tableID)
	{
		return Spawn(TableMaster.Roll(tableID));
	}
}
