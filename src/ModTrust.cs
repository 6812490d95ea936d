using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The player's approvals, kept on the player's machine.
///
/// One record per mod, naming its identity and its exact files. It is this:
/// "I reviewed this code, from this place, these exact files, and I want it
/// to run."
/// </summary>
public static class ModTrust
{
    public const string ES3_KEY = "modTrust";

    /// <summary>
    /// Serialized whole with JsonUtility. The signature is checked against the JSON text exactly as
    /// loaded, so a store saved before a field was added still verifies.
    /// </summary>
    [Serializable] private class Store
    {
        public List<ModTrustRecord> records = new List<ModTrustRecord>();

        public List<StoppedEntry> stopped = new List<StoppedEntry>();
    }

    private static Store store = new Store();

    /// <summary>
    /// This is the live list, not a copy. Refresh and SetDeveloperMode change records reached
    /// through Get in place and then save.
    /// </summary>
    public static IReadOnlyList<ModTrustRecord> Records
    {
        get { EnsureLoaded(); return store.records; }
    }

    /// <summary>
    /// Set by EnsureLoaded when the store fails its signature check: written
    /// somewhere other than this game, or edited. Every approval has been
    /// discarded, so every mod the player had approved will show again as
    /// needing a look.
    /// </summary>
    public static bool TamperedOnLoad { get; private set; }

    /// <summary>
    /// Key for the signature of the trust store, which is kept beside it in
    /// the same ES3 file rather than inside it.
    ///
    /// Every part of an unverified store, the approvals and the stopped list
    /// with each record's developer mode, is what gives a mod power. The
    /// signature covers the whole store, not individual fields, because any
    /// amount of it is enough to grant something.
    /// </summary>
    public const string MAC_ES3_KEY = "modTrustMac";

    private static bool loaded;

    /// <summary>
    /// Read what the player has already approved.
    ///
    /// Called each start-up rather than waiting for the player to first open
    /// the Mods screen, because whether a mod is run at all depends on these
    /// records.
    /// </summary>
    public static void EnsureLoaded()
    {
        if (loaded)
        {
            return;
        }

        // Set before reading, so a store that throws is reported once and the session runs empty
        // instead of retrying on every call.
        loaded = true;

        try
        {
            if (!ES3.KeyExists(ES3_KEY))
            {
                return;
            }

            var json = ES3.Load<string>(ES3_KEY);

            var parsed = JsonUtility.FromJson<Store>(json);

            if (parsed != null && parsed.records != null)
            {
                store = parsed;
            }

            // A parsed store may lack the stopped list, and everything after this assumes it is
            // never null.
            store.stopped = store.stopped ?? new List<StoppedEntry>();

            // Checked against the text as read rather than a re-serialization, so the signature
            // matches only if neither key was touched.
            string signature = ES3.KeyExists(MAC_ES3_KEY)
                ? ES3.Load<string>(MAC_ES3_KEY)
                : null;

            if (signature == null)
            {
                // A store written before it was signed: sign it rather than
                // discard the player's records.
                Save();
            }
            else if (!string.Equals(signature, ComputeMac(json), StringComparison.Ordinal))
            {
                // The records hold what the player personally approved, so
                // they cannot be rebuilt and are dropped. The stopped list is
                // machine fact, recorded when a mod was known to be past
                // redistribution, and forgiving it would let deleting a line
                // from this file be enough to run one.
                TamperedOnLoad = true;

                Debug.LogError(
                    $"[ModTrust] The trust store does not match its signature; " +
                    $"{store.records.Count} approval(s) discarded, {store.stopped.Count} stop(s) kept. " +
                    $"Every active mod needs Review and enable.");

                store.records.Clear();

                // Re-signing the emptied store means the discard is reported on this start-up
                // only.
                Save();
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"[ModTrust] Could not read the trust store, starting empty: {e.Message}");

            // Nothing is written here; the unreadable store stays on disk until the next Save
            // replaces it.
            store = new Store();
        }
    }

    private static void Save()
    {
        // The signature is taken over this exact string, which is also the text EnsureLoaded reads
        // back and checks.
        var json = JsonUtility.ToJson(store);

        ES3.Save(ES3_KEY, json);
        ES3.Save(MAC_ES3_KEY, ComputeMac(json));
    }

