/// <summary>
/// Builds ready-made countdown combat events whose init, update and expired callbacks log messages
/// and, for some, apply a named effect to every combatant through the combat manager. The C4 event
/// does its damage when it expires, while the storm applies its effect on each update. One shared
/// instance is created lazily on first access.
/// </summary>
public class DirectoryCombatEvent {

    #region C4
    public CombatEvent CreateC4Event() {
        // Each call returns a fresh event object, so events made from this directory each hold
        // their own duration.
        return new CombatEvent() {
            name = "C4",
            description = "",
            duration = 1,
            InitCallback = CallbackC4EventInit,
            UpdateCallback = CallbackC4EventUpdate,
            ExpiredCallback = CallbackC4EventExpired,
            eventType = CombatEvent.EventType.Countdown,
            targetType = CombatEvent.TargetType.All,
            updateType = CombatEvent.UpdateType.TurnStart
        };
    }
    private void CallbackC4EventInit(CombatManager combatManager, CombatEvent combatEvent) {
        CombatLog.slog($"C4 Planted! it's going to explode in {combatEvent.duration} turns!");
    }
    private void CallbackC4EventUpdate(CombatManager combatManager, CombatEvent combatEvent) {
        CombatLog.slog($"The C4 is going to explode in {combatEvent.duration} turns!");
    }
    private void CallbackC4EventExpired(CombatManager combatManager, CombatEvent combatEvent) {
        CombatLog.slog("C4 Explode!!");
        // The effect is looked up by key each time the event expires rather than being stored on
        // the event.
        combatManager.AppliedCombatEffectToAll(DirectoryMaster.CombatAbilityEffect("c4_damage"), null);
    }
    #endregion

    #region Storm
    public CombatEvent CreateStormEvent() {
        return new CombatEvent() {
            name = "Storm",
            description = "",
            duration = 3,
            InitCallback = CallbackStormEventInit,
            UpdateCallback = CallbackStormEventUpdate,
            ExpiredCallback = CallbackStormEventExpired,
            eventType = CombatEvent.EventType.Countdown,
            targetType = CombatEvent.TargetType.All,
            updateType = CombatEvent.UpdateType.TurnStart
        };
    }
    private void CallbackStormEventInit(CombatManager combatManager, CombatEvent combatEvent) {
        CombatLog.log($"Storm Started! it's will last {combatEvent.duration} turns!", RenderHandler.ColorPalette.VeryLightGray);
    }
    private void CallbackStormEventUpdate(CombatManager combatManager, CombatEvent combatEvent) {
        CombatLog.log($"The Storm is raging and will end in {combatEvent.duration} turns!", RenderHandler.ColorPalette.VeryLightGray);
        // Unlike C4, the storm's effect is applied on every update call rather than only at
        // expiry, so all targets are hit repeatedly while it lasts.
        combatManager.AppliedCombatEffectToAll(DirectoryMaster.CombatAbilityEffect("storm_effect"), null);
    }
    private void CallbackStormEventExpired(CombatManager combatManager, CombatEvent combatEvent) {
        CombatLog.log($"The Storm ended!", RenderHandler.ColorPalette.VeryLightGray);
    }
    #endregion

    #region Singleton

    private static DirectoryCombatEvent instance = null;
    private static readonly object padlock = new object();

    /// <summary>
    /// The lock makes the check and the creation one step, so concurrent first calls get the same
    /// instance; it is taken on every read.
    /// </summary>
    public static DirectoryCombatEvent Instance {
        get {
            lock (padlock) {
                if (instance == null) {
                    instance = new DirectoryCombatEvent();
                }
                return instance;
            }
        }
    }

    #endregion

}
