/// <summary>
/// Gives the scanner a movable window with a single power panel holding a battery slot, and renders
/// its tooltip. The tooltip colours the energy line by whether the slotted battery can supply the
/// per-scan cost. If a store client is present, it also shows whether that client has been scanned
/// and, if so, whether it was found to be augmented.
/// </summary>
public class AugScanner
{
	public const string AUG_SCANNER_TAG = "AUG_SCANNER_TAG";

	public const int ACTIVATION_COST = 25;

	public static (PixelWindow contentWindow, GameSlotInventory batterySlot) CreateWindow()
	{
		GameSlotInventory gameSlotInventory = new GameSlotInventory();
		return (contentWindow: MachineHelper.CreateMachineryWindow(canMove: true, MachineHelper.PowerPanel(gameSlotInventory)), batterySlot: gameSlotInventory);
	}

	public static GameSlotInventory GetBatterySlot(GameItem scanner)
	{
		// Index 0 is the power panel's battery slot from CreateWindow; yields null if that storage
		// is not a slot inventory.
		return MachineHelper.GetBodyStorage(scanner, 0) as GameSlotInventory;
	}

	public static void CreateTooltip(RichTextBuilder builder, GameItem item)
	{
		if (!item.IsTag("AUG_SCANNER_TAG"))
		{
			return;
		}
		builder.AddLine(" ");
		GameItem childItem = GetBatterySlot(item)?.childItem;
		// Red when there is no battery or it cannot supply ACTIVATION_COST; green otherwise.
		RenderHandler.ColorPalette color = ((childItem == null || !PowerHelper.CanDrawPowerSource(childItem, ACTIVATION_COST)) ? RenderHandler.ColorPalette.Red : RenderHandler.ColorPalette.LightGreen);
		builder.Add(LocHelper.GetLocalizedMechanic("mech_machinery_required_energy"), color);
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_aug_scanner_per_scan", ACTIVATION_COST), ignoreEmpty: true, color);
		StoreClientInstance currentClientInstance = PlayerStore.Instance.currentClientInstance;
		// With no current client, only the energy lines are shown.
		if (currentClientInstance == null)
		{
			return;
		}
		StoreClient clientBlueprint = currentClientInstance.GetClientBlueprint();
		// An unscanned client reads as ready whatever isAug holds; isAug is consulted only after a
		// scan.
		if (!clientBlueprint.isAugScanned)
		{
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_aug_scanner_status_ready"), ignoreEmpty: true, RenderHandler.ColorPalette.LightBlue);
		}
		else if (clientBlueprint.isAug)
		{
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_aug_scanner_status_aug_detected"), ignoreEmpty: true, RenderHandler.ColorPalette.Red);
		}
		else
		{
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_aug_scanner_status_no_aug"), ignoreEmpty: true, RenderHandler.ColorPalette.LightGreen);
		}
	}
}
