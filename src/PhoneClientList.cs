/*
 * Builds ready-made phone contacts and maps each one's dialogFuncId to a function that picks its
 * Dialogue from PhoneDialogList. A factory sets a client's name, an optional localization key,
 * cooldown, type and starting phoneState, plus the dialogFuncId string that is the key into
 * DialogFuncs. Several entries choose their conversation from the client's current phoneState, so
 * changing that state changes what the next call plays. Fields a factory leaves out keep
 * StorePhoneClient's own defaults.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class PhoneClientList: MonoBehaviour{     
    /// <summary>
    /// Sets only a name and a dialog key, so phone state, cooldown and client type all stay at
    /// StorePhoneClient's defaults.
    /// </summary>
    public static StorePhoneClient CreateTestClient(){
        var client = new StorePhoneClient{
            displayName = "Unknown",
            dialogFuncId = "Test"
        };
        return client;
    }
    public static StorePhoneClient CreateSecPhoneClient(){
        var client = new StorePhoneClient{
            displayName = "Security Phone Operator",
            phoneState = StorePhoneClient.PhoneState.Regular,
            dialogFuncId = "Sec"
        };
        return client;
    }       
    public static StorePhoneClient CreateCommissaryPhone(){
        // cooldownDuration is 0 here, unlike the supplier contacts below, which use 4 to 7.
        var client = new StorePhoneClient{
            displayName = "Commissary Automated Phone System",
            cooldownDuration = 0,
            phoneState = StorePhoneClient.PhoneState.Regular,
            dialogFuncId = "Commissary"
        };
        return client;
    }    
    public static StorePhoneClient CreateWildClient(){
        var client = new StorePhoneClient{
            displayName = "Joe Wild's Assistant",
            dialogFuncId = "Wild",
            locID = "name_joe_assistant"
        };
        return client;
    }
    public static StorePhoneClient CreateRedImpRep(){
        // displayName is literal text, while locID is the localization key for the same name; the
        // supplier factories below follow the same pattern with their own cooldowns.
        var client = new StorePhoneClient{
            displayName = "Red Imp Rep",
            cooldownDuration = 4,
            dialogFuncId = "RedImp",
            phoneClientType = StorePhoneClient.PhoneClientType.Supplier,
            locID = "name_red_imp_rep"
        };
        return client;
    }    
    public static StorePhoneClient CreatePharma(){
        var client = new StorePhoneClient{
            displayName = "Dale",
            cooldownDuration = 7,
            dialogFuncId = "Pharma",
            phoneClientType = StorePhoneClient.PhoneClientType.Supplier,
            locID = "name_dale"
        };
        return client;
    }   
    public static StorePhoneClient CreateMining(){
        var client = new StorePhoneClient{
            displayName = "Caulson",
            cooldownDuration = 5,
            dialogFuncId = "Mining",
            phoneClientType = StorePhoneClient.PhoneClientType.Supplier,
            locID = "name_caulson"
        };
        return client;
    }           
    public static StorePhoneClient CreateChem(){
        var client = new StorePhoneClient{
            displayName = "Ashish",
            cooldownDuration = 4,
            dialogFuncId = "Chem",
            phoneClientType = StorePhoneClient.PhoneClientType.Supplier,
            locID = "name_ashish"
        };
        return client;
    }

    public static StorePhoneClient CreateRevMerchant(){
        // Starts in NotResponding rather than Introduction or Regular, and carries two alias
        // strings in addition to its name.
        var client = new StorePhoneClient{
            displayName = "Odin Haraldsson",
            cooldownDuration = 5,
            phoneState = StorePhoneClient.PhoneState.NotResponding,
            dialogFuncId = "RevMerchant",
            alias = new List<string>{
                "wanted4",
                "wanted4Normal"
            },
            locID = "name_odin"
        };
        return client;
    }

    /// <summary>
    /// Static and shared by every client: each key must equal a dialogFuncId set by a factory
    /// above. ES3NonSerializable keeps it out of saved data, so it always comes from this
    /// initializer.
    /// </summary>
    [ES3NonSerializable]
    public static Dictionary<string, Func<StorePhoneClient, Dialogue>> DialogFuncs = new Dictionary<string, Func<StorePhoneClient, Dialogue>>{
        {"Test", (client)=>PhoneDialogList.PhoneDialogTest()},
        {"Sec", (client)=>PhoneDialogList.PhoneDialogSec()},
        {"Wild", (client)=>PhoneDialogList.PhoneWild()},
        {"RedImp", (client)=>{
            // For the supplier entries, Introduction, Regular and Cooldown each map to their own
            // dialogue, and any other state goes to BugDialog; for example, a supplier set to
            // NotResponding would get BugDialog.
            switch (client.phoneState){
                case StorePhoneClient.PhoneState.Introduction:
                    return PhoneDialogList.RedImpRepIntro();
                case StorePhoneClient.PhoneState.Regular:
                    return PhoneDialogList.RedImpRepRegular();
                case StorePhoneClient.PhoneState.Cooldown:
                    return PhoneDialogList.RedImpRepCooldown();
                default:
                    return PhoneDialogList.BugDialog();
            };
        }},  
        {"Pharma", (client)=> {
            switch (client.phoneState) {
                case StorePhoneClient.PhoneState.Introduction:
                    return PhoneDialogList.PharmaIntro();
                case StorePhoneClient.PhoneState.Regular:
                    return PhoneDialogList.PharmaRegular();
                case StorePhoneClient.PhoneState.Cooldown:
                    return PhoneDialogList.PharmaCooldown();
                default:
                    return PhoneDialogList.BugDialog();
            };
        }},               
        {"Mining", (client)=> {
            switch (client.phoneState) {
                case StorePhoneClient.PhoneState.Introduction:
                    return PhoneDialogList.MiningIntro();
                case StorePhoneClient.PhoneState.Regular:
                    return PhoneDialogList.MiningRegular();
                case StorePhoneClient.PhoneState.Cooldown:
                    return PhoneDialogList.MiningCooldown();
                default:
                    return PhoneDialogList.BugDialog();
            };
        }},    
        {"Bug", (client)=>PhoneDialogList.BugDialog()},        
        {"Chem", (client)=> {
            switch (client.phoneState) {
                case StorePhoneClient.PhoneState.Introduction:
                    return PhoneDialogList.ChemistIntro();
                case StorePhoneClient.PhoneState.Regular:
                    return PhoneDialogList.ChemistRegular();
                case StorePhoneClient.PhoneState.Cooldown:
                    return PhoneDialogList.ChemistCooldown();
                default:
                    return PhoneDialogList.BugDialog();
            };
        }},      
        {"Commissary", (client)=> PhoneDialogList.CommissaryPhoneDialog()},
        {"RevMerchant", (client)=> {
            // Only Cooldown is special-cased, with a generic line built from the localized name;
            // every other state, including the NotResponding this client starts in, plays the
            // merchant's normal dialogue.
            if(client.phoneState == StorePhoneClient.PhoneState.Cooldown)return PhoneDialogList.GenericCooldown(client.GetLocalizedDisplayName());
            return PhoneDialogList.RevMerchantPhoneDialog();
        }},                
    };
 
}
