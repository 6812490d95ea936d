/*
 * Shows the result panel for a water test strip. Open reads the strip's tagged purity value and
 * linked container id, fills the tested, labeled and purity texts, recolors the quality bar and
 * swaps the strip's sprite by purity display name, then shows or hides the confront and match
 * buttons. Open stores the container in currentWaterContainer, and OnConfront and OnMatch act on
 * that field, so Open must run before either handler does anything. CanConfront and CanMatch
 * decide button visibility in Open and are checked again when a button is pressed. A single
 * instance is reachable through Instance.
 */
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class WaterStripUIManager : MonoBehaviour
{
    public Button confrontButton;
    public Button matchButton;

    public GameObject panel;
    public TextMeshProUGUI testedTMP;
    public TextMeshProUGUI labelTMP;
    public TextMeshProUGUI purityTMP;
    public UnityEngine.UI.Image qualityStrip;


    /// <summary>
    /// Set by Open and read by OnConfront and OnMatch; it stays null until Open runs, and both
    /// handlers return early on null. Close does not clear it.
    /// </summary>
    public GameItem currentWaterContainer;
    public static WaterStripUIManager Instance { get; private set; }

    void Awake()
    {
        // A second copy destroys only this component, not its GameObject, so Instance keeps
        // pointing at the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
    }

    void Start()
    {
    }

    void Update()
    {

    }

    public void Open(GameItem testStrip)
    {
        panel.SetActive(true);

        PaperPanelFocusStamp.BumpPanel(panel);

        int purityValue = testStrip.GetTagReadonly("TEST_WATER_QUALITY").GetInt();
        // Unique id of the container the strip was used on; it is resolved to the item a few lines
        // below, and that item drives the label text and both buttons.
        int purityID = testStrip.GetTagReadonly("ASSOCIATED_ITEM_ID").GetInt();
        testedTMP.text = LocHelper.GetLocalizedMechanic("mech_tooltip_tested") + "\n" + WaterFeatureHelper.GetWaterDisplayName(purityValue);
        purityTMP.text = WaterFeatureHelper.FormatPurityPercentage(purityValue);

        GameItem associatedWaterContainer = EmporiumEntry.Instance.FindItemByUniqueID(purityID);
        currentWaterContainer = associatedWaterContainer;

        ItemFeature container = WaterFeatureHelper.GetWaterFeature(associatedWaterContainer);
        labelTMP.text = LocHelper.GetLocalizedMechanic("mech_tooltip_labeled") + "\n" + container.GetCurrentItemCondition().display;

        EmporiumAudioPlayer.Instance.audioButton2.Play();

        // Branches compare the display name, not the number, so any purity mapping to one of the
        // six names gets that name's bar color and strip sprite. A name matching none of them
        // leaves the color and sprite from the previous strip unchanged.
        if (WaterFeatureHelper.GetWaterDisplayName(purityValue).Equals(WaterFeatureHelper.PURE_WATER_DISPLAY))
        {
            qualityStrip.color = MetaHelper.HexToColor("3d823f");
            testStrip.SetSpriteAndShape("Items/items_amenities", "strip0");
        }
        else if (WaterFeatureHelper.GetWaterDisplayName(purityValue).Equals(WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY))
        {
            qualityStrip.color = MetaHelper.HexToColor("7ab053");
            testStrip.SetSpriteAndShape("Items/items_amenities", "strip1");
        }
        else if (WaterFeatureHelper.GetWaterDisplayName(purityValue).Equals(WaterFeatureHelper.BASE_WATER_DISPLAY))
        {
            qualityStrip.color = MetaHelper.HexToColor("ccb987");
            testStrip.SetSpriteAndShape("Items/items_amenities", "strip2");
        }
        else if (WaterFeatureHelper.GetWaterDisplayName(purityValue).Equals(WaterFeatureHelper.GHOSTWATER_DISPLAY))
        {
            qualityStrip.color = MetaHelper.HexToColor("ba8953");
            testStrip.SetSpriteAndShape("Items/items_amenities", "strip3"); //yellow strip
        }
        else if (WaterFeatureHelper.GetWaterDisplayName(purityValue).Equals(WaterFeatureHelper.RUST_WATER_DISPLAY))
        {
            qualityStrip.color = MetaHelper.HexToColor("9b4a3d");
            testStrip.SetSpriteAndShape("Items/items_amenities", "strip4");
        }
        else if (WaterFeatureHelper.GetWaterDisplayName(purityValue).Equals(WaterFeatureHelper.GUTTERFLOW_WATER_DISPLAY))
        {
            qualityStrip.color = MetaHelper.HexToColor("74313b");
            testStrip.SetSpriteAndShape("Items/items_amenities", "strip5");
        }

        // Confront requires the container not to be owned and match requires it to be owned, so at
        // most one of the two buttons is shown.
        if (CanConfront(associatedWaterContainer))
        {
            confrontButton.gameObject.SetActive(true); 
        }
        else
        {
            confrontButton.gameObject.SetActive(false);
        }

        if (CanMatch(associatedWaterContainer))
        {
            matchButton.gameObject.SetActive(true); 
        }
        else
        {
            matchButton.gameObject.SetActive(false);
        }
    }

    public void TestWater(GameItem container)
    {
    }

    public void Close()
    {
        panel.SetActive(false);
        EmporiumAudioPlayer.Instance.audioButton4.Play();
    }

    public void OnConfront()
    {
        if (currentWaterContainer == null) return;
        // Checked again at press time instead of relying on the visibility Open chose.
        if (!CanConfront(currentWaterContainer)) return;

        ItemFeature waterFeature = WaterFeatureHelper.GetWaterFeature(currentWaterContainer);
        // If the dialogue does not start, the method returns before OnConfrontSuccess, so nothing
        // is recorded and the button stays visible for another attempt.
        if (!DialogUIManager.Instance.StartDialogue(waterFeature.GetExposeDialog(), false)) return;
        InspectableHelper.OnConfrontSuccess(currentWaterContainer);
        confrontButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns false if the feature cannot be exposed, confronting is locked, the container is
    /// owned, or the feature is already exposed or matched; otherwise true.
    /// </summary>
    public bool CanConfront(GameItem associatedWaterContainer)
    {
        ItemFeature waterFeature = WaterFeatureHelper.GetWaterFeature(associatedWaterContainer);
        if (!waterFeature.CanExposeFeature())
        {
            return false;
        }

        if (InspectionUIManager.IsConfrontLocked())
            return false;

        if (GeneralHelper.IsItemOwned(associatedWaterContainer))
        {
            return false;
        }

        if (waterFeature.IsExposed())
        {
            return false;
        }

        if (waterFeature.IsFeatureMatch())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Needs a non-empty, owned container whose feature is neither exposed nor matched. The empty
    /// check runs before the feature is fetched.
    /// </summary>
    public bool CanMatch(GameItem associatedWaterContainer)
    {
        if (WaterHelper.IsEmpty(associatedWaterContainer))
        {
            return false;
        }

        ItemFeature waterFeature = WaterFeatureHelper.GetWaterFeature(associatedWaterContainer);

        if (!GeneralHelper.IsItemOwned(associatedWaterContainer))
        {
            return false;
        }

        if (waterFeature.IsExposed())
        {
            return false;
        }

        if (waterFeature.IsFeatureMatch())
        {
            return false;
        }

        return true;
    }

    //Label  
    public void OnMatch()
    {
        if (currentWaterContainer == null) return;
        if (!CanMatch(currentWaterContainer)) return;

        // Marks the feature exposed through the match path, then has the helper refresh the
        // container's label.
        WaterFeatureHelper.GetWaterFeature(currentWaterContainer).ExposeFeature(true, false);
        WaterFeatureHelper.OnWaterLabelUpdated(currentWaterContainer);

        matchButton.gameObject.SetActive(false); //hide the button

        labelTMP.text = testedTMP.text;

        // Replaces each square-bracketed span of the copied tested text with the localized labeled
        // heading. For example, "[x]\nName" becomes "<labeled heading>\nName". Text without
        // brackets stays an exact copy.
        labelTMP.text = Regex.Replace(labelTMP.text, @"\[[^\]]*\]", LocHelper.GetLocalizedMechanic("mech_tooltip_labeled"));

        EmporiumAudioPlayer.Instance.audioLabeler.Play();
    }
}
