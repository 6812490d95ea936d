/*
 * Records a game_over analytics event. The reason is a string stored under the key
 * gameover_reason, and the event also holds spec, day, run identity and both play-time measures.
 */
using Unity.Services.Analytics;

public class GameOverEvent : Event
{
    public string Reason { set => SetParameter("gameover_reason", value); }
    public string Spec { set => SetParameter("spec", value);}
    public int Day { set => SetParameter("day", value); }
    public int RunNumber { set => SetParameter("run_number", value); }
    public string RunId { set => SetParameter("run_id", value);}
    public float RunPlayTimeSeconds { set => SetParameter("run_play_time_seconds", value);}
    public float TotalPlayTimeSeconds { set => SetParameter("total_play_time_seconds", value);}

    public GameOverEvent() : base("game_over") { }
}
