/// <summary>
/// Enumerates the days of the week supported by the nightly simulation.
/// </summary>
public enum AfterhourWeekday
{
    /// <summary>
    /// Sunday is 0 through Saturday 6, the same order as System.DayOfWeek, so a cast between them
    /// lines up.
    /// </summary>
    Sunday,
    Monday,
    Tuesday,
    Wednesday,
    Thursday,
    Friday,
    Saturday
}

/// <summary>
/// Indicates whether an effect is desirable or undesirable for the player.
/// </summary>
public enum AfterhourEffectPolarity
{
    /// <summary>
    /// Neutral is 0, so an unset polarity reads as Neutral.
    /// </summary>
    Neutral,
    Good,
    Bad
}

/// <summary>
/// Indicates the overall tone of an event when selecting a response.
/// </summary>
public enum AfterhourEventTone
{
    /// <summary>
    /// There is no neutral tone; an unset value reads as Good.
    /// </summary>
    Good,
    Bad,
    Mixed
}
