/*
 * Shows a confirmation panel with a body text and keeps one callback per answer; either button
 * hides the panel before running its callback, if any.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPanelUIManager : MonoBehaviour
{
    public GameObject panel;

    public TextMeshProUGUI bodyTMP;
    public TextMeshProUGUI yesTMP;
    public TextMeshProUGUI noTMP;

    public System.Action yesAction;
    public System.Action noAction;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Each call replaces both stored callbacks, so an omitted one becomes null and that button
    /// only closes the panel.
    /// </summary>
    public void OpenPanel(string body, System.Action yesAction = null, System.Action noAction = null, bool hideNoButton = false)
    {
        panel.SetActive(true);
        bodyTMP.text = body;
        this.yesAction = yesAction;
        this.noAction = noAction;

        // Hides the label's parent Button if there is one, otherwise just the label;
        // includeInactive still finds a button hidden by an earlier call.
        Button noButton = noTMP.GetComponentInParent<Button>(true);
        (noButton != null ? noButton.gameObject : noTMP.gameObject).SetActive(!hideNoButton);
    }

    public void OnYesClick()
    {
        panel.SetActive(false);
        if (yesAction != null)
        {
            yesAction();
        }
    }

    public void OnNoClick()
    {
        panel.SetActive(false);
        if (noAction != null)
        {
            noAction();
        }
    }
}
