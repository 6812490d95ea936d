using UnityEngine;

/// <summary>
/// One night place the player can walk to — the dumping ground, the Commissary and Dr. Jackson ship with the game,
/// and mods add more (register one, and it gets a map button).
///
/// What a location is made of:
///   - the properties below: how it reads and how its button behaves,
///   - <see cref="StageObject"/>: the scene part with its hotspots; null when it has no scene,
///   - <see cref="PanelObject"/>: the panel behind it (null = it has no panel),
///   - the methods below: what it does on its own panel, on arrival and on leaving.
///
/// A location names the background art it wants (<see cref="BackgroundKey"/>) and how deep it sits
/// (<see cref="BackgroundSortingOrder"/>); <see cref="AmbienceId"/> names its looping ambience.
/// </summary>
public abstract class AfterhourLocation
{
    /// <summary>
    /// Source of the shipped places, and also the default source of a DelegateAfterhourLocation, so
    /// RemoveSource with it removes both.
    /// </summary>
    public const string VANILLA = "vanilla";

    /// <summary>
    /// Event definitions and save state find places by these ids.
    /// </summary>
    public const string DUMPING_GROUND = "dumping_ground";
    public const string COMMISSARY = "commissary";
    public const string DR_JACKSON = "dr_jackson";

    public abstract string Id { get; }
    public abstract string GetTitle();

    /// <summary>Who registered this place — <see cref="VANILLA"/> for the shipped ones.</summary>
    public virtual string Source => VANILLA;

    /// <summary>Key of the image used for this place.  Defaults to its Id.</summary>
    public virtual string ImageKey => Id;

    /// <summary>Gate for its map button.  True by default.</summary>
    public virtual bool IsDiscovered() => true;

    /// <summary>False greys its button out — unavailable right now.</summary>
    public virtual bool IsAvailable() => !IsClosedByEvent();

    // --- AFTERHOUR EVENTS (AfterhourEvents.cs) ---

    /// <summary>The events currently running for this place.</summary>
    public System.Collections.Generic.List<AfterhourEventDefinition> ActiveEvents => AfterhourEvents.GetActive(Id);

    /// <summary>
    /// How many events may run at this place at once; further starts are refused
    /// (<see cref="AfterhourEvents.Start"/>).  0 = no cap.
    /// </summary>
    public virtual int MaxConcurrentEvents => 0;

    /// <summary>
    /// True while any live event closes the place. The default IsAvailable depends on this, so an
    /// override should keep the check.
    /// </summary>
    public bool IsClosedByEvent()
    {
        foreach (AfterhourEventDefinition definition in ActiveEvents)
        {
            if (definition.closesLocation) return true;
        }
        return false;
    }

    /// <summary>A running event may bend one of this place's dials (<see cref="AfterhourEventDefinition.AddEffect"/>).</summary>
    public float GetModifier(string key)
    {
        float total = 0f;
        // Values from running events add up: two events on one key at -50 and +25 give -25. The
        // result is 0 when nothing runs or there is no store.
        foreach (AfterhourEventDefinition definition in ActiveEvents) total += definition.GetModifier(key);
        return total;
    }

    /// <summary>This location's save state — null unless PlayerStore.HasInstance.</summary>
    public AfterhourLocationState State => PlayerStore.HasInstance ? PlayerStore.Instance.GetAfterhourState(Id) : null;

    /// <summary>The scene object with this place's hotspots on it.</summary>
    public virtual UnityEngine.GameObject StageObject { get { return null; } }

    /// <summary>This place's panel object — null for a place with no panel.</summary>
    public virtual UnityEngine.GameObject PanelObject { get { return null; } }

    /// <summary>Which background art its scene uses.  Defaults to its Id.</summary>
    public virtual string BackgroundKey => Id;

    /// <summary>Sorting order of the backdrop image.</summary>
    public virtual int BackgroundSortingOrder => 20;

    /// <summary>
    /// The looping ambience this place plays while it is open.  Empty = a silent place.
    /// </summary>
    public virtual string AmbienceId => Id;

    /// <summary>Title of its panel card.  Defaults to <see cref="GetTitle"/>.</summary>
    public virtual string GetPanelTitle() => GetTitle();

    /// <summary>Whether this place uses the afterhour bag.</summary>
    public virtual bool UsesAfterhourBag => true;

    /// <summary>Whether the store counters are shown here.</summary>
    public virtual bool ShowsStoreCounters => false;

    /// <summary>Whether hazardous waste is allowed here.</summary>
    public virtual bool AllowsHazardousWaste => false;

    /// <summary>Whether dumped waste here is counted.</summary>
    public virtual bool CountsDumpedWaste => false;

