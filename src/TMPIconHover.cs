using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Hover tooltips for &lt;link="id"&gt; marks in a TextMeshPro text (the "i" info glyphs of option and
/// config labels). Owners register the tooltip under the link id in <see cref="CustomLinks"/>; while
/// the pointer is over the text, the link under it is looked up and its tooltip shown through
/// <see cref="TooltipManager"/>. The text must be a raycast target.
/// </summary>
public class TMPIconHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>Tooltip text by link id, shared by every text; resolved when shown, so it may change.</summary>
    public static readonly Dictionary<string, Func<string>> CustomLinks = new Dictionary<string, Func<string>>();

    private TMP_Text text;
    private bool hovered;
    private string shownLink;

    private void Awake()
    {
        text = GetComponent<TMP_Text>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hovered = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hovered = false;
        Hide();
    }

    private void OnDisable()
    {
        hovered = false;
        Hide();
    }

    private void Update()
    {
        if (!hovered || text == null) return;
        Canvas canvas = text.canvas;
        Camera camera = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
        int index = TMP_TextUtilities.FindIntersectingLink(text, Input.mousePosition, camera);
        string linkId = index >= 0 ? text.textInfo.linkInfo[index].GetLinkID() : null;
        if (linkId == null || !CustomLinks.TryGetValue(linkId, out Func<string> tooltip) || tooltip == null)
        {
            Hide();
            return;
        }
        if (linkId == shownLink) return;
        string message;
        // A throwing tooltip callback shows nothing rather than breaking the hover.
        try { message = tooltip(); }
        catch (Exception e) { Debug.LogWarning("[TMPIconHover] tooltip '" + linkId + "' threw: " + e.Message); message = null; }
        if (string.IsNullOrEmpty(message) || TooltipManager._instance == null) { Hide(); return; }
        shownLink = linkId;
        TooltipManager._instance.SetAndShowTooltip(message, this);
    }

    private void Hide()
    {
        if (shownLink == null) return;
        shownLink = null;
        if (TooltipManager._instance != null) TooltipManager._instance.HideTooltip(this);
    }
}
