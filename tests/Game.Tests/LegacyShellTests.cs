using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The legacy ship shell (J44) from its title, and the crafting table (J36) from the store's debug spawner, played with
// the player's commands. Items are unnamed nodes: their points are read from the game, as a player reads the screen.
public class LegacyShellTests : IDisposable
{
    public void Dispose() => MetaJobTests.NewProcess();

    [Fact]
    public void AVoyageTakesTurnsDocksIntoARaidFightsAndContinuesFromTheTitle()
    {
        GameRun.Start(Scenes.LegacyTitle);
        OverworldStation station = NewVoyageNearAStationWithEnemies();
        string screen = GameRun.Run("screen");
        Assert.Contains("In Orbit:", screen);
        Assert.Contains("Choose Action", screen);

        // The tutorial's "Begin." choice, the event window closed, then Wait: a turn of 20 minutes.
        GameRun.Run("click Choose Action");
        Click(OverlayHandler.current.itemChooseInventory.childItems.First(c => c.name == "Begin."));
        Click(CloseButton(OverlayHandler.current.eventWindow));
        // The water recycler made to draw more than the battery hub gives: short of power, each cell gives its bandwidth.
        GameItem recycler = GraphUtils.FindAllChildrenType<GameItem>(GameMaster.current.shipManager.ship).First(i => i.identifier == "water_recycler_system");
        int draw = recycler.GetTagReadonly(MachineryHelper.MACHINERY_DRAWN_POWER).GetInt();
        recycler.ModifyTag(MachineryHelper.MACHINERY_DRAWN_POWER, s => s.SetInt(PowerHelper.CheckAvailablePower() + 1));
        var cells = PowerHelper.GetAllPowerSourceItem(PowerHelper.GetAllPowerSourceFourniture());
        Func<GameItem, string, int> tag = (c, t) => c.GetTagReadonly(t).GetInt();
        var expected = cells.Select(c => tag(c, PowerHelper.POWER_SOURCE_ITEM_ENERGY) - tag(c, PowerHelper.POWER_SOURCE_ITEM_BANDWIDTH)).ToList();
        GameRun.Run("click Wait\nwait 60");
        Assert.Contains("0:40", GameRun.Run("screen"));
        Assert.Equal(expected, cells.Select(c => tag(c, PowerHelper.POWER_SOURCE_ITEM_ENERGY)));
        recycler.ModifyTag(MachineryHelper.MACHINERY_DRAWN_POWER, s => s.SetInt(draw));

        // Arriving at a debris field: doing nothing keeps the FTL locked (Navigation opens nothing); navigating out frees it.
        // The scan is kept for the station trip below.
        var scan = NavigationHelper.currentScannedEncounters;
        GameMaster.current.shipManager.StartTransit(0, new OverworldSpace { displayName = "Debris Field", identifier = "debris_field" });
        GameRun.Run("click Wait\nwait 60\nclick Choose Action");
        Click(OverlayHandler.current.itemChooseInventory.childItems.First(c => c.name == "Do nothing for now."));
        Click(CloseButton(OverlayHandler.current.eventWindow));
        Assert.DoesNotContain("Begin Scan", GameRun.Run("click Navigation\nscreen"));
        GameRun.Run("click Event\nclick Choose Action");
        Click(OverlayHandler.current.itemChooseInventory.childItems.First(c => c.name == "Try to navigate out of the debris field."));
        Click(CloseButton(OverlayHandler.current.eventWindow));
        // A distress signal: threatening the crew hands over their cargo, shown in the loot container.
        GameMaster.current.shipManager.StartTransit(0, new OverworldSpace { displayName = "Distress Signal", identifier = "distree_signal" });
        GameRun.Run("click Wait\nwait 60\nclick Choose Action");
        Click(OverlayHandler.current.itemChooseInventory.childItems.First(c => c.name.StartsWith("(Hostile)")));
        GameItem loot = UnityEngine.Object.FindObjectsOfType<TreeNodeRender>().Select(r => r.FindParentElement()).OfType<GameItem>()
            .First(i => i.identifier == "red_injector" && i.parentInventory?.GetParentItem()?.contentWindow?.IsVisible() == true).parentInventory.GetParentItem();
        Assert.Contains(GraphUtils.FindAllChildrenType<GameItem>(loot.contentWindow), i => i.identifier == "bandage_item");
        Click(CloseButton(loot.contentWindow));
        OverlayHandler.current.CreateNav(scan);

        // Scan, fly to the station, wait out the trip and dock: the raid starts in the station's dock.
        GameRun.Run("click Navigation\nclick Begin Scan\nwait 240\nclick " + station.displayName + "\nclick Confirm\nwait 60\nclick @\nwait 60\nclick Dock\nclick Confirm\nwait 60");
        RaidManager raid = GameMaster.current.raidManager;
        Assert.Equal(station.generatedStation.startRoom.displayName, raid.currentRoom?.displayName);

        // A door to a room with enemies (two clicks: arm, then activate), and a shot on Benjamin's turn.
        GameItem door = raid.currentRoom.connections.First(c => c.Value.type == Room.Type.NPC && c.Value.IsNPCHostile()).Key;
        Click(door);
        Click(door);
        GameRun.Run("wait 60");
        Assert.True(raid.IsInCombat());
        GameCharacterItem benjamin = raid.playerParty.GetCharacterItems().Single();
        // Benjamin's turn, once the enemies' moves have played out (they hold the mouse meanwhile): his gun on one of them.
        GameCharacterItem pirate = null;
        for (int i = 0; i < 40 && pirate == null; i++)
        {
            GameRun.Run("wait 30");
            if (raid.combatMaster.combatManager.currentPlayingEntity == benjamin)
                pirate = raid.currentRoom.npcParty.GetCharacterItems()
                    .FirstOrDefault(p => RenderHandler.RaycastElement<GameItem>(Commands.Centre(p.characterBackground.rectTransform)) == p);
        }
        Click(GraphUtils.FindAllChildrenType<GameItem>(benjamin.contentWindow).First(g => g.identifier == "glock_receiver2"));
        GameRun.Run("click " + Point(Commands.Centre(pirate.characterBackground.rectTransform)));
        for (int i = 0; i < 40 && !OverlayHandler.current.logWindow.IsVisible(); i++) GameRun.Run("wait 30\nclick Log");
        string log = GameRun.Run("screen");
        Assert.Contains("Benjamin attempt to use Antique Improved Handgun", log);
        Assert.True(log.Contains(" damage.") || log.Contains("missed") || log.Contains("dodged"), log);

        // Each trip saved the ship: Continue from the title brings it back, crew aboard.
        GameRun.Run("load " + Scenes.LegacyTitle + "\nclick Start\nwait 30\nclick Continue\nwait 60");
        Assert.Contains("Sok-27C", GameRun.Run("screen"));
        Assert.Contains(benjamin.identifier, GraphUtils.FindChildrenType<GameCharacterItem>(GameMaster.current.shipManager.ship).Select(c => c.identifier));
        Assert.Empty(GameRun.Errors());
    }

