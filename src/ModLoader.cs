using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using HarmonyLib;
using QFSW.QC;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A single MonoBehaviour drives loading, but almost all state is static, so helpers such as
/// CallingModId and CheckEnable work without a reference to the instance.
/// </summary>
public class ModLoader : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; Start, Update and OnDestroy compare against it, so a duplicate
    /// loader object does nothing before it is destroyed.
    /// </summary>
    public static ModLoader Instance { get; private set; }
    // Handed out as a copy, so a caller cannot reorder or empty the registry
    // in place.
    private static readonly List<LoadedMod> mods = new List<LoadedMod>();
    /// <summary>
    /// Only the list is new: its LoadedMod entries are the same objects the loader holds, so
    /// changes to their fields are visible to the loader.
    /// </summary>
    public static List<LoadedMod> Mods => new List<LoadedMod>(mods);
    /// <summary>
    /// A "Mods" folder beside the game's data folder, resolved from the parent of
    /// Application.dataPath.
    /// </summary>
    public static string ModsPath => Path.Combine(Application.dataPath, "..", "Mods");
    /// <summary>
    /// Membership of enabled IDs, rebuilt from the persisted "modOrder" list at startup;
    /// LoadDiscoveredMods loads and trust-checks only mods whose ID is in this set.
    /// </summary>
    public static HashSet<string> EnabledMods { get; private set; } = new HashSet<string>();
    /// <summary>
    /// The persisted order of enabled IDs, kept in step with EnabledMods: IDs are appended only
    /// when the set accepts them, and removed together with them.
    /// </summary>
    private static List<string> _modOrder = new List<string>();
    // Enabled changes only take effect after a game restart, this is trackable
    public static bool RestartRequired { get; private set; }
    /// <summary>
    /// Lets other code flag that the current session no longer matches the saved mod setup, without
    /// changing any enable state.
    /// </summary>
    public static void MarkRestartRequired() => RestartRequired = true;

    /*<summary>
    The mod loader's own trust layer: a mod gets in with ONE approval per
    version (hash, assemblies, capabilities, scan), and when anything changes
    it stays out until someone approves it again.
    The approval record is signed, and the game's Steam calls are guarded
    (see ModSteamGuard).
    The remote trust list is an overlay on top of it: it adds developer
    blocks and the pause switch.
    </summary>*/

    // Assemblies of the running game and its frameworks; a mod DLL must not
    // carry one of these names.
    private static HashSet<string> gameAssemblyNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>True if a mod DLL must not ship an assembly with this name.</summary>
    public static bool IsGameAssemblyName(string assemblyName)
        => gameAssemblyNames.Contains(assemblyName);

    // The loader's own assembly, which never speaks for a mod.
    private static readonly System.Reflection.Assembly loaderAssembly = typeof(ModLoader).Assembly;

    /// <summary>
    /// Awake blocks on a trust list fetch only when the cached list is older than this many hours;
    /// a cache with no age counts as older than any limit, so it always qualifies.
    /// </summary>
    public const double START_FETCH_IF_OLDER_THAN_HOURS = 6;
    /// <summary>
    /// Upper bound, in milliseconds, passed to the blocking trust list fetch in Awake: at most 3
    /// seconds of startup are spent waiting on the network.
    /// </summary>
    public const int START_FETCH_TIMEOUT_MS = 3000;

    /// <summary>
    /// 512 KiB, that is 524,288 bytes; once the audit file is larger than this, LogAudit rewrites
    /// it with only its second half of lines before appending.
    /// </summary>
    private const long AUDIT_MAX_BYTES = 512L * 1024;

    // Scanner version an approval must have been scanned with to load unscanned.
    private const int SCANNER_VERSION = 4;

    // Local mod folders refused at startup.
    private static int _rejectedLocalFolders;

    // Next real-time moment the Steam guard is verified again.
    private float nextGuardCheck;

    /// <summary>
    /// Harmony instance per mod ID, registered only when patching, Init and OnEnable all succeeded;
    /// its presence is what ReapplyListVerdicts treats as "running", and StopRunningMod unpatches
    /// through it.
    /// </summary>
    private static readonly Dictionary<string, Harmony> harmonies = new Dictionary<string, Harmony>();
    /// <summary>
    /// Fingerprint each loaded mod's DLLs were checked against, keyed by ID; later re-checks and
    /// stops prefer it over the LoadedMod's own Fingerprint, which a later enable check can
    /// replace.
    /// </summary>
    private static readonly Dictionary<string, ModFingerprint> fingerprints = new Dictionary<string, ModFingerprint>();

    // "IMod" with the terminating zero it has in a DLL's metadata strings.
    private static readonly byte[] IModNameBytes = new byte[] { 73, 77, 111, 100, 0 };

    /// <summary>The ID of the mod whose code is on the call stack, or null.</summary>
    public static string CallingModId()
    {
        // One snapshot of every registered mod's folder serves the whole walk; each frame is
        // matched against it.
        var roots = ModFolders();
        // Skips this method's own frame.
        var trace = new StackTrace(1, false);
        // Frame 0 is the most recent call, so the first frame that belongs to a mod is the nearest
        // mod on the stack, even if other mods' code sits further out.
        for (int i = 0; i < trace.FrameCount; i++)
        {
            var frame = trace.GetFrame(i);
            var method = frame?.GetMethod();
            if (method == null) continue;   // native / IL-copied frames
            var type = method.DeclaringType;
            // A method of a global module function has no declaring type, so its module's assembly
            // is used instead.
            var assembly = (type?.Assembly) ?? method.Module?.Assembly;

            // Dynamic code (every Harmony replacement) has no Location and
            // cannot be attributed to a mod folder, so the mod whose
            // transpiler rewrote it is tried in its place.
            if (assembly == null || assembly.IsDynamic || type == null)
            {
                // A dynamic frame is attributed only through a transpiler; when none belongs to a
                // mod, the walk carries on to the outer frames.
                var owner = TranspilingModOf(frame, method, roots);
                if (owner != null) return owner;
                continue;
            }
            // Our own code never speaks for a mod.
            if (assembly == loaderAssembly) continue;

            // Returns the owning mod's ID, found either by the loaded assembly itself or by the
            // assembly file sitting inside a mod folder.
            var location = ModIdOfAssembly(assembly, roots);
            if (location != null) return location;
        }
        // No frame belonged to a mod: the caller is the player, the game or the loader itself.
        return null;
    }

    /// <summary>
    /// The mod that owns <paramref name="assembly"/>, roots taken now, or null
    /// when none does (or it is the loader's own). For callers outside a
    /// direct frame walk, e.g. code run from a delegate.
    /// </summary>
    public static string ModIdOfAssembly(Assembly assembly)
    {
        // Also excludes the loader's own assembly here, because the folder-list overload below
        // does not check for it.
        if (assembly == null || assembly == loaderAssembly) return null;
        // Takes a fresh folder snapshot on each call, so a mod registered since the last call is
        // seen.
        return ModIdOfAssembly(assembly, ModFolders());
    }

    /// <summary>
    /// Maps a Harmony replacement frame back to the original method and returns the first mod that
    /// owns one of its transpilers; only transpilers are examined, and every Harmony failure just
    /// means no owner.
    /// </summary>
    static string TranspilingModOf(StackFrame frame, MethodBase replacement,
        List<(LoadedMod loaded, string folder)> folders)
    {
        MethodBase original = null;
        // Harmony may throw for frames it does not know; that is treated the same as finding no
        // original.
        try { original = Harmony.GetOriginalMethodFromStackframe(frame); } catch { }
        // Falls back to asking by the replacement method itself when the frame lookup gave
        // nothing.
        if (original == null && replacement is MethodInfo info)
        {
            try { original = Harmony.GetOriginalMethod(info); } catch { }
        }
        if (original == null) return null;

        Patches patches;
        // A failing patch-info lookup means no attribution rather than an exception out of the
        // stack walk.
        try { patches = Harmony.GetPatchInfo(original); } catch { return null; }
        if (patches == null) return null;

        // A transpiler rewrites the code that reaches Steam in place.
        foreach (var patch in patches.Transpilers)
        {
            var assembly = patch.PatchMethod?.DeclaringType?.Assembly;
            if (assembly == null) continue;
            var owner = ModIdOfAssembly(assembly, folders);
            if (owner != null) return owner;
        }
        return null;
    }

    // The mod folders are snapshotted once per walk instead of resolving every
    // mod folder for each of the stack's frames.
    static List<(LoadedMod loaded, string folder)> ModFolders()
    {
        // Capacity is set to the registry size, since each mod adds exactly one entry, with or
        // without a folder.
        var roots = new List<(LoadedMod, string)>(mods.Count);
        foreach (var mod in mods)
        {
            string folder = null;
            try
            {
                // The trailing separator stops a prefix match across sibling folders: "Mods/Foo/"
                // does not match "Mods/FooBar/x.dll", while "Mods/Foo" would.
                if (!string.IsNullOrEmpty(mod.FolderPath))
                    folder = Path.GetFullPath(mod.FolderPath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            }
            catch { }
            roots.Add((mod, folder));
        }
        return roots;
    }

    static string ModIdOfAssembly(Assembly assembly, List<(LoadedMod loaded, string folder)> folders)
    {
        string location = null;
        try
        {
            if (!assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
                location = Path.GetFullPath(assembly.Location);
        }
        catch { }

        foreach (var (loaded, folder) in folders)
        {
            // An identity match first, which works even when the assembly has no file location to
            // compare.
            if (loaded.Assembly == assembly) return loaded.Manifest.ID;
            // A folder matches its own prefix; an assembly sitting elsewhere
            // (the loader's own folder) matches no mod.
            if (location != null && folder != null
                && location.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                return loaded.Manifest.ID;
        }
        return null;
    }

    /*<summary>
    Validates the ID format of a mod's manifest ID.

    A mod controls every byte of its ID, which ends up in log lines and in
    its Harmony id, so only letters, digits, '_', '-' and '.' are allowed,
    it may not start with '.', and it is at most 64 characters long.
    </summary>*/
    public static bool IsValidModId(string id)
    {
        // Empty, longer than 64 characters, or starting with '.' fails at once; for example
        // ".hidden" is refused here, while "my.mod-2" passes on to the character check.
        if (string.IsNullOrEmpty(id) || id.Length > 64 || id[0] == '.') return false;
        foreach (char c in id)
        {
            // Plain ASCII ranges only, so accented or other non-ASCII letters are refused; "a b"
            // fails at the space.
            bool allowed = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')
                || c == '_' || c == '-' || c == '.';
            if (!allowed) return false;
        }
        return id != "." && id != "..";
    }

    // Every assembly name of the game and its frameworks: the ones loaded now
    // and the DLLs in the folders they come from.
    static HashSet<string> CollectGameAssemblyNames()
    {
        // Case-insensitive so names collected from file names match assembly names whatever their
        // casing.
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        // Errors are logged and swallowed here, so one unreadable folder does not stop the rest of
        // the collection.
        void AddFolder(string folder, bool recursive)
        {
            try
            {
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return;
                var option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                // The assembly name is taken from the file name, not from the DLL's metadata.
                foreach (var file in Directory.GetFiles(folder, "*.dll", option))
                    names.Add(Path.GetFileNameWithoutExtension(file));
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[ModLoader] Could not list assemblies in {folder}: {e.Message}");
            }
        }

        // Names of everything already loaded, which includes the loader's own assembly and any
        // assembly loaded before this runs; dynamic assemblies are skipped.
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (!assembly.IsDynamic) names.Add(assembly.GetName().Name);
        }

        // In the editor, assemblies come from the engine and runtime folders, compiled scripts,
        // the package cache and plugins; in a build, they come from the Managed folder.
        if (Application.isEditor)
        {
            // The folders holding the engine and runtime core assemblies, searched with
            // subfolders.
            AddFolder(Path.GetDirectoryName(typeof(UnityEngine.Object).Assembly.Location), true);
            AddFolder(Path.GetDirectoryName(typeof(object).Assembly.Location), true);
            // Only the top level of ScriptAssemblies is listed.
            AddFolder(Path.Combine(Application.dataPath, "..", "Library", "ScriptAssemblies"), false);
            AddFolder(Path.Combine(Application.dataPath, "..", "Library", "PackageCache"), true);
            AddFolder(Path.Combine(Application.dataPath, "Plugins"), true);
        }
        else
        {
            // A built player keeps its managed DLLs here, so every one of them counts as the
            // game's.
            AddFolder(Path.Combine(Application.dataPath, "Managed"), true);
        }
        return names;
    }

    /// <summary>
    /// A missing manifest is only a warning, since the folder may not be a mod at all; any other
    /// problem is logged as an error.
    /// </summary>
    static ModManifest ParseManifest(string folderPath)
    {
        var parsed = ParseManifestCore(folderPath, out var problem, out var missing);
        if (parsed == null)
        {
            if (missing) Debug.LogWarning($"[ModLoader] {problem}, skipping folder.");
            else Debug.LogError($"[ModLoader] {problem}, skipping.");
        }
        return parsed;
    }

    /// <summary>
    /// The same parse without logging, for callers that show the problem themselves; whether the
    /// file was missing is dropped.
    /// </summary>
    public static ModManifest ParseManifestForTools(string folderPath, out string problem)
    {
        return ParseManifestCore(folderPath, out problem, out _);
    }

    /// <summary>
    /// Returns null with problem set on every failure; missing is true only when manifest.xml does
    /// not exist.
    /// </summary>
    private static ModManifest ParseManifestCore(string folderPath, out string problem, out bool missing)
    {
        problem = null;
        missing = false;
        string manifestPath = Path.Combine(folderPath, "manifest.xml");
        if (!File.Exists(manifestPath))
        {
            missing = true;
            problem = $"No manifest.xml found in {folderPath}";
            return null;
        }

        try
        {
            // DTDs are ignored and no resolver is set, so parsing the manifest never fetches
            // external entities or other files.
            var settings = new System.Xml.XmlReaderSettings
            {
                DtdProcessing = System.Xml.DtdProcessing.Ignore,
                XmlResolver = null
            };
            XElement root;
            using (var reader = System.Xml.XmlReader.Create(manifestPath, settings))
                root = XDocument.Load(reader).Root;
            // Absent text elements become empty strings, so labels and log lines built from them
            // need no null checks.
            var manifest = new ModManifest
            {
                ID = root.Element("ID")?.Value?.Trim() ?? "",
                Name = root.Element("Name")?.Value?.Trim() ?? "",
                Author = root.Element("Author")?.Value?.Trim() ?? "",
                ModVersion = root.Element("ModVersion")?.Value?.Trim() ?? "",
                Description = root.Element("Description")?.Value?.Trim() ?? ""
            };

            var gameVersionsElement = root.Element("GameVersions");
            if (gameVersionsElement != null)
            {
                // Set only when the element exists; otherwise the manifest keeps whatever
                // GameVersions it starts with. Blank entries are dropped.
                manifest.GameVersions = gameVersionsElement.Elements("Version")
                    .Select(e => e.Value.Trim())
                    .Where(v => !string.IsNullOrEmpty(v))
                    .ToList();
            }

            var prerequisitesElement = root.Element("Prerequisites");
            if (prerequisitesElement != null)
            {
                // Prerequisites are other mods' IDs; blank entries are dropped, and the IDs
                // themselves are not validated here.
                manifest.Prerequisites = prerequisitesElement.Elements("Mod")
                    .Select(e => e.Value.Trim())
                    .Where(v => !string.IsNullOrEmpty(v))
                    .ToList();
            }

            // The ID is checked only after the other text fields are read, so an empty ID and an
            // invalid ID get different messages.
            if (string.IsNullOrEmpty(manifest.ID))
            {
                problem = $"manifest.xml in {folderPath} is missing a required <ID> element";
                return null;
            }
            if (!IsValidModId(manifest.ID))
            {
                problem = $"manifest.xml in {folderPath} has an invalid <ID> '{manifest.ID}' (letters, digits, '_', '-' and '.', not starting with '.', at most 64 characters)";
                return null;
            }

            // No default: a manifest that names no assemblies loads nothing.
            var assembliesElement = root.Element("Assemblies");
            if (assembliesElement == null)
            {
                problem = $"manifest.xml of '{manifest.ID}' has no <Assemblies> element (list every DLL to load: <Assemblies><Assembly>MyMod.dll</Assembly></Assemblies>)";
                return null;
            }
            // Backslashes become forward slashes, so "Sub\A.dll" and "Sub/A.dll" compare alike and
            // the later checks see one form.
            manifest.Assemblies = assembliesElement.Elements("Assembly")
                .Select(e => e.Value.Trim().Replace('\\', '/'))
                .Where(v => !string.IsNullOrEmpty(v))
                .ToList();

            // Two entries are the same file when their paths normalize the
            // same ('Assembly.dll' and 'Assembly/./Assembly.dll').
            var seenPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Deduplication by resolved full path; when resolution throws, the raw entry is used
            // as the key and the path checks below still apply to it.
            manifest.Assemblies = manifest.Assemblies.Where(a =>
            {
                string full;
                try { full = Path.GetFullPath(Path.Combine(folderPath, a)); }
                catch { full = a; }
                return seenPaths.Add(full);
            }).ToList();

            // Checked after deduplication, though deduplication can only drop repeats, so a list
            // of only blanks is what ends up empty.
            if (manifest.Assemblies.Count == 0)
            {
                problem = $"manifest.xml of '{manifest.ID}' lists no <Assembly> under <Assemblies>";
                return null;
            }
            foreach (var a in manifest.Assemblies)
            {
                // Any ".." anywhere refuses the entry (also a name like "a..b.dll"), as do rooted
                // paths and files not ending in .dll; "../Other/x.dll" is refused here.
                if (a.Contains("..") || Path.IsPathRooted(a) || !a.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                {
                    problem = $"manifest.xml of '{manifest.ID}' lists an invalid assembly path '{a}' (relative .dll paths inside the mod folder only)";
                    return null;
                }
            }

            // No default either: a mod must say what it uses, even when that
            // is nothing, so a mod that ships without the element is refused
            // rather than quietly trusted with every capability.
            var capabilitiesElement = root.Element("Capabilities");
            if (capabilitiesElement == null)
            {
                problem = $"manifest.xml of '{manifest.ID}' has no <Capabilities> element (write <Capabilities/> when the mod needs none)";
                return null;
            }
            // Lowercased before Distinct, so "Network" and "network" count as one capability.
            manifest.Capabilities = capabilitiesElement.Elements("Capability")
                .Select(e => e.Value.Trim().ToLowerInvariant())
                .Where(v => !string.IsNullOrEmpty(v))
                .Distinct()
                .ToList();
            // A single unknown capability refuses the whole manifest.
            foreach (var c in manifest.Capabilities)
            {
                if (!ModCapability.IsKnown(c))
                {
                    problem = $"manifest.xml of '{manifest.ID}' declares an unknown capability '{c}' (known: {string.Join(", ", ModCapability.All)})";
                    return null;
                }
            }

            return manifest;
        }
        catch (Exception e)
        {
            // Any exception, malformed XML or file errors alike, becomes the problem text; missing
            // stays false, so ParseManifest logs it as an error.
            problem = $"Failed to parse manifest.xml in {folderPath}: {e.Message}";
            return null;
        }
    }

    /// <summary>
    /// Unwraps to the innermost exception and, for a type load failure, to its first non-null
    /// loader exception, which carries the real cause.
    /// </summary>
    static string DescribeException(Exception e)
    {
        var root = e.GetBaseException();
        if (root is System.Reflection.ReflectionTypeLoadException loadFailure)
        {
            // The message of a failed type load is just the type's name.
            if (loadFailure.LoaderExceptions?.FirstOrDefault(x => x != null) is Exception detail)
                root = detail;
        }
        // Produces "TypeName: message", for example "FileNotFoundException: Could not load file
        // ...".
        return $"{root.GetType().Name}: {root.Message}";
    }

    // Records the first failure and logs where THIS one happened, so neither
    // is lost under the other.
    static void ReportLoadError(LoadedMod mod, Exception e, string context)
    {
        // Only the first error is kept on the mod for display; every error is still logged below.
        if (mod.LoadError == null)
            mod.LoadError = DescribeException(e);
        // The full exception, with its stack trace, goes to the log after the short description.
        Debug.LogError($"[{GetModLabel(mod.Manifest)}] Error: {DescribeException(e)} ({context})\n{e}");
    }

    // Display name for log lines: the mod's Name, or its ID when it has none.
    public static string GetModLabel(ModManifest manifest)
    {
        // Falls back to the ID when Name is empty, which ParseManifestCore produces when the
        // element is missing.
        return string.IsNullOrEmpty(manifest.Name) ? manifest.ID : manifest.Name;
    }

    /// <summary>
    /// When the key is absent, EnabledMods stays empty and no mod goes through the trust check or
    /// loads.
    /// </summary>
    void LoadModOrder()
    {
        if (ES3.KeyExists("modOrder"))
        {
            // The persisted list replaces the in-memory order wholesale.
            _modOrder = ES3.Load<List<string>>("modOrder");
            // Duplicate IDs in the saved list collapse in the set but remain in _modOrder.
            EnabledMods = new HashSet<string>(_modOrder);
            UnityEngine.Debug.Log($"[ModLoader] {EnabledMods.Count} mod(s) enabled");
        }
    }
    // Mod code must never reach the trust controls below. They check who is
    // running before doing anything, so a mod that finds one refuses instead
    // of succeeding. The scope is a refcount on the loader's own thread, so
    // it nests.
    [System.ThreadStatic] static int privilegedDepth;

    /// <summary>
    /// Meant for a using block: the depth rises now and falls when the returned scope is disposed;
    /// because the field is thread-static, only the current thread gains the exemption.
    /// </summary>
    internal static System.IDisposable Privileged()
    {
        privilegedDepth++;
        // A new scope object per call, so nested scopes each undo exactly one level.
        return new PrivilegedScope();
    }

    private sealed class PrivilegedScope : System.IDisposable
    {
        /// <summary>
        /// Never lets the depth drop below zero, even if a scope is disposed twice.
        /// </summary>
        public void Dispose() { if (privilegedDepth > 0) privilegedDepth--; }
    }

    /// <summary>
    /// Returns quietly for the loader's own privileged work and for callers with no mod on the
    /// stack; otherwise it logs and throws.
    /// </summary>
    internal static void RequireNoMod(string action)
    {
        // A privileged scope skips the stack walk entirely.
        if (privilegedDepth > 0) return; // the loader's own work
        // The full stack walk happens on every unprivileged call.
        string modId = CallingModId();
        if (modId == null) return;       // the player or the game calling directly
        Debug.LogError($"[ModLoader] '{modId}' tried to {action}; refused (the trust layer is the player's and the game's).");
        // Public entry points guarded this way surface UnauthorizedAccessException to a mod
        // caller, after the refusal is logged.
        throw new UnauthorizedAccessException($"Mod '{modId}' may not {action}");
    }

    // Enables or disables a mod and persists the choice. (Changes to mods
    // will only be in effect after a restart)
    [ModRestricted("loader-target", "enables or disables mods, which only the player does")]
    public static void SetModEnabled(string id, bool enabled)
    {
        // The caller check runs before any state changes, so a refused call leaves the enable set,
        // the order and the approvals untouched.
        RequireNoMod("enable or disable a mod");
        if (enabled)
        {
            // Add returns false for an ID that is already enabled, so the order never gains a
            // duplicate.
            if (EnabledMods.Add(id)) _modOrder.Add(id);
        }
        else
        {
            EnabledMods.Remove(id);
            _modOrder.Remove(id);
            // Off means the next copy of this ID starts from scratch: no
            // approval to match.
            ModTrust.Revoke(id);
        }
        // Saved after every change, enable or disable, together with the restart flag.
        ES3.Save("modOrder", _modOrder);
        RestartRequired = true;
        UnityEngine.Debug.Log($"[ModLoader] '{id}' enabled={enabled} (restart required)");
    }

    // Turning a mod off because it broke must not rewrite what the player set.
    private static void DisableSilently(string id)
    {
        // Does nothing and saves nothing when the ID was not enabled; unlike SetModEnabled it
        // neither revokes the approval nor sets RestartRequired.
        if (!EnabledMods.Remove(id)) return;
        _modOrder.Remove(id);
        ES3.Save("modOrder", _modOrder);
    }

    // Reorders mods and persists the new order. (Changes to mods will only be
    // in effect after a restart)
    [ModRestricted("loader-target", "reorders mods, which only the player does")]
    public static void ReorderMods(List<string> orderedIDs)
    {
        RequireNoMod("reorder mods");
        // Requested IDs that are not enabled are dropped, and enabled IDs the request omits are
        // appended in their old order; for example, order [A,B,C] with request [C,X,A] becomes
        // [C,A,B].
        var newOrder = orderedIDs.Where(id => EnabledMods.Contains(id)).ToList();
        foreach (var id in _modOrder)
            if (!newOrder.Contains(id)) newOrder.Add(id);
        _modOrder = newOrder;

        // Registered mods not in the order get int.MaxValue and sort after all ordered ones.
        mods.Sort((a, b) =>
        {
            int ai = _modOrder.IndexOf(a.Manifest.ID);
            int bi = _modOrder.IndexOf(b.Manifest.ID);
            if (ai < 0) ai = int.MaxValue;
            if (bi < 0) bi = int.MaxValue;
            return ai.CompareTo(bi);
        });

        ES3.Save("modOrder", _modOrder);
        RestartRequired = true;
        UnityEngine.Debug.Log("[ModLoader] Mod order saved.");
    }

    public static bool IsModEnabled(string id)
    {
        return EnabledMods.Contains(id);
    }

    void Awake()
    {
        // A second loader destroys its whole GameObject and stops before touching any static
        // state.
        if (Instance != null) { Destroy(gameObject); return; }
        Instance = this;
        // Kept across scene loads, so Update keeps draining queues and checking the guard for the
        // whole session.
        DontDestroyOnLoad(gameObject);

        // Frameworks a mod brings that shadow the game's own must not load it.
        gameAssemblyNames = CollectGameAssemblyNames();
        // Removing before adding keeps exactly one subscription even if a later loader instance
        // runs Awake again.
        AppDomain.CurrentDomain.AssemblyResolve -= ResolveModDependency;
        AppDomain.CurrentDomain.AssemblyResolve += ResolveModDependency;

        // Approvals are loaded before any trust check reads them.
        ModTrust.EnsureLoaded();
        ModTrustList.LoadCache();
        // The same remove-then-add pattern keeps a single subscription to each change event.
        ModTrustList.OnChanged -= ReapplyListVerdicts;
        ModTrustList.OnChanged += ReapplyListVerdicts;
        // A Workshop item's owner arrives with its details request, which for
        // a mod Steam has already downloaded is sent but not yet answered at
        // this point.
        ModWorkshop.OnDetailsUpdated -= ReapplyListVerdicts;
        ModWorkshop.OnDetailsUpdated += ReapplyListVerdicts;
        // The saved order must be read before the fetch check below, because that check uses the
        // number of enabled mods.
        LoadModOrder();

        // The refresh has to run before the mods are evaluated, and it waits
        // on the network. Only when there is something to load, so a first
        // launch with no mods never waits on a network that may be gone.
        if (EnabledMods.Count > 0 && ModTrustList.IsConfigured
            && (ModTrustList.CacheAgeHours ?? double.MaxValue) > START_FETCH_IF_OLDER_THAN_HOURS)
        {
            // Timed only for the log line.
            var waited = Stopwatch.StartNew();
            bool applied = ModTrustList.TryFetchBlocking(START_FETCH_TIMEOUT_MS);
            UnityEngine.Debug.Log($"[ModLoader] Trust list refreshed before loading mods: {(applied ? "new list applied" : "no newer list")} ({waited.ElapsedMilliseconds} ms)");
        }

        // Mods load in prerequisite order; ApplySavedOrder then re-sorts the registry into the
        // player's saved order.
        LoadDiscoveredMods();

        ApplySavedOrder();
        // Only warns about enabled mods whose prerequisites are not enabled; nothing is unloaded.
        ValidatePrerequisites();
        LoadModAssets();
        // The audit runs after asset loading has started, so it records every mod's final trust
        // state and load error.
        LogAudit();
        // A non-blocking refresh; if it changes the list, the OnChanged subscription above applies
        // the result to this session's mods.
        StartCoroutine(ModTrustList.Fetch());
    }

    void Start()
    {
        // A duplicate loader being destroyed skips this.
        if (Instance != this) return;

        // A local mod that was refused or failed at startup is otherwise easy
        // to miss, so the console is opened.
        bool anyModMissing = _rejectedLocalFolders > 0
            || mods.Any(m => m.LoadError != null && m.Source == ModSource.Local);
        // Only local mods count toward opening the console; a Workshop mod that failed does not
        // open it.
        if (anyModMissing && QuantumConsole.Instance != null)
            QuantumConsole.Instance.Activate();
    }

    void Update()
    {
        if (Instance != this) return; // see OnDestroy: destroyed is deaf
        // Queued guard work, Steam auth progress and main-thread work from helpers are processed
        // once per frame.
        ModSteamGuard.Drain();
        ModSteamAuth.Update();
        ModHelper.DrainMainThread();
        // Unscaled time keeps the check going while the game is paused with a time scale of zero.
        if (Time.unscaledTime >= nextGuardCheck) // real time, not time scale
        {
            // The next verification is scheduled 10 seconds of real time from now.
            nextGuardCheck = Time.unscaledTime + 10f;
            ModSteamGuard.Verify();
        }
    }

    void OnDestroy()
    {
        // A duplicate destroyed in Awake is not the instance, so only the real loader's
        // destruction is reported.
        if (Instance != this) return;
        // Names the mod on the stack, if any, as the one that destroyed the loader.
        string modId = CallingModId();
        Debug.LogError("[ModLoader] The mod loader object was destroyed"
            + (modId != null ? " by mod '" + modId + "'" : "")
            + "; blocks and tripwire hits can no longer stop mods this session.");
    }

    // Outcome of the startup trust check of one mod.
    private class TrustGate
    {
        /// <summary>
        /// Set to true only for the Match, DeveloperMode, Rescanned and Updated outcomes.
        /// </summary>
        public bool Load;
        public ModTrustState State;
        public string Note;
        public ModFingerprint Fingerprint;
        /// <summary>
        /// Filled only once the check gets past the list, stop, pause and verification steps;
        /// earlier returns leave it null.
        /// </summary>
        public ModTrustRecord Record;
        public ModListVerdict Verdict;
        /// <summary>
        /// Null unless the check reached a scan, that is, for a rescan, a changed version or
        /// developer mode.
        /// </summary>
        public ModScanResult Scan;
    }

    /// <summary>
    /// Runs the startup checks in a fixed order and returns at the first decisive one: list block,
    /// local stop, developer pause, Workshop verification, file comparison with the approval,
    /// unlisted DLLs, approved match, scan, developer mode, scan refusal, undeclared capabilities,
    /// capabilities beyond the approval, and finally acceptance of the updated version.
    /// </summary>
    static TrustGate EvaluateTrust(string folderPath, ModManifest manifest, ModSource source, ulong workshopId, List<string> unlisted)
    {
        var gate = new TrustGate();
        string id = manifest.ID;
        string label = GetModLabel(manifest);
        // The third argument is true only for local mods.
        gate.Fingerprint = ModFingerprint.Compute(folderPath, manifest, source == ModSource.Local);

        // A Workshop owner not yet known from Steam is passed as 0.
        gate.Verdict = ModTrustList.Check(id, manifest.Author, gate.Fingerprint, workshopId, WorkshopOwner(workshopId), out var listNote);
        // A block revokes the approval and drops the mod from the enabled set without marking a
        // restart, so it stays off on later starts.
        if (gate.Verdict == ModListVerdict.Blocked)
        {
            gate.State = ModTrustState.Blocked;
            gate.Note = listNote;
            ModTrust.Revoke(id);
            DisableSilently(id);
            return gate;
        }
        // A version stopped on this computer is identified by its combined hash, so a different
        // version of the same ID is not caught here.
        if (ModTrust.IsStopped(gate.Fingerprint.Combined, out var stopped))
        {
            gate.State = ModTrustState.Stopped;
            gate.Note = stopped.reason;
            ModTrust.Revoke(id);
            DisableSilently(id);
            return gate;
        }
        // A pause neither revokes nor disables: the mod stays enabled and is evaluated again on
        // the next start.
        if (ModTrustList.IsPaused(gate.Verdict))
        {
            gate.State = ModTrustState.Paused;
            gate.Note = ModTrustList.KillSwitchMessage;
            return gate;
        }
        if (ModTrustList.WORKSHOP_VERIFIED_ONLY_CAPABILITIES
            && ModTrustList.NeedsVerificationFor(source, manifest.Capabilities, gate.Verdict).Count > 0)
        {
            gate.State = ModTrustState.Changed;
            gate.Note = LocHelper.GetLocalizedUIOrDefault("ui_mods_note_needs_verification", "it uses files or the internet and is not yet verified by the developers");
            UnityEngine.Debug.Log($"[{label}] Not loaded: Workshop mod with {string.Join(", ", ModTrustList.NeedsVerificationFor(source, manifest.Capabilities, gate.Verdict))} and not verified");
            return gate;
        }

        // The record is read only once the list, stop, pause and verification checks have passed.
        gate.Record = ModTrust.Get(id);
        var files = ModTrust.CompareFiles(gate.Record, gate.Fingerprint, source, workshopId);
        // Unknown ends the check with Load false, so the mod waits for the player to approve it
        // through CheckEnable and ApproveAndEnable.
        if (files == ModTrustState.Unknown)
        {
            gate.State = ModTrustState.Unknown;
            return gate;
        }
        if (files == ModTrustState.Changed)
        {
            gate.State = ModTrustState.Changed;
            gate.Note = gate.Record.source != source.ToString()
                ? LocHelper.GetLocalizedUIOrDefault("ui_mods_note_source_changed", "it now comes from a different place than the approved copy")
                : LocHelper.GetLocalizedUIOrDefault("ui_mods_note_workshop_item", "it is a different Workshop item");
            UnityEngine.Debug.Log($"[{label}] Changed: record source {gate.Record.source}/{gate.Record.workshopId}, now {source}/{workshopId}");
            return gate;
        }
        // Unlisted DLLs hold back even a version whose files match the approval.
        if (unlisted.Count > 0)
        {
            gate.State = ModTrustState.Changed;
            gate.Note = LocHelper.GetLocalizedUIOrDefault("ui_mods_note_unlisted", "its folder contains DLLs the manifest does not list: {0}", string.Join(", ", unlisted));
            return gate;
        }

        // Approved files, but scanned by an older scanner: scan them again.
        bool rescan = files == ModTrustState.Match && gate.Record.scannerVersion != SCANNER_VERSION;
        // Approved files scanned with the current scanner load without another scan; only the
        // folder hash is stored.
        if (files == ModTrustState.Match && !rescan)
        {
            gate.State = ModTrustState.Match;
            gate.Load = true;
            ModTrust.StoreFolderHash(gate.Record, gate.Fingerprint);
            return gate;
        }

        // The scan gets the full paths of the listed DLLs, plus the assembly names of the mod and
        // of its registered prerequisites.
        gate.Scan = ModScanner.Scan(ListedAssemblyPaths(folderPath, manifest), ListedAssemblyNames(manifest), folderPath, source == ModSource.Local);
        // Developer mode applies to local mods only and loads the mod even when the scan refuses
        // it; in that case no capabilities are stored with the refresh.
        if (gate.Record.developerMode && source == ModSource.Local)
        {
            gate.State = ModTrustState.DeveloperMode;
            gate.Load = true;
            ModTrust.Refresh(gate.Record, gate.Fingerprint, gate.Scan.Refused ? null : gate.Scan.Capabilities);
            if (gate.Scan.Refused)
                Debug.LogWarning($"[{label}] Developer mode: loaded although the scan refused it ({gate.Scan.Error ?? gate.Scan.FormatFindings(4)})");
            return gate;
        }
        // Outside developer mode, a refused scan keeps the mod out, with a note that tells a
        // rescan apart from a new version.
        if (gate.Scan.Refused)
        {
            gate.State = ModTrustState.Changed;
            gate.Note = rescan
                ? LocHelper.GetLocalizedUIOrDefault("ui_mods_note_rescan_refused", "the game's updated mod scanner refuses it")
                : LocHelper.GetLocalizedUIOrDefault("ui_mods_note_scan_failed", "the new version was refused by the mod scanner");
            string rescanNote = rescan ? " (rescan under scanner " + SCANNER_VERSION + ")" : "";
            Debug.LogWarning($"[{label}] Changed: scan refused{rescanNote} ({gate.Scan.Error ?? gate.Scan.FormatFindings(6)})");
            return gate;
        }

        // Capabilities the scanner found in the code, as opposed to what the manifest declares.
        var detected = gate.Scan.Capabilities.ToList();
        // Found but not declared: the manifest understates what the code uses.
        var undeclared = ModCapability.Undeclared(detected, manifest.Capabilities);
        if (undeclared.Count > 0)
        {
            string names = string.Join(", ", undeclared.Select(ModCapability.DisplayName));
            gate.State = ModTrustState.Changed;
            gate.Note = rescan
                ? LocHelper.GetLocalizedUIOrDefault("ui_mods_note_rescan_undeclared", "the game's updated mod scanner found capabilities it does not declare: {0}", names)
                : LocHelper.GetLocalizedUIOrDefault("ui_mods_note_undeclared", "the new version uses capabilities it does not declare: {0}", names);
            Debug.LogWarning($"[{label}] Changed: undeclared {string.Join(", ", undeclared)}\n{gate.Scan.FormatFindings(10)}");
            return gate;
        }
        // Declared, but the version now uses more than the approval recorded.
        if (!ModTrust.CapabilitiesWithin(gate.Record, detected))
        {
            // The capabilities that are new compared with the approval, used for the note and the
            // log.
            var added = ModCapability.Undeclared(detected, gate.Record.detected);
            string names = string.Join(", ", added.Select(ModCapability.DisplayName));
            gate.State = ModTrustState.Changed;
            gate.Note = rescan
                ? LocHelper.GetLocalizedUIOrDefault("ui_mods_note_rescan_new_capabilities", "the game's updated mod scanner found capabilities you did not approve: {0}", names)
                : LocHelper.GetLocalizedUIOrDefault("ui_mods_note_new_capabilities", "the new version asks for new capabilities: {0}", names);
            UnityEngine.Debug.Log($"[{label}] Changed: new capabilities {string.Join(", ", added)}");
            return gate;
        }

        // Rescanned means the approved files passed the current scanner; Updated means a version
        // that differs from the approval passed every check. Both refresh the record, so the next
        // start is a plain match.
        gate.State = rescan ? ModTrustState.Rescanned : ModTrustState.Updated;
        gate.Load = true;
        ModTrust.Refresh(gate.Record, gate.Fingerprint, gate.Scan.Capabilities);
        return gate;
    }

    /// <summary>
    /// File names without extension of the mod's own listed DLLs, followed by those of its
    /// registered prerequisites.
    /// </summary>
    static List<string> ListedAssemblyNames(ModManifest manifest)
    {
        return manifest.Assemblies.Select(Path.GetFileNameWithoutExtension)
            .Concat(PrerequisiteAssemblyNames(manifest))
            .ToList();
    }

    /// <summary>
    /// Only prerequisites already registered contribute; because mods load in prerequisite order,
    /// those are normally registered by the time a dependent mod is checked. A mod listing itself
    /// is skipped by manifest identity.
    /// </summary>
    public static List<string> PrerequisiteAssemblyNames(ModManifest manifest)
    {
        var names = new List<string>();
        foreach (var prerequisite in manifest.Prerequisites)
        {
            var required = mods.Find(m => m.Manifest.ID == prerequisite);
            if (required != null && !ReferenceEquals(required.Manifest, manifest))
                names.AddRange(required.Manifest.Assemblies.Select(Path.GetFileNameWithoutExtension));
        }
        return names;
    }

    /// <summary>
    /// Lazily yields only prerequisites that have a loaded assembly, that is, ones actually
    /// running.
    /// </summary>
    static IEnumerable<LoadedMod> RunningPrerequisites(ModManifest manifest)
    {
        foreach (var prerequisite in manifest.Prerequisites)
        {
            var required = mods.Find(m => m.Manifest.ID == prerequisite);
            if (required != null && !ReferenceEquals(required.Manifest, manifest) && required.Assembly != null)
                yield return required;
        }
    }

    /// <summary>
    /// Never throws: any exception from the check becomes a refusal that the caller can show.
    /// </summary>
    public static ModEnableCheck CheckEnable(LoadedMod mod)
    {
        var check = new ModEnableCheck { Mod = mod };
        try
        {
            return CheckEnableCore(mod, check);
        }
        catch (Exception e)
        {
            Debug.LogError($"[{GetModLabel(mod.Manifest)}] Enable check failed: {e.Message}\n{e}");
            check.Refusal = LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_unreadable", "{0} could not be scanned: {1}", GetModLabel(mod.Manifest), e.Message);
            return check;
        }
    }

    /// <summary>
    /// Checks run in a fixed order and the first failure sets Refusal and returns; a check with no
    /// Refusal is ready for ApproveAndEnable, possibly after a capability prompt.
    /// </summary>
    static ModEnableCheck CheckEnableCore(LoadedMod mod, ModEnableCheck check)
    {
        string label = GetModLabel(mod.Manifest);
        check.Fingerprint = ModFingerprint.Compute(mod.FolderPath, mod.Manifest, mod.Source == ModSource.Local);

        // The trust list needs the item's owner; ask Steam when it is not known yet.
        if (mod.WorkshopId != 0 && !ModWorkshop.TryGetOwner(mod.WorkshopId, out _))
            ModWorkshop.RequestDetails(new[] { mod.WorkshopId });

        var unlisted = UnlistedAssemblyFiles(mod.FolderPath, mod.Manifest);
        // The unlisted list is written onto the mod as a side effect, even when the check fails
        // later.
        mod.UnlistedDlls = unlisted;
        if (unlisted.Count > 0)
        {
            check.Refusal = LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_unlisted", "{0} has DLLs in its folder that its manifest does not list, so it cannot be enabled: {1}", label, string.Join(", ", unlisted));
            return check;
        }

        check.Verdict = ModTrustList.Check(mod.Manifest.ID, mod.Manifest.Author, check.Fingerprint, mod.WorkshopId, WorkshopOwner(mod.WorkshopId), out var listNote);
        if (check.Verdict == ModListVerdict.Blocked)
        {
            check.Refusal = LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_blocked", "{0} is blocked by the developers: {1}", label, listNote);
            return check;
        }

        // Declared capabilities that mods may no longer use refuse the enable before any file is
        // read.
        var refused = ModCapability.Order(mod.Manifest.Capabilities.Where(ModCapability.IsRefused)).ToList();
        if (refused.Count > 0)
        {
            check.Refusal = LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_refused_capability", "{0} declares capabilities mods can no longer use:\n{1}\n\nThe mod author needs to update it. Details are in the console (mod-scan).", label, ModCapability.FormatList(refused));
            return check;
        }

        // A version stopped on this computer can never be enabled again, because the stop is
        // stored by its hash.
        if (ModTrust.IsStopped(check.Fingerprint.Combined, out var stopped))
        {
            check.Refusal = LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_stopped", "{0} was stopped by the game on this computer because {1}. This version cannot be enabled again.", label, stopped.reason);
            return check;
        }

        if (ModTrustList.IsPaused(check.Verdict))
        {
            check.Refusal = LocHelper.GetLocalizedUIOrDefault("ui_mods_killswitch", "Mod loading is paused by the developers. {0}", ModTrustList.KillSwitchMessage);
            return check;
        }

        // Stored even when the verification rule is off, so the result still says which
        // capabilities would need verification.
        check.NeedsVerification = ModTrustList.NeedsVerificationFor(mod.Source, mod.Manifest.Capabilities, check.Verdict);
        if (ModTrustList.WORKSHOP_VERIFIED_ONLY_CAPABILITIES && check.NeedsVerification.Count > 0)
        {
            check.Refusal = LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_needs_verification", "{0} is a Workshop mod that uses files or the internet ({1}). Such mods can only be activated once the developers have verified them; this version is not verified yet.", label, string.Join(", ", check.NeedsVerification.Select(ModCapability.DisplayName)));
            return check;
        }

        var dllPaths = ListedAssemblyPaths(mod.FolderPath, mod.Manifest);
        var shadowing = new List<string>();
        // Every listed DLL must exist; all shadowing names are collected so the refusal lists
        // every one, not just the first.
        foreach (var dllPath in dllPaths)
        {
            if (!File.Exists(dllPath))
            {
                check.Refusal = LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_missing_dll", "{0} lists {1} in its manifest but the file is missing.", label, Path.GetFileName(dllPath));
                return check;
            }
            try
            {
                // Reads the assembly name from the file's metadata without loading the assembly.
                string assemblyName = AssemblyName.GetAssemblyName(dllPath).Name;
                if (IsGameAssemblyName(assemblyName))
                    shadowing.Add(Path.GetFileName(dllPath) + " (" + assemblyName + ")");
            }
            catch (Exception e)
            {
                check.Refusal = LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_unreadable", "{0} could not be scanned: {1}", label, Path.GetFileName(dllPath) + ": " + e.Message);
                return check;
            }
        }
        if (shadowing.Count > 0)
        {
            check.Refusal = LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_shadowing", "{0} ships assemblies with the same name as the game's own and cannot be enabled: {1}", label, string.Join(", ", shadowing));
            return check;
        }

        check.Scan = ModScanner.Scan(dllPaths, ListedAssemblyNames(mod.Manifest), mod.FolderPath, mod.Source == ModSource.Local);
        // A scanner error refuses the enable before hard flags and capabilities are looked at.
        if (check.Scan.Error != null)
        {
            check.Refusal = LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_unreadable", "{0} could not be scanned: {1}", label, check.Scan.Error);
            return check;
        }
        if (check.Scan.HardFlags.Count > 0)
        {
            check.Refusal = LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_refused_flags", "{0} was refused by the mod scanner:\n{1}", label, check.Scan.FormatFindings(6));
            return check;
        }

        // Found but not declared capabilities refuse the enable; the mod's author has to list
        // them.
        check.Undeclared = ModCapability.Undeclared(check.Scan.Capabilities, mod.Manifest.Capabilities);
        if (check.Undeclared.Count > 0)
        {
            check.Refusal = LocHelper.GetLocalizedUIOrDefault("ui_mods_enable_refused_undeclared", "{0} uses capabilities its manifest does not declare:\n{1}\n\nThe mod author needs to update the manifest. Details are in the console (mod-scan).", label, ModCapability.FormatList(check.Undeclared));
            return check;
        }

        // The prompt shows the declared capabilities plus any deprecated ones the scan found, in
        // the capability display order.
        check.PromptCapabilities = ModCapability.Order(mod.Manifest.Capabilities.Concat(check.Scan.DeprecatedCapabilities)).ToList();
        // A developer-verified mod, or one with nothing to show, skips the prompt.
        check.NeedsPrompt = check.PromptCapabilities.Count > 0 && check.Verdict != ModListVerdict.Verified;
        return check;
    }

    [ModRestricted("loader-target", "approves a mod, which only the player does")]
    public static void ApproveAndEnable(LoadedMod mod, ModEnableCheck check)
    {
        RequireNoMod("approve a mod");
        // A refused check, a missing check or a check made for another LoadedMod object is ignored
        // silently; identity, not ID, is compared.
        if (check == null || check.Refusal != null || !ReferenceEquals(check.Mod, mod)) return;

        // The approval stores the fingerprint and the scanned capabilities, which EvaluateTrust
        // compares against on the next start.
        mod.TrustRecord = ModTrust.Approve(mod, check.Fingerprint, check.Scan.Capabilities);
        mod.Fingerprint = check.Fingerprint;
        mod.ListVerdict = check.Verdict;
        mod.LastScan = check.Scan;
        // The state shows as approved at once, though the mod itself loads only after a restart.
        mod.TrustState = ModTrustState.Match;
        mod.TrustNote = null;
        // The enable check inside SetModEnabled runs again and passes, since this caller already
        // passed it.
        SetModEnabled(mod.Manifest.ID, true);
        UnityEngine.Debug.Log($"[ModLoader] '{mod.Manifest.ID}' approved: hash {check.Fingerprint.Combined}, capabilities {ModCapability.FormatIds(check.Scan.Capabilities)}, list {check.Verdict}");
    }

    [ModRestricted("loader-target", "turns developer mode on, which only the player does")]
    public static bool SetDeveloperMode(LoadedMod mod, bool on)
    {
        RequireNoMod("change developer mode");
        // Workshop mods never get developer mode; the call reports no change.
        if (mod.Source != ModSource.Local) return false;
        bool changed = ModTrust.SetDeveloperMode(mod.Manifest.ID, on);
        // The record is read again only when something changed.
        if (changed) mod.TrustRecord = ModTrust.Get(mod.Manifest.ID);
        return changed;
    }

    // The folder, manifest and fingerprint of the mod whose assemblies are
    // currently being loaded (Assembly.LoadFrom), for the assembly resolver.
    static (string folderPath, ModManifest manifest)? loadingMod = null;
    /// <summary>
    /// Set together with the loading-mod slot while LoadModFromFolder loads one mod's DLLs, and
    /// cleared in its finally block, so outside a load both are null.
    /// </summary>
    static ModFingerprint loadingFingerprint = null;

    /// <summary>
    /// One found mod folder with its parsed manifest, gathered before any loading so prerequisites
    /// can be ordered.
    /// </summary>
    private struct DiscoveredMod
    {
        public string Folder;
        public ModSource Source;
        /// <summary>
        /// Zero for local mods.
        /// </summary>
        public ulong WorkshopId;
        public ModManifest Manifest;
    }

    // Resolves an assembly a mod references from the listed DLLs of the mods,
    // checking each file against the hashes taken by the trust check.
    static Assembly ResolveModDependency(object sender, ResolveEventArgs args)
    {
        // A name the AssemblyName parser rejects returns null, so the runtime reports its usual
        // load failure.
        string referenced;
        try { referenced = new AssemblyName(args.Name).Name; }
        catch { return null; }
        // A mod may never supply an assembly named like the game's or its
        // frameworks'; ours is already the one that is loaded.
        if (IsGameAssemblyName(referenced)) return null;
        // Candidates, most certain first: the mod being loaded right now, then
        // the running mods and the prerequisites of whichever mod is loading.
        var candidates = new List<(string folderPath, ModManifest manifest)>();

        // The mod being loaded right now comes first.
        if (loadingMod.HasValue)
            candidates.Add(loadingMod.Value);
        // Enabled or already loaded mods follow, in registry order.
        candidates.AddRange(mods.Where(m => m.IsEnabled || m.Assembly != null)
            .Select(m => (m.FolderPath, m.Manifest)));

        // The assembly that asks is inside one mod folder: resolve from that
        // mod (and the mods it needs) alone, however the request came about,
        // so one mod is never handed another's copy.
        if (args.RequestingAssembly != null && !args.RequestingAssembly.IsDynamic
            && !string.IsNullOrEmpty(args.RequestingAssembly.Location))
        {
            // The requesting assembly's file location decides which mod folder it belongs to.
            string location = Path.GetFullPath(args.RequestingAssembly.Location);
            // Uses the same trailing-separator prefix test as ModFolders, so one folder cannot
            // claim a sibling whose name starts the same.
            var requesters = candidates.Where(c => c.folderPath != null
                && location.StartsWith(Path.GetFullPath(c.folderPath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)).ToList();
            if (requesters.Count > 0)
            {
                // Iterates a copy because the loop appends the running prerequisites to the list
                // it reads.
                foreach (var (_, manifest) in requesters.ToList())
                    requesters.AddRange(RunningPrerequisites(manifest).Select(p => (p.FolderPath, p.Manifest)));
                // When the requester sits in no mod folder, the candidate list stays as built
                // above.
                candidates = requesters;
            }
        }

        // The first candidate with a matching file wins, in the candidate order above.
        foreach (var (folderPath, manifest) in candidates)
        {
            foreach (var dllPath in ListedAssemblyPaths(folderPath, manifest))
            {
                // Matched by file name, not by the assembly name stored in the file.
                if (!string.Equals(Path.GetFileNameWithoutExtension(dllPath), referenced, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (!File.Exists(dllPath))
                    continue;
                try
                {
                    // The copy that loads must be the copy that was checked.
                    ModFingerprint checkedFiles = loadingMod.HasValue && ReferenceEquals(loadingMod.Value.Item2, manifest)
                        ? loadingFingerprint
                        : mods.Find(m => ReferenceEquals(m.Manifest, manifest))?.Fingerprint;
                    // Throws when the file's hash differs from the one recorded when the owning
                    // mod was checked; the catch below then moves on to the next candidate.
                    VerifyUnchanged(dllPath, folderPath, checkedFiles);
                    // The Steam guard is installed before each mod assembly load, here as in
                    // LoadModDll.
                    ModSteamGuard.Install();
                    return Assembly.LoadFrom(dllPath);
                }
                catch (Exception e)
                {
                    // A failed candidate is logged and the search continues; null is returned if
                    // every candidate fails.
                    Debug.LogWarning($"[ModLoader] Could not resolve '{referenced}' for '{manifest.ID}' from {dllPath}: {e.Message}");
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Zero when there is no Workshop item or Steam has not told us its owner yet.
    /// </summary>
    static ulong WorkshopOwner(ulong workshopId)
    {
        if (workshopId == 0) return 0;
        return ModWorkshop.TryGetOwner(workshopId, out var owner) ? owner : 0;
    }

    /// <summary>
    /// Raised after the trust list is re-applied and after a guard trip stops a mod.
    /// </summary>
    public static event Action OnTrustRefreshed;

    // Applies a changed trust list (or newly known Workshop owners) to the
    // mods of this session: blocked mods stop, and a pause stops running ones.
    static void ReapplyListVerdicts()
    {
        // The whole pass is guarded so a failure still raises OnTrustRefreshed below.
        try
        {
            foreach (var mod in mods)
            {
                // The fingerprint the loaded code was checked against wins over the one on the
                // entry.
                var fingerprint = fingerprints.TryGetValue(mod.Manifest.ID, out var loaded) ? loaded : mod.Fingerprint;
                // Only enabled mods with a fingerprint that are not already blocked or stopped are
                // re-checked.
                if (fingerprint == null || mod.TrustState == ModTrustState.Blocked || mod.TrustState == ModTrustState.Stopped
                    || !IsModEnabled(mod.Manifest.ID))
                    continue;

                var verdict = ModTrustList.Check(mod.Manifest.ID, mod.Manifest.Author, fingerprint, mod.WorkshopId, WorkshopOwner(mod.WorkshopId), out var note);
                mod.ListVerdict = verdict;
                if (verdict == ModListVerdict.Blocked)
                {
                    // Whether the mod runs is read before the revoke and disable below change its
                    // state.
                    bool running = harmonies.ContainsKey(mod.Manifest.ID) || mod.HarmonyInstance != null;
                    ModTrust.Revoke(mod.Manifest.ID);
                    DisableSilently(mod.Manifest.ID);
                    // A running mod gets its OnDisable call before its patches and objects are
                    // removed.
                    if (running) StopRunningMod(mod, true);
                    mod.TrustState = ModTrustState.Blocked;
                    mod.TrustNote = note;
                    Debug.LogWarning($"[{GetModLabel(mod.Manifest)}] Blocked by the trust list ({note}); {(running ? "stopped now" : "it will not load again")}.");
                }
                else if (ModTrustList.IsPaused(verdict))
                {
                    if (harmonies.ContainsKey(mod.Manifest.ID) || mod.HarmonyInstance != null)
                    {
                        StopRunningMod(mod, true);
                        mod.TrustState = ModTrustState.Paused;
                        mod.TrustNote = ModTrustList.KillSwitchMessage;
                        Debug.LogWarning($"[{GetModLabel(mod.Manifest)}] Stopped: mod loading is paused by the developers.");
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"[ModLoader] Re-check against the trust list failed: {e.Message}\n{e}");
        }
        // Fires whether or not the re-check succeeded, so listeners can refresh their view.
        OnTrustRefreshed?.Invoke();
    }

    /// <summary>
    /// Stops a mod in place: optional OnDisable, then unpatching, marking it off, cancelling its
    /// Steam auth, services and background work, removing hook handlers, and destroying its
    /// MonoBehaviours. Its assemblies stay loaded; only what hangs off them is removed.
    /// </summary>
    internal static void StopRunningMod(LoadedMod mod, bool callOnDisable)
    {
        string label = GetModLabel(mod.Manifest);
        // OnDisable runs first, while the mod's patches are still in place; any exception from it
        // is logged and the stop continues.
        if (callOnDisable && mod.Instance != null)
        {
            try { mod.Instance.OnDisable(); }
            catch (Exception e) { Debug.LogWarning($"[{label}] OnDisable threw while stopping: {e.Message}"); }
        }

        // The registered Harmony instance is preferred; the entry's own instance is the fallback.
        var harmony = harmonies.TryGetValue(mod.Manifest.ID, out var registered) ? registered : mod.HarmonyInstance;
        if (harmony != null)
        {
            // Unpatching by the mod's own Harmony id removes only this mod's patches.
            try { harmony.UnpatchAll(harmony.Id); }
            catch (Exception e) { Debug.LogWarning($"[{label}] Could not remove its patches: {e.Message}"); }
        }
        mod.HarmonyInstance = null;
        harmonies.Remove(mod.Manifest.ID);
        mod.IsEnabled = false;
        // Marks the session as differing from the saved setup.
        RestartRequired = true;

        ModSteamAuth.CancelFor(mod.Manifest.ID);
        ModHelper.ForgetModServices(mod.Manifest.ID);
        ModHelper.StopBackgroundWork(mod.Manifest.ID);

        // Every assembly belonging to the mod, including its dependencies loaded from its folder,
        // so their hook handlers and behaviours go too.
        var assemblies = AssembliesOf(mod);
        try
        {
            int removed = ModHook.RemoveHandlersOf(assemblies);
            if (removed > 0) UnityEngine.Debug.Log($"[{label}] {removed} hook subscription(s) removed.");
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[{label}] Could not remove its hook subscriptions: {e.Message}");
        }
        try
        {
            int destroyed = DestroyBehavioursOf(assemblies);
            if (destroyed > 0) UnityEngine.Debug.Log($"[{label}] {destroyed} MonoBehaviour(s) of its own types destroyed.");
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[{label}] Could not destroy its MonoBehaviours: {e.Message}");
        }
    }

    /// <summary>
    /// Non-dynamic assemblies that are the mod's main assembly or resolve to its ID by folder; each
    /// assembly gets a fresh folder snapshot.
    /// </summary>
    public static List<Assembly> AssembliesOf(LoadedMod mod)
    {
        var result = new List<Assembly>();
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            if (assembly.IsDynamic) continue;
            if (assembly == mod.Assembly || ModIdOfAssembly(assembly) == mod.Manifest.ID)
                result.Add(assembly);
        }
        return result;
    }

    /// <summary>
    /// Looks at every MonoBehaviour Unity knows, inactive ones and assets included, and destroys
    /// those defined in the given assemblies that live in a scene.
    /// </summary>
    static int DestroyBehavioursOf(ICollection<Assembly> assemblies)
    {
        if (assemblies.Count == 0) return 0;
        int destroyed = 0;
        foreach (var behaviour in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
        {
            // The null check also catches objects that Unity has already destroyed.
            if (behaviour == null || !assemblies.Contains(behaviour.GetType().Assembly)) continue;
            // Scene objects only; assets and prefabs stay untouched.
            if (!behaviour.gameObject.scene.IsValid()) continue;
            // The component is destroyed; its GameObject stays.
            UnityEngine.Object.Destroy(behaviour);
            destroyed++;
        }
        return destroyed;
    }

    internal static void OnSteamGuardTripped(string modId, string call, bool processLaunch)
    {
        // A trip with no mod ID, or an ID that is not registered, is only logged.
        var mod = modId != null ? mods.Find(m => m.Manifest.ID == modId) : null;
        if (mod == null)
        {
            Debug.LogError($"[ModSteamGuard] Blocked {call} from code that belongs to no mod; no mod was stopped.");
            return;
        }

        string label = GetModLabel(mod.Manifest);
        // Launching a process and misusing Steam get different notes for the player.
        string reason = processLaunch
            ? LocHelper.GetLocalizedUIOrDefault("ui_mods_note_stopped_process", "it tried to start another program, which mods are never allowed to do")
            : LocHelper.GetLocalizedUIOrDefault("ui_mods_note_stopped", "it tried to use your Steam account in a way mods are never allowed to ({0})", call);

        // Only the first trip stops the mod; later trips only log.
        if (mod.TrustState != ModTrustState.Stopped)
        {
            // Privileged because SetModEnabled checks the caller, and the mod that tripped the
            // guard can be on this very stack, which would make the check refuse.
            using (Privileged())
            {
                // Falls back to a fresh hash, computed with the local flag false, when no
                // fingerprint is known.
                var fingerprint = fingerprints.TryGetValue(mod.Manifest.ID, out var loaded)
                    ? loaded
                    : mod.Fingerprint ?? ModFingerprint.Compute(mod.FolderPath, mod.Manifest, false);
                // The stop is stored by hash, so EvaluateTrust and CheckEnable refuse this exact
                // version from then on.
                ModTrust.MarkStopped(mod.Manifest.ID, fingerprint.Combined, reason);
                SetModEnabled(mod.Manifest.ID, false);
                // OnDisable is not called here, so no more of the mod's code runs during the stop.
                StopRunningMod(mod, false);
            }
            mod.TrustState = ModTrustState.Stopped;
            mod.TrustNote = reason;
            OnTrustRefreshed?.Invoke();
        }
        Debug.LogError($"[{label}] Stopped by ModSteamGuard: blocked {call} (workshop={mod.WorkshopId}, owner={WorkshopOwner(mod.WorkshopId)}, hash={mod.Fingerprint?.Combined ?? "-"}). Report this mod to the developers.");
    }

    public static string AuditPath => Path.Combine(Application.persistentDataPath, "mod-audit.log");

    // Logs every mod's state and appends it to the audit file, which is cut
    // in half when it grows too large.
    static void LogAudit()
    {
        // The first line records the game version and the trust list's own description.
        var lines = new List<string>
        {
            $"[ModLoader] audit: game {Application.version}, trust list: {ModTrustList.Describe()}"
        };
        foreach (var mod in mods)
        {
            string hash = mod.Fingerprint?.Combined ?? "-";
            // Capabilities come from the last scan, else the approval record, else the manifest,
            // marked "declared".
            string caps = mod.LastScan != null ? ModCapability.FormatIds(mod.LastScan.Capabilities)
                : mod.TrustRecord != null ? ModCapability.FormatIds(mod.TrustRecord.detected)
                : "declared " + ModCapability.FormatIds(mod.Manifest.Capabilities);
            // The default verdict is left out of the trust field.
            string verdict = mod.ListVerdict != default(ModListVerdict) ? "/" + mod.ListVerdict : "";
            string note = mod.TrustNote != null ? " note=\"" + mod.TrustNote + "\"" : "";
            string error = mod.LoadError != null ? " error=\"" + mod.LoadError + "\"" : "";
            lines.Add($"[ModLoader] audit: {mod.Manifest.ID} v{mod.Manifest.ModVersion} source={mod.Source} workshop={mod.WorkshopId} owner={WorkshopOwner(mod.WorkshopId)} running={mod.IsEnabled} trust={mod.TrustState}{verdict} caps={caps} hash={hash}{note}{error}");
        }
        foreach (var line in lines)
            UnityEngine.Debug.Log(line);

        try
        {
            // One UTC timestamp in round-trip "o" format is shared by every line of this audit.
            string stamp = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            // For example, a 600 KB file of 9,001 lines keeps its last 4,501 lines, since the
            // integer half, 4,500, is skipped.
            if (File.Exists(AuditPath) && new FileInfo(AuditPath).Length > AUDIT_MAX_BYTES)
            {
                var old = File.ReadAllLines(AuditPath);
                File.WriteAllLines(AuditPath, old.Skip(old.Length / 2));
            }
            // The closing line records whether the approval store's signature failed on load.
            string end = ModTrust.TamperedOnLoad
                ? " [ModLoader] audit: trust store signature did not match; approvals discarded"
                : " [ModLoader] audit: end";
            File.AppendAllLines(AuditPath, lines.Select(l => stamp + " " + l).Concat(new[] { stamp + end }));
        }
        catch (Exception e)
        {
            // A failed write only warns; the audit lines were already logged above.
            Debug.LogWarning($"[ModLoader] Could not write {AuditPath}: {e.Message}");
        }
    }

    /// <summary>
    /// Local folders are parsed first, so on a duplicate ID the local copy is registered first and
    /// LoadModFromFolder keeps it over the Workshop copy.
    /// </summary>
    void LoadDiscoveredMods()
    {
        var discovered = new List<DiscoveredMod>();
        foreach (var folder in LocalModFolders())
        {
            var manifest = ParseManifest(folder);
            if (manifest != null)
                discovered.Add(new DiscoveredMod { Folder = folder, Source = ModSource.Local, Manifest = manifest });
        }
        foreach (var (workshopId, folder) in WorkshopModFolders())
        {
            var manifest = ParseManifest(folder);
            if (manifest != null)
                discovered.Add(new DiscoveredMod { Folder = folder, Source = ModSource.Workshop, WorkshopId = workshopId, Manifest = manifest });
        }

        // Loads in prerequisite order.
        foreach (var mod in OrderByPrerequisites(discovered))
            LoadModFromFolder(mod.Folder, mod.Manifest, mod.Source, mod.WorkshopId);

        // Counts registered mods and those running after the load.
        UnityEngine.Debug.Log($"[ModLoader] === {mods.Count} mod(s) registered, {mods.Count(m => m.IsEnabled)} enabled ===");
    }

    IEnumerable<string> LocalModFolders()
    {
        // On first run the Mods folder is created and nothing is returned.
        if (!Directory.Exists(ModsPath))
        {
            Directory.CreateDirectory(ModsPath);
            UnityEngine.Debug.Log("[ModLoader] Created Mods folder at: " + ModsPath);
            return Enumerable.Empty<string>();
        }
        // Only direct subfolders are mod folders.
        var folders = Directory.GetDirectories(ModsPath);
        UnityEngine.Debug.Log($"[ModLoader] Found {folders.Length} mod folder(s) in {ModsPath}");
        return folders;
    }

    // Prerequisites load before the mods that need them; otherwise the found
    // order stays.
    static List<DiscoveredMod> OrderByPrerequisites(List<DiscoveredMod> discovered)
    {
        // A depth-first visit puts each prerequisite before the mods that need it; mods with no
        // relation keep their found order through the outer loop.
        var ordered = new List<DiscoveredMod>(discovered.Count);
        var done = new HashSet<int>();
        var visiting = new HashSet<int>();

        void Visit(int index)
        {
            if (done.Contains(index)) return;
            // Re-entering a mod still being visited means a cycle; that branch returns early, and
            // the mod is still added when its own visit finishes. For A needing B and B needing A,
            // the order becomes B, A.
            if (!visiting.Add(index))
            {
                Debug.LogWarning($"[ModLoader] '{discovered[index].Manifest.ID}' is part of a prerequisite cycle; its load order is left as found.");
                return;
            }
            foreach (var prerequisite in discovered[index].Manifest.Prerequisites)
            {
                // A mod listing itself as a prerequisite is ignored.
                if (prerequisite == discovered[index].Manifest.ID) continue;
                for (int i = 0; i < discovered.Count; i++)
                {
                    // Every found mod with the prerequisite's ID is visited, duplicates included.
                    if (discovered[i].Manifest.ID == prerequisite) Visit(i);
                }
            }
            visiting.Remove(index);
            // Added once, when all of its prerequisites have been placed.
            if (done.Add(index)) ordered.Add(discovered[index]);
        }

        for (int i = 0; i < discovered.Count; i++)
            Visit(i);
        return ordered;
    }

    /// <summary>
    /// Uses the same rule as ReorderMods: IDs in the saved order first, in that order, and all
    /// others after. With no saved order, nothing is sorted.
    /// </summary>
    void ApplySavedOrder()
    {
        if (_modOrder.Count == 0) return;
        mods.Sort((a, b) =>
        {
            int ai = _modOrder.IndexOf(a.Manifest.ID);
            int bi = _modOrder.IndexOf(b.Manifest.ID);
            if (ai < 0) ai = int.MaxValue;
            if (bi < 0) bi = int.MaxValue;
            return ai.CompareTo(bi);
        });
    }

    List<(ulong, string)> WorkshopModFolders()
    {
        // Without Steam Workshop, only local mods are found.
        if (!ModWorkshop.IsAvailable)
        {
            UnityEngine.Debug.Log("[ModLoader] Steam Workshop not available (not the main app, or Steam not running); local mods only.");
            return new List<(ulong, string)>();
        }
        ModWorkshop.EnsureCallbacks();
        var items = ModWorkshop.GetInstalledItems();
        UnityEngine.Debug.Log($"[ModLoader] Found {items.Count} installed Workshop item(s), {ModWorkshop.PendingDownloads} still downloading");
        // Details are requested for every installed item; owners that arrive later reach the trust
        // list through OnDetailsUpdated.
        ModWorkshop.RequestDetails(items.Select(i => i.Item1));
        return items;
    }

    [ModRestricted("loader-target", "drops a mod from the list, which only the player does")]
    public static void ForgetMod(string id)
    {
        RequireNoMod("forget a mod");
        // Disabling also revokes the approval; removal drops every registry entry with this ID,
        // but the folder on disk stays.
        SetModEnabled(id, false);
        mods.RemoveAll(m => m.Manifest.ID == id);
    }

    public static List<string> ListedAssemblyPaths(string folderPath, ModManifest manifest)
    {
        // Full paths under the mod folder; a listed path that cannot be resolved throws here.
        return manifest.Assemblies.Select(a => Path.GetFullPath(Path.Combine(folderPath, a))).ToList();
    }

    // DLLs in the mod folder (or its Assemblies subfolder) that the manifest
    // does not list, relative to the mod folder.
    public static List<string> UnlistedAssemblyFiles(string folderPath, ModManifest manifest)
    {
        // Case-insensitive, matching how the paths are compared elsewhere.
        var listed = new HashSet<string>(ListedAssemblyPaths(folderPath, manifest), StringComparer.OrdinalIgnoreCase);
        string root = Path.GetFullPath(folderPath).TrimEnd('\\', '/');
        // For example, an unlisted "C:/Mods/Foo/Assemblies/Extra.dll" under "C:/Mods/Foo" comes
        // back as "Assemblies/Extra.dll".
        return FolderDlls(folderPath)
            .Select(Path.GetFullPath)
            .Where(p => !listed.Contains(p))
            .Select(p => p.Substring(root.Length).TrimStart('\\', '/').Replace('\\', '/'))
            .ToList();
    }

    /// <summary>
    /// Only the folder's top level and its Assemblies subfolder are searched; DLLs deeper down are
    /// not seen.
    /// </summary>
    static IEnumerable<string> FolderDlls(string folderPath)
    {
        return new[] { folderPath, Path.Combine(folderPath, "Assemblies") }
            .Where(p => Directory.Exists(p))
            .SelectMany(p => Directory.GetFiles(p, "*.dll"));
    }

    /// <summary>
    /// A byte search of the whole files, done before anything is loaded; an unreadable file is
    /// skipped with a warning, and the first hit ends the search.
    /// </summary>
    static bool AnyReferencesIMod(IEnumerable<string> dllPaths)
    {
        foreach (var dllPath in dllPaths)
        {
            try
            {
                if (ContainsBytes(File.ReadAllBytes(dllPath), IModNameBytes)) return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[ModLoader] Could not read {dllPath}: {e.Message}");
            }
        }
        return false;
    }

    static bool ContainsBytes(byte[] data, byte[] pattern)
    {
        // If the pattern is longer than the data, the loop never runs and the result is false.
        for (int start = 0; start <= data.Length - pattern.Length; start++)
        {
            int matched = 0;
            while (matched < pattern.Length && data[start + matched] == pattern[matched]) matched++;
            if (matched == pattern.Length) return true;
        }
        return false;
    }

    /// <summary>
    /// Checks in order that no listed DLL lies outside the folder, that each listed DLL exists, and
    /// that one of them contains the byte pattern; only the first problem is reported.
    /// </summary>
    static bool IsWellFormed(string folderPath, ModManifest manifest, ModSource source)
    {
        string problem = null;
        var dllPaths = ListedAssemblyPaths(folderPath, manifest);
        // The same trailing-separator test as elsewhere, so "Foo2/x.dll" does not count as inside
        // "Foo".
        string root = Path.GetFullPath(folderPath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
        string outside = dllPaths.FirstOrDefault(p => !p.StartsWith(root, StringComparison.OrdinalIgnoreCase));
        string missingFile = dllPaths.FirstOrDefault(p => !File.Exists(p));

        if (outside != null)
            problem = $"<Assemblies> entry '{Path.GetFileName(outside)}' points outside the mod folder";
        else if (missingFile != null)
            problem = $"listed assembly not found: {Path.GetFileName(missingFile)} (every <Assembly> in the manifest must exist)";
        else if (!AnyReferencesIMod(dllPaths))
            problem = "none of the listed DLLs contains a class implementing IMod";

        if (problem == null) return true;
        Debug.LogError($"[{GetModLabel(manifest)}] Error: {problem}. The mod is not loaded ({folderPath}).");
        // Only refused local folders are counted, and that count makes Start open the console.
        if (source == ModSource.Local) _rejectedLocalFolders++;
        return false;
    }

    void LoadModFromFolder(string folderPath, ModManifest manifest, ModSource source, ulong workshopId)
    {
        // Parsing already drops folders whose manifest failed, so a null here ends quietly.
        if (manifest == null) return;

        // A second folder with an already registered ID is skipped; when a Workshop copy meets a
        // local one, the first such Workshop item's ID is remembered on the local entry.
        var existing = mods.FirstOrDefault(m => m.Manifest.ID == manifest.ID);
        if (existing != null && existing.FolderPath != folderPath)
        {
            bool localWins = existing.Source == ModSource.Local && source == ModSource.Workshop;
            if (localWins && existing.ShadowedWorkshopId == 0)
                existing.ShadowedWorkshopId = workshopId;
            string rule = localWins ? "the local copy wins over the Workshop copy" : "first folder wins";
            Debug.LogWarning($"[ModLoader] Duplicate mod ID '{manifest.ID}' in '{folderPath}' (already loaded from '{existing.FolderPath}'), skipping: {rule}.");
            return;
        }

        // A malformed folder is not registered at all.
        if (!IsWellFormed(folderPath, manifest, source)) return;

        bool enabled = IsModEnabled(manifest.ID);
        var unlisted = UnlistedAssemblyFiles(folderPath, manifest);
        if (unlisted.Count > 0)
            Debug.LogWarning($"[{GetModLabel(manifest)}] {unlisted.Count} DLL(s) in the mod folder are not listed in <Assemblies> and are never loaded: {string.Join(", ", unlisted)}");

        // Disabled mods are registered for the mod list without any trust check or scan.
        if (!enabled)
        {
            var registered = new LoadedMod
            {
                Manifest = manifest,
                FolderPath = folderPath,
                IsEnabled = false,
                Source = source,
                WorkshopId = workshopId,
                UnlistedDlls = unlisted
            };
            // A stopped version shows as stopped even while it is off.
            if (ModTrust.Stopped.Any(s => s.id == manifest.ID))
            {
                // Hashing happens only for IDs with a stored stop, so other disabled mods are not
                // hashed at startup.
                try
                {
                    // The local flag is false here, as in the guard-trip fallback.
                    registered.Fingerprint = ModFingerprint.Compute(folderPath, manifest, false);
                    if (ModTrust.IsStopped(registered.Fingerprint.Combined, out var stopped))
                    {
                        registered.TrustState = ModTrustState.Stopped;
                        registered.TrustNote = stopped.reason;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"[{GetModLabel(manifest)}] Could not hash the folder: {e.Message}");
                }
            }
            mods.Add(registered);
            UnityEngine.Debug.Log($"[ModLoader]   Registered (disabled, {source}): {manifest.Name} v{manifest.ModVersion}");
            return;
        }

        TrustGate gate;
        try
        {
            gate = EvaluateTrust(folderPath, manifest, source, workshopId, unlisted);
        }
        catch (Exception e)
        {
            // A crashing trust check still registers the mod, as Changed and not loaded, with a
            // note.
            Debug.LogError($"[{GetModLabel(manifest)}] Trust check failed: {e.Message}\n{e}");
            gate = new TrustGate
            {
                State = ModTrustState.Changed,
                Note = LocHelper.GetLocalizedUIOrDefault("ui_mods_note_check_failed", "its files could not be checked")
            };
        }

        // Mods the gate holds back are registered with every trust detail the gate gathered, for
        // display.
        if (!gate.Load)
        {
            mods.Add(new LoadedMod
            {
                Manifest = manifest,
                FolderPath = folderPath,
                IsEnabled = false,
                Source = source,
                WorkshopId = workshopId,
                UnlistedDlls = unlisted,
                TrustState = gate.State,
                TrustNote = gate.Note,
                Fingerprint = gate.Fingerprint,
                TrustRecord = gate.Record,
                ListVerdict = gate.Verdict,
                LastScan = gate.Scan
            });
            string note = gate.Note != null ? " (" + gate.Note + ")" : "";
            Debug.LogWarning($"[{GetModLabel(manifest)}] Not loaded: {gate.State}{note}.");
            return;
        }

        var failures = new List<(string file, Exception error)>();
        // From here until the finally block, the resolver prefers this mod's files and checks them
        // against the gate's fingerprint.
        loadingMod = (folderPath, manifest);
        loadingFingerprint = gate.Fingerprint;
        try
        {
            // Each listed DLL is tried; one DLL's failure is collected and does not stop the
            // others.
            foreach (var dllPath in ListedAssemblyPaths(folderPath, manifest))
            {
                try
                {
                    LoadModDll(dllPath, folderPath, manifest, source, workshopId, gate.Fingerprint);
                }
                catch (Exception e)
                {
                    failures.Add((Path.GetFileName(dllPath), e));
                }
            }
        }
        finally
        {
            loadingMod = null;
            loadingFingerprint = null;
        }

        // LoadModDll adds an entry for each DLL with an IMod class; the most recent one for this
        // manifest receives the trust details.
        var mod = mods.LastOrDefault(m => ReferenceEquals(m.Manifest, manifest));
        // No DLL produced an entry, so a disabled placeholder is registered for display and error
        // reporting.
        if (mod == null)
        {
            mod = new LoadedMod
            {
                Manifest = manifest,
                FolderPath = folderPath,
                IsEnabled = false,
                Source = source,
                WorkshopId = workshopId
            };
            mods.Add(mod);
        }
        mod.UnlistedDlls = unlisted;
        mod.TrustState = gate.State;
        mod.TrustNote = gate.Note;
        mod.Fingerprint = gate.Fingerprint;
        mod.TrustRecord = gate.Record;
        mod.ListVerdict = gate.Verdict;
        mod.LastScan = gate.Scan;

        // Done when an instance exists and no DLL failed; an Init failure was already reported
        // inside LoadModDll.
        if (mod.Instance != null && failures.Count == 0) return;

        foreach (var (file, error) in failures)
            ReportLoadError(mod, error, "loading " + file);
        // Without any failure or instance, the only remaining cause is that no listed DLL had an
        // IMod class.
        if (mod.LoadError == null)
        {
            mod.LoadError = "No class in the mod's DLLs implements IMod";
            Debug.LogError($"[{GetModLabel(manifest)}] Error: {mod.LoadError}. The mod is not loaded.");
        }
    }

    void LoadModDll(string dllPath, string modFolder, ModManifest manifest, ModSource source, ulong workshopId, ModFingerprint checkedFiles)
    {
        string fileName = Path.GetFileName(dllPath);
        UnityEngine.Debug.Log("[ModLoader] Loading: " + fileName);

        // Reads the name from the file's metadata, before anything is loaded.
        var assemblyName = AssemblyName.GetAssemblyName(dllPath);
        if (IsGameAssemblyName(assemblyName.Name))
            throw new InvalidOperationException($"{fileName} has the assembly name '{assemblyName.Name}', which belongs to the game or its frameworks; a mod cannot ship its own copy");

        // The hash is checked immediately before loading, so a file replaced after the trust check
        // is refused.
        VerifyUnchanged(dllPath, modFolder, checkedFiles);
        ModSteamGuard.Install();
        var assembly = Assembly.LoadFrom(dllPath);

        // GetTypes can throw a type load exception; LoadModFromFolder collects it, and
        // DescribeException shows its first loader exception.
        var modTypes = assembly.GetTypes()
            .Where(t => typeof(IMod).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract)
            .ToList();
        if (modTypes.Count == 0)
        {
            Debug.LogWarning($"[ModLoader]   No IMod implementation found in {fileName}, skipping.");
            return;
        }
        // When a DLL has several IMod classes, only the first in GetTypes order is used.
        if (modTypes.Count > 1)
            Debug.LogWarning($"[ModLoader]   {fileName} contains {modTypes.Count} IMod classes ({string.Join(", ", modTypes.Select(t => t.FullName))}); only the first will be used.");

        // The parameterless constructor runs mod code before any patching; an exception here
        // propagates to the caller without registering anything.
        var instance = (IMod)Activator.CreateInstance(modTypes[0]);
        // For a mod with ID "my.mod" the Harmony id is "mod.my.mod", the id StopRunningMod and
        // OnApplicationQuit unpatch by.
        string harmonyId = "mod." + manifest.ID;
        var harmony = new Harmony(harmonyId);
        bool initialized = false;
        Exception failure = null;
        try
        {
            // Applies every Harmony patch class found in the mod's assembly.
            harmony.PatchAll(assembly);
            int patched = harmony.GetPatchedMethods().Count();
            UnityEngine.Debug.Log($"[ModLoader]   Harmony: {patched} method(s) patched");
            // Init runs before OnEnable, and both run after patching; a throw from any of the
            // three ends up in the catch.
            instance.Init(manifest);
            instance.OnEnable();
            initialized = true;
        }
        catch (Exception e)
        {
            failure = e;
            // Patches applied before the failure are removed, and the Harmony instance is dropped
            // so it is not registered as running.
            try { harmony.UnpatchAll(harmonyId); }
            catch (Exception cleanup) { Debug.LogWarning($"[ModLoader] Cleanup unpatch failed for '{manifest.Name}': {cleanup.Message}"); }
            harmony = null;
        }

        // The entry is registered even after a failure, with IsEnabled false, so the mod shows its
        // error.
        var loaded = new LoadedMod
        {
            Instance = instance,
            Manifest = manifest,
            Assembly = assembly,
            HarmonyInstance = harmony,
            FolderPath = modFolder,
            DllPath = dllPath,
            IsEnabled = initialized,
            Source = source,
            WorkshopId = workshopId
        };
        mods.Add(loaded);
        // Only a mod that initialized gets a registered Harmony instance.
        if (harmony != null) harmonies[manifest.ID] = harmony;
        if (checkedFiles != null) fingerprints[manifest.ID] = checkedFiles;
        if (failure != null) ReportLoadError(loaded, failure, "Harmony patching or Init");

        UnityEngine.Debug.Log($"[ModLoader]   {(initialized ? "Initialized" : "Init failed")}: {manifest.Name} v{manifest.ModVersion}");
    }

    // Throws when a DLL no longer has the hash the trust check saw.
    static void VerifyUnchanged(string dllPath, string modFolder, ModFingerprint checkedFiles)
    {
        // Without a fingerprint there is nothing to compare against, and the load goes ahead.
        if (checkedFiles == null) return;
        string root = Path.GetFullPath(modFolder).TrimEnd('\\', '/');
        // The path is made relative to the mod folder with forward slashes, for example
        // "Assemblies/Core.dll".
        string relative = Path.GetFullPath(dllPath).Substring(root.Length).TrimStart('\\', '/').Replace('\\', '/');
        string expected = checkedFiles.HashOf(relative);
        // A file the fingerprint has no hash for is not checked.
        if (expected == null) return;
        string actual = ModFingerprint.HashFile(dllPath);
        // Compared case-insensitively; the message shows the first 12 characters of each hash.
        if (!string.Equals(expected, actual, StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException($"{Path.GetFileName(dllPath)} changed between the trust check and the load (expected {expected.Substring(0, 12)}..., found {actual.Substring(0, 12)}...); restart the game");
    }

    void ValidatePrerequisites()
    {
        // Only running mods count as present.
        var loadedIds = new HashSet<string>(mods.Where(m => m.IsEnabled).Select(m => m.Manifest.ID));
        foreach (var mod in mods.Where(m => m.IsEnabled))
        {
            foreach (var prerequisite in mod.Manifest.Prerequisites)
            {
                if (!loadedIds.Contains(prerequisite))
                    Debug.LogWarning($"[ModLoader] '{mod.Manifest.Name}' requires '{prerequisite}' which is not loaded/enabled.");
            }
        }
    }

    /// <summary>
    /// Textures, localization, loot files and paper books load synchronously per enabled mod;
    /// sounds load in a coroutine per mod.
    /// </summary>
    void LoadModAssets()
    {
        foreach (var mod in mods)
        {
            if (!mod.IsEnabled) continue;
            LoadTextures(mod);
            LoadLocalization(mod);
            ModLootFile.Load(mod);
            PaperBookRegistry.LoadMod(mod);
            StartCoroutine(LoadSoundsCoroutine(mod));
        }
    }

    void LoadTextures(LoadedMod mod)
    {
        string texturesPath = Path.Combine(mod.FolderPath, "Textures");
        if (!Directory.Exists(texturesPath)) return;

        // Images directly in Textures are keyed by bare file name.
        LoadTexturesFromFolder(mod, texturesPath, "", false);

        // Images in Items become sprites keyed by file name and are not added to the Textures map.
        string itemsPath = Path.Combine(texturesPath, "Items");
        if (Directory.Exists(itemsPath))
            LoadTexturesFromFolder(mod, itemsPath, "Items/", true);

        string paperPath = Path.Combine(texturesPath, "Paper");
        if (Directory.Exists(paperPath))
            LoadPaperTextures(mod, paperPath);

        UnityEngine.Debug.Log($"[ModLoader] {mod.Manifest.Name}: {mod.Textures.Count} texture(s), {mod.Sprites.Count} item sprite(s), {mod.PaperSprites.Count} paper sprite(s) loaded");
    }

    /// <summary>
    /// Mipmaps are created only for non-pixel-art textures; item sprites get point filtering and
    /// clamping.
    /// </summary>
    void LoadTexturesFromFolder(LoadedMod mod, string folderPath, string keyPrefix, bool pixelArt = false)
    {
        foreach (var file in Directory.GetFiles(folderPath, "*.png").Concat(Directory.GetFiles(folderPath, "*.jpg")))
        {
            // A 2x2 texture that LoadImage resizes to the file's image.
            var texture = new Texture2D(2, 2, TextureFormat.RGBA32, !pixelArt);
            texture.LoadImage(File.ReadAllBytes(file));
            string name = Path.GetFileNameWithoutExtension(file);
            if (pixelArt)
            {
                texture.filterMode = FilterMode.Point;
                texture.wrapMode = TextureWrapMode.Clamp;
                texture.Apply();
                // Centered pivot at 100 pixels per unit.
                mod.Sprites[name] = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
                UnityEngine.Debug.Log($"[ModLoader] Item sprite loaded: {name} ({mod.Manifest.Name})");
            }
            else
            {
                mod.Textures[keyPrefix + name] = texture;
                UnityEngine.Debug.Log($"[ModLoader] Texture loaded: {keyPrefix}{name} ({mod.Manifest.Name})");
            }
        }
    }

    void LoadPaperTextures(LoadedMod mod, string folderPath)
    {
        foreach (var file in Directory.GetFiles(folderPath, "*.png").Concat(Directory.GetFiles(folderPath, "*.jpg")))
        {
            var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            // A file that does not decode is destroyed and skipped, so no placeholder texture is
            // kept.
            if (!texture.LoadImage(File.ReadAllBytes(file)))
            {
                Debug.LogWarning($"[ModLoader] Paper texture {Path.GetFileName(file)} could not be decoded ({mod.Manifest.Name})");
                Destroy(texture);
                continue;
            }
            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Clamp;
            // No mipmap update, and the CPU-side copy is released, so the texture can no longer be
            // read back.
            texture.Apply(false, true);

            string name = Path.GetFileNameWithoutExtension(file);
            // A full-rect mesh covers the whole image rather than a tight outline.
            var sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f, 0u, SpriteMeshType.FullRect);
            sprite.name = name;
            mod.PaperSprites[name] = sprite;
            // Paper images are also reachable as textures under "Paper/" plus the file name.
            mod.Textures["Paper/" + name] = texture;
            UnityEngine.Debug.Log($"[ModLoader] Paper sprite loaded: {name} ({mod.Manifest.Name})");
        }
    }

    // One CSV per locale: "key,value" lines, '#' starts a comment line.
    void LoadLocalization(LoadedMod mod)
    {
        string localizationPath = Path.Combine(mod.FolderPath, "Localization");
        if (!Directory.Exists(localizationPath)) return;

        int total = 0;
        foreach (var file in Directory.GetFiles(localizationPath, "*.csv"))
        {
            // The locale is the file name; "de.csv" fills the "de" locale.
            string locale = Path.GetFileNameWithoutExtension(file);
            var entries = new Dictionary<string, string>();
            var lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith("#")) continue;

                // Only the first comma splits, so values may contain commas: "greet,Hello, world"
                // gives key "greet" and value "Hello, world".
                int comma = line.IndexOf(',');
                if (comma < 0)
                {
                    Debug.LogWarning($"[ModLoader] {Path.GetFileName(file)} line {i + 1}: no comma separator, line skipped ({mod.Manifest.Name})");
                    continue;
                }
                string key = line.Substring(0, comma).Trim();
                if (key.Length == 0)
                {
                    Debug.LogWarning($"[ModLoader] {Path.GetFileName(file)} line {i + 1}: empty key, line skipped ({mod.Manifest.Name})");
                    continue;
                }
                // A repeated key in the same file keeps its last value.
                entries[key] = ParseCsvValue(line.Substring(comma + 1));
            }
            // Each file replaces that locale's table as a whole.
            mod.Localization[locale] = entries;
            total += entries.Count;
        }

        if (mod.Localization.Count > 0)
            UnityEngine.Debug.Log($"[ModLoader] {mod.Manifest.Name}: {mod.Localization.Count} locale(s), {total} localization entries loaded");
    }

    /// <summary>
    /// For example, the raw value "Say ""hi""\nnow" in quotes becomes: Say "hi", a line break, then
    /// now. The \n conversion also applies to unquoted values.
    /// </summary>
    static string ParseCsvValue(string raw)
    {
        string value = raw.Trim();
        // Only values wrapped in quotes lose them and have doubled quotes collapsed.
        if (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\""))
            value = value.Substring(1, value.Length - 2).Replace("\"\"", "\"");
        return value.Replace("\\n", "\n");
    }

    IEnumerator LoadSoundsCoroutine(LoadedMod mod)
    {
        string soundsPath = Path.Combine(mod.FolderPath, "Sounds");
        if (Directory.Exists(soundsPath))
        {
            // Each format is searched separately, so WAV files load first, then OGG, then MP3.
            var formats = new[]
            {
                ("*.wav", AudioType.WAV),
                ("*.ogg", AudioType.OGGVORBIS),
                ("*.mp3", AudioType.MPEG)
            };
            foreach (var (pattern, audioType) in formats)
            {
                foreach (var file in Directory.GetFiles(soundsPath, pattern))
                {
                    // Each file is read through a file URL and the request is disposed after use.
                    using (var www = UnityWebRequestMultimedia.GetAudioClip("file://" + file, audioType))
                    {
                        // Files load one after another, each waiting for the previous request.
                        yield return www.SendWebRequest();
                        if (www.result == UnityWebRequest.Result.Success)
                        {
                            string name = Path.GetFileNameWithoutExtension(file);
                            var clip = DownloadHandlerAudioClip.GetContent(www);
                            mod.Sounds[name] = clip;
                            // Registered globally under the identifier ModHelper builds from the
                            // mod ID and file name.
                            AudioDirectory.RegisterModClip(ModHelper.GetSoundIdentifier(mod.Manifest.ID, name), clip);
                            UnityEngine.Debug.Log($"[ModLoader] Sound loaded: {Path.GetFileName(file)} ({mod.Manifest.Name})");
                        }
                        else
                        {
                            Debug.LogWarning($"[ModLoader] Failed to load sound {Path.GetFileName(file)}: {www.error}");
                        }
                    }
                }
            }
            UnityEngine.Debug.Log($"[ModLoader] {mod.Manifest.Name}: {mod.Sounds.Count} sound(s) loaded");
        }
        // Fires even for a mod with no Sounds folder, after this mod's other assets were loaded
        // synchronously.
        ModHook.FireOnModAssetsLoaded(mod);
    }

    void OnApplicationQuit()
    {
        // All pending Steam auth requests are cancelled first.
        ModSteamAuth.CancelAll();
        foreach (var mod in mods)
        {
            // Only mods whose Harmony instance was kept, that is, mods that initialized, get
            // OnDisable and unpatching.
            if (mod.HarmonyInstance == null) continue;
            try
            {
                // OnDisable runs before the patches are removed; an exception skips this mod's
                // unpatching and the loop goes on.
                mod.Instance.OnDisable();
                mod.HarmonyInstance.UnpatchAll(mod.HarmonyInstance.Id);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[ModLoader] Error disabling {mod.Manifest.Name}: {e.Message}");
            }
        }
    }
}
