/*
 * Applies the consequence of a failed POI visit; only the dumping grounds have an accident here.
 */
using UnityEngine;

public class ExpeditionAccident
{
	public static void ActivateAccident(Expedition expedition)
	{
		if (expedition.expeditionLocation.IsDumpingGrounds())
		{
			ActivateDumpingGroundsAccident(expedition);
		}
	}

	public static void ActivateDumpingGroundsAccident(Expedition expedition)
	{
		if (RNG.Roll(50))
		{
			// Messages start with "and" so they follow on from the POI action line that VisitPOI
			// logged.
			expedition.Log("and cut myself on a sharp metal!");
			int chance = RNG.GetRandomInt(5, 8);
			expedition.hireling.Damage(chance);
		}
		else
		{
			expedition.Log("and almost cut myself on a sharp metal, but managed to avoid injury.");
		}
	}

}
