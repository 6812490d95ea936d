/// <summary>
/// The shipped afterhour events.
///
/// SCHEDULED, weekly:
/// <list type="bullet">
/// <item><description><see cref="FRESH_DUMP"/> — Wednesday at the dumping ground: less junk, more injuries.</description></item>
/// <item><description><see cref="SPECIAL_STOCK"/> / <see cref="JACKSON_CLOSED"/> — Monday at Dr. Jackson: rare stock at higher
/// prices once the special stock upgrade is unlocked, otherwise closed.</description></item>
/// <item><description><see cref="JACKSON_DISCOUNT"/> — Sunday at Dr. Jackson: lower prices.</description></item>
/// <item><description><see cref="FRESH_RESTOCK"/> — Friday at the Commissary: a bigger restock.</description></item>
/// </list>
///
/// Without a schedule or daily chance, started by other code:
/// <list type="bullet">
/// <item><description><see cref="COMMISSARY_BURGLARY"/> — reduced stock at the Commissary.</description></item>
/// <item><description><see cref="GEORGIO_ASSISTANCE"/> — extra scavenging attempts and no injuries at the dumping ground.</description></item>
/// </list>
/// Mod-extensible: <c>AfterhourEvents.Register(new AfterhourEventDefinition {...}.AddEffect(...))</c>.
/// </summary>
public static class VanillaAfterhourEvents
{
    public const string FRESH_DUMP = "fresh_dump";
    /// <summary>
    /// A negative value lowers the dial; the effect text shows the negated value, 50.
    /// </summary>
    public const float FRESH_DUMP_JUNK_CHANGE = -50f;
    public const float FRESH_DUMP_INJURY_CHANGE = 25f;
    public const AfterhourWeekday FRESH_DUMP_DAY = AfterhourWeekday.Wednesday;

    public const string SPECIAL_STOCK = "special_stock";
    /// <summary>Added to the sell price at Dr. Jackson while the special stock runs.</summary>
    public const float SPECIAL_STOCK_PRICE_CHANGE = 150f;
    public const AfterhourWeekday SPECIAL_STOCK_DAY = AfterhourWeekday.Monday;

    public const string JACKSON_CLOSED = "jackson_closed";
    public const string JACKSON_DISCOUNT = "jackson_discount";
    public const float JACKSON_DISCOUNT_CHANGE = -10f;
    public const AfterhourWeekday JACKSON_DISCOUNT_DAY = AfterhourWeekday.Sunday;

    public const string COMMISSARY_BURGLARY = "commissary_burglary";

    public const string FRESH_RESTOCK = "fresh_restock";
    public const float FRESH_RESTOCK_PERCENT_OF_MAX = 35f;
    public const AfterhourWeekday FRESH_RESTOCK_DAY = AfterhourWeekday.Friday;

    public const string GEORGIO_ASSISTANCE = "georgio_assistance";
    /// <summary>Extra scavenging attempts while the event runs.</summary>
    public const int GEORGIO_EXTRA_ATTEMPTS = 5;
    /// <summary>
    /// With no schedule and a 0% chance, this event runs only when other code starts it.
    /// </summary>
    public const int GEORGIO_DAYS = 1;
    /// <summary>Never rolls on its own.</summary>
    public const float GEORGIO_DAILY_CHANCE = 0f;
    public const int GEORGIO_PAID_DAYS = 3;
    public const int GEORGIO_PAID_PRICE = 50;

