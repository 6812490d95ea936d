/*
 * Builds the catalogue of starting perks. It holds string ids, tuning numbers and one factory per
 * vanilla perk, and each factory returns a new StartingPerk with its cost, type, incompatibilities
 * and flags set. InitStartingPerk fills the shared static Perks list from those factories, then
 * appends the perks mods have registered. Mod perks sit in a separate private list, so a re-init
 * keeps them. RegisterModPerk and RemoveModPerks update that mod list and copy the change into
 * Perks when Perks already exists, while GetModPerk reads the mod list only. AllPerkDefinitions
 * and AllPerkDefinitionsWithMods build a new list on every call and leave the shared state alone.
 */
using System.Collections.Generic;

public class StartingPerkList
{
    /// <summary>
    /// Perk ids are compared with plain string equality throughout, in incompatiblePerks lists and
    /// in the mod lookups below. Renaming a value here changes which perks match.
    /// </summary>
    public const string SAVING = "saving";
    public const string BAD_LEASE = "bad_lease";
    public const string LOAN = "loan";
    public const string DEBT = "debt";
    public const string CONVICT = "convict";
    public const string MODEL_CITIZEN = "model_citizen";
    public const string WELL_CONNECTED = "well_connected";
    public const string ALERT = "alert";
    public const string SAWYER_CREW = "sawyer_crew";
    public const string DIPLOMATIC = "diplomatic";
    public const string INTIMIDATING = "intimidating";
    public const string SIDE_STREET = "side_street";
    public const string NICOTINE_ADDICTION = "nicotine_addiction";
    public const string NARCOTIC_ADDICTION = "narcotic_addiction";
    public const string ALCOHOL_ADDICTION = "alcohol_addiction";
    public const string SECRET_ADMIRER = "secret_admirer";
    public const string COLORFUL_CHARACTER = "colorful_character";
    public const string BLACKMAIL = "blackmail";
    public const string BLABBERMOUTH = "blabbermouth";
    public const string UNSUBSCRIBED = "unsubscribed";
    public const string MINIMALIST = "minimalist";
    public const string SENTINEL = "sentinel";
    public const string SPEEDY = "speedy";
    public const string AGORAPHOBIA = "agoraphobia";
    public const string WELFARE_PROGRAM = "welfare_program";
    public const string PROFICIENT_SCAVENGER = "proficient_scavenger";
    public const string REVOLUTION_SYMPATHIZER = "revolution_sympathizer";
    public const string GAMBLING_ADDICTION = "gambling_addiction";
    public const string TAPEHEAD = "tapehead";
    public const string EXPEDITION_ORGANIZER = "expedition_organizer";
    public const string VENDING = "vending";
    public const string HANDY = "handy";
    public const string PUBLIC_ENEMY = "public_enemy";
    public const string ASCETIC = "ascetic";
    public const string MAIMED = "maimed";
    public const string WILD_FAVORITE = "wild_favorite";
    public const string WILD_BAD_SIDE = "wild_bad_side";
    public const string AUG_MENACE = "aug_menace";
    public const string LUCKY = "lucky";
    public const string UNLUCKY = "unlucky";
    public const string TINKERER = "tinkerer";
    public const string CAREFUL_SCAVENGER = "careful_scavenger";
    public const string SYCOPHANT = "sycophant";
    public const string AWFUL_NEGOTIATOR = "awful_negotiator";
    public const string BANNED_COMMISSARY = "banned_commissary";
    public const string HOARDER = "hoarder";
    public const string MAKESHIFT_REACTOR = "makeshift_reactor";
    public const string SHORT_SLEEPER = "short_sleeper";
    public const string WORKING_PIPES = "working_pipes";
    public const string ILLITERATE = "illiterate";
    public const string PRIME_REAL_ESTATE = "prime_real_estate";
    public const string DEGENERATIVE_OSTEOARTHRITIS = "degenerative_osteoarthritis";
    public const string KNOWN_SNITCH = "known_snitch";
    /// <summary>
    /// Tuning numbers kept beside the ids. Nothing in this class reads them, so their units and
    /// effects are set by the code that uses them.
    /// </summary>
    public const int SAVING_CREDITS = 150;
    public const int BAD_LEASE_VALUE = 40;
    /// <summary>
    /// Convict and Model Citizen each carry a base value and a reward value, with opposite signs on
    /// the base. Their factories also mark the two perks as incompatible with each other.
    /// </summary>
    public const int CONVICT_VALUE = -30;
    public const int CONVICT_VALUE_REWARD = 25;
    public const int MODEL_CITIZEN_VALUE = 30;
    public const int MODEL_CITIZEN_VALUE_REWARD = 50;
    public const int WELL_CONNECTED_VALUE = 15;
    public const int PUBLIC_ENEMY_VALUE = -15;
    public const int DIPLOMATIC_VALUE = 33;
    public const int INTIMIDATING_VALUE = 33;
    public const int ADDICTION_PENALTY = 8;
    public const int COLORFUL_CHARACTER_VALUE = 3;
    public const int BLABBERMOUTH_VALUE = 50;
    public const int BLACKMAIL_VALUE = -30;
    public const int REVOLUTION_SYMPATHIZER_VALUE = 25;
    public const int PRIME_REAL_ESTATE_VALUE = 75;
    public const int KNOWN_SNITCH_REP_PENALTY = -10;
    /// <summary>
    /// The two osteoarthritis numbers are separate settings, a minimum attempt count of 3 and a
    /// bandage count of 2. Neither is derived from the other.
    /// </summary>
    public const int OSTEOARTHRITIS_MIN_ATTEMPTS = 3;
    public const int OSTEOARTHRITIS_BANDAGE_COUNT = 2;
    public const int HANDY_TOOLBOX_SLOTS = 4;
    /// <summary>
    /// Ascetic's width of 16 is below Minimalist's 20, and its factory cost of -4 is lower than
    /// Minimalist's -2. The factories also forbid taking both at once.
    /// </summary>
    public const int MINIMALIST_INVENTORY_WIDTH = 20;
    public const int ASCETIC_INVENTORY_WIDTH = 16;
    /// <summary>
    /// The Wild Favorite discounts and the Wild Bad Side markups use the same pair of numbers, 10
    /// and 50, so the two incompatible perks act as mirror images.
    /// </summary>
    public const int WILD_FAVORITE_UPGRADE_DISCOUNT = 10;
    public const int WILD_FAVORITE_INSURANCE_DISCOUNT = 50;
    public const int WILD_BAD_SIDE_UPGRADE_MARKUP = 10;
    public const int WILD_BAD_SIDE_INSURANCE_MARKUP = 50;
    public const int AUG_MENACE_KILL_REWARD_BONUS = 25;
    public const int AUG_MENACE_INTRODUCED_DAY = 1;
    /// <summary>
    /// Together these two bound a day range, 2 to 4 inclusive or exclusive depending on the
    /// consumer. Keep MIN at or below MAX when tuning.
    /// </summary>
    public const int AUG_MENACE_FIRST_AUG_MIN_DAYS = 2;
    public const int AUG_MENACE_FIRST_AUG_MAX_DAYS = 4;
    /// <summary>
    /// Lucky and Unlucky shift luck by the same amount in opposite directions, +15 and -15.
    /// </summary>
    public const int LUCKY_LUCK = 15;
    public const int UNLUCKY_LUCK = -15;
    public const int TINKERER_KEEP_CHANCE = 20;
    public const int CAREFUL_SCAVENGER_ATTEMPT_PENALTY = 2;
    public const int SYCOPHANT_START_REP = 15;
    public const int SYCOPHANT_REP_GAIN_BONUS = 25;
    public const int SYCOPHANT_BUDGET_BONUS = 10;
    public const int AWFUL_NEGOTIATOR_PRICE_PENALTY = 5;
    public const int AGORAPHOBIA_REST_NIGHTS = 2;

