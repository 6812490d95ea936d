using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Equipment state lives entirely in item tags. InitEquipment wires the per-turn charging from the
/// battery inventory, and the other methods read or change those tags.
/// </summary>
public class EquipmentHelper {

	public const string EQUIPMENT_COMBAT_EFFECT = "EQUIPMENT_COMBAT_EFFECT";

	public static string EQUIPMENT_TAG 						=	"EQUIPMENT_TAG";
	public static string CHARGE_EFFECT_ENABLED_BOOL 		= 	"CHARGE_EFFECT_ENABLED_BOOL";
	public static string EQUIPMENT_DRAW_CURRENT_INT			=	"EQUIPMENT_DRAW_CURRENT_INT"; // How close to power itself?
	public static string EQUIPMENT_DRAW_TARGET_INT			=	"EQUIPMENT_DRAW_TARGET_INT"; // How much energy do we want?
	public static string EQUIPMENT_DRAW_CONSUMPTION_INT 	= 	"EQUIPMENT_DRAW_CONSUMPTION_INT"; // How much energy do we consume each turn?
	public static string EQUIPMENT_DRAW_CONSUMPTION_BACKUP_INT 	= 	"EQUIPMENT_DRAW_CONSUMPTION_BACKUP_INT"; // How much energy do we consume each turn? backup used at battery empty
	public static string EQUIPMENT_CHARGE_SPEED_INT 		=	"EQUIPMENT_CHARGE_SPEED_INT"; // How much power do we get every turn from the power source?
	public static string EQUIPMENT_CHARGE_SPEED_BACKUP_INT=	"EQUIPMENT_CHARGE_SPEED_BACKUP_INT"; // How much power do we get every turn from the power source? backup used at battery empty
	public static string EQUIPMENT_POWER_SWITCH_BOOL		= 	"EQUIPMENT_POWER_SWITCH_BOOL";
	public static string EQUIPMENT_CAN_GET_CHARGE_BOOL		= 	"EQUIPMENT_CAN_GET_CHARGE_BOOL";

	public static void AddCombatEffect(GameItem item, List<string> effects) {
		MetaHelper.StoreListInTagSystem(effects, EQUIPMENT_COMBAT_EFFECT, item);
	}


	// Checks if the current draw amount is greater or equal to the target amount needed to power up. If reached, equipment should be ready to be turned on.
	public static bool IsEquipmentCharged(GameItem item) {
		int current_draw = item.GetTagReadonly(EQUIPMENT_DRAW_CURRENT_INT).GetInt();
		int target_draw =  item.GetTagReadonly(EQUIPMENT_DRAW_TARGET_INT).GetInt();


		// Uses >= because the turn-end charge can overshoot the target. A target of 0 always
		// counts as charged.
		if (current_draw >= target_draw){
			return true;
		}

		return false;
	}


	public static void ResetEquipmentDrawProgress(GameItem item){

		// Progress is cleared only once fully charged, so a partial charge survives this call.
		if(item.IsTag(EQUIPMENT_TAG) && EquipmentHelper.IsEquipmentCharged(item)){
			item.ModifyTag(EQUIPMENT_DRAW_CURRENT_INT, state => { state.Enable().SetInt(0); });
		}
	}

