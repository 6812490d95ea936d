/*
 * Holds the state of one harvest as public fields, with helpers that match modules by exact
 * identifier and pass produce to PlantHarvest.Output.
 */
using System.Collections.Generic;

public class PlantHarvestContext
{
	public bool HasModule(string moduleId)
	{
		foreach (GameItem gameItem in this.modules)
		{
			if (gameItem.identifier.Equals(moduleId))
			{
				return true;
			}
		}
		return false;
	}

	public int CountModule(string moduleId)
	{
		int num = 0;
		foreach (GameItem gameItem in this.modules)
		{
			if (gameItem.identifier.Equals(moduleId))
			{
				num++;
			}
		}
		return num;
	}

	public void Output(GameItem item)
	{
		PlantHarvest.Output(this, item);
	}

	/// <summary>
	/// Builds a fresh item on each pass, so a count of 3 gives three separate Output calls and a
	/// count of 0 or less outputs nothing.
	/// </summary>
	public void OutputById(string itemId, int count = 1)
	{
		for (int i = 0; i < count; i++)
		{
			this.Output(DirectoryMaster.Item(itemId, true));
		}
	}

	public PlantDefinition plant;

	public GameItem seed;

	public GameItem hydroponic;

	public GameGridInventory output;

	public List<GameItem> modules;

	public int health;

	public int harvestCount;
}
