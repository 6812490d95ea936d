using System.Collections;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

/// <summary>
/// Shows or hides its target object based on the selected Unity localization
/// locale.
///
/// It re-checks the locale every time the component is enabled, and
/// subscribes to SelectedLocaleChanged so an already enabled object still
/// updates live if the player switches language mid-session.
///
/// Target must NOT be the same GameObject the component is attached to.
/// </summary>
public class LocalObjectEnabler : MonoBehaviour
{
    [Tooltip("The object to enable/disable. Must NOT be the GameObject this component is on.")]
    public GameObject target;

    [Tooltip("Locale code the target is shown for, matching the Locale asset's code (e.g. en, fr, zh, ptBR).")]
    public string localeCode;

    private void OnEnable()
    {
        LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;

        if (LocalizationSettings.InitializationOperation.IsDone)
        {
            // Settings already up; no need to wait.
            Apply(LocalizationSettings.SelectedLocale);
        }
        else
        {
            // Apply once with null so the target stays hidden until the
            // locale is known, then again once initialization finishes.
            Apply(null);
            StartCoroutine(ApplyWhenReady());
        }
    }

    private void OnDisable()
    {
        // Unsubscribing keeps the static event from calling into a disabled or destroyed
        // component.
        LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
    }

    private IEnumerator ApplyWhenReady()
    {
        // Waits on the same operation the check in OnEnable polls, and reads the selected locale
        // only after it completes.
        yield return LocalizationSettings.InitializationOperation;
        Apply(LocalizationSettings.SelectedLocale);
    }

    private void OnLocaleChanged(Locale locale)
    {
        Apply(locale);
    }

    private void Apply(Locale locale)
    {
        if (target == null)
        {
            return;
        }

        // If target is the GameObject this component lives on,
        // SetActive(false) would disable this very script too, so
        // SelectedLocaleChanged never fires again and the object can never
        // come back after a locale switch.
        if (target == gameObject)
        {
            Debug.LogError(
                $"LocalObjectEnabler on '{name}' targets its own GameObject; "
                + "it would never re-enable after a locale switch. "
                + "Point it at a child object instead.");
            return;
        }

        bool show = locale != null
            && locale.Identifier.Code.Equals(localeCode, System.StringComparison.OrdinalIgnoreCase);

        target.SetActive(show);
    }
}
