/*
 * Decides whether a store client will dispute an item offered to them and, if so, plays the
 * dispute as a chain of client dialogue lines. Every feature of the item is tested against nine
 * kinds of check that the client may carry. Each Check method returns 1 or 0, and its paired
 * Negociate method reruns the same test to decide whether to build a dialogue line.
 * IsClientNegociating sums the results to give a yes or no, while ClientNegociate collects the
 * non-null dialogues, links them in order and starts the first. All members are static, so the
 * class keeps no state of its own.
 */
using System.Collections.Generic;

public class NegociationHelper
{

    /// <summary>
    /// Keys looked up in the client's checks through ContainCheck; each one switches on exactly one
    /// Check method below.
    /// </summary>
    public const string CHECK_INGOT_FLASHLIGHT = "CHECK_INGOT_FLASHLIGHT";
    public const string CHECK_INGOT_DETECTOR = "CHECK_INGOT_DETECTOR";
    public const string CHECK_OPEN_BOX = "CHECK_OPEN_BOX";
    public const string CHECK_RUST = "CHECK_RUST";
    public const string CHECK_DENTED = "CHECK_DENTED";
    public const string CHECK_EXPIRED = "CHECK_EXPIRED";
    public const string CHECK_FRESHNESS = "CHECK_FRESHNESS";
    public const string CHECK_WATER_FLASHLIGHT = "CHECK_WATER_FLASHLIGHT";
    public const string CHECK_WATER_STRIP = "CHECK_WATER_STRIP";
    

