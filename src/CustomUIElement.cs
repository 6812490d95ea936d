/*
 * Wraps one UI GameObject together with the first component of each common widget kind found under
 * it, so callers can drive text, images, toggles, sliders, input fields, dropdowns, progress bars,
 * tooltips and layout sizing through one chainable object. Bind builds the wrapper by searching
 * the hierarchy once, including inactive children, and caches what it finds. Setters check that
 * their cached component exists, log through Warn when it does not, and return the same instance
 * so calls can be chained. Getters return a neutral default instead of warning. The cached
 * references are never refreshed after Bind, so components added later are not seen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CustomUIElement
{
    /// <summary>
    /// Used only to name the element in warning messages.
    /// </summary>
    public string id;
    public GameObject root;
    public TextMeshProUGUI text;
    public Image image;
    public Button button;
    public Toggle toggle;
    public Slider slider;
    public TMP_InputField input;
    public TMP_Dropdown dropdown;
    public CustomUIProgressBar progressBar;
    /// <summary>
    /// Opacity used by SetInteractable when it has to dim a disabled sprite-swap button itself.
    /// </summary>
    private const float DISABLED_ALPHA = 0.45f;
    /// <summary>
    /// The cast to Object uses Unity's null comparison, so this is false both when root was never
    /// set and when its GameObject has been destroyed.
    /// </summary>
    public bool IsAlive => (Object)(object)root != null;
    /// <summary>
    /// Null when root is missing or destroyed, and also when its transform is not a RectTransform,
    /// because of the as cast.
    /// </summary>
    public RectTransform Rect => ((Object)(object)root != null) ? (root.transform as RectTransform) : null;

    /// <summary>
    /// A null GameObject still yields a wrapper, but every component field stays null, so later
    /// setters only warn. GetComponentInChildren with true also searches inactive objects and
    /// checks go itself first, so each field holds only the first match; on a nested prefab the
    /// image found may belong to a different child than the text.
    /// </summary>
    public static CustomUIElement Bind(GameObject go, string id)
    {
        CustomUIElement customUIElement = new CustomUIElement
        {
            id = id,
            root = go
        };
        if ((Object)(object)go == null)
        {
            return customUIElement;
        }

        customUIElement.text = go.GetComponentInChildren<TextMeshProUGUI>(true);
        customUIElement.image = go.GetComponentInChildren<Image>(true);
        customUIElement.button = go.GetComponentInChildren<Button>(true);
        customUIElement.toggle = go.GetComponentInChildren<Toggle>(true);
        customUIElement.slider = go.GetComponentInChildren<Slider>(true);
        customUIElement.input = go.GetComponentInChildren<TMP_InputField>(true);
        // The localizer is added only when none exists yet, so binding the same object twice does
        // not stack components.
        if ((Object)(object)customUIElement.input != null && (Object)(object)customUIElement.input.GetComponent<TMPInputFieldLocalizer>() == null)
        {
            TMPInputFieldLocalizer tmpinputFieldLocalizer = customUIElement.input.gameObject.AddComponent<TMPInputFieldLocalizer>();
            tmpinputFieldLocalizer.fontRole = FontLoader.FontRole.Noto_Sans;
        }
        customUIElement.dropdown = go.GetComponentInChildren<TMP_Dropdown>(true);
        customUIElement.progressBar = go.GetComponentInChildren<CustomUIProgressBar>(true);
        return customUIElement;
    }

    /// <summary>
    /// Returns the missing flag unchanged, so callers can log and early-return in a single if.
    /// </summary>
    private bool Warn(bool missing, string what)
    {
        if (missing)
        {
            Debug.LogWarning("[CustomUI] Element '" + id + "' has no " + what + ", call ignored");
        }
        return missing;
    }

    /// <summary>
    /// Silently does nothing when root is gone, unlike the component setters, which warn.
    /// </summary>
    public CustomUIElement SetVisible(bool visible)
    {
        if ((Object)(object)root != null)
        {
            root.SetActive(visible);
        }
        return this;
    }

    /// <summary>
    /// Applies the flag to every cached selectable, skipping kinds that were not found.
    /// </summary>
    public CustomUIElement SetInteractable(bool interactable)
    {
        if ((Object)(object)button != null)
        {
            button.interactable = interactable;
        }
        if ((Object)(object)toggle != null)
        {
            toggle.interactable = interactable;
        }
        if ((Object)(object)slider != null)
        {
            slider.interactable = interactable;
        }
        if ((Object)(object)input != null)
        {
            input.interactable = interactable;
        }
        if ((Object)(object)dropdown != null)
        {
            dropdown.interactable = interactable;
        }
        // Fallback dimming for a sprite-swap button with no disabled sprite. A CanvasGroup on root
        // is set to alpha 0.45 with raycasts blocked, so the whole element fades and ignores
        // pointer input. Passing true later restores alpha 1. The CanvasGroup stays on root once
        // added.
        if ((Object)(object)root != null && (Object)(object)button != null && button.transition == Selectable.Transition.SpriteSwap)
        {
            SpriteState spriteState = button.spriteState;
            if ((Object)(object)spriteState.disabledSprite == null)
            {
                CanvasGroup canvasGroup = root.GetComponent<CanvasGroup>();
                if ((Object)(object)canvasGroup == null)
                {
                    canvasGroup = root.AddComponent<CanvasGroup>();
                }
                canvasGroup.alpha = (interactable ? 1f : DISABLED_ALPHA);
                canvasGroup.blocksRaycasts = interactable;
            }
        }
        return this;
    }

    public CustomUIElement SetText(string value)
    {
        if (Warn((Object)(object)text == null, "text component"))
        {
            return this;
        }
        text.text = value;
        return this;
    }

    /// <summary>
    /// Returns an empty string without warning when there is no text component.
    /// </summary>
    public string GetText()
    {
        if (!((Object)(object)text != null))
        {
            return "";
        }
        return text.text;
    }

    public CustomUIElement SetTextColor(Color color)
    {
        if (Warn((Object)(object)text == null, "text component"))
        {
            return this;
        }
        text.color = color;
        return this;
    }

    public CustomUIElement SetSprite(Sprite sprite)
    {
        if (Warn((Object)(object)image == null, "image component"))
        {
            return this;
        }
        image.sprite = sprite;
        return this;
    }

    /// <summary>
    /// Does nothing silently when the manager instance is missing or the key yields no sprite. Only
    /// a found sprite reaches SetSprite(Sprite), which warns if the image is missing.
    /// </summary>
    public CustomUIElement SetSprite(string spriteKey)
    {
        if ((Object)(object)CustomUIManager.Instance == null)
        {
            return this;
        }
        Sprite sprite = CustomUIManager.Instance.GetSprite(spriteKey);
        if (!((Object)(object)sprite != null))
        {
            return this;
        }
        return SetSprite(sprite);
    }

    public CustomUIElement SetImageColor(Color color)
    {
        if (Warn((Object)(object)image == null, "image component"))
        {
            return this;
        }
        image.color = color;
        return this;
    }

    /// <summary>
    /// Each call adds another listener, and none are removed here, so registering twice runs the
    /// callback twice per click. A null callback is ignored after the button check.
    /// </summary>
    public CustomUIElement OnClick(System.Action callback)
    {
        if (Warn((Object)(object)button == null, "button"))
        {
            return this;
        }
        if (callback != null)
        {
            button.onClick.AddListener(delegate
            {
                callback();
            });
        }
        return this;
    }

    /// <summary>
    /// Returns false without warning when there is no toggle, which cannot be told apart from an
    /// unchecked toggle.
    /// </summary>
    public bool GetBool()
    {
        if ((Object)(object)toggle != null)
        {
            return toggle.isOn;
        }
        return false;
    }

    /// <summary>
    /// By default, SetIsOnWithoutNotify leaves onValueChanged listeners, including those added by
    /// OnToggle, unfired. With notify true, assigning isOn fires them when the value actually
    /// changes.
    /// </summary>
    public CustomUIElement SetBool(bool value, bool notify = false)
    {
        if (Warn((Object)(object)toggle == null, "toggle"))
        {
            return this;
        }
        if (notify)
        {
            toggle.isOn = value;
        }
        else
        {
            toggle.SetIsOnWithoutNotify(value);
        }
        return this;
    }

    /// <summary>
    /// Like OnClick, repeated calls accumulate listeners.
    /// </summary>
    public CustomUIElement OnToggle(System.Action<bool> callback)
    {
        if (Warn((Object)(object)toggle == null, "toggle"))
        {
            return this;
        }
        if (callback != null)
        {
            toggle.onValueChanged.AddListener(delegate(bool v)
            {
                callback(v);
            });
        }
        return this;
    }

    /// <summary>
    /// Returns 0 without warning when there is no slider.
    /// </summary>
    public float GetFloat()
    {
        if (!((Object)(object)slider != null))
        {
            return 0f;
        }
        return slider.value;
    }

    /// <summary>
    /// Same notify rule as SetBool: the default path skips onValueChanged listeners registered by
    /// OnSlider.
    /// </summary>
    public CustomUIElement SetFloat(float value, bool notify = false)
    {
        if (Warn((Object)(object)slider == null, "slider"))
        {
            return this;
        }
        if (notify)
        {
            slider.value = value;
        }
        else
        {
            slider.SetValueWithoutNotify(value);
        }
        return this;
    }

    public CustomUIElement OnSlider(System.Action<float> callback)
    {
        if (Warn((Object)(object)slider == null, "slider"))
        {
            return this;
        }
        if (callback != null)
        {
            slider.onValueChanged.AddListener(delegate(float v)
            {
                callback(v);
            });
        }
        return this;
    }

    /// <summary>
    /// Returns an empty string without warning when there is no input field.
    /// </summary>
    public string GetString()
    {
        if (!((Object)(object)input != null))
        {
            return "";
        }
        return input.text;
    }

    /// <summary>
    /// Same notify rule as SetBool, applied to the input field's change events.
    /// </summary>
    public CustomUIElement SetString(string value, bool notify = false)
    {
        if (Warn((Object)(object)input == null, "input field"))
        {
            return this;
        }
        if (notify)
        {
            input.text = value;
        }
        else
        {
            input.SetTextWithoutNotify(value);
        }
        return this;
    }

    /// <summary>
    /// Registers on onEndEdit, so the callback runs when editing finishes rather than on every
    /// keystroke. OnInputChanged covers that case.
    /// </summary>
    public CustomUIElement OnInput(System.Action<string> callback)
    {
        if (Warn((Object)(object)input == null, "input field"))
        {
            return this;
        }
        if (callback != null)
        {
            input.onEndEdit.AddListener(delegate(string v)
            {
                callback(v);
            });
        }
        return this;
    }

    public CustomUIElement OnInputChanged(System.Action<string> callback)
    {
        if (Warn((Object)(object)input == null, "input field"))
        {
            return this;
        }
        if (callback != null)
        {
            input.onValueChanged.AddListener(delegate(string v)
            {
                callback(v);
            });
        }
        return this;
    }

    /// <summary>
    /// Returns -1 when there is no dropdown, so callers can tell it apart from a valid first index
    /// of 0.
    /// </summary>
    public int GetIndex()
    {
        if (!((Object)(object)dropdown != null))
        {
            return -1;
        }
        return dropdown.value;
    }

    /// <summary>
    /// Same notify rule as SetBool, applied to the dropdown's onValueChanged.
    /// </summary>
    public CustomUIElement SetIndex(int index, bool notify = false)
    {
        if (Warn((Object)(object)dropdown == null, "dropdown"))
        {
            return this;
        }
        if (notify)
        {
            dropdown.value = index;
        }
        else
        {
            dropdown.SetValueWithoutNotify(index);
        }
        return this;
    }

    /// <summary>
    /// Replaces all existing options. The list is copied into a new List because AddOptions takes a
    /// List&lt;string&gt;.
    /// </summary>
    public CustomUIElement SetOptions(System.Collections.Generic.IList<string> options)
    {
        if (Warn((Object)(object)dropdown == null, "dropdown"))
        {
            return this;
        }
        dropdown.ClearOptions();
        dropdown.AddOptions(new System.Collections.Generic.List<string>(options));
        return this;
    }

    public CustomUIElement OnDropdown(System.Action<int> callback)
    {
        if (Warn((Object)(object)dropdown == null, "dropdown"))
        {
            return this;
        }
        if (callback != null)
        {
            dropdown.onValueChanged.AddListener(delegate(int v)
            {
                callback(v);
            });
        }
        return this;
    }

    /// <summary>
    /// A null label leaves the current label untouched. Any non-null string, including an empty
    /// one, is passed on.
    /// </summary>
    public CustomUIElement SetProgress(float normalized, string labelText = null)
    {
        if (Warn((Object)(object)progressBar == null, "progress bar"))
        {
            return this;
        }
        progressBar.SetProgress(normalized);
        if (labelText != null)
        {
            progressBar.SetLabel(labelText);
        }
        return this;
    }

    /// <summary>
    /// Reuses an existing trigger on root or adds one, so repeated calls only overwrite the text.
    /// Turning on raycastTarget for the cached text and image lets pointer events reach root for
    /// the trigger.
    /// </summary>
    public CustomUIElement SetTooltip(string tooltipText)
    {
        if ((Object)(object)root == null)
        {
            return this;
        }
        CustomUITooltipTrigger customUITooltipTrigger = root.GetComponent<CustomUITooltipTrigger>();
        if ((Object)(object)customUITooltipTrigger == null)
        {
            customUITooltipTrigger = root.AddComponent<CustomUITooltipTrigger>();
        }
        customUITooltipTrigger.tooltipText = tooltipText;
        if ((Object)(object)text != null)
        {
            text.raycastTarget = true;
        }
        if ((Object)(object)image != null)
        {
            image.raycastTarget = true;
        }
        return this;
    }

    /// <summary>
    /// Only positive values are applied, so zero or negative leaves that dimension as it was. For
    /// example, (200, 0) sets preferredWidth to 200 and keeps preferredHeight.
    /// </summary>
    public CustomUIElement SetPreferredSize(float width, float height)
    {
        if ((Object)(object)root == null)
        {
            return this;
        }
        LayoutElement layoutElement = root.GetComponent<LayoutElement>();
        if ((Object)(object)layoutElement == null)
        {
            layoutElement = root.AddComponent<LayoutElement>();
        }
        if (width > 0f)
        {
            layoutElement.preferredWidth = width;
        }
        if (height > 0f)
        {
            layoutElement.preferredHeight = height;
        }
        return this;
    }

    /// <summary>
    /// Setting min and preferred width to the same value with flexibleWidth 0 keeps a layout group
    /// from shrinking the element below, or stretching it past, that width. Height is not touched.
    /// </summary>
    public CustomUIElement SetFixedWidth(float width)
    {
        if ((Object)(object)root == null)
        {
            return this;
        }
        LayoutElement layoutElement = root.GetComponent<LayoutElement>();
        if ((Object)(object)layoutElement == null)
        {
            layoutElement = root.AddComponent<LayoutElement>();
        }
        layoutElement.minWidth = width;
        layoutElement.preferredWidth = width;
        layoutElement.flexibleWidth = 0f;
        return this;
    }

    /// <summary>
    /// The threshold here is &gt;= 0, unlike SetPreferredSize, so 0 is applied and turns stretching
    /// off, while a negative value leaves that axis unchanged. For example, (1, -1) sets only
    /// flexibleWidth to 1.
    /// </summary>
    public CustomUIElement SetFlexible(float width, float height)
    {
        if ((Object)(object)root == null)
        {
            return this;
        }
        LayoutElement layoutElement = root.GetComponent<LayoutElement>();
        if ((Object)(object)layoutElement == null)
        {
            layoutElement = root.AddComponent<LayoutElement>();
        }
        if (width >= 0f)
        {
            layoutElement.flexibleWidth = width;
        }
        if (height >= 0f)
        {
            layoutElement.flexibleHeight = height;
        }
        return this;
    }
}
