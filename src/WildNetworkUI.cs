using System;
using System.Collections.Generic;
using static FontLoader;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Builds and drives the Wild's Network window from the in-game data:
// NetworkUpgrade.definitions, PlayerStore.networkUpgrade (display state), the funds/favor
// stats, and the buy / prerequisite logic. The frame comes from CustomUIManager.networkUIPrefab;
// every panel child used here (tabs, cards, slots) is built from scratch.
public static class WildNetworkUI {

	public const string WINDOW_ID = "wilds_network";

	static CustomUIWindow window;
	static WildNetworkFrame frame;

	// Layout model built from NetworkUpgrade.definitions (see NetworkUpgradeLayout).
	static List<NetworkUpgradeLayout.Tab> tabs;
	static int currentTab;

	// The slot currently shown in the info panel, and the one under the mouse.
	// Whichever is set shows the red border (see RefreshSlotBorder).
	static string selectedId;
	static string hoveredId;

	class TabView {
		public Button button;
		public TextMeshProUGUI label;
	}

	class SlotView {
		public string id;
		public Image icon;
		public Image border;
		public Image padlock;
		public RectTransform tag;
		public Image tagImage;
		public TextMeshProUGUI tagText;
	}

	static readonly List<TabView> tabViews = new List<TabView>();
	static readonly List<SlotView> slots = new List<SlotView>();

	// Stat labels arrive formatted with a trailing colon (full-width and no-break variants too);
	// the column headers already include all of it
	static readonly char[] statLabelTrim = { ' ', ':', '：', '\u00A0' };

	public static bool IsOpen {
		// The window reference can outlive the window itself, so IsAlive is checked as well as
		// null.
		get { return window != null && window.IsAlive && window.IsVisible; }
	}

	// Open the window (or refresh it if it's already open).
	// debug skips the EmporiumAnalytics.TrackWildUIOpened signal.
	public static void Open (bool debug = false) {
		if (IsOpen) {
			// An open window is refreshed in place and never rebuilt, so it keeps its selection
			// and tab.
			RefreshAll();
			return;
		}

		if (CustomUIManager.Instance == null) {
			Debug.LogError("[WildNetworkUI] No CustomUIManager in the scene, cannot open Wild's Network");
			return;
		}
		if (CustomUIManager.Instance.networkUIPrefab == null) {
			Debug.LogError("[WildNetworkUI] CustomUIManager.networkUIPrefab is not assigned. Run Build > Generate Wild Network UI Prefab and assign UI3/Prefab/WildNetworkMenu.prefab.");
			return;
		}
		// This is checked before the window is created, since BuildTabs, ShowInfo and RefreshStats
		// all read PlayerStore.Instance without null checks.
		if (PlayerStore.Instance == null || PlayerStore.Instance.networkUpgrade == null) {
			Debug.LogError("[WildNetworkUI] No run loaded, cannot open Wild's Network");
			return;
		}

		window = CustomUIManager.Instance
			.CreateWindow(WINDOW_ID, null, "rear", CustomUIManager.Instance.networkUIPrefab, CustomUIManager.Style.Auto)
			.OnClose(OnWindowClosed)
			.GetWindow();
		frame = window.root != null ? window.root.GetComponent<WildNetworkFrame>() : null;
		// Without a WildNetworkFrame there is nothing to build into, so the half-made window is
		// closed rather than left empty.
		if (frame == null) {
			Debug.LogError("[WildNetworkUI] networkUIPrefab has no WildNetworkFrame on its root; regenerate it");
			window.Close();
			return;
		}
		window.SetTitle(LocHelper.GetLocalizedUI("inte_wild_network"));

		// Rebind the use button's listener to this window
		frame.useButton.onClick.RemoveAllListeners();
		frame.useButton.onClick.AddListener(OnUseClicked);

		// The definitions are reset and missing entries filled in before BuildTabs, because
		// BuildTabs keeps only ids that already have an entry in networkUpgrade.
		NetworkUpgrade.InvalidateDefinitions();
		NetworkUpgrade.AddMissingAfterLoad();

		// The selection and hover are reset because they refer to slots of a grid that no longer
		// exists.
		selectedId = null;
		hoveredId = null;
		currentTab = 0;

		BuildTabs();
		SelectTab(0);
		ShowInfo(null);
		RefreshStats();

		// Opening the UI clears the new-content notification
		PlayerStore.Instance.daySinceLastBrowseUpgrade = 0;

		if (!debug) {
			EmporiumAnalytics.TrackWildUIOpened();
		}
		window.Show();
	}

