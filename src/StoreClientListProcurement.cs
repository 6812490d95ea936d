/// <summary>
/// Builds procurement clients in offer and collect pairs. An offer client proposes a delivery, and
/// when its deal is accepted the matching collect client is built and given the offer's
/// ProcurementData. That data holds the offer and collect descriptions, a randomized reward, the
/// day count and a getBarterResult delegate that counts matching items in the back inventory and
/// accepts only an exact quantity. The machinist's acceptance also puts a slip made from that data
/// on the store table. Each client's allDone dialogue makes the current client leave.
/// </summary>
public class StoreClientListProcurement
{

    public static StoreClient CreateNurseProcurementOffer()
    {
        var nurse = new StoreClient();
        nurse.identifier = "nurseProcurementOffer";
        nurse.displayName = "Nurse";
        
        nurse.clientIntent = StoreClient.ClientIntent.PROCUREMENT_OFFER;
        
        nurse.procurementData = new ProcurementData();
        // descriptionOffer carries the deadline, while descriptionCollect lists only the goods.
        nurse.procurementData.descriptionOffer = "5 Blood Bags in 3 days";
        nurse.procurementData.descriptionCollect = "5 Blood Bags";
        nurse.procurementData.clientName = nurse.displayName;
        // The reward is 100 plus whatever RNG.GetRandomInt(0,25) returns, rolled once when the
        // offer is built; a roll of 10 gives 110.
        nurse.procurementData.finalReward = 100 + RNG.GetRandomInt(0,25);
        nurse.procurementData.day = 3;
        // The check reads the back inventory at the moment getBarterResult is invoked, not when
        // the offer is made.
        nurse.procurementData.getBarterResult = () => {
            BarterResult _result = new BarterResult();
            int num = 0;
            // Only items whose identifier equals blood_bag are counted; everything else in the
            // back inventory is ignored.
            foreach (GameItem gameItem in EmporiumEntry.Instance.backInvinvElement.childItems)
            {
                if (gameItem.identifier.Equals("blood_bag")) num++;
            }
            // Acceptance needs exactly five: four bags or six bags both give isAccepted false.
            if (num == 5)
            {
                _result.isAccepted = true;
                _result.response = "That's everything";
            }
            else
            {
                // A rejected result sets no response text.
                _result.isAccepted = false;
            }
            return _result;
        };
        nurse.mainDialogue.SetText(nurse.displayName, "Hello, my clinic is in need of blood supply.")
            .NextDialogue().SetText(nurse.displayName, "Can you supply 5 Blood Bags in 3 days?")
            .NextDialogue().SetText(nurse.displayName, "We are willing to pay 100 credits");
        nurse.acceptDealDialogue = new Dialogue();
        nurse.acceptDealDialogue.SetText(nurse.displayName, "Good.").SetEndAction(() => {
            // Builds the collect client and assigns it this offer's procurementData, so the
            // collect visit uses the same reward and barter check.
            var newClient = CreateNurseProcurementCollect();
            newClient.procurementData = nurse.procurementData;
        });
        // The allDone step ends the visit through DialogUIManager's CurrentClientLeave.
        nurse.allDoneDialogue = new Dialogue().SetText(nurse.displayName, "See you in 3 days").SetEndAction(() => {
            DialogUIManager.Instance.CurrentClientLeave();
        });
        nurse.CompleteClientCreation();
        return nurse;
    }

    /// <summary>
    /// Collect client for the nurse; it sets no procurementData itself, and the caller assigns it
    /// after construction.
    /// </summary>
    static StoreClient CreateNurseProcurementCollect()
    {
        var nurse = new StoreClient();
        nurse.identifier = "nurseProcurementCollect";
        nurse.displayName = "Nurse";
        
        nurse.clientIntent = StoreClient.ClientIntent.PROCUREMENT_COLLECT;
        
        
        nurse.mainDialogue.SetText(nurse.displayName, "Hello, I am back to collect the blood bags")
            .NextDialogue().SetText(nurse.displayName, "You have them I hope");
        nurse.acceptDealDialogue = new Dialogue();
        nurse.acceptDealDialogue.SetText(nurse.displayName, "Excellent, here is your credits.")
            .SetEndAction(() => {
            });
        nurse.allDoneDialogue = new Dialogue().SetText(nurse.displayName, "Goodbye").SetEndAction(() => {
            DialogUIManager.Instance.CurrentClientLeave();
        });
        nurse.CompleteClientCreation();
        return nurse;
    }

