/*
 * Collects collision-enter and trigger-enter events from this object and its children into
 * delegate fields. In Awake it finds the colliders and makes sure each collider's object has a
 * ColliderBridge, then registers with it. The bridges call OnCollisionEnter and OnTriggerEnter
 * here, which invoke the matching delegates. Only enter events reach the delegates here.
 */
using UnityEngine;

namespace ToolScripts.ColliderBridge
{
    public class ColliderListener : MonoBehaviour
    {
        public CollisionDelegate onCollisionEnter;
        public CollisionDelegate onCollisionStay;
        public CollisionDelegate onCollisionExit;

        public TriggerDelegate onTriggerEnter;
        public TriggerDelegate onTriggerStay;
        public TriggerDelegate onTriggerExit;

        public Collider[] colliders;

        private void Awake()
        {
            // Includes colliders on this object and inactive-free children, found once; colliders
            // added later are not bridged.
            colliders = GetComponentsInChildren<Collider>();
            foreach (var c in colliders)
            {
                var bridge = c.gameObject.GetComponent<ColliderBridge>();
                if (!bridge)
                {
                    bridge = c.gameObject.AddComponent<ColliderBridge>();
                }

                // A collider shared by several listeners gets one bridge that holds all of them.
                bridge.AddListener(this);
            }
        }

        public void OnCollisionEnter(Collision collision)
        {
            onCollisionEnter?.Invoke(collision);
        }

        public void OnTriggerEnter(Collider other)
        {
            onTriggerEnter?.Invoke(other);
        }
    }
}
