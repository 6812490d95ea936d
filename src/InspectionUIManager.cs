/*
 * Drives the item inspection screen. OnInspectItem hides every item view and side panel, stores
 * the item, and reopens the screen with the large pictures moved back to positions captured in
 * Start. It then shows a small and a large view for each tag the item carries. Cigarettes, food
 * stamps and injectors can also open a confront panel whose five shared toggles are relabelled for
 * that item; OnConfront turns the ticked toggles into an issue key and starts a dialogue. Items
 * tagged for appraisal get a price panel that Update keeps in sync each frame.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InspectionUIManager : MonoBehaviour
{
    //refs
    public GameObject panel;
    /// <summary>
    /// Set by OnInspectItem and cleared by CloseUI; the confront and appraisal methods read the
    /// item from here rather than taking it as an argument.
    /// </summary>
    public GameItem currentInspectingItem;
    /// <summary>
    /// Each item type has a small and a large view; a tag handler activates both and calls OnInit
    /// on both with the same item, while OpenUI only moves the large ones back to their saved
    /// positions.
    /// </summary>
    public CigaretteUI cigaretteUISmall;
    public CigaretteUI cigaretteUILarge;
    public FuelUI fuelUISmall;
    public FuelUI fuelUILarge;
    public StampUI stampUISmall;
    public StampUI stampUILarge;
    public InjectorUI injectorUISmall;
    public InjectorUI injectorUILarge;
    public RibwichUI ribwichUISmall;
    public RibwichUI ribwichUILarge;
    public AppHandUI appHandUISmall;
    public AppHandUI appHandUILarge;
    public InsBerryUI insBerryUISmall;
    public InsBerryUI insBerryUILarge;

    // confront refs

    public GameObject confrontPanel;

    /// <summary>
    /// The same five toggles serve all three confront types, so what a ticked toggle means depends
    /// on which Open...ConfrontPanel method last relabelled them and on which On...Confront method
    /// reads them.
    /// </summary>
    public Toggle toggle1;
    public Toggle toggle2;
    public Toggle toggle3;
    public Toggle toggle4;
    public Toggle toggle5;

    /// <summary>
    /// Recorded in OnConfront just before the dialogue starts and later passed to analytics by
    /// OnConfrontSuccess or OnConfrontFailed; these stay empty until the first confront.
    /// </summary>
    private string pendingConfrontItemId = "";
    private string pendingConfrontType = "";

    /// <summary>
    /// Filled in Start from the second child of each toggle, so each toggle's label text must stay
    /// at child index 1.
    /// </summary>
    private TextMeshProUGUI toggle1TMP;
    private TextMeshProUGUI toggle2TMP;
    private TextMeshProUGUI toggle3TMP;
    private TextMeshProUGUI toggle4TMP;
    private TextMeshProUGUI toggle5TMP;

    // Clip stuff
    public GameObject magnifyingGlass;
    public GameObject blockerTray;

    // cigarette stuff

    public Vector3 cigaretteInitialPosition;

    // fuel stuff
    public Vector3 fuelInitialPosition;

    // stamp stuff
    public Vector3 stampInitialPosition;

    // injector stuff
    public Vector3 injectorInitialPosition;

    // ribwich stuff
    public Vector3 ribwichInitialPosition;

    // apphand stuff
    public Vector3 appHandInitialPosition;

    // Insecticide berry stuff
    public Vector3 insBerryInitialPosition;

    //
    // +++++++++++++++++++++++ REFERENCES ++++++++++++++++++++++++++++++
    //
    public TextMeshProUGUI confrontTitleTMP;

    // appraisal service ui
    public GameObject appraisalPanel;
    /// <summary>
    /// The appraisal price is held only as text here; each reader parses it with int.TryParse and
    /// stops if the text is not a whole number.
    /// </summary>
    public TMP_InputField apprisalServiceInputField;
    /// <summary>
    /// While true, UpdateAppraisalPanel stops copying the stored price into the field, so the
    /// player's typing is not overwritten every frame.
    /// </summary>
    public bool isEditingAppraisalField;

    //
    // +++++++++++++++++++++++ SINGLETON ++++++++++++++++++++++++++++++
    //
    public static InspectionUIManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Only the duplicate component is destroyed, so a second copy never replaces the first
            // Instance.
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // +++ CIGARETTE +++

        // get the initial position of the item picture
        cigaretteInitialPosition = cigaretteUILarge.transform.localPosition;

        // +++ FUEL +++

        fuelInitialPosition = fuelUILarge.transform.localPosition;

        // +++ STAMP +++

        stampInitialPosition = stampUILarge.transform.localPosition;

        // +++ INJECTOR +++

        injectorInitialPosition = injectorUILarge.transform.localPosition;

        // +++ RIBWICH +++

        ribwichInitialPosition = ribwichUILarge.transform.localPosition;

        // +++ APP HAND +++

        appHandInitialPosition = appHandUILarge.transform.localPosition;

        // +++ INSECTIC BERRY +++

        insBerryInitialPosition = insBerryUILarge.transform.localPosition;

        // +++ CONFRONT UI +++

        // get reference to the toggles
        toggle1TMP = toggle1.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        // The label references are taken once in Start, so the confront panel methods and
        // ResetAllToggle must not run before Start has filled them.
        toggle2TMP = toggle2.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        toggle3TMP = toggle3.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        toggle4TMP = toggle4.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
        toggle5TMP = toggle5.transform.GetChild(1).GetComponent<TextMeshProUGUI>();
    }
    // Update is called once per frame
    void Update()
    {
        // The appraisal panel is polled only while it is active. UpdateAppraisalPanel can switch
        // it off, and then polling stops until OnInspectItem activates it again.
        if(appraisalPanel.activeSelf)
        {
            UpdateAppraisalPanel();
        }
    }

    /// <summary>
    /// Puts the large pictures back at the positions captured in Start, so each inspection starts
    /// from the same layout. The magnifying glass goes to local x = -20 and the blocker tray to its
    /// local origin.
    /// </summary>
    public void OpenUI() {
        panel.SetActive(true);


        magnifyingGlass.transform.localPosition = new Vector3(-20f, 0f, 0f);
        blockerTray.transform.localPosition = new Vector3(0f, 0f, 0f);

        // cigarette stuff
        cigaretteUILarge.transform.localPosition = cigaretteInitialPosition;

        // fuel stuff
        fuelUILarge.transform.localPosition = fuelInitialPosition;

        // stamp stuff
        stampUILarge.transform.localPosition = stampInitialPosition;

        // injector
        injectorUILarge.transform.localPosition = injectorInitialPosition;

        // ribwich
        ribwichUILarge.transform.localPosition = ribwichInitialPosition;

        // apphand
        appHandUILarge.transform.localPosition = appHandInitialPosition;

        // Insecticide berry
        insBerryUILarge.transform.localPosition = insBerryInitialPosition;
    }
    public void CloseUI() {
        // Clearing the item matters for the appraisal panel: activeSelf stays true even when the
        // parent panel is hidden, so the next Update sees a null item and switches the appraisal
        // panel off.
        currentInspectingItem = null;

        panel.SetActive(false);
        EmporiumAudioPlayer.Instance.audioButton1.Play();
    }
    public void CloseConfrontPanel()
    {
        // Only closes the confront panel while the main panel is also open; in any other state
        // nothing changes.
        if(panel.activeSelf && confrontPanel.activeSelf)
        {
            confrontPanel.SetActive(false);
        }
    }
    public void OnInspectItem(GameItem gameItem)
    {
        // Removes the highlight on EmporiumEntry's frontInvinvElement before the new item is
        // shown.
        EmporiumEntry.Instance.frontInvinvElement.ClearHighlight();

        // ResetUI runs before the item is stored and the screen is opened. It hides every view and
        // both side panels and unticks all toggles, so nothing from the previous item stays
        // visible.
        ResetUI();
        currentInspectingItem = gameItem;
        OpenUI();

        // The tags are tested one after another, not as else-if, so an item with several tags
        // shows every matching view. If it matched more than one confront type, the injector check
        // runs last and its decision about the confront panel wins.
        if(gameItem.IsTag("CIGARETTE_TAG"))
        {
            HandleCigarette(gameItem);
        }
        if(gameItem.IsTag("PLASMA_CELL_TAG"))
        {
            HandlePlasma(gameItem);
        }
        if(gameItem.IsTag("FOOD_STAMP_TAG"))
        {
            HandleStamp(gameItem);
        }
        if(gameItem.IsTag("INS_INJECTOR_TAG"))
        {
            HandleInjector(gameItem);
        }
        if(gameItem.IsTag("RIBWICH_TAG"))
        {
            HandleRibwich(gameItem);
        }
        if(gameItem.IsTag("HAND_TAG"))
        {
            HandleAppHand(gameItem);
        }
        if(gameItem.IsTag("BERRY_TAG"))
        {
            HandleInsBerry(gameItem);
        }
        // Only turns the panel on; from then on Update decides each frame whether it stays
        // visible.
        if(gameItem.IsTag("APPRAISAL_ITEM"))
        {
            appraisalPanel.SetActive(true);
        }
    }
    /// <summary>
    /// ResetAllConfrontToggle here only unticks the toggles. Their visibility and labels are reset
    /// by ResetAllToggle when a confront panel opens.
    /// </summary>
    public void ResetUI()
    {
        // cigarette
        cigaretteUISmall.gameObject.SetActive(false);
        cigaretteUILarge.gameObject.SetActive(false);

        // fuel
        fuelUISmall.gameObject.SetActive(false);
        fuelUILarge.gameObject.SetActive(false);

        // stamp
        stampUISmall.gameObject.SetActive(false);
        stampUILarge.gameObject.SetActive(false);

        // injector
        injectorUISmall.gameObject.SetActive(false);
        injectorUILarge.gameObject.SetActive(false);

        // ribwich
        ribwichUISmall.gameObject.SetActive(false);
        ribwichUILarge.gameObject.SetActive(false);

        // hand
        appHandUISmall.gameObject.SetActive(false);
        appHandUILarge.gameObject.SetActive(false);

        // ins berry
        insBerryUISmall.gameObject.SetActive(false);
        insBerryUILarge.gameObject.SetActive(false);

        // close confront panel as default
        confrontPanel.SetActive(false);

        // close appraisal panel
        appraisalPanel.SetActive(false);

        // reset all confront toggle
        ResetAllConfrontToggle();
    }
    
    // SOLO CIGARETTE
    public void HandleCigarette(GameItem gameItem)
    {
        // cigarette
        cigaretteUISmall.gameObject.SetActive(true);
        // Both views are switched on before OnInit runs; the confront check that follows either
        // opens the cigarette panel or hides it.
        cigaretteUILarge.gameObject.SetActive(true);
        cigaretteUISmall.OnInit(gameItem);
        cigaretteUILarge.OnInit(gameItem);

        // confront cigarette (special) if everything is true
        if(CanOpenConfrontPanel(gameItem)){
            // open confront panel if necessary
            OpenCigaretteConfrontPanel(gameItem);
        } else{
            // close confront panel if is already ever confronted
            confrontPanel.SetActive(false);
        }
    }

    // SOLO FUEL
    public void HandlePlasma(GameItem gameItem)
    {
        // fuel
        fuelUISmall.gameObject.SetActive(true);
        fuelUILarge.gameObject.SetActive(true);
        fuelUISmall.OnInit(gameItem);
        fuelUILarge.OnInit(gameItem);

        // Fuel items get no confront panel; the item is only passed on to
        // PlasmaHelper.PrintDebugFuel.
        PlasmaHelper.PrintDebugFuel(gameItem);
    }
    
    // SOLO RIBWICH
    public void HandleRibwich(GameItem gameItem)
    {
        // ribwich
        ribwichUISmall.gameObject.SetActive(true);
        // Ribwich, hand and berry items only show their two views and never open the confront
        // panel.
        ribwichUILarge.gameObject.SetActive(true);
        ribwichUISmall.OnInit(gameItem);
        ribwichUILarge.OnInit(gameItem);
    }
    
    // SOLO APP HAND
    public void HandleAppHand(GameItem gameItem)
    {
        // app hand
        appHandUISmall.gameObject.SetActive(true);
        appHandUILarge.gameObject.SetActive(true);
        appHandUISmall.OnInit(gameItem);
        appHandUILarge.OnInit(gameItem);
    }

    // SOLO INS BERRY
    public void HandleInsBerry(GameItem gameItem)
    {
        // ins berry
        insBerryUISmall.gameObject.SetActive(true);
        insBerryUILarge.gameObject.SetActive(true);
        insBerryUISmall.OnInit(gameItem);
        insBerryUILarge.OnInit(gameItem);
    }
    
    // SOLO STAMP
    public void HandleStamp(GameItem gameItem)
    {
        // stamp
        stampUISmall.gameObject.SetActive(true);
        stampUILarge.gameObject.SetActive(true);
        stampUISmall.OnInit(gameItem);
        stampUILarge.OnInit(gameItem);

        // confront stamp (special) if everything is true
        if(CanOpenConfrontPanel(gameItem)){
            // open confront panel if necessary

            OpenStampConfrontPanel(gameItem);
        } else{
            // close confront panel if is already ever confronted
            confrontPanel.SetActive(false);
        }
    }

    // SOLO INJECTORs
    public void HandleInjector(GameItem gameItem)
    {
        // injector
        injectorUISmall.gameObject.SetActive(true);
        injectorUILarge.gameObject.SetActive(true);
        injectorUISmall.OnInit(gameItem);
        injectorUILarge.OnInit(gameItem);

        // confront injector (special) if everything is true
        if(CanOpenConfrontPanel(gameItem)){
            // open confront panel if necessary
            OpenInjectorConfrontPanel(gameItem);
        } else{
            // close confront panel if is already ever confronted
            confrontPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Confronting is locked exactly when NegociationUIManager reports trade as locked.
    /// CanOpenConfrontPanel, OnConfront and ItemFeatureUI clicks all test this.
    /// </summary>
    public static bool IsConfrontLocked()
    {
        return NegociationUIManager.IsTradeLocked();
    }

    /// <summary>
    /// Returns true only when the item is not owned, has no ALREADY_CONFRONTED_TAG, and confronting
    /// is not locked. For example, an unowned, never-confronted stamp during unlocked trade gives
    /// true, and the same stamp once owned gives false.
    /// </summary>
    private static bool CanOpenConfrontPanel(GameItem gameItem)
    {
        if (GeneralHelper.IsItemOwned(gameItem))
        {
            return false;
        }
        if (gameItem.IsTag("ALREADY_CONFRONTED_TAG"))
        {
            return false;
        }
        if (IsConfrontLocked())
        {
            return false;
        }
        return true;
    }

    //
    // +++++++++++++++++++++++++++ INJECT PANEL ++++++++++++++++++++++++++++
    //

    public void OnConfront()
    {
        // The lock is checked again here because it can change after the panel was opened.
        if (IsConfrontLocked())
        {
            return;
        }

        // Each guard fails silently: with no current client, no inspected item, or no ticked
        // toggle, nothing happens.
        if(PlayerStore.Instance.currentClientInstance != null){
            if(currentInspectingItem != null){
                // conditional only need one toggle turned on
                if(IsAtLeastOneIssueSelected()){
                    if(currentInspectingItem.IsTag("CIGARETTE_TAG")){
                        // A genuine cigarette leads to a "confront" dialogue built from the ticked
                        // issue. A counterfeit one leads to a "talk" dialogue. On a counterfeit
                        // the panel shows only toggle1, labelled as a genuine claim, so the player
                        // must tick it to get past the toggle check.
                        if(currentInspectingItem.FindItemFeatureByCategory("CATEGORY_GENUINE_CIGARETTE").GetCurrentItemCondition().identifier.Equals("genuineCigarette")){
                            pendingConfrontItemId = currentInspectingItem.identifier;
                            pendingConfrontType = "confront";
                            OnCigaretteConfront();
                        } else{
                            pendingConfrontItemId = currentInspectingItem.identifier;
                            pendingConfrontType = "talk";
                            OnCigaretteTalk();
                        }
                        // Return so an item carrying several tags starts only one dialogue.
                        return;
                    }
                    if(currentInspectingItem.IsTag("FOOD_STAMP_TAG")){
                        if(currentInspectingItem.FindItemFeatureByCategory("CATEGORY_GENUINE_STAMP").GetCurrentItemCondition().identifier.Equals("genuineStamp")){
                            pendingConfrontItemId = currentInspectingItem.identifier;
                            pendingConfrontType = "confront";
                            OnStampConfront();
                        } else{
                            pendingConfrontItemId = currentInspectingItem.identifier;
                            pendingConfrontType = "talk";
                            OnStampTalk();
                        }
                        return;
                    }
                    // Injectors have only a genuine branch; a counterfeit injector never shows the
                    // panel, so no pending values are recorded for it.
                    if(currentInspectingItem.IsTag("INS_INJECTOR_TAG")){
                        if(currentInspectingItem.FindItemFeatureByCategory("CATEGORY_GENUINE_INJECTOR").GetCurrentItemCondition().identifier.Equals("genuineInjector")){
                            pendingConfrontItemId = currentInspectingItem.identifier;
                            pendingConfrontType = "confront";
                            OnInjectorConfront();
                        }
                    }
                }
            }
        }
    }

    public bool IsAtLeastOneIssueSelected()
    {
        // Reads isOn even on hidden toggles; ResetUI unticks all five on every inspection, so
        // hidden ones only matter if ticked earlier in the same inspection.
        return toggle1.isOn || toggle2.isOn || toggle3.isOn || toggle4.isOn || toggle5.isOn;
    }

    //
    // ++++++++++++++++++++++++++++ CIGARETTE ++++++++++++++
    //

    public void OnCigaretteConfront()
    {
        // ISSUE
        string issue = "";

        // Each later ticked toggle overwrites issue, so only the highest-numbered one is sent.
        // With toggles 2 and 4 ticked, the result is CIGARETTE_LOGO_ISSUE. If none were ticked the
        // key would stay empty, which OnConfront prevents.
        if(toggle1.isOn){
            issue = "" + "CIGARETTE_LETTERING_ISSUE";
        }
        if(toggle2.isOn){
            issue = "" + "CIGARETTE_COLOR_ISSUE";
        }
        if(toggle3.isOn){
            issue = "" + "CIGARETTE_SEAL_ISSUE";
        }
        if(toggle4.isOn){
            issue = "" + "CIGARETTE_LOGO_ISSUE";
        }
        if(toggle5.isOn){
            issue = "" + "CIGARETTE_BOX_ISSUE";
        }

        // The dialogue is built before CloseUI, because CloseUI sets currentInspectingItem to
        // null.
        Dialogue dialogue = InsCigaretteHelper.CreateConfrontDialogue(issue, currentInspectingItem);

        DialogUIManager.Instance.StartDialogue(dialogue, false);

        // close ins ui panel
        CloseUI();
    }

    public void OnStampConfront()
    {
        // ISSUE
        string issue = "";

        // The same overwrite rule applies. With toggles 1 and 5 ticked, the result is
        // STAMP_CHIP_ISSUE; toggle4's "value issues" label maps to STAMP_AMOUNT_ISSUE.
        if(toggle1.isOn){
            issue = "" + "STAMP_LETTERING_ISSUE";
        }
        if(toggle2.isOn){
            issue = "" + "STAMP_LOGO_ISSUE";
        }
        if(toggle3.isOn){
            issue = "" + "STAMP_SEAL_ISSUE";
        }
        if(toggle4.isOn){
            issue = "" + "STAMP_AMOUNT_ISSUE";
        }
        if(toggle5.isOn){
            issue = "" + "STAMP_CHIP_ISSUE";
        }

        Dialogue dialogue = InsStampHelper.CreateConfrontDialogue(issue, currentInspectingItem);

        DialogUIManager.Instance.StartDialogue(dialogue, false);

        // close ins ui panel
        CloseUI();
    }

    /// <summary>
    /// The talk path ignores the toggles and builds its dialogue from the item alone.
    /// </summary>
    public void OnCigaretteTalk()
    {
        Dialogue dialogue = InsCigaretteHelper.CreateTalkDialogue(currentInspectingItem);
        
        DialogUIManager.Instance.StartDialogue(dialogue, false);

        // close ins ui panel
        CloseUI();
    }

    //
    // ++++++++++++++++++++++++++++ INJECTOR ++++++++++++++
    //

    public void OnInjectorConfront()
    {
        // ISSUE                    
        string issue = "";

        // Toggle order matches the injector labels set in OpenInjectorConfrontPanel, and the
        // highest ticked toggle wins; ticking 3 and 5 gives ISSUE_COLOR.
        if(toggle1.isOn){
            issue = "" + "ISSUE_INDICATOR";
        }
        if(toggle2.isOn){
            issue = "" + "ISSUE_LABEL";
        }
        if(toggle3.isOn){
            issue = "" + "ISSUE_SERIAL";
        }
        if(toggle4.isOn){
            issue = "" + "ISSUE_BODY";
        }
        if(toggle5.isOn){
            issue = "" + "ISSUE_COLOR";
        }

        Dialogue dialogue = InsInjectorHelper.CreateConfrontDialogue(issue, currentInspectingItem);
        
        DialogUIManager.Instance.StartDialogue(dialogue, false);

        // close ins ui panel
        CloseUI();
    }

    public void OnStampTalk()
    {
        Dialogue dialogue = InsStampHelper.CreateTalkDialogue(currentInspectingItem);
        
        DialogUIManager.Instance.StartDialogue(dialogue, false);

        // close ins ui panel
        CloseUI();
    }

    public void OnConfrontSuccess()
    {
        // Nothing resets the pending values, so a repeated report without a new confront sends the
        // same item id and type again.
        EmporiumAnalytics.TrackConfront(pendingConfrontItemId, pendingConfrontType, "success");
    }

    public void OnConfrontFailed()
    {
        EmporiumAnalytics.TrackConfront(pendingConfrontItemId, pendingConfrontType, "fail");
        // The null-conditional chain gives null when there is no client or no blueprint, and the
        // next check then handles that case.
        string faction = PlayerStore.Instance.currentClientInstance?.GetClientBlueprint()?.clientFaction;
        
        // If the faction is missing or has no reputation entry, FACTION_LOWER_LEVEL loses the 2
        // reputation points instead.
        if(string.IsNullOrEmpty(faction) || StoreReputation.GetStoreReputation(faction) == null){
            faction = "FACTION_LOWER_LEVEL";
        }

        // modify reputation of the faction of the customer
        StoreReputation.ModReputation(faction, -2, true);

        EmporiumAudioPlayer.Instance.audioFail.Play();
    }

    public void OnGenuineClaim()
    {
        // The title is the localized panel title followed by a TextMeshPro link whose id names the
        // genuine-claim info text, shown as a tinted "info" sprite.
        confrontTitleTMP.text = LocHelper.GetLocalizedUI("ui_inspection_panel_title") + " <link=\"" + "ui_info_inspection_genuine_claim" + "\"><sprite name=\"info\" tint=1></link>";
    }

    public void OnCounterfeitClaim()
    {
        // Same layout as OnGenuineClaim, but the link id points to the counterfeit-claim info
        // text.
        confrontTitleTMP.text = LocHelper.GetLocalizedUI("ui_inspection_panel_title") + " <link=\"" + "ui_info_inspection_counterfeit_claim" + "\"><sprite name=\"info\" tint=1></link>";
    }

    public void OpenCigaretteConfrontPanel(GameItem gameItem)
    {
        confrontPanel.SetActive(true);

        // ResetAllToggle hides all five toggles and blanks their labels; each branch below then
        // turns on only the toggles it uses.
        ResetAllToggle();

        // cigarette is genuine, allow to set mismatch
        if(gameItem.FindItemFeatureByCategory("CATEGORY_GENUINE_CIGARETTE").GetCurrentItemCondition().identifier.Equals("genuineCigarette")){
            toggle1.gameObject.SetActive(true);
            toggle2.gameObject.SetActive(true);
            toggle3.gameObject.SetActive(true);
            toggle4.gameObject.SetActive(true);
            toggle5.gameObject.SetActive(true);

            toggle1TMP.text = LocHelper.GetLocalizedUI("inspection_lettering_issues");
            toggle2TMP.text = LocHelper.GetLocalizedUI("inspection_color_issues");
            toggle3TMP.text = LocHelper.GetLocalizedUI("inspection_seal_issues");
            toggle4TMP.text = LocHelper.GetLocalizedUI("inspection_logo_issues");
            toggle5TMP.text = LocHelper.GetLocalizedUI("inspection_box_issues");

            OnGenuineClaim();
        } else{
            // cigarette is counterfeit, only allow claim that is genuine,
            toggle1.gameObject.SetActive(true);
            // On a counterfeit only toggle1 is shown, labelled as a claim that the item is
            // genuine.
            toggle1TMP.text = LocHelper.GetLocalizedUI("inspection_genuine");
            OnCounterfeitClaim();
            
        }
    }

    public void OpenStampConfrontPanel(GameItem gameItem)
    {
        confrontPanel.SetActive(true);

        ResetAllToggle();

        // stamp is genuine, allow to set mismatch
        if(gameItem.FindItemFeatureByCategory("CATEGORY_GENUINE_STAMP").GetCurrentItemCondition().identifier.Equals("genuineStamp")){
            toggle1.gameObject.SetActive(true);
            toggle2.gameObject.SetActive(true);
            toggle3.gameObject.SetActive(true);
            toggle4.gameObject.SetActive(true);
            toggle5.gameObject.SetActive(true);
            
            toggle1TMP.text = LocHelper.GetLocalizedUI("inspection_lettering_issues");
            // These label positions must match the issue keys in OnStampConfront; toggle4's
            // "value" label corresponds to STAMP_AMOUNT_ISSUE.
            toggle2TMP.text = LocHelper.GetLocalizedUI("inspection_logo_issues");
            toggle3TMP.text = LocHelper.GetLocalizedUI("inspection_seal_issues");
            toggle4TMP.text = LocHelper.GetLocalizedUI("inspection_value_issues");
            toggle5TMP.text = LocHelper.GetLocalizedUI("inspection_chip_issues");

            OnGenuineClaim();
        } else{
            // stamp is counterfeit, only allow claim that is genuine,
            toggle1.gameObject.SetActive(true);
            toggle1TMP.text = LocHelper.GetLocalizedUI("inspection_genuine");
            OnCounterfeitClaim();
        }
    }

    public void OpenInjectorConfrontPanel(GameItem gameItem)
    {
        // The panel is opened before the genuineness check, and the counterfeit branch closes it
        // again, so counterfeit injectors end with no confront panel.
        confrontPanel.SetActive(true);

        ResetAllToggle();

        // injector is genuine, allow to set mismatch
        if(gameItem.FindItemFeatureByCategory("CATEGORY_GENUINE_INJECTOR").GetCurrentItemCondition().identifier.Equals("genuineInjector")){
            toggle1.gameObject.SetActive(true);
            toggle2.gameObject.SetActive(true);
            toggle3.gameObject.SetActive(true);
            toggle4.gameObject.SetActive(true);
            toggle5.gameObject.SetActive(true);
            
            toggle1TMP.text = LocHelper.GetLocalizedUI("inspection_indicator_issues");
            toggle2TMP.text = LocHelper.GetLocalizedUI("inspection_label_issues");
            toggle3TMP.text = LocHelper.GetLocalizedUI("inspection_serial_issues");
            toggle4TMP.text = LocHelper.GetLocalizedUI("inspection_body_issues");
            toggle5TMP.text = LocHelper.GetLocalizedUI("inspection_color_issues");

            OnGenuineClaim();
        } else{
            // injector is counterfeit, ONLY allow inspection but COUNTERFEIT
            confrontPanel.SetActive(false);
        }
    }

    //
    // ++++++++++++++++++++++++++++++++++++ TOGGLE (TALK)
    //

    public void ResetAllToggle()
    {
        // This clears visibility and labels only. Tick state is cleared separately by
        // ResetAllConfrontToggle during ResetUI.
        toggle1.gameObject.SetActive(false);
        toggle2.gameObject.SetActive(false);
        toggle3.gameObject.SetActive(false);
        toggle4.gameObject.SetActive(false);
        toggle5.gameObject.SetActive(false);

        toggle1TMP.text = "";
        toggle2TMP.text = "";
        toggle3TMP.text = "";
        toggle4TMP.text = "";
        toggle5TMP.text = "";
    }
    public void ResetAllConfrontToggle()
    {
        toggle1.isOn = false;
        toggle2.isOn = false;
        toggle3.isOn = false;
        toggle4.isOn = false;
        toggle5.isOn = false;
    }

    //
    // ++++++++++++++++++++++++++++ APPRAISAL SERVICE ++++++++++++++
    //

    public void UpdateAppraisalPanel()
    {

        // Called every frame while the panel is active. It hides the panel unless the item has the
        // appraisal tag, a client is present, and that client's intent is APPRAISAL_SERVICE.
        if(currentInspectingItem == null || !currentInspectingItem.IsTag("APPRAISAL_ITEM")){
            appraisalPanel.SetActive(false);
            return;
        }

        if(PlayerStore.Instance.currentClientInstance == null){
            appraisalPanel.SetActive(false);
            return;
        }
        if(PlayerStore.Instance.currentClientInstance.GetClientBlueprint().clientIntent != StoreClient.ClientIntent.APPRAISAL_SERVICE){
            appraisalPanel.SetActive(false);
            return;
        }

        appraisalPanel.SetActive(true);
        
        if(isEditingAppraisalField == false){
            // While the player is not editing, the field mirrors the stored tag each frame, so
            // price changes from the buttons appear on the next frame.
            apprisalServiceInputField.text = currentInspectingItem.GetTagReadonly("APPRAISAL_DEFAULT_VALUE").GetInt().ToString();
        }
    }
    public void StartEditingAppraisalField()
    {
        isEditingAppraisalField = true;
        // StartTyping here pairs with StopTyping in FinishEditingAppraisalField.
        StoreUIManager.Instance.StartTyping();
    }
    public void FinishEditingAppraisalField()
    {
        isEditingAppraisalField = false;
        StoreUIManager.Instance.StopTyping();

        int number;
        // If the text is not a whole number, the tag keeps its old value; because editing is
        // already off, the next Update puts that old value back into the field.
        if(!int.TryParse(apprisalServiceInputField.text, out number)){
            return;
        }

        // Enables the tag if needed and stores the parsed number; the field itself is refreshed
        // later by Update.
        currentInspectingItem.ModifyTag("APPRAISAL_DEFAULT_VALUE", delegate(TagState state){
            state.Enable().SetInt(number);
        }, false);
    }

    public void ChangeAppraisalServicePrice(int mod)
    {
        int number;
        if(!int.TryParse(apprisalServiceInputField.text, out number)){
            return;
        }

        // For usual values both branches come to number + mod. For example, with "50" in the
        // field, mod 5 gives 55 and mod -5 gives 45.
        if(mod > 0){
            number += mod;
        } else{
            number -= Math.Abs(mod);
        }

        currentInspectingItem.ModifyTag("APPRAISAL_DEFAULT_VALUE", delegate(TagState state){
            state.Enable().SetInt(number);
        }, false);
    }

    public void OnValueChanged(string value)
    {
        int number;
        // Parses the input field's text rather than the value argument, then stores it exactly as
        // FinishEditingAppraisalField does.
        if(!int.TryParse(apprisalServiceInputField.text, out number)){
            return;
        }

        currentInspectingItem.ModifyTag("APPRAISAL_DEFAULT_VALUE", delegate(TagState state){
            state.Enable().SetInt(number);
        }, false);
    }

    public void OnAppraisalServiceEstimated()
    {
        int val;
        // Text that is not a whole number leaves the screen open and does nothing. Otherwise the
        // estimate is passed on and CloseUI clears the item, so the next Update hides the
        // appraisal panel.
        if(!int.TryParse(apprisalServiceInputField.text, out val)){
            return;
        }

        AppraisalServiceHelper.OnEstimate(currentInspectingItem, val);
        CloseUI();
    }
}
