/*
 * Defines an afterhour location that reuses the upgrade store scene and the upgrade merchant
 * panel. It becomes discovered once the client is introduced or the intro is skipped, and it is
 * hidden while the perk is unlocked. Arrive sets the player location, creates a clickable tablet
 * on the stage the first time, opens the front and back inventories, and fills the counter with
 * the inventor's normal or special stock. Leave closes the negotiation UI, pulls out player-owned
 * items, clears both inventories, and returns the owned items and any ground items to the back
 * inventory.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Afterhour location at Dr. Jackson's counter. Hidden once the LLAVOIDED perk
/// has been unlocked.
/// </summary>
public class DrJacksonLocation : AfterhourLocation
{
    /// <summary>
    /// Local offset and collider size of the tablet relative to the stage transform.
    /// </summary>
    private const float SHEET_X = -2.6f;
    private const float SHEET_Y = 1.35f;
    private const float SHEET_WIDTH = 0.9f;
    private const float SHEET_HEIGHT = 1f;

    /// <summary>
    /// Created once and kept under the stage. Unity's null check also treats a destroyed object as
    /// null, so a replaced stage gets a new tablet.
    /// </summary>
    private GameObject sheetTablet;

    public override string Id { get { return DR_JACKSON; } }

    public override string GetTitle() { return LocHelper.GetLocalizedClientName("name_dr._jackson"); }

    public override GameObject StageObject { get { return MapUIManager.Instance == null ? null : MapUIManager.Instance.upgradeStoreScene; } }

    public override GameObject PanelObject { get { return MapUIManager.Instance == null ? null : MapUIManager.Instance.UIUpgradeMerchantPanel; } }

    public override bool ShowsStoreCounters { get { return true; } }

    public override bool IsDiscovered()
    {
        return PlayerStore.Instance != null && (PlayerStore.Instance.storeClientData.isJacksonIntroduced || PlayerStore.Instance.skipIntro) && !StoreReputation.IsPerkUnlocked("LLAVOIDED");
    }

    /// <summary>
    /// w / 100 uses integer division, so widths are truncated before scaling. For w = 1920 and h =
    /// 1080 the result is (19 × 78.5, -100) = (1491.5, -100).
    /// </summary>
    public override Vector2? GetFrontCounterPosition(int w, int h) { return new Vector2(w / 100 * 78.5f, -(h / 100 * 10)); }

    /// <summary>
    /// With the same integer steps, w = 1920 and h = 1080 give (960 - 342, -550) = (618, -550).
    /// </summary>
    public override Vector2? GetBackCounterPosition(int w, int h) { return new Vector2(w / 2 - w / 100 * 18f, -(h / 100 * 55f)); }

    public override string GetLeaveWarning() { return LocHelper.GetLocalizedMechanic("afterhour_jackson_warning"); }

    // ---------- sheet tablet ----------

    private void EnsureSheetTablet()
    {
        GameObject stage = StageObject;
        // Returns early if a tablet already exists or there is no stage to attach it to.
        if (sheetTablet != null || stage == null) return;
        sheetTablet = new GameObject("DrJacksonTablet");
        // Passing false keeps the local position below relative to the stage instead of preserving
        // the world position.
        sheetTablet.transform.SetParent(stage.transform, false);
        sheetTablet.transform.localPosition = new Vector3(SHEET_X, SHEET_Y, 0f);
        BoxCollider2D col = sheetTablet.AddComponent<BoxCollider2D>();
        col.size = new Vector2(SHEET_WIDTH, SHEET_HEIGHT);
        Interactable inter = sheetTablet.AddComponent<Interactable>();
        inter.isControlable = false;
        inter.doNotOutline = true;
        sheetTablet.AddComponent<StoreTablet>();
        sheetTablet.AddComponent<TooltipContainer>();
    }

    public override void Arrive()
    {
        MapUIManager map = MapUIManager.Instance;
        PlayerStore.Instance.playerLocation = PlayerStore.PlayerLocation.INVENTOR;

        EnsureSheetTablet();

        EmporiumEntry.Instance.frontInvWindow.Show();
        EmporiumEntry.Instance.backInvWindow.Show();
        map.TransferBackInvToCounter();
        EmporiumEntry.Instance.ExpandFrontCounterGrid();
        // During the special_stock event the counter gets the special stock in place of the normal
        // inventory.
        if (AfterhourEvents.IsActive("special_stock"))
        {
            StoreClientList.PlaceInventorSpecialStock();
        }
        else
        {
            StoreClientList.PlaceInventorInventory(false);
        }
        map.ActivateClientOutsideStore();
        StoreUIManager.Instance.SetClientPositionToDrJackson();
        StoreUIManager.Instance.storeCreditDisplay.creditDisplayText.gameObject.SetActive(true);
        map.SetCreditDisplayPositionToDrJackson();

        // Resets the day counter since the last upgrade browse on every visit.
        PlayerStore.Instance.daySinceLastBrowseUpgrade = 0;
    }

    public override void Leave()
    {
        MapUIManager map = MapUIManager.Instance;
        NegociationUIManager.Instance.CloseUI();

        // Collect owned items out of Dr. Jackson's inventory before clearing, then
        // hand them back to the back inv together with whatever is on the ground.
        List<GameItem> ownedFromJackson = new List<GameItem>();
        foreach (GameGridInventory box in new GameGridInventory[] { EmporiumEntry.Instance.frontInvinvElement, EmporiumEntry.Instance.backInvinvElement })
        {
            foreach (GameItem item in box.childItems)
            {
                if (GeneralHelper.IsItemOwned(item))
                {
                    item.CloseContentWindow(true);
                    box.Expel(item);
                    ownedFromJackson.Add(item);
                }
            }
        }

        // These clears run after the owned items have been expelled and before the owned and
        // ground items are handed back.
        EmporiumEntry.Instance.ResetFrontCounterGrid();
        EmporiumEntry.Instance.ClearFrontInv();
        EmporiumEntry.Instance.ClearBackInv(true);

        map.TransferCounterToBackInv();

        foreach (GameItem item in ownedFromJackson)
        {
            Debug.Log("Adding owned item left on Dr. Jackson's counter to back inv: " + item.name);
            GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvWindow, item);
        }

        foreach (GameItem item in EmporiumEntry.Instance.afterhourInventory.childItems)
        {
            Debug.Log("Adding item left on ground to back inv: " + item.name);
            GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvWindow, item);
        }

        map.ResetCreditDisplayPosition();
        map.DeactivateClientOutsideStore();
    }
}
