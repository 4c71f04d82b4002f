/*
 * Collects log messages from anywhere in a static queue and shows them as rows in an in-game panel
 * that a key toggles. The static Log, LogWarning, LogError and LogException methods build a
 * LogStruct, append it to the queue and can echo it to the Unity console with the first bracketed
 * tag in bold. While the panel is open, Update creates at most 25 rows per frame from the template
 * Text. A repeat of an identical entry raises a counter on the existing row instead of adding a
 * new one.
 */
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Solvira.Utility
{
    public class GameConsole : Singleton<GameConsole>
    {
        public GameObject mainPanel;
        [Space(10)]
        public Text template;
        public Transform container;
        private int displayedItems;

        /// <summary>
        /// The default color for Log, LogWarning and LogError. A static Color starts as (0,0,0,0)
        /// until Start sets white, and those methods replace a zero alpha with white, so early logs
        /// do not come out invisible.
        /// </summary>
        public static Color color;

        [System.Serializable]
        public class LogStruct
        {
            public string title;
            public string message;
            public LogType logType;
            public bool displayInUnityConsole;
            public Color color;

            public string validationKey;

            public LogStruct(string title, string message, LogType logType, bool displayInUnityConsole, Color logColor, string validationKey)
            {
                this.title = title;
                this.message = message;
                this.logType = logType;
                this.displayInUnityConsole = displayInUnityConsole;
                this.color = logColor;
                // The key joins the type, title, message and the caller's stack trace, so the same
                // text logged from two different call sites gets two rows.
                this.validationKey = logType.ToString() + "\n" + title + "\n" + message + "\n" + validationKey;
            }
        }

        /// <summary>
        /// Static and never cleared, so it outlives the component. displayedItems counts how many
        /// queue entries have already become rows.
        /// </summary>
        private static List<LogStruct> logsToAdd = new List<LogStruct>();
        public enum LogType { LOG, WARNING, ERROR };
        public KeyCode shortcut = KeyCode.Quote;

        OptimizedVerticalLayoutGroup optimizedVerticalLayoutGroup;

        void Start()
        {
            color = Color.white;
            // Clears any children already in the container and restarts the display index at zero,
            // so the whole queue is shown again from its start.
            for (int i = container.childCount - 1; i >= 0; i--) { DestroyImmediate(container.GetChild(i).gameObject); }

            displayedItems = 0;
            optimizedVerticalLayoutGroup = GetComponentInChildren<OptimizedVerticalLayoutGroup>();
        }

        void Update()
        {
            //Toggle panel
            if (Input.GetKeyDown(shortcut)) mainPanel.SetActive(!mainPanel.activeSelf);

            if (mainPanel.activeSelf && displayedItems < logsToAdd.Count)
            {
                // Batches of 25 spread a large backlog over several frames. Example: 60 queued
                // entries take three frames (25, 25, 10).
                for (int i = 0; i < 25; i++)
                {
                    if (displayedItems < logsToAdd.Count)
                    {
                        NewLog(logsToAdd[displayedItems]);
                        displayedItems++;
                    }
                    else
                    { break; }
                }
                if (optimizedVerticalLayoutGroup) { optimizedVerticalLayoutGroup.Refresh(); }
            }
        }

        //---------------

        private static Dictionary<string, Text> duplicationCount = new Dictionary<string, Text>();

        private void NewLog(LogStruct log)
        {
            if (log == null)
            {
                return;
            }
            //Count duplication
            if (duplicationCount.TryGetValue(log.validationKey, out Text t) && t != null)
            {
                if (t.text == "999+") { return; }
                else
                {
                    int v;
                    // The counter starts empty, which fails to parse and counts as 1, so the first
                    // repeat shows 2. A value of 999 plus one becomes 999+, and after that further
                    // repeats are dropped.
                    if (!int.TryParse(t.text, out v)) { v = 1; }
                    v++;
                    t.text = (v > 999) ? "999+" : v.ToString();
                }
                return;
            }

            //If this is a new message, add it to the log object by setting its child properties
            Text newLog = Instantiate(template, container);
            newLog.name = log.title;
            newLog.text = GetTextFromLog(log);
            // Caps the list at 10000 rows by removing the oldest. The dictionary still holds that
            // row's counter Text, which is then destroyed, so a later repeat starts a new row.
            if (container.childCount > 10000)
            {
                DestroyImmediate(container.GetChild(0).gameObject);
            }

            //Count duplication
            Text countUI = newLog.transform.Find("Count")?.GetComponent<Text>();
            // Without a Count child the entry is never registered, so each repeat of it adds a new
            // row.
            if (countUI != null)
            {
                countUI.text = "";
                duplicationCount[log.validationKey] = countUI;
            }
        }

        private static string GetTextFromLog(LogStruct log)
        {
            //Actual text to display
            string str = "<b>" + log.title + "</b>";
            if (!string.IsNullOrEmpty(log.message))
            {
                str += "\n<i>" + log.message + "</i>";
            }

            //color
            if (log.color != (Instance?.template?.color ?? Color.white))
                str = "<color=#" + ColorUtility.ToHtmlStringRGB(log.color) + ">" + str + "</color>";
            //type color
            switch (log.logType)
            {
                // A custom color wraps the text only when it differs from the template's color, or
                // from white when there is no instance. The warning or error color is then wrapped
                // around it as the outer tag, and LOG adds none.
                case LogType.LOG:
                    break;
                case LogType.WARNING:
                    str = "<color=#FFB440>" + str + "</color>";
                    break;
                case LogType.ERROR:
                    str = "<color=#FF4040>" + str + "</color>";
                    break;
            }
            return str;
        }

        private static string AutoFormatedUnityLog(LogStruct log)
        {
            //Actual text to display
            string str = log.title;
            if (!string.IsNullOrEmpty(log.message))
            {
                str += "\n" + log.message;
            }
            // Example: "[ScreenMode] Screen mode activation" becomes "<b>[ScreenMode]</b> Screen
            // mode activation" in the Unity console.
            str = ReplaceFirst(str, "[", "<b>[");
            str = ReplaceFirst(str, "]", "]</b>");
            return str;
        }
        private static string ReplaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }


        public static void Log(string title, string message = "", bool displayInUnityConsole = true)
        {
            if (color.a == 0) { color = Color.white; }
            LogStruct newLog = new LogStruct(title, message, LogType.LOG, displayInUnityConsole, color, new StackTrace(true).ToString());
            logsToAdd.Add(newLog);

            //Log to unity console if needed
            if (displayInUnityConsole) UnityEngine.Debug.Log(AutoFormatedUnityLog(newLog));
        }
        /// <summary>
        /// The color parameter hides the static field, so this color applies to this entry only and
        /// is used even when its alpha is zero.
        /// </summary>
        public static void Log(string title, string message, bool displayInUnityConsole, Color color)
        {
            LogStruct newLog = new LogStruct(title, message, LogType.LOG, displayInUnityConsole, color, new StackTrace(true).ToString());
            logsToAdd.Add(newLog);

            //Log to unity console if needed
            if (displayInUnityConsole) UnityEngine.Debug.Log(AutoFormatedUnityLog(newLog));
        }
        public static void LogError(string title, string message = "", bool displayInUnityConsole = true)
        {
            if (color.a == 0) { color = Color.white; }
            LogStruct newLog = new LogStruct(title, message, LogType.ERROR, displayInUnityConsole, color, new StackTrace(true).ToString());
            logsToAdd.Add(newLog);

            //Log to unity console if needed
            if (displayInUnityConsole) UnityEngine.Debug.LogError(AutoFormatedUnityLog(newLog));
        }
        public static void LogWarning(string title, string message = "", bool displayInUnityConsole = true)
        {
            if (color.a == 0) { color = Color.white; }
            LogStruct newLog = new LogStruct(title, message, LogType.WARNING, displayInUnityConsole, color, new StackTrace(true).ToString());
            logsToAdd.Add(newLog);

            //Log to unity console if needed
            if (displayInUnityConsole) UnityEngine.Debug.LogWarning(AutoFormatedUnityLog(newLog));
        }
        public static void LogException(string title, System.Exception e, bool displayInUnityConsole = true)
        {
            // Only the exception's Message is kept, and the stack trace in the key is taken at
            // this call.
            LogError(title, e.Message, displayInUnityConsole);
        }
    }
}
