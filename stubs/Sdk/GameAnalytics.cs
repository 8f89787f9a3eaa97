// Stand-in for the GameAnalytics SDK: design events are kept and printed one a line.
using System;
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<string> LoggedEvents = new List<string>();

        public static void Initialize()
        {
            Console.WriteLine("gameanalytics: initialized");
        }

        public static void NewDesignEvent(string eventName)
        {
            Console.WriteLine($"gameanalytics: {eventName}");
            LoggedEvents.Add(eventName);
        }

        internal static void Reset()
        {
            LoggedEvents.Clear();
        }
    }
}
