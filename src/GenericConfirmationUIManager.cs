using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Shared yes/no dialog. Each call replaces the callbacks left by the previous call.
/// </summary>
public class GenericConfirmationUIManager : MonoBehaviour
{
    //references
    public TextMeshProUGUI bodyTMP;
    public TextMeshProUGUI confirmButtonTMP;
    public TextMeshProUGUI cancelButtonTMP;
    public GameObject panel;
    public GameObject confirmationDarkness;
    public GameObject confirmButton;
    public GameObject cancelButton;
    private Action onConfirm;
    private Action onCancel;

    //singleton
    public static GenericConfirmationUIManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // This destroys only this component, not its GameObject. The first instance to wake
            // stays the singleton.
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    // Run this when wanting to open the confirmation panel
    public void OpenPanel(string bodyText, string confirmText, string cancelText, System.Action onConfirm=null, System.Action onCancel=null)
    {
        bodyTMP.text = bodyText;
        confirmButtonTMP.text = confirmText;
        cancelButtonTMP.text = cancelText;
        // The cancel button is shown again here because OpenPanelSingleButton hides it.
        cancelButton.SetActive(true);
        this.onConfirm = onConfirm;
        this.onCancel = onCancel;
        panel.SetActive(true);
        confirmationDarkness.SetActive(true);
    }
    public void OpenPanelSingleButton(string bodyText, string confirmText, System.Action onConfirm=null)
    {
        bodyTMP.text = bodyText;
        confirmButtonTMP.text = confirmText;
        cancelButton.SetActive(false);
        this.onConfirm = onConfirm;
        // Cleared so that a cancel callback from an earlier two-button call cannot fire later.
        this.onCancel = null;
        panel.SetActive(true);
        confirmationDarkness.SetActive(true);
    }
    // Run this when wanting to close the confirmation panel
    public void ClosePanel()
    {
        panel.SetActive(false);
        confirmationDarkness.SetActive(false);
    }

    public void ConfirmButtonPressed()
    {
        // The panel closes before the callback runs, so a callback that reopens this panel keeps
        // it open.
        ClosePanel();
        onConfirm?.Invoke();
    }

    public void CancelButtonPressed()
    {
        ClosePanel();
        onCancel?.Invoke();
    }
}