    /// <summary>
    /// Position of the front counter hotspots for the given canvas size — null to keep the defaults.
    /// </summary>
    public virtual System.Nullable<UnityEngine.Vector2> GetFrontCounterPosition(int canvasWidth, int canvasHeight) { return null; }

    /// <summary>Same, for the back counter hotspots.  Null to keep the defaults.</summary>
    public virtual System.Nullable<UnityEngine.Vector2> GetBackCounterPosition(int canvasWidth, int canvasHeight) { return null; }

    /// <summary>Called when this place is entered.</summary>
    public virtual void Arrive() { }

    /// <summary>Called as the player walks away from it.</summary>
    public virtual void Leave() { }

    /// <summary>Called every frame while inside this place.</summary>
    public virtual void Tick() { }

    /// <summary>
    /// Fill this place's panel with its own buttons.
    /// </summary>
    public virtual void BuildPanel(CustomUIBuilder builder) { }

    /// <summary>
    /// A one-line warning shown when the player leaves this place.  Null for most locations.
    /// </summary>
    public virtual string GetLeaveWarning() { return null; }


    public enum StatusTone
    {
        Attention,
        Unavailable
    }

    // ---------------- Registry ----------------

    private static readonly System.Collections.Generic.List<AfterhourLocation> all =
        new System.Collections.Generic.List<AfterhourLocation>();

    /// <summary>
    /// Every registered place, vanilla first (dumping ground, Commissary, Dr. Jackson), mod ones after, in
    /// registration order.
    /// </summary>
    public static System.Collections.Generic.List<AfterhourLocation> GetAll()
    {
        // The shipped places are added on the first use of the registry.
        EnsureVanilla();
        return all;
    }

    /// <summary>The places currently discovered.</summary>
    public static System.Collections.Generic.List<AfterhourLocation> GetDiscovered()
    {
        System.Collections.Generic.List<AfterhourLocation> discovered =
            new System.Collections.Generic.List<AfterhourLocation>();
        foreach (AfterhourLocation location in GetAll())
        {
            // An IsDiscovered that throws counts as undiscovered.
            if (Safe(location.IsDiscovered, location)) discovered.Add(location);
        }
        return discovered;
    }

    /// <summary>The place with this id, or null.</summary>
    public static AfterhourLocation Get(string id)
    {
        foreach (AfterhourLocation location in GetAll())
        {
            if (location.Id == id) return location;
        }
        return null;
    }

    /// <summary>
    /// Add (or replace, by Id) a location.
    /// </summary>
    public static void Register(AfterhourLocation location)
    {
        if (location == null || string.IsNullOrEmpty(location.Id))
        {
            Debug.LogError("[AfterhourLocation] Register needs a location with an id");
            return;
        }
        // The shipped places go in first, so registering one of their ids replaces that place in
        // its slot.
        EnsureVanilla();
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i].Id != location.Id) continue;
            // Replacing keeps the slot, so the map's button order holds.
            all[i] = location;
            return;
        }
        all.Add(location);
    }

    /// <summary>
    /// Remove every location with this source (<see cref="DelegateAfterhourLocation.source"/>).
    /// Returns how many were removed.
    /// </summary>
    public static int RemoveSource(string source)
    {
        EnsureVanilla();
        // Shipped places removed this way are not added back, because the registry is filled only
        // once.
        return all.RemoveAll(location => location.Source == source);
    }

    private static bool vanillaRegistered;
    private static void EnsureVanilla()
    {
        if (vanillaRegistered) return;
        // The flag is set first; the shipped places are added only once.
        vanillaRegistered = true;
        // The order is the map's button order.
        all.Insert(0, new DumpingGroundLocation());
        all.Insert(1, new CommissaryLocation());
        all.Insert(2, new DrJacksonLocation());
    }

    // One faulting location must not break the map — a mod's lambda can throw.
    internal static bool Safe(System.Func<bool> condition, AfterhourLocation location)
    {
        try { return condition(); }
        catch (System.Exception exception)
        {
            Debug.LogError("[AfterhourLocation] '" + location.Id + "' condition threw: " + exception);
            // A fault reads as false, so the place is hidden or greyed out, or the event does not
            // start.
            return false;
        }
    }

    internal static string SafeText(System.Func<string> provider, AfterhourLocation location)
    {
        // Never returns null: a missing provider, a null result or a throw all give an empty
        // string.
        if (provider == null) return "";
        try { return provider() ?? ""; }
        catch (System.Exception exception)
        {
            Debug.LogError("[AfterhourLocation] '" + location.Id + "' text provider threw: " + exception);
            return "";
        }
    }
}

