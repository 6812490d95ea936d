using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J2: the night's autosave with its day snapshots, the Load Game screen, and the save folder's repair rules.
public class SaveSlotTests
{
    [Fact]
    public void NightSnapshotsDayOneAndTheLoadScreenCopiesRenamesDeletesAndLoadsThatDay()
    {
        string data = GameRun.Start();
        GameRun.Run(NewGameTests.NewGame);
        int slot = PlayerStore.Instance.saveSlotId;
        int dayOneCash = PlayerStore.Instance.playerCash;
        PlayerStore.Instance.EndDay();
        EndOfDayUIManager.Instance.OpenUI();
        EndOfDayUIManager.Instance.OnEndDayButtonClick();
        GameRun.Run("wait 120");

        // The night's save moved day 1 aside under its day and moment, and the slot now holds day 2.
        SaveHistoryEntry dayOne = Assert.Single(SaveFiles.LoadHistory(slot));
        Assert.Equal((1, dayOneCash), (dayOne.dayCount, dayOne.credit));
        Assert.Equal(SaveFiles.HistoryFile(slot, 1, dayOne.saveDateTime), dayOne.file);
        Assert.True(File.Exists(Path.Combine(data, dayOne.file)));
        Assert.Equal(2, Preview(slot).dayCount);

        GameRun.Start(Scenes.Menu, data);
        GameRun.Run("click Load Game\nclick Duplicate\nclick (copy)\ntype Night Shift\nclick headerTitle");
        int copy = Active().Single(id => id != slot);
        Assert.Equal(("Night Shift", 2), (Preview(copy).customName, Preview(copy).dayCount));
        string copiedDay = Path.Combine(data, SaveFiles.HistoryFile(copy, 1, dayOne.saveDateTime));
        Assert.True(File.Exists(copiedDay));

        // The delete confirmation shows its buttons at their size, and each is clicked where it is drawn: cancel keeps the copy.
        ClickOnPlate("Night Shift", "Delete");
        Assert.Matches(@"dialogConfirm \[\d+,\d+ 256x42\] Button[^\n]*\n(.*\n)*dialogCancel \[\d+,\d+ 256x42\] Button", GameRun.Run("screen"));
        Assert.DoesNotContain("on top there", GameRun.Run("click dialogCancel"));
        Assert.Equal(2, Active().Count);
        ClickOnPlate("Night Shift", "Delete");
        Assert.DoesNotContain("on top there", GameRun.Run("click dialogConfirm"));
        Assert.Equal(new[] { slot }, Active());
        Assert.False(File.Exists(Path.Combine(data, SaveFiles.Slot(copy))));
        Assert.False(File.Exists(copiedDay));

        GameRun.Run("click Load\nwait 200"); // the day-1 row under the run's plate
        Assert.Equal(Scenes.Store, SceneManager.GetActiveScene().name);
        Assert.Equal((1, dayOneCash), (StoreStation.Instance.dayCounter, PlayerStore.Instance.playerCash));
        Assert.Empty(GameRun.Errors());
    }

