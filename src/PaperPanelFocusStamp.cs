using UnityEngine;

/// <summary>
/// Focus stamp for a panel. Whenever the panel becomes active its stamp is
/// refreshed, so panels can compare stamps to learn which of them is the
/// most recently opened one.
/// </summary>
public class PaperPanelFocusStamp : MonoBehaviour
{
    public long stamp;

    private void OnEnable()
    {
        Bump();
    }

    public void Bump()
    {
        stamp = PixelWindow.NextFocusStamp();
        UIFamilyLayer.BringPanelsToFront();
    }

    /// <summary>Returns 0 for panels that have never been opened.</summary>
    public static long GetStamp(GameObject panel)
    {
        if (panel == null) return 0;
        PaperPanelFocusStamp s = panel.GetComponent<PaperPanelFocusStamp>();
        return s != null ? s.stamp : 0;
    }

    /// <summary>
    /// Refresh a panel's stamp, adding the component if the panel has none,
    /// and move the panel to the end of its siblings.
    /// </summary>
    public static void BumpPanel(GameObject panel)
    {
        if (panel == null) return;
        PaperPanelFocusStamp s = panel.GetComponent<PaperPanelFocusStamp>();
        if (s == null)
        {
            // On an active panel, AddComponent runs OnEnable, which already bumps. The Bump below
            // repeats that and also covers an inactive panel.
            s = panel.AddComponent<PaperPanelFocusStamp>();
        }
        s.Bump();
        // In Unity UI the last sibling renders above its siblings.
        panel.transform.SetAsLastSibling();
    }
}
