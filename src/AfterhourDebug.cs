/*
 * Builds plain-text replies for console commands over the afterhour registries. List walks every
 * registered location with its running events, then every event definition. Start and End check
 * the id against the event definitions before calling AfterhourEvents, and End falls back to
 * treating the id as a location id.
 */
using System.Text;
/// <summary>Console text for listing, starting and ending afterhour events.</summary>
public static class AfterhourDebug
{
    public static string List()
    {
        var sb = new StringBuilder();
        sb.AppendLine("Locations:");
        foreach (AfterhourLocation location in AfterhourLocation.GetAll())
        {
            // State is null when there is no PlayerStore instance, so visits then prints as 0.
            sb.AppendLine($"  {location.Id} ({location.Source}) discovered={location.IsDiscovered()} available={location.IsAvailable()} visits={location.State?.visits ?? 0}");
            foreach (AfterhourEventDefinition definition in AfterhourEvents.GetActive(location.Id))
            {
                sb.AppendLine($"    running: {definition.id} until day {AfterhourEvents.GetEndsOnDay(definition.id)}");
            }
        }
        sb.AppendLine("Event definitions:");
        foreach (AfterhourEventDefinition definition in AfterhourEvents.GetAll())
        {
            sb.Append($"  {definition.id} on {definition.locationId} ({definition.source}) {definition.durationDays}d daily={definition.dailyChancePercent}%");
            foreach (AfterhourEffect effect in definition.effects)
            {
                // Only effects that carry a modifier key are printed, so text-only effects leave
                // no trace on the line.
                if (!string.IsNullOrEmpty(effect.modifierKey))
                    sb.Append($" {effect.modifierKey}={effect.modifierValue}");
            }
            sb.AppendLine();
        }
        return sb.ToString();
    }

    public static string Start(string eventId, int days = 0)
    {
        // Checked first so an unknown id gets its own reply instead of the could-not-start one.
        if (AfterhourEvents.GetDefinition(eventId) == null)
            return $"No afterhour event named '{eventId}' (afterhour-events lists them).";
        return AfterhourEvents.Start(eventId, days)
            ? $"'{eventId}' runs until day {AfterhourEvents.GetEndsOnDay(eventId)}."
            : $"'{eventId}' could not start (location full?).";
    }

    public static string End(string id)
    {
        // An id that names both an event and a location ends only that event.
        if (AfterhourEvents.GetDefinition(id) != null)
            return AfterhourEvents.End(id) ? $"'{id}' ended." : $"'{id}' was not running.";
        // Ids that are not event definitions are treated as location ids.
        if (AfterhourLocation.Get(id) != null)
        {
            AfterhourEvents.EndAll(id);
            return $"Every event on '{id}' ended.";
        }
        return $"No afterhour event or location named '{id}'.";
    }
}
