/*
 * Collects every message Unity reports through Application.logMessageReceived while a Logger
 * component is alive and stores it in one static list. Awake subscribes AddLog and OnDestroy
 * unsubscribes it. Each entry gets a rich-text colour tag chosen by its log type, and the entries
 * are joined into one string for reading or for copying to the system clipboard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Logger : MonoBehaviour
{
    [Serializable]
    public class LogItem
    {
        public string logString = string.Empty;
        public string stackTrace = string.Empty;
        public LogType logType = LogType.Log;

        public LogItem(string _logString, string _stackTrace, LogType _logType)
        {
            logString = _logString;
            stackTrace = _stackTrace;
            logType = _logType;
        }
        /// <summary>
        /// Error, Exception and Assert are tagged red and Warning orange, while Log and any other
        /// type get no tag; for example, a Log entry "Ready" with an empty stack trace becomes
        /// "Ready\n", and the trim leaves "Ready".
        /// </summary>
        public override string ToString()
        {
            string color = string.Empty;
            switch (logType)
            {
                case LogType.Error:
                case LogType.Exception:
                case LogType.Assert:
                    color = "red";
                    break;
                case LogType.Warning:
                    color = "orange";
                    break;
                case LogType.Log:
                default:
                    color = string.Empty;
                    break;
            }

            // Trim applies to the whole entry, so an empty stack trace leaves no trailing newline.
            return
                ((color != string.Empty ? "<color=" + color + ">" : string.Empty) +
                logString + "\n" +
                stackTrace +
                (color != string.Empty ? "</color>" : string.Empty))
                .Trim(new char[] { '\n' });
        }

        /// <summary>
        /// Entries are separated by single newlines, and the outer Trim removes newlines only at
        /// the two ends of the joined text; an empty list gives an empty string.
        /// </summary>
        public static string ListToString(List<LogItem> input)
        {
            List<string> output = new List<string>();
            foreach (LogItem item in input)
            {
                output.Add(item.ToString());
            }
            return string.Join("\n", output.ToArray()).Trim(new char[] { '\n' });
        }
    }

    /// <summary>
    /// Because the list is static, every Logger instance shares it, and it keeps its entries after
    /// a component is destroyed until ClearLog empties it.
    /// </summary>
    public static List<LogItem> logHistory = new List<LogItem>();

    void Awake()
    {
        Application.logMessageReceived += AddLog;
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= AddLog;
    }

    /// <summary>
    /// The signature matches Application.logMessageReceived; any message ending in that stencil
    /// text is dropped before it is stored.
    /// </summary>
    public void AddLog(string logString, string stackTrace, LogType logType)
    {
        if (logString.EndsWith("doesn't have _Stencil property"))
        {
            return; //Just clears all that spam
        }
        logHistory.Add(new LogItem(logString, stackTrace, logType));
    }

    public static void CopyLog()
    {
        GUIUtility.systemCopyBuffer = GetCurrentLog();
    }

    public static void ClearLog()
    {
        logHistory.Clear();
    }

    public static string GetCurrentLog()
    {
        return LogItem.ListToString(logHistory);
    }
}
