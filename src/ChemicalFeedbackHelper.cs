/*
 * Judges how a sold chemical item will be received and queues the customer's reaction. Each item
 * carries an intent stored as an integer tag. The lethality, toxicity and euphoria checks each sum
 * the item's stored amount of every liquid in Liquid.Liquids times that liquid's weight, then
 * compare the sum with the class thresholds. GetItemFeedbackLevel turns those checks into a
 * numeric grade. GenerateReaction picks localized lines and a reputation change, then queues a
 * returning client, a hand note on the store table, or a feedback client on PlayerStore.Instance's
 * chemical feedback stack.
 */
using System;
using System.Collections.Generic;
using UDebug = UnityEngine.Debug;

    public class ChemicalFeedbackHelper
    {

        public enum ReactionType
        {
            NONE,
            POSITIVE,
            NEGATIVE,
            NEUTRAL
        }

        public enum ReactionSeverity
        {
            NONE,
            MINOR,
            MODERATE,
            SEVERE
        }

        /// <summary>
        /// The intent is stored in the item tag as its integer value, so reordering or inserting
        /// members changes what already-tagged items decode to.
        /// </summary>
        public enum ChemicalIntent
        {
            NONE,
            HYDRATION,
            NUTRITION,
            NARCOTIC,
            MEDICAL,
            POISON,
            BIRTH_CONTROL,
            SYNAPREST
        }

        /// <summary>
        /// Tag key whose integer payload holds the item's ChemicalIntent.
        /// </summary>
        public const string CHEMICAL_INTENT_TAG = "CHEMICAL_INTENT_TAG";

        /// <summary>
        /// Compared with the weighted lethality sum; because it is higher than TOXICITY_THRESHOLD
        /// and both use the same sum, every lethal item is also toxic.
        /// </summary>
        public const int LETHALITY_THRESHOLD = 1000;
        public const int TOXICITY_THRESHOLD = 750;

        /// <summary>
        /// Euphoria thresholds run from highest to lowest, and GetEuphoriaLevel checks them in that
        /// order to map the weighted euphoria sum to levels 4 down to 1.
        /// </summary>
        public const int EXTREME_EUPHORIA_THRESHOLD = 2200;
        public const int STRONG_EUPHORIA_THRESHOLD = 1600;
        public const int MILD_EUPHORIA_THRESHOLD = 1000;
        public const int WEAK_EUPHORIA_THRESHOLD = 750;

        /// <summary>
        /// Minimum stored amount of the contraceptive liquid for IsBirthControl; GenerateReaction
        /// also passes this value to RNG.Roll for its random choices.
        /// </summary>
        public const int BIRTH_CONTROL_THRESHOLD = 50;

        /// <summary>
        /// Minimum stored amount of the synaprest liquid for IsSynaprest to return true.
        /// </summary>
        public const int SYNAPREST_THRESHOLD = 1000;

        /// <summary>
        /// Enables the intent tag and writes the enum's integer value into it, which
        /// GetChemicalIntent later casts back.
        /// </summary>
        public static void InitChemicalIntentItem(GameItem item, ChemicalIntent intent)
        {
            item.ModifyTag(CHEMICAL_INTENT_TAG, (TagState state) => state.Enable().SetInt((int)intent));
        }

        /// <summary>
        /// A null item or an item without the intent tag both read as NONE, which makes
        /// GetItemFeedbackLevel return 0.
        /// </summary>
        public static ChemicalIntent GetChemicalIntent(GameItem item)
        {
            if (item == null) return ChemicalIntent.NONE;
            if (item.IsTag(CHEMICAL_INTENT_TAG))
                return (ChemicalIntent)item.GetTagReadonly(CHEMICAL_INTENT_TAG).GetInt();
            else
                return ChemicalIntent.NONE;
        }

        /// <summary>
        /// Sums the amount of each liquid times its lethality weight; for example, 400 units of a
        /// liquid weighted 3 give 1200, which reaches the threshold of 1000.
        /// </summary>
        public static bool IsLethal(GameItem item)
        {
            double totalLethality = 0;
            foreach (Liquid liquid in Liquid.Liquids)
            {
                int currentValue = item.GetTagReadonly(liquid.currentPart).GetInt();
                totalLethality += currentValue * liquid.lethality;
            }
            return totalLethality >= LETHALITY_THRESHOLD;
        }

        /// <summary>
        /// Integer division truncates: a weighted lethality of 2500 gives 2, and anything below
        /// 1000 gives 0.
        /// </summary>
        public static int GetLethalDose(GameItem item)
        {
            double totalLethality = 0;
            foreach (Liquid liquid in Liquid.Liquids)
            {
                int currentValue = item.GetTagReadonly(liquid.currentPart).GetInt();
                totalLethality += currentValue * liquid.lethality;
            }
            return (int)(totalLethality / LETHALITY_THRESHOLD);
        }

        /// <summary>
        /// Uses the same lethality-weighted sum as IsLethal, but against the lower toxicity
        /// threshold.
        /// </summary>
        public static bool IsToxic(GameItem item)
        {
            double totalLethality = 0;
            foreach (Liquid liquid in Liquid.Liquids)
            {
                int currentValue = item.GetTagReadonly(liquid.currentPart).GetInt();
                totalLethality += currentValue * liquid.lethality;
            }
            return totalLethality >= TOXICITY_THRESHOLD;
        }

        /// <summary>
        /// Looks only at the liquid whose id is "synaprest", with no weighting.
        /// </summary>
        public static bool IsSynaprest(GameItem item)
        {
            if (item.GetTagReadonly(Liquid.GetCurrentPartFromId("synaprest")).GetInt() >= SYNAPREST_THRESHOLD)
                return true;
            return false;
        }

        /// <summary>
        /// Looks only at the liquid whose id is "contraceptive", unweighted, so 50 or more units
        /// count as birth control.
        /// </summary>
        public static bool IsBirthControl(GameItem item)
        {
            if (item.GetTagReadonly(Liquid.GetCurrentPartFromId("contraceptive")).GetInt() >= BIRTH_CONTROL_THRESHOLD)
                return true;
            return false;
        }

        /// <summary>
        /// True once the euphoria-weighted sum reaches the weakest euphoria threshold, which is the
        /// same point where GetEuphoriaLevel starts returning 1.
        /// </summary>
        public static bool IsNarcotic(GameItem item)
        {
            double totalEuphoria = 0;
            foreach (Liquid liquid in Liquid.Liquids)
            {
                int currentValue = item.GetTagReadonly(liquid.currentPart).GetInt();
                totalEuphoria += currentValue * liquid.euphoria;
            }
            return totalEuphoria >= WEAK_EUPHORIA_THRESHOLD;
        }

        /// <summary>
        /// Returns the raw weighted euphoria sum and the threshold joined by a slash, for example
        /// "820/750".
        /// </summary>
        public static string GetNarcoticDebugDisplay(GameItem item)
        {
            double totalEuphoria = 0;
            foreach (Liquid liquid in Liquid.Liquids)
            {
                int currentValue = item.GetTagReadonly(liquid.currentPart).GetInt();
                totalEuphoria += currentValue * liquid.euphoria;
            }
            return totalEuphoria + "/" + WEAK_EUPHORIA_THRESHOLD;
        }

        /// <summary>
        /// For example, a weighted sum of 1700 is below 2200 but at least 1600, so the level is 3;
        /// anything under 750 is 0.
        /// </summary>
        public static int GetEuphoriaLevel(GameItem item)
        {
            double totalEuphoria = 0;
            foreach (Liquid liquid in Liquid.Liquids)
            {
                int currentValue = item.GetTagReadonly(liquid.currentPart).GetInt();
                totalEuphoria += currentValue * liquid.euphoria;
            }
            if (totalEuphoria >= EXTREME_EUPHORIA_THRESHOLD)
                return 4;
            else if (totalEuphoria >= STRONG_EUPHORIA_THRESHOLD)
                return 3;
            else if (totalEuphoria >= MILD_EUPHORIA_THRESHOLD)
                return 2;
            else if (totalEuphoria >= WEAK_EUPHORIA_THRESHOLD)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Builds a score that rises as the item departs from its intent. Items without an intent
        /// score 0. Poisons are scored only on failing to be lethal or toxic. All other intents add
        /// penalties for toxicity, for an intent mismatch on birth control, synaprest or narcotic
        /// effects, and for the larger of an adjusted euphoria level and purity points.
        /// </summary>
        public static int GetItemFeedbackLevel(GameItem item)
        {
            int grade = 0;
            ChemicalIntent intent = GetChemicalIntent(item);
            if (intent == ChemicalIntent.NONE) return 0;
            int gradingPoints = 0;
            // The purity grade difference seeds gradingPoints, so it only counts if it beats the
            // euphoria level in the Math.Max below.
            int purityGradeDifference = GetPurityGradeDifference(item);
            gradingPoints += purityGradeDifference;
            if (intent != ChemicalIntent.POISON)
            {
                // Lethal and toxic are exclusive here through else-if: a lethal item adds 5, not
                // 9.
                if (IsLethal(item))
                    grade += 5;
                else if (IsToxic(item))
                    grade += 4;

                if (intent != ChemicalIntent.BIRTH_CONTROL)
                {
                    if (IsBirthControl(item))
                        grade += 2;
                }
                else
                {
                    if (!IsBirthControl(item))
                        grade += 2;
                }

                if (intent != ChemicalIntent.SYNAPREST)
                {
                    if (IsSynaprest(item))
                    {
                    }
                }
                else
                {
                    if (IsSynaprest(item) == false)
                        grade += 2;
                }

                // A narcotic that fails to be narcotic adds 4, while an unintended narcotic effect
                // on another intent adds 2.
                if (intent != ChemicalIntent.NARCOTIC)
                {
                    if (IsNarcotic(item))
                        grade += 2;
                }
                else
                {
                    if (IsNarcotic(item) == false)
                        grade += 4;
                }

                // The two bumps chain, so levels 0, 1, 2, 3 and 4 become 0, 1, 2, 5 and 6: level 3
                // becomes 4, which then meets the second check and becomes 5.
                int euphoriaLevel = GetEuphoriaLevel(item);
                if (euphoriaLevel >= 3)
                    euphoriaLevel++;
                if (euphoriaLevel >= 4)
                    euphoriaLevel++;

                // Low purity adds points only for tagged chemical products with a non-narcotic
                // intent: under 30 adds 2, and under 45 adds 1.
                double purity = ChemicalProductHelper.GetPurity(item);
                if (item.IsTag("CHEMICAL_PRODUCT_TAG") && purity < 30 && intent != ChemicalIntent.NARCOTIC)
                    gradingPoints += 2;
                else if (item.IsTag("CHEMICAL_PRODUCT_TAG") && purity < 45 && intent != ChemicalIntent.NARCOTIC)
                    gradingPoints += 1;
                // Only the larger of euphoria and purity points counts; for example, a narcotic
                // with a weighted euphoria of 1800 (level 3, adjusted to 5) and a purity
                // difference of 1 adds 5.
                grade += Math.Max(euphoriaLevel, gradingPoints);
            }

            // Since lethal implies toxic, a harmless poison scores 4, a toxic but non-lethal one
            // 2, and a lethal one 0.
            if (intent == ChemicalIntent.POISON)
            {
                if (!IsLethal(item))
                    grade += 2;
                if (!IsToxic(item))
                    grade += 2;
            }

            return grade;
        }

        /// <summary>
        /// Reporting needs an intent-tagged item. Sales to the two listed factions and contraband
        /// items are never reportable.
        /// </summary>
        public static bool CanReport(GameItem item, SoldItem soldItem)
        {
            if (item == null)
            {
                UDebug.LogWarning("CanReport called with null item");
                return false;
            }

            if (!item.IsTag(CHEMICAL_INTENT_TAG))
                return false;

            bool canReport = true;
            if (soldItem.factionId == "FACTION_BLACK_MARKET" || soldItem.factionId == "FACTION_REVOLUTION")
                canReport = false;

            // We do not print your address if it's contraband.
            if (ContrabandHelper.IsContraband(item))
                canReport = false;

            return canReport;
        }

        /// <summary>
        /// Builds the customer's reaction lines and reputation change for one sold item and decides
        /// how they are delivered. canReturn starts true and is cleared by any problem found.
        /// reputationLoss starts at -2 and only grows more negative. canReport starts from
        /// CanReport but can be changed by the lethal and purity branches.
        /// </summary>
        public static void GenerateReaction(GameItem item, SoldItem soldItem, List<SoldItem> relatedItems)
        {
            List<string> reactions = new List<string>();
            ChemicalIntent intent = GetChemicalIntent(item);
            double purity = ChemicalProductHelper.GetPurity(item);
            bool isChemicalProduct = item.IsTag("CHEMICAL_PRODUCT_TAG");
            bool canReturn = true;
            bool askingCompensation = false;
            bool canReport = true;
            int reputationLoss = -2;

            canReport = CanReport(item, soldItem);

            // Poisons skip the lethal/toxic and quality checks below; a lethal poison adds no
            // complaint lines unless it is also narcotic.
            if (intent == ChemicalIntent.POISON)
            {
                canReturn = false;
                if (IsLethal(item) == false && IsToxic(item) == false)
                {
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_poison_no_harm", item.name));
                    canReturn = false;
                    askingCompensation = true;
                }
                else if (IsLethal(item) == false && IsToxic(item) == true)
                {
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_poison_not_finished", item.name));
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_poison_still_alive"));
                    canReturn = false;
                    askingCompensation = true;
                }
                if (IsNarcotic(item))
                {
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_poison_made_high"));
                }
            }
            else if (IsLethal(item) || IsToxic(item))
            {
                if (IsLethal(item) == false && IsToxic(item) == true)
                {
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_toxic_almost_killed", item.name));
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_toxic_what_the_hell"));
                    reputationLoss -= 5;
                    canReturn = false;
                    askingCompensation = true;
                }
                else if (IsLethal(item) == true)
                {
                    // A lethal item ends at -17 reputation and is not reportable, so it always
                    // goes out as a hand note.
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_lethal_killed_friend", item.name));
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_pay_for_this"));
                    canReport = false;
                    reputationLoss -= 15;
                    canReturn = false;
                    askingCompensation = true;
                }
            }
            else
            {
                if (intent == ChemicalIntent.BIRTH_CONTROL && !IsBirthControl(item))
                {
                    canReturn = false;
                    askingCompensation = true;
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_birthcontrol_didnt_work", item.name));
                    reputationLoss -= 2;
                    // The random roll only chooses which of two pregnancy lines is added.
                    if (RNG.Roll(BIRTH_CONTROL_THRESHOLD))
                    {
                        reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_birthcontrol_pregnant_self"));
                    }
                    else
                    {
                        reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_birthcontrol_pregnant_her"));
                    }
                }
                else if (intent == ChemicalIntent.SYNAPREST && !IsSynaprest(item))
                {
                    canReturn = false;
                    askingCompensation = true;
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_synaprest_didnt_work", item.name));
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_synaprest_still_addicted"));
                    reputationLoss -= 4;
                    if (IsNarcotic(item))
                    {
                        reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_synaprest_made_high"));
                        reputationLoss -= 1;
                    }
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_synaprest_saved_credit"));
                }
                else if (intent == ChemicalIntent.NARCOTIC)
                {
                    // Euphoria level 0 costs an extra 2 and level 1 an extra 1; narcotics at level
                    // 2 or above add nothing in this chain.
                    if (GetEuphoriaLevel(item) == 0)
                    {
                        canReturn = false;
                        askingCompensation = true;
                        reputationLoss -= 2;
                        reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_narcotic_no_effect", item.name));
                        if (RNG.Roll(BIRTH_CONTROL_THRESHOLD))
                        {
                            reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_narcotic_any_drugs"));
                        }
                        reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_narcotic_no_high"));
                    }
                    else if (GetEuphoriaLevel(item) == 1)
                    {
                        canReturn = false;
                        askingCompensation = true;
                        reputationLoss -= 1;
                        reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_narcotic_weak", item.name));
                        reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_narcotic_barely_felt"));
                    }
                }

                else if (intent == ChemicalIntent.MEDICAL || intent == ChemicalIntent.NUTRITION || intent == ChemicalIntent.HYDRATION || intent == ChemicalIntent.NARCOTIC)
                {
                    if (IsNarcotic(item))
                    {
                        GetEuphoriaLevel(item);
                    }
                }

                // This check runs independently of the else-if chain above, so a medical item can
                // collect both its own lines and low-purity lines.
                if (intent == ChemicalIntent.MEDICAL && purity < 45)
                {
                    reputationLoss -= 3;
                    canReturn = false;
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_medical_weak", item.name));
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_medical_pretty_weak"));
                }

                // Applies to every intent except birth control that still contains enough
                // contraceptive, even if an earlier branch already matched.
                if (intent != ChemicalIntent.POISON && intent != ChemicalIntent.BIRTH_CONTROL && IsBirthControl(item))
                {
                    reputationLoss -= 1;
                    canReturn = false;
                    reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_side_effect_weird"));
                }


                // A difference of 1 costs 1 reputation. Any larger positive difference costs 2 and
                // forces canReport back to true, overriding the CanReport result for that item.
                if (GetPurityGradeDifference(item) > 0)
                {
                    if (GetPurityGradeDifference(item) == 1)
                    {
                        canReturn = false;
                        reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_purity_slightly_off", item.name));
                        reputationLoss -= 1;
                    }
                    else
                    {
                        canReport = true;
                        canReturn = false;
                        reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_purity_scam", item.name));
                        reactions.Add(LocHelper.GetLocalizedMechanic("mech_chem_purity_way_off"));
                        reputationLoss -= 2;
                    }
                }
            }

            // With no complaint, a returning client is queued only if the sale still allows the
            // buyer to come back; otherwise nothing is queued.
            if (canReturn)
            {
                if (soldItem.CanReturnAsBuyer)
                    QueueChemicalReturningClient(soldItem);
            }
            else
            {
                // Unreportable cases always become a hand note; reportable ones become a hand note
                // only when the random roll succeeds, and otherwise a feedback client that carries
                // the related items and the compensation flag.
                if (!canReport || RNG.Roll(BIRTH_CONTROL_THRESHOLD))
                    QueueHandnoteFeedback(reactions, soldItem, reputationLoss);
                else
                    QueueFeedbackClient(soldItem, relatedItems, reactions, askingCompensation, reputationLoss);
            }
        }

        /// <summary>
        /// Non-product items give 0. For products, both identifiers come from the same purity
        /// feature: the condition currently shown on the item and its real condition, compared by
        /// ChemicalProductHelper.GetGradeDifference.
        /// </summary>
        public static int GetPurityGradeDifference(GameItem gameItem)
        {
            if (gameItem.IsTag("CHEMICAL_PRODUCT_TAG") == false)
                return 0;
            string soldPurity = gameItem.FindItemFeatureByCategory("CATEGORY_CHEMICAL_PURITY").GetCurrentItemCondition().identifier;
            string originalPurity = gameItem.FindItemFeatureByCategory("CATEGORY_CHEMICAL_PURITY").realCondition.identifier;
            return ChemicalProductHelper.GetGradeDifference(soldPurity, originalPurity);
        }

        /// <summary>
        /// Resolves each line for the sold item's client before building the note, places the note
        /// on the store table and applies the reputation change to the sale's faction. An empty
        /// list returns early with a warning and changes no reputation.
        /// </summary>
        public static void QueueHandnoteFeedback(List<string> reactions, SoldItem soldItem, int reputationLoss)
        {
            if (reactions.Count == 0)
            {
                UDebug.LogWarning("reactions HandnoteFeedback called with no reactions");
                return;
            }

            List<string> resolvedReactions = reactions.ConvertAll(line => LocGenderHelper.ResolveForSoldItemClient(line, soldItem));
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHandNoteFromList(resolvedReactions), true, false, false);
            StoreReputation.ModReputation(soldItem.factionId, reputationLoss);
        }

        /// <summary>
        /// Reputation is not changed here; the loss is passed into the client spec.
        /// </summary>
        public static void QueueFeedbackClient(SoldItem soldItem, List<SoldItem> relatedItems, List<string> lines, bool isAskingCompensation, int reputationLoss)
        {
            PlayerStore.Instance.storeClientManager.chemicalFeedbackStack.Add(StoreClientListSpec.CreateChemicalFeedbackClient(soldItem, relatedItems, lines, isAskingCompensation, reputationLoss));
        }

        public static void QueueChemicalReturningClient(SoldItem soldItem)
        {
            PlayerStore.Instance.storeClientManager.chemicalFeedbackStack.Add(StoreClientListSpec.CreateChemicalReturningClient(soldItem));
        }

        /// <summary>
        /// Clears both return flags on every tracked sale made to the given client, so later logic
        /// that reads these flags sees that client's sales as non-returnable; a null or empty id
        /// changes nothing.
        /// </summary>
        public static void CancelFeedbackForShotClient(string clientId)
        {
            if (string.IsNullOrEmpty(clientId))
                return;

            foreach (SoldItem sold in PlayerStore.Instance.soldItemsTracker)
            {
                if (sold.clientId != clientId)
                    continue;

                sold.CanReturn = false;
                sold.CanReturnAsBuyer = false;
            }
        }

        public static void HandleFeedback(GameItem item)
        {
        }
    }
