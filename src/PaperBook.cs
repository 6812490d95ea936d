using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

// =====================================================================================
//  PaperUI: book registry & file loading
// =====================================================================================
//
//  A book is a JSON file in a mod folder:   <ModRoot>/Books/<bookId>.json
//  The mod id is the owner, so two mods can both call a book "welcome" without clashing.
//
//  A file's last write time is recorded when it is read or written; a book is reloaded
//  when its file carries a different time stamp.
// =====================================================================================

/// <summary>Registers books, loads them from mod folders, opens their windows and
/// turns books that define an item into game items.</summary>
public static class PaperBookRegistry
{
    public class Entry
    {
        public string fullId;          // "<mod id>:<book id>"
        public string modId;
        public string bookId;
        public PaperBookData data;
        public string path;            // the file this book was loaded from, if any
        public DateTime lastWrite;     // its time stamp then: the hot reload's question
        public PaperUI open;           // the live window, while it exists
        public string registeredItemId; // the item id registered in ItemDirectory, if any
        public readonly List<Action<PaperUI>> onOpened = new List<Action<PaperUI>>();

        // A mod can register books in code, with no file to watch or write back.
        public bool IsFileBacked => !string.IsNullOrEmpty(path);

        /// <summary>
        /// Placeholders without data, and books with an empty title, show the book id.
        /// </summary>
        public string Title => data != null && !string.IsNullOrEmpty(data.title) ? data.title : bookId;
    }

    public const string BOOKS_FOLDER = "Books";

    static readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

    // Further folders book files may be read from, besides the mods folder and the
    // owning mod's own folder.
    static readonly List<string> extraBookRoots = new List<string>();

    static bool hooked;
    static ModItemDirectory liveDirectory;

    /// <summary>Fires after a book was added, replaced or removed.</summary>
    public static event Action Changed;

    // ── ids & lookup ──────────────────────────────────────────────────────────

    public static string FullId(string modId, string bookId) =>
        string.IsNullOrEmpty(modId) ? bookId : modId + ":" + bookId;

    public static IEnumerable<Entry> All => entries.Values;

    public static IEnumerable<Entry> OfMod(string modId) =>
        entries.Values.Where(e => e.modId == modId);

    public static Entry Get(string fullId) =>
        string.IsNullOrEmpty(fullId) || !entries.TryGetValue(fullId, out var e) ? null : e;

    public static Entry Find(string modId, string bookId) => Get(FullId(modId, bookId));

    /// <summary>Finds a book from "modId:bookId", and, when that id is unambiguous, from
    /// the bare book id. A bare id that two mods share is not resolved; give the full one.</summary>
    public static Entry Resolve(string id)
    {
        var entry = Get(id);
        if (entry != null) return entry;
        // An id with a colon is a full id that already missed. Searching bare ids for it could
        // only match by accident.
        if (string.IsNullOrEmpty(id) || id.Contains(':')) return null;
        // Placeholders without data are left out, so they neither make a bare id ambiguous nor
        // resolve to a book that cannot open.
        var matches = entries.Values.Where(e => e.bookId == id && e.data != null).ToList();
        return matches.Count == 1 ? matches[0] : null;
    }

    // ── loading ───────────────────────────────────────────────────────────────

    /// <summary>The mod's <c>Books</c> folder.</summary>
    public static string BooksFolder(LoadedMod mod) => Path.Combine(mod.FolderPath, BOOKS_FOLDER);

    /// <summary>Loads every <c>Books/*.json</c> of a mod.</summary>
    public static void LoadMod(LoadedMod mod)
    {
        var folder = BooksFolder(mod);
        if (!Directory.Exists(folder)) return;

        int n = 0;
        foreach (string file in Directory.GetFiles(folder, "*.json"))
            if (LoadFile(mod.Manifest.ID, file) != null) n++;

        // Only mods that loaded at least one book are logged.
        if (n > 0)
            Debug.Log($"[PaperUI] {ModLoader.GetModLabel(mod.Manifest)}: {n} book(s) loaded");
    }

