/*
 * Loads game tuning from Firebase Remote Config into public static fields that other classes read.
 * Start clears ValueTaken and runs InitializeFirebase, which registers in-app defaults, copies
 * them into the statics through SetValues, and then starts a fetch. When the fetch finishes,
 * FetchComplete runs on the main thread. Only a fetch whose status reads Success activates the new
 * values, copies them again through SetValues and sets ValueTaken to true. Readers check
 * ValueTaken to tell fetched values from defaults.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.UI;

public class FirebaseController : MonoBehaviour
{
    /// <summary>
    /// These initializers hold only until Start runs SetValues, which overwrites every config field
    /// declared here with the Remote Config default or fetched value. LevelFailedPoint is read from
    /// the AiDecreaseValue key, and LevelSucceededPoint from AiIncreaseValue.
    /// </summary>
    public static int LevelFailedPoint = 3;
    public static int LevelSucceededPoint = 3;
    /// <summary>
    /// Each bool here is stored in Remote Config as a number and becomes true only when that number
    /// is exactly 1, so 2 or -1 read as false.
    /// </summary>
    public static bool FinishLevelWhenLast = true;
    public static bool DynamicThemeOn = false;
    public static int BonusModeFrequency = 2;
    public static int BonusLevelGoldPerActor = 10;
    public static bool BonusLevelOn = true;
    /// <summary>
    /// Read from the AiStartValue key; GameManager applies it only after ValueTaken is true.
    /// </summary>
    public static int AIStartValue = 10;
    public static int StageCountInLevel = 2;
    public static int FunStageFrequency = 30;
    public static float GlobalSpeedMultiplier = 1;
    public static bool SeasonRewardedStatus = false;
    public static float AiPowerCoefficient = 0f;
    public static float DefaultAiMistakeRate = 0.1f;
    public static float MinAiMistakeRate = 0.2f;
    public static int MaxAiPower = 90;
    public static float MathpowerOfAiPower = 2;
    public static bool UseFormerAiSystem = false;
    public static string LevelWinPoints = "3,10000";
    protected bool isFirebaseInitialized = false;
    /// <summary>
    /// LevelInfo, ExcludedLevelIds and LevelList have no initializer, so they stay null until
    /// SetValues runs; GameManager.InitGame treats null or empty as unset.
    /// </summary>
    public static string LevelInfo;
    public static bool StartFromRandomLevels;
    public static string ExcludedLevelIds;
    public static string LevelList;
    public static int InterstitialCooldown;

    /// <summary>
    /// Re-reads all config values into the statics; FetchComplete calls it after activating fetched
    /// data.
    /// </summary>
    public void DisplayData()
    {
        SetValues();
    }

    private Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;

    /// <summary>
    /// False from Start until a fetch reports Success, and left unchanged by any other outcome.
    /// </summary>
    public static bool ValueTaken = false;

    // Start is called before the first frame update
    void Start()
    {
        // Reset here because the field is static and keeps its value across scene loads and across
        // instances.
        ValueTaken = false;
        InitializeFirebase();
    }

    private void InitializeFirebase()
    {
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        // Keys and value types must match the reads in SetValues: flags and counts are read with
        // LongValue, the rates and multiplier with DoubleValue, and the lists with StringValue.
        System.Collections.Generic.Dictionary<string, object> defaults =
            new System.Collections.Generic.Dictionary<string, object>();

        // These are the values that are used if we haven't fetched data from the
        // server
        // yet, or if we ask for values that the server doesn't have:

        defaults.Add("FinishLevelWhenLast", 1);
        defaults.Add("AiIncreaseValue", 3);
        defaults.Add("AiDecreaseValue", 3);
        defaults.Add("LevelInfoNew", "");
        defaults.Add("StartFromRandomLevels", 0);
        defaults.Add("ExcludedLevelIds", "");
        defaults.Add("LevelList", "");
        // The space after the comma still parses, because int.TryParse in GameManager accepts
        // surrounding whitespace, giving thresholds 3 and 10000.
        defaults.Add("LevelWinPoints", "3, 10000");
        defaults.Add("DynamicThemeOn", 0);
        defaults.Add("BonusModeFrequency", 2);
        defaults.Add("BonusLevelGoldPerActor", 10);
        defaults.Add("BonusLevelOn", 1);
        defaults.Add("AiStartValue", 10);
        defaults.Add("StageCountInLevel", 2);
        defaults.Add("FunStageFrequency", 30);
        defaults.Add("GlobalSpeedMultiplier", 1);
        defaults.Add("SeasonRewardedStatus", 0);
        defaults.Add("InterstitialCooldown", 30);
        defaults.Add("DefaultAiMistakeRate", 0.1);
        defaults.Add("MinAiMistakeRate", 0.2);
        defaults.Add("AiPowerCoefficient", 0);
        defaults.Add("UseFormerAiSystem", 0);
        defaults.Add("MaxAiPower", 90);
        defaults.Add("MathpowerOfAiPower", 2);

        // Defaults must be registered before SetValues, so its GetValue calls return these values
        // while no fetched data is active.
        Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(defaults);
        Debug.Log("RemoteConfig configured and ready!");
        isFirebaseInitialized = true;

        // Fills the statics with the defaults right away, so readers get usable values even if the
        // fetch never succeeds.
        SetValues();
        FetchDataAsync();
    }

    /// <summary>
    /// Copies each Remote Config value into its static field. Integer keys go through LongValue and
    /// Convert.ToInt32, which throws OverflowException for a value outside the int range, and
    /// floats are narrowed from DoubleValue. For example, a stored DynamicThemeOn of 1 gives true,
    /// while 0 or 2 gives false.
    /// </summary>
    private void SetValues()
    {
        Debug.Log("Set values triggered");
        FinishLevelWhenLast = Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig
            .GetValue("FinishLevelWhenLast").LongValue) == 1;
        LevelSucceededPoint =
            Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("AiIncreaseValue").LongValue);
        LevelFailedPoint =
            Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("AiDecreaseValue").LongValue);
        LevelInfo = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("LevelInfoNew").StringValue;
        StartFromRandomLevels = Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig
            .GetValue("StartFromRandomLevels").LongValue) == 1;
        ExcludedLevelIds = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("ExcludedLevelIds").StringValue;
        LevelList = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("LevelList").StringValue;
        LevelWinPoints = Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("LevelWinPoints").StringValue;
        DynamicThemeOn = Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("DynamicThemeOn")
            .LongValue) == 1;
        BonusModeFrequency = Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("BonusModeFrequency")
            .LongValue);
        BonusLevelGoldPerActor = Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig
            .GetValue("BonusLevelGoldPerActor").LongValue);
        BonusLevelOn =
            Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("BonusLevelOn").LongValue) == 1;
        AIStartValue =
            Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("AiStartValue").LongValue);
        StageCountInLevel = Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("StageCountInLevel")
            .LongValue);
        FunStageFrequency = Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("FunStageFrequency")
            .LongValue);
        GlobalSpeedMultiplier =
            (float) Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("GlobalSpeedMultiplier").DoubleValue;
        SeasonRewardedStatus = Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("SeasonRewardedStatus")
            .LongValue) == 1;
        InterstitialCooldown = Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("InterstitialCooldown")
            .LongValue);
        DefaultAiMistakeRate =
            (float) Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("DefaultAiMistakeRate").DoubleValue;
        MinAiMistakeRate = (float) Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("MinAiMistakeRate").DoubleValue;
        AiPowerCoefficient = (float) Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("AiPowerCoefficient").DoubleValue;
        MathpowerOfAiPower = (float) Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("MathpowerOfAiPower").DoubleValue;
        UseFormerAiSystem =
            Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("UseFormerAiSystem").LongValue) ==
            1;
        MaxAiPower = Convert.ToInt32(Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("MaxAiPower").LongValue);
        Debug.Log("SeasonRewardedStatus: " + SeasonRewardedStatus);
        Debug.Log("Min ai: " + Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("MinAiMistakeRate").DoubleValue);
    }


    /// <summary>
    /// Logs every key Remote Config holds, then the keys under one fixed prefix; it only writes to
    /// the log and changes no state.
    /// </summary>
    public void DisplayAllKeys()
    {
        Debug.Log("Current Keys:");
        foreach (string key in Firebase.RemoteConfig.FirebaseRemoteConfig.Keys)
        {
            Debug.Log("    " + key);
        }

        Debug.Log("GetKeysByPrefix(\"config_test_s\"):");
        foreach (string key in Firebase.RemoteConfig.FirebaseRemoteConfig.GetKeysByPrefix("config_test_s"))
        {
            Debug.Log("    " + key);
        }
    }

    // Start a fetch request.
    // FetchAsync only fetches new data if the current data is older than the provided
    // timespan.  Otherwise it assumes the data is "recent enough", and does nothing.
    // By default the timespan is 12 hours, and for production apps, this is a good
    // number. For this example though, it's set to a timespan of zero, so that
    // changes in the console will always show up immediately.
    public Task FetchDataAsync()
    {
        Debug.Log("Fetching data...");
        Task fetchTask = Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync(
            TimeSpan.Zero);
        // The continuation is posted to Unity's main thread, so FetchComplete and the SetValues it
        // calls never run beside game code.
        return fetchTask.ContinueWith(FetchComplete, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// The three task checks only log. The switch below reads Info.LastFetchStatus, not the task,
    /// and that status alone decides whether values are applied.
    /// </summary>
    void FetchComplete(Task fetchTask)
    {
        Debug.Log("fetch completed!!!!!!!!!");
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }

        var info = Firebase.RemoteConfig.FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case Firebase.RemoteConfig.LastFetchStatus.Success:
                // Fetched values are not returned by GetValue until ActivateFetched runs, so it
                // must come before DisplayData.
                Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
                Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).",
                    info.FetchTime));
                // Set after DisplayData, so a reader that sees true also sees the fetched values.
                DisplayData();
                ValueTaken = true;
                break;
            // On failure nothing is activated and ValueTaken is left as it was, so the statics
            // keep whatever SetValues last wrote: the defaults, unless an earlier fetch succeeded.
            // Failure reasons other than Error and Throttled are not logged.
            case Firebase.RemoteConfig.LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case Firebase.RemoteConfig.FetchFailureReason.Error:
                        Debug.Log("Fetch failed for unknown reason");
                        break;
                    case Firebase.RemoteConfig.FetchFailureReason.Throttled:
                        Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }

                break;
            // Pending changes nothing, and no retry is scheduled here.
            case Firebase.RemoteConfig.LastFetchStatus.Pending:
                Debug.Log("Latest Fetch call still pending.");
                break;
        }
    }
}
