using System;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;

/// <summary>
/// Steam Workshop integration for the mod manager: subscription and install state of Workshop
/// items, the install callback (<see cref="OnItemInstalled"/>), item-details queries (preview art,
/// votes, creation dates, owners), unsubscribing, and opening Workshop pages.
/// </summary>
public static class ModWorkshop
{
    /// <summary>App id of the Workshop's owning app.</summary>
    public const uint MAIN_APP_ID = 4348910;

    /// <summary>The app's Workshop Community Hub.</summary>
    public const string HUB_URL = "https://steamcommunity.com/app/4348910/workshop/";

    /// <summary>Raised (on the main thread) when a mod Workshop item finishes installing; the
    /// file exists on disk and will be loaded at the next restart.</summary>
    public static event Action<ulong> OnItemInstalled;

    /// <summary>
    /// Kept in static fields so the callback objects stay referenced for the whole session.
    /// </summary>
    private static Callback<ItemInstalled_t> itemInstalledCallback;
    private static Callback<DownloadItemResult_t> downloadResultCallback;
    private static CallResult<RemoteStorageUnsubscribePublishedFileResult_t> unsubscribeResult;
    private static Action<bool> pendingUnsubscribe;
    /// <summary>
    /// A set, so an item seen on several scans counts once toward PendingDownloads.
    /// </summary>
    private static readonly HashSet<ulong> pendingDownloads = new HashSet<ulong>();

    // Metadata (preview art, vote/creation dates) comes from ISteamUGC item-details queries.
    private static readonly Queue<PublishedFileId_t[]> detailsBatches = new Queue<PublishedFileId_t[]>();
    /// <summary>
    /// An id sits in at most one of these two sets. Ids from a failed query end in neither, so a
    /// later request retries them.
    /// </summary>
    private static readonly HashSet<ulong> detailsPending = new HashSet<ulong>();
    private static readonly HashSet<ulong> detailsDone = new HashSet<ulong>();
    private static readonly Dictionary<ulong, string> previewUrls = new Dictionary<ulong, string>();
    private static readonly Dictionary<ulong, ItemStats> itemStats = new Dictionary<ulong, ItemStats>();

    /// <summary>Raised (on the main thread) when item-details results (preview art, stats) arrive;
    /// listeners re-query <see cref="TryGetPreviewUrl"/>/<see cref="TryGetStats"/>.</summary>
    public static event Action OnDetailsUpdated;

    /// <summary>
    /// Fetch preview URLs and stats for the given items (batched, 50 per query). Idempotent:
    /// items already fetched or in flight are skipped, so this is safe on every rebuild.
    /// </summary>
    public static void RequestDetails(IEnumerable<ulong> publishedFileIds)
    {
        if (!IsAvailable) return;
        var fresh = new List<PublishedFileId_t>();
        foreach (ulong id in publishedFileIds)
        {
            // Id 0 is skipped. Add returns false for ids already in flight, which also drops
            // duplicates within this call.
            if (id == 0 || detailsDone.Contains(id) || !detailsPending.Add(id)) continue;
            fresh.Add(new PublishedFileId_t(id));
        }
        // Split into queries of at most 50 ids: 120 fresh ids become batches of 50, 50 and 20.
        for (int i = 0; i < fresh.Count; i += 50)
            detailsBatches.Enqueue(fresh.GetRange(i, Math.Min(50, fresh.Count - i)).ToArray());
        // Starts a query only if none is running; otherwise the queue drains from
        // FinishDetailsBatch.
        SendNextDetailsBatch();
    }

    /// <summary>True while details for this item have been requested but not yet returned.</summary>
    public static bool IsDetailsPending(ulong publishedFileId)
    {
        return detailsPending.Contains(publishedFileId);
    }

    /// <summary>True once details for this item have been fetched (with or without preview/stats).</summary>
    public static bool HasDetails(ulong publishedFileId)
    {
        return detailsDone.Contains(publishedFileId);
    }

    public static bool TryGetPreviewUrl(ulong publishedFileId, out string url)
    {
        return previewUrls.TryGetValue(publishedFileId, out url);
    }

    public static bool TryGetStats(ulong publishedFileId, out ItemStats stats)
    {
        return itemStats.TryGetValue(publishedFileId, out stats);
    }

