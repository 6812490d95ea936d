using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Mono.Cecil;
using Mono.Cecil.Cil;

/// <summary>
/// Static analysis of mod assemblies and mod folders.
///
/// Two kinds of findings:
///  - capabilities: things a mod can do. Never refuse a mod by themselves.
///  - hard flags:   patterns with no legitimate use in a mod.
/// </summary>
public static class ModScanner {
    /// <summary>
    /// These strings become the Kind of hard flags and findings, so changing one changes what any
    /// stored result or comparison matches.
    /// </summary>
    public const string FLAG_PAYLOAD_RESOURCE = "payload-resource";
    public const string FLAG_OPAQUE_RESOURCE = "opaque-resource";
    public const string FLAG_STEALER_STRINGS = "stealer-strings";
    public const string FLAG_OPAQUE_STRING = "opaque-string";
    public const string FLAG_UNPATCH_ALL = "unpatch-all";
    public const string FLAG_LOADER_TARGET = "loader-target";
    public const string FLAG_BUNDLED_FRAMEWORK = "bundled-framework";
    public const string FLAG_UNREADABLE = "unreadable";
    public const string FLAG_UNLISTED_REFERENCE = "unlisted-reference";
    public const string FLAG_WORKSHOP_PUBLISH = "workshop-publish";
    public const string FLAG_STEAM_ACCOUNT = "steam-account";
    public const string FLAG_PAYLOAD_FILE = "payload-file";
    public const string FLAG_OVERSIZED = "oversized";
    public const string FLAG_PROCESS_START = "process-start";
    public const string FLAG_REFLECTION_EXTERNAL = "reflection-external";
    public const string FLAG_NATIVE = "native";
    public const string FLAG_DYNAMIC_CODE = "dynamic-code";

    /// <summary>
    /// Types whose declared name puts them above every mod.
    /// </summary>
    public static readonly string[] GuardTypes = new[] {
        "ModLoader", "ModTrust", "ModTrustRecord", "ModFingerprint", "ModTrustList", "ModScanner",
        "ModCapability", "ModSecurityDebug", "ModSteamRules", "ModSteamGuard", "ModSteamAuth",
        "ModWorkshop", "SteamManager", "PaperBookRegistry", "ModReflect",
    };
    /// <summary>Version of the scanning rules.</summary>
    public const int VERSION = 4;

    /// <summary>When set, capabilities that cannot be fully scanned are refused instead of reported.</summary>
    public static readonly bool REFUSE_UNSCANNABLE_CAPABILITIES = false;

    /// <summary><see cref="FLAG_REFLECTION_EXTERNAL"/> as a hard flag; follows <see cref="REFUSE_UNSCANNABLE_CAPABILITIES"/>.</summary>
    public static bool REFUSE_REFLECTION_EXTERNAL => REFUSE_UNSCANNABLE_CAPABILITIES;

    /// <summary>
    /// File extensions that mark a file as executable, whatever its content.
    /// </summary>
    private static readonly string[] ExecutableExtensions = {
        ".exe", ".dll", ".com", ".scr", ".pif", ".cpl", ".msi", ".msp", ".sys", ".drv", ".ocx",
        ".bat", ".cmd", ".ps1", ".psm1", ".psd1", ".vbs", ".vbe", ".js", ".jse", ".wsf", ".wsh", ".hta",
        ".lnk", ".url", ".reg", ".jar", ".so", ".dylib",
    };
    /// <summary>Largest file whose bytes are read to work out what it is. Anything above is not indexed.</summary>
    private const long MAX_OPAQUE_FILE_BYTES = 8L * 1024L * 1024L;
    /// <summary>More files than this in a mod is itself the finding.</summary>
    public const int MAX_FOLDER_FILES = 50000;

    /// <summary>External namespaces a mod may name through reflection without a finding.</summary>
    public static readonly string[] ReflectionAllowedExternalPrefixes = { "UnityEngine.UI.", "TMPro.", "UnityEngine.EventSystems." };

