/*
 * Shows a logo panel whose image opacity follows a slider. Opening and closing play the paper
 * pickup and drop sounds from PaperUIManager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RepublicLogoUIManager : MonoBehaviour
{
    public static RepublicLogoUIManager Instance { get; private set; }
    public GameObject panel;
    public Slider slider;
    public Image image;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    private void Start()
    {
        slider.onValueChanged.AddListener(HandleSliderValueChanged);
    }

    private void HandleSliderValueChanged(float value)
    {
        Color c = image.color;
        // The slider value is clamped to 0–1 before being used as alpha, so slider ranges beyond
        // that saturate at fully clear or fully opaque.
        c.a = Mathf.Clamp01(value);
        image.color = c;
    }

    public void OpenPanel()
    {
        PaperUIManager.Instance.audioSourcePickup.Play();
        panel.SetActive(true);
    }

    public void ClosePanel()
    {
        PaperUIManager.Instance.audioSourceDrop.Play();
        panel.SetActive(false);
    }
}
