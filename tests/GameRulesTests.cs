/*
 * Checks the game's rules directly through its singletons: win counts per season, how config
 * levels merge with generated ones, gold per rank, saving of completed levels, reading of remote
 * config, the shape of generated levels, season progress and its events, bonus level scheduling
 * and ad pacing. All tests but the gold one begin with a new session, so statics set by an earlier
 * test do not leak in. The config is passed as JSON text and the saved state is read back through
 * PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using DataScripts;
using Firebase.Analytics;
using GameUI;
using UnityEngine;
using Xunit;
using static Driver;

/// <summary>The rules under the jobs: levels, win counts, gold, seasons, remote config and ads.</summary>
public class GameRulesTests
{
    /// <summary>
    /// With bands "2,4,6", the expected count is 1 for seasons 1, 4 and 5 and 2 for seasons 2, 3, 6
    /// and 100.
    /// </summary>
    [Fact]
    public void WinCountsAlternateBetweenTheConfiguredBands()
    {
        Start("{ \"LevelWinPoints\": \"2,4,6\" }");
        Assert.Equal(new[] { 1, 2, 2, 1, 1, 2, 2 }, new[] { 1, 2, 3, 4, 5, 6, 100 }.Select(GameManager.Instance.GetWinCount));
    }

    [Fact]
    public void ConfigLevelsAreInsertedInListOrderAndExcludedIdsRemoved()
    {
        // Expected merge: 201 is dropped as excluded, 202 comes first with stages 19 and 21, and
        // the unknown list ids x and 999 add nothing. The generated levels then follow from id 1,
        // for 100 levels in all.
        Start("{ \"LevelInfoNew\": \"201.2.5,202.19.21,abc.9,203\", \"LevelList\": \"202,x,999,201\", \"ExcludedLevelIds\": \"0,201\" }");
        var levels = GameManager.Instance.allLevels;
        Assert.Equal(202, levels[0].levelId);
        Assert.Equal(new[] { 19, 21 }, levels[0].obstacleIds);
        Assert.Equal(1, levels[1].levelId);
        Assert.Equal(100, levels.Count);
    }

    [Fact]
    public void StartFromRandomLevelsPutsConfigLevelsAfterTheGeneratedOnes()
    {
        // With StartFromRandomLevels on, the 100 generated levels of 3 stages each come first and
        // config level 201 sits at index 100.
        Start("{ \"LevelInfoNew\": \"201.2\", \"LevelList\": \"201\", \"StartFromRandomLevels\": 1, \"StageCountInLevel\": 3 }");
        var levels = GameManager.Instance.allLevels;
        Assert.Equal(201, levels[100].levelId);
        Assert.All(levels.Take(100), level => Assert.Equal(3, level.obstacleIds.Count));
    }

    [Fact]
    public void GoldGoesToTheSecondAndThirdOfTheLastThreePlaces()
    {
        // With 4 racers, rank 2 earns 50 gold, rank 3 earns 30, and first and last earn none.
        Assert.Equal(new[] { 0, 50, 30, 0 }, new[] { 1, 2, 3, 4 }.Select(rank => GameManager.GetEarnedGoldCountForRank(rank, 4)));
    }

    [Fact]
    public void CompletedLevelsAreSavedAndSkippedUntilAllAreDone()
    {
        Start(Levels("", "301.2", "302.5"));
        var game = GameManager.Instance;
        // Adding 301 twice stores it twice after the leading -1. The current level then skips to
        // 302. Once only 301 remains in the list, a completed level is served again.
        game.AddLevelToCompletedLevels(301);
        game.AddLevelToCompletedLevels(301);
        Assert.Equal("-1,301,301", PlayerPrefs.GetString(PlayerPrefKeys.CompletedLevels));
        Assert.Equal(302, game.GetCurrentLevelData().levelId);

        game.allLevels.RemoveAll(level => level.levelId != 301);
        Assert.Equal(301, game.GetCurrentLevelData().levelId);
    }

    [Fact]
    public void FetchedConfigReplacesTheDefaultsAndAnUnreadableFileKeepsThem()
    {
        // A readable config sets ValueTaken and its three values. The second Start passes text
        // that is not JSON, which leaves ValueTaken false and the values at 2, 1 and 0.
        Start("{ \"BonusModeFrequency\": 5, \"GlobalSpeedMultiplier\": 1.5, \"AiStartValue\": 40 }");
        Assert.True(FirebaseController.ValueTaken);
        Assert.Equal((5, 1.5f, 40), (FirebaseController.BonusModeFrequency, GamePlayManager.GlobalSpeedMultiplier, GamePlayManager.AiPower));

        Start("not json");
        Assert.False(FirebaseController.ValueTaken);
        Assert.Equal((2, 1f, 0), (FirebaseController.BonusModeFrequency, GamePlayManager.GlobalSpeedMultiplier, GamePlayManager.AiPower));
    }

    [Fact]
    public void GeneratedLevelsHaveTheirStageCountAndNeverRepeatATurn()
    {
        Start();
        var data = GameManager.Instance.levelData;
        var directions = GamePlayManager.Instance.stages.ToDictionary(s => s.stageId, s => s.stageDirection);
        // Counts 2 and 3 fix each level's stage count, while 0 lets each level have 2 or 3. Stage
        // directions are looked up by stage id and straight stages are dropped, then no two
        // consecutive turns may point the same way.
        foreach (var (count, levels) in new[] { (2, 2), (3, 3), (0, 0) }.Select(c => (c.Item1, Generated(data, c.Item2))))
        {
            Assert.Equal(100, levels.Count);
            Assert.All(levels, level =>
            {
                Assert.True(count == 0 ? level.obstacleIds.Count is 2 or 3 : level.obstacleIds.Count == count);
                var turns = level.obstacleIds.Select(id => directions[id]).Where(d => d != StageScript.StageDirection.Straight).ToList();
                Assert.All(turns.Zip(turns.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
            });
        }
    }

    /// <summary>
    /// The static count is set before GeneratedLevels is read, so the test expects the list to
    /// reflect the count set just before it.
    /// </summary>
    private static List<Level> Generated(LevelData data, int stageCount)
    {
        FirebaseController.StageCountInLevel = stageCount;
        return data.GeneratedLevels;
    }

    [Fact]
    public void SeasonProgressFailsOnLastPlaceAndAdvancesOtherwise()
    {
        // With bands "1,3": a 4th place fails and keeps season 1 at stage 0, a 3rd place advances
        // to stage 1, and a 1st place then completes the season, giving season 2 at stage 0. The
        // events show that the stage or failure event fires before the processed event, and a
        // season completion reports stage 0.
        Start("{ \"LevelWinPoints\": \"1,3\" }");
        var seasons = SeasonManager.Instance;
        var events = new List<string>();
        seasons.OnStageCompleted += stage => events.Add("stage " + stage);
        seasons.OnSeasonFailed += season => events.Add("failed " + season);
        seasons.OnGameFinishProcessed += (level, rank) => events.Add("processed " + rank);
        var level = LevelManager.Instance.CurrentLevel;

        seasons.ProcessGameFinish(level, 4);
        Assert.Equal((GameFinishState.Failed, 1, 0), (seasons.GameFinishState, SeasonManager.CurrentSeason, SeasonManager.CurrentStage));
        seasons.ProcessGameFinish(level, 3);
        Assert.Equal((GameFinishState.LevelCompleted, 1, 1), (seasons.GameFinishState, SeasonManager.CurrentSeason, SeasonManager.CurrentStage));
        seasons.ProcessGameFinish(level, 1);
        Assert.Equal((GameFinishState.SeasonCompleted, 2, 0), (seasons.GameFinishState, SeasonManager.CurrentSeason, SeasonManager.CurrentStage));
        Assert.Equal(new[] { "failed 1", "processed 4", "stage 1", "processed 3", "stage 0", "processed 1" }, events);
    }

    [Fact]
    public void WithRewardedSeasonsALossKeepsTheStageOnlyThroughTheVideoRetry()
    {
        // Starts at season 3, stage 1 with rewarded seasons on, so one progress-bar image is
        // filled.
        var host = Start(Levels(", \"SeasonRewardedStatus\": 1", "301.17"), null, (PlayerPrefKeys.CurrentStage, 1), (PlayerPrefKeys.CurrentSeason, 3));
        var seasons = SeasonManager.Instance;
        var bar = Object.FindObjectOfType<ProgressBarScript>();
        Assert.Single(bar.filledBarParent.GetComponentsInChildren<UnityEngine.UI.Image>());
        // A last place clears the filled image, and only the video retry is offered.
        seasons.ProcessGameFinish(LevelManager.Instance.CurrentLevel, 4);
        Assert.True(host.Until(() => Shown("TryAgainWithVideoButton"), 1));
        Assert.False(Shown("TryAgainButton"));
        Assert.Empty(bar.filledBarParent.GetComponentsInChildren<UnityEngine.UI.Image>());

        // The video retry keeps stage 1. A second loss left through Exit drops the stage to 0.
        host.Do("press TryAgainWithVideoButton");
        Assert.Equal(1, SeasonManager.CurrentStage);
        seasons.ProcessGameFinish(LevelManager.Instance.CurrentLevel, 4);
        host.Step(0.1f);
        host.Do("press ExitButton");
        Assert.Equal(0, SeasonManager.CurrentStage);
    }

    [Fact]
    public void ABonusLevelIsDueEveryFewSeasonsOnceOrWhenRestarted()
    {
        // Season 4 has already had its bonus level, so none is due until RestartBonusLevel asks
        // for a replay, and BonusLevelOn false blocks even that. With the flags reset, season 5 is
        // not due and season 6 is.
        Start(null, null, (PlayerPrefKeys.CurrentSeason, 4), (PlayerPrefKeys.LastPlayedBonusLevelSeason, 4));
        var seasons = SeasonManager.Instance;
        Assert.False(seasons.ShouldGoBonusLevel());
        seasons.RestartBonusLevel = true;
        Assert.True(seasons.ShouldGoBonusLevel());
        FirebaseController.BonusLevelOn = false;
        Assert.False(seasons.ShouldGoBonusLevel());

        FirebaseController.BonusLevelOn = true;
        seasons.RestartBonusLevel = false;
        SeasonManager.CurrentSeason = 5;
        Assert.False(seasons.ShouldGoBonusLevel());
        SeasonManager.CurrentSeason = 6;
        Assert.True(seasons.ShouldGoBonusLevel());
    }

    [Fact]
    public void InterstitialsWaitForTheCooldownAndCallBackAfterDismissal()
    {
        // The first interstitial calls back at once and logs nothing. After 27 seconds one is
        // shown and logged, and a third call right after logs no more.
        var host = Start();
        var calls = new List<float>();
        AdManager.instance.showInterstitial(() => calls.Add(Time.time));
        Assert.Single(calls);
        Assert.Empty(FirebaseAnalytics.LoggedEvents);

        host.Step(27);
        AdManager.instance.showInterstitial(() => calls.Add(Time.time));
        Assert.Equal(2, calls.Count);
        Assert.Equal(new[] { "InterstitialsShown" }, FirebaseAnalytics.LoggedEvents);
        AdManager.instance.showInterstitial(() => calls.Add(Time.time));
        Assert.Single(FirebaseAnalytics.LoggedEvents);
    }

    [Fact]
    public void OfflineAdsAreRequestedAgainLaterAndNoRewardIsGivenMeanwhile()
    {
        // The host is built by hand so reachability can be set to offline before it starts. While
        // offline, no reward is granted and no banner is shown.
        NewSession();
        Application.internetReachability = NetworkReachability.NotReachable;
        System.Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", null);
        var host = new GameHost(System.IO.TextWriter.Null);
        host.Step(1);
        var rewarded = false;
        AdManager.instance.showRewarded(() => rewarded = true);
        Assert.False(rewarded);
        Assert.False(MoPubAndroid.BannerShown);

        // Ten seconds after the network returns, the rewarded ad is ready, the banner is shown,
        // and the private consent status, read by reflection, is Consented.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        host.Step(10);
        Assert.True(AdManager.instance.isRewardedReady());
        Assert.True(MoPubAndroid.BannerShown);
        Assert.Equal(MoPubBase.Consent.Status.Consented,
            typeof(AdManager).GetField("_currentConsentStatus", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(AdManager.instance));
    }
}
