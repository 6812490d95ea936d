/*
 * Builds a draggable window with one column per afterhour location in the scene, showing its
 * active events and the other events defined for it, with buttons that start or end them. Open
 * sizes the window from the location count, then BuildLocationColumn fills each column through
 * BuildActiveRow and BuildDefinitionRow, and the styling helpers run on each element. Every
 * button's action changes event state and then calls Rebuild, which runs Open again. Open reads
 * the old window's position before building, so the rebuilt window appears at the same place.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Player-facing window listing the afterhour locations of the running scene, with their active
/// and available events, and buttons to start (for 1, 3 or 7 days) or end them.
/// </summary>
public static class CustomUIAfterhourEventsPanel
{
    /// <summary>
    /// Key under which the manager stores the window; Toggle and Open use it to find an existing
    /// instance.
    /// </summary>
    public const string WINDOW_ID = "afterhour_events_panel";

    /// <summary>Width of one location column.</summary>
    private const float COLUMN_WIDTH = 260f;
    /// <summary>
    /// Gap between location columns, also used between items stacked inside a column.
    /// </summary>
    private const float COLUMN_SPACING = 4f;
    /// <summary>
    /// Fixed height of each column's scroll area, so the window height does not grow with the
    /// number of events.
    /// </summary>
    private const float SCROLL_HEIGHT = 480f;
    private const float ROW_SPACING = 2f;
    private const float BUTTON_HEIGHT = 26f;
    private const float HEADER_HEIGHT = 44f;

    /// <summary>Window background opacity: mostly opaque for readability over busy game art.</summary>
    private const float BACKGROUND_ALPHA = 0.8f;

    /// <summary>Horizontal window/column padding, kept small so the window hugs its content.</summary>
    private const int SIDE_MARGIN = 4;
    /// <summary>
    /// Vertical padding (top and bottom), paired with SIDE_MARGIN in SetPadding.
    /// </summary>
    private const int MARGIN = 2;

    /// <summary>Reserved height for the window title bar.</summary>
    private const float WINDOW_HEADER_HEIGHT = 32f;
    private const float LAYOUT_SPACING = 4f;
    /// <summary>
    /// Lower bound for button text auto-sizing in StyleButton.
    /// </summary>
    private const float MIN_FONT_SIZE = 9f;

    /// <summary>Fixed durations, in days, for the quick-start buttons.</summary>
    private static readonly int[] FIXED_DAYS = { 1, 3, 7 };

    /// <summary>
    /// Text colors: green for running events, red for events that close their location, and a muted
    /// grey for placeholder notes.
    /// </summary>
    private static readonly Color ACTIVE_COLOR = new Color(0.55f, 0.9f, 0.55f);
    private static readonly Color CLOSED_COLOR = new Color(1f, 0.55f, 0.45f);
    private static readonly Color MUTED_COLOR = new Color(0.75f, 0.72f, 0.65f);

    /// <summary>
    /// Hides or shows a live panel that already exists; otherwise builds a fresh one.
    /// </summary>
    public static void Toggle()
    {
        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[CustomUI] No CustomUIManager, cannot open the afterhour events panel");
            return;
        }

        CustomUIWindow existing = CustomUIManager.Instance.GetWindow(WINDOW_ID);
        if (existing != null && existing.IsAlive)
        {
            existing.Toggle();
            return;
        }

        Open();
    }

    /// <summary>
    /// Also acts as the refresh path, because Rebuild calls it after every button action.
    /// </summary>
    public static void Open()
    {
        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[CustomUI] No CustomUIManager, cannot open the afterhour events panel");
            return;
        }

        CustomUIWindow previous = CustomUIManager.Instance.GetWindow(WINDOW_ID);
        // The position is read before CreateWindow so a rebuild reopens where the user last
        // dragged the panel; with no live window this stays null and the panel is centered.
        Vector2? previousPosition = previous != null && previous.IsAlive ? previous.Rect.anchoredPosition : null;

        List<AfterhourLocation> locations = AfterhourLocation.GetAll();
        // Counts at least one column so the empty-scene message still gets a window: 0 locations
        // gives 260 + 0 + 16 = 276 wide, and 3 locations give 3*260 + 2*4 + 16 = 804.
        int itemsCount = Mathf.Max(1, locations.Count);
        float windowWidth = itemsCount * COLUMN_WIDTH + (itemsCount - 1) * COLUMN_SPACING + 16f;
        // Height does not depend on the content: 44 + 480 + 32 + 20 = 576.
        float windowHeight = HEADER_HEIGHT + SCROLL_HEIGHT + WINDOW_HEADER_HEIGHT + 20f;

        CustomUIBuilder builder = CustomUIManager.Instance
            .CreateWindow(WINDOW_ID, "Afterhour Events", "rear", null, CustomUIManager.Style.Auto)
            .SetSize(windowWidth, windowHeight)
            .SetDraggable(true)
            .SetCloseOnEscape(true);

        // The columns are built only when there are locations and a PlayerStore instance;
        // otherwise a single explanatory label replaces them.
        if (locations.Count == 0)
        {
            _ = builder.AddLabel("No afterhour location is registered in this scene.");
        }
        else if (!PlayerStore.HasInstance)
        {
            _ = builder.AddLabel("Afterhour events need a running game (PlayerStore).");
        }
        else
        {
            _ = builder.BeginRow(COLUMN_SPACING);
            foreach (AfterhourLocation location in locations)
            {
                BuildLocationColumn(builder, location);
            }
            _ = builder.End();
        }

        if (previousPosition.HasValue)
        {
            _ = builder.SetPosition(previousPosition.Value);
        }
        else
        {
            _ = builder.Center();
        }

        CustomUIWindow window = builder.Show();
        // These adjustments run after Show, on the created window: the background alpha, the
        // compact padding, and drag forwarding.
        CustomUIDebugPanel.SetBackgroundAlpha(window, BACKGROUND_ALPHA);
        CompactWindowPadding(window);
        CustomUIDebugPanel.ForwardDragsToWindow(window);
    }

    /// <summary>Reopens the panel at the same place, to reflect event changes.</summary>
    private static void Rebuild()
    {
        Open();
    }

    /// <summary>
    /// Opens a column, then a scroll area inside it; the two End calls at the bottom close them in
    /// reverse order, scroll first and then column, so later columns are added to the row and not
    /// nested.
    /// </summary>
    private static void BuildLocationColumn(CustomUIBuilder builder, AfterhourLocation location)
    {
        _ = builder.BeginColumn(COLUMN_SPACING);

        _ = builder.AddLabel(LocationHeader(location));
        // A fixed header size keeps the scroll areas of all columns aligned, whatever the header's
        // title length.
        _ = (builder.Last?.SetPreferredSize(COLUMN_WIDTH, HEADER_HEIGHT));
        CenterLabel(builder.Last);

        _ = builder.BeginScroll(SCROLL_HEIGHT);
        CustomUIDebugPanel.ConfigureColumnScroll(builder.CurrentContainer, COLUMN_WIDTH, ROW_SPACING);

        List<AfterhourEventDefinition> active = AfterhourEvents.GetActive(location.Id);

        // Shows "Active (2/3)" when the location has a positive limit, and just "Active (2)" when
        // MaxConcurrentEvents is zero or negative.
        _ = builder.AddLabel("<b>Active (" + (location.MaxConcurrentEvents > 0
            ? active.Count.ToString() + "/" + location.MaxConcurrentEvents : active.Count.ToString()) + ")</b>");
        if (active.Count == 0)
        {
            _ = builder.AddLabel("(none)");
            _ = builder.Last?.SetTextColor(MUTED_COLOR);
        }
        foreach (AfterhourEventDefinition definition in active)
        {
            BuildActiveRow(builder, definition);
        }
        // "End all" appears only when there are two or more active events; a single event already
        // has its own End button.
        if (active.Count > 1)
        {
            // Copied into a local so the click handler keeps this column's id.
            string locationId = location.Id;
            _ = builder.AddButton("End all", () => { AfterhourEvents.EndAll(locationId); Rebuild(); });
            StyleButton(builder.Last, COLUMN_WIDTH);
        }

        _ = builder.AddSpace(6f);
        _ = builder.AddLabel("<b>Available</b>");
        int availableCount = 0;
        foreach (AfterhourEventDefinition definition in AfterhourEvents.GetAll())
        {
            // Lists only definitions for this location that are not running now, so no event
            // appears in both sections.
            if (definition.locationId != location.Id || AfterhourEvents.IsActive(definition.id))
            {
                continue;
            }
            availableCount++;
            // The location counts as full only when its limit is positive and the active count has
            // reached it; a full location disables the start buttons.
            BuildDefinitionRow(builder, definition,
                location.MaxConcurrentEvents > 0 && active.Count >= location.MaxConcurrentEvents);
        }
        if (availableCount == 0)
        {
            _ = builder.AddLabel("(no other event defined here)");
            _ = builder.Last?.SetTextColor(MUTED_COLOR);
        }

        _ = builder.End();
        _ = builder.End();
    }

    /// <summary>Header text for a location column: title, id, source and status.</summary>
    private static string LocationHeader(AfterhourLocation location)
    {
        StringBuilder header = new StringBuilder();
        _ = header.Append("<b>").Append(location.GetTitle()).Append("</b>\n<size=80%>").Append(location.Id);
        if (location.Source != "vanilla")
        {
            _ = header.Append(" (").Append(location.Source).Append(')');
        }
        if (!location.IsDiscovered())
        {
            _ = header.Append(", undiscovered");
        }
        if (location.IsClosedByEvent())
        {
            _ = header.Append(", <color=#FF8C73>closed by event</color>");
        }
        else if (!location.IsAvailable())
        {
            _ = header.Append(", unavailable");
        }
        _ = header.Append("</size>");
        return header.ToString();
    }

    private static void BuildActiveRow(CustomUIBuilder builder, AfterhourEventDefinition definition)
    {
        int daysLeft = AfterhourEvents.GetDaysLeft(definition.id);
        // A single remaining day reads "today only"; any other value, including 0, reads as "N
        // days left".
        string when = daysLeft == 1 ? "today only" : daysLeft + " days left";
        _ = builder.AddLabel(string.Format("<b>{0}</b>\n<size=80%>{1}\n{2}, until day {3}</size>",
            definition.id, definition.GetTitle(), when, AfterhourEvents.GetEndsOnDay(definition.id)));
        StyleRowLabel(builder.Last);
        _ = (builder.Last?.SetTextColor(definition.closesLocation ? CLOSED_COLOR : ACTIVE_COLOR));
        _ = builder.WithTooltip(DefinitionTooltip(definition));

        string eventId = definition.id;
        _ = builder.AddButton("End", () => { AfterhourEvents.End(eventId); Rebuild(); });
        StyleButton(builder.Last, COLUMN_WIDTH);
    }

    /// <summary>
    /// Lays out one available event: a label with a tooltip, then a row with the default-duration
    /// start button followed by the 1, 3 and 7 day buttons.
    /// </summary>
    private static void BuildDefinitionRow(CustomUIBuilder builder, AfterhourEventDefinition definition, bool locationFull)
    {
        _ = builder.AddLabel("<b>" + definition.id + "</b>\n<size=80%>" + definition.GetTitle() + "</size>");
        StyleRowLabel(builder.Last);
        _ = builder.WithTooltip(DefinitionTooltip(definition));

        const float buttonGap = 2f;
        // Widths sum to the column: fixedWidth = 260 - 3*2 = 254 and each day button is 254*0.2 =
        // 50.8. The start button gets 254 - 152.4 = 101.6, and 101.6 + 3*50.8 plus three 2-unit
        // gaps gives 260.
        float fixedWidth = COLUMN_WIDTH - FIXED_DAYS.Length * buttonGap;
        float fixedButtonWidth = fixedWidth * 0.2f;

        _ = builder.BeginRow(buttonGap);
        string eventId = definition.id;
        // This button passes 0 as the day count, while its label shows the definition's own
        // durationDays.
        _ = builder.AddButton(string.Format("Start ({0}d)", definition.durationDays), () => Start(eventId, 0));
        StyleButton(builder.Last, fixedWidth - FIXED_DAYS.Length * fixedButtonWidth);
        if (locationFull)
        {
            _ = builder.Last?.SetInteractable(false);
        }
        foreach (int days in FIXED_DAYS)
        {
            // The click handler keeps a per-iteration copy of the day count.
            int captured = days;
            _ = builder.AddButton(days + "d", () => Start(eventId, captured));
            StyleButton(builder.Last, fixedButtonWidth);
            if (locationFull)
            {
                _ = builder.Last?.SetInteractable(false);
            }
        }
        _ = builder.End();

        if (locationFull)
        {
            _ = builder.AddLabel("(location at its event limit)");
            _ = builder.Last?.SetTextColor(MUTED_COLOR);
        }
    }

    /// <summary>
    /// Logs a warning if AfterhourEvents.Start returns false, and rebuilds in either case, so the
    /// panel shows the resulting state.
    /// </summary>
    private static void Start(string eventId, int days)
    {
        if (!AfterhourEvents.Start(eventId, days))
        {
            Debug.LogWarning("[CustomUI] Afterhour event '" + eventId + "' could not start (unknown id or full location)");
        }
        Rebuild();
    }

    /// <summary>
    /// Produces for example "id (source)", an optional description line, one "- effect" line per
    /// effect, then "Duration: 3 day(s), daily chance 10%, every …", adding only the clauses whose
    /// fields are set.
    /// </summary>
    private static string DefinitionTooltip(AfterhourEventDefinition definition)
    {
        StringBuilder tooltip = new StringBuilder();
        _ = tooltip.Append(definition.id).Append(" (").Append(definition.source).Append(")\n");
        string description = definition.GetDescription();
        if (!string.IsNullOrEmpty(description))
        {
            _ = tooltip.Append(description).Append('\n');
        }
        foreach (string effect in definition.GetEffectTexts())
        {
            _ = tooltip.Append("- ").Append(effect).Append('\n');
        }
        _ = tooltip.Append("Duration: ").Append(definition.durationDays).Append(" day(s)");
        // A daily chance of zero or less is omitted.
        if (definition.dailyChancePercent > 0f)
        {
            _ = tooltip.Append(", daily chance ").Append(definition.dailyChancePercent).Append('%');
        }
        if (definition.weekdays.Count > 0)
        {
            _ = tooltip.Append(", every ").Append(string.Join("/", definition.weekdays));
        }
        if (definition.closesLocation)
        {
            _ = tooltip.Append(", closes the location");
        }
        if (definition.canStart != null)
        {
            _ = tooltip.Append(", has a start condition");
        }
        return tooltip.ToString();
    }

    /// <summary>Gives a row label the column width, with top-left, wrapping text.</summary>
    private static void StyleRowLabel(CustomUIElement element)
    {
        // Null-tolerant because callers pass builder.Last directly.
        if (element == null)
        {
            return;
        }
        _ = element.SetFixedWidth(COLUMN_WIDTH);
        if (element.text != null)
        {
            element.text.alignment = TextAlignmentOptions.TopLeft;
            element.text.enableWordWrapping = true;
            // With Overflow mode, wrapped text that exceeds the label's height is not clipped.
            element.text.overflowMode = TextOverflowModes.Overflow;
        }
    }

    /// <summary>Gives a button a fixed width and height, with centered, single-line, auto-sized text.</summary>
    private static void StyleButton(CustomUIElement element, float width)
    {
        if (element == null)
        {
            return;
        }
        _ = element.SetFixedWidth(width);
        _ = element.SetPreferredSize(width, BUTTON_HEIGHT);
        if (element.text != null)
        {
            element.text.alignment = TextAlignmentOptions.Center;
            element.text.enableWordWrapping = false;
            element.text.overflowMode = TextOverflowModes.Overflow;
            // Capping the maximum at the current size means auto-sizing can only shrink long
            // captions, down to MIN_FONT_SIZE, and never enlarges them.
            element.text.fontSizeMax = element.text.fontSize;
            element.text.fontSizeMin = MIN_FONT_SIZE;
            element.text.enableAutoSizing = true;
        }
    }

    /// <summary>Centers a label's text in its own (fixed) width/height box.</summary>
    private static void CenterLabel(CustomUIElement element)
    {
        // Does nothing for a missing element or for one without a text component.
        if (element == null || element.text == null)
        {
            return;
        }
        element.text.alignment = TextAlignmentOptions.Center;
    }

    /// <summary>
    /// Shrinks the window root and content paddings (x and y) from the builder default, so the
    /// window hugs its content while keeping a small padding.
    /// </summary>
    private static void CompactWindowPadding(CustomUIWindow window)
    {
        if (window == null)
        {
            return;
        }
        // Both the root and the content root are adjusted, since each one's VerticalLayoutGroup
        // adds its own padding; a missing object or component is skipped.
        SetPadding(window.root != null ? window.root.GetComponent<VerticalLayoutGroup>() : null);
        SetPadding(window.ContentRoot != null ? window.ContentRoot.GetComponent<VerticalLayoutGroup>() : null);
    }

    /// <summary>Sets a layout group's padding to the compact horizontal/vertical margins.</summary>
    private static void SetPadding(HorizontalOrVerticalLayoutGroup group)
    {
        if (group == null)
        {
            return;
        }
        // RectOffset takes left, right, top, bottom: 4 on each side and 2 above and below.
        group.padding = new RectOffset(SIDE_MARGIN, SIDE_MARGIN, MARGIN, MARGIN);
    }
}
