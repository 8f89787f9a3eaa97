/*
 * Reports four ad events by name: LogEvent writes each to the Unity log, then to Firebase
 * Analytics and to GameAnalytics as a design event.
 */
using Firebase.Analytics;
using GameAnalyticsSDK;
using UnityEngine;

public static class Tracker
{
    public static void TrackInterstitialsShown()
    {
        LogEvent("InterstitialsShown");
    }

    public static void TrackInterstitialsClicked()
    {
        LogEvent("InterstitialsClicked");
    }

    public static void TrackRewardedVideoShown()
    {
        LogEvent("RewardedVideoShown");
    }

    public static void TrackRewardedVideoClicked()
    {
        LogEvent("RewardedVideoClicked");
    }

    /// <summary>
    /// The same event name goes unchanged to both services.
    /// </summary>
    private static void LogEvent(string eventName)
    {
        Debug.Log("Analytic " + eventName);
        FirebaseAnalytics.LogEvent(eventName);
        GameAnalytics.NewDesignEvent(eventName);
    }
}
