using UnityEngine;

/// <summary>
/// Reports when a PaperUI panel is hidden or destroyed to the PaperUI that owns it.
/// </summary>
public class PaperUIPanel : MonoBehaviour
{
    /// <summary>The PaperUI that is told when this panel is hidden or destroyed.</summary>
    public PaperUI owner;

    private static bool quitting;
    private void OnApplicationQuit() { quitting = true; }

    private void OnDisable()
    {
        // Scene unloads and app-quit teardown disable everything at once; only a
        // per-object disable (like the store close) is worth reporting.
        if (quitting || owner == null) return;
        if (!gameObject.scene.isLoaded) return;
        owner.NotifyHidden();
    }

    private void OnDestroy()
    {
        if (quitting || owner == null) return;
        // Reports whether the panel was still active in a loaded scene when destroyed, so a
        // destroy while shown differs from one after hiding.
        owner.NotifyDestroyed(gameObject.activeSelf && gameObject.scene.isLoaded);
    }
}