    /// <summary>
    /// The live perk list is static and shared. ES3NonSerializable keeps Easy Save from writing it,
    /// so it has to be rebuilt through InitStartingPerk rather than loaded. It stays null until
    /// InitStartingPerk runs, and the mod methods check for that before touching it.
    /// </summary>
    [ES3NonSerializable]
    public static List<StartingPerk> Perks;

    // mod-registered perks - kept aside so they survive InitStartingPerk re-inits
    private static readonly List<StartingPerk> modPerks = new();

    /// <summary>
    /// Replaces Perks with a new list on every call, so any earlier contents are dropped, including
    /// mod perks that were added to the live list directly. The vanilla perks come first, in this
    /// fixed order, and the stored mod perks follow in the order they were registered.
    /// </summary>
    public static void InitStartingPerk()
    {
        // Every entry is a new object from its factory, so changes made to a perk in the live list
        // are lost on the next init.
        Perks = new List<StartingPerk>
        {
            Saving(),
            BadLease(),

            Convict(),
            ModelCitizen(),
            WellConnected(),
            PublicEnemy(),
            Alert(),

            SawyerCrew(),

            Diplomatic(),
            Intimidating(),

            SideStreet(),

            NicotineAddiction(),
            NarcoticAddiction(),
            AlcoholAddiction(),

            SecretAdmirer(),

            ColorfulCharacter(),

            Blackmail(),
            Blabbermouth(),

            Minimalist(),
            Ascetic(),
            Sentinel(),
            WelfareProgram(),
            ProficientScavenger(),
            Maimed(),
            GamblingAddiction(),
            Tapehead(),
            Handy(),

            WildFavorite(),
            WildBadSide(),
            AugMenace(),
            Lucky(),
            Unlucky(),
            Tinkerer(),
            CarefulScavenger(),
            Sycophant(),
            AwfulNegotiator(),
            BannedCommissary(),
            Hoarder(),
            MakeshiftReactor()
        };

        // These ten perks are appended after the initializer, so they come after Makeshift Reactor
        // in Perks. AllPerkDefinitions lists the same 49 vanilla perks in a different order.
        Perks.Add(ShortSleeper());
        Perks.Add(WorkingPipes());
        Perks.Add(Illiterate());

        Perks.Add(PrimeRealEstate());
        Perks.Add(VendingMachine());
        Perks.Add(ExpeditionOrganizer());
        Perks.Add(RevolutionSympathizer());

        Perks.Add(Agoraphobia());

        Perks.Add(DegenerativeOsteoarthritis());

        Perks.Add(KnownSnitch());

        // re-apply any mod perks
        Perks.AddRange(modPerks);
    }

