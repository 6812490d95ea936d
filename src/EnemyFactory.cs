/*
 * Builds enemy parties as lists of GameCharacterItem. Each static Create method looks up
 * characters by id in DirectoryMaster and equips them, either item by item through inventory slots
 * or through a Loadout helper, and some also attach loot drops. It returns the list in the order
 * the characters were added. The singleton Instance maps EnemyPartyPrefab values to these
 * builders, so a caller can pick a party by enum and invoke it. The Populate methods append prefab
 * values to a caller's list, and each value they add has a registered builder. Some builders have
 * no enum value and run only when called by name.
 */
using System;
using System.Collections.Generic;

public class EnemyFactory
{
    /// <summary>
    /// Maps each prefab to the method that builds it. It stores the delegate rather than a built
    /// party, so a party is created only when the looked-up Func is invoked. It is filled once in
    /// Instance, but as a public field other code can add or replace entries at run time.
    /// </summary>
    public Dictionary<EnemyPartyPrefab, Func<List<GameCharacterItem>>> EnemyPartyDictionary;

    /// <summary>
    /// Keys for EnemyPartyDictionary. A new value here also needs a registration in Instance, or
    /// indexing the dictionary with it throws KeyNotFoundException.
    /// </summary>
    public enum EnemyPartyPrefab {
        /// <summary>
        /// None gets no builder, so indexing the dictionary with it throws; check with TryGetValue
        /// or ContainsKey first.
        /// </summary>
        None,
        standard, // 3 enemies
        sadist,//4 enemies
        boss,
        easy,
        junker,
        sadistDuo,

        // group encounter tables
        pirateRookieTriple,
        pirateRookieFull,
        pirateVeteranLeaderTriple,
        pirateChiefLeaderTriple,
        pirateChielfVeteranFull
    }

    #region Initializer

    /// <summary>
    /// Created on the first Instance read and shared from then on.
    /// </summary>
    private static EnemyFactory instance = null;
    /// <summary>
    /// Guards both the null check and the dictionary setup, so two threads reading Instance at once
    /// cannot build two factories.
    /// </summary>
    private static readonly object padlock = new object();

    /// <summary>
    /// The lock is taken on every read, not only the first. The dictionary is filled inside the
    /// same lock, so no caller going through this getter sees the instance before all eleven
    /// entries exist.
    /// </summary>
    public static EnemyFactory Instance {
        get {
            lock (padlock) {
                if (instance == null) {
                    instance = new EnemyFactory();

                    // Entries are set through the indexer, so registering the same prefab twice
                    // keeps the last method instead of throwing as Add would.
                    instance.EnemyPartyDictionary = new Dictionary<EnemyPartyPrefab, Func<List<GameCharacterItem>>>();
                    instance.EnemyPartyDictionary[EnemyPartyPrefab.standard] = CreatePremadeRaiderParty;
                    instance.EnemyPartyDictionary[EnemyPartyPrefab.sadist] = CreatePremadeRaiderParty2;
                    instance.EnemyPartyDictionary[EnemyPartyPrefab.boss] = CreatePremadeRaiderBoss;
                    instance.EnemyPartyDictionary[EnemyPartyPrefab.easy] = CreatePremadeEasy;
                    instance.EnemyPartyDictionary[EnemyPartyPrefab.junker] = CreatePremadeJunkers;
                    instance.EnemyPartyDictionary[EnemyPartyPrefab.sadistDuo] = CreatePremadeSadistDuoParty;

                    // group encounter tables
                    instance.EnemyPartyDictionary[EnemyPartyPrefab.pirateRookieTriple] = CreatePirateRookieTriple;
                    instance.EnemyPartyDictionary[EnemyPartyPrefab.pirateRookieFull] = CreatePirateRookieFull;
                    instance.EnemyPartyDictionary[EnemyPartyPrefab.pirateVeteranLeaderTriple] = CreatePirateVeteranLeaderTriple;
                    instance.EnemyPartyDictionary[EnemyPartyPrefab.pirateChiefLeaderTriple] = CreatePirateChiefLeaderTriple;
                    instance.EnemyPartyDictionary[EnemyPartyPrefab.pirateChielfVeteranFull] = CreatePirateChiefVeteranFull;
                }
                return instance;
            }
        }
    }
    #endregion

    #region raiders
    /// <summary>
    /// Registered as standard: three raiders, each given one item. They are a technician, an
    /// overwatch marine and a sadistic marine, which is also their order in the list.
    /// </summary>
    public static List<GameCharacterItem> CreatePremadeRaiderParty() {
        List<GameCharacterItem> party = new List<GameCharacterItem>();

        // create raider sadistic items
        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("raider_technician");
        // The result of TryAcceptOnce is ignored, and party.Add runs regardless, so a character
        // still joins the party even if the item was not accepted.
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("pipe_weapon")).TryAcceptOnce();
        party.Add(enemyItem);

