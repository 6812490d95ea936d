/*
 * Builds ready-made BarterOffer objects for barter mode, with one static factory for each kind of
 * client request. Each factory sets the dialogue body and adds BarterCondition entries that decide
 * which player item is accepted. It also registers offer sets, which are lambdas that
 * BarterOffer.ShowCurrentSet runs later, after clearing non-owned items, to put the client's
 * proposed goods on the table. In the addict factories, every set after the fixed ones is added
 * only when an RNG.Roll succeeds, so the number of proposals varies from offer to offer. No
 * factory sets ownerClient, so InstanciateOffer accepts whichever client is current.
 */
using UnityEngine;

/// <summary>
/// This class is only used to statically build barter offer
/// </summary>
public class BarterOfferList
{
    /// <summary>
    /// For the barter generator, create a barter offer for an addict that wait for a pink injector
    /// </summary>
    /// <returns></returns>
    public static BarterOffer CreateAddictBarter()
    {
        // A fresh offer starts with an empty body, no conditions and no offer sets, so everything
        // below is filled in explicitly.
        BarterOffer offer = new BarterOffer();

        // The generic dialog_barter_for line takes the localized item name as its argument, so one
        // dialogue key serves several factories.
        offer.barterTextBody = LocHelper.GetLocalizedDialogue("dialog_barter_for",  //"I collect authentic hypohexpresive injectors. Part of my personnal collection. If you have one to sell, I'm interested."
            LocHelper.GetLocalizedItem("item_pink_injector_name"));
        // Only the accepted response is customized. deniedResponse stays empty, so
        // GetItemPlacedResponse falls back to the dialog_barter_reject line when the placed item
        // fails the condition.
        offer.acceptedResponse = LocHelper.GetLocalizedDialogue("dialog_barter_addict_blood_yes");

        // The lambda body runs only when the set is displayed, not now, and runs again each time
        // the player cycles back to it. This first set is the one shown on arrival, because
        // InstanciateOffer resets currentSetIndex to 0.
        offer.AddOfferSet(() =>
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("wire");
            PlayerStore.Instance.AddDirectSellingItemToTable("wire");
            PlayerStore.Instance.AddDirectSellingItemToTable("wire");
            PlayerStore.Instance.AddDirectSellingItemToTable("wire");
        });
        offer.AddOfferSet(() =>
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
            PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
            PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
        });
        offer.AddOfferSet(() =>
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat");
            PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat");
            PlayerStore.Instance.AddDirectSellingItemToTable("soda_red");
        });
        // Optional sets are appended in the order their rolls succeed, so ShowSetByOffset cycles
        // through the fixed sets first and then whichever rare ones were added. Each roll happens
        // once here, while the offer is built, not each time a set is shown.
        if (RNG.Roll(5))
        { 
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("c4");
            });
        }
        if (RNG.Roll(15))
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("box_tampon");
            }); 
        }
        if (RNG.Roll(15))
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("combat_knife");
            });
        }

        // A single condition on an exact item id. IsConditionAcceptabled then needs one owned
        // back-inventory item that IsItemValid accepts, and OnBarterAccepted sells only that one
        // matched item.
        BarterCondition condition = new BarterCondition();
        condition.requiredItemId = "pink_injector";

        offer.conditions.Add(condition);
        return offer;
    }

    /// <summary>
    /// For the barter generator, create a barter offer for an addict that wait for a narcotic
    /// </summary>
    /// <returns></returns>
    public static BarterOffer CreateAddictGeneralBarter()
    {
        BarterOffer offer = new BarterOffer();

        // Here the argument is the display name of the NARCOTIC type rather than an item name,
        // which matches the tag-based condition built at the end.
        offer.barterTextBody = LocHelper.GetLocalizedDialogue("dialog_barter_for", TypeHelper.GetTypeDisplayName("NARCOTIC")); //"I'm looking to acquire quality neuramine. If you've got any to sell, I'm interested."
        // The three fixed sets are always present, so ShowSetByOffset has at least three proposals
        // to wrap around even if every roll below fails.
        offer.AddOfferSet(() =>
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("wire");
            PlayerStore.Instance.AddDirectSellingItemToTable("wire");
            PlayerStore.Instance.AddDirectSellingItemToTable("wire");
        });
        offer.AddOfferSet(() =>
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
            PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
        });
        offer.AddOfferSet(() =>
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("glass_shard_shiv");
            PlayerStore.Instance.AddDirectSellingItemToTable("pipe_weapon");
            PlayerStore.Instance.AddDirectSellingItemToTable("box_cutter");
        });
        // For now they only ask for one kind of drug
        if (RNG.Roll(8)) //A lot, these were deadly boring
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill");
                PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill");
                PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill");
            });
        }
        if (RNG.Roll(8))
        {
            // The three foods are rolled once while the offer is built and captured by the lambda.
            // The same ids therefore return whenever this set is shown again, while
            // ItemSpawner.Spawn inside the lambda creates new instances on each display.
            string food1 = TableMaster.Roll("packedFoodTable");
            string food2 = TableMaster.Roll("packedFoodTable");
            string food3 = TableMaster.Roll("packedFoodTable");
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn(food1));
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn(food2));
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn(food3));
            });
        }
        if (RNG.Roll(7))
        {
            // The amount is fixed at build time and captured, so cycling away and back shows the
            // same credit value rather than a new random one. It is 50 plus whatever
            // RNG.GetRandomInt(0, 50) returns.
            int energyCreditAmount = 50 + RNG.GetRandomInt(0, 50); // This will also lead to the Vendreuse trait's Easter egg
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.EnergyCredit(energyCreditAmount));
            });
        }
        if (RNG.Roll(5))
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("wire_cutter");  // This is for Fence Breaker and will be purchased by enthusiasts who understand that requirement but should be denied by other clients who think it's for a hack or security breach
                PlayerStore.Instance.AddDirectSellingItemToTable("screwdriver");
            });
        }
        if (RNG.Roll(5))
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("box_tampon");
            });
        }
        if (RNG.Roll(5))
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("c4");
            });
        }
        if (RNG.Roll(8))
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("kotton_fabric");
                PlayerStore.Instance.AddDirectSellingItemToTable("kotton_fabric");
            });
        }
        // Shape Trait
        // System Modules are of the shape 'system_module_shape'
        if (RNG.Roll(6)) // Boost Trait
        {
            // Each system module rolls on its own, so anywhere from none to all of them can end up
            // as separate proposals.
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("system_module_efficiancy");
            });
        }
        if (RNG.Roll(6)) // Special Boost (Processing Power) Trait
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("system_module_performance");
            });
        }
        if (RNG.Roll(6)) // Special Boost (Quality) Trait
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("system_module_quality");
            });
        }
        if (RNG.Roll(3)) // Cursed Traits
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("system_module_overclock");
            });
        }
        if (RNG.Roll(3)) // Joke Trait
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("system_module_eco");
            });
        }
        if (RNG.Roll(3)) // Other less commonly used Traits
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("system_module_fineness");
            });
        }
        // Sell Expired or Genuine Injectors himself -- Useful for Ecologiste
        if (RNG.Roll(10))
        {
            // The injector is built through PreBuiltItemHelper inside the lambda, so a newly
            // created injector is placed each time this set is displayed.
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRealExpiredInjector());
            });
        }
        if (RNG.Roll(2))
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRealGenuineInjector());
            });
        }
        if (RNG.Roll(1))
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("system_capped_neural_core");
            });
        }
        if (RNG.Roll(1))
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("advanced_flux_agent");
            });
        }
        if (RNG.Roll(1))
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("energy_credit_breeder");
            });
        }
        if (RNG.Roll(8))
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("common_medical");
                PlayerStore.Instance.AddDirectSellingItemToTable("common_medical");
            });
        }
        if (RNG.Roll(8))
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("common_chemical");
                PlayerStore.Instance.AddDirectSellingItemToTable("common_chemical");
            });
        }
        if (RNG.Roll(8))
        {
            offer.AddOfferSet(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("combat_knife");
            });
        }
        // A tag-based condition: the NARCOTIC tag and the two blacklisted condition ids are handed
        // to BarterCondition, whose IsItemValid decides which owned items qualify.
        BarterCondition condition = new BarterCondition();
        condition.requiredItemTag = "NARCOTIC";
        condition.blacklistedConditionId.Add("starch_grade");
        condition.blacklistedConditionId.Add("junk_grade");

        offer.conditions.Add(condition);
        // This is set after the condition, but BarterOffer reads it only when an item is placed,
        // so the order of these assignments does not matter.
        offer.acceptedResponse = LocHelper.GetLocalizedDialogue("dialog_barter_addict_blood_yes");

        return offer;
    }

    /// <summary>
    /// Create a barter of food, for the first tutorial
    /// </summary>
    /// <returns></returns>
    public static BarterOffer CreateBarterFoodTutorial()
    {
        BarterOffer offer = new BarterOffer();

        offer.barterTextBody = LocHelper.GetLocalizedDialogue("dialog_barter_for", TypeHelper.GetTypeDisplayName("FOOD")); // "Food. Those caps are starting to smell too much of medication."
        // This offer has no offer sets, so InstanciateOffer takes its onInstance path. The
        // delegate runs when the offer is instanced, starts the tutorial and places items
        // directly, without the ClearFrontInvNonOwned and ClearBackInvNonOwned calls that
        // ShowCurrentSet makes.
        offer.onInstance = delegate
        {
            // if we're in tutorial, start tutorial
            TutorialUIManager.Instance.OnBarterTutorialStart();

            // A null NewGameData.Instance is treated as sandbox; otherwise the start type chooses
            // the item.
            if (NewGameData.Instance == null) // give blood bags for sandbox
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
                PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
            }
            else
            {
                // Only WATER_MERCHANT gets something other than 33 energy credits; APPRENTICE,
                // SCAV and every other start type receive the same EnergyCredit(33).
                if (NewGameData.Instance.startType == NewGameData.StartType.APPRENTICE)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.EnergyCredit(33));
                }
                else if (NewGameData.Instance.startType == NewGameData.StartType.WATER_MERCHANT)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterPurificationTabletBox());
                }
                else if (NewGameData.Instance.startType == NewGameData.StartType.SCAV)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.EnergyCredit(33));
                }
                else                                                                    // Default
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.EnergyCredit(33));
                }
            }
        };

        // A single FOOD tag condition with no custom responses, so the accept and reject replies
        // come from the default dialog_barter_accept and dialog_barter_reject lines.
        BarterCondition condition = new BarterCondition();
        condition.requiredItemTag = "FOOD";

        offer.conditions.Add(condition);

        return offer;
    }

    /// <summary>
    /// A fixed three-proposal food barter. Unlike the addict factories, no set depends on a roll,
    /// so every offer built here cycles through the blood bag, scrap metal and scratcher sets in
    /// that order.
    /// </summary>
    public static BarterOffer CreateBarterFoodMultiOffer()
    {
        BarterOffer offer = new BarterOffer();
        offer.barterTextBody = LocHelper.GetLocalizedDialogue("dialog_barter_for", TypeHelper.GetTypeDisplayName("FOOD"));

        offer.AddOfferSet(() =>
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
            PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
        });
        offer.AddOfferSet(() =>
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
            PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
            PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
        });
        offer.AddOfferSet(() =>
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("scratcher");
            PlayerStore.Instance.AddDirectSellingItemToTable("scratcher");
        });

        // The same FOOD condition as the tutorial offer, again with the default responses.
        BarterCondition condition = new BarterCondition();
        condition.requiredItemTag = "FOOD";
        offer.conditions.Add(condition);

        return offer;
    }

    /// <summary>
    /// Builds an offer the player can take without giving anything. isFreeReward makes
    /// IsBarterAcceptable return true, makes GetItemPlacedResponse return an empty string and makes
    /// OnBarterAccepted sell nothing, and InstanciateOffer opens the negotiation UI automatically.
    /// No condition is added because none is checked.
    /// </summary>
    public static BarterOffer CreateFreeRewardChoice(string body, params System.Action[] bundles)
    {
        BarterOffer offer = new BarterOffer();
        offer.isFreeReward = true;
        offer.barterTextBody = body;

        // Each bundle becomes one selectable proposal, in argument order. With no bundles,
        // offerSets stays empty and InstanciateOffer falls back to onInstance, which this factory
        // never sets, so it only logs a warning.
        foreach (var bundle in bundles)
        {
            offer.AddOfferSet(bundle);
        }

        return offer;
    }
}
