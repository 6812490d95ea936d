using System;
using System.Collections.Generic;
using System.Linq;

// ---------------------------------------------------------------------
//  [ModRestricted] - how a mod marks its own code as a security risk
// ---------------------------------------------------------------------

/// <summary>
/// A mod marks a type, method, constructor or property by writing this on it, naming the rule
/// and optionally the reason.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor
    | AttributeTargets.Property, Inherited = false)]
public sealed class ModRestrictedAttribute : Attribute
{
    public string Rule { get; }
    public string Reason { get; }

    public ModRestrictedAttribute(string rule, string reason = null)
    {
        Rule = rule;
        Reason = reason;
    }
}

// ---------------------------------------------------------------------
//  Static scanning results
// ---------------------------------------------------------------------

/// <summary>Result of a per-mod scan. <see cref="Error"/> non-null means the scan itself failed.</summary>
public class ModScanResult
{
    public string Error;                                  // why scanning failed (null = ran clean)
    public HashSet<string> Capabilities = new HashSet<string>();
    public List<ModScanFinding> Findings = new List<ModScanFinding>();
    /// <summary>
    /// Any entry here makes Refused true, whatever Error holds.
    /// </summary>
    public List<ModScanFinding> HardFlags = new List<ModScanFinding>();
    /// <summary>Findings whose ruling is still to be decided.</summary>
    public List<ModScanFinding> Pending = new List<ModScanFinding>();
    public int MethodsScanned;

    /// <summary>True if the enabler must refuse this mod.</summary>
    public bool Refused => Error != null || HardFlags.Count > 0;

    /// <summary>
    /// Kinds of pending findings count too, so a deprecated capability shows up before its ruling
    /// is decided. Distinct drops a kind that is both a capability and a pending kind.
    /// </summary>
    public List<string> DeprecatedCapabilities => ModCapability.Order(Capabilities.Concat(
            Pending.Select(f => f.Kind))
        .Where(ModCapability.IsDeprecated)).Distinct().ToList();
    public bool UsesDeprecatedCapability => DeprecatedCapabilities.Count > 0;
    /// <summary>
    /// True only while the mod has reflection-external and that capability is also deprecated.
    /// </summary>
    public bool UsesDeprecatedReflection => Capabilities.Contains("reflection-external")
        && ModCapability.IsDeprecated("reflection-external");

    public string FormatFindings(int max = 12)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        int shown = 0;
        // Hard flags are listed before ordinary findings, so the cap never hides them behind
        // lesser entries.
        foreach (ModScanFinding f in HardFlags.Concat(Findings))
        {
            // With max 12, the first 12 findings are printed; a 13th adds a "..." line and ends
            // the loop.
            if (shown++ >= max) { sb.Append('\n').Append("..."); break; }
            // Entries are joined by newlines, so the text has no leading or trailing newline.
            if (sb.Length > 0) sb.Append('\n');
            sb.Append(f);
        }
        return sb.ToString();
    }
}

public class ModScanFinding
{
    public string Kind;       // capability id or reason code
    public string Location;   // where it was found
    public string Target;     // the referenced member
    public bool IsHardFlag;
    /// <summary>
    /// This is the line FormatFindings prints per finding, as "Kind: Location -&gt; Target".
    /// </summary>
    public override string ToString() => $"{Kind}: {Location} -> {Target}";
}
