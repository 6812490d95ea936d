/*
 * Moves the item under the mouse toward backInvinvElement when the main key is released while the
 * "quick_move_storage" binding is held. The press, release and reset flow matches the showcase
 * handler: the item stored at press must match the element hit at release and be removable. The
 * source window then picks the branch.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemQuickTransferAltHandler1 : EmptyActionHandler
{
	public static ItemQuickTransferAltHandler1 current;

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
	/// Rebuilt on each access, so a changed binding shows up the next time the list is read.
	/// </summary>
	public override List<KeyCode> keyListeners => new List<KeyCode> { key, quickTransferKey };

	public KeyCode quickTransferKey => KeyBindHelper.Get("quick_move_storage");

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
				// Requires the released-on element to be the very object recorded on press.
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
					else if (EmporiumEntry.Instance.invWindow == parentWindow)
					{
						// Items from invWindow go straight to backInvinvElement with no ownership
						// or outside check.
						GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.backInvinvElement, result);
					}
					else if (GraphUtils.CanInsertToActiveContainer(parentWindow, result, EmporiumEntry.Instance.backInvWindow) && GeneralHelper.IsItemOwned(result) && !MapUIManager.Instance.isOutside)
					{
						GraphUtils.InsertToActiveContainer(WindowsHandler.current.visibleWindows.FindLast((PixelWindow w) => w != parentWindow && (w.TryFindOneValidInventorySlot(result)?.IsValid() ?? false)), result);
					}
					else if (EmporiumEntry.Instance.frontInvWindow == parentWindow)
					{
						GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.backInvinvElement, result);
					}
					else if (EmporiumEntry.Instance.showcaseWindow == parentWindow)
					{
						GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.backInvinvElement, result);
					}
					else if (EmporiumEntry.Instance.afterhourWindow == parentWindow && EmporiumEntry.Instance.backInvWindow.IsVisible())
					{
						GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.backInvinvElement, result);
					}
					else if (!MapUIManager.Instance.isOutside)
					{
						GraphUtils.TryAcceptOnce(EmporiumEntry.Instance.backInvinvElement, result);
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
