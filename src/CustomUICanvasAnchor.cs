using UnityEngine;

/// <summary>
/// Marks where custom windows should be parented inside the game. Add one per UI canvas you
/// want to use as a target (front/paper/rear panels, the meta panel pages, the main menu
/// panel); CustomUIManager resolves <c>layerId</c> to this anchor's RectTransform and parents
/// windows there so they inherit the right canvas, sorting and scaling.
/// </summary>
public class CustomUICanvasAnchor : MonoBehaviour
{
    [Tooltip("Layer id custom windows use to target this canvas, e.g. front / paper / rear / meta / menu")]
    public string layerId;

    [Tooltip("Optional: parent for custom windows. Defaults to this object's RectTransform.")]
    public RectTransform customRoot;

    [Header("Game scene integration")]
    [Tooltip("Add a StoreUI component to custom windows created on this layer, tying them into game scene conventions (hover detection, sibling ordering). Leave off on the main menu anchor: StoreUI needs StoreUIManager.")]
    public bool attachStoreUI;

    [Tooltip("Value for StoreUI.isPaperUI on attached windows. Enable on the paper canvas anchor.")]
    public bool isPaperUI;

    /// <summary>
    /// Falls back to this object's RectTransform when no customRoot is set.
    /// </summary>
    public RectTransform Root => customRoot != null ? customRoot : transform as RectTransform;

    private void OnEnable()
    {
        // Registration follows the enabled state. A disabled anchor, or one being destroyed, is
        // unregistered through OnDisable, so the manager only sees live anchors.
        CustomUIManager.RegisterAnchor(this);
    }

    private void OnDisable()
    {
        CustomUIManager.UnregisterAnchor(this);
    }
}
