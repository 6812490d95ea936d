/// <summary>
/// Double-click handler, kept apart from IClickable so that types opt in to each one separately.
/// </summary>
public interface IDoubleClickable
{
    void OnDoubleClick();
}
