/*
 * Builds the raid screen from pixel windows and switches it between loot, dialogue and combat
 * layouts. The constructor creates every window and button, then calls Reset, which hides
 * everything, detaches the parties and disables the item handlers. StartLoot, StartDialogue and
 * StartCombat each call Reset first, attach the given parties, show their own set of windows, set
 * isActive and call Validate. Validate places the windows against the canvas size and adjusts the
 * canvas scale factor. Dialogue text is revealed gradually by a coroutine, and the selected
 * character's inventory is borrowed into the bottom inventory window, with an arrow marking that
 * character.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

// position is
// topbar / top right / side bar
// inventory / abilities /   dialoge   / dialogue response
// portraits / ------------/ dialgoue / responses

public class RaidScene
{
	public PixelWindow topBarWindow;

	public PixelWindow groundLootWindow;

	public PixelWindow shipWindow;
	public ButtonElement shipButton;
	public ButtonElement undockButton;
	public ButtonElement loadButton;

	public PixelWindow playerPartyWindow;

	public PixelWindow selectionInventoryWindow;
	public StealPixelElement stealInventorySelectElement;

	public PixelWindow selectionAbilityWindow;
	public StealPixelElement stealAbilitySelectElement;
	/// <summary>
	/// Character whose inventory is currently borrowed into the selection windows, or null when
	/// none is; RestoreCharacterInventory only acts on this character.
	/// </summary>
	public GameCharacterItem currentCharacter;

	public PixelWindow npcPartyWindow;

	public PixelWindow dialogueWindow;
	public ScrollableRichTextElement dialogueElement;
	public Dialogue currentDialogue;
	/// <summary>
	/// Number of dialogue characters revealed so far; any negative value, set to -1 here, means the
	/// text is complete, and the coroutine only advances it while it is zero or more.
	/// </summary>
	private float currentDialogueAnimationLength = 0f;
	/// <summary>
	/// Set once the reveal coroutine is started, so repeated UpdateDialogue calls never start a
	/// second one.
	/// </summary>
	private bool isDialogueAnimationCoroutineStarted = false;

	public PixelWindow portraitWindow;
	public SpritePixelElement portraitElement;

	public PixelWindow responseWindow;
	public GameGridScrollableInventory responseInventory;
	public GameGridScrollableInventory responseInventoryBackup;

	/// <summary>
	/// Arrow sprite created once under the overlay root and moved onto currentCharacter by
	/// UpdateArrow.
	/// </summary>
	readonly TreeNodeRender selectArrow;

	public PixelWindow rightBarWindow;
	public PixelWindow rightBarWindowFill;
	ButtonElement buttonSearch;
	ButtonElement buttonJournal;
	ButtonElement buttonLog;
	ButtonElement buttonNext;
	ButtonElement buttonFast;
	ButtonElement buttonUntil;

	// size change detection
	int canvasWidth = -1;
	/// <summary>
	/// Starting at -1 means the first Validate always sees a changed size, even if force is false.
	/// </summary>
	int canvasHeight = -1;
	/// <summary>
	/// False from Reset until a Start method finishes; Validate returns immediately while it is
	/// false.
	/// </summary>
	bool isActive = false;

	/// <summary>
	/// Widths are in font character columns and heights in text lines; the constructor multiplies
	/// them by the font's pixel size.
	/// </summary>
	private static int LOG_WIDTH = 27;
	private static int TIME_WIDTH = 27;

	private static int BAR_HEIGHT = 3;

	public static int defaultButtonWidth = 100;
	public static int defaultShipButtonWidth = 200;
	public static int defaultButtonHeight = 30;
	RichTextElement logElement { get; }
	RichTextElement newsElement { get; }
	RichTextElement timeElement { get; }

	/// <summary>
	/// UpdateDialogue sets this to true, and the coroutine clears it after its next tick, so it
	/// stays true for at most one frame interval after a new dialogue.
	/// </summary>
	public bool dialogueNew = false;

	/// <summary>
	/// Every window must exist before the final Reset call, because Reset hides and detaches them
	/// unconditionally.
	/// </summary>
	public RaidScene()
	{
		// top bar
		{
			topBarWindow = new PixelWindow(false, null, WindowStyle.Classic);
			GridPixelElement topBarGrid = new GridPixelElement(3, 1);
			{
				logElement = new RichTextElement(false, UISettings.current.fontWidth * LOG_WIDTH, UISettings.current.fontHeight * BAR_HEIGHT);
				// The news element takes whatever width remains between the log and time elements;
				// Validate sets that width with SetFixedSize.
				newsElement = new RichTextElement(false, -1, UISettings.current.fontHeight * BAR_HEIGHT);
				timeElement = new RichTextElement(false, UISettings.current.fontWidth * TIME_WIDTH, UISettings.current.fontHeight * BAR_HEIGHT);

				topBarGrid.Attach(logElement);
				topBarGrid.Attach(newsElement);
				topBarGrid.Attach(timeElement);
			}
			topBarWindow.Attach(topBarGrid);
		}

		// right bar
		{
			// One column of five rows: four full-width buttons, with the horizontal grid holding
			// the two small wait buttons as the fifth row.
			GridPixelElement rightBarGrid = new GridPixelElement(1, 5, isHorCentered: true);
			GridPixelElement rightBarHorisontalGrid = new GridPixelElement(2, 1, isHorCentered: true);
			rightBarWindow = new PixelWindow(false, null, WindowStyle.Classic);
			rightBarWindowFill = new PixelWindow(false, null, WindowStyle.Classic);
			rightBarWindowFill.Attach(new EmptyPixelElement());
			{
				buttonSearch = new ButtonElement("Search", RaidScene.defaultButtonWidth, RaidScene.defaultButtonHeight, color: ButtonElement.Color.None).SetDescription("Search current location for 20 minutes").SetColor(ButtonElement.Color.None);
				buttonJournal = new ButtonElement("Journal", RaidScene.defaultButtonWidth, RaidScene.defaultButtonHeight, color: ButtonElement.Color.None).SetColor(ButtonElement.Color.Purple);
				buttonLog = new ButtonElement("Log", RaidScene.defaultButtonWidth, RaidScene.defaultButtonHeight, color: ButtonElement.Color.None).SetColor(ButtonElement.Color.Purple);
				buttonNext = new ButtonElement("Wait", RaidScene.defaultButtonWidth, RaidScene.defaultButtonHeight, color: ButtonElement.Color.None).SetDescription("Wait for 20 minutes").SetColor(ButtonElement.Color.Blue);

				// The two small buttons plus one padding share one default button width, for
				// example 70 and 100 - 70 - xPadding.
				int halfwidth = (int)(RaidScene.defaultButtonWidth * 0.7);
				int restwidthForRest = RaidScene.defaultButtonWidth - halfwidth - rightBarWindow.xPadding;
				buttonFast = new ButtonElement(">>", halfwidth, RaidScene.defaultButtonHeight, color: ButtonElement.Color.None).SetDescription("Wait for 2 hours").SetColor(ButtonElement.Color.Blue);
				buttonUntil = new ButtonElement("@", restwidthForRest, RaidScene.defaultButtonHeight, color: ButtonElement.Color.None).SetDescription("Smart wait").SetColor(ButtonElement.Color.Blue);
				buttonLog.SetCallback(() =>
				{
					OverlayHandler.current.logWindow?.Show();
					OverlayHandler.current.logWindow?.ToFront(false);
					OverlayHandler.current.logWindow?.Center();
				});
				// Search and Wait both advance a single turn; the advance runs inside the fade
				// callback and is skipped entirely during combat.
				buttonSearch.SetCallback(() =>
				{
					if (!GameMaster.current.InCombat())
					{
						OverlayHandler.current.FadeBlock(0.2f, 0.6f, () =>
						{
							GameMaster.current.turnManager.NextTurn();
						});
					}
				});
				buttonNext.SetCallback(() =>
				{
					if (!GameMaster.current.InCombat())
					{
						OverlayHandler.current.FadeBlock(0.2f, 0.6f, () =>
						{
							GameMaster.current.turnManager.NextTurn();
						});
					}
				});
				// Advances ten turns at once behind the same fade, also only outside combat.
				buttonFast.SetCallback(() =>
				{
					if (!GameMaster.current.InCombat())
					{
						OverlayHandler.current.FadeBlock(0.2f, 0.6f, () =>
						{
							GameMaster.current.turnManager.NextNTurns(10);
						});
					}
				});
				rightBarGrid.Attach(buttonSearch);
				rightBarGrid.Attach(buttonJournal);
				rightBarGrid.Attach(buttonLog);
				rightBarGrid.Attach(buttonNext);
				rightBarHorisontalGrid.Attach(buttonFast);
				rightBarHorisontalGrid.Attach(buttonUntil);
				rightBarGrid.Attach(rightBarHorisontalGrid);
			}
			rightBarWindow.Attach(rightBarGrid);
			rightBarWindow.handler.SetParentWindowRoot();
			rightBarWindow.Validate();
			rightBarGrid.Validate();
			rightBarHorisontalGrid.Validate();
		}

		// ground loot
		{
			groundLootWindow = new PixelWindow(false, "Ground", WindowStyle.Classic);
		}

		// ship
		{
			shipWindow = new PixelWindow(false, "Ship", WindowStyle.Classic);
			// Despite its name, this grid is the ship window's single column of three buttons.
			GridPixelElement topBarGrid = new GridPixelElement(1, 3);
			{
				undockButton = new ButtonElement("Undock", RaidScene.defaultShipButtonWidth, RaidScene.defaultButtonHeight, color: ButtonElement.Color.Red);
				loadButton = new ButtonElement("Load Party", RaidScene.defaultShipButtonWidth, RaidScene.defaultButtonHeight, color: ButtonElement.Color.None);
				shipButton = new ButtonElement("Access Ship", RaidScene.defaultShipButtonWidth, RaidScene.defaultButtonHeight, color: ButtonElement.Color.None);

				topBarGrid.Attach(undockButton);
				topBarGrid.Attach(loadButton);
				topBarGrid.Attach(shipButton);

			}
			shipWindow.Attach(topBarGrid);

			shipButton.SetCallback(() =>
			{
				ItemMouseDoubleClickHandler.current.OpenContentAction(GameMaster.current.shipManager.ship, Input.mousePosition);
			});

			// Moves every character of the current player party into the ship; the leftover count
			// from TryAcceptAll is ignored.
			loadButton.SetCallback(() =>
			{
				foreach (GameCharacterItem gci in GameMaster.current.raidManager.playerParty.GetCharacterItems())
				{
					GameMaster.current.shipManager.ship.TryAcceptAll(gci);
				}
			});

			// Undocks inside the fade callback and plays the undock sound through the fade's
			// middle-end action.
			System.Action recallAction = () =>
			{
				OverlayHandler.current.FadeBlock(0.2f, 0.6f, () =>
				{
					GameMaster.current.shipManager.Undock();
				}, fadeMiddleEndAction: () =>
				{
					AudioManager.Instance.Play("SHIP_UNDOCK");
				});
			};

			// The three overlay checks are chained, each receiving the next as its continuation,
			// with recallAction at the end of the chain.
			undockButton.SetCallback(() =>
			{
				OverlayHelper.CheckUndockValidParty(() =>
				{
					OverlayHelper.ConfirmUndock(() =>
					{
						OverlayHelper.WarnUndockMissingCharacters(recallAction);
					});
				});
			});
		}

		// char inventory
		{
			playerPartyWindow = new PixelWindow(false, null, WindowStyle.Classic);
			playerPartyWindow.SetTransparency(1f);
		}

		// inventory & abilities
		{
			selectionInventoryWindow = new PixelWindow(false, "Inventory (None)", WindowStyle.Classic);
			// Holds an item borrowed from elsewhere; StealCharacterInventory puts the selected
			// character into it and UnStealItem returns it.
			stealInventorySelectElement = new StealPixelElement();
			selectionInventoryWindow.Attach(stealInventorySelectElement);

			selectionAbilityWindow = new PixelWindow(false, "Abilities", WindowStyle.Classic);
			stealAbilitySelectElement = new StealPixelElement();
			selectionAbilityWindow.Attach(stealAbilitySelectElement);
		}

		// npc inventory
		{
			npcPartyWindow = new PixelWindow(false, null, WindowStyle.Classic);
			npcPartyWindow.SetTransparency(1f);
		}

		// dialogue
		{
			dialogueWindow = new PixelWindow(false, "Dialogue", WindowStyle.Classic);
			dialogueElement = new ScrollableRichTextElement(false, true);
			dialogueWindow.Attach(dialogueElement);
		}

		// portrait
		{
			portraitWindow = new PixelWindow(false, "Name", WindowStyle.Classic);
			portraitElement = new SpritePixelElement("Portraits/Unknown", "Idle");
			portraitWindow.Attach(portraitElement);
			portraitElement.Validate();
			portraitWindow.Validate();
		}

		// dialogue response
		{
			responseWindow = new PixelWindow(false, "Choices", WindowStyle.Classic);
			responseInventory = new GameGridScrollableInventory(8, 12);
			responseInventoryBackup = new GameGridScrollableInventory(8, 12);
			responseWindow.Attach(responseInventory);
			// The shown dialogue is captured before the choice action runs, so its endAction still
			// fires even if the action replaces currentDialogue. The follow-up dialogue is looked
			// up after the action. If it is null or a dummy choice dialogue, the current room is
			// entered again instead of showing a new dialogue.
			responseInventory.onActivateSlotItemFunc = (item, _, _) =>
			{
				Dialogue shownDialogue = currentDialogue;
				currentDialogue?.FindChoiceAction(item)?.Invoke();
				Dialogue dialog = currentDialogue?.FindChoiceDialogue(item);
				shownDialogue?.endAction?.Invoke();
				if (dialog != null && !dialog.isDummyChoiceDialogue)
				{
					GameMaster.current.raidScene.UpdateDialogue(dialog);
					dialog.startAction?.Invoke();
				}
				else
				{
					GameMaster.current.raidManager.EnterRoom(GameMaster.current.raidManager.currentRoom);
				}
			};
			// Targeting one slot item onto another simply activates the first item, so drag-style
			// interactions also pick a choice.
			responseInventory.onSlotItemTargetItemFunc = (item, _, _, _) => item?.ActivateSlotItem();
		}

		{
			selectArrow = TreeNodeRender.Instantiate().SetParent(RenderHandler.current.overlayRoot);
			selectArrow.image.sprite = RenderHandler.LoadFromAtlas("Items/characteratlas", "arrow");
			selectArrow.image.SetNativeSize();
		}

		// Leaves the scene inactive and hidden until a Start method is called.
		Reset();
	}

	/// <summary>
	/// Refreshes the ship buttons: Load is enabled when the player party has any child items, and
	/// Undock is enabled when the ship contains any living character. The isDisabled checks mean
	/// colour and state change only on a transition. A null party makes the comparison false, so
	/// Load is disabled.
	/// </summary>
	void UpdateShipButtons()
	{
		if (GameMaster.current.raidManager.playerParty?.childItems?.Count() > 0)
		{
			if (loadButton.isDisabled)
			{
				loadButton.SetColor(ButtonElement.Color.Green).Enable();
			}
		}
		else
		{
			if (!loadButton.isDisabled)
			{
				loadButton.SetColor(ButtonElement.Color.None).Disable();
			}
		}

		if (GraphUtils.FindChildrenType<GameCharacterItem>(GameMaster.current.shipManager.ship).Any(gci => !gci.isDead))
		{
			if (undockButton.isDisabled)
			{
				undockButton.SetColor(ButtonElement.Color.Red).Enable();
			}
		}
		else
		{
			if (!undockButton.isDisabled)
			{
				undockButton.SetColor(ButtonElement.Color.None).Disable();
			}
		}
	}

	/// <summary>
	/// Lays out all windows; force defaults to true, so only callers passing false get the
	/// skip-if-unchanged behaviour. Ship buttons and the time element are refreshed on every active
	/// call, even when the layout is skipped.
	/// </summary>
	public void Validate(bool force = true)
	{
		if (!isActive)
		{
			return;
		}

		Debug.Log("Validated From RaidScene");


		RectTransform c = RenderHandler.current.windowUICanvasObject.GetComponent<RectTransform>();

		int newCanvasWidth = (int)c.sizeDelta.x;
		int newCanvasHeight = (int)c.sizeDelta.y;

		UpdateShipButtons();

		OverlayHelper.UpdateTopRightElement(timeElement);

		if (newCanvasWidth != canvasWidth || newCanvasHeight != canvasHeight || force)
		{

			// The scale factor is raised while the canvas exceeds 960x540, with sizeDelta re-read
			// after each step. For example, a 1920x1080 canvas at factor 1 becomes 960x540 at
			// factor 2, and the loop stops.
			while (newCanvasHeight > 30 * 18 || newCanvasWidth > 30 * 32)
			{
				RenderHandler.current.windowUICanvas.scaleFactor += 1;

				newCanvasWidth = (int)c.sizeDelta.x;
				newCanvasHeight = (int)c.sizeDelta.y;
			}

			// The scale factor is lowered again while the canvas is under 500 tall or 900 wide,
			// but never below 1. With 960x540 neither limit applies, so the factor stays at 2.
			while ((newCanvasHeight < 500 || newCanvasWidth < 30 * 30) && RenderHandler.current.windowUICanvas.scaleFactor > 1)
			{
				RenderHandler.current.windowUICanvas.scaleFactor -= 1;
				newCanvasWidth = (int)c.sizeDelta.x;
				newCanvasHeight = (int)c.sizeDelta.y;
			}

			newCanvasWidth = (int)c.sizeDelta.x;
			newCanvasHeight = (int)c.sizeDelta.y;

			// top bar
			topBarWindow.rectTransform.anchoredPosition = new Vector2(0, 0);
			// The news element gets the canvas width minus the log and time widths and four
			// paddings, so the three top-bar cells span the full width.
			int sizeWithoutNewsWindow = newCanvasWidth - topBarWindow.xPadding * 4 - logElement.widthPixels - timeElement.widthPixels;
			newsElement.SetFixedSize(sizeWithoutNewsWindow, logElement.heightPixels);
			topBarWindow.Validate();

			// Vertical offset below the top edge. Windows are positioned with negative y values
			// going downward from the top-left.
			int runningY = topBarWindow.heightPixels;

			// ground loot
			groundLootWindow.rectTransform.anchoredPosition = new Vector2(newCanvasWidth - groundLootWindow.widthPixels, -runningY);
			groundLootWindow.Validate();

			shipWindow.ResizePixels(RaidScene.defaultShipButtonWidth, groundLootWindow.heightPixels);
			shipWindow.rectTransform.anchoredPosition = new Vector2(newCanvasWidth - groundLootWindow.widthPixels - shipWindow.widthPixels, -runningY);

			// right bar
			rightBarWindow.rectTransform.anchoredPosition = new Vector2(newCanvasWidth - rightBarWindow.widthPixels, -(newCanvasHeight - rightBarWindow.heightPixels));
			rightBarWindow.Validate();

			// portrait_dlg>responses

			int portraitResponseWidth = rightBarWindow.widthPixels;
			// The bottom strip is at most 201 pixels tall. For example, with a 540 canvas, a 60
			// top bar and 200 of loot, 280 remains, so it is 201. The party band above is then 540
			// - 60 - 201 = 279.
			int dialogueHeight = System.Math.Min(newCanvasHeight - topBarWindow.heightPixels - groundLootWindow.heightPixels, 201);
			int portraitDialogueResponsesHeight = newCanvasHeight - topBarWindow.heightPixels - dialogueHeight;


			playerPartyWindow.rectTransform.anchoredPosition = new Vector2(0, -runningY);
			// Player and NPC party windows split the width left of the right-bar column evenly,
			// side by side.
			playerPartyWindow.ResizePixels((newCanvasWidth - portraitResponseWidth) / 2, portraitDialogueResponsesHeight);

			npcPartyWindow.rectTransform.anchoredPosition = new Vector2((newCanvasWidth - portraitResponseWidth) / 2, -runningY);
			npcPartyWindow.ResizePixels((newCanvasWidth - portraitResponseWidth) / 2, portraitDialogueResponsesHeight);

			runningY += groundLootWindow.heightPixels;

			// break to force size
			responseWindow.Validate();
			portraitElement.Validate();
			portraitWindow.Validate();
			// The filler window spans from the top of the bottom strip to the top of the right
			// bar, stacked directly above it.
			rightBarWindowFill.ResizePixels(rightBarWindow.widthPixels, dialogueHeight - rightBarWindow.heightPixels);
			rightBarWindowFill.rectTransform.anchoredPosition = new Vector2(rightBarWindow.rectTransform.anchoredPosition.x, rightBarWindow.rectTransform.anchoredPosition.y + rightBarWindowFill.heightPixels);
			// finished break pt


			portraitWindow.rectTransform.anchoredPosition = new Vector2(0, -(newCanvasHeight - dialogueHeight));
			// The dialogue window takes the width left between the portrait window and the
			// response window, minus the right-bar column.
			dialogueWindow.ResizePixels(newCanvasWidth - portraitResponseWidth - responseWindow.widthPixels - portraitWindow.widthPixels, dialogueHeight); ;
			dialogueWindow.rectTransform.anchoredPosition = new Vector2(portraitWindow.widthPixels, -(newCanvasHeight - dialogueWindow.heightPixels));
			responseWindow.rectTransform.anchoredPosition = new Vector2(portraitWindow.widthPixels + dialogueWindow.widthPixels, -(newCanvasHeight - dialogueWindow.heightPixels));

			// The ability and inventory windows use the same bottom strip as the portrait,
			// dialogue and response windows; only one of these groups is shown in each mode.
			selectionAbilityWindow.ResizePixels(30 * 4 + 20, dialogueHeight);
			selectionAbilityWindow.rectTransform.anchoredPosition = new Vector2(0, -(newCanvasHeight - selectionAbilityWindow.heightPixels));

			selectionInventoryWindow.ResizePixels(newCanvasWidth - portraitResponseWidth - selectionAbilityWindow.widthPixels, dialogueHeight);
			selectionInventoryWindow.rectTransform.anchoredPosition = new Vector2(selectionAbilityWindow.widthPixels, -(newCanvasHeight - selectionInventoryWindow.heightPixels));
		}

		// The sizes are stored even when no layout happened, and the arrow is re-placed because
		// the selected character may have moved.
		canvasWidth = newCanvasWidth;
		canvasHeight = newCanvasHeight;

		UpdateArrow();
	}
	public void Reset()
	{
		// Cleared first so that any Validate triggered while tearing down does nothing.
		isActive = false;
		EndAllAnimations();
		currentDialogue = null;
		topBarWindow.Hide();

		playerPartyWindow.Hide();
		npcPartyWindow.Hide();
		groundLootWindow.Hide();
		shipWindow.Hide();

		selectionInventoryWindow.Hide();
		selectionAbilityWindow.Hide();
		portraitWindow.Hide();
		dialogueWindow.Hide();
		responseWindow.Hide();
		rightBarWindow.Hide();
		rightBarWindowFill.Hide();

		playerPartyWindow.Detach();
		npcPartyWindow.Detach();
		groundLootWindow.Detach();

		stealInventorySelectElement.UnStealItem();
		// A character still in the player party stays as currentCharacter, so StartLoot can borrow
		// its inventory again. One no longer in the party is restored and cleared.
		if (currentCharacter != null)
		{
			if (!(GameMaster.current.raidManager.playerParty?.childItems.Contains(currentCharacter) ?? false))
			{
				RestoreCharacterInventory();
			}
		}

		// All item handlers are turned off here; each Start method turns back on only the ones its
		// mode uses.
		ItemDefaultActivateHandler.current.Disable();
		ItemMouseDoubleClickHandler.current.Disable();
		ItemMouseDragHandler.current.Disable();
		ItemMouseHandler.current.Disable();
		ItemQuickTransferHandler.current.Disable();
		ItemSelectHandler.current.Disable();
		ItemSelectHandler.current.auto = false;
		ItemTooltipHandler.current.Disable();
		ItemContextHandler.current.Disable();

		WindowsHandler.HideAllNonImportantMovable();

		UpdateArrow();
	}

	/// <summary>
	/// The ship argument only decides whether the ship window is shown; its buttons always act on
	/// the ship manager's ship. The floor inventory goes into the ground window titled with
	/// roomName.
	/// </summary>
	public void StartLoot(GameCharacterRaidInventory playerParty, GameGridInventory floorInventory, string roomName = "Loot", GameItem ship = null, GameCharacterRaidInventory npcParty = null)
	{
		Reset();

		this.playerPartyWindow.Attach(playerParty);
		this.playerPartyWindow.Validate();
		this.playerPartyWindow.Show();


		if (npcParty != null)
		{
			this.npcPartyWindow.Attach(npcParty);
			this.npcPartyWindow.Validate();
			this.npcPartyWindow.Show();
		}

		if (ship != null)
		{
			this.shipWindow.Validate();
			this.shipWindow.Show();
		}

		this.groundLootWindow.Attach(floorInventory);
		this.groundLootWindow.SetTitle(roomName);
		this.groundLootWindow.Validate();
		this.groundLootWindow.Show();

		topBarWindow.Show();
		selectionInventoryWindow.Show();
		selectionAbilityWindow.Show();
		rightBarWindow.Show();
		rightBarWindowFill.Show();

		buttonSearch.Enable();
		buttonNext.Enable();
		buttonFast.Enable();
		buttonUntil.Enable();

		ItemDefaultActivateHandler.current.Enable();
		ItemMouseDoubleClickHandler.current.Enable();
		ItemMouseDragHandler.current.Enable();
		ItemMouseHandler.current.Enable();
		ItemQuickTransferHandler.current.Enable();
		ItemSelectHandler.current.Enable();
		ItemSelectHandler.current.auto = false;
		ItemTooltipHandler.current.Enable();
		ItemContextHandler.current.Enable();

		// Borrows the remembered character's inventory again after Reset, so the selection
		// survives moving between loot rooms.
		if (currentCharacter != null)
		{
			StealCharacterInventory(currentCharacter);
		}

		// Must be set before Validate, which otherwise returns without laying anything out.
		isActive = true;
		Validate();
		UpdateArrow();
	}

	/// <summary>
	/// Shows the portrait, dialogue and response windows instead of the loot and inventory windows.
	/// The time buttons are disabled, and selection is automatic, with no dragging, quick transfer
	/// or context menu.
	/// </summary>
	public void StartDialogue(GameCharacterRaidInventory playerParty, GameCharacterRaidInventory npcParty = null)
	{
		Reset();

		this.playerPartyWindow.Attach(playerParty);
		this.playerPartyWindow.Validate();
		this.playerPartyWindow.Show();

		if (npcParty != null)
		{
			this.npcPartyWindow.Attach(npcParty);
			this.npcPartyWindow.Validate();
			this.npcPartyWindow.Show();
		}

		topBarWindow.Show();
		portraitWindow.Show();
		dialogueWindow.Show();
		responseWindow.Show();
		rightBarWindow.Show();
		rightBarWindowFill.Show();

		buttonSearch.Disable();
		buttonNext.Disable();
		buttonFast.Disable();
		buttonUntil.Disable();


		ItemDefaultActivateHandler.current.Enable();
		ItemMouseHandler.current.Enable();
		ItemSelectHandler.current.Enable();
		ItemSelectHandler.current.auto = true;
		ItemTooltipHandler.current.Enable();

		isActive = true;
		Validate();
		UpdateArrow();
	}

	/// <summary>
	/// Resets the reveal to zero characters and rebuilds the choice list. ExpelAll drops the
	/// previous dialogue's choices, and hidden choices are skipped.
	/// </summary>
	public void UpdateDialogue(Dialogue dialogue)
	{
		currentDialogue = dialogue;
		dialogueElement.ClearRichText();
		currentDialogueAnimationLength = 0f;
		UpdateDialogueAnimation();
		// started animation?
		if (!isDialogueAnimationCoroutineStarted)
		{
			// The coroutine runs on OverlayHandler because this class is not a MonoBehaviour and
			// cannot host one itself.
			OverlayHandler.current.StartCoroutine(DialogueCoroutine());
			isDialogueAnimationCoroutineStarted = true;
		}

		portraitWindow.SetTitle(currentDialogue?.title ?? "Unknown");
		if (currentDialogue?.portrait != null)
		{
			portraitElement.SetSprite(currentDialogue.portrait);
		}
		else
		{
			portraitElement.SetSprite("Portraits/Unknown", "Idle");
		}


		responseInventory.ExpelAll();
		currentDialogue?.choices.ForEach(t =>
		{
			(GameItem item, Dialogue d, System.Action _) = t;
			if (!(d?.IsHidden() ?? false))
			{
				// TryAcceptAll returns how many items could not be placed, so any nonzero result
				// means the choice is missing from the list.
				if (GraphUtils.TryAcceptAll(responseInventory, item) > 0)
					Debug.LogWarning($"Warning, failed to add a choice '{item.GetDisplayName()}' into dialogue choices inventory.");

				if (item is GameItemElement gear)
				{
					// disable the slot
					if (d?.IsDisabled() ?? false)
					{
						gear.ToggleBackground(true, opacity: 0.5f, lightness: 0.5f);
						gear.forceDisableUse = true;
						gear.forceDisableActivate = true;
					}
					else
					{
						gear.ToggleBackground(true);
						gear.forceDisableUse = false;
						gear.forceDisableActivate = false;
					}
				}
			}
		});

		dialogueNew = true;

		Validate();
	}

	/// <summary>
	/// Redraws the text cut to the current reveal length. Once building at that length is no longer
	/// truncated, or the text is null, the length becomes -1 to mark completion.
	/// </summary>
	private void UpdateDialogueAnimation()
	{
		dialogueElement.ClearRichText();
		if (currentDialogue == null)
			return;
		dialogueElement.AppendRichText(currentDialogue.text, (int)currentDialogueAnimationLength);
		if (!(currentDialogue.text?.Build((int)currentDialogueAnimationLength).isTruncated ?? false))
		{
			currentDialogueAnimationLength = -1;
		}
		dialogueNew = false;
	}

	/// <summary>
	/// Forces completion by setting the length to -1 and redrawing at once, instead of waiting for
	/// the coroutine.
	/// </summary>
	public void CompleteDialogueAnimation()
	{
		currentDialogueAnimationLength = -1;
		UpdateDialogueAnimation();
	}

	public bool IsCompletedDialogueAnimation()
	{
		return currentDialogueAnimationLength < 0;
	}

	/// <summary>
	/// The frame rate is clamped to between 0.01 and 240 per second. Each tick reveals speed
	/// divided by fps characters: with the defaults, 60 / 30 = 2 characters per tick at 30 ticks
	/// per second, or 60 per second.
	/// </summary>
	IEnumerator DialogueCoroutine(float speed = 60f, float fps = 30f)
	{
		if (fps < 0.01f) fps = 0.01f;
		if (fps > 240f) fps = 240f;
		while (true)
		{
			if (currentDialogueAnimationLength >= 0)
			{
				currentDialogueAnimationLength += 1f / fps * speed;
				UpdateDialogueAnimation();
				// Scrolls to the end after each growth so the newest text stays visible.
				dialogueElement.SetScroll(1);
			}
			yield return new WaitForSeconds(1f / fps);
			dialogueNew = false;
		}
	}

	/// <summary>
	/// Same layout as loot, but without the ground loot or ship windows and without borrowing
	/// currentCharacter again. Only mouse, select and tooltip handlers are enabled, with automatic
	/// selection.
	/// </summary>
	public void StartCombat(GameCharacterRaidInventory playerParty, GameCharacterRaidInventory npcParty)
	{
		Reset();

		this.playerPartyWindow.Attach(playerParty);
		this.playerPartyWindow.Validate();
		this.playerPartyWindow.Show();

		if (npcParty != null)
		{
			this.npcPartyWindow.Attach(npcParty);
			this.npcPartyWindow.Validate();
			this.npcPartyWindow.Show();
		}

		topBarWindow.Show();
		selectionInventoryWindow.Show();
		selectionAbilityWindow.Show();
		rightBarWindow.Show();
		rightBarWindowFill.Show();

		buttonSearch.Disable();
		buttonNext.Disable();
		buttonFast.Disable();
		buttonUntil.Disable();

		ItemMouseHandler.current.Enable();
		ItemSelectHandler.current.Enable();
		ItemSelectHandler.current.auto = true;
		ItemTooltipHandler.current.Enable();

		isActive = true;
		Validate();
		UpdateArrow();
	}

	public void EndAllAnimations()
	{
	}

	/// <summary>
	/// A null character is ignored. Any previously borrowed character is restored first, so at most
	/// one is borrowed at a time. The grid inventory found in the character's examine window is
	/// moved into the abilities window.
	/// </summary>
	public void StealCharacterInventory(GameCharacterItem character)
	{
		if (character == null)
		{
			return;
		}

		if (currentCharacter != null)
		{
			RestoreCharacterInventory();
		}

		stealInventorySelectElement.StealItem(character);
		currentCharacter = character;
		stealInventorySelectElement.Validate();

		selectionInventoryWindow.SetTitle($"Inventory ({character.name})");

		if (GraphUtils.FindChildType<GameGridInventory>(character.examineWindow) is PixelElement el)
		{
			stealAbilitySelectElement.Attach(el);
			stealAbilitySelectElement.Validate();
		}

		selectionAbilityWindow.SetTitle(character.name);
		UpdateArrow();
	}

	public void RestoreCharacterInventory()
	{
		RestoreCharacterInventory(currentCharacter);
	}

	/// <summary>
	/// Returns only the currently borrowed character; null or any other character is ignored. The
	/// examine-window grid is detached from the abilities window and both titles are reset.
	/// </summary>
	public void RestoreCharacterInventory(GameCharacterItem character)
	{
		if (character == null)
		{
			return;
		}

		if (currentCharacter != character)
		{
			return;
		}

		stealInventorySelectElement.UnStealItem(character);

		selectionInventoryWindow.SetTitle("Inventory (None)");

		if (GraphUtils.FindChildType<GameGridInventory>(character.examineWindow) is PixelElement el)
		{
			stealAbilitySelectElement.Detach(el);
			stealAbilitySelectElement.Validate();
		}

		selectionAbilityWindow.SetTitle("Abilities");

		currentCharacter = null;
		UpdateArrow();
	}

	/// <summary>
	/// Copies the character's world position, then shifts the arrow by (36, 20) in anchored units.
	/// When no character is selected, the arrow is hidden instead.
	/// </summary>
	private void UpdateArrow()
	{
		if (currentCharacter != null)
		{
			selectArrow.rectTransform.position = currentCharacter.rectTransform.position;
			selectArrow.rectTransform.anchoredPosition += new Vector2(36, 20);
			selectArrow.image.enabled = true;
		}
		else
		{
			selectArrow.image.enabled = false;
		}
	}
}