    public struct ItemStats
    {
        /// <summary>Creation date in UTC (Steam reports seconds since the Unix epoch).</summary>
        public DateTime createdUtc;
        public uint votesUp;
        public uint votesDown;
        public uint Ratings { get { return votesUp + votesDown; } }
    }

    // ----- Item authors (for "publisher" displays) -----

    /// <summary>
    /// Workshop item id -> publisher SteamID64, persisted (ES3 "workshopOwners"). Filled from the
    /// item-details query results.
    /// </summary>
    public const string OWNERS_ES3_KEY = "workshopOwners";

    [Serializable]
    private class OwnerStore { public List<string> entries = new List<string>(); }

    private static Dictionary<ulong, ulong> owners;
    private static bool ownersDirty;

    private static void EnsureOwners()
    {
        // Loaded lazily once. If reading fails the dictionary stays empty and lookups just miss.
        if (owners != null) return;
        owners = new Dictionary<ulong, ulong>();
        try
        {
            if (!ES3.KeyExists(OWNERS_ES3_KEY)) return;
            // Stored as a JSON list of "fileId|owner" strings because JsonUtility does not
            // serialize dictionaries.
            var store = JsonUtility.FromJson<OwnerStore>(ES3.Load<string>(OWNERS_ES3_KEY));
            if (store == null || store.entries == null) return;
            foreach (string entry in store.entries)
            {
                string[] parts = entry.Split('|');
                ulong fileId, owner;
                // Entries not made of two parsable numbers are skipped without a warning.
                if (parts.Length == 2 && ulong.TryParse(parts[0], out fileId) && ulong.TryParse(parts[1], out owner))
                    owners[fileId] = owner;
            }
        }
        catch (Exception e) { Debug.LogWarning("[ModWorkshop] Could not read the owner cache: " + e.Message); }
    }

    private static void SaveOwners()
    {
        try
        {
            var store = new OwnerStore();
            // Each pair becomes one string, e.g. file 42 owned by 7 is stored as "42|7".
            foreach (var pair in owners) store.entries.Add(pair.Key + "|" + pair.Value);
            ES3.Save<string>(OWNERS_ES3_KEY, JsonUtility.ToJson(store));
        }
        catch (Exception e) { Debug.LogWarning("[ModWorkshop] Could not save the owner cache: " + e.Message); }
    }

    public static bool TryGetOwner(ulong publishedFileId, out ulong ownerSteamId)
    {
        EnsureOwners();
        return owners.TryGetValue(publishedFileId, out ownerSteamId);
    }

    // ----- Item details queries (ISteamUGC request/call-result) -----

    private static CallResult<SteamUGCQueryCompleted_t> detailsResult;
    private static PublishedFileId_t[] detailsInFlight;

    private static void SendNextDetailsBatch()
    {
        // Only one query at a time; a non-null detailsInFlight marks it as running.
        if (detailsInFlight != null || detailsBatches.Count == 0) return;
        detailsInFlight = detailsBatches.Dequeue();
        UGCQueryHandle_t handle = SteamUGC.CreateQueryUGCDetailsRequest(detailsInFlight, (uint)detailsInFlight.Length);
        // Failure paths still finish the batch so the queue keeps moving and the ids can be
        // requested again.
        if (handle == UGCQueryHandle_t.Invalid) { FinishDetailsBatch(false); return; }
        SteamAPICall_t call = SteamUGC.SendQueryUGCRequest(handle);
        if (call == SteamAPICall_t.Invalid)
        {
            SteamUGC.ReleaseQueryUGCRequest(handle);
            FinishDetailsBatch(false);
            return;
        }
        // Created once and reused; Set switches it to the new call.
        if (detailsResult == null)
            detailsResult = CallResult<SteamUGCQueryCompleted_t>.Create(OnDetailsReceived);
        detailsResult.Set(call);
    }

