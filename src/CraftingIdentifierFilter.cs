/*
 * Matches items whose identifier is in a set of accepted identifiers; duplicates in the
 * constructor arguments collapse into one entry, and a null item or identifier never matches.
 */
using System.Collections.Generic;

public class CraftingIdentifierFilter : CraftingFilter {

    public HashSet<string> identifierFilter { get; private set; }

    public CraftingIdentifierFilter(string displayName, string identifier, params string[] additionalIdentifiers) : this(displayName, -1, identifier, additionalIdentifiers) { }
    public CraftingIdentifierFilter(string displayName, int amount, string identifier, params string[] additionalIdentifiers) {
        this.displayName = displayName;
        this.amount = amount;
        identifierFilter = new HashSet<string> {
         identifier
        };

        foreach (string s in additionalIdentifiers) {
            identifierFilter.Add(s);
        }
    }

    public override bool Filter(GameItem item) {
        if (item == null) return false;
        if (item.identifier == null) return false;

        return identifierFilter.Contains(item.identifier);
    }

    public override CraftingFilter Clone() {
        // The constructor demands an identifier, so a placeholder is passed and the set it builds
        // is replaced by a copy of this filter's set, so the clone and the original never share
        // one set.
        return new CraftingIdentifierFilter(displayName, amount, "") { 
            identifierFilter = new HashSet<string>(identifierFilter)
        };
    }
}
