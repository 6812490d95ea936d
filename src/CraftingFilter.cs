/// <summary>
/// Decides which items count toward a crafting ingredient slot. amount is how many are needed; a
/// negative amount means infinite.
/// </summary>
public abstract class CraftingFilter {
    public string displayName { get; protected set; }
    /// <summary>
    /// If negative, this is an "INFINITE" filter
    /// </summary>
    public int amount { get; protected set; } 
    public abstract bool Filter(GameItem item);
    /// <summary>
    /// Must copy the contents of this filter to a new filter
    /// </summary>
    /// <returns></returns>
    public abstract CraftingFilter Clone();
    /// <summary>
    /// Create a clone of this filter but changes the amount
    /// </summary>
    /// <param name="newAmount"></param>
    /// <returns></returns>
    public CraftingFilter ModifyClone(int newAmount) {
        // Changing amount on the clone leaves this filter untouched.
        CraftingFilter clone = Clone();
        clone.amount = newAmount;
        return clone;
    }
}