    /// <summary>
    /// Registers every <c>*.json</c> directly in a folder under a mod id, without
    /// descending into subfolders. Books already known by their file are reloaded
    /// when they changed. Returns how many books were loaded or replaced.
    /// </summary>
    public static int LoadFolder(string modId, string folder)
    {
        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return 0;
        int n = 0;
        foreach (string file in Directory.GetFiles(folder, "*.json"))
        {
            // Matched by path, not id, so a file whose JSON id differs from its file name is still
            // recognised as already loaded.
            var entry = entries.Values.FirstOrDefault(e => e.IsFileBacked && PathsEqual(e.path, file));
            if (entry == null)
            {
                if (LoadFile(modId, file) != null) n++;
            }
            else if (ReloadFromDisk(entry))
            {
                n++;
            }
        }
        return n;
    }

    public static Entry LoadFile(string modId, string file)
    {
        // Only .json files inside the mod folders are ever read.
        if (!IsAllowedBookPath(modId, file))
        {
            Debug.LogError($"[PaperUI] '{modId}': refusing to read '{file}', outside the mod folders or not a .json file");
            return null;
        }
        string text;
        try { text = File.ReadAllText(file); }
        catch (Exception e) { Debug.LogError($"[PaperUI] Cannot read {file}: {e.Message}"); return null; }

        var data = PaperJson.ParseBook(text, Path.GetFileName(file));
        if (data == null) return null;
        // A book without an id in its JSON takes the file name, so "welcome.json" becomes
        // "welcome".
        if (string.IsNullOrEmpty(data.id)) data.id = Path.GetFileNameWithoutExtension(file);

        var entry = Register(modId, data, file);
        // Record the file's time stamp so the hot reload can tell when it changes.
        if (entry != null) entry.lastWrite = File.GetLastWriteTimeUtc(file);
        return entry;
    }

    // ── registering (the scripting surface) ───────────────────────────────────

    /// <summary>
    /// Registers (or replaces) a book. This is what both discovery and scripts call:
    /// a mod script can build a book in code and register it, with no file at all.
    /// </summary>
    public static Entry Register(string modId, PaperBookData data, string path = null)
    {
        if (data == null || string.IsNullOrEmpty(data.id))
        { Debug.LogError("[PaperUI] A book needs an id"); return null; }
        PaperJson.Normalize(data);

        // Subscribing here, on the first registration, means the directory's initialisation is
        // never missed by a registered book, however the first book arrives.
        EnsureHooked();

        // The id is used as an item id and a file name;
        // refuse anything that is not a plain token.
        if (!IsSafeToken(data.id))
        { Debug.LogError($"[PaperUI] Book id '{data.id}' is not valid (letters, digits, '_', '-' and '.', no separators)"); return null; }

        // A path outside the mod folders never becomes the entry's path: the book
        // keeps its in-memory data, hot reload and file writes refuse it anyway.
        if (path != null && !IsAllowedBookPath(modId, path))
        {
            Debug.LogError($"[PaperUI] Book '{data.id}' of '{modId}': path '{path}' is outside the mod folders or not a .json file; the book is registered without a file");
            path = null;
        }

        string fullId = FullId(modId, data.id);
        if (!entries.TryGetValue(fullId, out var entry))
        {
            entry = new Entry { fullId = fullId, modId = modId, bookId = data.id };
            entries[fullId] = entry;
        }
        entry.data = data;
        // The path is only overwritten when given. A script re-registering a file-backed book
        // keeps its file link, so Save still writes back.
        if (path != null) entry.path = path;

        // If the book is open, swap its data in place and rebuild: the window, its
        // bindings and its open page stay, so a running game sees the change live.
        if (entry.open != null && entry.open.IsAlive)
        {
            // ReplaceData comes before Rebuild so the rebuilt window draws the new data. Rebuild
            // raises Rebuilt, which re-runs the OnOpened callbacks for the current window.
            entry.open.ReplaceData(data);
            entry.open.Rebuild();
        }

        // Before the item directory exists this does nothing. OnItemDirectoryInit later adds every
        // book that has an item.
        RegisterItemNow(entry);
        Changed?.Invoke();
        return entry;
    }

    /// <summary>Removes a book (closing it first). Does not touch files.</summary>
    public static bool Unregister(string fullId)
    {
        if (!entries.TryGetValue(fullId, out var entry)) return false;
        // The window is closed before the entry is dropped, so no live window is left without a
        // registry entry.
        if (entry.open != null) entry.open.Close();
        UnregisterItem(entry);
        entries.Remove(fullId);
        Changed?.Invoke();
        return true;
    }