	// Close the window, if it is open
	public static void Close () {
		if (IsOpen) {
			window.Close();
		} else {
			window = null;
			frame = null;
			tabViews.Clear();
			slots.Clear();
		}
	}

	// Called when the window closes
	static void OnWindowClosed () {
		// The view lists are emptied so that later refreshes never touch slots whose objects were
		// destroyed with the window.
		window = null;
		frame = null;
		tabViews.Clear();
		slots.Clear();

		// The intro tutorial sends the player here first; closing the network continues its dialogue.
		// Otherwise, if the upgrade reminder client is at the counter, it gets dismissed
		if (TutorialUIManager.Instance != null && TutorialUIManager.Instance.isIntroBrowsingUpgrade) {
			TutorialUIManager.Instance.isIntroBrowsingUpgrade = false;
			DialogUIManager.Instance.StartDialogue(StoreClientDialogList.WildNetworkContinue(), false);
		} else if (PlayerStore.Instance != null && PlayerStore.Instance.currentClientInstance != null && PlayerStore.Instance.currentClientInstance.GetClientBlueprint().identifier.Equals("wild_upgrade_reminder")) {
			PlayerStore.Instance.DismissCurrentClient(false, true, true);
		}

		if (EmporiumAudioPlayer.Instance != null) {
			EmporiumAudioPlayer.Instance.audioButton1.Play();
		}
	}

	// Re-apply lock / buy state to every slot, the info panel and the stats
	public static void RefreshAll () {
		if (!IsOpen) {
			return;
		}
		foreach (SlotView slot in slots) {
			RefreshSlot(slot);
		}
		ShowInfo(selectedId);
		RefreshStats();
	}

	// Tabs / grid

	static void BuildTabs () {
		// A definition shows only if it isn't hidden, has a state entry in this run and isn't
		// hidden for the run.
		List<NetworkUpgrade> visible = NetworkUpgrade.GetDefinitionsInOrder().FindAll(d => !d.hidden && PlayerStore.Instance.networkUpgrade.ContainsKey(d.id) && !NetworkUpgrade.IsHiddenForRun(d.id));
		tabs = NetworkUpgradeLayout.Build(visible);

		ClearChildren(frame.tabBar);
		tabViews.Clear();

		float x = 0f;
		for (int i = 0; i < tabs.Count; i++) {
			int index = i;
			RectTransform rect = NewRect(frame.tabBar, "tab_" + i, x, 0f, 256f, 42f);
			Image bg = rect.gameObject.AddComponent<Image>();
			ApplySprite(bg, frame.tabNormal, Color.white);
			bg.raycastTarget = true;

			Button button = rect.gameObject.AddComponent<Button>();
			button.targetGraphic = bg;
			// Sprite swap instead of a highlight color
			button.transition = Selectable.Transition.SpriteSwap;
			SpriteState ss = button.spriteState;
			ss.highlightedSprite = frame.tabHover;
			ss.pressedSprite = frame.tabActive;
			ss.selectedSprite = frame.tabNormal;
			ss.disabledSprite = frame.tabActive;
			button.spriteState = ss;
			button.onClick.AddListener(() => SelectTab(index));

			TextMeshProUGUI label = NewText(rect, "label", 0f, 0f, 256f, 42f, FontRole.Lubrifont, 22f, WildNetworkStyle.TAB_TEXT, TextAlignmentOptions.Center, false);
			// Tab labels read in capitals
			label.fontStyle = FontStyles.UpperCase;
			label.text = NetworkUpgrade.GetTabLabel(tabs[i].tab);
			WildNetworkUI.AutoSize(label, 12f);

			// Hovering an inactive tab brightens its label
			WildNetworkSlot hover = rect.gameObject.AddComponent<WildNetworkSlot>();
			// This id is the tab index as a string, not an upgrade id. Only onHover is set, so
			// clicks go through the Button.
			hover.id = i.ToString();
			hover.onHover = (id, entering) => {
				if (index != currentTab && label != null) {
					label.color = entering ? WildNetworkStyle.TAB_TEXT_HOVER : WildNetworkStyle.TAB_TEXT;
				}
			};

			tabViews.Add(new TabView { button = button, label = label });
			// Tabs are 256 wide on a 268 stride, leaving a 12 gap between them.
			x += 268f;
		}
	}

