/*
 * Drives the pause menu. It opens and closes the panel, plays a click sound on actions and
 * forwards to the control-hint overlay and the options screen. Leaving for the main menu or
 * quitting runs through a coroutine that sends an analytics event first. It waits one real-time
 * second when analytics consent is on, then resets static data and loads the menu scene or quits.
 * `isPendingTransition` stops a second leave or quit from starting while one is underway.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EscapeUIManager : MonoBehaviour
{
    public GameObject discordButton;
    public GameObject menuPanel; // Assign in Inspector
    public AudioSource audioSource;

    
    /// <summary>
    /// Set by main menu, exit and playtest exit, and never cleared in this class, so only the first
    /// of those requests runs.
    /// </summary>
    private bool isPendingTransition = false;

    public GameObject playtestExitUI;

    void Start()
    {
    }

    void Update()
    {
    }

    public void OnAnyClick()
    {
        audioSource.Play();
    }

    public void OpenEscapeMenu()
    {
        if (NewGameData.Instance.isShowcase)
        {
            discordButton.SetActive(false);
        }
        else
        {
            discordButton.SetActive(true);
        }

        menuPanel.SetActive(true);
        // The `true` argument includes inactive panels, and the parent check reactivates only
        // direct children of the menu panel, leaving nested `StoreUI` objects as they are.
        foreach (StoreUI storeUI in menuPanel.GetComponentsInChildren<StoreUI>(true))
        {
            if (storeUI.transform.parent == menuPanel.transform)
            {
                storeUI.gameObject.SetActive(true);
            }
        }

        OnAnyClick();
    }

    public void CloseEscapeMenu()
    {
        menuPanel.SetActive(false);
        OnAnyClick();
    }

    /// <summary>
    /// Uses the panel's own active flag, so it stays correct even when another script hides the
    /// panel.
    /// </summary>
    public void ToggleEscapeMenu()
    {
        if (menuPanel.activeSelf)
        {
            CloseEscapeMenu();
        }
        else
        {
            OpenEscapeMenu();
        }
    }

    public void OnResume()
    {
        CloseEscapeMenu();
        OnAnyClick();
    }

    public void OnOverlay()
    {
        StoreUIManager.Instance.ToggleControlHintOverlay();
        CloseEscapeMenu();
    }

    public void OnOption()
    {
        CloseEscapeMenu();
        StoreUIManager.Instance.gameOptionUIManager.OpenUI();
        OnAnyClick();
    }

    public void OnMainMenu()
    {
        if (isPendingTransition) return;
        isPendingTransition = true;
        OnAnyClick();
        StartCoroutine(MainMenuWithAnalytics());
    }
    
    /// <summary>
    /// `WaitForSecondsRealtime` keeps the delay working when time scale is zero. Without consent,
    /// the reset and the scene load happen on the same frame as the event.
    /// </summary>
    private IEnumerator MainMenuWithAnalytics()
    {
        EmporiumAnalytics.TrackLeaveToMainMenu();
        if (EmporiumOption.Instance.consentAnalytics)
        {
            yield return new WaitForSecondsRealtime(1f);
        }
        
        NewGameData.Instance.isLoadFromMainMenu = true;
        // The player store instance is reset and then static data is cleared before the scene
        // change.
        PlayerStore.Instance.Reset();
        EmporiumEntry.ResetData();
        PlayerStore.ResetData();
        StoreStation.ResetData();
        SceneManager.LoadScene("EmporiumMenu", LoadSceneMode.Single);
    }

    public void OnExit()
    {
        if (isPendingTransition) return;

        isPendingTransition = true;
        OnAnyClick();
        StartCoroutine(QuitWithAnalytics());
    }
    
    /// <summary>
    /// Same timing as the main-menu path, but it ends in `Application.Quit` with no data reset.
    /// </summary>
    private IEnumerator QuitWithAnalytics()
    {
        EmporiumAnalytics.TrackGameExit();
        if (EmporiumOption.Instance.consentAnalytics)
        {
            yield return new WaitForSecondsRealtime(1f);
        }
        Application.Quit();
    }

    public void OnDiscordClicked()
    {
        OnAnyClick();
        Application.OpenURL("https://community.example/discord");
    }

    public void OnWishListClicked()
    {
        OnAnyClick();
        Application.OpenURL("steam://store/STEAM_APP_ID");
    }

    public void OnFeedbackClicked()
    {
        OnAnyClick();
        Application.OpenURL("https://feedback.example/form");
    }

    /// <summary>
    /// Shares the quit coroutine and the pending flag with `OnExit`, so the two cannot both start.
    /// </summary>
    public void OnPlaytestExitClicked()
    {
        if (isPendingTransition) return;
        isPendingTransition = true;
        OnAnyClick();
        StartCoroutine(QuitWithAnalytics());
    }
}