    /// <summary>
    /// Stores a mod-defined perk so it survives later calls to InitStartingPerk. Registering the
    /// same id again replaces the earlier perk instead of adding a duplicate.
    /// </summary>
    public static void RegisterModPerk(StartingPerk perk)
    {
        // A perk without an id is logged and ignored, because every lookup and replacement here
        // matches on id.
        if (perk == null || string.IsNullOrEmpty(perk.id))
        {
            UnityEngine.Debug.LogError("[StartingPerkList] A mod perk needs an id");
            return;
        }

        // Builds the full vanilla definition list on each registration, 49 new objects, just to
        // compare ids. A mod perk can never shadow a vanilla perk.
        foreach (StartingPerk vanilla in AllPerkDefinitions())
        {
            if (vanilla.id == perk.id)
            {
                UnityEngine.Debug.LogError($"[StartingPerkList] '{perk.id}' is a vanilla perk id; pick another (prefix it with the mod id)");
                return;
            }
        }

        // Remove-then-add means the last registration for an id wins and moves to the end. For
        // example, registering "mymod_x" twice leaves one entry, the second perk object.
        modPerks.RemoveAll(p => p.id == perk.id);
        modPerks.Add(perk);

        // also add to the live list right away in case this runs after init
        if (Perks != null)
        {
            // The same replace-by-id is applied to the live list. If Perks is still null, the perk
            // shows up when InitStartingPerk next runs through the AddRange above.
            Perks.RemoveAll(p => p.id == perk.id);
            Perks.Add(perk);
        }
    }

