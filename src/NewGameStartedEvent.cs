/*
 * Records a new_game_started analytics event with spec, run number and run id, plus the
 * skip_intro, hard_mode and endless_mode flags. It has no day field.
 */
using Unity.Services.Analytics;

public class NewGameStartedEvent : Event
{
    public string Spec { set => SetParameter("spec", value); }
    public int RunNumber { set => SetParameter("run_number", value); }
    public string RunId { set => SetParameter("run_id", value); }
    public bool SkipIntro { set => SetParameter("skip_intro", value); }
    public bool HardMode { set => SetParameter("hard_mode", value); }
    public bool EndlessMode { set => SetParameter("endless_mode", value); }


    public NewGameStartedEvent() : base("new_game_started") { }
}