    public static void RegisterAll()
    {
        AfterhourEventDefinition freshDump = new AfterhourEventDefinition
        {
            id = FRESH_DUMP,
            locationId = AfterhourLocation.DUMPING_GROUND,
            title = () => LocHelper.GetLocalizedMechanic("mech_afterhour_event_fresh_dump_title"),
            description = () => LocHelper.GetLocalizedMechanic("mech_afterhour_event_fresh_dump_desc"),
            durationDays = 1,
        }.Every(AfterhourWeekday.Wednesday);
        // AddEffect and Every return the definition, so the calls chain straight into Register.
        AfterhourEvents.Register(freshDump
            .AddEffect(() => LocHelper.GetLocalizedMechanic("mech_afterhour_effect_junk_less", -FRESH_DUMP_JUNK_CHANGE),
                "junk_chance", FRESH_DUMP_JUNK_CHANGE, AfterhourEffectPolarity.Good)
            .AddEffect(() => LocHelper.GetLocalizedMechanic("mech_afterhour_effect_injury_more", FRESH_DUMP_INJURY_CHANGE),
                "injury_chance", FRESH_DUMP_INJURY_CHANGE, AfterhourEffectPolarity.Bad));

        AfterhourEventDefinition georgioAssistance = new AfterhourEventDefinition
        {
            id = GEORGIO_ASSISTANCE,
            locationId = AfterhourLocation.DUMPING_GROUND,
            title = () => LocHelper.GetLocalizedMechanic("mech_afterhour_event_georgio_title"),
            description = () => LocHelper.GetLocalizedMechanic("mech_afterhour_event_georgio_desc"),
            durationDays = GEORGIO_DAYS,
            dailyChancePercent = GEORGIO_DAILY_CHANCE,
        }.AddEffect(() => LocHelper.GetLocalizedMechanic("mech_afterhour_effect_no_injuries"),
                "injury_immunity", 1f, AfterhourEffectPolarity.Good);
        // Two dials at once: injury_immunity is set to 1 and scav_attempts is raised by 5.
        AfterhourEvents.Register(georgioAssistance
            .AddEffect(() => LocHelper.GetLocalizedMechanic("mech_afterhour_effect_extra_attempts", GEORGIO_EXTRA_ATTEMPTS),
                "scav_attempts", GEORGIO_EXTRA_ATTEMPTS, AfterhourEffectPolarity.Good));

        // Shares Monday with SPECIAL_STOCK. Their canStart conditions are opposites, so only one
        // of them starts each Monday. This one is registered first, so it is tried first.
        AfterhourEvents.Register(new AfterhourEventDefinition
        {
            id = JACKSON_CLOSED,
            locationId = AfterhourLocation.DR_JACKSON,
            title = () => LocHelper.GetLocalizedMechanic("mech_afterhour_event_jackson_closed_title"),
            description = () => LocHelper.GetLocalizedMechanic("mech_afterhour_event_jackson_closed_desc"),
            durationDays = 1,
            closesLocation = true,
            toneOverride = AfterhourEventTone.Bad,
            // Closed only until the special stock upgrade is unlocked.
            canStart = () => !NetworkUpgrade.IsUnlocked("JACKSON_SPECIAL_STOCK"),
        }.Every(AfterhourWeekday.Monday));

        AfterhourEventDefinition specialStock = new AfterhourEventDefinition
        {
            id = SPECIAL_STOCK,
            locationId = AfterhourLocation.DR_JACKSON,
            title = () => LocHelper.GetLocalizedMechanic("mech_afterhour_event_special_stock_title"),
            durationDays = 1,
            canStart = () => NetworkUpgrade.IsUnlocked("JACKSON_SPECIAL_STOCK"),
        }.Every(AfterhourWeekday.Monday);
        // The rare stock line names no dial and carries 0. The price line adds 150 to
        // inventor_sell_price.
        AfterhourEvents.Register(specialStock
            .AddEffect(() => LocHelper.GetLocalizedMechanic("mech_afterhour_effect_rare_stock"), null, 0f, AfterhourEffectPolarity.Good)
            .AddEffect(() => LocHelper.GetLocalizedMechanic("mech_afterhour_effect_prices_higher", SPECIAL_STOCK_PRICE_CHANGE),
                "inventor_sell_price", SPECIAL_STOCK_PRICE_CHANGE, AfterhourEffectPolarity.Bad));

        // Same dial as the special stock, at -10 on Sundays; if both were running they would add
        // up to +140.
        AfterhourEvents.Register(new AfterhourEventDefinition
        {
            id = JACKSON_DISCOUNT,
            locationId = AfterhourLocation.DR_JACKSON,
            title = () => LocHelper.GetLocalizedMechanic("mech_afterhour_event_discount_title"),
            durationDays = 1,
        }.Every(AfterhourWeekday.Sunday)
            .AddEffect(() => LocHelper.GetLocalizedMechanic("mech_afterhour_effect_prices_lower", -JACKSON_DISCOUNT_CHANGE),
                "inventor_sell_price", JACKSON_DISCOUNT_CHANGE, AfterhourEffectPolarity.Good));

        // With no schedule and no chance, only other code starts it.
        AfterhourEvents.Register(new AfterhourEventDefinition
        {
            id = COMMISSARY_BURGLARY,
            locationId = AfterhourLocation.COMMISSARY,
            title = () => LocHelper.GetLocalizedMechanic("mech_afterhour_event_burglary_title"),
            description = () => LocHelper.GetLocalizedMechanic("mech_afterhour_event_burglary_desc"),
            durationDays = 1,
        }.AddEffect(() => LocHelper.GetLocalizedMechanic("mech_afterhour_effect_reduced_stock"), null, 0f, AfterhourEffectPolarity.Bad));

        AfterhourEventDefinition freshRestock = new AfterhourEventDefinition
        {
            id = FRESH_RESTOCK,
            locationId = AfterhourLocation.COMMISSARY,
            title = () => LocHelper.GetLocalizedMechanic("mech_afterhour_event_fresh_restock_title"),
            durationDays = 1,
        }.Every(AfterhourWeekday.Friday);
        // While this runs, 35 is added to the commissary_restock_percent_of_max dial.
        AfterhourEvents.Register(freshRestock.AddEffect(
            () => LocHelper.GetLocalizedMechanic("mech_afterhour_effect_restock_percent", FRESH_RESTOCK_PERCENT_OF_MAX),
            "commissary_restock_percent_of_max", FRESH_RESTOCK_PERCENT_OF_MAX, AfterhourEffectPolarity.Good));
    }

    /// <summary>Network upgrade hook — a running closed event at Dr. Jackson is replaced by the special stock.</summary>
    public static void OnSpecialStockUnlocked()
    {
        // Only a running closure is swapped, so an unlock on a day without one starts nothing.
        if (!AfterhourEvents.IsActive(JACKSON_CLOSED)) return;
        // Ended first so that its onEnd runs and its slot under any concurrency cap is free before
        // the start.
        AfterhourEvents.End(JACKSON_CLOSED);
        // Start does not check canStart. It runs for the default one day, so it ends today.
        AfterhourEvents.Start(SPECIAL_STOCK);
    }
}
