/*
 * Describes one starting perk for a run and answers static queries about which perks the player
 * has chosen. Instance fields hold saved data (id, cost, slot, incompatibilities, type, raw text)
 * plus hooks that are not saved. Display text is chosen in this order: stored raw text, then a
 * text provider from this instance or from the mod perk registered under the same id, then the
 * "PerkTable" localization table with numeric arguments picked by id. The static helpers read
 * PlayerStore.Instance.startingPerks and scan it by id, so that store must exist and its list must
 * be filled before they are called. Most Is... methods wrap IsPerkActive with one fixed id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class StartingPerk
{
    /// <summary>
    /// Sorts a perk as positive, negative or neutral; the value is kept in the type field and saved
    /// with the perk.
    /// </summary>
    public enum StartingPerkType
    {
        POSITIVE,
        NEGATIVE,
        NEUTRAL
    }

    /// <summary>
    /// The key every lookup uses: it is compared with ordinal string equality against the player's
    /// chosen perks and joined into PerkTable keys such as perk_&lt;id&gt;_name.
    /// </summary>
    [ES3Serializable] public string id;
    [ES3Serializable] public int cost;
    [ES3Serializable] public int maxSlot;
    /// <summary>
    /// Ids of perks that cannot be taken together with this one; the constructor sets it to an
    /// empty list, so a newly built perk never has null here.
    /// </summary>
    [ES3Serializable] public List<string> incompatiblePerks;
    [ES3Serializable] public StartingPerkType type;
    [ES3Serializable] public bool mindEditable;
    // Display name/description stored as raw text. Empty => resolved at display
    // time from the PerkTable keys perk_<id>_name / _desc.
    [ES3Serializable] public string rawName;
    [ES3Serializable] public string rawDescription;
    /// <summary>
    /// Fields marked ES3NonSerializable are not written to Easy Save data, so source, iconKey and
    /// both providers do not survive a save and load unless they are set again.
    /// </summary>
    [ES3NonSerializable] public string source;
    [ES3NonSerializable] public string iconKey;
    // Per-perk text providers (mods). When the perk has no stored raw text,
    // these are called to supply the name/description.
    [ES3NonSerializable] public Func<string> nameProvider;
    [ES3NonSerializable] public Func<string> descriptionProvider;

    /// <summary>
    /// Maps PerkTable keys to English fallback text; when a key is present, GetPerkTableText calls
    /// LocHelper.GetLocalizedOrDefault with that text instead of the plain table lookup.
    /// </summary>
    private static readonly Dictionary<string, string> PendingEnglish = new Dictionary<string, string>();

    // Display text resolution. Priority: stored raw text (mods) > per-perk
    // provider (mods) > PerkTable perk_<id>_name / _desc for vanilla perks.
    public string GetLocalizedDisplayName()
    {
        if (!string.IsNullOrEmpty(rawName)) return rawName;
        // This perk's own provider wins over the registered one; the ?. chain yields null when
        // GetModPerk returns null, so a perk with neither falls through to the table key.
        var provider = nameProvider ?? StartingPerkList.GetModPerk(id)?.nameProvider;
        if (provider != null) return ResolveProvider(provider);
        // Example: id "tinkerer" gives key "perk_tinkerer_name"; names are never formatted with
        // arguments.
        return GetPerkTableText("perk_" + id + "_name", NoArgs);
    }

    public string GetLocalizedDescription()
    {
        if (!string.IsNullOrEmpty(rawDescription)) return rawDescription;
        var provider = descriptionProvider ?? StartingPerkList.GetModPerk(id)?.descriptionProvider;
        if (provider != null) return ResolveProvider(provider);
        // Example: id "convict" resolves to key "perk_convict_desc" with arguments {-30, 25}
        // filled into placeholders {0} and {1}.
        return GetPerkTableText(GetDescriptionKey(), GetDescriptionArguments());
    }

    private string GetDescriptionKey()
    {
        // Agoraphobia is the one id whose description key does not follow the perk_<id>_desc
        // pattern.
        if (id == "agoraphobia") return "perk_agoraphobia_rest_desc";
        return "perk_" + id + "_desc";
    }

    private static string GetPerkTableText(string key, object[] arguments)
    {
        if (PendingEnglish.TryGetValue(key, out var english))
        {
            return LocHelper.GetLocalizedOrDefault("PerkTable", key, english, arguments);
        }
        return LocHelper.GetLocalizedPerkTable(key, arguments);
    }

    private string ResolveProvider(Func<string> provider)
    {
        // A null from the provider is turned into an empty string, so this path never returns null
        // to the display code.
        try { return provider() ?? ""; }
        catch (Exception e)
        {
            // The exception is logged and the raw id is returned as the text, so the error does
            // not reach the caller of GetLocalizedDisplayName or GetLocalizedDescription.
            Debug.LogError("[StartingPerk] Text provider of '" + id + "' threw: " + e);
            return id;
        }
    }

    // Numeric placeholder args for the description.
    private object[] GetDescriptionArguments()
    {
        // Ids are matched exactly; any id not listed here, including any mod perk id, gets NoArgs.
        // The three addiction ids share one array.
        switch (id)
        {
            case "saving": return ArgsSaving;
            case "bad_lease": return ArgsBadLease;
            case "convict": return ArgsConvict;
            case "model_citizen": return ArgsModelCitizen;
            case "well_connected": return ArgsWellConnected;
            case "public_enemy": return ArgsPublicEnemy;
            case "ascetic": return ArgsAscetic;
            case "wild_favorite": return ArgsWildFavorite;
            case "wild_bad_side": return ArgsWildBadSide;
            case "aug_menace": return ArgsAugMenace;
            case "diplomatic": return ArgsDiplomatic;
            case "intimidating": return ArgsIntimidating;
            case "nicotine_addiction":
            case "narcotic_addiction":
            case "alcohol_addiction": return ArgsAddiction;
            case "colorful_character": return ArgsColorfulCharacter;
            case "blabbermouth": return ArgsIntimidating;
            case "revolution_sympathizer": return ArgsRevolutionSympathizer;
            case "prime_real_estate": return ArgsPrimeRealEstate;
            case "degenerative_osteoarthritis": return ArgsOsteoarthritis;
            case "known_snitch": return ArgsKnownSnitch;
            case "tinkerer": return ArgsTinkerer;
            case "careful_scavenger": return ArgsCarefulScavenger;
            case "sycophant": return ArgsSycophant;
            case "agoraphobia": return ArgsAgoraphobia;
            case "awful_negotiator": return ArgsAwfulNegotiator;
            default: return NoArgs;
        }
    }

    // Numeric placeholder args for perks whose description contains {0}.
    private static readonly object[] NoArgs = new object[0];
    private static readonly object[] ArgsSaving = new object[] { 150 };
    private static readonly object[] ArgsBadLease = new object[] { 40 };
    private static readonly object[] ArgsConvict = new object[] { -30, 25 };
    private static readonly object[] ArgsModelCitizen = new object[] { 30, 50 };
    private static readonly object[] ArgsWellConnected = new object[] { 15 };
    private static readonly object[] ArgsPublicEnemy = new object[] { -15 };
    private static readonly object[] ArgsAscetic = new object[] { 16 };
    private static readonly object[] ArgsWildFavorite = new object[] { 10, 50 };
    private static readonly object[] ArgsWildBadSide = new object[] { 10, 50 };
    private static readonly object[] ArgsAugMenace = new object[] { 25 };
    private static readonly object[] ArgsDiplomatic = new object[] { 33 };
    private static readonly object[] ArgsIntimidating = new object[] { 33 };
    private static readonly object[] ArgsAddiction = new object[] { 8 };
    private static readonly object[] ArgsColorfulCharacter = new object[] { 3 };
    private static readonly object[] ArgsRevolutionSympathizer = new object[] { 25 };
    private static readonly object[] ArgsPrimeRealEstate = new object[] { 75 };
    private static readonly object[] ArgsOsteoarthritis = new object[] { 3, 5, 2 };
    private static readonly object[] ArgsKnownSnitch = new object[] { -10 };
    private static readonly object[] ArgsTinkerer = new object[] { 20 };
    private static readonly object[] ArgsCarefulScavenger = new object[] { 2 };
    private static readonly object[] ArgsSycophant = new object[] { 15, 25, 10 };
    private static readonly object[] ArgsAgoraphobia = new object[] { 2 };
    private static readonly object[] ArgsAwfulNegotiator = new object[] { 5 };

    public StartingPerk()
    {
        incompatiblePerks = new List<string>();
    }

    /// <summary>
    /// Returns IsPerkActive directly with no other condition, so it gives the same result as
    /// IsFullOrDemoPerkActive.
    /// </summary>
    private static bool IsFullOnlyPerkActive(string perkId)
    {
        return StartingPerk.IsPerkActive(perkId);
    }
    /// <summary>
    /// Scans the store's list in order and returns true at the first entry whose id equals perkId.
    /// A null perkId gives false, because string.Equals(null) is false.
    /// </summary>
    public static bool IsPerkActive(string perkId)
    {
        for (int i = 0; i < PlayerStore.Instance.startingPerks.Count; i++)
        {
            if (PlayerStore.Instance.startingPerks[i].id.Equals(perkId))
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Removes only the first matching entry and stops, so a second copy of the same id would stay
    /// in the list. An absent id leaves the list unchanged. Returning right after RemoveAt also
    /// avoids stepping past the element that shifts into index i.
    /// </summary>
    public static void RemovePerk(string perkId)
    {
        for (int i = 0; i < PlayerStore.Instance.startingPerks.Count; i++)
        {
            if (PlayerStore.Instance.startingPerks[i].id.Equals(perkId))
            {
                PlayerStore.Instance.startingPerks.RemoveAt(i);
                return;
            }
        }
    }
    /// <summary>
    /// Returns the list's own object for the first match, not a copy, so changes to it affect the
    /// player's chosen perk; returns null when the id was not chosen.
    /// </summary>
    public static StartingPerk GetPerkById(string perkId)
    {
        for (int i = 0; i < PlayerStore.Instance.startingPerks.Count; i++)
        {
            if (PlayerStore.Instance.startingPerks[i].id.Equals(perkId))
            {
                return PlayerStore.Instance.startingPerks[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Each wrapper from here tests one hard-coded id, and that string must match the saved id
    /// exactly, so renaming a perk id also means editing its wrapper.
    /// </summary>
    public static bool IsSaving()
    {
        return StartingPerk.IsPerkActive("saving");
    }
    public static bool IsBadLease()
    {
        return StartingPerk.IsPerkActive("bad_lease");
    }
    public static bool IsLoan()
    {
        return StartingPerk.IsPerkActive("loan");
    }
    public static bool IsDebt()
    {
        return StartingPerk.IsPerkActive("debt");
    }
    public static bool IsConvict()
    {
        return StartingPerk.IsPerkActive("convict");
    }
    public static bool IsModelCitizen()
    {
        return StartingPerk.IsPerkActive("model_citizen");
    }
    public static bool IsWellConnected()
    {
        return StartingPerk.IsPerkActive("well_connected");
    }
    public static bool IsPublicEnemy()
    {
        return StartingPerk.IsPerkActive("public_enemy");
    }
    public static bool IsSycophant()
    {
        return StartingPerk.IsPerkActive("sycophant");
    }
    public static bool IsAwfulNegotiator()
    {
        return StartingPerk.IsPerkActive("awful_negotiator");
    }
    public static bool IsBannedCommissary()
    {
        return StartingPerk.IsPerkActive("banned_commissary");
    }
    public static bool IsHoarder()
    {
        return StartingPerk.IsPerkActive("hoarder");
    }
    public static bool IsMakeshiftReactor()
    {
        return StartingPerk.IsPerkActive("makeshift_reactor");
    }
    public static bool IsAlert()
    {
        return StartingPerk.IsPerkActive("alert");
    }
    public static bool IsSawyerCrew()
    {
        return StartingPerk.IsPerkActive("sawyer_crew");
    }
    public static bool IsDiplomatic()
    {
        return StartingPerk.IsPerkActive("diplomatic");
    }
    public static bool IsIntimidating()
    {
        return StartingPerk.IsPerkActive("intimidating");
    }
    public static bool IsSideStreet()
    {
        return StartingPerk.IsPerkActive("side_street");
    }
    public static bool IsNicotineAddiction()
    {
        return StartingPerk.IsPerkActive("nicotine_addiction");
    }
    public static bool IsNarcoticAddiction()
    {
        return StartingPerk.IsPerkActive("narcotic_addiction");
    }
    public static bool IsAlcoholAddiction()
    {
        return StartingPerk.IsPerkActive("alcohol_addiction");
    }
    public static bool IsSecretAdmirer()
    {
        return StartingPerk.IsPerkActive("secret_admirer");
    }
    public static bool IsBlackmail()
    {
        return StartingPerk.IsPerkActive("blackmail");
    }
    public static bool IsBlabbermouth()
    {
        return StartingPerk.IsPerkActive("blabbermouth");
    }
    public static bool IsUnsubscribed()
    {
        return StartingPerk.IsPerkActive("unsubscribed");
    }
    public static bool IsMinimalist()
    {
        return StartingPerk.IsPerkActive("minimalist");
    }
    public static bool IsAscetic()
    {
        return StartingPerk.IsPerkActive("ascetic");
    }
    public static bool IsSentinel()
    {
        return StartingPerk.IsPerkActive("sentinel");
    }
    public static bool IsExperiencedChemist()
    {
        return true;
    }
    public static bool IsSpeedy()
    {
        return StartingPerk.IsPerkActive("speedy");
    }
    /// <summary>
    /// Goes through IsFullOrDemoPerkActive, which returns the same answer as IsPerkActive.
    /// </summary>
    public static bool IsAgoraphobia()
    {
        return StartingPerk.IsFullOrDemoPerkActive("agoraphobia");
    }
    public static bool IsWelfareProgram()
    {
        return StartingPerk.IsPerkActive("welfare_program");
    }
    public static bool IsProficientScavenger()
    {
        return StartingPerk.IsPerkActive("proficient_scavenger");
    }
    public static bool IsMaimed()
    {
        return StartingPerk.IsPerkActive("maimed");
    }
    public static bool IsCarefulScavenger()
    {
        return StartingPerk.IsPerkActive("careful_scavenger");
    }
    public static bool IsRevolutionSympathizer()
    {
        // IsFullOnlyPerkActive also returns IsPerkActive unchanged, so this is a plain membership
        // test.
        return StartingPerk.IsFullOnlyPerkActive("revolution_sympathizer");
    }
    public static bool IsGamblingAddiction()
    {
        return StartingPerk.IsPerkActive("gambling_addiction");
    }
    public static bool IsWildFavorite()
    {
        return StartingPerk.IsPerkActive("wild_favorite");
    }
    public static bool IsWildBadSide()
    {
        return StartingPerk.IsPerkActive("wild_bad_side");
    }
    public static bool IsAugMenace()
    {
        return StartingPerk.IsPerkActive("aug_menace");
    }
    public static bool IsLucky()
    {
        return StartingPerk.IsPerkActive("lucky");
    }
    public static bool IsUnlucky()
    {
        return StartingPerk.IsPerkActive("unlucky");
    }
    public static bool IsTapehead()
    {
        return StartingPerk.IsPerkActive("tapehead");
    }
    public static bool IsHandy()
    {
        return StartingPerk.IsPerkActive("handy");
    }
    public static bool IsTinkerer()
    {
        return StartingPerk.IsPerkActive("tinkerer");
    }
    public static bool IsExpeditionOrganizer()
    {
        return StartingPerk.IsPerkActive("expedition_organizer");
    }
    public static bool IsVending()
    {
        return StartingPerk.IsFullOnlyPerkActive("vending");
    }
    public static bool IsShortSleeper()
    {
        return StartingPerk.IsFullOnlyPerkActive("short_sleeper");
    }
    public static bool IsWorkingPipes()
    {
        return StartingPerk.IsFullOnlyPerkActive("working_pipes");
    }
    public static bool IsIlliterate()
    {
        return StartingPerk.IsFullOnlyPerkActive("illiterate");
    }
    public static bool IsPrimeRealEstate()
    {
        return StartingPerk.IsFullOnlyPerkActive("prime_real_estate");
    }
    /// <summary>
    /// Delegates to IsPerkActive like IsFullOnlyPerkActive; the two helpers differ only in name.
    /// </summary>
    private static bool IsFullOrDemoPerkActive(string perkId)
    {
        return StartingPerk.IsPerkActive(perkId);
    }
    public static bool IsDegenerativeOsteoarthritis()
    {
        // Same membership test as the other wrappers, routed through IsFullOrDemoPerkActive.
        return StartingPerk.IsFullOrDemoPerkActive("degenerative_osteoarthritis");
    }
    public static bool IsKnownSnitch()
    {
        return StartingPerk.IsFullOrDemoPerkActive("known_snitch");
    }
}