    /// <summary>
    /// Drops every stored mod perk whose source equals modId, from the mod list and from the live
    /// list.
    /// </summary>
    public static int RemoveModPerks(string modId)
    {
        // A null or empty modId removes nothing, so perks registered with an empty source cannot
        // be removed through this method.
        if (string.IsNullOrEmpty(modId))
            return 0;

        // The returned count covers the stored mod list only, not the entries taken out of Perks.
        int removed = modPerks.RemoveAll(p => p.source == modId);
        // The live list is filtered by source as well, so removed perks vanish right away without
        // a re-init.
        if (Perks != null)
            Perks.RemoveAll(p => p.source == modId);
        return removed;
    }

    /// <summary>
    /// Looks up a registered mod perk by id. It returns null for an empty id, an unknown id or any
    /// vanilla id, because only the mod list is searched.
    /// </summary>
    public static StartingPerk GetModPerk(string id)
    {
        if (string.IsNullOrEmpty(id))
            return null;
        // Linear scan returning the first match. RegisterModPerk keeps ids unique in this list, so
        // the first match is the only one.
        foreach (StartingPerk perk in modPerks)
        {
            if (perk.id == id)
                return perk;
        }
        return null;
    }

    /// <summary>
    /// Returns a new list of every vanilla perk, each built new by its factory, so callers may
    /// change the result freely. Mod perks are not included, and neither Perks nor the mod list is
    /// touched.
    /// </summary>
    public static List<StartingPerk> AllPerkDefinitions()
    {
        return new List<StartingPerk>
        {
            Saving(),
            BadLease(),
            Convict(),
            ModelCitizen(),
            WellConnected(),
            Alert(),
            SawyerCrew(),
            Diplomatic(),
            Intimidating(),
            SideStreet(),
            NicotineAddiction(),
            NarcoticAddiction(),
            AlcoholAddiction(),
            SecretAdmirer(),
            ColorfulCharacter(),
            Blackmail(),
            Blabbermouth(),
            Minimalist(),
            Sentinel(),
            Agoraphobia(),
            WelfareProgram(),
            ProficientScavenger(),
            RevolutionSympathizer(),
            GamblingAddiction(),
            Tapehead(),
            VendingMachine(),
            ExpeditionOrganizer(),
            ShortSleeper(),
            WorkingPipes(),
            Illiterate(),
            PrimeRealEstate(),
            DegenerativeOsteoarthritis(),
            KnownSnitch(),
            Handy(),
            PublicEnemy(),
            Ascetic(),
            Maimed(),
            WildFavorite(),
            WildBadSide(),
            AugMenace(),
            Lucky(),
            Unlucky(),
            Tinkerer(),
            CarefulScavenger(),
            Sycophant(),
            AwfulNegotiator(),
            BannedCommissary(),
            Hoarder(),
            MakeshiftReactor(),
        };
    }

    /// <summary>
    /// Vanilla definitions followed by the registered mod perks in registration order. The mod
    /// entries are the objects held in the mod list, not copies made by a factory.
    /// </summary>
    public static List<StartingPerk> AllPerkDefinitionsWithMods()
    {
        List<StartingPerk> all = AllPerkDefinitions();
        // The mod perks are appended after the vanilla ones, so vanilla perks always come first in
        // the result.
        all.AddRange(modPerks);
        return all;
    }

    /// <summary>
    /// Each factory returns a new perk on every call. Positive perks have positive costs and
    /// negative perks negative ones, while neutral perks use 0 or 1 here.
    /// </summary>
    public static StartingPerk Saving()
    {
        return new StartingPerk
        {
            id = SAVING,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
        };
    }

    public static StartingPerk BadLease()
    {
        return new StartingPerk
        {
            id = BAD_LEASE,
            cost = -1,
            type = StartingPerk.StartingPerkType.NEGATIVE,
        };
    }

