/*
 * Makes a road collapse piece by piece. Awake builds an AnimationScript with one move animation
 * for each child from index 3 on, dropping it 5 units in local space after a staggered delay, and
 * starts a small shake on each piece. StartFalling starts the animation once per reset and stores
 * the actor that triggered it. As each piece starts to drop, it stops shaking and onStageFallen
 * reports that piece and the stored actor. Level initialization calls ResetRoad, which rewinds the
 * animation, restarts the shakes and allows falling again.
 */
using System;
using System.Collections.Generic;
using DataScripts;
using ToolScripts;
using UnityEngine;

public class FallingRoadScript : MonoBehaviour
{
    private AnimationScript _animationScript;
    private ActorControllerBase _triggeredActor;

    private bool _startedToFall;

    public Action<GameObject, ActorControllerBase> onStageFallen;

    private void Awake()
    {
        _animationScript = gameObject.AddComponent<AnimationScript>();

        _animationScript.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0.2f), new Keyframe(1, 1, 2, 0));
        _animationScript.loopType = LoopType.Once;
        _animationScript.speedFactor = 1;
        _animationScript.autoStart = false;

        List<AnimationData> animations = new List<AnimationData>();
        // The first three children are never animated or shaken.
        for (int i = 3; i < transform.childCount; i++)
        {
            GameObject roadPart = transform.GetChild(i).gameObject;
            roadPart.AddComponent<Shake>().ShakeTrigger(0.005f);

            // The delay is 0.45 + 0.2 per piece: child 3 starts at 0.45 s, child 4 at 0.65 s and
            // child 5 at 0.85 s.
            AnimationData animationData = new AnimationData
            {
                transform = roadPart.transform,
                localSpace = true,
                startValue = new Vector3(0f, 0f, 0f),
                destValue = new Vector3(0f, -5.0f, 0f),
                useDestValueAsDelta = true,
                animationType = AnimationType.Move,
                delayOnStart = (i - 3) * 0.2f + 0.45f,
                onAnimationStarted = () =>
                {
                    roadPart.GetComponent<Shake>().StopShaking();
                    // _triggeredActor is read when the piece starts, so it reports the actor
                    // passed to the latest StartFalling.
                    onStageFallen?.Invoke(roadPart, _triggeredActor);
                }
            };
            animations.Add(animationData);
        }

        _animationScript.animations = animations;
    }

    void Start()
    {
        GamePlayManager.Instance.onLevelInitialized += OnLevelInitialized;
    }

    private void OnDestroy()
    {
        GamePlayManager.Instance.onLevelInitialized -= OnLevelInitialized;
    }

    private void OnLevelInitialized(Level level)
    {
        ResetRoad();
    }

    public void StartFalling(ActorControllerBase triggeredActor)
    {
        // Further triggers do nothing until ResetRoad clears the flag.
        if (_startedToFall)
        {
            return;
        }

        _triggeredActor = triggeredActor;
        _animationScript.StartAnimation();
        _startedToFall = true;
    }

    public void ResetRoad()
    {
        _animationScript.ResetAnimation();
        for (int i = 3; i < transform.childCount; i++)
        {
            // Shake is added in Awake to each child from index 3 on, so only those children are
            // restarted here.
            transform.GetChild(i).gameObject.GetComponent<Shake>().ShakeTrigger(0.005f);
        }

        _startedToFall = false;
    }
}
