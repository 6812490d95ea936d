using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A list of mods the project has decided about, fetched at start-up.
///
/// It is the only channel that reaches a player who is already using a mod.
/// The game fetches this and acts on it, so if anyone other than the project
/// could change its answers they could verify a mod, block one, or stop every
/// mod from running; that is why it is signed.
///
/// A verdict can be keyed on a mod id with a version hash (or "*" for every
/// version), on a Workshop item id, or on a publisher's Steam account.
///
/// Two more lists go further than a verdict. A blocked file's hash matches
/// with no version or id on it at all, so a bad actor who restages code
/// under a new mod id cannot change the bytes of its file and keep it
/// working, and one entry covers every mod that carries the file. The author
/// list matches the name each mod declares, after NFKC normalization, with
/// whitespace and invisible format characters removed and letters lowered,
/// so fullwidth or spaced-out variants of a blocked name still match.
/// </summary>
public static class ModTrustList
{
    /// <summary>
    /// Both Fetch and TryFetchBlocking read this address. What it returns is used only after its
    /// signature verifies.
    /// </summary>
    public const string URL =
        "https://raw.githubusercontent.com/torbeza/probably-stolen-modding/main/trust-list.json";

    /// <summary>
    /// The modulus of the public key the list is signed with, in base64; the
    /// exponent is 65537.
    ///
    /// It ships deliberately. Signing protects the list against being edited,
    /// not against being read.
    /// </summary>
    private const string PUBLIC_KEY_MODULUS_BASE64 =
        "td0YND9zDm46UuHrDQWwWahdYhsHkMOEXSxZXxPUtF1j/eQO77GMWE0Lp3FTKd1IbW6CPq1lsKJtSRs8I9Hbl4IUWg24c5jyVDM0wpymOCzajaKeKSPeh5ChVP9y1+KPgovKghWdHHyzeWBhGsNC//Y24HA2Sjkt8wezZTaNh8UeRS2oVwUGyH64YFUO8XYSnQIVXkEtP2tdpxTwPLwQHyp9dBEoY+Bs06WqKouqWpmAlABpsVl/fU9rPSaOLmJChCouh4ZKWNDRrmkgPAKN1oNAY9JfkCdK+O9zl6c1UjFujJvTa5ix3zf+Z7ymYuNlC6D9Jk5tK7GjbDrTo660Ew==";

    /// <summary>
    /// In seconds, as UnityWebRequest.timeout expects, unlike TryFetchBlocking's milliseconds.
    /// </summary>
    private const int FETCH_TIMEOUT_SECONDS = 5;

    /// <summary>
    /// Only IsStale reads this; a list past it still applies.
    /// </summary>
    private const int STALE_AFTER_DAYS = 30;

    /// <summary>
    /// The list as this session has it: the cached copy at start-up, replaced
    /// by anything fetched since. Null until one of those produces a list.
    /// </summary>
    private static ModTrustList.Payload current;

    /// <summary>
    /// Keeps two Fetch coroutines from running at once.
    /// </summary>
    private static bool fetching;

    /// <summary>Raised whenever a different list takes effect.</summary>
    public static event Action OnChanged;

    [Serializable]
    public class BlockedEntry
    {
        public string id;
        public string hash;
        public string reason;
    }

    [Serializable]
    public class VerifiedEntry
    {
        public string id;
        public string hash;
    }

    [Serializable]
    public class WorkshopEntry
    {
        public string id;
        public string reason;
    }

    [Serializable]
    public class PublisherEntry
    {
        public string steamId;
        public string reason;
    }

    [Serializable]
    public class FileEntry
    {
        public string hash;
        public string reason;
    }

    [Serializable]
    public class AuthorEntry
    {
        public string author;
        public string reason;
    }

    [Serializable]
    public class KillSwitch
    {
        public bool allMods;
        public bool exceptVerified;
        public string message;
    }

    [Serializable]
    public class Payload
    {
        public string issued;
        public List<BlockedEntry> blocked = new List<BlockedEntry>();
        public List<VerifiedEntry> verified = new List<VerifiedEntry>();
        public List<WorkshopEntry> blockedWorkshopItems = new List<WorkshopEntry>();
        public List<PublisherEntry> blockedPublishers = new List<PublisherEntry>();
        public List<FileEntry> blockedFiles = new List<FileEntry>();
        public List<AuthorEntry> blockedAuthors = new List<AuthorEntry>();
        /// <summary>
        /// These defaults mean a list with no killSwitch pauses nothing.
        /// </summary>
        public KillSwitch killSwitch = new KillSwitch();
    }

