/*
 * Builds a draggable window that lists each item type unlocked at the current rank, with an
 * "allowed" toggle per row. A toggle goes through SetAllowed, which edits the player's
 * appraisalBlacklist. SetAllowed then rebuilds the whole window by calling Open again without
 * sound, and the rebuilt window keeps its on-screen position. Rows whose state cannot change show
 * a disabled toggle and an info tooltip explaining why.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AppraisalItemsWindow
{
	private const string WINDOW_ID = "appraisal_items";

	private const float WINDOW_WIDTH = 420f;

	private const float WINDOW_HEIGHT = 300f;

	private const float LIST_HEIGHT = 170f;

	public static void Open()
	{
		Open(playSound: true);
	}

	private static void Open(bool playSound)
	{
		if (CustomUIManager.Instance == null)
		{
			Debug.LogError("[AppraisalItemsWindow] No CustomUIManager, cannot open the window");
			return;
		}
		CustomUIWindow window = CustomUIManager.Instance.GetWindow("appraisal_items");
		// The position of a still-alive window is read before the window is created again. This
		// lets a rebuild after a toggle stay where the player dragged it, while a first open is
		// centered.
		UnityEngine.Vector2? position = ((window != null && window.IsAlive) ? new UnityEngine.Vector2?(window.Rect.anchoredPosition) : null);
		CustomUIBuilder customUIBuilder = CustomUIManager.Instance.CreateWindow("appraisal_items", LocHelper.GetLocalizedUI("ui_appraisal_items_title")).SetSize(420f, 300f).SetDraggable(draggable: true)
			.SetCloseOnEscape(value: true);
		customUIBuilder.AddLabel(LocHelper.GetLocalizedUI("ui_appraisal_items_intro"));
		customUIBuilder.BeginScroll(170f);
		// Rows use the current rank for both the unlocked filter and the lock rules.
		int rank = AppraisalRankHelper.GetRank();
		foreach (AppraisalItemType item in AppraisalItemRegistry.GetUnlocked(rank))
		{
			AddRow(customUIBuilder, item, rank);
		}
		customUIBuilder.End();
		customUIBuilder.BeginRow(4f);
		customUIBuilder.AddFlexibleSpace();
		customUIBuilder.AddButton(LocHelper.GetLocalizedOrDefault("MainMenu", "close", "Close"), delegate
		{
			CustomUIManager.Instance.CloseWindow("appraisal_items");
		});
		customUIBuilder.End();
		if (position.HasValue)
		{
			customUIBuilder.SetPosition(position.Value);
		}
		else
		{
			customUIBuilder.Center();
		}
		customUIBuilder.Show();
		if (playSound && PaperUIManager.Instance != null && PaperUIManager.Instance.audioSourcePickup != null)
		{
			PaperUIManager.Instance.audioSourcePickup.Play();
		}
	}

	private static void AddRow(CustomUIBuilder builder, AppraisalItemType type, int rank)
	{
		bool canBlock = AppraisalItemRegistry.CanBlock(type, rank);
		bool isLastAllowed = AppraisalItemRegistry.IsLastAllowed(type, rank);
		// A row is locked when its type cannot be blocked at this rank, or when it is the last
		// allowed type, since switching it off would leave nothing allowed.
		bool isLocked = !canBlock || isLastAllowed;
		builder.BeginRow(6f, TextAnchor.MiddleLeft);
		builder.AddLabel(type.GetDisplayName());
		builder.AddFlexibleSpace();
		if (isLocked)
		{
			// A blockable type can only be locked for being the last allowed one. Otherwise the
			// text depends on whether further promotion is still possible.
			string tooltip = (canBlock ? LocHelper.GetLocalizedUIOrDefault("ui_appraisal_items_locked_last", "At least one item must stay allowed.") : ((!AppraisalRankHelper.CanProgress()) ? LocHelper.GetLocalizedUI("ui_appraisal_items_locked_final") : LocHelper.GetLocalizedUI("ui_appraisal_items_locked")));
			builder.AddLabel("<sprite name=\"info\" tint=1>").WithTooltip(tooltip);
		}
		builder.AddToggle(LocHelper.GetLocalizedUI("ui_appraisal_items_allowed"), !AppraisalItemRegistry.IsBlocked(type, rank), delegate(bool allowed)
		{
			SetAllowed(type, allowed);
		});
		if (isLocked)
		{
			// Runs right after AddToggle so it applies to that toggle; the null check skips it
			// when there is no last element.
			builder.Last?.SetInteractable(interactable: false);
		}
		builder.End();
	}

	private static void SetAllowed(AppraisalItemType type, bool allowed)
	{
		int rank = AppraisalRankHelper.GetRank();
		// Checks the same rules again at click time. The change is ignored if the type cannot be
		// blocked, or if blocking it would leave no allowed type.
		if (AppraisalItemRegistry.CanBlock(type, rank) && (!(!allowed && AppraisalItemRegistry.IsLastAllowed(type, rank))))
		{
			// Creates the blacklist on first use and stores it on PlayerStore, so later IsBlocked
			// calls read the same list.
			List<string> blacklist = PlayerStore.Instance.appraisalBlacklist ?? (PlayerStore.Instance.appraisalBlacklist = new System.Collections.Generic.List<string>());
			// Removing first and then adding only when disallowed keeps each id in the list at
			// most once.
			blacklist.Remove(type.id);
			if (!allowed)
			{
				blacklist.Add(type.id);
			}
			// Rebuilds every row, because one toggle can change which other rows count as last
			// allowed.
			Open(playSound: false);
		}
	}
}
