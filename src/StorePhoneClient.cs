using System.Collections.Generic;
using System;

///<summary>
///phone numbers of the clients; placed here as reference by other components
///</summary>
public class StorePhoneClient
{
    #region phone numbers
    /// <summary>
    /// These numbers are the dictionary keys in InitPhoneClientDict. Two equal values would make
    /// that initializer throw on the duplicate key.
    /// </summary>
    public const long WILD_CLIENT_NUMBER = 8376;
    public const long RED_IMP_REP_NUMBER = 8815;
    public const long MINING_NUMBER = 56371;
    public const long PHARMA_NUMBER = 4615;
    public const long CHEM_NUMBER = 3319;
    public const long REV_MERCHANT_NUMBER = 51189;
    #endregion

    #region serializable data
    [ES3Serializable]
    public PhoneClientType phoneClientType;

    public enum PhoneClientType
    {
        None,
        Supplier,
    }

    // the state determines which dialogue the client will use when called
    [ES3Serializable]
    public PhoneState phoneState;

    public enum PhoneState
    {
        None,
        NotResponding,
        Responding, // player has made their first appointment, client gives them the instruction
        Introduction, // client is Red Imp Rep, shows the first mixing zine
        Regular, // regular call dialog
        Cooldown,
        DoesntReach, // dialling gives the no-such-number answer
    }

    // display name
    [ES3Serializable]
    public string displayName;

    [ES3Serializable]
    public string locID;

    // cooldown duration between use of 2 services
    [ES3Serializable]
    public int cooldownDuration;

    [ES3Serializable]
    public int currentCooldown;

    /// <summary>
    /// Dialog Function identifier, this func is in PhoneClientList.DialogFuncs
    /// </summary>
    [ES3Serializable]
    public string dialogFuncId = "";

    /// <summary>
    /// whether the clients has been dialed before. will show up in outgoing call list only when this is true.
    /// this will be ignored if the state of the client is NotResponding
    /// </summary>
    [ES3Serializable]
    public bool dialedBefore;

    // alias
    /// <summary>
    /// Client alias in Store Manager, a service is only available to call when the phone client matches the alias.
    /// </summary>
    [ES3Serializable]
    public List<string> alias;

    [ES3Serializable]
    public int amountSpent;
    [ES3Serializable]
    public int stockType;
    #endregion

    // default constructor
    public StorePhoneClient()
    {
        phoneState = PhoneState.NotResponding;
        // Starting with an empty list lets alias.Contains run on a freshly constructed client.
        alias = new List<string>();
    }

    /// <summary>
    /// Get the localized display name from LOC table
    /// </summary>
    /// <returns></returns>
    public string GetLocalizedDisplayName()
    {
        return LocHelper.GetLocalizedClientName(locID);
    }

    /// <summary>
    /// Initiate call.
    /// if the dialog function id can't be found in the function dictionary, it will return the BugDialog
    /// </summary>
    /// <returns></returns>
    public Dialogue GetCallDialog()
    {
        // Any dialogFuncId without a registered function yields BugDialog rather than an
        // exception.
        if (PhoneClientList.DialogFuncs.TryGetValue(dialogFuncId, out var func))
        {
            return func(this);
        }
        else
        {
            return PhoneDialogList.BugDialog();
        }
    }

    /// <summary>
    /// Should call to check if the contact can be reached.
    /// </summary>
    /// <returns></returns>
    public static bool IsNumberExist(long number)
    {
        var dict = PlayerStore.Instance.PhoneClientDict;

        if (dict.ContainsKey(number))
        {
            return true;
        }

        return false;
    }

    public static bool IsPhoneClientAtStore(long number)
    {
        //the phone client may not be at the store when the player is not in the store.
        var store = PlayerStore.Instance;
        // With no customer in the shop there is nothing to compare aliases to, so no number counts
        // as present.
        if (store.currentClientInstance == null)
        {
            return false;
        }

        var dict = PlayerStore.Instance.PhoneClientDict;
        // ContainsKey short-circuits first, so an unknown number returns false instead of
        // throwing. The match is against the blueprint identifier of the customer currently in the
        // shop.
        if (dict.ContainsKey(number) && dict[number].alias.Contains(store.currentClientInstance.GetClientBlueprint().identifier))
        {
            return true;
        }
        return false;
    }

