using System;
using System.Collections.Generic;

/// <summary>
/// Pure, engine-free placement logic for the Network chip tree.
///
/// Upgrades are grouped into tabs, and within a tab into one card per subtitle. Each card packs its
/// upgrades as a grid under a narrow column cap (<see cref="COLUMNS"/>). The straight runs of the
/// dependency tree are folded into rows of at most that many cells, and each piece goes onto the
/// first row that still has room for it whole.
/// </summary>
public static class NetworkUpgradeLayout
{
    /// <summary>
    /// The card's column cap.
    /// </summary>
    public const int COLUMNS = 3;

    public const int MIN_ROWS = 1;

    public class Cell
    {
        public string id;
        public int column;
        public int row;
        /// <summary>A dependency continues from this cell to the next one in the same row.</summary>
        public bool connectorToNext;
    }

    public class Card
    {
        /// <summary>Disambiguates cards that share a tab.</summary>
        public string subtitle;
        public bool recommended;
        public List<Cell> cells = new List<Cell>();
        /// <summary>
        /// Always at least <see cref="MIN_ROWS"/>.
        /// </summary>
        public int rows = MIN_ROWS;
        public int columns = COLUMNS;
    }

    public class Tab
    {
        public string tab;
        public List<Card> cards = new List<Card>();
    }

    /// <summary>
    /// The recommended card's column count.
    /// </summary>
    public const int RECOMMENDED_COLUMNS = 10;

    /// <summary>
    /// Groups definitions into tabs and cards, packs every card (<see cref="COLUMNS"/> across), and
    /// lays the recommended set out as its own card at the head of its tab, packed the same way
    /// (<see cref="RECOMMENDED_COLUMNS"/>).
    /// </summary>
    public static List<Tab> Build(IList<NetworkUpgrade> definitionsInOrder)
    {
        var tabs = new List<Tab>();
        var byTabId = new Dictionary<string, Tab>();
        var members = new Dictionary<string, List<NetworkUpgrade>>(); // one card per bucket, in source order
        var cardOfId = new Dictionary<string, string>(); // upgrade id -> the bucket it renders under

        // The default tab is always present.
        GetOrAddTab(tabs, byTabId, "");
        // Entries with a null or empty id are dropped before grouping, so they never reach a card
        // or affect another card's chains.
        foreach (NetworkUpgrade def in definitionsInOrder)
        {
            if (def == null || string.IsNullOrEmpty(def.id)) continue;
            string tabId = def.tab ?? "";
            string subtitle = def.subtitle ?? "";
            Tab tab = GetOrAddTab(tabs, byTabId, tabId);
            // A card is its subtitle: one card per (tab, subtitle) pair.
            string cardKey = tabId + "\n" + subtitle;
            if (!members.TryGetValue(cardKey, out List<NetworkUpgrade> list))
            {
                list = new List<NetworkUpgrade>();
                members[cardKey] = list;
                tab.cards.Add(new Card { subtitle = subtitle });
            }
            list.Add(def);
            cardOfId[def.id] = cardKey;
        }

        foreach (Tab tab in tabs)
        {
            foreach (Card card in tab.cards)
            {
                // This must match the grouping key exactly; every card was created together with
                // its bucket, so the lookup below cannot miss.
                string cardKey = tab.tab + "\n" + card.subtitle;
                // A prerequisite links only if its id renders under this very card. An id seen
                // twice belongs to the bucket of its last occurrence.
                PlaceCard(card, members[cardKey], id => cardOfId.TryGetValue(id, out string c) && c == cardKey, COLUMNS);
            }

            // The recommended set heads its own tab, above its category's cards, as its own card at its
            // own fixed width.
            var recommendedOnTab = new List<NetworkUpgrade>();
            var recommendedIds = new HashSet<string>();
            foreach (NetworkUpgrade def in definitionsInOrder)
            {
                if (def == null || !def.recommended || (def.tab ?? "") != tab.tab) continue;
                if (!recommendedIds.Add(def.id)) continue;
                recommendedOnTab.Add(def);
            }
            if (recommendedOnTab.Count > 0)
            {
                var recommended = new Card { subtitle = "", recommended = true, columns = RECOMMENDED_COLUMNS };
                PlaceCard(recommended, recommendedOnTab, recommendedIds.Contains, RECOMMENDED_COLUMNS);
                // This is inserted only after the category cards are packed, so it lands at index
                // 0 and heads the tab.
                tab.cards.Insert(0, recommended);
            }
        }

        return tabs;
    }

