/*
 * Moves the item under the mouse between the shop's windows when the main key is released while
 * the "quick_move_inventory" binding is held. A press stores the item under the cursor and raises
 * isQuickTransfer. The release moves the item only if the same element is hit again and may be
 * removed. Regaining application focus also calls ResetAfter.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemQuickTransferHandler : EmptyActionHandler
{
	public static ItemQuickTransferHandler current;

	[SerializeField]
	public KeyCode key;

	private GameItem currentItem;

	private bool isQuickTransfer;

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private void Awake()
	{
		current = this;
	}

	public override List<KeyCode> keyListeners => new List<KeyCode> { key, quickTransferKey };

	/// <summary>
	/// Looked up on every access rather than cached, so rebinding the key needs no extra step here.
	/// </summary>
	public KeyCode quickTransferKey => KeyBindHelper.Get("quick_move_inventory");

	/// <summary>
	/// Only regaining focus triggers ResetAfter; losing focus does nothing in this handler.
	/// </summary>
	private void OnApplicationFocus(bool hasFocus)
	{
		if (hasFocus)
		{
			InputActionManager.current.ResetAfter(this);
		}
	}

	protected override void OnEventPress(ISet<KeyCode> keysPressed)
	{
		if (keysPressed.Contains(key))
		{
			GameItem gameItem = RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
			currentItem = gameItem;
		}

		if (keysPressed.Contains(quickTransferKey))
		{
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
					return;
				}

				PixelWindow parentWindow = result.handler.FindParentWindow();
				AudioManager.Instance.TryPlayOne(result.soundDragStart, result.soundDragEnd);
				// Pressing on one item and releasing on another moves nothing.
				if (result != null && result == currentItem && result.MayRemove())
				{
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
					else if (GraphUtils.CanInsertToActiveContainer(parentWindow, result, EmporiumEntry.Instance.invWindow))
					{
						GraphUtils.InsertToActiveContainer(WindowsHandler.current.visibleWindows.FindLast((PixelWindow w) => w != parentWindow && (w.TryFindOneValidInventorySlot(result)?.IsValid() ?? false)), result);
					}
					else if (EmporiumEntry.Instance.invWindow == parentWindow)
					{
						GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.backInvWindow, result);
					}
					else if (EmporiumEntry.Instance.backInvWindow == parentWindow)
					{
						if (GeneralHelper.IsItemOwned(result))
						{
							if (!MapUIManager.Instance.isOutside)
							{
								GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.invWindow, result);
							}
							else
							{
								GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.afterhourWindow, result);
							}
						}
						else
						{
							GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.frontInvWindow, result);
						}
					}
					else if (EmporiumEntry.Instance.frontInvWindow == parentWindow)
					{
						if (GeneralHelper.IsItemOwned(result))
						{
							if (!MapUIManager.Instance.isOutside)
							{
								GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.invWindow, result);
							}
							else
							{
								GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.afterhourWindow, result);
							}
						}
						else
						{
							GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.backInvWindow, result);
						}
					}
					else if (EmporiumEntry.Instance.showcaseWindow == parentWindow)
					{
						GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.invWindow, result);
					}
					else if (EmporiumEntry.Instance.afterhourWindow == parentWindow)
					{
						if (EmporiumEntry.Instance.backInvWindow.IsVisible())
						{
							GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.backInvWindow, result);
						}
					}
					else if (!MapUIManager.Instance.isOutside)
					{
						GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.invWindow, result);
					}
					else
					{
						GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.afterhourWindow, result);
					}
				}
				// Runs after every eligible or ineligible attempt, but not after the early return
				// for an empty raycast.
				InputActionManager.current.ResetAfter(this);
			}
			currentItem = null;
		}

		if (keysPressed.Contains(quickTransferKey))
		{
			// Releasing the binding ends quick-transfer mode even while the main key is still
			// held.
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
