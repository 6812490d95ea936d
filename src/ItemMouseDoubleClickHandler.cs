/*
 * Tells single clicks from double clicks of the configured key on a GameItem and runs open,
 * examine, activate, select or toggle actions. A press records the item, key, position and frame
 * and restarts a timer that OnEventUpdate advances; a second press on the same item with the same
 * key before the threshold marks a double click, which the next OnEventUpdate performs before
 * resetting. A single click runs on release, and only if the options allow it, the press was not
 * consumed, the cursor barely moved and is still over that item. The SingleClick options split the
 * work: what a single click does not do, a double click does.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class ItemMouseDoubleClickHandler : EmptyActionHandler
{
	public static ItemMouseDoubleClickHandler current;
	public Vector2 openWindowTranslation = new Vector2(6f, -6f);
	[SerializeField]
	public float doubleclickTimeThresholdSeconds;
	[SerializeField]
	public KeyCode key;
	/// <summary>
	/// Far above any threshold, so a press with nothing pending never counts as a double click;
	/// OnEventReset restores it.
	/// </summary>
	private float timeDeltaSeconds = 100000;
	private GameItem lastClickedItem;
	private KeyCode lastKey;
	private Vector2 pressPosition;
	private bool isDoubleClick;
	// frame of the last recorded press; -1 = none
	private int pressFrame = -1;
	// frame in which a press was consumed, so its release triggers no single-click action
	private int consumedPressFrame = -1;

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private void Awake()
	{
		current = this;
	}

	public override List<KeyCode> keyListeners { get => new KeyCode[] { key }.ToList(); }

	/// <summary>
	/// A press in this frame is then dropped, and the release of a press recorded in this frame
	/// runs no single click.
	/// </summary>
	public void ConsumePress() 
	{
		consumedPressFrame = Time.frameCount;
	}

	protected override void OnEventPress(ISet<KeyCode> keysPressed)
	{
		if (ItemPinHelper.BlocksClicks) 
		{
			OnEventReset();
			return;
		}
		// Keeps the previous key while it is still held; otherwise takes the first key in the
		// set's enumeration order.
		KeyCode currentKey = lastKey;
		if (!keysPressed.Contains(lastKey))
		{
			currentKey = keysPressed.First();
		}
		Vector2 mousePosition = Input.mousePosition;
		GameItem newItem = RenderHandler.RaycastElement<GameItem>(mousePosition);
		// A press on empty space or a display-only item clears the pending click, so both presses
		// of a double click must land on a live item.
		if (newItem == null || GeneralHelper.IsDisplayOnly(newItem))
		{
			OnEventReset();
			return;
		}
		// A pending click whose press was consumed cannot pair with this press.
		if (lastClickedItem != null && pressFrame == consumedPressFrame)
		{
			OnEventReset();
		}
		if (Time.frameCount == consumedPressFrame)
		{
			OnEventReset();
			return;
		}
		// With a 0.3 s threshold, a second press 0.2 s after the first on the same item and key is
		// a double click; otherwise this press starts a new click.
		if (lastClickedItem == newItem && timeDeltaSeconds < doubleclickTimeThresholdSeconds && currentKey == lastKey)
		{
			isDoubleClick = true;
		}
		else 
		{
			isDoubleClick = false;
			timeDeltaSeconds = 0;
			lastClickedItem = newItem;
			lastKey = currentKey;
			pressPosition = mousePosition;
			pressFrame = Time.frameCount;
		}
	}

	protected override void OnEventRelease(ISet<KeyCode> keysReleased)
	{
		if (!keysReleased.Contains(key))
		{
			return;
		}
		// The release of a double click's second press does nothing here; OnEventUpdate performs
		// the action.
		if (lastClickedItem == null || isDoubleClick)
		{
			return;
		}
		if (pressFrame == consumedPressFrame)
		{
			return;
		}
		bool canInteract = EmporiumOption.SingleClickInteract;
		// Items with activateDefault are never activated by a single click; DoubleClickAction lets
		// them activate.
		bool canActivate = EmporiumOption.SingleClickActivate && !lastClickedItem.activateDefault;
		if (!canInteract && !canActivate)
		{
			return;
		}
		if (ItemPinHelper.BlocksClicks) 
		{
			return;
		}
		if (ItemSelectHandler.current != null && ItemSelectHandler.current.IsEquipped)
		{
			return;
		}
		if (KeyBindHelper.GetKey("quick_move_inventory") || KeyBindHelper.GetKey("quick_move_showcase") || KeyBindHelper.GetKey("quick_move_storage")) 
		{
			return;
		}
		// an item dragged onto another reaches release with the same raycast target; act only on a press-and-release in place
		Vector2 mousePosition = Input.mousePosition;
		// With no drag handler the threshold is 0, and any distance, even 0, meets it, so no
		// single click runs.
		float dragThreshold = ItemMouseDragHandler.current != null
			? ItemMouseDragHandler.current.dragThreshold
			: 0f;
		// With a threshold of 5, a press at (100,100) released at (103,104) is 5 away, so no click
		// runs.
		if ((mousePosition - pressPosition).magnitude >= dragThreshold)
		{
			return;
		}
		GameItem releaseItem = RenderHandler.RaycastElement<GameItem>(mousePosition);
		if (releaseItem != lastClickedItem)
		{
			return;
		}
		ClickAction(lastClickedItem, mousePosition, canInteract, canActivate);
	}

	protected override bool OnEventUpdate()
	{
		// Reset after the action, so a third quick press starts a new click instead of another
		// double click.
		if (isDoubleClick && lastClickedItem != null)
		{
			DoubleClickAction(lastClickedItem, Input.mousePosition);
			OnEventReset();
			return true;
		}
		timeDeltaSeconds += Time.deltaTime;
		return false;
	}

	protected override void OnEventReset()
	{
		timeDeltaSeconds = 100000;
		lastClickedItem = null;
		lastKey = KeyCode.None;
		isDoubleClick = false;
		// consumedPressFrame is kept, so a press consumed in the current frame still blocks later
		// presses in that frame.
		pressFrame = -1;
	}

	private void DoubleClickAction(GameItem newItem, Vector2 mousePosition)
	{
		if (newItem == null)
		{
			return;
		}
		bool canInteract = !EmporiumOption.SingleClickInteract;
		bool canActivate = !EmporiumOption.SingleClickActivate || newItem.activateDefault;
		ClickAction(newItem, mousePosition, canInteract, canActivate);
	}

	private void ClickAction(GameItem newItem, Vector2 mousePosition, bool interact, bool activate)
	{
		if (newItem == null)
		{
			return;
		}
		if (interact) 
		{
			// A visible content window is closed, a hidden one opened; items without one open
			// their examine window.
			if (newItem.contentWindow != null)
			{
				if (newItem.contentWindow.IsVisible())
				{
					newItem.CloseContentWindow();
					AudioManager.Instance.TryPlayOne(newItem.soundContainerClose, newItem.soundContainerOpen);
				}
				else
				{
					OpenContentAction(newItem, mousePosition);
				}
			}
			else 
			{
				OpenExamineAction(newItem, mousePosition);
			}
		}
		// A successful activation returns before select or toggle are tried.
		if (activate && newItem.MayActivateSlotItem() && newItem.CanActivateSlotItem())
		{
			newItem.ActivateSlotItem();
			return;
		}
		if (!interact)
		{
			return;
		}
		// Selection is only for items that cannot be activated and have no content window;
		// toggling also requires no content window.
		if (newItem.MaySelectSlotItem() && newItem.CanSelectSlotItem() && !newItem.MayActivateSlotItem() && newItem.contentWindow == null)
		{
			ItemSelectHandler.current.TrySelectItem(newItem);
		}
		else 
		{
			if (newItem.contentWindow == null && newItem.MayToggleSlotItem() && newItem.CanToggleSlotItem()) 
			{
				newItem.ToggleSlotItem();
			}
		}
	}

	public void OpenContentAction(GameItem newItem, Vector2 mousePosition)
	{
		if (newItem == null)
		{
			return;
		}
		if (newItem.contentWindow == null)
		{
			return;
		}
		if (!newItem.contentWindow.IsVisible())
		{
			newItem.contentWindow?.SetTitle(newItem.GetDisplayName());
			// Visibility is compared around Show so the open sound plays only when the window
			// actually appeared.
			bool beforeVisible = newItem.contentWindow.IsVisible();
			newItem.contentWindow?.Show(mousePosition, worldTranslation: openWindowTranslation);
			newItem.RestoreContentWindowPosition();
			bool afterVisible = newItem.contentWindow.IsVisible();
			if (beforeVisible != afterVisible) 
			{
				AudioManager.Instance.TryPlayOne(newItem.soundContainerOpen);
			}
			// Items tracking openings get OPENED_TAG the first time their window is shown.
			if (afterVisible && newItem.IsTag("TRACK_OPENED_TAG") && !newItem.IsTag("OPENED_TAG"))
			{
				newItem.EnableTag("OPENED_TAG");
			}
		}
		else
		{
			// An already visible window is brought to the front without a sound.
			newItem.contentWindow?.ToFront();
		}
	}

	public void OpenExamineAction(GameItem newItem, Vector2 mousePosition)
	{
		if (newItem == null)
		{
			return;
		}
		if (newItem.examineWindow == null)
		{
			return;
		}
		// Mirrors OpenContentAction without restoring a position or setting tags.
		if (!newItem.examineWindow.IsVisible())
		{
			newItem.examineWindow?.SetTitle(newItem.GetDisplayName());
			bool beforeVisible = newItem.examineWindow.IsVisible();
			newItem.examineWindow?.Show(mousePosition, worldTranslation: openWindowTranslation);
			bool afterVisible = newItem.examineWindow.IsVisible();
			if (beforeVisible != afterVisible) 
			{
				AudioManager.Instance.TryPlayOne(newItem.soundExamineOpen);
			}
		}
		else
		{
			newItem.examineWindow?.ToFront();
		}
	}
}
