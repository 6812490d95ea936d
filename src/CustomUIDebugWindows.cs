/*
 * Two debug windows are built with the CustomUI builder: a grid of every sprite in SpriteDict, and
 * a grid of every registered customer factory with its portrait. Each window keeps its filter
 * text, dropdown choice and scale in static fields. Any filter or dropdown change simply calls the
 * Open method again, which rebuilds the whole window from those fields and puts it back where it
 * was. Clicking a tile copies its key or id to the clipboard, and a button under each tile pushes
 * that sprite or customer into the running store. The class at the end passes drag events from one
 * object on to a UIDragHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Built-in debug viewers that use the CustomUI API and read the game's data (SpriteDict, StoreClientListDict, PlayerStore).
/// </summary>
public static class CustomUIDebugWindows
{
    // ======== SpriteDict viewer ========

    const string SPRITE_VIEWER_ID = "debug_sprite_dict";
    /// <summary>
    /// Stands for no filtering in both dropdowns and is always inserted as their first entry.
    /// </summary>
    const string ALL_GROUPS = "All";

    // Grid cell size.
    const int GRID_COLUMNS = 2;
    /// <summary>
    /// Cell size for the image in the two-column sprite grid.
    /// </summary>
    const float SPRITE_WIDTH = 288;
    const float SPRITE_HEIGHT = 211;
    /// <summary>
    /// Label and button heights are reused by the customer grid to size its cells.
    /// </summary>
    const float LABEL_HEIGHT = 18;
    const float APPLY_BUTTON_HEIGHT = 24;
    /// <summary>
    /// These three fields outlive each rebuild of the sprite window, so a rebuild shows the same
    /// filter, group and scale.
    /// </summary>
    static string filter = "";
    static string group = ALL_GROUPS;
    static float uiScale = 1;

    /// <summary>Opens (or brings to front) the SpriteDict viewer. Filter by key (substring) or by group (the part of the key before the number),
    /// click a tile to copy its key, or apply it to the current customer's sprite.</summary>
    public static void OpenSpriteDictViewer()
    {
        if (CustomUIManager.Instance == null) { Debug.LogError("[CustomUI] No CustomUIManager, cannot open the SpriteDict viewer"); return; }
        // The old window's position is read before CreateWindow with the same id, so the rebuilt
        // window can reappear at the same spot instead of re-centering.
        CustomUIWindow existing = CustomUIManager.Instance.GetWindow(SPRITE_VIEWER_ID);
        Vector2? previousPosition = existing != null && existing.IsAlive ? existing.Rect.anchoredPosition : null;

        CustomUIBuilder ui = CustomUIManager.Instance.CreateWindow(SPRITE_VIEWER_ID, "SpriteDict Viewer", "rear").SetSize(650, 620).SetDraggable().SetCloseOnEscape();
        // With no sprite data the window still opens, showing only a message.
        if (SpriteDict.Instance == null || SpriteDict.Instance.spriteDictionary == null) { ui.AddLabel("SpriteDict is not loaded in this scene."); ui.Center().Show(); return; }

        // Sorted by group, then by trailing number as an integer, then by full key. So "statue_9"
        // comes before "statue_10", which a plain string sort would reverse.
        List<KeyValuePair<string, Sprite>> all = SpriteDict.Instance.spriteDictionary
            .OrderBy(p => SplitKey(p.Key).group, StringComparer.OrdinalIgnoreCase)
            .ThenBy(p => SplitKey(p.Key).number)
            .ThenBy(p => p.Key, StringComparer.OrdinalIgnoreCase).ToList();
        List<string> groups = BuildGroups(all);
        // IndexOf gives -1 when the stored group is not in the list, and Max clamps that to 0, the
        // "All" entry.
        int groupIndex = Mathf.Max(0, groups.IndexOf(group));
        List<KeyValuePair<string, Sprite>> shown = all.Where(Matches).ToList();

        ui.BeginRow(4);
        // Each keystroke or selection stores the value and rebuilds the window through a recursive
        // call.
        ui.AddInput("filter by key...", filter, v => { filter = v; OpenSpriteDictViewer(); });
        ui.AddDropdown(groups, groupIndex, i => { group = groups[i]; OpenSpriteDictViewer(); });
        ui.AddButton(ScaleLabel(), ToggleScale, "scale_button");
        ui.End();
        ui.AddLabel(shown.Count + " of " + all.Count + " sprites, hover for key, click to copy");
        ui.BeginScroll(490);
        // Each cell is 211 + 18 + 24 = 253 tall, so the image, key label and Apply button fit in
        // one grid cell.
        ui.BeginGrid(GRID_COLUMNS, SPRITE_WIDTH, SPRITE_HEIGHT + LABEL_HEIGHT + APPLY_BUTTON_HEIGHT, 6);
        foreach (KeyValuePair<string, Sprite> pair in shown)
        {
            string key = pair.Key;
            ui.BeginColumn(2);
            ui.AddImage(pair.Value, SPRITE_WIDTH, SPRITE_HEIGHT);
            // Must run right after AddImage, because Last is the element just added.
            MakeSpriteCellInteractive(ui.Last, key, pair.Value);
            ui.AddLabel(key);
            CenterCellLabel(ui.Last);
            ui.AddButton("Apply to customer", () => ApplyToCurrentCustomer(key));
            ui.End();
        }
        // These close the grid and then the scroll area, in the reverse order they were opened.
        // The row and each column were closed earlier.
        ui.End(); ui.End();

        if (previousPosition.HasValue) ui.SetPosition(previousPosition.Value); else ui.Center();
        // Scale goes onto the shown window's transform, because the builder always lays the window
        // out at 1x.
        ApplyScale(ui.Show());
    }

    /// <summary>
    /// Any scale of 2 or more counts as 2x, matching the toggle below.
    /// </summary>
    static string ScaleLabel() => uiScale >= 2 ? "Scale: 2x" : "Scale: 1x";

    /// <summary>The window builds at 1x, so 2x is just a uniform scale on the finished window.</summary>
    static void ToggleScale()
    {
        // Flips between 1 and 2 and rescales the open window in place without rebuilding it, then
        // renames the button through its "scale_button" id.
        uiScale = uiScale >= 2 ? 1 : 2;
        CustomUIWindow sprites = CustomUIManager.Instance.GetWindow(SPRITE_VIEWER_ID);
        ApplyScale(sprites);
        sprites?.Get("scale_button")?.SetText(ScaleLabel());
    }

    static void ApplyScale(CustomUIWindow window)
    {
        // Setting localScale on the root RectTransform scales every child together.
        if (window != null && window.Rect != null) window.Rect.localScale = Vector3.one * uiScale;
    }

    /// <summary>Swaps the sprite on whoever is at the store right now: the UI image plus the blueprint's spriteName.</summary>
    static void ApplyToCurrentCustomer(string key)
    {
        // Nothing changes unless a current client instance exists.
        if (PlayerStore.Instance == null || PlayerStore.Instance.currentClientInstance == null)
        {
            Debug.LogWarning("[CustomUI] No customer at the store right now, sprite not applied");
            return;
        }
        // The on-screen image and the blueprint are set on their own. A missing store UI still
        // lets the blueprint's spriteName be set.
        StoreClientMono uiClient = StoreUIManager.Instance != null ? StoreUIManager.Instance.clientGameObject : null;
        if (uiClient != null && uiClient.image != null) uiClient.image.sprite = SpriteDict.Instance.GetSprite(key);
        StoreClient blueprint = PlayerStore.Instance.currentClientInstance.GetClientBlueprint();
        if (blueprint != null) blueprint.spriteName = key;
        Debug.Log("[CustomUI] Customer sprite set to '" + key + "'");
    }

    /// <summary>Makes the cell image clickable: a transparent Button with no transition copies the key, and the tooltip shows key and size.</summary>
    static void MakeSpriteCellInteractive(CustomUIElement element, string key, Sprite sprite)
    {
        // Returns early if the element has no Image, so a failed AddImage leaves a plain cell.
        if (element == null || element.image == null) return;
        // The image has to receive raycasts, or neither the tooltip nor the click would reach it.
        element.image.raycastTarget = true;
        element.SetTooltip(key + " (" + sprite.rect.width + "x" + sprite.rect.height + ")");
        Button button = element.root.AddComponent<Button>();
        button.targetGraphic = element.image;
        // With no transition, the button gives no visual feedback, so the sprite shows unaltered.
        button.transition = Selectable.Transition.None;
        button.onClick.AddListener(() =>
        {
            GUIUtility.systemCopyBuffer = key;
            Debug.Log("[CustomUI] Sprite key copied to clipboard: " + key);
        });
    }

    /// <summary>Centers the key under its image on a single line, shrinking the text to fit the cell.</summary>
    static void CenterCellLabel(CustomUIElement element)
    {
        if (element == null || element.text == null) return;
        element.text.alignment = TextAlignmentOptions.Center;
        element.text.enableWordWrapping = false;
        // The maximum is held at the current size, so auto-sizing can only shrink a long key down
        // to 1, never grow it.
        element.text.fontSizeMax = element.text.fontSize;
        element.text.fontSizeMin = 1;
        element.text.enableAutoSizing = true;
        // The label is given the full cell width and one label height, so it lines up with the
        // image above it.
        element.SetPreferredSize(SPRITE_WIDTH, LABEL_HEIGHT);
    }

    static bool Matches(KeyValuePair<string, Sprite> pair)
    {
        // The group test is exact and case-sensitive against the split group. The key filter is a
        // case-insensitive substring test, and an empty filter lets everything through.
        if (group != ALL_GROUPS && SplitKey(pair.Key).group != group) return false;
        if (string.IsNullOrEmpty(filter)) return true;
        return pair.Key.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
    }

    static List<string> BuildGroups(List<KeyValuePair<string, Sprite>> all)
    {
        // Groups are taken from the split keys without duplicates, sorted case-insensitively, and
        // "All" is added in front.
        List<string> groups = all.Select(p => SplitKey(p.Key).group).Distinct().OrderBy(g => g, StringComparer.OrdinalIgnoreCase).ToList();
        groups.Insert(0, ALL_GROUPS);
        return groups;
    }

    /// <summary>"statue_2_2_20" -> ("statue_2_2_", 20). The trailing digits are the number, everything before them is the group.</summary>
    static (string group, int number) SplitKey(string key)
    {
        // Walks back from the end over digits. For "abc" nothing is stripped, giving ("abc", 0),
        // and for "123" everything is, giving ("", 123).
        int digits = key.Length;
        while (digits > 0 && char.IsDigit(key[digits - 1])) digits--;
        string group = key.Substring(0, digits);
        int number = 0;
        // If the trailing digits are too many for an int, such as twelve digits, TryParse fails
        // and the number stays 0.
        if (digits < key.Length && int.TryParse(key.Substring(digits), out int parsed)) number = parsed;
        return (group, number);
    }

    // ======== Customer dict viewer ========

    const string CUSTOMER_VIEWER_ID = "debug_customer_dict";
    /// <summary>
    /// The customer grid has three narrower columns, 192 by 141 each.
    /// </summary>
    const int CUSTOMER_GRID_COLUMNS = 3;
    const float PORTRAIT_WIDTH = 192;
    const float PORTRAIT_HEIGHT = 141;
    static string customerFilter = "";
    static string customerFaction = ALL_GROUPS;
    static float customerUiScale = 1;
    /// <summary>
    /// Filled on the first GetCustomerEntries call and reused for every later rebuild. The shown
    /// code never clears it.
    /// </summary>
    static List<CustomerEntry> customerEntries;

    /// <summary>
    /// A snapshot of one factory's blueprint, taken once, so the tiles do not call the factories
    /// again on each rebuild.
    /// </summary>
    class CustomerEntry
    {
        public string id;
        public string displayName;
        public string spriteName;
        public string faction;
        public int cooldown;
        /// <summary>
        /// Set when the factory threw; the card then shows "(factory failed)" instead of a name.
        /// </summary>
        public bool factoryFailed;
    }

    /// <summary>Opens (or brings to front) the customer dict viewer: every registered customer id with its portrait, filterable by id/name or
    /// faction like the SpriteDict viewer. Hover a card for the details, click the portrait to copy its id, or queue the customer as the next one.</summary>
    public static void OpenCustomerDictViewer()
    {
        if (CustomUIManager.Instance == null) { Debug.LogError("[CustomUI] No CustomUIManager, cannot open the customer dict viewer"); return; }
        CustomUIWindow existing = CustomUIManager.Instance.GetWindow(CUSTOMER_VIEWER_ID);
        Vector2? previousPosition = existing != null && existing.IsAlive ? existing.Rect.anchoredPosition : null;

        CustomUIBuilder ui = CustomUIManager.Instance.CreateWindow(CUSTOMER_VIEWER_ID, "Customer Dict Viewer", "rear").SetSize(680, 640).SetDraggable().SetCloseOnEscape();
        // The list comes from the cache, so filtering and rebuilding do not call any factory.
        List<CustomerEntry> all = GetCustomerEntries();
        List<string> factions = BuildFactionGroups(all);
        int factionIndex = Mathf.Max(0, factions.IndexOf(customerFaction));
        List<CustomerEntry> shown = all.Where(MatchesCustomer).ToList();

        ui.BeginRow(4);
        ui.AddInput("filter by id or name...", customerFilter, v => { customerFilter = v; OpenCustomerDictViewer(); });
        ui.AddDropdown(factions, factionIndex, i => { customerFaction = factions[i]; OpenCustomerDictViewer(); });
        ui.AddButton(CustomerScaleLabel(), ToggleCustomerScale, "customer_scale_button");
        ui.End();
        ui.AddLabel(shown.Count + " of " + all.Count + " customers, hover for details, click portrait to copy id");
        // The stack label has an id, so QueueCustomer can update its text without rebuilding the
        // window.
        ui.AddLabel(BuildStackText(), "customer_stack_label");
        ui.BeginScroll(490);
        // Cell height is 141 + 2 × 18 + 24 + 8 = 209, enough for the portrait, id and name labels,
        // and the Queue button.
        ui.BeginGrid(CUSTOMER_GRID_COLUMNS, PORTRAIT_WIDTH, PORTRAIT_HEIGHT + LABEL_HEIGHT * 2 + APPLY_BUTTON_HEIGHT + 4 * 2, 6);
        foreach (CustomerEntry entry in shown)
        {
            string id = entry.id;
            ui.BeginColumn(2);
            // A sprite name missing from SpriteDict gives a null sprite for the image.
            ui.AddImage(ResolveCustomerSprite(entry), PORTRAIT_WIDTH, PORTRAIT_HEIGHT);
            MakeCustomerCellInteractive(ui.Last, entry);
            ui.AddLabel(id);
            CenterCustomerLabel(ui.Last);
            // A failed factory keeps its card so its id can still be copied or queued.
            ui.AddLabel(entry.factoryFailed ? "(factory failed)" : entry.displayName);
            CenterCustomerLabel(ui.Last);
            ui.AddButton("Queue next", () => QueueCustomer(id));
            ui.End();
        }
        ui.End(); ui.End();

        if (previousPosition.HasValue) ui.SetPosition(previousPosition.Value); else ui.Center();
        CustomUIWindow window = ui.Show();
        // The same scale step as the sprite viewer, written inline.
        if (window != null && window.Rect != null) window.Rect.localScale = Vector3.one * customerUiScale;
    }

    static string CustomerScaleLabel() => customerUiScale >= 2 ? "Scale: 2x" : "Scale: 1x";

    static void ToggleCustomerScale()
    {
        // Toggles 1x and 2x on the open window in place, then relabels the button through its id.
        customerUiScale = customerUiScale >= 2 ? 1 : 2;
        CustomUIWindow window = CustomUIManager.Instance.GetWindow(CUSTOMER_VIEWER_ID);
        if (window != null && window.Rect != null) window.Rect.localScale = Vector3.one * customerUiScale;
        window?.Get("customer_scale_button")?.SetText(CustomerScaleLabel());
    }

    /// <summary>Queues the customer as the next one through the StoreClientManager, then refreshes the viewer's stack label.</summary>
    static void QueueCustomer(string identifier)
    {
        if (PlayerStore.Instance == null || PlayerStore.Instance.storeClientManager == null)
        {
            Debug.LogWarning("[CustomUI] No StoreClientManager, customer not queued");
            return;
        }
        // A fresh client is made from the id rather than reusing the cached blueprint. A null
        // result stops before anything is queued.
        StoreClient client = StoreClientListDict.CreateStoreClient(identifier);
        if (client == null) { Debug.LogWarning("[CustomUI] Could not create customer '" + identifier + "'"); return; }
        PlayerStore.Instance.storeClientManager.AddNextClient(client);
        Debug.Log("[CustomUI] Queued customer '" + identifier + "' as next");
        // Only the stack label is updated; the grid is not rebuilt.
        RefreshStackLabel();
    }

    /// <summary>Shows the StoreClientManager's current client stack in the viewer.</summary>
    static void RefreshStackLabel()
    {
        // Does nothing if the window or its label is gone.
        CustomUIManager.Instance.GetWindow(CUSTOMER_VIEWER_ID)?.Get("customer_stack_label")?.SetText(BuildStackText());
    }

    static string BuildStackText()
    {
        if (PlayerStore.Instance == null || PlayerStore.Instance.storeClientManager == null) return "Today's stack: no StoreClientManager in this scene";
        List<StoreClient> stack = PlayerStore.Instance.storeClientManager.clientStack;
        if (stack == null || stack.Count == 0) return "Today's stack: empty";
        // The count includes null entries, but those are left out of the joined identifiers.
        return "Today's stack (" + stack.Count + "): " + string.Join(", ", stack.Where(c => c != null).Select(c => c.identifier));
    }

    static List<CustomerEntry> GetCustomerEntries()
    {
        // Reads every factory once. Later calls return this same list until the field is reset.
        if (customerEntries != null) return customerEntries;
        customerEntries = new List<CustomerEntry>();
        foreach (KeyValuePair<string, Func<StoreClient>> pair in StoreClientListDict.storeClientDict)
        {
            CustomerEntry entry = new CustomerEntry { id = pair.Key };
            try
            {
                // Calls the factory to get a blueprint and copies the fields the viewer shows. An
                // empty faction becomes "NONE".
                StoreClient blueprint = pair.Value();
                entry.displayName = blueprint.displayName;
                entry.faction = string.IsNullOrEmpty(blueprint.clientFaction) ? "NONE" : blueprint.clientFaction;
                entry.cooldown = blueprint.cooldown;
                // Uses spriteName if it is set, otherwise the first of possibleSprites, otherwise
                // an empty string.
                entry.spriteName = !string.IsNullOrEmpty(blueprint.spriteName) ? blueprint.spriteName : (blueprint.possibleSprites != null && blueprint.possibleSprites.Count > 0 ? blueprint.possibleSprites[0] : "");
            }
            catch (Exception e)
            {
                // Any exception, including a null blueprint, leaves safe defaults here, so
                // sorting, filtering and tooltips still work.
                entry.displayName = "";
                entry.faction = "NONE";
                entry.spriteName = "";
                entry.factoryFailed = true;
                Debug.LogWarning("[CustomUI] Customer factory '" + pair.Key + "' threw: " + e.Message);
            }
            customerEntries.Add(entry);
        }
        // Sorts by faction and then id, both case-insensitively, so the grid is grouped by
        // faction.
        customerEntries = customerEntries.OrderBy(e => e.faction, StringComparer.OrdinalIgnoreCase).ThenBy(e => e.id, StringComparer.OrdinalIgnoreCase).ToList();
        return customerEntries;
    }

    static Sprite ResolveCustomerSprite(CustomerEntry entry)
    {
        // Returns null for an empty name or missing SpriteDict. TryGetValue also leaves null when
        // the key is absent.
        if (string.IsNullOrEmpty(entry.spriteName)) return null;
        if (SpriteDict.Instance == null || SpriteDict.Instance.spriteDictionary == null) return null;
        SpriteDict.Instance.spriteDictionary.TryGetValue(entry.spriteName, out Sprite sprite);
        return sprite;
    }

    /// <summary>Same transparent-Button trick as the sprite cells (plain click copies) plus the details tooltip.</summary>
    static void MakeCustomerCellInteractive(CustomUIElement element, CustomerEntry entry)
    {
        if (element == null || element.image == null) return;
        element.image.raycastTarget = true;
        // The tooltip lists id, name, faction, cooldown and sprite on separate lines, with
        // "(none)" for an empty sprite name.
        element.SetTooltip("id: " + entry.id + "\nname: " + entry.displayName + "\nfaction: " + entry.faction + "\n" +
            "cooldown: " + entry.cooldown + "\n" + "sprite: " + (string.IsNullOrEmpty(entry.spriteName) ? "(none)" : entry.spriteName));
        Button button = element.root.AddComponent<Button>();
        button.targetGraphic = element.image;
        button.transition = Selectable.Transition.None;
        button.onClick.AddListener(() =>
        {
            // The lambda reads entry.id, the id of this card's own entry.
            GUIUtility.systemCopyBuffer = entry.id;
            Debug.Log("[CustomUI] Customer id copied to clipboard: " + entry.id);
        });
    }

    static void CenterCustomerLabel(CustomUIElement element)
    {
        if (element == null || element.text == null) return;
        element.text.alignment = TextAlignmentOptions.Center;
        element.text.enableWordWrapping = false;
        // Like the sprite labels, the size can only shrink. Here the width is the portrait width.
        element.text.fontSizeMax = element.text.fontSize;
        element.text.fontSizeMin = 1;
        element.text.enableAutoSizing = true;
        element.SetPreferredSize(PORTRAIT_WIDTH, LABEL_HEIGHT);
    }

    static bool MatchesCustomer(CustomerEntry entry)
    {
        // Faction is an exact, case-sensitive match. The text filter matches id or display name,
        // case-insensitively.
        if (customerFaction != ALL_GROUPS && entry.faction != customerFaction) return false;
        if (string.IsNullOrEmpty(customerFilter)) return true;
        if (entry.id.IndexOf(customerFilter, StringComparison.OrdinalIgnoreCase) >= 0) return true;
        // Checks for null first, since an entry's displayName can be null.
        return entry.displayName != null && entry.displayName.IndexOf(customerFilter, StringComparison.OrdinalIgnoreCase) >= 0;
    }

    static List<string> BuildFactionGroups(List<CustomerEntry> all)
    {
        // Built from the cached entries, so "NONE" shows up whenever any customer had no faction
        // or a failed factory.
        List<string> groups = all.Select(e => e.faction).Distinct().OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
        groups.Insert(0, ALL_GROUPS);
        return groups;
    }
}

/// <summary>Relays BeginDrag/Drag/EndDrag to the panel's drag handler.</summary>
public class CustomUIDragForwarder : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Drag events are dropped while this is null or the handler is disabled or inactive.
    /// </summary>
    public UIDragHandler target;

    /// <summary>Unity only raises the drag after the pointer travels the drag threshold.</summary>
    public void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = true; }
    /// <summary>
    /// Each of the three drag callbacks checks the target on its own. So a handler disabled
    /// mid-drag stops getting Drag and EndDrag events.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) { if (target != null && target.isActiveAndEnabled) target.OnBeginDrag(eventData); }
    public void OnDrag(PointerEventData eventData) { if (target != null && target.isActiveAndEnabled) target.OnDrag(eventData); }
    public void OnEndDrag(PointerEventData eventData) { if (target != null && target.isActiveAndEnabled) target.OnEndDrag(eventData); }
}
