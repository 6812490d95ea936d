// The start: does the engine's part for the game (see README). It sets the data folder, runs the start-up hooks,
// registers the scene builders, loads the first scene and runs frames, reading the player's commands from standard
// input (see Commands). The game's log goes to standard output.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Program
{
    /// <summary>Frames run after the first scene loads, before the first command.</summary>
    public const int BootFrames = 10;

    public static int Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("EMPORIUM_DATA");
        string first = Scenes.Menu;
        for (int i = 0; i < args.Length; i++)
        {
            if ((args[i] == "--data" || args[i] == "-d") && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--scene" && i + 1 < args.Length) first = args[++i];
            else if (!args[i].StartsWith("-")) data = args[i];
        }
        if (string.IsNullOrEmpty(data)) data = Path.Combine(Directory.GetCurrentDirectory(), "data");
        try { Start(Path.GetFullPath(data), first); }
        catch (ArgumentException e) { Console.Error.WriteLine("[player] " + e.Message); return 2; }

        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            if (!Commands.Run(line, Console.Out)) break;
        }
        Console.Out.Flush();
        return 0;
    }

    /// <summary>Sets the data folder, registers the scenes, boots into the first scene and runs a few frames.</summary>
    public static void Start(string dataPath, string firstScene = Scenes.Menu)
    {
        // The store runs on what the menu leaves it (NewGameData, EmporiumOption, CustomUIManager, ModLoader), as in
        // the game, where the menu is the first scene.
        if (firstScene == Scenes.Store)
            throw new ArgumentException(Scenes.Store + " can't be the first scene: it needs what " + Scenes.Menu
                + " makes (the new run's settings, options, custom UI, mods). Start at " + Scenes.Menu + " and choose New Game or Load Game.");
        EngineHost.DataPath = dataPath;
        // The hooks are looked up in the loaded assemblies: load the game's and the plugins' first.
        Assembly.Load("Assembly-CSharp");
        Assembly.Load("Assembly-CSharp-firstpass");
        // The game's art is not here: RenderHandler answers every sprite missing from an atlas with its "unknown"
        // sprite, so one plain opaque "unknown" sprite (Resources/Items/itematlas) is the whole placeholder set: opaque, since
        // GameItem.BuildShapeFromSprite takes an item's grid cells from its alpha (a clear one would take no room).
        if (EngineHost.ResourcesPath == null) EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        // The project's Localization Settings: the locales the game offers and the one it starts in.
        UnityEngine.Localization.Settings.LocalizationSettings.SetProjectLocales(new[]
        {
            ("en", "English"), ("zh", "Chinese"), ("ru", "Russian"), ("de", "German"), ("ja", "Japanese"),
            ("fr", "French"), ("es", "Spanish"), ("pl", "Polish"), ("ptBR", "Portuguese (Brazil)"),
            ("ko", "Korean"), ("it", "Italian"),
        }, "en");
        Scenes.RegisterAll();
        EngineHost.Boot(firstScene);
        EngineHost.Frames(BootFrames);
    }
}
