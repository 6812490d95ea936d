/*
 * Builds two merchant-type characters for one station, each with a conversation made of linked
 * Dialogue nodes wired before the character is returned. Nodes are created up front so choices and
 * next links can point at nodes whose text is set later. End actions change the graph as the
 * player progresses: Abby's entry switches to a short follow-up line, and Johnny's hub node gains
 * three questions after the Abby topic and a trade option after the first of them.
 */
using UnityEngine;

public class TiconderogaCharacters
{
    public static GameCharacterItem CreateAbby()
    {
        // Every node exists before any text is set, so choices added below can point at nodes
        // filled in afterwards.
        var abbyDefaultDialogue = new Dialogue();
        var abbyScavResponse2Dialogue = new Dialogue();
        var abbyDialogueB = new Dialogue();
        var abbyScavDialogue2 = new Dialogue();
        var abby = DirectoryMaster.CharacterItem(GameItem.MERCHANT);
        abby.name = "Abby";
        // This chain is the entry point until its end action swaps in abbyDialogueB.
        abby.SetDialogue(abbyDefaultDialogue);
        abby.health = 20;
        abbyDialogueB.SetText(abby.name, "Please...go get...Johnny...in the restaurant...");
        abbyScavDialogue2.SetText(abby.name, "Oh it's you. Thank you for the help.");
        // Narration with an empty speaker, then Abby's line with three choices. Only the question
        // choice leads to another node; the other two carry no target. The end action makes
        // abbyDialogueB the entry, so speaking to her again shows only the plea to fetch Johnny.
        abbyDefaultDialogue
            .SetText("", "*You rushed to the woman and asked her what's wrong*").NextDialogue()
            .SetText(abby.name,
                "*The woman mutter a few words between convulsions.* Help...I am having an Immunotosis...attack... Please go ask the kid...Johnny...in the restaurant for help...")
            .AddChoice(DirectoryMaster.Item(GameItem.QUESTION), "A kid? Shouldn't I go fetch a doctor instead?", "",
                abbyScavResponse2Dialogue)
            .AddChoice(DirectoryMaster.Item(GameItem.OK), "I'll go get him!", "")
            .AddChoice(DirectoryMaster.Item(GameItem.CANCEL), "I'll see what I can do, but no promises.", "")
            .SetEndAction(() => abby.SetDialogue(abbyDialogueB));
        // Text is set after the choice that targets this node; the choice holds the same object,
        // so it sees this text.
        abbyScavResponse2Dialogue.SetText("", "No! Just..go get Johnny...");

        return abby;
    }

