/*
 * Marks a pooled object with a runtime-only reference to its spawner.
 */
using System;
using UnityEngine;

namespace ToolScripts
{
    public class PoolObjectFlag : MonoBehaviour
    {
        [NonSerialized] public GameObject Spawner;
    }
}