    private static void OnDetailsReceived(SteamUGCQueryCompleted_t data, bool ioFailure)
    {
        bool ok = !ioFailure && data.m_eResult == EResult.k_EResultOK;
        if (ok)
        {
            for (uint i = 0; i < data.m_unNumResultsReturned; i++)
            {
                SteamUGCDetails_t details;
                if (!SteamUGC.GetQueryUGCResult(data.m_handle, i, out details)) continue;
                string preview;
                // 256 is the buffer size passed for the URL. Items without a preview get no entry.
                if (SteamUGC.GetQueryUGCPreviewURL(data.m_handle, i, out preview, 256) && !string.IsNullOrEmpty(preview))
                    previewUrls[details.m_nPublishedFileId.m_PublishedFileId] = preview;
                // Stats are stored only for an OK item result with a creation time. The id still
                // counts as done when the batch succeeded.
                if (details.m_eResult == EResult.k_EResultOK && details.m_rtimeCreated != 0)
                {
                    itemStats[details.m_nPublishedFileId.m_PublishedFileId] = new ItemStats
                    {
                        createdUtc = DateTimeOffset.FromUnixTimeSeconds(details.m_rtimeCreated).UtcDateTime,
                        votesUp = details.m_unVotesUp,
                        votesDown = details.m_unVotesDown
                    };
                }
                if (details.m_ulSteamIDOwner != 0)
                {
                    EnsureOwners();
                    owners[details.m_nPublishedFileId.m_PublishedFileId] = details.m_ulSteamIDOwner;
                    ownersDirty = true;
                }
            }
            // Owners are written once per batch, not once per item.
            if (ownersDirty) { ownersDirty = false; SaveOwners(); }
        }
        else Debug.LogWarning("[ModWorkshop] Item details query failed: " + (ioFailure ? "IO failure" : data.m_eResult.ToString()));
        // The handle is released on success and on failure alike.
        SteamUGC.ReleaseQueryUGCRequest(data.m_handle);
        FinishDetailsBatch(ok);
    }

    private static void FinishDetailsBatch(bool ok)
    {
        // On failure the ids leave pending without being marked done. The event fires either way
        // so listeners can clear their waiting state.
        foreach (PublishedFileId_t id in detailsInFlight)
        {
            detailsPending.Remove(id.m_PublishedFileId);
            if (ok) detailsDone.Add(id.m_PublishedFileId);
        }
        detailsInFlight = null;
        if (OnDetailsUpdated != null) OnDetailsUpdated();
        SendNextDetailsBatch();
    }

    /// <summary>Number of downloads requested but not yet finished this session.</summary>
    public static int PendingDownloads { get { return pendingDownloads.Count; } }

    /// <summary>True once Steam is up (SteamManager initialized).</summary>
    public static bool IsAvailable { get { return SteamManager.Initialized; } }

    /// <summary>The item's Workshop page.</summary>
    public static string ItemPageUrl(ulong publishedFileId)
    {
        return "https://steamcommunity.com/sharedfiles/filedetails/?id=" + publishedFileId;
    }

    /// <summary>
    /// The user's subscribed items that are installed on disk. Subscribed-but-missing items
    /// are queued for download unless Steam is already downloading them.
    /// </summary>
    public static List<(ulong, string)> GetInstalledItems()
    {
        var items = new List<(ulong, string)>();
        if (!IsAvailable) return items;
        uint count = SteamUGC.GetNumSubscribedItems(false);
        if (count == 0) return items;
        var ids = new PublishedFileId_t[count];
        uint filled = SteamUGC.GetSubscribedItems(ids, count, false);
        // Uses the number actually filled, which can be lower than count.
        for (int i = 0; i < filled; i++)
        {
            PublishedFileId_t id = ids[i];
            uint state = SteamUGC.GetItemState(id);
            string folder;
            ulong bytesOnDisk;
            uint timestamp;
            // Installed means the flag is set, install info is returned and the folder exists;
            // anything short of that is treated as not installed.
            if ((state & (uint)EItemState.k_EItemStateInstalled) != 0
                && SteamUGC.GetItemInstallInfo(id, out bytesOnDisk, out folder, 1024, out timestamp)
                && Directory.Exists(folder))
                items.Add((id.m_PublishedFileId, folder));
            else
            {
                // Subscribed but not (yet) installed: ask for the download and remember it.
                if ((state & ((uint)EItemState.k_EItemStateDownloading | (uint)EItemState.k_EItemStateDownloadPending)) == 0)
                    SteamUGC.DownloadItem(id, true);
                pendingDownloads.Add(id.m_PublishedFileId);
                Debug.Log("[ModWorkshop] Item " + id.m_PublishedFileId + " is subscribed but not installed yet; downloading.");
            }
        }
        return items;
    }

    /// <summary>
    /// Hook <see cref="OnItemInstalled"/> without polling: ItemInstalled_t fires when Steamworks
    /// finishes writing an item to disk. Safe to call repeatedly.
    /// </summary>
    public static void EnsureCallbacks()
    {
        // itemInstalledCallback guards both callbacks because they are always created together.
        if (!IsAvailable || itemInstalledCallback != null) return;
        itemInstalledCallback = Callback<ItemInstalled_t>.Create(OnSteamItemInstalled);
        downloadResultCallback = Callback<DownloadItemResult_t>.Create(OnSteamDownloadResult);
    }

