// Stand-in for TextMeshPro's TMP_Dropdown (TMPro): keeps its options and value, shows the chosen option in
// captionText, and fires onValueChanged when the value changes. A click opens the list as TMP does: a copy of
// the template with one copy of its item Toggle per option, above a full-screen blocker; choosing an item
// sets the value, a click on the blocker closes the list.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// This stub opens the list only on a pointer click, whereas TMP_Dropdown also opens it on
    /// Submit and closes it on Cancel.
    /// </summary>
    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;

        GameObject m_Dropdown, m_Blocker;

        public RectTransform template { get; set; }
        public TMP_Text captionText { get; set; }
        public Image captionImage { get; set; }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            OptionData data = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : null;
            if (captionText != null) captionText.text = data != null ? data.text ?? "" : "";
            if (captionImage != null)
            {
                captionImage.sprite = data?.image;
                captionImage.enabled = captionImage.sprite != null;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options) m_Options.Add(new OptionData(option));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null) return;
            Toggle item = template != null ? template.GetComponentInChildren<Toggle>(true) : null;
            if (item == null)
            {
                Debug.LogError("The dropdown template is not valid. The template must have a child GameObject with a Toggle component serving as the item.", this);
                return;
            }
            Canvas canvas = GetComponentInParent<Canvas>();
            Transform root = canvas != null ? (canvas.rootCanvas != null ? canvas.rootCanvas : canvas).transform : transform.parent;

            // The blocker covers the screen under the list, so a click beside the list closes it.
            m_Blocker = new GameObject("Blocker", typeof(RectTransform));
            var blockerRect = (RectTransform)m_Blocker.transform;
            blockerRect.SetParent(root, false);
            blockerRect.anchorMin = Vector2.zero;
            blockerRect.anchorMax = Vector2.one;
            blockerRect.sizeDelta = Vector2.zero;
            m_Blocker.AddComponent<Image>().color = Color.clear;
            m_Blocker.AddComponent<Button>().onClick.AddListener(Hide);

            // TMP gives the list and the blocker their own sorting canvases, sizes the content to
            // the items and fades the list in; this stub does none of that, so both draw in
            // sibling order under the root, and each row is only stepped down by the item's
            // height.
            m_Dropdown = Instantiate(template.gameObject, template.parent, false);
            m_Dropdown.name = "Dropdown List";
            m_Dropdown.SetActive(true);
            m_Dropdown.transform.SetParent(root, true);
            Toggle copy = m_Dropdown.GetComponentInChildren<Toggle>(true);
            var itemRect = (RectTransform)copy.transform;
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                GameObject row = Instantiate(copy.gameObject, itemRect.parent, false);
                row.name = "Item " + i + ": " + m_Options[i].text;
                row.SetActive(true);
                ((RectTransform)row.transform).anchoredPosition = itemRect.anchoredPosition - new Vector2(0f, i * itemRect.rect.height);
                TMP_Text label = row.GetComponentInChildren<TMP_Text>(true);
                if (label != null) label.text = m_Options[i].text;
                Toggle toggle = row.GetComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == m_Value);
                toggle.onValueChanged.AddListener(on => OnSelectItem(index));
            }
            copy.gameObject.SetActive(false);
        }

        void OnSelectItem(int index)
        {
            value = index;
            Hide();
        }

        public void Hide()
        {
            if (m_Dropdown == null) return;
            // The list is destroyed at once here, whereas TMP fades it out and destroys it after a
            // short delay.
            DestroyList();
            Select();
        }

        void DestroyList()
        {
            if (m_Dropdown != null) Destroy(m_Dropdown);
            if (m_Blocker != null) Destroy(m_Blocker);
            m_Dropdown = m_Blocker = null;
        }

        protected override void OnDisable()
        {
            DestroyList();
            base.OnDisable();
        }
    }
}
