/*
 * Builds the menu's scenario choices and keeps the scenario the player picked, which GameMaster
 * reads to start a new game. Each of the four scenarios gets a ship set up by its own ShipHelper
 * method and a rich-text description. It also gets a 5000-point total, a scrollable grid of
 * selectable characters and an empty grid of selectable items. The character grid is filled from a
 * default roster of four player-controlled crew members. That roster is rebuilt for every
 * scenario, and each member is loaded with gear through GraphUtils.TryAcceptAll. StartMenu only
 * forwards to the menu scene.
 */
using System.Collections.Generic;
using UnityEngine;


public class MenuManager
{
    /// <summary>
    /// The scene this manager drives. It is set once in the constructor and never reassigned.
    /// </summary>
    readonly MenuScene menuScene;
    public string selectedFaction;
    /// <summary>
    /// GameMaster.NewGame reads this field's ship, so it must hold a scenario before a new game
    /// starts.
    /// </summary>
    public Scenario selectedScenario;

    public MenuManager(MenuScene menuScene)
    {
        this.menuScene = menuScene;
    }

    public void StartMenu()
    {
        menuScene.StartMenu();
    }

    /// <summary>
    /// Builds the four player-controlled crew members from directory character templates and fills
    /// each one with items, abilities and containers. The list is built from fresh directory
    /// lookups on every call, so each scenario that calls this gets its own list.
    /// </summary>
    List<GameItem> GetDefaultCharacters()
    {
        List<GameItem> characters = new List<GameItem>();

        GameCharacterItem albert = DirectoryMaster.CharacterItem("albert");
        // Each TryAcceptAll call places the second item into the first. Nothing here checks
        // whether the item was accepted.
        GraphUtils.TryAcceptAll(albert, DirectoryMaster.Item("combat_knife"));

        // The baton is filled with its energy credit first and then handed to the character as one
        // nested item. The hand cannon, mirage generator and satchel below follow the same
        // contents-first order.
        var stunBaton = DirectoryMaster.Item("stun_baton");
        GraphUtils.TryAcceptAll(stunBaton, DirectoryMaster.Item("energy_credit"));
        GraphUtils.TryAcceptAll(albert, stunBaton);
        GraphUtils.TryAcceptAll(albert, DirectoryMaster.Item("flashbang_grenade"));
        GraphUtils.TryAcceptAll(albert, DirectoryMaster.Item("smoke_grenade"));
        GraphUtils.TryAcceptAll(albert, DirectoryMaster.Item("retaliate"));

        GraphUtils.TryAcceptAll(albert, DirectoryMaster.Item("diversion_item_ability"));

        GraphUtils.TryAcceptAll(albert, DirectoryMaster.Item("backpack_small"));
        GraphUtils.TryAcceptAll(albert, DirectoryMaster.Item("tactical_proficiency"));

        // Only the first character is given default humanoid organs in this method.
        OrganHelper.EquipHumanoidWithDefaultOrgan(albert);

        // All four crew members get this flag before being added to the list.
        albert.isPlayerControlled = true;

        characters.Add(albert);

        GameCharacterItem benjamin = DirectoryMaster.CharacterItem("benjamin");
        GraphUtils.TryAcceptAll(benjamin, DirectoryMaster.Item("glock_receiver2"));
        // The second character gets two separate energy credit lookups, one inside the hand cannon
        // and one inside the mirage generator.
        var energyHandCanon = DirectoryMaster.Item("energy_hand_canon");
        GraphUtils.TryAcceptAll(energyHandCanon, DirectoryMaster.Item("energy_credit"));
        GraphUtils.TryAcceptAll(benjamin, energyHandCanon);
        var mirageGenerator = DirectoryMaster.Item("mirage_generator");
        GraphUtils.TryAcceptAll(mirageGenerator, DirectoryMaster.Item("energy_credit"));
        GraphUtils.TryAcceptAll(benjamin, mirageGenerator);
        GraphUtils.TryAcceptAll(benjamin, DirectoryMaster.Item("green_injector"));

        GraphUtils.TryAcceptAll(benjamin, DirectoryMaster.Item("backpack_small_modular"));
        GraphUtils.TryAcceptAll(benjamin, DirectoryMaster.Item("technical_proficiency"));

        benjamin.isPlayerControlled = true;

        characters.Add(benjamin);

        GameCharacterItem charlotte = DirectoryMaster.CharacterItem("charlotte");
        GraphUtils.TryAcceptAll(charlotte, DirectoryMaster.Item("glock_receiver"));
        // This character gets one bandage directly, and two more arrive inside the satchel.
        GraphUtils.TryAcceptAll(charlotte, DirectoryMaster.Item("turquoise_injector"));
        GraphUtils.TryAcceptAll(charlotte, DirectoryMaster.Item("green_injector"));
        GraphUtils.TryAcceptAll(charlotte, DirectoryMaster.Item("hemostatic_bandage_item"));

        charlotte.isPlayerControlled = true;

        // The satchel receives two separate bandage lookups, an injector and smelling salt. It is
        // then placed into the character with its contents already inside.
        var satchel = DirectoryMaster.Item("satchel");
        GraphUtils.TryAcceptAll(satchel, DirectoryMaster.Item("hemostatic_bandage_item"));
        GraphUtils.TryAcceptAll(satchel, DirectoryMaster.Item("hemostatic_bandage_item"));
        GraphUtils.TryAcceptAll(satchel, DirectoryMaster.Item("blue_injector"));
        GraphUtils.TryAcceptAll(satchel, DirectoryMaster.Item("smelling_salt"));
        GraphUtils.TryAcceptAll(charlotte, satchel);
        GraphUtils.TryAcceptAll(charlotte, DirectoryMaster.Item("medical_proficiency"));

        GraphUtils.TryAcceptAll(charlotte, DirectoryMaster.Item("medical_assist_item_ability"));
        GraphUtils.TryAcceptAll(charlotte, DirectoryMaster.Item("brace_item_ability"));

        characters.Add(charlotte);

        GameCharacterItem daniel = DirectoryMaster.CharacterItem("daniel");
        GraphUtils.TryAcceptAll(daniel, DirectoryMaster.Item("smoke_grenade"));
        GraphUtils.TryAcceptAll(daniel, DirectoryMaster.Item("green_injector"));
        GraphUtils.TryAcceptAll(daniel, DirectoryMaster.Item("armor_lining"));
        GraphUtils.TryAcceptAll(daniel, DirectoryMaster.Item("overwatch"));

        // Ability items are given through the same TryAcceptAll call as physical gear.
        GraphUtils.TryAcceptAll(daniel, DirectoryMaster.Item("mark_item_ability"));
        GraphUtils.TryAcceptAll(daniel, DirectoryMaster.Item("backpack_small"));

        daniel.isPlayerControlled = true;
        characters.Add(daniel);

        // Once all four characters are in the list, each one gets its own "wait" item from a
        // separate lookup.
        characters.ForEach(gci => { GraphUtils.TryAcceptAll(gci, DirectoryMaster.Item("wait")); });

        return characters;
    }

