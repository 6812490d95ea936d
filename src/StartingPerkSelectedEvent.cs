/*
 * Records a starting_perk_selected analytics event with the chosen perk id. It also carries the
 * same setup fields and keys as NewGameStartedEvent: spec, run number, run id, skip_intro,
 * hard_mode and endless_mode.
 */
using Unity.Services.Analytics;

public class StartingPerkSelectedEvent : Event
{
    public string PerkId { set => SetParameter("perk_id", value); }
    public string Spec { set => SetParameter("spec", value); }
    public int RunNumber { set => SetParameter("run_number", value); }
    public string RunId { set => SetParameter("run_id", value); }
    public bool SkipIntro { set => SetParameter("skip_intro", value); }
    public bool HardMode { set => SetParameter("hard_mode", value); }
    public bool EndlessMode { set => SetParameter("endless_mode", value); }

    public StartingPerkSelectedEvent() : base("starting_perk_selected") { }
}
