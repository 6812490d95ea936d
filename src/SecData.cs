/*
 * Tracks the player's illegal trade for a security investigation. Sale checks turn sold items into
 * crime amounts held in three parallel lists (type, current amount, lifetime amount), which
 * CommitCrime keeps aligned by index; water, chemical, ammo, bribe and endangerment totals
 * accumulate in separate tracker fields. OnNewDay decays the current amounts, grows evidenceLevel
 * in tiers set by their sum, and at 100 queues a security officer client through PlayerStore, with
 * state recording that one was sent. The remaining getters turn the same sums into localized text
 * for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class SecData
{
	public const String WEAPON_TRAFFICKING = "WEAPON_TRAFFICKING";

	public const String DRUG_TRAFFICKING = "DRUG_TRAFFICKING";

	public const String CARD_TRAFFICKING = "CARD_TRAFFICKING";

	public const String CONTRABAND_TRAFFICKING = "CONTRABAND_TRAFFICKING";

	public const String BRIBERY = "BRIBERY";

	public const String FRAUD = "FRAUD";

	public const String ENDANGERMENT = "ENDANGERMENT";

    public const String FENCING = "FENCING";

    public const String OPERATING_WITHOUT_LICENSE = "OPERATING_WITHOUT_LICENSE";

    public const String MANSLAUGHTER = "MANSLAUGHTER";

    public const String ENDANGERMENT_ITEM_TAG = "ENDANGERMENT_ITEM_TAG";

	/// <summary>
	/// Crime ids, one entry per distinct id; index i here matches index i in crimeAmount and
	/// crimeAmountTotal.
	/// </summary>
	[ES3Serializable]
	public List<String> crimeTypes;

	/// <summary>
	/// Current amount per crime. Daily decay, OnFixerUsed and ResetCrime lower it, and
	/// GetTotalCrimeValue sums it to drive evidence, sentence and fine.
	/// </summary>
	[ES3Serializable]
	public List<int> crimeAmount;

    /// <summary>
    /// Lifetime amount per crime. Only CommitCrime changes it in this class, so it keeps growing
    /// after the current amounts decay or reset.
    /// </summary>
    [ES3Serializable]
    public List<int> crimeAmountTotal;

	/// <summary>
	/// Investigation progress. OnNewDay raises it each day and clamps it at 100, where an officer
	/// is dispatched.
	/// </summary>
	[ES3Serializable]
	public int evidenceLevel;

	[ES3Serializable]
	public int recommendedAction;

	[ES3Serializable]
	public string assignedCaseOfficer = "None";

	[ES3Serializable]
	public int dirtyWaterTracker;

    [ES3Serializable]
    public int mislabeledWaterTracker;

    [ES3Serializable]
    public int badChemTrackerFraud;

    [ES3Serializable]
    public int badChemTrackerEndangerment;

    [ES3Serializable]
    public int bribeTracker;

    [ES3Serializable]
    public int badAmmoTracker;

    [ES3Serializable]
    public int badAmmoTrackerLegal;

    [ES3Serializable]
    public int endangermentItemTracker;

    /// <summary>
    /// 0 while no officer has been dispatched and 1 after SendOfficer queues one. ResetCrime and
    /// the re-arm check in OnNewDay set it back to 0.
    /// </summary>
    [ES3Serializable]
    public int state;

    /// <summary>The values of <see cref="state"/>.</summary>
    public enum FlagState
    {
        Clean = 0,
        OfficerSent = 1,
    }

    [ES3Serializable]
    public String note = "";

    /// <summary>
    /// The three crime lists start empty and must stay the same length, because every reader
    /// indexes them together.
    /// </summary>
    public SecData(){
		crimeTypes = new List<string>();
		crimeAmount = new List<int>();
        crimeAmountTotal = new List<int>();
    }

	/// <summary>
	/// True when the four trafficking crimes (not fencing) total more than 1000; GetAction reports
	/// this as a sting.
	/// </summary>
	public bool IsStringOperation(){
		return  GetContrabandTotalCrimeValue() > 1000;
    }

	/// <summary>
	/// Reads the current BRIBERY crime amount, not bribeTracker. At 500 or more,
	/// GetInspectorPersonality also returns 0.
	/// </summary>
	public bool IsReliableInspector(){
		return GetBriberyAmount() >= 500;
    }

	/// <summary>
	/// Sum of all trafficking types plus fencing; 1000 or more adds the extra-inspection action.
	/// </summary>
	public bool IsFrequentInspection(){
		return GetTotalTraffickingCrimes() >= 1000;
    }

	public int GetContrabandTotalCrimeValue(){
		int total = 0;
		for (int i = 0; i < crimeTypes.Count; i++) {
		  if(IsContrabandCrime(crimeTypes[i])){
				total += crimeAmount[i];
			}
		}
        return total;
    }

	public bool IsContrabandCrime(String crime){
		return crime.Equals(SecData.WEAPON_TRAFFICKING) ||  crime.Equals(SecData.DRUG_TRAFFICKING) ||  crime.Equals(SecData.CARD_TRAFFICKING) ||  crime.Equals(SecData.CONTRABAND_TRAFFICKING);
    }

    /// <summary>
    /// Each current amount first loses the tier's percentage of itself (truncated), then a flat
    /// amount, and is floored at 0. The tier is used as a 1-based index into both tables, so it
    /// must be at least 1. With an example rate of 25% and a flat 10, 200 becomes 150 and then 140,
    /// while 8 becomes 6 and then 0. Lifetime totals are untouched.
    /// </summary>
    public void OnFixerUsed(){
        int fixerTier = NetworkUpgrade.GetWildFixerTier();

        float fixerPrct = NetworkUpgradeList.WILD_FIXER_PERCENT[fixerTier - 1] / 100.0f;
        int flat = NetworkUpgradeList.WILD_FIXER_FLAT[fixerTier - 1];

        for (int i = 0; i < crimeAmount.Count; i++)
        {
            if(crimeAmount[i] > 0)
                crimeAmount[i] -= (int)(crimeAmount[i] * fixerPrct);
            else
                crimeAmount[i] = 0;
            
            crimeAmount[i] -= flat;
			if(crimeAmount[i] < 0){
				crimeAmount[i] = 0;
            }
        }
    }

    public void OnNewDay()
    {
        // Decay of 20 per crime applies only while evidence is below 80. From 80 on, amounts hold
        // until they are reset, and negative values are clamped to 0 either way.
        for (int i = 0; i < crimeAmount.Count; i++)
        {
            if(evidenceLevel < 80)
				crimeAmount[i] -= 20;
			if (crimeAmount[i] < 0)
			{
				crimeAmount[i] = 0;
			}
        }

        // Growth uses the post-decay total: nothing under 100, then 2, 6, 9, 12, 20 or 33 points
        // per day by band, and the three top bands also write a night log entry. For example, a
        // total of 900 falls in the 850–1199 band and adds 9.
        int totalCrimeValue = GetTotalCrimeValue();
        int evidenceGrowth = 0;
        if (totalCrimeValue >= 100)
        {
            if (totalCrimeValue < 300)
            {
                evidenceGrowth = 2;
            }
            else if (totalCrimeValue < 850)
            {
                evidenceGrowth = 6;
            }
            else if (totalCrimeValue < 1200)
            {
                evidenceGrowth = 9;
            }
            else if (totalCrimeValue < 1500)
            {
                evidenceGrowth = 12;
                PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("sec_data_investigation_fast"),"cc7755");
            }
            else if (totalCrimeValue < 2500)
            {
                evidenceGrowth = 20;
                PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("sec_data_investigation_very_fast"), "cc7755");
            }
            else
            {
                evidenceGrowth = 33;
                PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanic("sec_data_investigation_very_fast"), "cc7755");
            }
        }
        // Perk modifiers apply in this order: SEC_TRUSTED halves with integer division; then
        // either SEC_PRIORITY (×1.5) or, only without it, SEC_WATCHLIST (×1.2); then UL_PETITION
        // (×1.5) stacks on top. Starting from 9, trusted gives 4 and priority then gives about 6.
        if (StoreReputation.IsPerkUnlocked("SEC_TRUSTED"))
            evidenceGrowth /= 2;
        if(StoreReputation.IsPerkUnlocked("SEC_PRIORITY"))
            evidenceGrowth = RNG.MultiplyAndRound(evidenceGrowth, 1.5);
        else if(StoreReputation.IsPerkUnlocked("SEC_WATCHLIST"))
            evidenceGrowth = RNG.MultiplyAndRound(evidenceGrowth, 1.2f);
        if(StoreReputation.IsPerkUnlocked("UL_PETITION"))
            evidenceGrowth = RNG.MultiplyAndRound(evidenceGrowth, 1.5);
        evidenceLevel += evidenceGrowth;
        // SendOfficer is called on every day that evidence sits at 100, and it ignores the call
        // while state is 1. If state is set but no sentence officer waits in the future queue, the
        // client stack or the current client, state is cleared first so a lost officer is sent
        // again.
        if (evidenceLevel >= 100)
        {
            evidenceLevel = 100;
            if (state != 0 && !IsOfficerPending())
            {
                UnityEngine.Debug.Log("Sentence officer missing with an open case, re-arming dispatch");
                state = 0;
            }
            SendOfficer();
        }
    }

    /// <summary>
    /// Any of the four officer client ids counts as a pending officer in IsOfficerPending, though
    /// SendOfficer queues only the first.
    /// </summary>
    public static bool IsSentenceOfficerId(string clientId)
    {
        if (clientId == null)
            return false;
        return clientId.Equals("securityOfficer") ||
               clientId.Equals("securityOfficerFine") ||
               clientId.Equals("securityOfficerArrest") ||
               clientId.Equals("securityOfficerExecution");
    }

    /// <summary>
    /// Returns false when there is no PlayerStore. Otherwise it checks queued future clients, then
    /// the client stack, then the client currently being served.
    /// </summary>
    public bool IsOfficerPending()
    {
        PlayerStore store = PlayerStore.Instance;
        if (store == null)
            return false;
        if (store.futurStoreClientIdQueue != null)
        {
            foreach (string id in store.futurStoreClientIdQueue)
            {
                if (IsSentenceOfficerId(id))
                    return true;
            }
        }
        if (store.storeClientManager != null && store.storeClientManager.clientStack != null)
        {
            foreach (StoreClient client in store.storeClientManager.clientStack)
            {
                if (client != null && IsSentenceOfficerId(client.identifier))
                    return true;
            }
        }
        if (store.currentClientInstance != null && IsSentenceOfficerId(store.currentClientInstance.GetClientBlueprint().identifier))
            return true;
        return false;
    }

    /// <summary>
    /// Clears current amounts, evidence and dispatch state. List entries and lifetime totals are
    /// kept, so committed crime types stay listed with 0.
    /// </summary>
    public void ResetCrime(){
		for (int i = 0; i < crimeAmount.Count; i++)
		{
			crimeAmount[i] = 0;
		}
		evidenceLevel = 0;
		state = 0;
    }

    /// <summary>
    /// Queues the officer only from state 0, and only when some current crime remains, so a player
    /// whose amounts have decayed to 0 gets no visit. Setting state to 1 keeps later days from
    /// queuing a duplicate.
    /// </summary>
    public void SendOfficer()
    {
        if (state == 0)
        {
            if(GetTotalCrimeValue() <= 0){
                return;
            }
            UnityEngine.Debug.Log("Sending Officer");
            state = 1;
            PlayerStore.Instance.QueueFuturClient("securityOfficer", 0);
        }
    }

    /// <summary>
    /// Matches any id containing "TRAFFICKING" regardless of case, plus FENCING by exact match.
    /// </summary>
    public int GetTotalTraffickingCrimes(){
		int result = 0;
		for (int i = 0; i < crimeTypes.Count; i++){
			if(crimeTypes[i].ToUpperInvariant().Contains("TRAFFICKING") || crimeTypes[i].Equals(SecData.FENCING)){
				result += crimeAmount[i];
            }
		}
		return result;
    }

    /// <summary>
    /// Counts only crimes with a positive current amount; zeroed entries stay in the lists but are
    /// not counted.
    /// </summary>
    public int GetCrimeCount(){
        int total = 0;
        for (int i = 0; i < crimeAmount.Count; i++){
            if(crimeAmount[i] > 0){
                total ++;
            }
        }
        return total;
    }

    /// <summary>
    /// Returns up to three crime names, ordered by current amount from highest. Three names become
    /// first, list separator, second, and-word, third. Entries at 0 are included, and List.Sort is
    /// not stable, so ties may come out in either order.
    /// </summary>
    public String GetBiggestCrime(){
        if (crimeTypes == null || crimeAmount == null || crimeTypes.Count == 0 || crimeAmount.Count == 0)
            return LocHelper.GetLocalizedMechanic("sec_data_no_crimes");

        var sortedCrimes = new List<(string type, int amount)>();
        for (int i = 0; i < crimeTypes.Count; i++)
            sortedCrimes.Add((crimeTypes[i], crimeAmount[i]));

        sortedCrimes.Sort((a, b) => b.amount.CompareTo(a.amount));

        var topCount = Math.Min(3, sortedCrimes.Count);
        var result = new List<string>();

        for (int i = 0; i < topCount; i++)
            result.Add(GetCrimeString(sortedCrimes[i].type));

        if(result.Count == 1)
            return result[0];
        else if(result.Count == 2)
            return result[0] + LocHelper.GetLocalizedMechanic("sec_data_and") + result[1];
        else if(result.Count == 3)
            return result[0] + LocHelper.GetLocalizedMechanic("sec_data_list_sep") + result[1] + LocHelper.GetLocalizedMechanic("sec_data_and") + result[2];

        return "ERROR";
    }

    /// <summary>
    /// Sum of current amounts only. The other methods compare this value against their 100, 300,
    /// 850, 1200, 1500 and 2500 bands.
    /// </summary>
    public int GetTotalCrimeValue(){
        int total = 0;
        foreach (var item in crimeAmount)
        {
            total += item;
        }
        return total;
    }

    /// <summary>
    /// Shows not applicable below a total of 100 even if evidence has built up; otherwise it shows,
    /// for example, "45/100".
    /// </summary>
    public String GetEvidenceLevelDisplay()
    {
        if (GetTotalCrimeValue() < 100 || evidenceLevel < 0)
            return LocHelper.GetLocalizedMechanic("sec_data_not_applicable");
        return evidenceLevel.ToString() + "/100";
    }

    /// <summary>
    /// Bands on the current total: under 100 not applicable, 100–299 fine, 300–1499 incarceration,
    /// and 1500 and up execution.
    /// </summary>
    public string GetProjectedSentence(){
        int totalValue = GetTotalCrimeValue();
        if (totalValue < 100)
            return LocHelper.GetLocalizedMechanic("sec_data_not_applicable");
        if (totalValue < 300)
            return LocHelper.GetLocalizedMechanic("sec_data_sentence_fine");
        if (totalValue < 1500)
            return LocHelper.GetLocalizedMechanic("sec_data_sentence_incarceration");
        return LocHelper.GetLocalizedMechanic("sec_data_sentence_execution");
    }

    /// <summary>
    /// Joins every action that applies with a bare comma, or returns an empty string when none
    /// applies.
    /// </summary>
    public string GetAction()
    {
		List<string> actions = new List<string>();
		if (IsReliableInspector())
		{
			actions.Add(LocHelper.GetLocalizedMechanic("sec_data_action_reliable_inspector"));
		}
		if (IsFrequentInspection())
		{
			actions.Add(LocHelper.GetLocalizedMechanic("sec_data_action_additional_inspection"));
		}
		if (IsStringOperation()){
			actions.Add(LocHelper.GetLocalizedMechanic("sec_data_action_sting"));
		}
		return String.Join(",", actions);
	}

    /// <summary>
    /// A reliable inspector yields 0; otherwise the value comes from RNG.GetRandomInt(0, 2).
    /// </summary>
    public int GetInspectorPersonality(){
        if (IsReliableInspector())
            return 0;
        return RNG.GetRandomInt(0, 2);
    }

	/// <summary>
	/// Linear search by exact id; returns -1 when the crime was never committed.
	/// </summary>
	public int GetCrimeIndex(string crimeID)
	{
		for (int i = 0; i < crimeTypes.Count; i++)
		{
			if (crimeTypes[i].Equals(crimeID))
			{
				return i;
			}
		}
		return -1;
    }

	public int GetBriberyAmount(){
		for (int i = 0; i < crimeTypes.Count; i++)
		{
			if (crimeTypes[i].Equals(SecData.BRIBERY))
			{
				return crimeAmount[i];
			}
		}
		return 0;
    }

	/// <summary>
	/// Investigation stage: none below a total of 100, investigation under 90 evidence, planning
	/// from 90 to 99, and execute at 100.
	/// </summary>
	public String GetOperation(){
		if( GetTotalCrimeValue() < 100 || evidenceLevel < 0){
			return LocHelper.GetLocalizedMechanic("sec_data_none");
		}
		if(evidenceLevel < 90){
			return LocHelper.GetLocalizedMechanic("sec_data_operation_investigation");
		} else if(evidenceLevel < 100){
			return LocHelper.GetLocalizedMechanic("sec_data_operation_planning");
		} else  {
			return LocHelper.GetLocalizedMechanic("sec_data_operation_execute");
        }
    }

    /// <summary>
    /// The caller passes the total in. Because the first band is inclusive, exactly 100 gives none.
    /// The ranges 101–299, 300–849, 850–1499, 1500–2499 and 2500 up each map to a named officer.
    /// </summary>
    public String GetCaseOfficer(int totalCrimeValue){
        if(totalCrimeValue <= 100){
            return LocHelper.GetLocalizedMechanic("sec_data_none");
        }
        else if(totalCrimeValue < 300){
            return LocHelper.GetLocalizedMechanic("sec_data_officer_jeff");
        }
        else if(totalCrimeValue < 850){
            return LocHelper.GetLocalizedMechanic("sec_data_officer_valentine");
        }
        else if(totalCrimeValue < 1500){
            return LocHelper.GetLocalizedMechanic("sec_data_officer_huang");
        }
        else if(totalCrimeValue < 2500){
            return LocHelper.GetLocalizedMechanic("sec_data_officer_page");
        }
        else {
            return LocHelper.GetLocalizedMechanic("sec_data_officer_carlson");
        }
    }

    /// <summary>
    /// Writes one line per crime with a positive current amount, with a credit sprite tag after the
    /// number, then the localized total line when the total is positive. It returns an empty string
    /// when there is nothing to list.
    /// </summary>
    public String GetSuspectedCrimeDisplay()
    {
        String result = "";
		for (int i = 0; i < crimeAmount.Count; i++)
		{
			if (crimeAmount[i] > 0){
				result += GetCrimeString(crimeTypes[i]) + " (" +crimeAmount[i].ToString() + "<sprite name=\"c\" tint=1 >)\n";
            }
		}
		int total = GetTotalCrimeValue();
        if(total > 0){
			result += LocHelper.GetLocalizedMechanic("sec_data_total_display", total);
		}
		return result;
    }

    /// <summary>
    /// Maps each known id to its localized name; unknown ids fall back to the generic other-crime
    /// text.
    /// </summary>
    public String GetCrimeString(String crimeID){
        if (crimeID.Equals(SecData.WEAPON_TRAFFICKING))
        {
            return LocHelper.GetLocalizedMechanic("sec_data_crime_weapon");
        }
        else if (crimeID.Equals(SecData.DRUG_TRAFFICKING))
        {
            return LocHelper.GetLocalizedMechanic("sec_data_crime_drug");
        }
        else if (crimeID.Equals(SecData.CARD_TRAFFICKING))
        {
            return LocHelper.GetLocalizedMechanic("sec_data_crime_card");
        }
        else if (crimeID.Equals(SecData.CONTRABAND_TRAFFICKING))
        {
            return LocHelper.GetLocalizedMechanic("sec_data_crime_contraband");
        }
        else if (crimeID.Equals(SecData.BRIBERY))
        {
            return LocHelper.GetLocalizedMechanic("sec_data_crime_bribery");
        }
        else if (crimeID.Equals(SecData.FRAUD))
        {
            return LocHelper.GetLocalizedMechanic("sec_data_crime_fraud");
        }
        else if (crimeID.Equals(SecData.ENDANGERMENT))
        {
            return LocHelper.GetLocalizedMechanic("sec_data_crime_endangerment");
        }
        else if (crimeID.Equals(SecData.FENCING))
        {
            return LocHelper.GetLocalizedMechanic("sec_data_crime_fencing");
        }
        else if (crimeID.Equals(SecData.OPERATING_WITHOUT_LICENSE))
        {
            return LocHelper.GetLocalizedMechanic("sec_data_crime_no_license");
        }
        else if (crimeID.Equals(SecData.MANSLAUGHTER))
        {
            return LocHelper.GetLocalizedMechanic("sec_data_crime_manslaughter");
        }
        return LocHelper.GetLocalizedMechanic("sec_data_crime_other");
    }

	/// <summary>
	/// Perks scale the amount before it is stored: intimidating ×0.67, blabbermouth ×1.33, and both
	/// together apply in that order (300 → 201 → about 267). An existing id adds to both its
	/// current and lifetime amount. A new id is appended to all three lists at once, which keeps
	/// them aligned, and a zero amount still creates that entry.
	/// </summary>
	public void CommitCrime(String crimeID, int amount)
	{
        if(StartingPerk.IsIntimidating()){
            amount = RNG.MultiplyAndRound(amount, 0.67f);
        }
        if(StartingPerk.IsBlabbermouth()){
            amount = RNG.MultiplyAndRound(amount, 1.33f);
        }

        int index = crimeTypes.IndexOf(crimeID);
        if (index != -1)
        {
            crimeAmount[index] += amount;
            crimeAmountTotal[index] += amount;
        }
        else
        {
            crimeTypes.Add(crimeID);
            crimeAmount.Add(amount);
            crimeAmountTotal.Add(amount);
        }
    }

	/// <summary>
	/// Raises only the separate bribe tracker; the BRIBERY crime read by GetBriberyAmount goes
	/// through CommitCrime.
	/// </summary>
	public void CommitBribery(int amount){
		bribeTracker += amount;
	}

	public void SellDirtyWater(int volumeML){
		dirtyWaterTracker += volumeML;
	}


    public void SellMislabeledWater(int volumeML){
        mislabeledWaterTracker += volumeML;
        UnityEngine.Debug.Log(mislabeledWaterTracker.ToString() + " ml of mislabeled water sold tracked.");
    }

    /// <summary>
    /// Every bad ammo sale adds to badAmmoTracker; sales not flagged as an illegal deal also add to
    /// badAmmoTrackerLegal.
    /// </summary>
    public void SellBadAmmo(int value, bool isIllegalDeal = false){
        if(!isIllegalDeal){
            badAmmoTrackerLegal += value;
        }
        badAmmoTracker += value;
    }

	/// <summary>
	/// Skipped for clients flagged isNoContributeToEvidence. One item can count twice: as fencing
	/// if stolen, and as trafficking if contraband.
	/// </summary>
	public void CheckSoldContraband(GameItem gameItem, StoreClient client)
	{
        if (client != null && client.isNoContributeToEvidence)
            return;
		if (gameItem.IsTag("STOLEN_TAG"))
		{
            // The fencing value is the negotiated price scaled by the item's stolen percentage,
            // then by faction. For example, a price of 200 with STOLEN_VALUE_INT 50 gives 100,
            // which the black market halves to 50.
            int stolenAmount = gameItem.GetTagReadonly("STOLEN_VALUE_INT").GetInt(); 
			int fencing = (int)gameItem.GetNegociatedValue();
			fencing = RNG.MultiplyAndRound(fencing, stolenAmount / 100.0f);
            fencing = ApplyCrimeModifier(client, fencing);
			CommitCrime(SecData.FENCING, fencing);
        }
		if (gameItem.IsTag("CONTRABAND_ITEM_TAG"))
		{
			int contrabandTraffick = (int)gameItem.GetNegociatedValue();
			if(client != null)
                contrabandTraffick = ApplyCrimeModifier(client, contrabandTraffick);
            // The item type picks the trafficking category; anything not a substance, weapon or
            // access card falls to general contraband.
            if (gameItem.IsGameItemType("SUBSTANCE"))
			{
				CommitCrime(SecData.DRUG_TRAFFICKING, contrabandTraffick);
			}
			else if (gameItem.IsGameItemType("WEAPON"))
			{
				CommitCrime(SecData.WEAPON_TRAFFICKING, contrabandTraffick);
			}
			else if (gameItem.IsGameItemType("ACCESS_CARD"))
			{
				CommitCrime(SecData.CARD_TRAFFICKING, contrabandTraffick);
			}
			else
			{
				CommitCrime(SecData.CONTRABAND_TRAFFICKING, contrabandTraffick);

            }
		}
    }

    /// <summary>
    /// Adds the negotiated price to endangermentItemTracker only; it does not enter the crime lists
    /// or the total.
    /// </summary>
    public void CheckSoldEndangermentItem(GameItem gameItem, StoreClient client)
    {
        if (client != null && client.isNoContributeToEvidence)
            return;
        if (!gameItem.IsTag(SecData.ENDANGERMENT_ITEM_TAG))
            return;
        int endangermentValue = (int)gameItem.GetNegociatedValue();
        endangermentItemTracker += endangermentValue;
    }

    /// <summary>
    /// Uses the same fencing formula as a stolen sale, but takes the faction from the given faction
    /// id instead of a client.
    /// </summary>
    public void CheckDeliveredStolen(GameItem gameItem, int value, String factionId){

        if (!gameItem.IsTag("STOLEN_TAG"))
            return;
        int stolenAmount = gameItem.GetTagReadonly("STOLEN_VALUE_INT").GetInt();
        value = RNG.MultiplyAndRound(value, stolenAmount / 100.0f);
        value = ApplyCrimeModifier(factionId, value);
        CommitCrime(SecData.FENCING, value);
    }

    /// <summary>
    /// A null client leaves the value unchanged.
    /// </summary>
    public int ApplyCrimeModifier(StoreClient client, int value){
        if(client == null)
            return value;
        return ApplyCrimeModifier(client.clientFaction, value);
    }

    /// <summary>
    /// Uses integer division, so 100 becomes 50 for the black market and 33 for the revolution. The
    /// lower level halves only with the LLTIGHTLIPS perk, and the cartel yields 0. Any other
    /// faction, including null, keeps the full value.
    /// </summary>
    public int ApplyCrimeModifier(String factionId, int value){
        if(factionId == "FACTION_BLACK_MARKET")
            return value / 2;
        else if(factionId == "FACTION_REVOLUTION")
			return value / 3;
        else if (factionId == "FACTION_LOWER_LEVEL" && StoreReputation.IsPerkUnlocked("LLTIGHTLIPS"))
			return value / 2;
		else if(factionId == "FACTION_CARTEL")
            return 0;
		return value;
    }

    /// <summary>
    /// Checks only non-empty liquid containers and ignores tourist buyers. The bad volume is
    /// current capacity times the weight: 500 ml of ghostwater labelled pure gives 500 × 4 = 2000
    /// in the dirty-water tracker. Other mislabels go to the mislabeled tracker.
    /// </summary>
    public void CheckSoldDirtyWater(GameItem gameItem, StoreClient client){
        if(gameItem.IsTag("LIQUID_CONTAINER_TAG") && !WaterHelper.IsEmpty(gameItem)){
            ItemFeature waterFeature = WaterFeatureHelper.GetWaterFeature(gameItem);
            if (waterFeature == null || (client != null && client.IsFaction("FACTION_TOURIST")))
                return;
            bool isGhostwater = false;
            float weightCorrupt = GetMislabeledWaterWeight(waterFeature, out isGhostwater);
            if (weightCorrupt <= 0)
                return;
            UnityEngine.Debug.Log("Sold unexposed mislabeled/dangerous water! " + waterFeature.GetBaseRealDisplay()
                + " labelled " + waterFeature.GetBaseFakeDisplay());

            int volumeBadWaterML = (int)(WaterHelper.GetCurrentCapacityML(gameItem) * weightCorrupt);
            if (isGhostwater)
            {
                SellDirtyWater(volumeBadWaterML);
            }
            else
            {
                SellMislabeledWater(volumeBadWaterML);
            }
        }
    }

    /// <summary>
    /// Returns 0 when the feature is exposed or its label matches the contents. Ghostwater sold as
    /// base, high-quality or pure weighs 1, 2 or 4 and sets isGhostwater. Gutterflow as rust weighs
    /// 0.25, base as high-quality or pure weighs 1 or 2, high-quality as pure weighs 1.5, and any
    /// other pair weighs 0.
    /// </summary>
    public static float GetMislabeledWaterWeight(ItemFeature itemFeature, out bool isGhostwater)
    {
        isGhostwater = false;
        if (itemFeature == null || itemFeature.IsExposed() || itemFeature.IsFeatureMatch())
            return 0f;
        String realDisplay = itemFeature.GetBaseRealDisplay();
        String fakeDisplay = itemFeature.GetBaseFakeDisplay();
        if (realDisplay.Equals(WaterFeatureHelper.GHOSTWATER_DISPLAY))
        {
            isGhostwater = true;
            if (fakeDisplay.Equals(WaterFeatureHelper.BASE_WATER_DISPLAY))
                return 1f;
            if (fakeDisplay.Equals(WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY))
                return 2f;
            if (fakeDisplay.Equals(WaterFeatureHelper.PURE_WATER_DISPLAY))
                return 4f;
            return 0f;
        }
        if (realDisplay.Equals(WaterFeatureHelper.GUTTERFLOW_WATER_DISPLAY) && fakeDisplay.Equals(WaterFeatureHelper.RUST_WATER_DISPLAY))
            return 0.25f;
        if (realDisplay.Equals(WaterFeatureHelper.BASE_WATER_DISPLAY))
        {
            if (fakeDisplay.Equals(WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY))
                return 1f;
            if (fakeDisplay.Equals(WaterFeatureHelper.PURE_WATER_DISPLAY))
                return 2f;
        }
        if (realDisplay.Equals(WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY) && fakeDisplay.Equals(WaterFeatureHelper.PURE_WATER_DISPLAY))
            return 1.5f;
        return 0f;
    }

    /// <summary>
    /// For narcotics, the euphoria level is subtracted from the feedback level first. A result of 1
    /// to 3 adds the negotiated price to the fraud tracker, above 3 adds twice the price to the
    /// endangerment tracker, and 0 or below adds nothing.
    /// </summary>
    public void CheckSoldChem(GameItem gameItem, SoldItem soldItem){
        int feedbackLevel = ChemicalFeedbackHelper.GetItemFeedbackLevel(gameItem);
        if(ChemicalFeedbackHelper.IsNarcotic(gameItem))
            feedbackLevel-= ChemicalFeedbackHelper.GetEuphoriaLevel(gameItem);
        if (feedbackLevel > 0){
            if (feedbackLevel <= 3){
                badChemTrackerFraud += (int)gameItem.GetNegociatedValue();
            }
            else
            {
                badChemTrackerEndangerment += (int)gameItem.GetNegociatedValue() * 2;
            }
        }
    }

    /// <summary>
    /// The fine equals the current crime total, with no separate scaling.
    /// </summary>
    public int GetFineValue(){
        return GetTotalCrimeValue();
    }
}