    /// <summary>
    /// Every check is evaluated for every feature, with no early exit. For example, with two
    /// features, one rusted and one expired, and a client holding CHECK_RUST and CHECK_EXPIRED,
    /// match ends at 2 and the result is true. An empty itemFeatures leaves match at 0, giving
    /// false.
    /// </summary>
    public static bool IsClientNegociating(GameItem gameItem, StoreClient storeClient)
    {
        int match = 0;

        foreach (ItemFeature itemFeature in gameItem.itemFeatures)
        {
            match += CheckIngotFeatureFlashlight(gameItem, itemFeature, storeClient);
            match += CheckIngotFeatureDetector(gameItem, itemFeature, storeClient);

            match += CheckWaterFeatureFlashlight(gameItem, itemFeature, storeClient);
            match += CheckWaterFeatureStrip(gameItem, itemFeature, storeClient);

            match += CheckOpenBoxFeature(gameItem, itemFeature, storeClient);
            match += CheckRustedFeature(gameItem, itemFeature, storeClient);
            match += CheckDentedFeature(gameItem, itemFeature, storeClient);
            match += CheckExpiredFeature(gameItem, itemFeature, storeClient);

            match += CheckFreshnessFeature(gameItem, itemFeature, storeClient);
        }

        // match counts each (feature, check) pair that hits, so one feature can add more than 1,
        // for example when both ingot checks hit it.
        if (match > 0)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Walks features and checks in the same order as IsClientNegociating. Complaints therefore
    /// follow the itemFeatures order and, within one feature, run ingot, water, open box, rust,
    /// dent, expiry and then freshness.
    /// </summary>
    public static void ClientNegociate(GameItem gameItem, StoreClient storeClient)
    {
        List<Dialogue> dialogues = new List<Dialogue>();
        foreach (ItemFeature itemFeature in gameItem.itemFeatures)
        {
            AddDialogToList(dialogues, NegociateIngotFeatureFlashlight(gameItem, itemFeature, storeClient));
            AddDialogToList(dialogues, NegociateIngotFeatureDetector(gameItem, itemFeature, storeClient));

            AddDialogToList(dialogues, NegociateWaterFeatureFlashlight(gameItem, itemFeature, storeClient));
            AddDialogToList(dialogues, NegociateWaterFeatureStrip(gameItem, itemFeature, storeClient));


            AddDialogToList(dialogues, NegociateOpenBoxFeature(gameItem, itemFeature, storeClient));
            AddDialogToList(dialogues, NegociateRustedFeature(gameItem, itemFeature, storeClient));
            AddDialogToList(dialogues, NegociateDentedFeature(gameItem, itemFeature, storeClient));

            AddDialogToList(dialogues, NegociateExpiredFeature(gameItem, itemFeature, storeClient));

            AddDialogToList(dialogues, NegociateFreshnessFeature(gameItem, itemFeature, storeClient));
        }

        // Chains each dialogue to the one after it. With three dialogues, i takes 0 and 1, giving
        // d0→d1 and d1→d2. With zero or one dialogue, Count - 1 is -1 or 0, so the body never
        // runs.
        for (int i = 0; i < dialogues.Count - 1; i++)
        {
            dialogues[i].nextDialogue = dialogues[i + 1];
        }

        // Nothing is shown when no check matched. Only the head of the chain is passed in, and the
        // rest follow through nextDialogue.
        if (dialogues.Count > 0)
        {
            DialogUIManager.Instance.StartDialogue(dialogues[0], false);
        }
        
    }

    /// <summary>
    /// Freshness needs CHECK_FRESHNESS, CATEGORY_FRESHNESS and WillClientExposeFeature. Unlike the
    /// rust, dent and expiry checks, it never looks at realCondition.
    /// </summary>
    public static int CheckFreshnessFeature(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (!CheckBasic(gameItem, itemFeature))
            return 0;

        bool clientWantToCheck = storeClient.ContainCheck(CHECK_FRESHNESS);


        if (clientWantToCheck && itemFeature.IsCategory("CATEGORY_FRESHNESS") && itemFeature.WillClientExposeFeature())
            return 1;

        return 0;
    }

    /// <summary>
    /// Reruns CheckFreshnessFeature so that a dialogue exists exactly when the check counts a
    /// match, and returns null otherwise.
    /// </summary>
    public static Dialogue NegociateFreshnessFeature(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (CheckFreshnessFeature(gameItem, itemFeature, storeClient) == 1)
        {
            Dialogue dialogue = new Dialogue();
            // The lambda is stored on the dialogue rather than run here, so exposing the feature
            // and the reputation effect wait for the dialogue's end action. It captures this
            // itemFeature and storeClient.
            dialogue.SetText("CLIENT", "This is not as fresh as you said.").SetEndAction(() =>
            {
                itemFeature.ExposeFeature(true, false);
                OnFeatureExposed(storeClient);
            });
            return dialogue;
        }
        return null;


    
    }

    /// <summary>
    /// Matches only when realCondition.identifier is exactly "rusted" (an ordinal, case-sensitive
    /// Equals). No WillClientExposeFeature call is made, so once CheckBasic passes, a client
    /// holding CHECK_RUST with a rusted feature always matches.
    /// </summary>
    public static int CheckRustedFeature(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (!CheckBasic(gameItem, itemFeature))
            return 0;

        bool clientWantToCheck = storeClient.ContainCheck(CHECK_RUST);


        if (clientWantToCheck && itemFeature.IsCategory("CATEGORY_RUSTED")&& itemFeature.realCondition.identifier.Equals("rusted"))
            return 1;

        return 0;
    }

    /// <summary>
    /// Built the same way as the freshness dialogue. The end action exposes the feature and then
    /// calls OnFeatureExposed.
    /// </summary>
    public static Dialogue NegociateRustedFeature(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (CheckRustedFeature(gameItem, itemFeature, storeClient) == 1)
        {
            Dialogue dialogue = new Dialogue();
            dialogue.SetText("CLIENT", "This thing is rusted.").SetEndAction(() =>
            {
                itemFeature.ExposeFeature(true, false);
                OnFeatureExposed(storeClient);
            });
            return dialogue;
        }
        return null;


    
    }
    /// <summary>
    /// Same pattern as rust, keyed on CHECK_DENTED, CATEGORY_DENTED and the identifier "dented",
    /// with no exposure roll.
    /// </summary>
    public static int CheckDentedFeature(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (!CheckBasic(gameItem, itemFeature))
            return 0;

        bool clientWantToCheck = storeClient.ContainCheck(CHECK_DENTED);


        if (clientWantToCheck && itemFeature.IsCategory("CATEGORY_DENTED") && itemFeature.realCondition.identifier.Equals("dented"))
            return 1;

        return 0;
    }

    public static Dialogue NegociateDentedFeature(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (CheckDentedFeature(gameItem, itemFeature, storeClient) == 1)
        {
            Dialogue dialogue = new Dialogue();
            dialogue.SetText("CLIENT", "This thing is dented.").SetEndAction(() =>
            {
                itemFeature.ExposeFeature(true, false);
                OnFeatureExposed(storeClient);
            });
            return dialogue;
        }
        return null;

    
    }
    /// <summary>
    /// Same pattern as rust, keyed on CHECK_EXPIRED, CATEGORY_EXPIRED and the identifier "expired".
    /// </summary>
    public static int CheckExpiredFeature(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (!CheckBasic(gameItem, itemFeature))
            return 0;

        bool clientWantToCheck = storeClient.ContainCheck(CHECK_EXPIRED);


        if (clientWantToCheck && itemFeature.IsCategory("CATEGORY_EXPIRED") && itemFeature.realCondition.identifier.Equals("expired"))
            return 1;

        return 0;
    }

    public static Dialogue NegociateExpiredFeature(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (CheckExpiredFeature(gameItem, itemFeature, storeClient) == 1)
        {
            Dialogue dialogue = new Dialogue();
            dialogue.SetText("CLIENT", "This thing has expired.").SetEndAction(() =>
            {
                itemFeature.ExposeFeature(true, false);
                OnFeatureExposed(storeClient);
            });
            return dialogue;
        }
        return null;

    
    }

    /// <summary>
    /// Same pattern as rust, keyed on CHECK_OPEN_BOX, CATEGORY_OPEN_BOX and the identifier
    /// "open_box".
    /// </summary>
    public static int CheckOpenBoxFeature(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (!CheckBasic(gameItem, itemFeature))
            return 0;

        bool clientWantToCheck = storeClient.ContainCheck(CHECK_OPEN_BOX);
        

        if (clientWantToCheck && itemFeature.IsCategory("CATEGORY_OPEN_BOX") && itemFeature.realCondition.identifier.Equals("open_box"))
            return 1;

        return 0;
    }
    public static Dialogue NegociateOpenBoxFeature(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (CheckOpenBoxFeature(gameItem, itemFeature, storeClient) == 1)
        {
            Dialogue dialogue = new Dialogue();
            dialogue.SetText("CLIENT", "This is not factory-sealed like you said.").SetEndAction(() => {
                itemFeature.ExposeFeature(true, false);
                OnFeatureExposed(storeClient);
            });
            return dialogue;
        }
        return null;

    }


    
    /// <summary>
    /// Whether a flashlight reveals the purity is decided by IngotPurityHelper from the whole
    /// gameItem, not from the feature. No WillClientExposeFeature call is made here.
    /// </summary>
    public static int CheckIngotFeatureFlashlight(GameItem gameItem, ItemFeature itemFeature,StoreClient storeClient)
    {
        if (!CheckBasic(gameItem, itemFeature))
            return 0;


        bool clientWantToCheck = storeClient.ContainCheck(CHECK_INGOT_FLASHLIGHT);
        if (clientWantToCheck && itemFeature.IsCategory("CATEGORY_INGOT_PURITY") && IngotPurityHelper.IsDiscovableByFlashlight(gameItem))
            return 1;
        return 0;
    }
   
    /// <summary>
    /// Uses the same text as the detector dialogue, so the player cannot tell from the line which
    /// check produced it.
    /// </summary>
    public static Dialogue NegociateIngotFeatureFlashlight(GameItem gameItem, ItemFeature itemFeature,StoreClient storeClient)
    {
        if (CheckIngotFeatureFlashlight(gameItem, itemFeature, storeClient) == 1)
        {
            Dialogue dialogue = new Dialogue();
            dialogue.SetText("CLIENT", "This ingot's purity is clearly lower").SetEndAction(() => {
                itemFeature.ExposeFeature(true,false);
                OnFeatureExposed(storeClient);
            });
            return dialogue;
        }
        return null;
    }

    
    /// <summary>
    /// Unlike the flashlight variant, this also requires WillClientExposeFeature, so the item being
    /// detectable is not enough on its own.
    /// </summary>
    public static int CheckIngotFeatureDetector(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (!CheckBasic(gameItem, itemFeature))
            return 0;
        

        bool clientWantToCheck = storeClient.ContainCheck(CHECK_INGOT_DETECTOR);


        if (clientWantToCheck && itemFeature.IsCategory("CATEGORY_INGOT_PURITY") && IngotPurityHelper.IsDiscovableByDector(gameItem) && itemFeature.WillClientExposeFeature())
            return 1;

        return 0;
    }

    public static Dialogue NegociateIngotFeatureDetector(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (CheckIngotFeatureDetector(gameItem, itemFeature, storeClient) == 1)
        {
            Dialogue dialogue = new Dialogue();
            dialogue.SetText("CLIENT", "This ingot's purity is clearly lower").SetEndAction(() => {
                itemFeature.ExposeFeature(true,false);
                OnFeatureExposed(storeClient);
            });
            return dialogue;
        }
        return null;
    }

    /// <summary>
    /// The strip check needs only the category and WillClientExposeFeature. No helper is asked
    /// whether the item can be tested.
    /// </summary>
    public static int CheckWaterFeatureStrip(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (!CheckBasic(gameItem, itemFeature))
            return 0;


        bool clientWantToCheck = storeClient.ContainCheck(CHECK_WATER_STRIP);


        if (clientWantToCheck && itemFeature.IsCategory("CATEGORY_WATER_PURITY") && itemFeature.WillClientExposeFeature())
            return 1;
        return 0;
    }

    public static Dialogue NegociateWaterFeatureStrip(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (CheckWaterFeatureStrip(gameItem, itemFeature, storeClient) == 1)
        {
            Dialogue dialogue = new Dialogue();
            dialogue.SetText("CLIENT", "This water's purity is lower").SetEndAction(() => {
                itemFeature.ExposeFeature(true,false);
                OnFeatureExposed(storeClient);
            });
            return dialogue;
        }
        return null;
    }

    /// <summary>
    /// Requires WaterFeatureHelper to report that the whole item can be checked by flashlight, plus
    /// the exposure roll.
    /// </summary>
    public static int CheckWaterFeatureFlashlight(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (!CheckBasic(gameItem, itemFeature))
            return 0;


        bool clientWantToCheck = storeClient.ContainCheck(CHECK_WATER_FLASHLIGHT);


        if (clientWantToCheck && itemFeature.IsCategory("CATEGORY_WATER_PURITY") && WaterFeatureHelper.CanBeCheckByFlashlight(gameItem) && itemFeature.WillClientExposeFeature())
            return 1;
        return 0;
    }

    public static Dialogue NegociateWaterFeatureFlashlight(GameItem gameItem, ItemFeature itemFeature, StoreClient storeClient)
    {
        if (CheckWaterFeatureFlashlight(gameItem, itemFeature, storeClient) == 1)
        {
            Dialogue dialogue = new Dialogue();
            dialogue.SetText("CLIENT", "This water is clearly not as pure as you are saying.").SetEndAction(() => {
                itemFeature.ExposeFeature(true,false);
                OnFeatureExposed(storeClient);
            });
            return dialogue;
        }
        return null;
    }

    /// <summary>
    /// Filtering out nulls here is what lets ClientNegociate call every Negociate method blindly
    /// and keep only the lines that matched.
    /// </summary>
    public static void AddDialogToList(List<Dialogue> dialogues, Dialogue dialogue)
    {
        if (dialogue != null)
        {
            dialogues.Add(dialogue);
        }
    }

    /// <summary>
    /// The scam-exposure sound plays for every exposed feature. The reputation change is skipped
    /// when storeClient.isAug is set; otherwise the client's faction loses 1 for each feature
    /// exposed in the chain.
    /// </summary>
    public static void OnFeatureExposed(StoreClient storeClient)
    {
        EmporiumAudioPlayer.Instance.audioExposeScam.Play();

        if (storeClient.isAug)
            return;

        StoreReputation.ModReputation(storeClient.clientFaction, -1, true);
    }

    /// <summary>
    /// This gate is shared by all nine checks. A disabled feature never matches. An enabled one
    /// matches only while it is neither exposed nor IsFeatureMatch: not exposed and not matching
    /// gives true, while exposed, or not exposed but matching, gives false.
    /// </summary>
    public static bool CheckBasic(GameItem gameItem, ItemFeature itemFeature)
    {
        if (itemFeature.isDisabled)
            return false;

        if (!itemFeature.IsExposed() && !itemFeature.IsFeatureMatch())
            return true;
        return false;
    }
}
