// Stand-in for UnityEngine.Debug, ILogger/Logger and LogType: messages go to Console.Out and into EngineHost.Log.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        void Log(LogType logType, object message);
        void LogException(Exception exception);
        void LogFormat(LogType logType, string format, params object[] args);
    }

    public class Logger : ILogger
    {
        public Logger(ILogHandler logHandler) { this.logHandler = logHandler; logEnabled = true; filterLogType = LogType.Log; }
        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; }
        public LogType filterLogType { get; set; }
        public bool IsLogTypeAllowed(LogType t) => logEnabled && (t == LogType.Exception || filterLogType == LogType.Exception || t <= filterLogType);
        public void Log(LogType t, object message) { if (IsLogTypeAllowed(t)) logHandler.LogFormat(t, null, "{0}", Debug.Str(message)); }
        public void LogException(Exception e) { if (logEnabled) logHandler.LogException(e, null); }
        public void LogException(Exception e, Object context) { if (logEnabled) logHandler.LogException(e, context); }
        public void LogFormat(LogType t, string format, params object[] args) { if (IsLogTypeAllowed(t)) logHandler.LogFormat(t, null, format, args); }
        public void LogFormat(LogType t, Object context, string format, params object[] args) { if (IsLogTypeAllowed(t)) logHandler.LogFormat(t, context, format, args); }
    }

    /// <summary>The default handler: prints and records (see EngineHost.Log) and raises Application.logMessageReceived.</summary>
    internal sealed class ConsoleLogHandler : ILogHandler
    {
        public void LogFormat(LogType t, Object context, string format, params object[] args)
        {
            string msg = args == null || args.Length == 0 ? format : string.Format(format, args);
            EngineHost.Write(t, msg, "");
        }
        public void LogException(Exception e, Object context) => EngineHost.Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
    }

    public static class Debug
    {
        static readonly ILogger logger = new Logger(new ConsoleLogHandler());
        public static ILogger unityLogger => logger;
        /// <summary>
        /// This is fixed at true, while in Unity it is true only in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => true;
        internal static string Str(object o) => o == null ? "Null" : o.ToString();

        [HideInCallstack] public static void Log(object message) => logger.Log(LogType.Log, message);
        /// <summary>
        /// The context object is dropped here and in each context overload below, so logged
        /// messages carry no context; Unity passes it on to the log handler.
        /// </summary>
        [HideInCallstack] public static void Log(object message, Object context) => logger.Log(LogType.Log, message);
        [HideInCallstack] public static void LogFormat(string format, params object[] args) => logger.LogFormat(LogType.Log, format, args);
        [HideInCallstack] public static void LogFormat(Object context, string format, params object[] args) => logger.LogFormat(LogType.Log, format, args);
        [HideInCallstack] public static void LogWarning(object message) => logger.Log(LogType.Warning, message);
        [HideInCallstack] public static void LogWarning(object message, Object context) => logger.Log(LogType.Warning, message);
        [HideInCallstack] public static void LogWarningFormat(string format, params object[] args) => logger.LogFormat(LogType.Warning, format, args);
        [HideInCallstack] public static void LogWarningFormat(Object context, string format, params object[] args) => logger.LogFormat(LogType.Warning, format, args);
        [HideInCallstack] public static void LogError(object message) => logger.Log(LogType.Error, message);
        [HideInCallstack] public static void LogError(object message, Object context) => logger.Log(LogType.Error, message);
        [HideInCallstack] public static void LogErrorFormat(string format, params object[] args) => logger.LogFormat(LogType.Error, format, args);
        [HideInCallstack] public static void LogErrorFormat(Object context, string format, params object[] args) => logger.LogFormat(LogType.Error, format, args);
        [HideInCallstack] public static void LogException(Exception exception) => logger.LogException(exception);
        [HideInCallstack] public static void LogException(Exception exception, Object context) => logger.LogException(exception);
        [HideInCallstack] public static void LogAssertion(object message) => logger.Log(LogType.Assert, message);
        [Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition) { if (!condition) logger.Log(LogType.Assert, "Assertion failed"); }
        [Conditional("UNITY_ASSERTIONS")] public static void Assert(bool condition, object message) { if (!condition) logger.Log(LogType.Assert, message); }
        /// <summary>
        /// This and the other DrawLine and DrawRay overloads have empty bodies, while Unity draws
        /// the line in the Scene view, for duration seconds where one is given.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest = true) { }
        /// <summary>
        /// This only logs a warning, whereas Unity pauses the editor here and does nothing in a
        /// player.
        /// </summary>
        public static void Break() { EngineHost.Write(LogType.Warning, "Debug.Break()", ""); }
    }
}
