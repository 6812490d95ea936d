/// <summary>
/// Click handler that also gives a hold duration and says whether a hold is required.
/// </summary>
public interface IHoldClickable : IClickable
{
    float HoldDuration { get; }
    bool ShouldRequireHold();
}
