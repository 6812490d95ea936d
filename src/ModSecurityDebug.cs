using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class ModSecurityDebug
{
    // mod-scan <id-or-folder>: scans BEFORE loading anything: the file is read, never executed.
    // Works on mods that are not loaded yet, so what would happen on the next start can be seen; uploaders can static-scan
    // THEIR OWN mod (the folder has to follow the loader layout: one root folder with an "assemblies/" subfolder).
    public static string Scan(string idOrFolder)
    {
        string folder;
        ModManifest manifest;
        // A loaded mod's exact manifest ID wins over a folder of the same name. The argument is
        // tried as a path only when no loaded mod matches.
        LoadedMod loaded = ModLoader.Mods.Find(m => m.Manifest.ID == idOrFolder);
        if (loaded != null)
        {
            folder = loaded.FolderPath;
            manifest = loaded.Manifest;
        }
        else if (Directory.Exists(idOrFolder))
        {
            folder = idOrFolder;
            // An unloaded folder has no manifest yet, so it is parsed here. A null result means
            // the folder cannot be scanned, and err says why.
            manifest = ModLoader.ParseManifestForTools(folder, out string err);
            if (manifest == null) return "Cannot scan: " + err;
        }
        else return "No mod with ID '" + idOrFolder + "' and no such folder.";

        // A folder that is not loaded or a local mod is scanned as local.
        // Assemblies the manifest LISTS only: a DLL next to them is not theirs and is never loaded.
        ModScanResult scan = ModScanner.Scan(ModLoader.ListedAssemblyPaths(folder, manifest),
            ModLoader.PrerequisiteAssemblyNames(manifest), folder, loaded == null || loaded.Source == ModSource.Local);
        StringBuilder b = new StringBuilder();
        b.AppendLine(ModLoader.GetModLabel(manifest) + " (" + folder + ")");
        b.AppendLine("  author: \"" + manifest.Author + "\"");
        b.AppendLine("  assemblies: " + string.Join(", ", manifest.Assemblies));
        var unlisted = ModLoader.UnlistedAssemblyFiles(folder, manifest);
        // Shown for information only. These files were not passed to the scan above.
        if (unlisted.Count > 0) b.AppendLine("  unlisted DLLs (never loaded): " + string.Join(", ", unlisted));
        b.AppendLine("  methods scanned: " + scan.MethodsScanned);
        if (scan.Error != null) b.AppendLine("  ERROR: " + scan.Error);
        b.AppendLine("  declared: " + ModCapability.FormatIds(manifest.Capabilities));
        b.AppendLine("  detected: " + ModCapability.FormatIds(scan.Capabilities));
        var undeclared = ModCapability.Undeclared(scan.Capabilities, manifest.Capabilities);
        b.AppendLine(undeclared.Count == 0 ? "  manifest covers everything detected" : "  UNDECLARED (enable would be refused): " + string.Join(", ", undeclared));
        // Merges what the scanner found with the deprecated capabilities the manifest declares.
        // Distinct runs after Order, so a capability that is both found and declared is listed
        // once and the sorted order stays.
        var deprecated = ModCapability.Order(scan.DeprecatedCapabilities.Concat(manifest.Capabilities.Where(ModCapability.IsDeprecated))).Distinct().ToList();
        if (deprecated.Count > 0)
            b.AppendLine("  DEPRECATED: " + string.Join(", ", deprecated)
                + " refused by the game update of December 10, 2026."
                + " Replace computed reflection with typeof(...) or ModReflect, compiled expression trees with ModReflect.Method<T>, reach other mods through <Prerequisites>,"
                + " threads and timers with ModHelper.StartCoroutine / RunInBackground, drop DllImport and unsafe code, then remove the capabilities from the manifest."
                + " The findings below name each site.");
        if (scan.Pending.Count > 0)
        {
            b.AppendLine("  from December 10, 2026"
                + " (" + scan.Pending.Count + ", not counted until then):");
            foreach (ModScanFinding f in scan.Pending) b.AppendLine("    " + f);
        }
        // Looks only at declared capabilities, not detected ones.
        var verified = manifest.Capabilities.Where(c => ModTrustList.VerifiedOnlyCapabilities.Contains(c)).ToList();
        if (verified.Count > 0)
            b.AppendLine("  VERIFICATION: declares " + string.Join(", ", verified) + ". From "
                + "December 10, 2026"
                + " a Workshop mod with these loads only when the developers have verified it (trust list `verified`, by version hash or \"*\");"
                + " local folders are not affected. Ask for verification before publishing.");
        if (scan.HardFlags.Count > 0)
        {
            b.AppendLine("  HARD FLAGS (" + scan.HardFlags.Count + ", enable would be refused):");
            foreach (ModScanFinding f in scan.HardFlags) b.AppendLine("    " + f);
        }
        if (scan.Findings.Count > 0)
        {
            b.AppendLine("  findings (" + scan.Findings.Count + "):");
            foreach (ModScanFinding f in scan.Findings) b.AppendLine("    " + f);
        }

        // The fingerprint is taken from the folder itself, so an unloaded folder can also be
        // checked against the trust list.
        ModFingerprint fp = ModFingerprint.Compute(folder, manifest, false);
        b.AppendLine("  fingerprint: " + fp.Combined);
        foreach (var kv in fp.Files) b.AppendLine("    " + kv.Item1 + ": " + kv.Item2);

        // An unloaded folder has workshop id 0. The publisher stays 0 there too, and also when the
        // owner is not known yet.
        ulong wid = loaded != null ? loaded.WorkshopId : 0;
        ulong publisher = wid != 0 && ModWorkshop.TryGetOwner(wid, out ulong owner) ? owner : 0;
        ModListVerdict verdict = ModTrustList.Check(manifest.ID, manifest.Author, fp, wid, publisher, out string listReason);
        // The list's reason is shown only for a Blocked verdict.
        b.AppendLine("  trust list: " + verdict + (verdict == ModListVerdict.Blocked ? " (" + listReason + ")" : ""));
        return b.ToString();
    }

    // mod-reflect: what the mod host's game-reflection wrapper found.
    public static string Reflect()
    {
        return ModReflect.Describe();
    }

    // mod-stop <id>: stops a running mod. Dev mode only: a mod that assigned
    // game delegates by hand keeps running that part until the game is restarted.
    public static string Stop(string id)
    {
        // A missing PlayerStore counts as devMode off.
        if (PlayerStore.Instance == null || !PlayerStore.Instance.devMode) return "mod-stop needs devMode.";
        LoadedMod m = ModLoader.Mods.Find(mm => mm.Manifest.ID == id);
        if (m == null) return "No mod with ID '" + id + "'.";
        // A mod that is not enabled this session has nothing running to stop.
        if (!m.IsEnabled) return "'" + id + "' is not running this session.";
        ModLoader.StopRunningMod(m, true);
        return "'" + id + "' stopped. Anything of it that still runs is a game delegate it assigned by hand; the Mods menu keeps it active for the next start.";
    }

    // mod-trust [id]: the stored trust records and this session's mods, for comparing what was approved with what is loaded
    // and for finding the strings the trust list's blockedWorkshopItems / blockedPublishers take.
    public static string Trust(string id = null)
    {
        StringBuilder b = new StringBuilder();
        IEnumerable<ModTrustRecord> records = ModTrust.Records;
        // A null or empty id shows every record. Otherwise the id must match exactly.
        if (!string.IsNullOrEmpty(id)) records = records.Where(r => r.id == id);
        // Counted while enumerating, because records is a lazy sequence with no Count.
        int shown = 0;
        foreach (ModTrustRecord r in records)
        {
            shown++;
            b.AppendLine(r.id + "  source=" + r.source + " workshop=" + r.workshopId + " dev=" + (r.developerMode ? "on" : "off"));
            b.AppendLine("  approved " + r.approvedAt + "  updated " + r.updatedAt + "  game " + r.gameVersion);
            b.AppendLine("  declared: " + ModCapability.FormatIds(r.declared) + "   detected: " + ModCapability.FormatIds(r.detected));
            b.AppendLine("  hash: " + r.combinedHash);
            foreach (string f in r.files) b.AppendLine("    " + f);
        }
        if (shown == 0) b.AppendLine(string.IsNullOrEmpty(id) ? "No trust records." : "No trust record for '" + id + "'.");

        b.AppendLine("Mods this session (workshop item id, publisher Steam id and manifest author are what the trust list's blockedWorkshopItems / blockedPublishers / blockedAuthors take):");
        foreach (LoadedMod m in ModLoader.Mods)
        {
            // A workshop mod whose owner lookup has not succeeded shows "unknown yet". A mod with
            // no workshop id shows "-".
            string pub = m.WorkshopId != 0 && ModWorkshop.TryGetOwner(m.WorkshopId, out ulong owner) ? owner.ToString()
                : m.WorkshopId != 0 ? "unknown yet" : "-";
            b.AppendLine("  " + m.Manifest.ID + ": " + m.TrustState + (m.ListVerdict != ModListVerdict.None ? ", " + m.ListVerdict : "")
                + (m.TrustNote != null ? " (" + m.TrustNote + ")" : "") + "  workshop=" + m.WorkshopId + " publisher=" + pub + " author=\"" + m.Manifest.Author + "\"");
        }
        return b.ToString();
    }

    public static string SteamGuard()
    {
        StringBuilder b = new StringBuilder();
        b.AppendLine(ModSteamGuard.GuardedCount + " Steam method(s) guarded, " + ModSteamGuard.BlockedCount + " call(s) blocked this session.");
        foreach (ModTrust.StoppedEntry e in ModTrust.Stopped) b.AppendLine("  stopped " + e.id + " at " + e.at + ": " + e.reason + "  hash=" + e.hash);
        return b.ToString();
    }

    public static string TrustList()
    {
        return ModTrustList.Describe();
    }

    // mod-trustlist-load <path>: loads an unsigned list file for this session only, for testing.
    public static string TrustListLoad(string path)
    {
        if (!File.Exists(path)) return "No such file: " + path;
        if (!ModTrustList.LoadUnsigned(path, out string why)) return "Not loaded: " + why;
        return "Loaded (unsigned, this session only). " + ModTrustList.Describe();
    }

    public static string TrustListFetch()
    {
        if (!ModTrustList.IsConfigured) return "Remote list disabled (no public key configured).";
        if (ModLoader.Instance == null) return "ModLoader is not running.";
        // The fetch runs as a coroutine on the loader's MonoBehaviour, so this returns before the
        // list arrives.
        ModLoader.Instance.StartCoroutine(ModTrustList.Fetch());
        return "Fetching... (mod-trust-list shows the result)";
    }

    // mod-warning-preview: puts up the mod sources disclaimer on the main menu canvas, so the prompt a player sees
    // can be checked without removing the stored agreement. Confirming is a preview and records nothing.
    public static string PreviewWarning()
    {
        Transform canvasRoot = PreviewCanvasRoot();
        if (canvasRoot == null) return "No main menu canvas to show it on: run this from the main menu.";
        return ModWarningUI.ShowPreview(canvasRoot) ? "Disclaimer shown (preview: confirming records nothing)." : "Not shown: no CustomUIManager in this scene.";
    }

    // The root canvas of the mods panel, otherwise of the main menu's confirm panel; null when neither is there.
    private static Transform PreviewCanvasRoot()
    {
        Canvas canvas = null;
        // The mods panel is tried first, then the main menu confirm panel. Passing true finds the
        // canvas even while the panel is inactive.
        if (ModUIManager.Instance != null && ModUIManager.Instance.panel != null)
            canvas = ModUIManager.Instance.panel.GetComponentInParent<Canvas>(true);
        var prompt = MainMenuUIController.Instance != null ? MainMenuUIController.Instance.confirmPanelUIManager : null;
        if (canvas == null && prompt != null && prompt.panel != null) canvas = prompt.panel.GetComponentInParent<Canvas>(true);
        // rootCanvas climbs from a nested canvas to the top one, so the popup goes onto the top
        // canvas.
        return canvas != null ? canvas.rootCanvas.transform : null;
    }

    // mod-refusal-preview [mod-id]: puts the popup on what the refusal prompt looks like, with the same text the activation
    // path composes (the scanner's own reasons). With a mod id it builds that mod's real refusal, or reports that the mod
    // would not be refused; without one it shows a fixed sample refusal.
    public static string PreviewRefusal(string modId = "")
    {
        Transform canvasRoot = PreviewCanvasRoot();
        if (canvasRoot == null) return "No main menu canvas to show it on: run this from the main menu.";
        if (string.IsNullOrEmpty(modId))
        {
            // The sample goes through the same localized format as a real refusal: {0} is the mod
            // label and {1} the reason lines.
            string reasons = LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_refused_flags", "{0} was refused by the mod scanner:\n{1}", "Sample Mod", "[process-start] SampleMod.Init: System.Diagnostics.Process.Start");
            string log = "Probably Stolen: mod activation refused (preview sample)\nMod: Sample Mod (sample_mod), version 1.0\n\nReason:\n" + reasons;
            return ModRefusalUI.Show(canvasRoot, "Sample Mod", reasons, log) ? "Refusal shown (sample)." : "Not shown: no CustomUIManager in this scene.";
        }
        LoadedMod m = ModLoader.Mods.Find(x => x.Manifest.ID == modId);
        if (m == null) return "No mod with the id '" + modId + "'.";
        ModEnableCheck check = ModLoader.CheckEnable(m);
        // A null Refusal means activation would go ahead, with or without the capability prompt.
        if (check.Refusal == null) return "'" + modId + "' would not be refused: it would " + (check.NeedsPrompt ? "ask for its capabilities" : "be enabled directly") + ".";
        return ModRefusalUI.Show(canvasRoot, ModLoader.GetModLabel(m.Manifest), check.Refusal, ModRefusalUI.BuildLog(check))
            ? "Refusal shown for '" + modId + "' (nothing approved)." : "Not shown: no CustomUIManager in this scene.";
    }

    // mod-prompt-preview [capabilities] [uploaded-days-ago] [ratings]: puts up the enable-time confirmation with a fixed sample
    // name, so the wording can be checked without reinstalling a mod: the space/comma-separated
    // capability list (empty: all of them), how many days ago an upload stamp is shown (-1: none) and a positive up-vote count.
    public static string PreviewPrompt(string capabilities = "", float uploadedDaysAgo = -1f, int ratings = 0)
    {
        Transform canvasRoot = PreviewCanvasRoot();
        if (canvasRoot == null) return "No main menu canvas to show it on: run this from the main menu.";
        // Blank input previews every known capability. Otherwise names are split on spaces and
        // commas, and doubled separators leave no empty entries, e.g. "a,, b" gives a and b.
        List<string> caps = string.IsNullOrWhiteSpace(capabilities)
            ? ModCapability.All.ToList()
            : capabilities.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        // Any unknown name stops the preview before anything is shown.
        var unknown = caps.Where(c => !ModCapability.All.Contains(c)).ToList();
        if (unknown.Count > 0) return "Unknown capability: " + string.Join(", ", unknown) + ". Known: " + string.Join(", ", ModCapability.All);

        // A negative day count means no upload stamp at all. Ratings are clamped to 0 before the
        // uint cast, since (uint)-3 would wrap to 4294967293.
        ModWorkshop.ItemStats? stats = uploadedDaysAgo >= 0f
            ? new ModWorkshop.ItemStats { createdUtc = DateTime.UtcNow.AddDays(-uploadedDaysAgo), votesUp = (uint)Mathf.Max(0, ratings) } : null;
        return ModEnablePromptUI.Show(canvasRoot, "Sample Mod", caps, 0UL, null, stats)
            ? "Confirmation shown (preview: Activate approves nothing)." : "Not shown: no CustomUIManager in this scene.";
    }
}
