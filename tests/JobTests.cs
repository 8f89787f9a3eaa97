/*
 * Runs the game end to end through GameHost as a player would: by pressing named buttons, typing,
 * holding the mouse button and stepping time, then reading the panels, texts, prefs and
 * singletons. The tests cover start-up, the nickname, matchmaking and the countdown, running and
 * ragdolls, finishing and the leaderboard, seasons, the bonus level, the store, ads, analytics,
 * themes, the position finder menu, pooled explosions and settings. Levels are set with config
 * strings built by Driver.Levels, so each race uses chosen stages in a known order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firebase.Analytics;
using GameUI;
using RootMotion.FinalIK;
using TMPro;
using ToolScripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Driver;
using Object = UnityEngine.Object;

/// <summary>One test for each job the game sets out to do, run from the start as a player would.</summary>
public class JobTests
{
    [Fact]
    public void StartUpShowsTheLoadingScreenThenTheMainMenuWithDefaults()
    {
        // The host is built by hand so loading can be watched: after 1.5 seconds the loading bar
        // is about half full.
        NewSession();
        System.Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", null);
        var host = new GameHost(TextWriter.Null);
        host.Step(1.5f);
        Assert.InRange(Find<Image>("LoadingBar").fillAmount, 0.45f, 0.55f);
        host.Step(2);

        // By 3.5 seconds loading is gone. The main menu shows 50 gold, season 1 and next season 2,
        // with 100 generated levels, no config taken and one empty progress slot.
        Assert.Null(Object.FindObjectOfType<LoadingPanel>());
        Assert.Equal("MainMenuUi", Panel());
        Assert.Equal(("50", "1", "2"), (Text("GoldText"), Text("SeasonText"), Text("NextSeasonText")));
        Assert.Equal(100, GameManager.Instance.allLevels.Count);
        Assert.False(FirebaseController.ValueTaken);
        Assert.Equal(1, Object.FindObjectOfType<ProgressBarScript>().emptyBarParent.childCount);
    }

    [Fact]
    public void NicknameIsSavedAndAnEmptyOneBecomesPlayer1()
    {
        var host = Start();
        // Typing a name saves it under the Nickname key. Typing nothing puts Player1 back in the
        // field.
        host.Do("type NicknameInput Bob");
        Assert.Equal("Bob", PlayerPrefs.GetString("Nickname"));

        host.Do("type NicknameInput");
        Assert.Equal("Player1", Find<TMP_InputField>("NicknameInput").text);
    }

    [Fact]
    public void TapToStartFindsOpponentsThenCountsDown()
    {
        var host = Start();
        // The player's name fills slot 0 at once and slot 3 fills with that actor's name within 4
        // seconds. The race panel then appears within 2 seconds, but the race starts only after a
        // further countdown of up to 3.1 seconds.
        host.Do("press TapToStart");
        Assert.Equal("SearchingUi", Panel());
        Assert.Equal("Player1", Text("PlayerName0"));
        Assert.True(host.Until(() => !string.IsNullOrEmpty(Text("PlayerName3")), 4));
        Assert.Equal(Actor(3).playerData.name, Text("PlayerName3"));

        Assert.True(host.Until(() => Panel() == "GamePlayUi", 2));
        Assert.False(GamePlayManager.Instance.isGameStarted);
        Assert.True(host.Until(() => GamePlayManager.Instance.isGameStarted, 3.1f));
    }

    [Fact]
    public void HoldingRunsThroughEverySectionAndReleasingStops()
    {
        var host = Start(Levels("", "301.9.10.11.13.14.15.17"));
        host.StartRace();
        host.Do("hold 1");
        // One second of holding moves the player between 1.5 and 2.1 units into the stage, and a
        // second of waiting without holding leaves that distance unchanged.
        var distance = Player.CurrentDistanceInStage;
        host.Do("wait 1");
        Assert.InRange(distance, 1.5f, 2.1f);
        Assert.Equal(distance, Player.CurrentDistanceInStage);
        Assert.NotEmpty(Text("ScoreText"));

        var seen = new HashSet<MoveType>();
        Input.SetMouseButton(true);
        // The run is bounded at 5400 frames and stops as soon as the level is complete. Every move
        // type seen on the way is collected, so all the listed ones must occur across the chosen
        // stages.
        for (int frame = 0; frame < 5400 && !Player.IsLevelCompleted; frame++)
        {
            host.Step(GameHost.FrameTime);
            seen.Add(Player.SelectedCharacter.animController.currentMoveType);
        }

        Input.SetMouseButton(false);
        Assert.True(Player.IsLevelCompleted);
        Assert.Superset(new HashSet<MoveType> { MoveType.climbUp, MoveType.climbForward, MoveType.ladder, MoveType.rope,
            MoveType.zipline, MoveType.ramp, MoveType.unbalancedRun, MoveType.dance }, seen);
        Assert.InRange(UiManager.Instance.gamePlayUi.levelBarImage.fillAmount, 0.95f, 1);
        Assert.True(Actor(1).CompletedPathLength > 20);
    }

    [Fact]
    public void AHitRagdollsTheActorShowsHiddenObstaclesAndItRespawns()
    {
        // The stage's hidden obstacles start disabled.
        var host = Start(Levels("", "301.21"));
        var stage = LevelManager.Instance.GetStage(0);
        Assert.All(stage.hiddenObstacles, r => Assert.False(r.enabled));
        host.StartRace();
        host.HoldUntil(() => !Player.IsActive, 6);

        // A hit leaves the player inactive and ragdolled, and it enables the hidden obstacles.
        // After 2.1 seconds the player is active again, out of ragdoll, at distance 0 and at the
        // stage's position.
        Assert.False(Player.IsActive);
        Assert.True(Player.SelectedCharacter.GetComponent<RagdollUtility>().isRagdoll);
        Assert.All(stage.hiddenObstacles, r => Assert.True(r.enabled));
        host.Step(2.1f);
        Assert.True(Player.IsActive);
        Assert.False(Player.SelectedCharacter.GetComponent<RagdollUtility>().isRagdoll);
        Assert.Equal(0, Player.CurrentDistanceInStage);
        Assert.Equal(stage.transform.position, Player.transform.position);
    }

    [Fact]
    public void FinishingLastShowsTheLeaderboardAndARetry()
    {
        var host = Start(Levels("", "301.17"));
        host.StartRace();
        // The three AI actors finish first, so the player ends last. Expected result: leaderboard
        // names in the order of actors 1, 2 and 3 then the player, a crown on row 0 and a skull on
        // row 3, a full strike-through on row 3, a dance id from 15 to 19, a retry offer and a
        // logged Map_17_Lose event.
        host.Until(() => GamePlayManager.Instance.GetFinishedPlayers().Count == 3, 15);
        host.HoldUntil(() => Player.IsLevelCompleted, 10);
        host.Step(1);

        Assert.Equal("LevelCompletedUi", Panel());
        Assert.Equal(new[] { Actor(1), Actor(2), Actor(3), Player }.Select(a => a.playerData.name),
            Enumerable.Range(0, 4).Select(i => Text("Name" + i)));
        Assert.True(Shown("Crown0") && Shown("Skull3") && !Shown("Skull0"));
        Assert.Equal(1, Find<Image>("StrikeThrough3").fillAmount);
        Assert.InRange(Player.SelectedCharacter.Animator.GetFloat("DanceId"), 15, 19);
        Assert.True(Shown("TryAgainButton") && !Shown("NextLevelButton"));
        Assert.Contains("Map_17_Lose", FirebaseAnalytics.LoggedEvents);
    }

    [Fact]
    public void WinningFillsTheBarAndNextLevelStartsTheNextUncompletedLevel()
    {
        // With bands "1,3", one win fills exactly one progress slot. Next Level then loads 302,
        // the next uncompleted level, and goes back to matchmaking.
        var host = Start(Levels(", \"LevelWinPoints\": \"1,3\"", "301.17", "302.2"));
        host.StartRace();
        host.HoldUntil(() => Player.IsLevelCompleted, 10);
        Assert.Equal(Player, GamePlayManager.Instance.GetFinishedPlayers()[0]);
        Assert.True(host.Until(() => Shown("NextLevelButton"), 3));
        Assert.Equal(1, Object.FindObjectOfType<ProgressBarScript>().filledBarParent.GetComponentsInChildren<Image>().Count(i => i.fillAmount == 1));

        host.Do("press NextLevelButton");
        Assert.Equal(302, LevelManager.Instance.CurrentLevel.levelId);
        Assert.Equal("SearchingUi", Panel());
    }

    [Fact]
    public void SeasonsAdvanceByTheirWinCountAndAreSaved()
    {
        // With bands "1,3", two wins finish season 1. After the first win it stands at season 1,
        // stage 1, and Exit leads back to the menu before the second race.
        var host = Start(Levels(", \"LevelWinPoints\": \"1,3\", \"BonusLevelOn\": 0", "301.17", "302.17"));
        for (int race = 0; race < 2; race++)
        {
            host.StartRace();
            host.HoldUntil(() => Player.IsLevelCompleted, 10);
            host.Until(() => Shown("NextLevelButton") || Shown("CompleteSeasonButton"), 3);
            if (race == 0)
            {
                Assert.Equal((1, 1), (SeasonManager.CurrentSeason, SeasonManager.CurrentStage));
                host.Do("press ExitButton");
            }
        }

        // The saved prefs show season 2, stage 0 and the completed list "-1,301,302". Completing
        // the season moves the menu texts to 2 and 3.
        Assert.Equal((2, 0, "-1,301,302"), (PlayerPrefs.GetInt("CurrentSeason"), PlayerPrefs.GetInt("CurrentStage"), PlayerPrefs.GetString("CompletedLevels")));
        host.Do("press CompleteSeasonButton");
        Assert.Equal(("2", "3"), (Text("SeasonText"), Text("NextSeasonText")));
    }

    [Fact]
    public void ABonusLevelMovesTheCrowdThroughTheGoalsAndPaysForSurvivors()
    {
        // Starting at season 2 with no config shows the bonus title instead of the progress bar.
        var host = Start(null, null, ("CurrentSeason", 2));
        Assert.True(Shown("BonusLevelTitle") && !Shown("ProgressBar"));
        host.Do("press TapToStart");
        Assert.Equal("BonusLoadingUi", Panel());
        Assert.True(host.Until(() => Panel() == "GamePlayUi", 2.5f));
        Assert.True(host.Until(() => GamePlayManager.Instance.isGameStarted, 1.7f));

        var finder = PositionFinder.instance;
        host.HoldUntil(() => finder.currentSpawnIndex == 2, 20);
        // The crowd is held through two spawn points and then to the finish. Each survivor pays 10
        // gold on top of the starting 50, so 3 survivors would show 30 and leave 80.
        host.HoldUntil(() => Panel() == "BonusFinishUi", 20);
        var survivors = int.Parse(Text("SurvivorsText"));
        Assert.InRange(survivors, 1, 5);
        Assert.Equal((survivors * 10).ToString(), Text("BonusGoldText"));
        Assert.Equal(50 + survivors * 10, GameManager.Instance.GoldCount);

        host.Do("press BonusExitButton");
        Assert.Equal("MainMenuUi", Panel());
        Assert.False(Shown("BonusLevelTitle"));
    }

    [Fact]
    public void TheStoreBuysWithGoldUsesItemsAndKeepsThem()
    {
        // The temporary prefs file lets the second Start read back what was bought.
        var prefs = Path.GetTempFileName();
        var host = Start(null, prefs);
        host.Do("press OpenStoreButton");
        // The main panel fades to alpha 0 while the store is open.
        Assert.Equal(0, Find<CanvasGroup>("MainPanel").alpha);
        host.Do("press StoreCharacter1");
        host.Do("press StoreSkinTexture1");
        host.Do("press CloseStoreButton");

        // The purchases leave 20 of the starting 50 gold and save skin texture 1. After the
        // restart, Skin1 is still applied.
        Assert.Equal("20", Text("GoldText"));
        Assert.Equal((0, Color.blue), (Player.playerData.characterTypeId, Player.playerData.skinColor));
        Assert.Equal("1", PlayerPrefs.GetString("PurchasedStoreItems_SkinTexture"));
        Start(null, prefs);
        Assert.Equal("Skin1", Player.playerData.skinTexture.name);
    }

    [Fact]
    public void AdsShowTheBannerBackgroundAndRewardOnlyAfterTheVideo()
    {
        var host = Start();
        // The banner background is active and 150 high. The rewarded ad calls back at once and
        // stays ready, and NoAdsBuy hides the banner.
        var banner = AdManager.instance.bannerBackgroundGo;
        Assert.True(banner.gameObject.activeSelf);
        Assert.Equal(new Vector2(0, 150), banner.rectTransform.sizeDelta);

        var rewarded = false;
        AdManager.instance.showRewarded(() => rewarded = true);
        Assert.True(rewarded);
        Assert.True(AdManager.instance.isRewardedReady());
        AdManager.instance.NoAdsBuy();
        Assert.False(MoPubAndroid.BannerShown);

        // In a new session with GDPR applicable, rewarded ads still become ready, but personal
        // info may not be collected.
        NewSession();
        MoPubAndroid.IsGdprApplicable = true;
        new GameHost(System.IO.TextWriter.Null).Step(3.5f);
        Assert.True(AdManager.instance.isRewardedReady());
        Assert.False(MoPubAndroid.CanCollectPersonalInfo);
    }

    [Fact]
    public void StartUpSendsAnalyticsAndFacebookEvents()
    {
        // Start-up enables analytics collection and initialises Facebook. A rewarded show, even
        // with a null callback, is the only event either analytics service has logged.
        Start();
        Assert.True(FirebaseAnalytics.CollectionEnabled);
        Assert.True(Facebook.Unity.FB.IsInitialized);
        AdManager.instance.showRewarded(null);
        Assert.Equal(new[] { "RewardedVideoShown" }, FirebaseAnalytics.LoggedEvents);
        Assert.Equal(new[] { "RewardedVideoShown" }, GameAnalyticsSDK.GameAnalytics.LoggedEvents);
    }

    [Fact]
    public void DynamicThemesFollowTheSeason()
    {
        // Season 3 with dynamic themes on colours the first renderer with themeColors[2].
        Start("{ \"DynamicThemeOn\": 1 }", null, ("CurrentSeason", 3));
        var theme = ThemeManager.Instance;
        Assert.Equal(theme.themeColors[2], theme.themeRenderers[0].material.color);
    }

    [Fact]
    public void PositionFinderFillsSlotsAndPlayersFromTheCrowdThroughTheEditorMenu()
    {
        var host = Start();
        var finder = PositionFinder.instance;
        var crowd = Object.FindObjectOfType<BonusLevelCharactersController>().allActors;
        // The finder is moved to (5, 0, 5) first, so the check shows each point is stored relative
        // to it: each one equals a crowd actor's position minus the finder's. The menu run also
        // leaves the log filter at Warning.
        finder.transform.position = new Vector3(5, 0, 5);
        host.Do("menu PositionFinder Fill Points");
        host.Do("menu PositionFinder Fill Players");
        Assert.Equal(LogType.Warning, Debug.unityLogger.filterLogType);

        var points = (List<ActorPoint>)typeof(PositionFinder).GetField("points", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(finder);
        Assert.Equal(crowd.Select(a => a.transform.position - finder.transform.position), points.Select(p => p.position));
    }

    [Fact]
    public void ExplosionsTakeTwentyPooledParticlesAndReuseThem()
    {
        var host = Start();
        var explosion = ToolScripts.Explosion3D.ExplosionManager.Instance;
        // One explosion takes 20 rigidbody particles under the manager. After 0.8 seconds none are
        // found there, and a second explosion brings back exactly the same ones.
        explosion.CreateExplosion(Vector3.zero, 1, 1, new Color32(255, 0, 0, 255));
        var particles = explosion.GetComponentsInChildren<Rigidbody>();
        Assert.Equal(20, particles.Length);
        host.Step(0.8f);
        Assert.Empty(explosion.GetComponentsInChildren<Rigidbody>());

        explosion.CreateExplosion(Vector3.zero, 1, 1, new Color32(255, 0, 0, 255));
        Assert.True(particles.ToHashSet().SetEquals(explosion.GetComponentsInChildren<Rigidbody>()));
    }

    [Fact]
    public void SettingsAndPreviousSwitchPanelsAndTheBKeyResetsTheCharacter()
    {
        var host = Start();
        // Settings and Back switch panels.
        host.Do("press SettingsButton");
        Assert.Equal("SettingsPanel", Panel());
        host.Do("press BackButton");
        Assert.Equal("MainMenuUi", Panel());

        var inner = Player.SelectedCharacter.InnerGameObject.transform;
        // After the inner object is moved away, key B puts it back at (PositionOffset, 0, 0).
        inner.localPosition = new Vector3(3, 3, 3);
        host.Do("key B");
        Assert.Equal(new Vector3(Player.SelectedCharacter.PositionOffset, 0, 0), inner.localPosition);
    }
}
