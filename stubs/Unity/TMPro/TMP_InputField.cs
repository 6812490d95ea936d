// Stand-in for TextMeshPro's TMP_InputField (TMPro): keeps its text and shows it in textComponent, fires
// onValueChanged/onSelect/onSubmit/onEndEdit/onDeselect; while focused it takes typed text from
// Input.inputString ('\b' deletes, Enter submits a single-line field) and Escape cancels. Focusing selects the whole
// text, as TMP does, so the first key typed replaces it.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Unlike TMP_InputField, this stub has no contentType, character validation or
    /// onValidateInput, so every typed character that is not a control character, and every tab, is
    /// taken.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        string m_Text = string.Empty;
        string m_OriginalText = string.Empty;
        bool m_AllowInput;
        bool m_WasCanceled;
        bool m_AllSelected;
        int m_CharacterLimit;
        TMP_Text m_TextComponent;
        Graphic m_Placeholder;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();

        public LineType lineType { get; set; } = LineType.SingleLine;
        public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = Math.Max(0, value); }
        public bool readOnly { get; set; }
        public bool restoreOriginalTextOnEscape { get; set; } = true;
        public bool isFocused => m_AllowInput;
        public bool wasCanceled => m_WasCanceled;

        public RectTransform textViewport { get; set; }
        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public TMP_FontAsset fontAsset
        {
            get => m_TextComponent != null ? m_TextComponent.font : null;
            set { if (m_TextComponent != null) m_TextComponent.font = value; if (m_Placeholder is TMP_Text p) p.font = value; }
        }
        public float pointSize
        {
            get => m_TextComponent != null ? m_TextComponent.fontSize : 0f;
            set { if (m_TextComponent != null) m_TextComponent.fontSize = value; if (m_Placeholder is TMP_Text p) p.fontSize = value; }
        }
        /// <summary>
        /// This caret colour and the selection colour below are only stored, because this stub
        /// draws no caret or selection highlight, unlike TMP.
        /// </summary>
        public bool customCaretColor { get; set; }
        public Color caretColor { get; set; } = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        public Color selectionColor { get; set; } = new Color(168f / 255f, 206f / 255f, 1f, 192f / 255f);

        public string text { get => m_Text; set => SetText(value, true); }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (lineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            UpdateLabel();
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }

        void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        // Focuses the field (and makes it the EventSystem's selection), keeping the text to restore on Escape.
        public void ActivateInputField()
        {
            // The field is focused at once here, whereas TMP only marks it and focuses it on its
            // next LateUpdate.
            if (m_AllowInput || !isActiveAndEnabled || !IsInteractable()) return;
            m_AllowInput = true;
            m_WasCanceled = false;
            m_OriginalText = m_Text;
            m_AllSelected = m_Text.Length > 0;
            EventSystem es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject) es.SetSelectedGameObject(gameObject);
        }

        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (m_WasCanceled && restoreOriginalTextOnEscape) text = m_OriginalText;
            onEndEdit.Invoke(m_Text);
            if (clearSelection && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                EventSystem.current.SetSelectedGameObject(null);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            onSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            onDeselect.Invoke(m_Text);
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }

        /// <summary>
        /// There is no caret in this stub: typing always appends at the end and Backspace always
        /// removes the last character. TMP edits at the caret and also handles arrow keys, Delete
        /// and clipboard shortcuts.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (!m_AllowInput) return;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                m_WasCanceled = true;
                DeactivateInputField(true);
                return;
            }
            string typed = Input.inputString;
            if (string.IsNullOrEmpty(typed) || readOnly) return;
            string value = m_Text;
            foreach (char c in typed)
            {
                if (m_AllSelected && c != '\n' && c != '\r')
                {
                    // The selection goes with the first key (Backspace deletes just the selection).
                    m_AllSelected = false;
                    value = "";
                    if (c == '\b') continue;
                }
                if (c == '\b')
                {
                    if (value.Length > 0) value = value.Substring(0, value.Length - 1);
                }
                else if (c == '\n' || c == '\r')
                {
                    if (lineType == LineType.MultiLineNewline) { value = Append(value, '\n'); continue; }
                    text = value;
                    onSubmit.Invoke(m_Text);
                    DeactivateInputField(true);
                    return;
                }
                else if (!char.IsControl(c) || c == '\t') value = Append(value, c);
            }
            text = value;
        }

        string Append(string value, char c) => m_CharacterLimit > 0 && value.Length >= m_CharacterLimit ? value : value + c;
    }
}