	static void SelectTab (int index) {
		if (tabs == null || tabs.Count == 0) {
			return;
		}
		// The index is clamped into range. With no tabs the method returns first and the grid
		// keeps its previous contents.
		currentTab = Mathf.Clamp(index, 0, tabs.Count - 1);

		for (int i = 0; i < tabViews.Count; i++) {
			bool active = i == currentTab;
			// The active tab is made non-interactable, so its disabledSprite (tabActive) is what
			// marks it as current.
			tabViews[i].button.interactable = !active;
			// Text keeps its shade
			tabViews[i].label.color = WildNetworkStyle.TAB_TEXT;
		}

		BuildGrid(tabs[currentTab]);
	}

	// Stack one tab's cards in vertical bands. Recommended cards take the full pane width and a full row. Preview cards sit up to three wide, a band as tall as its tallest card.
	static void BuildGrid (NetworkUpgradeLayout.Tab tab) {
		ClearChildren(frame.gridContent);
		slots.Clear();
		hoveredId = null;

		float y = 0f;
		int i = 0;
		// Cards [R, P, P, P, P, R] lay out as a full R row, a band of three P, a band of one P,
		// then an R row. A band stops early at a recommended card.
		while (i < tab.cards.Count) {
			if (tab.cards[i].recommended) {
				float height = BuildCard(tab.cards[i], 0f, y);
				y += height + 16f;
				i++;
			} else {
				float bandHeight = 0f;
				int count = 0;
				for (; count < 3 && i + count < tab.cards.Count && !tab.cards[i + count].recommended; count++) {
					NetworkUpgradeLayout.Card card = tab.cards[i + count];
					// The 378 stride on 362-wide cards leaves a 16 gap. Three cards span 3*362 +
					// 2*16 = 1118, the recommended card width.
					float x = count * 378f;
					float height = BuildCard(card, x, y);
					bandHeight = Mathf.Max(bandHeight, height);
				}
				y += bandHeight + 16f;
				i += count;
			}
		}

		// This drops the trailing 16 gap. A tab with no cards gives a height of 0.
		float contentHeight = Mathf.Max(0f, y - 16f);
		frame.gridContent.sizeDelta = new Vector2(frame.gridContent.sizeDelta.x, contentHeight);
		if (frame.scroll != null) {
			// A value of 1 scrolls the pane back to the top for the new tab.
			frame.scroll.verticalNormalizedPosition = 1f;
		}
	}