    [Serializable]
    private class Envelope
    {
        /// <summary>
        /// Base64 of the exact bytes that were signed, so reformatting the outer JSON cannot alter
        /// what is verified.
        /// </summary>
        public string payload;
        public string signature;
    }

    /// <summary>Whether a trustworthy public key is configured at all.</summary>
    public static bool IsConfigured
    {
        // False only when the modulus constant is empty, which turns off fetching, caching and the
        // list's checks.
        get { return !string.IsNullOrEmpty(PUBLIC_KEY_MODULUS_BASE64); }
    }

    /// <summary>The loaded or fetched list, if there is one.</summary>
    public static bool HasList
    {
        get { return current != null; }
    }

    /// <summary>When the list says it was written, if there is one to read.</summary>
    public static DateTime? Issued
    {
        get { return current == null ? null : ParseIssued(current.issued); }
    }

    /// <summary>
    /// Whether the list now in effect is a developer one loaded without a
    /// signature. Shown so an unsigned list is never mistaken for the
    /// project's; cleared the next time a signed one is accepted.
    /// </summary>
    public static bool IsUnsignedDevList { get; private set; }

    /// <summary>Details of the last fetch failure, for diagnostics only.</summary>
    public static string LastFetchError { get; private set; }

    private static string CachePath
    {
        get { return Path.Combine(Application.persistentDataPath, "mod-trust-list.json"); }
    }

