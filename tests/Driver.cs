/*
 * Sets up and drives the game host for the tests. Start resets the session, may load a prefs file,
 * writes any config text to a temporary file and points REMOTE_CONFIG_FILE at it, sets the given
 * prefs, then builds a GameHost and steps it. The extension methods step that host frame by frame,
 * and the lookups search the live objects by name. Parallel test runs are turned off because the
 * engine, the prefs and the environment variable are shared static state.
 */
using System;
using System.IO;
using System.Linq;
using GameUI;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game the way the host does, on a fresh engine, and drives it with the host's actions.
/// </summary>
internal static class Driver
{
    /// <summary>
    /// Each value in prefs must be an int or a string: ints go in through SetInt and anything else
    /// is cast to string. The host is stepped 3.5 seconds before it is returned, which is past the
    /// loading screen.
    /// </summary>
    public static GameHost Start(string config = null, string prefsFile = null, params (string key, object value)[] prefs)
    {
        NewSession();
        // Load clears the in-memory prefs before reading, so it has to run before the given prefs
        // are set. Once a file is loaded, each later set rewrites that file.
        if (prefsFile != null)
            PlayerPrefs.Load(prefsFile);
        string file = null;
        if (config != null)
        {
            file = Path.GetTempFileName();
            File.WriteAllText(file, config);
        }

        // A null value removes the variable, so a path left by an earlier Start does not carry
        // over.
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", file);
        foreach (var (key, value) in prefs)
        {
            if (value is int number)
                PlayerPrefs.SetInt(key, number);
            else
                PlayerPrefs.SetString(key, (string)value);
        }

        var host = new GameHost(TextWriter.Null);
        host.Step(3.5f);
        return host;
    }

    /// <summary>A new app session: a fresh engine, and the ads' static flags as a new process has them.</summary>
    public static void NewSession()
    {
        EngineLoop.Reset();
        AdManager._rewardedAvailable = AdManager._interstitialAvailable = false;
    }

    /// <summary>A config whose level list starts with the given "id.stage.stage" levels, in order.</summary>
    public static string Levels(string extra, params string[] levels) =>
        $"{{ \"LevelInfoNew\": \"{string.Join(",", levels)}\", \"LevelList\": \"{string.Join(",", levels.Select(l => l.Split('.')[0]))}\"{extra} }}";

    /// <summary>
    /// The frame budget is seconds divided by FrameTime, truncated, so a span shorter than one
    /// frame steps nothing. The condition is checked again after the loop and that result is
    /// returned.
    /// </summary>
    public static bool Until(this GameHost host, Func<bool> condition, float seconds)
    {
        for (int frames = (int)(seconds / GameHost.FrameTime); frames > 0 && !condition(); frames--)
            host.Step(GameHost.FrameTime);
        return condition();
    }

    public static void StartRace(this GameHost host)
    {
        host.Do("press TapToStart");
        Assert.True(host.Until(() => GamePlayManager.Instance.isGameStarted, 10));
    }

    /// <summary>
    /// Releasing and then stepping one more frame makes the release take effect before the caller
    /// goes on.
    /// </summary>
    public static void HoldUntil(this GameHost host, Func<bool> condition, float seconds)
    {
        Input.SetMouseButton(true);
        host.Until(condition, seconds);
        Input.SetMouseButton(false);
        host.Step(GameHost.FrameTime);
    }

    public static string Text(string name) => Object.FindObjectsOfType<TMP_Text>().FirstOrDefault(t => t.name == name)?.text;

    /// <summary>
    /// Single throws unless exactly one UiPanelBase exists.
    /// </summary>
    public static string Panel() => Object.FindObjectsOfType<UiPanelBase>().Single().name;

    public static bool Shown(string name) => Object.FindObjectsOfType<Component>().Any(c => c.name == name);

    public static T Find<T>(string name) where T : Component => Object.FindObjectsOfType<T>().First(c => c.name == name);

    public static PlayerController Player => PlayerController.Instance;

    public static ActorControllerBase Actor(int index) => GamePlayManager.Instance.actors[index];
}