	// One card: frame image, header and title, plus one slot per filled cell of card.rows x card.columns
	// (grid shape comes straight from the layout); the remaining cells get empty slots.
	static float BuildCard (NetworkUpgradeLayout.Card card, float x, float y) {
		float height = WildNetworkStyle.CardHeight(card.rows);
		float width = card.recommended ? 1118f : 362f;

		// The recommended card tints its frame and header plate
		Color plate = card.recommended ? WildNetworkStyle.RECOMMENDED_PLATE : Color.white;
		RectTransform rect = NewRect(frame.gridContent, card.recommended ? "card_recommended" : "card_" + card.subtitle, x, y, width, height);
		NewImage(rect, "frame", 0f, 0f, width, height, frame.cardPlate, plate);

		// Card header on its own plate
		NewImage(rect, "header", 0f, 0f, width, 42f, frame.cardHeaderPlate, plate);

		TextMeshProUGUI title = NewText(rect, "title", 0f, 0f, width, 42f, FontRole.Lubrifont, 24f, card.recommended ? WildNetworkStyle.RECOMMENDED_TITLE : WildNetworkStyle.CARD_TITLE, TextAlignmentOptions.Center, false);
		title.fontStyle = FontStyles.UpperCase;
		title.text = CardTitle(card);
		WildNetworkUI.AutoSize(title, 12f);

		// A cell counts as filled only when a slot is built for it
		bool[,] filledCell = new bool[card.rows, card.columns];
		foreach (NetworkUpgradeLayout.Cell cell in card.cells) {
			// Slots are 84 wide on a 108 stride, leaving a 24 gap. For example, column 2 starts at
			// 31 + 216 = 247, and three columns end at 331, leaving 31 on the right of a 362 card.
			float cellX = 31f + cell.column * 108f;
			float cellY = 74f + cell.row * 116f;
			filledCell[cell.row, cell.column] = true;

			// Link to the next cell on the right, across the 24u gap between slots
			if (cell.connectorToNext) {
				// The connector is 4 tall at +40, which centres it on the 84-high slot (42 - 2).
				NewImage(rect, "connector", cellX + 84f, cellY + 40f, 24f, 4f, frame.connector, Color.white);
			}

			BuildSlot(rect, cell.id, cellX, cellY);
		}

		// Empty cells in the slot-shaped rect, so a card with a missing cell still reads as a card
		for (int row = 0; row < card.rows; row++) {
			for (int column = 0; column < card.columns; column++) {
				if (!filledCell[row, column]) {
					float cellX = 31f + column * 108f;
					float cellY = 74f + row * 116f;
					BuildEmptySlot(rect, cellX, cellY);
				}
			}
		}
		return height;
	}

	// Recommended: the fixed recommended label. Otherwise: the card's subtitle, using the subtitle provider of the first cell that has one.
	static string CardTitle (NetworkUpgradeLayout.Card card) {
		if (card.recommended) {
			return LocHelper.GetLocalizedUI("option_graphic_recommended");
		}
		Func<string> provider = null;
		foreach (NetworkUpgradeLayout.Cell cell in card.cells) {
			// The first cell whose definition has a subtitleProvider wins. With none, a null
			// provider is passed.
			NetworkUpgrade definition = NetworkUpgrade.GetDefinition(cell.id);
			if (definition != null && definition.subtitleProvider != null) {
				provider = definition.subtitleProvider;
				break;
			}
		}
		return NetworkUpgrade.GetLocalizedSubtitle(card.subtitle, provider);
	}

	// An empty instance of the slot frame, for cells the layout leaves unfilled.
	// No alpha of its own: the slot's CanvasGroup carries it.
	static void BuildEmptySlot (RectTransform parent, float x, float y) {
		RectTransform root = NewRect(parent, "slot_empty", x, y, 84f, 84f);
		NewImage(root, "frame", 0f, 0f, 84f, 84f, frame.slotFrame, Color.white);

		float insetSize = 76f;
		NewImage(root, "inset", 4f, 4f, insetSize, insetSize, frame.slotInset, Color.white);

		// Decorative: empty cells aren't clickable. The CanvasGroup's alpha then dims the whole frame;
		// non-interactable also stops the children from eating raycasts
		CanvasGroup group = root.gameObject.AddComponent<CanvasGroup>();
		// Only the alpha channel of SLOT_EMPTY_ALPHA is used.
		group.alpha = WildNetworkStyle.SLOT_EMPTY_ALPHA.a;
		group.blocksRaycasts = false;
		group.interactable = false;
	}

