using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Content fingerprints of a mod folder: the manifest, the assemblies it
/// declares, and every other file under the folder. This is the basis of
/// content-addressed trust: "you trust THIS mod" rather than
/// "you trust THIS author".
/// </summary>
public class ModFingerprint
{
    public string ManifestHash;
    public List<(string path, string hash)> Files = new List<(string, string)>();
    public string Combined;
    public string FolderHash;

    public static ModFingerprint Compute(string folderPath, ModManifest manifest, bool localFolder = false)
    {
        var fingerprint = new ModFingerprint();

        string manifestFile = Path.Combine(folderPath, "manifest.xml");
        // File.OpenRead throws if manifest.xml is missing, and Compute does not catch it.
        fingerprint.ManifestHash = HashFile(manifestFile);

        var excluded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // Full paths, matched case-insensitively, so they equal the GetFullPath names that
        // HashFolder compares against.
        excluded.Add(Path.GetFullPath(manifestFile));

        // Exactly the files the manifest declares. Not a directory scan: extra
        // files are Workshop/build debris, and hashing them would let provenance
        // churn on edits that have no behavioural effect.
        foreach (var dll in manifest.Assemblies)
        {
            string path = Path.Combine(folderPath, dll);
            excluded.Add(Path.GetFullPath(path));
            // A declared but absent assembly is recorded as "missing" rather than throwing, so its
            // absence still changes Combined.
            fingerprint.Files.Add((dll, File.Exists(path) ? HashFile(path) : "missing"));
        }

        var sb = new StringBuilder(fingerprint.ManifestHash);
        // Combined follows the manifest's assembly order: reordering the declarations changes it
        // even if no file changed.
        foreach (var (path, hash) in fingerprint.Files) sb.Append('\n').Append(path).Append('|').Append(hash);
        fingerprint.Combined = HashBytes(Encoding.UTF8.GetBytes(sb.ToString()));

        // Every other file under the folder: scripts, executables, content,
        // localisation - so a change outside the declared assemblies still
        // shows in the fingerprint.
        fingerprint.FolderHash = HashFolder(folderPath, excluded, localFolder);
        return fingerprint;
    }

    /// <summary>SHA-256 over every file under folderPath not already hashed
    /// (excluded: the manifest and its dlls), folded order-free by sorted
    /// relative path. Local checkouts additionally skip dot-folders: .git
    /// rewrites files without the mod having changed.</summary>
    private static string HashFolder(string folderPath, HashSet<string> excluded, bool skipDotFolders)
    {
        try
        {
            // The trailing separator is trimmed so that Substring(root.Length) below starts at the
            // separator before the relative part.
            string root = Path.GetFullPath(folderPath).TrimEnd('\\', '/');
            var lines = new List<string>();
            var stack = new Stack<string>();
            stack.Push(root);

            while (stack.Count > 0)
            {
                string dir = stack.Pop();
                foreach (string file in Directory.EnumerateFiles(dir))
                {
                    string full = Path.GetFullPath(file);
                    if (excluded.Contains(full)) continue;

                    // Example: root "C:\Mods\A" and file "C:\Mods\A\sub\x.txt" give "sub/x.txt".
                    string relative = full.Substring(root.Length).TrimStart('\\', '/').Replace('\\', '/');
                    lines.Add(relative + "|" + HashFile(full));
                }
                foreach (string sub in Directory.EnumerateDirectories(dir))
                {
                    // Only directories are skipped. Files whose names start with a dot are still
                    // hashed.
                    if (skipDotFolders && Path.GetFileName(sub).StartsWith(".", StringComparison.Ordinal)) continue;
                    stack.Push(sub);
                }
            }

            // Sorting makes the result independent of stack and enumeration order.
            lines.Sort(StringComparer.Ordinal);
            return HashBytes(Encoding.UTF8.GetBytes(string.Join("\n", lines)));
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("[ModTrust] Could not hash the files of " + folderPath + ": " + e.Message);
            // Null on any IO failure, and never equal to a real hash.
            return null;
        }
    }

    /// <summary>The declared files in hash-fold format:
    /// "relative-path|hash".</summary>
    public List<string> FileEntries()
    {
        var list = new List<string>();
        foreach (var (path, hash) in Files) list.Add(path + "|" + hash);
        return list;
    }

    public static string HashFile(string path)
    {
        using (var stream = File.OpenRead(path))
        using (var sha = SHA256.Create()) return ToHex(sha.ComputeHash(stream));
    }

    public static string HashBytes(byte[] bytes)
    {
        using (var sha = SHA256.Create()) return ToHex(sha.ComputeHash(bytes));
    }

    private static string ToHex(byte[] bytes)
    {
        var sb = new StringBuilder(bytes.Length * 2);
        // Lowercase, two digits per byte: 64 characters for a SHA-256 digest.
        foreach (byte b in bytes) sb.Append(b.ToString("x2"));
        return sb.ToString();
    }

    internal static string ToHexPublic(byte[] bytes)
    {
        return ToHex(bytes);
    }

    /// <summary>The hash recorded for a declared file, or null if it was not
    /// fingerprinted.</summary>
    public string HashOf(string relativePath)
    {
        string wanted = relativePath.Replace('\\', '/');
        foreach (var (path, hash) in Files)
        {
            // Matching ignores case and treats '\' and '/' alike.
            if (string.Equals(path.Replace('\\', '/'), wanted, StringComparison.OrdinalIgnoreCase)) return hash;
        }
        return null;
    }

}

/// <summary>
/// Locally remembered evidence that a specific mod version was seen.
/// </summary>
[Serializable]
public class ModTrustRecord
{
    public string id;
    public string source;
    public string workshopId;
    public string manifestHash;
    public string combinedHash;
    public string folderHash;  // every other file under the mod folder
    public string gameVersion;
    public string approvedAt;
    public string updatedAt;
    public List<string> files = new List<string>();
    public List<string> declared = new List<string>();
    public List<string> detected = new List<string>();
    public bool developerMode;
    public int scannerVersion;

    public DateTime? ApprovedAtUtc { get { return ParseTime(approvedAt); } }
    public DateTime? UpdatedAtUtc { get { return ParseTime(updatedAt); } }

    private static DateTime? ParseTime(string text)
    {
        if (string.IsNullOrEmpty(text)) return null;
        DateTime value;
        // Text without an offset is read as UTC, and text with an offset is converted to UTC.
        // Unparsable text gives null instead of throwing.
        return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out value) ? value : null;
    }
}
