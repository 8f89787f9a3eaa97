/*
 * Fires cannon balls and shows a crack sprite where each one lands. Start records each ball's
 * start position and Rigidbody. The cannon animation's step callback then relaunches a ball from
 * its start and flags it as fired, and FixedUpdate pulls fired balls down with a large extra
 * force. Update finds the frame a ball drops through its radius height near the center line and
 * places and restarts that ball's crack fade. Balls, crack sprites and all the per-ball lists are
 * matched by index, so ball i needs crack sprite i.
 */
using System.Collections.Generic;
using ToolScripts;
using UnityEngine;

public class CannonScript : MonoBehaviour
{
    public AnimationScript cannonAnimation;
    public List<GameObject> balls;
    public List<SpriteRenderer> crackSprites;

    private readonly List<Vector3> _ballsDefaultPositions = new List<Vector3>();
    private readonly List<Rigidbody> _ballsRigidbodies = new List<Rigidbody>();
    private readonly List<bool> _ballFired = new List<bool>();

    private readonly List<float> _crackSpritesAnimSteps = new List<float>();

    private readonly List<float> _ballsPreviousYPosition = new List<float>();
    private float _ballRadius;

    void Awake()
    {
        for (int i = 0; i < crackSprites.Count; i++)
        {
            // -1 marks a crack fade as idle, and UpdateCrackSprites skips any step below 0 or at
            // 1.
            _crackSpritesAnimSteps.Add(-1f);
        }

        // The first ball's collider radius is used for every ball in the landing test, so balls
        // must not be empty.
        _ballRadius = balls[0].GetComponent<SphereCollider>().radius;
    }

    void Start()
    {
        foreach (GameObject ball in balls)
        {
            var ballDefaultPosition = ball.transform.position;
            _ballsDefaultPositions.Add(ballDefaultPosition);
            _ballsPreviousYPosition.Add(ballDefaultPosition.y);
            _ballsRigidbodies.Add(ball.GetComponent<Rigidbody>());
            _ballFired.Add(false);
        }

        // The callback index selects which ball is relaunched and which start position it returns
        // to.
        cannonAnimation.OnAnimationStep(0.45f, index =>
        {
            var ball = balls[index];
            var rigidBody = ball.GetComponent<Rigidbody>();
            _ballFired[index] = true;
            ball.transform.position = _ballsDefaultPositions[index];
            // Replaces the current velocity with 3 upward plus 3 along the ball's facing.
            rigidBody.velocity = Vector3.up * 3 + ball.transform.forward * 3;
        });
    }

    private void FixedUpdate()
    {
        for (int i = 0; i < _ballsRigidbodies.Count; i++)
        {
            if (_ballFired[i])
            {
                // Every fired ball gets this downward force on each physics step.
                _ballsRigidbodies[i].AddForce(Vector3.down * 9800);
            }
        }
    }

    void Update()
    {
        UpdateCrackSprites();

        for (int i = 0; i < balls.Count; i++)
        {
            var ball = balls[i];
            var ballTransform = ball.transform;
            // A landing is the frame local y falls from above the radius to below it while local x
            // is within 0.3 of the center, so a ball falling outside that band leaves no crack.
            if (ballTransform.localPosition.y < _ballRadius &&
                _ballsPreviousYPosition[i] > _ballRadius &&
                Mathf.Abs(ballTransform.localPosition.x) < 0.3f)
            {
                var crackSpritePosition = crackSprites[i].transform.position;
                var ballCrackPosition = ballTransform.position;
                // Only x and z follow the ball, and the sprite keeps its own height.
                ballCrackPosition.y = crackSpritePosition.y;
                crackSprites[i].transform.position = ballCrackPosition;
                // Setting the step to 0 restarts the fade even if one was already running.
                _crackSpritesAnimSteps[i] = 0f;
            }

            // Stored every frame so the next frame can detect the downward crossing.
            _ballsPreviousYPosition[i] = ballTransform.localPosition.y;
        }
    }

    private void UpdateCrackSprites()
    {
        for (int i = 0; i < crackSprites.Count; i++)
        {
            var crackSpriteAnimStep = _crackSpritesAnimSteps[i];
            if (crackSpriteAnimStep < 0f || crackSpriteAnimStep >= 1f)
            {
                continue;
            }

            // Advancing at 0.75 per second, a fade lasts about 1.33 seconds and stops being
            // updated once it reaches 1.
            crackSpriteAnimStep = Mathf.Clamp(crackSpriteAnimStep + Time.deltaTime * 0.75f, 0f, 1f);
            SpriteRenderer crackSprite = crackSprites[i];
            var color = Color.white;
            // The alpha is 2 − 2t, so t = 0 gives 2, t = 0.5 gives 1 and t = 1 gives 0; alpha
            // drops below 1 only in the second half of the run.
            color.a = 1f + Mathf.Lerp(1f, -1f, crackSpriteAnimStep);
            crackSprite.color = color;
            _crackSpritesAnimSteps[i] = crackSpriteAnimStep;
        }
    }
}
