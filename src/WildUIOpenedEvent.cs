/*
 * Records a wild_ui_opened analytics event that carries only the common run fields: run id, spec,
 * day, run number, current credit and both play-time measures. It has no field specific to the UI.
 */
using Unity.Services.Analytics;

public class WildUIOpenedEvent : Event
{

    public string RunId { set => SetParameter("run_id", value); }
    public string Spec { set => SetParameter("spec", value); }
    public int Day { set => SetParameter("day", value); }
    public int RunNumber { set => SetParameter("run_number", value); }
    public int CurrentCredit { set => SetParameter("current_credit", value); }
    public float TotalPlayTimeSeconds { set => SetParameter("total_play_time_seconds", value); }
    public float RunPlayTimeSeconds { set => SetParameter("run_play_time_seconds", value); }

    public WildUIOpenedEvent() : base("wild_ui_opened") { }
}
