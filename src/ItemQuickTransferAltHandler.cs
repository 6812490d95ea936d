/*
 * Moves the item under the mouse toward the showcase window when the main key is released while
 * the "quick_move_showcase" binding is held. Pressing the main key stores the item under the
 * cursor in currentItem, and pressing the binding sets isQuickTransfer. On release of the main key
 * the cursor is raycast again, and the item is moved only if it is the same object and may be
 * removed. Its source window then picks the destination.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemQuickTransferAltHandler : EmptyActionHandler
{
	/// <summary>
	/// Set in Awake, so it holds the instance whose Awake ran last.
	/// </summary>
	public static ItemQuickTransferAltHandler current;

	[SerializeField]
	public KeyCode key;

	private GameItem currentItem;

	private bool isQuickTransfer;

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private void Awake()
	{
		current = this;
	}

	/// <summary>
	/// Rebuilt on each access, so the quick-transfer key is read again from KeyBindHelper every
	/// time the list is requested.
	/// </summary>
	public override List<KeyCode> keyListeners => new List<KeyCode> { key, quickTransferKey };

	public KeyCode quickTransferKey => KeyBindHelper.Get("quick_move_showcase");

	protected override void OnEventPress(ISet<KeyCode> keysPressed)
	{
		if (keysPressed.Contains(key))
		{
			// May be null when nothing is under the cursor; no element found on release can then
			// match it.
			GameItem gameItem = RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
			currentItem = gameItem;
		}

		if (keysPressed.Contains(quickTransferKey))
		{
			// Stays true until the binding is released or the handler is reset; OnEventUpdate
			// reports this flag.
			isQuickTransfer = true;
			InputActionManager.current.ResetAfter(this);
		}
	}

	protected override void OnEventRelease(ISet<KeyCode> keysPressed)
	{
		if (keysPressed.Contains(key))
		{
			if (isQuickTransfer)
			{
				GameItemElement result = RenderHandler.RaycastElement<GameItemElement>(Input.mousePosition);
				if (result == null)
				{
					// Returning here skips the clearing of currentItem below.
					return;
				}

				PixelWindow parentWindow = result.handler.FindParentWindow();
				// Plays before the eligibility check, so the drag sounds play even when no
				// transfer follows.
				AudioManager.Instance.TryPlayOne(result.soundDragStart, result.soundDragEnd);
				// Pressing on one item and releasing on another moves nothing, because the element
				// hit now must be the object stored at press.
				if (result != null && result == currentItem && result.MayRemove())
				{
					// Items tagged not purchased stay inside their own window: they go to the
					// first other GameInventory in it that reports a slot for them.
					if (result.IsTag(GameCharacterItem.TAG_NOT_PURCHASED) && parentWindow != null)
					{
						foreach (GameInventory item in GraphUtils.FindChildrenType<GameInventory>(parentWindow))
						{
							if (item != result.parentInventory && item.TryFindOneValidInventorySlot(result) != null)
							{
								GraphUtils.TryAcceptOnce(item, result);
								break;
							}
						}
					}
					else if (EmporiumEntry.Instance.invWindow == parentWindow)
					{
						GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.showcaseWindow, result);
					}
					else if (EmporiumEntry.Instance.backInvWindow == parentWindow)
					{
						if (GeneralHelper.IsItemOwned(result))
						{
							if (!MapUIManager.Instance.isOutside)
							{
								GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.showcaseWindow, result);
							}
						}
					}
					else if (EmporiumEntry.Instance.frontInvWindow == parentWindow)
					{
						if (GeneralHelper.IsItemOwned(result))
						{
							if (!MapUIManager.Instance.isOutside)
							{
								GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.showcaseWindow, result);
							}
						}
					}
					else if (GraphUtils.CanInsertToActiveContainer(parentWindow, result, EmporiumEntry.Instance.showcaseWindow))
					{
						GraphUtils.InsertToActiveContainer(WindowsHandler.current.visibleWindows.FindLast((PixelWindow w) => w != parentWindow && (w.TryFindOneValidInventorySlot(result)?.IsValid() ?? false)), result);
					}
					else if (EmporiumEntry.Instance.afterhourWindow != parentWindow)
					{
						if (GeneralHelper.IsItemOwned(result) && !MapUIManager.Instance.isOutside)
						{
							GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.showcaseWindow, result);
						}
					}
				}
				InputActionManager.current.ResetAfter(this);
			}
			currentItem = null;
		}

		if (keysPressed.Contains(quickTransferKey))
		{
			isQuickTransfer = false;
		}
	}

	protected override bool OnEventUpdate()
	{
		return isQuickTransfer;
	}

	protected override void OnEventReset()
	{
		currentItem = null;
		isQuickTransfer = false;
	}
}
