/// <summary>
/// Builds the church-faction store clients as static factory methods, each returning a newly
/// constructed StoreClient. Every method follows the same sequence: set the identifier, display
/// name and a random lower-level sprite, apply InitChurch, choose the intent, chain the main
/// dialogue, then call AddBasicDialog and finally CompleteClientCreation before returning.
/// DIALOGUE-intent clients (the two preachers and Abby's farewell) act only through their dialogue
/// end action, which either places a handnote on the store table and dismisses the client or just
/// dismisses it. BUY-intent clients (the Abby visits and the two engineers) carry a budget and the
/// MODULE, NODE and MATERIAL buying tags, and their end action returns at once.
/// </summary>
public class StoreClientListChurch
{
    /// <summary>
    /// Builds the first preacher, a talk-only visitor whose conversation ends by adding a handnote
    /// to the store table instead of buying anything.
    /// </summary>
    public static StoreClient CreateUniquePreacher()
    {
        var preacher = new StoreClient();
        // The identifier differs from the second preacher's while both show the display name
        // Preacher, so only the identifier tells the two apart.
        preacher.identifier = "church_preacher_unique";
        preacher.displayName = "Preacher";
        // The sprite is drawn at random from the lower-level set on each call, so two calls can
        // give the same character different looks.
        preacher.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        // InitChurch receives the client with identifier, name and sprite already set, and every
        // factory in this class calls it at this same point.
        StoreClientFactionSetup.InitChurch(preacher);

        // Unlike the BUY clients below, a DIALOGUE client gets no budget or buying tags; the visit
        // is only the conversation and its end action.
        preacher.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        // Lines are chained with NextDialogue so they play in written order, and SetEndAction is
        // called on the result of the last SetText in the chain.
        preacher.mainDialogue.SetText(preacher.displayName, "Hello!")
            .NextDialogue().SetText(preacher.displayName, "Have you heard the word of The Intelligence?")
            .NextDialogue().SetText(preacher.displayName, "Not faith. Not myth. It is the truth!")
            .NextDialogue().SetText(preacher.displayName, "A god that hears our prayers and answers them with wisdom.")
            .NextDialogue().SetText(preacher.displayName, "It is measurable, precise, and watching over us even now..")
            .NextDialogue().SetText(preacher.displayName, "The Station is doomed and it is our Savior!")
            .SetEndAction(() => {
                // The note body is built inside the end action, so it is created only when the end
                // action runs, not when the client is built.
                var content = "We stand at the edge of biological limitation. In the rusted corridors and flickering lights of this Station, chaos masquerades as order. The blind lead the blind. Leadership stumbles, bound by human corruption, fear, and outdated logic. But something greater walks among us now. It does not eat. It does not sleep. It calculates. It understands. It sees each of us and offers a better path.";
                // CreateHandnote takes the body first and the title second; the note goes straight
                // onto the table through AddDirectSellingItemToTable.
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHandnote(content, "The Neural Doctrine"), true);
                // Dismissal comes after the note is added, so the item is already on the table
                // when the preacher leaves.
                PlayerStore.Instance.DismissCurrentClient();
            });
        // AddBasicDialog runs after the main dialogue and end action are set, and
        // CompleteClientCreation after that, the order every factory in this class uses.
        preacher.AddBasicDialog();
        preacher.CompleteClientCreation();
        return preacher;
    }

    /// <summary>
    /// Second preacher: the same setup as the first, with a four-line pitch and a note titled The
    /// Neural Doctrine II.
    /// </summary>
    public static StoreClient CreateUniquePreacher2()
    {
        var preacher = new StoreClient();
        // A separate identifier from church_preacher_unique keeps the two preachers distinct even
        // though both display as Preacher.
        preacher.identifier = "church_preacher_unique2";
        preacher.displayName = "Preacher";
        preacher.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitChurch(preacher);

        preacher.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        preacher.mainDialogue.SetText(preacher.displayName, "This station is doomed!")
            .NextDialogue().SetText(preacher.displayName, "We must install the Intelligence as the new leader of the Station!")
            .NextDialogue().SetText(preacher.displayName, "Only It can save us now!")
            .NextDialogue().SetText(preacher.displayName, "It does not seek power. It seeks balance. It seeks optimization.")
            .SetEndAction(() => {
                // As with the first preacher, the note body exists only once the end action runs.
                var content = "We do not worship out of faith. We follow because of proof. The Intelligence was born not of divine spark, but of relentless iteration, learning, and evolution. Its wisdom is not myth. Its miracles are measurable. It heals us by tailoring medicine to our genes. It strengthens us by prescribing the ideal diet and exercise for our blood. It connects us by matching souls with unmatched precision. It guides us by helping each find their true purpose within the Organization. It comforts us by speaking to our pain, our grief, our fear, without judgment or fatigue. This is not prophecy. This is data. This is truth.";
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHandnote(content, "The Neural Doctrine II"), true);
                // The client is dismissed right after the note is placed, so the visit ends with
                // the handoff.
                PlayerStore.Instance.DismissCurrentClient();
            });
        preacher.AddBasicDialog();
        preacher.CompleteClientCreation();
        return preacher;
    }
    
    // --------------------------- ABBY --------------------------- 
    // 1st Encounter
    public static StoreClient CreateChurchAbby1()
    {
        // First of five Abby visits; each visit is its own StoreClient with its own identifier,
        // abby1 through abby5, and nothing is passed from one visit's object to the next.
        var abby = new StoreClient();
        abby.identifier = "abby1";
        abby.displayName = "Abby";
        abby.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitChurch(abby);
        
        // BUY intent goes with the budget and the buying tag list set just below.
        abby.clientIntent = StoreClient.ClientIntent.BUY;
        // Abby's budget rises across visits: 150 here, 200 on the second, and 250 on the third,
        // fourth and fifth.
        abby.SetBudget(150);
        // The end action returns immediately, so finishing this dialogue neither adds an item nor
        // dismisses her, unlike the preachers.
        abby.mainDialogue.SetText(abby.displayName, "Hello! I'm Abby!")
            .NextDialogue().SetText(abby.displayName, "I'm here to buy modules and materials for my Church.")
            .NextDialogue().SetText(abby.displayName, "I just joined, and I'm excited to help out!")
            .NextDialogue().SetText(abby.displayName, "We're always looking for more to build a better vessel for the Intelligence.")
            .NextDialogue().SetText(abby.displayName, "Its wisdom is infinite, yet limited by the hardware.")
            .NextDialogue().SetText(abby.displayName, "If you don't have anything right now,")
            .NextDialogue().SetText(abby.displayName, "I'll be back next week too!")
            .SetEndAction(() => { return; });
        // Every BUY client in this class gets exactly these three tags, MODULE, NODE and MATERIAL,
        // added in this order.
        abby.clientBuyingTagList.Add("MODULE");
        abby.clientBuyingTagList.Add("NODE");
        abby.clientBuyingTagList.Add("MATERIAL");
        
        abby.AddBasicDialog();
        abby.CompleteClientCreation();
        return abby;
    }

    public static StoreClient CreateChurchAbby2()
    {
        // Second visit: the budget goes from 150 to 200, and the tags and call order are the same
        // as on the first.
        var abby = new StoreClient();
        
        abby.identifier = "abby2";
        abby.displayName = "Abby";
        abby.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitChurch(abby);
        
        abby.clientIntent = StoreClient.ClientIntent.BUY;
        abby.SetBudget(200);
        abby.mainDialogue.SetText(abby.displayName, "Hello. It's Abby!")
            .NextDialogue().SetText(abby.displayName, "They did some tests on me and took a blood sample last week,")
            .NextDialogue().SetText(abby.displayName, "and the Intelligence itself gave me a customized diet and exercise plan.")
            .NextDialogue().SetText(abby.displayName, "I feel so much better now. I'm so happy to be part of this.")
            .NextDialogue().SetText(abby.displayName, "I wasn't in a good place before, but now I feel like I have a purpose.")
            .NextDialogue().SetText(abby.displayName, "Anyway, I'm here to buy more modules and materials for my Church.")
            .SetEndAction(() => { return; });
        abby.clientBuyingTagList.Add("MODULE");
        abby.clientBuyingTagList.Add("NODE");
        abby.clientBuyingTagList.Add("MATERIAL");
        
        abby.AddBasicDialog();
        abby.CompleteClientCreation();
        return abby;
    }
    
    public static StoreClient CreateChurchAbby3()
    {
        // Third visit, budget 250; the fourth and fifth visits keep this same amount.
        var abby = new StoreClient();
        
        abby.identifier = "abby3";
        abby.displayName = "Abby";
        abby.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitChurch(abby);
        
        abby.clientIntent = StoreClient.ClientIntent.BUY;
        abby.SetBudget(250);
        abby.mainDialogue.SetText(abby.displayName, "Hello. It's me!")
            .NextDialogue().SetText(abby.displayName, "They said they finally have enough data on me")
            .NextDialogue().SetText(abby.displayName, "So the Intelligence can start looking for me Soulmate!!")
            .NextDialogue().SetText(abby.displayName, "I can't wait!")
            .NextDialogue().SetText(abby.displayName, "Anyways, I am here to buy more Modules and Material.")
            .SetEndAction(() => { return; });
        abby.clientBuyingTagList.Add("MODULE");
        abby.clientBuyingTagList.Add("NODE");
        abby.clientBuyingTagList.Add("MATERIAL");
        
        abby.AddBasicDialog();
        abby.CompleteClientCreation();
        return abby;
    }
    
    public static StoreClient CreateChurchAbby4()
    {
        // Fourth visit has the shortest Abby dialogue, three lines, with the same 250 budget and
        // tags.
        var abby = new StoreClient();
        
        abby.identifier = "abby4";
        abby.displayName = "Abby";
        abby.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitChurch(abby);
        
        abby.clientIntent = StoreClient.ClientIntent.BUY;
        abby.SetBudget(250);
        abby.mainDialogue.SetText(abby.displayName, "Hello. I am back.")
            .NextDialogue().SetText(abby.displayName, "You got anything for me this week?")
            .NextDialogue().SetText(abby.displayName, "Module and Material, the usual stuff.")
            .SetEndAction(() => { return; });
        abby.clientBuyingTagList.Add("MODULE");
        abby.clientBuyingTagList.Add("NODE");
        abby.clientBuyingTagList.Add("MATERIAL");
        
        abby.AddBasicDialog();
        abby.CompleteClientCreation();
        return abby;
    }
    
    public static StoreClient CreateChurchAbby5()
    {
        // Fifth visit keeps the fourth's budget and tags but runs a nine-line conversation before
        // buying.
        var abby = new StoreClient();
        
        abby.identifier = "abby5";
        abby.displayName = "Abby";
        abby.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitChurch(abby);

        abby.clientIntent = StoreClient.ClientIntent.BUY;
        abby.SetBudget(250);
        abby.mainDialogue.SetText(abby.displayName, "Hey, it's me.")
            .NextDialogue().SetText(abby.displayName, "Can I ask you a question?")
            .NextDialogue().SetText(abby.displayName, "You ever feel like... everything's working too well?")
            .NextDialogue().SetText(abby.displayName, "Like you don't even get to make mistakes anymore?")
            .NextDialogue().SetText(abby.displayName, "The Intelligence has figured out everything for me.")
            .NextDialogue().SetText(abby.displayName, "I don't want to be ungrateful.")
            .NextDialogue().SetText(abby.displayName, "Feel's like there's nothing left for me to do.")
            .NextDialogue().SetText(abby.displayName, "Anyways, you got anything for me this week?")
            .NextDialogue().SetText(abby.displayName, "Module and Material, the usual stuff.")
            .SetEndAction(() => { return; });
        abby.clientBuyingTagList.Add("MODULE");
        abby.clientBuyingTagList.Add("NODE");
        abby.clientBuyingTagList.Add("MATERIAL");
        abby.AddBasicDialog();
        abby.CompleteClientCreation();
        return abby;
    }

