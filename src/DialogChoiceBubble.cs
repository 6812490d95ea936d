/*
 * One selectable dialog choice. A click forwards its index to the dialog or phone manager
 * singleton chosen by type, and a throttled Update keeps the bubble in step with IsChoiceEnabledAt
 * on the current dialog. SetInteractable changes the state, adding a CanvasGroup if needed and
 * saving the button's colors on first use.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogChoiceBubble : MonoBehaviour
{
    public TextMeshProUGUI TMP;
    public int index;
    public int type; // 0 for dialogUIManager, 1 for dialoguePhone

    public void OnDialogChoiceClick()
    {
        // Clicks are dropped while the choice is disabled; a type other than 0 or 1 does nothing.
        if (!isInteractable) return;

        Debug.Log("Clicked " + index);
        if (type == 0)
        {
            DialogUIManager.Instance.SelectChoice(index);
        }
        else if (type == 1)
        {
            DialoguePhoneUIManager.Instance.SelectChoice(index);
        }
    }

    private bool isInteractable = true;
    public const float DISABLED_ALPHA = 0.9f;
    private CanvasGroup canvasGroup;
    private Button button;
    private ColorBlock originalColors;
    private bool hasOriginalColors;

    private const float RECHECK_INTERVAL = 0.2f;
    private float nextRecheck;

    public void SetInteractable(bool interactable)
    {
        isInteractable = interactable;

        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        if (button == null)
        {
            button = GetComponent<Button>();
        }

        canvasGroup.alpha = interactable ? 1f : DISABLED_ALPHA;
        canvasGroup.interactable = interactable;
        // Raycasts stay blocked while disabled, so clicks on a disabled choice do not reach UI
        // behind it.
        canvasGroup.blocksRaycasts = true;

        if (button != null)
        {
            // The colors are saved once, on the first call, and later calls restore them from that
            // copy.
            if (!hasOriginalColors)
            {
                originalColors = button.colors;
                hasOriginalColors = true;
            }

            if (interactable)
            {
                button.colors = originalColors;
            }
            else
            {
                // Override the disabled color to equal the normal color
                ColorBlock disabledColorBlock = originalColors;
                // A disabled button then looks like a normal one, so the 0.9 alpha is the only
                // visual cue.
                disabledColorBlock.disabledColor = originalColors.normalColor;
                button.colors = disabledColorBlock;
            }

            button.interactable = interactable;
        }
    }

    public bool IsInteractable() => isInteractable;

    void Start()
    {

    }

    private void OnEnable()
    {
        // Force immediate re-evaluation when the bubble is activated
        nextRecheck = 0f;
    }

    // Periodically re-evaluate this bubble's enabled state against
    // the current dialog of its manager.
    private void Update()
    {
        // Unscaled time keeps the 0.2-second recheck running when timeScale is 0.
        if (Time.unscaledTime < nextRecheck) { return; }
        nextRecheck = Time.unscaledTime + RECHECK_INTERVAL;

        // Unlike the click handler, this treats any type other than 0 as the phone manager.
        Dialogue dialogue = type == 0
            ? (DialogUIManager.Instance != null ? DialogUIManager.Instance.GetCurrentDialog() : null)
            : (DialoguePhoneUIManager.Instance != null ? DialoguePhoneUIManager.Instance.GetCurrentDialog() : null);
        // Skips when no dialog is active or the index is past the end of the choices list.
        if (dialogue == null || index >= dialogue.choices.Count) { return; }

        bool currentlyEnabled = dialogue.IsChoiceEnabledAt(index);
        if (currentlyEnabled != isInteractable)
        {
            SetInteractable(currentlyEnabled);
        }
    }
}