    /// <summary>
    /// Load the cached list, if there is one, before games start.
    ///
    /// This is what keeps the list working when the network is down: the game
    /// keeps the last signed copy it accepted rather than forgetting it. A
    /// cached payload is accepted without fetching, so a player who has been
    /// online once still has the last list, kill switch included, offline.
    /// </summary>
    public static void LoadCache()
    {
        // Once per session, so a list fetched later is not replaced by a second cache load.
        if (cacheLoaded) { return; }
        cacheLoaded = true;

        if (!IsConfigured)
        {
            Debug.Log("[ModTrustList] No public key configured; the remote list is disabled.");
            return;
        }

        try
        {
            if (File.Exists(CachePath))
            {
                ModTrustList.Payload loaded;
                string rejection;
                // The cache holds the whole signed envelope, so it is verified again on every
                // load, and an edited file is rejected here.
                if (TryParse(File.ReadAllText(CachePath), true, out loaded, out rejection))
                {
                    current = loaded;
                    Debug.Log($"[ModTrustList] Cached list issued {loaded.issued}: {loaded.blocked.Count} blocked, {loaded.verified.Count} verified{(loaded.killSwitch != null && loaded.killSwitch.allMods ? ", kill switch ON" : "")}");
                }
                else
                {
                    Debug.LogWarning($"[ModTrustList] Cached list rejected ({rejection}); deleting it.");
                    // Deleted so a bad cache is not read and warned about again on each start-up.
                    File.Delete(CachePath);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[ModTrustList] Could not read the cached list: {e.Message}");
        }
    }

    private static bool cacheLoaded;

    /// <summary>
    /// Fetch the list in the background and apply it when it arrives.
    ///
    /// Nothing here blocks start-up or an already started run: a player who is
    /// offline, or behind a filter that is slow rather than absent, still gets
    /// their reviewed mods, and one who comes back online later gets the newer
    /// list applied mid-session.
    /// </summary>
    public static IEnumerator Fetch()
    {
        if (!IsConfigured)
        {
            yield break;
        }

        if (fetching) { yield break; }
        fetching = true;

        using (var request = UnityWebRequest.Get(URL))
        {
            request.timeout = FETCH_TIMEOUT_SECONDS;

            yield return request.SendWebRequest();

            // Cleared before the result is checked, so a failed request does not block a later
            // fetch.
            fetching = false;

            if (request.result != UnityWebRequest.Result.Success)
            {
                // Reported rather than retried: a player with no connection
                // runs the cached or empty list, and the next launch tries
                // again.
                LastFetchError = request.error;
                Debug.Log($"[ModTrustList] Fetch failed ({request.error}); keeping the cached list.");
                yield break;
            }

            // Apply does all the checking; a rejected or older list leaves the current one in
            // effect.
            Apply(request.downloadHandler.text, true);
        }
    }

    /// <summary>Validate a downloaded list and apply it if it is newer.</summary>
    private static void Apply(string json, bool fromNetwork)
    {
        ModTrustList.Payload loaded;
        string rejection;
        if (!TryParse(json, true, out loaded, out rejection))
        {
            LastFetchError = rejection;
            Debug.LogWarning($"[ModTrustList] Fetched list rejected: {rejection}");
            return;
        }

        // A signed list with no parsable date is still refused, because it cannot be ordered
        // against the list in effect.
        var issued = ParseIssued(loaded.issued);
        if (issued == null)
        {
            LastFetchError = "missing issued date";
            Debug.LogWarning("[ModTrustList] Fetched list has no valid 'issued' date; ignored.");
            return;
        }

        // An old answer must not replace a newer one, or a stale edge cache
        // could roll back the list already in effect.
        if (current != null && Issued is DateTime existing && issued.Value <= existing)
        {
            // Equal dates count as not newer, so fetching the list already in effect changes
            // nothing and raises no OnChanged.
            Debug.Log("[ModTrustList] Fetched list is not newer than the cached one; nothing to do.");
            LastFetchError = null;
            return;
        }

        try
        {
            // The raw envelope is cached, not the parsed payload, so LoadCache can verify it
            // again. If the write fails, the list still applies for this session.
            File.WriteAllText(CachePath, json);
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[ModTrustList] Could not cache the list: {e.Message}");
        }

        current = loaded;
        // Only a signed list reaches here, so the unsigned marker is cleared.
        IsUnsignedDevList = false;
        LastFetchError = null;

        Debug.Log($"[ModTrustList] {(fromNetwork ? "Fetched" : "Loaded")} list issued {loaded.issued}: {loaded.blocked.Count} blocked, {loaded.verified.Count} verified{(loaded.killSwitch != null && loaded.killSwitch.allMods ? ", kill switch ON" : "")}");

        // Raised after current is set, so handlers read the new list.
        OnChanged?.Invoke();
    }

    /// <summary>
    /// Replace the list with one read from a developer file, without a
    /// signature, so the pipeline can be tested and a kill switch inspected.
    /// Only allowed with devMode on.
    ///
    /// Caching it would replace whatever was there with a file nobody signed,
    /// so it lasts until the next start-up's cache load.
    /// </summary>
    [ModRestricted("loader-target", "replaces the trust list")]
    public static bool LoadUnsigned(string path, out string error)
    {
        ModLoader.RequireNoMod("replace the trust list");
        error = null;

        // Refused when there is no PlayerStore at all, as well as when devMode is off.
        if (!PlayerStore.HasInstance || !PlayerStore.Instance.devMode)
        {
            error = "devMode is off";

            return false;
        }

        try
        {
            var payload = JsonUtility.FromJson<Payload>(File.ReadAllText(path));
            if (payload == null)
            {
                error = "not a payload";

                return false;
            }

            // Without this, a file missing one of the lists would leave it null and Check would
            // throw while iterating it.
            Normalize(payload);

            // No issued check here: the developer list replaces whatever is in effect, older or
            // not.
            current = payload;

            // Not cached: the next start-up falls back to the signed cache.
            IsUnsignedDevList = true;

            OnChanged?.Invoke();

            return true;
        }
        catch (Exception e)
        {
            error = e.Message;

            return false;
        }
    }

    /// <summary>
    /// What the list says about this mod version, considered with its origin.
    /// </summary>
    public static ModListVerdict Check(string id, ModFingerprint fingerprint, ulong workshopId, ulong ownerSteamId, out string reason)
    {
        // With no author the author list cannot match, but every other check still runs.
        return Check(id, null, fingerprint, workshopId, ownerSteamId, out reason);
    }

    public static ModListVerdict Check(
        string id, string author, ModFingerprint fingerprint,
        ulong workshopId, ulong ownerSteamId, out string reason)
    {
        reason = null;

        // With no list or no fingerprint, nothing is blocked or verified. The kill switch is
        // judged separately by IsPaused.
        if (current == null || fingerprint == null)
        {
            return ModListVerdict.None;
        }

        string combined = fingerprint.Combined;

        // A blocked file is matched by its own hash, which nothing else
        // compares: restaging under a new id or author leaves it unchanged.
        foreach (var entry in current.blockedFiles)
        {
            // Entries without a hash are skipped, so an empty hash never matches a file.
            if (entry == null || string.IsNullOrEmpty(entry.hash)) { continue; }

            foreach (var file in fingerprint.Files)
            {
                // Compared case-insensitively, so upper- or lower-case hex in the list both match.
                if (string.Equals(entry.hash, file.Item2, StringComparison.OrdinalIgnoreCase))
                {
                    reason = entry.reason ?? "";

                    return ModListVerdict.Blocked;
                }
            }
        }

        string authorKey = AuthorKey(author);
        // An author that normalizes to nothing is never looked up, so a mod declaring no author
        // cannot hit an entry whose name is blank.
        if (authorKey.Length > 0)
        {
            foreach (var entry in current.blockedAuthors)
            {
                if (entry == null || AuthorKey(entry.author) != authorKey) { continue; }

                reason = entry.reason ?? "";

                return ModListVerdict.Blocked;
            }
        }

        // Versioned first: blocking one identity on what it was at the time
        // stops the file it was, without catching the author's legitimate
        // next upload.
        foreach (var entry in current.blocked)
        {
            if (entry == null || entry.id != id) { continue; }

            // "*" matches every version of the id.
            if (entry.hash == "*"
                || string.Equals(entry.hash, combined, StringComparison.OrdinalIgnoreCase))
            {
                reason = entry.reason ?? "";

                return ModListVerdict.Blocked;
            }
        }

        // Zero means no Workshop item, so nothing is looked up.
        if (workshopId != 0)
        {
            string key = workshopId.ToString(CultureInfo.InvariantCulture);

            foreach (var entry in current.blockedWorkshopItems)
            {
                if (entry == null || entry.id != key) { continue; }

                reason = entry.reason ?? "";

                return ModListVerdict.Blocked;
            }
        }

        // Zero means no known owner, so nothing is looked up.
        if (ownerSteamId != 0)
        {
            string key = ownerSteamId.ToString(CultureInfo.InvariantCulture);

            foreach (var entry in current.blockedPublishers)
            {
                if (entry == null || entry.steamId != key) { continue; }

                reason = entry.reason ?? "";

                return ModListVerdict.Blocked;
            }
        }

        // Checked last, so any block above wins over a verification of the same mod.
        foreach (var entry in current.verified)
        {
            if (entry == null || entry.id != id) { continue; }

            if (entry.hash == "*"
                || string.Equals(entry.hash, combined, StringComparison.OrdinalIgnoreCase))
            {
                return ModListVerdict.Verified;
            }
        }

        return ModListVerdict.None;
    }

    /// <summary>
    /// The declared capabilities that only a verified Workshop mod may hold.
    ///
    /// Empty for anything not from the Workshop, for a verified mod, and when
    /// nothing is declared.
    /// </summary>
    public static List<string> NeedsVerificationFor(
        ModSource source, IEnumerable<string> declared, ModListVerdict verdict)
    {
        var needed = new List<string>();

        // Only Workshop mods without a Verified verdict can need anything.
        if (source != ModSource.Workshop || verdict == ModListVerdict.Verified || declared == null)
        {
            return needed;
        }

        // Keeps the ordering Order gives. An empty result means nothing needs verification.
        return ModCapability.Order(declared)
            .Where(c => Array.IndexOf(VerifiedOnlyCapabilities, c) >= 0)
            .ToList();
    }

    /// <summary>
    /// Fetch the list synchronously at start-up, within the given time limit,
    /// and apply it. Returns whether a different list took effect.
    /// </summary>
    [ModRestricted("loader-target", "stalls the game on the network")]
    public static bool TryFetchBlocking(int timeoutMilliseconds)
    {
        ModLoader.RequireNoMod("fetch the trust list synchronously");

        if (!IsConfigured)
        {
            return false;
        }

        try
        {
            var request = (HttpWebRequest)WebRequest.Create(URL);
            request.Method = "GET";
            // Timeout covers getting the response and ReadWriteTimeout covers reads, so the whole
            // call can run past timeoutMilliseconds.
            request.Timeout = timeoutMilliseconds;
            request.ReadWriteTimeout = timeoutMilliseconds;
            request.UserAgent = "ProbablyStolen-ModTrustList";

            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                if (stream == null)
                {
                    return false;
                }

                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    string json = reader.ReadToEnd();
                    // Compared after Apply. A rejected, undated or not-newer list leaves issued
                    // unchanged and the call returns false. With no list before, any accepted list
                    // returns true.
                    string previous = current?.issued;

                    Apply(json, true);

                    return current != null && current.issued != previous;
                }
            }
        }
        catch (Exception e)
        {
            // Any failure, a timeout included, leaves the cached list in effect.
            LastFetchError = e.Message;
            Debug.Log($"[ModTrustList] Start-up fetch skipped ({e.GetType().Name}: {e.Message}); keeping the cached list.");
            return false;
        }
    }