    public static GameCharacterItem CreateJohnny()
    {
        var johnnyDialogue = new Dialogue();
        var johnnyDefaultDialogue = new Dialogue();
        var johnnyLandingForceDialogue = new Dialogue();
        var johnnyCaptainChurchDialogue = new Dialogue();
        var johnnyPlayerRude = new Dialogue();

        var johnnyAbbyDialogue = new Dialogue();
        var johnnyAbbyAnswer1Dialogue = new Dialogue();
        var johnnyAbbyAnswer2Dialogue = new Dialogue();
        var johnnyAbbyAnswer3Dialogue = new Dialogue();

        var johnny = DirectoryMaster.CharacterItem(GameItem.MERCHANT);
        johnny.name = "Johnny";
        // Entry point for the first meeting, replaced by the hub once this chain's end action
        // runs.
        johnny.SetDialogue(johnnyDefaultDialogue);

        // Narration, then a greeting with three choices. The end action makes johnnyDialogue the
        // entry point, so later conversations open at the hub instead of the introduction.
        johnnyDefaultDialogue.SetText("", "*You approch Johnny, a kid who is sitting in the restaurant's corner, eating some Nutrichips. He is carefully eyeing you.*").NextDialogue()
            .SetText(johnny.name, "Hi outsider. I am "+johnny.name+". What bring you to Ticonderago?")
            .SetEndAction(() => johnny.SetDialogue(johnnyDialogue))
            .AddChoice(DirectoryMaster.Item(GameItem.TALK), "We are here to trade.", "", johnnyLandingForceDialogue, null, null)
            .AddChoice(DirectoryMaster.Item(GameItem.TALK), "We are visiting the station.", "", johnnyCaptainChurchDialogue, null, null)
            .AddChoice(DirectoryMaster.Item(GameItem.CANCEL), "That's not your business, kid.", "", johnnyPlayerRude, null, null);
        
        // The trade and visit answers lead back to the hub through SetNextDialogue.
        johnnyLandingForceDialogue.SetText(johnny.name, "Then I guess you already met Joma. Unless you are here to buy food. There isn't much to trade.").SetNextDialogue(johnnyDialogue);
        johnnyCaptainChurchDialogue.SetText(johnny.name, "It's big, right? The station, and all of it was loaded with Nutrifruit. Captain Church said there enough food for us for 100 years. Can you believe it?").SetNextDialogue(johnnyDialogue);
        // The rude answer ends after narration and links back to nothing.
        johnnyPlayerRude.SetText(johnny.name, "Yea, whatever man.").NextDialogue().SetText("", "*Johnny goes back eating his chips*");
        
        // Hub node the other branches return to; its end action sets the same line it already has.
        // Choices are appended to it later by other end actions.
        johnnyDialogue.SetText(johnny.name, "Was there anything else?").SetEndAction(() =>
        {
            johnnyDialogue.SetText(johnny.name, "Was there anything else?");
        })
        .AddChoice(DirectoryMaster.Item(GameItem.TALK), "There's woman who's having some kind of attack in Main Street who need your help!", "", johnnyAbbyDialogue, null, null)
        .AddChoice(DirectoryMaster.Item(GameItem.CANCEL), "'Nevermind.'", "", null, null, null);
        
        // Three lines in sequence, then a return to the hub. The end action appends three question
        // choices to the hub, so they appear only once this topic has finished, and calls
        // ForceHide on this node.
        johnnyAbbyDialogue.SetText(johnny.name,
                "That must be Abby. She run out of meds already? Don't worry I'll send someone for her")
            .NextDialogue().SetText(johnny.name,
                "*Johnny make a hand signal and another kid that you didn't noticed before suddently step out of the shadow. He run toward the direction of Main Street with a tiny satch on his back.*")
            .NextDialogue().SetText(johnny.name, "Thanks for bringing this to my attention.")
            .SetEndAction(() =>
            {
                johnnyDialogue.AddChoice(DirectoryMaster.Item(GameItem.QUESTION), "What kind of business are you running here?", "", johnnyAbbyAnswer1Dialogue, null, null);
                johnnyDialogue.AddChoice(DirectoryMaster.Item(GameItem.QUESTION), "Why did Abby ask me to get you instead of a doctor?", "", johnnyAbbyAnswer2Dialogue, null, null);
                johnnyDialogue.AddChoice(DirectoryMaster.Item(GameItem.QUESTION), "What's wrong with Abby?", "", johnnyAbbyAnswer3Dialogue, null, null);
                johnnyAbbyDialogue.ForceHide();
            })
            .SetNextDialogue(johnnyDialogue);

        // Answering the business question enables bartering with the stock from
        // TradeSheet.GetJohnnyShop and appends a trade choice to the hub.
        johnnyAbbyAnswer1Dialogue.SetText(johnny.name, "My organization provide supplies to the people here that are otherwise unavailable, at a profit of course. We deal mostly in medications.")
            .NextDialogue().SetText(johnny.name, "Now that you know our little secret. We will grant you access to our humble shop.")
            .SetEndAction(() =>
            {
                // Barter is enabled here, before the trade choice that calls BarterShow is added,
                // so the shop is set up by the time that choice can be picked.
                johnny.BarterEnable(TradeSheet.GetJohnnyShop());
                
                // This choice has no target node; its callback opens the shop.
                johnnyDialogue.AddChoice(DirectoryMaster.Item(GameItem.TRADE), "I'll like to browse your shop", "",
                    null, () =>
                    {
                        johnny.BarterShow();
                    }, null);
            })
            .SetNextDialogue(johnnyDialogue);

        // Returns to the hub after answering.
        johnnyAbbyAnswer2Dialogue.SetText(johnny.name, "Because Banjo do not have the medication that she need. Unless you have a paper cut, there not much Banjo can do to help you.")
            .SetNextDialogue(johnnyDialogue);
        
        // Returns to the hub after answering.
        johnnyAbbyAnswer3Dialogue.SetText(johnny.name, "She have a condition called Type B Immunotosis. I guess you are not familiar with it. It is a horrible neuro degenerative disease. Depending on what stage the patient is, the symptoms include: pain, headache, convulsions, memory loss, motor function loss and finally death. Poor Abby need to take her med periodically or else she will progress to the next stage. Don't worry stranger, only Type A is contagious.")
            .SetNextDialogue(johnnyDialogue);

        return johnny;
    }
}