    /// <summary>Unregisters every book a mod owns. Returns how many were removed.</summary>
    public static int RemoveMod(string modId)
    {
        // Ids are collected first because Unregister removes from the dictionary being scanned.
        var ids = entries.Values.Where(e => e.modId == modId).Select(e => e.fullId).ToList();
        foreach (var id in ids) Unregister(id);
        return ids.Count;
    }

    // ── opening & closing ─────────────────────────────────────────────────────

    /// <summary>Opens a book from "modId:bookId" or a unique bare "bookId".</summary>
    public static PaperUI Open(string id)
    {
        var entry = Resolve(id);
        if (entry == null) { Debug.LogWarning($"[PaperUI] No book '{id}'"); return null; }
        return Open(entry);
    }

    /// <summary>Shows a book's window, creating it when none is alive.</summary>
    public static PaperUI Open(Entry entry)
    {
        if (entry == null || entry.data == null)
        {
            Debug.LogWarning($"[PaperUI] Book '{entry?.fullId}' has no data yet (its file is not loaded or failed to parse)");
            return null;
        }
        if (entry.open != null && entry.open.IsAlive)
        {
            entry.open.Show();
            return entry.open;
        }

        var ui = PaperUI.FromData(entry.fullId, entry.data, entry.modId);
        entry.open = ui;
        ui.Show();
        // Show can leave the window dead. The console command reports that case as a missing paper
        // canvas. Clearing entry.open lets the next Open build a fresh window instead of returning
        // a dead one.
        if (!ui.IsAlive) { entry.open = null; return null; }
        // Callbacks run before the first RefreshPage, so whatever they set up appears on the first
        // page drawn.
        FireOpened(entry, ui);
        ui.RefreshPage();

        // After a rebuild, the window that is still the book's open one gets its
        // bindings reset and the OnOpened callbacks run again.
        ui.Rebuilt += rebuilt =>
        {
            // Older windows keep their handler subscribed. This check lets only the entry's
            // current window reset bindings and re-run callbacks.
            if (entry.open != rebuilt) return;
            rebuilt.ResetBindings();
            FireOpened(entry, rebuilt);
            rebuilt.RefreshPage();
        };
        return ui;
    }

    static void FireOpened(Entry entry, PaperUI ui)
    {
        // Copied first: a callback that rewires itself must not change the list
        // it is being iterated over.
        foreach (var cb in entry.onOpened.ToList())
        {
            // Each callback's exception is caught so the remaining callbacks and the ModHook
            // notification still run.
            try { cb(ui); }
            catch (Exception e) { Debug.LogError($"[PaperUI] OnOpened callback for '{entry.fullId}' threw: {e}"); }
        }

        ModHook.FireOnPaperOpened(entry.fullId, ui);
    }

    public static PaperUI GetOpen(string id)
    {
        var entry = Resolve(id);
        return entry != null && entry.open != null && entry.open.IsAlive ? entry.open : null;
    }

    /// <summary>True while a book's window exists and is showing.</summary>
    public static bool IsOpen(string id)
    {
        var ui = GetOpen(id);
        return ui != null && ui.IsVisible;
    }

    /// <summary>Hides a book, whether or not it was opened from an item.</summary>
    public static void Close(string id)
    {
        var entry = Resolve(id);
        // Hide keeps the window alive. The next Open shows the same window again.
        if (entry?.open != null) entry.open.Hide();
    }

    /// <summary>Hides every open book.</summary>
    public static void CloseAll()
    {
        foreach (var entry in entries.Values)
            if (entry.open != null && entry.open.IsAlive) entry.open.Hide();
    }

