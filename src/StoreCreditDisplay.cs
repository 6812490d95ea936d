/*
 * Shows the player's cash with a credit icon, refreshed every frame, and on click opens the
 * calendar UI on its status view.
 */
using TMPro;
using UnityEngine;

public class StoreCreditDisplay : MonoBehaviour, IClickable
{
    public TextMeshProUGUI creditDisplayText;

    public Vector2 DefaultAnchoredPosition { get; private set; }
    public Color DefaultColor { get; private set; }

    public void OnClick()
    {
        AdvCalendarUIManager.Instance.OpenUI();
        AdvCalendarUIManager.Instance.OnStatusButtonClicked();
    }

    // Start is called before the first frame update
    void Start()
    {
        if (creditDisplayText != null)
        {
            // Values as set up in the scene, read once here and exposed through read-only
            // properties; they stay at defaults if the text is unassigned.
            DefaultAnchoredPosition = creditDisplayText.rectTransform.anchoredPosition;
            DefaultColor = creditDisplayText.color;
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        if (creditDisplayText != null)
        {
            creditDisplayText.text = PlayerStore.Instance.GetCash().ToString() + GeneralHelper.CreditIcon();
        }
    }
}