    public static StoreClient CreateMachinistProcurementOffer()
    {
        var machinist = new StoreClient();
        machinist.identifier = "machinistProcurementOffer";
        machinist.displayName = "Machinist";
        machinist.spriteName = SpriteDict.GetRandomEngSpriteName();
        machinist.clientIntent = StoreClient.ClientIntent.PROCUREMENT_OFFER;
        
        machinist.procurementData = new ProcurementData();
        machinist.procurementData.descriptionOffer = "3 Metal Ingots";
        machinist.procurementData.descriptionCollect = "3 Metal Ingots";
        machinist.procurementData.clientName = machinist.displayName;
        // The reward is 180 plus RNG.GetRandomInt(15,30); a roll of 20 gives 200.
        machinist.procurementData.finalReward = 180 + RNG.GetRandomInt(15,30);
        machinist.procurementData.day = 4;
        machinist.procurementData.getBarterResult = () => {
            BarterResult _result = new BarterResult();
            int num = 0;
            foreach (GameItem gameItem in EmporiumEntry.Instance.backInvinvElement.childItems)
            {
                if (gameItem.identifier.Equals("metal_ingot")) num++;
            }
            // Exactly three metal_ingot items are required; any other count rejects the barter.
            if (num == 3)
            {
                _result.isAccepted = true;
                _result.response = "That's everything.";
            }
            else
            {
                _result.isAccepted = false;
            }
            return _result;
        };
        // The last line concatenates finalReward, so the quoted price matches the rolled reward,
        // for example 200 credits after a roll of 20.
        machinist.mainDialogue.SetText(machinist.displayName, "Hey there, I'm working on a project and need some supplies.")
            .NextDialogue().SetText(machinist.displayName, "Can you get 3 Metal Ingots in 4 days?")
            .NextDialogue().SetText(machinist.displayName, "I'll pay " + machinist.procurementData.finalReward + " credits for it.");
        machinist.acceptDealDialogue = new Dialogue();
        machinist.acceptDealDialogue.SetText(machinist.displayName, "Great, I'll be back.")
            .SetEndAction(() => {
                var newClient = CreateMachinistProcurementCollect();
                newClient.procurementData = machinist.procurementData;
                // The slip is built from the procurement data after it is assigned to the collect
                // client and goes straight onto the store table.
                PlayerStore.Instance.AddDirectSellingItemToTable(newClient.procurementData.CreateSlip(), true);
            });
        machinist.allDoneDialogue = new Dialogue().SetText(machinist.displayName, "See you in 4 days.").SetEndAction(() => {
            DialogUIManager.Instance.CurrentClientLeave();
        });
        machinist.CompleteClientCreation();
        return machinist;
    }

    /// <summary>
    /// Collect half of the machinist deal; procurementData is assigned by the offer's accept action
    /// after this returns.
    /// </summary>
    private static StoreClient CreateMachinistProcurementCollect()
    {
        var machinist = new StoreClient();
        machinist.identifier = "machinistProcurementCollect";
        machinist.displayName = "Machinist";
        
        machinist.clientIntent = StoreClient.ClientIntent.PROCUREMENT_COLLECT;
        
        machinist.mainDialogue.SetText(machinist.displayName, "Hey, I'm here to pick up those Metal Ingots.")
            .NextDialogue().SetText(machinist.displayName, "You got them, right?");
            
        machinist.acceptDealDialogue = new Dialogue();
        machinist.acceptDealDialogue.SetText(machinist.displayName, "Excellent, here's your payment.")
            .SetEndAction(() => {
            });
            
        machinist.allDoneDialogue = new Dialogue().SetText(machinist.displayName, "Catch you later.").SetEndAction(() => {
            DialogUIManager.Instance.CurrentClientLeave();
        });
        
        machinist.CompleteClientCreation();
        return machinist;
    }
}
