using System;
using System.Collections.Generic;
using System.Threading;
using Steamworks;
using UnityEngine;

// ModSteamAuth gives a running mod that declared the steam-auth capability a Steam session auth ticket for a server it is
// about to talk to. A ticket is a session credential, so the request is answered only on the main thread, one ticket per mod,
// and the server identity must be a Steam id or an IP address. The mod's callback gets the ticket bytes once Steam confirms
// them; a refused or unconfirmed ticket is handed back to Steam and the callback gets null. CancelFor / CancelAll hand
// outstanding tickets back to Steam.
internal static class ModSteamAuth
{
    private const int MAX_TICKET_BYTES = 1024;
    private const float TIMEOUT_SECONDS = 20f;  // give up if Steam has not answered by then.

    private sealed class Pending
    {
        public string modId;
        public string label;
        public HAuthTicket handle;
        public byte[] ticket;
        public Action<byte[]> onResult;
        public float deadline;
        public bool confirmed;   // Steam answered, or we gave up waiting.
    }

    /// <summary>
    /// ThreadStatic keeps the flag per thread, so another thread reads false even while the main
    /// thread is inside GetAuthSessionTicket.
    /// </summary>
    [ThreadStatic] private static bool issuing;   // true while a ticket is being issued on this thread

    private static Callback<GetAuthSessionTicketResponse_t> response;
    private static int mainThreadId = -1;
    private static readonly Dictionary<string, Pending> byMod = new Dictionary<string, Pending>(StringComparer.Ordinal);

    // True only while a ticket is being issued.
    internal static bool IsIssuing => issuing;

    internal static void Install()
    {
        // Only the first call sets the main thread, so it has to come from the main thread. Later
        // calls change nothing.
        if (mainThreadId < 0) mainThreadId = Thread.CurrentThread.ManagedThreadId;
    }

    /// <summary>
    /// Before Install runs, no thread counts as main, so every Request and Cancel is refused.
    /// </summary>
    private static bool OnMainThread => mainThreadId >= 0 && Thread.CurrentThread.ManagedThreadId == mainThreadId;

    /// <summary>
    /// NoInlining keeps Request as its own frame on the call stack, so it is never merged into the
    /// mod method that called it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static bool Request(string serverIdentity, Action<byte[]> onTicket)
    {
        string modId = ModLoader.CallingModId();
        if (modId == null)
        {
            Debug.LogError("[ModSteamAuth] RequestSteamAuthTicket was called by code that belongs to no mod; refused.");
            return false;
        }
        LoadedMod lm = ModLoader.Mods.Find(m => m.Manifest.ID == modId);
        string label = lm != null ? ModLoader.GetModLabel(lm.Manifest) : modId;
        if (lm == null || !lm.IsEnabled)
        {
            Debug.LogError("[" + label + "] RequestSteamAuthTicket refused: the mod is not running.");
            return false;
        }
        if (lm.Manifest.Capabilities == null || !lm.Manifest.Capabilities.Contains("steam-auth"))
        {
            Debug.LogError("[" + label + "] RequestSteamAuthTicket refused: the manifest does not declare <Capability>steam-auth</Capability>.");
            return false;
        }
        if (!OnMainThread)
        {
            Debug.LogError("[" + label + "] RequestSteamAuthTicket refused: call it on the main thread.");
            return false;
        }
        if (onTicket == null)
        {
            Debug.LogError("[" + label + "] RequestSteamAuthTicket refused: onTicket is null.");
            return false;
        }
        SteamNetworkingIdentity identity = new SteamNetworkingIdentity();
        if (string.IsNullOrEmpty(serverIdentity) || !identity.ParseString(serverIdentity)
            || (identity.m_eType != ESteamNetworkingIdentityType.k_ESteamNetworkingIdentityType_SteamID
                && identity.m_eType != ESteamNetworkingIdentityType.k_ESteamNetworkingIdentityType_IPAddress))
        {
            Debug.LogError("[" + label + "] RequestSteamAuthTicket refused: the server identity must be \"steamid:<id>\" or \"ip:<address>:<port>\", got \"" + serverIdentity + "\".");
            return false;
        }
        if (!SteamManager.Initialized)
        {
            Debug.LogWarning("[" + label + "] RequestSteamAuthTicket: Steam is not running, no ticket.");
            return false;
        }

        // Runs before the new ticket is issued, so only the old entry and its handle go. The old
        // callback never fires.
        CancelFor(modId);   // one ticket per mod: a new request replaces the old one (the old one is cancelled).
        byte[] buf = new byte[MAX_TICKET_BYTES];
        // issuing is true only around the Steam call, and finally clears it even when Steam
        // throws.
        issuing = true;
        uint size = 0;
        HAuthTicket handle;
        try { handle = SteamUser.GetAuthSessionTicket(buf, buf.Length, out size, ref identity); }
        catch (Exception e) { Debug.LogError("[" + label + "] RequestSteamAuthTicket: Steam threw " + e.GetType().Name + ": " + e.Message); return false; }
        finally { issuing = false; }
        // The size check also keeps Array.Copy inside buf.
        if (handle == HAuthTicket.Invalid || size == 0 || size > buf.Length)
        {
            Debug.LogWarning("[" + label + "] RequestSteamAuthTicket: Steam gave no ticket.");
            return false;
        }
        // Trimmed to what Steam wrote, e.g. 240 bytes out of the 1024-byte buffer.
        byte[] ticket = new byte[size];
        Array.Copy(buf, ticket, size);

        // Registered once, on first use, and held in a static field so it stays registered for the
        // session.
        if (response == null) response = Callback<GetAuthSessionTicketResponse_t>.Create(OnResponse);
        // Unscaled time, so the deadline still passes while timeScale is 0.
        byMod[modId] = new Pending { modId = modId, label = label, handle = handle, ticket = ticket, onResult = onTicket, deadline = Time.unscaledTime + TIMEOUT_SECONDS };
        Debug.Log("[" + label + "] Steam auth ticket requested for " + serverIdentity);
        return true;
    }

