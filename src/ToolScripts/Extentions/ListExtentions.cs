/*
 * List helpers built on UnityEngine.Random.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ToolScripts.Extentions
{
    public static class ListExtentions
    {
        public static T RandomItem<T>(this List<T> list)
        {
            // The int overload of Random.Range excludes the maximum, so any index can be picked.
            return list[Random.Range(0, list.Count)];
        }
        
        public static T LastItem<T>(this List<T> list)
        {
            return list[list.Count-1];
        }
        
        /// <summary>
        /// Shuffles in place by Fisher–Yates swaps. It returns assignments, where entry j is the
        /// original index of the item now at j, so callers can map new positions back.
        /// </summary>
        public static List<int> Shuffle<T>(this IList<T> list)  
        {  
            var assignments = new List<int>();
            var n = list.Count;

            for (int i = 0; i < list.Count; i++)
            {
                assignments.Add(i);
            }

            while (n > 1) 
            {
                n--;
                int k = Random.Range(0, n+1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
                
                // The index list gets the same swap, keeping it in step with the items.
                var assignValue = assignments[n];
                assignments[n] = assignments[k];
                assignments[k] = assignValue;
            }

            return assignments;
        }
    }
}
