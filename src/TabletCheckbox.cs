/*
 * Holds a checkbox's on state and shows the fill image only while on. SetOn changes state without
 * notifying, whereas Toggle respects the interactable flag and then reports the new value through
 * onChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabletCheckbox : MonoBehaviour {
    public Image frame;
    public Image fill;
    public Button button;
    public System.Action<bool> onChanged;

    bool isOn;
    bool interactable = true;
    public bool IsOn => isOn;

    public void SetOn(bool value) {
        isOn = value;
        if (fill != null) fill.enabled = value;
    }

    public void SetInteractable(bool value) {
        interactable = value;
        if (button != null) button.interactable = value;
    }

    public void Toggle() {
        if (!interactable) return;
        SetOn(!isOn);
        onChanged?.Invoke(isOn);
    }
}
