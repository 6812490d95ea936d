/*
 * Static factories that each return a new StoreService describing one service the store can have.
 * A service gets a display name resolved through LocHelper when the object is built, a fixed
 * string id, a cost, an unlocked flag and, for some, a tooltip key, cooldown, in-use or mandatory
 * flag. Because each call builds a fresh object, callers never share an instance. Only the power
 * service starts both unlocked and in use.
 */
using UnityEngine;
using UnityEngine.UI;
using Febucci.UI;
using Febucci.UI.Effects;
using Febucci.UI.Core;
using TMPro;
using UnityEngine.Networking;

public class StoreServiceSheet{
    /// <summary>
    /// Shared constants, public so other code can read them; CreateHypertechSmugglerService uses
    /// both, and CreateButcherHuntingService also takes its cost from
    /// HYPERTECH_SMUGGLER_SERVICE_COST.
    /// </summary>
    public const int HYPERTECH_SMUGGLER_SERVICE_COST = 500;
    public const int HYPERTECH_SMUGGLER_SERVICE_COOLDOWN = 5;
    
    public static StoreService CreatePowerService(){
        // The only factory here that sets unlocked and isUsing to true, so this service is active
        // from the start.
        return new StoreService{
            displayName = LocHelper.GetLocalizedMechanic("service_power"),
            id = "POWER_SERVICE",
            cost = 5,
            unlocked = true,
            isUsing = true,
            tooltip = "ui_info_service_power"
        };
    }
    public static StoreService CreateJanitorialService(){
        // The id strings are what identify a service, since displayName holds text localized at
        // creation and can vary by language.
        return new StoreService{
            displayName = LocHelper.GetLocalizedMechanic("service_janitorial"),
            id = "JANITORIAL_SERVICE",
            cost = 3,
            unlocked = false,
            tooltip = "ui_info_service_janitorial"
        };
    }      
    public static StoreService CreateInsuranceService(){
        return new StoreService{
            displayName = LocHelper.GetLocalizedMechanic("service_insurance"),
            id = "INSURANCE_SERVICE",
            cost = 4,
            unlocked = false,
            tooltip = "ui_info_service_insurance"
        };
    }   
    public static StoreService CreateCartelProtection(){
        // Cost 0 with isMandatory set and no tooltip key, unlike the power, janitorial and
        // insurance services.
        return new StoreService{
            displayName = LocHelper.GetLocalizedMechanic("service_cartel"),
            id = "CARTEL_PROTECTION",
            cost = 0,
            unlocked = false,
            isMandatory = true
        };
    }  
    public static StoreService CreateInspectionInformationService(){
        return new StoreService{
            displayName = LocHelper.GetLocalizedMechanic("service_inspection"),
            id = "SEC_INFORMANT",
            cost = 10,
            unlocked = false,
        };
    }
    public static StoreService CreateBuyReferalService(){
        return new StoreService{
            displayName = LocHelper.GetLocalizedMechanic("service_buy_referal"),
            id = "BUY_REFERAL",
            cost = 10,
            unlocked = false,
        };
    }
    public static StoreService CreateSellReferalService(){
        return new StoreService{
            displayName = LocHelper.GetLocalizedMechanic("service_sell_referal"),
            id = "SELL_REFERAL",
            cost = 10,
            unlocked = false,
        };
    } 
    public static StoreService CreateCriminelNetwork(){
        // Sets totalCooldown to 3; apart from the hypertech smuggler service with 5, other
        // services leave it at its default.
        return new StoreService{
            displayName = LocHelper.GetLocalizedMechanic("service_criminel_network"),
            id = "CRIMINEL_NETWORK",
            cost = 45,
            unlocked = false,
            totalCooldown = 3
        };
    }
    public static StoreService CreateCurrentConverterService(){
        return new StoreService{
            displayName = LocHelper.GetLocalizedMechanic("service_current_converter"),
            id = "CURRENT_CONVERTER_SERVICE",
            cost = 0,
            unlocked = false
        };
    }  
    public static StoreService CreateHypertechSmugglerService(){
        return new StoreService{
            displayName = LocHelper.GetLocalizedMechanic("service_hypertech_smuggler"),
            id = "HYPERTECH_SMUGGLER_SERVICE",
            cost = HYPERTECH_SMUGGLER_SERVICE_COST,
            unlocked = false,
            totalCooldown = HYPERTECH_SMUGGLER_SERVICE_COOLDOWN
        };
    }         
    public static StoreService CreateDebrisRemovalService(){
        // isUsing is set false explicitly, so the service starts not in use even after it is
        // unlocked.
        return new StoreService{
            displayName = LocHelper.GetLocalizedMechanic("service_debris_removal"),
            id = "DEBRIS_REMOVAL_SERVICE",
            cost = 50,
            unlocked = false,
            isUsing = false
        };
    }       
    public static StoreService CreateButcherHuntingService(){
        return new StoreService{
            displayName = LocHelper.GetLocalizedMechanic("service_butcher_hunting"),
            id = "BUTCHER_HUNTING_SERVICE",
            cost = HYPERTECH_SMUGGLER_SERVICE_COST,
            unlocked = false,
            isUsing = false
        };
    }   
    public static StoreService CreateWildFixerService(){
        return new StoreService{
            displayName = LocHelper.GetLocalizedMechanic("service_wild_fixer"),
            id = "WILD_FIXER",
            cost = 25,
            unlocked = false,
        };
    }                        
}
