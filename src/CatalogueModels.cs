/*
 * Enums for mod catalogue records: where a mod came from, how it uses Steam, its trust-check state
 * and its list verdict. Every member has an explicit number, and Json.NET writes enums as integers
 * by default, so renumbering would change any JSON written that way.
 */
using Newtonsoft.Json;

public enum ModSource
{
    Local = 0,
    Workshop = 1
}

public enum ModSteamUse
{
    None = 0,
    Capability = 1,
    WorkshopPublish = 2,
    Account = 3
}

public enum ModTrustState
{
    NotChecked = 0,
    Unknown = 1,
    Match = 2,
    Updated = 3,
    Changed = 4,
    DeveloperMode = 5,
    Blocked = 6,
    Paused = 7,
    Stopped = 8,
    Rescanned = 9
}

public enum ModListVerdict
{
    None = 0,
    Verified = 1,
    Blocked = 2
}
