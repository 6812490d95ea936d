/*
 * A static Debug class, internal and in the global namespace, shadows UnityEngine.Debug for code
 * in this assembly, so plain Debug calls resolve here and are forwarded to Unity. Log and
 * LogFormat pass through only while VerboseLog.IsVerbose is true. Warnings, errors, exceptions,
 * line and ray drawing, and Break are forwarded without any check.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

/* our own debug, so we an range in the future */
internal static class Debug
{
    /// <summary>
    /// unityLogger and isDebugBuild return Unity's own values, so code that uses them still works
    /// while this class hides UnityEngine.Debug.
    /// </summary>
    public static ILogger unityLogger => UnityEngine.Debug.unityLogger;
    public static bool isDebugBuild => UnityEngine.Debug.isDebugBuild;

    /// <summary>
    /// HideInCallstack lets Unity's console leave this wrapper out of the stack it shows, so the
    /// reported entry points at the caller.
    /// </summary>
    [HideInCallstack]
    public static void Log(object message)
    {
        // VerboseLog.IsVerbose is read on every call, so changing it takes effect from the next
        // log. When it is false, nothing reaches Unity, but the caller has still built the message
        // argument.
        if (VerboseLog.IsVerbose) UnityEngine.Debug.Log(message);
    }

    [HideInCallstack]
    public static void Log(object message, Object context)
    {
        if (VerboseLog.IsVerbose) UnityEngine.Debug.Log(message, context);
    }

    [HideInCallstack]
    public static void LogFormat(string format, params object[] args)
    {
        // The same verbosity check applies here, so when it is false the format string and args
        // are never formatted.
        if (VerboseLog.IsVerbose) UnityEngine.Debug.LogFormat(format, args);
    }

    [HideInCallstack]
    public static void LogFormat(Object context, string format, params object[] args)
    {
        if (VerboseLog.IsVerbose) UnityEngine.Debug.LogFormat(context, format, args);
    }


    /// <summary>
    /// Warnings are not gated by verbosity and are always forwarded, as are errors and exceptions
    /// below.
    /// </summary>
    [HideInCallstack]
    public static void LogWarning(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    [HideInCallstack]
    public static void LogWarning(object message, Object context)
    {
        UnityEngine.Debug.LogWarning(message, context);
    }

    [HideInCallstack]
    public static void LogWarningFormat(string format, params object[] args)
    {
        UnityEngine.Debug.LogWarningFormat(format, args);
    }

    [HideInCallstack]
    public static void LogWarningFormat(Object context, string format, params object[] args)
    {
        UnityEngine.Debug.LogWarningFormat(context, format, args);
    }


    [HideInCallstack]
    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    [HideInCallstack]
    public static void LogError(object message, Object context)
    {
        UnityEngine.Debug.LogError(message, context);
    }

    [HideInCallstack]
    public static void LogErrorFormat(string format, params object[] args)
    {
        UnityEngine.Debug.LogErrorFormat(format, args);
    }

    [HideInCallstack]
    public static void LogErrorFormat(Object context, string format, params object[] args)
    {
        UnityEngine.Debug.LogErrorFormat(context, format, args);
    }

    /// <summary>
    /// The exception is passed whole, so Unity logs its own stack trace rather than the caller's.
    /// </summary>
    [HideInCallstack]
    public static void LogException(Exception exception)
    {
        UnityEngine.Debug.LogException(exception);
    }

    [HideInCallstack]
    public static void LogException(Exception exception, Object context)
    {
        UnityEngine.Debug.LogException(exception, context);
    }

    [HideInCallstack]
    public static void LogAssertion(object message)
    {
    }

    [HideInCallstack]
    public static void LogAssertion(object message, Object context)
    {
    }

    [HideInCallstack]
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void Assert(bool condition)
    {
    }

    [HideInCallstack]
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void Assert(bool condition, object message)
    {
    }

    [HideInCallstack]
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void Assert(bool condition, string message)
    {
    }

    [HideInCallstack]
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void Assert(bool condition, Object context)
    {
    }

    [HideInCallstack]
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void Assert(bool condition, object message, Object context)
    {
    }

    /// <summary>
    /// This overload and the two-argument DrawRay let Unity pick its default color, duration and
    /// depth test. The longer overloads pass every value through.
    /// </summary>
    public static void DrawLine(Vector3 start, Vector3 end)
    {
        UnityEngine.Debug.DrawLine(start, end);
    }

    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
    {
        UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
    }

    public static void DrawRay(Vector3 start, Vector3 dir)
    {
        UnityEngine.Debug.DrawRay(start, dir);
    }
    
    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true)
    {
        UnityEngine.Debug.DrawRay(start, dir, color, duration, depthTest);
    }
    
    /// <summary>
    /// Break is forwarded to Unity, which pauses the editor.
    /// </summary>
    public static void Break()
    {
        UnityEngine.Debug.Break();
    }
}