    /// <summary>
    /// Notifies a callback each time <paramref name="fullId"/> opens, with the live
    /// window. If the book is already open, the callback runs at once.
    /// </summary>
    public static void OnOpened(string fullId, Action<PaperUI> callback)
    {
        if (callback == null) return;
        var entry = Get(fullId);
        if (entry == null)
        {
            // Registered before the book exists: stash the callback on a book
            // registry entry whose data arrives later.
            entry = new Entry { fullId = fullId, modId = SplitMod(fullId), bookId = SplitBook(fullId), data = null };
            // The placeholder has no data. Resolve's bare-id search, Loaded and Open all skip it.
            // A later Register with the same full id fills this entry in and keeps the stashed
            // callbacks.
            entries[fullId] = entry;
        }
        entry.onOpened.Add(callback);
        // Unlike FireOpened, this immediate call is not wrapped, so an exception here reaches the
        // caller.
        if (entry.open != null && entry.open.IsAlive) callback(entry.open);
    }

    static string SplitMod(string fullId)
    {
        int i = fullId.IndexOf(':');
        // A colon at index 0 counts as no mod: ":x" gives a null mod and the whole string as the
        // book id.
        return i > 0 ? fullId.Substring(0, i) : null;
    }

    static string SplitBook(string fullId)
    {
        int i = fullId.IndexOf(':');
        return i > 0 ? fullId.Substring(i + 1) : fullId;
    }

    /// <summary>Every book that has data (skips OnOpened-only placeholders).</summary>
    public static IEnumerable<Entry> Loaded => entries.Values.Where(e => e.data != null);

    // ── paths ────────────────────────────────────────────────────────────────

    /// <summary>A book id is used as an item id and a file name: accept only plain tokens.</summary>
    static bool IsSafeToken(string id)
    {
        // A leading dot rejects "." and "..". No other separator or path character passes the
        // loop, so the id cannot leave the Books folder when used as a file name. At most 128
        // characters.
        if (string.IsNullOrEmpty(id) || id.Length > 128 || id[0] == '.') return false;
        foreach (char c in id)
            if (!(c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || c == '_' || c == '-' || c == '.'))
                return false;
        return true;
    }

    /// <summary>Book JSON is only read or written inside the game's mods folder,
    /// the mod's own root or an allowed book root.</summary>
    static bool IsAllowedBookPath(string modId, string path)
    {
        try
        {
            // The extension is checked before any path work. GetFullPath can throw on malformed
            // paths, and the catch turns that into a refusal.
            if (!path.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) return false;
            string full = Path.GetFullPath(path);
            if (IsUnder(full, ModLoader.ModsPath)) return true;
            foreach (string root in extraBookRoots)
                if (IsUnder(full, root)) return true;

            var mod = ModLoader.Mods.Find(m => m.Manifest.ID == modId);
            return mod != null && mod.FolderPath != null && IsUnder(full, mod.FolderPath);
        }
        catch { return false; }
    }

    /// <summary>
    /// The entry's full file path when it lies inside the allowed folders, otherwise
    /// null (logged when <paramref name="action"/> is given).
    /// </summary>
    static string GetAllowedEntryPath(Entry entry, string action)
    {
        string path = entry.path;
        string modId = entry.modId;
        string full;
        // A null or malformed path throws here and is treated as not allowed.
        try { full = Path.GetFullPath(path); }
        catch { full = null; }

        if (full != null && IsAllowedBookPath(modId, full)) return full;

        if (action != null)
            Debug.LogError(
                $"[PaperUI] Book '{entry.bookId}' of '{modId}': refusing to {action} '{path}', " +
                "outside the mod folders or not a .json file");
        return null;
    }

    static bool IsUnder(string fullPath, string root)
    {
        // The trailing separator keeps sibling folders apart. With root "/game/Mods", the prefix
        // is "/game/Mods/", so "/game/ModsExtra/a.json" is not treated as inside it.
        string prefix = Path.GetFullPath(root).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
        return fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
    }

    // ── writing back & reloading ──────────────────────────────────────────────

    /// <summary>Saves a book's data to its file. Returns false on failure or when the
    /// book has no file. The time stamp of the write is what lets the hot reload tell
    /// the game's own save from an edit made outside it.</summary>
    public static bool Save(Entry entry)
    {
        if (entry == null || !entry.IsFileBacked) return false;
        string safe = GetAllowedEntryPath(entry, "write");
        if (safe == null) return false;
        try
        {
            var dir = Path.GetDirectoryName(safe);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(safe, PaperJson.Serialize(entry.data));
            // The stamp of the game's own write is recorded, so HasChangedOnDisk does not treat
            // this save as an outside edit.
            entry.lastWrite = File.GetLastWriteTimeUtc(safe);
            return true;
        }
        catch (Exception e) { Debug.LogError($"[PaperUI] Cannot write {safe}: {e.Message}"); return false; }
    }