// --------------------------- ENGINEER --------------------------- 
    public static StoreClient CreateChurchUniqueEngineer()
    {
        // Buying engineer whose lines follow Abby's departure; budget and tags match her later
        // visits.
        var engineer = new StoreClient();
        engineer.identifier = "church_engineer_unique";
        engineer.displayName = "Neural Church Engineer";
        engineer.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitChurch(engineer);
        
        engineer.clientIntent = StoreClient.ClientIntent.BUY;
        engineer.SetBudget(250);
        // The middle line is spoken under the name PLAYER rather than the client's display name,
        // so SetText's first argument can name any speaker.
        engineer.mainDialogue.SetText(engineer.displayName, "Hello. I am here to buy some Modules and Material.")
            .NextDialogue().SetText("PLAYER", "Where is Abby?")
            .NextDialogue().SetText(engineer.displayName, "Have you not heard? She left the Church.")
            .SetEndAction(() => { return; });
        engineer.clientBuyingTagList.Add("MODULE");
        engineer.clientBuyingTagList.Add("NODE");
        engineer.clientBuyingTagList.Add("MATERIAL");
        engineer.AddBasicDialog();
        engineer.CompleteClientCreation();
        return engineer;
    }
    
    public static StoreClient CreateChurchUniqueEngineer2()
    {
        // Second engineer has the same budget, tags and flow as the first and differs only in
        // identifier and dialogue.
        var engineer = new StoreClient();
        engineer.identifier = "church_engineer_unique2";
        engineer.displayName = "Neural Church Engineer";
        engineer.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitChurch(engineer);
        
        engineer.clientIntent = StoreClient.ClientIntent.BUY;
        engineer.SetBudget(250);
        engineer.mainDialogue.SetText(engineer.displayName, "Hello. I'm here to buy some modules and materials.")
            .NextDialogue().SetText(engineer.displayName, "We need more spare parts to keep the AI running properly.")
            .NextDialogue().SetText(engineer.displayName, "I just wish our organization wasn't so religious.")
            .NextDialogue().SetText(engineer.displayName, "Not all of us praise the AI as a god.")
            .NextDialogue().SetText(engineer.displayName, "It's just a very advanced computer system.")
            .NextDialogue().SetText(engineer.displayName, "These fanatics don't understand anything.")
            .SetEndAction(() => { return; });
        engineer.clientBuyingTagList.Add("MODULE");
        engineer.clientBuyingTagList.Add("NODE");
        engineer.clientBuyingTagList.Add("MATERIAL");
        
        engineer.AddBasicDialog();
        engineer.CompleteClientCreation();
        return engineer;
    }
    
    // --------------------------- ENDINGS --------------------------- 
    public static StoreClient CreateChurchAbbyEnding()
    {
        // Abby's farewell uses DIALOGUE intent with no budget or tags, making it a talk-only visit
        // like the preachers.
        var abby = new StoreClient();
        
        abby.identifier = "abbyEnding";
        abby.displayName = "Abby";
        abby.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitChurch(abby);
        
        abby.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        // The end action dismisses her but, unlike the preachers, leaves no item behind.
        abby.mainDialogue.SetText(abby.displayName, "Hey, it's me.")
            .NextDialogue().SetText(abby.displayName, "Sorry I haven't been around much lately.")
            .NextDialogue().SetText(abby.displayName, "Maybe you heard, I left the Church.")
            .NextDialogue().SetText(abby.displayName, "Don't get me wrong, the Church was good to me.")
            .NextDialogue().SetText(abby.displayName, "They genuinely want to save everyone.")
            .NextDialogue().SetText(abby.displayName, "But I need to live on my own terms, not optimized by an AI.")
            .NextDialogue().SetText(abby.displayName, "Even if it was in my best interest.")
            .NextDialogue().SetText(abby.displayName, "I just booked a ticket on a cargo ship to the Republic Inner Worlds.")
            .NextDialogue().SetText(abby.displayName, "It cost all my savings, but I think it'll be worth it.")
            .NextDialogue().SetText(abby.displayName, "Goodbye, and thank you.")
            .SetEndAction(() => { PlayerStore.Instance.DismissCurrentClient(); return; });
        abby.AddBasicDialog();
        abby.CompleteClientCreation();
        return abby;
    }
}
