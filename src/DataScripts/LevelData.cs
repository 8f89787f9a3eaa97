/*
 * A ScriptableObject asset that holds three pregenerated sets of 100 levels each, built by
 * GenerateLevelData from the stages registered on GamePlayManager. Each level is a list of stage
 * ids: two stages, three stages, or a random choice of two or three. GetNewStageIdForLevel picks
 * random stages but rejects a turn in the same direction as the previous turn.
 * ShuffleStagesInLevel then swaps the first stage with a later stage of the same direction.
 * GeneratedLevels copies the list chosen by FirebaseController.StageCountInLevel, and any value
 * other than 2 or 3 selects the mixed set.
 */
using System.Collections.Generic;
using ToolScripts.Extentions;
using UnityEngine;

namespace DataScripts
{
    [CreateAssetMenu(fileName = "LevelData", menuName = "Level/CreateData", order = 1)]
    public class LevelData : ScriptableObject
    {
        [SerializeField]
        private List<Level> generatedLevelsWith2Stages;
        [SerializeField]
        private List<Level> generatedLevelsWith3Stages;
        [SerializeField]
        private List<Level> generatedLevelsWith2and3Stages;
        
        /// <summary>
        /// Returns a new list on each access, so callers can reorder it without changing the asset;
        /// the Level objects inside are still shared.
        /// </summary>
        public List<Level> GeneratedLevels => new List<Level>(FirebaseController.StageCountInLevel == 2 ? 
            generatedLevelsWith2Stages : (FirebaseController.StageCountInLevel == 3 ?
            generatedLevelsWith3Stages : generatedLevelsWith2and3Stages));

        public void GenerateLevelData()
        {
            Debug.Log("Generating Level Data");

            // Replaces the lists rather than adding to them, so running this again discards
            // earlier results.
            generatedLevelsWith2Stages = new List<Level>();
            generatedLevelsWith3Stages = new List<Level>();
            generatedLevelsWith2and3Stages = new List<Level>();

            var allStages = GamePlayManager.Instance.stages;
            for (var i = 0; i < 100; i++)
            {
                // The three levels made in one iteration share the same levelId, from 0 to 99.
                var levelId = i;
                Debug.Log("--------New Level Data Creating--------");
                var stageIdsWith2Stages = AddStageUntilLevelLengthCompleted(2);
                ShuffleStagesInLevel(stageIdsWith2Stages);
                var levelWith2Stages = new Level()
                {
                    levelId = levelId,
                    obstacleIds = stageIdsWith2Stages
                };

                var stageIdsWith3Stages = AddStageUntilLevelLengthCompleted(3);
                ShuffleStagesInLevel(stageIdsWith3Stages);
                var levelWith3Stages = new Level()
                {
                    levelId = levelId,
                    obstacleIds = stageIdsWith3Stages
                };
                
                // Random.Range(0, 2) returns 0 or 1, giving an equal chance of 3 or 2 stages.
                var stageWith2and3StageCount = AddStageUntilLevelLengthCompleted(Random.Range(0, 2) == 0 ? 3 : 2);
                ShuffleStagesInLevel(stageWith2and3StageCount);
                var levelWith2and3Stages = new Level()
                {
                    levelId = levelId,
                    obstacleIds = stageWith2and3StageCount
                };
                
                generatedLevelsWith2Stages.Add(levelWith2Stages);
                generatedLevelsWith3Stages.Add(levelWith3Stages);
                generatedLevelsWith2and3Stages.Add(levelWith2and3Stages);

                Debug.Log("\n --------END OF LEVEL--------");
            }
            
            List<int> AddStageUntilLevelLengthCompleted(int stageCount)
            {
                var stageIds = new List<int>();
                // Starting from Straight lets the first stage turn either way.
                var lastStageDirection = StageScript.StageDirection.Straight;
                for (var i = 0; i < stageCount; i++)
                {
                    var stageId = GetNewStageIdForLevel(ref lastStageDirection);
                    stageIds.Add(stageId);
                }

                return stageIds;
            }

            void ShuffleStagesInLevel(List<int> obstacleIds)
            {
                // Visits at most two positions, limited to the first half of the list. For 2 or 3
                // stages, Count/2 is 1, so only index 0 is examined.
                for (var i = 0; i < obstacleIds.Count/2 && i < 2; i++)
                {
                    var stageId = obstacleIds[i];
                    var currentStageInLevel = allStages.Find(stg => stg.stageId == stageId);
                    for (var j = i+1; j < obstacleIds.Count; j++)
                    {
                        var otherStageId = obstacleIds[j];
                        var otherStageInLevel = allStages.Find(stg => stg.stageId == otherStageId);

                        // Swaps with the first later stage of the same direction; for example,
                        // [A,B,C] where A and C share a direction becomes [C,B,A].
                        if (currentStageInLevel.stageDirection == otherStageInLevel.stageDirection)
                        {
                            obstacleIds[i] = otherStageId;
                            obstacleIds[j] = stageId;
                            break;
                        }
                    }
                }
            }
        }

        private static int GetNewStageIdForLevel(ref StageScript.StageDirection lastStageDirection)
        {
            int stageId;
            var allStages = GamePlayManager.Instance.stages;
            StageScript.StageDirection stageDirection;
            // Draws again while the stage turns the same way as the last turning stage; a Straight
            // stage is always accepted.
            do
            {
                var stage = allStages.RandomItem();
                stageId = stage.stageId;
                stageDirection = stage.stageDirection;
            } while (stageDirection != StageScript.StageDirection.Straight &&
                     lastStageDirection == stageDirection);

            // Straight stages leave lastStageDirection unchanged, so a turn that follows straights
            // is still compared with the previous turn.
            if (stageDirection != StageScript.StageDirection.Straight)
            {
                lastStageDirection = stageDirection;
            }

            return stageId;
        }
    }
}
