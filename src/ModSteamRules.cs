using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// How a call on Steam's .NET layer is treated for mods.
///
///   WorkshopPublish - writes or publishes to the Workshop:
///                     SteamUGC/SteamRemoteStorage mutating members. At
///                     runtime a mod reaching any of them is refused.
///   Account         - identity-bearing user/account calls, the messaging
///                     calls, and Steam's internal and game server types.
///                     These are the calls that carry a player's identity out.
///   Capability      - mechanism a mod needs (Callback&lt;T&gt;, CallResult&lt;T&gt;,
///                     SteamAPI.IsSteamRunning and the rest of the Steam
///                     surface not classified above).
/// Types are matched by their first name segment, so a nested type
/// (Callback`1/...) still matches.
/// </summary>
public static class ModSteamRules
{
    private const string NS = "Steamworks.";

    public static ModSteamUse Classify(string declaringTypeFullName, string methodName)
    {
        if (string.IsNullOrEmpty(declaringTypeFullName) == true) return ModSteamUse.None;
        if (declaringTypeFullName.StartsWith(NS, StringComparison.Ordinal) == false) return ModSteamUse.None;

        // Split on '/' for metadata-style nesting and '+' for reflection-style nesting. Examples:
        // "Steamworks.Callback`1/X" gives "Callback`1", and "Steamworks.SteamUGC" gives
        // "SteamUGC".
        string type = declaringTypeFullName.Substring(NS.Length).Split('/', '+')[0];

        // SteamGameServerUGC is decided here, before the SteamGameServer prefix rule below. Its
        // non-write members therefore stay Capability.
        if (type == "SteamUGC" || type == "SteamGameServerUGC")
            return IsUgcWrite(methodName) ? ModSteamUse.WorkshopPublish : ModSteamUse.Capability;

        if (type == "SteamRemoteStorage")
            return IsRemoteStorageWrite(methodName) ? ModSteamUse.WorkshopPublish : ModSteamUse.Capability;

        // Identity-bearing calls, and calls that message other users.
        if (type == "SteamUser" && UserAccountMethods.Contains(methodName)) return ModSteamUse.Account;
        if (type == "SteamFriends" && FriendsMessagingMethods.Contains(methodName)) return ModSteamUse.Account;
        if (type == "SteamMatchmaking" && MatchmakingMessagingMethods.Contains(methodName)) return ModSteamUse.Account;

        // This must come before the InternalTypes check. SteamAPI is listed there and would
        // otherwise make IsSteamRunning Account.
        if (type == "SteamAPI" && methodName == "IsSteamRunning") return ModSteamUse.Capability;
        if (InternalTypes.Contains(type) || type.StartsWith("SteamGameServer", StringComparison.Ordinal))
            return ModSteamUse.Account;

        // This catch-all must stay last. Any Steam-named type not matched above becomes
        // Capability.
        if (type.StartsWith("Steam", StringComparison.Ordinal) || type == "Callback`1" || type == "CallResult`1")
            return ModSteamUse.Capability;

        return ModSteamUse.None;
    }

    private static bool IsUgcWrite(string method)
    {
        // Any member whose name begins with "SetItem" counts as a write, without needing to be
        // listed.
        return method.StartsWith("SetItem", StringComparison.Ordinal) ||
               UgcWriteMethods.Contains(method) ||
               UgcGameMethods.Contains(method);
    }

    private static bool IsRemoteStorageWrite(string method)
    {
        // Prefix matches catch every FileWrite* and UpdatePublishedFile* member without listing
        // each one.
        return method.StartsWith("FileWrite", StringComparison.Ordinal) ||
               method.StartsWith("UpdatePublishedFile", StringComparison.Ordinal) ||
               RemoteStorageWriteMethods.Contains(method);
    }

    /// <summary>
    /// Ordinal matching, so names must match exactly, including case.
    /// </summary>
    private static readonly HashSet<string> UgcWriteMethods = new HashSet<string>(StringComparer.Ordinal)
    {
        "CreateItem", "StartItemUpdate", "SubmitItemUpdate", "DeleteItem",
        "SubscribeItem", "AddItemKeyValueTag", "RemoveItemKeyValueTags",
        "RemoveAllItemKeyValueTags", "AddItemPreviewFile", "AddItemPreviewVideo",
        "UpdateItemPreviewFile", "UpdateItemPreviewVideo", "RemoveItemPreview",
        "AddContentDescriptor", "RemoveContentDescriptor", "SetAllowLegacyUpload",
        "SetUserItemVote", "AddItemToFavorites", "RemoveItemFromFavorites",
        "AddDependency", "RemoveDependency", "AddAppDependency",
        "RemoveAppDependency", "StartPlaytimeTracking", "StopPlaytimeTracking",
        "StopPlaytimeTrackingForAllItems", "BInitWorkshopForGameServer",
        "SuspendDownloads", "SetSubscriptionsLoadOrder",
    };

    // Classified as Workshop writes, but left unguarded at runtime.
    private static readonly HashSet<string> UgcGameMethods = new HashSet<string>(StringComparer.Ordinal)
    {
        "DownloadItem", "UnsubscribeItem",
    };

