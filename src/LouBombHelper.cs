/*
 * Handles a bomb item tied to the Lou data in the store client data. Each night any armed bomb is
 * disarmed. Once enough days have passed since louMorningDay, a bomb is planted one time,
 * preferably hidden inside an owned container and otherwise added to the inventory. Planting sets
 * the flags that make QueueVisit add a bomb visit client.
 */
using System.Collections.Generic;
using System.Linq;

public static class LouBombHelper
{
	public const string BOMB_ID = "lou_bomb";
	public const string BOMB_ARMED_TAG = "LOU_BOMB_ARMED_TAG";
	public const int LOU_BOMB_DELAY = 2;

	/// <summary>
	/// Activation is offered only while the item is owned and still armed, and activating disarms
	/// it.
	/// </summary>
	public static GameItem CreateBomb()
	{
		var item = ItemDirectory.CreateEmptyItem(null).SetSpriteAndShape("Items/itematlas", "c4");
		item.name = LocHelper.GetLocalizedItem("item_lou_bomb_armed_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_lou_bomb_armed_desc");
		item.unitValue = 0;
		item.EnableTag("IMPORTANT_TAG");
		item.EnableTag(BOMB_ARMED_TAG);
		item.canActivateSlotItemFunc = (s, _, _) => GeneralHelper.IsItemOwned(s) && s.IsTag(BOMB_ARMED_TAG);
		item.mayActivateSlotItemFunc = (s, _, _) => GeneralHelper.IsItemOwned(s) && s.IsTag(BOMB_ARMED_TAG);
		item.onActivateSlotItemFunc = (s, _, _) => Disarm(s);
		item.soundActivate = "moddingPlastic1";
		return item;
	}

	public static void Disarm(GameItem bomb)
	{
		if (!bomb.IsTag(BOMB_ARMED_TAG))
			return;
		bomb.DisableTag(BOMB_ARMED_TAG);
		bomb.name = LocHelper.GetLocalizedItem("item_lou_bomb_fake_name");
		bomb.shortDescription = LocHelper.GetLocalizedItem("item_lou_bomb_fake_desc");
	}

	public static void OnNight()
	{
		foreach (var item in EmporiumEntry.Instance.GetAllItems())
		{
			if (item != null && item.identifier == BOMB_ID && item.IsTag(BOMB_ARMED_TAG))
				Disarm(item);
		}

		var data = PlayerStore.Instance.storeClientData;
		if (data.louMorningDay < 0 || data.isLouBombPlaced)
			return;

		if (LouOperativeHelper.IsLouGamesStopped())
			return;

		// Waits until the day counter reaches louMorningDay plus the adjusted delay minus one.
		if (StoreStation.Instance.dayCounter < data.louMorningDay + StoreClientData.LouDelay(LOU_BOMB_DELAY) - 1)
			return;

		PlantBomb();
	}

	public static void PlantBomb()
	{
		var data = PlayerStore.Instance.storeClientData;
		// Both flags are set before placement, so the bomb counts as placed and the visit stays
		// pending whichever way it ends up stored.
		data.isLouBombPlaced = true;
		data.isLouBombVisitPending = true;

		var bomb = DirectoryMaster.Item(BOMB_ID);
		if (TryHide(bomb))
			return;

		GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, bomb);
	}

	/// <summary>
	/// Tries containers deepest first, in random order within each depth, and stops at the first
	/// one where TryAcceptAll returns 0.
	/// </summary>
	static bool TryHide(GameItem bomb)
	{
		foreach (var group in FindOwnedContainers(EmporiumEntry.Instance.invElement).GroupBy(c => c.Item2).OrderByDescending(g => g.Key))
		{
			foreach (var container in group.OrderBy(_ => RNG.GetRandomInt(0, 10000)))
			{
				if (GraphUtils.TryAcceptAll(container.Item1, bomb) == 0)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Breadth-first walk where depth rises only on GameItem children, so plain storage nodes keep
	/// their parent's depth. It collects owned items with a content window that are not machines.
	/// The visited set skips nodes already seen.
	/// </summary>
	static List<(GameItem, int)> FindOwnedContainers(GraphNodeStorage root)
	{
		var results = new List<(GameItem, int)>();
		var visited = new HashSet<GraphNodeStorage>();
		var queue = new Queue<(GraphNodeStorage, int)>();
		queue.Enqueue((root, 0));
		while (queue.Count > 0)
		{
			var (node, depth) = queue.Dequeue();
			if (node == null || !visited.Add(node))
				continue;
			foreach (var child in node.children)
			{
				var childDepth = depth;
				if (child is GameItem item)
				{
					childDepth = depth + 1;
					if (item.contentWindow != null && GeneralHelper.IsItemOwned(item) && !item.IsGameItemType("MACHINE"))
						results.Add((item, childDepth));
				}
				queue.Enqueue((child, childDepth));
			}
		}
		return results;
	}

	public static void QueueVisit(StoreClientManager manager)
	{
		if (!PlayerStore.Instance.storeClientData.isLouBombVisitPending || LouOperativeHelper.IsLouGamesStopped())
			return;

		manager.AddNextClient(StoreClientListWanted.CreateLouBombVisit());
	}
}