	/// <summary>
	/// itemInventoryBattery must be a GameSlotInventory or the cast below throws. Consumption and
	/// charge speed both start at drawnPower, and their backups hold the same value.
	/// </summary>
	public static void InitEquipment(GameItem item, GameInventory itemInventoryBattery, GameInventory moduleInv, int drawnPower, int targetPower, bool switchOn = false) {
		
		AudioHelper.InitEquipment( item );

		// Compatibility
		item.ModifyTag(EQUIPMENT_TAG, 						state => { state.Enable().SetBool(true); } );

		item.ModifyTag(CHARGE_EFFECT_ENABLED_BOOL, 			state => { state.Enable().SetBool(false); } ); // Have charging related effects been enabled?


		// Energy, draw and consumption
		item.ModifyTag(EQUIPMENT_DRAW_CURRENT_INT, 			state => { state.Enable().SetInt(0); } ); // How close to power itself?

		item.ModifyTag(EQUIPMENT_DRAW_TARGET_INT, 				state => { state.Enable().SetInt(targetPower); } ); // How much energy do we want?
		item.ModifyTag(EQUIPMENT_DRAW_CONSUMPTION_INT, 			state => { state.Enable().SetInt(drawnPower); } ); // How much energy do we consume each turn?
		item.ModifyTag(EQUIPMENT_DRAW_CONSUMPTION_BACKUP_INT, 	state => { state.Enable().SetInt(drawnPower); } ); // How much energy do we consume each turn? backup used at battery empty

		item.ModifyTag(EQUIPMENT_CHARGE_SPEED_INT,				state => { state.Enable().SetInt(drawnPower); } ); // How much power do we get every turn from the power source?
		item.ModifyTag(EQUIPMENT_CHARGE_SPEED_BACKUP_INT,		state => { state.Enable().SetInt(drawnPower); } ); // How much power do we get every turn from the power source? backup used at battery empty

		if(switchOn) {
			item.ModifyTag(EQUIPMENT_POWER_SWITCH_BOOL, state => { state.Enable().SetBool(true); } ); // Is the power switched on?
		} else {
			item.ModifyTag(EQUIPMENT_POWER_SWITCH_BOOL, state => { state.Enable().SetBool(false); } ); // Is the power switched on?
		}

		item.ModifyTag(EQUIPMENT_CAN_GET_CHARGE_BOOL, state => { state.Enable().SetBool(false); } ); // Can the equipment gets a charge?


		// Allow toggle
		item.mayToggleSlotItemFunc = (_, _, _) => true;
		// Toggling is always allowed. Whether charging can happen is tracked separately by
		// EQUIPMENT_CAN_GET_CHARGE_BOOL.
		item.canToggleSlotItemFunc = (_, _, _) => true;


		// Visuals
		((GameSlotInventory)itemInventoryBattery).SetBackgroundFadeSprite("Items/itematlas", "energy_credit");

		ContainerHelper.AllowOnlyTaggedItem(itemInventoryBattery, "power_source_item");
		ContainerHelper.AllowOnlyTaggedItem(moduleInv, "EQUIPMENT_MODULE_TAG");
		// Transmit charge
		item.onTurnEndSlotItemFunc += delegate (GameItem d, GameInventory parentInventory, SlotMarker slot) {
			
			// If off, return. If charged, return.	
			if (!d.GetTagReadonly(EQUIPMENT_POWER_SWITCH_BOOL).GetBool() || EquipmentHelper.IsEquipmentCharged(d)) {
				// No energy is drawn while switched off or once charged, until
				// ResetEquipmentDrawProgress clears the draw.
				return;
			}

			// Check if batter or power source is inserted 
			List<GameItem> battery = itemInventoryBattery.FindAllChildrenType<GameItem> (b => b.IsTag("power_source_item"));
			// Only the first power source found is read or drained. Any others in the inventory
			// are ignored.
			if (battery.Count > 0) {

				// Check (transfer_volume and avail_volume) and get the smallest
				int avail_energy = battery[0].GetTagReadonly("power_source_item_energy").GetInt();
				int avail_capacity = battery[0].GetTagReadonly("power_source_item_bandwidth").GetInt();

				// avail_volume is the smaller of stored energy and bandwidth. For example, energy
				// 30 and bandwidth 10 give 10.
				int avail_volume = 0;
				if(avail_energy < avail_capacity){
					avail_volume = avail_energy;
				}else{
					avail_volume = avail_capacity;
				}


				int current_draw = d.GetTagReadonly(EQUIPMENT_DRAW_CURRENT_INT).GetInt();
				int target_draw =  d.GetTagReadonly(EQUIPMENT_DRAW_TARGET_INT).GetInt();
				int chargeSpeed = d.GetTagReadonly(EQUIPMENT_CHARGE_SPEED_INT).GetInt();
				int current_draw_cost = d.GetTagReadonly(EQUIPMENT_DRAW_CONSUMPTION_INT).GetInt();
				int current_draw_cost_backup = d.GetTagReadonly(EQUIPMENT_DRAW_CONSUMPTION_BACKUP_INT).GetInt();

				// Vs the available energy
				int new_available_energy = avail_energy; // initialisation

				// Charging is all or nothing: if the full cost does not fit in avail_volume,
				// nothing changes this turn. The battery loses the cost while the draw gains
				// chargeSpeed, so the two can differ. For example, energy 30, cost 5 and speed 5
				// give energy 25 and draw +5.
				if(avail_volume >= current_draw_cost){ // We can afford the draw cost, then we charge
					new_available_energy = avail_energy - current_draw_cost;
					
					// No clamp here, so the draw may pass the target.
					d.ModifyTag(EQUIPMENT_DRAW_CURRENT_INT, state => 					{ state.SetInt (current_draw + chargeSpeed); } );
					battery[0].ModifyTag("power_source_item_energy", state => { state.SetInt(new_available_energy); });

				}

				// Update can get charge tag
				EquipmentHelper.UpdateCanChargeEquipmentTag(d, itemInventoryBattery);
			}
		};
		
		// Update charge bool when power source changes
		itemInventoryBattery.onSlotAddItemEndFunc = delegate(GameItem addedItem, GameInventory parentInventory, SlotMarker slot) {

			// Update tag and progress
			EquipmentHelper.UpdateCanChargeEquipmentTag(item, itemInventoryBattery);
		};
		// Both handlers are assigned with =, replacing any earlier handler on this inventory. They
		// refresh the tag for the captured item.
		itemInventoryBattery.onSlotRemoveItemEndFunc = delegate(GameItem addedItem, GameInventory parentInventory, SlotMarker slot) {
		
			// Update tag and progress
			EquipmentHelper.UpdateCanChargeEquipmentTag(item, itemInventoryBattery);
		};

		
		// The toggle flips the switch and refreshes the charge tag. Progress is kept across off
		// and on.
		item.onToggleSlotItemFunc = delegate (GameItem h, GameInventory inventory, SlotMarker _) {
			
			// Negated here, so this holds the new switch state.
			bool currentState = ! h.GetTagReadonly(EQUIPMENT_POWER_SWITCH_BOOL).GetBool();
			// Power on ?
			h.ModifyTag(EQUIPMENT_POWER_SWITCH_BOOL, state => { state.Enable().SetBool(currentState); } );

			// Update tag and progress
			EquipmentHelper.UpdateCanChargeEquipmentTag(h, itemInventoryBattery);
		};
	}


