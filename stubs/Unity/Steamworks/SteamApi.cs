// Stands in for Steamworks.NET's API classes with no Steam client running: Init fails, there is no signed-in user,
// no stats, no Workshop items, handles are invalid and every request is refused. Every method is a real, non-inlined
// static method, so ModSteamGuard's Harmony prefixes take effect.
using System.Runtime.CompilerServices;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>
        /// Always false, where Steamworks.NET returns true when a Steam client is running and the
        /// app can start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public static bool Init() { return false; }
        [MethodImpl(MethodImplOptions.NoInlining)] public static bool IsSteamRunning() { return false; }
    }

    public static class SteamUser
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public static CSteamID GetSteamID() { return CSteamID.Nil; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket, ref SteamNetworkingIdentity pSteamNetworkingIdentity)
        {
            pcbTicket = 0;
            return HAuthTicket.Invalid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public static void CancelAuthTicket(HAuthTicket hAuthTicket) { }
    }

    public static class SteamUserStats
    {
        /// <summary>
        /// The invalid call handle means a CallResult set on it is never answered, where Steam
        /// would deliver a UserStatsReceived_t.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public static SteamAPICall_t RequestUserStats(CSteamID steamIDUser) { return SteamAPICall_t.Invalid; }
        [MethodImpl(MethodImplOptions.NoInlining)] public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = false; return false; }
        [MethodImpl(MethodImplOptions.NoInlining)] public static bool SetAchievement(string pchName) { return false; }
        [MethodImpl(MethodImplOptions.NoInlining)] public static bool GetStat(string pchName, out int pData) { pData = 0; return false; }
        [MethodImpl(MethodImplOptions.NoInlining)] public static bool SetStat(string pchName, int nData) { return false; }
        [MethodImpl(MethodImplOptions.NoInlining)] public static bool StoreStats() { return false; }
    }

    public static class SteamUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public static AppId_t GetAppID() { return AppId_t.Invalid; }
        [MethodImpl(MethodImplOptions.NoInlining)] public static bool IsOverlayEnabled() { return false; }
    }

    public static class SteamApps
    {
        /// <summary>
        /// Returns an empty string, where a running Steam client gives the name of the language the
        /// user chose for the game.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public static string GetCurrentGameLanguage() { return ""; }
    }

    public static class SteamFriends
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ActivateGameOverlayToWebPage(string pchURL, EActivateGameOverlayToWebPageMode eMode = EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default) { }

        [MethodImpl(MethodImplOptions.NoInlining)] public static bool InviteUserToGame(CSteamID steamIDFriend, string pchConnectString) { return false; }
    }

    public static class SteamMatchmaking
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public static bool SendLobbyChatMsg(CSteamID steamIDLobby, byte[] pvMsgBody, int cubMsgBody) { return false; }
    }

    public static class SteamRemoteStorage
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public static bool FileWrite(string pchFile, byte[] pvData, int cubData) { return false; }
    }

    public static class SteamUGC
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UGCQueryHandle_t CreateQueryUGCDetailsRequest(PublishedFileId_t[] pvecPublishedFileID, uint unNumPublishedFileIDs) { return UGCQueryHandle_t.Invalid; }

        [MethodImpl(MethodImplOptions.NoInlining)] public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle) { return SteamAPICall_t.Invalid; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails) { pDetails = default; return false; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetQueryUGCPreviewURL(UGCQueryHandle_t handle, uint index, out string pchURL, uint cchURLSize) { pchURL = ""; return false; }

        [MethodImpl(MethodImplOptions.NoInlining)] public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle) { return false; }
        [MethodImpl(MethodImplOptions.NoInlining)] public static uint GetNumSubscribedItems(bool bIncludeLocallyDisabled = false) { return 0; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries, bool bIncludeLocallyDisabled = false) { return 0; }

        [MethodImpl(MethodImplOptions.NoInlining)] public static uint GetItemState(PublishedFileId_t nPublishedFileID) { return (uint)EItemState.k_EItemStateNone; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            punSizeOnDisk = 0;
            pchFolder = "";
            punTimeStamp = 0;
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority) { return false; }
        [MethodImpl(MethodImplOptions.NoInlining)] public static SteamAPICall_t UnsubscribeItem(PublishedFileId_t nPublishedFileID) { return SteamAPICall_t.Invalid; }

        // Workshop publishing calls (ModSteamGuard refuses them for mods).
        [MethodImpl(MethodImplOptions.NoInlining)] public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType) { return SteamAPICall_t.Invalid; }
        [MethodImpl(MethodImplOptions.NoInlining)] public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID) { return UGCUpdateHandle_t.Invalid; }
        [MethodImpl(MethodImplOptions.NoInlining)] public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote) { return SteamAPICall_t.Invalid; }
    }
}