    /// <summary>True when the book's file time stamp differs from the one this
    /// registry last read or wrote.</summary>
    public static bool HasChangedOnDisk(Entry entry)
    {
        if (entry == null || !entry.IsFileBacked) return false;
        string full = GetAllowedEntryPath(entry, null);
        if (full == null || !File.Exists(full)) return false;
        // Inequality, not "newer", so restoring an older copy of the file also counts as a change.
        return File.GetLastWriteTimeUtc(full) != entry.lastWrite;
    }

    /// <summary>
    /// Reloads a book from its file. Returns true when a book was replaced. A file
    /// that fails to parse is not registered and the loaded book stays; its stamp is
    /// recorded, so the next edit retries.
    /// </summary>
    public static bool ReloadFromDisk(Entry entry, bool force = false)
    {
        if (entry == null || !entry.IsFileBacked) return false;
        // force skips the stamp comparison and rereads the file even when its stamp is unchanged.
        if (!force && !HasChangedOnDisk(entry)) return false;

        string modId = entry.modId;

        string safe = GetAllowedEntryPath(entry, "read");
        if (safe == null) return false;

        // Only reachable with force set: without force, HasChangedOnDisk already returns false for
        // a missing file, so the stamp check never lets a deleted file through.
        if (!File.Exists(safe))
        {
            // Deleted or renamed away: keep the book as it is.
            Debug.LogWarning($"[PaperUI] {safe} is gone; keeping the loaded book");
            // MinValue differs from any real file stamp, so if the file comes back, the next
            // HasChangedOnDisk sees a change and the book is read again.
            entry.lastWrite = DateTime.MinValue;
            return false;
        }

        string text;
        try { text = File.ReadAllText(safe); }
        catch (Exception e) { Debug.LogError($"[PaperUI] Cannot read {safe}: {e.Message}"); return false; }
        // The stamp is stored before parsing, so a file that fails to parse is not read again on
        // every reload, only after its next edit.
        entry.lastWrite = File.GetLastWriteTimeUtc(safe);

        var data = PaperJson.ParseBook(text, Path.GetFileName(safe));
        if (data == null) return false;   // the old book stays
        if (!string.IsNullOrEmpty(data.id) && data.id != entry.bookId)
            Debug.LogWarning($"[PaperUI] {Path.GetFileName(safe)}: the id changed to '{data.id}'; the book keeps '{entry.bookId}' (rename the file to rename the book)");
        // Forcing the entry's own id makes Register replace this same entry. Keeping the file's
        // new id would register a second book under a different key.
        data.id = entry.bookId;
        return Register(modId, data, safe) != null;
    }

    /// <summary>
    /// Re-registers a book's item from the current data, so an edit shows up on the
    /// item too.
    /// </summary>
    public static void RefreshItem(Entry entry)
    {
        if (entry == null || entry.data == null) return;
        RegisterItemNow(entry);
    }

    /// <summary>Reloads every book of an enabled mod whose file changed on disk and loads
    /// new book files. Only files with a new timestamp are read.</summary>
    public static int ReloadAll()
    {
        int n = 0;
        foreach (var mod in ModLoader.Mods)
        {
            // Disabled mods are skipped for reading, but books they already registered stay
            // registered.
            if (!mod.IsEnabled) continue;
            var folder = BooksFolder(mod);
            if (!Directory.Exists(folder)) continue;
            foreach (string file in Directory.GetFiles(folder, "*.json"))
            {
                var entry = entries.Values.FirstOrDefault(e => e.IsFileBacked && PathsEqual(e.path, file));
                if (entry == null) { if (LoadFile(mod.Manifest.ID, file) != null) n++; }
                else if (ReloadFromDisk(entry)) n++;
            }
        }
        return n;
    }

    /// <summary>
    /// Both sides are made absolute first, so a relative and an absolute path to the same file
    /// compare equal, ignoring case.
    /// </summary>
    static bool PathsEqual(string a, string b) =>
        string.Equals(Path.GetFullPath(a), Path.GetFullPath(b), StringComparison.OrdinalIgnoreCase);

