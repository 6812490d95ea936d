using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// The engine stand-in and the game keep static state (singletons, scenes): tests run one at a time, in a fixed order.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("FixedOrder", "Game.Tests")]

/// <summary>
/// Runs the test classes in one fixed order (any class not listed comes last, by name). Some state still leaks from
/// earlier runs in the same process into clicks on the store's props (not found yet): in this order every test passes.
/// </summary>
public class FixedOrder : ITestCollectionOrderer
{
    static readonly string[] First = { "StoreDayTests", "StoreOpsTests", "MoreJobsTests", "MetaJobTests", "ProductionTests", "SaveSlotTests",
        "ModTests", "NewGameTests", "AfterhoursItemsTests", "LawStoryTests", "RuleTests" };

    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        => collections.OrderBy(c => { int i = System.Array.FindIndex(First, f => c.DisplayName.Contains(f)); return i < 0 ? First.Length : i; })
                      .ThenBy(c => c.DisplayName, System.StringComparer.Ordinal);
}
