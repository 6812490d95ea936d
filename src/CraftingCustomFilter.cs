using System;

public class CraftingCustomFilter : CraftingFilter {
    Func<GameItem, bool> funcFilter;

    /// <summary>
    /// Without an amount, the filter gets -1, which marks it as infinite.
    /// </summary>
    public CraftingCustomFilter(string displayName, Func<GameItem, bool> funcFilter) : this(displayName, -1, funcFilter) { }
    public CraftingCustomFilter(string displayName, int amount, Func<GameItem, bool> funcFilter) {
        this.displayName = displayName;
        this.amount = amount;
        this.funcFilter = funcFilter;
    }
    public override bool Filter(GameItem item) {
        //Check if we don't have an item or we don't have a function
        if (item == null) return false;
        // A missing predicate matches no item.
        if (funcFilter == null) return false;

        //Run function through
        return funcFilter(item);
    }
    public override CraftingFilter Clone() {
        // The clone shares the same predicate delegate.
        return new CraftingCustomFilter(displayName, amount, funcFilter);
    }
}