    /// <summary>
    /// Builds the four scenarios in a fixed order: cargo ship, military transport, utility ship and
    /// refugee ship. Each one uses the same construction steps: directory ship item, description,
    /// 5000 points, the matching ShipHelper equip call, a character grid filled from a new
    /// GetDefaultCharacters call, and an empty item grid. All grids use the same constructor
    /// arguments.
    /// </summary>
    public List<Scenario> GetAvailableFactionScenarios()
    {
        List<Scenario> availableScenarios = new List<Scenario>();

        // Testing Scenario
        Scenario testingScenario = new Scenario();
        // The ship item is taken from the directory before being equipped by the helper call
        // further down.
        testingScenario.ship = DirectoryMaster.Item("cargo_ship");
        testingScenario.totalPoints = 5000;
        // Every description follows the same layout: a title, type and designer, a blank line, a
        // lore paragraph, another blank line, then labelled difficulty, feature and playstyle
        // lines. Each label is written with Add and its value with AddLine.
        testingScenario.richTextDescription = new RichTextBuilder(100)
            .AddLine("Sok-27C", true, RenderHandler.ColorPalette.LightGreen, true, false, true)
            .AddLine("  Cargo Ship", true, RenderHandler.ColorPalette.LightBlue).Add("  Designer: ").AddLine("Sokolov Heavy Industry", true, RenderHandler.ColorPalette.LightRed)
            .AddLine(" ")
            .AddLine("  This ship is the cargo variant of the Sok-27. A popular ship for young entreprising captain. It's low price tag made the entry cost to space freight accessible. While the ship can officialy seat 3 person, 2 two passenger seats are cramped and uncomfortable. While having a smaller cargo hold than most other cargo ship. The Sok-27C require little to none port infrastructure to operate in. It is often seen transporting vital supplies to high risk area during shortage." +
                    "The Sok-27C captain are often joked as opportunist in the freight industry.", true, RenderHandler.ColorPalette.White)
            .AddLine(" ")
            .Add("  Starting Difficulty: ").AddLine("Normal", true, RenderHandler.ColorPalette.LightOrange)
            .Add("  Unique Feature: ").AddLine("Large Cargo Hold, Good Versatility", true, RenderHandler.ColorPalette.LightBlue)
            .Add("  Playstyle: ").AddLine("Merchant, Smuggler, Offloader", color: RenderHandler.ColorPalette.LightOrange);
        // Each scenario equips its ship with the ShipHelper method that matches its directory
        // item.
        ShipHelper.EquipCargoShip(testingScenario.ship);
        testingScenario.selectableCharacters = new GameGridScrollableInventory(10, 20, 400, 0.5f);
        // Because GetDefaultCharacters is called again here, no character list is shared between
        // scenarios.
        testingScenario.selectableCharacters.AddFastUnchecked(GetDefaultCharacters());
        // Nothing in this method adds to the item grid, so every scenario starts with it empty.
        testingScenario.selectableItems = new GameGridScrollableInventory(10, 20, 400, 0.5f);
        availableScenarios.Add(testingScenario);


        // The variable is reused for the next scenario. The earlier object is already in the list,
        // so reassigning the variable leaves that entry unchanged.
        testingScenario = new Scenario();
        testingScenario.ship = DirectoryMaster.Item("military_transport_ship");
        testingScenario.richTextDescription = new RichTextBuilder(100)
            .AddLine("A-101 Albatross", true, RenderHandler.ColorPalette.LightGreen, true, false, true)
            .AddLine("  Military Transport Shuttle", true, RenderHandler.ColorPalette.LightBlue).Add("  Designer: ").AddLine("Republic Navy", true, RenderHandler.ColorPalette.LightBlue)
            .AddLine(" ")
            .AddLine("  Originally design for boarding operation The Albatross is lightly armed and armored. The republic extensively used the A-101 in anti-piracy activities. Launched from larger ships, a couple of A-101 loaded with marines are enough to handle a pirate ship." +
                    "The sight of A-101 is a pirate worst's nightmare. With the Albatross inital performance, the Navy plan to retire the older and heavier A-95 Condor.", true, RenderHandler.ColorPalette.White)
            .AddLine(" ")
            .Add("  Starting Difficulty: ").AddLine("Easy", true, RenderHandler.ColorPalette.LightGreen)
            .Add("  Unique Feature: ").AddLine("Intimidating Presence, High Operating Cost", true, RenderHandler.ColorPalette.LightBlue)
            .Add("  Playstyle: ").AddLine("Fighter, Passenger Transport", color: RenderHandler.ColorPalette.LightOrange);
        // This scenario and the two after it set the point total after the description, but use
        // the same 5000 value as the first.
        testingScenario.totalPoints = 5000;
        ShipHelper.EquipMilitaryTransportShip(testingScenario.ship);
        testingScenario.selectableCharacters = new GameGridScrollableInventory(10, 20, 400, 0.5f);
        testingScenario.selectableCharacters.AddFastUnchecked(GetDefaultCharacters());
        testingScenario.selectableItems = new GameGridScrollableInventory(10, 20, 400, 0.5f);
        availableScenarios.Add(testingScenario);


        // The third scenario follows the same steps, with the utility ship item and its equip
        // helper.
        testingScenario = new Scenario();
        testingScenario.ship = DirectoryMaster.Item("utility_ship");
        testingScenario.richTextDescription = new RichTextBuilder(100)
            .AddLine("Type-54 Bian Yuan", true, RenderHandler.ColorPalette.LightGreen, true, false, true)
            .AddLine("  Utility Ship", true, RenderHandler.ColorPalette.LightBlue).Add("  Designer: ").AddLine("Zhonghua Shipbuilding", true, RenderHandler.ColorPalette.LightOrange)
            .AddLine(" ")
            .AddLine("  A ship designed for industrial operations. Commonly used in mining, salvaging and construction operation." +
                    "Mass produced by Zhonghua with a streamlined spare part logistic and service network, this made operating and maintning the Type-54 incredibly easy. This made the Type-54 a direct competitor to the Sok-27U which offer similar price and capabilities. " +
                    "Some independant captains took a liking to the Type-54. They found that the ship's hull is rugged and durable and the ship's system is reliable.", true, RenderHandler.ColorPalette.White)
            .AddLine(" ")
            .Add("  Starting Difficulty: ").AddLine("Easy", true, RenderHandler.ColorPalette.LightGreen)
            .Add("  Unique Feature: ").AddLine("Rugged Hull, External Slots", true, RenderHandler.ColorPalette.LightBlue)
            .Add("  Playstyle: ").AddLine("Miner, Scavenger, Self-Sufficient", color: RenderHandler.ColorPalette.LightOrange);
        testingScenario.totalPoints = 5000;
        ShipHelper.EquipUtilityShip(testingScenario.ship);
        testingScenario.selectableCharacters = new GameGridScrollableInventory(10, 20, 400, 0.5f);
        testingScenario.selectableCharacters.AddFastUnchecked(GetDefaultCharacters());
        testingScenario.selectableItems = new GameGridScrollableInventory(10, 20, 400, 0.5f);
        availableScenarios.Add(testingScenario);

        // The fourth and last scenario, described with Hard starting difficulty and equipped by
        // the refugee-ship helper.
        testingScenario = new Scenario();
        testingScenario.ship = DirectoryMaster.Item("refugee_ship");
        testingScenario.richTextDescription = new RichTextBuilder(100)
            .AddLine("The Bus", true, RenderHandler.ColorPalette.LightGreen, true, false, true)
            .AddLine("  Makeshift Transport Ship", true, RenderHandler.ColorPalette.LightBlue).Add("  Designer: ").AddLine("Spacer", true, RenderHandler.ColorPalette.LightBlue)
            .AddLine(" ")
            .AddLine("  Affectionately named by it's crew, The Bus is a type of barely spaceworthy ship weld together by determined spacers in search of a better live. Made from any materal those spacers can lay their hand on. Usually it is made from cargo container, fuel tank and a lot of low grade scrap metal and come in all shapes and sizes. The hull is fragile and but due to its makeshift nature, it is fairly simple to repair. Those makeshift ships transport all kind of people, from political refugee to wanted criminal. This is the cheapest ride one can find. The Spacers have a code of honor between them and a Bus must always help another Bus if met in deep space.", true, RenderHandler.ColorPalette.White)
            .AddLine(" ")
            .Add("  Starting Difficulty: ").AddLine("Hard", true, RenderHandler.ColorPalette.LightRed)
            .Add("  Unique Feature: ").AddLine("Makeshift Hull, Low Operating Cost", true, RenderHandler.ColorPalette.LightBlue)
            .Add("  Playstyle: ").AddLine("Refugee, Passenger Transport", color: RenderHandler.ColorPalette.LightOrange);
        testingScenario.totalPoints = 5000;
        ShipHelper.EquipRefugeeShip(testingScenario.ship);
        testingScenario.selectableCharacters = new GameGridScrollableInventory(10, 20, 400, 0.5f);
        testingScenario.selectableCharacters.AddFastUnchecked(GetDefaultCharacters());
        testingScenario.selectableItems = new GameGridScrollableInventory(10, 20, 400, 0.5f);
        availableScenarios.Add(testingScenario);

        // Callers receive the scenarios in the order they were added, so index 0 is the cargo ship
        // scenario and index 3 is the refugee ship.
        return availableScenarios;
    }
}
