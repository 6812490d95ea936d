/*
 * Implements the scavenging location on the native scavenging scene and panel. Arrive resets the
 * scavenge state, and every tick keeps either the native HUD or the custom panel's labels current
 * while the storyline watches the afterhour inventory. BuildPanel creates three labels keyed by
 * fixed IDs and a Scavenge button, keeping the window handle so RefreshLabels can find those
 * labels again. The location counts as discovered when there is no PlayerStore or the player is
 * not maimed.
 */
using UnityEngine;

/// <summary>
/// The scavenging location. Reuses the native scavenging scene and panel; the
/// custom panel offers a single Scavenge button and shows the remaining attempts
/// and the wound chances.
/// </summary>
public class DumpingGroundLocation : AfterhourLocation
{
    /// <summary>
    /// Element IDs for the labels created in BuildPanel and updated in RefreshLabels.
    /// </summary>
    private const string ATTEMPTS = "afterhour_attempts";
    private const string MINOR = "afterhour_minor";
    private const string MAJOR = "afterhour_major";

    private CustomUIWindow panel;

    public override string Id { get { return DUMPING_GROUND; } }

    public override string GetTitle() { return LocHelper.GetLocalizedUI("ui_transit_dumping_ground"); }

    public override GameObject StageObject { get { return MapUIManager.Instance == null ? null : MapUIManager.Instance.scavengingScene; } }

    public override GameObject PanelObject { get { return MapUIManager.Instance == null ? null : MapUIManager.Instance.UIScavengingPanel; } }

    public override bool AllowsHazardousWaste { get { return true; } }

    public override bool IsDiscovered() { return PlayerStore.Instance == null || !StartingPerk.IsMaimed(); }

    public override bool CountsDumpedWaste { get { return true; } }

    public override void Arrive()
    {
        // Fresh visit to the Dumping Ground: reset the scavenge state, then sync
        // the native scavenging HUD to the new values.
        ScavHelper.ResetScavenging();
        MapUIManager.Instance.UpdateScavUI();
        SerpicoStoryline.OnArriveDumpingGround();
    }

    public override void Tick()
    {
        // When the native panel exists its HUD is refreshed, and otherwise the custom labels are
        // refreshed.
        if (PanelObject != null)
            MapUIManager.Instance.UpdateScavUI();
        else
            RefreshLabels();
        SerpicoStoryline.TickDumpingGround(EmporiumEntry.Instance.afterhourInventory);
    }

    public override void Leave()
    {
        SerpicoStoryline.OnLeaveDumpingGround(EmporiumEntry.Instance.afterhourInventory);
    }

    public override void BuildPanel(CustomUIBuilder builder)
    {
        panel = builder.Handle;
        builder.AddLabel("", ATTEMPTS);
        builder.AddLabel("", MINOR);
        builder.AddLabel("", MAJOR);
        builder.AddSpace(8f);
        builder.AddButton(LocHelper.GetLocalizedUI("afterhour_scavenge_action"), OnScavenge, null);
        // Fills the labels right away so the panel does not open with empty text.
        RefreshLabels();
    }

    private void OnScavenge()
    {
        ScavHelper.ScavengeDumpingGrounds();
        RefreshLabels();
    }

    private void RefreshLabels()
    {
        // Does nothing before BuildPanel has run or after the window is gone.
        if (panel == null || !panel.IsAlive)
            return;

        // A fresh wound replaces the remaining-attempts text.
        string attempts = PlayerStore.Instance.healthData.isWoundedFresh
            ? LocHelper.GetLocalizedMechanic("afterhour_attempts_wounded")
            : LocHelper.GetLocalizedMechanic("afterhour_attempts_remaining", ScavHelper.GetScavTimeLeft());

        // Chances are formatted with two decimals, so 12.5 becomes "12.50".
        string minor = LocHelper.GetLocalizedMechanic("afterhour_minor_wound_chance", ScavHelper.GetMinorWoundChance().ToString("F2"));
        string major = LocHelper.GetLocalizedMechanic("afterhour_major_wound_chance", ScavHelper.GetMajorWoundChance().ToString("F2"));

        SetIfChanged(ATTEMPTS, attempts);
        SetIfChanged(MINOR, minor);
        SetIfChanged(MAJOR, major);
    }

    /// <summary>
    /// Skips a missing element or one with no text component, and only writes when the text
    /// differs, so each tick does not reassign the same string.
    /// </summary>
    private void SetIfChanged(string id, string text)
    {
        CustomUIElement el = panel.Get(id);
        if (el != null && el.text != null && el.text.text != text)
            el.SetText(text);
    }
}