    /// <summary>
    /// Incompatibility is declared on both sides for this pair. Convict lists Model Citizen and
    /// Model Citizen lists Convict, so a check from either perk finds the conflict.
    /// </summary>
    public static StartingPerk Convict()
    {
        return new StartingPerk
        {
            id = CONVICT,
            cost = -1,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            incompatiblePerks = new List<string> { MODEL_CITIZEN },
        };
    }

    public static StartingPerk ModelCitizen()
    {
        return new StartingPerk
        {
            id = MODEL_CITIZEN,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
            incompatiblePerks = new List<string> { CONVICT },
        };
    }

    public static StartingPerk WellConnected()
    {
        return new StartingPerk
        {
            id = WELL_CONNECTED,
            cost = 2,
            type = StartingPerk.StartingPerkType.POSITIVE,
            incompatiblePerks = new List<string> { PUBLIC_ENEMY },
        };
    }

    public static StartingPerk Sycophant()
    {
        return new StartingPerk
        {
            id = SYCOPHANT,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
        };
    }

    public static StartingPerk AwfulNegotiator()
    {
        return new StartingPerk
        {
            id = AWFUL_NEGOTIATOR,
            cost = -3,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            mindEditable = true,
        };
    }

    public static StartingPerk PublicEnemy()
    {
        return new StartingPerk
        {
            id = PUBLIC_ENEMY,
            cost = -2,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            incompatiblePerks = new List<string> { WELL_CONNECTED },
        };
    }

    public static StartingPerk Alert()
    {
        return new StartingPerk
        {
            id = ALERT,
            cost = 2,
            type = StartingPerk.StartingPerkType.POSITIVE,
            mindEditable = true,
        };
    }

    public static StartingPerk SawyerCrew()
    {
        return new StartingPerk
        {
            id = SAWYER_CREW,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
        };
    }

    public static StartingPerk Diplomatic()
    {
        return new StartingPerk
        {
            id = DIPLOMATIC,
            cost = 2,
            type = StartingPerk.StartingPerkType.POSITIVE,
            mindEditable = true,
        };
    }

    public static StartingPerk Intimidating()
    {
        return new StartingPerk
        {
            id = INTIMIDATING,
            cost = 2,
            type = StartingPerk.StartingPerkType.POSITIVE,
            mindEditable = true,
        };
    }

    public static StartingPerk SideStreet()
    {
        return new StartingPerk
        {
            id = SIDE_STREET,
            cost = -1,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            incompatiblePerks = new List<string> { PRIME_REAL_ESTATE },
        };
    }

    public static StartingPerk NicotineAddiction()
    {
        return new StartingPerk
        {
            id = NICOTINE_ADDICTION,
            cost = -1,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            mindEditable = true,
        };
    }

    public static StartingPerk NarcoticAddiction()
    {
        return new StartingPerk
        {
            id = NARCOTIC_ADDICTION,
            cost = -1,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            mindEditable = true,
        };
    }

    public static StartingPerk AlcoholAddiction()
    {
        return new StartingPerk
        {
            id = ALCOHOL_ADDICTION,
            cost = -1,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            mindEditable = true,
        };
    }

    public static StartingPerk SecretAdmirer()
    {
        return new StartingPerk
        {
            id = SECRET_ADMIRER,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
        };
    }

    /// <summary>
    /// The only perk here that sets maxSlot, to 3. It is also one of the neutral perks with a
    /// nonzero cost.
    /// </summary>
    public static StartingPerk ColorfulCharacter()
    {
        return new StartingPerk
        {
            id = COLORFUL_CHARACTER,
            cost = 1,
            maxSlot = 3,
            type = StartingPerk.StartingPerkType.NEUTRAL,
        };
    }

    public static StartingPerk Blackmail()
    {
        return new StartingPerk
        {
            id = BLACKMAIL,
            cost = -2,
            type = StartingPerk.StartingPerkType.NEGATIVE,
        };
    }

