/*
 * Records a wild_upgrade_purchased analytics event. It has the same run fields and keys as
 * WildUIOpenedEvent, plus the purchased upgrade id.
 */
using Unity.Services.Analytics;

public class WildUpgradePurchasedEvent : Event
{
    public string RunId { set => SetParameter("run_id", value); }
    public string Spec { set => SetParameter("spec", value); }
    public int Day { set => SetParameter("day", value); }
    public int RunNumber { set => SetParameter("run_number", value); }
    /// <summary>
    /// Holds whatever credit the caller passes. Whether that is before or after the purchase
    /// depends on when the caller reads it.
    /// </summary>
    public int CurrentCredit { set => SetParameter("current_credit", value); }
    public string UpgradeId { set => SetParameter("upgrade_id", value); }
    public float TotalPlayTimeSeconds { set => SetParameter("total_play_time_seconds", value); }
    public float RunPlayTimeSeconds { set => SetParameter("run_play_time_seconds", value); }

    public WildUpgradePurchasedEvent() : base("wild_upgrade_purchased") { }
}
