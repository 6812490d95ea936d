/// <summary>
/// Keeps one equipment box per hireling by spawning an "expedition_box", tagging it with the
/// hireling's id and putting it into the emporium's hireling inventory. Later lookups find a box by
/// that owner tag, and GraphUtils.TryAcceptAll moves a found box onto the front counter window or
/// back into the hireling inventory.
/// </summary>
public class ExpeditionHelper {

	public const string HIRELING_EQUIPMENT_OWNER = "HIRELING_EQUIPMENT_OWNER";

	public static void MintHirelingEquipment(string hirelingId)
	{
		var box = ItemSpawner.Spawn("expedition_box");
		box.ModifyTag(HIRELING_EQUIPMENT_OWNER, state => state.SetString(hirelingId));
		GraphUtils.TryAccept(EmporiumEntry.Instance.hirelingInv, box);
	}

	public static GameItem GetHirelingEquipment(string hirelingId)
	{
		foreach (var i in EmporiumEntry.Instance.hirelingInv.childItems)
		{
			// Only the direct children of the hireling inventory are searched, and the first box
			// whose owner tag equals the id is returned.
			if (i.GetTagReadonly(HIRELING_EQUIPMENT_OWNER).GetString().Equals(hirelingId))
			{
				return i;
			}
		}

		return null;
	}

	public static void SetHirelingEquipmentOnCounter(string hirelingId)
	{
		var box = GetHirelingEquipment(hirelingId);
		if (box != null)
		{
			GraphUtils.TryAcceptAll(EmporiumEntry.Instance.frontInvWindow, box);
		}
	}

	public static void RemoveHirelingEquipmentFromStore(string hirelingId)
	{
		// Takes the expedition_box whose owner tag is this hireling's, not another hireling's box.
		var box = EmporiumEntry.Instance.GetAllItems().Find(i => i.identifier.Equals("expedition_box") && i.GetTagReadonly(HIRELING_EQUIPMENT_OWNER).GetString().Equals(hirelingId));
		if (box != null)
		{
			GraphUtils.TryAcceptAll(EmporiumEntry.Instance.hirelingInv, box);
			box.contentWindow.Hide();	
		}
		
	}


	public static GameItem GetExpeditionBackpack(string hirelingId)
	{
		var box = GetHirelingEquipment(hirelingId);
		if (box != null)
		{
			// Body storage slot 4 of the box holds the backpack; the slot's item may be null,
			// which the null-conditional log allows for.
			var inv = box.GetBodyStorage(4) as GameSlotInventory;
			//sit backpack
			var item = inv.childItem;
			UnityEngine.Debug.Log(item?.name);
			return item;
		}
		return null;
	}
}
