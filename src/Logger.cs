/*
 * Formats titled messages for the Unity console and keeps separate bounded histories of info,
 * warning, error and exception text in static lists shared by every instance. The public Log
 * methods only write to the console. AddLogToInnerList is a separate entry point that files a
 * message into the history matching its LogType.
 */
using System.Collections.Generic;
using UnityEngine;

public class Logger : CustomMonoBehaviour
{
	#region Private Variables

    /// <summary>
    /// The cap for each history list, also used as the initial capacity of each list.
    /// </summary>
    const int MAX_NUMBER_OF_LOGS_FOR_EACH_TYPE = 25;
    static List<string> logInfoList = new List<string>(MAX_NUMBER_OF_LOGS_FOR_EACH_TYPE);
    static List<string> logWarningList = new List<string>(MAX_NUMBER_OF_LOGS_FOR_EACH_TYPE);
    static List<string> logErrorList = new List<string>(MAX_NUMBER_OF_LOGS_FOR_EACH_TYPE);
    static List<string> logExceptionList = new List<string>(MAX_NUMBER_OF_LOGS_FOR_EACH_TYPE);

	Vector2 scrollPosition;

	bool isConsoleVisible;
    bool isLogInfoVisible = true;
    bool isLogWarningVisible = true;
    bool isLogErrorVisible = true;
    bool isLogExceptionVisible = true;

    #endregion

    #region Public Properties

    /// <summary>
    /// These return the live lists, so callers can change the stored history.
    /// </summary>
    public static List<string> LogInfoList
    {
        get
        {
            return logInfoList;
        }
    }

    public static List<string> LogWarningList
    {
        get
        {
            return logWarningList;
        }
    }

    public static List<string> LogErrorList
    {
        get
        {
            return logErrorList;
        }
    }

    public static List<string> LogExceptionList
    {
        get
        {
            return logExceptionList;
        }
    }

    bool IsConsoleVisible
    {
        get
        {
            return isConsoleVisible;
        }

        set
        {
            isConsoleVisible = value;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// LogType values without a case here, such as Assert, are dropped.
    /// </summary>
    public static void AddLogToInnerList(LogType logType, string message)
    {
        switch (logType)
        {
            case LogType.Error:
                AddLogToList(logErrorList, message);
                break;
            case LogType.Warning:
                AddLogToList(logWarningList, message);
                break;
            case LogType.Log:
                AddLogToList(logInfoList, message);
                break;
            case LogType.Exception:
                AddLogToList(logExceptionList, message);
                break;
        }
    }

    public static void Log(object title, object message, Object context = null)
	{
		Log(title, message, LogType.Log, context);
	}

	public static void LogWarning(object title, object message, Object context = null)
	{
		Log(title, message, LogType.Warning, context);
	}

	public static void LogError(object title, object message, Object context = null)
	{
		Log(title, message, LogType.Error, context);
	}

    #endregion

    #region Private Methods

    static void AddLogToList(List<string> logList, string message)
    {
        // Drops the oldest entry once the list holds 25, so with 25 entries it removes index 0 and
        // then adds, staying at 25.
        if(logList.Count > (MAX_NUMBER_OF_LOGS_FOR_EACH_TYPE - 1))
        {
            logList.RemoveAt(0);
        }
        logList.Add(message);
    }

    static void Log(object title, object message, LogType logType, Object context)
    {
        // Title and message are joined with a colon and a space; string concatenation turns a null
        // part into empty text.
        var text = title + ": " + message;
        switch (logType)
        {
            case LogType.Warning: Debug.LogWarning(text, context); break;
            case LogType.Error: Debug.LogError(text, context); break;
            // This case wraps the text in a new exception; the public methods never pass this
            // type.
            case LogType.Exception: Debug.LogException(new System.Exception(text), context); break;
            default: Debug.Log(text, context); break;
        }
    }

    #endregion
}
