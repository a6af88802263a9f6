using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Assets.PeltaLor.Analysis
{
    /// <summary>
    /// Analytics events. Add collects the parameters of the next event; LogEvent sends them under
    /// the event name and starts a new list. There is no analytics service here, so an event goes
    /// to the log.
    /// </summary>
    public class EventTracker
    {
        private static EventTracker instance;

        /// <summary>
        /// Names of the events logged before the first planet was opened, in order, for the
        /// FopEnvQueque event of LogUtils.ExiteGame.
        /// </summary>
        public static StringBuilder FopEnvQuequeStr = new StringBuilder();

        private readonly List<string> parameters = new List<string>();

        public static EventTracker Instance()
        {
            if (instance == null)
            {
                instance = new EventTracker();
            }
            return instance;
        }

        public EventTracker Add(string key, string value)
        {
            parameters.Add(key + "=" + value);
            return this;
        }

        public EventTracker Add(string key, int value)
        {
            return Add(key, value.ToString());
        }

        public EventTracker Add(string key, string[] value)
        {
            return Add(key, string.Join("|", value));
        }

        public void LogEvent(string eventName)
        {
            if (PlayerPrefs.GetInt("FirstOpenPlanet", 0) == 0)
            {
                FopEnvQuequeStr.Append(eventName).Append(',');
            }
            Debug.Log("LogEvent " + eventName + " {" + string.Join(", ", parameters) + "}");
            parameters.Clear();
        }
    }
}
