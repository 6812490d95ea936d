/*
 * Records a load_game analytics event with run identity, day, credit and the last inspection-loss
 * and theft figures. It uses the same keys as GameExitEvent but has neither play-time field.
 */
using Unity.Services.Analytics;

public class LoadGameEvent : Event
{
    public string RunId { set => SetParameter("run_id", value); }
    public string Spec { set => SetParameter("spec", value); }
    public int Day { set => SetParameter("day", value); }
    public int RunNumber { set => SetParameter("run_number", value); }
    public int CurrentCredit { set => SetParameter("current_credit", value); }
    
    /// <summary>
    /// Same key as in GameExitEvent and LeaveToMainMenuEvent, so values line up across these
    /// events.
    /// </summary>
    public int DaysSinceInspectionLoss { set => SetParameter("days_since_inspection_loss", value); }
    public int LastInspectionLossValue { set => SetParameter("last_inspection_loss_value", value); }
    public int DaysSinceTheft { set => SetParameter("days_since_theft", value); }
    public int LastTheftValue { set => SetParameter("last_theft_value", value); }
    
    public LoadGameEvent() : base("load_game") { }
}
