/*
 * Admin commands for appraisal that change player or store state and return a text report. Rank
 * and Block finish with Status, which shows the rank, progress, whether appraisal is introduced,
 * each registered type's state and the pool for the current rank. Block stores its result in the
 * player's appraisal blacklist, and Customer queues one random appraisal client.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

public static class AppraisalDebug
{
    // Admin appraisal controls.

    public static string Rank(int rank = -1)
    {
        // The default of -1 only prints the status, and so does any other negative value, because
        // setting the rank is skipped.
        if (rank >= 0)
        {
            // Only the upper bound needs checking here. For example, a rank of 4 returns the error
            // without changing the rank.
            if (rank > 3)
                return "Rank must be 0 (Junior) to 3 (Master).";
            AppraisalRankHelper.SetRank(rank);
        }
        return Status();
    }

    public static string Block(string typeId, bool blocked = true)
    {
        AppraisalItemType type = AppraisalItemRegistry.Get(typeId);
        if (type == null)
        {
            return "No appraisal item type '" + typeId + "'. Known: "
                + string.Join(", ", AppraisalItemRegistry.GetAll().Select(t => t.id)) + ".";
        }

        int rank = AppraisalRankHelper.GetRank();
        string refusal = null;

        // The checks run in order and the first one that fails gives the refusal. Allowing a type
        // can only fail when the type is still locked.
        if (type.unlockRank > rank)
            refusal = "it is not unlocked at this rank"; // blocking something not unlocked would block nothing
        else if (blocked && !AppraisalItemRegistry.CanBlock(type, rank))
            refusal = "it is the newest qualification and the rank is below Master";
        else if (blocked && AppraisalItemRegistry.IsLastAllowed(type, rank))
            refusal = "it is the last allowed type";

        if (refusal != null)
            return "Cannot " + (blocked ? "block" : "allow") + " '" + type.id + "': " + refusal + ".\n" + Status();

        // If the blacklist is null, ??= creates a new list and stores it on the store, so the
        // edits below are kept.
        List<string> list = PlayerStore.Instance.appraisalBlacklist ??= new List<string>();
        // Removing the id before adding it keeps at most one entry, so blocking the same type
        // twice still leaves one entry.
        list.Remove(type.id);
        if (blocked) list.Add(type.id);
        return "'" + type.id + "' is now " + (blocked ? "blocked" : "allowed") + ".\n" + Status();
    }

    public static string Customer()
    {
        PlayerStore.Instance.isAppraisalIntroduced = true;
        PlayerStore.Instance.storeClientManager.AddNextClient(StoreClientListAppraisal.CreateAppraisalRandom());

        List<AppraisalItemType> pool = AppraisalItemRegistry.GetPool(AppraisalRankHelper.GetRank());
        return "Queued an appraisal customer. Pool: " + string.Join(", ", pool.Select(t => t.id)) + ".";
    }

    private static string Status()
    {
        int rank = AppraisalRankHelper.GetRank();
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(
            $"Rank {rank} ({AppraisalRankHelper.GetRankName(rank)}), progress {AppraisalRankHelper.GetProgressPercent()}%, "
            + (AppraisalRankHelper.CanProgress() ? "promotion possible" : "no further promotion")
            + ", appraisal " + (PlayerStore.Instance.isAppraisalIntroduced ? "introduced" : "not introduced") + ".");

        foreach (AppraisalItemType t in AppraisalItemRegistry.GetAll().OrderBy(t => t.unlockRank))
        {
            string state;
            if (t.unlockRank > rank)
                state = "locked (unlocks at rank " + t.unlockRank + ")";
            else if (AppraisalItemRegistry.IsBlocked(t, rank))
                state = "blocked";
            else if (AppraisalItemRegistry.IsLastAllowed(t, rank))
                state = "allowed, last one (cannot be blocked)";
            else if (!AppraisalItemRegistry.CanBlock(t, rank))
                state = "allowed, newest qualification (cannot be blocked)";
            else
                state = "allowed";
            // The -16 pads the id on the right to 16 characters so the states line up. Longer ids
            // are not cut.
            sb.AppendLine($"  {t.id,-16} {state}");
        }

        sb.AppendLine("Pool: " + string.Join(", ", AppraisalItemRegistry.GetPool(rank).Select(t => t.id)));
        return sb.ToString();
    }
}
