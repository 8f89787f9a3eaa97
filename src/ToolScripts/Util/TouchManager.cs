/*
 * Relays mouse button 0 to touch-style callbacks with the pointer's screen position in pixels:
 * Update calls onTouchBegan on the press frame, onTouchMoved, and onTouchEnded on release.
 * Subscribers reach the component through Instance, which each Awake overwrites.
 */
using System;
using UnityEngine;

namespace ToolScripts.Util
{
    public class TouchInput
    {
        public Vector3 position;
    }

    /// <summary>
    /// Reads mouse button 0. onTouchMoved fires on every held frame, the press frame included.
    /// </summary>
    public class TouchManager : MonoBehaviour
    {
        public static TouchManager Instance { get; private set; }

        public Action<TouchInput> onTouchBegan, onTouchMoved, onTouchEnded;

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            // Each callback gets a new TouchInput, so a listener may keep it.
            if (Input.GetMouseButtonDown(0))
                onTouchBegan?.Invoke(new TouchInput { position = Input.mousePosition });

            if (Input.GetMouseButton(0))
                onTouchMoved?.Invoke(new TouchInput { position = Input.mousePosition });

            if (Input.GetMouseButtonUp(0))
                onTouchEnded?.Invoke(new TouchInput { position = Input.mousePosition });
        }
    }
}