    [Fact]
    public void ACraftingTableFromTheDebugSpawnerScrapsAWrenchIntoASteelSheet()
    {
        string data = MetaJobTests.Store(DevTools.MARKER_FILE);
        GameRun.Run("key F9\nclick Open Debug Spawner\ntype wrench_orange\nwait 40");
        ClickCell("wrench_orange");
        GameRun.Run("click closeButton\nclick Open Debug Spawner\n" + string.Concat(Enumerable.Repeat("key Backspace\n", 13)) + "type crafting_table\nwait 40");
        ClickCell("crafting_table");
        GameRun.Run("click closeButton\nclick closeButton");
        File.Delete(Path.Combine(data, DevTools.MARKER_FILE));
        GameItem table = EmporiumEntry.Instance.invElement.childItems.First(i => i.identifier == "crafting_table");
        GameItem wrench = EmporiumEntry.Instance.invElement.childItems.First(i => i.identifier == "wrench_orange");

        // A double click opens the table; the wrench goes into its input, the recipe is chosen and crafted.
        Click(table);
        Click(table);
        GameGridInventory input = GraphUtils.FindAllChildrenType<GameGridInventory>(table.contentWindow).Single();
        GameSlotInventory output = GraphUtils.FindAllChildrenType<GameSlotInventory>(table.contentWindow).Single();
        GameRun.Run("drag " + Point(Commands.Centre(((GameItemElement)wrench).rectTransform)) + " to " + Point(Middle(input)) + "\nclick Choose");
        Click(OverlayHandler.current.itemChooseInventory.childItems.First(c => c.name == "Scrap: Wrench"));
        GameRun.Run("click Craft");

        Assert.Equal(0, input.childItems.Count);
        Assert.Equal("steel_sheet", output.childItems.Single().identifier);
        Assert.Empty(GameRun.Errors());
    }

