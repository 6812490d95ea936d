/*
 * Defines human organs as tagged items and builds the body slots that hold them. The Init methods
 * build on one another: InitOrganItem sets the add rule, InitHumanOrgan adds per-turn decay, and
 * the per-organ methods set type, health and bio-printing work. SURGERY_ADD_TAG ties the parts
 * together: InstallOrgan sets it so an organ may enter a slot and stops decaying, and RemoveOrgan
 * clears it so the organ leaves and decays again. The slot factories, tooltip and value helpers
 * read the same tags.
 */
using System;
using UnityEngine;

public class OrganHelper : MonoBehaviour
{
	public const string ORGAN_ITEM_TAG = "ORGAN_ITEM_TAG";
	public const string ORGAN_SLOT_TAG = "ORGAN_SLOT_TAG";

	public const string ORGAN_SLOT_TYPE = "ORGAN_SLOT_TYPE";
	public const string HEART_SLOT_ITEM = "HEART_SLOT_ITEM";
    public const string LUNG_SLOT_ITEM = "LUNG_SLOT_ITEM";
    public const string KIDNEY_SLOT_ITEM = "KIDNEY_SLOT_ITEM";
	public const string LIVER_SLOT_ITEM = "LIVER_SLOT_ITEM";
	
	public const string ORGAN_SLOT_INFO_LEFT = "ORGAN_SLOT_INFO_LEFT_TAG";
	public const string ORGAN_SLOT_INFO_RIGHT = "ORGAN_SLOT_INFO_RIGHT_TAG";
	
	public const string ORGAN_HEALTH_INT = "ORGAN_HEALTH_INT"; //int
	public const string ORGAN_HEALTH_MAX_INT = "ORGAN_HEALTH_MAX_INT";
	/// <summary>
	/// Health lost at each turn end by an organ that is neither installed nor in a transport
	/// container; it is also reused as the slots' fixed priority and as a progress bar argument.
	/// </summary>
	public const int ORGAN_DECAY_RATE = 10;

	public const string ORGANIC_ORGAN_TAG = "ORGANIC_ORGAN_TAG";
	public const string HUMAN_ORGAN_TAG = "HUMAN_ORGAN_TAG";

	public const string SURGERY_ADD_TAG = "SURGERY_ADD_TAG";

	/// <summary>
	/// Starting and maximum health per organ type. At 10 decay per turn, a loose heart goes 35, 25,
	/// 15, 5, then -5, and is expelled at its fourth turn end.
	/// </summary>
	public const int HUMAN_HEART_DEFAULT_HEALTH = 35;
	public const int HUMAN_LUNG_DEFAULT_HEALTH = 50;
	public const int HUMAN_LIVER_DEFAULT_HEALTH = 40;
	public const int HUMAN_KIDNEY_DEFAULT_HEALTH = 60;
	
	public const string ORGAN_TRANSPORT_CONTAINER_TAG = "ORGAN_TRANSPORT_CONTAINER_TAG";
	public const string IS_ORGAN_STORE_IN_TRANSPORT_CONTAINER = "IS_ORGAN_STORE_IN_TRANSPORT_CONTAINER";
	
	public const string HARVESTED_ORGAN_TAG = "HARVESTED_ORGAN_TAG";

	public static void InitOrganItem(GameItem item)
	{
		item.EnableTag(OrganHelper.ORGAN_ITEM_TAG);
		
		// Allows an add only when the item's surgery flag matches the target. Surgery-tagged
		// organs may enter organ slots only, and untagged organs may enter only inventories that
		// are not organ slots. So a loose organ cannot be dropped straight into a body slot, and
		// an installed one cannot move elsewhere until RemoveOrgan clears the flag.
		item.mayInventoryAddItemFunc = (a, inv) =>
		{
			if (a.IsTag(SURGERY_ADD_TAG) && inv.IsTag(OrganHelper.ORGAN_SLOT_TAG)) return true;
			if (!a.IsTag(SURGERY_ADD_TAG) && !inv.IsTag(OrganHelper.ORGAN_SLOT_TAG)) return true;
			return false;
		};
	}

