/*
 * Runs one raid on a station: which room the party is in, what the raid scene shows there (loot,
 * dialogue or combat), and how player actions feed combat. InitStation sets the station and
 * ResumeRaid starts it, moving characters from the player's ship into the party and entering the
 * start room. EnterRoom is the central step: it builds or drops a CombatMaster from the room's
 * hostility and picks the scene phase. CastAbility and UpdateCombat advance a fight, and when one
 * side is gone, play either re-enters the room or hands over to CheckValidParty. Item and
 * character queries walk the party plus every room's ship, NPC party and floor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class RaidManager
{
    public const int actionPointsPerTurn = 100;
    /// <summary>
    /// Points left in the current turn. UseActionPoints lowers it and calls NextTurn each time a
    /// cost reaches or passes it.
    /// </summary>
    public int actionPointsRemaining;

    private readonly RaidScene raidScene;

    public Room currentRoom { get; set; }
    public Station station { get; set; }
    public GameCharacterRaidInventory playerParty { get; set; }
    public CombatMaster combatMaster { get; private set; }

    public RaidManager(RaidScene raidScene)
    {
        this.raidScene = raidScene;
        playerParty = new GameCharacterRaidInventory(false);
    }

    /// <summary>
    /// Does nothing while no station is set, so the scene is only reset when a raid was set up.
    /// </summary>
    public void ClearStation()
    {
        if (station == null)
        {
            return;
        }
        raidScene.Reset();
        currentRoom = null;
        station = null;
        combatMaster = null;
    }

    /// <summary>
    /// Clears any previous raid and gives the new one an empty party. Returns this so ResumeRaid
    /// can be chained.
    /// </summary>
    public RaidManager InitStation(Station station)
    {
        ClearStation();
        playerParty = new GameCharacterRaidInventory(false);
        this.station = station;
        return this;
    }

    public RaidManager ResumeRaid()
    {
        if (station == null)
        {
            return this;
        }
        // currentRoom is set to the start room before EnterRoom, so the cleanup EnterRoom runs
        // when changing rooms is skipped on resume.
        currentRoom = station.startRoom;
        currentRoom.ship = GameMaster.current.shipManager.ship;
        // Each character on the player's ship goes into the first party slot that accepts it.
        // Characters with no valid slot stay where they are.
        foreach (var ci in GraphUtils.FindChildrenType<GameCharacterItem>(GameMaster.current.shipManager.ship))
        {
            var slot = playerParty.TryFindOneValidInventorySlot(ci);
            slot?.TryAcceptOnce();
        }
        EnterRoom(station.startRoom);
        return this;
    }

    public RaidManager LeaveRaid()
    {
        // Re-enters the start room first, so the usual cleanup for leaving the current room runs
        // before the scene is reset.
        EnterRoom(station?.startRoom);
        raidScene.Reset();
        currentRoom = null;
        combatMaster = null;
        return this;
    }

    public bool IsInCombat()
    {
        return combatMaster != null;
    }

    /// <summary>
    /// Collects the party plus, for every room, the ship's characters, NPC party and characters
    /// lying on the floor. No duplicates are removed, unlike GetAllGameItem.
    /// </summary>
    public List<GameCharacterItem> GetAllCharacters()
    {
        var allCharacters = new List<GameCharacterItem>();

        allCharacters.AddRange(playerParty.GetCharacterItems());
        foreach (var r in station?.GetAllRooms() ?? new List<Room>())
        {
            if (r.ship != null)
            {
                allCharacters.AddRange(GraphUtils.FindAllChildrenType<GameCharacterItem>(r.ship));
            }
            if (r.npcParty != null)
            {
                allCharacters.AddRange(r.npcParty.GetCharacterItems());
            }
            r.floorInventory.childItems.ForEach(i =>
            {
                if (i is GameCharacterItem ci)
                    allCharacters.Add(ci);
            });
        }

        return allCharacters;
    }

    public List<GameCharacterItem> GetAllPlayerCharacters()
    {
        return GetAllCharacters().FindAll(gci => gci.IsTag("player"));
    }

    public Room FindItemRoom(GameItem item)
    {
        // Party members travel with the player, so their room is the current room. Other items are
        // searched room by room in the order NPC party, ship, floor.
        if (playerParty.childItems.Contains(item))
        {
            return currentRoom;
        }
        foreach (var r in station?.GetAllRooms() ?? new List<Room>())
        {
            if (r.npcParty?.childItems.Contains(item) ?? false)
            {
                return r;
            }
            if (r.ship != null && GraphUtils.FindChildEquals(r.ship, item))
            {
                return r;
            }
            if (r.floorInventory != null && GraphUtils.FindChildEquals(r.floorInventory, item))
            {
                return r;
            }
        }

        return null;
    }

    public List<GameItem> GetAllGameItem()
    {
        var allItems = new List<GameItem>();

        var allCharacters = GetAllCharacters();
        allItems.AddRange(allCharacters);
        allCharacters.ForEach(ci =>
        {
            allItems.AddRange(GraphUtils.FindAllChildrenType<GameItem>(ci));
        });

        foreach (var r in station?.GetAllRooms() ?? new List<Room>())
        {
            allItems.AddRange(GraphUtils.FindAllChildrenType<GameItem>(r.floorInventory));
            if (r.ship != null)
            {
                allItems.AddRange(GraphUtils.FindAllChildrenType<GameItem>(r.ship.contentWindow));
            }
        }

        // Characters are also reached through rooms and floors, so Distinct drops items collected
        // more than once.
        return allItems.Distinct().ToList();
    }

    public List<GameItem> GetAllGameItemExcludeOnShip()
    {
        var ans = GetAllGameItem();
        // The player's ship and everything under it are removed from the full item list.
        var ex = GraphUtils.FindAllChildrenType<GameItem>(GameMaster.current.shipManager.ship);
        ex.Add(GameMaster.current.shipManager.ship);
        return ans.Except(ex).ToList();
    }

    public List<GameCharacterItem> GetAllCharactersNotHere()
    {
        var allCharacters = new List<GameCharacterItem>();

        foreach (var r in station?.GetAllRooms() ?? new List<Room>())
        {
            // Only the current room's NPC party is skipped. Floor characters in every room are
            // included, the current room's as well.
            if (r != currentRoom && r.npcParty != null)
            {
                allCharacters.AddRange(r.npcParty.GetCharacterItems());
            }
            r.floorInventory.childItems.ForEach(i =>
            {
                if (i is GameCharacterItem ci)
                    allCharacters.Add(ci);
            });
        }

        return allCharacters;
    }

    public void EnterRoom(Room newRoom)
    {
        if (station == null)
        {
            return;
        }
        // UI cleanup runs only when moving to a different room. Re-entering the same room after a
        // won fight keeps open windows.
        if (newRoom != currentRoom && currentRoom != null)
        {
            currentRoom.ResetCompletedDialogue();
            OverlayHandler.current.HideBarter();
            WindowsHandler.HideAllMovable();
        }
        // setup combat/loot phases
        if (newRoom.type == Room.Type.NPC && newRoom.IsNPCHostile())
        {
            var players = playerParty.GetCombatEntities();
            var enemies = newRoom.npcParty.GetCombatEntities();
            combatMaster = new CombatMaster(players, enemies);
        }
        else
        {
            combatMaster = null;
            GameMaster.current.turnManager.NextTurn();
        }

        // Loot takes priority over dialogue, and any room with neither goes into the combat view
        // with both parties locked.
        if (newRoom.DoShowLoot())
        {
            raidScene.StartLoot(playerParty, newRoom.floorInventory, newRoom.displayName, newRoom.ship, newRoom.npcParty);
            playerParty.Unlock();
        }
        else if (newRoom.IsNPCDialogue())
        {
            ForceStartDialogue(newRoom.GetNextDialogue(), newRoom.npcParty);
        }
        else
        {
            raidScene.StartCombat(playerParty, newRoom.npcParty);
            playerParty.Lock();
            newRoom.npcParty.Lock();
            UpdateCombat();
        }

        // The room is recorded only after the phase is set up, so code called above still sees the
        // previous currentRoom.
        currentRoom = newRoom;
    }

    public void ForceStartDialogue(Dialogue dialogue, GameCharacterRaidInventory npcParty = null)
    {
        if (dialogue == null)
        {
            throw new Exception("Fatal exception, dialogue is null.");
        }
        // With no party given, the current room's NPCs become the dialogue partner. Both sides are
        // locked while dialogue is open.
        if (npcParty == null && currentRoom != null)
        {
            npcParty = currentRoom.npcParty;
        }
        raidScene.StartDialogue(playerParty, npcParty);
        raidScene.UpdateDialogue(dialogue);
        playerParty?.Lock();
        npcParty?.Lock();
    }

    public bool CastAbility(GameItem abilityItemNode, GameItem targetItemNode)
    {
        var isSuccess = false;
        var caster = GraphUtils.FindParentType<GameCharacterItem>(abilityItemNode);
        if (caster == null)
        {
            Debug.Log("? tried to use " + (abilityItemNode?.GetDisplayName() + " on " + targetItemNode?.GetDisplayName() +
                "\nCaster is unknown! Currently UseAbility needs a valid caster and target"));
        }
        if (caster != null && abilityItemNode is GameItem source && targetItemNode is GameItem target)
        {
            if (target is GameCharacterItem gci)
            {
                // In combat the ability is only queued as the caster's next action. Outside combat
                // it takes effect at once.
                if (combatMaster != null)
                {
                    // add/set the call
                    isSuccess = combatMaster.SetNextAction(caster, source.ability, gci);
                }
                else
                {
                    // If the party or the room's NPCs are missing, the target alone stands in for
                    // that side's combatant list.
                    var bystander = new List<CombatEntity>() { gci };
                    isSuccess = CombatEntity.UseAbility(caster, source.ability, gci,
                        playerParty?.GetCombatEntities() ?? bystander,
                        currentRoom?.npcParty?.GetCombatEntities() ?? bystander);
                }
            }
        }
        // A failed cast does not advance combat.
        if (isSuccess)
        {
            UpdateCombat();
        }
        return isSuccess;
    }

    // internally called when you use your turn
    private void UpdateCombat()
    {
        if (combatMaster == null)
        {
            return;
        }

        // Deaths are checked right away and again when the queued empty action begins, so later
        // queued effects are counted before deciding the outcome.
        combatMaster.Next();

        playerParty.ValidateDeaths();
        currentRoom.npcParty?.ValidateDeaths();

        ActionQueue.current.Add(
            new EmptyAction(0)
            .SetBeginFunc(() =>
            {
                playerParty.ValidateDeaths();
                currentRoom.npcParty?.ValidateDeaths();

                if (combatMaster.IsCombatDone())
                {
                    // A party with anyone left wins: re-entering the same room rebuilds the phase
                    // from the room's new state.
                    if (playerParty.childItems.Count() > 0)
                    {
                        // win - loot
                        EnterRoom(currentRoom);
                    }
                    else
                    {
                        // lose - no one left in the party
                        CheckValidParty();
                    }
                }
            }));

        SyncCombatSelectCharacter();
    }

    public void CheckValidParty()
    {
        // Only an empty party matters. If living player-tagged characters are found elsewhere,
        // play moves to the first one's room.
        if (playerParty.childItems.Count() <= 0)
        {
            var aliveParty = GetAllPlayerCharacters().FindAll(gci => !gci.isDead);
            if (aliveParty.Count() > 0)
            {
                var room = FindItemRoom(aliveParty.First());
                if (room != null)
                {
                    EnterRoom(room);
                }
            }
            else
            {
                OverlayHandler.current.ShowConfirmation("Confirmation",
                    new RichTextBuilder(50)
                        .AddLine("Everyone in your raid has perished.", true, RenderHandler.ColorPalette.None, true)
                        .AddLine(null, true, RenderHandler.ColorPalette.None, false)
                        .AddLine("The end.", true, RenderHandler.ColorPalette.None, false)
                        .Build(),
                    null,
                    () =>
                    {
                        // The callback passed here fades the screen and quits to the menu.
                        OverlayHandler.current.FadeBlock(0.2f, 0.6f, () =>
                        {
                            GameMaster.current.QuitToMenu();
                        });
                    },
                    isCancelable: true,
                    yes: "Confirm",
                    no: "Recall",
                    yesColor: ButtonElement.Color.Green,
                    noColor: ButtonElement.Color.Red);
            }
        }
    }

    public void SyncCombatSelectCharacter()
    {
        if (combatMaster == null)
        {
            return;
        }
        // The previous character's inventory is restored first, then the inventory of the
        // character CombatMaster says is acting is shown.
        raidScene.RestoreCharacterInventory();
        var first = playerParty.Find(combatMaster.WhichCurrentPlayer());
        if (first != null)
        {
            raidScene.StealCharacterInventory(first);
        }
    }

    public void UseActionPoints(int actionPoints)
    {
        if (actionPoints <= 0)
        {
            return;
        }
        // Example: 30 remaining and a cost of 20 leaves 10 with no turn change. A cost of exactly
        // 30 counts as using the whole turn: it is subtracted and NextTurn is called, and the loop
        // then checks what is left against the new remaining value.
        while (actionPoints >= actionPointsRemaining)
        {
            actionPoints -= actionPointsRemaining;
            GameMaster.current.turnManager.NextTurn();
        }
        actionPointsRemaining -= actionPoints;
    }

    public void RecruitCharacter(GameCharacterItem character)
    {
        if (character == null)
        {
            return;
        }
        // The character is removed from its current inventory and retagged as a player before it
        // is offered a party slot. If no slot accepts it, it is not added.
        character.parentInventory?.Expel(character);
        character.DisableTag("enemy");
        character.DisableTag("friendly");
        character.EnableTag("player");
        playerParty?.TryFindOneValidInventorySlot(character)?.TryAcceptOnce();
    }
}
