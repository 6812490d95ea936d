/*
 * Builds standalone StoreClient objects, one per factory method. Each factory sets identity,
 * sprite, intent and trade fields, chains dialogue nodes with SetText and NextDialogue, and
 * attaches end actions and callbacks as closures over the new client. Each then finishes with
 * CompleteClientCreation(false). The closures run later, when a dialogue ends, a choice is taken
 * or an item is added, and they reach the game through singletons such as PlayerStore.Instance,
 * DialogUIManager.Instance and EmporiumEntry.Instance. Factories that hand items to the player do
 * so in the main dialogue's end action, so those items reach the table only after the greeting has
 * played.
 */
using System;
using UnityEngine;
public class StoreClientListUnused
{
    /// <summary>
    /// This is a BARTER client with budget use turned off. The barter decision comes from the
    /// getBarterResult delegate set below, which accepts as soon as the back inventory holds any
    /// FOOD-tagged item.
    /// </summary>
    public static StoreClient CreateBilly1()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "billy1";
        storeClient.displayName = "Billy";
        storeClient.spriteName = "billy";
        storeClient.clientIntent = StoreClient.ClientIntent.BARTER;
        storeClient.useClientBudget = false;
        storeClient.clientBuyingTagList.Add("FOOD");
        //main
        Dialogue dialogueReport = new Dialogue();
        dialogueReport.SetText("PLAYER", "Sorry, can't help.");
        Dialogue dialogueStop = new Dialogue();
        dialogueStop.SetText("PLAYER", "Go get a job.");
        storeClient.mainDialogue.SetText(storeClient.displayName, "Hello, I am Billy")
                    .NextDialogue().SetText(storeClient.displayName, "Can you please spare some food?")
                    .NextDialogue().SetText(storeClient.displayName, "I don't have any money.")
                    .AddChoice(DirectoryMaster.Item("$"), "", "", dialogueReport, delegate ()
                     {
                         // storeClient.barterOffer is read when this action runs, not when the
                         // chain is built. So the BarterOffer assigned after this chain is already
                         // in place even though it is created later in the method.
                         storeClient.barterOffer.InstanciateOffer();
                         // The reply continues with two client lines. Its end action dismisses the
                         // client through PlayerStore with the same three flags as the refusal
                         // branch.
                         dialogueReport.NextDialogue().SetText(storeClient.displayName, "I guess the economy is tough on small business too.")
                         .NextDialogue().SetText(storeClient.displayName, "Thank anyway.")
                         .SetEndAction(delegate { PlayerStore.Instance.DismissCurrentClient(false, true, true); });
                     }, null)
                    .AddChoice(DirectoryMaster.Item("$"), "", "", dialogueStop, new Action(delegate
                    {
                        // The refusal branch adds a player line and a parting line, then dismisses
                        // the client in the same way.
                        dialogueStop.NextDialogue().SetText("PLAYER", "This is not a charity.")
                        .NextDialogue().SetText(storeClient.displayName, "Fine, I'll be back.")
                        .SetEndAction(delegate { PlayerStore.Instance.DismissCurrentClient(false, true, true); });
                    }), null);
        //barter
        storeClient.barterOffer = new BarterOffer();
        storeClient.barterOffer.barterTextBody = "Spare Food?";
        storeClient.barterOffer.onInstance = delegate { };
        // The delegate queries the live back inventory on each call, so the answer follows
        // whatever the player has moved there. Example: with no FOOD item the result is rejected
        // with a request for food, and after a FOOD item is added it is accepted.
        storeClient.barterOffer.getBarterResult = delegate ()
        {
            BarterResult result = new BarterResult();
            if (EmporiumEntry.Instance.IsBackInvContainItemTag("FOOD"))
            {
                result.isAccepted = true;
                result.response = "That look good!";
            }
            else
            {
                result.isAccepted = false;
                result.response = "Can you spare some food?";
            }

            return result;
        };
        //others
        storeClient.acceptDealDialogue = new Dialogue().SetText(storeClient.displayName, "Thank you!!");
        // The closing line makes the client leave through DialogUIManager.CurrentClientLeave,
        // rather than the PlayerStore dismiss used by the refusal branch.
        storeClient.allDoneDialogue = new Dialogue().SetText(storeClient.displayName, "Have a great day!!!").SetEndAction(delegate { DialogUIManager.Instance.CurrentClientLeave(); });

