/*
 * Holds string keys for factions and corporate groups as compile-time constants, so code can store
 * or compare a faction by key without retyping the literal. Each key is the constant's own name in
 * lower case, with underscores kept.
 */
using UnityEngine;
using UnityEngine.UI;

public class CorporateSheet
{
    /// <summary>
    /// Because these are const, their values are copied into calling code at build time, so
    /// changing a value means rebuilding every assembly that uses it.
    /// </summary>
    public const string PASTEL = "pastel";
    public const string VISION = "vision";
    public const string DAVRE = "davre";
    public const string MNSL = "mnsl";
    public const string EMINENCE = "eminence";
    public const string ENINENCE = "eninence";
    public const string REPUBLIC = "republic";
    public const string REPUBLIC_NAVY = "republic_navy";
    public const string NEURAL = "neural";
    public const string WATCH = "watch";
    public const string FRONT = "front";
    public const string SOKOLOV = "sokolov";
    public const string ZHONGHUA = "zhonghua";
    public const string SPACER = "spacer";
    /// <summary>
    /// NONE is an ordinary non-empty key like the others, not null or empty; a check for no faction
    /// compares against it.
    /// </summary>
    public const string NONE = "none";
    public const string MERIDIAN = "meridian";
    public const string ECHELON = "echelon";
    public const string BLUESHIELD = "blueshield";
    public const string FRONTIER = "frontier";
    public const string SOLANA = "solana";
    public const string CARMICHEAL = "carmicheal";
    public const string ASHVINS = "ashvins";
    public const string ALISON = "alison";
    public const string HARVEY_BEE = "harvey_bee";
    public const string GEORGIO = "georgio";
}
