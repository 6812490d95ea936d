/*
 * Scene singleton holding a serialized list of loot-table entries, which are handed to
 * LootRegistry on Start. It maps a table asset back to its id, and forwards rolls to LootRegistry
 * by id. The string constants name the table ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TableMaster : MonoBehaviour
{
	public const string junkTable = "junkTable";

	public const string accessCardTable = "accessCardTable";

	public const string allModuleTable = "allModuleTable";

	public const string makeshiftWeaponTable = "makeshiftWeaponTable";

	public const string materialTable = "materialTable";

	public const string householdTable = "householdTable";

	public const string packedFoodTable = "packedFoodTable";

	public const string t1moduleTable = "t1moduleTable";

	public const string t2moduleTable = "t2moduleTable";

	public const string toolTable = "toolTable";

	public const string medicalTable = "medicalTable";

	[SerializeField]
	private List<TableEntry> tableEntries = new List<TableEntry>();

	public static TableMaster Instance { get; private set; }

	private void Awake()
	{
		// A duplicate destroys only this component, not its GameObject, and the first instance
		// stays registered.
		if (Instance != null && Instance != this)
		{
			UnityEngine.Object.Destroy(this);
		}
		else
		{
			Instance = this;
		}
	}

	private void Start()
	{
		LootRegistry.LoadVanillaTables(tableEntries);
	}

	public string GetTableId(LootTable asset)
	{
		if (asset == null)
		{
			return null;
		}
		foreach (TableEntry tableEntry in tableEntries)
		{
			// The first entry matching the asset with a non-empty id wins; entries with empty ids
			// are skipped, and null is returned if none match.
			if (tableEntry.lootTable == asset && !string.IsNullOrEmpty(tableEntry.tableId))
			{
				return tableEntry.tableId;
			}
		}
		return null;
	}

	/// <summary>
	/// Static, so rolling does not go through Instance.
	/// </summary>
	public static string Roll(string tableId)
	{
		return LootRegistry.Roll(tableId);
	}
}