	/// <summary>
	/// EQUIPMENT_CAN_GET_CHARGE_BOOL holds the result of the last call. It only changes when this
	/// method runs.
	/// </summary>
	public static void UpdateCanChargeEquipmentTag(GameItem item, GameInventory itemInventoryBattery){

		// Update can get charge tag
		if (EquipmentHelper.CanChargeEquipment(item, itemInventoryBattery)){
			item.ModifyTag(EQUIPMENT_CAN_GET_CHARGE_BOOL, state => { state.Enable().SetBool(true); } );
		} else {
			item.ModifyTag(EQUIPMENT_CAN_GET_CHARGE_BOOL, state => { state.Enable().SetBool(false); } );
		}
	}


	/// <summary>
	/// Uses the same min(energy, bandwidth) rule as the turn-end charge. The power switch and
	/// charged state are not checked here.
	/// </summary>
	public static bool CanChargeEquipment(GameItem item, GameInventory itemInventoryBattery){
			// Check if batter or power source is inserted 
			List<GameItem> battery = itemInventoryBattery.FindAllChildrenType<GameItem> (b => b.IsTag("power_source_item"));

			if (battery.Count > 0) {
				// How much Power
				int current_consumption = item.GetTagReadonly(EQUIPMENT_DRAW_CONSUMPTION_INT).GetInt();

				// Check (transfer_volume and avail_volume) and get the smallest
				int avail_energy = battery[0].GetTagReadonly("power_source_item_energy").GetInt();
				int avail_capacity = battery[0].GetTagReadonly("power_source_item_bandwidth").GetInt();

				int avail_volume = 0;
				if(avail_energy < avail_capacity){
					avail_volume = avail_energy;
				}else{
					avail_volume = avail_capacity;
				}

				// <= matches the >= at the turn-end check, so both agree on when a draw is
				// affordable.
				if (current_consumption <= avail_volume){
					return true;
				}
			}
		return false;
	}


