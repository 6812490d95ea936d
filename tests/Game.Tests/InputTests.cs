using System.Linq;
using Xunit;

// The store's mouse and key input as the player gives it: double clicks open machines (J29 blender, J31 hydroponics,
// J35 intake hopper), a right click opens an item's menu and a modifier click quick-moves an item (J39), a held Shotgun
// raises the arm (J16), the magnifier looks at the customer (J9).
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
    }

    [Fact]
    public void ACtrlClickQuickMovesAnItemAndARightClickOpensItsMenu()
    {
        AfterhoursItemsTests.Store();
        GameItem scrap = Stock("scrap_metal");
        GameRun.Run("click LeftControl+" + GameRun.At(scrap)); // quick_move_inventory: from the inventory to storage
        Assert.Contains(scrap, EmporiumEntry.Instance.backInvinvElement.childItems);

        GameItem dossier = EmporiumEntry.Instance.dossier;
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