    public static StartingPerk Blabbermouth()
    {
        return new StartingPerk
        {
            id = BLABBERMOUTH,
            cost = -2,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            mindEditable = true,
        };
    }

    /// <summary>
    /// One of several perks created with mindEditable set to true. The others leave the flag at the
    /// default of StartingPerk.
    /// </summary>
    public static StartingPerk Minimalist()
    {
        return new StartingPerk
        {
            id = MINIMALIST,
            cost = -2,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            incompatiblePerks = new List<string> { ASCETIC },
            mindEditable = true,
        };
    }

    /// <summary>
    /// Ascetic and Minimalist list each other as incompatible, so only one of the two
    /// inventory-width limits can be chosen.
    /// </summary>
    public static StartingPerk Ascetic()
    {
        return new StartingPerk
        {
            id = ASCETIC,
            cost = -4,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            incompatiblePerks = new List<string> { MINIMALIST },
            mindEditable = true,
        };
    }

    public static StartingPerk Sentinel()
    {
        return new StartingPerk
        {
            id = SENTINEL,
            cost = -3,
            type = StartingPerk.StartingPerkType.NEGATIVE,
        };
    }

    /// <summary>
    /// Agoraphobia's incompatibility names the SPEEDY id, and the check is done by the code that
    /// reads incompatiblePerks.
    /// </summary>
    public static StartingPerk Agoraphobia()
    {
        return new StartingPerk
        {
            id = AGORAPHOBIA,
            cost = -1,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            incompatiblePerks = new List<string> { SPEEDY },
            mindEditable = true,
        };
    }

    public static StartingPerk WelfareProgram()
    {
        return new StartingPerk
        {
            id = WELFARE_PROGRAM,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
            incompatiblePerks = new List<string> { BANNED_COMMISSARY },
        };
    }

    /// <summary>
    /// Makeshift Reactor and Aug Menace are neutral but cost 1, while Hoarder, Careful Scavenger
    /// and Prime Real Estate are neutral at cost 0.
    /// </summary>
    public static StartingPerk MakeshiftReactor()
    {
        return new StartingPerk
        {
            id = MAKESHIFT_REACTOR,
            cost = 1,
            type = StartingPerk.StartingPerkType.NEUTRAL,
        };
    }

    /// <summary>
    /// Zero cost and no incompatibilities or flags beyond the id and type.
    /// </summary>
    public static StartingPerk Hoarder()
    {
        return new StartingPerk
        {
            id = HOARDER,
            cost = 0,
            type = StartingPerk.StartingPerkType.NEUTRAL,
        };
    }

    public static StartingPerk BannedCommissary()
    {
        return new StartingPerk
        {
            id = BANNED_COMMISSARY,
            cost = -1,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            incompatiblePerks = new List<string> { WELFARE_PROGRAM },
        };
    }

    public static StartingPerk ProficientScavenger()
    {
        return new StartingPerk
        {
            id = PROFICIENT_SCAVENGER,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
            incompatiblePerks = new List<string> { MAIMED },
            mindEditable = true,
        };
    }

    public static StartingPerk CarefulScavenger()
    {
        return new StartingPerk
        {
            id = CAREFUL_SCAVENGER,
            cost = 0,
            type = StartingPerk.StartingPerkType.NEUTRAL,
            incompatiblePerks = new List<string> { MAIMED },
            mindEditable = true,
        };
    }

    /// <summary>
    /// Maimed conflicts with three perks, and each of those three lists Maimed back. Changing this
    /// list without editing the other side makes the check work in one direction only.
    /// </summary>
    public static StartingPerk Maimed()
    {
        return new StartingPerk
        {
            id = MAIMED,
            cost = -2,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            incompatiblePerks = new List<string> { PROFICIENT_SCAVENGER, DEGENERATIVE_OSTEOARTHRITIS, CAREFUL_SCAVENGER },
        };
    }

    public static StartingPerk RevolutionSympathizer()
    {
        return new StartingPerk
        {
            id = REVOLUTION_SYMPATHIZER,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
        };
    }