    /// <summary>
    /// A signature over the store, keyed by this install rather than by a key
    /// shipped in the game. The device identifier varies per machine but is
    /// stable on one, and the data folder and product name tie it to this
    /// game, so a store cannot simply be carried across. This proves the
    /// store was written by this game rather than edited, which is all it can
    /// answer for when a mod itself can read the device identifier and write
    /// this game's files anyway.
    /// </summary>
    private static string ComputeMac(string json)
    {
        string secret = "dse-mod-trust-1|" + SafeDeviceId() + "|"
            + Application.persistentDataPath + "|" + Application.productName;

        // The secret is hashed first, so the HMAC key is always 32 bytes whatever the length of
        // the data path.
        using (var sha = SHA256.Create())
        using (var hmac = new HMACSHA256(sha.ComputeHash(Encoding.UTF8.GetBytes(secret))))
        {
            // This hex is compared ordinally with the stored signature, so its letter case must
            // stay the same between versions.
            return ModFingerprint.ToHexPublic(hmac.ComputeHash(Encoding.UTF8.GetBytes(json)));
        }
    }

    private static string SafeDeviceId()
    {
        // If the identifier cannot be read, the key still includes the data folder and product
        // name.
        try { return SystemInfo.deviceUniqueIdentifier ?? ""; }
        catch { return ""; }
    }

    public static ModTrustRecord Get(string id)
    {
        EnsureLoaded();
        // Null when the mod has no approval. Approve keeps one record per id, so Find returns that
        // one.
        return store.records.Find(r => r.id == id);
    }

    /// <summary>Write (or rewrite) the approval for a mod.</summary>
    [ModRestricted("loader-target", "writes an approval, which only the player's click does")]
    public static ModTrustRecord Approve(LoadedMod mod, ModFingerprint fingerprint, IEnumerable<string> detected)
    {
        ModLoader.RequireNoMod("write a trust record");

        EnsureLoaded();

        // Read before the old record is removed below, so developer mode can carry over to the new
        // one.
        var existing = Get(mod.Manifest.ID);

        var now = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);

        var record = new ModTrustRecord
        {
            id = mod.Manifest.ID,

            source = mod.Source.ToString(),
            workshopId = mod.WorkshopId.ToString(CultureInfo.InvariantCulture),

            manifestHash = fingerprint.ManifestHash,
            files = fingerprint.FileEntries(),
            combinedHash = fingerprint.Combined,
            folderHash = fingerprint.FolderHash,

            declared = new List<string>(ModCapability.Order(mod.Manifest.Capabilities)),
            detected = new List<string>(ModCapability.Order(detected)),

            gameVersion = Application.version,

            approvedAt = now,
            updatedAt = now,

            // Kept when the mod is re-approved after updating, so turning it
            // on does not mean doing it again for every update.
            developerMode = existing != null && existing.developerMode,

            scannerVersion = 4
        };

        // Removing first keeps at most one record per id, which Get and Revoke rely on.
        store.records.RemoveAll(r => r.id == record.id);

        store.records.Add(record);

        Save();

