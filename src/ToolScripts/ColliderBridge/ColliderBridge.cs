using System.Collections.Generic;
using UnityEngine;

namespace ToolScripts.ColliderBridge
{
    /// <summary>
    /// The class that forwards colliders' callbacks to the listener.
    /// <br/>
    /// You usually don't need to deal with that. 
    /// </summary>
    public class ColliderBridge : MonoBehaviour
    {
        /// <summary>
        /// One bridge per collider object. The list lets several listeners share it.
        /// </summary>
        public List<ColliderListener> _listeners = new List<ColliderListener>();

        public void AddListener(ColliderListener l)
        {
            _listeners.Add(l);
        }
        
        private void OnCollisionEnter(Collision collision)
        {
            foreach (var listener in _listeners)
            {
                // Unity's null check skips destroyed listeners still in the list.
                if(listener)
                    listener.OnCollisionEnter(collision);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            foreach (var listener in _listeners)
            {
                if(listener)
                    listener.OnTriggerEnter(other);
            }
        }
    }
}
