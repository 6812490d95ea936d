/*
 * Tests of the mod system that drive a real game run. Each test gets a fresh data folder and uses
 * TinyMod to emit a small mod assembly with its manifest into that folder's Mods. It then
 * simulates quitting and starting again with Restart, which clears the statics of ModLoader,
 * ModTrust and ModTrustList through reflection before GameRun.Start. A mod is approved through
 * ModLoader.CheckEnable and then ApproveAndEnable, and its code only runs after a further restart.
 * Tests that add content to static registries or subscribe to ModHook remove it in finally blocks,
 * because every test shares one process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using Xunit;
using Xunit.Abstractions;

// The mod system (M1-M4): local mods found, vetted, approved and loaded; the mod manager; the mod API; paper books.
// Mods are written at test time by TinyMod (below), each under its own assembly name, into <data>/Mods.
public class ModTests
{
    /// <summary>
    /// Each call names a new folder by a GUID under the temp directory, so tests never share saves,
    /// mods or config files; TinyMod.Write creates the Mods folder beneath it.
    /// </summary>
    static string NewData() => Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The result is "t7." plus the stem plus six hex characters, e.g. "t7.probe3f9a1c". TinyMod
    /// turns the dots into underscores for the assembly name, so each test's assembly name differs
    /// within the process.
    /// </summary>
    static string NewId(string stem) => "t7." + stem + Guid.NewGuid().ToString("N").Substring(0, 6);
    /// <summary>
    /// Single throws when the id is absent or listed twice, so a mod that was not discovered, or a
    /// registry entry left from an earlier start, fails the test here.
    /// </summary>
    static LoadedMod Mod(string id) => ModLoader.Mods.Single(m => m.Manifest.ID == id);
    /// <summary>
    /// The one-string overload; Calling emits a call to it so that the mod's code reads files,
    /// which the scanner reports as the "files" capability.
    /// </summary>
    static readonly MethodInfo ReadAllText = typeof(File).GetMethod(nameof(File.ReadAllText), new[] { typeof(string) });

    /// <summary>Quits and starts the game again on the same data folder, at the menu.</summary>
    static void Restart(string data)
    {
        // The statics must be cleared first, or the mod list, order and approvals from before the
        // restart would still be there when the game starts.
        TinyMod.Restart();
        GameRun.Start(Scenes.Menu, data);
    }

    [Fact]
    public void ApprovedLocalModLoadsAtNextStartWithItsPatchAndInit()
    {
        string data = NewData(), id = NewId("probe");
        TinyMod.Write(Path.Combine(data, "Mods"), id, "<Capabilities/>", TinyMod.Probe);
        Restart(data);
        Assert.False(Mod(id).IsEnabled); // found, but nothing runs before the player approves it
        LoadedMod found = Mod(id);
        // Approval alone does not run anything: the check result is passed in, and the mod's code
        // only loads at the next start.
        ModLoader.ApproveAndEnable(found, ModLoader.CheckEnable(found));

        // This is the next start, at which the approved mod's Init and OnEnable run and its
        // Harmony patch is applied.
        Restart(data);
        // Opening the Mods panel calls OpenModPanel, so the postfix should have counted exactly
        // one call.
        GameRun.Run("click Mods");

        LoadedMod mod = Mod(id);
        Assert.True(mod.IsEnabled, mod.LoadError);
        Assert.Equal(ModTrustState.Match, mod.TrustState);
        // ProbeMod's public fields are set by the emitted Init and OnEnable, so reading them by
        // reflection proves both methods ran.
        Type probe = mod.Instance.GetType();
        Assert.Equal(id, ((ModManifest)probe.GetField("manifest").GetValue(mod.Instance)).ID);
        Assert.True((bool)probe.GetField("enabled").GetValue(mod.Instance));
        Assert.Equal(1, (int)mod.Assembly.GetType("ProbePatch").GetField("calls").GetValue(null)); // its Harmony postfix on OpenModPanel
        // Each audit line carries the id followed by a space, which keeps one id from matching the
        // start of a longer one.
        Assert.Contains(File.ReadAllLines(ModLoader.AuditPath), l => l.Contains("audit: " + id + " ") && l.Contains("running=True trust=Match"));
    }

    [Fact]
    public void ModManagerAsksForTheDeclaredCapabilitiesBeforeEnabling()
    {
        string data = NewData(), id = NewId("files");
        // Writing "Files" with a capital is accepted because the manifest parser lowercases
        // capability names.
        TinyMod.Write(Path.Combine(data, "Mods"), id, "<Capabilities><Capability>Files</Capability></Capabilities>", TinyMod.Calling(ReadAllText));
        Restart(data);
        // Closes the first start's welcome, opens the Mods panel and accepts its warning.
        GameRun.Run("click Close\nclick Mods\nclick I understand");

        GameRun.Run("click " + id + "\nclick button_activate"); // the mod's row, then Activate
        // The first Activate shows the capability prompt instead of enabling the mod.
        string prompt = GameRun.Run("screen");
        Assert.Contains("Reading and writing files", prompt);
        Assert.DoesNotContain(id, ModLoader.EnabledMods);

        // Pressing Activate again confirms the prompt.
        GameRun.Run("click button_activate");
        Assert.Contains(id, ModLoader.EnabledMods);
        // The detected list comes from scanning the assembly, which found the ReadAllText call.
        Assert.Equal(new[] { "files" }, ModTrust.Get(id).detected);
        // The load order is saved under the ES3 key "modOrder", and RestartRequired is set because
        // code only loads at a start.
        Assert.Contains(id, ES3.Load<List<string>>("modOrder"));
        Assert.True(ModLoader.RestartRequired);
    }

    [Fact]
    public void ModContentReachesTheRunAndModDataSurvivesASave()
    {
        string data = NewData(), mod = NewId("content");
        string perk = mod + ".perk", difficulty = mod + ".brutal", plain = mod + ".plain", upgrade = mod + ".upgrade";
        // The handler writes into a local variable so that the test can see which difficulty id
        // the run applied; it is unsubscribed in finally, since the event is static.
        string applied = null;
        Action<string> onApplied = d => applied = d;
        ModHook.OnDifficultyApplied += onApplied;
        try
        {
            // extraPerkSlots 2 shows up as the perk's maxSlot, which is checked below together
            // with the source mod.
            ModHelper.AddStartingPerk(mod, perk, 3, StartingPerk.StartingPerkType.NEGATIVE, null, null, extraPerkSlots: 2);
            // Starts from the "hard" preset and then applies the customizer, so retailMarkup ends
            // at 7.
            ModHelper.AddDifficulty(mod, difficulty, 99, null, null, rules => rules.retailMarkup = 7, "hard");
            // An unknown preset with no customizer gives rules equal to Normal's; they are
            // compared as JSON because the rules object is a separate instance.
            ModHelper.AddDifficulty(mod, plain, 98, null, null, null, "no_such_preset");
            ModHelper.AddNetworkUpgrade(mod, upgrade, 1234, "", null, null, null);
            Assert.Equal((mod, 2), (StartingPerkList.GetModPerk(perk).source, StartingPerkList.GetModPerk(perk).maxSlot));
            Assert.Equal(7, Difficulty.Get(difficulty).rules.retailMarkup);
            Assert.Equal(UnityEngine.JsonUtility.ToJson(Difficulty.Normal.rules), UnityEngine.JsonUtility.ToJson(Difficulty.Get(plain).rules));
            Assert.Equal(1234, NetworkUpgrade.GetDefinition(upgrade).cost);

            GameRun.Start(Scenes.Menu, data);
            // The difficulty is chosen before the store scene loads, so that loading the run
            // raises OnDifficultyApplied with this id.
            NewGameData.Instance.difficultyId = difficulty;
            GameRun.Run("load " + Scenes.Store);
            Assert.Equal(difficulty, applied);
            Assert.True(PlayerStore.Instance.networkUpgrade.ContainsKey(upgrade));
            // Mod data is set after the run exists and is then written with the run's save.
            ModHelper.SetModDataInt(mod, "coins", 42);
            PlayerStore.Instance.SaveGame();
            int slot = PlayerStore.Instance.saveSlotId;

            // Resetting applied means the final assertion can only pass if loading the save raised
            // the event again.
            applied = null;
            GameRun.Start(Scenes.Menu, data);
            // After the restart and before any save is loaded the value reads 0, so mod data lives
            // in the run's save rather than in the process.
            Assert.Equal(0, ModHelper.GetModDataInt(mod, "coins"));
            NewGameData.Instance.saveSlot = slot;
            GameRun.Run("load " + Scenes.Store);
            Assert.Equal(42, ModHelper.GetModDataInt(mod, "coins"));
            Assert.Equal(difficulty, applied);
        }
        finally
        {
            // Removes everything the test registered under this mod id, so later tests see the
            // registries as they were.
            ModHook.OnDifficultyApplied -= onApplied;
            ModHelper.RemoveStartingPerks(mod);
            ModHelper.RemoveDifficulties(mod);
            ModHelper.RemoveNetworkUpgrades(mod);
        }
    }

    [Fact]
    public void ConfigWindowSavesATypedValueToTheModsConfigFile()
    {
        string data = NewData(), id = NewId("config");
        // ConfigMod defines the "greeting" setting in OnEnable, so it only exists once the mod is
        // approved and loaded at the following start.
        TinyMod.Write(Path.Combine(data, "Mods"), id, "<Capabilities/>", TinyMod.Configured(id));
        Restart(data);
        ModLoader.ApproveAndEnable(Mod(id), ModLoader.CheckEnable(Mod(id)));
        Restart(data);

        // Closes the welcome, accepts the Mods warning, selects the mod's row and clicks the
        // control named closebutton_settings.
        GameRun.Run("click Close\nclick Mods\nclick I understand\nclick " + id + "\nclick closebutton_settings");
        // The entry's tooltip shows over the info mark after its label, and hides off it.
        GameRun.Run("mouse " + GameRun.InfoMark("label_label_greeting"));
        Assert.Equal("Said at the door", GameRun.Tooltip());
        // Moving the pointer onto the Apply button takes it off the info mark, so the tooltip must
        // disappear.
        GameRun.Run("mouse " + GameRun.At(Commands.Find("button_apply")));
        Assert.Null(GameRun.Tooltip());
        GameRun.Run("click input_greeting\ntype hi there\nclick button_apply");
        // The config file is read straight from disk, which shows that Apply wrote it.
        string saved = File.ReadAllText(ModConfig.For(id).FilePath);
        Assert.Contains("hi there", saved);
        Assert.DoesNotContain("hello", saved); // the field's text was selected on focus, so typing replaced it
    }

    [Fact]
    public void PaperEditorWritesANewBookAndItsCheckTabFindsDoubledIdsAndMissingTemplates()
    {
        // Malformed JSON yields null rather than throwing.
        Assert.Null(ModHelper.ParsePaperBook("{ not json"));
        // The book deliberately holds three problems: element id "a" used twice, template "ghost"
        // and background "nowhere", which are the three messages the Check tab must report below.
        PaperBookData book = ModHelper.ParsePaperBook("{\"id\":\"note\",\"background\":\"nowhere\",\"pages\":[{\"template\":\"ghost\",\"elements\":["
            + "{\"id\":\"a\",\"text\":\"one\"},{\"id\":\"a\",\"text\":\"two\",\"y\":200}],\"slots\":null}]}");
        Assert.NotNull(book.pages[0].slots); // normalized

        string data = NewData(), mod = NewId("paper");
        TinyMod.Write(Path.Combine(data, "Mods"), mod, "<Capabilities/>", TinyMod.Probe);
        File.WriteAllText(Path.Combine(data, DevTools.MARKER_FILE), ""); // F9 is the developer's: dev.txt beside the game
        MetaJobTests.NewProcess();
        Restart(data);
        ModLoader.ApproveAndEnable(Mod(mod), ModLoader.CheckEnable(Mod(mod)));
        Restart(data);
        // The editor is opened inside a run, in the store scene; the wait lets the scene settle
        // before the book is registered.
        GameRun.Run("click Close\nload " + Scenes.Store + "\nwait 150");
        // Registered after the restart, so that Restart's clearing does not remove it;
        // RemovePaperBooks in finally removes it again.
        ModHelper.RegisterPaperBook(mod, book);
        try
        {
            // F9 only opens the developer panel because the marker file was written above.
            GameRun.Run("key F9\nclick Modding Panel\nclick Paper Editor\nclick (note)\nclick Check\nclick Run checks");
            string screen = GameRun.Run("screen");
            Assert.Contains("Id 'a' is used 2 times", screen);
            Assert.Contains("Template 'ghost' does not exist", screen);
            Assert.Contains("Background 'nowhere' not found", screen);

            // Leaves the checked book, starts a new one with id "guide" and display name "Guide",
            // and creates it.
            GameRun.Run("click Book\nclick Stop editing\nclick fuel_guide\ntype guide\nclick shown in the editor\ntype Guide\nclick Create and edit");
            // The new book is written as guide.json in the mod's books folder, and the name
            // appears in it as a JSON string.
            Assert.Contains("\"Guide\"", File.ReadAllText(Path.Combine(PaperBookRegistry.BooksFolder(Mod(mod)), "guide.json")));
            GameRun.Run("click Stop editing");
        }
        finally
        {
            ModHelper.RemovePaperBooks(mod);
            MetaJobTests.NewProcess();
        }
    }

    [Fact]
    public void ScannerTellsCapabilitiesFromHardFlagsAndTheEnablerRefusesWhatIsUndeclared()
    {
        string data = NewData();
        // Declares no capabilities yet reads files, which makes it the case of an undeclared
        // capability.
        string files = TinyMod.Write(Path.Combine(data, "Mods"), NewId("undeclared"), "<Capabilities/>", TinyMod.Calling(ReadAllText));
        // Calling ModLoader.SetModEnabled targets the loader itself, which the scanner treats as a
        // hard flag.
        string rogue = TinyMod.Write(Path.Combine(data, "Mods"), NewId("rogue"), "<Capabilities/>",
            TinyMod.Calling(typeof(ModLoader).GetMethod(nameof(ModLoader.SetModEnabled))));
        Restart(data);

        ModScanResult clean = ModScanner.Scan(Directory.GetFiles(files, "*.dll"), null, files, true);
        Assert.Equal(new[] { "files" }, clean.Capabilities);
        // Reading files counts as a capability, not a hard flag, so this scan is not refused.
        Assert.Empty(clean.HardFlags);
        ModScanResult flagged = ModScanner.Scan(Directory.GetFiles(rogue, "*.dll"), null, rogue, true);
        Assert.Contains(flagged.HardFlags, f => f.Kind == ModScanner.FLAG_LOADER_TARGET);
        Assert.True(flagged.Refused);

        // The folder name is the mod id, because TinyMod.Write names the folder after it.
        LoadedMod undeclared = Mod(Path.GetFileName(files));
        ModEnableCheck check = ModLoader.CheckEnable(undeclared);
        // "files" was found by the scan but not declared in the manifest, so the check carries a
        // refusal.
        Assert.Equal(new[] { "files" }, check.Undeclared);
        Assert.NotNull(check.Refusal);
        // Approving with a refused check must leave the mod disabled.
        ModLoader.ApproveAndEnable(undeclared, check);
        Assert.False(ModLoader.IsModEnabled(undeclared.Manifest.ID));
        Assert.NotNull(ModLoader.CheckEnable(Mod(Path.GetFileName(rogue))).Refusal);
    }

    [Fact]
    public void ManifestsMustNameAssembliesInsideTheFolderAndKnownCapabilities()
    {
        string folder = Path.Combine(NewData(), "m");
        Directory.CreateDirectory(folder);
        // Writes a manifest with the fixed ID my.mod plus the given body, then parses the folder
        // the way the tools do, returning null and a problem text on error.
        ModManifest Parse(string body, out string problem)
        {
            File.WriteAllText(Path.Combine(folder, "manifest.xml"), "<Mod><ID>my.mod</ID>" + body + "</Mod>");
            return ModLoader.ParseManifestForTools(folder, out problem);
        }
        // Backslashes become forward slashes, and capability names are lowercased with duplicates
        // merged, so "Files" and "files" become the single entry "files".
        ModManifest ok = Parse("<Assemblies><Assembly>lib\\My.dll</Assembly></Assemblies><Capabilities><Capability>Files</Capability><Capability>files</Capability></Capabilities>", out string none);
        Assert.Null(none);
        Assert.Equal(new[] { "lib/My.dll" }, ok.Assemblies);
        Assert.Equal(new[] { "files" }, ok.Capabilities);
        // A path that climbs out of the mod folder is rejected.
        Assert.Null(Parse("<Assemblies><Assembly>../x.dll</Assembly></Assemblies><Capabilities/>", out string outside));
        Assert.Contains("invalid assembly path", outside);
        // A missing Capabilities element is an error, unlike the empty <Capabilities/> used
        // elsewhere, which declares none.
        Assert.Null(Parse("<Assemblies><Assembly>x.dll</Assembly></Assemblies>", out string noCaps));
        Assert.Contains("no <Capabilities>", noCaps);
        Assert.Null(Parse("<Assemblies><Assembly>x.dll</Assembly></Assemblies><Capabilities><Capability>root</Capability></Capabilities>", out string unknown));
        Assert.Contains("unknown capability 'root'", unknown);
    }

    [Fact]
    public void NewCapabilitiesOrAnEditedTrustStoreNeedTheApprovalAgain()
    {
        string data = NewData(), id = NewId("grows");
        string mods = Path.Combine(data, "Mods");
        // Declares files while Probe itself reads nothing, so the approved version uses less than
        // it declares.
        string folder = TinyMod.Write(mods, id, "<Capabilities><Capability>files</Capability></Capabilities>", TinyMod.Probe);
        Restart(data);
        LoadedMod found = Mod(id);
        ModLoader.ApproveAndEnable(found, ModLoader.CheckEnable(found));
        // The fingerprint is taken over the folder before the assembly is rewritten, for
        // comparison below.
        ModFingerprint before = ModFingerprint.Compute(folder, found.Manifest, true);

        // The next version of the same mod reads files, which the player never approved.
        TinyMod.Write(mods, id, "<Capabilities><Capability>files</Capability></Capabilities>", TinyMod.Calling(ReadAllText));
        // The same folder and manifest now hold a different assembly, so the combined fingerprint
        // must change.
        ModFingerprint after = ModFingerprint.Compute(folder, found.Manifest, true);
        Assert.NotEqual(before.Combined, after.Combined);
        Restart(data);
        // The earlier approval no longer matches, so the mod stays off, but its trust entry is
        // kept.
        Assert.Equal(ModTrustState.Changed, Mod(id).TrustState);
        Assert.False(Mod(id).IsEnabled);
        Assert.NotNull(ModTrust.Get(id));

        // An approval store edited outside the game is dropped as a whole.
        ES3.Save(ModTrust.ES3_KEY, ES3.Load<string>(ModTrust.ES3_KEY).Replace("\"developerMode\":false", "\"developerMode\":true"));
        Restart(data);
        // Detecting the edit drops every entry, so the mod's record is gone and its state becomes
        // Unknown rather than Changed.
        Assert.True(ModTrust.TamperedOnLoad);
        Assert.Null(ModTrust.Get(id));
        Assert.Equal(ModTrustState.Unknown, Mod(id).TrustState);
    }

    [Fact]
    public void DeveloperTrustListNeedsDevModeAndBlocksByLooselyWrittenAuthor()
    {
        string data = NewData(), id = NewId("authored");
        string folder = TinyMod.Write(Path.Combine(data, "Mods"), id, "<Capabilities/>", TinyMod.Probe);
        Restart(data);
        GameRun.Run("load " + Scenes.Store); // a run: the switch is the run's devMode
        string list = Path.Combine(data, "list.json");
        // The list blocks the author written as "T 7"; the test's mods are written with author t7.
        File.WriteAllText(list, "{\"issued\":\"2024-01-01T00:00:00Z\",\"blockedAuthors\":[{\"author\":\"T 7\",\"reason\":\"test\"}]}");

        // With the run's devMode off, an unsigned list is refused with exactly this message.
        PlayerStore.Instance.devMode = false;
        Assert.False(ModTrustList.LoadUnsigned(list, out string refused));
        Assert.Equal("devMode is off", refused);
        PlayerStore.Instance.devMode = true;
        Assert.True(ModTrustList.LoadUnsigned(list, out _));
        try
        {

            // A fullwidth T and a space still give the key "t7", so "T 7" in the list matches the
            // manifest's author.
            Assert.Equal("t7", ModTrustList.AuthorKey("\uFF34 7"));
            ModFingerprint fingerprint = ModFingerprint.Compute(folder, Mod(id).Manifest, true);
            // The blocked author produces Blocked with the list's reason text, while any other
            // author gets None.
            Assert.Equal(ModListVerdict.Blocked, ModTrustList.Check(id, "t7", fingerprint, 0, 0, out string reason));
            Assert.Equal("test", reason);
            Assert.Equal(ModListVerdict.None, ModTrustList.Check(id, "someone else", fingerprint, 0, 0, out _));
            // The enabler applies the list too, since the manifest's author is t7.
            Assert.NotNull(ModLoader.CheckEnable(Mod(id)).Refusal);
        }
        finally
        {
            TinyMod.Restart(); // the developer list lasts for the session
        }
    }

    [Fact]
    public void ReorderKeepsLeftOutModsAndDisablingRevokesTheApproval()
    {
        string data = NewData(), id = NewId("order");
        TinyMod.Write(Path.Combine(data, "Mods"), id, "<Capabilities/>", TinyMod.Probe);
        Restart(data);
        LoadedMod mod = Mod(id);
        ModLoader.ApproveAndEnable(mod, ModLoader.CheckEnable(mod));
        // "b" and "c" are enabled by id alone, with no folders, only to fill the saved order.
        foreach (string other in new[] { "b", "c" }) ModLoader.SetModEnabled(other, true);

        // The worked example: order [A,B,C] with [C,X,A] gives [C,A,B].
        ModLoader.ReorderMods(new List<string> { "c", "x", id });
        Assert.Equal(new[] { "c", id, "b" }, ES3.Load<List<string>>("modOrder"));

        Assert.NotNull(ModTrust.Get(id));
        // Disabling removes both the approval and the id's place in the saved order.
        ModLoader.SetModEnabled(id, false);
        Assert.Null(ModTrust.Get(id));
        Assert.Equal(new[] { "c", "b" }, ES3.Load<List<string>>("modOrder"));
    }
}

/// <summary>
/// Tiny mod assemblies written at test time with System.Reflection.Emit (PersistedAssemblyBuilder), each under its own
/// assembly name, so that every test loads its own mod into the one test process.
/// </summary>
static class TinyMod
{
    /// <summary>Writes Mods/&lt;id&gt;/ with the assembly (types made by <paramref name="build"/>) and a manifest listing it.</summary>
    public static string Write(string modsFolder, string id, string capabilitiesXml, Action<ModuleBuilder> build, string extraXml = "")
    {
        // Writing an id twice reuses the folder and overwrites the dll and the manifest, which is
        // how a mod's next version is made.
        string folder = Path.Combine(modsFolder, id);
        Directory.CreateDirectory(folder);
        // Dots are replaced, so each id gives its own assembly name, e.g. "t7.probe3f9a1c" becomes
        // t7_probe3f9a1c.
        string asm = id.Replace('.', '_');
        // PersistedAssemblyBuilder needs the core library's assembly to resolve base types such as
        // object.
        var builder = new PersistedAssemblyBuilder(new AssemblyName(asm), typeof(object).Assembly);
        // The build callback defines and creates all types in the module before Save, which needs
        // them finished.
        build(builder.DefineDynamicModule(asm));
        builder.Save(Path.Combine(folder, asm + ".dll"));
        // The manifest lists the dll by its file name, fixes the author as t7 and inserts the
        // capability and extra XML unchanged.
        File.WriteAllText(Path.Combine(folder, "manifest.xml"),
            "<Mod><ID>" + id + "</ID><Name>" + id + "</Name><Author>t7</Author><ModVersion>1.0</ModVersion>"
            + "<Assemblies><Assembly>" + asm + ".dll</Assembly></Assemblies>" + capabilitiesXml + extraXml + "</Mod>");
        // The folder is returned so that tests can scan it or fingerprint it.
        return folder;
    }

    /// <summary>
    /// ProbeMod : IMod keeps the manifest Init gets and sets `enabled` in OnEnable; ProbePatch is a Harmony postfix on
    /// MainMenuUIController.OpenModPanel that counts calls (it changes nothing).
    /// </summary>
    public static void Probe(ModuleBuilder module)
    {
        TypeBuilder mod = module.DefineType("ProbeMod", TypeAttributes.Public | TypeAttributes.Class, typeof(object), new[] { typeof(IMod) });
        FieldBuilder manifest = mod.DefineField("manifest", typeof(ModManifest), FieldAttributes.Public);
        FieldBuilder enabled = mod.DefineField("enabled", typeof(bool), FieldAttributes.Public);
        mod.DefineDefaultConstructor(MethodAttributes.Public);
        // Init stores its argument into the manifest field: load this, load the argument, store
        // the field.
        Body(Method(mod, "Init", typeof(ModManifest)), il => { il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldarg_1); il.Emit(OpCodes.Stfld, manifest); });
        // OnEnable stores the constant 1 into the bool field, i.e. true.
        Body(Method(mod, "OnEnable"), il => { il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldc_I4_1); il.Emit(OpCodes.Stfld, enabled); });
        // An empty emit gives a body that is only the ret Body appends.
        Body(Method(mod, "OnDisable"), il => { });
        mod.CreateType();

        // Abstract and sealed together make a static class, the usual form of a Harmony patch
        // class.
        TypeBuilder patch = module.DefineType("ProbePatch", TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.Abstract | TypeAttributes.Sealed);
        // HarmonyPatch(Type, string) names the target as MainMenuUIController.OpenModPanel.
        patch.SetCustomAttribute(new CustomAttributeBuilder(typeof(HarmonyPatch).GetConstructor(new[] { typeof(Type), typeof(string) }),
            new object[] { typeof(MainMenuUIController), nameof(MainMenuUIController.OpenModPanel) }));
        FieldBuilder calls = patch.DefineField("calls", typeof(int), FieldAttributes.Public | FieldAttributes.Static);
        // The postfix takes no parameters and performs calls = calls + 1 on the static field.
        Body(patch.DefineMethod("Postfix", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes),
            il => { il.Emit(OpCodes.Ldsfld, calls); il.Emit(OpCodes.Ldc_I4_1); il.Emit(OpCodes.Add); il.Emit(OpCodes.Stsfld, calls); });
        patch.CreateType();
    }

    /// <summary>ConfigMod : IMod defines, as it is enabled, the text setting "greeting" (default "hello", tooltip
    /// "Said at the door") of mod <paramref name="id"/>.</summary>
    public static Action<ModuleBuilder> Configured(string id)
        => module =>
        {
            TypeBuilder mod = module.DefineType("ConfigMod", TypeAttributes.Public | TypeAttributes.Class, typeof(object), new[] { typeof(IMod) });
            mod.DefineDefaultConstructor(MethodAttributes.Public);
            // A static method that returns the tooltip text, so it can be wrapped in a
            // Func<string>.
            MethodBuilder hint = mod.DefineMethod("Hint", MethodAttributes.Public | MethodAttributes.Static, typeof(string), Type.EmptyTypes);
            ILGenerator hintIl = hint.GetILGenerator();
            hintIl.Emit(OpCodes.Ldstr, "Said at the door");
            hintIl.Emit(OpCodes.Ret);
            // Init is left empty; only OnEnable defines the setting.
            Body(Method(mod, "Init", typeof(ModManifest)), il => { });
            Body(Method(mod, "OnEnable"), il =>
            {
                // Loads the id and calls GetConfig, leaving the mod's config object on the stack
                // as the target of Define.
                il.Emit(OpCodes.Ldstr, id);
                il.Emit(OpCodes.Call, typeof(ModHelper).GetMethod(nameof(ModHelper.GetConfig)));
                foreach (string s in new[] { "greeting", "hello", "General" }) il.Emit(OpCodes.Ldstr, s);
                // The first two nulls are Define's Func<string> and string[] arguments; the third
                // is the delegate target that newobj takes together with the function pointer,
                // which is null because Hint is static.
                for (int i = 0; i < 3; i++) il.Emit(OpCodes.Ldnull); // no label or choices
                il.Emit(OpCodes.Ldftn, hint); // the tooltip
                il.Emit(OpCodes.Newobj, typeof(Func<string>).GetConstructors()[0]);
                // The last Define argument, the bool, is false.
                il.Emit(OpCodes.Ldc_I4_0);
                il.Emit(OpCodes.Callvirt, typeof(ModConfig).GetMethod(nameof(ModConfig.Define),
                    new[] { typeof(string), typeof(string), typeof(string), typeof(Func<string>), typeof(string[]), typeof(Func<string>), typeof(bool) }));
                // Define's return value is discarded so that the stack is empty at ret.
                il.Emit(OpCodes.Pop);
            });
            Body(Method(mod, "OnDisable"), il => { });
            mod.CreateType();
        };

    /// <summary>A class whose one static method makes the given call (arguments: null, or a string for a string parameter).</summary>
    public static Action<ModuleBuilder> Calling(MethodInfo target, bool withIMod = true)
        => module =>
        {
            // Adding ProbeMod and ProbePatch makes the assembly a loadable mod and not only a
            // caller.
            if (withIMod) Probe(module);
            TypeBuilder type = module.DefineType("Caller", TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.Abstract | TypeAttributes.Sealed);
            Body(type.DefineMethod("Run", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes), il =>
            {
                // Each parameter gets a placeholder: "x" for a string, 0 for a bool or int, null
                // otherwise; e.g. SetModEnabled receives "x" and false.
                foreach (ParameterInfo p in target.GetParameters())
                {
                    if (p.ParameterType == typeof(string)) il.Emit(OpCodes.Ldstr, "x");
                    else if (p.ParameterType == typeof(bool) || p.ParameterType == typeof(int)) il.Emit(OpCodes.Ldc_I4_0);
                    else il.Emit(OpCodes.Ldnull);
                }
                il.Emit(OpCodes.Call, target);
                // Pops a non-void result so that the stack is empty when Body emits ret.
                if (target.ReturnType != typeof(void)) il.Emit(OpCodes.Pop);
            });
            type.CreateType();
        };

    /// <summary>
    /// Public, virtual, final and new-slot with void return is the shape of an interface method
    /// implemented implicitly, matched by name and signature.
    /// </summary>
    static MethodBuilder Method(TypeBuilder type, string name, params Type[] parameters)
        => type.DefineMethod(name, MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
            typeof(void), parameters);

    /// <summary>
    /// Body always ends the method with ret, so emit lambdas leave it out and an empty lambda gives
    /// a valid body.
    /// </summary>
    static void Body(MethodBuilder method, Action<ILGenerator> emit)
    {
        ILGenerator il = method.GetILGenerator();
        emit(il);
        il.Emit(OpCodes.Ret);
    }

    /// <summary>
    /// What quitting and starting the game again clears: the mod system keeps its registry, order, approvals and trust
    /// list in statics for the life of the process (ModLoader.Awake runs once per process in the game).
    /// </summary>
    public static void Restart()
    {
        // Both public and non-public statics are needed, since the members cleared below are of
        // both kinds.
        const BindingFlags S = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        ((System.Collections.IList)typeof(ModLoader).GetField("mods", S).GetValue(null)).Clear();
        ((System.Collections.IDictionary)typeof(ModLoader).GetField("harmonies", S).GetValue(null)).Clear();
        ((System.Collections.IDictionary)typeof(ModLoader).GetField("fingerprints", S).GetValue(null)).Clear();
        // Fresh empty collections replace the enabled set and the order, and the rejected-folder
        // count goes back to 0.
        typeof(ModLoader).GetProperty("EnabledMods", S).SetValue(null, new HashSet<string>());
        typeof(ModLoader).GetField("_modOrder", S).SetValue(null, new List<string>());
        typeof(ModLoader).GetField("_rejectedLocalFolders", S).SetValue(null, 0);
        typeof(ModLoader).GetProperty("RestartRequired", S).SetValue(null, false);
        // Creates a new store through its non-public constructor, since true lets Activator use
        // one.
        FieldInfo store = typeof(ModTrust).GetField("store", S);
        store.SetValue(null, Activator.CreateInstance(store.FieldType, true));
        // With loaded false, the store is read again at the next start, which is when the tamper
        // test sees its edited save.
        typeof(ModTrust).GetField("loaded", S).SetValue(null, false);
        typeof(ModTrust).GetProperty("TamperedOnLoad", S).SetValue(null, false);
        // Clears the developer trust list, so that a list loaded in one test does not block mods
        // in later ones.
        typeof(ModTrustList).GetField("current", S).SetValue(null, null);
        typeof(ModTrustList).GetField("cacheLoaded", S).SetValue(null, false);
        typeof(ModTrustList).GetProperty("IsUnsignedDevList", S).SetValue(null, false);
    }
}
