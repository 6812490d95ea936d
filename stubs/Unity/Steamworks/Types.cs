// Stands in for Steamworks.NET's handle and id structs, enums and callback structs (Steamworks namespace).
using System;
using System.Net;

namespace Steamworks
{
    public enum EResult { k_EResultNone = 0, k_EResultOK = 1, k_EResultFail = 2, k_EResultNoConnection = 3, k_EResultNotLoggedOn = 21 }

    [Flags]
    public enum EItemState
    {
        k_EItemStateNone = 0, k_EItemStateSubscribed = 1, k_EItemStateLegacyItem = 2, k_EItemStateInstalled = 4,
        k_EItemStateNeedsUpdate = 8, k_EItemStateDownloading = 16, k_EItemStateDownloadPending = 32,
    }

    public enum EWorkshopFileType { k_EWorkshopFileTypeCommunity = 0, k_EWorkshopFileTypeMicrotransaction = 1 }

    public enum EActivateGameOverlayToWebPageMode { k_EActivateGameOverlayToWebPageMode_Default = 0, k_EActivateGameOverlayToWebPageMode_Modal = 1 }

    public enum ESteamNetworkingIdentityType
    {
        k_ESteamNetworkingIdentityType_Invalid = 0, k_ESteamNetworkingIdentityType_IPAddress = 1,
        k_ESteamNetworkingIdentityType_GenericString = 2, k_ESteamNetworkingIdentityType_SteamID = 16,
    }

    /// <summary>
    /// The id here is set only through m_SteamID, while Steamworks.NET's CSteamID also has a ulong
    /// constructor, an explicit conversion to ulong and checks such as IsValid, none of which this
    /// stub has.
    /// </summary>
    public struct CSteamID : IEquatable<CSteamID>
    {
        public static readonly CSteamID Nil = new CSteamID();
        public ulong m_SteamID;
        public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
        public static bool operator !=(CSteamID a, CSteamID b) { return !(a == b); }
        public bool Equals(CSteamID other) { return this == other; }
        public override bool Equals(object obj) { return obj is CSteamID o && this == o; }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct AppId_t : IEquatable<AppId_t>
    {
        public static readonly AppId_t Invalid = new AppId_t(0);
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public static explicit operator uint(AppId_t id) { return id.m_AppId; }
        public static bool operator ==(AppId_t a, AppId_t b) { return a.m_AppId == b.m_AppId; }
        public static bool operator !=(AppId_t a, AppId_t b) { return !(a == b); }
        public bool Equals(AppId_t other) { return this == other; }
        public override bool Equals(object obj) { return obj is AppId_t o && this == o; }
        public override int GetHashCode() { return m_AppId.GetHashCode(); }
        public override string ToString() { return m_AppId.ToString(); }
    }

    /// <summary>
    /// Unlike Steamworks.NET's type, this stub offers no Invalid value and no explicit conversion
    /// to or from ulong, only the constructor.
    /// </summary>
    public struct PublishedFileId_t : IEquatable<PublishedFileId_t>
    {
        public ulong m_PublishedFileId;
        public PublishedFileId_t(ulong value) { m_PublishedFileId = value; }
        public static bool operator ==(PublishedFileId_t a, PublishedFileId_t b) { return a.m_PublishedFileId == b.m_PublishedFileId; }
        public static bool operator !=(PublishedFileId_t a, PublishedFileId_t b) { return !(a == b); }
        public bool Equals(PublishedFileId_t other) { return this == other; }
        public override bool Equals(object obj) { return obj is PublishedFileId_t o && this == o; }
        public override int GetHashCode() { return m_PublishedFileId.GetHashCode(); }
        public override string ToString() { return m_PublishedFileId.ToString(); }
    }

    /// <summary>
    /// This handle and the three below have no ToString override, so they print as their type name,
    /// whereas Steamworks.NET's handle types print their number.
    /// </summary>
    public struct UGCQueryHandle_t : IEquatable<UGCQueryHandle_t>
    {
        public static readonly UGCQueryHandle_t Invalid = new UGCQueryHandle_t(0xffffffffffffffff);
        public ulong m_UGCQueryHandle;
        public UGCQueryHandle_t(ulong value) { m_UGCQueryHandle = value; }
        public static bool operator ==(UGCQueryHandle_t a, UGCQueryHandle_t b) { return a.m_UGCQueryHandle == b.m_UGCQueryHandle; }
        public static bool operator !=(UGCQueryHandle_t a, UGCQueryHandle_t b) { return !(a == b); }
        public bool Equals(UGCQueryHandle_t other) { return this == other; }
        public override bool Equals(object obj) { return obj is UGCQueryHandle_t o && this == o; }
        public override int GetHashCode() { return m_UGCQueryHandle.GetHashCode(); }
    }

