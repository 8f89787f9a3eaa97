/*
 * Rebuilds the track as a scene-wide singleton. CreateLevel destroys the previous stage instances,
 * creates one stage per obstacle id as children of this object, marks the last stage final and
 * records CurrentLevel, which the controllers read every frame. TotalLevelLength adds up all stage
 * spline lengths again on each read.
 */
using System.Collections.Generic;
using DataScripts;
using UnityEngine;

/// <summary>
/// Builds a level from the stage prefabs, each stage starting where the previous one ends.
/// </summary>
public class LevelManager : MonoBehaviour
{
    public static LevelManager Instance;

    private readonly List<StageScript> _stages = new List<StageScript>();

    public Level CurrentLevel { get; private set; }

    public float TotalLevelLength
    {
        get
        {
            float length = 0;
            foreach (var stage in _stages)
            {
                length += stage.StageLength;
            }

            return length;
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    public void CreateLevel(Level level)
    {
        foreach (var stage in _stages)
        {
            // Destroy takes effect at the end of the frame; the list is cleared at once, so the
            // old stages are no longer reachable here.
            Destroy(stage.gameObject);
        }

        _stages.Clear();

        var prefabs = level.levelType == LevelType.BonusLevel
            ? GamePlayManager.Instance.bonusStages
            : GamePlayManager.Instance.stages;
        var position = transform.position;
        var rotation = transform.rotation;
        foreach (var obstacleId in level.obstacleIds)
        {
            // Takes the first prefab whose stageId matches. Every id needs a matching prefab, and
            // a repeated id builds the same stage again.
            var prefab = prefabs.Find(stage => stage.stageId == obstacleId);
            var newStage = Instantiate(prefab, position, rotation, transform);
            _stages.Add(newStage);

            // The next stage starts at this spline's end point and faces along its end direction.
            var end = newStage.splineComputer.Evaluate(1);
            position = end.position;
            rotation = Quaternion.LookRotation(end.direction);
        }

        // Needs at least one obstacle id, or the list is empty here.
        _stages[_stages.Count - 1].finalStage = true;
        CurrentLevel = level;
    }

    public StageScript GetStage(int index) => _stages[index];

    public List<StageScript> GetAllStages() => _stages;
}