    private static Tab GetOrAddTab(List<Tab> tabs, Dictionary<string, Tab> tabsById, string tabId)
    {
        if (tabsById.TryGetValue(tabId, out Tab existing)) return existing;
        var tab = new Tab { tab = tabId };
        tabsById[tabId] = tab;
        tabs.Add(tab);
        return tab;
    }

    /// <summary>
    /// Lays a card's members out as folded straight runs, every piece at most <paramref name="columns"/>
    /// wide and on the first row that still has room for it whole.
    /// </summary>
    private static void PlaceCard(
        Card card,
        List<NetworkUpgrade> members,
        Func<string, bool> isInCard,
        int columns)
    {
        // Each member hangs off its first prerequisite that renders on this card.
        var chainChildOf = new Dictionary<string, List<string>>();
        var chainChild = new HashSet<string>();
        foreach (NetworkUpgrade member in members)
        {
            if (member.prerequisite == null) continue;

            foreach (string parentId in member.prerequisite)
            {
                if (!isInCard(parentId)) continue;
                if (!chainChildOf.TryGetValue(parentId, out List<string> children))
                {
                    children = new List<string>();
                    chainChildOf[parentId] = children;
                }
                children.Add(member.id);
                chainChild.Add(member.id);
                // Only the first in-card prerequisite shapes the layout; later ones draw no
                // connector.
                break;
            }
        }

        // Maximal straight runs, each written head first. Pass 0 starts from members without an
        // in-card prerequisite; pass 1 picks up whatever is left.
        var runs = new List<List<string>>();
        var used = new HashSet<string>();
        // Pass 1 catches the second and later children of a branch, which pass 0 skips as chain
        // children. It also catches members whose chain loops back on itself and so has no head.
        for (int pass = 0; pass < 2; pass++)
        {
            foreach (NetworkUpgrade member in members)
            {
                if (used.Contains(member.id)) continue;
                if (pass == 0 && chainChild.Contains(member.id)) continue;

                var chain = new List<string>();
                string id = member.id;
                // Stopping on an already used id ends the walk inside a prerequisite cycle. It
                // also keeps a repeated id from being placed twice.
                while (id != null && used.Add(id))
                {
                    chain.Add(id);
                    string next = null;
                    if (chainChildOf.TryGetValue(id, out List<string> children))
                    {
                        // The first unused child continues the run. Its siblings start runs of
                        // their own in pass 1.
                        foreach (string child in children)
                        {
                            if (used.Contains(child)) continue;
                            next = child;
                            break;
                        }
                    }
                    id = next;
                }
                runs.Add(chain);
            }
        }

        // Fold every run at `columns` per row; each piece goes onto the first row with room for it.
        var rows = new List<List<Cell>>();
        foreach (List<string> run in runs)
        {
            for (int start = 0; start < run.Count; start += columns)
            {
                // A run of 7 at 3 columns folds into pieces of 3, 3 and 1.
                int length = Math.Min(columns, run.Count - start);
                List<Cell> target = null;
                foreach (List<Cell> row in rows)
                {
                    // This is first fit: pieces of 2, 2 and 1 at 3 columns fill row 0 with 2+1
                    // cells and row 1 with 2.
                    if (columns - row.Count >= length)
                    {
                        target = row;
                        break;
                    }
                }
                if (target == null)
                {
                    target = new List<Cell>();
                    rows.Add(target);
                }
                for (int i = 0; i < length; i++)
                {
                    // The last cell of each piece never gets a connector. Folded pieces therefore
                    // show no link across the fold, and a piece sharing a row is not joined to the
                    // piece before it.
                    target.Add(new Cell { id = run[start + i], connectorToNext = i < length - 1 });
                }
            }
        }

        for (int row = 0; row < rows.Count; row++)
        {
            for (int column = 0; column < rows[row].Count; column++)
            {
                Cell cell = rows[row][column];
                cell.row = row;
                cell.column = column;
                card.cells.Add(cell);
            }
        }
        // A card with no members still reports one row.
        card.rows = Math.Max(MIN_ROWS, rows.Count);
    }
}