    [Fact]
    public void DamagedSavesAreMovedAsideAndTheNewestIntactDayTakesOver()
    {
        string data = GameRun.Start();
        DateTime dayOne = new DateTime(2024, 3, 1, 20, 0, 0), dayTwo = dayOne.AddDays(1);
        // Run 4: its latest save was cut short, day 2 is intact, day 1 was zero-filled.
        WriteSave(SaveFiles.Slot(4), 900);
        Truncate(SaveFiles.Slot(4));
        WriteSave(SaveFiles.HistoryFile(4, 2, dayTwo), 800);
        File.WriteAllBytes(SaveFiles.AbsolutePath(SaveFiles.HistoryFile(4, 1, dayOne)), new byte[64]);
        SaveFiles.RegisterSlot(4, new SavePreviewData { slotId = 4, dayCount = 3, credit = 900, customName = "Run Four" });
        SaveFiles.IndexSave("history_4", new List<SaveHistoryEntry>
        {
            new SaveHistoryEntry { file = SaveFiles.HistoryFile(4, 2, dayTwo), dayCount = 2, credit = 800, saveDateTime = dayTwo },
            new SaveHistoryEntry { file = SaveFiles.HistoryFile(4, 1, dayOne), dayCount = 1, credit = 700, saveDateTime = dayOne },
        });
        // Run 5: its only save is empty.
        File.WriteAllText(SaveFiles.AbsolutePath(SaveFiles.Slot(5)), "");
        SaveFiles.RegisterSlot(5, new SavePreviewData { slotId = 5, dayCount = 1 });

        Assert.Equal(2, SaveFiles.RepairDamagedRuns());

        Assert.True(SaveFiles.IsSaveFileIntact(SaveFiles.AbsolutePath(SaveFiles.Slot(4)), out _));
        Assert.Equal(800, ES3.Load<StoreHead>("playerStore", SaveFiles.Slot(4)).playerCash);
        Assert.Equal((2, 800, dayTwo, "Run Four"), (Preview(4).dayCount, Preview(4).credit, Preview(4).lastSaveDateTime, Preview(4).customName));
        Assert.Empty(SaveFiles.LoadHistory(4));
        Assert.Equal(2, Directory.GetFiles(data, "save_4*.corrupt-*").Length);
        // Run 5 had nothing intact: no longer offered, its file kept aside.
        Assert.Equal(new[] { 4 }, Active());
        Assert.Equal(new[] { 4 }, SaveUIManager.GetOrderedSlotIds());
        Assert.Null(Preview(5));
        Assert.Single(Directory.GetFiles(data, "save_5.es3.corrupt-*"));
        var repairs = SaveFiles.TakeRecentRepairs().ToDictionary(r => r.slotId);
        Assert.Equal((2, 2, "Run Four"), (repairs[4].promotedDay, repairs[4].quarantined, repairs[4].runName));
        Assert.Equal((-1, 1), (repairs[5].promotedDay, repairs[5].quarantined));

        // The shape check behind it: "{" first and "}" last, past a byte order mark and white space.
        string probe = SaveFiles.AbsolutePath("probe.es3");
        Assert.Equal("missing", Damage(probe));
        var cases = new (byte[] bytes, string reason)[]
        {
            (new byte[0], "empty"),
            (new byte[] { 0, 0, 0 }, "zero-filled"),
            (Bytes(" \n\t "), "no content"),
            (Bytes("<xml/>"), "not a save file"),
            (Bytes("{\"a\":1"), "cut short"),
            (Bytes("{\"a\":1").Concat(new byte[8]).ToArray(), "cut short, the end is zero-filled"),
            (new byte[] { 0xEF, 0xBB, 0xBF }.Concat(Bytes(" {\"a\":1}\r\n")).ToArray(), null),
        };
        foreach (var (bytes, reason) in cases)
        {
            File.WriteAllBytes(probe, bytes);
            Assert.Equal(reason, Damage(probe));
        }
    }

    [Fact]
    public void FilesTheIndexDoesNotKnowAreRegisteredOrSkipped()
    {
        string data = GameRun.Start();
        WriteSave(SaveFiles.Slot(0), 100);
        SaveFiles.RegisterSlot(0, new SavePreviewData { slotId = 0, credit = 100, dayCount = 9 });
        SaveFiles.IndexSave("slotIdGenerator", 1);
        WriteSave(SaveFiles.Slot(7), 700);                       // a run whose index entry was lost
        WriteSave("save_old.es3", 250);                           // a save renamed by hand
        DateTime stamp = new DateTime(2024, 1, 1, 10, 10, 10);
        WriteSave(SaveFiles.HistoryFile(3, 5, stamp), 350);       // only an earlier day of run 3 is left
        ES3.Save("somethingElse", 1, "save_9.es3");              // not a save
        WriteSave(SaveFiles.Slot(8), 800);
        Truncate(SaveFiles.Slot(8));                              // damaged, nothing earlier

        List<int> added = SaveFiles.ScanAndRegisterOrphans();

        Assert.Equal(new[] { 1, 3, 7 }, added.OrderBy(i => i));
        Assert.Equal(new[] { 0, 1, 3, 7 }, Active().OrderBy(i => i));
        Assert.Equal((700, 250, 9), (Preview(7).credit, Preview(1).credit, Preview(0).dayCount));
        Assert.False(File.Exists(Path.Combine(data, "save_old.es3")));
        Assert.Equal(250, ES3.Load<StoreHead>("playerStore", SaveFiles.Slot(1)).playerCash);
        // Run 3 continues from its day 5, day and moment from the file name, cash from the file's head.
        Assert.Equal((5, 350, stamp), (Preview(3).dayCount, Preview(3).credit, Preview(3).lastSaveDateTime));
        Assert.True(File.Exists(SaveFiles.AbsolutePath(SaveFiles.Slot(3))));
        Assert.Null(Preview(8));
        Assert.Null(Preview(9));
        // The generator ends past every listed id.
        Assert.Equal(8, SaveFiles.IndexLoad("slotIdGenerator", 0));

        // Import takes only an intact save with a store in it, as the next free slot.
        string outside = Path.Combine(data, "elsewhere");
        Directory.CreateDirectory(outside);
        File.WriteAllText(Path.Combine(outside, "cut.es3"), "{\"playerStore\":{");
        File.WriteAllText(Path.Combine(outside, "other.es3"), "{\"x\":1}");
        File.Copy(SaveFiles.AbsolutePath(SaveFiles.Slot(7)), Path.Combine(outside, "good.es3"));
        Assert.Equal(-1, SaveFiles.ImportFromFile(Path.Combine(outside, "cut.es3")));
        Assert.Equal(-1, SaveFiles.ImportFromFile(Path.Combine(outside, "other.es3")));
        Assert.Equal(-1, SaveFiles.ImportFromFile(Path.Combine(outside, "none.es3")));
        Assert.Equal(8, SaveFiles.ImportFromFile(Path.Combine(outside, "good.es3")));
        Assert.Equal(700, Preview(8).credit);
        Assert.Contains(8, Active());
    }

