/*
 * Runs the main menu scene, including the new-game setup flow, the locale dropdown, the welcome
 * panel and the menu buttons that open external links. Start waits for localization to initialize,
 * then builds the locale dropdown, decides whether to show the welcome panel and adjusts buttons
 * for showcase builds. A new game moves from NewGameSpecializationUI through OnScenarioContinue,
 * which may ask a first-run confirmation, to NewGamePerksUI and NewGameDifficultyUI.
 * StartNewGameClick then fades to the blackscreen and loads InventoryScene. The tab handlers fill
 * the shared title, body, equipment and note texts and write the chosen start type into
 * NewGameData.Instance, which carries the player's choices into the next scene.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Single scene-level controller reached through Instance; the Inspector fields below must be
/// assigned, since most handlers use them without null checks.
/// </summary>
public class MainMenuUIController : MonoBehaviour
{
    /// <summary>
    /// Click sound played by OnAnyButtonClick; Play restarts the clip if it is already playing, so
    /// fast clicks cut each other off rather than overlapping.
    /// </summary>
    public AudioSource audioSource;
    public AudioSource themeSource;
    public GameObject newGamePanel;

    public TextMeshProUGUI title;
    public TextMeshProUGUI body;
    public TextMeshProUGUI startingEquipment;
    public TextMeshProUGUI note;
    /// <summary>
    /// Shown together with a non-interactable startGameButton for start types that cannot be
    /// started yet.
    /// </summary>
    public GameObject comingsoon;
    public TextMeshProUGUI unavailableInDemo;
    public Button startGameButton;

    // Blackscreen
    public Image blackscreen;

    // Serialize 3 Toggles
    public Toggle skipToggle;

    // Serialize a Hard Mode Toggle
    public Toggle hardToggle;
    public Toggle endlessToggle;
    public TextMeshProUGUI versionTMP;

    public GameObject creditPanel;
    public GameObject welcomePanel;
    public GameObject modPanel;
    /// <summary>
    /// While active, StartNewGameClick forces the intro to be skipped whatever skipToggle says; set
    /// from scenario.skipIntro or by individual tab handlers.
    /// </summary>
    public GameObject skipIntroLock;
    /// <summary>
    /// Set in Awake by the first instance; later instances destroy their own GameObject.
    /// </summary>
    public static MainMenuUIController Instance { get; private set; }

    public ConfirmPanelUIManager confirmPanelUIManager;
    public SaveUIManager saveUIManager;
    public TMP_Dropdown localeDropdown;
    public GameObject creditButton;
    public GameObject discordButton;
    public GameObject creatorButton;
    public TextMeshProUGUI showcaseTMP;
    public Sprite logoSprite;
    public Sprite logolessSprite;
    public SpriteRenderer logoImage;
    /// <summary>
    /// Position in this array is the dropdown index used by OnLocaleChanged and
    /// HandleLocaleDropdown, so the dropdown options must be built from it in this order. The saved
    /// locale is the code, not the index.
    /// </summary>
    private static readonly (string code, string displayName)[] LOCALE_DROPDOWN =
    {
        ("en", "English"),
        ("zh", "Simplified Chinese"),
        ("ru", "Russian"),
        ("de", "German"),
        ("ja", "Japanese"),
        ("fr", "French"),
        ("es", "Spanish"),
        ("pl", "Polish"),
    };
    /// <summary>
    /// ResetAllTab puts tab on every tab image, then the clicked handler puts tabSelected on its
    /// own tab.
    /// </summary>
    public Sprite tab;
    public Sprite tabSelected;

    public Image tabWelcome;
    public Image tabGeneralist;
    public Image tabJunker;
    public Image tabWaterMerchant;
    public Image tabFence;
    public Image tabFarmer;
    public Image tabGunsmith;
    public Image tabChemist;
    public Image tabOrganTrader;
    public Image tabRockBottom;
    public Image tabStreetFoodVendor;
    public Image tabRancher;

    /// <summary>
    /// darknessOverlay dims behind the playtest-ended and new-game panels; darknessOverlay2 dims
    /// behind the first-run and skip-intro confirmation panels.
    /// </summary>
    public Image darknessOverlay;
    public Image darknessOverlay2;

    public Toggle welcomePanelDataConsentToggle;

    public GameObject moddingButton;

    // DISCORD LINK
    public const string DISCORD_LINK = "https://discord.gg/example-invite";
    /// <summary>
    /// Opened through Application.OpenURL by the matching click handlers below.
    /// </summary>
    public const string STORE_LINK = "steam://store/STORE_APP_ID";
    public const string DEMO_LINK = "steam://store/DEMO_APP_ID";
    public const string SURVEY_LINK = "https://docs.google.com/forms/d/e/SURVEY_FORM_ID/viewform";
    public const string PRIVACY_POLICY_LINK = "https://www.publisher.example/privacy-policy";
    /// <summary>
    /// Null here makes Start hide creatorButton and makes OnCreatorLink return without opening
    /// anything.
    /// </summary>
    public const string CREATOR_LINK = null;

    /// <summary>
    /// Playtest builds only. Keep false for stable/store builds.
    /// </summary>
    public const bool IS_PLAYTEST_APP = false;

    /// <summary>
    /// Both playtest objects are optional; every use checks them for null first.
    /// </summary>
    public GameObject playtestNotice;
    public GameObject playtestEndedPanel;
    /// <summary>
    /// Analytics init and NewGameData.HardReset run before the duplicate check, so a duplicate
    /// instance also triggers them before it destroys itself.
    /// </summary>
    private void Awake()
    {
        Debug.Log("MainMenuUIController Awake.");
        EmporiumAnalytics.InitAnalytics();
        NewGameData.HardReset();
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            // Returning here keeps Instance pointing at the first controller.
            return;
        }

        Instance = this;
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so the toggle reset and version text happen
    /// on the first frame, and everything after the yield waits for localization.
    /// </summary>
    IEnumerator Start()
    {
        // Assigning isOn, unlike SetIsOnWithoutNotify, raises onValueChanged when the value
        // actually changes, so any handler wired to these toggles runs here.
        skipToggle.isOn = false;
        hardToggle.isOn  = false;
        endlessToggle.isOn  = false;
        versionTMP.text = PlayerStore.VERSION;
        if(EmporiumOption.Instance != null)
        {
            EmporiumOption.Instance.ApplyMusicVolume();
        }

        // Table preload, locale selection and the welcome panel all depend on localization, so
        // they must stay after this yield.
        yield return LocalizationSettings.InitializationOperation;
        PreLoadLocalizationTable();
        HandleLocaleDropdown();
        HandleWelcomePanel();
        // Showcase builds hide the credit and Discord buttons and show the showcase label.
        if(NewGameData.Instance.isShowcase)
        {
            creditButton.SetActive(false);
            discordButton.SetActive(false);
            showcaseTMP.gameObject.SetActive(true);
            logoImage.sprite = logolessSprite;
        }
        else
        {
            logoImage.sprite = logolessSprite;
        }

        moddingButton.SetActive(true);
        // Hides the creator button while CREATOR_LINK is null or empty, matching the early return
        // in OnCreatorLink.
        if (creatorButton != null && string.IsNullOrEmpty(CREATOR_LINK))
        {
            creatorButton.SetActive(false);
        }

        if (playtestNotice != null)
        {
            playtestNotice.SetActive(false);
        }
    }

    void Update(){

    }

    public void OnAnyButtonClick(){
        audioSource.Play();
    }

    public bool IsPreviousSaveExist(){
        return false;
    }

    public void OnNewGameClick(){
        OnAnyButtonClick();
        NewGameSpecializationUI.Open();
    }

    /// <summary>
    /// After choosing a specialization card: first-run clarity before difficulty setup.
    /// </summary>
    public void OnScenarioContinue(StartingScenario scenario)
    {
        // A null scenario is ignored with no sound and no state change.
        if(scenario == null) return;
        OnAnyButtonClick();
        // Copies the card's start type and id into NewGameData, so later steps and the game scene
        // read them from there.
        NewGameData.Instance.startType = scenario.startType;
        NewGameData.Instance.startScenarioId = scenario.id;
        if (skipIntroLock != null)
        {
            // Mirrors the scenario's skipIntro flag; StartNewGameClick later reads activeSelf to
            // force the skip.
            skipIntroLock.SetActive(scenario.skipIntro);
        }
        // First-run gate. totalRunCount is read from the save index file and defaults to 0 when
        // the key is missing. For example, on a fresh install, a FENCE card reads 0 and asks for
        // confirmation, while an APPRENTICE card goes straight to perks.
        if (scenario.startType != NewGameData.StartType.APPRENTICE && ES3.Load<int>("totalRunCount", "saves_index.es3", 0) == 0)
        {
            // The specialization UI is hidden during the prompt; confirming continues to perks,
            // and cancelling reopens the specialization UI so the player can pick another card.
            NewGameSpecializationUI.Hide();
            darknessOverlay2.gameObject.SetActive(true);
            confirmPanelUIManager.OpenPanel(LocHelper.GetLocalizedMainMenu("first_run_confirm"), () =>
            {
                darknessOverlay2.gameObject.SetActive(false);
                OpenPerkStepFromScenario();
            }, () =>
            {
                darknessOverlay2.gameObject.SetActive(false);
                NewGameSpecializationUI.Open();
            });
        }
        else
        {
            OpenPerkStepFromScenario();
        }
    }

    void OpenPerkStepFromScenario()
    {
        // Closes the specialization step before opening perks so the two screens are not shown
        // together.
        NewGameSpecializationUI.Close();
        OpenPerkInterface();
    }

    public void OnPlaytestEndedClick()
    {
        OnAnyButtonClick();
        // Without a panel assigned, only the click sound plays and the overlay stays off.
        if (playtestEndedPanel == null) return;
        playtestEndedPanel.SetActive(true);
        darknessOverlay.gameObject.SetActive(true);
    }

    public void ClosePlaytestEndedPanel()
    {
        OnAnyButtonClick();
        if (playtestEndedPanel != null)
        {
            playtestEndedPanel.SetActive(false);
        }
        // The overlay is turned off even when no panel is assigned.
        darknessOverlay.gameObject.SetActive(false);
    }

    public void OnDemoLink()
    {
        Application.OpenURL(DEMO_LINK);
    }

    public void OnContinueClick()
    {
        // Same first-run gate as OnScenarioContinue, for the newGamePanel path. Here cancelling
        // unticks skipToggle and leaves newGamePanel open.
        if (NewGameData.Instance.startType != NewGameData.StartType.APPRENTICE
            && ES3.Load<int>("totalRunCount", "saves_index.es3", 0) == 0)
        {
            darknessOverlay2.gameObject.SetActive(true);
            confirmPanelUIManager.OpenPanel(LocHelper.GetLocalizedMainMenu("first_run_confirm"), () =>
            {
                darknessOverlay2.gameObject.SetActive(false);
                newGamePanel.SetActive(false);
                OpenPerkInterface();
            }, () =>
            {
                skipToggle.isOn = false;
                darknessOverlay2.gameObject.SetActive(false);
            });
        }
        else
        {
            newGamePanel.SetActive(false);
            OpenPerkInterface();
        }
    }

    public void OpenPerkInterface()
    {
        OnAnyButtonClick();
        NewGamePerksUI.Open();
    }

    public void OnPerksContinue()
    {
        OnAnyButtonClick();
        // The difficulty step follows perks; the game itself is started by StartNewGameClick.
        NewGameDifficultyUI.Open();
    }

    public void OnPerkFinishedClick(){
        // Hides perk UI and the new-game panel before the fade, so they are not visible under the
        // blackscreen.
        PerkUIController.Instance.HideUI();
        CloseNewGameMenu();
        StartNewGameClick();
    }

    public void StartNewGameClick()
    {
        // ORs the current value with the lock and the toggle, so skipIntro can only turn on here,
        // never off. For example, after the Fence tab activates the lock, skipIntro becomes true
        // even with the toggle off.
        NewGameData.Instance.skipIntro = NewGameData.Instance.skipIntro || skipIntroLock.activeSelf || skipToggle.isOn;
        OnAnyButtonClick();
        // playFullSequence false fades to opaque and loads the scene while black, with no fade
        // back, because the scene change replaces this menu.
        StartBlackscreenSequence(false, () =>
            {
                // Realtime is recorded just before LoadScene, so the measured load time is not
                // affected by Time.timeScale.
                EmporiumEntry.sceneLoadStartTime = Time.realtimeSinceStartup;
                SceneManager.LoadScene("InventoryScene");
            }
        );
    }

    public void CloseNewGameMenu(){
        OnAnyButtonClick();
        newGamePanel.SetActive(false);
        darknessOverlay.gameObject.SetActive(false);
    }

    public void OnLoadGameClick(){
        LoadGameUI.Open();
        OnAnyButtonClick();
    }

    public void OnOptionClick(){
        OnAnyButtonClick();
    }

    public void OnExitClick(){
        OnAnyButtonClick();
        Application.Quit();
    }

    public void OpenModPanel(){
        OnAnyButtonClick();
        ModUIManager.Instance.OpenPanel();
    }

    public void CloseModPanel(){
        OnAnyButtonClick();
        ModUIManager.Instance.ClosePanel();
    }

    public void SetAvailableInDemo(){
    }
    public void SetUnavailableInDemo(){
        UpdateDemoAvailability();
    }

    public void OnWelcomeClick(){
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedMainMenu("welcome_title");
        // The null-coalesce keeps body from receiving null when the key has no entry.
        body.text = LocHelper.GetLocalizedNewGame("welcome_main") ?? "";
        startingEquipment.text = LocHelper.GetLocalizedNewGame("welcome_hint");
        note.text = "";
        comingsoon.SetActive(false);
        // Welcome is not a start type, so every start control and the skip lock are hidden and
        // NewGameData.startType is left unchanged.
        startGameButton.gameObject.SetActive(false);
        skipToggle.gameObject.SetActive(false);
        hardToggle.gameObject.SetActive(false);
        endlessToggle.gameObject.SetActive(false);
        skipIntroLock.SetActive(false);
        ResetAllTab();
        tabWelcome.sprite = tabSelected;
        SetAvailableInDemo();
    }
    public void OnAnyStartClick(){
        // Shared tail of the start-type handlers; it must run after the handler sets startType,
        // because the showcase check reads the new value.
        skipToggle.gameObject.SetActive(true);
        hardToggle.gameObject.SetActive(true);
        endlessToggle.gameObject.SetActive(true);
        // Showcase builds lock every non-apprentice start. The handlers set interactable to true
        // before calling here, so switching back to the apprentice tab makes the button usable
        // again.
        if(NewGameData.Instance.isShowcase && NewGameData.Instance.startType != NewGameData.StartType.APPRENTICE)
        {
            comingsoon.SetActive(true);
            startGameButton.interactable = false;
        }
        UpdateDemoAvailability();
    }
    public void UpdateDemoAvailability(){
    }
    // Merchant
    public void OnWaterMerchantClick(){
        // Each start handler fills the texts, sets availability and the skip lock, writes
        // startType, highlights a tab and ends with OnAnyStartClick; keep that order so the
        // showcase check sees the new type.
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedNewGame("water_merchant");
        body.text = "    " + LocHelper.GetLocalizedNewGame("water_merchant_body");
        // Each gear key becomes one bulleted line. For three keys the result is " - a", "\n - b"
        // and "\n - c", which gives three lines.
        startingEquipment.text = " - " + LocHelper.GetLocalizedNewGame("water_merchant_gear") + "\n - " + LocHelper.GetLocalizedNewGame("water_merchant_gear1") + "\n - " + LocHelper.GetLocalizedNewGame("water_merchant_gear2");
        note.text = "";
        comingsoon.SetActive(false);
        // Reset explicitly because an earlier coming-soon tab or a showcase lock may have left the
        // button disabled.
        startGameButton.interactable = true;
        startGameButton.gameObject.SetActive(true);
        skipIntroLock.SetActive(false);

        NewGameData.Instance.startType = NewGameData.StartType.WATER_MERCHANT;
        
        ResetAllTab();
        tabWaterMerchant.sprite = tabSelected;
        OnAnyStartClick();
    }
    public void OnGeneralistClick(){
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedNewGame("generalist");
        body.text = "    " + LocHelper.GetLocalizedNewGame("generalist_body");
        startingEquipment.text = " - " + LocHelper.GetLocalizedNewGame("generalist_gear") + "\n - " + LocHelper.GetLocalizedNewGame("generalist_gear2") + "\n - " + LocHelper.GetLocalizedNewGame("generalist_gear3");
        comingsoon.SetActive(false);
        startGameButton.interactable = true;
        startGameButton.gameObject.SetActive(true);
        note.text = LocHelper.GetLocalizedNewGame("new_player_hint");
        skipIntroLock.SetActive(false);

        NewGameData.Instance.startType = NewGameData.StartType.APPRENTICE;
        
        ResetAllTab();
        tabGeneralist.sprite = tabSelected;
        OnAnyStartClick();
    }
    // Class
    public void OnScavengerClick(){
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedNewGame("junker");
        body.text = "    " + LocHelper.GetLocalizedNewGame("junker_body");
        startingEquipment.text = " - " + LocHelper.GetLocalizedNewGame("junker_gear") + "\n - " + LocHelper.GetLocalizedNewGame("junker_gear2") + "\n - " + LocHelper.GetLocalizedNewGame("junker_gear3");
        comingsoon.SetActive(false);
        startGameButton.interactable = true;
        startGameButton.gameObject.SetActive(true);
        skipIntroLock.SetActive(false);
        note.text = "";

        NewGameData.Instance.startType = NewGameData.StartType.SCAV;
        
        ResetAllTab();
        tabJunker.sprite = tabSelected;
        OnAnyStartClick();
    }
    public void OnFenceClick(){
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedNewGame("fence");
        body.text = "   " + LocHelper.GetLocalizedNewGame("fence_body");
        startingEquipment.text = " - " + LocHelper.GetLocalizedNewGame("fence_gear") + "\n - " + LocHelper.GetLocalizedNewGame("fence_gear2") + "\n - " + LocHelper.GetLocalizedNewGame("fence_gear3") + "\n - " + LocHelper.GetLocalizedNewGame("fence_gear4") + "\n - " + LocHelper.GetLocalizedNewGame("fence_gear5") + "\n - " + LocHelper.GetLocalizedNewGame("fence_gear6");
        note.text = "";
        comingsoon.SetActive(false);
        startGameButton.interactable = true;
        startGameButton.gameObject.SetActive(true);
        // Fence, Gunsmith, Rock Bottom and Chemist activate the lock, so their runs always skip
        // the intro.
        skipIntroLock.SetActive(true);

        NewGameData.Instance.startType = NewGameData.StartType.FENCE;
        
        ResetAllTab();
        tabFence.sprite = tabSelected;
        OnAnyStartClick();
    }

    public void OnMoonshinerClick(){
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedNewGame("moonshiner");
        body.text = "    " + LocHelper.GetLocalizedNewGame("moonshiner_body");
        startingEquipment.text = " - " + LocHelper.GetLocalizedNewGame("moonshiner_gear") + "\n - " + LocHelper.GetLocalizedNewGame("moonshiner_gear2");
        note.text = "";
        // Moonshiner, Organ Trader, Pharmacist and Street Food show coming soon and leave the
        // start button visible but not clickable.
        comingsoon.SetActive(true);
        startGameButton.interactable = false;
        startGameButton.gameObject.SetActive(true);
        skipIntroLock.SetActive(false);

        NewGameData.Instance.startType = NewGameData.StartType.MOONSHINER;
        
        ResetAllTab();
        tabFence.sprite = tabSelected;
        OnAnyStartClick();
    }
    // Advanced Start
    public void OnGunsmithClick(){
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedNewGame("gunsmith");
        body.text = "    " + LocHelper.GetLocalizedNewGame("gunsmith_body");
        startingEquipment.text = " - " + LocHelper.GetLocalizedNewGame("gunsmith_gear") + "\n - " + LocHelper.GetLocalizedNewGame("gunsmith_gear2") + "\n - " + LocHelper.GetLocalizedNewGame("gunsmith_gear3");
        note.text = "";
        comingsoon.SetActive(false);
        startGameButton.interactable = true;
        startGameButton.gameObject.SetActive(true);
        skipIntroLock.SetActive(true);
        note.text = LocHelper.GetLocalizedNewGame("advanced_start");

        NewGameData.Instance.startType = NewGameData.StartType.GUNSMITH;
        
        ResetAllTab();
        tabGunsmith.sprite = tabSelected;
        OnAnyStartClick();
    }

    // Advanced Start
    public void OnRockBottomClick(){
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedNewGame("rock_bottom");
        body.text = LocHelper.GetLocalizedNewGame("rock_bottom_body");
        startingEquipment.text = LocHelper.GetLocalizedNewGame("rock_bottom_gear");
        note.text = "";
        comingsoon.SetActive(false);
        startGameButton.interactable = true;
        startGameButton.gameObject.SetActive(true);
        skipIntroLock.SetActive(true);
        note.text = LocHelper.GetLocalizedNewGame("extreme_challenge_start_note");

        NewGameData.Instance.startType = NewGameData.StartType.ROCK_BOTTOM;   

        ResetAllTab();
        tabRockBottom.sprite = tabSelected;
        OnAnyStartClick();
    }

    public void OnDrugDealer(){
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedNewGame("chemist");
        body.text = "    " + LocHelper.GetLocalizedNewGame("chemist_body");
        startingEquipment.text = " - " + LocHelper.GetLocalizedNewGame("chemist_gear") + "\n - " + LocHelper.GetLocalizedNewGame("chemist_gear2");
        note.text = "";
        comingsoon.SetActive(false);
        startGameButton.interactable = true;
        startGameButton.gameObject.SetActive(true);
        skipIntroLock.SetActive(true);
        note.text = LocHelper.GetLocalizedNewGame("advanced_start");

        NewGameData.Instance.startType = NewGameData.StartType.DRUG_DEALER;

        ResetAllTab();
        tabChemist.sprite = tabSelected;
        OnAnyStartClick();
    }

    public void OnOrganTrader(){
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedNewGame("organ_dealer");
        body.text = "    " + LocHelper.GetLocalizedNewGame("organ_trader_body");
        startingEquipment.text = " - " + LocHelper.GetLocalizedNewGame("organ_trader_gear") + "\n - " + LocHelper.GetLocalizedNewGame("organ_trader_gear2") + "\n - " + LocHelper.GetLocalizedNewGame("organ_trader_gear3");
        note.text = "";
        comingsoon.SetActive(true);
        startGameButton.interactable = false;
        startGameButton.gameObject.SetActive(true);
        skipIntroLock.SetActive(false);
        NewGameData.Instance.startType = NewGameData.StartType.ORGAN_TRADER;

        ResetAllTab();
        tabOrganTrader.sprite = tabSelected;
        OnAnyStartClick();
    }
        public void OnPharmacist(){
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedNewGame("pharmacist");
        body.text = "    " + LocHelper.GetLocalizedNewGame("pharmacist_body");
        startingEquipment.text = " - " + LocHelper.GetLocalizedNewGame("pharmacist_gear") + "\n - " + LocHelper.GetLocalizedNewGame("pharmacist_gear2") + "\n - " + LocHelper.GetLocalizedNewGame("pharmacist_gear3");
        note.text = "";
        comingsoon.SetActive(true);
        startGameButton.interactable = false;
        startGameButton.gameObject.SetActive(true);
        skipIntroLock.SetActive(false);

        NewGameData.Instance.startType = NewGameData.StartType.PHARMACIST;
        OnAnyStartClick();
    }
    public void OnStreetFood(){
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedNewGame("street_food_vendor");
        body.text = "    " + LocHelper.GetLocalizedNewGame("street_food_vendor_body");
        startingEquipment.text = " - " + LocHelper.GetLocalizedNewGame("street_food_vendor_gear") + "\n - " + LocHelper.GetLocalizedNewGame("street_food_vendor_gear2") + "\n - " + LocHelper.GetLocalizedNewGame("street_food_vendor_gear3");
        note.text = "";
        comingsoon.SetActive(true);
        startGameButton.interactable = false;
        startGameButton.gameObject.SetActive(true);
        skipIntroLock.SetActive(false);
        NewGameData.Instance.startType = NewGameData.StartType.STREET_FOOD_VENDOR;
        ResetAllTab();
        tabStreetFoodVendor.sprite = tabSelected;
        OnAnyStartClick();
    }
    public void OnFarmer(){
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedNewGame("hydroponic_farmer");
        body.text = "    " + LocHelper.GetLocalizedNewGame("hydroponic_farmer_body");
        startingEquipment.text = " - " + LocHelper.GetLocalizedNewGame("hydroponic_farmer_gear") + "\n - " + LocHelper.GetLocalizedNewGame("hydroponic_farmer_gear2") + "\n - " + LocHelper.GetLocalizedNewGame("hydroponic_farmer_gear3") + "\n - " + LocHelper.GetLocalizedNewGame("hydroponic_farmer_gear4");
        note.text = LocHelper.GetLocalizedNewGame("advanced_start");
        comingsoon.SetActive(false);
        startGameButton.interactable = true;
        startGameButton.gameObject.SetActive(true);
        skipIntroLock.SetActive(false);
        NewGameData.Instance.startType = NewGameData.StartType.FARMER;
        ResetAllTab();
        tabFarmer.sprite = tabSelected;
        OnAnyStartClick();
    }

    public void OnRancher(){
        OnAnyButtonClick();
        title.text = LocHelper.GetLocalizedNewGame("rancher");
        body.text = "    " + LocHelper.GetLocalizedNewGame("rancher_body");
        startingEquipment.text = " - " + LocHelper.GetLocalizedNewGame("rancher_gear1") + "\n - " + LocHelper.GetLocalizedNewGame("rancher_gear2") + "\n - " + LocHelper.GetLocalizedNewGame("rancher_gear3");
        note.text = "";
        comingsoon.SetActive(false);
        startGameButton.interactable = true;
        startGameButton.gameObject.SetActive(true);
        skipIntroLock.SetActive(false);
        NewGameData.Instance.startType = NewGameData.StartType.RANCHER;
        ResetAllTab();
        tabRancher.sprite = tabSelected;
        OnAnyStartClick();
    }

    public void StartBlackscreenSequence(bool playFullSequence = true, System.Action actionDuringBlack = null, System.Action actionAfterBlack = null, float waitTime = 0.25f, float sequenceTime = 0.2f){
        // Runs on this MonoBehaviour, so the sequence stops if the controller's GameObject is
        // disabled or destroyed.
        StartCoroutine(BlackScreenSequence(playFullSequence,actionDuringBlack,actionAfterBlack,waitTime,sequenceTime));
    }

    private IEnumerator BlackScreenSequence(bool playFullSequence = true,System.Action actionDuringBlack = null, System.Action actionAfterBlack = null,float waitTime = 0.25f, float sequenceTime = 0.2f){
        blackscreen.gameObject.SetActive(true);
        // Fixed dark tint starting at alpha 0. Only alpha changes during the fades.
        Color color = new Color(41f/255f, 34f/255f, 52f/255f,0f);
        blackscreen.color = color;

        float t = 0f;

        // Fade-in driven by scaled Time.deltaTime; at 60 fps and sequenceTime 0.2, t grows about
        // 0.0167 per frame, so alpha reaches 1 after about 12 frames. Clamp01 caps the overshoot
        // on the last frame. A sequenceTime of 0 skips the loop and leaves alpha at 0.
        while(t < sequenceTime){
            t += Time.deltaTime;
            color.a = Mathf.Clamp01(t/sequenceTime);
            blackscreen.color = color;
            yield return null;
        }
        // Runs once the screen is fully covered, so a scene load or UI swap here is hidden from
        // the player.
        actionDuringBlack?.Invoke();
        if(playFullSequence){
            // WaitForSeconds and deltaTime both use scaled time, so with Time.timeScale at 0 the
            // sequence never advances.
            yield return new WaitForSeconds(waitTime);
            t = 0f;
            while(t < sequenceTime){
                t += Time.deltaTime;
                color.a = Mathf.Clamp01(1-(t/sequenceTime));
                blackscreen.color = color;
                yield return null;
            }
            // The blackscreen is only deactivated in the full sequence; the short form leaves it
            // opaque.
            blackscreen.gameObject.SetActive(false);
            actionAfterBlack?.Invoke();
        }
    }
    // Skip Intro Toggle
    public void OnSkipIntroToggled(){
        // Stores the toggle state first, so a cancelled prompt leaves skipIntro as it was set
        // here.
        NewGameData.Instance.skipIntro = skipToggle.isOn;
        Debug.Log("Skip Intro Toggled : " + NewGameData.Instance.skipIntro);
        // On a first run, ticking skip asks for confirmation; cancelling unticks the toggle again.
        if (skipToggle.isOn
            && ES3.Load<int>("totalRunCount", "saves_index.es3", 0) == 0)
        {
            darknessOverlay2.gameObject.SetActive(true);
            confirmPanelUIManager.OpenPanel(LocHelper.GetLocalizedMainMenu("skip_intro_first_run_confirm"), () =>
            {
                darknessOverlay2.gameObject.SetActive(false);
            }, () =>
            {
                skipToggle.isOn = false;
                darknessOverlay2.gameObject.SetActive(false);
            });
        }
    }

    // Hard Toggle
    public void OnHardToggled(){
        // Flips rather than reading hardToggle, so hardMode matches the toggle only while each
        // toggle change calls this exactly once. difficultyId is kept in step as "hard" or
        // "normal".
        NewGameData.Instance.hardMode = !NewGameData.Instance.hardMode;
        NewGameData.Instance.difficultyId = NewGameData.Instance.hardMode ? "hard" : "normal";
        Debug.Log("Hardmode Toggled : " + NewGameData.Instance.hardMode);
    }
    // Endless Toggle
    public void OnEndlessToggled()
    {
        // Same flip pattern as hard mode, with no extra derived field.
        NewGameData.Instance.endlessMode = !NewGameData.Instance.endlessMode;
        Debug.Log("Endless Mode Toggled : " + NewGameData.Instance.endlessMode);
    }

    public void DiscordLink()
    {
        Application.OpenURL(DISCORD_LINK);
    }

    public void OnWishlistLink(){
        Application.OpenURL(STORE_LINK);
    }

    public void OnSurveyLink()
    {
        Application.OpenURL(SURVEY_LINK);
    }

    public void OnCreatorLink()
    {
        if (string.IsNullOrEmpty(CREATOR_LINK)) return;
        Application.OpenURL(CREATOR_LINK);
    }

    public void OpenCreditPanel()
    {
        OnAnyButtonClick();
        CreditsUI.Open();
    }

    public void CloseCreditPanel()
    {
        CreditsUI.Close();
        OnAnyButtonClick();
    }
    public void OpenWelcomePanel()
    {
        // Seeds the toggle from the stored consent; EmporiumOption.Instance must exist here,
        // unlike in Start, which checks it for null.
        welcomePanelDataConsentToggle.isOn = EmporiumOption.Instance.consentAnalytics;
        welcomePanel.SetActive(true);
        OnAnyButtonClick();
    }

    public void CloseWelcomePanel()
    {
        // Writes the toggle back and applies settings with false before hiding, so closing is what
        // records the consent choice.
        EmporiumOption.Instance.consentAnalytics = welcomePanelDataConsentToggle.isOn;
        EmporiumOption.Instance.ApplySetting(false);
        welcomePanel.SetActive(false);
        OnAnyButtonClick();
    }
    public void HandleWelcomePanel()
    {
        // Cases: the stored version equals PlayerStore.VERSION, so nothing happens; it differs in
        // a normal build, so the panel opens and the version is saved; it differs in a showcase
        // build, so nothing is saved and a later normal launch still shows the panel.
        if(ES3.KeyExists("welcomeVersion"))
        {
            if(!ES3.Load<string>("welcomeVersion").Equals(PlayerStore.VERSION) && !NewGameData.Instance.isShowcase)
            {
                OpenWelcomePanel();
                ES3.Save<string>("welcomeVersion", PlayerStore.VERSION);
            }
        }
        else
        {
            // With no stored version, the panel opens unless this is a showcase build, and the
            // version is saved either way.
            if(!NewGameData.Instance.isShowcase)
            {
                OpenWelcomePanel();
            }
            ES3.Save<string>("welcomeVersion", PlayerStore.VERSION);
        }
    }
    public void ResetAllTab()
    {
        // Clears the highlight on all twelve tabs so the caller can mark a single one.
        tabWelcome.sprite = tab;
        tabGeneralist.sprite = tab;
        tabJunker.sprite = tab;
        tabWaterMerchant.sprite = tab;
        tabFence.sprite = tab;
        tabFarmer.sprite = tab;
        tabGunsmith.sprite = tab;
        tabChemist.sprite = tab;
        tabOrganTrader.sprite = tab;
        tabRockBottom.sprite = tab;
        tabStreetFoodVendor.sprite = tab;
        tabRancher.sprite = tab;
    }
    /// <summary>
    /// Invoked by TMP dropdown; reads the currently selected index instead of relying on a string argument.
    /// </summary>
    public void OnLocaleChanged(int localeIndex)
    {
        // Indices outside 0 to LOCALE_DROPDOWN.Length minus 1 are logged and ignored, so nothing
        // is changed or saved for them.
        if (localeIndex < 0 || localeIndex >= LOCALE_DROPDOWN.Length)
        {
            Debug.LogWarning("Unsupported language index: " + localeIndex);
            return;
        }
        string localeCode = LOCALE_DROPDOWN[localeIndex].code;
        ChangeLanguage(localeCode);
        // Saves the code rather than the index, so reordering LOCALE_DROPDOWN does not change what
        // a saved choice means.
        ES3.Save("locale", localeCode);
        Debug.Log("Locale changed to: " + localeCode);
    }

    private void ChangeLanguage(string localeCode)
    {
        // LocHelper.SetLocale runs as a coroutine on this object, so the switch may finish over
        // later frames.
        StartCoroutine(LocHelper.SetLocale(localeCode));
    }
    public void PreLoadLocalizationTable(){
        var db = LocalizationSettings.StringDatabase;
        var mainMenuTable = db.GetTable("MainMenu");
        var newGameTable = db.GetTable("NewGame");
    }

    public void HandleLocaleDropdown()
    {
        // A resolved code not in the list leaves selectedIdx at 0. For example, "ko" matches
        // nothing and falls back to "en".
        string localeCode = LocHelper.ResolveStartupLocale();
        var options = new System.Collections.Generic.List<string>();
        int selectedIdx = 0;
        for (int i = 0; i < LOCALE_DROPDOWN.Length; i++)
        {
            options.Add(LOCALE_DROPDOWN[i].displayName);
            if (LOCALE_DROPDOWN[i].code == localeCode)
            {
                selectedIdx = i;
            }
        }
        // Replaces the resolved code with the listed one, so ChangeLanguage only ever receives a
        // supported code.
        localeCode = LOCALE_DROPDOWN[selectedIdx].code;
        localeDropdown.ClearOptions();
        localeDropdown.AddOptions(options);
        // SetValueWithoutNotify keeps OnLocaleChanged from firing here, so startup does not save
        // the locale again.
        localeDropdown.SetValueWithoutNotify(selectedIdx);
        ChangeLanguage(localeCode);
    }
    
    public void OnPrivacyPolicyClick()
    {
        Application.OpenURL(PRIVACY_POLICY_LINK);
    }

    public void OnJoinDemoClick()
    {
        // Unlike OnDemoLink, this plays the click sound before opening the same link.
        OnAnyButtonClick();
        Application.OpenURL(DEMO_LINK);
    }
}
