using TMPro;
using UnityEngine;

/// <summary>
/// ExecuteAlways keeps the width updated in edit mode too.
/// </summary>
[ExecuteAlways]
public class DialogBubbleWidth : MonoBehaviour
{
    public float maxWidth = 400f;
    public TextMeshProUGUI tmp;
    public UnityEngine.UI.LayoutElement layoutElement;

    void LateUpdate()
    {
        // A height of 0 still allows us to get the preferred width
        float preferredWidth = tmp.GetPreferredValues(tmp.text, maxWidth, 0f).x;
        // Capped at maxWidth, so a 120-wide line stays 120 and a long one gets 400.
        layoutElement.preferredWidth = Mathf.Min(preferredWidth, maxWidth);
    }
}