        // Every factory in this file calls this after its dialogue and offers are set.
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    public static StoreClient CreateBilly2()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "billy2";
        storeClient.displayName = "Billy";
        storeClient.spriteName = "billy";
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        // The budget is 100, and no buying tags are added, unlike the other BUY clients in this
        // file.
        storeClient.SetBudget(100);

        storeClient.mainDialogue.SetText(storeClient.displayName, "Hello, I am back")
                    .NextDialogue().SetText(storeClient.displayName, "I am here to buy some equipments.")
                    .NextDialogue().SetText(storeClient.displayName, "it's for my new job!")
                    .NextDialogue().SetText("PLAYER", "You got a job?")
                    .NextDialogue().SetText(storeClient.displayName, "It's in security.")
                    .NextDialogue().SetText(storeClient.displayName, "I need a flashlight")
                    .NextDialogue().SetText(storeClient.displayName, "and some kind of weapon.")
                    .NextDialogue().SetText(storeClient.displayName, "If you don't have any,")
                    .NextDialogue().SetText(storeClient.displayName, "I'll find it somewhere else.")
                    .SetEndAction(delegate { });


        // This node is separate from the main chain and is kept on its own field of the client.
        storeClient.placeRightItemWhenSellingToDialogue = new Dialogue().SetText(storeClient.displayName, "That's good.");
        storeClient.acceptDealDialogue = new Dialogue().SetText(storeClient.displayName, "Deal.");
        storeClient.allDoneDialogue = new Dialogue().SetText(storeClient.displayName, "Wish me luck for my first day!")
            .SetEndAction(delegate { DialogUIManager.Instance.CurrentClientLeave(); });

        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    public static StoreClient CreateBilly3()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "billy3";
        storeClient.displayName = "Billy";
        storeClient.spriteName = "billy";
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;

        // SetEndAction is called twice in this chain: once on the node holding the second line and
        // once on the last node. Both actions are empty.
        storeClient.mainDialogue.SetText(storeClient.displayName, "Hello, It's me, Billy!")
                    .NextDialogue().SetText(storeClient.displayName, "I got some stuffs for sale.")
                    .SetEndAction(delegate { })
                    .NextDialogue().SetText("PLAYER", "Where did you get this?")
                    .NextDialogue().SetText(storeClient.displayName, "It's a bonus from work.")
                    .NextDialogue().SetText(storeClient.displayName, "You gonna take it or what?")
                    .SetEndAction(delegate { });
        storeClient.acceptDealDialogue = new Dialogue().SetText(storeClient.displayName, "Deal.");
        storeClient.allDoneDialogue = new Dialogue().SetText(storeClient.displayName, "See you around!")
            .SetEndAction(delegate { DialogUIManager.Instance.CurrentClientLeave(); });

        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    public static StoreClient CreateBillySecOfficier()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "billy3Officier";
        storeClient.displayName = "Security Officer";
        // The sprite is chosen at creation time from SpriteDict's security set, so two calls can
        // give different sprites.
        storeClient.spriteName = SpriteDict.GetRandomSecSpriteName();
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;