	public static void InitHumanOrgan(GameItem item)
	{
		OrganHelper.InitOrganItem(item);

		item.EnableTag(ORGANIC_ORGAN_TAG);
		item.EnableTag(HUMAN_ORGAN_TAG);
		
		// Subscribed with +=, so each call on the same item adds one more decay step per turn end.
		item.onTurnEndSlotItemFunc += (a, parentInventory, slot) =>
		{
			int organHealth = a.GetTagReadonly(ORGAN_HEALTH_INT).GetInt();
			int defaultHealth = a.GetTagReadonly(ORGAN_HEALTH_MAX_INT).GetInt();
			
			// Either the transport container flag or the surgery flag is enough to skip decay.
			if (!a.IsTag(IS_ORGAN_STORE_IN_TRANSPORT_CONTAINER))
			{
				//if current inventory is not an OrganTransportContainer or not a surgery add then it lose Health.
				if (!a.IsTag(SURGERY_ADD_TAG))
				{
					organHealth = organHealth - ORGAN_DECAY_RATE;
				}
			}
			
			
			// Checked even when no decay happened, so an organ already at 0 health is still
			// expelled. The return skips the tag write, so the expelled item keeps its previous
			// stored health.
			if (organHealth <= 0)
			{
				parentInventory.Expel(a);
				return;
			}

			a.ModifyTag(ORGAN_HEALTH_INT, state => state.Enable().SetInt(organHealth));
		};
	}

	/// <summary>
	/// Calls InitHumanOrgan first, then adds the heart slot tag and type that the heart slot's
	/// filter lists. Current and max health start equal.
	/// </summary>
	public static void InitHeart(GameItem item)
	{
		OrganHelper.InitHumanOrgan(item);
		
		item.EnableTag(HEART_SLOT_ITEM);
		item.SetType(HEART_SLOT_ITEM);
		
		item.ModifyTag(ORGAN_HEALTH_INT, state => state.Enable().SetInt(HUMAN_HEART_DEFAULT_HEALTH));
		item.ModifyTag(ORGAN_HEALTH_MAX_INT, state => state.Enable().SetInt(HUMAN_HEART_DEFAULT_HEALTH));
		item.ModifyTag("BIO_PRINTING_REQUIRED_WORK_INT", state => state.Enable().SetInt(100));
	}

	/// <summary>
	/// Same pattern as InitHeart, with 50 health and 75 bio-printing work.
	/// </summary>
	public static void InitLung(GameItem item)
	{
		OrganHelper.InitHumanOrgan(item);
		
		item.EnableTag(LUNG_SLOT_ITEM);
		item.SetType(LUNG_SLOT_ITEM);
		
		item.ModifyTag(ORGAN_HEALTH_INT, state => state.Enable().SetInt(HUMAN_LUNG_DEFAULT_HEALTH));
		item.ModifyTag(ORGAN_HEALTH_MAX_INT, state => state.Enable().SetInt(HUMAN_LUNG_DEFAULT_HEALTH));
		item.ModifyTag("BIO_PRINTING_REQUIRED_WORK_INT", state => state.Enable().SetInt(75));
	}
	
	
	/// <summary>
	/// Same pattern, with 40 health and 70 bio-printing work.
	/// </summary>
	public static void InitLiver(GameItem item)
	{
		OrganHelper.InitHumanOrgan(item);
		
		item.EnableTag(LIVER_SLOT_ITEM);
		item.SetType(LIVER_SLOT_ITEM);
		
		item.ModifyTag(ORGAN_HEALTH_INT, state => state.Enable().SetInt(HUMAN_LIVER_DEFAULT_HEALTH));
		item.ModifyTag(ORGAN_HEALTH_MAX_INT, state => state.Enable().SetInt(HUMAN_LIVER_DEFAULT_HEALTH));
		item.ModifyTag("BIO_PRINTING_REQUIRED_WORK_INT", state => state.Enable().SetInt(70));
	}
	
	/// <summary>
	/// The highest health of the four, 60, but the least bio-printing work, 55.
	/// </summary>
	public static void InitKidney(GameItem item)
	{
		OrganHelper.InitHumanOrgan(item);
		
		item.EnableTag(KIDNEY_SLOT_ITEM);
		item.SetType(KIDNEY_SLOT_ITEM);
		
		item.ModifyTag(ORGAN_HEALTH_INT, state => state.Enable().SetInt(HUMAN_KIDNEY_DEFAULT_HEALTH));
		item.ModifyTag(ORGAN_HEALTH_MAX_INT, state => state.Enable().SetInt(HUMAN_KIDNEY_DEFAULT_HEALTH));
		item.ModifyTag("BIO_PRINTING_REQUIRED_WORK_INT", state => state.Enable().SetInt(55));
	}