    [Fact]
    public void HistoryKeepsOneDayFewerThanTheOptionAndARotationCanBeUndone()
    {
        string data = GameRun.Start();
        // "With 5, the four newest earlier files stay."
        EmporiumOption.Instance.saveHistoryDays = 5;
        DateTime start = new DateTime(2024, 5, 1, 8, 0, 0);
        for (int day = 1; day <= 6; day++) SaveDay(2, day, start.AddDays(day));
        Assert.Equal(new[] { 6, 5, 4, 3 }, SaveFiles.LoadHistory(2).Select(e => e.dayCount));
        Assert.Equal(4, Directory.GetFiles(data, "save_2_day*.es3").Length);
        Assert.False(File.Exists(SaveFiles.AbsolutePath(SaveFiles.HistoryFile(2, 2, start.AddDays(2)))));

        // The same day and moment again replaces its entry instead of adding one.
        SaveDay(2, 6, start.AddDays(6));
        Assert.Equal(new[] { 6, 5, 4, 3 }, SaveFiles.LoadHistory(2).Select(e => e.dayCount));

        // The option is clamped to 1..10: at 0 one day is kept, the slot file itself.
        EmporiumOption.Instance.saveHistoryDays = 0;
        SaveDay(2, 7, start.AddDays(7));
        Assert.Empty(SaveFiles.LoadHistory(2));
        Assert.Empty(Directory.GetFiles(data, "save_2_day*.es3"));
        Assert.Null(SaveFiles.RotateIntoHistory(2)); // nothing in the slot to rotate
        EmporiumOption.Instance.saveHistoryDays = 11;
        for (int day = 8; day <= 20; day++) SaveDay(2, day, start.AddDays(day));
        Assert.Equal(9, SaveFiles.LoadHistory(2).Count);

        // A save that never completed: the rotated file becomes the slot's save again.
        WriteSave(SaveFiles.Slot(2), 2100);
        string rotated = SaveFiles.RotateIntoHistory(2);
        SaveFiles.RestoreFromHistory(2, rotated);
        Assert.Equal(2100, ES3.Load<StoreHead>("playerStore", SaveFiles.Slot(2)).playerCash);
        Assert.DoesNotContain(SaveFiles.LoadHistory(2), e => e.file == rotated);
        // A slot that already has a save keeps it; only the entry is dropped.
        string kept = SaveFiles.LoadHistory(2)[0].file;
        SaveFiles.RestoreFromHistory(2, kept);
        Assert.Equal(2100, ES3.Load<StoreHead>("playerStore", SaveFiles.Slot(2)).playerCash);
        Assert.True(File.Exists(SaveFiles.AbsolutePath(kept)));
        Assert.DoesNotContain(SaveFiles.LoadHistory(2), e => e.file == kept);

        // An earlier day that is gone falls back to the latest save.
        NewGameData pick = NewGameData.Instance;
        pick.saveSlot = 2;
        pick.saveFile = "save_2_day1_20000101-000000.es3";
        Assert.Equal(SaveFiles.Slot(2), SaveFiles.ResolveLoadFile(pick));
        Assert.Null(pick.saveFile);
    }