        return record;
    }

    /// <summary>
    /// Rewrite an existing record's fingerprints and detected capabilities
    /// without touching anything the player chose.
    ///
    /// Not the declared list, not the approval state, update the fingerprints
    /// only.
    /// </summary>
    [ModRestricted("loader-target", "rewrites an approval")]
    public static void Refresh(ModTrustRecord record, ModFingerprint fingerprint, IEnumerable<string> detected)
    {
        // No EnsureLoaded here: the record is expected to come from Get, which loads the store and
        // returns the stored object itself.
        ModLoader.RequireNoMod("rewrite a trust record");

        record.manifestHash = fingerprint.ManifestHash;
        record.files = fingerprint.FileEntries();
        record.combinedHash = fingerprint.Combined;
        record.folderHash = fingerprint.FolderHash;

        // A null list keeps the previously detected capabilities rather than clearing them.
        if (detected != null)
        {
            record.detected = new List<string>(ModCapability.Order(detected));
        }

        record.updatedAt = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);

        record.scannerVersion = 4;

        Save();
    }

    /// <summary>
    /// Remember the folder hash when the record has none or an older one.
    ///
    /// Records approved before the hash was added simply do not have one, and
    /// without this the first comparison after that change looked as though
    /// the folder had moved for no reason.
    /// </summary>
    [ModRestricted("loader-target", "rewrites an approval")]
    public static void StoreFolderHash(ModTrustRecord record, ModFingerprint fingerprint)
    {
        ModLoader.RequireNoMod("rewrite a trust record");

        // A fingerprint without a folder hash never clears a stored one, and an equal hash costs
        // no write.
        if (record == null || fingerprint.FolderHash == null || record.folderHash == fingerprint.FolderHash)
        {
            return;
        }

        record.folderHash = fingerprint.FolderHash;

        Save();
    }

    /// <summary>
    /// What the game recorded about a package it removed.
    ///
    /// Keyed by the hash of its package rather than by mod id, which the same
    /// package can change between uploads.
    /// </summary>
    [Serializable] public class StoppedEntry
    {
        public string id;
        public string hash;
        public string reason;
        public string at;
    }

    public static IReadOnlyList<StoppedEntry> Stopped
    {
        get { EnsureLoaded(); return store.stopped; }
    }

    /// <summary>
    /// Write a stop to disk, once per package.
    ///
    /// The entry must not be added twice: the list would grow without bound
    /// over a long session, and each addition is a save.
    /// </summary>
    [ModRestricted("loader-target", "records a stop, which only the game's tripwire does")]
    public static void MarkStopped(string id, string hash, string reason)
    {
        ModLoader.RequireNoMod("record a stop");

        EnsureLoaded();

        // An empty hash is never stored, matching IsStopped, which treats it as not stopped.
        // Duplicates are judged by hash alone, so a second id for the same package keeps the first
        // entry.
        if (string.IsNullOrEmpty(hash) || store.stopped.Exists(s => s.hash == hash))
        {
            return;
        }

        store.stopped.Add(new StoppedEntry
        {
            id = id,
            hash = hash,
            reason = reason,
            at = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture)
        });

        Save();
    }

    /// <summary>Whether this package was recorded as stopped.</summary>
    public static bool IsStopped(string hash, out StoppedEntry entry)
    {
        EnsureLoaded();

        // An empty or null hash always yields no entry.
        entry = string.IsNullOrEmpty(hash) ? null : store.stopped.Find(s => s.hash == hash);

        return entry != null;
    }

    /// <summary>
    /// Delete an approval: the player making a mod go back through review.
    ///
    /// Returns whether there was anything to delete.
    /// </summary>
    [ModRestricted("loader-target", "revokes an approval, which only the player or the game does")]
    public static bool Revoke(string id)
    {
        ModLoader.RequireNoMod("revoke a trust record");

        EnsureLoaded();

        // Saves only when something was removed, so revoking an unknown id costs no write.
        int removed = store.records.RemoveAll(r => r.id == id);

        if (removed > 0)
        {
            Save();
        }

        return removed > 0;
    }

    /// <summary>
    /// Turn developer mode for one mod on or off.
    ///
    /// The guard below keeps a mod from calling this itself.
    /// </summary>
    [ModRestricted("loader-target", "turns developer mode on, which only the player does")]
    public static bool SetDeveloperMode(string id, bool on)
    {
        ModLoader.RequireNoMod("change developer mode");

        // Get loads the store. Developer mode lives on an approval, so an id without one returns
        // false.
        var record = Get(id);

        if (record == null)
        {
            return false;
        }

        record.developerMode = on;

        Save();

        return true;
    }

    /// <summary>
    /// Compare what is on disk against an approved record.
    ///
    /// A different source or Workshop item is a different mod. Otherwise the
    /// per file fingerprint is compared, then the folder hash where both
    /// sides have one; records written before the folder hash existed fall
    /// back to the per file fingerprint alone.
    /// </summary>
    public static ModTrustState CompareFiles(
        ModTrustRecord record,
        ModFingerprint fingerprint,
        ModSource source,
        ulong workshopId)
    {
        if (record == null)
        {
            return ModTrustState.Unknown;
        }

        // A different place or item is a different mod, regardless of hashes.
        if (record.source != source.ToString())
        {
            // The source is stored as the enum's name, so renaming a ModSource member would turn
            // every stored record into Changed.
            return ModTrustState.Changed;
        }

        // Both sides use the invariant form; a mod not from the Workshop compares "0" with "0".
        if (record.workshopId != workshopId.ToString(CultureInfo.InvariantCulture))
        {
            return ModTrustState.Changed;
        }

        // An exact, case-sensitive comparison, unlike the list's. The stored hash must keep the
        // form ModFingerprint produces.
        if (record.combinedHash != fingerprint.Combined)
        {
            return ModTrustState.Updated;
        }

        // Records approved before the folder hash existed have none and are
        // judged by the per file fingerprint alone.
        if (record.folderHash != null
            && fingerprint.FolderHash != null
            && record.folderHash != fingerprint.FolderHash)
        {
            return ModTrustState.Updated;
        }

        return ModTrustState.Match;
    }

    /// <summary>
    /// Whether the mod's current detected capabilities are all within what
    /// was approved.
    /// </summary>
    public static bool CapabilitiesWithin(ModTrustRecord record, IEnumerable<string> detected)
    {
        // The record must not be null. True only when Undeclared reports nothing in detected
        // beyond what the record holds.
        return ModCapability.Undeclared(detected, record.detected).Count == 0;
    }
}
