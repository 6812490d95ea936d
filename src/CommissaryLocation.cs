/// <summary>
/// The Commissary — a shop open in the evening, with its own scene and panel on the map.
/// </summary>
public class CommissaryLocation : AfterhourLocation
{
    public override string Id { get { return COMMISSARY; } }
    public override string GetTitle() { return LocHelper.GetLocalizedUI("commissary_title"); }
    /// <summary>
    /// Null until the map UI exists.
    /// </summary>
    public override UnityEngine.GameObject StageObject { get { return MapUIManager.Instance != null ? MapUIManager.Instance.commissaryScene : null; } }
    public override UnityEngine.GameObject PanelObject { get { return MapUIManager.Instance != null ? MapUIManager.Instance.UICommissaryPanel : null; } }

    // Discovered once the stamp has been introduced, unless a starting perk bans the Commissary.
    public override bool IsDiscovered() { return PlayerStore.Instance != null && PlayerStore.Instance.isStampIntroduced && !StartingPerk.IsBannedCommissary(); }

    public override void BuildPanel(CustomUIBuilder builder)
    {
        builder.AddButton(LocHelper.GetLocalizedUI("afterhour_trade_action"),
            () => CommissaryUIManager.Instance.OpenUI());
    }

    /// <summary>Walking away closes the Commissary's UI.</summary>
    public override void Leave()
    {
        // Runs on every walk away, whether or not the trade UI was opened from the panel.
        CommissaryUIManager.Instance.CloseUI();
    }
}