    static OverworldStation NewVoyageNearAStationWithEnemies()
    {
        // The scan is rolled as the voyage starts: a seeded roll per try, until one holds such a station.
        for (int seed = 1; seed <= 8; seed++)
        {
            GameRun.Run((seed > 1 ? "load " + Scenes.LegacyTitle + "\n" : "") + "click Start\nwait 30\nclick New Game\nclick Next\nclick Next");
            Scenario scenario = GameMaster.current.menuManager.selectedScenario;
            GameItem benjamin = scenario.selectableCharacters.childItems.First(c => c.identifier == "benjamin");
            GameSlotInventory seat = GraphUtils.FindAllChildrenType<GameSlotInventory>(scenario.ship).First(s => s.mayInventoryAddItemFunc?.Invoke(benjamin, s) == true);
            GameRun.Run("drag " + Point(Commands.Centre(((GameItemElement)benjamin).rectTransform)) + " to " + Point(Middle(seat)) + "\nclick Next\nclick Begin!");
            UnityEngine.Random.InitState(seed);
            GameRun.Run("click Confirm\nwait 60");
            OverworldStation station = NavigationHelper.currentScannedEncounters.OfType<OverworldStation>()
                .FirstOrDefault(s => s.generatedStation.startRoom.connections.Values.Any(r => r.type == Room.Type.NPC && r.IsNPCHostile()));
            if (station != null) return station;
        }
        throw new Xunit.Sdk.XunitException("no scan of eight held a station with enemies next to its dock");
    }

    static void Click(GameItem item) => GameRun.Run("click " + Point(Commands.Centre(((GameItemElement)item).rectTransform)));

    /// <summary>The spawner's cell for an identifier: the icon above its name.</summary>
    static void ClickCell(string identifier)
    {
        TMPro.TMP_Text name = UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>()
            .First(t => t.text == identifier && t.GetComponentInParent<TMPro.TMP_InputField>() == null);
        GameRun.Run("click " + Point(Commands.Centre(name.transform.parent.GetComponentsInChildren<Image>().First(i => i.raycastTarget).rectTransform)));
    }

    /// <summary>A window's close button: its top-right clickable part.</summary>
    static RectTransform CloseButton(PixelWindow window)
        => window.handler.transform.Cast<Transform>().Select(t => t.GetComponent<Image>()).Where(i => i != null && i.enabled && i.raycastTarget)
            .OrderBy(i => Commands.Centre(i.rectTransform).x + Commands.Centre(i.rectTransform).y).Last().rectTransform;

    static void Click(RectTransform rect) => GameRun.Run("click " + Point(Commands.Centre(rect)));

    /// <summary>The middle of a window element, whose rect is its top-left corner and whose size is in canvas units.</summary>
    static Vector2 Middle(PixelElement element)
        => (Vector2)element.rectTransform.position + new Vector2(element.widthPixels, -element.heightPixels) * element.rectTransform.lossyScale.x / 2f;

    static string Point(Vector2 p) => ((int)p.x).ToString(CultureInfo.InvariantCulture) + "," + ((int)p.y).ToString(CultureInfo.InvariantCulture);
}
