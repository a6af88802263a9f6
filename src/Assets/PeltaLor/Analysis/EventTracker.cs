using System.Collections.Generic;
using System.Text;
using Firebase.Analytics;
using UnityEngine;

namespace Assets.PeltaLor.Analysis
{
    /// <summary>
    /// Analytics events. Add collects the parameters of the next event; LogEvent sends them under
    /// the event name to Firebase Analytics and starts a new list.
    /// </summary>
    public class EventTracker
    {
        private static EventTracker instance;

        /// <summary>
        /// Names of the events logged before the first planet was opened, in order, for the
        /// FopEnvQueque event of LogUtils.ExiteGame.
        /// </summary>
        public static StringBuilder FopEnvQuequeStr = new StringBuilder();

        private readonly List<Parameter> parameters = new List<Parameter>();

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
            parameters.Add(new Parameter(key, value));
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
            FirebaseAnalytics.LogEvent(eventName, parameters.ToArray());
            parameters.Clear();
        }
    }
}
