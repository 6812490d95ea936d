/*
 * Builds an appraisal_sent analytics event for one item. It pairs the item's actual value with the
 * value sent, so the two can be compared, and adds the shared run and play-time fields.
 */
using Unity.Services.Analytics;

public class AppraisalSentEvent : Event
{
    public string ItemId { set => SetParameter("item_id", value); }
    
    public int ActualValue { set => SetParameter("appraisal_actual_value", value); }
    /// <summary>
    /// Same int type as ActualValue, stored under appraisal_sent_value.
    /// </summary>
    public int SentValue { set => SetParameter("appraisal_sent_value", value); }
    
    public int Day { set => SetParameter("day", value); }
    public int RunNumber { set => SetParameter("run_number", value); }
    public string RunId { set => SetParameter("run_id", value);}
    public string Spec { set => SetParameter("spec", value);}
    public float TotalPlayTimeSeconds { set => SetParameter("total_play_time_seconds", value);}
    public float RunPlayTimeSeconds { set => SetParameter("run_play_time_seconds", value);}

    public AppraisalSentEvent() : base("appraisal_sent") { }
}