	static void BuildSlot (RectTransform parent, string id, float x, float y) {
		float size = 84f;
		RectTransform root = NewRect(parent, "slot_" + id, x, y, size, size);

		// The frame is the hit area (icon, inset and border are decoration): raycastTarget on the
		// frame only, so the cursor registers hover anywhere on the cell
		Image frameImage = NewImage(root, "frame", 0f, 0f, size, size, frame.slotFrame, Color.white);
		frameImage.raycastTarget = true;

		// Upgrade icon on its own backplate tile
		float margin = 6f;
		float tileSize = 72f;
		NewImage(root, "icon_bg", margin, margin, tileSize, tileSize, null, WildNetworkStyle.SLOT_ICON_BG);

		Image icon = NewImage(root, "icon", margin, margin, tileSize, tileSize, ResolveIcon(id), Color.white);
		icon.preserveAspect = true;

		// Inner border inset from the cell
		float insetSize = size - 8f;
		NewImage(root, "inset", 4f, 4f, insetSize, insetSize, frame.slotInset, Color.white);

		// The slot's own border, red only when selected or hovered (RefreshSlotBorder)
		Image border = NewImage(root, "border", 0f, 0f, size, size, frame.slotBorderNormal, Color.white);

		// Padlock overlay
		float padSize = 32f;
		Image padlock = NewImage(root, "padlock", (size - padSize) * 0.5f, (size - padSize) * 0.5f, padSize, padSize, frame.padlock, Color.white);
		padlock.preserveAspect = true;
		padlock.gameObject.SetActive(false);

		// Price pill, swapped to the unavailable art when it can't be bought
		RectTransform tag = NewRect(root, "price", (size - 56f) * 0.5f, 72f, 56f, 22f);
		Image tagImage = tag.gameObject.AddComponent<Image>();
		ApplySprite(tagImage, frame.priceTagNormal, Color.white);
		tagImage.raycastTarget = false;

		TextMeshProUGUI tagText = NewText(tag, "cost", 0f, 0f, 56f, 22f, FontRole.Noto_Sans, 20f, WildNetworkStyle.PRICE_TAG_NORMAL_TEXT, TextAlignmentOptions.Center, false);
		WildNetworkUI.StretchToParent(tagText.rectTransform);

		WildNetworkSlot hover = root.gameObject.AddComponent<WildNetworkSlot>();
		hover.id = id;
		hover.onClick = OnSlotClicked;
		hover.onHover = OnSlotHover;

		SlotView view = new SlotView { id = id, icon = icon, border = border, padlock = padlock, tag = tag, tagImage = tagImage, tagText = tagText };
		slots.Add(view);
		RefreshSlot(view);
	}

	// Custom icon key first, then the frame's icon named after the id, then the BUY_REFERAL icon
	static Sprite ResolveIcon (string id) {
		NetworkUpgrade definition = NetworkUpgrade.GetDefinition(id);
		Sprite sprite = null;
		if (definition != null && !string.IsNullOrEmpty(definition.iconKey)) {
			sprite = CustomUIManager.Instance.GetSprite(definition.iconKey);
			if (sprite == null) {
				sprite = frame.FindIcon(definition.iconKey);
			}
		}
		if (sprite == null) {
			sprite = frame.FindIcon(id);
		}
		if (sprite == null) {
			sprite = frame.FindIcon("BUY_REFERAL");
		}
		return sprite;
	}

	// Padlock / price tag state for one slot. Border (hover) state is kept by OnSlotHover/OnSlotClicked
	static void RefreshSlot (SlotView view) {
		if (view == null || view.icon == null) {
			return;
		}
		NetworkUpgrade ns;
		// A slot with no state entry keeps the look it was built with.
		if (!PlayerStore.Instance.networkUpgrade.TryGetValue(view.id, out ns)) {
			return;
		}

		bool unlocked = ns.IsUnlocked();
		bool hasPrerequisite = ns.IsHavePrerequisite();
		bool missingProduct = false;
		int cost = ns.GetCost();
		// Cash and favor together count toward affordability.
		bool enoughMoney = cost <= PlayerStore.Instance.playerCash + PlayerStore.Instance.wildFavor;
		bool available = ns.IsReady() && hasPrerequisite && !missingProduct && enoughMoney;

		// Icon tint dims to reflect purchase state
		float iconAlpha = unlocked ? 0.7f : (hasPrerequisite && !missingProduct) ? 1f : 0.5f;
		view.icon.color = new Color(1f, 1f, 1f, iconAlpha);

		view.padlock.gameObject.SetActive(missingProduct);

		// Price tag shows on unbought slots, in the unavailable style when the slot can't be bought now
		view.tag.gameObject.SetActive(!unlocked);
		if (!unlocked) {
			view.tagImage.sprite = available ? frame.priceTagNormal : frame.priceTagUnavailable;
			view.tagText.color = available ? WildNetworkStyle.PRICE_TAG_NORMAL_TEXT : WildNetworkStyle.PRICE_TAG_UNAVAILABLE_TEXT;
			view.tagText.text = cost.ToString();

			// Size the pill to its text, never narrower than the default
			float width = Mathf.Max(56f, view.tagText.preferredWidth + 12f);
			view.tag.sizeDelta = new Vector2(width, 22f);
			// y is negative because SetRect measures down from the top-left.
			view.tag.anchoredPosition = new Vector2((84f - width) * 0.5f, -72f);
		}

		RefreshSlotBorder(view, unlocked);
	}