    [Fact]
    public void DuplicateTakesTheNextFreeSlotWithItsOwnDaysAndNamesAreTrimmedOrCleared()
    {
        string data = GameRun.Start();
        DateTime stamp = new DateTime(2024, 2, 2, 22, 0, 0);
        WriteSave(SaveFiles.Slot(0), 300);
        WriteSave(SaveFiles.HistoryFile(0, 4, stamp), 280);
        SaveFiles.RegisterSlot(0, new SavePreviewData { slotId = 0, dayCount = 5, credit = 300, startType = NewGameData.StartType.FARMER, startScenarioId = "" });
        SaveFiles.IndexSave("history_0", new List<SaveHistoryEntry> { new SaveHistoryEntry { file = SaveFiles.HistoryFile(0, 4, stamp), dayCount = 4, credit = 280, saveDateTime = stamp } });
        SaveFiles.IndexSave("slotIdGenerator", 1);
        WriteSave(SaveFiles.Slot(1), 10); // taken on disk, though not listed

        Assert.Equal(2, SaveFiles.DuplicateSlot(0, "Mine (copy)"));
        Assert.Equal((2, 5, 300, "Mine (copy)"), (Preview(2).slotId, Preview(2).dayCount, Preview(2).credit, Preview(2).customName));
        SaveHistoryEntry copied = Assert.Single(SaveFiles.LoadHistory(2));
        Assert.Equal((SaveFiles.HistoryFile(2, 4, stamp), 4, 280), (copied.file, copied.dayCount, copied.credit));
        Assert.True(File.Exists(SaveFiles.AbsolutePath(copied.file)));
        Assert.Equal(SaveFiles.HistoryFile(0, 4, stamp), Assert.Single(SaveFiles.LoadHistory(0)).file);
        Assert.Null(Preview(0).customName);
        Assert.Equal(-1, SaveFiles.DuplicateSlot(6, "none"));

        SaveFiles.RenameSlot(2, "  Night Shift ");
        Assert.Equal("Night Shift", SaveUIManager.GetPreview(2).GetDisplayName());
        SaveFiles.RenameSlot(2, "   ");
        Assert.Null(Preview(2).customName);
        Assert.Equal(NewGameData.GetStartDisplayName(NewGameData.StartType.FARMER, ""), Preview(2).GetDisplayName());
        Assert.Equal(Preview(2).GetDisplayName(), new SavePreviewData { customName = "", startType = NewGameData.StartType.FARMER, startScenarioId = "" }.GetDisplayName());

        // Deleting a run takes its earlier days with it.
        SaveFiles.DeleteSlot(2);
        Assert.Equal(new[] { 0 }, Active());
        Assert.Empty(Directory.GetFiles(data, "save_2*"));
        Assert.Null(SaveFiles.IndexLoad<List<SaveHistoryEntry>>("history_2", null));
        // Quarantine only takes a bare name inside the save folder.
        Assert.False(SaveFiles.QuarantineFile("sub/save_0.es3"));
        Assert.True(File.Exists(SaveFiles.AbsolutePath(SaveFiles.Slot(0))));
    }

    [Fact]
    public void AnUnreadableSettingsFileIsMovedAsideBeforeTheFirstScene()
    {
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "SaveFile.es3"), "{\"masterVolume\":0.5,\"resolu");
        GameRun.Start(Scenes.Menu, data);
        Assert.Single(Directory.GetFiles(data, "SaveFile.es3.corrupt-*"));
        Assert.Equal(Scenes.Menu, SceneManager.GetActiveScene().name);
        Assert.Empty(GameRun.Errors());

        // Shaped like a save but not parsing is caught by the read; a sound file stays.
        string settings = new ES3Settings().FullPath;
        File.WriteAllText(settings, "{\"masterVolume\": }");
        Assert.True(SaveFiles.RepairSettingsFile());
        ES3.Save("masterVolume", 0.25f);
        Assert.False(SaveFiles.RepairSettingsFile());
        Assert.Equal(0.25f, ES3.Load<float>("masterVolume"));
    }

    // ---- helpers ----

    class StoreHead { public int playerCash; public string saveVersion = "VERSION 100-Rev13"; }

    static void WriteSave(string name, int cash)
    {
        using (ES3Writer writer = ES3Writer.Create(new ES3Settings(name)))
        {
            writer.Write("playerStore", new StoreHead { playerCash = cash });
            writer.Save();
        }
    }

    /// <summary>A save the game wrote for day <paramref name="day"/>, then the rotation the next save starts with.</summary>
    static void SaveDay(int slot, int day, DateTime stamp)
    {
        WriteSave(SaveFiles.Slot(slot), day * 100);
        SaveFiles.IndexSave("preview_" + slot, new SavePreviewData { slotId = slot, dayCount = day, credit = day * 100, lastSaveDateTime = stamp });
        SaveFiles.RotateIntoHistory(slot);
    }

    static void Truncate(string name)
    {
        string path = SaveFiles.AbsolutePath(name);
        byte[] bytes = File.ReadAllBytes(path);
        File.WriteAllBytes(path, bytes.Take(bytes.Length / 2).ToArray());
    }

    static byte[] Bytes(string s) => System.Text.Encoding.UTF8.GetBytes(s);

    static string Damage(string path) => SaveFiles.IsSaveFileIntact(path, out string reason) ? null : reason;

    static SavePreviewData Preview(int slot) => SaveFiles.IndexLoad<SavePreviewData>("preview_" + slot, null);

    static List<int> Active() => SaveFiles.IndexLoad("activeSaveSlotId", new List<int>());

    /// <summary>The player's click on a button of the plate (or row) showing this title.</summary>
    internal static void ClickOnPlate(string title, string button)
    {
        Transform body = UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshProUGUI>()
            .Single(t => t.text == title && t.gameObject.activeInHierarchy).transform.parent;
        Commands.Click(Commands.Centre((RectTransform)body.Find(button)));
        GameRun.Run("wait 5");
    }
}