    /// <summary>How long ago the list in effect was issued, if it says.</summary>
    public static double? CacheAgeHours
    {
        get
        {
            var issued = Issued;
            if (issued == null) { return null; }
            // Negative when the issued date is ahead of this machine's clock.
            return (DateTime.UtcNow - issued.Value).TotalHours;
        }
    }

    /// <summary>
    /// The form an author name is compared in: NFKC normalized, without
    /// whitespace or format characters, in lower case.
    /// </summary>
    public static string AuthorKey(string author)
    {
        if (string.IsNullOrEmpty(author)) { return ""; }

        string normalized = author;
        try
        {
            // Fullwidth letters fold to plain ones here, for example "Ａｂ" becomes "Ab", and the
            // loop below lowers it to "ab".
            normalized = author.Normalize(NormalizationForm.FormKC);
        }
        catch (Exception)
        {
            // A string that cannot be normalized is compared as it is.
        }

        var key = new StringBuilder(normalized.Length);
        foreach (char c in normalized)
        {
            // Drops spaces and format characters such as a zero-width space, so "a b" and "a" +
            // U+200B + "b" both give "ab".
            if (!char.IsWhiteSpace(c) && char.GetUnicodeCategory(c) != UnicodeCategory.Format)
            {
                key.Append(char.ToLowerInvariant(c));
            }
        }

        return key.ToString();
    }