    // Steam's answer: OK hands the ticket to the mod, anything else cancels the ticket and hands null.
    private static void OnResponse(GetAuthSessionTicketResponse_t r)
    {
        Pending p = null;
        foreach (Pending x in byMod.Values)
        {
            if (!x.confirmed && x.handle == r.m_hAuthTicket) { p = x; break; }
        }
        if (p == null) return;   // not one of ours or one that was already answered
        p.confirmed = true;
        // An accepted ticket stays in byMod, so CancelFor or CancelAll can still hand it back to
        // Steam later.
        if (r.m_eResult == EResult.k_EResultOK) Answer(p, p.ticket);
        else
        {
            Debug.LogWarning("[" + p.label + "] Steam refused the auth ticket: " + r.m_eResult);
            // Removed before the callback runs. Removing by mod id afterwards would drop a new
            // request the callback made.
            byMod.Remove(p.modId);
            CancelTicket(p);
            Answer(p, null);
        }
    }

    internal static void Update()
    {
        if (byMod.Count == 0) return;
        List<Pending> expired = null;
        float now = Time.unscaledTime;
        foreach (Pending p in byMod.Values)
        {
            // Collected first, because removing from byMod while enumerating its values would
            // throw.
            if (!p.confirmed && now >= p.deadline) (expired ?? (expired = new List<Pending>())).Add(p);
        }
        if (expired == null) return;
        foreach (Pending p in expired)
        {
            Debug.LogWarning("[" + p.label + "] Steam did not confirm the auth ticket within " + TIMEOUT_SECONDS.ToString("0") + " seconds; given up.");
            // Marked confirmed so a later Steam answer finds nothing to act on.
            p.confirmed = true;
            byMod.Remove(p.modId);
            CancelTicket(p);
            Answer(p, null);
        }
    }

    internal static void Cancel()
    {
        string modId = ModLoader.CallingModId();
        if (modId == null) return;
        if (!OnMainThread) { Debug.LogWarning("[" + modId + "] CancelSteamAuthTicket ignored: call it on the main thread."); return; }
        CancelFor(modId);
    }

    internal static void CancelFor(string modId)
    {
        // A null key would make the dictionary lookup throw.
        if (modId == null || !byMod.TryGetValue(modId, out Pending p)) return;
        byMod.Remove(modId);
        p.onResult = null;   // a cancelled request's callback does not fire
        CancelTicket(p);
    }

    internal static void CancelAll()
    {
        if (byMod.Count == 0) return;
        // The keys are copied because CancelFor removes entries while the loop runs.
        foreach (string modId in new List<string>(byMod.Keys)) CancelFor(modId);
    }

    // Hands the ticket back to Steam, at most once per ticket.
    private static void CancelTicket(Pending p)
    {
        // The handle is cleared before Steam is called, so a second call, or one after Steam
        // threw, never cancels it again.
        if (p.handle == HAuthTicket.Invalid) return;
        HAuthTicket handle = p.handle;
        p.handle = HAuthTicket.Invalid;
        if (!SteamManager.Initialized) return;   // nothing for Steam to undo
        try { SteamUser.CancelAuthTicket(handle); }
        catch (Exception e) { Debug.LogWarning("[" + p.label + "] CancelAuthTicket threw: " + e.Message); }
    }

    private static void Answer(Pending p, byte[] ticket)
    {
        // Cleared before invoking, so the callback fires at most once. An exception from it is
        // logged and goes no further.
        Action<byte[]> cb = p.onResult;
        p.onResult = null;
        if (cb == null) return;
        try { cb(ticket); }
        catch (Exception e) { Debug.LogError("[" + p.label + "] The RequestSteamAuthTicket callback threw: " + e); }
    }
}
