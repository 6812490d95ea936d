/*
 * Runs a hireling's expedition at a location as a loop of turns whose only effects are log lines,
 * stored items and hireling damage. ExecuteExpedition calls StartExpedition, which logs the
 * arrival and sets turn, then calls ContinueExpedition once per turn, and finally calls
 * EndExpedition, which marks the hireling Complete. Each step either looks around, pulling new
 * points of interest from the location into spottedPoi, or visits the best spotted one. A
 * successful visit stores its loot, and a failed one hands the expedition to ExpeditionAccident.
 * The collected logs can be printed or packed into an item.
 */
using System.Collections.Generic;
using UnityEngine;

public class Expedition
{
	public string id;

	public Hireling hireling;
	public ExpeditionLocation expeditionLocation;

	public List<string> logs;
	/// <summary>
	/// Number of steps ExecuteExpedition runs; InitTurn sets it to 12.
	/// </summary>
	public int turn;
	/// <summary>
	/// Value of turn at the last LookAround, compared in CanLookAround.
	/// </summary>
	public int lookAtTurn;
	public List<ExpeditionPoi> spottedPoi;

	public Expedition(Hireling hireling, ExpeditionLocation expeditionLocation)
	{
		this.hireling = hireling;
		this.expeditionLocation = expeditionLocation;

		logs = new List<string>();
		spottedPoi = new List<ExpeditionPoi>();
	}

	#region Expedition Logic

	public void ExecuteExpedition()
	{
		StartExpedition();
		// The bound is read after StartExpedition, so it uses the 12 set by InitTurn.
		for (int i = 0; i < turn; i++)
		{
			ContinueExpedition();
		}
		EndExpedition();
	}

	#endregion

	#region Event
	public void DisplayDebugLog()
	{
		Debug.Log($"Expedition Log for {hireling.displayName} at {expeditionLocation.displayName}");
		for (int i = 0; i < logs.Count; i++)
		{
			Debug.Log(logs[i]);
		}
	}

	public void EndExpedition()
	{
		Log("Expedition ended.");
		hireling.status = Hireling.HirelingStatus.Complete;
	}

	public void StartExpedition()
	{
		Log($"Arrived at {expeditionLocation.displayName}");

		InitTurn();
	}

	public void ContinueExpedition()
	{
		if (CanLookAround())
		{
			LookAround();
		}
		else
		{
			var poi = ChoosePoiToExplore();
			if (poi != null)
			{
				VisitPOI(poi);
			}
		}
	}
	#endregion

	public void InitTurn()
	{
		turn = 12;
	}

	/// <summary>
	/// Tries the hireling's backpack first, then the given storage; if neither accepts the item, it
	/// is dropped with only a log line.
	/// </summary>
	public void ExpeditionTryAdd(GraphNodeStorage storage, GameItem item)
	{
		GameItem backpack = ExpeditionHelper.GetExpeditionBackpack(hireling.id);
		if (backpack != null && GraphUtils.CanAccept(backpack, item))
		{
			GraphUtils.TryAcceptAll(backpack, item);
			return;
		}
		if (GraphUtils.CanAccept(storage, item))
		{
			GraphUtils.TryAcceptAll(storage, item);
			return;
		}
		Log($"Could not carry {item.name}, got no space left.");
	}

	public List<GameItem> GetAllItems()
	{
		List<GameItem> list = new();

		return list;
	}
	public bool CanLookAround()
	{
		// Looks again when nothing is spotted or the last look is more than two below turn, e.g.
		// turn 12, lookAtTurn 9: 9 < 10, so true.
		if (spottedPoi.Count == 0 || lookAtTurn < turn - 2)
		{
			return true;
		}
		return false;
	}

	public void LookAround()
	{
		int amount = RNG.GetRandomInt(2, 4);
		List<ExpeditionPoi> spottedPoi = new();
		for (int i = 0; i < amount; i++)
		{
			ExpeditionPoi pullPOI = expeditionLocation.PullPOI();
			if (pullPOI != null)
			{
				spottedPoi.Add(pullPOI);
			}
		}
		string spotText = "spotted ";
		for (int i = 0; i < spottedPoi.Count; i++)
		{
			spotText += spottedPoi[i].displayName;
			if (i < spottedPoi.Count - 1)
			{
				spotText += ", ";
			}
		}
		Log($"Looking around... {spotText}");

		this.spottedPoi.AddRange(spottedPoi);
		lookAtTurn = turn;
	}

	public void FoundItem(GameItem item)
	{
		if (item == null)
		{
			return;
		}
		Log($"Found {item.name}");
		ExpeditionTryAdd(ExpeditionHelper.GetHirelingEquipment(hireling.id), item);
	}

	public ExpeditionPoi ChoosePoiToExplore()
	{
		if (spottedPoi.Count == 0)
		{
			return null;
		}
		// Sorts spottedPoi in place with the highest reward-risk factor first and returns the
		// front one.
		spottedPoi.Sort((a, b) => b.GetRewardRiskFactor().CompareTo(a.GetRewardRiskFactor()));
		return spottedPoi[0];
	}

	public void VisitPOI(ExpeditionPoi poi)
	{
		Log(poi.actionDisplay);
		if (RNG.Roll(poi.successChance))
		{
			GameItem loot = poi.PullLoot();
			FoundItem(loot);
			// Removed only on success; a failed POI stays in the list and may be picked again.
			spottedPoi.Remove(poi);
		}
		else
		{
			//try accident
			ExpeditionAccident.ActivateAccident(this);
		}
	}

	public void Log(string message)
	{
		logs.Add(message);
	}

	public GameItem GeneratorLogItem()
	{
		GameItem logItem = ItemSpawner.Spawn("expedition_log");
		logItem.ModifyTag("LOG_CONTENT_TAG", (state) =>
		{
			state.SetString(string.Join("/", logs.ToArray()));
		});
		return logItem;
	}

	public bool CanContinue()
	{
		// dead
		if (hireling.health <= 0)
			return false;

		return true;
	}

}
