using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using HarmonyLib;

/// <summary>
/// Runtime enforcement of the "no publishing" promise. A mod that slips past
/// the pre-run scan can still be stopped here, because the block is
/// attributed from the call stack back to the mod that owns it.
///
/// Process.Start, Application.OpenURL and the guarded Steamworks methods are
/// patched at install. A blocked call does not run, and the player is warned
/// once per mod and call.
/// </summary>
public static class ModSteamGuard
{
    /// <summary>
    /// Owner string of every prefix this class installs. Verify recognises its own prefixes by
    /// matching this value, so the Harmony instance and that check must keep the same id.
    /// </summary>
    public const string HARMONY_ID = "dse.steamguard";

    private static readonly List<MethodBase> guarded = new List<MethodBase>();
    private static readonly List<MethodBase> guardedProcess = new List<MethodBase>();

    /// <summary>Blocks caught on a worker thread wait here for the main
    /// thread: Unity objects, such as the warning window, may not be created
    /// or destroyed on a foreign thread. Raised on the main thread by
    /// <see cref="Drain"/>.</summary>
    private static readonly ConcurrentQueue<(string mod, string call, bool process)> pending
        = new ConcurrentQueue<(string, string, bool)>();

    /// <summary>
    /// Not thread-safe. It is only touched from Handle, so Handle must only run on the main thread,
    /// through Report or Drain.
    /// </summary>
    private static readonly HashSet<string> reported = new HashSet<string>();

    public static int GuardedCount { get { return guarded.Count + guardedProcess.Count; } }
    public static int BlockedCount { get { return blockedCount; } }

    /// <summary>Raise any mod-triggered steps that were deferred from worker
    /// threads. Must run on the main thread, where Unity objects may be
    /// created.</summary>
    public static void Drain()
    {
        while (pending.TryDequeue(out var item)) Handle(item.mod, item.call, item.process);
    }

    private static Harmony harmony;
    private static int blockedCount;
    private static HarmonyMethod prefix;
    private static HarmonyMethod processPrefix;
    private static HarmonyMethod openUrlPrefix;
    private static MethodBase openUrlMethod;
    private static int mainThreadId;

