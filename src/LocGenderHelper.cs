/*
 * Picks the grammatical gender and formality register for a client and substitutes them into
 * localized text. Gender comes from the client's sprite name; register comes from tags, the
 * security flag or the faction. Both feed Resolve, which replaces [g:...] tokens first and then
 * [r:...] tokens. The remaining methods are entry points for the current client, a sold item's
 * stored client data, client names and dialogue lines, with neutral gender and formal register as
 * the defaults when client data is missing.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class LocGenderHelper
{
    public enum LocGender
    {
        Neutral,
        Male,
        Female
    }

    public enum LocRegister
    {
        Formal,
        Informal
    }

    public const string SPEAKS_FORMAL_TAG = "SPEAKS_FORMAL";
    public const string SPEAKS_INFORMAL_TAG = "SPEAKS_INFORMAL";

    private const string TOKEN_PREFIX = "[g:";
    private const string REGISTER_TOKEN_PREFIX = "[r:";

    /// <summary>
    /// Group 1 is the masculine form, group 2 the feminine and the optional group 3 the neutral.
    /// Options cannot contain brackets or pipes, so a token that holds another token does not match
    /// until the inner one has been replaced.
    /// </summary>
    private static readonly Regex genderTokenRegex = new Regex(@"\[g:([^\[\]|]*)\|([^\[\]|]*)(?:\|([^\[\]|]*))?\]", RegexOptions.Compiled);
    /// <summary>
    /// Group 1 is the informal form and group 2 the formal one, with the same character limits as
    /// the gender pattern.
    /// </summary>
    private static readonly Regex registerTokenRegex = new Regex(@"\[r:([^\[\]|]*)\|([^\[\]|]*)\]", RegexOptions.Compiled);

    /// <summary>
    /// Exact sprite names whose gender the substring checks below would miss or get wrong; a match
    /// here takes priority over those checks.
    /// </summary>
    private static readonly Dictionary<string, LocGender> uniqueSpriteGender = new Dictionary<string, LocGender>
    {
        { "eleanor1",       LocGender.Female },
        { "eleanor2",       LocGender.Female },
        { "eleanor3",       LocGender.Female },
        { "eleanor_scav",   LocGender.Female },
        { "eleanor_rev",    LocGender.Female },
        { "mentor",         LocGender.Male   },
        { "sawyer",         LocGender.Male   },
        { "joe",            LocGender.Male   },
        { "george",         LocGender.Male   },
        { "serpico",        LocGender.Male   },
        { "nellis",         LocGender.Female },
        { "grandpa_cheng",  LocGender.Male   },
        { "landlord",       LocGender.Male   },

        { "officer_lun",    LocGender.Male   },
        { "merchant",       LocGender.Male   },
        { "shadyMerchant",  LocGender.Male   },
        { "admin",          LocGender.Female },
        { "greytide",       LocGender.Male   },
        { "scavElder",      LocGender.Female },

        { "waffle_enjoyer", LocGender.Male   },
        { "case_enjoyer",   LocGender.Male   },

        { "serpico_scav",   LocGender.Male   },
        { "serpico_rev",    LocGender.Male   },
        { "courrier",       LocGender.Male   },
        { "inventor",       LocGender.Male   },

        { "retired_farmer", LocGender.Male   },
        { "retired_chemist",LocGender.Female },
        { "retired_aquafarmer", LocGender.Female },

        { "cartel_handler", LocGender.Male   },
        { "blackmailer",    LocGender.Female },

        // WantedHelper
        { "wanted1",      LocGender.Male   },
        { "wanted2",      LocGender.Male   },
        { "wanted3",      LocGender.Male   },
        { "wanted4",      LocGender.Male   },
        { "wanted5",      LocGender.Female },
        { "lou_sec",      LocGender.Female },
        { "wanted6",      LocGender.Male   },
        { "wanted7",      LocGender.Male   },
        { "wanted8",      LocGender.Male   },
        { "wanted9",      LocGender.Male   },

        { "wanted_bait1", LocGender.Male   },

        { "trailer_scav1", LocGender.Female },
        { "trailer_scav4", LocGender.Female },
        { "trailer_scav5", LocGender.Female },
        { "trailer_rev1",  LocGender.Male   },

        // Gender neutral sprites
        { "billy",  LocGender.Neutral },
        { "sha3",   LocGender.Neutral },   // blue bird
        { "cul1",   LocGender.Neutral }    // fly
    };

    /// <summary>
    /// Null or empty names, and names that match nothing, are neutral. The 'female' test must come
    /// before the 'male' test because every name containing 'female' also contains 'male'; e.g. an
    /// unlisted sprite named npc_female2 resolves to Female.
    /// </summary>
    public static LocGender GetGenderFromSpriteName(string spriteName)
    {
        if (string.IsNullOrEmpty(spriteName))
        {
            return LocGender.Neutral;
        }

        if (uniqueSpriteGender.TryGetValue(spriteName, out LocGender gender))
        {
            return gender;
        }

        if (spriteName.IndexOf("female", System.StringComparison.OrdinalIgnoreCase) >= 0)
        {
            return LocGender.Female;
        }
        if (spriteName.IndexOf("male", System.StringComparison.OrdinalIgnoreCase) >= 0)
        {
            return LocGender.Male;
        }

        return LocGender.Neutral;
    }

    public static LocGender GetClientGender(StoreClient storeClient)
    {
        if (storeClient == null)
        {
            return LocGender.Neutral;
        }

        return GetGenderFromSpriteName(storeClient.GetSprite());
    }

    public static LocGender GetCurrentClientGender()
    {
        if (PlayerStore.Instance == null || PlayerStore.Instance.currentClientInstance == null)
        {
            return LocGender.Neutral;
        }

        return GetClientGender(PlayerStore.Instance.currentClientInstance.GetClientBlueprint());
    }

    /// <summary>
    /// Priority: tag, security force faction is automatically formal, then faction fallback
    /// </summary>
    public static LocRegister GetClientRegister(StoreClient storeClient)
    {
        if (storeClient == null)
        {
            return LocRegister.Formal;
        }

        // The formal tag is checked first, so a client carrying both tags speaks formally.
        if (storeClient.IsTag(SPEAKS_FORMAL_TAG))
        {
            return LocRegister.Formal;
        }
        if (storeClient.IsTag(SPEAKS_INFORMAL_TAG))
        {
            return LocRegister.Informal;
        }

        if (storeClient.isSecurity)
        {
            return LocRegister.Formal;
        }

        return GetFactionRegister(storeClient.clientFaction);
    }

    /// <summary>
    /// Listed factions map to fixed registers; any other faction, including null, is formal.
    /// </summary>
    public static LocRegister GetFactionRegister(string faction)
    {
        switch (faction)
        {
            case "FACTION_UPPER_LEVEL":
            case "FACTION_TOURIST":
            case "FACTION_SECURITY":
            case "FACTION_CHURCH":
                return LocRegister.Formal;

            case "FACTION_LOWER_LEVEL":
            case "FACTION_BLACK_MARKET":
            case "FACTION_REVOLUTION":
            case "FACTION_CARTEL":
                return LocRegister.Informal;

            default:
                return LocRegister.Formal;
        }
    }

    public static LocRegister GetCurrentClientRegister()
    {
        if (PlayerStore.Instance == null || PlayerStore.Instance.currentClientInstance == null)
        {
            return LocRegister.Formal;
        }

        return GetClientRegister(PlayerStore.Instance.currentClientInstance.GetClientBlueprint());
    }

    /// <summary>
    /// None token tag gets replaced by the male forms if it has no neutral form defined
    /// Sequence: masc|fem|neutral
    /// </summary>
    public static string Resolve(string text, LocGender gender)
    {
        // When the prefix is absent, the regex is skipped and the input is returned unchanged,
        // including null.
        if (string.IsNullOrEmpty(text) || !text.Contains(TOKEN_PREFIX))
        {
            return text;
        }

        // Example: [g:he|she] gives he for Neutral because no third form exists, while
        // [g:he|she|they] gives they.
        return genderTokenRegex.Replace(text, match =>
        {
            string masc = match.Groups[1].Value;
            string fem = match.Groups[2].Value;
            string neut = match.Groups[3].Success ? match.Groups[3].Value : masc;
            switch (gender)
            {
                case LocGender.Male: return masc;
                case LocGender.Female: return fem;
                default: return neut;
            }
        });
    }

    /// <summary>
    /// Resolves [r:informal|formal] by the given register.
    /// </summary>
    public static string ResolveRegister(string text, LocRegister register)
    {
        if (string.IsNullOrEmpty(text) || !text.Contains(REGISTER_TOKEN_PREFIX))
        {
            return text;
        }

        return registerTokenRegex.Replace(text, match =>
        {
            string informal = match.Groups[1].Value;
            string formal = match.Groups[2].Value;
            return register == LocRegister.Informal ? informal : formal;
        });
    }

    /// <summary>
    /// Gender runs first because the register pattern cannot match a token that contains brackets:
    /// for Male, [r:[g:he|she]|you] becomes [r:he|you], and Informal then gives he.
    /// </summary>
    public static string Resolve(string text, LocGender gender, LocRegister register)
    {
        return ResolveRegister(Resolve(text, gender), register);
    }

    public static string ResolveForCurrentClient(string text)
    {
        return Resolve(text, GetCurrentClientGender(), GetCurrentClientRegister());
    }

    /// <summary>
    /// Uses the faction stored on the sold item, so client tags and the security flag play no part
    /// here.
    /// </summary>
    public static string ResolveForSoldItemClient(string text, SoldItem soldItem)
    {
        if (soldItem == null)
        {
            return Resolve(text, LocGender.Neutral, LocRegister.Formal);
        }

        return Resolve(text, GetGenderFromSpriteName(soldItem.clientSprite), GetFactionRegister(soldItem.factionId));
    }

    /// <summary>
    /// Overwrites displayName and realName with their resolved forms, using the client's own gender
    /// and register.
    /// </summary>
    public static void ResolveClientNames(StoreClient storeClient)
    {
        if (storeClient == null)
        {
            return;
        }

        var gender = GetClientGender(storeClient);
        var register = GetClientRegister(storeClient);

        storeClient.displayName = Resolve(storeClient.displayName, gender, register);
        storeClient.realName = Resolve(storeClient.realName, gender, register);
    }

    public static void ResolveDialogueLine(Dialogue dialogue, LocGender gender, LocRegister register = LocRegister.Formal)
    {
        if (dialogue == null)
        {
            return;
        }

        dialogue.plainText = Resolve(dialogue.plainText, gender, register);
    }

    public static void ResolveDialogueLine(Dialogue dialogue)
    {
        // Uses the current client, so with no client it resolves as neutral and formal.
        ResolveDialogueLine(dialogue, GetCurrentClientGender(), GetCurrentClientRegister());
    }
}