    private static readonly HashSet<string> RemoteStorageWriteMethods = new HashSet<string>(StringComparer.Ordinal)
    {
        "FileShare", "FileDelete", "FileForget", "SetSyncPlatforms",
        "BeginFileWriteBatch", "EndFileWriteBatch", "PublishWorkshopFile",
        "PublishVideo", "CreatePublishedFileUpdateRequest",
        "CommitPublishedFileUpdate", "SubscribePublishedFile",
        "UnsubscribePublishedFile", "DeletePublishedFile",
        "SetUserPublishedFileAction", "UpdateUserPublishedItemVote",
        "UGCDownload", "UGCDownloadToLocation",
    };

    // Account - calls that carry a player's identity out through Steam.
    private static readonly HashSet<string> UserAccountMethods = new HashSet<string>(StringComparer.Ordinal)
    {
        "GetAuthSessionTicket", "GetAuthTicketForWebApi", "RequestEncryptedAppTicket",
        "GetEncryptedAppTicket", "BeginAuthSession", "InitiateGameConnection",
        "InitiateGameConnection_DEPRECATED", "RequestStoreAuthURL",
        "StartVoiceRecording", "GetVoice", "GetAvailableVoice",
    };

    // These all SEND data, so they are as much a publishing path as a write.
    private static readonly HashSet<string> FriendsMessagingMethods = new HashSet<string>(StringComparer.Ordinal)
    {
        "ReplyToFriendMessage", "SendClanChatMessage", "InviteUserToGame",
        "ActivateGameOverlayInviteDialog", "ActivateGameOverlayInviteDialogConnectString",
    };

    private static readonly HashSet<string> MatchmakingMessagingMethods = new HashSet<string>(StringComparer.Ordinal)
    {
        "SendLobbyChatMsg", "InviteUserToLobby",
    };

    private static readonly HashSet<string> InternalTypes = new HashSet<string>(StringComparer.Ordinal)
    {
        "SteamAPI", "SteamClient", "NativeMethods", "CSteamAPIContext",
        "CSteamGameServerAPIContext", "SteamEncryptedAppTicket", "GameServer",
    };

    /// <summary>
    /// The class types the runtime guard patches: the Workshop write facades
    /// plus the user, friends and matchmaking classes whose account and
    /// messaging calls carry the player's identity.
    /// </summary>
    public static readonly string[] RuntimeGuardedTypes =
    {
        "SteamUGC",
        "SteamRemoteStorage",
        "SteamUser",
        "SteamFriends",
        "SteamMatchmaking",
    };

    /// <summary>True for a Workshop-publishing or account call on one of the
    /// runtime guarded types; DownloadItem and UnsubscribeItem are left
    /// unguarded.</summary>
    public static bool IsGuardedAtRuntime(string typeName, string methodName)
    {
        // Only these five types are ever patched. The InternalTypes members are Account by
        // Classify, but they are never guarded at runtime.
        if (RuntimeGuardedTypes.Contains(typeName) == false) return false;
        // This check comes before Classify, which reports DownloadItem and UnsubscribeItem as
        // WorkshopPublish.
        if (UgcGameMethods.Contains(methodName)) return false;

        // Example: ("SteamUser", "GetAuthSessionTicket") is Account, so true. ("SteamAPI",
        // anything) is false at the first check.
        var use = Classify(NS + typeName, methodName);
        return use == ModSteamUse.WorkshopPublish || use == ModSteamUse.Account;
    }

    public static bool IsGuardType(string fullName)
    {
        if (string.IsNullOrEmpty(fullName) == true) return false;

        string type = fullName.Split('/', '+')[0];
        // A bare name gains the namespace: "SteamUser" becomes "Steamworks.SteamUser". A dotted
        // name from another namespace is kept and will not match.
        if (type.Contains('.') == false) type = NS + type;

        return GuardTypes.Contains(type) || type.StartsWith("Steamworks.SteamGameServer", StringComparison.Ordinal);
    }

    /// <summary>Substrings that only a Steam client import references.</summary>
    public static readonly string[] InternalStrings =
    {
        "steam_api.dll", "steam_api64.dll", "steamclient.dll", "steamclient64.dll",
        "sdkencryptedappticket", "steamapi_isteam", "steamapi_init",
        "isteamugc_", "isteamremotestorage_", "isteamuser_", "isteamclient_",
    };

    public static bool IsSteamNativeLibrary(string module)
    {
        if (string.IsNullOrEmpty(module)) return false;

        string m = module.ToLowerInvariant();
        // Case-insensitive substring test: any module name containing "steam" counts.
        return m.Contains("steam") || m.Contains("sdkencryptedappticket");
    }

    /// <summary>
    /// Unlike InternalTypes, this set also includes InteropHelp.
    /// </summary>
    private static readonly HashSet<string> GuardTypes = new HashSet<string>(StringComparer.Ordinal)
    {
        "Steamworks.SteamUGC", "Steamworks.SteamGameServerUGC",
        "Steamworks.SteamRemoteStorage", "Steamworks.SteamUser",
        "Steamworks.SteamFriends", "Steamworks.SteamMatchmaking",
        "Steamworks.SteamAPI", "Steamworks.SteamClient", "Steamworks.NativeMethods",
        "Steamworks.CSteamAPIContext", "Steamworks.CSteamGameServerAPIContext",
        "Steamworks.InteropHelp", "Steamworks.SteamEncryptedAppTicket",
    };
}