	// Selected or hovered slots show the hover border
	static void RefreshSlotBorder (SlotView view, bool unlocked) {
		bool marked = view.id == selectedId || view.id == hoveredId;
		// The hover border takes precedence over the purchased border.
		view.border.sprite = marked ? frame.slotBorderHover : unlocked ? frame.slotBorderPurchased : frame.slotBorderNormal;
	}

	// Enter paints the border; leaving clears it (unless something took it over since)
	static void OnSlotHover (string id, bool entering) {
		if (entering) {
			hoveredId = id;
		} else if (hoveredId == id) {
			hoveredId = null;
		}
		RefreshBordersOf(id);
	}

	static void RefreshBordersOf (string id) {
		NetworkUpgrade ns;
		// A null id (no previous selection) or an unknown id does nothing.
		if (id == null || !PlayerStore.Instance.networkUpgrade.TryGetValue(id, out ns)) {
			return;
		}
		bool unlocked = ns.IsUnlocked();
		// All views with this id are refreshed, since more than one slot may share an id.
		foreach (SlotView view in slots) {
			if (view.id == id && view.border != null) {
				RefreshSlotBorder(view, unlocked);
			}
		}
	}

	// Slot selection, with the lamp click sound
	static void OnSlotClicked (string id) {
		if (EmporiumAudioPlayer.Instance != null) {
			EmporiumAudioPlayer.Instance.audioLampClick.Play();
		}

		string previous = selectedId;
		selectedId = id;
		// The previously selected slot is refreshed so it loses its red border.
		RefreshBordersOf(previous);
		RefreshBordersOf(id);
		ShowInfo(id);
	}

	// Info panel

	static void ShowInfo (string id) {
		NetworkUpgrade ns = null;
		if (id != null) {
			PlayerStore.Instance.networkUpgrade.TryGetValue(id, out ns);
		}

		// A null id or one with no state entry blanks the panel and hides the use button.
		if (ns == null) {
			frame.infoTitle.text = "";
			frame.infoSubtitle.text = "";
			frame.infoDescription.text = "";
			SetInfoLine(frame.infoCooldown, "", WildNetworkStyle.INFO_COOLDOWN);
			SetInfoLine(frame.infoMessage, "", WildNetworkStyle.INFO_WARNING);
			frame.useButton.gameObject.SetActive(false);
			return;
		}

		frame.infoTitle.text = ns.GetLocalizedTitle();
		frame.infoSubtitle.text = ns.GetLocalizedSubtitle();
		frame.infoDescription.text = ns.GetLocalizedDescription();

		// The cooldown line shows only when both the duration and the remaining time are nonzero.
		bool showCooldown = ns.cooldownDuration != 0 && ns.cooldownCurrent != 0;
		SetInfoLine(frame.infoCooldown, showCooldown ? LocHelper.GetLocalizedUI("network_ui_cooldown", ns.cooldownCurrent) : "", WildNetworkStyle.INFO_COOLDOWN);

		bool unlocked = ns.IsUnlocked();
		bool hasPrerequisite = ns.IsHavePrerequisite();
		int cost = ns.GetCost();

		string message = "";
		Color messageColor = WildNetworkStyle.INFO_WARNING;
		bool showUseButton = true;
		if (ns.isRepeatable && unlocked) {
			// Re-buyable upgrades: description stays, the buy button goes, and the
			// "Already Owned" line takes both its place and its color
			message = ns.GetLocalizedAlreadyBought();
			messageColor = WildNetworkStyle.INFO_COOLDOWN;
			showUseButton = false;
		} else if (!unlocked && !hasPrerequisite) {
			message = LocHelper.GetLocalizedUI("network_ui_prerequisite", ns.GetMissingPrerequisite());
			showUseButton = false;
		}

		SetInfoLine(frame.infoMessage, message, messageColor);
		frame.useButton.gameObject.SetActive(showUseButton);

		if (!showUseButton) {
			return;
		}

		bool enoughMoney = cost <= PlayerStore.Instance.playerCash + PlayerStore.Instance.wildFavor;
		// A prerequisite isn't checked here: an unowned upgrade without one already returned
		// above. An owned non-repeatable upgrade keeps the button visible but not interactable.
		bool available = ns.IsReady() && !unlocked && enoughMoney;

		// The button is only interactable when the upgrade is ready, not owned and affordable
		frame.useButton.interactable = available;
		frame.useLabel.text = LocHelper.GetLocalizedUI("inte_wild_unlock");
		frame.usePrice.text = LocHelper.GetLocalizedUI("network_ui_cost", cost);
		frame.useInnerBorder.color = available ? WildNetworkStyle.BUTTON_INNER : WildNetworkStyle.BUTTON_INNER_UNAVAILABLE;
		frame.useLabel.color = available ? WildNetworkStyle.BUTTON_TEXT : WildNetworkStyle.WithAlpha(WildNetworkStyle.BUTTON_TEXT, 0.3f);
		frame.usePrice.color = available ? WildNetworkStyle.BUTTON_TEXT : WildNetworkStyle.BUTTON_TEXT_UNAVAILABLE;
	}

