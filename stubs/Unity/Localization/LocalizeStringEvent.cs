// Stand-in for Unity Localization's LocalizeStringEvent component and UnityEventString
// (UnityEngine.Localization.Components / .Events): while enabled it follows its StringReference and
// sends every resolved string to OnUpdateString.
using System;
using UnityEngine.Events;
using UnityEngine.Localization.Events;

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
        bool registered;

        public LocalizedString StringReference
        {
            get => stringReference;
            set
            {
                Unregister();
                stringReference = value;
                if (isActiveAndEnabled) Register();
            }
        }

        public UnityEventString OnUpdateString { get => onUpdateString; set => onUpdateString = value; }

        public void RefreshString() => stringReference?.RefreshString();

        protected virtual void UpdateString(string value) => onUpdateString.Invoke(value);

        protected virtual void OnEnable() => Register();
        protected virtual void OnDisable() => Unregister();

        void Register()
        {
            if (registered || stringReference == null) return;
            registered = true;
            stringReference.StringChanged += UpdateString;
        }

        void Unregister()
        {
            if (!registered) return;
            registered = false;
            stringReference.StringChanged -= UpdateString;
        }
    }
}