    public void UseService()
    {
        // This applies from any state. Only OnNewDay moves the client back out of Cooldown.
        phoneState = PhoneState.Cooldown;
        currentCooldown = cooldownDuration;
    }

    /// <summary>
    /// Should call to check if the phone client should be shown in the phone book
    /// </summary>
    /// <returns></returns>
    public bool ShownInPhoneBook()
    {
        //called from the UI elements
        if (phoneState == PhoneState.Cooldown || phoneState == PhoneState.Regular)
        {
            // Clients never reach the phone book while NotResponding, Responding or Introduction,
            // even if dialedBefore is true.
            if (dialedBefore)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    public void OnNewDay()
    {
        // Decrement and the readiness check run in the same pass, so after UseService with
        // cooldownDuration 3 the nights go 2, 1, 0 and the client turns Regular on the third
        // night. A duration of 0 or less turns Regular on the first night.
        if (currentCooldown > 0 && phoneState == PhoneState.Cooldown)
        {
            currentCooldown--;
        }

        // The ContactReady log only fires on the night the client leaves Cooldown, because the
        // state change below stops later nights from matching.
        if (currentCooldown <= 0 && phoneState == PhoneState.Cooldown)
        {
            // log the message
            NightLog.ContactReady(GetLocalizedDisplayName());

            phoneState = PhoneState.Regular;
        }
    }


    #region static functions
    /// <summary>
    /// Returns the default phone client dictionary
    /// </summary>
    /// <returns> a new copy of the default phone client dictionary </returns>
    public static Dictionary<long, StorePhoneClient> InitPhoneClientDict()
    {
        // A new dictionary is built on every call, so changing it does not touch PlayerStore's
        // contact list.
        var dict = new Dictionary<long, StorePhoneClient>()
        {
            { WILD_CLIENT_NUMBER, PhoneClientList.CreateWildClient() },
            { RED_IMP_REP_NUMBER, PhoneClientList.CreateRedImpRep() },
            { MINING_NUMBER, PhoneClientList.CreateMining() },
            { PHARMA_NUMBER, PhoneClientList.CreatePharma() },
            { CHEM_NUMBER, PhoneClientList.CreateChem() },
            { REV_MERCHANT_NUMBER, PhoneClientList.CreateRevMerchant() }
        };

        return dict;
    }

    /// <summary>
    /// Increment OnNewDay to each phone client in the player's Contact List
    /// </summary>
    public static void OnEndDay()
    {
        // OnNewDay only changes client fields, so the dictionary is never modified while it is
        // being enumerated.
        foreach (var pair in PlayerStore.Instance.PhoneClientDict)
        {
            pair.Value.OnNewDay();
        }
    }

    public static StorePhoneClient GetWildPhoneClient()
    {
        // The indexer throws if the number is absent. GetPhoneClientByNumber returns null instead.
        return PlayerStore.Instance.PhoneClientDict[WILD_CLIENT_NUMBER];
    }

    public static StorePhoneClient GetBrewerPhoneClient()
    {
        return PlayerStore.Instance.PhoneClientDict[RED_IMP_REP_NUMBER];
    }

    public static StorePhoneClient GetMiningPhoneClient()
    {
        return PlayerStore.Instance.PhoneClientDict[MINING_NUMBER];
    }

    public static StorePhoneClient GetPharmaPhoneClient()
    {
        return PlayerStore.Instance.PhoneClientDict[PHARMA_NUMBER];
    }

    public static StorePhoneClient GetChemPhoneClient()
    {
        return PlayerStore.Instance.PhoneClientDict[CHEM_NUMBER];
    }

    public static StorePhoneClient GetRevMerchantClient()
    {
        return PlayerStore.Instance.PhoneClientDict[REV_MERCHANT_NUMBER];
    }

    ///<summary>
    ///Retrieve a phone client from the number.
    ///</summary>
    ///<returns>
    ///The phone client with the requested number if found in the player's contact list.
    ///Otherwise, return null.
    ///</returns>
    public static StorePhoneClient GetPhoneClientByNumber(long number)
    {
        if (PlayerStore.Instance.PhoneClientDict.ContainsKey(number))
        {
            return PlayerStore.Instance.PhoneClientDict[number];
        }
        else
        {
            return null;
        }
    }
    #endregion
}
