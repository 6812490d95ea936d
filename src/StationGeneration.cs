/*
 * Builds each predefined station as a graph of rooms rooted at a room of type Ship, and that root
 * is passed to the Station constructor. Rooms come from RoomFactory or direct construction and are
 * linked with FullyConnectToRoom. Some rooms then receive premade enemy parties or NPCs, and in
 * several stations attached loot is spawned once the layout is built. Story content is made of
 * Dialogue objects joined with fluent calls: pages follow one another, choices point to other
 * dialogues or run actions, and end actions can rewrite a dialogue or call ForceDisable on it. Two
 * methods return a station that holds only the ship room.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StationGeneration
{
    //Stations
    public static Station GenerateWaystation()
    {
        // The Ship room is the root the Station starts from, and every other room is reached only
        // through the connections made below. Here hydroponics and crew quarters link to it
        // directly, and the rest branch off the crew quarters.
        Room ship = new Room("Waystation Entrance", Room.Type.Ship);

        Room hydroponic = RoomFactory.CreateHydroponic(Room.Type.None);
        ship.FullyConnectToRoom(hydroponic);

        Room crew = RoomFactory.CreateCrewQuarter(Room.Type.NPC);
        // In this method, enemy parties go only into rooms created with Room.Type.NPC; the rooms
        // of type None get no raiders.
        crew.AddRaidersToRoom(EnemyFactory.CreatePremadeRaiderParty());
        ship.FullyConnectToRoom(crew);

        Room cafeteria = RoomFactory.CreateCafeteria(Room.Type.None);
        crew.FullyConnectToRoom(cafeteria);

        Room kitchen = RoomFactory.CreateKitchen(Room.Type.NPC);
        kitchen.AddRaidersToRoom(EnemyFactory.CreatePremadeRaiderParty2());
        cafeteria.FullyConnectToRoom(kitchen);

        Room bridge = RoomFactory.CreateCustomRoom("Bridge", null, Room.Type.NPC);
        bridge.AddRaidersToRoom(EnemyFactory.CreatePremadeRaiderBoss());
        cafeteria.FullyConnectToRoom(bridge);

        Room clinic = RoomFactory.CreateInfirmary(Room.Type.None);
        bridge.FullyConnectToRoom(clinic);

        // Loot is spawned only after every room exists and is connected. The ship room and the
        // bridge get none in this station.
        hydroponic.SpawnAttachedLoot();
        crew.SpawnAttachedLoot();
        cafeteria.SpawnAttachedLoot();
        kitchen.SpawnAttachedLoot();
        clinic.SpawnAttachedLoot();
        return new Station(ship);
    }

    public static Station GenerateStationOne()
    {
        // A short chain: ship, entrance, checkpoint and hallway, with hydroponics and cafeteria
        // both hanging off the hallway. The hallway is a CreateCustomRoom room given only a name.
        Room ship = new Room("Plundered pastel inc. Outpost Station", Room.Type.Ship);

        Room entrance = RoomFactory.CreateEntrance(Room.Type.NPC);
        entrance.FullyConnectToRoom(ship);

        Room securityCheckpoint = RoomFactory.CreateSecurityCheckpoint(Room.Type.NPC);
        securityCheckpoint.FullyConnectToRoom(entrance);
        securityCheckpoint.AddRaidersToRoom(EnemyFactory.CreatePremadeJunkers());

        Room corridor = RoomFactory.CreateCustomRoom("Hallway");
        corridor.FullyConnectToRoom(securityCheckpoint);

        Room hydroponic = RoomFactory.CreateHydroponic(Room.Type.None);
        hydroponic.FullyConnectToRoom(corridor);

        Room cafeteria = RoomFactory.CreateCafeteria(Room.Type.None);
        cafeteria.FullyConnectToRoom(corridor);

        entrance.SpawnAttachedLoot();
        securityCheckpoint.SpawnAttachedLoot();
        // After the checkpoint's attached loot is spawned, a general pouch is also put on its
        // floor through TryAcceptAll.
        GraphUtils.TryAcceptAll(securityCheckpoint.floorInventory, DirectoryMaster.Item("pouch_general"));

        hydroponic.SpawnAttachedLoot();
        cafeteria.SpawnAttachedLoot();

        return new Station(ship);
    }

    public static Station GenerateStationTwo()
    {
        Room ship = new Room("Plundered Davre Food LTD Outpost Station", Room.Type.Ship);

        // The arrival text belongs to the ship room. Its end action calls ForceDisable on the same
        // Dialogue object, which the lambda captures.
        Dialogue arriveDialogue = new Dialogue();
        arriveDialogue.SetText("", "Your dropship arrive to a Davre Food LTD Outpost Station, This station was originally build as a logistic hub to support the company's operation in the sector. " +
            "The outpost has clearly been looted, hopefully there is still some thing left.")
            .SetEndAction(() => arriveDialogue.ForceDisable());
        ship.dialogues.Add(arriveDialogue);

        Room entrance = RoomFactory.CreateEntrance(Room.Type.None);
        entrance.FullyConnectToRoom(ship);

        Room securityCheckpoint = RoomFactory.CreateSecurityCheckpoint(Room.Type.NPC);
        securityCheckpoint.FullyConnectToRoom(entrance);
        securityCheckpoint.AddRaidersToRoom(EnemyFactory.CreatePremadeEasy());

        // The hallway is a hub with three branches: a service hallway leading to the cafeteria
        // with the kitchen behind it, a medical hallway with clinic and medical storage, and a
        // manufacturing hallway with hydroponics, canning and workshop.
        Room corridor = RoomFactory.CreateCustomRoom("Hallway");
        corridor.FullyConnectToRoom(securityCheckpoint);

        Room corridor2 = RoomFactory.CreateCustomRoom("Service Hallway");
        corridor2.FullyConnectToRoom(corridor);

        //Cafe Line
        Room cafeteria = RoomFactory.CreateCafeteria(Room.Type.NPC);
        cafeteria.FullyConnectToRoom(corridor2);
        cafeteria.AddRaidersToRoom(EnemyFactory.CreatePremadeEasy());

        Room kitchen = RoomFactory.CreateKitchen(Room.Type.None);
        kitchen.FullyConnectToRoom(cafeteria);

        //Clinic Line
        Room corridor3 = RoomFactory.CreateCustomRoom("Medical Hallway", null, Room.Type.NPC);
        corridor3.FullyConnectToRoom(corridor);

        // In this layout the clinic and medical storage connect only to this medical hallway, so
        // reaching them means passing the party placed here.
        corridor3.AddRaidersToRoom(EnemyFactory.CreatePremadeSadistDuoParty());

        Room clinic = RoomFactory.CreateInfirmary(Room.Type.None);
        clinic.FullyConnectToRoom(corridor3);

        Room medBay = RoomFactory.CreateMedicalStorageRoom();
        medBay.FullyConnectToRoom(corridor3);

        //Manufacturing Line
        Room corridor4 = RoomFactory.CreateCustomRoom("Manufacturing Hallway");
        corridor4.FullyConnectToRoom(corridor);

        Room hydroponic = RoomFactory.CreateHydroponic(Room.Type.None);
        hydroponic.FullyConnectToRoom(corridor4);

        Room canning = RoomFactory.CreateCanningRoom(Room.Type.NPC);
        canning.FullyConnectToRoom(corridor4);
        canning.AddRaidersToRoom(EnemyFactory.CreatePremadeSadistDuoParty());

        Room workshop = RoomFactory.CreateWorkshop(Room.Type.NPC);
        workshop.FullyConnectToRoom(corridor4);
        workshop.AddRaidersToRoom(EnemyFactory.CreatePremadeJunkers());

        // Loot spawns only in the seven rooms listed here. The entrance, the checkpoint and all
        // hallways get none.
        hydroponic.SpawnAttachedLoot();
        canning.SpawnAttachedLoot();
        workshop.SpawnAttachedLoot();
        // The workshop also gets a small modular backpack on its floor, on top of its attached
        // loot.
        GraphUtils.TryAcceptAll(workshop.floorInventory, DirectoryMaster.Item("backpack_small_modular"));

        cafeteria.SpawnAttachedLoot();
        kitchen.SpawnAttachedLoot();
        clinic.SpawnAttachedLoot();
        medBay.SpawnAttachedLoot();
        return new Station(ship);
    }

    public static Station GenerateStationThree()
    {
        // This station spawns no attached loot. Its rooms carry NPCs, barter and dialogue trees
        // instead.
        Room ship = new Room("Ticonderoga Makeshift Trading Station", Room.Type.Ship);

        Dialogue arriveDialogue = new Dialogue();
        arriveDialogue.SetText(
            "Ticonderoga Station", 
            "Your dropship arrive to Ticonderoga Station, a derelict super freighter converted into a trading station. You can't help but " +
            "wonder if the thrusters still works. You see that only half of every lightbulb is powered on.")
            .NextDialogue()
            .SetText(
            "",
            "You see a girl spying on you behind some crates. She leaves as soon as she realized that she's spotted")
            .SetEndAction(() => arriveDialogue.ForceDisable());
        ship.dialogues.Add(arriveDialogue);

        Room entrance = RoomFactory.CreateEntrance(Room.Type.None);
        entrance.FullyConnectToRoom(ship);

        Room securityCheckpoint = RoomFactory.CreateSecurityCheckpoint(Room.Type.NPC);
        securityCheckpoint.FullyConnectToRoom(entrance);

        // AddRaidersToRoom returns the characters it placed, and the code indexes the first two.
        // The premade guard party must therefore hold at least two characters, or the List indexer
        // throws ArgumentOutOfRangeException.
        List<GameCharacterItem> guards = securityCheckpoint.AddRaidersToRoom(EnemyFactory.CreatePremadeGearedGuards());
        guards[0].SetName("Sergent Riggs");
        guards[1].SetName("Guardsman Williams");

        // The second guard gets a one-page dialogue with a single acknowledgement choice that has
        // no target dialogue.
        Dialogue guardDialogue = new Dialogue();
        guardDialogue.SetText("Guardsman Williams",
            "I am Williams with Ticonderoga Security. If you need anything ask my boss Sergent Riggs.")
            .AddChoice(DirectoryMaster.Item("ok"), "ok.");
        guards[1].SetDialogue(guardDialogue);

        // Created empty first so the topic dialogues below can name it as their next dialogue
        // before its own text and choices are set further down. Every topic returns here, which
        // makes it the hub of the questioning.
        Dialogue guardDialogueTalk = new Dialogue();

        //Choices
        Dialogue whoAreWeDialogue = new Dialogue();

        Dialogue foodSupplyDialogue = new Dialogue();
        Dialogue foodExpireDialogue = new Dialogue();

        Dialogue myselfDialogue = new Dialogue();
        Dialogue threatDialogue = new Dialogue();
        Dialogue leaderDialogue = new Dialogue();
        Dialogue joeDialogue = new Dialogue();

        whoAreWeDialogue.SetText("Sergent Riggs",
            "Ticonderago was used to transport Nutrifruit products for pastel before it. When we got Jumped into the Subspace, the incident was just getting started. " +
            "We explored the Subspace until our fuel run out hoping find a way to go back to civilisation. But we found nothing but emptiness.")
            .NextDialogue()
            .SetText("Sergent Riggs",
            "Eventually, our fuel run out and we sat still in the Subspace. With the cargo we were transporting we had plenty of food. " +
            "As time go by we made modification to make the ship more livable. We started to find other ships in the Subspace. " +
            "The smaller ships didn't have much and most joined our crew in exchange for food and room")
             .NextDialogue()
             .SetText("Sergent Riggs",
            "With the larger ships, we trade our Nutrifruit cargo for other things we need, specialy energy credit to run our electricals and spare parts to maintain our ship.")
            .AddChoice(DirectoryMaster.Item("ok"), "I see", "", guardDialogueTalk,
            () => {
                guardDialogueTalk.AddChoice(DirectoryMaster.Item("question"), "How much of the original Nutrifruit cargo do you still have?", "", foodSupplyDialogue);
                guardDialogueTalk.AddChoice(DirectoryMaster.Item("question"), "Won't the food expire at some point?", "", foodExpireDialogue);
            });

        foodSupplyDialogue.SetText("Sergent Riggs",
            "I am not in charge of the food supply here, but as far as I am concerned, we still have plenty to trade. " +
            "Did you see the size of the station? It was one of the largest superfreighters to be build and all of it was filled with food.")
            .SetNextDialogue(guardDialogueTalk);

        foodExpireDialogue.SetText("Sergent Riggs",
            "pastel's food was designed for space travel. If properly stored in temperature and humidity controlled environment, the seal will keep the food fresh for a long long time.")
            .SetNextDialogue(guardDialogueTalk);

        myselfDialogue.SetText("Sergent Riggs",
            "Me? Sergent John Riggs. Before the Jump, I was a corporate marine for pastel guarding their ship or stations against pirates. " +
            "Now I am Head of Security here. Frankly, my live here is better than before. The station is counting on my team to keep them safe.")
            .SetNextDialogue(guardDialogueTalk);

        threatDialogue.SetText("Sergent Riggs",
            "Pirates, raiders... just like before the Jump. They are bolder than before because now, they are desperate.")
            .SetNextDialogue(guardDialogueTalk);

        leaderDialogue.SetText("Sergent Riggs",
            "Captain Church is the woman in charge here. She was the captain even before I started working on Ticonderoga. She never lead us astray.")
            .SetNextDialogue(guardDialogueTalk);

        joeDialogue.SetText("Sergent Riggs",
            "Yes, Joma is the one in charge of selling our food reserve to outsiders. But if you are looking for anything else, look around the Market Level.")
            .SetNextDialogue(guardDialogueTalk);

        // The hub's text and choices are set last, once every topic dialogue it points to exists.
        // The final "Nevermind" choice passes no target.
        guardDialogueTalk.SetText("Sergent Riggs", "Yes?")
            .AddChoice(DirectoryMaster.Item("question"), "Can you tell me more about Ticonderoga?", "", whoAreWeDialogue)
            .AddChoice(DirectoryMaster.Item("question"), "What can you tell about yourself?", "", myselfDialogue)
            .AddChoice(DirectoryMaster.Item("question"), "What kind of threat do you have to deal with here?", "", threatDialogue)
            .AddChoice(DirectoryMaster.Item("question"), "Do you have a leader? Who is in charge here.", "", leaderDialogue)
            .AddChoice(DirectoryMaster.Item("question"), "You mentioned something about trading?", "", joeDialogue)
            .AddChoice(DirectoryMaster.Item("ok"), "Nevermind.");

        Dialogue guardDialogue2 = new Dialogue();
        // The checkpoint intro has a narration page and then the first guard's greeting. Its
        // second choice opens the question hub with an empty action.
        guardDialogue2.SetText("Security Check Point", "*Your party walk into the room. A pair of heavly armed guards is manning the check point*")
            .SetEndAction(() => guardDialogue2.ForceDisable())
            .NextDialogue()
            .SetText("Sergent Riggs",
            "Hello, this is Ticonderoga Station. If you are looking for trouble, I suggest to go back on your ship and leave now. " +
            "Otherwise step inside, we have food, medical services and goods to trade, provide if you have the credits.")
            .AddChoice(DirectoryMaster.Item("ok"), "Understood")
            .AddChoice(DirectoryMaster.Item("question"), "I have some questions.", "", guardDialogueTalk, () => {});

        // Talking to the first guard directly skips the room intro and opens the question hub.
        guards[0].SetDialogue(guardDialogueTalk);
        securityCheckpoint.dialogues.Add(guardDialogue2);

        Room foyer = RoomFactory.CreateCustomRoom("Foyer", null, Room.Type.NPC);
        foyer.FullyConnectToRoom(securityCheckpoint);

        // The foyer NPC comes from a character factory. The foyer dialogue below opens with an
        // empty page before its narration page.
        GameCharacterItem foyerNPC = TiconderogaCharacters.CreateAbby();
        foyer.AddNPC(foyerNPC);

        Dialogue foyerDialogue = new Dialogue();
        foyerDialogue.SetText("", "")
            .NextDialogue()
            .SetText("",
            "You see a person in worker's overall sitting against wall. They are having violent convulsions.")
            .SetEndAction(() => foyerDialogue.ForceDisable());
        foyer.dialogues.Add(foyerDialogue);

        // The visitor hallway is the second hub: the restaurant, bridge, clinic and trade shop all
        // connect to it.
        Room trafficHallway = RoomFactory.CreateCustomRoom("Visitor Hallway");
        trafficHallway.FullyConnectToRoom(foyer);

        Room diner = RoomFactory.CreateCustomRoom("pastel inc. Vending Machine Restaurant", null, Room.Type.NPC);
        diner.FullyConnectToRoom(trafficHallway);
        GameCharacterItem dinerNPC = TiconderogaCharacters.CreateJohnny();
        diner.AddNPC(dinerNPC);

        Room bridge = RoomFactory.CreateCustomRoom("Bridge", null, Room.Type.None);
        bridge.FullyConnectToRoom(trafficHallway);

        Room clinic = RoomFactory.CreateCustomRoom("'Dr.' Banjo's Clinic");
        clinic.FullyConnectToRoom(trafficHallway);

        // Declared empty so both answer dialogues can point back to it before its greeting is
        // written below.
        Dialogue docDialogueWelcome = new Dialogue();

        Dialogue docDialogueAbout = new Dialogue();
        docDialogueAbout.SetText(
            "'Dr.' Banjo'",
            "Of course I am. My licience might be suspended yes but I assure you there is no one more qualified to pratice medicine on Ticonderoga.")
            .SetNextDialogue(docDialogueWelcome);

        Dialogue docDialogueMedSupply = new Dialogue();
        docDialogueMedSupply.SetText(
            "'Dr.' Banjo'",
            "Sorry man. We don't have enough meds to trade. Matter of fact, if you have any surplus, go see Trader Joma, we will gladly trade them with you.")
            .SetNextDialogue(docDialogueWelcome);

        // The doctor is a "merchant" character item that is renamed and given barter goods from
        // the trade sheet. Talking to it opens the welcome menu, not the room intro.
        GameCharacterItem doctor = DirectoryMaster.CharacterItem("merchant");
        clinic.AddNPC(doctor);
        doctor.name = "'Dr.' Banjo";
        doctor.BarterEnable(TradeSheet.GetTraderJomaShop());
        doctor.SetDialogue(docDialogueWelcome);

        // The end action overwrites the greeting with a return line, so after the first pass the
        // welcome shows the shorter text. The first two choices have neither a target nor an
        // action.
        docDialogueWelcome.SetText("'Dr.' Banjo", "Hello, welcome to my humble clinic! What can we do for you today?")
            .SetEndAction(() =>
            {
                docDialogueWelcome.SetText("'Dr.' Banjo", "Was there anything else I can you help with today?");    
            })
            .AddChoice(DirectoryMaster.Item("medical_proficiency"), "Medical Assistance")
            .AddChoice(DirectoryMaster.Item("blood_bag"), "'Donate blood'")
            .AddChoice(DirectoryMaster.Item("question"), "Are you even a real doctor?", "", docDialogueAbout)
            .AddChoice(DirectoryMaster.Item("question"), "Do you sell any medical supplies?", "", docDialogueMedSupply)
            .AddChoice(DirectoryMaster.Item("cancel"), "Nevermind");

        docDialogueAbout.SetNextDialogue(docDialogueWelcome);

        // Entering the room shows a narration page that leads into the welcome menu. As its end
        // action, the page calls ForceDisable on itself.
        Dialogue mainRootDialogue = new Dialogue();
        mainRootDialogue
            .SetText("'Dr.' Banjo's Clinic", "*You step into a cramped room with filled with cardboard boxes and medical tools. You see a man wear a labcoat in the back of the room*")
            .SetEndAction(() => mainRootDialogue.ForceDisable())
            .SetNextDialogue(docDialogueWelcome);
        clinic.dialogues.Add(mainRootDialogue);

        Room jomaShop = RoomFactory.CreateCustomRoom("Trader's Joma", null, Room.Type.NPC);
        jomaShop.FullyConnectToRoom(trafficHallway);

        // The shop intro, the main menu and two topic dialogues form a loop: each topic returns to
        // the main menu through SetNextDialogue.
        Dialogue jomaShopDialogue = new Dialogue();
        Dialogue jomaDialogueMain = new Dialogue();

        Dialogue jomaDialogueAbout = new Dialogue();
        jomaDialogueAbout.SetText("Joma",
            "*Joma lean on the counter* Ain't much to talk about. I was the Ticonderago's cargo master before the jump. " +
            "Now I am in charge of Ticonderago's official trade. Making sure we are getting what we need, at a fair price.")
            .NextDialogue()
            .SetText("Joma",
            "Anyway, if you need to buy or sell here on Ticonderago, I am your guy.")
            .SetNextDialogue(jomaDialogueMain);

        Dialogue jomaDialogueNeed = new Dialogue();
        jomaDialogueNeed.SetText("Joma",
            "Right now, we need construction material and parts to keep the ship in one piece, energy credit to power it.")
            .NextDialogue()
            .SetText("Joma",
            "If you have any of those, I'll give you good prices on them.")
            .NextDialogue()
            .SetText("Joma",
            "Doc's been telling me that we are low on meds, if you have any, I am wiling to trade those too.")
            .SetNextDialogue(jomaDialogueMain);

        GameCharacterItem joma = DirectoryMaster.CharacterItem("merchant");
        jomaShop.AddNPC(joma);
        joma.name = "Joma";
        joma.BarterEnable(TradeSheet.GetTraderJomaShop());
        joma.SetDialogue(jomaDialogueMain);

        // The Trade choice has a null next dialogue. It opens the barter screen through its
        // action, using the merchant character captured by the lambda.
        jomaDialogueMain.SetText("Joma", "Hello, looking to buy or sell?")
            .SetEndAction(() => {
                jomaDialogueMain.SetText("Joma", "Need anything else?");
            })
            .AddChoice(DirectoryMaster.Item("trade"), "Trade", "", null, () => joma.BarterShow())
            .AddChoice(DirectoryMaster.Item("cancel"), "Nevermind")
            .AddChoice(DirectoryMaster.Item("question"), "Can you tell me about yourself?", "", jomaDialogueAbout)
            .AddChoice(DirectoryMaster.Item("question"), "What does the Ticonderago need?", "", jomaDialogueNeed);

        jomaShopDialogue
            .SetText("Trader's Joma Shop", "*You step into a tiny room with a counter. A old man come out from the back room to greet you.*")
            .SetNextDialogue(jomaDialogueMain);
        jomaShop.dialogues.Add(jomaShopDialogue);

        return new Station(ship);
    }

    public static Station GenerateStationFour()
    {
        // Every room is collected here so that one loop at the end spawns loot in all of them, the
        // ship room included. The other stations never spawn loot in their ship room.
        List<Room> competedRooms = new List<Room>();

        // Layout: checkpoint, hallway and mess lead to two barracks in a row. A level 2 hallway
        // off the first hallway leads to the bridge with the armory behind it, to the medbay with
        // the operating theater, and to a level 3 hallway with engineering and the power bay.
        Room frigateBow = new Room("Republic Military Garrison", Room.Type.Ship);
        competedRooms.Add(frigateBow);

        Room securityCheckpoint = RoomFactory.CreateSecurityCheckpoint(Room.Type.NPC);
        securityCheckpoint.FullyConnectToRoom(frigateBow);
        // Military teams guard the checkpoint, the first barracks, the bridge and engineering.
        // Each of the four calls creates a separate party.
        securityCheckpoint.AddRaidersToRoom(EnemyFactory.CreatePremadeMilitaryTeam());
        competedRooms.Add(securityCheckpoint);

        Room cspdir2 = RoomFactory.CreateCustomRoom("Hallway");
        cspdir2.FullyConnectToRoom(securityCheckpoint);
        competedRooms.Add(cspdir2);

        Room mess = RoomFactory.CreateCafeteria(Room.Type.None);
        mess.FullyConnectToRoom(cspdir2);
        competedRooms.Add(mess);

        Room barak1 = RoomFactory.CreateBarack(Room.Type.NPC);
        barak1.FullyConnectToRoom(mess);
        barak1.AddRaidersToRoom(EnemyFactory.CreatePremadeMilitaryTeam());
        competedRooms.Add(barak1);

        Room barak2 = RoomFactory.CreateBarack(Room.Type.None);
        barak2.FullyConnectToRoom(barak1);
        competedRooms.Add(barak2);

        Room hallway = RoomFactory.CreateCustomRoom("Level 2 Hallway");
        hallway.FullyConnectToRoom(cspdir2);
        competedRooms.Add(hallway);

        Room bridge = RoomFactory.CreateBridge(Room.Type.NPC);
        bridge.FullyConnectToRoom(hallway);
        bridge.AddRaidersToRoom(EnemyFactory.CreatePremadeMilitaryTeam());
        competedRooms.Add(bridge);

        Room armory = RoomFactory.CreateArmory(Room.Type.None);
        armory.FullyConnectToRoom(bridge);
        competedRooms.Add(armory);

        Room medbay = RoomFactory.CreateMedbay(Room.Type.None);
        medbay.FullyConnectToRoom(hallway);
        competedRooms.Add(medbay);

        Room operatingTheater = RoomFactory.CreateOperationTheater(Room.Type.None);
        operatingTheater.FullyConnectToRoom(medbay);
        competedRooms.Add(operatingTheater);

        Room powerdir3 = RoomFactory.CreateCustomRoom("Level 3 Hallway");
        powerdir3.FullyConnectToRoom(hallway);
        competedRooms.Add(powerdir3);

        Room engineering = RoomFactory.CreateEngineering(Room.Type.NPC);
        engineering.FullyConnectToRoom(powerdir3);
        engineering.AddRaidersToRoom(EnemyFactory.CreatePremadeMilitaryTeam());
        competedRooms.Add(engineering);

        Room powerBay = RoomFactory.CreatePowerBay(Room.Type.None);
        powerBay.FullyConnectToRoom(engineering);
        competedRooms.Add(powerBay);

        for (int i = 0; i < competedRooms.Count; i++)
            competedRooms[i].SpawnAttachedLoot();

        return new Station(frigateBow);
    }
    public static Station GenerateStationSarajevo()
    {
        // Returns a station made of the ship room alone, with no connected rooms.
        Room ship = new Room("Sarajevo Station", Room.Type.Ship);

        return new Station(ship);
    }
    public static Station GenerateStationAmbaAmau()
    {
        // A test station. The ship room holds a tutorial intro whose second page offers Yes and
        // No, and the entrance holds two geared guards, one of them set up as a trader.
        Room ship = new Room("Amba Amau Debug Station", Room.Type.Ship);

        //Tutorial station
        Dialogue rootDialogue = new Dialogue();
        rootDialogue.SetText("Tutorial AI:", "Hello, welcome to space looter! In this first station you will learn how to loot and fight.")
            .SetEndAction(() => rootDialogue.ForceDisable())
            .NextDialogue()
            .SetText("Tutorial AI:", "This is a test dialogue...")
            .AddChoice(DirectoryMaster.Item("coin"), "Yes")
            .AddChoice(DirectoryMaster.Item("diversion_item_ability"), "No", "", new Dialogue().SetDummy().ForceDisable());

        ship.dialogues.Add(rootDialogue);

        Room entrance = RoomFactory.CreateEntrance(Room.Type.NPC);
        entrance.FullyConnectToRoom(ship);

        // Indexes the first two returned characters, so the guard party must contain at least two.
        List<GameCharacterItem> GCIs = entrance.AddRaidersToRoom(EnemyFactory.CreatePremadeGearedGuards());
        GCIs[0].SetName("Test Trader");
        GCIs[1].SetName("Noob");
        List<GameItem> trader = new List<GameItem>();
        // Trader stock: 10 coins, plus a pill bottle loaded with a stack of 6 pills through
        // TryAcceptAll.
        trader.Add(DirectoryMaster.Item("coin").SetAmount(10));
        trader.Add(DirectoryMaster.Item("pill_bottle").TryAcceptAll(DirectoryMaster.Item("bicarsole_pill").SetAmount(6)));
        GCIs[0].BarterEnable(trader);

        Dialogue tradeDialogue = new Dialogue();
        tradeDialogue.SetText("Test Trader:", "Do you want to trade?")
            .SetEndAction(() => tradeDialogue.ForceDisable())
            .AddChoice(DirectoryMaster.Item("coin"), "Yes", "Let's trade!", null, () => GCIs[0].BarterShow())
            .AddChoice(DirectoryMaster.Item("diversion_item_ability"), "No", "", new Dialogue().SetDummy().ForceDisable());
        entrance.dialogues.Add(tradeDialogue);

        return new Station(ship);
    }
    public static Station ProceduralGenerateWaystation()
    {
        // Like the Sarajevo station, this returns only a ship room, and no generation happens
        // here.
        Room ship = new Room("Waystation Entrance", Room.Type.Ship);
        return new Station(ship);
    }
}