    public static readonly bool WORKSHOP_VERIFIED_ONLY_CAPABILITIES = false;

    /// <summary>Capabilities that only a verified Workshop mod may hold.</summary>
    public static readonly string[] VerifiedOnlyCapabilities = { "files", "network" };

    /// <summary>Whether the kill switch stops a mod with this verdict.</summary>
    public static bool IsPaused(ModListVerdict verdict)
    {
        // No list, or no switch set, means nothing is paused.
        if (current == null || current.killSwitch == null || !current.killSwitch.allMods)
        {
            return false;
        }

        // With exceptVerified off, every mod is paused. With it on, only mods whose verdict is not
        // Verified are paused.
        return !current.killSwitch.exceptVerified || verdict != ModListVerdict.Verified;
    }

    /// <summary>Whether the list currently says to stop everything.</summary>
    public static bool KillSwitchActive
    {
        get { return current != null && current.killSwitch != null && current.killSwitch.allMods; }
    }

    /// <summary>
    /// The list's instruction to the player during an incident: one sentence
    /// that ships with the switch and says what it stopped and where the fix
    /// is. Empty when the list sends none, in which case the screen explains
    /// the switch itself.
    /// </summary>
    public static string KillSwitchMessage
    {
        get { return current != null && current.killSwitch != null ? current.killSwitch.message ?? "" : ""; }
    }

    /// <summary>
    /// Whether the list is old enough that the player should know.
    /// A stale list still applies: refusing everything after a bad night
    /// would break the game for everyone who cannot reach the list.
    /// </summary>
    public static bool IsStale
    {
        get
        {
            if (!IsConfigured) { return false; }
            var issued = Issued;
            // A list without a date counts as stale only once a fetch has failed, so a first fetch
            // still in flight is not reported.
            if (issued == null) { return LastFetchError != null; }
            // Strictly more than 30 days: 30.5 days is stale, exactly 30 is not.
            return (DateTime.UtcNow - issued.Value).TotalDays > STALE_AFTER_DAYS;
        }
    }

