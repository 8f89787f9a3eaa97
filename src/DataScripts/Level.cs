/*
 * Serializable level data: a Level holds its type, its id and an ordered list of stage ids, and
 * FirebaseLevels wraps a list of levels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace DataScripts
{
    [System.Serializable]
    public class FirebaseLevels
    {
        public List<Level> levels;

        public FirebaseLevels()
        {
            levels = new List<Level>();
        }
    }
    
    [System.Serializable]
    public class Level
    {
        public LevelType levelType;
        public int levelId = -1000000;
        public List<int> obstacleIds = new List<int>();
    }
}