        storeClient.mainDialogue.SetText(storeClient.displayName, "Hello merchant.")
                    .NextDialogue().SetText(storeClient.displayName, "We are looking for a suspect,")
                      .NextDialogue().SetText(storeClient.displayName, "who robbed the Upper Level Medbay storage earlier.")
                       .NextDialogue().SetText(storeClient.displayName, "Have you seen anyone suspicious, selling meds?")
                    .SetEndAction(delegate { });
        storeClient.acceptDealDialogue = new Dialogue().SetText(storeClient.displayName, "Deal.");
        storeClient.allDoneDialogue = new Dialogue().SetText(storeClient.displayName, "See you around!")
            .SetEndAction(delegate { DialogUIManager.Instance.CurrentClientLeave(); });
        storeClient.CompleteClientCreation(false);
        // This is the only factory here that adds a second completion step, run after
        // CompleteClientCreation.
        storeClient.CompleteSecClient();
        return storeClient;
    }

    public static StoreClient CreateRevManifesto()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "revManifesto";
        storeClient.displayName = "Revolutionary";
        storeClient.spriteName = SpriteDict.GetRandomRevSpriteName();
        // InitRev runs before the intent and wanted level are assigned. Those two assignments
        // therefore take effect on top of whatever InitRev configures.
        StoreClientFactionSetup.InitRev(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        storeClient.SetWanted(25);

        storeClient.mainDialogue.SetText(storeClient.displayName, "Hello friend.")
      .NextDialogue().SetText(storeClient.displayName, "Does your landlord raise your rent every week?")
      .NextDialogue().SetText(storeClient.displayName, "You know that the clinics here barely have the essential medicine.")
      .NextDialogue().SetText(storeClient.displayName, "While the Upper Levels are trying to extend their lifespan.")
      .NextDialogue().SetText(storeClient.displayName, "We break our backs just to survive, yet somehow, it is never enough.")
      .NextDialogue().SetText(storeClient.displayName, "This isn't bad luck. It's injustice.")
      .NextDialogue().SetText(storeClient.displayName, "The MegaCorps are milking us dry.")
      .NextDialogue().SetText(storeClient.displayName, "Station Command does nothing to help us.")
      .NextDialogue().SetText(storeClient.displayName, "And Security? They uphold the law, which mean protecting the status quo.")
      .NextDialogue().SetText(storeClient.displayName, "They have so much, yet they share so little.")
      .NextDialogue().SetText(storeClient.displayName, "But there are more of us than there are of them. ")
      .NextDialogue().SetText(storeClient.displayName, "Together, we could change things.")
      .NextDialogue().SetText(storeClient.displayName, "Here, take this. Read it when you have a quiet moment.")
      .SetEndAction(delegate { });
        // The arrest dialogue uses the fixed speaker keys CLIENT and SEC instead of displayName.
        // Its end action reports back through StoreUIManager.OnArrestDialoguePlayed.
        storeClient.customOnArrestDialogue = new Dialogue();
        storeClient.customOnArrestDialogue
            .SetText("CLIENT", "You snitched on me?")
            .NextDialogue().SetText("CLIENT", "You can't arrest me! I didn't do anything illegal!")
            .NextDialogue().SetText("SEC", "How about inciting a riot?")
            .NextDialogue().SetText("SEC", "You are coming with us!")
            .SetEndAction(delegate { StoreUIManager.Instance.OnArrestDialoguePlayed(); });

        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    public static StoreClient CreateAddictTrailer()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "addictGeneralTrailer";
        storeClient.displayName = "Addict";
        storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
        // This is a BUY client limited to SUBSTANCE-tagged items by its buying tag list.
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        storeClient.clientBuyingTagList.Add("SUBSTANCE");




        storeClient.mainDialogue.SetText(storeClient.displayName, "Hey man, do you have anything to take the edge off?")
            .NextDialogue().SetText(storeClient.displayName, "<i>*SPASM*</i>")
            .NextDialogue().SetText(storeClient.displayName, "Oxymore, Dream dust, anything.")
            .SetEndAction(delegate { });

        // The repeat dialogue has two lines and no end action.
        storeClient.repeatDialogue = new Dialogue();
        storeClient.repeatDialogue
         .SetText(storeClient.displayName, "I said I want to barter these for drugs")
          .NextDialogue().SetText(storeClient.displayName, "Do you have some or not?!")
           ;

        // The callback runs for each item placed on the weighted area. Only SUBSTANCE-tagged items
        // start a fresh one-line dialogue; other items get no reaction.
        storeClient.onItemAddedToWeighted = delegate (GameItem item)
        {
            if (item.IsTag("SUBSTANCE"))
            {
                Dialogue dialogue = new Dialogue();
                dialogue.SetText(storeClient.displayName, "That's the stuff!");
                DialogUIManager.Instance.StartDialogue(dialogue);
            }

        };
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// The structure matches CreateAddictTrailer, with ORGAN as both the buying tag and the
    /// callback's trigger. The main and repeat dialogue text is identical to the addict's.
    /// </summary>
    public static StoreClient CreateTrailerShadyBuyer()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "shadyBuyerStory";
        storeClient.displayName = "Shady Buyer";
        storeClient.spriteName = "sha3";
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        storeClient.clientBuyingTagList.Add("ORGAN");




        storeClient.mainDialogue.SetText(storeClient.displayName, "Hey man, do you have anything to take the edge off?")
            .NextDialogue().SetText(storeClient.displayName, "<i>*SPASM*</i>")
            .NextDialogue().SetText(storeClient.displayName, "Oxymore, Dream dust, anything.")
            .SetEndAction(delegate { });

        storeClient.repeatDialogue = new Dialogue();
        storeClient.repeatDialogue
         .SetText(storeClient.displayName, "I said I want to barter these for drugs")
          .NextDialogue().SetText(storeClient.displayName, "Do you have some or not?!")
           ;

        storeClient.onItemAddedToWeighted = delegate (GameItem item)
        {
            if (item.IsTag("ORGAN"))
            {
                Dialogue dialogue = new Dialogue();
                dialogue.SetText(storeClient.displayName, "Excellent");
                DialogUIManager.Instance.StartDialogue(dialogue);
            }

        };
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    //--------------------------------debug/test from here---------------------------------//
    public static StoreClient CreateDebugClient()
    {
        // This SELL client has a buy price modifier of -10 and exposes features through
        // BasicClientExposeCapacity. The greeting's end action puts a full water test strip box
        // and one common_electronic item on the table.
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "debug_client";
        storeClient.displayName = "Debug Client";
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.buyPriceModifier = -10;

        storeClient.mainDialogue.SetText(storeClient.displayName, "Hello,")
        .SetEndAction(delegate
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterTestStripBox(), false);
            // This call passes an item identifier string, whereas the line above passes an item
            // built by PreBuiltItemHelper.
            PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic", false);
        });
        storeClient.clientBuyingTagList.Add("SUBSTANCE");

        storeClient.canClientExposeFeature = ClientCanExposeFunc.BasicClientExposeCapacity;


        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// This BUY client has a budget of 999 and the ALL_TYPE buying tag. InitScav runs after the
    /// faction and budget are set and before the intent is assigned.
    /// </summary>
    public static StoreClient CreateDebugClient2()
    {
        StoreClient storeClient = new StoreClient();
        // The identifier debug_client is shared with CreateDebugClient and CreateDebugStamp.
        storeClient.identifier = "debug_client";
        storeClient.displayName = "Debug Client";
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.SetBudget(999);
        StoreClientFactionSetup.InitScav(storeClient);

        storeClient.clientIntent = StoreClient.ClientIntent.BUY;

        storeClient.mainDialogue.SetText(storeClient.displayName, "Hello,")
        .SetEndAction(delegate
        {
            // One water built on a gutterflow base and one accurate base water are placed.
            // BasicClientExposeCapacity's water branch compares against the gutterflow display.
            PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GutterflowAsBaseWater(), false);
            PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateBaseWater(), false);
        });
        storeClient.clientBuyingTagList.Add("ALL_TYPE");

        storeClient.canClientExposeFeature = ClientCanExposeFunc.BasicClientExposeCapacity;


        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// This SELL client's greeting places three fake stamps, each built by its own CreateFakeStamp
    /// call.
    /// </summary>
    public static StoreClient CreateDebugStamp()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "debug_client";
        storeClient.displayName = "Debug Client";
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;

        storeClient.mainDialogue.SetText(storeClient.displayName, "Hello,")
        .SetEndAction(delegate
        {
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateFakeStamp(), false);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateFakeStamp(), false);
            PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateFakeStamp(), false);
        });
        storeClient.clientBuyingTagList.Add("SUBSTANCE");

        storeClient.canClientExposeFeature = ClientCanExposeFunc.BasicClientExposeCapacity;


        storeClient.CompleteClientCreation(false);
        return storeClient;
    }
    //--------------------------------first unused mysterious from here---------------------------------//

    //屠夫
    public static StoreClient CreateButcherClient()
    {
        // Only identity and intent are set. No sprite or dialogue is assigned before
        // CompleteClientCreation.
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "butcher";
        storeClient.displayName = "Butcher";
        // RNG.Roll(50) chooses between a plain SELL intent and SELLNBUY.
        if (RNG.Roll(50))
        {
            storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        }
        else
        {
            storeClient.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        }
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    //密码本
    public static StoreClient CreateTrailerCodewordClient()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "codewordClientTrailer";
        storeClient.displayName = "???";
        // The merchant sprite is random, and the display name stays as the literal ???.
        storeClient.spriteName = SpriteDict.GetRandomMerchantSpriteName();
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;

        storeClient.mainDialogue.SetText(storeClient.displayName, "The true flower has bloom in the edge of the night.")
            .SetEndAction(delegate
            {
                // Unlike the other factories, the second argument here is true. The paper carries
                // the fixed string exactly as written, and the client is dismissed right after it
                // is placed.
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePaperWithText("|%]{-\\%+-*+?%@%~-]}+&-(*|%*|&]]^%*&(*+-}{?"), true);
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            }

            );

        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    //--------------------------------unused mysterious from here---------------------------------//

    //枪支贩子
    public static StoreClient CreateTrailerGunBuyer()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "gunBuyerTrader";
        storeClient.displayName = "Militiaman";
        storeClient.spriteName = "wanted3";
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;

        // The player's refusal line is part of the main chain itself. The client is dismissed at
        // its end with no choice offered.
        storeClient.mainDialogue.SetText(storeClient.displayName, "You got guns?")
            .NextDialogue().SetText(storeClient.displayName, "I need them without serial numbers")
        .NextDialogue().SetText("PLAYER", "Sorry, Can't help you.")
            .SetEndAction(delegate
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            }

            );

        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    //化学家
    public static StoreClient CreateTrailerChemist()
    {
        // This is a wholesale SELL client with a wholesale discount of -20.
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "trailerChemist";
        storeClient.displayName = "Lower Levels Chemist";
        storeClient.spriteName = SpriteDict.GetRandomScientistSpriteName();
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.isOfferWholesale = true;
        storeClient.wholesaleDiscount = -20;

        storeClient.mainDialogue.SetText(storeClient.displayName, "I just cooked up a new batch.")
            .NextDialogue().SetText(storeClient.displayName, "You want some?")
            .SetEndAction(delegate
            {
                // Six dream_dust items are placed, one call each, when the two-line greeting ends.
                PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust", false);
            });

        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// This uses the same wholesale setup and discount as CreateTrailerChemist.
    /// </summary>
    public static StoreClient CreateTrailerWeaponSeller()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "trailerWeaponSeller";
        storeClient.displayName = "Lower Levels Dealer";
        storeClient.spriteName = SpriteDict.GetRandomShadySpriteName();
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.isOfferWholesale = true;
        storeClient.wholesaleDiscount = -20;

        storeClient.mainDialogue.SetText(storeClient.displayName, "I got your message.")
            .SetEndAction(delegate
            {
                // The end action places two glock_receiver items, four antique_grenade items and
                // one satchel, in that order.
                PlayerStore.Instance.AddDirectSellingItemToTable("glock_receiver", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("glock_receiver", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("antique_grenade", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("antique_grenade", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("antique_grenade", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("antique_grenade", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("satchel", false);
            });

        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    public static StoreClient CreateTrailerCultist()
    {
        // This is a dialogue-only client with bubbleColor set to dark. Its empty end action means
        // nothing is placed or dismissed when the two lines finish.
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "cultistTrailer";
        storeClient.displayName = "Cultist";
        storeClient.spriteName = "cul1";
        storeClient.bubbleColor = "dark";
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;

        storeClient.mainDialogue.SetText(storeClient.displayName, "<i>Greeting shopkeeper.</i>")
            .NextDialogue().SetText(storeClient.displayName, "<i>We require more blood.</i>")
            .SetEndAction(delegate
            {
            });

        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    public static StoreClient CreateTrailerGreytide()
    {
        // clientIntent is assigned twice, first SELL and then DIALOGUE. Only DIALOGUE remains when
        // CompleteClientCreation runs, while the wholesale fields set in between stay as they are.
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "greytide";
        storeClient.displayName = "Lower Levels Citizen";
        storeClient.spriteName = SpriteDict.GetGreytideSpriteName();
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        // InitScav runs after clientFaction is set to FACTION_LOWER_LEVEL.
        StoreClientFactionSetup.InitScav(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.isOfferWholesale = true;
        // The discount is the negation of a random integer, so a roll of 18 gives a wholesale
        // discount of -18.
        storeClient.wholesaleDiscount = -RNG.GetRandomInt(15, 25);
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;

        storeClient.mainDialogue.SetText(storeClient.displayName, "How much I can get for these?")
            .SetEndAction(delegate
            {
                // Three items are placed when the single question line ends: a stun_baton, a
                // glock_receiver and a sec_keycard.
                PlayerStore.Instance.AddDirectSellingItemToTable("stun_baton", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("glock_receiver", false);
                PlayerStore.Instance.AddDirectSellingItemToTable("sec_keycard", false);
            }

            );


        storeClient.CompleteClientCreation(false);
        return storeClient;
    }
}
