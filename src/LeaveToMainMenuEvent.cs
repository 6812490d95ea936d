/*
 * Captures the run as a leave_to_main_menu analytics event. Its fields and keys match
 * GameExitEvent one for one, and only the event name passed to the base constructor differs.
 */
using Unity.Services.Analytics;

public class LeaveToMainMenuEvent : Event
{
    public string RunId { set => SetParameter("run_id", value); }
    public string Spec { set => SetParameter("spec", value); }
    public int Day { set => SetParameter("day", value); }
    public int RunNumber { set => SetParameter("run_number", value); }
    public int CurrentCredit { set => SetParameter("current_credit", value); }
    
    /// <summary>
    /// Day count that goes with LastInspectionLossValue, and the theft pair below follows the same
    /// pattern.
    /// </summary>
    public int DaysSinceInspectionLoss { set => SetParameter("days_since_inspection_loss", value); }
    public int LastInspectionLossValue { set => SetParameter("last_inspection_loss_value", value); }
    public int DaysSinceTheft { set => SetParameter("days_since_theft", value); }
    public int LastTheftValue { set => SetParameter("last_theft_value", value); }
    
    public float TotalPlayTimeSeconds { set => SetParameter("total_play_time_seconds", value); }
    public float RunPlayTimeSeconds { set => SetParameter("run_play_time_seconds", value); }
    public LeaveToMainMenuEvent() : base("leave_to_main_menu") { }
}
