/*
 * Builds the in-game debug windows, in which columns of buttons run registered functions. Every
 * function is an entry in one static list, with the built-in ones registered once when a panel is
 * first opened and mods able to add or remove entries at any time. Each panel definition picks
 * which category columns it shows. Open builds a panel's window through the CustomUIBuilder with
 * one scroll column per category, filled with that category's entries in registration order, and
 * pairs each button with its entry so the search can restyle it later. Any change to the list
 * rebuilds every live panel window, keeping its position and its hidden state, and clicks go
 * through Run, which logs exceptions instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The debug panel. Scrollable columns (Store, Command, Spawn, Special) of
/// buttons, with a search bar above them. Mods add functions to the columns
/// from their Load() with CustomUIDebugPanel.Add, the panel rebuilds itself
/// if it is open right then.
///
/// The Special column opens the Modding Panel (Paper Editor, Reload Mod Books,
/// Sprite Viewer, ...) and, with the full developer tools, the Marketing and
/// Story panels.
/// </summary>
public static class CustomUIDebugPanel
{
	/// <summary>
	/// Ids under which CustomUIManager.GetWindow finds each panel's window; every open, back, hide
	/// and rebuild path looks a panel up by these ids.
	/// </summary>
	public const string WINDOW_ID = "debug_panel";
	public const string MODDING_WINDOW_ID = "debug_panel_modding";
	public const string MARKETING_WINDOW_ID = "debug_panel_marketing";
	public const string STORY_WINDOW_ID = "debug_panel_story";

	/// <summary>A panel: its own window with its own category columns and
	/// its own search.</summary>
	private class PanelDef
	{
		/// <summary>
		/// Window id; Open asks GetWindow for it to keep a live window's position before building
		/// anew.
		/// </summary>
		public string id;
		public string title;
		/// <summary>
		/// Category names shown as columns, left to right; a column lists the entries whose
		/// category equals the name exactly.
		/// </summary>
		public string[] categories;
		/// <summary>
		/// Adds the search row above the columns, which also adds one search height and one layout
		/// gap to the window height.
		/// </summary>
		public bool searchable;
		/// <summary>
		/// OpenSubPanel refuses to open such a panel unless DevTools.IsFullEnabled is true at that
		/// moment.
		/// </summary>
		public bool developerOnly;
		/// <summary>
		/// Typed search text, kept here and not in the window, so a rebuilt window starts with the
		/// same text in its input and the same highlights.
		/// </summary>
		public string search = "";
		/// <summary>
		/// Button elements of the current window paired with their entries; Open clears and refills
		/// it on every build, and ApplySearch walks it to tint matches.
		/// </summary>
		public readonly List<(Entry entry, CustomUIElement element)> buttons = new List<(Entry, CustomUIElement)>();
		/// <summary>
		/// Count label beside the search input; it stays null on panels without search, and
		/// ApplySearch checks for that.
		/// </summary>
		public CustomUIElement matchLabel;
	}

	/// <summary>
	/// These strings are both the bold column headers and the exact, case-sensitive keys Add and
	/// BuildCategoryColumn compare, so "store" would not match Store and would land in Special.
	/// </summary>
	public const string CATEGORY_STORE = "Store";
	public const string CATEGORY_COMMAND = "Command";
	public const string CATEGORY_SPAWN = "Spawn";
	public const string CATEGORY_SPECIAL = "Special";
	public const string CATEGORY_MODDING = "Modding";
	public const string CATEGORY_MARKETING_SCENE = "Scene";
	public const string CATEGORY_MARKETING_KITS = "Kits";
	public const string CATEGORY_MARKETING_ITEMS = "Items";
	public const string CATEGORY_MARKETING_CUSTOMERS = "Customers";
	/// <summary>Accepted by Add only: goes to Scene with the full developer
	/// tools, else to Special.</summary>
	public const string CATEGORY_MARKETING = "Marketing";
	public const string CATEGORY_STORY_BUTCHER = "Butcher";
	public const string CATEGORY_STORY_LOU = "Lou";
	public const string CATEGORY_STORY_ELEANOR = "Eleanor";
	public const string CATEGORY_STORY_SERPICO = "Serpico";
	public const string CATEGORY_STORY_DAYS = "Story Days";

	/// <summary>Columns in display order, Add appends to the matching one.</summary>
	private static readonly string[] CATEGORIES =
	{
		CATEGORY_STORE, CATEGORY_COMMAND, CATEGORY_SPAWN, CATEGORY_SPECIAL,
		CATEGORY_MODDING, CATEGORY_MARKETING_SCENE, CATEGORY_MARKETING_KITS,
		CATEGORY_MARKETING_ITEMS, CATEGORY_MARKETING_CUSTOMERS,
		CATEGORY_STORY_BUTCHER, CATEGORY_STORY_LOU, CATEGORY_STORY_ELEANOR,
		CATEGORY_STORY_SERPICO, CATEGORY_STORY_DAYS
	};

	/// <summary>
	/// Four columns with search: 4*190 + 3*4 + 16 = 788 wide and 480 + 20 + 4 + 32 + 16 + 32 + 4 =
	/// 588 high.
	/// </summary>
	private static readonly PanelDef MAIN_PANEL = new PanelDef
	{ id = WINDOW_ID, title = "Debug Panel", categories = new[]
	  { CATEGORY_STORE, CATEGORY_COMMAND, CATEGORY_SPAWN, CATEGORY_SPECIAL }, searchable = true };
	/// <summary>
	/// One column without search: 190 + 0 + 16 = 206 wide and 552 high; it can be opened without
	/// the developer tools.
	/// </summary>
	private static readonly PanelDef MODDING_PANEL = new PanelDef
	{ id = MODDING_WINDOW_ID, title = "Modding Debug Panel", categories = new[] { CATEGORY_MODDING } };
	/// <summary>Developer only: scene setup, kits, items and customers for
	/// screenshots and footage</summary>
	private static readonly PanelDef MARKETING_PANEL = new PanelDef
	{ id = MARKETING_WINDOW_ID, title = "Marketing Debug Panel", categories = new[]
	  { CATEGORY_MARKETING_SCENE, CATEGORY_MARKETING_KITS, CATEGORY_MARKETING_ITEMS, CATEGORY_MARKETING_CUSTOMERS },
	  searchable = true, developerOnly = true };
	/// <summary>
	/// Five columns with search: 5*190 + 4*4 + 16 = 982 wide, 588 high.
	/// </summary>
	private static readonly PanelDef STORY_PANEL = new PanelDef
	{ id = STORY_WINDOW_ID, title = "Story Debug Panel", categories = new[]
	  { CATEGORY_STORY_BUTCHER, CATEGORY_STORY_LOU, CATEGORY_STORY_ELEANOR, CATEGORY_STORY_SERPICO, CATEGORY_STORY_DAYS },
	  searchable = true, developerOnly = true };

	/// <summary>Every panel, for rebuilding or hiding all of them</summary>
	private static readonly PanelDef[] PANELS = { MAIN_PANEL, MODDING_PANEL, MARKETING_PANEL, STORY_PANEL };

	/// <summary>
	/// One registered function; which panel shows it follows only from its category, so it appears
	/// in exactly one column.
	/// </summary>
	private class Entry
	{
		/// <summary>
		/// After Add this is always one of CATEGORIES, because unknown names are replaced with
		/// Special.
		/// </summary>
		public string category;
		public string name;
		/// <summary>
		/// May be null, in which case Run returns without doing anything.
		/// </summary>
		public Action action;
		/// <summary>
		/// Tall buttons get TALL_BUTTON_HEIGHT in StyleButton instead of BUTTON_HEIGHT.
		/// </summary>
		public bool tall;
		/// <summary>
		/// The mod id: Remove matches entries by it, and a non-empty value adds an "Added by mod"
		/// note to the tooltip; built-in entries leave it null, so Remove cannot take them out.
		/// </summary>
		public string source;
		/// <summary>Tooltip text, marked on the button with an info badge</summary>
		public string info;
	}
	/// <summary>
	/// Shared by all panels and kept across window rebuilds; its order is the button order in every
	/// column, so entries a mod adds before the first Open sit above the built-in ones.
	/// </summary>
	private static readonly List<Entry> entries = new List<Entry>();

	// The window's width follows the column count (WindowWidth).
	private const float COLUMN_WIDTH = 190f;
	/// <summary>
	/// Gap both between the columns in the row and in the WindowWidth sum, so the window fits the
	/// row exactly.
	/// </summary>
	private const float COLUMN_SPACING = 4f;
	/// <summary>
	/// Height of a normal button; TALL_BUTTON_HEIGHT is twice this.
	/// </summary>
	private const float BUTTON_HEIGHT = 30f;
	/// <summary>Double height for tall buttons</summary>
	private const float TALL_BUTTON_HEIGHT = 60f;
	private const float BUTTON_SPACING = 2f;
	/// <summary>The smallest the button text may shrink to</summary>
	private const float MIN_FONT_SIZE = 9f;
	/// <summary>
	/// Viewport height of every column's scroll list and the largest term in WindowHeight; longer
	/// columns scroll instead of growing the window.
	/// </summary>
	private const float SCROLL_HEIGHT = 480f;
	/// <summary>Opacity of the window's background</summary>
	private const float BACKGROUND_ALPHA = 0.8f;
	/// <summary>
	/// Top and bottom padding SetPadding always applies, and the side padding when no other is
	/// passed.
	/// </summary>
	private const int MARGIN = 2;
	/// <summary>
	/// Side padding of the window's own layout groups in CompactWindowPadding.
	/// </summary>
	private const int SIDE_MARGIN = 4;
	/// <summary>
	/// Same as COLUMN_WIDTH, so a button fills its column.
	/// </summary>
	private const float BUTTON_WIDTH = 190f;
	private const float HEADER_HEIGHT = 32f;
	private const float CATEGORY_LABEL_HEIGHT = 20f;
	private const float LAYOUT_SPACING = 4f;
	private const float SEARCH_HEIGHT = 32f;
	/// <summary>
	/// Fixed width of the match count label, so the input takes the rest of the search row.
	/// </summary>
	private const float MATCH_LABEL_WIDTH = 90f;
	/// <summary>Buttons the search found get a faint gold tint</summary>
	private static readonly Color HIGHLIGHT_COLOR = new Color(1f, 0.82f, 0.3f);
	/// <summary>
	/// Colour every button gets back whenever a search no longer highlights it, including when the
	/// search is cleared.
	/// </summary>
	private static readonly Color BUTTON_COLOR = Color.white;

	/// <summary>
	/// Tooltip texts of the entries that carry an info badge; BuildCategoryColumn joins them with a
	/// mod note when the entry also has a source.
	/// </summary>
	private const string INFO_TOGGLE_TOOLTIP = "For clean screenshots and footage: hides the tooltips and hover outlines that would otherwise pop up over the shot.";
	private const string INFO_TOGGLE_IDLE_ANIMATION = "For still shots: makes the customers stand still instead of swaying, so a screenshot catches them in a steady pose.";
	private const string INFO_TOGGLE_CUSTOMER_SPRITE_SWAP = "For showing off the cast: the customer at the counter keeps changing into other characters from the game, so one clip shows many faces.";
	private const string INFO_TOGGLE_VERBOSE_LOG = "Shows the game's Debug.Log output (console, Player.log and GameLog files). Off every session by default; warnings and errors always show, and so do mods' own log lines.";
	private const string INFO_BUYOUT_ENDING = "Buys the store with cash at today's price (credits are topped up first if short) and ends the run with the buyout ending, to test the game over screen and the run summary. Skips the buyout achievements.";
	private const string INFO_BUY_STORE_DEED = "Buys the store with cash at today's price (credits are topped up first if short), puts the deed on the counter and queues what follows the deed (Joe Wild's visit, in the editor), without the ending screen. Ends a running mortgage. Skips the buyout achievements.";
	private const string INFO_ARREST_ENDING = "Ends the run with the arrest ending, to test the game over screen and the run summary.";

	/// <summary>The info badge's pixels, '#' is drawn, top row first</summary>
	private static readonly string[] INFO_BADGE_ART =
	{
		"..####..",
		".######.",
		"###..###",
		"########",
		"###..###",
		"###..###",
		".##..##.",
		"..####.."
	};
	/// <summary>
	/// Edge length of the badge in UI units; it is also added once to the window width and to the
	/// room kept free beside the label.
	/// </summary>
	private const float INFO_BADGE_SIZE = 16f;
	/// <summary>
	/// Space between the badge and the label text, counted into labelRoom in AddInfoBadge.
	/// </summary>
	private const int INFO_BADGE_GAP = 4;
	/// <summary>
	/// Built lazily by GetInfoBadgeSprite and shared by every badge in every rebuilt window.
	/// </summary>
	private static Sprite infoBadgeSprite;

	/// <summary>
	/// Columns plus the gaps between them plus one badge width, e.g. two columns give 2*190 + 4 +
	/// 16 = 400.
	/// </summary>
	private static float WindowWidth(PanelDef panel) =>
		panel.categories.Length * COLUMN_WIDTH + (panel.categories.Length - 1) * COLUMN_SPACING + INFO_BADGE_SIZE;

	/// <summary>
	/// Scroll list, column label, one layout gap, header and a fixed 16, plus a search row on
	/// searchable panels: 552 or 588.
	/// </summary>
	private static float WindowHeight(PanelDef panel)
	{
		float height = SCROLL_HEIGHT + CATEGORY_LABEL_HEIGHT + LAYOUT_SPACING + HEADER_HEIGHT + 16f;
		if (panel.searchable) height += SEARCH_HEIGHT + LAYOUT_SPACING;
		return height;
	}

	/// <summary>
	/// Adds a function to one of the debug panel columns. Unknown categories
	/// land in Special (with a warning in the log). tall = the button takes two
	/// button heights. source = the mod's id in the button's tooltip.
	/// info = a tooltip text, marked with an info badge on the button.
	/// Safe to call from any mod's Load(): if the panel is open, it rebuilds right
	/// there with the new button.
	/// </summary>
	public static void Add(string category, string name, Action action, bool tall = false, string source = null, string info = null)
	{
		// Marketing is resolved once, when Add runs: with full developer tools it becomes the
		// Scene column, else Special, and a later change of the tools does not move the entry.
		if (category == CATEGORY_MARKETING) category = DevTools.IsFullEnabled ? CATEGORY_MARKETING_SCENE : CATEGORY_SPECIAL;
		// Array.IndexOf compares exactly; a null category is not in the array either, so it also
		// falls back to Special with the warning.
		if (Array.IndexOf(CATEGORIES, category) < 0)
		{
			Debug.LogWarning($"[CustomUI] Debug panel: unknown category '{category}' for '{name}', using Special");
			category = CATEGORY_SPECIAL;
		}
		// No duplicate check: adding the same name twice shows two buttons, and Remove takes out
		// every entry with that source.
		entries.Add(new Entry { category = category, name = name, action = action, tall = tall, source = source, info = info });
		// While RegisterFunctions runs, this skips the rebuild per entry; Open builds the window
		// right after registration anyway.
		if (registering) return; // batch registration rebuilds once at the end
		RebuildIfOpen();
	}

	/// <summary>
	/// Removes every function a mod added, an open panel rebuilds without them.
	/// </summary>
	public static int Remove(string source)
	{
		// A null or empty source matches nothing and returns 0, which keeps the built-in entries,
		// whose source is null, in place.
		if (string.IsNullOrEmpty(source)) return 0;
		// Returns how many entries were dropped; only a non-zero count triggers the rebuild.
		int removed = entries.RemoveAll(e => e.source == source);
		if (removed > 0) RebuildIfOpen();
		return removed;
	}

	/// <summary>
	/// Brings every live panel window up to date with the entry list by building it anew.
	/// </summary>
	private static void RebuildIfOpen()
	{
		// Every live panel rebuilds, so a button added right then shows in
		// whichever panel is open, hidden ones stay hidden.
		if (CustomUIManager.Instance == null) return;
		foreach (PanelDef panel in PANELS)
		{
			CustomUIWindow window = CustomUIManager.Instance.GetWindow(panel.id);
			// Panels never opened, or whose window is gone, are skipped; they pick up the new
			// entries when they are next opened.
			if (window == null || !window.IsAlive) continue;
			// Open always ends by showing the window, so the visibility has to be read first and a
			// hidden panel hidden again afterwards.
			bool wasVisible = window.IsVisible;
			Open(panel);
			if (!wasVisible) CustomUIManager.Instance.GetWindow(panel.id)?.Hide();
		}
	}

	#region Built-in functions

	/// <summary>
	/// Once set, built-in functions are never registered again, so which developer-only buttons
	/// exist is decided by DevTools.IsFullEnabled at the first Open.
	/// </summary>
	private static bool registered;
	/// <summary>
	/// True only while the built-in functions are being added; Add reads it to skip RebuildIfOpen.
	/// </summary>
	private static bool registering;
	/// <summary>
	/// Called at the start of every Open; the registered flag makes every call after the first
	/// return at once.
	/// </summary>
	private static void RegisterFunctions()
	{
		if (registered) return;
		registered = true;
		registering = true; // no rebuild per Add, one at the end

		// --- Store ---
		Add(CATEGORY_STORE, "Set Credit to 0", DebugPanel.SetCreditToZero);
		// Adds 500 credits through PlayerStore.ModCash.
		Add(CATEGORY_STORE, "Add 500 Credit", () => PlayerStore.Instance.ModCash(500));
		Add(CATEGORY_STORE, "Add 10000 Credit", DebugPanel.Add10000Credits);
		Add(CATEGORY_STORE, "Set All Rep to Max", DebugPanel.SetRepToMax);
		Add(CATEGORY_STORE, "Set All Rep to Min", DebugPanel.SetRepToMin);
		// Lowers only the security reputation; see SetSecurityRepToMin.
		Add(CATEGORY_STORE, "Set Security Rep to Min", SetSecurityRepToMin);
		// The three ending buttons carry info texts, so they get an info badge and a tooltip.
		Add(CATEGORY_STORE, "Buy Store + Deed (Keep Playing)", DebugBuyStoreWithDeed, info: INFO_BUY_STORE_DEED);
		Add(CATEGORY_STORE, "Ending: Instant Buyout (Win)", DebugBuyoutEnding, info: INFO_BUYOUT_ENDING);
		Add(CATEGORY_STORE, "Ending: Arrested (Loss)", DebugArrestEnding, info: INFO_ARREST_ENDING);

		// --- Command ---
		Add(CATEGORY_COMMAND, "Toggle Dev Mode", () => { PlayerStore.Instance.devMode = !PlayerStore.Instance.devMode; Debug.Log("Dev Mode: " + PlayerStore.Instance.devMode); }, tall: true);
		Add(CATEGORY_COMMAND, "Toggle Verbose Log", VerboseLog.Toggle, info: INFO_TOGGLE_VERBOSE_LOG);
		Add(CATEGORY_COMMAND, "Skip Night (Machines Only)", DebugPanel.SkipNightMachine, tall: true);
		Add(CATEGORY_COMMAND, "Unlock Shotgun", () => {
			Shotgun.Unlock();
			Debug.Log($"[Shotgun] Unlocked: {PlayerStore.Instance.isShootingUnlocked}");
		});
		Add(CATEGORY_COMMAND, "Force Clear Inv", DebugPanel.ClearMainInv);
		Add(CATEGORY_COMMAND, "Force Clear Trashcan", DebugPanel.ForceClearTrashcan);
		Add(CATEGORY_COMMAND, "Open Wild UI", DebugPanel.OpenWildUI);
		// The three gun order buttons put a buyer built by StoreClientListGun into the client
		// manager's next slot through AddNextClient.
		Add(CATEGORY_COMMAND, "Queue Basic Gun Order (LL)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListGun.CreateLLGunBuyer()));
		Add(CATEGORY_COMMAND, "Queue Mid Gun Order (Merc)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListGun.CreateMercGunBuyer()));
		Add(CATEGORY_COMMAND, "Queue High Gun Order (UL)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListGun.CreateULBuyer()));

		// --- Spawn ---
		Add(CATEGORY_SPAWN, "Open Debug Spawner", OpenDebugSpawner, tall: true);
		Add(CATEGORY_SPAWN, "Spawn Aquaculture Kit", DebugPanel.SpawnAquacultureKit);
		Add(CATEGORY_SPAWN, "Spawn Hydroponic Kit", DebugPanel.SpawnHydroponicKit);
		Add(CATEGORY_SPAWN, "Spawn Plant DNA Kit", DebugPanel.SpawnPlantDnaKit);
		Add(CATEGORY_SPAWN, "Spawn Gun Kit", DebugPanel.SpawnGunKit);
		Add(CATEGORY_SPAWN, "Spawn Rat Ranching Kit", DebugPanel.SpawnRatKit);

		// --- Special ---
		Add(CATEGORY_SPECIAL, "Open Sprite Viewer", CustomUIDebugWindows.OpenSpriteDictViewer);
		Add(CATEGORY_SPECIAL, "Open Customer Viewer", CustomUIDebugWindows.OpenCustomerDictViewer, tall: true);
		Add(CATEGORY_SPECIAL, "Afterhour Events", CustomUIAfterhourEventsPanel.Toggle);
		Add(CATEGORY_SPECIAL, "Modding Panel", OpenModdingPanel, tall: true);
		// These three buttons exist only when the full developer tools were enabled at
		// registration; the Marketing and Story buttons are the way into those panels.
		if (DevTools.IsFullEnabled)
		{
			Add(CATEGORY_SPECIAL, "Legacy Panel", ToggleLegacyPanel);
			Add(CATEGORY_SPECIAL, "Marketing Panel", OpenMarketingPanel, tall: true);
			Add(CATEGORY_SPECIAL, "Story Panel", OpenStoryPanel, tall: true);
		}

		// --- Modding ---
		Add(CATEGORY_MODDING, "Back to Debug Panel", () => BackToMain(MODDING_PANEL));
		Add(CATEGORY_MODDING, "Paper Editor", PaperEditor.ToggleWindow, tall: true);
		Add(CATEGORY_MODDING, "Reload Mod Books", () =>
		{
			// ReloadAll returns how many books changed, and that count is logged.
			int changed = PaperBookRegistry.ReloadAll();
			Debug.Log($"[PaperUI] Reload: {changed} book(s) changed");
		});
		Add(CATEGORY_MODDING, "Close Paper Books", PaperBookRegistry.CloseAll);
		Add(CATEGORY_MODDING, "Open Mods Folder", () =>
		{
			// The folder is created when missing, so the open request has a folder to show.
			if (!System.IO.Directory.Exists(ModLoader.ModsPath)) System.IO.Directory.CreateDirectory(ModLoader.ModsPath);
			// Builds a file URL from the full path, with backslashes turned into forward slashes,
			// and lets Unity's OpenURL hand it to the system.
			Application.OpenURL("file:///" + System.IO.Path.GetFullPath(ModLoader.ModsPath).Replace('\\', '/'));
		});
		Add(CATEGORY_MODDING, "Sprite Viewer", CustomUIDebugWindows.OpenSpriteDictViewer);
		// Opens the sprite picker with a callback that copies the clicked key to the clipboard and
		// logs it.
		Add(CATEGORY_MODDING, "Paper Sprite Picker", () => PaperEditorSpritePicker.Open(null, "Vanilla paper sprites (click copies the key)", key =>
		{
			GUIUtility.systemCopyBuffer = key;
			Debug.Log($"[PaperUI] Copied sprite key '{key}'");
		}));

		// --- Story (test tools, in their own developer panel) ---
		if (!DevTools.IsFullEnabled)
		{
			// The flag must be cleared before this early return, or every later Add would skip its
			// rebuild and an open panel would not show new buttons.
			registering = false;
			return;
		}
		// The Story panel's back button, tall and first in its first column.
		Add(CATEGORY_STORY_BUTCHER, "Back to Debug Panel", () => BackToMain(STORY_PANEL), tall: true);
		// The test mode buttons flip a static flag on StoreClientData and log whether it is now on
		// or off.
		Add(CATEGORY_STORY_BUTCHER, "Toggle Butcher Test Mode", () => { StoreClientData.butcherTestMode = !StoreClientData.butcherTestMode; Debug.Log("[Butcher] Test mode: " + (StoreClientData.butcherTestMode ? "ON, every step comes the next day" : "OFF")); });
		Add(CATEGORY_STORY_BUTCHER, "Queue The Butcher", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListWanted.CreateWanted2()));

		Add(CATEGORY_STORY_LOU, "Toggle Lou Test Mode", () => { StoreClientData.louTestMode = !StoreClientData.louTestMode; Debug.Log("[Lou] Test mode: " + (StoreClientData.louTestMode ? "ON, every step comes the next day" : "OFF")); });
		Add(CATEGORY_STORY_LOU, "Plant Bomb", () => { LouBombHelper.PlantBomb(); LouBombHelper.QueueVisit(PlayerStore.Instance.storeClientManager); });
		Add(CATEGORY_STORY_LOU, "Drop Box Of Toys", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListWanted.CreateLouBoxDrop()));
		Add(CATEGORY_STORY_LOU, "Collect Box Of Toys", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListWanted.CreateLouBoxCollect()));
		Add(CATEGORY_STORY_LOU, "Disguise Visit", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListWanted.CreateLouDisguise()));
		Add(CATEGORY_STORY_LOU, "Collect Demand", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListWanted.CreateLouDemandCollect()));
		Add(CATEGORY_STORY_LOU, "First Visit", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListWanted.CreateWanted5()));
		Add(CATEGORY_STORY_LOU, "Morning Visit (Boo)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListWanted.CreateWanted5Morning()));
		Add(CATEGORY_STORY_LOU, "Operative: Intro (Report)", () => PlayerStore.Instance.storeClientManager.AddNextClient(LouOperativeHelper.CreateOperativeIntro(false)));
		Add(CATEGORY_STORY_LOU, "Operative: Intro (Shot)", () => PlayerStore.Instance.storeClientManager.AddNextClient(LouOperativeHelper.CreateOperativeIntro(true)));
		Add(CATEGORY_STORY_LOU, "Operative: Reward", () => PlayerStore.Instance.storeClientManager.AddNextClient(LouOperativeHelper.CreateOperativeReward()));
		Add(CATEGORY_STORY_LOU, "Operative: Trap Failed", () => PlayerStore.Instance.storeClientManager.AddNextClient(LouOperativeHelper.CreateOperativeTrapFailed()));
		Add(CATEGORY_STORY_LOU, "Operative: Questioning", () => PlayerStore.Instance.storeClientManager.AddNextClient(LouOperativeHelper.CreateOperativeQuestioning()));
		Add(CATEGORY_STORY_LOU, "Spawn Transmitter", () => PlayerStore.Instance.AddDirectSellingItemToTable("republic_transmitter"));
		Add(CATEGORY_STORY_LOU, "Spawn Etched Round", () => PlayerStore.Instance.AddDirectSellingItemToTable("lou_etched_round"));
		Add(CATEGORY_STORY_LOU, "Give Locker + Letter", LouOperativeHelper.DebugGiveLocker);
		Add(CATEGORY_STORY_LOU, "Give Thank-You + Kit", LouOperativeHelper.DebugGiveThankYou);
		Add(CATEGORY_STORY_LOU, "Mark Shot Today", () => { LouOperativeHelper.OnLouShot(); Debug.Log("[Lou] " + LouOperativeHelper.DebugDescribe()); });
		// Marks the capture with today's day counter and closes that wanted poster, then logs the
		// helper's state description.
		Add(CATEGORY_STORY_LOU, "Mark Captured Today", () => { PlayerStore.Instance.storeClientData.louCapturedDay = StoreStation.Instance.dayCounter; PlayerStore.Instance.CloseWantedPoster("wanted5"); Debug.Log("[Lou] " + LouOperativeHelper.DebugDescribe()); });
		Add(CATEGORY_STORY_LOU, "Log State", () => Debug.Log("[Lou] " + LouOperativeHelper.DebugDescribe()));
		Add(CATEGORY_STORY_LOU, "Reset Story", () => { LouOperativeHelper.DebugResetStory(); Debug.Log("[Lou] Story reset: never met, no operative, no shot; her items removed"); });

		Add(CATEGORY_STORY_ELEANOR, "1 Intro", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.EleanorIntro()));
		Add(CATEGORY_STORY_ELEANOR, "2", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Eleanor2()));
		Add(CATEGORY_STORY_ELEANOR, "3", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Eleanor3()));
		Add(CATEGORY_STORY_ELEANOR, "Uncle (Crate)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.CreateEleanorUncle()));
		Add(CATEGORY_STORY_ELEANOR, "Warned (Uncle Reported)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.EleanorWarned()));
		Add(CATEGORY_STORY_ELEANOR, "4", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Eleanor4()));
		Add(CATEGORY_STORY_ELEANOR, "5", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Eleanor5()));
		Add(CATEGORY_STORY_ELEANOR, "Bail Officer", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.CreateEleanorBailOfficer()));
		Add(CATEGORY_STORY_ELEANOR, "Freed (Thank You)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.EleanorFreed()));
		Add(CATEGORY_STORY_ELEANOR, "6 (Plan)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Eleanor6()));
		Add(CATEGORY_STORY_ELEANOR, "Scavenging Visit", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.EleanorScav()));
		Add(CATEGORY_STORY_ELEANOR, "7 (Data Drive)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Eleanor7()));
		Add(CATEGORY_STORY_ELEANOR, "Thug's Threat", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.CreateEleanorThreat()));
		Add(CATEGORY_STORY_ELEANOR, "8 (Choice)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Eleanor8()));
		Add(CATEGORY_STORY_ELEANOR, "9 (Conclusion)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Eleanor9()));
		Add(CATEGORY_STORY_ELEANOR, "Free Nutrifruit Now", PlantList.FreeNutrifruit);
		// The done day is stamped only when this step crosses 800: 700 becomes 900 and records
		// today, while 900 becomes 1100 and leaves the day as it was.
		Add(CATEGORY_STORY_ELEANOR, "Savings +200", () => { var d = PlayerStore.Instance.storeClientData; bool was = d.eleanorSavings < 800; d.eleanorSavings += 200; if (was && d.eleanorSavings >= 800) d.eleanorSavingsDoneDay = StoreStation.Instance.dayCounter; Debug.Log("[Eleanor] Savings: " + PlayerStore.Instance.storeClientData.eleanorSavings + " / " + 800); });
		Add(CATEGORY_STORY_ELEANOR, "Spawn Crate", () => PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("luxury_supply_crate")));
		// Resets every storyline field to false, 0 or -1, as listed, and logs the reset.
		Add(CATEGORY_STORY_ELEANOR, "Reset Story", () =>
		{
			var d = PlayerStore.Instance.storeClientData;
			d.eleanorArrested = false; d.eleanorArrestDay = -1; d.eleanorArrestVisit = 0;
			d.eleanorBailChoice = 0; d.eleanorBailDay = -1; d.eleanorFreedVisitDay = -1;
			d.eleanorHelpedTimes = 0; d.eleanorSavings = 0; d.eleanorPlanDay = -1;
			d.eleanorScavLastDay = -1; d.eleanorUncleReported = false; d.eleanorWarnedDay = -1;
			d.eleanorSavingsDoneDay = -1; d.eleanorDriveVisitDay = -1; d.eleanorThreatVisitDay = -1;
			d.eleanorDriveChoice = 0; d.eleanorChoiceDay = -1; d.eleanorConclusionDay = -1;
			Debug.Log("[Eleanor] Story reset: not arrested, never helped, no savings, plan not started");
		});

		// Story Days: logs the storyline anchors, re-anchors a character on today
		Add(CATEGORY_STORY_DAYS, "Log Anchors", () => Debug.Log("[StorylineSchedule] " + StorylineSchedule.Describe()));
		// One re-anchor button per character id, each appended to the Story Days column.
		foreach (string id in new[] { "georgio", "lun", "eleanor", "nellis", "serpico" })
		{
			// Each button's lambda captures its own copy of the id, so every button re-anchors a
			// different character.
			string character = id;
			Add(CATEGORY_STORY_DAYS, $"Re-anchor {character}", () =>
			{
				// DebugReanchor is given today's day counter and returns the day it anchored on,
				// which the log prints next to today's.
				int day = StorylineSchedule.DebugReanchor(character, StoreStation.Instance.dayCounter);
				Debug.Log($"[StorylineSchedule] {character} re-anchored on day {day} (today {StoreStation.Instance.dayCounter})");
			});
		}

		// Passes "off" when test mode is on and "on" when it is off, and logs the string the
		// storyline returns.
		Add(CATEGORY_STORY_SERPICO, "Toggle Serpico Test Mode", () => Debug.Log("[Serpico] " + SerpicoStoryline.TestMode(SerpicoStoryline.IsTestMode ? "off" : "on")));
		Add(CATEGORY_STORY_SERPICO, "1 (Cadet)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Serpico1()));
		Add(CATEGORY_STORY_SERPICO, "3", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Serpico3()));
		Add(CATEGORY_STORY_SERPICO, "4", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Serpico4()));
		Add(CATEGORY_STORY_SERPICO, "5 (Officer Warning)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Serpico5()));
		Add(CATEGORY_STORY_SERPICO, "6 (Flees)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Serpico6()));
		Add(CATEGORY_STORY_SERPICO, "Georgio's Letter", () => PlayerStore.Instance.storeClientManager.AddNextClient(SerpicoStoryline.DebugGeorgioLetter()));
		Add(CATEGORY_STORY_SERPICO, "Feed Him (2000 kcal)", () => { SerpicoStoryline.DebugFeed(); Debug.Log("[Serpico] Fed: " + 2000 + " kcal"); });
		Add(CATEGORY_STORY_SERPICO, "Officer Back (Bounty)", () => PlayerStore.Instance.storeClientManager.AddNextClient(SerpicoStoryline.DebugOfficerReturn()));
		Add(CATEGORY_STORY_SERPICO, "7 (Document)", () => PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientUniqueList.Serpico7()));
		// The three ending buttons differ only in the number passed to DebugConclusion, which
		// picks the ending named on the button.
		Add(CATEGORY_STORY_SERPICO, "Ending: Revolution", () => PlayerStore.Instance.storeClientManager.AddNextClient(SerpicoStoryline.DebugConclusion(1)));
		Add(CATEGORY_STORY_SERPICO, "Ending: Black Market", () => PlayerStore.Instance.storeClientManager.AddNextClient(SerpicoStoryline.DebugConclusion(2)));
		Add(CATEGORY_STORY_SERPICO, "Ending: Security", () => PlayerStore.Instance.storeClientManager.AddNextClient(SerpicoStoryline.DebugConclusion(3)));
		Add(CATEGORY_STORY_SERPICO, "Article: Found Dead", SerpicoStoryline.DebugDeathNews);
		Add(CATEGORY_STORY_SERPICO, "Article: Revolution", SerpicoStoryline.DebugRevolutionNews);
		Add(CATEGORY_STORY_SERPICO, "Article: Security", SerpicoStoryline.DebugSecurityNews);
		Add(CATEGORY_STORY_SERPICO, "Reset Story", () => { SerpicoStoryline.ResetProgress(); Debug.Log("[Serpico] Story reset: not reported, no letter, not fed, no document choice"); });

		// --- Marketing: scene setup for screenshots and footage (developer mode) ---
		Add(CATEGORY_MARKETING_SCENE, "Back to Debug Panel", () => BackToMain(MARKETING_PANEL), tall: true);
		Add(CATEGORY_MARKETING_SCENE, "Toggle Tooltip", DebugPanel.ToggleCinematicMode, info: INFO_TOGGLE_TOOLTIP);
		Add(CATEGORY_MARKETING_SCENE, "Toggle Idle Animation", DebugPanel.ToggleIdleAnimation, info: INFO_TOGGLE_IDLE_ANIMATION);
		Add(CATEGORY_MARKETING_SCENE, "Toggle Customer Sprite Swap", DebugPanel.ToggleCustomerSpriteSwap, info: INFO_TOGGLE_CUSTOMER_SPRITE_SWAP);
		Add(CATEGORY_MARKETING_SCENE, "Toggle Aug Sprite Swap", DebugPanel.ToggleAugSpriteSwap);
		Add(CATEGORY_MARKETING_SCENE, "Set Random Day and Credit", DebugPanel.SetRandomDayAndCredit);
		Add(CATEGORY_MARKETING_SCENE, "Setup Marketplace Request", DebugPanel.SetupMarketplaceRequests);
		Add(CATEGORY_MARKETING_KITS, "Gun Kit", DebugPanel.SpawnGunKit);
		Add(CATEGORY_MARKETING_KITS, "Farm Kit", DebugPanel.SpawnHydroponicKit);
		Add(CATEGORY_MARKETING_KITS, "Plant DNA Kit", DebugPanel.SpawnPlantDnaKit);
		Add(CATEGORY_MARKETING_KITS, "Chemistry Kit", DebugPanel.SpawnMarketingChemKit);
		Add(CATEGORY_MARKETING_KITS, "Lottery Kit", DebugPanel.SpawnLotteryKit);
		Add(CATEGORY_MARKETING_KITS, "Cigarette Inspection Kit", DebugPanel.SpawnCigaretteInspectionKit);
		Add(CATEGORY_MARKETING_KITS, "Aquaculture Kit", DebugPanel.SpawnMarketingAquacultureKit);
		Add(CATEGORY_MARKETING_ITEMS, "Add Food Item", DebugPanel.SpawnMarketingFood);
		Add(CATEGORY_MARKETING_ITEMS, "Add Medical Item", DebugPanel.SpawnMarketingMedical);
		Add(CATEGORY_MARKETING_ITEMS, "Add Household Item", DebugPanel.SpawnMarketingHousehold);
		Add(CATEGORY_MARKETING_ITEMS, "Add Material Item", DebugPanel.SpawnMarketingMaterials);
		Add(CATEGORY_MARKETING_ITEMS, "Add Shady Item", DebugPanel.SpawnMarketingShady);
		Add(CATEGORY_MARKETING_ITEMS, "Add Business Card", DebugPanel.SpawnBusinessCards);
		Add(CATEGORY_MARKETING_ITEMS, "Add Music Cassettes", DebugPanel.SpawnMusicCassettes);
		Add(CATEGORY_MARKETING_ITEMS, "Add Music Cassettes (Album 2)", DebugPanel.SpawnMusicCassettes2);
		Add(CATEGORY_MARKETING_ITEMS, "Add Hypertech Item", DebugPanel.SpawnHypertechItems);
		Add(CATEGORY_MARKETING_CUSTOMERS, "Queue Normal Seller", DebugPanel.QueueTrailerSeller);
		Add(CATEGORY_MARKETING_CUSTOMERS, "Queue Normal Buyer", DebugPanel.QueueTrailerBuyer);
		Add(CATEGORY_MARKETING_CUSTOMERS, "Queue Security Inspection", DebugPanel.QueueTrailerInspection);
		Add(CATEGORY_MARKETING_CUSTOMERS, "Queue Appraisal", DebugPanel.QueueRandomAppraisal);
		Add(CATEGORY_MARKETING_CUSTOMERS, "Queue Landlord", DebugPanel.QueueLandlord);
		Add(CATEGORY_MARKETING_CUSTOMERS, "Queue Unique Character 1 Intro", DebugPanel.QueueInsuranceIntro);
		Add(CATEGORY_MARKETING_CUSTOMERS, "Queue Unique Character 2 Intro", DebugPanel.QueueWanted4Intro);
		Add(CATEGORY_MARKETING_CUSTOMERS, "Queue Scam Cigarette Seller", DebugPanel.QueueScamCigaretteSeller);
		Add(CATEGORY_MARKETING_CUSTOMERS, "Queue Custom Gun Buyer", DebugPanel.QueueCustomGunBuyer);
		// End of the batch: from here on every Add rebuilds the live panels itself.
		registering = false;
	}

	/// <summary>Opens the modding sub panel in place of the main window.</summary>
	public static void OpenModdingPanel() => OpenSubPanel(MODDING_PANEL);

	/// <summary>Opens the developer-only marketing panel.</summary>
	public static void OpenMarketingPanel() => OpenSubPanel(MARKETING_PANEL);

	/// <summary>
	/// Opens the developer-only story panel in place of the main window.
	/// </summary>
	public static void OpenStoryPanel() => OpenSubPanel(STORY_PANEL);

	/// <summary>Hides the main panel and shows the sub panel's window; when it
	/// is not alive, builds it fresh. Developer-only panels stay closed without
	/// the full tools.</summary>
	private static void OpenSubPanel(PanelDef panel)
	{
		// Without a manager there is nothing to open; this path returns silently, unlike Open,
		// which logs an error.
		if (CustomUIManager.Instance == null) return;
		// Checked before the main window is hidden, so a refused sub panel leaves the main panel
		// on screen.
		if (panel.developerOnly && !DevTools.IsFullEnabled) return;
		CustomUIManager.Instance.GetWindow(WINDOW_ID)?.Hide();
		CustomUIWindow existing = CustomUIManager.Instance.GetWindow(panel.id);
		// A live window is shown as it is, keeping its search text and scroll state; only a
		// missing or dead one is built.
		if (existing != null && existing.IsAlive) { existing.Show(); return; }
		Open(panel);
	}

	/// <summary>Back buttons of the sub panels: hides the current panel and
	/// shows the main one (reusing its window while it is alive).</summary>
	private static void BackToMain(PanelDef panel)
	{
		// Hides the sub panel and shows the main window, building it only when it is missing or
		// dead.
		if (CustomUIManager.Instance == null) return;
		CustomUIManager.Instance.GetWindow(panel.id)?.Hide();
		CustomUIWindow main = CustomUIManager.Instance.GetWindow(WINDOW_ID);
		if (main != null && main.IsAlive) { main.Show(); return; }
		Open(MAIN_PANEL);
	}

	/// <summary>Shows the item spawner window, building it when it is not
	/// alive.</summary>
	private static void OpenDebugSpawner()
	{
		// The spawner window is found by its own id; a missing manager counts as no window, and
		// CustomUIItemSpawner.Open then builds it.
		CustomUIWindow existing = CustomUIManager.Instance != null ? CustomUIManager.Instance.GetWindow("debug_item_spawner") : null;
		if (existing != null && existing.IsAlive) { existing.Show(); return; }
		CustomUIItemSpawner.Open();
	}

	/// <summary>Instant buyout at today's price, then the buyout game over.
	/// Credits are topped up first when short.</summary>
	private static void DebugBuyoutEnding()
	{
		// Buys the store and ends the run with the buyout game over, using the price
		// GetStoreBuyPrice(false) reports.
		PlayerStore store = PlayerStore.Instance;
		int price = store.GetStoreBuyPrice(false);
		// Tops up only the shortfall: with 300 cash and a price of 1000, ModCash(700) is called,
		// then the price is taken off playerCash directly.
		if (store.playerCash < price) store.ModCash(price - store.playerCash);
		store.playerCash -= price;
		RunStats.OnStoreBoughtWithCash(price);
		store.IsPropertyPaid = true;
		// The debug windows are hidden before the game over starts, so none of them stays on top
		// of it.
		HideDebugWindows();
		store.ExecuteGameOver("buyout");
	}

	/// <summary>Ends the run with the arrest game over.</summary>
	private static void DebugArrestEnding()
	{
		// Hides every debug window, then starts the arrest game over.
		HideDebugWindows();
		PlayerStore.Instance.ExecuteGameOver("arrest");
	}

	/// <summary>Pays the buyout price, ends the mortgage, puts the deed on the
	/// counter and queues the visits that follow owning the store.</summary>
	private static void DebugBuyStoreWithDeed()
	{
		PlayerStore store = PlayerStore.Instance;
		// A store that is already paid for is left as it is, with only a log line.
		if (store.IsPropertyPaid) { Debug.Log("[Debug] The store is already owned"); return; }
		int price = store.GetStoreBuyPrice(false);
		// Same top-up as the buyout ending: only the missing amount is added before the price is
		// taken off.
		if (store.playerCash < price) store.ModCash(price - store.playerCash);
		store.playerCash -= price;
		RunStats.OnStoreBoughtWithCash(price);
		// Ends a running mortgage before the property is marked as paid.
		store.isPayingMortgage = false;
		store.IsPropertyPaid = true;
		EmporiumAudioPlayer.Instance.PlayRegister();
		// The loan shark's queued visit is swapped for a random client.
		store.storeClientManager.ReplaceLoanSharkWithRandomClient();
		// The deed is placed in the middle of the counter, then the visits that follow owning the
		// store are queued.
		store.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("deed"));
		store.QueueStoreOwnedVisits();
		HideDebugWindows();
		Debug.Log("[Debug] Bought the store for " + price + " credits, deed on the counter");
	}

	/// <summary>
	/// Hides the four panel windows only; the spawner and other debug windows stay as they are.
	/// </summary>
	private static void HideDebugWindows()
	{
		if (CustomUIManager.Instance == null) return;
		foreach (PanelDef panel in PANELS)
			CustomUIManager.Instance.GetWindow(panel.id)?.Hide();
	}

	/// <summary>
	/// Only reputations whose factionId is exactly FACTION_SECURITY get -400, and UpdateReputation
	/// runs after each one changed.
	/// </summary>
	private static void SetSecurityRepToMin()
	{
		foreach (StoreReputation rep in PlayerStore.Instance.storeReputations)
		{
			if (rep.factionId != "FACTION_SECURITY") continue;
			rep.ModReputation(-400);
			StoreReputation.UpdateReputation();
		}
	}
	#endregion

	/// <summary>Toggles the panel's window (built on first use, closes with
	/// Escape).</summary>
	public static void Toggle()
	{
		// Toggles only the main panel; sub panel windows keep their state.
		if (CustomUIManager.Instance == null)
		{
			Debug.LogError("[CustomUI] No CustomUIManager, cannot open the debug panel");
			return;
		}
		CustomUIWindow existing = CustomUIManager.Instance.GetWindow(WINDOW_ID);
		// A live window is toggled as it is; a missing or dead one is built and shown by Open.
		if (existing != null && existing.IsAlive) existing.Toggle();
		else Open();
	}

	/// <summary>Shows the window (and builds it first, when needed).</summary>
	public static void Open() => Open(MAIN_PANEL);

	/// <summary>
	/// Builds a panel's window, or builds it anew, and shows it.
	/// </summary>
	private static void Open(PanelDef panel)
	{
		if (CustomUIManager.Instance == null)
		{
			Debug.LogError("[CustomUI] No CustomUIManager, cannot open the debug panel");
			return;
		}
		// The built-in functions have to exist before the columns are filled; after the first call
		// this returns at once.
		RegisterFunctions();
		CustomUIWindow existing = CustomUIManager.Instance.GetWindow(panel.id);
		// The old window's position is read before CreateWindow, so a rebuild appears where the
		// user left it; a fresh window is centred instead.
		Vector2? keptPosition = existing != null && existing.IsAlive ? new Vector2?(existing.Rect.anchoredPosition) : null;

		CustomUIBuilder builder = CustomUIManager.Instance
			.CreateWindow(panel.id, panel.title, "rear")
			.SetSize(WindowWidth(panel), WindowHeight(panel))
			.SetDraggable(true)
			.SetCloseOnEscape(true);
		// The old pairs point at elements of the window being replaced, so the list starts empty
		// and BuildCategoryColumn refills it.
		panel.buttons.Clear();
		panel.matchLabel = null;

		// Built before the column row, so the search row sits above the columns.
		if (panel.searchable) BuildSearchBar(builder, panel);
		builder.BeginRow(COLUMN_SPACING, TextAnchor.UpperLeft);
		// Each category becomes one column in the order the panel lists them.
		foreach (string category in panel.categories) BuildCategoryColumn(builder, panel, category);
		builder.End();

		if (keptPosition.HasValue) builder.SetPosition(keptPosition.Value);
		else builder.Center();

		// The background, padding and drag changes below need the components that only exist once
		// Show has returned the window.
		CustomUIWindow window = builder.Show();
		SetBackgroundAlpha(window, BACKGROUND_ALPHA);
		CompactWindowPadding(window);
		ForwardDragsToWindow(window);
		// Applies the search text kept in the panel to the new buttons, so highlights and the
		// match count survive a rebuild.
		if (panel.searchable) ApplySearch(panel);
	}

	/// <summary>Forwards drags that start inside the window's scroll lists to
	/// the window's drag handle, so the window moves from there too.</summary>
	public static void ForwardDragsToWindow(CustomUIWindow window)
	{
		// Lets a drag that starts on a column's list move the whole window.
		if (window == null || window.root == null) return;
		// Uses the frame's drag handle when there is one, else a UIDragHandler on the window root;
		// with neither, nothing is forwarded.
		UIDragHandler handle = window.frame != null && window.frame.dragHandle != null
			? window.frame.dragHandle
			: window.root.GetComponent<UIDragHandler>();
		if (handle == null) return;
		foreach (ScrollRect scroll in window.root.GetComponentsInChildren<ScrollRect>(true))
		{
			// Falls back to the content's parent when the scroll has no viewport set; scrolls with
			// neither are skipped.
			RectTransform viewport = scroll.viewport != null ? scroll.viewport
				: scroll.content != null ? scroll.content.parent as RectTransform : null;
			if (viewport == null) continue;
			CustomUIDragForwarder forwarder = viewport.GetComponent<CustomUIDragForwarder>();
			// An existing forwarder is reused, so calling this again after a rebuild does not
			// stack components.
			if (forwarder == null) forwarder = viewport.gameObject.AddComponent<CustomUIDragForwarder>();
			forwarder.target = handle;
		}
	}

	/// <summary>Trims the window's padding down to thin margins, so the
	/// columns fill the window.</summary>
	private static void CompactWindowPadding(CustomUIWindow window)
	{
		// Both the root's and the content root's vertical groups get SIDE_MARGIN on the sides and
		// MARGIN on top and bottom; -1 leaves their spacing as it is.
		if (window == null) return;
		SetPadding(window.root != null ? window.root.GetComponent<VerticalLayoutGroup>() : null, -1f, SIDE_MARGIN);
		SetPadding(window.ContentRoot != null ? window.ContentRoot.GetComponent<VerticalLayoutGroup>() : null, -1f, SIDE_MARGIN);
	}

	/// <summary>
	/// A negative spacing keeps the group's spacing; left and right get side, top and bottom always
	/// MARGIN.
	/// </summary>
	private static void SetPadding(HorizontalOrVerticalLayoutGroup group, float spacing = -1f, int side = MARGIN)
	{
		if (group == null) return;
		group.padding = new RectOffset(side, side, MARGIN, MARGIN);
		if (spacing >= 0f) group.spacing = spacing;
	}

	/// <summary>Sets the alpha of the window's background image.</summary>
	public static void SetBackgroundAlpha(CustomUIWindow window, float alpha)
	{
		// Only the alpha of the root's Image changes, its colour stays; a window without one is
		// left alone.
		Image background = window != null && window.root != null ? window.root.GetComponent<Image>() : null;
		if (background == null) return;
		Color color = background.color;
		color.a = alpha;
		background.color = color;
	}

	/// <summary>
	/// Nesting is column, then label, then scroll, then buttons; the two End calls close the scroll
	/// first and the column second.
	/// </summary>
	private static void BuildCategoryColumn(CustomUIBuilder builder, PanelDef panel, string category)
	{
		builder.BeginColumn(LAYOUT_SPACING, TextAnchor.UpperLeft);
		builder.AddLabel("<b>" + category + "</b>", null);
		// The label is as wide as the column and exactly CATEGORY_LABEL_HEIGHT high, matching the
		// term in WindowHeight.
		builder.Last?.SetPreferredSize(COLUMN_WIDTH, CATEGORY_LABEL_HEIGHT);
		if (builder.Last != null && builder.Last.text != null) builder.Last.text.alignment = TextAlignmentOptions.Center;

		builder.BeginScroll(SCROLL_HEIGHT);
		ConfigureScroll(builder.CurrentContainer);

		// Counts this column's buttons so an empty column shows a placeholder instead.
		int count = 0;
		foreach (Entry entry in entries)
		{
			if (entry.category != category) continue;
			count++;
			// Run receives this entry, so a click always runs the entry it was built for.
			Entry captured = entry;
			builder.AddButton(entry.name, () => Run(captured), null);
			StyleButton(builder.Last, entry.tall);
			// Records the pair for the search, right after styling and before the badge or tooltip
			// is added.
			panel.buttons.Add((entry, builder.Last));

			// The info text and the mod note join into one tooltip
			string tooltip = entry.info;
			// Only entries with info text get the badge; a mod note alone adds a tooltip but no
			// badge.
			if (!string.IsNullOrEmpty(entry.info))
				AddInfoBadge(builder.Last);
			if (!string.IsNullOrEmpty(entry.source))
			{
				string note = $"Added by mod '{entry.source}'";
				// With both set, the tooltip is the info text, a blank line, then the mod note;
				// with only a source it is just the note.
				tooltip = string.IsNullOrEmpty(tooltip) ? note : tooltip + "\n\n" + note;
			}
			if (!string.IsNullOrEmpty(tooltip)) builder.WithTooltip(tooltip);
		}
		// The placeholder is not added to panel.buttons, so the search never counts it.
		if (count == 0) builder.AddLabel("(no functions yet)", null);
		builder.End();
		builder.End();
	}

	#region Search

	/// <summary>
	/// One input above the columns, filters them while typing: buttons whose
	/// name holds every typed word get a gold tint and a bold label, a label
	/// beside the input counts the matches, everything comes back when the
	/// search is cleared.
	/// </summary>
	private static void BuildSearchBar(CustomUIBuilder builder, PanelDef panel)
	{
		// One row: the input, then the fixed-width count label to its right.
		builder.BeginRow(LAYOUT_SPACING, TextAnchor.UpperLeft);
		// The input starts with the text kept in the panel; every change stores the new text and
		// applies the search at once.
		builder.AddInput("search buttons...", panel.search, null, null, text =>
		{
			// A null text is stored as empty, which clears every highlight.
			panel.search = text ?? "";
			ApplySearch(panel);
		});
		builder.Last?.SetPreferredSize(-1f, SEARCH_HEIGHT);
		// Starts empty; ApplySearch writes the count into it.
		builder.AddLabel("", null);
		builder.Last?.SetFixedWidth(MATCH_LABEL_WIDTH);
		builder.Last?.SetPreferredSize(-1f, SEARCH_HEIGHT);
		if (builder.Last != null && builder.Last.text != null) builder.Last.text.alignment = TextAlignmentOptions.MidlineRight;
		// Kept so ApplySearch can update the count without searching the window for it.
		panel.matchLabel = builder.Last;
		builder.End();
	}

	private static void ApplySearch(PanelDef panel)
	{
		// Splitting with no separators splits on whitespace and drops the empty pieces, so "  gun
		// kit " yields the two words gun and kit.
		string[] words = (panel.search ?? "").Split(default(char[]), StringSplitOptions.RemoveEmptyEntries);
		int matches = 0;
		foreach ((Entry entry, CustomUIElement element) in panel.buttons)
		{
			// With no words nothing is highlighted, so clearing the search returns every button to
			// plain white.
			bool highlighted = words.Length > 0 && MatchesAllWords(entry.name, words);
			if (highlighted) matches++;
			SetHighlighted(element, highlighted);
		}
		// No words gives an empty label, one match gives "1 match", and any other count, zero
		// included, gives "N matches".
		if (panel.matchLabel != null && panel.matchLabel.IsAlive)
			panel.matchLabel.SetText(words.Length == 0 ? "" : (matches == 1 ? "1 match" : $"{matches} matches"));
	}

	/// <summary>
	/// Every word must appear somewhere in the name, case-insensitive and in any order: gun and kit
	/// match "Spawn Gun Kit" but not "Spawn Rat Ranching Kit", and "an" matches "Spawn".
	/// </summary>
	private static bool MatchesAllWords(string name, string[] words)
	{
		foreach (string word in words)
			if (name.IndexOf(word, StringComparison.OrdinalIgnoreCase) < 0) return false;
		return true;
	}

	/// <summary>A found button: gold tint and bold label, back to plain
	/// otherwise.</summary>
	private static void SetHighlighted(CustomUIElement element, bool highlighted)
	{
		// Elements of a destroyed window are skipped, so a stale pair cannot touch a dead object.
		if (element == null || !element.IsAlive) return;
		// The tint goes on the button image, the bold style on its label, and both are set back
		// when not highlighted.
		if (element.image != null) element.image.color = highlighted ? HIGHLIGHT_COLOR : BUTTON_COLOR;
		if (element.text != null) element.text.fontStyle = highlighted ? FontStyles.Bold : FontStyles.Normal;
	}
	#endregion

	/// <summary>
	/// The panel's own columns use COLUMN_WIDTH and BUTTON_SPACING.
	/// </summary>
	private static void ConfigureScroll(RectTransform scrollContent)
	{
		ConfigureColumnScroll(scrollContent, COLUMN_WIDTH, BUTTON_SPACING);
	}

	/// <summary>
	/// Gives a scroll list a fixed column width, a scrollbar that hides when
	/// not needed, and content stretched over the column with the given
	/// spacing between rows.
	/// </summary>
	public static void ConfigureColumnScroll(RectTransform scrollContent, float columnWidth, float spacing)
	{
		// Walks up from the content to the object named "scroll"; without one, the width and
		// scrollbar settings are skipped but the content is still adjusted.
		Transform scrollRoot = scrollContent;
		while (scrollRoot != null && scrollRoot.name != "scroll") scrollRoot = scrollRoot.parent;

		LayoutElement layout = scrollRoot != null ? scrollRoot.GetComponent<LayoutElement>() : null;
		if (layout != null)
		{
			// A fixed width, not a flexible one, so every column stays columnWidth wide whatever
			// the window size.
			layout.flexibleWidth = 0f;
			layout.preferredWidth = columnWidth;
			layout.minWidth = columnWidth;
		}
		ScrollRect scroll = scrollRoot != null ? scrollRoot.GetComponentInChildren<ScrollRect>(true) : null;
		// With AutoHideAndExpandViewport, Unity hides the scrollbar when the content fits and lets
		// the viewport take its space.
		if (scroll != null) scroll.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHideAndExpandViewport;

		// Zeroes only the x offset and the width delta, so the content spans its anchors
		// horizontally while its vertical position and height stay.
		scrollContent.anchoredPosition = new Vector2(0f, scrollContent.anchoredPosition.y);
		scrollContent.sizeDelta = new Vector2(0f, scrollContent.sizeDelta.y);
		// The list gets the given row spacing, no side padding and MARGIN above and below.
		SetPadding(scrollContent.GetComponent<VerticalLayoutGroup>(), spacing, 0);
	}

	/// <summary>
	/// A button's size (tall ones twice as high), with the label centered on
	/// one line and shrinking from its own size down to 9 pt instead of
	/// wrapping.
	/// </summary>
	private static void StyleButton(CustomUIElement element, bool tall)
	{
		// Sizes the button and sets up its label to shrink instead of wrap.
		if (element == null) return;
		element.SetPreferredSize(BUTTON_WIDTH, tall ? TALL_BUTTON_HEIGHT : BUTTON_HEIGHT);
		if (element.text != null)
		{
			element.text.alignment = TextAlignmentOptions.Center;
			element.text.enableWordWrapping = false;
			// With wrapping off and overflow allowed, a long label stays on one line and auto
			// sizing shrinks it instead.
			element.text.overflowMode = TextOverflowModes.Overflow;
			// Capping the auto size at the current font size means the text can only shrink, never
			// grow, down to MIN_FONT_SIZE.
			element.text.fontSizeMax = element.text.fontSize;
			element.text.fontSizeMin = MIN_FONT_SIZE;
			element.text.enableAutoSizing = true;
		}
	}

	/// <summary>Puts a small info glyph at the button's right edge, in the
	/// label's colour, and makes room for it beside the label.</summary>
	private static void AddInfoBadge(CustomUIElement button)
	{
		// Adds the badge as a child of the button root and keeps room for it on the label's right.
		if (button == null || !button.IsAlive) return;
		HorizontalLayoutGroup layout = button.root.GetComponent<HorizontalLayoutGroup>();
		// Without a horizontal group, 4 is used as the right padding.
		int rightPadding = layout != null ? layout.padding.right : 4;

		GameObject badge = new GameObject("info_badge", typeof(RectTransform), typeof(Image));
		RectTransform rect = badge.transform as RectTransform;
		rect.SetParent(button.root.transform, false);
		// Anchored and pivoted on the right middle, then moved left by the right padding, so the
		// badge sits inside the button's edge, vertically centred.
		rect.anchorMin = new Vector2(1f, 0.5f);
		rect.anchorMax = new Vector2(1f, 0.5f);
		rect.pivot = new Vector2(1f, 0.5f);
		rect.anchoredPosition = new Vector2(-rightPadding, 0f);
		rect.sizeDelta = new Vector2(INFO_BADGE_SIZE, INFO_BADGE_SIZE);
		// Ignored by the button's layout group, so the badge does not push the label aside.
		badge.AddComponent<LayoutElement>().ignoreLayout = true;

		Image image = badge.GetComponent<Image>();
		image.sprite = GetInfoBadgeSprite();
		// The badge takes no raycasts, so clicks on it still reach the button.
		image.raycastTarget = false;
		// Takes the label's colour once, when it is built; later changes to the label colour do
		// not follow.
		if (button.text != null) image.color = button.text.color;

		// With a right padding of 4 this is 4 + 16 + 4 = 24 units kept free right of the label.
		int labelRoom = rightPadding + (int)INFO_BADGE_SIZE + INFO_BADGE_GAP;
		if (layout != null)
		{
			// The right padding becomes labelRoom and the other sides stay; the label then gets
			// its room through the layout.
			layout.padding = new RectOffset(layout.padding.left, labelRoom, layout.padding.top, layout.padding.bottom);
			return;
		}
		if (button.text != null)
		{
			Vector4 margin = button.text.margin;
			// margin.z is the right margin of the text, used when there is no layout group to pad.
			margin.z = labelRoom;
			button.text.margin = margin;
		}
	}

	/// <summary>The info badge's sprite, drawn once from INFO_BADGE_ART.</summary>
	private static Sprite GetInfoBadgeSprite()
	{
		// The texture is drawn once and the sprite cached; later calls return it.
		if (infoBadgeSprite != null) return infoBadgeSprite;
		// The texture side is the number of rows, and each row is read up to that length, so the
		// art must be square.
		int size = INFO_BADGE_ART.Length;
		Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false)
		{
			filterMode = FilterMode.Point,
			wrapMode = TextureWrapMode.Clamp,
			name = "debug_info_badge"
		};
		// Texture rows count from the bottom, so art row 0 is written to y = size - 1 and the
		// glyph is not upside down.
		for (int row = 0; row < size; row++)
		{
			for (int column = 0; column < size; column++)
				texture.SetPixel(column, size - 1 - row, INFO_BADGE_ART[row][column] == '#' ? Color.white : Color.clear);
		}
		// Apply uploads the pixels set above; without it the texture would not show them.
		texture.Apply();
		// The whole texture, pivot in the centre, 100 pixels per unit; point filtering keeps the
		// pixels sharp when scaled to 16 units.
		infoBadgeSprite = Sprite.Create(texture, new Rect(0f, 0f, size, size), new Vector2(0.5f, 0.5f), 100f);
		infoBadgeSprite.name = "debug_info_badge";
		return infoBadgeSprite;
	}

	/// <summary>
	/// Runs a button's function, skipping a null action and logging any exception with the button's
	/// name, so it does not propagate out of the click.
	/// </summary>
	private static void Run(Entry entry)
	{
		if (entry.action == null) return;
		try
		{
			entry.action();
		}
		catch (Exception ex)
		{
			Debug.LogError($"[CustomUI] Debug function '{entry.name}' threw: {ex}");
		}
	}

	/// <summary>Toggles the game's original debug panel
	/// (StoreUIManager.debugPanel), with the full developer tools only.</summary>
	public static void ToggleLegacyPanel()
	{
		// Without the full developer tools this returns silently, so the legacy panel can only be
		// toggled from that mode.
		if (!DevTools.IsFullEnabled) return;
		GameObject panel = StoreUIManager.Instance != null ? StoreUIManager.Instance.debugPanel : null;
		if (panel == null)
		{
			Debug.LogWarning("[CustomUI] No legacy debug panel in this scene");
			return;
		}
		// Flips the panel's active state, showing it when hidden and hiding it when shown.
		panel.SetActive(!panel.activeSelf);
	}
}
