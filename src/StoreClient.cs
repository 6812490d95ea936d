/*
 * Holds the data and rules for one shop client: who it is, what it came to do (clientIntent), what
 * it buys or refuses, its budget, its dialogue lines, and callbacks that other systems invoke as
 * items move around the store. Whoever builds a client fills the public fields first, then calls
 * CompleteClientCreation, and optionally SetVariety, SetTourist or CompleteSecClient. Those calls
 * subscribe handlers and fix the contraband and exposure rules from the faction, tags and intent
 * already set. Item decisions all pass through IsClientRefusingItem, which IsClientBuyingThisItem
 * and the willAcceptItem wrapper build on. Feature exposure runs from OnItemPlaced through
 * CanClientExposeAnyFeature to ClientExposeFeature, which starts a dialogue and costs faction
 * reputation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Febucci.UI.Core.TAParsing;
using UnityEngine;

/// <summary>
/// Nearly every field is public and read at call time, so values changed after creation take effect
/// on the next check. Only handler subscriptions and the contraband flag are fixed once, by the
/// setup methods.
/// </summary>
public class StoreClient
{
    /// <summary>
    /// These faction values are compared with clientFaction by exact, case-sensitive string
    /// equality in IsFaction and CompleteClientCreation.
    /// </summary>
    public const string FACTION_LOWER = "FACTION_LOWER_LEVEL";
    public const string FACTION_UPPER = "FACTION_UPPER_LEVEL";
    public const string FACTION_MIDDLE = "FACTION_MIDDLE";
    public const string FACTION_SECURITY = "FACTION_SECURITY";
    public const string FACTION_CRIME = "FACTION_BLACK_MARKET";
    public const string FACTION_TOURIST = "FACTION_TOURIST";

    /// <summary>
    /// Values are explicit, so the numbers stay stable if members are reordered. UNDEFINED (0) is
    /// the default and makes IsClientValid fail. SELLNBUY counts as both buying and selling in
    /// IsClientBuying and IsClientSelling.
    /// </summary>
    public enum ClientIntent
    {
        UNDEFINED = 0,
        BUY = 1,
        SELL = 2,
        SELLNBUY = 3,
        INSPECTION = 4,
        DIALOGUE = 5,
        BARTER = 6,
        RENT = 7,
        LOAN_SHARK = 8,
        SPECIAL = 9,
        INFORMATION_DEALER = 10,
        PROCUREMENT_OFFER = 11,
        PROCUREMENT_COLLECT = 12,
        WHOLESALE = 13,
        APPRAISAL_SERVICE = 14,
        GUNSMITH = 15,
        EXPEDITION = 16,
    }

    /// <summary>Idle tell shown by an augmented client; Default is a normal walkup.</summary>
    public enum AugIdleTell
    {
        Default,
        Normal,
        Freeze,
        Seizure,
    }

    public string sourceModId;

    public string displayName = "DEFAULT DISPLAY NAME";
    public string identifier = "NO_ID";
    public string spriteName = "";
    /// <summary>
    /// When spriteName is empty, GetSprite picks one entry from this list once and caches it in
    /// spriteName.
    /// </summary>
    public List<string> possibleSprites = [];
    public int clientCash = 0;

    /// <summary>
    /// Only consulted while useClientBudget is true. It grows in OnItemSold and is scaled by
    /// ApplyBudgetModifier. HasBudgetLeftToBuy compares it with an item's negotiated value but
    /// never deducts from it.
    /// </summary>
    private int clientBudget;
    public bool useClientBudget;
    public int buyPriceModifier;
    public int sellPriceModifier;
    /// <summary>
    /// Besides plain tags, IsClientBuyingThisItem treats the entries "ALL_TYPE" and
    /// "ALL_TYPE_EXCEPT_CONTRABAND" as catch-alls. A "WATER" entry also makes IsRefusingLuxuryItem
    /// apply.
    /// </summary>
    public List<string> clientBuyingTagList = [];
    public List<string> clientBuyingIdList = [];
    /// <summary>
    /// The black lists are checked inside IsClientRefusingItem, so they override every buying list,
    /// including the ALL_TYPE catch-all.
    /// </summary>
    public List<string> clientBlackTagList = [];
    public List<string> clientBlackIdList = [];
    /// <summary>
    /// CanReport reads these three together. A client made non-dismissable can still be reported
    /// only when nonDismissableArrestable is set.
    /// </summary>
    public bool dismissable = true;
    public bool arrestable = true;
    public bool nonDismissableArrestable;
    public bool nonShootable;
    public Dialogue mainDialogue;
    public bool isMainDialogueStarted;
    public Dialogue acceptDealDialogue;
    public bool acceptDealDialoguePlayed;
    /// <summary>
    /// When both are set, CompleteClientCreation hooks OnDealAccepted onto this last line rather
    /// than onto acceptDealDialogue.
    /// </summary>
    public Dialogue acceptDealDialogueLastLine;
    public Dialogue placedWrongItemWhenSellingToDialogue;
    public Dialogue placeRightItemWhenSellingToDialogue;
    public Dialogue allDoneDialogue;
    public Dialogue repeatDialogue;
    public Dialogue interogationDialogue;
    public Dialogue glasseDialogue;
    public Dialogue customOnArrestDialogue;
    public bool isIntroduced;

    public BarterOffer barterOffer;

    //Procurement Scheme
    public ProcurementData procurementData;

    //generally for check condtion
    public bool isBusinessComplete;

    public int serviceCost;
    public bool isOfferWholesale;
    public bool isRegularSellDisable;
    public bool isRequireVariety;
    /// <summary>
    /// Holds identifiers, not item references, and may contain duplicates. While isRequireVariety
    /// is true, any item whose identifier is here is refused.
    /// </summary>
    public List<string> varietyTrackingList = [];
    public bool cooldownStartsOnArrival;
    /// <summary>
    /// Kept negative. SetWholesale stores the negated absolute value of whatever percentage it is
    /// given.
    /// </summary>
    public int wholesaleDiscount = -15;
    public int cooldown = 1;

    /// <summary>
    /// Assigned by CompleteClientCreation unless it is told to skip this. While it stays null,
    /// CanClientExposeThisFeature can never return true.
    /// </summary>
    public Func<ItemFeature, StoreClient, bool> canClientExposeFeature;

    /// <summary>
    /// These are multicast delegates. CompleteClientCreation, SetVariety, SetTourist and
    /// CompleteSecClient each add handlers with +=, so calling one of them twice makes its handlers
    /// run twice per event.
    /// </summary>
    public Action<GameItem> onItemAddedToWeighted;
    public Action<GameItem> onItemAddedToClient;
    public Action<GameItem> OnItemAddedToShowcase;
    public Action<GameItem> onItemRemovedToWeighted;
    public Action<GameItem> onItemAddedToCounters;
    public Action<GameItem> onItemRemovedToCounters;
    public Action<GameItem, int> onItemSold;
    public Action<GameItem, int> onItemBought;

    public Action onDealAccepted;

    // Per-client willAcceptItem predicate. Null means "use the base contract only" (the default). Read through
    // the willAcceptItem property below, which also refuses owned items the client refuses under the base contract.

    public Func<GameItem, bool> willAcceptItem
    {
        // Builds a new closure on every read. The closure captures this client, so it reads the
        // current preference and lists each time it is invoked.
        get
        {
            if (willAcceptItemPreference == null)
            {
                return null;
            }

            return gameItem =>
            {
                if (!willAcceptItemPreference.Invoke(gameItem))
                {
                    return false;
                }

                // The refusal contract is applied only to owned items. An unowned item that passes
                // the preference is accepted even if IsClientRefusingItem would reject it.
                if (GeneralHelper.IsItemOwned(gameItem) && IsClientRefusingItem(gameItem))
                {
                    return false;
                }

                return true;
            };
        }
        // Stores the raw predicate. IsClientBuyingThisItem calls this raw field directly, not the
        // wrapping getter.
        set => willAcceptItemPreference = value;
    }

    private Func<GameItem, bool> willAcceptItemPreference;

    public Action OnArrival;
    public Action OnDismiss;
    public Func<bool> tryInterceptDismiss;
    public Func<bool> tryInterceptReport;
    public bool holsterResumesDialogue;
    public Func<Dialogue> unholsterDialogue;

    public bool shotCountsAsCapture;
    public Func<Dialogue> shotCaptureDialogue;

    /// <summary>
    /// When true a shot may leave the client alive rather than kill it.
    /// </summary>
    public bool survivesShot;
    public Func<Dialogue> shotSurvivedDialogue;

    /// <summary>
    /// Makes the client always shootable regardless of the shot config.
    /// </summary>
    public bool forceShootable;

    public Action onShotDead;
    public Action onShotSurvived;

    /// <summary>
    /// A set of check keys kept as a list. AddBasicCheck and AddCheck fill it, and ContainCheck
    /// tests it.
    /// </summary>
    public List<string> clientNegociationCheck = [];
    /// <summary>
    /// Client tags read by IsTag. CompleteClientCreation looks for "SCAV" and "LOWER_LEVEL_CITIZEN"
    /// here, so tags must be added before it runs.
    /// </summary>
    public List<string> tag = [];
    public bool isSecurity;
    public bool isSentenceOfficer;
    public bool isWanted;
    public int reportReward;
    public bool reportDegradesFaction = true;
    public int reputationPenalty = -6;
    public bool reportImprovesFaction;
    public string wantedPosterId = "";
    public string realName = "";
    public bool isStealthWanted;

    public Action onCaptureAction;
    public Action onReportAction;

    public int clientImpatience;
    /// <summary>
    /// Percent of each sale added back to the budget in OnItemSold, with integer division. At 50, a
    /// sale of 130 adds 65 and a sale of 3 adds 1 (150 / 100).
    /// </summary>
    public int budgetConversionRate = 50;
    /// <summary>
    /// Once true, CanReport returns false before any other rule is checked.
    /// </summary>
    public bool reported;

    public bool acceptRetailMarkup = true;
    public bool isMultiBuyDisabled;
    public List<string> clientItemFeatureBuying = [];
    public bool chargesContrabandMarkup;
    public int perfumeInfluence;

    public bool isNoContributeToEvidence;

    /// <summary>
    /// Client-blueprint reputation multiplier that scales how much stock-transaction reputation is gained through
    /// this client. 1 = full (unchanged behaviour); lower values attenuate it.
    /// </summary>
    public double tradeReputationMultiplier = 1;

    /// <summary>
    /// Optional directional override of tradeReputationMultiplier. When set, it replaces the base for that
    /// direction only (sell = the player sold to the client, buy = the player bought from the client); null falls
    /// back to tradeReputationMultiplier.
    /// </summary>
    public double? sellTradeRepMultiplierOverride;
    public double? buyTradeRepMultiplierOverride;

    /// <summary>
    /// The effective trade-reputation multiplier for a given direction: the directional override if set,
    /// otherwise the base tradeReputationMultiplier.
    /// </summary>
    public double GetTradeRepMultiplier(bool isPlayerSold) =>
        (isPlayerSold ? sellTradeRepMultiplierOverride : buyTradeRepMultiplierOverride) ?? tradeReputationMultiplier;

    /// <summary>
    /// Clears any directional multiplier overrides.
    /// </summary>
    public void ClearTradeRepMultiplierOverrides()
    {
        sellTradeRepMultiplierOverride = null;
        buyTradeRepMultiplierOverride = null;
    }

    // Gun Order Scheme
    public GunOrderData gunOrderData;

    //CUSTOM DIALOGUE SCHEMES
    public bool noAcceptingContraband;
    /// <summary>
    /// Applied last in CompleteClientCreation, so it cancels a refusal set by security status or by
    /// either random roll.
    /// </summary>
    public bool AcceptingContrabandOverride;
    public bool IsClientAddict;
    //client is willing to expose stuff contraband stuff for weapons and such
    public bool CanExposeChem;
    public bool IsPersonalConsumption = true;
    public bool CanReturn = true;
    public bool CanReturnAsBuyer = true;

    public Dialogue resumeAfterConfrontDialogue;

    public bool refusesHazardousWaterLabel;

    public bool alwaysFeedback;

    /// <summary>Lowest chemical product grade this client accepts.</summary>
    public int acceptedChemicalProductGrade = 1;

    public bool isBargainAvailable = true;

    public Hireling hirelingData;

    // A lazy inspector who deliberately doesn't bother walking to check.
    public bool isLazyInspector;

    // An augmented person. Exposing a feature costs no reputation for such a client.
    public bool isAug;
    // Augmentation tier; 0 for normal clients.
    public int augTier;
    // True once the aug scanner has been pointed at this client. Runtime state.
    public bool isAugScanned;
    // Which aug idle tell to use (Freeze / Seizure); Default = a normal walkup. Runtime state.
    public AugIdleTell augIdleTell = AugIdleTell.Default;
    public string attractedItemId;
    public string attractedType;
    public string eventSourceId;

    // Opt-in guaranteed rejection for a client who refuses to pay a bad markup.
    public bool alwaysRejectBadBargain;

    // Optional opt-in flag for a seller who should not leave after a failed buy-back.
    public bool staysAfterFailedBargain;

    /// <summary>
    /// Stays UNDEFINED until set by the builder or by SetBarterOffer, and IsClientValid rejects it
    /// in that state.
    /// </summary>
    public ClientIntent clientIntent = ClientIntent.UNDEFINED;

    /// <summary>
    /// Guards against running twice: a second call only logs a warning and changes nothing.
    /// </summary>
    public void CompleteBusiness()
    {
        if (isBusinessComplete)
        {
            Debug.LogWarning($"<color=orange>[StoreClient] CompleteBusiness called twice for '{identifier}' ({clientIntent}): a deal path ran again after the business was already complete.</color>");
            return;
        }
        isBusinessComplete = true;
    }

    /// <summary>
    /// Re-creates the lists and gives mainDialogue a fresh Dialogue, so setup code such as
    /// CompleteSecClient's arrival handler can write into mainDialogue without a null check. The
    /// other Dialogue fields stay null until assigned.
    /// </summary>
    public StoreClient()
    {
        clientBuyingTagList = [];
        clientBuyingIdList = [];
        clientBlackTagList = [];
        clientBlackIdList = [];
        varietyTrackingList = [];

        mainDialogue = new Dialogue();
        clientNegociationCheck = [];
        possibleSprites = [];
        tag = [];
        clientItemFeatureBuying = [];
    }

    //attempt to trigger StoreClient event
    //here, Check if all items are non owned
    public void OnAnyAction()
    {
        // For sellers and appraisals, the done line plays only once no unowned items remain on the
        // store side. For EXPEDITION it plays on every call. Other intents do nothing here.
        if (clientIntent == ClientIntent.SELL || clientIntent == ClientIntent.APPRAISAL_SERVICE)
        {
            if (EmporiumEntry.Instance.GetAllNonOwendItemCount() == 0)
            {

                if (allDoneDialogue != null)
                {
                    DialogUIManager.Instance.StartDialogue(allDoneDialogue);
                }
            }
        }
        else if (clientIntent == ClientIntent.EXPEDITION)
        {
            if (allDoneDialogue != null)
            {
                DialogUIManager.Instance.StartDialogue(allDoneDialogue);
            }
        }
    }

    public bool IsClientValid()
    {
        if (clientIntent == ClientIntent.UNDEFINED)
        {
            return false;
        }

        return true;
    }

    // The refusal contract shared by willAcceptItem and IsClientBuyingThisItem: an item counts as refused if it is tagged
    // NOT_FOR_RESALE, blacklisted by id or tag, contraband while noAcceptingContraband, already in varietyTrackingList while
    // isRequireVariety, an unaccepted chemical grade, hazardous waste, labelled hazardous water, a refused luxury item, or
    // (when ignoreContents is false) holds any child this client won't buy. Locked containers and gun cases skip the content check.

    public bool IsClientRefusingItem(GameItem gameItem, bool ignoreContents = false)
    {
        if (gameItem.IsTag("NOT_FOR_RESALE"))
        {
            return true;
        }

        if (clientBlackIdList.Contains(gameItem.identifier))
        {
            return true;
        }

        // GetGameItemType yields the item's type tags, and a single one on the black tag list is
        // enough to refuse.
        if (gameItem.GetGameItemType().Any(item => clientBlackTagList.Contains(item)))
        {
            return true;
        }

        if (noAcceptingContraband && ContrabandHelper.IsContraband(gameItem))
        {
            return true;
        }

        if (isRequireVariety && IsItemInVarietyList(gameItem))
        {
            return true;
        }

        // Items without a chemical purity skip the grade test entirely.
        if (ChemicalProductHelper.HasChemicalPurity(gameItem) &&
            !ChemicalProductHelper.WillAcceptNarcotic(gameItem, acceptedChemicalProductGrade))
        {
            return true;
        }

        if (GeneralHelper.IsHazardousWaste(gameItem))
        {
            return true;
        }

        if (refusesHazardousWaterLabel && WaterFeatureHelper.IsLabelledHazardousWater(gameItem))
        {
            return true;
        }

        if (IsRefusingLuxuryItem(gameItem))
        {
            return true;
        }

        // Recurse the full storage nesting, not just one level.
        if (!ignoreContents && !LockHelper.IsCurrentlyLocked(gameItem) && gameItem.contentWindow != null && !gameItem.IsTag("ADV_GUN_TAG"))
        {
            // Each descendant goes through the full IsClientBuyingThisItem, so it must be actively
            // wanted, not just unrefused. That call checks the descendant's own contents again
            // with ignoreContents false.
            foreach (var item in gameItem.FindAllChildrenType<GameItem>())
            {
                if (!IsClientBuyingThisItem(item))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Refuses a LUXURY_ITEM only for clients whose buying tags include WATER and whose faction is
    /// neither tourist nor upper. Example: a middle-faction water buyer refuses it, while an
    /// upper-faction water buyer or a client without WATER does not.
    /// </summary>
    public bool IsRefusingLuxuryItem(GameItem gameItem)
    {
        if (!gameItem.IsTag("LUXURY_ITEM"))
        {
            return false;
        }

        if (!clientBuyingTagList.Contains("WATER"))
        {
            return false;
        }

        if (IsFaction(FACTION_TOURIST))
        {
            return false;
        }

        if (IsFaction(FACTION_UPPER))
        {
            return false;
        }

        return true;
    }

    public bool IsClientBuyingThisItem(GameItem gameItem)
    {
        return IsClientBuyingThisItem(gameItem, false);
    }

    /// <summary>
    /// Refusal wins over every acceptance rule. The id list is checked before the
    /// ALL_TYPE_EXCEPT_CONTRABAND branch, so an id-listed item tagged CONTRABAND is still bought.
    /// Once that branch is reached it decides on its own, and the tag list and preference are never
    /// consulted.
    /// </summary>
    public bool IsClientBuyingThisItem(GameItem gameItem, bool ignoreContents)
    {
        if (IsClientRefusingItem(gameItem, ignoreContents))
        {
            return false;
        }

        if (clientBuyingTagList.Contains("ALL_TYPE"))
        {
            return true;
        }

        if (clientBuyingIdList.Contains(gameItem.identifier))
        {
            return true;
        }

        if (clientBuyingTagList.Contains("ALL_TYPE_EXCEPT_CONTRABAND"))
        {
            if (gameItem.IsTag("CONTRABAND"))
            {
                return false;
            }

            return true;
        }

        foreach (var item in clientBuyingTagList)
        {
            if (gameItem.IsTag(item))
            {
                return true;
            }
        }

        // A raw preference that accepts the item counts as buying, even when no tag or id matches.
        if (willAcceptItemPreference?.Invoke(gameItem) == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only when the item holds a filter, is refused as it is, and would be bought if its
    /// contents were ignored. So the refusal comes from what it holds.
    /// </summary>
    public bool IsRefusingForFilterInside(GameItem gameItem)
    {
        if (WaterHelper.GetFilterItem(gameItem) == null)
        {
            return false;
        }

        if (IsClientBuyingThisItem(gameItem))
        {
            return false;
        }

        return IsClientBuyingThisItem(gameItem, true);
    }

    /// <summary>
    /// Keeps the filter line from repeating while the same item stays on the weighted area. The
    /// removal handler added in CompleteClientCreation clears it.
    /// </summary>
    private GameItem lastFilterLineItem;

    /// <summary>
    /// Returns true whenever the filter refusal applies, even when the line is suppressed because
    /// it was already said for this item.
    /// </summary>
    public bool TrySayRemoveFilterLine(GameItem item)
    {
        if (!GeneralHelper.IsItemOwned(item))
        {
            return false;
        }

        if (!IsRefusingForFilterInside(item))
        {
            return false;
        }

        if (lastFilterLineItem == item)
        {
            return true;
        }

        lastFilterLineItem = item;
        Dialogue dialogue = new Dialogue();
        dialogue.SetText(displayName, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_water_buyer_filter_inside",
            "Take that filter out first. I only want to buy the water."));
        dialogue.priority = 4;
        DialogUIManager.Instance.StartDialogue(dialogue);
        return true;
    }

    /// <summary>
    /// The reply OnDealAccepted last attached after a host line. A later call recognises it as its
    /// own and may overwrite it.
    /// </summary>
    private Dialogue lastPostDealGraft;

    /// <summary>
    /// Reads faction, tags, intent, isSecurity, isWanted, AcceptingContrabandOverride and the deal
    /// dialogues, so those must be set first. Each call adds another set of handlers.
    /// </summary>
    public void CompleteClientCreation(bool IgnoreExposeFunc = false)
    {
        onItemAddedToWeighted += item =>
        {
            TrySayRemoveFilterLine(item);
        };
        onItemRemovedToWeighted += item =>
        {
            if (lastFilterLineItem == item)
            {
                lastFilterLineItem = null;
            }
        };

        onItemAddedToWeighted += item =>
        {
            if (GeneralHelper.IsItemOwned(item) && IsRefusingLuxuryItem(item))
            {
                Dialogue dialogue = new Dialogue();
                dialogue.SetText(displayName, LocHelper.GetLocalizedDialogue("dialogue_no_luxury"));
                dialogue.priority = 1;
                DialogUIManager.Instance.StartDialogue(dialogue);
            }
        };

        // Only one line gets the hook, so the deal reply is decided when that line starts rather
        // than when the player accepts.
        if (acceptDealDialogueLastLine != null)
        {
            acceptDealDialogueLastLine.startAction += () => { OnDealAccepted(acceptDealDialogueLastLine); };
        }
        else if (acceptDealDialogue != null)
        {
            acceptDealDialogue.startAction += () => { OnDealAccepted(acceptDealDialogue); };
        }

        // Wanted clients run the end action of mainDialogue with no delay.
        if (isWanted)
        {
            mainDialogue.endActionDelay = 0;
        }

        // The SCAV tag takes precedence over any faction. A faction outside the listed ones,
        // including the default "NONE", gets the basic exposure rule.
        if (!IgnoreExposeFunc)
        {
            if (IsTag("SCAV"))
            {
                canClientExposeFeature = ClientCanExposeFunc.ScavClientExposeCapacity;
            }
            else if (clientFaction.Equals(FACTION_LOWER) || clientFaction.Equals(FACTION_CRIME))
            {
                canClientExposeFeature = ClientCanExposeFunc.LLClientExposeCapacity;
            }
            else if (clientFaction.Equals(FACTION_TOURIST))
            {
                canClientExposeFeature = ClientCanExposeFunc.TouristClientExposeCapacity;
            }
            else if (clientFaction.Equals(FACTION_SECURITY))
            {
                canClientExposeFeature = ClientCanExposeFunc.SecClientExposeCapacity;
            }
            else if (clientFaction.Equals(FACTION_UPPER) || clientFaction.Equals(FACTION_TOURIST))
            {
                canClientExposeFeature = ClientCanExposeFunc.ULClientExposeCapacity;
            }
            else
            {
                canClientExposeFeature = ClientCanExposeFunc.BasicClientExposeCapacity;
            }
        }

        // The order matters. Security status and the two rolls can switch refusal on, any intent
        // other than BUY or SELLNBUY switches it off again, and the override runs last. Example: a
        // security client with intent INSPECTION ends up accepting contraband.
        if (isSecurity)
        {
            noAcceptingContraband = true;
        }

        if (IsTag("SCAV") && RNG.Roll(GetScavNoAcceptContrabandChance()))
        {
            noAcceptingContraband = true;
        }

        // The literal 35 is passed to RNG.Roll as the chance for lower-level citizens.
        if (IsTag("LOWER_LEVEL_CITIZEN") && RNG.Roll(35))
        {
            noAcceptingContraband = true;
        }

        if (clientIntent != ClientIntent.BUY && clientIntent != ClientIntent.SELLNBUY)
        {
            noAcceptingContraband = false;
        }

        if (noAcceptingContraband)
        {
            if (AcceptingContrabandOverride)
            {
                noAcceptingContraband = false;
            }
        }
    }

    /// <summary>
    /// Integer division truncates toward zero. Lower-level reputation 40 gives 25 - 10 = 15, 100
    /// gives 0, 7 gives 24, and -7 gives 26.
    /// </summary>
    public static int GetScavNoAcceptContrabandChance()
    {
        return 25 - (StoreReputation.GetLLReputation() / 4);
    }

    /// <summary>
    /// Overwrites both lines. The done line ends by dismissing the current client through
    /// PlayerStore.
    /// </summary>
    public void AddBasicDialog()
    {
        acceptDealDialogue = StoreClientDialogList.GetRandomDialogAccepted();
        allDoneDialogue = StoreClientDialogList.GetRandomDialogDone().SetEndAction(() => { PlayerStore.Instance.DismissCurrentClient(false, true, true); });
    }

    /// <summary>
    /// Only for buying clients with a resume line set. It walks to the last line of the chain and
    /// leaves the chain alone if the resume line is already in it. It appends only when that last
    /// line offers no choices, so branching lines are never redirected. Always returns the same
    /// confront it was given.
    /// </summary>
    public Dialogue AttachConfrontResume(Dialogue confront)
    {
        if (confront == null || resumeAfterConfrontDialogue == null || !IsClientBuying())
        {
            return confront;
        }
        Dialogue tail = confront;
        while (tail.nextDialogue != null)
        {
            if (tail == resumeAfterConfrontDialogue)
            {
                return confront;
            }
            tail = tail.nextDialogue;
        }
        if (tail == resumeAfterConfrontDialogue)
        {
            return confront;
        }
        if (tail.choices.Count == 0)
        {
            tail.SetNextDialogue(resumeAfterConfrontDialogue);
        }
        return confront;
    }

    /// <summary>
    /// The onDealAccepted callback fires before any check, even when no client is present. When
    /// called from a host line's start, an existing continuation that this method did not graft is
    /// kept. Otherwise the reply is attached as the host's next line, replacing any earlier graft.
    /// Without a host line the reply starts at once.
    /// </summary>
    public void OnDealAccepted(Dialogue hostLine = null)
    {
        onDealAccepted?.Invoke();

        if (PlayerStore.Instance.currentClientInstance == null)
        {
            return;
        }

        if (hostLine != null && hostLine.nextDialogue != null && hostLine.nextDialogue != lastPostDealGraft)
        {
            return;
        }

        Dialogue returnDialogue = null;

        // When business is not done and the current intent is neither BUY nor SELL, returnDialogue
        // stays null. A host line then gets null as its next line.
        if (StoreClientInstance.IsClientBusinessDone(PlayerStore.Instance.currentClientInstance))
        {
            //Client is happy
            Debug.Log("Business All Done");

            if (allDoneDialogue != null)
            {
                returnDialogue = allDoneDialogue;
            }
            else
            {

                returnDialogue = StoreClientDialogList.CreateDefaultAllDoneDialog(displayName);
            }
        }
        else
        {
            Debug.Log("Business Not Done");
            //Create a repeat dialog
            if (PlayerStore.Instance.GetCurrentClientIntent() == ClientIntent.BUY)
            {
                returnDialogue = StoreClientDialogList.CreateAfterSellingToClientDialog(displayName);
            }
            else if (PlayerStore.Instance.GetCurrentClientIntent() == ClientIntent.SELL)
            {
                returnDialogue = StoreClientDialogList.CreateAfterBuyingFromClientDialog(displayName);
            }
        }

        if (hostLine != null)
        {
            hostLine.SetNextDialogue(returnDialogue);
            lastPostDealGraft = returnDialogue;
            return;
        }

        if (returnDialogue != null)
        {
            DialogUIManager.Instance.StartDialogue(returnDialogue);
        }

    }

    /// <summary>
    /// Appends without checking, so the same identifier can be recorded more than once.
    /// </summary>
    public void TrackItemVariety(GameItem gameItem)
    {
        varietyTrackingList.Add(gameItem.identifier);
    }

    /// <summary>
    /// Plain linear search on identifiers with the same result as a Contains call.
    /// </summary>
    public bool IsItemInVarietyList(GameItem gameItem)
    {
        foreach (var vItem in varietyTrackingList)
        {
            if (vItem.Equals(gameItem.identifier))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Example: with the budget on at 100, an item negotiated at 100 passes and one at 101 fails.
    /// With the budget off every item passes.
    /// </summary>
    public bool HasBudgetLeftToBuy(GameItem gameItem)
    {

        //override regardless
        if (!useClientBudget)
        {
            return true;
        }

        if (gameItem.GetNegociatedValue() > clientBudget)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Any single qualifying feature is enough. An accepted ammo box counts even when none of its
    /// features do.
    /// </summary>
    public bool CanClientExposeAnyFeature(GameItem gameItem)
    {
        foreach (var item in gameItem.itemFeatures)
        {
            if (CanClientExposeThisFeature(item))
            {
                return true;
            }
        }
        if (AmmoBoxHelper.IsAmmoBox(gameItem) && AmmoBoxHelper.IsBoxAccepted(gameItem, this))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// There are two routes. A feature with useCondition must not match, must be cheaper in reality
    /// and must not be exposed yet, and then the delegate decides. Otherwise the feature must be
    /// exposable, unexposed, not matching and not cheaper, and the delegate must agree. A null
    /// delegate fails both routes.
    /// </summary>
    public bool CanClientExposeThisFeature(ItemFeature itemFeature)
    {
        if (itemFeature.isDisabled)
        {
            return false;
        }

        if (itemFeature.useCondition)
        {
            if (itemFeature.IsFeatureMatch())
            {
                return false;
            }

            if (!itemFeature.IsRealFeatureCheaper())
            {
                return false;
            }

            if (itemFeature.IsExposed())
            {
                return false;
            }

            if (canClientExposeFeature != null &&
                canClientExposeFeature.Invoke(itemFeature, this))
            {
                return true;
            }
        }

        if (!itemFeature.IsExposed() &&
            itemFeature.isExposable &&
            !itemFeature.IsRealFeatureCheaper() &&
            !itemFeature.IsFeatureMatch() &&
            canClientExposeFeature != null &&
            canClientExposeFeature.Invoke(itemFeature, this))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The ammo box check runs on every placement, whether or not a feature was exposed.
    /// </summary>
    public void OnItemPlaced(GameItem gameItem)
    {
        if (CanClientExposeAnyFeature(gameItem))
        {
            ClientExposeFeature(gameItem);
        }
        AmmoBoxHelper.HandleAmmoBoxCheck(gameItem, this);
    }

    //unlike OnItemPlaced, recurses the FULL storage nesting (not just one level) so clients inspect deep contents
    public static List<GameItem> GetInspectableChildren(GameItem gameItem)
    {
        // A locked container shows its content to nobody, the client inspector included.
        if (gameItem.contentWindow == null || LockHelper.IsCurrentlyLocked(gameItem))
        {
            return new List<GameItem>();
        }
        return gameItem.FindAllChildrenType<GameItem>();
    }

    /// <summary>
    /// Checks the container before its descendants and stops at the first item that can be exposed.
    /// </summary>
    public bool CanClientExposeAnyFeatureDeep(GameItem gameItem)
    {
        if (CanClientExposeAnyFeature(gameItem))
        {
            return true;
        }
        foreach (var item in GetInspectableChildren(gameItem))
        {
            if (CanClientExposeAnyFeature(item))
            {
                return true;
            }
        }
        return false;
    }

    //inspect the item and any nested content (children first, then the container) for postponed expose triggers
    public void InspectItemDeep(GameItem gameItem)
    {
        foreach (var item in GetInspectableChildren(gameItem))
        {
            if (CanClientExposeAnyFeature(item))
            {
                OnItemPlaced(item);
            }
        }

        if (CanClientExposeAnyFeature(gameItem))
        {
            OnItemPlaced(gameItem);
        }
    }

    /// <summary>
    /// Every qualifying feature on the item is handled in turn. Example: two qualifying features
    /// start two dialogues and, for a non-aug client, cost 8 reputation with clientFaction.
    /// </summary>
    public void ClientExposeFeature(GameItem gameItem)
    {
        foreach (var item in gameItem.itemFeatures)
        {
            if (CanClientExposeThisFeature(item))
            {
                DialogUIManager.Instance.StartDialogue(
                    AttachConfrontResume(item.GetClientExposeDialog()));
                if (!isAug)
                {
                    StoreReputation.ModReputation(clientFaction, -4);
                }

                item.ExposeFeature();
            }
        }
    }

    public bool ContainCheck(string check)
    {
        return clientNegociationCheck.Contains(check);
    }

    /// <summary>
    /// Appends without checking, so calling it twice duplicates both keys.
    /// </summary>
    public void AddBasicCheck()
    {
        clientNegociationCheck.Add("CHECK_WATER_FLASHLIGHT");
        clientNegociationCheck.Add("CHECK_OPEN_BOX");
    }

    /// <summary>
    /// A water strip replaces the flashlight check. The ingot flashlight entry is removed once
    /// before it is re-added, so a single copy stays single. Any other key is appended, even if
    /// already present.
    /// </summary>
    public void AddCheck(string check)
    {
        if (check.Equals("CHECK_WATER_STRIP"))
        {
            clientNegociationCheck.Add(check);
            clientNegociationCheck.Remove("CHECK_WATER_FLASHLIGHT");
            return;
        }

        if (check.Equals("CHECK_INGOT_FLASHLIGHT"))
        {
            clientNegociationCheck.Remove("CHECK_INGOT_FLASHLIGHT");
            clientNegociationCheck.Add(check);
            return;
        }

        clientNegociationCheck.Add(check);
    }

    /// <summary>
    /// Once a sprite is picked from possibleSprites it is stored in spriteName, so later calls
    /// return the same sprite.
    /// </summary>
    public string GetSprite()
    {
        if (spriteName.Equals("") && possibleSprites.Count == 0)
        {
            return "default";
        }

        if (spriteName.Equals("") && possibleSprites.Count != 0)
        {
            spriteName = ClientSpriteVariety.Pick(possibleSprites);
            return spriteName;
        }

        if (!spriteName.Equals(""))
        {
            return spriteName;
        }

        return "default";
    }

    /// <summary>
    /// Wholesale clients open the negotiation UI as soon as they have been introduced.
    /// </summary>
    public void OnIntroduced()
    {
        isIntroduced = true;
        if (isOfferWholesale)
        {
            NegociationUIManager.Instance.OpenUI();
        }
    }

    /// <summary>
    /// Turns the budget on without ApplyBudgetModifier, unlike SetBudget.
    /// </summary>
    public void SetClientBudget(int amount)
    {
        useClientBudget = true;
        clientBudget = amount;
    }

    public void SetClientBudget(int amount, int additionalRange)
    {
        useClientBudget = true;
        // The random extra comes from RNG.GetRandomInt with 0 and additionalRange, added to the
        // amount before it is stored.
        clientBudget = amount + RNG.GetRandomInt(0, additionalRange);
    }

    /// <summary>
    /// The callback runs before the budget grows. With the budget on at 50%, selling for 130 raises
    /// it by 65.
    /// </summary>
    public void OnItemSold(GameItem item, int soldAmount)
    {
        onItemSold?.Invoke(item, soldAmount);


        if (useClientBudget)
        {
            clientBudget += soldAmount * budgetConversionRate / 100;
        }
    }

    public void OnItemBought(GameItem item, int cost)
    {
        onItemBought?.Invoke(item, cost);

    }

    /// <summary>
    /// Owned items placed on the counters gain the variety bonus, and it is removed by id when they
    /// leave. StampOwnedCounterItems covers items already on the table.
    /// </summary>
    public void SetVariety()
    {
        isRequireVariety = true;

        onItemAddedToCounters += item =>
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                item.AddItemFeature(ItemFeatureList.VarietyBuyerBonus());
            }
        };

        onItemRemovedToCounters += item =>
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                item.itemFeatures.Remove(item.FindItemFeatureByID("varietyBuyerBonus"));
            }
        };

        StampOwnedCounterItems(ItemFeatureList.VarietyBuyerBonus);
    }

    /// <summary>
    /// Same wiring as SetVariety, but with the tourist tax feature under the id "touristTax".
    /// </summary>
    public void SetTourist()
    {
        onItemAddedToCounters += item =>
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                item.AddItemFeature(ItemFeatureList.TouristTax());
            }
        };

        onItemRemovedToCounters += item =>
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                item.itemFeatures.Remove(item.FindItemFeatureByID("touristTax"));
            }
        };

        StampOwnedCounterItems(ItemFeatureList.TouristTax);
    }

    // onItemAddedToCounters only fires on placement, so stamp owned stock already on the table when the blueprint is assigned.
    private void StampOwnedCounterItems(Func<ItemFeature> feature)
    {
        if (PlayerStore.Instance == null ||
            PlayerStore.Instance.currentClientInstance == null ||
            PlayerStore.Instance.currentClientInstance.GetClientBlueprint() != this ||
            EmporiumEntry.Instance == null)
        {
            return;
        }

        bool stamped = false;
        foreach (GameItem item in EmporiumEntry.Instance.backInvinvElement.childItems)
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                item.AddItemFeature(feature());
                stamped = true;
            }
        }
        foreach (GameItem item in EmporiumEntry.Instance.frontInvinvElement.childItems)
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                item.AddItemFeature(feature());
                stamped = true;
            }
        }
        if (stamped)
        {
            PlayerStore.Instance.OnWeightedAreaChanged();
        }
    }

    /// <summary>
    /// Enables the budget and scales it. ApplyBudgetModifier reads the current value, so it must
    /// run once per fresh budget.
    /// </summary>
    public void SetBudget(int budget)
    {
        useClientBudget = true;
        clientBudget = budget;
        ApplyBudgetModifier();
    }

    /// <summary>
    /// Replaces the value without enabling the budget or applying modifiers.
    /// </summary>
    public void OverrideBudget(int budget)
    {
        clientBudget = budget;
    }

    /// <summary>
    /// Adds a signed amount with no floor, so the budget can drop below zero.
    /// </summary>
    public void ModBudget(int budgetMod)
    {
        clientBudget = clientBudget + budgetMod;
    }

    //BARTER ONLY NEED A BUDGETCONVERSION
    public void SetBudget(int budget, int budgetConversion)
    {
        useClientBudget = true;
        clientBudget = budget;
        budgetConversionRate = budgetConversion;
        ApplyBudgetModifier();

    }

    public int GetBudget()
    {
        return clientBudget;
    }

    /// <summary>
    /// Every bonus is computed from the budget saved before any bonus, so the bonuses add rather
    /// than compound. Example: 200 with UL_TOP_REVIEW (+50), SEC_RELIABLE_VENDOR (+100),
    /// endorsement tier 2 (+100) and attractiveness 650 (+100) becomes 550, since each product here
    /// is a whole number.
    /// </summary>
    public void ApplyBudgetModifier()
    {
        if (!useClientBudget)
        {
            return;
        }

        var ogBudget = clientBudget;

        //upper level reputation
        if (StoreReputation.IsPerkUnlocked("UL_TOP_REVIEW"))
        {
            clientBudget += RNG.MultiplyAndRound(ogBudget, 0.25f);
        }

        //security reputation
        if (StoreReputation.IsPerkUnlocked("SEC_RELIABLE_VENDOR"))
        {
            clientBudget += RNG.MultiplyAndRound(ogBudget, 0.5f);
        }

        //for the sake of it, blesser and rich friend
        if (StartingPerk.IsSycophant() && IsFaction(StoreClient.FACTION_UPPER))
        {
            clientBudget += RNG.MultiplyAndRound(ogBudget, 0.1f);
        }

        int endorsementTier = NetworkUpgrade.GetEndorsementTier();
        if (endorsementTier > 0)
        {
            // The tier is multiplied as an integer and then divided as a float: tier 2 gives 50 /
            // 100f = 0.5.
            clientBudget += RNG.MultiplyAndRound(ogBudget, endorsementTier * 25 / 100f);
        }

        //attractiveness
        int storeAttractiveness = PlayerStore.Instance.GetCurrentStoreAttractiveness();

        // Only the highest band reached applies. At 900 or more the budget doubles, and below 300
        // there is no bonus.
        if (storeAttractiveness >= 900)
        {
            clientBudget += ogBudget;
        }
        else if (storeAttractiveness >= 750)
        {
            clientBudget += RNG.MultiplyAndRound(ogBudget, 0.75f);
        }
        else if (storeAttractiveness >= 600)
        {
            clientBudget += RNG.MultiplyAndRound(ogBudget, 0.5f);
        }
        else if (storeAttractiveness >= 450)
        {
            clientBudget += RNG.MultiplyAndRound(ogBudget, 0.25f);
        }
        else if (storeAttractiveness >= 300)
        {
            clientBudget += RNG.MultiplyAndRound(ogBudget, 0.1f);
        }
    }

    /// <summary>
    /// 20 and -20 both store -20.
    /// </summary>
    public void SetWholesale(int percentage)
    {
        isOfferWholesale = true;
        wholesaleDiscount = -System.Math.Abs(percentage);
    }

    /// <summary>
    /// The poster id falls back to identifier only when no poster id was set before. The real name
    /// falls back to displayName when none is given.
    /// </summary>
    public void SetWanted(int reward, string wantedRealName = "", bool isStealthWanted = false)
    {
        isWanted = true;
        reportReward = reward;
        this.isStealthWanted = isStealthWanted;

        if (wantedPosterId.Equals(""))
        {
            wantedPosterId = this.identifier;
        }

        if (wantedRealName.Equals(""))
        {
            realName = displayName;
        }
        else
        {
            realName = wantedRealName;
        }
    }

    /// <summary>
    /// Marks the client as security and adds three identical item handlers: client area, weighted
    /// area and showcase. In each, contraband is tested before stolen goods, and stolen goods are
    /// found only on a roll. The client becomes non-dismissable only when the dialogue actually
    /// starts. isSentenceOfficer is read when each event fires, so setting it later still disables
    /// them.
    /// </summary>
    public void CompleteSecClient()
    {
        isSecurity = true;
        bubbleColor = "sec";

        onItemAddedToClient += (item) =>
        {
            if (isSentenceOfficer)
            {
                return;
            }

            if (GeneralHelper.IsItemOwned(item) && item.IsTag("CONTRABAND_ITEM_TAG"))
            {
                if (DialogUIManager.Instance.StartDialogue(StoreClientDialogList.SecurityDialogOnContrabandOnCounter()))
                {
                    dismissable = false;
                }
            }
            else if (GeneralHelper.IsItemOwned(item) && item.IsTag("STOLEN_TAG") &&
                     RNG.Roll(StolenHelper.GetFoundChance(item)))
            {
                if (DialogUIManager.Instance.StartDialogue(StoreClientDialogList
                        .SecurityDialogOnStolenOnCounter()))
                {
                    StolenHelper.SetHeat(item, 100);
                    dismissable = false;
                }
            }
        };

        onItemAddedToWeighted += (item) =>
        {
            if (isSentenceOfficer)
            {
                return;
            }

            if (GeneralHelper.IsItemOwned(item) && item.IsTag("CONTRABAND_ITEM_TAG"))
            {
                if (DialogUIManager.Instance.StartDialogue(StoreClientDialogList.SecurityDialogOnContrabandOnCounter()))
                {
                    dismissable = false;
                }
            }
            else if (GeneralHelper.IsItemOwned(item) && item.IsTag("STOLEN_TAG") &&
                     RNG.Roll(StolenHelper.GetFoundChance(item)))
            {
                if (DialogUIManager.Instance.StartDialogue(StoreClientDialogList
                        .SecurityDialogOnStolenOnCounter()))
                {
                    StolenHelper.SetHeat(item, 100);
                    dismissable = false;
                }
            }
        };

        OnItemAddedToShowcase += (item) =>
        {
            if (isSentenceOfficer)
            {
                return;
            }

            if (GeneralHelper.IsItemOwned(item) && item.IsTag("CONTRABAND_ITEM_TAG"))
            {
                if (DialogUIManager.Instance.StartDialogue(StoreClientDialogList.SecurityDialogOnContrabandOnCounter()))
                {
                    dismissable = false;
                }
            }
            else if (GeneralHelper.IsItemOwned(item) && item.IsTag("STOLEN_TAG") &&
                     RNG.Roll(StolenHelper.GetFoundChance(item)))
            {
                if (DialogUIManager.Instance.StartDialogue(StoreClientDialogList
                        .SecurityDialogOnStolenOnCounter()))
                {
                    StolenHelper.SetHeat(item, 100);
                    dismissable = false;
                }
            }
        };

        // A single closing line, built once and shared by every arrival branch.
        var lastLine = StoreClientDialogList.SecurityDialogInspectionLastLine();

        // The first case that matches rewrites mainDialogue, so it must run before the main
        // dialogue starts. The order is counter contraband, counter stolen, display contraband,
        // then display stolen. The stolen branches also raise the item's heat to 100.
        OnArrival += () =>
        {
            if (isSentenceOfficer)
            {
                return;
            }

            GameItem onCounterItem = ContrabandHelper.SecurityCheckCounter();
            GameItem onShelveItem = ContrabandHelper.SecurityCheckDisplayCase();

            if (onCounterItem != null && ContrabandHelper.IsContraband(onCounterItem))
            {
                dismissable = false;
                mainDialogue.SetText("CLIENT",
                        LocHelper.GetLocalizedDialogue("dialog_sec_arrival_contraband_counter")).NextDialogue()
                    .SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_contraband_counter_2"))
                    .SetNextDialogue(lastLine);
            }
            else if (onCounterItem != null && StolenHelper.IsStolenItem(onCounterItem))
            {
                StolenHelper.SetHeat(onCounterItem, 100);
                dismissable = false;
                mainDialogue.SetText("CLIENT",
                        LocHelper.GetLocalizedDialogue("dialog_sec_arrival_stolen_counter")).NextDialogue()
                    .SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_contraband_counter_2"))
                    .SetNextDialogue(lastLine);
            }
            else if (onShelveItem != null && ContrabandHelper.IsContraband(onShelveItem))
            {
                dismissable = false;
                mainDialogue.SetText("CLIENT",
                        LocHelper.GetLocalizedDialogue("dialog_sec_arrival_contraband_display")).NextDialogue()
                    .SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_contraband_counter_2"))
                    .SetNextDialogue(lastLine);
            }
            else if (onShelveItem != null && StolenHelper.IsStolenItem(onShelveItem))
            {
                StolenHelper.SetHeat(onShelveItem, 100);
                dismissable = false;
                mainDialogue.SetText("CLIENT",
                        LocHelper.GetLocalizedDialogue("dialog_sec_arrival_stolen_display")).NextDialogue()
                    .SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_contraband_counter_2"))
                    .SetNextDialogue(lastLine);
            }
        };
    }

    /// <summary>
    /// Besides the flag, this is computed live from the unowned items on the store side, so it can
    /// change while the client is present.
    /// </summary>
    public bool IsWanted()
    {
        if (isWanted)
        {
            return true;
        }

        if (IsSellingContraband())
        {
            return true;
        }

        if (IsSellingStolen())
        {
            return true;
        }

        return false;
    }

    public bool IsSellingContraband()
    {
        foreach (var item in EmporiumEntry.Instance.GetAllNonOwnedItem())
        {
            if (ContrabandHelper.IsSeriousContraband(item))
            {
                return true;
            }
        }

        return false;
    }

    public bool IsSellingStolen()
    {
        foreach (var item in EmporiumEntry.Instance.GetAllNonOwnedItem())
        {
            if (StolenHelper.IsStolenItem(item))
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// SELLNBUY counts as buying, which also governs contraband refusal and confront resumption.
    /// </summary>
    public bool IsClientBuying()
    {
        if (clientIntent == ClientIntent.BUY || clientIntent == ClientIntent.SELLNBUY)
        {
            return true;
        }

        return false;
    }

    public bool IsClientSelling()
    {
        if (clientIntent == ClientIntent.SELL || clientIntent == ClientIntent.SELLNBUY)
        {
            return true;
        }

        return false;
    }


    public void AddTag(string tag)
    {
        this.tag.Add(tag);
    }

    public bool IsTag(string tag)
    {
        return this.tag.Contains(tag);
    }

    /// <summary>
    /// Sets the offer's back-reference and forces intent to BARTER, replacing any intent set
    /// before.
    /// </summary>
    public void SetBarterOffer(BarterOffer barterOffer)
    {
        this.barterOffer = barterOffer;
        barterOffer.ownerClient = this;
        this.clientIntent = ClientIntent.BARTER;
    }

    public void StartMainDialogue()
    {
        DialogUIManager.Instance.StartDialogue(mainDialogue);
        isMainDialogueStarted = true;
    }

    /// <summary>
    /// The order of the checks decides the result. Reported, shot or coerced clients are blocked
    /// first. Then a non-dismissable client with nonDismissableArrestable is reportable even when
    /// arrestable is false. Every other client must be both arrestable and dismissable.
    /// </summary>
    public bool CanReport()
    {
        if (reported)
        {
            return false;
        }

        if (StoreUIManager.Instance.isShot)
        {
            return false;
        }

        if (BargainUIManager.Instance != null && BargainUIManager.Instance.IsCurrentClientCoerced())
        {
            return false;
        }

        if (!dismissable && nonDismissableArrestable)
        {
            return true;
        }

        if (!arrestable)
        {
            return false;
        }

        if (!dismissable)
        {
            return false;
        }

        return true;
    }

    public bool IsFaction(string faction)
    {
        return clientFaction.Equals(faction);
    }

    /// <summary>
    /// The default "NONE" matches no faction constant, so such a client gets the basic exposure
    /// rule.
    /// </summary>
    public string clientFaction = "NONE";

    /// <summary>
    /// CompleteSecClient sets this to "sec".
    /// </summary>
    public string bubbleColor = "DEFAULT";
}
