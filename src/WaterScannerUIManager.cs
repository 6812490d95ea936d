/*
 * Shows a scan of one water container on a panel. Open stores the container, fills the panel and
 * starts a coroutine that refreshes it once a second until the panel is hidden or Close stops it.
 * Each refresh shows the tested purity, the label currently on the container and each liquid's
 * share, and decides which of the confront and match buttons appear. Confront is for containers
 * not owned and match for owned ones; the static helpers take their buttons and texts as arguments
 * instead of reading instance fields.
 */
using System.Collections;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WaterScannerUIManager : MonoBehaviour
{
    public Button confrontButton;
    public Button matchButton;
    public GameObject panel;
    public TextMeshProUGUI testedTMP;
    public TextMeshProUGUI labelTMP;
    public TextMeshProUGUI contaminantTMP;
    public GameItem currentWaterContainer;
    public Coroutine coroutine;

    public static WaterScannerUIManager Instance { get; private set; }

    private void Awake() {
        if (Instance != null && Instance != this) {
            Destroy(this);
        } else {
            Instance = this;
        }
    }

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
    
    IEnumerator CallFunctionWhileCondition()
    {
        // The first pass runs in the frame Open starts it, right after Open's own refresh; hiding
        // the panel ends the loop at its next check.
        while (ConditionMet())
        {
            RefreshUI();

            yield return new WaitForSeconds(1);
        }
    }

    bool ConditionMet()
    {
        return panel.activeSelf;
    }

    public void Open(GameItem scanner, GameItem water)
    {
        if (water != null)
        {
            // A null water item opens nothing and starts no coroutine.
            panel.SetActive(true);
            PaperPanelFocusStamp.BumpPanel(panel);
            currentWaterContainer = water;
            RefreshUI();
            coroutine = StartCoroutine(CallFunctionWhileCondition());
            EmporiumAudioPlayer.Instance.audioButton2.Play();
        }
    }

    public void RefreshUI()
    {
        if (currentWaterContainer == null) {
            testedTMP.text = "";
            labelTMP.text = "";
            contaminantTMP.text = "";
            matchButton.gameObject.SetActive(false);
            matchButton.gameObject.SetActive(false);
            return;
        }
        
        testedTMP.text = GetTestedString(currentWaterContainer);
        labelTMP.text = GetLabeledString(currentWaterContainer);
        // Recorded on every refresh and before the empty check, so an empty container is recorded
        // too.
        WaterHelper.SetLastScanResult(currentWaterContainer);

        if (WaterHelper.IsEmpty(currentWaterContainer)) {
            testedTMP.text = "";
            labelTMP.text = "";
            contaminantTMP.text = "";
            matchButton.gameObject.SetActive(false);
            return;
        }

        if (CanConfront(currentWaterContainer)) {
            confrontButton.gameObject.SetActive(true);
        } else {
            confrontButton.gameObject.SetActive(false);
        }

        if (CanMatch(currentWaterContainer)) {
            matchButton.gameObject.SetActive(true);
        } else {
            matchButton.gameObject.SetActive(false);
        }

        // Totals every liquid first, so each percentage is against the whole contents: 300 and 700
        // give 30.00% and 70.00%. Only liquids above zero get a line.
        int totalMl = 0;
        foreach (var liquid in Liquid.Liquids) {
            totalMl += currentWaterContainer.GetTagReadonly(liquid.currentPart).GetInt();
        }

        contaminantTMP.text = "";
        for (int i = 0; i < Liquid.Liquids.Count; i++) {
            int currentAmount = currentWaterContainer.GetTagReadonly(Liquid.Liquids[i].currentPart).GetInt();
            if (currentAmount > 0) {
                string liquidName = Liquid.Liquids[i].displayName;
                float percent = currentAmount / (float) totalMl * 100;
                contaminantTMP.text += string.Format("{0}: {1} ({2:F2}%)\n", liquidName, FormatAmount(currentAmount), percent);
            }
        }
    }

    public static string GetTestedString(GameItem currentWaterContainer) {
        int purity = WaterHelper.GetWaterPurity(currentWaterContainer);
        return LocHelper.GetLocalizedMechanic("mech_tooltip_tested") + "\n" +
            WaterFeatureHelper.FormatPurityPercentage(purity) + "\n" +
            WaterFeatureHelper.GetWaterDisplayName(purity);
    }

    //Actually it is to find out what is the previous labeling on the water bottle
    public static string GetLabeledString(GameItem currentWaterContainer) {
        ItemFeature feature = WaterFeatureHelper.GetWaterFeature(currentWaterContainer);
        return LocHelper.GetLocalizedMechanic("mech_tooltip_labeled") + "\n" +
            feature.GetCurrentItemCondition().display;
    }

    public static string FormatAmount(int currentAmount) {
        if (currentAmount >= 1000000) {
            // Integer division truncates first: 12345 becomes 1234 and then 12.34 mL, and
            // 2,500,000 becomes 250 and then 2.50 L; amounts under 1000 print as uL.
            return (currentAmount / 10000 / 100d).ToString("0.00") + " L";
        } else if (currentAmount >= 1000) {
            return (currentAmount / 10 / 100d).ToString("0.00") + " mL";
        } else {
            return currentAmount.ToString() + " uL";
        }
    }

    public void Close() {
        panel.SetActive(false);
        EmporiumAudioPlayer.Instance.audioButton4.Play();
        WaterHelper.SetLastScanResult(currentWaterContainer);
        // Stops the refresh loop at once instead of waiting for its one-second check.
        StopCoroutine(coroutine);
        currentWaterContainer = null;
    }

    public void OnConfront() {
        if (currentWaterContainer == null) {
            return;
        }
        if (!CanConfront(currentWaterContainer)) {
            return;
        }
        ConfrontWater(currentWaterContainer, confrontButton);
    }

    public static void ConfrontWater(GameItem waterContainer, Button confrontButton) {
        var feature = WaterFeatureHelper.GetWaterFeature(waterContainer);
        // If the dialogue does not start, nothing changes and the button stays visible.
        if (!DialogUIManager.Instance.StartDialogue(feature.GetExposeDialog(), false)) {
            return;
        }
        InspectableHelper.OnConfrontSuccess(waterContainer);
        confrontButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Every check must pass: not empty, confronting not locked, the feature exposable, the item
    /// not owned, and the feature neither exposed nor already matched.
    /// </summary>
    public static bool CanConfront(GameItem associatedWaterContainer) {
        if (WaterHelper.IsEmpty(associatedWaterContainer)) {
            return false;
        }
        if (InspectionUIManager.IsConfrontLocked()) {
            return false;
        }
        var feature = WaterFeatureHelper.GetWaterFeature(associatedWaterContainer);
        if (!feature.CanExposeFeature()) {
            return false;
        }
        if (GeneralHelper.IsItemOwned(associatedWaterContainer)) {
            return false;
        }
        if (feature.IsExposed()) {
            return false;
        }
        if (feature.IsFeatureMatch()) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Counterpart of CanConfront for owned items, checking only emptiness, ownership and the
    /// exposed and matched states.
    /// </summary>
    public static bool CanMatch(GameItem associatedWaterContainer) {
        var feature = WaterFeatureHelper.GetWaterFeature(associatedWaterContainer);
        if (WaterHelper.IsEmpty(associatedWaterContainer)) {
            return false;
        }
        if (!GeneralHelper.IsItemOwned(associatedWaterContainer)) {
            return false;
        }
        if (feature.IsExposed()) {
            return false;
        }
        if (feature.IsFeatureMatch()) {
            return false;
        }
        return true;
    }

    public void OnMatch() {
        if (currentWaterContainer == null) {
            return;
        }
        if (!CanMatch(currentWaterContainer)) {
            return;
        }
        MatchWaterLabel(currentWaterContainer, matchButton, labelTMP, testedTMP);
    }

    public static void MatchWaterLabel(GameItem waterContainer, Button matchButton, TextMeshProUGUI labelTMP, TextMeshProUGUI testedTMP) {
        var feature = WaterFeatureHelper.GetWaterFeature(waterContainer);

        feature.ExposeFeature(true, false);
        WaterFeatureHelper.OnWaterLabelUpdated(waterContainer);
        matchButton.gameObject.SetActive(false);
        // The label is rebuilt from the tested text, with every bracketed run such as [x] replaced
        // by the localized labeled heading.
        labelTMP.text = testedTMP.text;
        labelTMP.text = Regex.Replace(labelTMP.text, @"\[[^\]]*\]", LocHelper.GetLocalizedMechanic("mech_tooltip_labeled"));
        EmporiumAudioPlayer.Instance.audioLabeler.Play();
    }
}
