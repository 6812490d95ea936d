/*
 * Models one feature of a game item: a public and possibly false description and value modifier
 * shown until the feature is exposed, after which the real ones apply. A feature works in one of
 * two modes. Plain mode reads the publicDisplay/actualDisplay strings and the
 * valueModifier/preExposeValueModifier ints. Condition mode, switched on by SetConditions, reads
 * everything from a fake and a real ItemCondition. Setters such as SetPublicDisplay return the
 * instance so calls can be chained, and the static factories turn store-event negotiation data
 * into Market-stage event features. Exposure, discovery and confrontation dialogues reach the
 * audio, negotiation UI and notebook singletons, and find the parent item through
 * parentItemUniqueId.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemFeature
{
    public enum FeatureType
    {
        Normale,
        Event,
        Special,
        Temporary,
        TemporaryBuying,
        TemporarySelling,
        ClientTemporary
    }
    public const string NEGO_TOOL_SCALE = "NEGO_TOOL_SCALE";

    public enum ValueStage
    {
        Innate,
        Market,
        Final
    }

    // Identifiers that count as the Final stage while the stored stage is still Innate.
    private static readonly HashSet<string> legacyFinalStageIds = new HashSet<string>
    {
        "bargainDiscount", "bargainMarkup", "bargainBuyingMarkup",
        "bargainBuyingDiscount", "blackmailDiscount", "blackmailMarkup",
        "threatenDiscount", "threatenMarkup"
    };

    /// <summary>
    /// Read by GetValueStage: an Event feature whose stored stage is still Innate reports Market
    /// instead.
    /// </summary>
    [ES3Serializable]
    public FeatureType featureType;
    [ES3Serializable]
    public ValueStage valueStage = ValueStage.Innate;

    [ES3Serializable] public string identifier { get; set; }
    /// <summary>
    /// Lookup key passed to EmporiumEntry.FindItemByUniqueID whenever the feature needs its owning
    /// item, as in GetParentItem, SetExposed and the cigarette confront dialogue.
    /// </summary>
    [ES3Serializable] public int parentItemUniqueId;
    [ES3Serializable]
    private bool initiallyShown = true;
    [ES3Serializable]
    public bool isExposable = true;

    [ES3Serializable] private string publicDisplay;
    [ES3Serializable] private string actualDisplay;
    /// <summary>
    /// Returned as-is by GetToolNeeded; nothing in this class acts on it.
    /// </summary>
    [ES3Serializable] private string removedByTool;
    /// <summary>
    /// Plain-mode percentage that applies once the feature is exposed; GetExposedString also uses
    /// it to decide whether to append the real modifier.
    /// </summary>
    [ES3Serializable] private int valueModifier;
    [ES3Serializable] private bool isFeatureExposed;
    /// <summary>
    /// Set by StartExposing and cleared by ExposeFeature, so it is only true between the start of
    /// an expose and its completion.
    /// </summary>
    [ES3Serializable] public bool isExposing = false;
    [ES3Serializable] private bool isFeatureDiscovered;
    [ES3Serializable] public string category { get; set; }
    [ES3Serializable] public ItemCondition fakeCondition;
    [ES3Serializable] public ItemCondition realCondition;
    /// <summary>
    /// Set to true only by SetConditions; when true, every display and modifier getter reads
    /// fakeCondition/realCondition instead of the plain-mode fields.
    /// </summary>
    [ES3Serializable] public bool useCondition = false;
    [ES3Serializable] public bool isFeatureMatch { get; set; }

    /// <summary>
    /// In plain mode, decides whether an unexposed feature contributes preExposeValueModifier or 0
    /// to GetCurrentValueMod.
    /// </summary>
    [ES3Serializable] private bool usePreExposeValue = false;
    [ES3Serializable] private int preExposeValueModifier;
    /// <summary>
    /// Consulted only in plain mode; in condition mode GetPublicHidden reads
    /// fakeCondition.hiddenAsPublic instead.
    /// </summary>
    [ES3Serializable] public bool isPublicHidden;
    [ES3Serializable] public int customIntValue1;
    [ES3Serializable]
    public bool isDisabled = false;

    public ItemFeature()
    {
        featureType = FeatureType.Normale;
        category = "";
    }
    public ItemFeature(string category)
    {
        this.category = category;
        featureType = FeatureType.Normale;
    }
    public ItemFeature(FeatureType featureType)
    {
        this.category = "";
        this.featureType = featureType;
    }

    /// <summary>
    /// Derives the effective stage without changing the stored one. For example, a feature saved
    /// with stage Innate and identifier "bargainDiscount" reports Final, while any non-Innate
    /// stored stage is returned unchanged.
    /// </summary>
    public ValueStage GetValueStage()
    {
        if (valueStage == ValueStage.Innate)
        {
            if (featureType == FeatureType.Event)
                return ValueStage.Market;
            if (identifier != null && legacyFinalStageIds.Contains(identifier))
                return ValueStage.Final; // legacy pre-Market-stage save
        }
        return valueStage;
    }

    public ItemFeature SetValueStage(ValueStage stage)
    {
        this.valueStage = stage;
        return this;
    }

    public bool CanExposeFeature()
    {
        // Exposure is allowed only while PlayerStore has a current client instance.
        if (PlayerStore.Instance.currentClientInstance != null)
            return true;
        else
            return false;
    }

    /// <summary>
    /// The exposed flag is set first so that SetExposed can run the real condition's activate
    /// action before the sounds play and the negotiation UI redraws from the new state.
    /// </summary>
    public void ExposeFeature(bool lowkey = false, bool playBad = false)
    {
        SetExposed(true);
        isExposing = false;
        if (!lowkey)
        {
            EmporiumAudioPlayer.Instance.PlayBeatVictory();
        }

        if (playBad)
        {
            EmporiumAudioPlayer.Instance.audioExposeScam.Play();
        }

        // Runs on every expose, including lowkey ones, so the UI never shows the stale unexposed
        // values.
        NegociationUIManager.Instance.RefreshUI();

    }

    public bool IsInitiallyShown()
    {
        return initiallyShown;
    }

    public bool IsExposed()
    {
        return isFeatureExposed;
    }

    /// <summary>
    /// The real modifier, regardless of exposure: realCondition.modValue in condition mode, else
    /// valueModifier.
    /// </summary>
    public int GetActualValueModifier()
    {
        if (useCondition)
        {
            return realCondition.modValue;
        }

        return valueModifier;
    }
    /// <summary>
    /// In plain mode this returns preExposeValueModifier whether or not usePreExposeValue is set,
    /// unlike GetCurrentValueMod, which returns 0 in that case.
    /// </summary>
    public int GetFakeValueModifier()
    {
        if (useCondition)
        {
            return fakeCondition.modValue;
        }

        return preExposeValueModifier;
    }

    /// <summary>
    /// For a fake base "Rusty" with fake modifier -10 this yields "-Rusty (-10%)".
    /// </summary>
    public string GetPublicDisplay()
    {
        return "-" + GetBaseFakeDisplay() + GetFormattedFakeModifier();
    }

    public string GetActualDisplay()
    {
        return "-" + GetBaseRealDisplay();
    }

    /// <summary>
    /// Positive values get an explicit "+", so 5 gives " (+5%)", -5 gives " (-5%)" and 0 gives "
    /// (0%)".
    /// </summary>
    public string GetFormattedFakeModifier()
    {
        string prefix = "";
        if (GetFakeValueModifier() > 0)
        {
            prefix = "+";
        }
        return " (" + prefix + GetFakeValueModifier().ToString() + "%)";
    }

    public string GetFormattedActualModifier()
    {
        string prefix = "";
        if (GetActualValueModifier() > 0)
        {
            prefix = "+";
        }
        return " (" + prefix + GetActualValueModifier().ToString() + "%)";
    }

    /// <summary>
    /// Text shown after exposure. A matching feature is tinted with the public text plus a match
    /// label. Otherwise the public text is struck through in grey and followed on a new line by the
    /// real text, with the real modifier appended only when it is nonzero. When the public side is
    /// hidden, only the real text is shown.
    /// </summary>
    public string GetExposedString()
    {
        if (IsFeatureMatch())
        {
            return "<color=#39a78e>" + GetPublicDisplay() + LocHelper.GetLocalizedMechanic("mech_feature_match") + "</color>";
        }
        else if (useCondition)
        {
            if (realCondition.modValue == 0)
            {
                if (!realCondition.hiddenAsPublic)
                {
                    return "<color=#808080><s>" + GetPublicDisplay() + "</s> </color> \n " + GetBaseRealDisplay();
                }
                return GetActualDisplay();
            }
            else
            {
                if (!realCondition.hiddenAsPublic)
                {
                    return "<color=#808080><s>" + GetPublicDisplay() + "</s> </color> \n " +
                  GetBaseRealDisplay() + GetFormattedActualModifier();
                }
                return GetActualDisplay() + GetFormattedActualModifier();
            }
        }
        else
        {
            if (valueModifier == 0)
            {
                if (!GetPublicHidden())
                {
                    return "<color=#808080><s>" + GetPublicDisplay() + "</s> </color> \n " + GetBaseRealDisplay();
                }
                return GetActualDisplay();
            }
            else
            {
                if (!GetPublicHidden())
                {
                    return "<color=#808080><s>" + GetPublicDisplay() + "</s> </color> \n " +
                  GetBaseRealDisplay() + GetFormattedActualModifier();
                }
                return GetActualDisplay() + GetFormattedActualModifier();
            }
        }
    }

    /// <summary>
    /// Picks the real or fake base text according to the exposed flag. Plain mode returns the raw
    /// fields without the "-" prefix or a modifier.
    /// </summary>
    public string GetBaseCurrentDisplay()
    {
        if (useCondition)
        {
            if (IsExposed())
            {
                return GetBaseRealDisplay();
            }
            else
            {
                return GetBaseFakeDisplay();
            }
        }
        else
        {
            if (IsExposed())
            {
                return actualDisplay;
            }
            else
            {
                return publicDisplay;
            }
        }
    }

    public string GetBaseRealDisplay()
    {
        if (!useCondition)
        {
            return actualDisplay;
        }
        else
        {
            return realCondition.display;
        }
    }
    public string GetBaseFakeDisplay()
    {
        if (!useCondition)
        {
            return publicDisplay;
        }
        else
        {
            return fakeCondition.display;
        }
    }


    /// <summary>
    /// The flag is set before the notebook refresh so that UpdateUI and OnFeatureDiscovered see the
    /// feature as discovered.
    /// </summary>
    public void DiscoverFeature()
    {
        isFeatureDiscovered = true;
        NotebookUIManager.Instance.UpdateUI();
        NotebookUIManager.Instance.OnFeatureDiscovered();
    }

    public bool IsFeatureDiscovered()
    {
        return isFeatureDiscovered;
    }
    public void SetFeatureDiscovered(bool value)
    {
        isFeatureDiscovered = value;
    }

    /// <summary>
    /// Builds a Market-stage event feature whose pre-expose and exposed modifiers are both the
    /// event value, so exposing does not change its contribution; isExposable is false. Only the
    /// public text is filled in.
    /// </summary>
    public static ItemFeature CreateFeatureFromNegociationData(NegociationData negociationData)
    {
        ItemFeature feature = new ItemFeature(FeatureType.Event);
        feature.usePreExposeValue = true;
        feature.preExposeValueModifier = negociationData.value;
        feature.publicDisplay = LocHelper.GetLocalizedMechanic("mech_market_price_change", TypeHelper.GetTypeDisplayName(negociationData.itemType), negociationData.reason);
        feature.valueModifier = negociationData.value;
        feature.identifier = negociationData.identifier;
        feature.featureType = FeatureType.Event;
        feature.valueStage = ValueStage.Market;
        feature.isExposable = false;
        return feature;
    }

    /// <summary>
    /// For each negotiation entry, the feature is added when any of the item's types equals the
    /// entry's item type. Entries whose identifier the item already carries are skipped, so
    /// repeated events do not stack.
    /// </summary>
    public static void CreateAndAddFeatureFromEvent(GameItem gameItem, StoreEvent storeEvent)
    {
        foreach (NegociationData negociationData in storeEvent.negociationDatas)
        {
            foreach (string itemType in gameItem.GetGameItemType())
            {
                if (itemType.Equals(negociationData.itemType))
                {
                    if (!gameItem.IsAlreadyContainFeatureWithId(negociationData.identifier))
                    {
                        ItemFeature newFeature = CreateFeatureFromNegociationData(negociationData);
                        gameItem.AddItemFeature(newFeature);
                    }
                    // Stops scanning the item's other types, so an item with several matching
                    // types still gets at most one feature per entry.
                    break;
                }
            }
        }
    }

    public ItemFeature SetPublicDisplay(string value)
    {
        publicDisplay = value;
        return this;
    }
    public ItemFeature SetActualDisplay(string value)
    {
        actualDisplay = value;
        return this;
    }
    public ItemFeature SetValueModifier(int value)
    {
        valueModifier = value;
        return this;
    }
    /// <summary>
    /// Writes the same field as SetValueModifier.
    /// </summary>
    public ItemFeature SetExposedValueMod(int value)
    {
        valueModifier = value;
        return this;
    }
    /// <summary>
    /// The flag defaults to true, so passing a value alone also makes the unexposed feature use it
    /// in GetCurrentValueMod.
    /// </summary>
    public ItemFeature SetPreExposedValueMod(int value, bool flag = true)
    {
        preExposeValueModifier = value;
        usePreExposeValue = flag;
        return this;
    }
    /// <summary>
    /// Chooses between the two conditions by exposure alone, without checking useCondition.
    /// </summary>
    public ItemCondition GetCurrentItemCondition()
    {
        if (IsExposed())
        {
            return realCondition;
        }
        else
        {
            return fakeCondition;
        }
    }
    /// <summary>
    /// Plain-mode example: with preExposeValueModifier 10, valueModifier -20 and usePreExposeValue
    /// set, this returns 10 before exposure and -20 after. Without usePreExposeValue it returns 0
    /// before exposure.
    /// </summary>
    public int GetCurrentValueMod()
    {
        if (!useCondition)
        {
            if (IsExposed())
            {
                return valueModifier;
            }
            if (usePreExposeValue)
            {
                return preExposeValueModifier;
            }
            return 0;
        }
        else
        {
            if (IsExposed())
            {
                return realCondition.modValue;
            }
            return fakeCondition.modValue;
        }
    }
    public ItemFeature SetTool(string value)
    {
        removedByTool = value;
        return this;
    }
    public string GetToolNeeded()
    {
        return removedByTool;
    }

    /// <summary>
    /// Dispatches on category to a helper; any other category logs and returns null, so callers
    /// must handle null.
    /// </summary>
    public Dialogue GetExposeDialog()
    {
        if (category == "DURABILITY_TAG")
        {
            return DurabilityHelper.GetExposeDialog(this);
        }
        if (category == "CATEGORY_WATER_PURITY")
        {
            return WaterFeatureHelper.GetWaterFeatureDialog(this);
        }
        if (category == "CATEGORY_CHEMICAL_PURITY")
        {
            return ChemicalProductHelper.GetChemicalFeatureDialog(this);
        }

        Debug.Log("ERROR: ExposeDialog not found for this feature");
        return null;
    }

    public GameItem GetParentItem()
    {
        return EmporiumEntry.Instance.FindItemByUniqueID(this.parentItemUniqueId);
    }
    public Dialogue GetClientExposeDialog()
    {
        Dialogue d = CreateCustomerConfrontDialog();
        d.priority = 6;
        if (d == null)
        {
            Debug.Log("ERROR onClientExposedDialogue not found");
        }
        return d;
    }

    /// <summary>
    /// Each change of the flag runs the activate action of whichever condition becomes current:
    /// real when exposing and fake when un-exposing, if that condition has one.
    /// </summary>
    public void SetExposed(bool value)
    {
        this.isFeatureExposed = value;
        if (useCondition)
        {
            if (isFeatureExposed && realCondition.HasOnActivateAction())
            {
                realCondition.ExecuteOnActivateAction(EmporiumEntry.Instance.FindItemByUniqueID(this.parentItemUniqueId));
            }
            else if (!isFeatureExposed && fakeCondition.HasOnActivateAction())
            {
                fakeCondition.ExecuteOnActivateAction(EmporiumEntry.Instance.FindItemByUniqueID(this.parentItemUniqueId));
            }
        }
    }

    /// <summary>
    /// Condition mode: true when the real modifier is below the fake one. With pre-expose values:
    /// true unless valueModifier is below preExposeValueModifier. Otherwise: true only for a
    /// positive valueModifier.
    /// </summary>
    public bool WillClientExposeFeature()
    {
        if (useCondition)
        {
            if (realCondition.modValue < fakeCondition.modValue)
            {
                return true;
            }
            return false;
        }
        else if (usePreExposeValue)
        {
            if (valueModifier < preExposeValueModifier)
            {
                return false;
            }
            return true;
        }
        else
        {
            if (valueModifier > 0)
            {
                return true;
            }
            return false;
        }
    }

    public bool IsRealFeatureCheaper()
    {
        if (useCondition)
        {
            // When both modifiers are zero, compareValue breaks the tie; for example, fake 3
            // against real 1 returns true.
            if (fakeCondition.modValue == 0 && realCondition.modValue == 0)
            {
                return fakeCondition.compareValue > realCondition.compareValue;
            }
            return fakeCondition.modValue > realCondition.modValue;
        }

        if (usePreExposeValue)
        {
            if (preExposeValueModifier > valueModifier)
            {
                return false;
            }
            return true;
        }

        if (valueModifier > 0)
        {
            return true;
        }

        return false;

    }

    public void SetPublicHidden(bool val)
    {
        isPublicHidden = val;
    }

    public bool GetPublicHidden()
    {
        if (useCondition)
        {
            return fakeCondition.hiddenAsPublic;
        }
        else
        {
            return isPublicHidden;
        }
    }

    /// <summary>
    /// Condition mode counts a match when both conditions share an identifier; plain mode uses the
    /// stored isFeatureMatch flag.
    /// </summary>
    public bool IsFeatureMatch()
    {
        if (useCondition)
        {
            if (realCondition.identifier.Equals(fakeCondition.identifier))
                return true;
            return false;
        }
        else
        {
            return this.isFeatureMatch;
        }
    }

    /// <summary>
    /// Maps a null category to an empty string so that IsCategory can call Equals safely.
    /// </summary>
    public string GetCategory()
    {
        if (category != null) { return category; }
        return "";
    }

    public bool IsCategory(string cate)
    {
        if (GetCategory().Equals(cate)) { return true; }
        return false;
    }

    /// <summary>
    /// After this call the plain-mode display and modifier fields are no longer read by the getters
    /// that branch on useCondition.
    /// </summary>
    public void SetConditions(ItemCondition fakeCondition, ItemCondition realCondition)
    {
        useCondition = true;
        this.realCondition = realCondition;
        this.fakeCondition = fakeCondition;
    }

    /// <summary>
    /// Localization keys for the fallback reaction when an exposed water feature's real display
    /// matches none of the known water displays.
    /// </summary>
    static List<string> waterScamDiscoveredLine = new List<string> { "dialog_expose_water_scam_1", "dialog_expose_water_scam_2", "dialog_expose_water_scam_3" };
    public static string GetRandomWaterScamDiscoveredLine()
    {
        return LocHelper.GetLocalizedDialogue(waterScamDiscoveredLine[RNG.GetRandomInt(0, waterScamDiscoveredLine.Count - 1)]);
    }

    /// <summary>
    /// Builds the client's line when the client exposes this feature, chosen by category and then
    /// by the real condition's identifier or display.
    /// </summary>
    public Dialogue CreateCustomerConfrontDialog()
    {
        // Branches that leave d null, such as an unlisted chemical identifier or an unknown
        // category, end in the generic fallback at the bottom.
        Dialogue d = null;
        if (category.Equals("CATEGORY_GENUINE_CIGARETTE"))
        {
            d = InsCigaretteHelper.GetCustomerConfrontDialogue(EmporiumEntry.Instance.FindItemByUniqueID(this.parentItemUniqueId));
        }
        else if (category.Equals("CATEGORY_OPEN_BOX"))
        {
            d = new Dialogue();
        }
        else if (category.Equals("CATEGORY_RUSTED"))
        {
            d = new Dialogue();
        }
        else if (category.Equals("CATEGORY_WATER_PURITY"))
        {
            // The real display is compared against the water helper's display constants; any other
            // value gets a random line from waterScamDiscoveredLine.
            string waterDisplay = GetBaseRealDisplay();
            if (waterDisplay.Equals(WaterFeatureHelper.GUTTERFLOW_WATER_DISPLAY))
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_water_gutterflow"));
            }
            else if (waterDisplay.Equals(WaterFeatureHelper.RUST_WATER_DISPLAY))
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_water_rustwater"));
            }
            else if (waterDisplay.Equals(WaterFeatureHelper.GHOSTWATER_DISPLAY))
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_water_ghostwater"));
            }
            else if (waterDisplay.Equals(WaterFeatureHelper.BASE_WATER_DISPLAY))
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_water_basewater"));
            }
            else if (waterDisplay.Equals(WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY))
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_water_highquality"));
            }
            else
            {
                d = new Dialogue();
                d.SetText("CLIENT", GetRandomWaterScamDiscoveredLine());
            }
        }
        else if (category.Equals("CATEGORY_GENUINE_INJECTOR"))
        {
            // Any identifier other than the two checked here gets the wrong-label line.
            if (realCondition.identifier.Equals("unusableInjector"))
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_injector_unusable"));
            }
            else if (realCondition.identifier.Equals("expiredInjector"))
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_injector_expired"));
            }
            else
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_injector_label_wrong"));
            }
        }
        else if (category.Equals("CATEGORY_CHEMICAL_PURITY"))
        {
            // Identifiers not listed in this chain leave d null, so the generic fallback line is
            // used.
            if (realCondition.identifier.Equals("pharma_grade"))
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_chemical_pharma_grade"));
            }
            else if (realCondition.identifier.Equals("near_pharma"))
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_chemical_near_pharma"));
            }
            else if (realCondition.identifier.Equals("street_standard"))
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_chemical_street_standard"));
            }
            else if (realCondition.identifier.Equals("cut_product"))
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_chemical_cut_product"));
            }
            else if (realCondition.identifier.Equals("junk_grade"))
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_chemical_junk_grade"));
            }
            else if (realCondition.identifier.Equals("starch_grade"))
            {
                d = new Dialogue();
                d.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_expose_chemical_starch_grade"));
            }
        }
        // Fall back to a generic reaction when no specific line was set.
        if (d == null || d.text == null)
        {
            d = new Dialogue();
            d.SetText("CLIENT", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_expose_label_generic", "That label is a lie. I'll count it for what it really is."));
        }

        return d;
    }

    /// <summary>
    /// Marks the feature as mid-expose; ExposeFeature clears the flag again.
    /// </summary>
    public void StartExposing()
    {
        isExposing = true;
    }
}
