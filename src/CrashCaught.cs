/*
 * Collects errors and exceptions, formats each into a text report with device details, logs it,
 * and on Android or iOS passes it to the registered GameManager. Register stores the manager and
 * hooks both Unity's log callback and the AppDomain unhandled-exception event. Those routes and
 * the public ReportException overloads all end in _reportException. Exceptions are first turned
 * into a readable stack trace by _HandleException, while log messages arrive with Unity's own
 * trace. The manager is held in a static field, so Register must run before any report is made on
 * a mobile platform.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Diagnostics = System.Diagnostics;
using Reflection = System.Reflection;

public sealed class CrashCaught
{
    static GameManager m_manager = null;

    public static void Register(GameManager gm)
    {
        m_manager = gm;
        // Any failure while subscribing is swallowed, so one or both hooks may end up unwired
        // without an error.
        try
        {
            Application.logMessageReceived += _OnLogCallbackHandler;
            AppDomain.CurrentDomain.UnhandledException += _OnUncaughtExceptionHandler;
        }
        catch (Exception) { }
    }

    static void Unregister()
    {
        try
        {
            Application.logMessageReceived -= _OnLogCallbackHandler;
            AppDomain.CurrentDomain.UnhandledException -= _OnUncaughtExceptionHandler;
        }
        catch (Exception) { }
    }

    /// <summary>
    /// 上报异常
    /// </summary>
    public static void ReportException(Exception e, string message)
    {
        _HandleException(e, message, false);
    }

    public static void ReportException(string name, string message, string stackTrace)
    {
        _reportException(false, name, message, stackTrace);
    }

    static void _OnLogCallbackHandler(string condition, string stackTrace, LogType type)
    {
        // Only Error and Exception log types are reported; warnings and plain logs are ignored.
        // The name is null, so the report has no exception-name line.
        if (type == LogType.Error || type == LogType.Exception)
        {
            _reportException(false, null, condition, stackTrace);
        }
    }

    static void _OnUncaughtExceptionHandler(object sender, UnhandledExceptionEventArgs args)
    {
        if (args != null)
        {
            // The exception object is cast with as; an object that is not an Exception becomes
            // null, and _HandleException then drops it. Reports from this route are flagged
            // uncaught.
            _HandleException(args.ExceptionObject as Exception, null, true);
        }
    }

    /// <summary>
    /// Builds a Unity-style trace from the exception, one line per frame, with the type, method,
    /// parameter types and names, and the file and line when they are known.
    /// </summary>
    static void _HandleException(Exception e, string message, bool uncaught)
    {
        if (e == null)
            return;
        string name = e.GetType().Name;
        string reason = e.Message;
        if (!string.IsNullOrEmpty(message))
        {
            // Example: exception message "Fail" with message "Bad id" gives "Fail", a newline,
            // then "***Bad id".
            reason = string.Format("{0}{1}***{2}", reason, Environment.NewLine, message);
        }
        StringBuilder stackBuilder = new StringBuilder("");
        // Passing true requests file and line information, which is only present when debug
        // symbols are available.
        Diagnostics.StackTrace stackTrace = new Diagnostics.StackTrace(e, true);
        int frameCount = stackTrace.FrameCount;
        for (int i = 0; i < frameCount; i++)
        {
            Diagnostics.StackFrame frame = stackTrace.GetFrame(i);
            stackBuilder.AppendFormat("{0}.{1}", frame.GetMethod().DeclaringType.Name, frame.GetMethod().Name);
            Reflection.ParameterInfo[] paraminfos = frame.GetMethod().GetParameters();
            if (paraminfos == null || paraminfos.Length == 0)
            {
                stackBuilder.Append(" () ");
            }
            else
            {
                stackBuilder.Append(" (");
                int count = paraminfos.Length;
                Reflection.ParameterInfo paraminfo = null;
                for (int j = 0; j < count; j++)
                {
                    paraminfo = paraminfos[j];
                    stackBuilder.AppendFormat("{0} {1}", paraminfo.ParameterType.Name, paraminfo.Name);
                    if (j != count - 1)
                    {
                        stackBuilder.Append(", ");
                    }
                }
                paraminfo = null;
                stackBuilder.Append(") ");
            }

            string filename = frame.GetFileName();
            // Frames with no file name, or with the name "unknown", get no location suffix.
            if (!string.IsNullOrEmpty(filename) && !filename.ToLower().Equals("unknown"))
            {
                filename = filename.Replace("\\", "/");

                // Paths are cut to start at the assets folder; for example,
                // "C:/proj/Assets/Scripts/A.cs" becomes "/Assets/Scripts/A.cs". A match at index 0
                // leaves the path unchanged.
                int findex = filename.ToLower().IndexOf("/assets/");
                if (findex < 0)
                {
                    findex = filename.ToLower().IndexOf("assets/");
                }
                if (findex > 0)
                {
                    filename = filename.Substring(findex);
                }
                stackBuilder.AppendFormat("(at {0}:{1})", filename, frame.GetFileLineNumber());
            }
            stackBuilder.AppendLine();
        }
        _reportException(uncaught, name, reason, stackBuilder.ToString());
    }

    /// <summary>
    /// Writes the device fields, then the exception-name line if a name was given, then the reason
    /// and the trace. It sends the text to the logger and forwards it to the manager on Android and
    /// iPhone builds.
    /// </summary>
    static void _reportException(bool uncaught, string name, string reason, string stackTrace)
    {
        if (string.IsNullOrEmpty(stackTrace))
        {
            // Reports from the log callback or the string overload may arrive without a trace, so
            // the current call stack is captured instead.
            stackTrace = StackTraceUtility.ExtractStackTrace();
        }
        StringWriter writer = new StringWriter();
        writer.Write(string.Format("deviceName :{0} \r\n", DeviceInfo.info.deviceName));
        writer.Write(string.Format("operatingSystem :{0} \r\n", DeviceInfo.info.operatingSystem));
        writer.Write(string.Format("processorType :{0} \r\n", DeviceInfo.info.processorType));
        writer.Write(string.Format("processorFrequency :{0} \r\n", DeviceInfo.info.processorFrequency));
        writer.Write(string.Format("processorCount :{0} \r\n", DeviceInfo.info.processorCount));
        writer.Write(string.Format("systemMemorySize :{0} \r\n", DeviceInfo.info.systemMemorySize));
        writer.Write(string.Format("batteryLevel :{0} \r\n", DeviceInfo.info.battery.level));
        writer.Write(string.Format("batteryStatus :{0} \r\n", DeviceInfo.info.battery.status));

        if (!string.IsNullOrEmpty(name))
        {
            writer.Write(string.Format("uncaught [{0}] exception : {1}\r\n", uncaught.ToString(), name));
        }
        writer.Write(string.Format("--exception reason: {0}\r\n", reason));
        writer.Write(stackTrace);

        string stackTraceText = writer.ToString();

        Util.Logger.Instance.Error(stackTraceText);

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_manager.Report(stackTraceText);
        }
    }
}