    private static void OnSteamItemInstalled(ItemInstalled_t data)
    {
        // Ignores items that belong to other apps.
        if (data.m_unAppID.m_AppId != MAIN_APP_ID) return;
        Debug.Log("[ModWorkshop] Item " + data.m_nPublishedFileId.m_PublishedFileId
            + " installed (restart required to load it).");
        // Installed mods load only at startup, so a restart is flagged before listeners hear of
        // the install.
        ModLoader.MarkRestartRequired();
        if (OnItemInstalled != null) OnItemInstalled(data.m_nPublishedFileId.m_PublishedFileId);
    }

    private static void OnSteamDownloadResult(DownloadItemResult_t data)
    {
        if (data.m_unAppID.m_AppId != MAIN_APP_ID) return;
        if (data.m_eResult != EResult.k_EResultOK)
            Debug.LogWarning("[ModWorkshop] Download of item " + data.m_nPublishedFileId.m_PublishedFileId
                + " failed: " + data.m_eResult);
        // Failed downloads also leave the pending set. The event fires only if the id was being
        // tracked.
        if (pendingDownloads.Remove(data.m_nPublishedFileId.m_PublishedFileId) && OnDownloadsChanged != null)
            OnDownloadsChanged();
    }

    /// <summary>Raised (on the main thread) when the pending-download count changes.</summary>
    public static event Action OnDownloadsChanged;

    // ----- Unsubscribe ---------------------------------------------------

    /// <summary>Unsubscribe from a Workshop item; only the player triggers this. The callback
    /// receives true once Steamworks confirms the unsubscribe.</summary>
    [ModRestricted("loader-target", "unsubscribes a Workshop item, which only the player does")]
    public static void Unsubscribe(ulong publishedFileId, Action<bool> done)
    {
        ModLoader.RequireNoMod("unsubscribe a Workshop item");
        if (!IsAvailable)
        {
            if (done != null) done(false);
            return;
        }
        // Only one unsubscribe at a time. The single CallResult would be set to the new call and
        // the earlier callback would never run.
        if (pendingUnsubscribe != null)
        {
            Debug.LogWarning("[ModWorkshop] An unsubscribe is already in flight");
            if (done != null) done(false);
            return;
        }
        pendingUnsubscribe = done;
        if (unsubscribeResult == null)
            unsubscribeResult = CallResult<RemoteStorageUnsubscribePublishedFileResult_t>.Create(OnUnsubscribed);
        SteamAPICall_t call = SteamUGC.UnsubscribeItem(new PublishedFileId_t(publishedFileId));
        unsubscribeResult.Set(call, null);
    }

    private static void OnUnsubscribed(RemoteStorageUnsubscribePublishedFileResult_t data, bool ioFailure)
    {
        bool ok = !ioFailure && data.m_eResult == EResult.k_EResultOK;
        if (!ok)
            Debug.LogWarning("[ModWorkshop] Unsubscribe of " + data.m_nPublishedFileId.m_PublishedFileId
                + " failed: " + (ioFailure ? "IO failure" : data.m_eResult.ToString()));
        // Cleared before invoking, so done can start another unsubscribe.
        Action<bool> done = pendingUnsubscribe;
        pendingUnsubscribe = null;
        if (done != null) done(ok);
    }

    // ----- Within-app navigation ----------------------------------------

    /// <summary>
    /// Open an item's Workshop page: in Steam's in-game overlay when it is enabled, otherwise via
    /// the default browser.
    /// </summary>
    public static void OpenItemPage(ulong publishedFileId)
    {
        OpenUrl(ItemPageUrl(publishedFileId));
    }

    /// <summary>Open the Workshop Community Hub.</summary>
    public static void OpenHub()
    {
        OpenUrl(HUB_URL);
    }

    private static void OpenUrl(string url)
    {
        // The overlay needs Steam running with the overlay enabled; otherwise the system browser
        // opens the page.
        if (SteamManager.Initialized && SteamUtils.IsOverlayEnabled())
            SteamFriends.ActivateGameOverlayToWebPage(url, EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
        else
            Application.OpenURL(url);
    }
}
