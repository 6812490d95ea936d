using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The store's mouse and key input as the player gives it: double clicks open machines (J29 blender, at one size before
// and after the shutter opens, used after the chem scanner's panel; J31 hydroponics, J35 intake hopper), a right click
// opens an item's menu and a modifier click quick-moves an item (J39), a held Shotgun raises the arm (J16), the
// magnifier looks at the customer, the water scanner's and test strip's panels close and free the props (J9).
public class InputTests
{
    static GameItem Stock(string id)
    {
        GameItem item = DirectoryMaster.Item(id, true);
        GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, item);
        GameRun.Run("wait 2");
        return item;
    }

    /// <summary>Opens the shutter and rings a wanted man (arrestable and dismissable) to the counter.</summary>
    static void WantedManAtTheCounter(PlayerStore ps)
    {
        GameRun.Run("click StoreShutterButton\nwait 200");
        ps.storeClientManager.clientStack.Insert(0, StoreClientListWanted.CreateWanted1());
        GameRun.Run("click StoreBell\nwait 120");
        Assert.Equal("wanted1", ps.currentClientInstance.GetClientBlueprint().identifier);
    }

    [Fact]
    public void DoubleClickingAMachineOpensItsWindow()
    {
        AfterhoursItemsTests.Store();
        GameItem bay = Stock("hydroponic"), blender = Stock("blender"), intake = Stock("intake_hopper");
        GameRun.Run("click " + GameRun.At(bay) + "\nwait 30");
        Assert.False(bay.contentWindow.IsVisible()); // one click only picks it up
        GameRun.DoubleClick(bay);
        GameRun.DoubleClick(blender);
        Assert.True(bay.contentWindow.IsVisible());
        Assert.True(blender.contentWindow.IsVisible());
        GameRun.DoubleClick(intake);
        Assert.NotNull(CustomUIManager.Instance.GetWindow(HopperHelper.INTAKE_ID));
        // Its "Add items" pick prompt shows by the pointer over an item (the dossier, clear of the window), inside the
        // screen and above the hopper's window; a second click on the button ends the pick.
        GameItem dossier = EmporiumEntry.Instance.dossier;
        GameRun.Run("click toggle_filter_1\nclick button_add_items\nmouse " + GameRun.At(dossier).Replace(',', ' ') + "\nwait 5");
        string prompt = LocHelper.GetLocalizedMechanic("mech_hopper_pick_add", new object[] { dossier.GetDisplayName(true) });
        string picking = GameRun.Run("screen");
        Match shown = Regex.Match(picking, @"\[(-?\d+),(-?\d+) (\d+)x(\d+)\] TextMeshProUGUI """ + Regex.Escape(prompt) + "\"");
        Assert.True(shown.Success, picking);
        int[] r = Enumerable.Range(1, 4).Select(i => int.Parse(shown.Groups[i].Value)).ToArray();
        Assert.True(GameRun.OnScreen(new Rect(r[0], r[1], r[2], r[3])), shown.Value);
        Assert.True(shown.Index > picking.IndexOf("custom_window_intake_hopper"), picking);
        GameRun.Run("click button_add_items");

        // The blender's window is drawn at one size, on the screen, before and after the shutter opens.
        Rect closed = Drawn(blender.contentWindow);
        Assert.True(GameRun.OnScreen(closed), closed.ToString());
        GameRun.Run("key Escape\nkey Escape\nkey Escape\nclick StoreShutterButton\nwait 200");
        Assert.Equal(PlayerStore.StoreState.OPEN, PlayerStore.Instance.storeState);
        Assert.False(blender.contentWindow.IsVisible() || bay.contentWindow.IsVisible());
        GameRun.DoubleClick(blender);
        Assert.Equal(closed, Drawn(blender.contentWindow));

        // The chem scanner pointed at a container shows its readings in a paper panel; Escape closes the panel, not
        // the blender's window, and so does the panel's Close.
        GameItem scanner = Stock("chem_scanner"), jug = Stock("water_jug");
        ChemicalHelper.SetChemContentUL(jug, "water", 1000);
        ChemScannerUIManager chem = ChemScannerUIManager.Instance;
        GameRun.Run("drag " + GameRun.At(scanner) + " " + GameRun.At(jug));
        string screen = GameRun.Run("screen");
        foreach (string reading in new[] { chem.productNameTMP.text, chem.contaminantTMP.text, chem.totalVolumeTMP.text })
            Assert.Contains("\"" + reading.Replace("\n", "\\n") + "\"", screen);
        GameRun.Run("key Escape");
        Assert.False(chem.panel.activeSelf);
        Assert.True(blender.contentWindow.IsVisible());
        GameRun.Run("drag " + GameRun.At(scanner) + " " + GameRun.At(jug) + "\nclick chemScannerCloseButton");
        Assert.False(chem.panel.activeSelf);

        // Then the blender takes the container, and the container dragged out of its window into the stock's free
        // top-right cell lands there, where the pointer finds it.
        GameRun.Run("drag " + GameRun.At(jug) + " " + GameRun.At(blender));
        Assert.Same(blender, jug.parentInventory.GetParentItem());
        Rect stock = GameRun.Drawn(EmporiumEntry.Instance.invElement.inner.transform);
        float cell = EmporiumEntry.Instance.invElement.inner.rectTransform.lossyScale.x * UISettings.current.gridSize;
        string free = Mathf.RoundToInt(stock.xMax - cell / 2f) + "," + Mathf.RoundToInt(stock.yMax - cell / 2f);
        GameRun.Run("drag " + GameRun.At(jug) + " " + free);
        Assert.Same(EmporiumEntry.Instance.invElement, jug.parentInventory);
        Assert.Equal(free, GameRun.At(jug));
        Assert.DoesNotContain("item_water_jug_name", GameRun.Run("mouse 1700 700\nscreen"));
        Assert.Contains("item_water_jug_name", GameRun.Run("mouse " + free.Replace(',', ' ') + "\nwait 30\nscreen"));
        // An item's tooltip is drawn inside the screen.
        GameRun.Run("mouse " + GameRun.At(bay).Replace(',', ' ') + "\nwait 30");
        Rect tip = GameRun.Drawn(Commands.Find("item_hydroponic_name"));
        Assert.True(GameRun.OnScreen(tip), tip.ToString());

        // The water scanner and a test strip used on the container show their readings in paper panels; Escape closes
        // the scanner's, each Close its own, and a prop takes the click after them.
        GameItem aquascan = Stock("aquascan"), strip = Stock("water_test_strip");
        WaterScannerUIManager water = WaterScannerUIManager.Instance;
        GameRun.Run("drag " + GameRun.At(aquascan) + " " + GameRun.At(jug));
        Assert.Contains("\"" + water.contaminantTMP.text.Replace("\n", "\\n") + "\"", GameRun.Run("screen"));
        GameRun.Run("key Escape");
        Assert.False(water.panel.activeSelf);
        GameRun.Run("drag " + GameRun.At(aquascan) + " " + GameRun.At(jug) + "\nclick waterScannerCloseButton\ndrag " + GameRun.At(strip) + " " + GameRun.At(jug));
        Assert.False(water.panel.activeSelf);
        Assert.Contains("\"" + WaterStripUIManager.Instance.purityTMP.text + "\"", GameRun.Run("screen"));
        GameRun.Run("click waterStripCloseButton\nclick StoreNotebook");
        Assert.False(WaterStripUIManager.Instance.panel.activeSelf);
        Assert.True(NotebookUIManager.Instance.panelObject.activeSelf);
    }

    /// <summary>Where a window is drawn: its top-left corner's screen point (y up), less its height, and its size in screen pixels.</summary>
    static Rect Drawn(PixelWindow window)
    {
        float scale = window.rectTransform.lossyScale.x;
        Vector3 corner = window.rectTransform.position;
        return new Rect(corner.x, corner.y - window.heightPixels * scale, window.widthPixels * scale, window.heightPixels * scale);
    }

    [Fact]
    public void ACtrlClickQuickMovesAnItemAndARightClickOpensItsMenu()
    {
        AfterhoursItemsTests.Store();
        GameItem scrap = Stock("scrap_metal");
        GameRun.Run("click LeftControl+" + GameRun.At(scrap)); // quick_move_inventory: from the inventory to storage
        Assert.Contains(scrap, EmporiumEntry.Instance.backInvinvElement.childItems);

        // The menu opens under the pointer, inside the screen; a right-click on a second item opens that item's menu.
        GameItem dossier = EmporiumEntry.Instance.dossier, bay = Stock("hydroponic");
        GameRun.Run("rclick " + GameRun.At(bay));
        Rect menu = Drawn(Commands.Find("ContextMenuNode").GetComponent<TreeNodeRender>().window);
        Vector2 pointer = Commands.Centre(((GameItemElement)bay).background.rectTransform);
        Assert.True(GameRun.OnScreen(menu) && menu.Contains(pointer) && pointer.x - menu.xMin < 20f && menu.yMax - pointer.y < 20f, menu + " " + pointer);
        GameRun.Run("rclick " + GameRun.At(dossier));
        Assert.Contains("handler_btn_open", GameRun.Run("screen"));
        GameRun.Run("click handler_btn_open");
        Assert.True(dossier.contentWindow.IsVisible());
        Assert.DoesNotContain("handler_btn_open", GameRun.Run("screen"));
    }

    [Fact]
    public void HoldingTheShotgunRaisesTheArmAndARightClickLowersIt()
    {
        PlayerStore ps = AfterhoursItemsTests.Store();
        WantedManAtTheCounter(ps);
        GameRun.Run("click Shotgun\nwait 30");
        Assert.False(StoreUIManager.Instance.isShootingMode); // a plain click asks for the hold
        GameRun.Run("hold Shotgun 30\nwait 30");
        Assert.True(StoreUIManager.Instance.isShootingMode);
        GameRun.Run("rclick 960,540\nwait 30");
        Assert.False(StoreUIManager.Instance.isShootingMode);
    }

    [Fact]
    public void TheMagnifierLooksAtTheCustomerAndARightClickLeavesIt()
    {
        PlayerStore ps = AfterhoursItemsTests.Store();
        WantedManAtTheCounter(ps);
        int errors = GameRun.Errors().Count;
        GameRun.Run("click StoreMagnifyingGlass\nwait 30\nmouse 300 300\nwait 30\nclick 960,540\nwait 30");
        Assert.True(StoreUIManager.Instance.isMagnifyingMode);
        GameRun.Run("rclick 960,540\nwait 30");
        Assert.False(StoreUIManager.Instance.isMagnifyingMode);
        Assert.Empty(GameRun.Errors().Skip(errors));
    }
}
