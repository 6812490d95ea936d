/*
 * Builds a living-quarter table whose entries are furniture items filled with loot, and fills a
 * given furniture item by rolling other tables and inserting each result into it. The table's
 * lambdas call PopulateFurniture. That method collects tables in a Drops instance, calls GetDrops
 * and passes the resulting list to AddLootToFourniture, which inserts each item into the
 * furniture.
 */
using System;
using System.Collections.Generic;
using static DropDirectory;
using UnityEngine;

public class DropTableFournitureDirectory
{
	public static DropTable FournitureDropTableLivingQuarter(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();
		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 1;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 2;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 3;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 4;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 5;
		}

		
		// Each of the three entries looks up and fills its item inside the lambda, so the loot
		// roll happens every time the entry runs, not when the table is built.
		newDropTable.AddDrop(3, () => {

			return PopulateFurniture(DirectoryMaster.Item("bed"));
		});
		newDropTable.AddDrop(3, () => {

			return PopulateFurniture(DirectoryMaster.Item("mirrior_cabinet"));
		});
        newDropTable.AddDrop(3, () => {
        
        	return PopulateFurniture(DirectoryMaster.Item("end_table"));
        });

        return newDropTable;
	}



    public static GameItem PopulateFurniture(GameItem fourniture)
    {
        Drops furnitureLoot = new Drops();


        // The identifier match is exact and case-sensitive. Only "bed" gets the four DESTITUTE
        // tables; any other identifier reaches GetDrops with no table added.
        if (fourniture.identifier.Equals("bed"))
        {
            furnitureLoot.probaTable.Add(DropTableDirectory.DropTableAmenities(DropDirectory.DropTableSize.DESTITUTE));
			furnitureLoot.probaTable.Add(DropTableDirectory.DropTableEquipment(DropDirectory.DropTableSize.DESTITUTE));
			furnitureLoot.probaTable.Add(DropTableDirectory.DropTableBasicMedical(DropDirectory.DropTableSize.DESTITUTE));
			furnitureLoot.probaTable.Add(DropTableDirectory.DropTableFood(DropDirectory.DropTableSize.DESTITUTE));
        }

		List<GameItem> loot = furnitureLoot.GetDrops();
        AddLootToFourniture(fourniture, loot);

		return fourniture;
    }


    public static  void AddLootToFourniture(GameItem fourniture, List<GameItem> items)
    {
        foreach (GameItem item in items)
        {

            // A result above zero is logged and the loop moves on to the next item, so one
            // rejected insert does not stop the rest.
            if (GraphUtils.TryAcceptAll(fourniture, item) > 0)
            {
                Debug.Log("Not all loot could be inserted");
            }
        }
    }

    /// <summary>
    /// Matches DropTableDirectory.DropTableExemple: it sets counts 1 to 5 by size and registers no
    /// entries.
    /// </summary>
    public static DropTable DropTableExemple(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();

		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 1;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 2;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 3;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 4;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 5;
		}




		return newDropTable;
	}
}
