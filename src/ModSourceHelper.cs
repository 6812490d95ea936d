/*
 * Works out which loaded mod an item or store client came from, and turns that into a display name
 * for item tooltips and the dialog history. An assembly is matched to a mod first by identity,
 * then by whether its file lies under a mod's folder, and each result is cached. Items are
 * resolved from their stored mod tags first, and otherwise from the assembly of the factory
 * delegate registered for their identifier. Clients get a sourceModId set once, either by
 * comparing a client list with an earlier snapshot or from a factory delegate, and that id is
 * later turned into a name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

public static class ModSourceHelper
{
    /// <summary>
    /// Null results are cached as well, so an assembly that belongs to no mod is scanned only once.
    /// </summary>
    private static readonly Dictionary<Assembly, LoadedMod> modByAssembly = new();

    /// <summary>
    /// Starts at -1, which never equals a list count, so the first lookup always resets the cache.
    /// </summary>
    private static int modByAssemblyCount = -1;

    public static LoadedMod FindModByAssembly(Assembly assembly)
    {
        if (assembly == null)
        {
            return null;
        }
        // A change in the number of loaded mods drops every cached entry, since a newly loaded mod
        // may claim an assembly that earlier resolved to null.
        if (modByAssemblyCount != ModLoader.Mods.Count)
        {
            modByAssembly.Clear();
            modByAssemblyCount = ModLoader.Mods.Count;
        }
        if (modByAssembly.TryGetValue(assembly, out var value))
        {
            return value;
        }
        LoadedMod loadedMod = null;
        foreach (LoadedMod mod in ModLoader.Mods)
        {
            if (mod.Assembly == assembly)
            {
                loadedMod = mod;
                break;
            }
        }
        if (loadedMod == null)
        {
            loadedMod = FindModByLocation(assembly);
        }
        modByAssembly[assembly] = loadedMod;
        return loadedMod;
    }

    private static LoadedMod FindModByLocation(Assembly assembly)
    {
        // Any exception raised while resolving paths ends the search with a null result.
        try
        {
            // Dynamic or in-memory assemblies have no file location, so they cannot be matched by
            // folder.
            if (assembly.IsDynamic || string.IsNullOrEmpty(assembly.Location))
            {
                return null;
            }

            string fullPath = Path.GetFullPath(assembly.Location);
            foreach (LoadedMod mod in ModLoader.Mods)
            {
                if (mod.Assembly == null || string.IsNullOrEmpty(mod.FolderPath))
                {
                    continue;
                }

                // The trailing separator stops a folder from matching a sibling with a longer
                // name, e.g. C:\Mods\Foo becomes C:\Mods\Foo\ and so does not prefix
                // C:\Mods\FooBar\a.dll; the comparison ignores case.
                string fullPath2 = Path.GetFullPath(mod.FolderPath).TrimEnd(
                    Path.DirectorySeparatorChar,
                    Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (fullPath.StartsWith(fullPath2, StringComparison.OrdinalIgnoreCase))
                {
                    return mod;
                }
            }
        }
        catch (Exception)
        {
        }

        return null;
    }

    public static LoadedMod FindModByDelegate(Delegate handler)
    {
        if (handler == null)
        {
            return null;
        }
        // A method with no declaring type passes null, which resolves to no mod.
        return FindModByAssembly(handler.Method.DeclaringType?.Assembly);
    }

    public static string GetModDisplayName(string modId)
    {
        if (string.IsNullOrEmpty(modId))
        {
            return null;
        }
        foreach (LoadedMod mod in ModLoader.Mods)
        {
            ModManifest manifest = mod.Manifest;
            if (manifest != null && manifest.ID == modId)
            {
                return ModLoader.GetModLabel(manifest);
            }
        }
        return null;
    }

    public static string GetItemModName(GameItem item)
    {
        if (item == null)
        {
            return null;
        }
        // The name comes from the loaded mod's label first, then the stored name tag, then the raw
        // id; e.g. id "x" with no loaded mod and no name tag returns "x".
        if (item.IsTag("MOD_ID_TAG"))
        {
            string @string = item.GetTagReadonly("MOD_ID_TAG").GetString();
            if (!string.IsNullOrEmpty(@string))
            {
                string b = ((!item.IsTag("MOD_NAME_TAG")) ? null : item.GetTagReadonly("MOD_NAME_TAG").GetString());
                string text = GetModDisplayName(@string);
                if (text == null)
                {
                    if (!string.IsNullOrEmpty(b))
                    {
                        return b;
                    }
                    text = @string;
                }
                return text;
            }
        }
        // With no mods loaded, the factory lookup is skipped.
        if (ModLoader.Mods.Count == 0)
        {
            return null;
        }
        LoadedMod loadedMod = FindModByDelegate(DirectoryMaster.GetFactory<GameItem>(item.identifier));
        if (loadedMod == null)
        {
            return null;
        }
        return ModLoader.GetModLabel(loadedMod.Manifest);
    }

    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        if (builder == null || !EmporiumOption.ShowModSourceInTooltip)
        {
            return;
        }
        string text = GetItemModName(item);
        // Removes anything between angle brackets, e.g. "<b>Foo</b> " becomes "Foo", so markup in
        // a mod label is not shown as text.
        text = ((!string.IsNullOrEmpty(text)) ? Regex.Replace(text, "<[^>]*>", "").Trim() : null);
        if (!string.IsNullOrEmpty(text))
        {
            builder.AddLine(text, true, RenderHandler.ColorPalette.LightBlue);
        }
    }

    public static void MarkNewClients(
        List<StoreClient> clientStack,
        HashSet<StoreClient> before,
        Delegate handler)
    {
        if (clientStack == null || before == null)
        {
            return;
        }
        LoadedMod loadedMod = FindModByDelegate(handler);
        if (loadedMod == null || loadedMod.Manifest == null)
        {
            return;
        }
        foreach (StoreClient client in clientStack)
        {
            // Only clients missing from the snapshot and not yet attributed are marked, so the
            // first mod to claim a client keeps it.
            if (client != null && !before.Contains(client) && client.sourceModId == null)
            {
                client.sourceModId = loadedMod.Manifest.ID;
            }
        }
    }

    public static void MarkFromFactory(StoreClient client, Delegate factory)
    {
        if (client != null && client.sourceModId == null && ModLoader.Mods.Count != 0)
        {
            LoadedMod loadedMod = FindModByDelegate(factory);
            if (loadedMod != null && loadedMod.Manifest != null)
            {
                client.sourceModId = loadedMod.Manifest.ID;
            }
        }
    }

    public static string GetClientModName(StoreClient client)
    {
        if (client == null || string.IsNullOrEmpty(client.sourceModId))
        {
            return null;
        }
        // Falls back to the raw id when no loaded mod has that id.
        return GetModDisplayName(client.sourceModId) ?? client.sourceModId;
    }

    public static void RecordClientSource(StoreClient client)
    {
        if (!EmporiumOption.ShowModSourceInRecorder || DialogUIManager.Instance == null)
        {
            return;
        }
        string text = GetClientModName(client);
        if (!string.IsNullOrEmpty(text))
        {
            // The localized line is wrapped in italic tags before it is added to the history.
            DialogUIManager.Instance.UpdateDialogHistory("<i>" + LocHelper.GetLocalizedUI("ui_recorder_from_mod", text) + "</i>");
        }
    }
}
