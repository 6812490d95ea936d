/// <summary>
/// Each public method turns one night event into a localized message from LocHelper and appends it
/// to the log through PlayerStore.Instance.AddNightLog, so every logging call relies on that
/// instance being set. Some methods pass one of three hex strings ("cc7755", "9c3738", "5c6f46") as
/// a second argument, and others pass only the message. Parameterized methods hand their argument
/// to the localizer with the key. GetGarbageDescription returns text instead of logging it. The
/// power methods can skip their entry depending on perk and upgrade checks, and the faction method
/// picks its key from a fixed table.
/// </summary>
public class NightLog
{
    public static void AugLeftAlive()
    {
        // "cc7755" is the tag that most warning-style entries in this class share, including the
        // inspection warnings, power-off and the storefront notices.
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_aug_left_alive"), "cc7755");
    }

    public static void AddNewPromotionalOffer()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_promo_offer"));
    }

    public static void BuyerReferral()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_buyer_referral"));
    }

    public static void SellerReferral()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_seller_referral"));
    }

    public static void CriminalNetwork()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_criminal_network"));
    }
    
    /// <summary>
    /// The three inspection methods use separate keys for two days out, tomorrow and imminent, and
    /// only the last two pass "cc7755".
    /// </summary>
    public static void InspectionWarningIn2Days()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_inspection_2days"));
    }
    
    public static void InspectionWarningTomorrow()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_inspection_tomorrow"), "cc7755");
    }

    public static void InspectionWarningImminent()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_inspection_imminent"), "cc7755");
    }

    /// <summary>
    /// "9c3738" is shared with the after-hours debuff, faction vandalism and the two burglary
    /// losses that had no insurance.
    /// </summary>
    public static void AugIncoming()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_aug_incoming"), "9c3738");
    }

    public static void WantedPersonVisited(string name)
    {
        // The visitor's name goes to the localizer as an argument instead of being joined onto the
        // message here.
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_wanted_visited", name));
    }

    public static void UpgradeTip()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_upgrade_tip"));
    }

    public static void StingOperationWarning()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_sting_warning"));
    }

    public static void SecurityInvestigationNearComplete()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_investigation_near"), "cc7755");
    }

    /// <summary>
    /// "5c6f46" is shared with the faction operation date, contact readiness and bypassed blackout
    /// entries.
    /// </summary>
    public static void AgoraphobiaReady()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_agoraphobia_ready"), "5c6f46");
    }

    public static void AfterhourDebuff()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_afterhour_debuff"), "9c3738");
    }

    public static void FixerUsed()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_fixer_used"));
    }

    public static void StorefrontNotCleaned(string additional)
    {
        // The caller's extra text is handed to the localizer together with the key.
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_storefront_not_cleaned", additional), "cc7755");
    }

    public static void StorefrontClean()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_storefront_clean"));
    }

    public static void VandalismCleaned()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_vandalism_cleaned"));
    }

    /// <summary>
    /// The levels split into four bands: up to 2 is clean, 3 to 5 is some, 6 to 8 is a lot, and 9
    /// or more is extreme. For example, 5 gives "some" and 6 gives "a lot", and any negative level
    /// counts as clean.
    /// </summary>
    public static string GetGarbageDescription(int garbageLevel)
    {
        if (garbageLevel <= 2) return LocHelper.GetLocalizedMechanic("mech_nightlog_garbage_clean");
        if (garbageLevel <= 5) return LocHelper.GetLocalizedMechanic("mech_nightlog_garbage_some");
        if (garbageLevel <= 8) return LocHelper.GetLocalizedMechanic("mech_nightlog_garbage_lot");
        return LocHelper.GetLocalizedMechanic("mech_nightlog_garbage_extreme");
    }

    public static void PowerOff()
    {
        // With the makeshift reactor perk no power-off entry is written at all.
        if (StartingPerk.IsMakeshiftReactor()) return;
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_power_off"), "cc7755");
    }

    public static void PowerOn()
    {
        // The power-on entry is skipped under either condition, so with power hijack unlocked but
        // no reactor perk, PowerOff still logs while PowerOn stays silent.
        if (NetworkUpgrade.IsPowerHijackUnlocked() || StartingPerk.IsMakeshiftReactor()) return;
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_power_on"));
    }

    public static void CartelProtectionActive()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_cartel_protection"));
    }

    public static void InsuranceUnpaid(int dayWithoutInsurance)
    {
        // The count of days without insurance is passed as a localization argument. The value is
        // not checked, so zero or a negative number still goes through.
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_insurance_unpaid", dayWithoutInsurance));
    }

    public static void BurglaryGrace(int nightsLeft)
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_burglary_grace", nightsLeft));
    }

    public static void BurglaryAlarmStopped()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_burglary_alarm_stopped"));
    }

    /// <summary>
    /// The failed-alarm and no-alarm burglary entries both name the lost item and use "9c3738",
    /// while BurglaryInsured passes no tag.
    /// </summary>
    public static void BurglaryAlarmFailed(string itemName)
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_burglary_alarm_failed", itemName), "9c3738");
    }

    public static void BurglaryNoAlarm(string itemName)
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_burglary_no_alarm", itemName), "9c3738");
    }

    public static void AlarmNoPower(int energyUsage)
    {
        // This is the only call that supplies inline fallback text with a {0} slot next to the
        // key, and the per-night energy draw is passed with it.
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanicOrDefault(
            "mech_nightlog_alarm_no_power",
            "The security alarm did not arm: its cell cannot supply the {0} kJ it draws per night.",
            energyUsage), "cc7755");
    }

    public static void InsurancePaid()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_insurance_paid"));
    }

    public static void BurglaryInsured(string itemName)
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_burglary_insured", itemName));
    }

    public static void VandalizedByFaction(string factionId)
    {
        string key;
        // Matching is exact and case-sensitive, so an unknown faction ID, a differently cased one
        // or null falls to the generic key. Every branch logs with the same "9c3738" tag.
        switch (factionId)
        {
            case "FACTION_LOWER_LEVEL": key = "mech_nightlog_vandalized_lower"; break;
            case "FACTION_SECURITY": key = "mech_nightlog_vandalized_security"; break;
            case "FACTION_UPPER_LEVEL": key = "mech_nightlog_vandalized_upper"; break;
            case "FACTION_REVOLUTION": key = "mech_nightlog_vandalized_revolution"; break;
            case "FACTION_CARTEL": key = "mech_nightlog_vandalized_cartel"; break;
            default: key = "mech_nightlog_vandalized_generic"; break;
        }
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic(key), "9c3738");
    }

    public static void StoreStillVandalized()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_store_vandalized"), "cc7755");
    }

    public static void FactionOperationDateShared()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_faction_op_date"), "5c6f46");
    }

    public static void ContactReady(string contactName)
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_contact_ready", contactName), "5c6f46");
    }

    public static void BlackoutBypassed()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_blackout_bypassed"), "5c6f46");
    }

    /// <summary>
    /// BlackoutActive uses the warning tag "cc7755", while BlackoutBypassed above uses "5c6f46".
    /// </summary>
    public static void BlackoutActive()
    {
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_blackout_active"), "cc7755");
    }
}
