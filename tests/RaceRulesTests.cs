/*
 * Drives race gameplay through a game host and asserts on the game's managers and UI. Each test
 * calls Start with a settings string, a level list or stored prefs, then steps simulated time and
 * feeds taps, holds and button presses through host.Do, Until and HoldUntil. The tests read shared
 * singletons (LevelManager, GamePlayManager, GameManager, SeasonManager, UiManager) and the Player
 * and Actor accessors imported from Driver, so each one begins with Start before touching them.
 * Assertions cover stage layout, obstacles, AI behaviour, scoring, finish screens, seasons, the
 * bonus crowd and the store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AI;
using Anims;
using DataScripts;
using GameUI;
using ToolScripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Driver;
using Object = UnityEngine.Object;

/// <summary>The rules under the race, its obstacles, the finish, the bonus crowd and the store.</summary>
public class RaceRulesTests
{
    [Fact]
    public void StagesAreChainedEndToStartAndTheOldLevelIsDestroyed()
    {
        // The level string here yields three stages, so the loop below checks the two joins
        // between them.
        var host = Start(Levels("", "301.5.6.2"));
        var stages = LevelManager.Instance.GetAllStages().ToList();
        for (int i = 1; i < stages.Count; i++)
        {
            // Evaluate(1) samples the end of the previous stage's spline; the next stage's origin
            // and forward must match it within 1e-4, or the track would have a gap or a kink.
            var end = stages[i - 1].splineComputer.Evaluate(1);
            Assert.True(Vector3.Distance(end.position, stages[i].transform.position) < 1e-4f);
            Assert.True(Vector3.Distance(end.direction, stages[i].transform.forward) < 1e-4f);
        }

        Assert.Equal(new[] { false, false, true }, stages.Select(s => s.finalStage));
        // The level's total length must equal the sum of its stage lengths, to three decimals.
        Assert.Equal(stages.Sum(s => s.StageLength), LevelManager.Instance.TotalLevelLength, 3);
        // Re-initializing the level replaces the stages. Unity destroys objects at the end of a
        // frame, so one frame is stepped before the old stages compare equal to null.
        GamePlayManager.Instance.InitializeLevel(0, GameManager.Instance.GetCurrentLevelData());
        host.Step(GameHost.FrameTime);
        Assert.All(stages, s => Assert.True(s == null));
    }

    [Fact]
    public void ASwingIsCaughtByAJumpAndLeftOnTheFarSideOnly()
    {
        var host = Start(Levels("", "301.16"));
        var swing = Player.SelectedCharacter.GetComponent<SwingAnim>();
        var pivot = LevelManager.Instance.GetStage(0).GetComponentInChildren<AnimationScript>();
        host.StartRace();

        // Holds until the character is in the swing move and SwingAnim is ready, waits until the
        // pivot is early in its arc (below 0.3), then taps and expects to be on the swing within a
        // second.
        void CatchSwing()
        {
            host.HoldUntil(() => Player.SelectedCharacter.animController.currentMoveType == MoveType.swing && swing.isReady, 5);
            host.Until(() => pivot.GetSwingPosition() < 0.3f, 4);
            host.Do("tap");
            Assert.True(host.Until(() => swing.swingState == SwingAnim.SwingState.OnSwing, 1));
        }

        CatchSwing();
        // Letting go near the start of the arc (below 0.05) must take the player out of play
        // within 2 seconds. The 2.1 seconds that follow pass before the second attempt.
        host.Until(() => pivot.GetSwingPosition() < 0.05f, 4);
        host.Do("tap");
        Assert.True(host.Until(() => !Player.IsActive, 2));
        host.Step(2.1f);

        CatchSwing();
        // Letting go past 0.95 must land the player: grounded, still active and at least 8.5 along
        // the stage, after which holding reaches the finish.
        host.Until(() => pivot.GetSwingPosition() > 0.95f, 4);
        host.Do("tap");
        Assert.True(host.Until(() => swing.swingState == SwingAnim.SwingState.Grounded, 2));
        Assert.True(Player.IsActive);
        Assert.True(Player.CurrentDistanceInStage >= 8.5f);
        host.HoldUntil(() => Player.IsLevelCompleted, 5);
        Assert.True(Player.IsLevelCompleted);
    }

    [Fact]
    public void AnAiWaitsForAnObstacleUnlessItMakesAMistake()
    {
        // How often the AI stood still for a few frames while running, until the condition holds.
        int Waits(GameHost host, Func<bool> condition)
        {
            // waits counts stalls, still counts consecutive polls with an unchanged positive
            // distance while running, and last starts at -1 so the first poll never counts as
            // standing still.
            var (waits, still, last) = (0, 0, -1f);
            Assert.True(host.Until(() =>
            {
                var distance = Actor(1).CurrentDistanceInStage;
                still = Actor(1).IsActive && !Actor(1).IsLevelCompleted && distance > 0 && distance == last ? still + 1 : 0;
                last = distance;
                // A stall counts once, when still reaches exactly 3. For example, distances
                // 4,4,4,4,4 give still 0,1,2,3,4, which is one wait however long the stop lasts.
                waits += still == 3 ? 1 : 0;
                return condition();
            }, 60));
            return waits;
        }

        // host is declared outside the loop so the final case can reuse the variable.
        GameHost host;
        // Obstacles on a straight stage, and a rising block that the turn before it leaves at 45 degrees.
        foreach (var level in new[] { "301.21", "301.6.6" })
        {
            // With both mistake rates at 0, the AI must stall at least once before three players
            // have finished, on both layouts.
            host = Start(Levels(", \"DefaultAiMistakeRate\": 0, \"MinAiMistakeRate\": 0", level));
            host.StartRace();
            Assert.True(Waits(host, () => GamePlayManager.Instance.GetFinishedPlayers().Count == 3) > 0);
        }

        // With the mistake rates at 1, the AI never stalls before it drops out or finishes.
        host = Start(Levels(", \"DefaultAiMistakeRate\": 1, \"MinAiMistakeRate\": 1", "301.21"));
        host.StartRace();
        Assert.Equal(0, Waits(host, () => !Actor(1).IsActive || Actor(1).IsLevelCompleted));
    }

    [Fact]
    public void TheFallingRoadDropsTheCannonCracksTheFloorAndTheRopeHangs()
    {
        var host = Start(Levels("", "301.18.19.13"));
        var road = Object.FindObjectOfType<FallingRoadScript>();
        var cannon = Object.FindObjectOfType<CannonScript>();
        // The rope in the third stage is built from six rigidbodies.
        Assert.Equal(6, LevelManager.Instance.GetStage(2).GetComponentInChildren<RopeSpawn>().GetComponentsInChildren<Rigidbody>().Length);
        // The cannon's first crack sprite becomes visible within 4 seconds, before the race has
        // started.
        Assert.True(host.Until(() => cannon.crackSprites[0].color.a > 0, 4));

        host.StartRace();
        host.Do("hold 1");
        host.Step(2);
        // Enumerable.Range(3, 4) selects children 3 to 6 of the road, and each must have dropped
        // to local y -5.
        Assert.All(Enumerable.Range(3, 4), i => Assert.Equal(-5, road.transform.GetChild(i).localPosition.y, 3));
    }

    [Fact]
    public void AiPowerRisesOnAWinFallsOnALossAndStaysInRange()
    {
        // AiPower starts at 89 from stored prefs.
        Start(null, null, (PlayerPrefKeys.AiPower, 89));
        var level = LevelManager.Instance.CurrentLevel;
        var finished = GamePlayManager.Instance.GetFinishedPlayers();
        // With the player alone in the finished list, a completed level counts as a win and raises
        // AiPower from 89 to 90.
        finished.Add(Player);
        GamePlayManager.Instance.LevelCompleted();
        Assert.Equal(90, GamePlayManager.AiPower);

        // Three actors placed ahead of the player make it a loss, which lowers AiPower from 90 to
        // 87.
        finished.InsertRange(0, new[] { Actor(1), Actor(2), Actor(3) });
        GamePlayManager.Instance.LevelCompleted();
        Assert.Equal(87, GamePlayManager.AiPower);
        // A negative value is stored as 0.
        GamePlayManager.SetAiPower(-4);
        Assert.Equal(0, GamePlayManager.AiPower);
        // The completed-levels pref reads "-1," followed by the level id only once, even after two
        // completions.
        Assert.Equal("-1," + level.levelId, PlayerPrefs.GetString(PlayerPrefKeys.CompletedLevels));
    }

    [Fact]
    public void TheScoreIsThePlayersPlaceByPathCovered()
    {
        var host = Start(Levels("", "301.17"));
        var scores = new List<int>();
        GamePlayManager.Instance.onScoreChanged += scores.Add;
        host.StartRace();
        host.Do("wait 0.5");
        // Half a second into the race the player is fourth of four, and ScoreText shows the same
        // value.
        Assert.Equal(4, scores.Last());
        Assert.Equal(4, int.Parse(Text("ScoreText")));
        // A distance of 9 puts the player in front, so after one frame the score becomes 1. The
        // score follows the place, not the distance.
        Player.CurrentDistanceInStage = 9;
        host.Step(GameHost.FrameTime);
        Assert.Equal(1, scores.Last());
    }

    [Fact]
    public void TryAgainReplaysTheLevelAndExitReturnsToTheMainMenu()
    {
        var host = Start(Levels("", "301.17", "302.2"));
        host.StartRace();
        host.Until(() => GamePlayManager.Instance.GetFinishedPlayers().Count == 3, 15);
        host.HoldUntil(() => Player.IsLevelCompleted, 10);
        host.Until(() => Shown("TryAgainButton"), 2);
        host.Do("press TryAgainButton");
        // Try Again goes back to SearchingUi on the same level, 301, not the next one in the list.
        Assert.Equal(("SearchingUi", 301), (Panel(), LevelManager.Instance.CurrentLevel.levelId));
        Assert.False(Player.IsLevelCompleted);

        host.Until(() => GamePlayManager.Instance.isGameStarted, 8);
        // After a finish is processed, Exit returns to the main menu and clears the player's
        // distance to 0.
        SeasonManager.Instance.ProcessGameFinish(LevelManager.Instance.CurrentLevel, 4);
        host.Do("press ExitButton");
        Assert.Equal("MainMenuUi", Panel());
        Assert.Equal(0, Player.CurrentDistanceInStage);
    }

    [Fact]
    public void CompletingSeasonThreeOnAndroidAsksForARatingOnceAndChangesTheTheme()
    {
        var host = Start("{ \"DynamicThemeOn\": 1, \"BonusLevelOn\": 0 }", null, (PlayerPrefKeys.CurrentSeason, 3));
        var ground = ThemeManager.Instance.themeRenderers[0].material;
        var game = GameManager.Instance;
        // Completing season 3 shows the rate-us panel, and pressing Rate and then Later hides it.
        game.SetUserActionOnFinish(UserActionOnFinish.CompleteSeason);
        var rateUs = UiManager.Instance.rateUsPanel;
        Assert.True(rateUs.activeSelf);
        host.Do("press RateButton");
        host.Do("press LaterButton");
        Assert.False(rateUs.activeSelf);

        // Completing season 4 does not show the panel again, and the ground material takes the
        // first theme color.
        SeasonManager.CurrentSeason = 4;
        game.SetUserActionOnFinish(UserActionOnFinish.CompleteSeason);
        Assert.False(rateUs.activeSelf);
        Assert.Equal(ThemeManager.Instance.themeColors[0], ground.color);
        // Switching the platform to iPhone and clearing the "ratUsShown" pref still does not bring
        // the panel back.
        Application.platform = RuntimePlatform.IPhonePlayer;
        PlayerPrefs.SetInt("ratUsShown", 0);
        game.SetUserActionOnFinish(UserActionOnFinish.CompleteSeason);
        Assert.False(rateUs.activeSelf);
    }

    [Fact]
    public void TheLeaderboardMarksUnfinishedRowsAndTheFinishScreenShowsEarnedGold()
    {
        Start("{ \"BonusLevelOn\": 0 }");
        // Actor 2 finished first and the player second, so the other two rows are unfinished.
        GamePlayManager.Instance.GetFinishedPlayers().AddRange(new[] { Actor(2), Player });
        var finish = UiManager.Instance.levelCompletedUi;
        UiManager.Instance.ShowPanel(UiManager.UiPanelType.LevelCompleted);
        finish.UpdateFinishUi(LevelManager.Instance.CurrentLevel, 2);

        // Unfinished rows show "?" in place of a name.
        Assert.Equal(new[] { Actor(2).playerData.name, "Player1", "?", "?" }, Enumerable.Range(0, 4).Select(i => Text("Name" + i)));
        Assert.Equal(new[] { "2.", "3." }, new[] { Text("Rank1"), Text("Rank2") });
        // Row 3 shows a skull and no rank.
        Assert.True(Shown("Skull3") && !Shown("Rank3"));
        // The board's height is 60 plus 80 per row: 60 + 4 × 80 = 380.
        Assert.Equal(60 + 4 * 80, finish.leaderboardPanel.leaderBoard.sizeDelta.y);
        Assert.Equal("50", Text("EarnedGoldText"));
    }

    [Fact]
    public void TheProgressBarSizesItsPartsAndFillsTheNewOneOnAWin()
    {
        // LevelWinPoints "1,3" gives two empty bar parts.
        var host = Start("{ \"LevelWinPoints\": \"1,3\" }");
        var bar = Object.FindObjectOfType<ProgressBarScript>();
        var emptyBars = bar.emptyBarParent.GetComponentsInChildren<Image>();
        Assert.Equal(2, emptyBars.Length);
        // Each part is 400 × 0.8 = 320 wide, and the parts are spaced 60 apart.
        Assert.Equal(400 * 0.8f, emptyBars[0].rectTransform.sizeDelta.x, 3);
        Assert.Equal(60, bar.emptyBarParent.GetComponent<HorizontalLayoutGroup>().spacing, 3);

        // Processing a finish starts the fill animation on one new part. It is about half full at
        // 0.5 seconds and full by 1.1 seconds.
        SeasonManager.Instance.ProcessGameFinish(LevelManager.Instance.CurrentLevel, 1);
        Assert.True(bar.FillAnimRunning);
        host.Step(0.5f);
        var filled = bar.filledBarParent.GetComponentsInChildren<Image>().Single();
        Assert.InRange(filled.fillAmount, 0.3f, 0.7f);
        host.Step(0.6f);
        Assert.False(bar.FillAnimRunning);
        Assert.Equal(1, filled.fillAmount);
        // Once filled, the finish screen's triangle lines up with the bar's current position.
        Assert.Equal(bar.GetCurrentBarPosition().x, UiManager.Instance.levelCompletedUi.triangle.position.x);
    }

    [Fact]
    public void TheBonusRoundEndsWithNoSurvivorsWhenTheWholeCrowdDies()
    {
        // Stored season 2 makes Tap To Start lead into the bonus crowd level.
        var host = Start(null, null, (PlayerPrefKeys.CurrentSeason, 2));
        host.Do("press TapToStart");
        host.Until(() => GamePlayManager.Instance.isGameStarted, 5);
        var crowd = Object.FindObjectOfType<BonusLevelCharactersController>().allActors;
        var finder = PositionFinder.instance;
        // One success is registered before every crowd member fails and one after. The finish
        // screen then shows 0 survivors and 0 bonus gold, gold stays at 50, and season 2 is stored
        // as the last bonus season played.
        finder.SetSuccesPlayer(crowd[0].gameObject);
        foreach (var actor in crowd)
            actor.Fail(Vector3.up);
        finder.SetSuccesPlayer(crowd[1].gameObject);

        Assert.Equal("BonusFinishUi", Panel());
        Assert.Equal(("0", "0"), (Text("SurvivorsText"), Text("BonusGoldText")));
        Assert.Equal(50, GameManager.Instance.GoldCount);
        Assert.Equal(2, PlayerPrefs.GetInt(PlayerPrefKeys.LastPlayedBonusLevelSeason));
    }

    [Fact]
    public void StoreItemsTooDearAreNotBoughtAndBoughtOnesAreUsedForFree()
    {
        var host = Start(Levels("", "301.17"));
        host.Do("press OpenStoreButton");
        // Skin texture 2 costs more than the 50 gold held, so gold stays at 50 and texture 0
        // remains in use.
        host.Do("press StoreSkinTexture2");
        Assert.Equal((50, 0), (GameManager.Instance.GoldCount, PlayerPrefs.GetInt("StoreItemInUse_SkinTexture")));

        // Buying dance 5 takes gold from 50 to 10, a cost of 40. Switching to dance 0 and back to
        // 5 costs nothing more.
        host.Do("press StoreFinishDance5");
        host.Do("press StoreFinishDance0");
        host.Do("press StoreFinishDance5");
        Assert.Equal(10, GameManager.Instance.GoldCount);
        // Gold is raised to 200 so character 1 can be afforded. Selecting it deactivates character
        // 0.
        GameManager.Instance.GoldCount = 200;
        host.Do("press StoreCharacter1");
        Assert.Equal((1, false), (Player.SelectedCharacter.characterId, Player.characters[0].gameObject.activeSelf));

        host.Do("press CloseStoreButton");
        host.StartRace();
        host.HoldUntil(() => Player.IsLevelCompleted, 10);
        // At the finish, the animator plays the selected dance, with DanceId 5.
        Assert.Equal(5, Player.SelectedCharacter.Animator.GetFloat("DanceId"));
    }
}
