using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls a progress bar's fill.
///
/// A filled-type fill Image is clipped by fillAmount; any other fill Image is
/// scaled along X instead, so the visible region is always [0, fill] of the
/// full width.
/// </summary>
public class CustomUIProgressBar : MonoBehaviour
{
    public Image fillImage;

    [Tooltip("Optional text over the bar, e.g. \"45%\".")]
    public TextMeshProUGUI label;

    public void SetProgress(float normalized)
    {
        // Out-of-range input is clamped: 1.5 fills fully and -0.2 empties.
        normalized = Mathf.Clamp01(normalized);
        if (fillImage != null)
        {
            // Unity's typed Image refs read destroyed lifecycle objects as
            // null; modded CustomUI progress bars hit this on window close.
            if (fillImage.type == Image.Type.Filled)
            {
                fillImage.fillAmount = normalized;
            }
            else
            {
                Vector3 s = fillImage.rectTransform.localScale;
                // Only the X scale changes; the Y and Z scale are kept.
                fillImage.rectTransform.localScale = new Vector3(normalized, s.y, s.z);
            }
        }
    }

    public void SetLabel(string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }
}