    private static bool TryParse(
        string json, bool requireSignature, out ModTrustList.Payload payload, out string error)
    {
        payload = null;
        error = null;

        ModTrustList.Envelope envelope;
        try
        {
            // Malformed text throws here. A missing field leaves the payload empty, which is
            // caught next.
            envelope = JsonUtility.FromJson<Envelope>(json);
        }
        catch (Exception e)
        {
            error = "not JSON: " + e.Message;
            return false;
        }
        if (envelope == null || string.IsNullOrEmpty(envelope.payload))
        {
            error = "no payload";
            return false;
        }

        byte[] bytes;
        try
        {
            bytes = Convert.FromBase64String(envelope.payload);
        }
        catch (FormatException)
        {
            error = "payload is not base64";
            return false;
        }

        if (requireSignature)
        {
            if (string.IsNullOrEmpty(envelope.signature))
            {
                error = "no signature";
                return false;
            }
            byte[] signature;
            try
            {
                signature = Convert.FromBase64String(envelope.signature);
            }
            catch (FormatException)
            {
                error = "signature is not base64";
                return false;
            }
            // Checked over the decoded bytes before any of them are parsed.
            if (!Verify(bytes, signature))
            {
                error = "signature does not verify";
                return false;
            }
        }

        // What is read is the JSON of the object that was signed, not a
        // second copy of it: nothing outside the signed bytes is read.
        try
        {
            payload = JsonUtility.FromJson<Payload>(Encoding.UTF8.GetString(bytes));
        }
        catch (Exception e)
        {
            error = "payload is not a list: " + e.Message;
            return false;
        }
        if (payload == null)
        {
            error = "empty payload";
            return false;
        }

        // Leaves every list and the killSwitch non-null for Check, Describe and the kill switch
        // properties.
        Normalize(payload);

        return true;
    }

    private static void Normalize(ModTrustList.Payload payload)
    {
        payload.blocked = payload.blocked ?? new List<BlockedEntry>();
        payload.verified = payload.verified ?? new List<VerifiedEntry>();
        payload.blockedWorkshopItems = payload.blockedWorkshopItems ?? new List<WorkshopEntry>();
        payload.blockedPublishers = payload.blockedPublishers ?? new List<PublisherEntry>();
        payload.blockedFiles = payload.blockedFiles ?? new List<FileEntry>();
        payload.blockedAuthors = payload.blockedAuthors ?? new List<AuthorEntry>();
        payload.killSwitch = payload.killSwitch ?? new KillSwitch();
    }

    private static bool Verify(byte[] data, byte[] signature)
    {
        try
        {
            using (var rsa = RSA.Create())
            {
                // The exponent is big-endian 1, 0, 1, which is 65537.
                rsa.ImportParameters(new RSAParameters
                {
                    Modulus = Convert.FromBase64String(PUBLIC_KEY_MODULUS_BASE64),
                    Exponent = new byte[] { 1, 0, 1 }
                });

                // PKCS#1 v1.5 over SHA-256. A list signed any other way fails here.
                return rsa.VerifyData(
                    data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }
        catch (Exception e)
        {
            // A key that cannot be imported makes every list fail verification rather than pass
            // it.
            Debug.LogWarning($"[ModTrustList] Signature check failed to run: {e.Message}");
            return false;
        }
    }

    private static DateTime? ParseIssued(string text)
    {
        if (string.IsNullOrEmpty(text)) { return null; }
        // A date without an offset is taken as UTC and one with an offset is converted to UTC, so
        // it compares correctly with DateTime.UtcNow and with other lists.
        return DateTime.TryParse(
            text, CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var parsed)
            ? parsed
            : null;
    }

    public static string Describe()
    {
        if (!IsConfigured) { return "remote list disabled (no public key)"; }
        if (current == null)
        {
            return "no list yet" + (LastFetchError != null ? " (last fetch: " + LastFetchError + ")" : "");
        }
        return $"issued {current.issued}, {current.blocked.Count} blocked, {current.blockedWorkshopItems.Count} blocked Workshop item(s), {current.blockedPublishers.Count} blocked publisher(s), {current.blockedFiles.Count} blocked file(s), {current.blockedAuthors.Count} blocked author(s), {current.verified.Count} verified, kill switch {(KillSwitchActive ? "ON" : "off")}{(IsUnsignedDevList ? ", UNSIGNED DEV LIST" : "")}{(LastFetchError != null ? ", last fetch: " + LastFetchError : "")}";
    }
}
