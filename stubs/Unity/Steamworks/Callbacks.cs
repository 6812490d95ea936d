// Stands in for Steamworks.NET's Callback<T> and CallResult<T>: registrations are kept, but with no Steam client
// running nothing is ever dispatched, so the handlers never run.
namespace Steamworks
{
    public sealed class Callback<T> : System.IDisposable
    {
        public delegate void DispatchDelegate(T param);
        private DispatchDelegate func;

        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T> { func = func }; }
        public void Unregister() { func = null; }
        public void Dispose() { Unregister(); }
    }

    public sealed class CallResult<T> : System.IDisposable
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        private APIDispatchDelegate func;

        public static CallResult<T> Create(APIDispatchDelegate func = null) { return new CallResult<T> { func = func }; }

        /// <summary>Waits for the answer to a call; an invalid call (all a stopped client gives) is never answered.</summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null) this.func = func;
        }

        public void Cancel() { }
        public void Dispose() { Cancel(); }
    }
}
