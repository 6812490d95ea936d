/*
 * Shows a seed or plant item's growing properties in a panel, refreshed once per second while the
 * panel is open. OpenUI clears the texts, stores the item, fills the fields at once and starts a
 * coroutine. That coroutine calls Refresh every second until the panel is deactivated or HideUI
 * stops it. Refresh turns HydroponicHelper values into localized lines, and for growing items it
 * adds a health score and fill bar. GetContaminantSentitivity maps the contaminant coefficient
 * onto named sensitivity bands.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlantAnalyserUIManager : MonoBehaviour
{
    public static PlantAnalyserUIManager Instance { get; private set; }
    public GameObject UIPanel;

    public TextMeshProUGUI titleTMP;
    public TextMeshProUGUI bodyTMP;

    public TextMeshProUGUI nutrimentRangeTMP;
    public TextMeshProUGUI nutrientUseTMP;
    public TextMeshProUGUI contaminantSensitivityTMP;
    public TextMeshProUGUI waterUsageTMP;

    public TextMeshProUGUI body2TMP; // Growth State
    public Image growthScoreImage;
    public Image growthScoreTilledImage;

    public GameItem currentItem;
    /// <summary>
    /// The running refresh loop, kept so a reopen or hide can stop it.
    /// </summary>
    public Coroutine coroutine;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private IEnumerator CallFunctionWhileCondition()
    {
        // The loop ends by itself on its first check after the panel is deactivated.
        while (ConditionMet())
        {
            Refresh();
            yield return new WaitForSeconds(1);
        }
    }

    private bool ConditionMet()
    {
        return UIPanel.activeSelf;
    }

    public void OpenUI(GameItem seedItem)
    {
        Reset();
        currentItem = seedItem;
        Refresh();
        if (coroutine != null) StopCoroutine(coroutine);
        UIPanel.gameObject.SetActive(true);
        // The coroutine starts after the panel is activated, because its first condition check
        // runs at once and would end the loop if the panel were still hidden.
        coroutine = StartCoroutine(CallFunctionWhileCondition());
        PaperPanelFocusStamp.BumpPanel(UIPanel);
        EmporiumAudioPlayer.Instance.audioButton1.Play();
    }

    public void HideUI()
    {
        UIPanel.gameObject.SetActive(false);
        EmporiumAudioPlayer.Instance.audioButton1.Play();
        if (coroutine != null) StopCoroutine(coroutine);
    }

    public void Refresh()
    {
        titleTMP.text = currentItem.name;

        // The displayed range is level ± range, scaled down by 100. Example: level 250 and range
        // 50 give 2.0 to 3.0. Only the lower bound is clamped at zero.
        double minRange = (HydroponicHelper.GetNutrimentLevel(currentItem) - HydroponicHelper.GetNutrimentRange(currentItem)) / 100f;
        double maxRange = (HydroponicHelper.GetNutrimentLevel(currentItem) + HydroponicHelper.GetNutrimentRange(currentItem)) / 100f;
        if (minRange < 0) minRange = 0;

        // Mineral use is shown in thousandths of the helper's value.
        double nutriUse = HydroponicHelper.GetMineralUseRate(currentItem) / 1000f;

        nutrimentRangeTMP.text = LocHelper.GetLocalizedMechanic(
            "mech_seed_nutriment_range",
            minRange, maxRange);
        nutrientUseTMP.text = LocHelper.GetLocalizedMechanic(
            "mech_seed_nutrient_use",
            nutriUse);
        waterUsageTMP.text = LocHelper.GetLocalizedMechanic(
            "mech_seed_water_usage",
            HydroponicHelper.GetWaterUsePerCycle(currentItem));

        contaminantSensitivityTMP.text = LocHelper.GetLocalizedMechanic(
            "mech_seed_contaminant",
            GetContaminantSentitivity(currentItem));

        var growingTag = currentItem.IsTag("GROWING_TAG");
        if (growingTag)
        {
            // PLANT_HEALTH_INT is stored at 100 times the shown score. Example: 7500 shows 75 and
            // fills the bar to 0.75.
            body2TMP.text = LocHelper.GetLocalizedMechanic(
                "mech_seed_growth_score",
                currentItem.GetTagReadonly("PLANT_HEALTH_INT").GetInt() / 100f);
            growthScoreImage.gameObject.SetActive(true);
            growthScoreTilledImage.gameObject.SetActive(true);
            growthScoreTilledImage.fillAmount = currentItem.GetTagReadonly("PLANT_HEALTH_INT").GetInt() / 10000f;
        } else
        {
            growthScoreImage.gameObject.SetActive(false);
            growthScoreTilledImage.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Sensitivity is contaminant effect times sensitivity. Exactly 0 is immune and exactly 1 is
    /// average. Above 1 the bands are slightly sensitive up to 1.25, sensitive up to under 1.5, and
    /// very sensitive from 1.5. Below 1 they are very resistant at or under 0.5, resistant under
    /// 0.75, and slightly resistant under 1. Example: 1.3 is sensitive and 0.8 is slightly
    /// resistant. Only NaN fails every test and reaches unknown.
    /// </summary>
    public string GetContaminantSentitivity(GameItem seedItem)
    {
        double contaminantCoefficient = HydroponicHelper.GetContaminantEffect(seedItem) * HydroponicHelper.GetContaminantSensitivity(seedItem);
        if (contaminantCoefficient == 0)
        {
            return LocHelper.GetLocalizedMechanic("mech_seed_sensitivity_immune");
        }
        else if (contaminantCoefficient.Equals(1d))
        {
            return LocHelper.GetLocalizedMechanic("mech_seed_sensitivity_average");
        }
        else if (contaminantCoefficient >= 1.5)
        {
            return LocHelper.GetLocalizedMechanic("mech_seed_sensitivity_very_sensitive");
        }
        else if (contaminantCoefficient > 1.25)
        {
            return LocHelper.GetLocalizedMechanic("mech_seed_sensitivity_sensitive");
        }
        else if (contaminantCoefficient > 1)
        {
            return LocHelper.GetLocalizedMechanic("mech_seed_sensitivity_slightly_sensitive");
        }
        else if (contaminantCoefficient <= 0.5)
        {
            return LocHelper.GetLocalizedMechanic("mech_seed_sensitivity_very_resistant");
        }
        else if (contaminantCoefficient < 0.75)
        {
            return LocHelper.GetLocalizedMechanic("mech_seed_sensitivity_resistant");
        }
        else if (contaminantCoefficient < 1)
        {
            return LocHelper.GetLocalizedMechanic("mech_seed_sensitivity_slightly_resistant");
        }
        return LocHelper.GetLocalizedMechanic("mech_seed_sensitivity_unknown");
    }

    /// <summary>
    /// Clears the text fields but leaves the growth images as they were; the Refresh that follows
    /// sets those.
    /// </summary>
    public void Reset()
    {
        titleTMP.text = "";
        nutrimentRangeTMP.text = "";
        nutrientUseTMP.text = "";
        contaminantSensitivityTMP.text = "";
        waterUsageTMP.text = "";
        body2TMP.text = "";
    }
}
