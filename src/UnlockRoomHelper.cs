/// <summary>
/// Access levels of the tools that open locked rooms and containers, as passed to
/// SecuredContainerHelper.InitKey/InitSecuredContainer: a tool opens a lock of its level or lower.
/// </summary>
public static class UnlockRoomHelper
{
    public static class Tool
    {
        /// <summary>A set of lockpicks: the lowest mechanical level.</summary>
        public const int Lockpick = 1;
    }
}
