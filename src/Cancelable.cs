/// <summary>
/// Lets an object be cancelled, with Cancel reporting its outcome to the caller as a bool.
/// </summary>
public interface Cancelable
{
   bool Cancel();
}
