/*
 * Describes one appraisal guild interaction as a Unity Analytics custom event named
 * appraisal_guild_interaction. Each write-only property hands its value to SetParameter under a
 * fixed snake_case key.
 */
using Unity.Services.Analytics;

public class AppraisalGuildInteractionEvent : Event
{
    /// <summary>
    /// Stored under the key appraisal_action, not action.
    /// </summary>
    public string Action { set => SetParameter("appraisal_action", value); }
    public int Day { set => SetParameter("day", value); }
    public int RunNumber { set => SetParameter("run_number", value); }
    public string RunId { set => SetParameter("run_id", value);}
    public string Spec { set => SetParameter("spec", value);}
    public float TotalPlayTimeSeconds { set => SetParameter("total_play_time_seconds", value);}
    public float RunPlayTimeSeconds { set => SetParameter("run_play_time_seconds", value);}


    public AppraisalGuildInteractionEvent() : base("appraisal_guild_interaction") { }
}