	// One info line that hides itself when empty
	static void SetInfoLine (TextMeshProUGUI text, string value, Color color) {
		if (text == null) {
			return;
		}
		text.text = value;
		text.color = color;
		text.gameObject.SetActive(!string.IsNullOrEmpty(value));
	}

	static void RefreshStats () {
		// An empty argument fills the placeholder, then StatLabel trims the trailing colon. For
		// example, "Wild Favor :" becomes "Wild Favor".
		frame.fundsLabel.text = StatLabel(LocHelper.GetLocalizedUI("network_ui_available_credit", ""));
		frame.fundsValue.text = PlayerStore.Instance.playerCash.ToString();
		// This appends a TMP link with an info sprite after the favor label.
		frame.favorLabel.text = StatLabel(LocHelper.GetLocalizedUI("network_ui_wild_favor", "")) + " <link=\"ui_wild_favor\"><sprite name=\"info\" tint=1></link>";
		frame.favorValue.text = PlayerStore.Instance.wildFavor.ToString();
	}

	// Drops the formatted label's trailing colon
	static string StatLabel (string formatted) {
		// A null input gives an empty string.
		return (formatted ?? "").TrimEnd(statLabelTrim);
	}

	// Shrink the text to fit, from its current size down to minSize
	public static void AutoSize (TextMeshProUGUI text, float minSize) {
		if (text == null) {
			return;
		}
		// The current fontSize becomes the upper bound, so set the size before calling this.
		text.fontSizeMax = text.fontSize;
		text.fontSizeMin = minSize;
		text.enableAutoSizing = true;
	}

	// Use the selected upgrade (deducts cost, sets unlock state, plays the purchase sound)
	static void OnUseClicked () {
		NetworkUpgrade ns;
		// The ready, owned and affordability checks run again here instead of relying on the
		// button's interactable state, so a stale info panel cannot spend funds.
		if (selectedId == null || !PlayerStore.Instance.networkUpgrade.TryGetValue(selectedId, out ns)) {
			return;
		}
		if (!ns.IsReady() || ns.IsUnlocked()) {
			return;
		}

		int cost = ns.GetCost();
		// Cash and favor are pooled here, the same way RefreshSlot and ShowInfo decide
		// affordability.
		if (cost > PlayerStore.Instance.playerCash + PlayerStore.Instance.wildFavor) {
			return;
		}

		// Favor pays first, cash covers the rest
		int cashSpent = 0;
		if (PlayerStore.Instance.wildFavor >= cost) {
			PlayerStore.Instance.wildFavor -= cost;
		} else {
			int shortfall = cost - PlayerStore.Instance.wildFavor;
			PlayerStore.Instance.wildFavor = 0;
			PlayerStore.Instance.playerCash -= shortfall;
			cashSpent = shortfall;
		}
		RunStats.OnWildUpgradeBought(cashSpent);
		ns.Unlock();

		EmporiumAnalytics.TrackWildUpgradePurchased(selectedId);

		if (EmporiumAudioPlayer.Instance != null) {
			EmporiumAudioPlayer.Instance.PlayRegister();
		}
		RefreshAll();
	}

