/*
 * Matches items that carry at least one of a set of modifier tags among their modified-state keys.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A tag-based crafting filter that matches based on item modifier tags.
/// </summary>
public class CraftingTagsFilter : CraftingFilter
{
    public HashSet<string> tagFilter { get; private set; }

    /// <summary>
    /// Defaults the amount to -1, which recipes treat as one unit or a presence-only tool.
    /// </summary>
    public CraftingTagsFilter(string displayName, string tag, params string[] additionalTags) : this(displayName, -1, tag, additionalTags) { }

    public CraftingTagsFilter(string displayName, int amount, string tag, params string[] additionalTags)
    {
        this.displayName = displayName;
        this.amount = amount;
        tagFilter = new HashSet<string>();
        tagFilter.Add(tag);
        foreach (var t in additionalTags) tagFilter.Add(t);
    }

    public override bool Filter(GameItem item)
    {
        if (item == null) return false;
        // Any single shared key is enough; items without modified-state data never match.
        return item?.modifiedState?.dict != null && tagFilter.Intersect(item.modifiedState.dict.Keys).Any();
    }

    public override CraftingFilter Clone()
    {
        // The constructor's placeholder tag is discarded, because the initializer replaces the set
        // with a copy of this filter's tags.
        return new CraftingTagsFilter(displayName, amount, "")
        {
            tagFilter = new HashSet<string>(tagFilter)
        };
    }
}
