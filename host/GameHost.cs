/*
 * Turns each text command given to Do into frame steps, a simulated mouse hold, a direct press, a
 * field entry, a key, a context-menu call or a snapshot. Every frame passes through Step, which
 * advances EngineLoop by FrameTime and then runs Report. Report compares the panels and visible
 * texts with _shownPanel and _shownTexts, the last printed state, and writes only what changed.
 * Show prints everything and leaves that state alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GameUI;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part for a player: steps frames of 1/60 s, turns typed actions into input and
/// prints the shown panel and the texts on screen when they change.
/// </summary>
public class GameHost
{
    /// <summary>
    /// Step rounds any duration to a whole count of these, so 0.5 s is 30 frames.
    /// </summary>
    public const float FrameTime = 1 / 60f;

    private readonly TextWriter _output;
    /// <summary>
    /// Holds the last printed text for each component seen at the latest Report. A component that
    /// stops being visible is dropped, so its text prints again when it returns.
    /// </summary>
    private readonly Dictionary<Component, string> _shownTexts = new Dictionary<Component, string>();
    private string _shownPanel = "";

    public GameHost(TextWriter output)
    {
        _output = output;
        SceneBuilder.Build();
    }

    /// <summary>
    /// Returns false only for quit. The split keeps at most three parts, with the last holding the
    /// rest of the line, so "type NicknameInput Big Bob" enters "Big Bob".
    /// </summary>
    public bool Do(string line)
    {
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
            return true;
        switch (parts[0])
        {
            case "wait":
                Step(Seconds(parts));
                break;
            case "hold":
                Hold(Seconds(parts));
                break;
            case "tap":
                // A one-frame hold gives one frame with the button down and one frame after
                // release.
                Hold(FrameTime);
                break;
            case "press":
                Press(parts.Length > 1 ? parts[1] : "");
                Step(FrameTime);
                break;
            case "type":
                var field = Find<TMP_InputField>(parts.Length > 1 ? parts[1] : "");
                if (field != null)
                {
                    field.text = parts.Length > 2 ? parts[2] : "";
                    // Assigning text does not raise onEndEdit, so it is invoked here to run the
                    // listeners that act on a confirmed entry.
                    field.onEndEdit.Invoke(field.text);
                }

                Step(FrameTime);
                break;
            case "key":
                // Key names match case-insensitively, so space and Space both work; an unknown
                // name still costs one frame.
                if (Enum.TryParse<KeyCode>(parts.Length > 1 ? parts[1] : "", true, out var key))
                    Input.PressKey(key);
                else
                    _output.WriteLine("unknown key");
                Step(FrameTime);
                break;
            case "show":
                Show();
                break;
            case "menu":
                RunMenuItem(parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? parts[2] : "");
                break;
            case "quit":
                return false;
            default:
                _output.WriteLine("unknown action: " + parts[0]);
                break;
        }

        return true;
    }

    /// <summary>
    /// Frames are max(1, round(seconds / FrameTime)): 1 s gives 60, 0.01 s rounds 0.6 to 1, and 0
    /// or less still gives 1. Reporting after each frame catches changes that last only a single
    /// frame.
    /// </summary>
    public void Step(float seconds)
    {
        for (int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)); frames > 0; frames--)
        {
            EngineLoop.Step(FrameTime);
            Report();
        }
    }

    /// <summary>
    /// One extra frame runs after release so the game sees it; hold 1 therefore runs 61 frames.
    /// </summary>
    private void Hold(float seconds)
    {
        Input.SetMouseButton(true);
        Step(seconds);
        Input.SetMouseButton(false);
        Step(FrameTime);
    }

    private static float Seconds(string[] parts) =>
        parts.Length > 1 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) ? seconds : 0;

    /// <summary>
    /// Takes the first active component with that GameObject name, and prints a notice and returns
    /// null when none matches.
    /// </summary>
    private T Find<T>(string name) where T : Component
    {
        var found = Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
        if (found == null)
            _output.WriteLine($"no {typeof(T).Name} named {name} on screen");
        return found;
    }

    /// <summary>
    /// Checks the component's own object first, then each ancestor up to the root, and returns true
    /// at the first CanvasGroup that passes the test.
    /// </summary>
    private static bool UnderGroup(Component component, Func<CanvasGroup, bool> test)
    {
        for (var t = component.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && test(group))
                return true;
        }

        return false;
    }

    /// <summary>
    /// A component takes input unless a CanvasGroup on its object or an ancestor is
    /// non-interactable or lets raycasts through.
    /// </summary>
    private static bool Interactable(Component component) => !UnderGroup(component, group => !group.interactable || !group.blocksRaycasts);

    private void Press(string name)
    {
        // Buttons are searched first, so a Button wins over an EventTrigger of the same name.
        Component target = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name) ??
                           (Component)Object.FindObjectsOfType<EventTrigger>().FirstOrDefault(t => t.name == name);
        if (target == null)
        {
            _output.WriteLine($"no button named {name} on screen");
            return;
        }

        if (!Interactable(target))
        {
            _output.WriteLine($"{name} does not take input now");
            return;
        }

        if (target is Button button)
            button.onClick.Invoke();
        else
        {
            // Only PointerDown entries run; the list is copied first so a callback that edits the
            // triggers cannot break the loop.
            foreach (var entry in ((EventTrigger)target).triggers.Where(e => e.eventID == EventTriggerType.PointerDown).ToList())
                entry.callback.Invoke(new BaseEventData());
        }
    }

    /// <summary>
    /// Runs the editor's context-menu item on an object of the scene, with the console showing what
    /// it prints, as it does outside play.
    /// </summary>
    private void RunMenuItem(string objectName, string item)
    {
        // Takes the first pairing of an active MonoBehaviour with that object name and an instance
        // method, public or not, whose ContextMenu text equals item; with no match, method is left
        // null.
        var (behaviour, method) = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.name == objectName)
            .SelectMany(b => b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == item).Select(m => (b, m)))
            .FirstOrDefault();
        if (method == null)
        {
            _output.WriteLine($"no menu item {item} on {objectName}");
            return;
        }

        var filter = Debug.unityLogger.filterLogType;
        // Program's Warning level hides plain logs, so the level is lowered here to let the item's
        // Debug.Log output show; finally restores it even if the call throws.
        Debug.unityLogger.filterLogType = LogType.Log;
        try
        {
            method.Invoke(behaviour, null);
        }
        finally
        {
            Debug.unityLogger.filterLogType = filter;
        }
    }

    /// <summary>
    /// Gives names such as "LoadingPanel + MainMenuUi + Store"; the Instance checks let this run
    /// before those managers exist.
    /// </summary>
    private static string PanelName()
    {
        var shown = new List<string>();
        if (Object.FindObjectOfType<LoadingPanel>() != null)
            shown.Add("LoadingPanel");
        shown.AddRange(Object.FindObjectsOfType<UiPanelBase>().Select(p => p.name));
        if (StoreManager.Instance != null && StoreManager.Instance.storePanel.activeInHierarchy)
            shown.Add("Store");
        if (UiManager.Instance != null && UiManager.Instance.rateUsPanel.activeInHierarchy)
            shown.Add("RateUs");
        return string.Join(" + ", shown);
    }

    /// <summary>
    /// Faded panels count as hidden: any text under a CanvasGroup with alpha 0 or less is dropped.
    /// </summary>
    private static IEnumerable<(Component component, string text)> VisibleTexts() =>
        Object.FindObjectsOfType<TMP_Text>().Select(t => ((Component)t, t.text))
            .Concat(Object.FindObjectsOfType<TMP_InputField>().Select(f => ((Component)f, f.text)))
            .Where(v => !UnderGroup(v.Item1, group => group.alpha <= 0));

    private void Report()
    {
        var panel = PanelName();
        if (panel != _shownPanel)
        {
            _shownPanel = panel;
            _output.WriteLine("panel: " + panel);
        }

        var visible = VisibleTexts().ToList();
        // The keys are copied to a list because removing entries while enumerating them would
        // throw.
        foreach (var component in _shownTexts.Keys.Except(visible.Select(v => v.component)).ToList())
            _shownTexts.Remove(component);
        foreach (var (component, text) in visible)
        {
            if (_shownTexts.TryGetValue(component, out var last) && last == text)
                continue;
            _shownTexts[component] = text;
            // Empty text is stored but not printed, so "Hi", then empty, then "Hi" again prints
            // twice.
            if (text != "")
                _output.WriteLine($"  {component.name}: {text}");
        }
    }

    private void Show()
    {
        _output.WriteLine("panel: " + PanelName());
        foreach (var (component, text) in VisibleTexts().Where(v => v.text != ""))
            _output.WriteLine($"  {component.name}: {text}");
        // The fill is added only when below 1, e.g. "LevelBar (0.40 filled)".
        var images = Object.FindObjectsOfType<UiPanelBase>().SelectMany(p => p.GetComponentsInChildren<Image>())
            .Select(i => i.fillAmount < 1 ? $"{i.name} ({i.fillAmount:0.00} filled)" : i.name);
        _output.WriteLine("  images: " + string.Join(", ", images));
        var bar = Object.FindObjectOfType<ProgressBarScript>();
        if (bar != null)
            _output.WriteLine($"  progress bar: {bar.filledBarParent.GetComponentsInChildren<Image>().Count(i => i.fillAmount >= 1)} of " +
                              $"{bar.emptyBarParent.childCount} stages filled");
        var player = PlayerController.Instance.playerData;
        _output.WriteLine($"  player: {player.name}, character {player.characterTypeId}, skin {player.skinTexture?.name} " +
                          $"(shirt {player.skinColor}), finish dance {player.finishAnimationId}");
        var buttons = Object.FindObjectsOfType<Button>().Where(Interactable).Select(b => b.name)
            .Concat(Object.FindObjectsOfType<EventTrigger>().Where(Interactable).Select(t => t.name));
        _output.WriteLine("  buttons: " + string.Join(", ", buttons));
    }
}
