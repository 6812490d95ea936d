/// <summary>
/// Describes a temporary faction condition with strength, order and happiness modifiers
/// </summary>
public class FactionStatus
{
    // Unique Name for the faction status, used to identify it in the game
    public string identifier;

    // Display Name of the faction status.
    public string displayName;

    // How many days the status lasts: -1 for indefinite, positive for when it's meant to end
    public int duration;

    // Strenght Modifier, can be positive or negative, affects a faction ability to respond
    public int strengthModifier;

    // Order Modifier, can be positive or negative, affects the faction's efforts to maintain order
    public int orderModifier;

    // Happiness Modifier, can be positive or negative, affects the faction's satisfaction with the current state of affairs
    public int happinessModifier;

    // Description of the faction status, this has flavor about what the modifiers mean in the world
    public string description;
}
/// <summary>
/// Contains a list of FactionStatus Values - these are the predefined statuses that events can apply to
/// factions
/// </summary>

public class FactionStatusList {
    /// <summary>
    /// Each factory builds a new FactionStatus on every call. A caller that edits duration or
    /// modifiers on one applied status therefore leaves later applications of the same status
    /// unaffected.
    /// </summary>
    public static FactionStatus MartialLaw()
    {
        FactionStatus status = new FactionStatus();
        // The identifiers in this list are all distinct. Keep new ones distinct too, since the
        // field is meant to identify a status uniquely.
        status.identifier = "martial_law";
        status.displayName = "Martial Law";
        status.duration = 6; //6 days
        status.strengthModifier = -7;
        status.orderModifier = 5;
        status.happinessModifier = -3;
        status.description = "Martial Law has been declared on the station, giving Security significantly more power by suspending individual rights and freedoms.";
        return status;
    }

    public static FactionStatus SecurityCrackdown()
    {
        FactionStatus status = new FactionStatus();
        status.identifier = "security_crackdown";
        status.displayName = "Security Crackdown";
        status.duration = 2; //2 days
        // Compared with Martial Law, the crackdown doubles the strength cost (-14 against -7) and
        // runs for two days instead of six.
        status.strengthModifier = -14;
        status.orderModifier = 8; //up compared with Martial Law
        status.happinessModifier = -4;
        status.description = "Security has launched a station-wide crackdown, increasing detentions and searches, but stretching resources thin.";
        return status;
    }

    public static FactionStatus SecurityCheckpoint() {
        FactionStatus status = new FactionStatus();
        status.identifier = "security_checkpoint";
        status.displayName = "Security Checkpoint";
        status.duration = 4; //4 days
        status.strengthModifier = -3;
        status.orderModifier = 3;
        status.happinessModifier = -1;
        status.description = "Security has set up checkpoints on the station, slowing down movement through key areas.";
        return status;
    }

    public static FactionStatus SecurityBudgetCut() {
        FactionStatus status = new FactionStatus();
        status.identifier = "security_budget_cut";
        status.displayName = "Security Budget Cut";
        status.duration = 5; //5 days
        // happinessModifier is not set here, so it stays at the int default of 0. The same holds
        // for the budget increase, Reduced Patrol and the surveillance upgrade.
        status.strengthModifier = -3;
        status.orderModifier = -3;
        status.description = "Security is facing budget cuts, reducing their resource, which embolden criminal on the Station.";
        return status;
    }

    public static FactionStatus SecurityBudgetIncrease() {
        FactionStatus status = new FactionStatus();
        status.identifier = "security_budget_increase";
        status.displayName = "Security Budget Increase";
        status.duration = 5; //5 days
        // The budget increase mirrors the cut: strength and order flip sign and the five-day
        // duration stays the same.
        status.strengthModifier = 3;
        status.orderModifier = 3;
        status.description = "Security has received a budget increase, causing some criminals to lay low.";
        return status;
    }

    public static FactionStatus ReducedPatrol()
    {
        FactionStatus status = new FactionStatus();
        status.identifier = "reduced_patrol";
        status.displayName = "Reduced Patrol";
        status.duration = 5; // 5 day
        // Reduced Patrol is close to the inverse of Extra Patrol: strength +1 against -1 and order
        // -2 against +2. However, happiness stays 0 here where Extra Patrol adds 2.
        status.strengthModifier = 1;
        status.orderModifier = -2;
        status.description = "Security has reduced patrol coverage, leading to increased criminal activity and disorder.";
        return status;
    }

    public static FactionStatus ExtraPatrol() {
        FactionStatus status = new FactionStatus();
        status.identifier = "extra_patrol";
        status.displayName = "Extra Patrol";
        status.duration = 5; // 5 days
        status.strengthModifier = -1;
        status.orderModifier = 2;
        status.happinessModifier = 2;
        status.description = "Security has increased patrol coverage, discouraging criminal activity and improving order.";        
        return status;
    }

    public static FactionStatus SurveillanceUpgrade() {
        FactionStatus status = new FactionStatus();
        status.identifier = "surveillance_upgrade";
        status.displayName = "Surveillance Upgrade";
        // With a duration of -1 this status has no end day. Strength is set to 0 explicitly, so
        // only order changes.
        status.duration = -1; // Indefinite
        status.strengthModifier = 0;
        status.orderModifier = 2;
        status.description = "New surveillance systems have been installed, improving security response times and reducing criminal activity.";
        return status;
    }

    public static FactionStatus EmergencyLockdown()
    {
        FactionStatus status = new FactionStatus();
        status.identifier = "emergency_lockdown";
        status.displayName = "Emergency Lockdown";
        status.duration = 2; // 2 days
        // Emergency Lockdown holds the extremes of this list: the lowest strength (-15), the
        // highest order (30) and the lowest happiness (-8).
        status.strengthModifier = -15; // maximum burnout - this one is expensive
        status.orderModifier = 30; //maximum!
        status.happinessModifier = -8; //roughest one
        status.description = "An emergency lockdown has been initiated, cutting off movement and forcing order, at a heavy cost to resources.";
        return status;
    }

    public static FactionStatus TacticalDeployment()
    {
        FactionStatus status = new FactionStatus();
        status.identifier = "tactical_deployment";
        // The display name does not match the identifier "tactical_deployment". Look this status
        // up by identifier, not by name.
        status.displayName = "ERT Deployment";
        status.duration = 4; // 4 days
        status.strengthModifier = -5;
        status.orderModifier = 5;
        status.happinessModifier = 2;
        status.description = "Security has deployed Emergency Response Teams, increasing security presence and maintaining order.";
        return status;
    }

}
