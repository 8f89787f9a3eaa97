/*
 * Callback signatures taking a Collision, or the other Collider for triggers.
 */
using UnityEngine;

namespace ToolScripts.ColliderBridge
{
    public delegate void CollisionDelegate(Collision collision);

    public delegate void TriggerDelegate(Collider other);
}
