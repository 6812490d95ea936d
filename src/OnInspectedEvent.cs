/*
 * Records an on_inspected analytics event with the outcome type, whether security grace was held
 * and used, the has_smuggler_bay flag, and the total value and count of lost items. Only run_id
 * identifies the run.
 */
using Unity.Services.Analytics;

public class OnInspectedEvent : Event
{
    public string OutcomeType { set => SetParameter("outcome_type", value); }
    public string RunId { set => SetParameter("run_id", value); }
    public bool HasSecurityGrace { set => SetParameter("has_security_grace", value); }
    public bool UsedSecurityGrace { set => SetParameter("used_security_grace", value); }
    
    public bool HasSmugglerBay { set => SetParameter("has_smuggler_bay", value); }

    public int TotalLostItemValue { set => SetParameter("total_lost_item_value", value); }
    public int TotalLostItemCount { set => SetParameter("total_lost_item_count", value); }

    public OnInspectedEvent() : base("on_inspected") { }
}