	/// <summary>
	/// A flat 1 for any organ regardless of health, unlike GetOrganItemValue, which scales with
	/// health.
	/// </summary>
	public static int GetOrganValue(GameItem item)
	{
		if (item.IsTag(ORGAN_ITEM_TAG))
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// ORGAN_SLOT_TAG makes the organ items' own add rule demand the surgery flag, and the tag list
	/// passed to ContainerHelper pairs the heart tag with SURGERY_ADD_TAG. Every item gets the same
	/// priority of 10.
	/// </summary>
	public static GameSlotInventory CreateHeartSlot()
    {
        GameSlotInventory inventory = new GameSlotInventory("Items/items_construction", "steel_sheet_rough");
        inventory.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough");
        inventory.slotPriorityFunc = (item, invDump, slot) =>
        {
            return ORGAN_DECAY_RATE;
        };
        inventory.SetTooltipName("[Circulatory Organ Slot]");
        inventory.EnableTag(ORGAN_SLOT_TAG);
        ContainerHelper.AllowOnlyTaggedItemsAnd(inventory, new string[] { HEART_SLOT_ITEM, SURGERY_ADD_TAG });
        
        return inventory;
    }
   
    public static GameSlotInventory CreateLungSlot(bool isLeft = true)
    {
        GameSlotInventory utilInv = new GameSlotInventory("Items/items_construction", "steel_sheet_rough");
        utilInv.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough");
        utilInv.slotPriorityFunc = (item, invDump, slot) =>
        {
            return ORGAN_DECAY_RATE;
        };
        utilInv.SetTooltipName("[Respiratory Organ Slot]");
        utilInv.EnableTag(ORGAN_SLOT_TAG);
        ContainerHelper.AllowOnlyTaggedItemsAnd(utilInv, new string[] { LUNG_SLOT_ITEM, SURGERY_ADD_TAG });

        // The side tag is the slot's only record of its side; the add handler below reads it to
        // choose a sprite.
        if (isLeft)
        {
            utilInv.EnableTag(ORGAN_SLOT_INFO_LEFT);
        }
        else
        {
            utilInv.EnableTag(ORGAN_SLOT_INFO_RIGHT);
        }

        // Runs after an item lands in this slot. Only the generic organ_lung item is swapped to a
        // left or right sprite and shape, chosen by the side tag of the captured utilInv.
        utilInv.onSlotAddItemEndFunc += (addedItem, parentInventory, slot) =>
        {
            if (addedItem.identifier.Equals("organ_lung"))
            {
                if (utilInv.IsTag(ORGAN_SLOT_INFO_LEFT))
                {
                    addedItem.SetSpriteAndShape("Items/items_organ", "organ_lung_left");
                }
                else
                {
                    addedItem.SetSpriteAndShape("Items/items_organ", "organ_lung_right");
                }
            }
        };
        
        return utilInv;
    }
    
    public static GameSlotInventory CreateLiverSlot()
    {
	    GameSlotInventory inventory = new GameSlotInventory("Items/items_construction", "steel_sheet_rough");
	    inventory.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough");
		inventory.slotPriorityFunc = (item, invDump, slot) =>
		{
			return ORGAN_DECAY_RATE;
		};
        inventory.SetTooltipName("[Metabolism Organ Slot]");
	    inventory.EnableTag(ORGAN_SLOT_TAG);
	    ContainerHelper.AllowOnlyTaggedItemsAnd(inventory, new string[] { LIVER_SLOT_ITEM, SURGERY_ADD_TAG });
	    
	    return inventory;
    }
    
    /// <summary>
    /// Mirrors CreateLungSlot for kidneys: the side tag is set from isLeft, and the handler swaps
    /// organ_kidney to the matching sided sprite.
    /// </summary>
    public static GameSlotInventory CreateKidneySlot(bool isLeft = true)
    {
        GameSlotInventory utilInv = new GameSlotInventory("Items/items_construction", "steel_sheet_rough");
        utilInv.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough");
		utilInv.slotPriorityFunc = (item, invDump, slot) =>
		{
			return ORGAN_DECAY_RATE;
		};
        utilInv.SetTooltipName("[Filtration Organ Slot]");
        utilInv.EnableTag(ORGAN_SLOT_TAG);
        if (isLeft)
        {
            utilInv.EnableTag(ORGAN_SLOT_INFO_LEFT);
        }
        else
        {
            utilInv.EnableTag(ORGAN_SLOT_INFO_RIGHT);
        }
        ContainerHelper.AllowOnlyTaggedItemsAnd(utilInv, new string[] { KIDNEY_SLOT_ITEM, SURGERY_ADD_TAG });

        utilInv.onSlotAddItemEndFunc += (addedItem, parentInventory, slot) =>
        {
	        if (addedItem.identifier.Equals("organ_kidney"))
	        {
		        if (utilInv.IsTag(ORGAN_SLOT_INFO_LEFT))
		        {
			        addedItem.SetSpriteAndShape("Items/items_organ", "organ_kidney_left");
		        }
		        else
		        {
			        addedItem.SetSpriteAndShape("Items/items_organ", "organ_kidney_right");
		        }
	        }
        };
        
        return utilInv;
    }

    /// <summary>
    /// Sets the surgery flag before offering the item to the character, so the organ slots' add
    /// rule can accept it. Returns true for any organ, whether or not a slot took it.
    /// </summary>
    public static bool InstallOrgan(GameCharacterItem gci, GameItem item)
	{
		if (item.IsTag(ORGAN_ITEM_TAG))
		{
			item.EnableTag(SURGERY_ADD_TAG); 
			GraphUtils.TryAcceptAll(gci, item);
			
			return true;
		}

		return false;
	}
	
	public static bool RemoveOrgan(GameCharacterItem gci, GameItem item)
	{
		if (item.IsTag(ORGAN_ITEM_TAG))
		{
			// Clearing the flag first lets the expelled organ pass the untagged branch of the add
			// rule, and it starts decaying at the next turn end. An organ with no parent inventory
			// is only untagged.
			item.DisableTag(SURGERY_ADD_TAG); 
			item.parentInventory?.Expel(item);
			
			return true;
		}

		return false;
	}

	public static void HarvestOrgansFromDead(GameCharacterItem gci)
	{ 
	}

	/// <summary>
	/// Installs six fresh items from DirectoryMaster: two lungs, a heart, two kidneys and a liver.
	/// Which side slot each lung or kidney fills is left to GraphUtils.TryAcceptAll.
	/// </summary>
	public static void EquipHumanoidWithDefaultOrgan(GameCharacterItem gci)
	{
		InstallOrgan(gci, DirectoryMaster.Item("organ_lung"));
		InstallOrgan(gci, DirectoryMaster.Item("organ_heart"));
		InstallOrgan(gci, DirectoryMaster.Item("organ_lung"));
		InstallOrgan(gci, DirectoryMaster.Item("organ_kidney"));
		InstallOrgan(gci, DirectoryMaster.Item("organ_liver"));
		InstallOrgan(gci, DirectoryMaster.Item("organ_kidney"));
	}
	
	public static void CreateOrganItemTooltip(RichTextBuilder builder, GameItem item)
	{
		if (item.IsTag(ORGAN_ITEM_TAG))
		{
			int currentOrganHeatlh = item.GetTagReadonly(ORGAN_HEALTH_INT).GetInt();
			int maxOrganHealth = item.GetTagReadonly(ORGAN_HEALTH_MAX_INT).GetInt();
			
			builder.Add(" Health: ", RenderHandler.ColorPalette.LightCyan);
			// The fill is computed as a float fraction, so 45 of 60 shows 0.75 instead of
			// integer-dividing to 0.
			builder.AddProgressBar(currentOrganHeatlh / (float)maxOrganHealth, ORGAN_DECAY_RATE, RenderHandler.ColorPalette.LightCyan,
				RenderHandler.ColorPalette.VeryDarkCyan);
			builder.AddLine("(" + currentOrganHeatlh + "/" + maxOrganHealth + ")", true, RenderHandler.ColorPalette.LightCyan);

			// Labelled as harvested only while not installed.
			if (item.IsTag(OrganHelper.HARVESTED_ORGAN_TAG) && !item.IsTag(OrganHelper.SURGERY_ADD_TAG))
			{
				builder.AddLine("Harvested Organ", true, RenderHandler.ColorPalette.LightOrange);
			}
			
			// Same condition under which the turn-end handler subtracts health.
			if (!item.IsTag(IS_ORGAN_STORE_IN_TRANSPORT_CONTAINER) && !item.IsTag(SURGERY_ADD_TAG))
			{
				builder.AddLine("Deteriorating", true, RenderHandler.ColorPalette.LightRed);
			}
		}
	}

	public static int GetOrganItemValue(GameItem item)
	{
		if (item.IsTag(ORGAN_ITEM_TAG))
		{
			double organHealth = item.GetTagReadonly(ORGAN_HEALTH_INT).GetInt();
			double maxOrganHealth = item.GetTagReadonly(ORGAN_HEALTH_MAX_INT).GetInt();
			// Health over max, times 2.5, times max reduces to health times 2.5, truncated. A
			// kidney at 45 of 60 gives 0.75 * 2.5 * 60 = 112.5, so 112.
			int value = (int)(organHealth / maxOrganHealth * 2.5 * maxOrganHealth );
			return value;
		}
		else
		{
			return 0;
		}
	}
}