    public static void Install()
    {
        // A second call does nothing.
        if (harmony != null) return;
        // Install must run on the main thread. Report compares against this id to decide whether
        // to defer a block.
        mainThreadId = Thread.CurrentThread.ManagedThreadId;

        harmony = new Harmony(HARMONY_ID);

        ModSteamAuth.Install();

        prefix = new HarmonyMethod(AccessTools.Method(typeof(ModSteamGuard), nameof(Prefix)))
        {
            // Runs ahead of any other prefix on the same method.
            priority = Priority.First,
        };

        processPrefix = new HarmonyMethod(AccessTools.Method(typeof(ModSteamGuard), nameof(PrefixProcess)))
        {
            priority = Priority.First,
        };

        var timer = Stopwatch.StartNew();
        // OpenURL gets it manually below, by its exact overload.
        foreach (var method in typeof(Process).GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            if (method.Name != "Start") continue;
            try
            {
                harmony.Patch(method, prefix: processPrefix);
                // Only methods patched successfully are recorded, so Verify and GuardedCount cover
                // only those.
                guardedProcess.Add(method);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[ModSteamGuard] Could not guard Process.Start({method.GetParameters().Length} args): {e.Message}");
            }
        }

        openUrlPrefix = new HarmonyMethod(AccessTools.Method(typeof(ModSteamGuard), nameof(PrefixOpenUrl)))
        {
            priority = Priority.First,
        };
        openUrlMethod = AccessTools.Method(typeof(UnityEngine.Application), nameof(UnityEngine.Application.OpenURL), new[] { typeof(string) });
        if (openUrlMethod != null)
        {
            try
            {
                harmony.Patch(openUrlMethod, prefix: openUrlPrefix);
                guardedProcess.Add(openUrlMethod);
            }
            catch (Exception e)
            {
                Debug.LogWarning("[ModSteamGuard] Could not guard Application.OpenURL: " + e.Message);
                // A null value marks OpenURL as unguarded. It was never added to guardedProcess,
                // so Verify skips it.
                openUrlMethod = null;
            }
        }

        var steamAssembly = typeof(Steamworks.SteamUGC).Assembly;
        foreach (var typeName in ModSteamRules.RuntimeGuardedTypes)
        {
            // A type missing from this Steamworks.NET assembly is skipped without a warning.
            var type = steamAssembly.GetType("Steamworks." + typeName);
            if (type == null) continue;

            // Declared-only: inherited members would otherwise be patched
            // (and warned about) a second time each.
            foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                if (ModSteamRules.IsGuardedAtRuntime(typeName, method.Name) == false) continue;

                try
                {
                    harmony.Patch(method, prefix: prefix);
                    guarded.Add(method);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"[ModSteamGuard] Could not guard {typeName}.{method.Name}: {e.Message}");
                }
            }
        }

        UnityEngine.Debug.Log($"[ModSteamGuard] {guarded.Count} Steam method(s) and {guardedProcess.Count} Process.Start overload(s) guarded in {timer.ElapsedMilliseconds} ms");
    }

    /// <summary>Re-check that nothing removed our prefixes between phases. A
    /// mod's Harmony.UnpatchAll is what this would catch.</summary>
    public static void Verify()
    {
        if (harmony == null) return;

        foreach (var method in guarded.Concat(guardedProcess))
        {
            var info = Harmony.GetPatchInfo(method);
            // info is null when the method has no patches left at all.
            bool ours = info != null && info.Prefixes.Any(p => p.owner == HARMONY_ID);
            if (ours) continue;

            Debug.LogError($"[ModSteamGuard] The guard on {method.DeclaringType?.Name}.{method.Name} was removed; reinstalling it.");
            try
            {
                // openUrlMethod is tested first: it sits in guardedProcess, but it needs the
                // URL-filtering prefix, not processPrefix.
                harmony.Patch(method, prefix: method == openUrlMethod ? openUrlPrefix
                    : guardedProcess.Contains(method) ? processPrefix : prefix);
            }
            catch (Exception e)
            {
                Debug.LogError($"[ModSteamGuard] Could not reinstall the guard on {method.Name}: {e.Message}");
            }
        }
    }

    /// <summary>Refuses a guarded Steam call. The only call let through is
    /// SteamUser.GetAuthSessionTicket while <see cref="ModSteamAuth"/> is
    /// issuing the game's own ticket.</summary>
    private static bool Prefix(MethodBase __originalMethod)
    {
        // Both the name and the declaring type are checked, so a GetAuthSessionTicket on another
        // class stays refused even while a ticket is being issued.
        if (ModSteamAuth.IsIssuing && __originalMethod != null
            && __originalMethod.Name == "GetAuthSessionTicket"
            && __originalMethod.DeclaringType == typeof(Steamworks.SteamUser))
            return true;

        string call = $"{__originalMethod?.DeclaringType?.Name ?? "Steam"}.{__originalMethod?.Name ?? "?"}";
        string mod = null;
        // If attribution fails, mod stays null and the Steam call is still refused. The report key
        // then uses "?" in place of the mod.
        try { mod = CallingMod(); } catch { }

        Report(mod, call, process: false);
        return false;
    }

    private static bool PrefixOpenUrl(string url)
    {
        bool web = url != null &&
            (url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ||
             url.StartsWith("http://", StringComparison.OrdinalIgnoreCase));
        if (web == true) return true;

        string mod = null;
        try { mod = CallingMod(); } catch { }
        // A non-web URL opened outside any mod, such as by the game itself, passes.
        if (mod == null) return true;

        // A 100-character URL is shown as its first 60 characters plus "...".
        string shown = url == null ? "null" : (url.Length > 60 ? url.Substring(0, 60) + "..." : url);
        Report(mod, $"Application.OpenURL(\"{shown}\")", process: true);
        return false;
    }

    private static bool PrefixProcess(MethodBase __originalMethod)
    {
        string mod = null;
        try { mod = CallingMod(); } catch { }
        // Unlike the Steam prefix, a Process.Start that cannot be traced to a mod runs normally.
        if (mod == null) return true;

        Report(mod, "Process.Start", process: true);
        return false;
    }

    private static void Report(string modId, string call, bool process)
    {
        // Counted before any deferral, so BlockedCount includes blocks still waiting in the queue.
        // It also counts repeats that Handle will not show.
        Interlocked.Increment(ref blockedCount);

        // Off the main thread, Unity objects may not be created - the warning
        // window is one, and destroying it is another. The trip is remembered
        // now and raised on the main thread by Drain.
        if (Thread.CurrentThread.ManagedThreadId != mainThreadId)
        {
            pending.Enqueue((modId, call, process));
            return;
        }

        Handle(modId, call, process);
    }

    private static void Handle(string modId, string call, bool process)
    {
        // Once per mod/call: a mod that retries would otherwise warn every frame.
        if (reported.Add((modId ?? "?") + "|" + call) == false) return;

        // The handler's exceptions are swallowed so they do not surface inside the patched call.
        // The prefix still returns false.
        try { ModLoader.OnSteamGuardTripped(modId, call, process); }
        catch (Exception e) { Debug.LogError($"[ModSteamGuard] Handling a blocked call failed: {e}"); }
    }

    private static string CallingMod()
    {
        // May throw. Every caller wraps this call in a try.
        return ModLoader.CallingModId();
    }
}
