using System.Globalization;
using System.Threading;
using UnityEngine;

public static class CultureBootstrap {
    /// <summary>
    /// SubsystemRegistration runs before the first scene loads, so number parsing and formatting
    /// during scene setup already sees the invariant culture.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void PinInvariantCulture() {
        // Force every thread created after this runs to use a culture whose
        // decimal/thousands separators are '.' and ','.
        CultureInfo inv = CultureInfo.InvariantCulture;
        CultureInfo.DefaultThreadCurrentCulture   = inv;
        CultureInfo.DefaultThreadCurrentUICulture = inv;

        // Also fix the already-running main thread (it already inherited the
        // system culture before this callback fired).
        Thread.CurrentThread.CurrentCulture   = inv;
        Thread.CurrentThread.CurrentUICulture = inv;
    }
}
