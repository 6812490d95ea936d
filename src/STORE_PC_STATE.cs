/// <summary>
/// States of the store PC's icons for <see cref="StorePC.SetState"/> (0 none, 1 letter only).
/// </summary>
public static class STORE_PC_STATE
{
    /// <summary>The letter plus the dot: a new request waits to be read.</summary>
    public const int NOTIFICATION = 2;
}
