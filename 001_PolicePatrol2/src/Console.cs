/*
 * In-game log viewer drawn with IMGUI. While the static show flag is true, it takes messages from
 * Unity's log callback and from the static Log helper, filters them by type and stores them in a
 * list. OnGUI draws that list in a draggable window with Clear and Collapse controls. Awake
 * deactivates the object unless TestMode is set, which unsubscribes HandleLog through OnDisable;
 * ChangeState is what later reactivates it and turns display on.
 */
using UnityEngine;
using System.Collections.Generic;
using PolicePatrol2;
using PolicePatrol2.Core.Managers;

public class Console : MonoBehaviour
{
    private static Console _instance;
    /// <summary>
    /// Falls back to a scene search when Awake has not yet registered an instance; the result can
    /// still be null.
    /// </summary>
    public static Console Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Console>();
            }
            return _instance;
        }
    }

    [SerializeField]
    bool TestMode = false;

    [SerializeField]
    List<LogStruct> logs = new List<LogStruct>();
    public int fontSize = 14;
    Vector2 scrollPosition;

    /// <summary>
    /// Covers all five LogType values, so the lookup when drawing a stored entry finds every type
    /// HandleLog can store.
    /// </summary>
    static readonly Dictionary<LogType, Color> logTypeColors = new Dictionary<LogType, Color>() {
        { LogType.Assert, Color.white },
        { LogType.Error, Color.red },
        { LogType.Exception, Color.red },
        { LogType.Log, Color.white },
        { LogType.Warning, Color.yellow },
    };

    /// <summary>
    /// Static, so the flag is shared through the class and checked both by the instance methods and
    /// by the static Log.
    /// </summary>
    public static bool show = false;
    public bool collapse;

    public bool allowShowWarnings = false;
    public bool onlyErrors = false;

    // Visual elements:

    const int margin = 20;


    /// <summary>
    /// Sized from the screen once, when the component is created; it is not updated if the
    /// resolution changes later.
    /// </summary>
    Rect windowRect = new Rect(margin, margin, Screen.width - (margin * 2), Screen.height - (margin * 2));
    /// <summary>
    /// The very wide rectangle makes the whole 20-pixel top strip of the window a drag handle.
    /// </summary>
    Rect titleBarRect = new Rect(0, 0, 10000, 20);
    GUIContent clearLabel = new GUIContent("Clear", "Clear the contents of the console.");
    GUIContent collapseLabel = new GUIContent("Collapse", "Hide repeated messages.");
    GUIStyle style = new GUIStyle();

    void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    public void ChangeState()
    {
        // The object must be active before show turns on, or OnGUI and the log subscription would
        // not run.
        if (show == false)
        {
            gameObject.SetActive(true);
        }
        show = !show;

        if (show == true && gameObject.activeSelf == true)
        {
            gameObject.SetActive(show);
        }

        // These diagnostics go through Log, which drops them when show has just been switched off;
        // IAPManager.LogTokens is still called either way.
        Log("Operation System: " + SystemInfo.operatingSystem);
        Log("Ram: " + SystemInfo.systemMemorySize);
        Log("Day: " + DatabaseManager.Instance.ProfileData.GetInstalledDayTime);
        Log("No Force Ads: " + DatabaseManager.Instance.ProfileData.noForceAds);
        Log("Tokens: ");
        IAPManager.Instance.LogTokens();
    }


    void Awake()
    {
        _instance = this;

        style.fontSize = fontSize;
        style.normal.textColor = Color.white;

        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.Full);
        Application.SetStackTraceLogType(LogType.Error, StackTraceLogType.Full);
        Application.SetStackTraceLogType(LogType.Exception, StackTraceLogType.Full);

        if (TestMode == false)
        {
            gameObject.SetActive(false);
        }
    }

    void OnGUI()
    {
        if (show == true)
        {
            windowRect = GUILayout.Window(123456, windowRect, ConsoleWindow, "Console");
        }
    }

    // Display the log within a window.
    void ConsoleWindow(int windowID)
    {
        // Repeats the show check for a window call that was already queued when show was turned
        // off.
        if (show == false)
        {
            return;
        }
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);

        for (int i = 0; i < logs.Count; i++)
        {
            var log = logs[i];

            // Combine identical messages if collapse option is chosen.
            if (collapse)
            {
                // Compares only with the entry just before, so A, A, B, A is drawn as A, B, A.
                if (i > 0 && log.message == logs[i - 1].message)
                {
                    continue;
                }
            }
            GUI.contentColor = logTypeColors[log.type];
            GUILayout.Label(log.message, style);
        }

        GUILayout.EndScrollView();

        GUI.contentColor = Color.white;

        GUILayout.BeginHorizontal();

        if (GUILayout.Button(clearLabel))
        {
            logs.Clear();
        }

        collapse = GUILayout.Toggle(collapse, collapseLabel, GUILayout.ExpandWidth(false));

        GUILayout.EndHorizontal();

        GUI.DragWindow(titleBarRect);
    }

    /// <summary>
    /// Filters run in order: hidden console, then warnings unless allowShowWarnings is set, then
    /// anything but Error and Exception when onlyErrors is set. With both flags false, Log and
    /// Assert entries are kept.
    /// </summary>
    public void HandleLog(string message, string stackTrace, LogType type)
    {
        if (show == false)
        {
            return;
        }

        if (allowShowWarnings == false && type == LogType.Warning)
        {
            return;
        }

        if (onlyErrors == true)
        {
            if (type != LogType.Error && type != LogType.Exception)
            {
                return;
            }
        }

        logs.Add(new LogStruct
        {
            message = message,
            stackTrace = stackTrace,
            type = type,
        });
    }

    #region Static
    /// <summary>
    /// Forwards a manual message with an empty stack trace, so the same show and type filters apply
    /// to it.
    /// </summary>
    public static void Log(string msg, LogType type = LogType.Log)
    {
        if (!Instance)
        {
            return;
        }
        if (show == false)
        {
            return;
        }

        Instance.HandleLog(msg, "", type);
    }
    #endregion


    #region Serialized
    [System.Serializable]
    public struct LogStruct
    {
        public string message;
        public string stackTrace;
        public LogType type;
    }
    #endregion
}