/// <summary>
/// Registration by delegates — a mod hands over its scene and panel objects and the callbacks for its place.
/// Its backdrop art is chosen by <see cref="AfterhourLocation.BackgroundKey"/> and <see cref="AfterhourLocation.BackgroundSortingOrder"/>.
/// </summary>
public class DelegateAfterhourLocation : AfterhourLocation
{
    public string id;
    /// <summary>
    /// Defaults to the shipped source. A mod that leaves it as is will not be removed by
    /// RemoveSource with its own name.
    /// </summary>
    public string source = AfterhourLocation.VANILLA;
    public System.Func<string> title;
    public string imageKey;
    public UnityEngine.GameObject stageObject;
    public UnityEngine.GameObject panelObject;
    public string backgroundKey;
    /// <summary>
    /// Same default as the base class.
    /// </summary>
    public int backgroundSortingOrder = 20;
    /// <summary>
    /// Empty by default, so a delegate place is silent unless an ambience is named, unlike the base
    /// default of its Id.
    /// </summary>
    public string ambienceId = "";
    public System.Func<string> panelTitle;
    public System.Func<bool> isDiscovered;
    public System.Func<bool> isAvailable;
    public bool usesAfterhourBag = true;
    public bool showsStoreCounters;
    public bool allowsHazardousWaste;
    public bool countsDumpedWaste;
    public System.Func<int, int, System.Nullable<UnityEngine.Vector2>> frontCounterPosition;
    public System.Func<int, int, System.Nullable<UnityEngine.Vector2>> backCounterPosition;
    public System.Action onArrive;
    public System.Action onLeave;
    public System.Action onTick;
    public System.Action<CustomUIBuilder> buildPanel;
    public System.Func<string> leaveWarning;
    /// <summary>
    /// 0 means no cap.
    /// </summary>
    public int maxConcurrentEvents;

    public override string Id { get { return id; } }
    public override string Source { get { return source; } }
    public override string GetTitle() { return SafeText(title, this); }
    /// <summary>
    /// A null or empty imageKey or backgroundKey falls back to the id.
    /// </summary>
    public override string ImageKey { get { return string.IsNullOrEmpty(imageKey) ? id : imageKey; } }
    public override UnityEngine.GameObject StageObject { get { return stageObject; } }
    public override UnityEngine.GameObject PanelObject { get { return panelObject; } }
    public override string BackgroundKey => string.IsNullOrEmpty(backgroundKey) ? id : backgroundKey;
    public override int BackgroundSortingOrder => backgroundSortingOrder;
    /// <summary>
    /// Null is read as empty, which makes a silent place.
    /// </summary>
    public override string AmbienceId => ambienceId ?? "";
    public override string GetPanelTitle() { return panelTitle == null ? GetTitle() : SafeText(panelTitle, this); }
    /// <summary>
    /// No callback means the place is always discovered.
    /// </summary>
    public override bool IsDiscovered() { return isDiscovered == null || Safe(isDiscovered, this); }
    /// <summary>
    /// Closure by an event applies on top of the mod's own condition, so a closing event greys the
    /// button whatever isAvailable says.
    /// </summary>
    public override bool IsAvailable() { return (isAvailable == null || Safe(isAvailable, this)) && !IsClosedByEvent(); }
    public override bool UsesAfterhourBag => usesAfterhourBag;
    public override bool ShowsStoreCounters => showsStoreCounters;
    public override bool AllowsHazardousWaste => allowsHazardousWaste;
    public override bool CountsDumpedWaste => countsDumpedWaste;
    public override System.Nullable<UnityEngine.Vector2> GetFrontCounterPosition(int w, int h) { return frontCounterPosition?.Invoke(w, h); }
    public override System.Nullable<UnityEngine.Vector2> GetBackCounterPosition(int w, int h) { return backCounterPosition?.Invoke(w, h); }
    public override void Arrive() { Run(onArrive, "onArrive"); }
    public override void Leave() { Run(onLeave, "onLeave"); }
    public override void Tick() { Run(onTick, "onTick"); }
    /// <summary>
    /// No provider means no warning (null). A provider that returns null or throws gives an empty
    /// string instead.
    /// </summary>
    public override string GetLeaveWarning() { return leaveWarning == null ? null : SafeText(leaveWarning, this); }
    public override int MaxConcurrentEvents => maxConcurrentEvents;

    public override void BuildPanel(CustomUIBuilder builder)
    {
        if (buildPanel == null) return;
        try { buildPanel(builder); }
        catch (System.Exception exception)
        {
            Debug.LogError("[AfterhourLocation] '" + id + "' buildPanel threw: " + exception);
        }
    }

    /// <summary>
    /// A throwing callback is logged, and the map carries on.
    /// </summary>
    private void Run(System.Action action, string name)
    {
        if (action == null) return;
        try { action(); }
        catch (System.Exception exception)
        {
            Debug.LogError("[AfterhourLocation] '" + id + "' " + name + " threw: " + exception);
        }
    }
}
