/*
 * Requires two presses of the configured key to activate a slot item under the cursor. The first
 * press on an item that may be activated and has activateDefault remembers it and highlights its
 * incomplete inventory slot green or red. A second press on that same item activates it if it can,
 * and any other press cancels. While an item is remembered, OnEventUpdate rebuilds a tooltip
 * saying whether the next press will activate, and moving off the item resets everything.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class ItemDefaultActivateHandler : EmptyActionHandler
{
	/// <summary>
	/// Set to the instance whose Awake ran last, so other code can reach the handler through it.
	/// </summary>
	public static ItemDefaultActivateHandler current;
	[SerializeField]
	public Vector2 tooltipTranslation = new Vector3(32f, 0f);
	[SerializeField]
	public KeyCode key;
	private HighlightManager highlightManager = new HighlightManager();
	private RichTextBuilder builder = new RichTextBuilder(60);
	/// <summary>
	/// Item armed by the first press; null means no confirmation is pending.
	/// </summary>
	private GameItem currentItem = null;

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private void Awake()
	{
		current = this;
	}

	public override List<KeyCode> keyListeners { get => new KeyCode[] { key }.ToList(); }

	protected override void OnEventPress(ISet<KeyCode> keysPressed)
	{
		// The press is ignored without a reset, so an armed item stays armed while clicks are
		// blocked.
		if (ItemPinHelper.BlocksClicks)
		{
			return;
		}
		if (currentItem != null)
		{
			// Only the armed item counts; a press on another item or on empty space (null) just
			// falls through to the reset.
			GameItem defaultItem = RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
			// 2nd key press
			if (defaultItem != null && defaultItem == currentItem && defaultItem.MayActivateSlotItem() && defaultItem.CanActivateSlotItem())
			{
				defaultItem.ActivateSlotItem();
			}
			// Runs after both outcomes, so a second press always ends the confirmation.
			OnEventReset();
		}
		else
		{
			GameItem defaultItem = RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
			// 1st key press
			if (defaultItem != null && currentItem == null && defaultItem.MayActivateSlotItem() && defaultItem.activateDefault)
			{
				InputActionManager.current.ResetAfter(this);
				// An item that can be activated is activated on the first press; one that cannot
				// falls through and is armed with a red highlight.
				if (EmporiumOption.SingleClickChoice && defaultItem.CanActivateSlotItem())
				{
					defaultItem.ActivateSlotItem();
					OnEventReset();
					return;
				}
				var slotMarker = defaultItem.GetIncompleteSlotInInventory();
				// CanActivateSlotItem is checked again on the second press, so the colour only
				// predicts the outcome.
				highlightManager.Try(slotMarker, defaultItem.CanActivateSlotItem() ? RenderHandler.BackgroundColor.Green : RenderHandler.BackgroundColor.Red);
				currentItem = defaultItem;
			}
			else 
			{
				OnEventReset();
			}
		}
	}

	protected override void OnEventMouseMove(Vector3 mousePosition, Vector3 mouseDelta)
	{
		if (currentItem != null)
		{
			var defaultItem = RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
			// Uses Input.mousePosition, not the parameter; leaving the item, including onto
			// nothing, cancels.
			if (currentItem != defaultItem)
			{
				OnEventReset();
			}
		}
	}

	protected override bool OnEventUpdate()
	{
		if (currentItem != null)
		{
			var item = currentItem;
			builder.Clear();
			// The text is rebuilt from a cleared builder on each call, so it follows changes in
			// whether the item can activate.
			if (item.CanActivateSlotItem()) 
			{
				builder
					.Add(LocHelper.GetLocalizedMechanic("handler_activate_click_again"))
					.Add(LocHelper.GetLocalizedMechanic("handler_activate_confirm"), RenderHandler.ColorPalette.Green, "", bold: true)
					.Add(LocHelper.GetLocalizedMechanic("handler_activate_activation_of"))
					.Add(item.GetDisplayName(), RenderHandler.ColorPalette.None, "", bold: true, italic: true);
			}
			else 
			{
				builder
					.Add(LocHelper.GetLocalizedMechanic("handler_activate_cannot", item.GetDisplayName()), RenderHandler.ColorPalette.Red);
			}
			if (!builder.IsEmpty()) 
			{
				OverlayHandler.current.ShowTooltip(Input.mousePosition, tooltipTranslation, builder.Build(), maxCharWidth: 60);
			}
			else 
			{
				OverlayHandler.current.HideTooltip();
			}
		}
		return currentItem != null;
	}

	protected override void OnEventReset()
	{
		highlightManager.Clear();
		// The tooltip is hidden only when an item was armed, so a reset with nothing pending
		// leaves other tooltips alone.
		if (currentItem != null)
		{
			OverlayHandler.current.HideTooltip();
		}
		currentItem = null;
	}
}
