// Stand-in of the Prime31 Flurry Analytics plugin for running the game without the phone: logs and records every event.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        /// <summary>One recorded call: kind is "session", "event", "timedEvent" or "endTimedEvent".</summary>
        public class LoggedEvent
        {
            public string kind;
            public string name;
            public Dictionary<string, string> parameters;
            public override string ToString() { return kind + " " + name + " " + Format(parameters); }
        }

        /// <summary>Every call so far, oldest first (tests read and clear it).</summary>
        public static readonly List<LoggedEvent> loggedEvents = new List<LoggedEvent>();

        /// <summary>
        /// enableCrashReporting is ignored and nothing reaches Flurry: the plugin hands the session
        /// and events to the Flurry SDK, but here every call only goes to Debug.Log and to
        /// loggedEvents.
        /// </summary>
        public static void startSession(string apiKey, bool enableCrashReporting)
        {
            Record("session", apiKey, null, "Flurry: session started (" + apiKey + ")");
        }

        public static void logEvent(string eventName, bool isTimed = false)
        {
            Record(isTimed ? "timedEvent" : "event", eventName, null, null);
        }

        public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
        {
            Record(isTimed ? "timedEvent" : "event", eventName, parameters, null);
        }

        public static void endTimedEvent(string eventName)
        {
            Record("endTimedEvent", eventName, null, null);
        }

        public static void endTimedEvent(string eventName, Dictionary<string, string> parameters)
        {
            Record("endTimedEvent", eventName, parameters, null);
        }

        /// <summary>Logs "Flurry: [timed |end ]&lt;event&gt; {k=v, ...}" and records the call.</summary>
        static void Record(string kind, string name, Dictionary<string, string> parameters, string line)
        {
            LoggedEvent e = new LoggedEvent { kind = kind, name = name,
                parameters = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters) };
            loggedEvents.Add(e);
            string prefix = kind == "timedEvent" ? "timed " : kind == "endTimedEvent" ? "end " : "";
            Debug.Log(line ?? "Flurry: " + prefix + name + " " + Format(e.parameters));
        }

        static string Format(Dictionary<string, string> parameters)
        {
            StringBuilder sb = new StringBuilder("{");
            if (parameters != null)
            {
                bool first = true;
                foreach (KeyValuePair<string, string> kv in parameters)
                {
                    if (!first) sb.Append(", ");
                    sb.Append(kv.Key).Append('=').Append(kv.Value);
                    first = false;
                }
            }
            return sb.Append('}').ToString();
        }
    }
}
