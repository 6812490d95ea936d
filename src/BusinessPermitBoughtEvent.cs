/*
 * Records a business_permit_bought analytics event with the run fields and the current credit. The
 * properties are write-only, so the object cannot be read back and carries only what callers set.
 */
using Unity.Services.Analytics;

public class BusinessPermitBoughtEvent : Event
{
    public string RunId { set => SetParameter("run_id", value); }
    public string Spec { set => SetParameter("spec", value); }
    public int Day { set => SetParameter("day", value); }
    public int RunNumber { set => SetParameter("run_number", value); }
    public int CurrentCredit { set => SetParameter("current_credit", value); }
    
    public float TotalPlayTimeSeconds { set => SetParameter("total_play_time_seconds", value); }
    public float RunPlayTimeSeconds { set => SetParameter("run_play_time_seconds", value); }
    public BusinessPermitBoughtEvent() : base("business_permit_bought") { }
}
