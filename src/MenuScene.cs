/*
 * Builds the main menu and a four-step new-game wizard out of pixel windows. The constructor
 * creates every window once, and after that they are only shown, hidden and moved. `selectState`
 * (0 for the menu, 1 to 4 for the steps) decides what the Next and Back callbacks do, what the top
 * bar says and whether the ship is placed. Every `Start*` method calls `Reset` first, shows its
 * own windows, sets `isActive` and then calls `Validate(true)` to rescale the canvas and lay the
 * windows out. Scenario browsing keeps an index into a list fetched from `menuManager`, and the
 * points shown are the scenario budget minus the value of the ship and its inventories.
 */
using Febucci.UI;
using RNGNeeds;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class MenuScene
{
	/// <summary>
	/// Gap in pixels that `Validate` leaves between neighbouring windows and between windows and
	/// the canvas edges.
	/// </summary>
	public static int DEFAULT_PADDING = 10;

	/// <summary>
	/// `BAR_WIDTH` and `BAR_HEIGHT` are counted in font cells: `topBarText` is sized as font width
	/// times 54 by font height times 3, and `UpdateTopBarText` centers its lines within
	/// `BAR_WIDTH`.
	/// </summary>
	private static int BAR_WIDTH = 54;

	private static int BAR_HEIGHT = 3;

	public static int defaultShipButtonWidth = 40;

	public static int defaultShipButtonHeight = 40;

	public static int defaultButtonWidth = 120;

	public static int defaultButtonHeight = 40;

	public PixelWindow rightBarWindow;

	public PixelWindow nextButtonWindow;

	public PixelWindow prevButtonWindow;

	private ButtonElement nextButton;

	private ButtonElement prevButton;

	public PixelWindow topBarWindow;

	public RichTextElement topBarText;

	/// <summary>
	/// 0 is the main menu (set by `Reset`), 1 faction, 2 scenario, 3 character and 4 equipment.
	/// Both button callbacks, `UpdateTopBarText` and `Validate` branch on it.
	/// </summary>
	private int selectState;

	public PixelWindow difficultySelectWindow;

	public PixelWindow factionSelectWindow;

	public GameItemElement shipElement;

	public PixelWindow scenarioDescriptionWindow;

	public ScrollableRichTextElement scenarioDescription;

	private PixelWindow shipNextButtonWindow;

	private PixelWindow shipPrevButtonWindow;

	private ButtonElement shipNextButton;

	private ButtonElement shipPrevButton;

	/// <summary>
	/// Index into `availableScenarios`. The arrow callbacks keep it in range with a modulo, and
	/// `StartMenu` and `ResetScenarios` set it back to 0.
	/// </summary>
	private int scenarioSelectState = 0;

	/// <summary>
	/// Stays null until `ResetScenarios` runs. `StartScenarioSelect` fetches the list only while it
	/// is null, so coming back from step 3 keeps the current choice.
	/// </summary>
	private List<Scenario> availableScenarios;


	public PixelWindow rightCharacterSelectWindow;

	public PixelWindow shipWindow;

	public StealPixelElement stealShipElement;

	private ButtonElement buttonContinue;


	/// <summary>
	/// `Validate` returns at once while this is false. `Reset` clears it and each `Start*` method
	/// sets it just before validating.
	/// </summary>
	private bool isActive = false;

	/// <summary>
	/// Last measured canvas size. It starts at -1 so the first measurement always differs, which
	/// lets `Validate(false)` skip the layout when the size has not changed.
	/// </summary>
	private int canvasWidth = -1;

	private int canvasHeight = -1;

	public SpritePixelElement spaceBackground;

	/// <summary>
	/// Stacks the Continue, New Game, Options and Quit buttons in a grid inside `rightBarWindow`.
	/// </summary>
	void InitMain()
	{
		GridPixelElement gridPixelElement = new GridPixelElement(1, 5, false);

		buttonContinue = new ButtonElement("Continue", defaultButtonWidth, defaultButtonHeight, null, ButtonElement.Color.None, "interface_click");

		ButtonElement buttonNew = new ButtonElement("New Game", defaultButtonWidth, defaultButtonHeight, null, ButtonElement.Color.None, "interface_click");

		ButtonElement buttonOptions = new ButtonElement("Options", defaultButtonWidth, defaultButtonHeight, null, ButtonElement.Color.None, "interface_click");

		

		ButtonElement buttonQuitToDesktop = new ButtonElement("Quit", defaultButtonWidth, defaultButtonHeight, null, ButtonElement.Color.None, "interface_click");
		buttonQuitToDesktop.SetCallback(delegate
		{
			GameMaster.current.QuitToDesktop();
		});
		buttonQuitToDesktop.SetColor(ButtonElement.Color.Red);

		// Continue starts disabled. `StartMenu` enables it and colours it green only when a save
		// exists.
		buttonContinue.Disable();

		buttonContinue.SetCallback(delegate
		{
			// The save is checked again at click time, and when none exists the click does
			// nothing. `ContinueGame` is passed as the fade's middle action, with a 0.2 second
			// fade and 0.6 seconds of dark.
			if (SaveManager.HasSave())
			{
				OverlayHandler.current.FadeBlock(fadeSeconds: 0.2f, darkSeconds: 0.6f, fadeMiddleAction: delegate
				{
					GameMaster.current.ContinueGame();
				});
			}
		});

		buttonNew.SetCallback(delegate
		{
			StartFactionSelect();
		});

		gridPixelElement.Attach(buttonContinue);
		gridPixelElement.Attach(buttonNew);
		gridPixelElement.Attach(buttonOptions);
		gridPixelElement.Attach(buttonQuitToDesktop);

		gridPixelElement.Validate();

		rightBarWindow = new PixelWindow(false, null, WindowStyle.Classic);
		rightBarWindow.Attach(gridPixelElement);
		rightBarWindow.Validate();
	}

	/// <summary>
	/// Creates the top bar and the shared Next and Back buttons that every wizard step reuses. Only
	/// their labels and colours change from step to step.
	/// </summary>
	void InitSelect()
	{
		nextButtonWindow = new PixelWindow(false, null, WindowStyle.Classic);
		prevButtonWindow = new PixelWindow(false, null, WindowStyle.Classic);

		topBarWindow = new PixelWindow(false, null, WindowStyle.Classic);
		// Registers `UpdateTopBarText` as the window's inventory state change action, so the
		// points line is rebuilt whenever that event fires.
		topBarWindow.AddInventoryStateChangeAction(delegate
		{
			UpdateTopBarText();
		});

		nextButton = new ButtonElement("Next", MenuScene.defaultButtonWidth, MenuScene.defaultButtonHeight, null, ButtonElement.Color.None, "interface_click");
		prevButton = new ButtonElement("Back", MenuScene.defaultButtonWidth, MenuScene.defaultButtonHeight, null, ButtonElement.Color.None, "interface_click");

		// Next moves from 1 to 2, 2 to 3 and 3 to 4. At 4 it asks for confirmation and then runs
		// `NewGame` during a fade, and any other state falls back to `StartMenu`.
		nextButton.SetCallback(delegate
		{
			switch (selectState)
			{
				case 1:
					StartScenarioSelect();
					break;
				case 2:
					StartCharSelect();
					break;
				case 3:
					StartEquipmentSelect();
					break;
				case 4:
					OverlayHandler.current.ShowConfirmation("Confirmation", new RichTextBuilder(100).Add("Are you sure you want to start the game?", RenderHandler.ColorPalette.None, "").Build(-1), delegate
					{
						AudioHelper.ShuttleJump();
						OverlayHandler.current.FadeBlock(fadeSeconds: 0.2f, darkSeconds: 0.6f, fadeMiddleAction: delegate
						{
							GameMaster.current.NewGame();
						});
					}, null, canYes: true, showYes: true, "Confirm", "Cancel", ButtonElement.Color.Green, ButtonElement.Color.Red);
					break;
				default:
					StartMenu();
					break;
			}
		});

		// Back moves from 2 to 1, 3 to 2 and 4 to 3. From step 1 or any other state it asks for
		// confirmation before `StartMenu`, which also throws away the scenario list and the ship.
		prevButton.SetCallback(delegate
		{
			switch (selectState)
			{
				case 2:
					StartFactionSelect();
					break;
				case 3:
					StartScenarioSelect();
					break;
				case 4:
					StartCharSelect();
					break;
				default:
					OverlayHandler.current.ShowConfirmation("Confirmation", new RichTextBuilder(100).Add("Are you sure you want to cancel and go back to the main menu?", RenderHandler.ColorPalette.None, "").Build(-1), delegate
					{
						StartMenu();
					}, null, canYes: true, showYes: true, "Confirm", "Cancel", ButtonElement.Color.Green, ButtonElement.Color.Red);
					break;
			}
		});

		nextButtonWindow.Attach(nextButton);
		prevButtonWindow.Attach(prevButton);

		topBarText = new RichTextElement(false, UISettings.current.fontWidth * BAR_WIDTH, UISettings.current.fontHeight * BAR_HEIGHT, true);
		topBarWindow.Attach(topBarText);
	}

	void InitFactionSelect()
	{
		difficultySelectWindow = new PixelWindow(false, null, WindowStyle.Classic);
		factionSelectWindow = new PixelWindow(false, null, WindowStyle.Classic);
	}

	/// <summary>
	/// Builds the scenario step: a scrollable description window plus the "&lt;" and "&gt;" arrows
	/// that cycle through `availableScenarios`.
	/// </summary>
	void InitScenarioSelect()
	{
		scenarioDescriptionWindow = new PixelWindow(false, null, WindowStyle.Classic);

		scenarioDescription = new ScrollableRichTextElement(constWidth: true, canResize: true);

		scenarioDescriptionWindow.Attach(scenarioDescription);

		shipNextButtonWindow = new PixelWindow(false, null, WindowStyle.Classic);
		shipPrevButtonWindow = new PixelWindow(false, null, WindowStyle.Classic);

		shipNextButton = new ButtonElement(">", defaultShipButtonWidth, MenuScene.defaultButtonHeight, null, ButtonElement.Color.None, "click_vintage");
		shipPrevButton = new ButtonElement("<", defaultShipButtonWidth, defaultButtonHeight, null, ButtonElement.Color.None, "click_vintage");

		shipNextButtonWindow.Attach(shipNextButton);
		shipPrevButtonWindow.Attach(shipPrevButton);

		shipNextButton.SetCallback(delegate
		{
			scenarioSelectState++;
			// Wraps forward: with 3 scenarios, index 2 becomes 3 and then 3 % 3 = 0.
			scenarioSelectState %= availableScenarios.Count;

			UpdateScenario();
		});

		shipPrevButton.SetCallback(delegate
		{
			scenarioSelectState--;
			// `Count` is added before the modulo because C#'s `%` keeps the sign of the dividend:
			// index 0 becomes -1, and (-1 + 3) % 3 = 2 wraps to the last scenario.
			scenarioSelectState = (scenarioSelectState + availableScenarios.Count) % availableScenarios.Count;

			UpdateScenario();
		});
	}

	/// <summary>
	/// The character step shows the scenario ship in `shipWindow` through a `StealPixelElement` and
	/// the scenario's selectable characters in `rightCharacterSelectWindow`.
	/// </summary>
	void InitCharacterSelect()
	{
		rightCharacterSelectWindow = new PixelWindow(false, null, WindowStyle.Classic);
		shipWindow = new PixelWindow(false, null, WindowStyle.Classic);
		stealShipElement = new StealPixelElement(true);
		shipWindow.Attach(stealShipElement);
	}

	/// <summary>
	/// The `Init*` calls must run before `Reset`, because `Reset` hides and resets every window and
	/// button they create.
	/// </summary>
	public MenuScene()
	{
		// The background is attached at the window root and stays hidden until a `Start*` method
		// pushes it to the back and shows it.
		spaceBackground = new SpritePixelElement("Backgrounds/space_nebula");
		spaceBackground.handler.SetParentWindowRoot();
		spaceBackground.Hide();

		InitMain();

		InitSelect();

		InitFactionSelect();

		InitScenarioSelect();

		InitCharacterSelect();

		Reset();
	}

	public void Validate(bool force = true)
	{
		if (!isActive)
			return;

		Debug.Log("Validated From MenuScene");

		RectTransform rtc = RenderHandler.current.windowUICanvasObject.GetComponent<RectTransform>();
		int canvasWidth = (int)rtc.sizeDelta.x;
		int canvasHeight = (int)rtc.sizeDelta.y;

		// The layout runs only when the canvas size changed or `force` is set. The cached size is
		// updated either way at the end.
		if ((canvasWidth != this.canvasWidth || canvasHeight != this.canvasHeight) || force)
		{
			// Rescale the panel if it is overflowing.
			while (canvasHeight > 540 || canvasWidth > 960)
			{
				// The scale factor rises one whole step at a time, rereading the canvas size each
				// time, until the size fits within 960x540. For example, a 1920x1080 size at scale
				// 1 goes to scale 2, which gives 960x540.
				RenderHandler.current.windowUICanvas.scaleFactor++;
				canvasWidth = (int)rtc.sizeDelta.x;
				canvasHeight = (int)rtc.sizeDelta.y;
			}

			// The scale factor is lowered again while the canvas is smaller than 900x500, but
			// never below 1. Together the two loops aim for a logical size between 900x500 and
			// 960x540.
			while ((canvasHeight < 500 || canvasWidth < 900) && RenderHandler.current.windowUICanvas.scaleFactor > 1.0f)
			{
				RenderHandler.current.windowUICanvas.scaleFactor--;
				canvasWidth = (int)rtc.sizeDelta.x;
				canvasHeight = (int)rtc.sizeDelta.y;
			}

			canvasWidth = (int)rtc.sizeDelta.x;
			canvasHeight = (int)rtc.sizeDelta.y;

			rightBarWindow.Validate();
			// Y values are negated throughout, so positions run downward from the top as negative
			// numbers. The right bar sits at seven eighths of the free width (integer division
			// first: 800 free pixels gives 100 * 7 = 700) and is centered vertically.
			rightBarWindow.rectTransform.anchoredPosition = new Vector2((canvasWidth - rightBarWindow.widthPixels) / 8 * 7, -((canvasHeight - rightBarWindow.heightPixels) / 2));
		
			topBarWindow.Validate();
			// The top bar is centered horizontally and sits `DEFAULT_PADDING` below the top edge.
			// The Next and Back windows below are placed relative to it, so it must be positioned
			// first.
			topBarWindow.rectTransform.anchoredPosition = new Vector2((canvasWidth - topBarWindow.widthPixels) / 2, -DEFAULT_PADDING);


			nextButtonWindow.Validate();
			// Next sits just right of the top bar and is centered on its height.
			nextButtonWindow.rectTransform.anchoredPosition = topBarWindow.rectTransform.anchoredPosition + new Vector2(topBarWindow.widthPixels + DEFAULT_PADDING, -((topBarWindow.heightPixels - nextButtonWindow.heightPixels) / 2));

			prevButtonWindow.Validate();
			// Back sits left of the top bar, offset by `nextButtonWindow`'s width plus padding,
			// and is centered the same way.
			prevButtonWindow.rectTransform.anchoredPosition = topBarWindow.rectTransform.anchoredPosition + new Vector2(-nextButtonWindow.widthPixels - DEFAULT_PADDING, -((topBarWindow.heightPixels - prevButtonWindow.heightPixels) / 2));


			// The description window takes a third of the width and fills the height from under
			// the top bar to the bottom padding. For example, a canvas height of 540 with the bar
			// at -10 and 60 tall gives 540 - 10 - 60 - 20 = 450.
			scenarioDescriptionWindow.ResizePixels(canvasWidth / 3, canvasHeight - (int)-topBarWindow.rectTransform.anchoredPosition.y - topBarWindow.heightPixels - (DEFAULT_PADDING * 2));
			scenarioDescriptionWindow.rectTransform.anchoredPosition = new Vector2(DEFAULT_PADDING, topBarWindow.rectTransform.anchoredPosition.y - topBarWindow.heightPixels - DEFAULT_PADDING);


			shipNextButtonWindow.Validate();
			// The ">" arrow hugs the right edge, and "<" sits just right of the description
			// window. Both are centered vertically on the description window using the ">"
			// window's height.
			shipNextButtonWindow.rectTransform.anchoredPosition = new Vector2(canvasWidth - shipNextButtonWindow.widthPixels - DEFAULT_PADDING, scenarioDescriptionWindow.rectTransform.anchoredPosition.y - (scenarioDescriptionWindow.heightPixels - shipNextButtonWindow.heightPixels) / 2);

			shipPrevButtonWindow.Validate();
			shipPrevButtonWindow.rectTransform.anchoredPosition = new Vector2(scenarioDescriptionWindow.rectTransform.anchoredPosition.x + scenarioDescriptionWindow.widthPixels + DEFAULT_PADDING, scenarioDescriptionWindow.rectTransform.anchoredPosition.y - (scenarioDescriptionWindow.heightPixels - shipNextButtonWindow.heightPixels) / 2);

			// The ship is positioned only during scenario selection, where `UpdateScenario` moves
			// it to the window root.
			if (shipElement != null && selectState == 2)
			{
				// The ship is pulled out of any inventory and reparented to the window root so
				// that its anchored position is measured in canvas space.
				shipElement.parentInventory?.Expel(shipElement);
				shipElement.handler.SetParentWindowRoot();
				
				// `shipMaxX` is the left bound (right of the "<" arrow plus padding) and
				// `shipMinX` the right bound (left of ">" minus padding). The x formula below
				// works out to their midpoint minus half the ship's width, so the ship is centered
				// between the arrows.
				var shipMaxX = shipPrevButtonWindow.rectTransform.anchoredPosition.x + shipPrevButtonWindow.widthPixels + DEFAULT_PADDING;
				var shipMinX = shipNextButtonWindow.rectTransform.anchoredPosition.x  - DEFAULT_PADDING;
				// `shipLimitMaxY` and `shipLimitMinY` are positive distances down from the top. If
				// the ship is shorter than the span it is centered vertically, otherwise it is
				// top-aligned. For example, limits of 80 and 530 with a ship 150 tall give 80 +
				// (450 - 150) / 2 = 230, so y is -230.
				var shipLimitMaxY = -topBarWindow.rectTransform.anchoredPosition.y + topBarWindow.heightPixels + DEFAULT_PADDING;
				float shipLimitMinY = canvasHeight - DEFAULT_PADDING;

				float shipY = -shipLimitMaxY;
				if (shipElement.heightPixels < shipLimitMinY - shipLimitMaxY)
				{
					shipY = -(shipLimitMaxY + (((shipLimitMinY - shipLimitMaxY) - shipElement.heightPixels) / 2));
				}

				shipElement.rectTransform.anchoredPosition = new Vector2(shipMinX + (((shipMaxX - shipMinX) - shipElement.widthPixels) / 2), shipY);
			}

			rightCharacterSelectWindow.Validate();
		
			shipWindow.Validate();

			// The ship window and the character window are centered as a pair. Widths of 300 and
			// 200 with padding 10 make 510, and on a 960-wide canvas the pair starts at x = 225.
			// Both windows are top-aligned under the top bar.
			int middlePadding = (rightCharacterSelectWindow.widthPixels + DEFAULT_PADDING + shipWindow.widthPixels);
			float baseWindowX = ((canvasWidth - middlePadding) / 2);

			shipWindow.rectTransform.anchoredPosition = new Vector2(baseWindowX, topBarWindow.rectTransform.anchoredPosition.y - topBarWindow.heightPixels - DEFAULT_PADDING);
			rightCharacterSelectWindow.rectTransform.anchoredPosition = new Vector2(baseWindowX + shipWindow.widthPixels + DEFAULT_PADDING, topBarWindow.rectTransform.anchoredPosition.y - topBarWindow.heightPixels - DEFAULT_PADDING);

		}

		this.canvasWidth = canvasWidth;
		this.canvasHeight = canvasHeight;
	}

	/// <summary>
	/// Hides every window, parks the ship at the temporary root, undoes the character attach and
	/// the ship steal made by `StartCharSelect`, hides movable windows and disables all item
	/// handlers. `availableScenarios` and `scenarioSelectState` are kept.
	/// </summary>
	public void Reset()
	{
		selectState = 0;

		isActive = false;

		EndAllAnimations();

		if (shipElement != null)
		{
			shipElement.handler.SetParentTempRoot();
			shipElement.rectTransform.anchoredPosition = Vector2.zero;
		}

		rightBarWindow.Hide();
		nextButtonWindow.Hide();
		prevButtonWindow.Hide();
		topBarWindow.Hide();
		// Restores the labels and colours that `StartFactionSelect` and `StartEquipmentSelect`
		// change.
		prevButton.Set("Back").SetColor(ButtonElement.Color.None);
		nextButton.Set("Next").SetColor(ButtonElement.Color.None);
		difficultySelectWindow.Hide();
		factionSelectWindow.Hide();


		shipNextButtonWindow.Hide();
		shipPrevButtonWindow.Hide();

		scenarioDescriptionWindow.Hide();


		rightCharacterSelectWindow.Hide();
		rightCharacterSelectWindow.Detach();
		
		shipWindow.Hide();
		stealShipElement.UnStealItem();
		spaceBackground.Hide();

		WindowsHandler.HideAllMovable();

		ItemDefaultActivateHandler.current.Disable();
		ItemMouseDoubleClickHandler.current.Disable();
		ItemMouseDragHandler.current.Disable();
		ItemMouseHandler.current.Disable();
		ItemQuickTransferHandler.current.Disable();
		ItemSelectHandler.current.Disable();
		ItemTooltipHandler.current.Disable();
		ItemContextHandler.current.Disable();
	}

	public void StartMenu()
	{
		Reset();

		// Leaving to the menu drops the scenario list, the index and the ship, so the next new
		// game fetches the scenarios again and starts at the first one.
		scenarioSelectState = 0;
		availableScenarios = null;

		shipElement = null;

		rightBarWindow.Show();
		
		if (SaveManager.HasSave())
		{
			buttonContinue.SetColor(ButtonElement.Color.Green).Enable();
		}
		else
		{
			buttonContinue.SetColor(ButtonElement.Color.None).Disable();
		}

		spaceBackground.ToBack();
		spaceBackground.Show();

		this.isActive = true;
		this.Validate(true);
	}

	public void StartFactionSelect()
	{
		Reset();

		selectState = 1;

		UpdateTopBarText();

		// Back reads "Cancel" in the first step, where it leads to the main-menu confirmation.
		prevButton.Set("Cancel").SetColor(ButtonElement.Color.Red);
		nextButtonWindow.Show();
		prevButtonWindow.Show();
		topBarWindow.Show();

		spaceBackground.ToBack();
		spaceBackground.Show();
		
		this.isActive = true;
		this.Validate(true);
	}

	/// <summary>
	/// Parks any displayed ship, clears the selected scenario and fetches the faction's scenarios
	/// afresh with the index at 0.
	/// </summary>
	void ResetScenarios()
	{
		if (shipElement != null)
		{
			shipElement.handler.SetParentTempRoot();
			shipElement.rectTransform.anchoredPosition = Vector2.zero;
		}
		scenarioSelectState = 0;
		availableScenarios = null;

		shipElement = null;

		GameMaster.current.menuManager.selectedScenario = null;
		availableScenarios = GameMaster.current.menuManager.GetAvailableFactionScenarios();
	}

	/// <summary>
	/// Parks the previous ship and selects `availableScenarios[scenarioSelectState]`. If that
	/// scenario's ship is a `GameItemElement`, it is shown at the window root; then the description
	/// and the points are refreshed before the layout is redone.
	/// </summary>
	void UpdateScenario()
	{
		if (shipElement != null)
		{
			shipElement.handler.SetParentTempRoot();
			shipElement.rectTransform.anchoredPosition = Vector2.zero;
		}
		GameMaster.current.menuManager.selectedScenario = availableScenarios[scenarioSelectState];
		
		if (GameMaster.current.menuManager.selectedScenario.ship is GameItemElement)
		{
			shipElement = (GameItemElement) GameMaster.current.menuManager.selectedScenario.ship;
			shipElement.parentInventory?.Expel(shipElement);
			shipElement.handler.SetParentWindowRoot();
			shipElement.rectTransform.anchoredPosition = Vector2.zero;
		}
		scenarioDescription.SetRichText(GameMaster.current.menuManager.selectedScenario.richTextDescription);

		UpdateTopBarText();

		Validate();
	}

	public void StartScenarioSelect()
	{
		Reset();

		selectState = 2;

		UpdateTopBarText();

		nextButtonWindow.Show();
		prevButtonWindow.Show();
		topBarWindow.Show();

		// A null list means the wizard came from step 1 or the menu, so the list is fetched again.
		// Coming back from step 3 reuses the list and the index.
		if (availableScenarios == null)
		{
			ResetScenarios();
		}

		UpdateScenario();

		scenarioDescriptionWindow.Show();


		shipPrevButtonWindow.Show();
		shipNextButtonWindow.Show();

		spaceBackground.ToBack();
		spaceBackground.Show();

		this.isActive = true;
		this.Validate(true);
	}

	public void StartCharSelect()
	{
		Reset();

		selectState = 3;

		UpdateTopBarText();

		// The scenario ship is taken into `shipWindow` here. `Reset` releases it with
		// `UnStealItem`, and detaches the character list attached below.
		stealShipElement.StealItem(GameMaster.current.menuManager.selectedScenario.ship);
		shipWindow.SetTitle(GameMaster.current.menuManager.selectedScenario.ship.GetDisplayName(false));
		// Every `GameInventory` found under the ship is validated before `shipWindow` itself.
		GraphUtils.FindAllChildrenType<GameInventory>(GameMaster.current.menuManager.selectedScenario.ship).ForEach(inv =>
		{
			inv.Validate();
		});
		shipWindow.Validate();

		shipWindow.Show();

		rightCharacterSelectWindow.Attach(GameMaster.current.menuManager.selectedScenario.selectableCharacters);
		rightCharacterSelectWindow.Show();

		nextButtonWindow.Show();
		prevButtonWindow.Show();
		topBarWindow.Show();

		spaceBackground.ToBack();
		spaceBackground.Show();

		this.isActive = true;
		this.Validate(true);

		// Item interaction handlers are enabled only in this step, after the layout. The `Reset`
		// in every `Start*` method disables them again.
		ItemDefaultActivateHandler.current.Enable();
		ItemMouseDoubleClickHandler.current.Enable();
		ItemMouseDragHandler.current.Enable();
		ItemMouseHandler.current.Enable();
		ItemQuickTransferHandler.current.Enable();
		ItemSelectHandler.current.Enable();
		ItemTooltipHandler.current.Enable();
		ItemContextHandler.current.Enable();


	}

	public void StartEquipmentSelect()
	{
		Reset();

		selectState = 4;

		UpdateTopBarText();

		// In the last step Next becomes a red "Begin!", and a click opens the start-game
		// confirmation.
		nextButton.Set("Begin!");
		nextButton.SetColor(ButtonElement.Color.Red);
		nextButtonWindow.Show();
		prevButtonWindow.Show();
		topBarWindow.Show();

		spaceBackground.ToBack();
		spaceBackground.Show();

		this.isActive = true;
		this.Validate(true);
	}

	/// <summary>
	/// Adds a centered title for steps 1 to 4 (none in state 0), then the points line. The number
	/// is blue when it is zero or more and red when it is negative.
	/// </summary>
	void UpdateTopBarText()
	{
		RichTextBuilder rtb = new RichTextBuilder(100);
		switch (selectState)
		{
			case 1:
				rtb.AddLine(OverlayHelper.GetLineCentered(BAR_WIDTH, "Faction Selection"), true, RenderHandler.ColorPalette.White, true);
				break;
			case 2:
				rtb.AddLine(OverlayHelper.GetLineCentered(BAR_WIDTH, "Scenario Selection"), true, RenderHandler.ColorPalette.White, true);
				break;
			case 3:
				rtb.AddLine(OverlayHelper.GetLineCentered(BAR_WIDTH, "Character Selection"), true, RenderHandler.ColorPalette.White, true);
				break;
			case 4:
				rtb.AddLine(OverlayHelper.GetLineCentered(BAR_WIDTH, "Equipment Selection"), true, RenderHandler.ColorPalette.White, true);
				break;
		}

		long remainingPoints = GetRemainingPoints();
		string valueString = "Points: ";
		// The leading spaces are worked out from the whole "Points: N" string, so the label and
		// the number, which are added as separate coloured pieces, stay centered together.
		rtb.Add(OverlayHelper.GetSpacesCentered(BAR_WIDTH, valueString + remainingPoints));
		rtb.Add(valueString);
		rtb.Add(remainingPoints.ToString(), color: remainingPoints >= 0 ? RenderHandler.ColorPalette.HUEBlueDark : RenderHandler.ColorPalette.HUERed);

		topBarText.SetRichText(rtb.Build(), 10000);
	}

	/// <summary>
	/// Returns 0 when no scenario is selected. Otherwise it returns the scenario's `totalPoints`
	/// minus the ship's own value minus the `GetTotalValue` of each child inventory. For example,
	/// 1000 - 600 - (150 + 300) = -50, which is shown in red.
	/// </summary>
	long GetRemainingPoints()
	{
		if (GameMaster.current.menuManager.selectedScenario == null)
			return 0;

		List<GameInventory> allChildInvs = GraphUtils.FindChildrenType<GameInventory>(GameMaster.current.menuManager.selectedScenario.ship);

		long value = 0;
		foreach (GameInventory item in allChildInvs)
		{
			value += item.GetTotalValue();
		}

		long valueElement = GameMaster.current.menuManager.selectedScenario.ship.GetValue();

		return GameMaster.current.menuManager.selectedScenario.totalPoints - valueElement - value;
	}

	public void EndAllAnimations()
	{

	}
}