    public struct UGCUpdateHandle_t : IEquatable<UGCUpdateHandle_t>
    {
        public static readonly UGCUpdateHandle_t Invalid = new UGCUpdateHandle_t(0xffffffffffffffff);
        public ulong m_UGCUpdateHandle;
        public UGCUpdateHandle_t(ulong value) { m_UGCUpdateHandle = value; }
        public static bool operator ==(UGCUpdateHandle_t a, UGCUpdateHandle_t b) { return a.m_UGCUpdateHandle == b.m_UGCUpdateHandle; }
        public static bool operator !=(UGCUpdateHandle_t a, UGCUpdateHandle_t b) { return !(a == b); }
        public bool Equals(UGCUpdateHandle_t other) { return this == other; }
        public override bool Equals(object obj) { return obj is UGCUpdateHandle_t o && this == o; }
        public override int GetHashCode() { return m_UGCUpdateHandle.GetHashCode(); }
    }

    public struct SteamAPICall_t : IEquatable<SteamAPICall_t>
    {
        public static readonly SteamAPICall_t Invalid = new SteamAPICall_t(0);
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
        public static bool operator ==(SteamAPICall_t a, SteamAPICall_t b) { return a.m_SteamAPICall == b.m_SteamAPICall; }
        public static bool operator !=(SteamAPICall_t a, SteamAPICall_t b) { return !(a == b); }
        public bool Equals(SteamAPICall_t other) { return this == other; }
        public override bool Equals(object obj) { return obj is SteamAPICall_t o && this == o; }
        public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
    }

    public struct HAuthTicket : IEquatable<HAuthTicket>
    {
        public static readonly HAuthTicket Invalid = new HAuthTicket(0);
        public uint m_HAuthTicket;
        public HAuthTicket(uint value) { m_HAuthTicket = value; }
        public static bool operator ==(HAuthTicket a, HAuthTicket b) { return a.m_HAuthTicket == b.m_HAuthTicket; }
        public static bool operator !=(HAuthTicket a, HAuthTicket b) { return !(a == b); }
        public bool Equals(HAuthTicket other) { return this == other; }
        public override bool Equals(object obj) { return obj is HAuthTicket o && this == o; }
        public override int GetHashCode() { return m_HAuthTicket.GetHashCode(); }
    }

    /// <summary>Who a session ticket is for: "steamid:&lt;id&gt;", "ip:&lt;address&gt;[:port]" or "str:&lt;text&gt;".</summary>
    public struct SteamNetworkingIdentity
    {
        public ESteamNetworkingIdentityType m_eType;
        private ulong steamID;
        private string value;

        /// <summary>Parses Steam's text form of an identity (a pure parse; Steam need not run).</summary>
        public bool ParseString(string pszStr)
        {
            // The parse runs in managed code and accepts only the steamid:, ip: and str: forms,
            // whereas Steamworks.NET hands the string to the native Steam library to parse.
            this = default;
            if (string.IsNullOrEmpty(pszStr)) return false;
            if (pszStr.StartsWith("steamid:", StringComparison.Ordinal))
            {
                if (!ulong.TryParse(pszStr.Substring(8), out ulong id) || id == 0) return false;
                steamID = id;
                m_eType = ESteamNetworkingIdentityType.k_ESteamNetworkingIdentityType_SteamID;
                return true;
            }
            if (pszStr.StartsWith("ip:", StringComparison.Ordinal))
            {
                string addr = pszStr.Substring(3);
                if (!IPAddress.TryParse(addr, out _) && !IPEndPoint.TryParse(addr, out _)) return false;
                value = addr;
                m_eType = ESteamNetworkingIdentityType.k_ESteamNetworkingIdentityType_IPAddress;
                return true;
            }
            if (pszStr.StartsWith("str:", StringComparison.Ordinal) && pszStr.Length > 4 && pszStr.Length - 4 < 32)
            {
                value = pszStr.Substring(4);
                m_eType = ESteamNetworkingIdentityType.k_ESteamNetworkingIdentityType_GenericString;
                return true;
            }
            return false;
        }
    }

    public struct UserStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; public CSteamID m_steamIDUser; }
    public struct GetAuthSessionTicketResponse_t { public HAuthTicket m_hAuthTicket; public EResult m_eResult; }
    public struct SteamUGCQueryCompleted_t
    {
        public UGCQueryHandle_t m_handle; public EResult m_eResult; public uint m_unNumResultsReturned; public uint m_unTotalMatchingResults;
    }
    /// <summary>
    /// Only a few of the fields of Steamworks.NET's SteamUGCDetails_t are kept here; the real
    /// struct also carries the title, description, tags, file type and more.
    /// </summary>
    public struct SteamUGCDetails_t
    {
        public PublishedFileId_t m_nPublishedFileId; public EResult m_eResult; public ulong m_ulSteamIDOwner;
        public uint m_rtimeCreated; public uint m_unVotesUp; public uint m_unVotesDown;
    }
    public struct ItemInstalled_t { public AppId_t m_unAppID; public PublishedFileId_t m_nPublishedFileId; }
    public struct DownloadItemResult_t { public AppId_t m_unAppID; public PublishedFileId_t m_nPublishedFileId; public EResult m_eResult; }
    public struct RemoteStorageUnsubscribePublishedFileResult_t { public EResult m_eResult; public PublishedFileId_t m_nPublishedFileId; }
}
