using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

[ModRestricted("files", "reads, moves or copies files in the save folder")]
public static class SaveFiles
{
    public const string Index = "saves_index.es3";
    private const string HISTORY_KEY_PREFIX = "history_";
    // Sortable as text, down to the second.
    private const string HISTORY_STAMP_FORMAT = "yyyyMMdd-HHmmss";
    // A moment later an antivirus lets go of the file, so a failed read or move is tried again a few times before giving up.
    private const int IO_RETRY_ATTEMPTS = 3;
    private const int IO_RETRY_DELAY_MS = 150;
    /// <summary>
    /// Anchored at both ends. A quarantined copy, whose stem still ends in ".es3", never parses as
    /// history.
    /// </summary>
    private static readonly Regex HistoryStem = new Regex(@"^save_(\d+)_day(\d+)_(\d{8}-\d{6})$");

    // Set while the index file itself is being rebuilt, so an index read failing inside the rebuild can't start a second rebuild.
    private static bool s_healingIndex = false;

    // A save file opens with the "{" of its first JSON object.
    private const int INTEGRITY_PROBE_BYTES = 4096;

    // The player store is written first, so its cash lies near the start of a record.
    private const int HEAD_FIELDS_BYTES = 256 * 1024;
    private static readonly Regex HeadCash = new Regex(@"""playerCash"":(-?\d+)");
    private static readonly Regex HeadVersion = new Regex(@"""saveVersion"":""([^""]*)""");

    // What was recovered since the list was last asked about, for one notice at menu level.
    private static readonly List<RepairResult> recentRepairs = new List<RepairResult>();

    private class HistoryFileOnDisk
    {
        public string file;
        public string absPath;
        public int dayCount;
        public DateTime stamp;
    }

    /// <summary>
    /// A run that was repaired, both where a damaged latest save was moved aside and where an earlier day was promoted in its place.
    /// The run name lets the notice say which run it was.
    /// </summary>
    public class RepairResult
    {
        public int slotId;
        public string runName;
        public int quarantined;

        /// <summary>
        /// -1 when the slot had no intact save left and was removed from the list.
        /// </summary>
        public int promotedDay = -1;
    }

    // Every process run, before the first scene loads, so an invalid settings file is reset to defaults before anything reads it.
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void RepairSettingsFileAtStartup()
    {
        // Catches everything, so a failed check only logs and startup continues.
        try
        {
            RepairSettingsFile();
        }
        catch (Exception e)
        {
            Debug.LogError("[SaveFiles] Settings file check failed: " + e.Message);
        }
    }

    /// <summary>
    /// Moves the settings file aside when its content stopped parsing, so the game reads default settings instead of failing on every start.
    /// Unlike saves, settings hold nothing reconstructible, so there is no notice. The file is moved aside rather than deleted.
    /// </summary>
    public static bool RepairSettingsFile()
    {
        string path = new ES3Settings().FullPath;
        if (!File.Exists(path))
        {
            return false;
        }
        // The settings file gets the same shape check as a save: it has to open with "{" and end
        // with "}".
        bool damaged = !IsSaveFileIntact(path, out string reason);
        if (!damaged)
        {
            try
            {
                // This makes Easy Save load the default settings file. Content that fails to parse
                // between a sound first and last byte is caught too.
                ES3.KeyExists("__settings_integrity_probe__");
            }
            catch (Exception e)
            {
                damaged = true;
                reason = e.Message;
            }
        }
        if (!damaged)
        {
            return false;
        }
        // Same naming as QuarantineFile. A failing move propagates from here;
        // RepairSettingsFileAtStartup logs it.
        string quarantined = path + ".corrupt-" + DateTime.Now.ToString(HISTORY_STAMP_FORMAT);
        WithIORetry(() =>
        {
            if (File.Exists(quarantined))
            {
                File.Delete(quarantined);
            }
            File.Move(path, quarantined);
        });
        Debug.LogWarning($"[SaveFiles] The settings file was unreadable ({reason}); moved it to {quarantined} and continuing with default settings");
        return true;
    }

    public static string Slot(int slotId) => $"save_{slotId}.es3";

    public static string HistoryFile(int slotId, int dayCount, DateTime stamp)
        => $"save_{slotId}_day{dayCount}_{stamp.ToString(HISTORY_STAMP_FORMAT)}.es3";

    /// <summary>
    /// Whether a file name without its extension is a history entry of this game.
    /// </summary>
    public static bool IsHistoryStem(string stem, out int slotId)
        => TryParseHistoryName(stem, out slotId, out _, out _);

    public static bool TryParseHistoryName(string stem, out int slotId, out int dayCount, out DateTime stamp)
    {
        slotId = -1;
        dayCount = 0;
        stamp = DateTime.MinValue;
        Match m = HistoryStem.Match(stem);
        if (!m.Success)
        {
            return false;
        }
        // \d+ can hold more digits than an int, and int.Parse then throws OverflowException
        // instead of returning false.
        slotId = int.Parse(m.Groups[1].Value);
        dayCount = int.Parse(m.Groups[2].Value);
        // The regex only checks digit counts. A stamp that is no valid moment, such as month 13,
        // leaves stamp at DateTime.MinValue, and the name still counts as a history entry.
        DateTime.TryParseExact(m.Groups[3].Value, HISTORY_STAMP_FORMAT, System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out stamp);
        return true;
    }

    /// <summary>
    /// The save folder is the persistent data folder. Any code that opens a save file directly,
    /// such as import, must resolve a bare name through this, never build its own path.
    /// </summary>
    public static string AbsolutePath(string relativeName)
        => Path.Combine(Application.persistentDataPath, relativeName);

    public static List<SaveHistoryEntry> LoadHistory(int slotId)
    {
        // The trailing ?? covers a null stored under the key.
        List<SaveHistoryEntry> history = IndexLoad<List<SaveHistoryEntry>>(HISTORY_KEY_PREFIX + slotId, new List<SaveHistoryEntry>()) ?? new List<SaveHistoryEntry>();
        // Only a change in count is written back. A list that was merely out of order is sorted
        // again on every load.
        int before = history.Count;
        history.RemoveAll(e => e == null || string.IsNullOrEmpty(e.file) || !File.Exists(AbsolutePath(e.file)));
        // Newest first, which TrimHistory relies on when it drops from the end.
        history.Sort((a, b) => b.saveDateTime.CompareTo(a.saveDateTime));
        if (history.Count != before)
        {
            SaveHistory(slotId, history);
        }
        return history;
    }

    private static void SaveHistory(int slotId, List<SaveHistoryEntry> history)
    {
        // An empty history is stored as no key at all, which loads back as the empty default.
        if (history.Count == 0)
        {
            IndexDeleteKey(HISTORY_KEY_PREFIX + slotId);
            return;
        }
        IndexSave(HISTORY_KEY_PREFIX + slotId, history);
    }

    /// <summary>
    /// Moves the slot's current file aside to become its newest history entry, to be called right before the game overwrites the slot.
    /// Returns the history file's name, or null when the slot has nothing to rotate.
    /// </summary>
    public static string RotateIntoHistory(int slotId)
    {
        string latest = AbsolutePath(Slot(slotId));
        if (!File.Exists(latest))
        {
            return null;
        }

        SavePreviewData preview = IndexLoad<SavePreviewData>("preview_" + slotId, null);
        // Year 1 is what an unset DateTime carries, so a preview without a save moment falls back
        // to the file's last write time.
        DateTime stamp = preview != null && preview.lastSaveDateTime.Year > 1
            ? preview.lastSaveDateTime
            : File.GetLastWriteTime(latest);
        // Without a preview the file is named and listed as day 0.
        int dayCount = preview?.dayCount ?? 0;
        string historyName = HistoryFile(slotId, dayCount, stamp);
        string historyPath = AbsolutePath(historyName);
        if (File.Exists(historyPath))
        {
            // Same day, same timestamp: the newer save replaces it rather than duplicating.
            File.Delete(historyPath);
        }
        File.Move(latest, historyPath);

        List<SaveHistoryEntry> history = LoadHistory(slotId);
        // The entry whose name was just reused survives LoadHistory, since its file exists again.
        // It is removed here before the new one goes in front.
        history.RemoveAll(e => e.file == historyName);
        history.Insert(0, new SaveHistoryEntry
        {
            file = historyName,
            dayCount = dayCount,
            credit = preview?.credit ?? 0,
            saveDateTime = stamp,
            version = preview?.version ?? ""
        });
        // One day fewer than SaveHistoryDays is kept here; the remaining day is the slot file the
        // game writes next. With 5, the four newest earlier files stay.
        TrimHistory(history, EmporiumOption.SaveHistoryDays - 1);
        SaveHistory(slotId, history);
        return historyName;
    }

    private static void TrimHistory(List<SaveHistoryEntry> history, int keepCount)
    {
        // A negative count is treated as zero and empties the list.
        keepCount = Mathf.Max(0, keepCount);
        while (history.Count > keepCount)
        {
            SaveHistoryEntry oldest = history[^1];
            // The entry leaves the list even when its file can't be deleted. That file is then
            // only logged, and RestoreHistoryFromDisk can list it again.
            history.RemoveAt(history.Count - 1);
            try
            {
                string path = AbsolutePath(oldest.file);
                if (File.Exists(path))
                {
                    WithIORetry(() => File.Delete(path));
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[SaveFiles] Could not delete old history file {oldest.file}: {e.Message}");
            }
        }
    }

    /// <summary>
    /// Undoes a rotation whose save never completed: the history entry becomes the slot's current save again.
    /// </summary>
    [ModRestricted("files", "moves a file named by the caller into a save slot")]
    public static void RestoreFromHistory(int slotId, string historyName)
    {
        if (string.IsNullOrEmpty(historyName))
        {
            return;
        }
        try
        {
            string latest = AbsolutePath(Slot(slotId));
            string historyPath = AbsolutePath(historyName);
            // An existing latest file is never replaced. In that case only the history entry is
            // dropped.
            if (File.Exists(historyPath) && !File.Exists(latest))
            {
                // Gone when the failure happened before the rotated file was replaced, and left where it is when the old file couldn't be moved aside.
                WithIORetry(() => File.Move(historyPath, latest));
            }
            List<SaveHistoryEntry> history = LoadHistory(slotId);
            history.RemoveAll(e => e.file == historyName);
            SaveHistory(slotId, history);
        }
        catch (Exception e)
        {
            Debug.LogError($"[SaveFiles] Could not restore {historyName} as the latest save of slot {slotId}: {e.Message}");
        }
    }

    /// <summary>
    /// The file a run continues from: the earlier day when one was picked, else the slot's latest save.
    /// An earlier day's file is cleared when it's no longer around, so the load falls back to the latest.
    /// </summary>
    public static string ResolveLoadFile(NewGameData data)
    {
        if (data == null)
        {
            return null;
        }
        if (!string.IsNullOrEmpty(data.saveFile))
        {
            if (File.Exists(AbsolutePath(data.saveFile)))
            {
                return data.saveFile;
            }
            Debug.LogError($"[SaveFiles] Earlier day {data.saveFile} is missing, loading the latest day of slot {data.saveSlot} instead");
            // Cleared on the caller's object, so anything that reads saveFile afterwards sees the
            // fallback too.
            data.saveFile = null;
        }
        return Slot(data.saveSlot);
    }

    /// <summary>
    /// Copies the slot's latest save and its history into a brand new slot, so the original day keeps running.
    /// Returns the new slot's id, or -1 when the slot has no save to copy.
    /// </summary>
    public static int DuplicateSlot(int slotId, string copyName)
    {
        string sourcePath = AbsolutePath(Slot(slotId));
        if (!File.Exists(sourcePath))
        {
            return -1;
        }

        SavePreviewData sourcePreview = IndexLoad<SavePreviewData>("preview_" + slotId, null);
        int newSlotId = NextFreeSlotId();
        string destinationPath = AbsolutePath(Slot(newSlotId));
        try
        {
            // NextFreeSlotId skipped every id whose file exists, so the destination is expected
            // not to exist.
            WithIORetry(() => File.Copy(sourcePath, destinationPath, overwrite: false));
        }
        catch (Exception e)
        {
            Debug.LogError($"[SaveFiles] Could not duplicate slot {slotId}: {e.Message}");
            return -1;
        }

        // A copy of a history entry is a whole file of its own, so a later rotation or load never has to know about the duplicate's files.
        List<SaveHistoryEntry> sourceHistory = LoadHistory(slotId);
        List<SaveHistoryEntry> copiedHistory = new List<SaveHistoryEntry>(sourceHistory.Count);
        foreach (SaveHistoryEntry entry in sourceHistory)
        {
            // The copy keeps day and moment, so its name differs from the source only in the slot
            // id.
            string copiedName = HistoryFile(newSlotId, entry.dayCount, entry.saveDateTime);
            try
            {
                WithIORetry(() => File.Copy(AbsolutePath(entry.file), AbsolutePath(copiedName), overwrite: true));
                copiedHistory.Add(new SaveHistoryEntry
                {
                    file = copiedName,
                    dayCount = entry.dayCount,
                    credit = entry.credit,
                    saveDateTime = entry.saveDateTime,
                    version = entry.version
                });
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[SaveFiles] Earlier day {entry.file} was not copied with slot {slotId}: {e.Message}");
            }
        }
        // With no earlier day copied no history key is written, which loads the same as an empty
        // history.
        if (copiedHistory.Count > 0)
        {
            SaveHistory(newSlotId, copiedHistory);
        }

        SavePreviewData preview = sourcePreview != null
            ? sourcePreview.CloneForSlot(newSlotId)
            : BuildPreviewFromStore(ReadStoreForPreview(new ES3Settings(AbsolutePath(Slot(newSlotId)), ES3.Location.File)), newSlotId, AbsolutePath(Slot(newSlotId)));
        preview.customName = copyName;
        RegisterSlot(newSlotId, preview);
        Debug.Log($"[SaveFiles] Duplicated slot {slotId} as slot {newSlotId} with {copiedHistory.Count} earlier day(s)");
        return newSlotId;
    }

    /// <summary>
    /// Sets a slot's custom name, or clears it when name is empty.
    /// </summary>
    public static void RenameSlot(int slotId, string name)
    {
        SavePreviewData preview = IndexLoad<SavePreviewData>("preview_" + slotId, null);
        if (preview == null)
        {
            return;
        }
        // A name of only white space clears it as well.
        preview.customName = string.IsNullOrWhiteSpace(name) ? null : name.Trim();
        IndexSave("preview_" + slotId, preview);
        SaveUIManager.UpdateCacheEntry(slotId, preview);
    }

    /// <summary>
    /// A save file is locked by another program for a moment now and then, for example by an anti-virus scanner that holds a save it has decided to inspect.
    /// Retries a moment later instead of failing right away. An IOException that is still standing after the retries propagates to the caller.
    /// </summary>
    public static void WithIORetry(Action fileOperation)
    {
        // Attempts 0 to 2 are caught and retried. The IOException of attempt 3 doesn't pass the
        // filter and propagates. That makes four tries and at most 3 × 150 = 450 ms of sleeping on
        // the calling thread. Any other exception type propagates on the first try.
        for (int attempt = 0; ; attempt++)
        {
            try
            {
                fileOperation();
                return;
            }
            catch (IOException e) when (attempt < IO_RETRY_ATTEMPTS)
            {
                Debug.LogWarning($"[SaveFiles] File locked ({e.Message}), retry {attempt + 1}/{IO_RETRY_ATTEMPTS}");
                System.Threading.Thread.Sleep(IO_RETRY_DELAY_MS);
            }
        }
    }

    /// <summary>
    /// Reads a key of the index file. All index accesses go through these wrappers, so a reading failure always recovers the same way.
    /// </summary>
    public static T IndexLoad<T>(string key, T defaultValue)
    {
        T result = defaultValue;
        try
        {
            // Only an IOException still standing after the retries lands in the first catch.
            // Anything else, such as content that doesn't parse, is taken as an unreadable index.
            WithIORetry(() => result = ES3.Load(key, Index, defaultValue));
            return result;
        }
        catch (IOException e)
        {
            // The file stayed locked past the retries. Its content may well be intact, so it is not quarantined like an unreadable one below.
            // Pretending nothing is stored here loses only what is displayed, the saves themselves stay where they are.
            Debug.LogError($"[SaveFiles] Index read of '{key}' skipped, file stayed locked: {e.Message}");
            return defaultValue;
        }
        catch (Exception e)
        {
            if (!TryHealIndex(e))
            {
                return defaultValue;
            }
            // The second read runs without retries. Whatever it throws is logged and the default
            // returned.
            try
            {
                return ES3.Load(key, Index, defaultValue);
            }
            catch (Exception retryException)
            {
                Debug.LogError($"[SaveFiles] Index read of '{key}' failed even after rebuild: {retryException.Message}");
                return defaultValue;
            }
        }
    }

    public static void IndexSave<T>(string key, T value)
    {
        try
        {
            WithIORetry(() => ES3.Save(key, value, Index));
        }
        catch (IOException e)
        {
            Debug.LogError($"[SaveFiles] Index write of '{key}' skipped, file stayed locked: {e.Message}");
        }
        catch (Exception e)
        {
            if (!TryHealIndex(e))
            {
                return;
            }
            try
            {
                ES3.Save(key, value, Index);
            }
            catch (Exception retryException)
            {
                Debug.LogError($"[SaveFiles] Index write of '{key}' failed even after rebuild: {retryException.Message}");
            }
        }
    }

    public static void IndexDeleteKey(string key)
    {
        try
        {
            WithIORetry(() => ES3.DeleteKey(key, Index));
        }
        catch (IOException e)
        {
            Debug.LogError($"[SaveFiles] Index delete of '{key}' skipped, file stayed locked: {e.Message}");
        }
        catch (Exception e)
        {
            if (!TryHealIndex(e))
            {
                return;
            }
            // Whatever the unreadable file contained is gone now, so the key is as deleted as it would have been.
            try
            {
                ES3.DeleteKey(key, Index);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Moves an unreadable index aside and rebuilds it from the save files. The save list's cache is dropped, since it described the old index.
    /// Returns false when the rebuild is already running or the file could not be moved aside.
    /// </summary>
    private static bool TryHealIndex(Exception cause)
    {
        // The rebuild reads and writes the index through these same wrappers. If one of those
        // fails in turn, this returns false and that call falls back to its default. The flag is
        // reset in finally, so a failed rebuild doesn't block later ones.
        if (s_healingIndex)
        {
            return false;
        }
        s_healingIndex = true;
        try
        {
            Debug.LogError($"[SaveFiles] Index file is unreadable ({cause.Message}). Quarantining and rebuilding it.");
            if (!QuarantineFile(Index))
            {
                return false;
            }
            // Dropped before the scan, which adds cache entries of its own as it registers slots.
            SaveUIManager.InvalidateCache();
            ScanAndRegisterOrphans();
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError($"[SaveFiles] Index rebuild failed: {e}");
            return false;
        }
        finally
        {
            s_healingIndex = false;
        }
    }

    /// <summary>
    /// Moves an unreadable file of the save folder aside under a .corrupt name. Returns false when the file is still there, locked or out of reach.
    /// </summary>
    [ModRestricted("files", "moves a file named by the caller")]
    public static bool QuarantineFile(string relativeName)
    {
        // Only a bare file name is accepted. "sub/x.es3" has the file name "x.es3" and is
        // rejected.
        if (string.IsNullOrEmpty(relativeName) || Path.GetFileName(relativeName) != relativeName)
        {
            Debug.LogError($"[SaveFiles] QuarantineFile takes a file name inside the save folder, not '{relativeName}'");
            return false;
        }
        string path = Path.Combine(Application.persistentDataPath, relativeName);
        if (!File.Exists(path))
        {
            // Nothing left at that name counts as success, so a caller can go on as if it had been
            // moved.
            return true;
        }
        // The stamp has only second resolution. A file quarantined under the same name within that
        // second is deleted first, since File.Move won't replace it.
        string quarantined = path + ".corrupt-" + DateTime.Now.ToString(HISTORY_STAMP_FORMAT);
        try
        {
            WithIORetry(() =>
            {
                if (File.Exists(quarantined))
                {
                    File.Delete(quarantined);
                }
                File.Move(path, quarantined);
            });
            Debug.LogWarning($"[SaveFiles] Quarantined unreadable file to {quarantined}");
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError($"[SaveFiles] Could not quarantine {relativeName}: {e.Message}");
            return false;
        }
    }

    /// <summary>
    /// Whether a save file has the shape of one: non-empty with a leading "{" and a trailing "}". A file cut short, zero-filled or empty
    /// is reported as damaged with the reason, and so is a file that can't be read at all.
    /// </summary>
    [ModRestricted("files", "reads a file at a path named by the caller")]
    public static bool IsSaveFileIntact(string absPath, out string reason)
    {
        reason = null;
        try
        {
            FileInfo info = new FileInfo(absPath);
            if (!info.Exists)
            {
                reason = "missing";
                return false;
            }
            if (info.Length == 0)
            {
                reason = "empty";
                return false;
            }
            // Example: for a 10,000-byte file the head read covers bytes 0 to 4,095 and the tail
            // read starts at 5,904. A file under 4,096 bytes is read whole both times.
            byte[] buffer = new byte[INTEGRITY_PROBE_BYTES];
            using (FileStream stream = new FileStream(absPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                int count = stream.Read(buffer, 0, buffer.Length);
                int first = FirstContentByte(buffer, count);
                if (first != '{')
                {
                    // A zero byte isn't white space, so a zero-filled head stops at its first byte
                    // and reports 0. -1 means the head held only white space.
                    reason = first < 0 ? "no content" : first == 0 ? "zero-filled" : "not a save file";
                    return false;
                }
                stream.Seek(Math.Max(0, info.Length - buffer.Length), SeekOrigin.Begin);
                count = stream.Read(buffer, 0, buffer.Length);
                int last = LastContentByte(buffer, count);
                if (last != '}')
                {
                    // A tail of only white space gives -1 and is also reported as "cut short".
                    reason = last == 0 ? "cut short, the end is zero-filled" : "cut short";
                    return false;
                }
            }
            return true;
        }
        catch (Exception e)
        {
            reason = e.Message;
            return false;
        }
    }

    // White space that may surround the JSON content.
    private static bool IsJsonWhitespace(byte b) => b == ' ' || b == '\t' || b == '\r' || b == '\n';

    /// <summary>
    /// The first content byte of the buffer, skipping a UTF-8 byte order mark and white space.
    /// </summary>
    private static int FirstContentByte(byte[] buffer, int count)
    {
        int i = 0;
        // The byte order mark is only skipped at the very start. White space in front of it leaves
        // 0xEF as the first content byte.
        if (count >= 3 && buffer[0] == 0xEF && buffer[1] == 0xBB && buffer[2] == 0xBF)
        {
            i = 3;
        }
        while (i < count)
        {
            if (!IsJsonWhitespace(buffer[i]))
            {
                return buffer[i];
            }
            i++;
        }
        return -1;
    }

    /// <summary>
    /// The last content byte of the buffer, skipping trailing white space.
    /// </summary>
    private static int LastContentByte(byte[] buffer, int count)
    {
        for (int i = count - 1; i >= 0; i--)
        {
            if (!IsJsonWhitespace(buffer[i]))
            {
                return buffer[i];
            }
        }
        return -1;
    }

    /// <summary>
    /// Reads cash and version from the head of a record's JSON text, which starts with the player store. Zero and empty when the fields aren't there.
    /// </summary>
    private static void ReadHeadFields(string absPath, out int credit, out string version)
    {
        credit = 0;
        version = "";
        try
        {
            // 256 × 1024 = 262,144 bytes. A field beyond that, or one written with white space
            // after its colon, doesn't match and stays zero or empty. A multibyte character cut at
            // the buffer end decodes to a replacement character without throwing.
            byte[] buffer = new byte[HEAD_FIELDS_BYTES];
            int count;
            using (FileStream stream = new FileStream(absPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                count = stream.Read(buffer, 0, buffer.Length);
            }
            string head = System.Text.Encoding.UTF8.GetString(buffer, 0, count);
            Match cash = HeadCash.Match(head);
            if (cash.Success)
            {
                // A cash value too large for an int fails TryParse and leaves credit at 0.
                int.TryParse(cash.Groups[1].Value, out credit);
            }
            Match ver = HeadVersion.Match(head);
            if (ver.Success)
            {
                version = ver.Groups[1].Value;
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[SaveFiles] Could not read the head of {absPath}: {e.Message}");
        }
    }

    /// <summary>
    /// Every history file of a run that is on disk, not only the ones its index remembers, newest first. Each one carries its day and moment in its name,
    /// so nothing beyond the file listing is read.
    /// </summary>
    private static List<HistoryFileOnDisk> FindHistoryFilesOnDisk(int slotId)
    {
        List<HistoryFileOnDisk> found = new List<HistoryFileOnDisk>();
        string[] paths;
        try
        {
            // "save_1_day*" can't match slot 12's files, whose names go on with "save_12_". Each
            // name is still parsed and its slot compared, so only names of the exact layout are
            // taken.
            paths = Directory.GetFiles(Application.persistentDataPath, $"save_{slotId}_day*.es3");
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[SaveFiles] Could not list the earlier days of slot {slotId}: {e.Message}");
            return found;
        }
        foreach (string path in paths)
        {
            if (TryParseHistoryName(Path.GetFileNameWithoutExtension(path), out int parsedSlot, out int dayCount, out DateTime stamp)
                && parsedSlot == slotId)
            {
                found.Add(new HistoryFileOnDisk { file = Path.GetFileName(path), absPath = path, dayCount = dayCount, stamp = stamp });
            }
        }
        // Newest first by the moment in the name. Two files of the same second are ordered by day,
        // higher first.
        found.Sort((a, b) =>
        {
            int byTime = b.stamp.CompareTo(a.stamp);
            return byTime != 0 ? byTime : b.dayCount.CompareTo(a.dayCount);
        });
        return found;
    }

    /// <summary>
    /// Lists a run's intact history files that are on disk but missing from its history, which happens when the index was the damaged part,
    /// so those earlier days show up in the load dialog again.
    /// </summary>
    private static void RestoreHistoryFromDisk(int slotId)
    {
        List<SaveHistoryEntry> history = LoadHistory(slotId);
        List<HistoryFileOnDisk> found = FindHistoryFilesOnDisk(slotId);
        if (found.Count == 0)
        {
            return;
        }

        List<SaveHistoryEntry> entries = new List<SaveHistoryEntry>(found.Count);
        bool added = false;
        foreach (HistoryFileOnDisk file in found)
        {
            SaveHistoryEntry known = history.Find(e => e != null && e.file == file.file);
            if (known == null)
            {
                if (!IsSaveFileIntact(file.absPath, out string reason))
                {
                    Debug.LogWarning($"[SaveFiles] Earlier day {file.file} of slot {slotId} is damaged ({reason}) and is not listed");
                    continue;
                }
                ReadHeadFields(file.absPath, out int credit, out string version);
                known = new SaveHistoryEntry
                {
                    file = file.file,
                    dayCount = file.dayCount,
                    credit = credit,
                    saveDateTime = file.stamp,
                    version = version
                };
                added = true;
            }
            entries.Add(known);
        }
        if (!added)
        {
            return;
        }

        TrimHistory(entries, EmporiumOption.SaveHistoryDays - 1);
        SaveHistory(slotId, entries);
        Debug.Log($"[SaveFiles] Listed {entries.Count} earlier day(s) of slot {slotId} from the save folder");
    }

    /// <summary>
    /// Returns and clears what was repaired since this was last asked.
    /// </summary>
    public static List<RepairResult> TakeRecentRepairs()
    {
        // A copy is returned, so clearing the shared list doesn't empty what the caller holds.
        List<RepairResult> result = new List<RepairResult>(recentRepairs);
        recentRepairs.Clear();
        return result;
    }

    /// <summary>
    /// Repairs every listed run whose latest save is missing or unreadable. Returns how many runs were repaired.
    /// </summary>
    public static int RepairDamagedRuns()
    {
        int repaired = 0;
        // The loop runs over a copy, since a repair can remove the slot from the list in the
        // index.
        foreach (int slotId in IndexLoad<List<int>>("activeSaveSlotId", new List<int>()).ToList())
        {
            string latestPath = AbsolutePath(Slot(slotId));
            bool hasLatest = File.Exists(latestPath);
            if (hasLatest && IsSaveFileIntact(latestPath, out _))
            {
                continue;
            }
            // Too new to have its first save yet, skip but keep it around.
            if (!hasLatest && FindHistoryFilesOnDisk(slotId).Count == 0)
            {
                continue;
            }
            // knownActive is null here, so each repair reads and writes the index list itself.
            if (RepairDamagedRun(slotId, knownActive: null) != null)
            {
                repaired++;
            }
        }
        return repaired;
    }

    /// <summary>
    /// Repairs one run whose latest save is unreadable: moves that file aside and promotes its newest intact history entry in its place, so the slot keeps
    /// its earlier days and its name instead of vanishing. A slot with no intact history left is removed from the list together with its indexes.
    /// Returns null when there was nothing to repair.
    /// </summary>
    public static RepairResult RepairDamagedRun(int slotId, List<int> knownActive)
    {
        string latest = Slot(slotId);
        string latestPath = AbsolutePath(latest);
        bool hasLatest = File.Exists(latestPath);
        string reason = null;
        if (hasLatest && IsSaveFileIntact(latestPath, out reason))
        {
            return null;
        }

        // The day files of the run are taken from the folder, so a history whose index was lost is not left out, and credit and version
        // of a day are read from its file when the index doesn't know them anymore.
        List<HistoryFileOnDisk> diskHistory = FindHistoryFilesOnDisk(slotId);
        // With neither a latest save nor an earlier day on disk there is nothing to repair.
        if (!hasLatest && diskHistory.Count == 0)
        {
            return null;
        }

        SavePreviewData preview = IndexLoad<SavePreviewData>("preview_" + slotId, null);
        RepairResult result = new RepairResult { slotId = slotId, runName = preview?.GetDisplayName() };

        if (hasLatest)
        {
            // The damaged file has to be out of the way first, since File.Move won't replace an
            // existing file.
            Debug.LogError($"[SaveFiles] Latest save of slot {slotId} is damaged ({reason}), moving it aside");
            // Quarantined rather than deleted, so anyone who wants to keep that day can still find the file.
            if (!QuarantineFile(Slot(slotId)))
            {
                // Still standing, renaming the slot file on top of it would fail as well, so the slot is left for the next pass.
                return null;
            }
            result.quarantined++;
        }

        // This is read straight from the index without pruning, and only supplies the credit and
        // version the index still knows for a day. The history written at the end is built from
        // the files found on disk, so index entries whose file is gone are dropped.
        List<SaveHistoryEntry> history = IndexLoad<List<SaveHistoryEntry>>(HISTORY_KEY_PREFIX + slotId, new List<SaveHistoryEntry>()) ?? new List<SaveHistoryEntry>();
        HistoryFileOnDisk promoted = null;
        List<SaveHistoryEntry> remaining = new List<SaveHistoryEntry>();
        foreach (HistoryFileOnDisk day in diskHistory)
        {
            // A damaged day is left out of the history whether or not it could be moved aside.
            // Only a successful move is counted.
            if (!IsSaveFileIntact(day.absPath, out string dayReason))
            {
                Debug.LogError($"[SaveFiles] Earlier day {day.file} of slot {slotId} is damaged ({dayReason}), moving it aside");
                if (QuarantineFile(day.file))
                {
                    result.quarantined++;
                }
                continue;
            }
            if (promoted == null)
            {
                try
                {
                    // Days come newest first, so the first intact one becomes the latest save.
                    // When the move fails, the day falls through, stays in the history, and the
                    // next intact day is tried.
                    WithIORetry(() => File.Move(day.absPath, latestPath));
                    promoted = day;
                    continue;
                }
                catch (Exception e)
                {
                    Debug.LogError($"[SaveFiles] Could not make {day.file} the latest save of slot {slotId}: {e.Message}");
                }
            }
            SaveHistoryEntry known = history.Find(e => e != null && e.file == day.file);
            if (known == null)
            {
                ReadHeadFields(day.absPath, out int credit, out string version);
                known = new SaveHistoryEntry
                {
                    file = day.file,
                    dayCount = day.dayCount,
                    credit = credit,
                    saveDateTime = day.stamp,
                    version = version
                };
            }
            remaining.Add(known);
        }
        if (promoted == null)
        {
            // The save files were not deleted, only moved aside, so they can still be imported by hand.
            Debug.LogError($"[SaveFiles] Slot {slotId} has no intact save left and is removed from the list (its files were moved aside, not deleted)");
            UnregisterSlot(slotId);
            // Removed from the caller's list too, so a later write of that list doesn't bring the
            // slot back.
            knownActive?.Remove(slotId);
            recentRepairs.Add(result);
            return result;
        }

        // The promoted slot continues at its own day with its own credit and version.
        SaveHistoryEntry promotedEntry = history.Find(e => e != null && e.file == promoted.file);
        int promotedCredit;
        string promotedVersion;
        if (promotedEntry != null)
        {
            promotedCredit = promotedEntry.credit;
            promotedVersion = promotedEntry.version;
        }
        else
        {
            // The promoted file is at the slot path by now, so its head is read from there.
            ReadHeadFields(latestPath, out promotedCredit, out promotedVersion);
        }
        if (preview == null)
        {
            // Even the fallback preview gets its day, credit and moment below, from the file name
            // and the index.
            try
            {
                preview = BuildPreviewFromStore(ReadStoreForPreview(new ES3Settings(latestPath, ES3.Location.File)), slotId, latestPath);
            }
            catch (Exception e)
            {
                Debug.LogError($"[SaveFiles] Could not read the promoted save of slot {slotId} for its preview, listing it with what the file name says: {e.Message}");
                preview = new SavePreviewData
                {
                    slotId = slotId,
                    startName = "",
                    startScenarioId = "",
                    startLocale = ""
                };
            }
        }
        preview.slotId = slotId;
        preview.dayCount = promoted.dayCount;
        preview.credit = promotedCredit;
        // Day and moment come from the promoted file's name, not from the preview of the damaged
        // save.
        preview.lastSaveDateTime = promoted.stamp;
        if (!string.IsNullOrEmpty(promotedVersion))
        {
            preview.version = promotedVersion;
        }
        RegisterSlot(slotId, preview);
        // Kept in step with the index, so a caller that writes its own copy of the list afterwards
        // keeps this slot.
        if (knownActive != null && !knownActive.Contains(slotId))
        {
            knownActive.Add(slotId);
        }
        SaveHistory(slotId, remaining);
        result.runName = preview.GetDisplayName();
        result.promotedDay = promoted.dayCount;
        Debug.LogWarning($"[SaveFiles] Slot {slotId} continues from day {promoted.dayCount} ({promoted.file}), {remaining.Count} earlier day(s) remain");
        recentRepairs.Add(result);
        return result;
    }

    /// <summary>
    /// Removes a run from the index only, for runs that have no intact save files left to keep. The files themselves are not touched here.
    /// </summary>
    private static void UnregisterSlot(int slotId)
    {
        List<int> active = IndexLoad<List<int>>("activeSaveSlotId", new List<int>());
        // The list is only written when the slot was in it.
        if (active.Remove(slotId))
        {
            IndexSave("activeSaveSlotId", active);
        }
        IndexDeleteKey("preview_" + slotId);
        IndexDeleteKey(HISTORY_KEY_PREFIX + slotId);
        SaveUIManager.RemoveCacheEntry(slotId);
    }

    /// <summary>
    /// Copies a .es3 file from anywhere on disk into the game's save folder as a new
    /// save slot and registers it. Returns the assigned slot id, or -1 on failure.
    /// </summary>
    [ModRestricted("files", "copies a file at a path named by the caller into the save folder")]
    public static int ImportFromFile(string absoluteSourcePath)
    {
        if (!File.Exists(absoluteSourcePath))
        {
            return -1;
        }

        if (!IsSaveFileIntact(absoluteSourcePath, out string importReason))
        {
            Debug.LogWarning($"[SaveFiles] Cannot import damaged save file {absoluteSourcePath}: {importReason}");
            return -1;
        }

        ES3Settings sourceSettings = new ES3Settings(absoluteSourcePath, ES3.Location.File);
        try
        {
            // A file without a "playerStore" key is refused, since its preview is read from that
            // key.
            if (!ES3.KeyExists("playerStore", sourceSettings))
            {
                return -1;
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[SaveFiles] Cannot import unreadable save file {absoluteSourcePath}: {e.Message}");
            return -1;
        }

        int slotId = NextFreeSlotId();
        string relativeName = Slot(slotId);
        string destination = Path.Combine(Application.persistentDataPath, relativeName);
        File.Copy(absoluteSourcePath, destination, overwrite: false);

        // Built from the source path, so the listed save moment is the source file's last write
        // time.
        SavePreviewData preview = BuildPreviewFromStore(ReadStoreForPreview(sourceSettings), slotId, absoluteSourcePath);
        RegisterSlot(slotId, preview);
        Debug.Log($"[SaveFiles] Imported save as slot {slotId} from {absoluteSourcePath}");
        return slotId;
    }

    /// <summary>
    /// Scans the persistent data folder for any save_*.es3 that the game's index
    /// doesn't already know about, and adds it to the active slot list with a fresh
    /// preview pulled straight off the file. Returns the slot ids that were added.
    /// </summary>
    public static List<int> ScanAndRegisterOrphans()
    {
        List<int> added = new List<int>();
        List<int> active = IndexLoad<List<int>>("activeSaveSlotId", new List<int>());

        foreach (string path in Directory.GetFiles(Application.persistentDataPath, "save_*.es3"))
        {
            // Each file is handled on its own, so one that throws is logged and the scan goes on
            // with the rest.
            try
            {
                string stem = Path.GetFileNameWithoutExtension(path);
                // Only a name that round-trips counts as a slot file. "save_7" gives 7, but
                // "save_007" also parses to 7 and fails the comparison, and a history name such as
                // "save_2_day14_…" doesn't parse at all.
                bool canonical = int.TryParse(stem.Substring("save_".Length), out int slotId)
                    && slotId >= 0 && stem == $"save_{slotId}";
                // A damaged file of a run that is already listed is skipped as well. Repairing
                // those is left to RepairDamagedRuns.
                if (canonical && active.Contains(slotId))
                {
                    continue;
                }
                // A history file is registered under its run's id, never as a run of its own.
                if (IsHistoryStem(stem, out int historyRunId))
                {
                    if (active.Contains(historyRunId))
                    {
                        continue;
                    }
                    // The run lost its index entry along with its history list, so the run is rebuilt from its files.
                    RepairResult repaired = RepairDamagedRun(historyRunId, active);
                    // RepairDamagedRun keeps `active` in step with what it registers. A later
                    // history file of the same run then finds its id in the list and is skipped,
                    // and the list written after the loop still holds the run. A run with no
                    // intact day left is not counted as added.
                    if (repaired != null && repaired.promotedDay >= 0)
                    {
                        added.Add(historyRunId);
                    }
                    continue;
                }
                // A file that is damaged where it stands, and whose name says which run it belonged to, is that run's damaged latest save,
                // repaired now instead of waiting for the player to open it.
                if (!IsSaveFileIntact(path, out string damage))
                {
                    if (canonical)
                    {
                        RepairResult repaired = RepairDamagedRun(slotId, active);
                        if (repaired != null && repaired.promotedDay >= 0)
                        {
                            added.Add(slotId);
                        }
                    }
                    else
                    {
                        Debug.LogWarning($"[SaveFiles] Skipped damaged save file {path}: {damage}");
                    }
                    continue;
                }

                ES3Settings settings = new ES3Settings(path, ES3.Location.File);
                if (!ES3.KeyExists("playerStore", settings))
                {
                    continue;
                }

                if (!canonical)
                {
                    // A save kept under its own file name, which the game could never find, is moved into the slot layout.
                    slotId = NextFreeSlotId(active);
                    string destination = Path.Combine(Application.persistentDataPath, Slot(slotId));
                    File.Move(path, destination);
                    settings = new ES3Settings(destination, ES3.Location.File);
                    Debug.Log($"[SaveFiles] Moved non-canonical save {path} to slot {slotId}");
                }

                SavePreviewData preview = BuildPreviewFromStore(ReadStoreForPreview(settings), slotId, AbsolutePath(Slot(slotId)));
                active.Add(slotId);
                IndexSave("preview_" + slotId, preview);
                SaveUIManager.UpdateCacheEntry(slotId, preview);
                added.Add(slotId);
                // Only a canonical file keeps its own id, so only then can earlier-day files on
                // disk, which carry that id in their names, belong to it.
                if (canonical)
                {
                    RestoreHistoryFromDisk(slotId);
                }
                Debug.Log($"[SaveFiles] Registered orphan slot {slotId} from {path}");
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[SaveFiles] Skipped unreadable save file {path}: {e.Message}");
            }
        }

        if (added.Count > 0)
        {
            IndexSave("activeSaveSlotId", active);
            // Max covers every listed id, not only the added ones, so the generator ends past all
            // of them. Example: with 0, 3 and 9 listed and the generator at 5, it becomes 10; at
            // 12 it stays 12.
            int maxOrphan = active.Max();
            int knownGenerator = IndexLoad<int>("slotIdGenerator", 0);
            if (maxOrphan >= knownGenerator)
            {
                IndexSave("slotIdGenerator", maxOrphan + 1);
            }
        }
        return added;
    }

    /// <summary>
    /// Finds the next unused save slot id, claims it, and returns it. An id is taken when its file exists or it is in knownActive.
    /// </summary>
    public static int NextFreeSlotId(List<int> knownActive = null)
    {
        int id = IndexLoad<int>("slotIdGenerator", 0);
        // `active` may not be on disk yet when several ids are claimed in a row, so the ids claimed this pass are checked as well.
        while (ES3.FileExists(Slot(id)) || (knownActive != null && knownActive.Contains(id)))
        {
            id++;
        }
        // The id is claimed by writing the generator before its file exists, so a second call
        // before that file is written gets a different id.
        IndexSave("slotIdGenerator", id + 1);
        return id;
    }

    /// <summary>
    /// Adds an existing slot to the index and writes its preview, without touching the file itself.
    /// </summary>
    public static void RegisterSlot(int slotId, SavePreviewData preview)
    {
        List<int> active = IndexLoad<List<int>>("activeSaveSlotId", new List<int>());
        if (!active.Contains(slotId))
        {
            active.Add(slotId);
        }
        IndexSave("activeSaveSlotId", active);
        IndexSave("preview_" + slotId, preview);
        SaveUIManager.UpdateCacheEntry(slotId, preview);
    }

    /// <summary>
    /// Deletes a slot file and removes it from the index.
    /// </summary>
    public static void DeleteSlot(int slotId)
    {
        List<int> active = IndexLoad<List<int>>("activeSaveSlotId", new List<int>());
        active.Remove(slotId);
        IndexSave("activeSaveSlotId", active);
        IndexDeleteKey("preview_" + slotId);
        if (ES3.FileExists(Slot(slotId)))
        {
            ES3.DeleteFile(Slot(slotId));
        }
        // Deleting a run is deleting its history too.
        List<SaveHistoryEntry> history = LoadHistory(slotId);
        // Keeping zero days deletes every history file, and the emptied list removes the history
        // key.
        TrimHistory(history, 0);
        SaveHistory(slotId, history);
        SaveUIManager.RemoveCacheEntry(slotId);
    }

    private static PlayerStore ReadStoreForPreview(ES3Settings settings)
    {
        // Created without running a constructor; only the stored fields are read into it.
        PlayerStore store = (PlayerStore)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(PlayerStore));
        // Field initializers didn't run either, so anything the file doesn't hold stays null or
        // zero.
        ES3.LoadInto("playerStore", store, settings);
        return store;
    }

    private static SavePreviewData BuildPreviewFromStore(PlayerStore store, int slotId, string absolutePath)
    {
        // Falls back to now when the file is missing or its time can't be read.
        DateTime lastSave = DateTime.Now;
        try
        {
            if (File.Exists(absolutePath))
            {
                lastSave = File.GetLastWriteTime(absolutePath);
            }
        }
        catch
        {
        }
        // The day isn't taken from the store and starts at 0. RepairDamagedRun sets it from the
        // file name afterwards.
        return new SavePreviewData
        {
            slotId = slotId,
            credit = store.playerCash,
            lastSaveDateTime = lastSave,
            startName = NewGameData.GetStartDisplayName(store.startType, store.startScenarioId),
            version = store.saveVersion,
            startType = store.startType,
            startScenarioId = store.startScenarioId,
            startLocale = store.startLocale,
            dayCount = 0
        };
    }
}
