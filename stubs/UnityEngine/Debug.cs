// Stand-in for UnityEngine.Debug and its logger (Unity engine): messages to standard output with their level.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);

        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        bool logEnabled { get; set; }

        LogType filterLogType { get; set; }

        void Log(LogType logType, object message);

        void Log(object message);

        void LogWarning(string tag, object message);

        void LogError(string tag, object message);

        void LogException(Exception exception);
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;

        public LogType filterLogType { get; set; } = LogType.Log;

        public void Log(LogType logType, object message) { Write(logType, message == null ? "Null" : message.ToString()); }

        public void Log(object message) { Log(LogType.Log, message); }

        public void LogWarning(string tag, object message) { Log(LogType.Warning, tag + ": " + message); }

        public void LogError(string tag, object message) { Log(LogType.Error, tag + ": " + message); }

        public void LogException(Exception exception) { LogException(exception, null); }

        public void LogException(Exception exception, Object context)
        {
            EngineDriver.Exceptions.Add(exception);
            if (!logEnabled) return;
            Write(LogType.Exception, exception.ToString());
        }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            Write(logType, string.Format(format, args));
        }

        internal void Write(LogType type, string text)
        {
            if (!logEnabled || (type != LogType.Exception && type > filterLogType)) return;
            string level = type == LogType.Log ? "Log" : type == LogType.Warning ? "Warning" : "Error";
            Console.WriteLine("[" + level + "] " + text);
        }
    }

    public static class Debug
    {
        static readonly Logger sLogger = new Logger();

        [Obsolete("Debug.logger is obsolete. Please use Debug.unityLogger instead")]
        public static ILogger logger { get { return sLogger; } }

        internal static void Reset()
        {
            sLogger.logEnabled = true;
            sLogger.filterLogType = LogType.Log;
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { sLogger.Write(LogType.Log, Text(message)); }

        public static void Log(object message, Object context) { Log(message); }

        public static void LogWarning(object message) { sLogger.Write(LogType.Warning, Text(message)); }

        public static void LogError(object message) { sLogger.Write(LogType.Error, Text(message)); }

        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception) { sLogger.LogException(exception, null); }

        public static void LogException(Exception exception, Object context) { sLogger.LogException(exception, context); }

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
    }
}