	// Shared UI helpers

	// Destroy every child of the container
	static void ClearChildren (RectTransform container) {
		if (container == null) {
			return;
		}
		// Destroy is deferred to the end of the frame, so childCount does not drop during this
		// loop. Counting down keeps each index valid either way.
		for (int i = container.childCount - 1; i >= 0; i--) {
			UnityEngine.Object.Destroy(container.GetChild(i).gameObject);
		}
	}

	// A RectTransform child placed with top-left anchoring (used everywhere below)
	static RectTransform NewRect (Transform parent, string name, float x, float y, float width, float height) {
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		RectTransform rect = go.transform as RectTransform;
		SetRect(rect, x, y, width, height);
		return rect;
	}

	// Top-left anchored rect: position is measured down from the parent's top-left corner
	public static void SetRect (RectTransform rect, float x, float y, float width, float height) {
		rect.anchorMin = new Vector2(0f, 1f);
		rect.anchorMax = new Vector2(0f, 1f);
		rect.pivot = new Vector2(0f, 1f);
		// y grows downward from the parent's top edge, hence the negation.
		rect.anchoredPosition = new Vector2(x, -y);
		rect.sizeDelta = new Vector2(width, height);
	}

	// Fit a rect to whatever it is parented to
	static void StretchToParent (RectTransform rect) {
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.pivot = new Vector2(0.5f, 0.5f);
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;
	}

	// A bare Image child: raycasts off by default (the frame image flips it on for hit areas)
	static Image NewImage (Transform parent, string name, float x, float y, float width, float height, Sprite sprite, Color color) {
		Image image = NewRect(parent, name, x, y, width, height).gameObject.AddComponent<Image>();
		ApplySprite(image, sprite, color);
		image.raycastTarget = false;
		return image;
	}

	// Applies a sprite: "Sliced" when the sprite has borders, "Simple" otherwise
	public static void ApplySprite (Image image, Sprite sprite, Color color) {
		image.sprite = sprite;
		image.color = color;
		// Sprites with borders are sliced so their corners keep their size when stretched.
		image.type = sprite != null && sprite.border != Vector4.zero ? Image.Type.Sliced : Image.Type.Simple;
		image.pixelsPerUnitMultiplier = 1f;
	}

	// A placed text label in the frame's fonts; TMPLocalizer handles the font for the current language
	static TextMeshProUGUI NewText (Transform parent, string name, float x, float y, float width, float height, FontRole role, float size, Color color, TextAlignmentOptions alignment, bool wrap) {
		GameObject go = new GameObject(name, typeof(RectTransform));
		// Inactive until fully configured, so SetActive(true) at the end enables the text
		// with its font and settings already in place
		go.SetActive(false);
		go.transform.SetParent(parent, false);
		SetRect(go.transform as RectTransform, x, y, width, height);

		TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
		text.font = role == FontRole.Lubrifont ? frame.fontLubrifont : frame.fontNotoMedium;
		text.fontSize = size;
		text.color = color;
		text.alignment = alignment;
		text.enableWordWrapping = wrap;
		text.enableAutoSizing = false;
		text.overflowMode = TextOverflowModes.Overflow;
		text.raycastTarget = false;

		// TMPLocalizer swaps the font for the current language only
		go.AddComponent<UnityEngine.Localization.Components.LocalizeStringEvent>();
		TMPLocalizer localizer = go.AddComponent<TMPLocalizer>();
		localizer.ChangeFontOnly = true;
		localizer.fontRole = role;
		go.SetActive(true);

		return text;
	}
}
