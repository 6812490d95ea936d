/*
 * Bridges the dialogue option panel and the shared EmporiumOption settings. OpenUI shows the panel
 * and copies the stored speed, volume, typewriter and auto-advance values into the controls.
 * OnApplySetting writes the controls back and asks EmporiumOption to apply them. CloseUI hides the
 * panel and refreshes the store's typewriter speed. Awake keeps one instance reachable through
 * Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogSettingUIManager : MonoBehaviour
{
    public static DialogSettingUIManager Instance { get; private set; }

    public Slider dialogueSpeedSlider;
    public Slider dialogueVolumeSlider;
    public Toggle typewriterEffectToggle;
    public Toggle autoNextDialogToggle;
    public GameObject optionPanel;

    private void Awake()
    {
        // A second copy destroys its whole GameObject and returns, so Instance keeps pointing at
        // the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    public void CloseUI()
    {
        optionPanel.SetActive(false);
        if (StoreUIManager.Instance != null)
        {
            StoreUIManager.Instance.SetTypewriterSpeed();
        }
    }

    public void OpenUI()
    {
        optionPanel.SetActive(true);
        dialogueSpeedSlider.value = EmporiumOption.Instance.dialogSpeed;
        dialogueVolumeSlider.value = EmporiumOption.Instance.dialogVolume;
        typewriterEffectToggle.isOn = EmporiumOption.Instance.enableTypewriterEffect;
        autoNextDialogToggle.isOn = EmporiumOption.Instance.autoNextDialog;
    }

    public void OnApplySetting()
    {
        // Read before the toggle is written back, so OnAutoAdvanceSettingApplied receives the
        // auto-advance value as it was before this apply.
        bool previousAutoNextDialog = EmporiumOption.Instance.autoNextDialog;

        EmporiumOption.Instance.dialogSpeed = dialogueSpeedSlider.value;
        EmporiumOption.Instance.dialogVolume = dialogueVolumeSlider.value;
        EmporiumOption.Instance.enableTypewriterEffect = typewriterEffectToggle.isOn;
        EmporiumOption.Instance.autoNextDialog = autoNextDialogToggle.isOn;

        EmporiumOption.Instance.ApplySetting(false);
        EmporiumOption.Instance.OnAutoAdvanceSettingApplied(previousAutoNextDialog);
    }
}