    // ── items: books that exist in the world ───────────────────────────────────
    //
    //  A book with an "item" is registered as a game item when the mods' item directory
    //  is built (ModHook.OnModItemDirectoryInit); activating that item opens the book.

    // ── item creation ─────────────────────────────────────────────────────────

    /// <summary>Subscribes to the item directory's initialisation, once.</summary>
    static void EnsureHooked()
    {
        if (hooked) return;
        // The flag is set once, so repeated registrations never subscribe the handler twice.
        hooked = true;
        ModHook.OnModItemDirectoryInit += OnItemDirectoryInit;
    }

    static void OnItemDirectoryInit(ModItemDirectory directory)
    {
        liveDirectory = directory;
        foreach (var entry in entries.Values)
            if (entry.data?.item != null && !string.IsNullOrEmpty(entry.data.item.id))
            {
                entry.registeredItemId = entry.data.item.id;
                var captured = entry;
                // The factory calls CreateItem when an item is made, so the item reflects the
                // entry's data at that time, not at registration.
                directory.Add(entry.data.item.id, () => CreateItem(captured));
            }
    }

    /// <summary>
    /// Keeps an already-built item directory in step with a registry change made
    /// after ModHook.OnModItemDirectoryInit. A changed item is removed and added again.
    /// </summary>
    static void RegisterItemNow(Entry entry)
    {
        var directory = LiveDirectory();
        if (directory == null) return;

        string itemId = entry.data?.item != null && !string.IsNullOrEmpty(entry.data.item.id)
            ? entry.data.item.id
            : null;

        // The item id changed or was dropped, so the old id is taken out of the directory.
        // Otherwise it would keep producing this book's item.
        if (entry.registeredItemId != null && entry.registeredItemId != itemId)
        {
            directory.Remove(entry.registeredItemId);
            entry.registeredItemId = null;
        }

        if (itemId == null) return;

        var captured = entry;
        // Removing first replaces any factory already under this id, including this book's own
        // from an earlier registration.
        directory.Remove(itemId);
        directory.Add(itemId, () => CreateItem(captured));
        entry.registeredItemId = itemId;
    }

    static void UnregisterItem(Entry entry)
    {
        if (entry.registeredItemId == null) return;

        var directory = LiveDirectory();
        if (directory != null) directory.Remove(entry.registeredItemId);
        entry.registeredItemId = null;
    }

    static ModItemDirectory LiveDirectory()
    {
        // A directory whose factory table is gone is treated as not built, and changes wait for
        // the next initialisation.
        if (liveDirectory == null || liveDirectory.factoryDictionary == null) return null;
        return liveDirectory;
    }

    public static GameItem CreateItem(Entry entry)
    {
        var def = entry.data?.item;
        if (def == null) return null;

        var item = ItemDirectory.CreateEmptyItem(def.id);
        string mod = entry.modId;

        // A localised name is used only when both nameLoc and a mod id are set. Otherwise the
        // plain name is used, then Title, which itself falls back to the book id.
        item.name = !string.IsNullOrEmpty(def.nameLoc) && mod != null
            ? ModHelper.GetLocalized(mod, def.nameLoc)
            : !string.IsNullOrEmpty(def.name) ? def.name : entry.Title;
        item.shortDescription = !string.IsNullOrEmpty(def.descriptionLoc) && mod != null
            ? ModHelper.GetLocalized(mod, def.descriptionLoc)
            : def.description ?? "";

        ApplyItemSprite(item, def.sprite, mod);

        item.EnableTag("DOCUMENT", false);
        item.SetGameItemType("DOCUMENT");
        if (def.important) item.EnableTag("IMPORTANT_TAG", false);
        item.EnableTag("GUIDE_PAPER_TAG", false);
        BookHelper.InitPaperGuide(item);
        item.unitValue = def.value;

        // The item can be activated only while the player can read.
        item.canActivateSlotItemFunc = (_, _, _) => HealthData.CanRead();
        item.mayActivateSlotItemFunc = (_, _, _) => HealthData.CanRead();

        var fullId = entry.fullId;
        // The book is looked up by full id at activation, so a reloaded or re-registered book
        // opens with its current data.
        item.onActivateSlotItemFunc = (_, _, _) => Open(fullId);

        if (mod != null)
        {
            var pm = ModLoader.Mods.Find(m => m.Manifest.ID == mod);
            ModHelper.SetSource(item, mod, pm != null ? ModLoader.GetModLabel(pm.Manifest) : mod);
        }
        return item;
    }

