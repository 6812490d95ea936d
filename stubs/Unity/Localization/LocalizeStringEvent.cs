// Stand-in for Unity Localization's LocalizeStringEvent component and UnityEventString
// (UnityEngine.Localization.Components / .Events): while enabled it sends its StringReference's string to
// OnUpdateString on enable, on RefreshString and on every locale change. An empty reference sends nothing,
// so the text stays as the code set it.
using System;
using UnityEngine.Events;
using UnityEngine.Localization.Events;
using UnityEngine.Localization.Settings;

namespace UnityEngine.Localization.Events
{
    [Serializable]
    public class UnityEventString : UnityEvent<string> { }
}

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
        LocalizedString stringReference = new LocalizedString();
        UnityEventString onUpdateString = new UnityEventString();

        public UnityEventString OnUpdateString { get => onUpdateString; set => onUpdateString = value; }

        public void RefreshString()
        {
            if (stringReference == null || stringReference.IsEmpty) return;
            onUpdateString.Invoke(stringReference.GetLocalizedString());
        }

        protected virtual void OnEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
            RefreshString();
        }

        protected virtual void OnDisable() => LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;

        void OnLocaleChanged(Locale locale) => RefreshString();
    }
}