	public static void CreateEquipmentTooltip(RichTextBuilder builder, GameItem item) {

		if(item.IsTag(EQUIPMENT_TAG)){

			// Charge
			int current_draw 	= item.GetTagReadonly(EQUIPMENT_DRAW_CURRENT_INT).GetInt();
			int target_draw 	= item.GetTagReadonly(EQUIPMENT_DRAW_TARGET_INT).GetInt();
			int charge_speed 	= item.GetTagReadonly(EQUIPMENT_CHARGE_SPEED_INT).GetInt();
			int power_use 		= item.GetTagReadonly(EQUIPMENT_DRAW_CONSUMPTION_INT).GetInt();

			bool power_switch = item.GetTagReadonly(EQUIPMENT_POWER_SWITCH_BOOL).GetBool();
			bool can_recharge = item.GetTagReadonly(EQUIPMENT_CAN_GET_CHARGE_BOOL).GetBool();


			// Power On?
			builder.AddLine("Charge Speed: " + charge_speed.ToString() + "/Turn", true, RenderHandler.ColorPalette.LightCyan);
			builder.AddLine("Power Use   : " + power_use.ToString() + "/Turn", true, RenderHandler.ColorPalette.LightCyan);

			if(power_switch == true){
				builder.AddLine("Switched On",true, RenderHandler.ColorPalette.LightCyan);
			} else {
				builder.AddLine("Switched Off",true, RenderHandler.ColorPalette.LightRed);
			}

			builder.AddLine(" ", true);

			// Energy
			builder.AddLine("Internal Accumulateur:", true, RenderHandler.ColorPalette.LightCyan);
			builder.AddProgressBar((float)current_draw/target_draw, 10, RenderHandler.ColorPalette.LightCyan, RenderHandler.ColorPalette.VeryDarkCyan, null, " ", true);
			builder.AddLine("(" + current_draw.ToString() + "/" + ((float)target_draw).ToString() + ")", true, RenderHandler.ColorPalette.LightCyan);

			// Charge state
			if(power_switch == false){
				builder.AddLine("Charging Paused",true, RenderHandler.ColorPalette.LightOrange);
			} else if ( current_draw >= target_draw ) {
				builder.AddLine("Ready",true, RenderHandler.ColorPalette.LightCyan);
			} else if ( can_recharge == false ) {
				builder.AddLine("Insuficient Power To Charge",true, RenderHandler.ColorPalette.LightRed);
			} else {
				builder.AddLine("Charging...",true, RenderHandler.ColorPalette.LightRed);

			}



			

			// Attachment module bonus
			MachineryHelper.AddTooltipModuleBonus(builder, item);


		}
	}


	public static void EnableCombatEffect(GameItem item) {
		if (!item.IsTag(EQUIPMENT_TAG)) {
			return;
		}

		// The flag keeps effects from being added twice. DisableCombatEffect removes them only
		// while the flag is set.
		if (!item.GetTagReadonly(CHARGE_EFFECT_ENABLED_BOOL).GetBool()) {
			foreach (var abilityTitle in MetaHelper.RetrieveListInTagSystem(EQUIPMENT_COMBAT_EFFECT, item)) {
				item.effects.Add(DirectoryMaster.CombatAbilityEffect(abilityTitle));
			}

			item.ModifyTag(CHARGE_EFFECT_ENABLED_BOOL, state => { state.SetBool(true); });
		}
	}
	public static void DisableCombatEffect(GameItem item) {

		if (!item.IsTag(EQUIPMENT_TAG)) {
			return;
		}

		if (item.GetTagReadonly(CHARGE_EFFECT_ENABLED_BOOL).GetBool()) {
			foreach (var abilityTitle in MetaHelper.RetrieveListInTagSystem(EQUIPMENT_COMBAT_EFFECT, item)) {
				item.effects.Remove(DirectoryMaster.CombatAbilityEffect(abilityTitle));
			}

			item.ModifyTag(CHARGE_EFFECT_ENABLED_BOOL, state => { state.SetBool(false); });
		}
	}



	/// <summary>
	/// Unlike the toggle, these do not refresh EQUIPMENT_CAN_GET_CHARGE_BOOL.
	/// </summary>
	public static void SwitchOnEquipment(GameItem item){
		item.ModifyTag(EQUIPMENT_POWER_SWITCH_BOOL, state => { state.Enable().SetBool(true); } );
	}

	public static void SwitchOffEquipment(GameItem item){
		item.ModifyTag(EQUIPMENT_POWER_SWITCH_BOOL, state => { state.Enable().SetBool(false); } );
	}

}
