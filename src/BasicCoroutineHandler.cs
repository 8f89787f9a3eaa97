/*
 * Runs callbacks after a delay, after a condition, at the end of a frame, or on every frame for a
 * set time. Each method starts one coroutine on the scene instance and returns at once. Callers
 * reach that instance through Instance, which Awake sets, and the coroutines stop if the
 * instance's object is disabled or destroyed.
 */
using System;
using System.Collections;
using UnityEngine;

public class BasicCoroutineHandler : MonoBehaviour
{
    public static BasicCoroutineHandler Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// onUpdate gets the elapsed seconds each frame, then the full duration once before onComplete.
    /// </summary>
    public void UpdateForSeconds(float duration, Action<float> onUpdate, Action onComplete)
    {
        StartCoroutine(UpdateForSecondsRoutine(duration, onUpdate, onComplete));
    }

    public void WaitForSeconds(float seconds, Action action)
    {
        StartCoroutine(WaitForSecondsRoutine(seconds, action));
    }

    public void WaitForEndOfFrame(Action action)
    {
        StartCoroutine(WaitForEndOfFrameRoutine(action));
    }

    public void WaitUntil(Func<bool> condition, Action action)
    {
        StartCoroutine(WaitUntilRoutine(condition, action));
    }

    private IEnumerator UpdateForSecondsRoutine(float duration, Action<float> onUpdate, Action onComplete)
    {
        // The first onUpdate(0) runs in the calling frame. With duration 0 the loop is skipped,
        // and onUpdate(0) and onComplete run at once.
        float elapsed = 0;
        while (elapsed < duration)
        {
            onUpdate(elapsed);
            yield return null;
            elapsed += Time.deltaTime;
        }

        onUpdate(duration);
        onComplete?.Invoke();
    }

    private IEnumerator WaitForSecondsRoutine(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        // Runs on the frame the delay ends, which is scaled by Time.timeScale.
        action();
    }

    private IEnumerator WaitForEndOfFrameRoutine(Action action)
    {
        yield return new WaitForEndOfFrame();
        action();
    }

    private IEnumerator WaitUntilRoutine(Func<bool> condition, Action action)
    {
        yield return new WaitUntil(condition);
        action();
    }
}
