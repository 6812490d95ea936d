using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The capabilities a mod can declare in its manifest (&lt;Capabilities&gt;&lt;Capability&gt;files&lt;/Capability&gt;...)
/// and that <see cref="ModScanner"/> detects in its assemblies: their ids, canonical order, risk and names.
/// Retiring capabilities are those the scanner cannot fully follow (computed reflection, native code,
/// generated code, threads). They are deprecated while <see cref="ModScanner.REFUSE_UNSCANNABLE_CAPABILITIES"/>
/// is off and refused once it is on.
/// </summary>
public static class ModCapability
{
    /// <summary>How much a capability lets a mod do outside the game. Ordered, so it can be sorted on.</summary>
    public enum Risk { Low, Medium, High, Severe }

    private static readonly string[] Ids = {
        "steam", "threads", "process", "steam-auth", "files", "network",
        ModScanner.FLAG_REFLECTION_EXTERNAL, ModScanner.FLAG_DYNAMIC_CODE, ModScanner.FLAG_NATIVE,
    };

    private static readonly Dictionary<string, Risk> Risks = new Dictionary<string, Risk> {
        { "steam", Risk.Low },
        { "threads", Risk.Medium },
        { "process", Risk.Medium },
        { "steam-auth", Risk.High },
        { "files", Risk.High },
        { "network", Risk.High },
        { ModScanner.FLAG_REFLECTION_EXTERNAL, Risk.Severe },
        { ModScanner.FLAG_DYNAMIC_CODE, Risk.Severe },
        { ModScanner.FLAG_NATIVE, Risk.Severe },
    };

    private static readonly Dictionary<string, string> Names = new Dictionary<string, string> {
        { "steam", "Steam features" },
        { "threads", "Background threads and timers" },
        { "process", "Opening web pages" },
        { "steam-auth", "Steam sign-in tickets" },
        { "files", "Reading and writing files" },
        { "network", "Internet access" },
        { ModScanner.FLAG_REFLECTION_EXTERNAL, "Reflection into code outside the game" },
        { ModScanner.FLAG_DYNAMIC_CODE, "Generated code" },
        { ModScanner.FLAG_NATIVE, "Native code" },
    };

    /// <summary>Every known capability id, in canonical order.</summary>
    public static IReadOnlyCollection<string> All => Ids;

    /// <summary>The capabilities on their way out: deprecated now, refused when unscannable capabilities are refused.</summary>
    public static readonly string[] Retiring = {
        ModScanner.FLAG_REFLECTION_EXTERNAL, ModScanner.FLAG_NATIVE, ModScanner.FLAG_DYNAMIC_CODE, "threads",
    };

    public static bool IsKnown(string id) => id != null && Array.IndexOf(Ids, id) >= 0;

    /// <summary>A retiring capability that mods may still use, with a warning.</summary>
    public static bool IsDeprecated(string id) => Array.IndexOf(Retiring, id) >= 0 && !ModScanner.REFUSE_UNSCANNABLE_CAPABILITIES;

    /// <summary>A capability mods can no longer use: declaring it refuses the mod.</summary>
    public static bool IsRefused(string id) => Array.IndexOf(Retiring, id) >= 0 && ModScanner.REFUSE_UNSCANNABLE_CAPABILITIES;

    /// <summary>An unknown id counts as Severe: nothing vouches for it.</summary>
    public static Risk RiskOf(string id) => id != null && Risks.TryGetValue(id, out Risk risk) ? risk : Risk.Severe;

    /// <summary>
    /// The ids in canonical order (that of <see cref="All"/>), each once; unknown ids follow, sorted by name.
    /// A null sequence gives nothing.
    /// </summary>
    public static IEnumerable<string> Order(IEnumerable<string> ids)
    {
        if (ids == null) return Enumerable.Empty<string>();
        return ids.Where(id => id != null).Distinct()
            .OrderBy(id => IsKnown(id) ? Array.IndexOf(Ids, id) : Ids.Length)
            .ThenBy(id => IsKnown(id) ? "" : id, StringComparer.Ordinal)
            .ToList();
    }

    /// <summary>The player-facing name of a capability; an unknown id is shown as it is.</summary>
    public static string DisplayName(string id)
    {
        if (id == null || !Names.TryGetValue(id, out string name)) return id ?? "";
        return LocHelper.GetLocalizedUIOrDefault("ui_mods_capability_" + id.Replace('-', '_'), name);
    }

    /// <summary>The ids for logs: "files, network", or "none".</summary>
    public static string FormatIds(IEnumerable<string> ids)
    {
        List<string> ordered = Order(ids).ToList();
        return ordered.Count > 0 ? string.Join(", ", ordered) : "none";
    }

    /// <summary>The capabilities for a dialog, one "- Name (id)" line each.</summary>
    public static string FormatList(IEnumerable<string> ids)
    {
        return string.Join("\n", Order(ids).Select(id => "- " + DisplayName(id) + " (" + id + ")"));
    }

    /// <summary>What <paramref name="detected"/> holds beyond <paramref name="declared"/>, in canonical order.</summary>
    public static List<string> Undeclared(IEnumerable<string> detected, IEnumerable<string> declared)
    {
        HashSet<string> covered = new HashSet<string>(declared ?? Enumerable.Empty<string>());
        return Order(detected).Where(id => !covered.Contains(id)).ToList();
    }
}
