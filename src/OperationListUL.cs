/*
 * Builds the upper-level operations as new StoreEvent objects. None of these call InitOperation,
 * so isFactionOperation stays false and sourceFaction keeps its empty default. All their price
 * entries are negative, so IsShortage returns true for each of them.
 */
using UnityEngine;

public class OperationListUL
{
    /// <summary>
    /// Entries of -25 and -10 sum to -35, which makes IsShortage return true.
    /// </summary>
    public static StoreEvent MedicalAid() 
    {
        StoreEvent mode = new StoreEvent();
        mode.identifier = "ul_medical_aid";
        mode.newsName = LocHelper.GetLocalizedMechanic("event_op_medical_aid_news");
        mode.displayName = LocHelper.GetLocalizedMechanic("event_op_medical_aid_display");
        mode.newsDescription = LocHelper.GetLocalizedMechanic("event_op_medical_aid_desc");
        mode.duration = 2;
        mode.cooldown = 5;
        mode.importance = 5;
        mode.InitNormalEvent();
        mode.revPowerMod = -10;
        mode.civilUnrestMod = -20;
        mode.upperLevelFriendlinessMod = -25;
        mode.negociationDatas.Add(new NegociationData("MEDICAL", -25, mode.newsName,mode.displayName));
        mode.negociationDatas.Add(new NegociationData("FOOD", -10, mode.newsName,mode.displayName));
        return mode;
      
    }
     /// <summary>
     /// cooldown is not set here, so it keeps the field default of 3. Entries of -50, -20 and -20
     /// sum to -90. GetEventPriceEffect prints them without a plus sign because the negative
     /// numbers already carry a minus.
     /// </summary>
     public static StoreEvent FoodDrive() 
    {
        StoreEvent mode = new StoreEvent();
        mode.identifier = "ul_food_drive";
        mode.newsName = LocHelper.GetLocalizedMechanic("event_op_food_drive_news");
        mode.displayName = LocHelper.GetLocalizedMechanic("event_op_food_drive_display");
        mode.newsDescription = LocHelper.GetLocalizedMechanic("event_op_food_drive_desc");
        mode.duration = 3;
        mode.importance = 5;
        mode.InitNormalEvent();
        mode.secPowerMod = 10;
        mode.revPowerMod = -5;
        mode.civilUnrestMod = -15;
        mode.negociationDatas.Add(new NegociationData("FOOD", -50,mode.newsName,mode.displayName));
        mode.negociationDatas.Add(new NegociationData("WATER", -20, mode.newsName,mode.displayName));
        mode.negociationDatas.Add(new NegociationData("WATER_RATION", -20,mode.newsName,mode.displayName));
        return mode;
    }
        /// <summary>
        /// This also relies on the default cooldown of 3 and has a single -40 household goods
        /// entry.
        /// </summary>
        public static StoreEvent HouseholdRelief() 
    {
        StoreEvent mode = new StoreEvent();
        mode.identifier = "ul_household_relief";
        mode.newsName = LocHelper.GetLocalizedMechanic("event_op_household_relief_news");
        mode.displayName = LocHelper.GetLocalizedMechanic("event_op_household_relief_display");
        mode.newsDescription = LocHelper.GetLocalizedMechanic("event_op_household_relief_desc");
        mode.duration = 2;
        mode.importance = 5;
        mode.InitNormalEvent();
        mode.upperLevelFriendlinessMod = -20;
        mode.civilUnrestMod = -15;
        mode.negociationDatas.Add(new NegociationData("HOUSEHOLD_GOOD", -40,mode.newsName,mode.displayName));
        return mode;
    }

}
