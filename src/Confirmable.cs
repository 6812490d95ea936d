/// <summary>
/// Counterpart of Cancelable, where Confirm attempts confirmation and returns its result as a bool.
/// </summary>
public interface Confirmable
{
    bool Confirm();
}