    public static StartingPerk GamblingAddiction()
    {
        return new StartingPerk
        {
            id = GAMBLING_ADDICTION,
            cost = -1,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            mindEditable = true,
        };
    }

    public static StartingPerk Tapehead()
    {
        return new StartingPerk
        {
            id = TAPEHEAD,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
        };
    }

    public static StartingPerk WildFavorite()
    {
        return new StartingPerk
        {
            id = WILD_FAVORITE,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
            incompatiblePerks = new List<string> { WILD_BAD_SIDE },
        };
    }

    public static StartingPerk WildBadSide()
    {
        return new StartingPerk
        {
            id = WILD_BAD_SIDE,
            cost = -1,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            incompatiblePerks = new List<string> { WILD_FAVORITE },
        };
    }

    public static StartingPerk AugMenace()
    {
        return new StartingPerk
        {
            id = AUG_MENACE,
            cost = 1,
            type = StartingPerk.StartingPerkType.NEUTRAL,
        };
    }

    public static StartingPerk Lucky()
    {
        return new StartingPerk
        {
            id = LUCKY,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
            incompatiblePerks = new List<string> { UNLUCKY },
        };
    }

    public static StartingPerk Unlucky()
    {
        return new StartingPerk
        {
            id = UNLUCKY,
            cost = -1,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            incompatiblePerks = new List<string> { LUCKY },
        };
    }

    public static StartingPerk Handy()
    {
        return new StartingPerk
        {
            id = HANDY,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
        };
    }

    public static StartingPerk Tinkerer()
    {
        return new StartingPerk
        {
            id = TINKERER,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
        };
    }

    public static StartingPerk VendingMachine()
    {
        return new StartingPerk
        {
            id = VENDING,
            cost = 2,
            type = StartingPerk.StartingPerkType.POSITIVE,
        };
    }

    public static StartingPerk ExpeditionOrganizer()
    {
        return new StartingPerk
        {
            id = EXPEDITION_ORGANIZER,
            cost = 2,
            type = StartingPerk.StartingPerkType.POSITIVE,
        };
    }

    public static StartingPerk ShortSleeper()
    {
        return new StartingPerk
        {
            id = SHORT_SLEEPER,
            cost = 1,
            type = StartingPerk.StartingPerkType.POSITIVE,
            mindEditable = true,
        };
    }

    public static StartingPerk WorkingPipes()
    {
        return new StartingPerk
        {
            id = WORKING_PIPES,
            cost = 2,
            type = StartingPerk.StartingPerkType.POSITIVE,
        };
    }

    public static StartingPerk Illiterate()
    {
        return new StartingPerk
        {
            id = ILLITERATE,
            cost = -1,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            mindEditable = true,
        };
    }

    /// <summary>
    /// Prime Real Estate and Side Street exclude each other. It is neutral at cost 0, while its
    /// opposite Side Street costs -1.
    /// </summary>
    public static StartingPerk PrimeRealEstate()
    {
        return new StartingPerk
        {
            id = PRIME_REAL_ESTATE,
            cost = 0,
            type = StartingPerk.StartingPerkType.NEUTRAL,
            incompatiblePerks = new List<string> { SIDE_STREET },
        };
    }

    /// <summary>
    /// Listed as incompatible with Maimed, matching the entry in Maimed's own list.
    /// </summary>
    public static StartingPerk DegenerativeOsteoarthritis()
    {
        return new StartingPerk
        {
            id = DEGENERATIVE_OSTEOARTHRITIS,
            cost = -1,
            type = StartingPerk.StartingPerkType.NEGATIVE,
            incompatiblePerks = new List<string> { MAIMED },
        };
    }

    /// <summary>
    /// The last perk appended in InitStartingPerk, so the registered mod perks follow it directly
    /// in Perks.
    /// </summary>
    public static StartingPerk KnownSnitch()
    {
        return new StartingPerk
        {
            id = KNOWN_SNITCH,
            cost = -2,
            type = StartingPerk.StartingPerkType.NEGATIVE,
        };
    }
}