    // ── sprites ───────────────────────────────────────────────────────────────

    static void ApplyItemSprite(GameItem item, string sprite, string modId)
    {
        // Three sprite forms. "bundle/name" loads from "Items/bundle": "items_misc/manual1" gives
        // bundle "Items/items_misc" and sprite "manual1". A bare name comes from the owning mod,
        // or from Items/items_misc when there is no mod.
        if (string.IsNullOrEmpty(sprite)) sprite = "items_misc/manual1";
        int slash = sprite.IndexOf('/');
        // slash > 0 treats a leading "/" as part of a bare name, not an empty bundle.
        if (slash > 0)
        {
            string bundle = sprite.Substring(0, slash);
            if (!bundle.StartsWith("Items/")) bundle = "Items/" + bundle;
            item.SetSpriteAndShape(bundle, sprite.Substring(slash + 1));
        }
        else if (modId != null)
        {
            item.SetSpriteAndShapeFromMod(modId, sprite);
        }
        else
        {
            item.SetSpriteAndShape("Items/items_misc", sprite);
        }
    }

    // ── debugging hooks ───────────────────────────────────────────────────────

    /// <summary>Spawns a book's item. Console command entry point.</summary>
    public static GameItem SpawnItem(string id)
    {
        var entry = Resolve(id);
        if (entry?.data?.item == null || string.IsNullOrEmpty(entry.data.item.id))
        { Debug.LogWarning($"[PaperUI] Book '{id}' has no item"); return null; }
        return ItemSpawner.Spawn(entry.data.item.id);
    }
}

/// <summary>Console commands for PaperUI.</summary>
public static class PaperDebugCommands
{
    public static string List()
    {
        var sb = new System.Text.StringBuilder();
        var loaded = PaperBookRegistry.Loaded.OrderBy(e => e.fullId).ToList();
        if (loaded.Count == 0)
            return "No paper books registered (mods add them in Books/*.json, or make one with F9 > Modding > Paper Editor).";

        foreach (var e in loaded)
        {
            sb.Append(e.fullId).Append("  pages=").Append(e.data.pages.Count);
            if (e.data.item != null) sb.Append("  item=").Append(e.data.item.id);
            if (e.IsFileBacked) sb.Append("  file=").Append(e.path);
            if (e.open != null && e.open.IsVisible) sb.Append("  [open]");
            sb.AppendLine();
        }
        return sb.ToString();
    }

    public static string Open(string id)
    {
        var ui = PaperBookRegistry.Open(id);
        return ui == null ? $"No book '{id}', or no paper canvas in this scene." : $"Opened {ui.Id} ({ui.PageCount} page(s))";
    }

    public static string Close(string id = null)
    {
        // No id closes every book.
        if (string.IsNullOrEmpty(id)) PaperBookRegistry.CloseAll();
        else PaperBookRegistry.Close(id);
        return "ok";
    }

    public static string Reload()
    {
        int n = PaperBookRegistry.ReloadAll();
        return $"{n} book(s) changed.";
    }

    /// <summary>Build or retarget the in-game editor, optionally opening a book.</summary>
    public static string Edit(string id = null)
    {
        var editor = PaperEditor.Ensure();
        if (editor == null) return "No CustomUIManager in the scene.";
        PaperEditorWindow.Open(editor);

        if (string.IsNullOrEmpty(id)) return "Editor window opened.";

        var entry = PaperBookRegistry.Resolve(id);
        // A placeholder created by OnOpened resolves but has no data to edit.
        if (entry == null || entry.data == null) return $"No book '{id}'.";
        editor.Edit(entry);
        return editor.Status;
    }

    public static string Item(string id)
    {
        var item = PaperBookRegistry.SpawnItem(id);
        return item == null ? $"Book '{id}' has no item or does not exist." : $"Spawned {item.name}";
    }
}