        // Reassigning enemyItem does not change the character already added; the list keeps the
        // earlier reference, and the variable now points at the next character.
        enemyItem = DirectoryMaster.CharacterItem("raider_marine_overwatch");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("kitchen_knife")).TryAcceptOnce();
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("raider_marine_sadistic");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("kitchen_cleaver")).TryAcceptOnce();
        party.Add(enemyItem);

        return party;
    }

    /// <summary>
    /// Registered as sadist: four murderous raiders. The scav id appears twice, at index 1 and 3,
    /// each with its own DirectoryMaster lookup and knife.
    /// </summary>
    public static List<GameCharacterItem> CreatePremadeRaiderParty2() {
        List<GameCharacterItem> party = new List<GameCharacterItem>();

        // create raider sadistic items
        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("raider_technician_murderous");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("pipe_weapon")).TryAcceptOnce();
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("raider_scav_murderous");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("kitchen_knife")).TryAcceptOnce();
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("raider_medic_murderous");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("kitchen_cleaver")).TryAcceptOnce();
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("raider_scav_murderous");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("kitchen_knife")).TryAcceptOnce();
        party.Add(enemyItem);

        return party;
    }

    /// <summary>
    /// Registered as boss: a one-member list. The boss gets a shotgun, armor lining and an
    /// injector, each placed by a separate slot search in that order.
    /// </summary>
    public static List<GameCharacterItem> CreatePremadeRaiderBoss() {
        List<GameCharacterItem> party = new List<GameCharacterItem>();

        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("raider_boss");
        // Unlike the other items in this party, the shotgun is built by GunFactory.Shotgun instead
        // of being looked up by id in DirectoryMaster.
        enemyItem.TryFindOneValidInventorySlot(GunFactory.Shotgun(false)).TryAcceptOnce();
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("armor_lining")).TryAcceptOnce();
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("white_injector")).TryAcceptOnce();
        party.Add(enemyItem);

        return party;
    }

    /// <summary>
    /// Registered as easy: three scavs, one with a pipe and two with bats. Unlike the other
    /// registered raider parties, each member also gets loot.
    /// </summary>
    public static List<GameCharacterItem> CreatePremadeEasy() {
        List<GameCharacterItem> party = new List<GameCharacterItem>();

        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("raider_scav");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("pipe_weapon")).TryAcceptOnce();
        // GetRaiderDrop(1).GetDrops() is called separately for each scav, so every member receives
        // the result of its own call rather than a shared one.
        enemyItem.AddLoot(DropDirectory.GetRaiderDrop(1).GetDrops());
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("raider_scav");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("baseball_bat")).TryAcceptOnce();
        enemyItem.AddLoot(DropDirectory.GetRaiderDrop(1).GetDrops());
        party.Add(enemyItem);


        enemyItem = DirectoryMaster.CharacterItem("raider_scav");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("baseball_bat")).TryAcceptOnce();
        enemyItem.AddLoot(DropDirectory.GetRaiderDrop(1).GetDrops());
        party.Add(enemyItem);

        return party;
    }

    /// <summary>
    /// Registered as junker: two junkers that receive the same pill by two routes, one through a
    /// slot search with TryAcceptOnce and one through TryAcceptAll.
    /// </summary>
    public static List<GameCharacterItem> CreatePremadeJunkers() {
        List<GameCharacterItem> party = new List<GameCharacterItem>();

        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("raider_junker");

        // non stackable items example
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("pipe_weapon")).TryAcceptOnce();
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("bicarsole_pill")).TryAcceptOnce();
        party.Add(enemyItem);

        // stackable items example
        enemyItem = DirectoryMaster.CharacterItem("raider_junker");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("baseball_bat")).TryAcceptOnce();
        // TryAcceptAll is called on the character itself, with no separate slot search before it.
        enemyItem.TryAcceptAll(DirectoryMaster.Item("bicarsole_pill"));
        party.Add(enemyItem);

        return party;
    }

    /// <summary>
    /// Registered as sadistDuo: two identical sadistic marines with a kitchen knife each.
    /// </summary>
    public static List<GameCharacterItem> CreatePremadeSadistDuoParty() {
        List<GameCharacterItem> party = new List<GameCharacterItem>();

        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("raider_marine_sadistic");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("kitchen_knife")).TryAcceptOnce();
        party.Add(enemyItem);
        
        enemyItem = DirectoryMaster.CharacterItem("raider_marine_sadistic");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("kitchen_knife")).TryAcceptOnce();
        party.Add(enemyItem);

        return party;
    }

    /// <summary>
    /// No prefab maps to this builder. It has three members: a sadistic marine with loot, a shotgun
    /// marine with loot and two armor linings, and a junker with pills and two linings but no loot.
    /// </summary>
    public static List<GameCharacterItem> CreatePremadeGearedTrioParty() {
        List<GameCharacterItem> party = new List<GameCharacterItem>();

        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("raider_marine_sadistic");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("kitchen_knife")).TryAcceptOnce();
        // Passes 3 to GetRaiderDrop here and 1 for the next member; the two calls are independent.
        enemyItem.AddLoot(DropDirectory.GetRaiderDrop(3).GetDrops());
        party.Add(enemyItem);


        enemyItem = DirectoryMaster.CharacterItem("raider_marine");
        enemyItem.TryFindOneValidInventorySlot(GunFactory.Shotgun(false)).TryAcceptOnce();
        enemyItem.AddLoot(DropDirectory.GetRaiderDrop(1).GetDrops());
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("armor_lining")).TryAcceptOnce();
        // The lining is requested twice, each time with its own slot search and its own
        // DirectoryMaster.Item lookup.
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("armor_lining")).TryAcceptOnce();
        party.Add(enemyItem);        

        // This member gets no AddLoot call, unlike the two before it.
        enemyItem = DirectoryMaster.CharacterItem("raider_junker");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("baseball_bat")).TryAcceptOnce();
        enemyItem.TryAcceptAll(DirectoryMaster.Item("bicarsole_pill"));
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("armor_lining")).TryAcceptOnce();
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("armor_lining")).TryAcceptOnce();
        party.Add(enemyItem);

        return party;
    }

    /// <summary>
    /// No prefab maps to this builder either. It has two guard marines, each with two armor
    /// linings. Only the first, holding the shotgun, gets loot; the second has a bat and pills.
    /// </summary>
    public static List<GameCharacterItem> CreatePremadeGearedGuards() {

        List<GameCharacterItem> party = new List<GameCharacterItem>();

        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("guard_marine");
        enemyItem.TryFindOneValidInventorySlot(GunFactory.Shotgun(false)).TryAcceptOnce();
        enemyItem.AddLoot(DropDirectory.GetRaiderDrop(1).GetDrops());
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("armor_lining")).TryAcceptOnce();
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("armor_lining")).TryAcceptOnce();
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("guard_marine");
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("baseball_bat")).TryAcceptOnce();
        enemyItem.TryAcceptAll(DirectoryMaster.Item("bicarsole_pill"));
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("armor_lining")).TryAcceptOnce();
        enemyItem.TryFindOneValidInventorySlot(DirectoryMaster.Item("armor_lining")).TryAcceptOnce();
        party.Add(enemyItem);

        return party;
    }
    #endregion

    #region xeno/pirates
    /// <summary>
    /// Not in the dictionary. One deserter marine is certain, and three more members each depend on
    /// an RNG.Roll call. The list therefore holds between one and four characters, in the order the
    /// rolls are checked.
    /// </summary>
    public static List<GameCharacterItem> CreatePremadeMilitaryTeam() {

        List<GameCharacterItem> party = new List<GameCharacterItem>();

        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("deserter_marine");
        Loadout.CreateDeserterMarineLoadout(enemyItem);
        party.Add(enemyItem);

        // Each roll is made even if an earlier one failed, so a medic can appear without the
        // second marine.
        if(RNG.Roll(50)) {
            enemyItem = DirectoryMaster.CharacterItem("deserter_marine");
            Loadout.CreateDeserterMarineLoadout(enemyItem);
            party.Add(enemyItem);
        }

        if(RNG.Roll(30)) {
            enemyItem = DirectoryMaster.CharacterItem("deserter_combat_medic");
            Loadout.CreateDeserterCombatMedicLoadout(enemyItem);
            party.Add(enemyItem);
        }

        if(RNG.Roll(10)) {
            enemyItem = DirectoryMaster.CharacterItem("deserter_marine");
            Loadout.CreateDeserterMarineLoadout(enemyItem);
            party.Add(enemyItem);
        }

        return party;
    }

    /// <summary>
    /// Not in the dictionary. One xeno drone comes first. A second drone, a herald and a hunter
    /// follow, each added only if its own RNG.Roll passes, so the list has one to four members.
    /// </summary>
    public static List<GameCharacterItem> CreatePremadeXenoTeam() {

        List<GameCharacterItem> party = new List<GameCharacterItem>();

        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("xeno_drone");
        Loadout.CreateXenoDroneLoadout(enemyItem);
        party.Add(enemyItem);

        if(RNG.Roll(75)) {
            enemyItem = DirectoryMaster.CharacterItem("xeno_drone");
            Loadout.CreateXenoDroneLoadout(enemyItem);
            party.Add(enemyItem);
        }

        // The herald goes through the same RNG.Roll gate as the others, here with 100 as the
        // argument, and is checked after the second drone.
        if(RNG.Roll(100)) {
            enemyItem = DirectoryMaster.CharacterItem("xeno_herald");
            Loadout.CreateXenoHeraldLoadout(enemyItem);
            party.Add(enemyItem);
        }

        if(RNG.Roll(75)) {
            enemyItem = DirectoryMaster.CharacterItem("xeno_hunter");
            Loadout.CreateXenoHunterLoadout(enemyItem);
            party.Add(enemyItem);
        }

        return party;
    }


    #endregion

    #region encounter tables
    /// <summary>
    /// Registered as pirateRookieTriple: three rookies, each equipped by
    /// Loadout.CreatePirateRookieLoadout after its lookup and before it is added.
    /// </summary>
    public static List<GameCharacterItem> CreatePirateRookieTriple() {
        List<GameCharacterItem> party = new List<GameCharacterItem>();

        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("pirate_rookie");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("pirate_rookie");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("pirate_rookie");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        return party;
    }

    /// <summary>
    /// Registered as pirateRookieFull: the same steps as the triple, repeated for four rookies.
    /// </summary>
    public static List<GameCharacterItem> CreatePirateRookieFull() {
        List<GameCharacterItem> party = new List<GameCharacterItem>();

        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("pirate_rookie");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("pirate_rookie");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("pirate_rookie");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("pirate_rookie");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        return party;
    }
    /// <summary>
    /// Registered as pirateVeteranLeaderTriple: a veteran at index 0, followed by two rookies.
    /// </summary>
    public static List<GameCharacterItem> CreatePirateVeteranLeaderTriple() {

        List<GameCharacterItem> party = new List<GameCharacterItem>();

        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("pirate_veteran");
        // The veteran is equipped by the same rookie loadout call as the other two, so anything
        // that sets it apart comes from its DirectoryMaster entry.
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("pirate_rookie");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("pirate_rookie");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        return party;
    }

    /// <summary>
    /// Registered as pirateChiefLeaderTriple: a chief at index 0 and two rookies, all three
    /// equipped through CreatePirateRookieLoadout.
    /// </summary>
    public static List<GameCharacterItem> CreatePirateChiefLeaderTriple() {
        List<GameCharacterItem> party = new List<GameCharacterItem>();

        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("pirate_chief");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("pirate_rookie");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("pirate_rookie");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        return party;
    }

    /// <summary>
    /// Registered under pirateChielfVeteranFull: a chief at index 0 and three veterans, four
    /// members in all, each equipped through CreatePirateRookieLoadout.
    /// </summary>
    public static List<GameCharacterItem> CreatePirateChiefVeteranFull() {
        List<GameCharacterItem> party = new List<GameCharacterItem>();

        GameCharacterItem enemyItem = DirectoryMaster.CharacterItem("pirate_chief");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("pirate_veteran");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("pirate_veteran");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        enemyItem = DirectoryMaster.CharacterItem("pirate_veteran");
        Loadout.CreatePirateRookieLoadout(enemyItem);
        party.Add(enemyItem);

        return party;
    }

    /// <summary>
    /// Appends nine prefab values to the caller's list without clearing it, so calling it twice
    /// gives eighteen. Duplicates are kept: five entries are pirateRookieTriple, two are
    /// pirateRookieFull, and one each is a leader triple. pirateChielfVeteranFull is not added. A
    /// null list throws NullReferenceException.
    /// </summary>
    public static void PopulatePirate(List<EnemyPartyPrefab> list) {
        list.Add(EnemyPartyPrefab.pirateRookieTriple);
        list.Add(EnemyPartyPrefab.pirateRookieTriple);
        list.Add(EnemyPartyPrefab.pirateRookieTriple);
        list.Add(EnemyPartyPrefab.pirateRookieTriple);
        list.Add(EnemyPartyPrefab.pirateRookieFull);
        list.Add(EnemyPartyPrefab.pirateRookieTriple);
        list.Add(EnemyPartyPrefab.pirateRookieFull);
        list.Add(EnemyPartyPrefab.pirateVeteranLeaderTriple);
        list.Add(EnemyPartyPrefab.pirateChiefLeaderTriple);
    }

    /// <summary>
    /// Appends a single entry, pirateRookieTriple, and no other prefab.
    /// </summary>
    public static void PopulateXeno(List<EnemyPartyPrefab> list) {

        list.Add(EnemyPartyPrefab.pirateRookieTriple);
    }
    #endregion
}