    private static void CollectDirectory(string path, ref DirectoryCollector collector) {
        // Assembly.Location is empty for an assembly loaded from bytes, and such an assembly adds
        // no directory.
        if (string.IsNullOrEmpty(path)) { return; }
        try {
            string d = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(d) && Directory.Exists(d)) { collector.dirs.Add(d); }
            // The Facades folder beside an assembly holds the forwarding assemblies that
            // netstandard references resolve through.
            string f = Path.Combine(d ?? "", "Facades");
            if (Directory.Exists(f)) { collector.dirs.Add(f); }
        } catch { }
    }

    /// <param name="folderPath">
    ///     Optional. When given, and the readable assemblies are clean, the whole mod folder is indexed too
    ///     (<see cref="ScanFolderFiles"/>). Null keeps the assembly-only behaviour.
    /// </param>
    /// <param name="localFolder">
    ///     When true, dot-folders are skipped while listing the mod folder.
    /// </param>
    public static ModScanResult Scan(IEnumerable<string> dllPaths, IEnumerable<string> allowedReferences = null, string folderPath = null, bool localFolder = false) {
        ModScanResult result = new ModScanResult();
        // Materialised once: the list feeds the allowed names, the resolver folders, the scan and
        // the folder skip-list.
        List<string> dlls = dllPaths.ToList();
        // Assemblies the mod itself ships are allowed to be referenced: otherwise every helper DLL would be flagged.
        HashSet<string> allowed = new HashSet<string>(
            (allowedReferences ?? Enumerable.Empty<string>()).Concat(dlls.Select(Path.GetFileNameWithoutExtension)),
            StringComparer.OrdinalIgnoreCase);

        // One resolver is shared by every assembly and by the folder scan, and disposed only after
        // both are done.
        using (DefaultAssemblyResolver resolver = new DefaultAssemblyResolver()) {
            foreach (string dir in ResolverDirectories(dlls)) { resolver.AddSearchDirectory(dir); }

            foreach (string path in dlls) {
                try {
                    // The bytes are read up front, so no handle on the mod's file stays open while
                    // Cecil works.
                    using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(path), writable: false)) {
                        ReaderParameters parameters = new ReaderParameters {
                            // ReadSymbols off: the scanner only looks at instructions. Loading PDBs costs CPU and adds no information.
                            ReadingMode = ReadingMode.Immediate,
                            InMemory = true,
                            AssemblyResolver = resolver,
                        };
                        using (AssemblyDefinition assembly = AssemblyDefinition.ReadAssembly(stream, parameters)) {
                            // Every Pass writes into the same result, so findings from all the
                            // mod's assemblies are gathered together.
                            new Pass(result, assembly, Path.GetFileName(path), allowed).Run();
                        }
                    }
                } catch (Exception e) {
                    // Not treated as a hard flag: a well-formed mod is never made of something Cecil cannot read.
                    result.Error = Path.GetFileName(path) + " is not a readable .NET assembly (" + e.GetType().Name + ": " + e.Message + ")";
                    // The first unreadable assembly ends the scan: later assemblies and the folder
                    // are not looked at, and Error is the only report.
                    return result;
                }
            }
            // Everything in the mod folder that is not one of the scanned assemblies.
            if (folderPath != null) { ScanFolderFiles(result, folderPath, dlls, localFolder); }
        }
        return result;
    }

    /// <summary>
    /// Lists what is in the mod folder that the assembly pass cannot see.
    ///
    /// A file with an executable's extension or an executable's content is a finding; a file of unknown format
    /// with high entropy or an embedded executable is a finding too.
    /// </summary>
    private static void ScanFolderFiles(ModScanResult result, string folderPath, List<string> listedDlls, bool localFolder) {
        void Flag(string flag, string location, string target) {
            // Same cap of 100 as Pass.Hard. Further hard flags are dropped without a trace.
            if (result.HardFlags.Count >= 100) { return; }
            result.HardFlags.Add(new ModScanFinding { Kind = flag, Location = location, Target = target, IsHardFlag = true });
        }
        string root;
        IEnumerable<string> files;
        HashSet<string> listed;
        int files_seen;
        try {
            // Trailing separators are trimmed so that Substring(root.Length) below strips exactly
            // the root. For example, root "C:/Mods/A" and file "C:/Mods/A/tex/x.png" give
            // "tex/x.png".
            root = Path.GetFullPath(folderPath).TrimEnd('\\', '/');
            // EnumerateModFiles is an iterator, so nothing is listed here. Errors from listing a
            // folder surface inside the loop below and are reported as an unreadable file; this
            // try covers only GetFullPath.
            files = EnumerateModFiles(root, localFolder);
        } catch (Exception e) {
            result.Error = "the mod folder could not be listed (" + e.GetType().Name + ": " + e.Message + ")";
            return;
        }
        // Assemblies already scanned by Pass are skipped by full path, compared without case.
        listed = new HashSet<string>(listedDlls.Select(Path.GetFullPath), StringComparer.OrdinalIgnoreCase);
        files_seen = 0;
        try {
            foreach (string path in files) {
                // The count is taken before listed DLLs are skipped, so they count toward the cap
                // too. File number 50001 triggers the finding.
                if (++files_seen > MAX_FOLDER_FILES) {
                    // Past any size a real mod comes to. Saying so is the finding: the rest was not read.
                    Flag(FLAG_OVERSIZED, "mod folder", string.Format("more than {0} files", MAX_FOLDER_FILES));
                    return;
                }
                string full = Path.GetFullPath(path);
                if (listed.Contains(full)) { continue; }
                string relative = full.Substring(root.Length).TrimStart('\\', '/').Replace('\\', '/');
                long length = new FileInfo(full).Length;
                string extension = Path.GetExtension(full).ToLowerInvariant();
                // An executable's extension is the finding on its own, whatever the content.
                if (ExecutableExtensions.Contains(extension)) {
                    Flag(FLAG_PAYLOAD_FILE, relative, extension + " file");
                    continue;
                }
                // An empty file has no content to judge once its extension has passed.
                if (length == 0) { continue; }
                // MostlyPrintable below is given the full head length, up to 4096 bytes, not its
                // default of 256. At 95% that needs 3892 of 4096 bytes to count as text.
                byte[] head = ReadHead(full, 4096);
                if (Pass.IsExecutableHeader(head)) {
                    Flag(FLAG_PAYLOAD_FILE, relative, "executable content");
                    continue;
                }
                if (Pass.IsKnownMedia(head) || Pass.MostlyPrintable(head, head.Length)) { continue; }
                // A small unrecognised file is too short for its entropy to say anything.
                if (length < 512) { continue; }
                // Above 8 MiB (8,388,608 bytes) the file is not read whole, and its size in an
                // unknown format is the finding on its own.
                if (length > MAX_OPAQUE_FILE_BYTES) {
                    Flag(FLAG_OPAQUE_RESOURCE, relative, string.Format("{0} bytes of unknown format", length));
                    continue;
                }
                byte[] data = File.ReadAllBytes(full);
                double entropy = Pass.Entropy(data);
                // 7.5 bits per byte is close to the maximum of 8. Compressed or encrypted data
                // sits there, while ordinary binary formats fall well below.
                if (entropy > 7.5) {
                    Flag(FLAG_OPAQUE_RESOURCE, relative, string.Format("{0} bytes, entropy {1:0.00} bits/byte, unknown format", data.Length, entropy));
                } else if (Pass.ContainsAscii(data, "This program cannot be run in DOS mode")) {
                    Flag(FLAG_PAYLOAD_FILE, relative, "embedded executable");
                }
            }
        } catch (Exception e) {
            result.Error = "a file in the mod folder could not be read (" + e.GetType().Name + ": " + e.Message + ")";
        }
    }

    /// <summary>
    /// The folder, its hidden dot-folders optionally left out.
    /// Explicit stack: a Unity build folder is not shallow.
    /// </summary>
    private static IEnumerable<string> EnumerateModFiles(string root, bool skipDotFolders) {
        Stack<string> folders = new Stack<string>();
        folders.Push(root);
        while (folders.Count > 0) {
            string folder = folders.Pop();
            // The files of a folder are yielded before its subfolders are pushed. Subfolders then
            // come back in reverse order, since the stack pops the last one pushed first.
            foreach (string file in Directory.EnumerateFiles(folder)) { yield return file; }
            foreach (string sub in Directory.EnumerateDirectories(folder)) {
                // Only folders are skipped. A dot-file sitting directly in a listed folder is
                // still returned.
                if (!skipDotFolders || !Path.GetFileName(sub).StartsWith(".", StringComparison.Ordinal)) {
                    folders.Push(sub);
                }
            }
        }
    }

    private static byte[] ReadHead(string path, int max) {
        using (FileStream stream = File.OpenRead(path)) {
            // A file shorter than max gives a buffer of its own length.
            byte[] head = new byte[Math.Min(max, stream.Length)];
            int read = 0;
            // Stream.Read may return fewer bytes than asked, so the loop reads until the buffer is
            // full or the stream ends.
            while (read < head.Length) {
                int step = stream.Read(head, read, head.Length - read);
                if (step <= 0) { break; }
                read += step;
            }
            // The file may have shrunk since Length was read, in which case the array is cut to
            // the bytes actually read.
            if (read < head.Length) { Array.Resize(ref head, read); }
            return head;
        }
    }

    /// <summary>
    /// Directories Cecil should look in when a mod's references name assemblies outside it: those of the
    /// runtime, Harmony, the game and UnityEngine assemblies, each mod assembly's own, and any Facades folder
    /// beside them.
    /// </summary>
    private static IEnumerable<string> ResolverDirectories(IEnumerable<string> dllPaths) {
        DirectoryCollector collect;
        // The set removes duplicates when several assemblies share a folder, and compares paths
        // without case.
        collect.dirs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        CollectDirectory(typeof(object).Assembly.Location, ref collect);
        CollectDirectory(typeof(HarmonyLib.Harmony).Assembly.Location, ref collect);
        CollectDirectory(typeof(ModScanner).Assembly.Location, ref collect);
        CollectDirectory(typeof(UnityEngine.Object).Assembly.Location, ref collect);
        foreach (string p in dllPaths) { CollectDirectory(p, ref collect); }
        return collect.dirs;
    }

    /// <summary>
    /// One assembly's pass. Collects findings into the shared <see cref="ModScanResult"/> and keeps
    /// the per-assembly state that only matters while walking one method body.
    /// </summary>
    private sealed class Pass {
        private readonly ModScanResult result;
        private readonly AssemblyDefinition assembly;
        private readonly string fileName;
        private readonly HashSet<string> allowedReferences;
        /// <summary>Restriction read off a member, keyed by its full name, so a member called twice is resolved once.</summary>
        private readonly Dictionary<string, (string rule, string reason)> restrictionCache = new Dictionary<string, (string rule, string reason)>();

        public Pass(ModScanResult result, AssemblyDefinition assembly, string fileName, HashSet<string> allowedReferences) {
            this.result = result;
            this.assembly = assembly;
            this.fileName = fileName;
            this.allowedReferences = allowedReferences;
        }

        public void Run() {
            string assemblyName = assembly.Name.Name;
            // A mod shipping its own Harmony, MonoMod or Cecil copy is flagged by assembly name
            // here, and by namespace per type in ScanType.
            if (assemblyName == "0Harmony" || assemblyName.StartsWith("MonoMod", StringComparison.Ordinal) || assemblyName.StartsWith("Mono.Cecil", StringComparison.Ordinal)) {
                Hard(FLAG_BUNDLED_FRAMEWORK, fileName, "assembly name " + assemblyName);
            }
            foreach (ModuleDefinition module in assembly.Modules) {
                foreach (AssemblyNameReference reference in module.AssemblyReferences) {
                    // The reference name is the assembly name, compared without case against the
                    // allowed set.
                    if (!ModLoader.IsGameAssemblyName(reference.Name) && !allowedReferences.Contains(reference.Name)) {
                        Hard(FLAG_UNLISTED_REFERENCE, fileName, "references " + reference.Name + ", which is not a game assembly, not listed in <Assemblies>, and not an assembly of an installed mod listed in <Prerequisites>");
                    }
                }
                ScanResources(module);
                foreach (TypeDefinition type in module.GetTypes()) { ScanType(type); }
            }
        }

        /// <summary>Files embedded in the assembly: payloads are looked for by what they ARE, not by what the mod calls them.</summary>
        private void ScanResources(ModuleDefinition module) {
            foreach (Resource resource in module.Resources) {
                // Only embedded resources carry bytes in the assembly, so linked resources are
                // skipped.
                if (!(resource is EmbeddedResource embedded)) { continue; }
                byte[] data;
                try { data = embedded.GetResourceData(); } catch (Exception e) { Hard(FLAG_UNREADABLE, resource.Name, e.Message); continue; }
                CheckBlob(resource.Name, data);
            }
        }

        private void CheckBlob(string name, byte[] data) {
            if (data == null || data.Length == 0) { return; }
            // An executable is looked for before media, so a PE is never excused as a known
            // format.
            if (StartsWith(data, "MZ") || ContainsAscii(data, "This program cannot be run in DOS mode")) { Hard(FLAG_PAYLOAD_RESOURCE, name, "embedded executable"); return; }
            if (IsKnownMedia(data)) { return; }
            // High entropy is only a finding when the content is unknown to us: compressed or encrypted
            // blobs are the usual container for a second stage. Known media formats (textures, audio)
            // are skipped.
            if (data.Length >= 512 && Entropy(data) > 7.5) { Hard(FLAG_OPAQUE_RESOURCE, name, string.Format("{0} bytes, entropy {1:0.00} bits/byte, unknown format", data.Length, Entropy(data))); }
        }

        internal static bool IsExecutableHeader(byte[] d) {
            // "#!" marks a script with an interpreter line.
            if (StartsWith(d, "MZ") || StartsWith(d, "\u007FELF") || StartsWith(d, "#!")) { return true; }
            if (d.Length >= 4) {
                // Mach-O, both byte orders and the fat containers
                uint magic = (uint)(d[0] | d[1] << 8 | d[2] << 16 | d[3] << 24);
                if (magic == 0xFEEDFACE || magic == 0xFEEDFACF || magic == 0xCEFAEDFE || magic == 0xCFFAEDFE || magic == 0xBEBAFECA) { return true; }
            }
            return false;
        }

        internal static bool IsKnownMedia(byte[] d) {
            if (StartsWith(d, "\u0089PNG")) { return true; }
            if (StartsWith(d, "BSJB") || StartsWith(d, "Microsoft C/C++ MSF 7.00")) { return true; } // managed / PDB
            // Each string is compared byte for byte, using the low byte of each char; see
            // StartsWith.
            if (StartsWith(d, "\0\u0001\0\0") || StartsWith(d, "OTTO") || StartsWith(d, "true") || StartsWith(d, "wOFF") || StartsWith(d, "wOF2")) { return true; } // fonts
            if (StartsWith(d, "UnityFS")) { return true; } // AssetBundle
            if (StartsWith(d, "fLaC") || (d.Length > 8 && d[4] == (byte)'f' && d[5] == (byte)'t' && d[6] == (byte)'y' && d[7] == (byte)'p')) { return true; } // FLAC / MP4 video
            if (d.Length > 4 && d[0] == 0x1A && d[1] == 0x45 && d[2] == 0xDF && d[3] == 0xA3) { return true; } // WebM
            if (d.Length > 2 && ((d[0] == 0xFF && d[1] == 0xFE) || (d[0] == 0xFE && d[1] == 0xFF))) { return true; } // UTF-16
            if (d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8 && d[2] == 0xFF) { return true; }
            if (StartsWith(d, "GIF8") || StartsWith(d, "BM") || StartsWith(d, "OggS") || StartsWith(d, "RIFF")) { return true; }
            if (StartsWith(d, "ID3") || (d.Length > 2 && d[0] == 0xFF && (d[1] & 0xE0) == 0xE0)) { return true; }
            if (d.Length > 4 && d[0] == 0xCE && d[1] == 0xCA && d[2] == 0xEF && d[3] == 0xBE) { return true; } // .NET .resources
            // A text-looking first byte counts as known only when the first 256 bytes are at least
            // 95% printable.
            if (StartsWith(d, "<?xml") || StartsWith(d, "{") || StartsWith(d, "[") || StartsWith(d, "<") || (d.Length > 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF)) { return MostlyPrintable(d, 256); } // plain text
            return false;
        }

        internal static bool MostlyPrintable(byte[] d, int max = 256) {
            int n = Math.Min(d.Length, max);
            if (n == 0) { return false; }
            int ok = 0;
            for (int i = 0; i < n; i++) {
                byte b = d[i];
                // Bytes of 128 and above count as printable, so UTF-8 text with non-ASCII letters
                // passes.
                if ((b >= 32 && b < 127) || b == 10 || b == 13 || b == 9 || b >= 128) { ok++; }
            }
            // For example, 256 bytes need at least 243.2, so 244 printable bytes. An empty array
            // is never "mostly printable".
            return ok >= n * 0.95;
        }

        /// <summary>
        /// Shannon entropy in bits per byte. 512 zero bytes give 0. Every one of the 256 values
        /// appearing equally often gives exactly 8.
        /// </summary>
        internal static double Entropy(byte[] data) {
            int[] counts = new int[256];
            foreach (byte b in data) { counts[b]++; }
            double h = 0;
            foreach (int c in counts) {
                // Skipping zero counts avoids Log(0). Empty data therefore returns 0 and never
                // divides by its zero length.
                if (c == 0) { continue; }
                double p = (double)c / data.Length;
                h -= p * Math.Log(p, 2);
            }
            return h;
        }

        private void ScanType(TypeDefinition type) {
            string ns = type.Namespace ?? "";
            if (ns == "HarmonyLib" || ns.StartsWith("HarmonyLib.", StringComparison.Ordinal) || ns == "MonoMod" || ns.StartsWith("MonoMod.", StringComparison.Ordinal) || ns.StartsWith("Mono.Cecil", StringComparison.Ordinal)) {
                Hard(FLAG_BUNDLED_FRAMEWORK, type.FullName, "framework type compiled into the mod");
            }

            // A [HarmonyPatch] on the class or struct is in force for every method inside it.
            PatchTarget classPatch = CheckPatchAttributes(type.CustomAttributes, type.FullName, inherited: null);
            CheckJsonAttributes(type.CustomAttributes, type.FullName);
            foreach (PropertyDefinition property in type.Properties) {
                CheckJsonAttributes(property.CustomAttributes, type.FullName + "." + property.Name);
            }
            foreach (FieldDefinition field in type.Fields) {
                CheckJsonAttributes(field.CustomAttributes, type.FullName + "." + field.Name);
                // A pointer anywhere in a type is how native memory is forged or read.
                if (ContainsPointer(field.FieldType)) { Native(type.FullName + "." + field.Name, "pointer field"); }
                // Fields with an RVA hold static data laid out in the file, such as array
                // initialisers, which can carry a payload as well as a resource can.
                if (field.HasLayoutInfo || field.RVA != 0) {
                    byte[] data = null;
                    // InitialValue may fail on malformed metadata; the blob is then simply not
                    // checked.
                    try { data = field.InitialValue; } catch { }
                    if (data != null && data.Length > 0) { CheckBlob(type.FullName + "." + field.Name, data); }
                }
            }
            foreach (MethodDefinition method in type.Methods) { ScanMethod(type, method, classPatch); }
        }

        private PatchTarget CheckPatchAttributes(IEnumerable<CustomAttribute> attributes, string location, PatchTarget inherited) {
            // The class target is cloned, so a method's own [HarmonyPatch] does not change what
            // its sibling methods inherit.
            PatchTarget patch = inherited?.Clone();
            bool declared = false;
            foreach (CustomAttribute attribute in attributes) {
                if (attribute.AttributeType.FullName != "HarmonyLib.HarmonyPatch") { continue; }
                declared = true;
                Mono.Collections.Generic.Collection<CustomAttributeArgument> args = attribute.ConstructorArguments;
                // When the arguments cannot be read the patch is unknowable rather than absent.
                if (!attribute.IsResolved || (attribute.Constructor.Parameters.Count > 0 && args.Count == 0)) { Hard(FLAG_UNREADABLE, location, "[HarmonyPatch] arguments could not be read"); continue; }
                if (patch == null) { patch = new PatchTarget(); }
                // Arguments boxed as object arrive wrapped in another CustomAttributeArgument.
                object Unwrap(CustomAttributeArgument argument) => argument.Value is CustomAttributeArgument inner ? inner.Value : argument.Value;
                object first = args.Count > 0 ? Unwrap(args[0]) : null;
                object second = args.Count > 1 ? Unwrap(args[1]) : null;
                // (string, string) is (type name, method name).
                bool namedType = first is string && second is string;
                if (first is TypeReference reference) {
                    ClassifyTypeReference(location, "[HarmonyPatch]", reference, newRule: true);
                    patch.Type = reference;
                    patch.TypeName = null;
                    if (second is string secondName) { patch.MethodName = secondName; }
                } else if (namedType) {
                    ClassifyLiteralTypeName(location, "[HarmonyPatch]", (string)first, newRule: true);
                    patch.TypeName = (string)first;
                    patch.Type = null;
                    patch.MethodName = (string)second;
                } else if (first is string name) {
                    patch.MethodName = name;
                }
                // When the first two arguments are names, argument 0 has already been judged by
                // ClassifyLiteralTypeName, guard check included.
                for (int i = namedType ? 1 : 0; i < args.Count; i++) {
                    string value = Unwrap(args[i]) as string;
                    if (value != null && IsGuardTypeName(value)) { Hard(FLAG_LOADER_TARGET, location, "[HarmonyPatch] on \"" + value + "\""); }
                }
            }
            // A target is checked for <ModRestricted> when it is declared here, or when a type is judged as a whole.
            if (declared || inherited == null) { CheckPatchedRestriction(location, patch); }
            return patch;
        }

        /// <summary>
        /// Json.NET's declarative form of automatic type information: any attribute from the namespace whose named
        /// argument ends in TypeNameHandling and is not None is a dynamic-code finding.
        /// </summary>
        private void CheckJsonAttributes(IEnumerable<CustomAttribute> attributes, string location) {
            foreach (CustomAttribute attribute in attributes) {
                if (attribute.AttributeType.Namespace != "Newtonsoft.Json") { continue; }
                if (!attribute.HasProperties) { continue; }
                foreach (Mono.Cecil.CustomAttributeNamedArgument named in attribute.Properties) {
                    if (!named.Name.EndsWith("TypeNameHandling", StringComparison.Ordinal)) { continue; }
                    // A value that is not a number, including null, counts as a finding. Only a
                    // value of 0, which is None, is left alone.
                    IConvertible handling = named.Argument.Value as IConvertible;
                    if (handling == null || Convert.ToInt64(handling) != 0) { DynamicCode(location, string.Format("[{0}({1} = {2})]", attribute.AttributeType.Name, named.Name, named.Argument.Value), newRule: true); }
                }
            }
        }

        private static bool ContainsPointer(TypeReference type) {
            while (type != null) {
                // Only element types are followed, for example int*[] or ref int*. Generic
                // arguments are not walked.
                if (type.IsPointer || type.IsFunctionPointer) { return true; }
                if (type is TypeSpecification spec) { type = spec.ElementType; } else { return false; }
            }
            return false;
        }

        private void ScanMethod(TypeDefinition type, MethodDefinition method, PatchTarget classTarget = null) {
            string location = type.FullName + "." + method.Name;
            CheckPatchAttributes(method.CustomAttributes, location, classTarget);
            CheckJsonAttributes(method.CustomAttributes, location);
            // Both flags are tested, because either can be set without the other in a mod's
            // metadata.
            if (method.IsPInvokeImpl || method.HasPInvokeInfo) {
                Native(location, method.HasPInvokeInfo ? "DllImport " + method.PInvokeInfo.Module.Name + "!" + method.PInvokeInfo.EntryPoint : "DllImport");
                // A DllImport of a Steam client library goes around every Steam rule of this scanner.
                if (method.HasPInvokeInfo && ModSteamRules.IsSteamNativeLibrary(method.PInvokeInfo.Module?.Name)) { Hard(FLAG_STEAM_ACCOUNT, location, "DllImport " + method.PInvokeInfo.Module.Name + "!" + method.PInvokeInfo.EntryPoint); }
            }
            if (ContainsPointer(method.ReturnType) || method.Parameters.Any(p => ContainsPointer(p.ParameterType))) { Native(location, "pointer in signature"); }
            // Abstract and extern methods have no body, and stop after the signature checks.
            if (!method.HasBody) { return; }

            // The count is taken before the body is read, so a method with an unreadable body is
            // counted too.
            result.MethodsScanned++;
            Mono.Cecil.Cil.MethodBody body;
            try { body = method.Body; } catch (Exception e) { Hard(FLAG_UNREADABLE, location, e.Message); return; }
            if (body.HasVariables && body.Variables.Any(v => ContainsPointer(v.VariableType))) { Native(location, "pointer local"); }

            Mono.Collections.Generic.Collection<Instruction> code = body.Instructions;
            // Branch targets are found first: a branch into the middle of an idiom voids everything the
            // backwards search below proved about the stack.
            HashSet<Instruction> branchTargets = BranchTargets(code);

            for (int i = 0; i < code.Count; i++) {
                Instruction instruction = code[i];
                switch (instruction.OpCode.Code) {
                    case Code.Calli:
                        // A call through a function pointer.
                        Native(location, "calli");
                        break;
                    case Code.Ldstr:
                        CheckString(location, (string)instruction.Operand);
                        break;
                    case Code.Call:
                    case Code.Callvirt:
                    case Code.Newobj:
                    case Code.Ldftn:
                    case Code.Ldvirtftn:
                        if (!(instruction.Operand is MethodReference called)) { continue; }
                        CheckCall(location, code, i, called, branchTargets);
                        break;
                    case Code.Ldtoken:
                        // A token handed to reflection names a method, a field or a type.
                        MethodReference tokenMethod = instruction.Operand as MethodReference;
                        // An ldtoken of a method is judged as if the method were called.
                        if (tokenMethod != null) { CheckCall(location, code, i, tokenMethod, branchTargets); break; }
                        if (instruction.Operand is FieldReference tokenField) {
                            // For a field token, the field's declaring type decides the finding.
                            CheckTypeUse(location, tokenField.DeclaringType.GetElementType(), tokenField.DeclaringType.Name + "." + tokenField.Name);
                        } else if (instruction.Operand is TypeReference tokenType) {
                            CheckTypeUse(location, tokenType.GetElementType(), "typeof(" + tokenType.Name + ")");
                        }
                        break;
                    case Code.Stfld:
                    case Code.Stsfld:
                        // Writing ES3Settings.path redirects where the save library reads and writes.
                        FieldReference globalSettings = instruction.Operand as FieldReference;
                        if (globalSettings != null && globalSettings.DeclaringType.FullName == "ES3Settings" && globalSettings.Name == "path") {
                            Capability("files", location, "ES3Settings.path =");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// A type named in a body decides its capability by its name alone.
        /// </summary>
        private void CheckTypeUse(string location, TypeReference declaring, string target) {
            string typeName = declaring.FullName;
            // The order is files, network, process, dynamic code, then native. The first match
            // wins.
            if (FileTypes.Contains(typeName) || FilePrefixes.Any(p => typeName.StartsWith(p, StringComparison.Ordinal))) { Capability("files", location, target); return; }
            if (IsNetworkType(typeName)) { Capability("network", location, target); return; }
            if (ProcessTypes.Contains(typeName)) { Hard(FLAG_PROCESS_START, location, target); return; }
            if (IsDynamicCodeType(typeName)) { DynamicCode(location, target, false); return; }
            if (NativeTypes.Contains(typeName)) { Native(location, target); }
        }

        /// <summary>Strings worth reporting: credential-store paths of stealer families, and base64 blobs that are too large to be anything but encoded or encrypted payload.</summary>
        private void CheckString(string location, string value) {
            if (string.IsNullOrEmpty(value)) { return; }
            string lower = value.ToLowerInvariant();
            foreach (string pattern in StealerPatterns) {
                // At most one finding per pattern list for each string.
                if (lower.Contains(pattern)) { Hard(FLAG_STEALER_STRINGS, location, "\"" + Truncate(value, 60) + "\""); break; }
            }
            // A mod naming the Steam account files is working on the thing the gate protects.
            foreach (string pattern in ModSteamRules.InternalStrings) {
                if (lower.Contains(pattern)) { Hard(FLAG_STEAM_ACCOUNT, location, "\"" + Truncate(value, 60) + "\""); break; }
            }
            // 1024 base64 characters decode to 768 bytes. Line breaks are allowed, since long
            // encoded blobs are often wrapped.
            if (value.Length >= 1024 && IsBase64Alphabet(value)) { Hard(FLAG_OPAQUE_STRING, location, string.Format("{0}-character base64 constant", value.Length)); }
        }

        private static bool IsBase64Alphabet(string s) {
            foreach (char c in s) {
                if (!((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '+' || c == '/' || c == '=' || c == '\n' || c == '\r')) { return false; }
            }
            return true;
        }

        /// <summary>Runtime code-generation and deserialization types, bar the data-description types listed as exceptions.</summary>
        private static bool IsDynamicCodeType(string typeName) {
            // The exceptions are checked first, because every one of them also starts with a
            // dynamic-code prefix.
            if (DynamicCodeExceptions.Contains(typeName)) { return false; }
            foreach (string prefix in DynamicCodePrefixes) {
                if (typeName.StartsWith(prefix, StringComparison.Ordinal)) { return true; }
            }
            return false;
        }

        private static bool IsNetworkType(string typeName) {
            // These types only parse or format addresses, so they are excused before the
            // System.Net. prefix can catch them.
            if (NetworkExceptions.Any(p => typeName.StartsWith(p, StringComparison.Ordinal))) { return false; }
            return NetworkTypes.Contains(typeName) || NetworkPrefixes.Any(p => typeName.StartsWith(p, StringComparison.Ordinal));
        }

        /// <summary>
        /// The order of the checks below matters. Each matching branch returns, so an earlier rule
        /// shadows a later one for the same type. For example, a type in both the file and network
        /// lists is only ever reported as files.
        /// </summary>
        private void CheckCall(string location, System.Collections.Generic.IList<Instruction> instructions, int index, MethodReference mr, HashSet<Instruction> branchTargets) {
            TypeReference declaring = mr.DeclaringType.GetElementType();
            string typeName = declaring.FullName;
            string name = mr.Name;
            string target = declaring.Name + "." + name;
            int stringParams = mr.Parameters.Count(p => p.ParameterType.FullName == "System.String");
            bool firstParamIsString = mr.Parameters.Count > 0 && mr.Parameters[0].ParameterType.FullName == "System.String";

            // A generic method names a type in its instantiation.
            if (mr is GenericInstanceMethod generic) { foreach (TypeReference used in generic.GenericArguments) { CheckTypeUse(location, used.GetElementType(), target + "<" + used.Name + ">"); } }

            // ModHelper's ticket methods are the Steam auth capability.
            if (typeName == "ModHelper" && System.Linq.Enumerable.Contains(SteamAuthHelperMethods, name)) { Capability("steam-auth", location, target); return; }

            // A call to a member carrying <ModRestricted> is judged by that declaration.
            if (!IsExternalScope(declaring) && !(declaring.Scope is ModuleDefinition) && TryGetRestriction(mr, out string restricted, out string restrictedReason)) { ApplyRestriction(restricted, restrictedReason, location, target); return; }

            // Thread and re-entry points.
            if (IsThreadStart(typeName, name)) { Retiring("threads", location, target, newRule: true); return; }
            if (typeName == "UnityEngine.MonoBehaviour" && mr.HasThis && (name == "StartCoroutine" || name == "Invoke" || name == "InvokeRepeating")) {
                // The receiver is argument 0 of Parameters.Count + 1. ldarg.0 is the behaviour
                // calling on itself. Any other receiver, or one that cannot be proven, counts as
                // another object's.
                Instruction receiver = FindProducer(instructions, index, 0, mr.Parameters.Count + 1, branchTargets);
                if (receiver == null || receiver.OpCode.Code != Code.Ldarg_0) { Retiring("threads", location, target + " on another object's MonoBehaviour", newRule: true); }
                return;
            }

            if (FileTypes.Contains(typeName) || FilePrefixes.Any(p => typeName.StartsWith(p, StringComparison.Ordinal))) { Capability("files", location, target); return; }
            if (typeName == "UnityEngine.AssetBundle" && AssetBundlePathMethods.Contains(name)) { Capability("files", location, target + "(path)"); return; }
            // Readers, writers and XML documents opened from a path.
            if ((typeName == "System.IO.StreamWriter" || typeName == "System.IO.StreamReader") && name == ".ctor" && firstParamIsString) { Capability("files", location, target + "(path)"); return; }
            if (PathStringTypes.Contains(typeName) && (name == "Load" || name == "Save" || name == "Create") && firstParamIsString) { Capability("files", location, target + "(path)"); return; }
            if (typeName == "ES3") {
                // Two or more string parameters means a key and a file path, so the call reaches a
                // file outside the default store.
                if (ES3PathMethods.Contains(name) || stringParams >= 2) { Capability("files", location, target + "(path)"); return; }
                // A call with a bare key goes to the default store: anything but a read that names one of the
                // trust decision's own keys is a loader target.
                bool defaultStoreRead = name.StartsWith("Load", StringComparison.Ordinal) || name == "KeyExists" || name == "GetKeys";
                // Only static calls with a literal key are judged. A computed key, or a key not in
                // TrustKeys, gives no finding, and every other default-store call on ES3 returns
                // with none.
                if (firstParamIsString && !mr.HasThis && !defaultStoreRead) { Instruction key = FindProducer(instructions, index, 0, mr.Parameters.Count, branchTargets); if (key != null && key.OpCode.Code == Code.Ldstr && TrustKeys.Contains((string)key.Operand)) { Hard(FLAG_LOADER_TARGET, location, target + "(\"" + (string)key.Operand + "\")"); } }
                return;
            }
            if (typeName == "ES3Settings" && name == ".ctor" && stringParams > 0) { Capability("files", location, target + "(path)"); return; }
            if (IsNetworkType(typeName)) { Capability("network", location, target); return; }
            switch (ModSteamRules.Classify(typeName, name)) {
                case ModSteamUse.WorkshopPublish: Hard(FLAG_WORKSHOP_PUBLISH, location, target); return;
                case ModSteamUse.Account: Hard(FLAG_STEAM_ACCOUNT, location, target); return;
                // Steam structs such as the "_t" value types are data, so only calls on reference
                // types count as Steam use.
                case ModSteamUse.Capability: if (!IsValueType(declaring)) { Capability("steam", location, target); } return;
            }

            // The dynamic binder resolves members at runtime.
            if (System.Linq.Enumerable.Any(ReflectionExternalPrefixes, p => typeName.StartsWith(p, StringComparison.Ordinal))) {
                ReflectionExternal(location, target + " (dynamic)");
                return;
            }

            // COM activation is reported before the reflection rules below.
            if (typeName == "System.Type" && (name == "GetTypeFromProgID" || name == "GetTypeFromCLSID")
                || typeName == "System.Runtime.InteropServices.Marshal" && (name == "GetActiveObject" || name == "BindToMoniker")) {
                ReflectionExternal(location, target + " (COM activation)", true);
                return;
            }

            if (typeName == "Newtonsoft.Json.JsonSerializerSettings" || typeName == "Newtonsoft.Json.JsonSerializer") {
                if (name == "set_TypeNameHandling") {
                    // The setter is an instance call, so the value is argument 1 of 2. ldc.i4.0 is
                    // None, which Json.NET uses as 0. Other short forms such as ldc.i4.1 are
                    // reported as "(not None)"; only the long ldc.i4 form shows its number.
                    Instruction arg = FindProducer(instructions, index, 1, 2, branchTargets);
                    if (arg == null || arg.OpCode.Code != Code.Ldc_I4_0) {
                        DynamicCode(location, arg != null && arg.OpCode.Code == Code.Ldc_I4 ? string.Format("{0} = {1}", target, arg.Operand) : target + " (not None)", true);
                    }
                    return;
                }
            }
            if (typeName == "System.Linq.Expressions.LambdaExpression" || typeName == "System.Linq.Expressions.Expression`1") {
                if (name == "Compile") { DynamicCode(location, target, false); return; }
            }

            if (ProcessTypes.Contains(typeName)) { Hard(FLAG_PROCESS_START, location, target); return; }
            if (typeName == "UnityEngine.Application" && name == "OpenURL") {
                Instruction url = FindProducer(instructions, index, 0, mr.Parameters.Count, branchTargets);
                string address = url != null && url.OpCode.Code == Code.Ldstr ? (string)url.Operand : null;
                // Only a literal http or https address is a mere "process" capability. Any other
                // scheme, or an address built at runtime, is a process start.
                if (address != null && (address.StartsWith("https://", StringComparison.OrdinalIgnoreCase) || address.StartsWith("http://", StringComparison.OrdinalIgnoreCase))) { Capability("process", location, target + "(\"" + Truncate(address, 60) + "\")"); } else { Hard(FLAG_PROCESS_START, location, address != null ? target + "(\"" + Truncate(address, 60) + "\")" : target + " with a computed argument"); }
                return;
            }

            if (IsDynamicCodeType(typeName)
                || (typeName == "System.Reflection.Assembly" && AssemblyLoadMethods.Contains(name))
                || (typeName == "System.AppDomain" && AppDomainLoadMethods.Contains(name))
                || (typeName == "System.Activator" && (name == "CreateInstanceFrom" || name == "CreateComInstanceFrom"
                    || (name == "CreateInstance" && mr.Parameters.Count > 0 && mr.Parameters[0].ParameterType.FullName == "System.String")))) { DynamicCode(location, target, false); return; }
            if (NativeTypes.Contains(typeName)) { Native(location, target); return; }

            // UnpatchAll(string) is an instance call: the id is argument 1 of 2, and a literal
            // null id means every owner's patches. There is no return here, so the block below
            // also sees this call.
            if (typeName == "HarmonyLib.Harmony" && name == "UnpatchAll" && mr.HasThis && mr.Parameters.Count == 1) {
                Instruction id = FindProducer(instructions, index, 1, 2, branchTargets);
                if (id != null && id.OpCode.Code == Code.Ldnull) { Hard(FLAG_UNPATCH_ALL, location, "Harmony.UnpatchAll() without an id"); }
            }
            if (typeName == "HarmonyLib.Harmony" && name.StartsWith("Unpatch", StringComparison.Ordinal)) {
                // offset skips the hidden 'this' of instance Unpatch overloads when counting
                // arguments.
                int offset = mr.HasThis ? 1 : 0;
                for (int p = 0; p < mr.Parameters.Count; p++) {
                    if (mr.Parameters[p].ParameterType.FullName != "System.String") { continue; }
                    Instruction arg = FindProducer(instructions, index, p + offset, mr.Parameters.Count + offset, branchTargets);
                    if (arg != null && arg.OpCode.Code == Code.Ldstr) {
                        string id = (string)arg.Operand;
                        if (id == "*") { Hard(FLAG_UNPATCH_ALL, location, "Harmony." + name + "(\"*\")"); }
                        else if (id.StartsWith("dse.", StringComparison.Ordinal)) { Hard(FLAG_LOADER_TARGET, location, "Harmony." + name + "(\"" + Truncate(id, 40) + "\")"); }
                    }
                }
                return;
            }

            if (typeName == "System.Type" && name == "GetType" && mr.Parameters.Count > 0 && mr.Parameters[0].ParameterType.FullName == "System.String") {
                ClassifyStringTarget(location, target, FindProducer(instructions, index, 0, mr.Parameters.Count, branchTargets));
                return;
            }
            if (typeName == "System.Type" && TypeMemberLookups.Contains(name)) { ClassifyReceiver(location, target, instructions, index, mr, branchTargets); return; }
            if (typeName == "System.Reflection.Assembly") {
                if (name == "GetType" || name == "GetTypes" || name == "GetExportedTypes" || name == "CreateInstance") {
                    // The receiver is traced through locals, so `var a = typeof(X).Assembly;
                    // a.GetTypes()` is judged by X.
                    Instruction assembly = ResolveThroughLocals(instructions, FindProducer(instructions, index, 0, mr.Parameters.Count + 1, branchTargets), branchTargets);
                    // For GetType(string) the literal name decides the finding and the receiver
                    // assembly is ignored.
                    if (name == "GetType" && firstParamIsString) {
                        Instruction nameArg = ResolveThroughLocals(instructions, FindProducer(instructions, index, 1, mr.Parameters.Count + 1, branchTargets), branchTargets);
                        if (nameArg != null && nameArg.OpCode.Code == Code.Ldstr) { ClassifyLiteralTypeName(location, target, (string)nameArg.Operand, newRule: false); } else { ReflectionExternal(location, target + " with a computed name"); }
                    } else if (assembly != null && assembly.Operand is MethodReference m && (m.Name == "GetExecutingAssembly" || m.Name == "GetCallingAssembly")) {
                        // the mod's own assembly
                    } else if (assembly != null && assembly.Operand is MethodReference m3 && m3.Name == "get_Assembly" && m3.DeclaringType.FullName == "System.Type") {
                        int after = instructions.IndexOf(assembly);
                        // The Type that get_Assembly was called on is that call's only argument,
                        // found from the call's own index.
                        Instruction producerOfType = FindProducer(instructions, after, 0, 1, branchTargets);
                        TypeReference typeOf = TypeofTarget(instructions, producerOfType, branchTargets);
                        if (typeOf != null) { ClassifyTypeReference(location, target, typeOf, false); } else { ReflectionExternal(location, target + " on a computed assembly"); }
                    } else { ReflectionExternal(location, target + " on a computed assembly"); }
                    return;
                }
            }
            // HarmonyLib.AccessTools and Traverse look up members by name just like the reflection reads above.
            // CodeInstruction is matched only as the static call that builds one.
            if (typeName == "HarmonyLib.AccessTools" || typeName == "HarmonyLib.Traverse" || (typeName == "HarmonyLib.CodeInstruction" && !mr.HasThis)) {
                // capability is passed as the newRule argument, so findings from the static
                // CodeInstruction builders are filed as a new rule, which means pending for a
                // retiring kind.
                bool capability = typeName == "HarmonyLib.CodeInstruction";
                if (mr is GenericInstanceMethod genericLookup) {
                    foreach (TypeReference type in genericLookup.GenericArguments) { ClassifyTypeReference(location, target, type, capability); }
                } else if (mr.Parameters.Count > 0) {
                    string first = mr.Parameters[0].ParameterType.FullName;
                    if (!mr.HasThis && first == "System.String") {
                        ClassifyStringTarget(location, target, FindProducer(instructions, index, 0, mr.Parameters.Count, branchTargets), capability);
                    } else if (!mr.HasThis && first == "System.Type") {
                        // An explicit type as the first argument; the member, when named, is the second argument.
                        string memberName = null;
                        // Constructor lookups name no member string, so ".ctor" stands in for the
                        // member.
                        if (name == "Constructor" || name == "DeclaredConstructor") {
                            memberName = ".ctor";
                        } else if (mr.Parameters.Count > 1 && mr.Parameters[1].ParameterType.FullName == "System.String") {
                            Instruction which = FindProducer(instructions, index, 1, mr.Parameters.Count, branchTargets);
                            if (which != null && which.OpCode.Code == Code.Ldstr) { memberName = (string)which.Operand; }
                        }
                        Instruction source = FindProducer(instructions, index, 0, mr.Parameters.Count, branchTargets);
                        if (TryResolveTypeSource(instructions, source, branchTargets, out TypeReference type, out string literalName)) {
                            if (type != null) { ClassifyTypeReference(location, target, type, capability, memberName); }
                            else { ClassifyLiteralTypeName(location, target, literalName, capability, memberName); }
                        } else { ReflectionExternal(location, target + " on a computed type", capability); }
                    }
                }
            }
        }

        /// <summary>File the finding as a reflection capability.</summary>
        private void ReflectionExternal(string location, string target, bool newRule = false) {
            Retiring(FLAG_REFLECTION_EXTERNAL, location, target, newRule: newRule);
        }

        private void Native(string location, string target, bool newRule = false) {
            Retiring(FLAG_NATIVE, location, target, newRule: newRule);
        }

        private void DynamicCode(string location, string target, bool newRule = false) {
            Retiring(FLAG_DYNAMIC_CODE, location, target, newRule: newRule);
        }

        private void Pending(string rule, string location, string target) {
            // Past 400 pending findings, further ones are dropped without a trace.
            if (result.Pending.Count >= 400) { return; }
            result.Pending.Add(new ModScanFinding { Kind = rule, Location = location, Target = target });
        }

        /// <summary>A retiring capability: refused, pending or reported, depending on the settings and on whether its rule is new.</summary>
        private void Retiring(string capability, string location, string target, bool allowCapability = false, bool newRule = false) {
            // The decision table is as follows. A retiring capability becomes a hard flag when
            // unscannable capabilities are refused. Otherwise it is pending when its rule is new,
            // and reported as a capability when the rule is old. A non-retiring kind is a
            // capability only with allowCapability, and otherwise a hard flag.
            bool retiring = System.Linq.Enumerable.Contains(ModCapability.Retiring, capability);
            if (retiring && ModScanner.REFUSE_UNSCANNABLE_CAPABILITIES) { Hard(capability, location, target); return; }
            // A finding from a rule new in this version is only pending.
            if (retiring && newRule) { Pending(capability, location, target); return; }
            if (retiring || allowCapability) { Capability(capability, location, target); } else { Hard(capability, location, target); }
        }

        /// <summary>
        /// Given a constant target type name, decide what kind of thing it names and route it to the right finding.
        /// Returns true when the name was classified as a dangerous family, false otherwise.
        /// </summary>
        private bool ClassifyDangerousTarget(string location, string target, string fullName) {
            if (ProcessTypes.Contains(fullName)) { Hard(FLAG_PROCESS_START, location, target + " on " + fullName); return true; }
            if (FileTypes.Contains(fullName) || FilePrefixes.Any(p => fullName.StartsWith(p, StringComparison.Ordinal))) { Capability("files", location, target + " on " + fullName); return true; }
            if (IsNetworkType(fullName)) { Capability("network", location, target + " on " + fullName); return true; }
            if (NativeTypes.Contains(fullName)) { Native(location, target + " on " + fullName); return true; }
            if (IsDynamicCodeType(fullName)) { DynamicCode(location, target + " on " + fullName); return true; }
            if (IsThreadStart(fullName, ".ctor")) { Retiring("threads", location, target + " on " + fullName, newRule: true); return true; }
            return false;
        }

        /// <summary>Types whose *construction* hands a method to a timer or thread to run later.</summary>
        private static readonly string[] ThreadStartTypes = { "System.Threading.Tasks.Parallel", "System.Threading.Timer", "System.Timers.Timer" };

        private static readonly string[] TaskStartMethods = { "Run", ".ctor", "Start", "Delay", "ContinueWith", "RunSynchronously" };
        private static readonly string[] TaskFactoryMethods = { "StartNew", "ContinueWhenAll", "ContinueWhenAny", "FromAsync" };
        private static readonly string[] ThreadPoolMethods = { "QueueUserWorkItem", "UnsafeQueueUserWorkItem", "RegisterWaitForSingleObject", "UnsafeRegisterWaitForSingleObject", "UnsafeQueueNativeOverlapped" };

        /// <summary>
        /// Calls that *start* code on another thread or later, rather than describe it. Thread.Sleep and the like are not among them.
        /// </summary>
        private static bool IsThreadStart(string typeName, string methodName) {
            if (ThreadStartTypes.Contains(typeName)) { return true; }
            // Only constructing or starting a thread counts; members such as Sleep or Join do not.
            if (typeName == "System.Threading.Thread") { return methodName == ".ctor" || methodName == "Start"; }
            if (typeName == "System.Threading.ThreadPool") { return ThreadPoolMethods.Contains(methodName); }
            if (typeName == "System.Threading.Tasks.Task" || typeName.StartsWith("System.Threading.Tasks.Task`", StringComparison.Ordinal)) { return TaskStartMethods.Contains(methodName); }
            if (typeName == "System.Threading.Tasks.TaskFactory" || typeName.StartsWith("System.Threading.Tasks.TaskFactory`", StringComparison.Ordinal)) { return TaskFactoryMethods.Contains(methodName); }
            return false;
        }

        /// <summary>
        /// What to do with a member carrying <see cref="ModRestrictedAttribute"/>: a loader target is always a hard flag;
        /// everything else is pending, or, when unscannable capabilities are refused, the capability the declaration names.
        /// </summary>
        private void ApplyRestriction(string rule, string reason, string location, string target) {
            string detail = reason != null ? target + " (" + reason + ")" : target;
            if (rule == FLAG_LOADER_TARGET) { Hard(rule, location, detail); return; }
            // With REFUSE_UNSCANNABLE_CAPABILITIES false as declared, every restriction other than
            // a loader target ends up in Pending.
            if (!ModScanner.REFUSE_UNSCANNABLE_CAPABILITIES) { Pending(rule, location, detail); return; }
            if (ModCapability.IsKnown(rule)) { Retiring(rule, location, detail, allowCapability: true); return; }
            // Unknown to this scanner: an unknown kind is still an unscanned target.
            Hard(rule, location, detail);
        }

        /// <summary>
        /// A patch target resolved to a game class: is that class marked <see cref="ModRestrictedAttribute"/> outright, or is the method it names?
        /// </summary>
        private void CheckPatchedRestriction(string location, PatchTarget patch) {
            if (patch == null || (patch.Type == null && patch.TypeName == null)) { return; }
            TypeDefinition type;
            // A target in the mod's own module or in an external library is not resolved. Only
            // game and other mod types can carry the mark.
            try { type = patch.Type != null ? ((!(patch.Type.Scope is ModuleDefinition) && !IsExternalScope(patch.Type)) ? patch.Type.Resolve() : null) : ResolveGameType(patch.TypeName); } catch (Exception) { type = null; }
            if (type == null) { return; }
            string target = "[HarmonyPatch] on " + type.FullName + (patch.MethodName != null ? "." + patch.MethodName : "");
            CustomAttribute mark = FindRestrictionAttribute(type.CustomAttributes);
            // A mark on the class covers every method of it, so the method is not looked at.
            if (mark != null) { ApplyRestriction(RuleOf(mark), ReasonOf(mark), location, target); return; }
            if (patch.MethodName == null) { return; }
            // Every overload with that name is checked, and the first marked one decides.
            foreach (MethodDefinition method in type.Methods) {
                if (method.Name != patch.MethodName) { continue; }
                CustomAttribute onMethod = FindRestrictionAttribute(method.CustomAttributes);
                if (onMethod != null) { ApplyRestriction(RuleOf(onMethod), ReasonOf(onMethod), location, target); return; }
            }
        }

        /// <summary>Resolves a type named as a string to its Cecil definition in the game's own assemblies.</summary>
        private TypeDefinition ResolveGameType(string name) {
            IAssemblyResolver resolver = assembly.MainModule.AssemblyResolver;
            if (resolver == null || string.IsNullOrEmpty(name)) { return null; }
            // An assembly-qualified name is cut to its type part before lookup.
            string typeName = name.Split(',')[0].Trim();
            foreach (string game in new[] { "Assembly-CSharp", "Assembly-CSharp-firstpass" }) {
                AssemblyDefinition candidate;
                try { candidate = resolver.Resolve(new AssemblyNameReference(game, new Version(0, 0, 0, 0))); } catch (Exception) { continue; }
                if (candidate == null) { continue; }
                // Cecil writes nested types with '/', reflection with '+'.
                TypeDefinition definition = candidate.MainModule.GetType(typeName.Replace('+', '/'));
                // A bare name falls back to the first top-level type with that name; nested types
                // are not searched.
                if (definition == null && !typeName.Contains('.')) { foreach (TypeDefinition type in candidate.MainModule.Types) { if (type.Name == typeName) { definition = type; break; } } }
                if (definition != null) { return definition; }
            }
            return null;
        }

        private static CustomAttribute FindRestrictionAttribute(IEnumerable<CustomAttribute> attributes) {
            if (attributes == null) { return null; }
            foreach (CustomAttribute attribute in attributes) { if (attribute.AttributeType.Name == "ModRestrictedAttribute") { return attribute; } }
            return null;
        }

        private static string RuleOf(CustomAttribute mark) {
            // A non-string first argument gives null, which TryGetRestriction treats as no
            // restriction.
            return mark.ConstructorArguments.Count > 0 ? mark.ConstructorArguments[0].Value as string : null;
        }

        private static string ReasonOf(CustomAttribute mark) {
            return mark.ConstructorArguments.Count > 1 ? mark.ConstructorArguments[1].Value as string : null;
        }

        private bool TryGetRestriction(MethodReference mr, out string rule, out string reason) {
            rule = null;
            reason = null;
            string key = mr.FullName;
            // Negative results are cached too, so a member without a mark is resolved once.
            if (restrictionCache.TryGetValue(key, out var cached)) {
                rule = cached.rule;
                reason = cached.reason;
                return rule != null;
            }
            try {
                MethodDefinition method = mr.Resolve();
                // A mark on the member wins over one on its declaring type.
                CustomAttribute mark = method == null ? null : (FindRestrictionAttribute(method.CustomAttributes) ?? FindRestrictionAttribute(method.DeclaringType?.CustomAttributes));
                if (mark != null) {
                    rule = RuleOf(mark);
                    reason = ReasonOf(mark);
                }
            } catch (Exception) {
                // A member that cannot be resolved is treated as carrying no mark, and that answer
                // is cached as well.
                rule = null;
            }
            restrictionCache[key] = (rule, reason);
            return rule != null;
        }

        private static bool IsAllowedExternalName(string typeName) {
            return ReflectionAllowedExternalPrefixes.Any(p => typeName.StartsWith(p, StringComparison.Ordinal));
        }

        private static bool IsAllowedExternalType(TypeReference type) {
            while (type.DeclaringType != null) { type = type.DeclaringType; }
            // "TMPro" becomes "TMPro.", so a namespace matches its own prefix without also
            // matching, say, "TMProX".
            return !string.IsNullOrEmpty(type.Namespace) && IsAllowedExternalName(type.Namespace + ".");
        }

        /// <summary>
        /// A string-named member on an explicit Type receiver, resolved against that exact receiver: either a
        /// type token, or a type name whose GetType produced the receiver.
        /// </summary>
        private void ClassifyReceiver(string location, string target, System.Collections.Generic.IList<Instruction> instructions, int index, MethodReference mr, HashSet<Instruction> branchTargets) {
            Instruction receiver = FindProducer(instructions, index, 0, mr.Parameters.Count + 1, branchTargets);
            string memberName = null;
            if (mr.Name == "GetConstructor") { memberName = ".ctor"; } else if (mr.Parameters.Count > 0 && mr.Parameters[0].ParameterType.FullName == "System.String") { Instruction which = FindProducer(instructions, index, 1, mr.Parameters.Count + 1, branchTargets); if (which != null && which.OpCode.Code == Code.Ldstr) { memberName = (string)which.Operand; } }
            if (TryResolveTypeSource(instructions, receiver, branchTargets, out TypeReference type, out string literalName)) {
                if (type != null) { ClassifyTypeReference(location, target, type, false, memberName); } else { ClassifyLiteralTypeName(location, target, literalName, false, memberName); }
            } else { ReflectionExternal(location, target + " on a computed type"); }
        }

        /// <summary>
        /// ldtoken X followed by Type.GetTypeFromHandle: the statically known type.
        /// </summary>
        private TypeReference TypeofTarget(System.Collections.Generic.IList<Instruction> instructions, Instruction producer, HashSet<Instruction> branchTargets) {
            producer = ResolveThroughLocals(instructions, producer, branchTargets);
            if (producer == null) { return null; }
            if (producer.Operand is MethodReference inner && inner.Name == "GetTypeFromHandle" && inner.DeclaringType.FullName == "System.Type") {
                int innerIndex = instructions.IndexOf(producer);
                Instruction token = FindProducer(instructions, innerIndex, 0, 1, branchTargets);
                if (token != null && token.OpCode.Code == Code.Ldtoken && token.Operand is TypeReference reference) { return reference; }
            }
            return null;
        }

        /// <summary>
        /// Follows value copies through the method's own locals: a value loaded from a local that was
        /// stored exactly once is the producer of that store, wherever in the body it sits.
        /// </summary>
        private Instruction ResolveThroughLocals(System.Collections.Generic.IList<Instruction> instructions, Instruction producer, HashSet<Instruction> branchTargets, int depth = 0) {
            // The depth bound of 6 stops chains of copies and cycles between locals from recursing
            // without end; past it the load itself is returned.
            if (producer == null || depth > 6) { return producer; }
            // a duplicated value is the value under it
            if (producer.OpCode.Code == Code.Dup) { Instruction under = FindProducer(instructions, instructions.IndexOf(producer), 0, 1, branchTargets); return under != null ? ResolveThroughLocals(instructions, under, branchTargets, depth + 1) : producer; }
            if (!TryLocalIndex(producer, isLoad: true, out int loadedIndex)) { return producer; }
            Instruction store = null;
            // Stores are searched across the whole body, in any order. The local counts as a
            // single known value only when exactly one non-null store feeds it.
            foreach (Instruction candidate in instructions) {
                // a local whose address is taken may be written anywhere: its single store proves nothing
                if (candidate.OpCode.Code == Code.Ldloca || candidate.OpCode.Code == Code.Ldloca_S) { if (TryLocalIndex(candidate, false, out int ownedIndex, true) && ownedIndex == loadedIndex) { return producer; } continue; }
                if (!TryLocalIndex(candidate, false, out int index) || index != loadedIndex) { continue; }
                Instruction fed = FindProducer(instructions, instructions.IndexOf(candidate), 0, 1, branchTargets);
                // a null store is an initialisation, not the value
                if (fed != null && fed.OpCode.Code == Code.Ldnull) { continue; }
                // A second non-null store makes the value depend on the path taken, so the load is
                // returned unresolved.
                if (store != null) { return producer; }
                store = candidate;
            }
            if (store == null) { return producer; }
            // The value stored is the instruction that produced the stloc's single operand, found
            // with demand 1.
            Instruction value = FindProducer(instructions, instructions.IndexOf(store), 0, 1, branchTargets);
            return value == null ? producer : ResolveThroughLocals(instructions, value, branchTargets, depth + 1);
        }

        /// <summary>The local a ldloc/stloc/ldloca instruction refers to. ldloca only answers when <paramref name="allowAddress"/>.</summary>
        private static bool TryLocalIndex(Instruction ins, bool isLoad, out int index, bool allowAddress = false) {
            // -1 is the "no answer" marker: a load asked for as a store, or a ldloca without
            // allowAddress, returns false.
            index = -1;
            switch (ins.OpCode.Code) {
                case Code.Ldloc_0: if (isLoad) { index = 0; } break;
                case Code.Ldloc_1: if (isLoad) { index = 1; } break;
                case Code.Ldloc_2: if (isLoad) { index = 2; } break;
                case Code.Ldloc_3: if (isLoad) { index = 3; } break;
                case Code.Stloc_0: if (!isLoad) { index = 0; } break;
                case Code.Stloc_1: if (!isLoad) { index = 1; } break;
                case Code.Stloc_2: if (!isLoad) { index = 2; } break;
                case Code.Stloc_3: if (!isLoad) { index = 3; } break;
                case Code.Ldloc:
                case Code.Ldloc_S: if (isLoad && ins.Operand is VariableReference lv) { index = lv.Index; } break;
                case Code.Stloc:
                case Code.Stloc_S: if (!isLoad && ins.Operand is VariableReference sv) { index = sv.Index; } break;
                case Code.Ldloca:
                case Code.Ldloca_S: if (allowAddress && ins.Operand is VariableReference av) { index = av.Index; } break;
            }
            return index >= 0;
        }

        /// <summary>
        /// Where a constant type comes from, possibly through local copies: either a metadata type token, or the
        /// string constant a type lookup was given.
        /// </summary>
        private bool TryResolveTypeSource(System.Collections.Generic.IList<Instruction> instructions, Instruction producer, HashSet<Instruction> branchTargets, out TypeReference type, out string literalName) {
            type = null;
            literalName = null;
            producer = ResolveThroughLocals(instructions, producer, branchTargets);
            if (producer == null) { return false; }
            TypeReference token = TypeofTarget(instructions, producer, branchTargets);
            if (token != null) { type = token; return true; }
            if (producer.Operand is MethodReference called) {
                int callIndex = instructions.IndexOf(producer);
                string calledType = called.DeclaringType.FullName;
                Instruction nameProducer = null;
                if (calledType == "System.Type" && called.Name == "GetType" && called.Parameters.Count > 0 && called.Parameters[0].ParameterType.FullName == "System.String") {
                    nameProducer = FindProducer(instructions, callIndex, 0, called.Parameters.Count, branchTargets);
                } else if (calledType == "System.Reflection.Assembly" && called.Name == "GetType" && called.HasThis && called.Parameters.Count > 0 && called.Parameters[0].ParameterType.FullName == "System.String") {
                    nameProducer = FindProducer(instructions, callIndex, 1, called.Parameters.Count + 1, branchTargets);
                } else if (calledType == "HarmonyLib.AccessTools" && called.Name == "TypeByName" && called.Parameters.Count == 1) {
                    // Harmony's own lookup by name
                    nameProducer = FindProducer(instructions, callIndex, 0, 1, branchTargets);
                }
                nameProducer = ResolveThroughLocals(instructions, nameProducer, branchTargets);
                if (nameProducer != null && nameProducer.OpCode.Code == Code.Ldstr) { literalName = (string)nameProducer.Operand; return true; }
            }
            return false;
        }

        /// <summary>A bare name (no namespace) that is the name of a type declared in this assembly or resolvable in the game.</summary>
        private bool IsKnownBareTypeName(string bare) {
            // GetTypes includes nested types, matched by simple name or by full name.
            foreach (TypeDefinition type in assembly.MainModule.GetTypes()) { if (type.Name == bare || type.FullName == bare) { return true; } }
            return ResolveGameType(bare) != null;
        }

        /// <summary>
        /// A type named in IL. The guard's own types are never touched by anything; types of the mod or the game,
        /// and the allowed external namespaces, are no finding; any other external type is judged by what it is.
        /// </summary>
        private void ClassifyTypeReference(string location, string target, TypeReference type, bool newRule = false, string member = null) {
            // Guard types are checked first, so even an allowed external namespace cannot hide
            // them.
            if (IsGuardType(type)) { Hard(FLAG_LOADER_TARGET, location, target + " on " + type.FullName); return; }
            if (IsAllowedExternalType(type)) { return; }
            // Types of the game or of the mod are no finding at all here.
            if (!IsExternalScope(type)) { return; }
            string typeName = type.GetElementType().FullName;
            // With the member known, it decides the finding.
            if (member != null) { ClassifyReflectedMember(location, target, typeName, member, newRule || IsEs3Type(type)); return; }
            ClassifyDangerousTarget(location, target, typeName);
            // As with literal names, a dangerous type gets its family finding and a reflection
            // finding. ES3 types are always filed as a new rule.
            ReflectionExternal(location, target + " on " + type.FullName, newRule: newRule || IsEs3Type(type));
        }

        /// <summary>A type name given as an argument: a constant is classified by its text, anything else is a computed name.</summary>
        private void ClassifyStringTarget(string location, string target, Instruction producer, bool newRule = false, string member = null) {
            if (producer == null || producer.OpCode.Code != Code.Ldstr) {
                ReflectionExternal(location, target + " with a computed name", newRule);
                return;
            }
            ClassifyLiteralTypeName(location, target, (string)producer.Operand, newRule, member);
        }

        /// <summary>ES3* types declared without a namespace: the save library the game uses.</summary>
        private static bool IsEs3Type(TypeReference type) {
            TypeReference outermost = type;
            while (outermost.DeclaringType != null) { outermost = outermost.DeclaringType; }
            return !(outermost.Scope is ModuleDefinition) && string.IsNullOrEmpty(outermost.Namespace) && outermost.Name.StartsWith("ES3", StringComparison.Ordinal);
        }

        /// <summary>Returns whether the scope is in the externally provided set (mscorlib, System*, UnityEngine*, HarmonyLib, MonoMod, Steamworks) or is the ES3 save library.</summary>
        private bool IsExternalScope(TypeReference type) {
            // Nested types are judged by their outermost declaring type, whose scope and namespace
            // describe the whole nest.
            TypeReference outermost = type;
            while (outermost.DeclaringType != null) { outermost = outermost.DeclaringType; }
            if (outermost.Scope is ModuleDefinition) { return false; }
            if (string.IsNullOrEmpty(outermost.Namespace) && outermost.Name.StartsWith("ES3", StringComparison.Ordinal)) { return true; }
            string scopeName = outermost.Scope?.Name ?? "";
            // Module-name scopes carry ".dll", which is stripped so that they compare like
            // assembly names.
            if (scopeName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)) { scopeName = scopeName.Substring(0, scopeName.Length - 4); }
            // The game's own code is not external.
            if (scopeName == "Assembly-CSharp" || scopeName == "Assembly-CSharp-firstpass") { return false; }
            // The prefixes are matched on the scope name with ordinal comparison: "System" covers
            // System.Xml and the rest, and "Mono." leaves out Mono.Cecil copies that lack the dot.
            return ExternalScopePrefixes.Any(p => scopeName.StartsWith(p, StringComparison.Ordinal));
        }

        /// <summary>
        /// A member named by string on a type known by name: the member name and its type decide the finding.
        /// </summary>
        private void ClassifyReflectedMember(string location, string target, string typeName, string member, bool newRule) {
            string detail = target + " on " + typeName + "." + member;
            // Application.OpenURL reached by name has no literal address to excuse it, so it is
            // always a process start.
            if (ProcessTypes.Contains(typeName) || typeName == "UnityEngine.Application" && member == "OpenURL") { Hard(FLAG_PROCESS_START, location, detail); return; }
            if (FileTypes.Contains(typeName) || FilePrefixes.Any(p => typeName.StartsWith(p, StringComparison.Ordinal)) || typeName == "ES3" || typeName == "ES3Settings" || typeName.StartsWith("ES3", StringComparison.Ordinal) || typeName == "System.IO.StreamWriter" || typeName == "System.IO.StreamReader" || PathStringTypes.Contains(typeName) || typeName == "UnityEngine.AssetBundle" && AssetBundlePathMethods.Contains(member)) { Capability("files", location, detail); return; }
            if (IsNetworkType(typeName)) { Capability("network", location, detail); return; }
            if (NativeTypes.Contains(typeName)) { Native(location, detail); return; }
            if (IsDynamicCodeType(typeName) || typeName == "System.Reflection.Assembly" && AssemblyLoadMethods.Contains(member) || typeName == "System.AppDomain" && AppDomainLoadMethods.Contains(member) || typeName == "System.Activator" && member.StartsWith("Create", StringComparison.Ordinal) || typeName.StartsWith("System.Linq.Expressions.", StringComparison.Ordinal) && member == "Compile") { DynamicCode(location, detail); return; }
            // Reflection reached through reflection.
            if (typeName == "System.Type" || typeName.StartsWith("System.Reflection.", StringComparison.Ordinal) || typeName.StartsWith("HarmonyLib.", StringComparison.Ordinal) || typeName.StartsWith("MonoMod.", StringComparison.Ordinal) || typeName == "System.Delegate" || typeName == "System.RuntimeTypeHandle" || typeName == "System.RuntimeMethodHandle") { ReflectionExternal(location, detail + " (reflection on reflection)", newRule); return; }
            switch (ModSteamRules.Classify(typeName, member)) {
                case ModSteamUse.WorkshopPublish: Hard(FLAG_WORKSHOP_PUBLISH, location, detail); return;
                case ModSteamUse.Account: Hard(FLAG_STEAM_ACCOUNT, location, detail); return;
                case ModSteamUse.Capability: Capability("steam", location, detail); return;
            }
            // A thread-start member reached through reflection is only pending, like the direct
            // call.
            if (IsThreadStart(typeName, member) || typeName == "UnityEngine.MonoBehaviour" && (member == "StartCoroutine" || member == "Invoke" || member == "InvokeRepeating")) {
                Retiring("threads", location, detail, newRule: true);
            }
        }

        /// <summary>
        /// A literal type name resolved at runtime (Harmony.Patch targets, Type.GetType, Assembly.GetType), optionally
        /// written as "Type:Member". Naming the guard's own types is refused; an external type is judged by what it is;
        /// a name that is no type of the game or the mod is reported.
        /// </summary>
        private void ClassifyLiteralTypeName(string location, string target, string literal, bool newRule = false, string member = null) {
            // "System.IO.File:ReadAllBytes, mscorlib" gives typeName "System.IO.File" and member
            // "ReadAllBytes". Both the ", assembly" qualifier and the ":Member" suffix are cut
            // off.
            string typeName = literal.Split(':')[0].Split(',')[0].Trim();
            if (member == null && literal.Contains(':')) { member = literal.Substring(literal.IndexOf(':') + 1).Split(',')[0].Trim(); }
            // The guard check runs before the allowed-namespace check, so no allowed prefix can
            // excuse naming a guard type.
            if (IsGuardTypeName(typeName)) { Hard(FLAG_LOADER_TARGET, location, target + "(\"" + Truncate(literal, 60) + "\")"); return; }
            if (IsAllowedExternalName(typeName)) { return; }
            // The "ES3" prefix carries no dot, so it matches the namespace-less save-library types
            // such as ES3Settings.
            if (!System.Linq.Enumerable.Any(ExternalNamePrefixes, p => typeName.StartsWith(p, StringComparison.Ordinal))) {
                // A namespaced name or a bare name of this assembly or the game is no finding.
                if (typeName.Contains('.') || IsKnownBareTypeName(typeName.Split('/')[0].Split('+')[0])) { return; }
                ReflectionExternal(location, target + "(\"" + Truncate(literal, 60) + "\") names no type of the game or the mod", newRule: newRule);
                return;
            }
            // With a member known, the member decides the finding, and no separate
            // reflection-external finding is added.
            if (!string.IsNullOrEmpty(member)) { ClassifyReflectedMember(location, target, typeName, member, newRule); return; }
            // The type's own family finding and the reflection finding below are both recorded.
            ClassifyDangerousTarget(location, target, typeName);
            ReflectionExternal(location, target + "(\"" + Truncate(literal, 60) + "\")", newRule: newRule);
        }

        /// <summary>A guard type outside the mod: one of <see cref="GuardTypes"/> without a namespace, or a Steamworks type the Steam rules guard.</summary>
        private static bool IsGuardType(TypeReference type) {
            TypeReference outermost = type;
            while (outermost.DeclaringType != null) { outermost = outermost.DeclaringType; }
            // A mod may declare its own type called ModLoader. Only a reference to a type outside
            // the mod file counts.
            if (outermost.Scope is ModuleDefinition) { return false; } // declared inside the mod file itself
            if (string.IsNullOrEmpty(outermost.Namespace)) { return GuardTypes.Contains(outermost.Name); }
            return outermost.Namespace == "Steamworks" && ModSteamRules.IsGuardType(outermost.FullName);
        }

        private static bool IsGuardTypeName(string name) {
            // "ModLoader+Inner" and "ModLoader/Inner" both reduce to "ModLoader". A bare name
            // without dots is also handed to the Steam guard list.
            string bare = name.Split('/')[0].Split('+')[0].Trim();
            return GuardTypes.Contains(bare) || ((bare.StartsWith("Steamworks.", StringComparison.Ordinal) || !bare.Contains(".")) && ModSteamRules.IsGuardType(bare));
        }

        /// <summary>Resolves the type when possible; falls back to the Steamworks "_t" naming of value types.</summary>
        private static bool IsValueType(TypeReference type) {
            if (type.IsValueType) { return true; }
            // Resolution can fail when the declaring assembly is not on the resolver path, and
            // then only the "_t" naming convention is left to go on.
            try { TypeDefinition definition = type.Resolve(); if (definition != null) { return definition.IsValueType || definition.IsEnum; } } catch { }
            return type.Name.EndsWith("_t", StringComparison.Ordinal);
        }

        /// <summary>
        /// Finds the instruction whose *result* is the <paramref name="argIndex"/>-th argument of the call at <paramref name="callIndex"/>.
        ///
        /// The producer of an argument is the first instruction scanning backwards whose net push is
        /// not fully consumed by the arguments located so far. A branch, a branch target, a return or a throw
        /// on the way stops the search: the finding is then unprovable rather than wrong.
        /// </summary>
        private static Instruction FindProducer(System.Collections.Generic.IList<Instruction> instructions, int callIndex, int argIndex, int totalArgs, HashSet<Instruction> branchTargets) {
            // Worked example for a static call f(a, b, c), so totalArgs is 3. For argIndex 0 the
            // demand starts at 3. Walking back, ldstr c pushes 1, which is under 3, so the demand
            // drops to 2. ldc b takes it to 1, and ldstr a then pushes 1 >= 1, so a is returned.
            // For argIndex 2 the demand is 1, so the instruction just before the call is the
            // answer. An instruction that pops more than it pushes raises the demand: a call g(x,
            // y) returning int takes it up by 1, because its own inputs must be skipped too.
            int demandFromHere = totalArgs - argIndex;
            for (int i = callIndex - 1; i >= 0; i--) {
                Instruction current = instructions[i];
                // Stepping across code that a branch jumps into voids the stack proof.
                if (branchTargets.Contains(instructions[i + 1])) { return null; }
                // NOP owns no push or pop.
                if (current.OpCode.Code == Code.Nop) { continue; }
                FlowControl flow = current.OpCode.FlowControl;
                if (flow == FlowControl.Branch || flow == FlowControl.Cond_Branch || flow == FlowControl.Return || flow == FlowControl.Throw) { return null; }
                int push = PushCount(current);
                if (push < 0) { return null; }
                // The first instruction whose push covers the rest of the demand is taken as the
                // producer. Callers treat a null result as "not provable" and fall back to the
                // computed-argument finding, never to no finding.
                if (push >= demandFromHere) { return current; }
                int pop = PopCount(current);
                if (pop < 0) { return null; }
                demandFromHere = demandFromHere - push + pop;
            }
            return null;
        }

        /// <summary>
        /// Every instruction a branch or switch may transfer control to.
        /// </summary>
        private static HashSet<Instruction> BranchTargets(System.Collections.Generic.IList<Instruction> instructions) {
            HashSet<Instruction> targets = new HashSet<Instruction>();
            foreach (Instruction ins in instructions) {
                // Branch instructions carry one target and switch carries an array; every other
                // operand kind is ignored.
                if (ins.Operand is Instruction single) { targets.Add(single); }
                else if (ins.Operand is Instruction[] many) { foreach (Instruction t in many) { targets.Add(t); } }
            }
            return targets;
        }

        /// <summary>Stack slots an instruction leaves behind, or -1 when unknown and the producer search therefore stops conservatively.</summary>
        private static int PushCount(Instruction ins) {
            switch (ins.OpCode.StackBehaviourPush) {
                case StackBehaviour.Push0: return 0;
                case StackBehaviour.Push1:
                case StackBehaviour.Pushi:
                case StackBehaviour.Pushi8:
                case StackBehaviour.Pushr4:
                case StackBehaviour.Pushr8:
                case StackBehaviour.Pushref: return 1;
                case StackBehaviour.Push1_push1: return 2;
                // newobj pushes the new object; call/callvirt push the return value, if any
                case StackBehaviour.Varpush:
                    if (ins.OpCode.Code == Code.Newobj) { return 1; }
                    if (ins.Operand is MethodReference method) { return method.ReturnType.FullName == "System.Void" ? 0 : 1; }
                    return -1;
                default: return -1;
            }
        }

        /// <summary>Stack slots an instruction consumes, or -1 when unknown (see <see cref="PushCount"/>).</summary>
        private static int PopCount(Instruction ins) {
            switch (ins.OpCode.StackBehaviourPop) {
                case StackBehaviour.Pop0: return 0;
                case StackBehaviour.Pop1:
                case StackBehaviour.Popi:
                case StackBehaviour.Popref: return 1;
                case StackBehaviour.Pop1_pop1:
                case StackBehaviour.Popi_pop1:
                case StackBehaviour.Popi_popi:
                case StackBehaviour.Popi_popi8:
                case StackBehaviour.Popi_popr4:
                case StackBehaviour.Popi_popr8:
                case StackBehaviour.Popref_pop1:
                case StackBehaviour.Popref_popi: return 2;
                case StackBehaviour.Popi_popi_popi:
                case StackBehaviour.Popref_popi_popi:
                case StackBehaviour.Popref_popi_popi8:
                case StackBehaviour.Popref_popi_popr4:
                case StackBehaviour.Popref_popi_popr8:
                case StackBehaviour.Popref_popi_popref: return 3;
                case StackBehaviour.Varpop:
                    if (ins.Operand is MethodReference method) {
                        int argcount = method.Parameters.Count;
                        // newobj creates its own receiver, so only a call or callvirt to an
                        // instance method pops a hidden 'this'.
                        if (method.HasThis && ins.OpCode.Code != Code.Newobj) { argcount += 1; }
                        return argcount;
                    }
                    return -1;
                default: return -1;
            }
        }

        /// <summary>
        /// Records a capability of the mod and, while there is room, the finding behind it.
        /// </summary>
        private void Capability(string capability, string location, string target) {
            result.Capabilities.Add(capability);
            // The capability itself is recorded even after the findings list has reached its cap
            // of 400.
            if (result.Findings.Count >= 400) { return; }
            result.Findings.Add(new ModScanFinding { Kind = capability, Location = location, Target = target });
        }

        private void Hard(string flag, string location, string target) {
            // Past 100 hard flags, further ones are dropped without a trace.
            if (result.HardFlags.Count >= 100) { return; }
            result.HardFlags.Add(new ModScanFinding { Kind = flag, Location = location, Target = target, IsHardFlag = true });
        }

        private static bool StartsWith(byte[] data, string ascii) {
            if (data.Length < ascii.Length) { return false; }
            for (int i = 0; i < ascii.Length; i++) { if (data[i] != (byte)ascii[i]) { return false; } }
            return true;
        }

        internal static bool ContainsAscii(byte[] data, string ascii) {
            byte[] needle = Encoding.ASCII.GetBytes(ascii);
            // Data shorter than the needle runs no iterations and returns false.
            for (int i = 0; i <= data.Length - needle.Length; i++) {
                int j = 0;
                for (; j < needle.Length && data[i + j] == needle[j]; j++) { }
                if (j == needle.Length) { return true; }
            }
            return false;
        }

        /// <summary>
        /// The "..." is appended after cutting, so the result can be max + 3 characters long.
        /// </summary>
        private static string Truncate(string s, int max) { return s.Length > max ? s.Substring(0, max) + "..." : s; }

        /// <summary>One <c>[HarmonyPatch]</c> target, read without resolving anything: a type reference or a type NAMED in a string argument, and the name of the patched member.</summary>
        private sealed class PatchTarget {
            public TypeReference Type;
            public string TypeName;
            public string MethodName;
            /// <summary>
            /// The clone is shallow: the TypeReference itself is shared, only the fields are
            /// copied.
            /// </summary>
            public PatchTarget Clone() { return new PatchTarget { Type = Type, TypeName = TypeName, MethodName = MethodName }; }
        }

        private static readonly string[] StealerPatterns = {
            "local storage\\leveldb", "local storage/leveldb", "\\login data", "/login data", "\\web data", "/web data",
            "\\cookies", "/cookies", "loginusers.vdf", "ssfn", "\\discord\\", "/discord/", "discordcanary", "discordptb",
            "\\wallets\\", "wallet.dat", "metamask", "exodus\\", "electrum\\", "\\tdata", "/tdata", "config.vdf",
            "\\steam\\config", "/steam/config",
        };

        private static readonly string[] FileTypes = {
            "System.IO.File", "System.IO.FileStream", "System.IO.Directory", "System.IO.FileInfo", "System.IO.DirectoryInfo",
            "System.IO.FileSystemInfo", "System.IO.FileSystemWatcher", "System.IO.DriveInfo", "System.IO.Compression.ZipFile",
            "UnityEngine.Windows.File", "UnityEngine.Windows.Directory", "UnityEngine.ScreenCapture",
            "Microsoft.Win32.Registry", "Microsoft.Win32.RegistryKey",
            "ES3File", "ES3Writer", "ES3Reader", "ES3Stream", "ES3Directory",
        };
        private static readonly string[] FilePrefixes = { "System.IO.IsolatedStorage.", "System.IO.MemoryMappedFiles." };
        private static readonly string[] AssetBundlePathMethods = { "LoadFromFile", "LoadFromFileAsync", "RecompressAssetBundleAsync" };
        private static readonly string[] ES3PathMethods = {
            "SaveRaw", "AppendRaw", "LoadRawBytes", "LoadRawString", "SaveImage", "LoadImage", "LoadAudio",
            "CopyFile", "CopyDirectory", "RenameFile", "RenameDirectory", "DeleteFile", "DeleteDirectory", "FileExists", "DirectoryExists",
            "GetFiles", "GetDirectories", "CreateBackup", "RestoreBackup", "GetTimestamp", "StoreCachedFile", "CacheFile", "Init",
        };

        /// <summary>ModHelper's ticket methods, whether they ask for a ticket or cancel one.</summary>
        private static readonly string[] SteamAuthHelperMethods = { "RequestSteamAuthTicket", "CancelSteamAuthTicket" };
        /// <summary>Prefs keys that hold the mod trust decision itself.</summary>
        private static readonly string[] TrustKeys = { "modTrust", "modTrustMac", "modOrder", "workshopOwners", "modUiWarningAcceptedVersion" };

        /// <summary>XML types whose Load, Save or Create with a path as first argument is a file access.</summary>
        private static readonly string[] PathStringTypes = { "System.Xml.Linq.XDocument", "System.Xml.Linq.XElement", "System.Xml.XmlDocument", "System.Xml.XmlReader", "System.Xml.XmlWriter" };

        private static readonly string[] NetworkPrefixes = { "System.Net.", "UnityEngine.Networking.UnityWebRequest", "Steamworks.SteamHTTP", "Steamworks.SteamNetworking", "Steamworks.SteamNetworkingSockets", "Steamworks.SteamNetworkingMessages" };
        private static readonly string[] NetworkTypes = { "UnityEngine.WWW", "UnityEngine.Ping" };
        private static readonly string[] NetworkExceptions = { "System.Net.WebUtility", "System.Net.IPAddress", "System.Net.IPEndPoint", "System.Net.Mime." };

        private static readonly string[] ProcessTypes = { "System.Diagnostics.Process", "System.Diagnostics.ProcessStartInfo" };

        private static readonly string[] DynamicCodePrefixes = {
            "System.Reflection.Emit.", "System.Runtime.Loader.", "System.CodeDom.", "Microsoft.CSharp.CSharpCodeProvider",
            "System.Runtime.Serialization.Formatters.", "System.Runtime.Serialization.NetDataContractSerializer",
        };
        // Data-description types in Reflection.Emit that build no code on their own.
        private static readonly string[] DynamicCodeExceptions = {
            "System.Reflection.Emit.OpCode", "System.Reflection.Emit.OpCodes", "System.Reflection.Emit.ILGenerator",
            "System.Reflection.Emit.Label", "System.Reflection.Emit.LocalBuilder", "System.Reflection.Emit.FlowControl",
            "System.Reflection.Emit.OperandType", "System.Reflection.Emit.OpCodeType", "System.Reflection.Emit.StackBehaviour",
            "System.Reflection.Emit.PackingSize",
        };
        /// <summary>Types that bind members at runtime.</summary>
        private static readonly string[] ReflectionExternalPrefixes = { "Microsoft.CSharp.RuntimeBinder.", "System.Runtime.CompilerServices.CallSite" };
        private static readonly string[] AssemblyLoadMethods = { "Load", "LoadFrom", "LoadFile", "LoadWithPartialName", "ReflectionOnlyLoad", "ReflectionOnlyLoadFrom", "UnsafeLoadFrom", "LoadModule" };
        private static readonly string[] AppDomainLoadMethods = { "Load", "DefineDynamicAssembly", "ExecuteAssembly", "ExecuteAssemblyByName", "CreateInstanceFrom", "CreateInstanceFromAndUnwrap", "CreateInstance", "CreateInstanceAndUnwrap" };
        private static readonly string[] NativeTypes = {
            "System.Runtime.InteropServices.Marshal", "System.Runtime.InteropServices.NativeLibrary", "System.Runtime.CompilerServices.Unsafe",
            "Unity.Collections.LowLevel.Unsafe.UnsafeUtility",
        };

        // Type's own name-keyed member lookups.
        private static readonly string[] TypeMemberLookups = {
            "GetMethod", "GetMethods", "GetField", "GetFields", "GetProperty", "GetProperties", "GetMember",
            "GetMembers", "GetEvent", "GetEvents", "GetConstructor", "GetConstructors", "InvokeMember",
            "GetNestedType", "GetNestedTypes",
        };

        /// <summary>Scopes of the runtime, the engine, the libraries and Steam. The game's own Assembly-CSharp scopes are deliberately not listed.</summary>
        private static readonly string[] ExternalScopePrefixes = { "mscorlib", "netstandard", "System", "Mono.", "Microsoft.", "UnityEngine", "UnityEditor", "Unity.", "0Harmony", "MonoMod", "Steamworks", "com.rlabrecque" };
        /// <summary>Namespaces that belong to externally provided code.</summary>
        private static readonly string[] ExternalNamePrefixes = { "System.", "Mono.", "Microsoft.", "UnityEngine.", "UnityEditor.", "Unity.", "HarmonyLib.", "MonoMod.", "Steamworks.", "ES3" };
    }

    [StructLayout(LayoutKind.Auto)]
    private struct DirectoryCollector {
        /// <summary>
        /// Filled by CollectDirectory through ref; it starts unassigned and must be given a set
        /// before first use.
        /// </summary>
        public HashSet<string> dirs;
    }
}
