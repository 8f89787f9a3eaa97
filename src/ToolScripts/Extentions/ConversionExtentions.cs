using UnityEngine;

namespace ToolScripts.Extentions
{
    public static class ConversionExtentions
    {
        /// <summary>
        /// Return canvas position of given screen position.
        /// RenderMode should be ScreenSpaceCamera, other render modes not supported yet!
        /// </summary> 
        /// <param name="screenPosition">Screen position where we need to know the canvas position</param>
        /// <param name="canvas">Canvas we want to get the position on</param>
        /// <returns>Canvas position in world space</returns>
        public static Vector2 ScreenToCanvasPosition(this Vector2 screenPosition, Canvas canvas)
        {
            if (canvas.renderMode != RenderMode.ScreenSpaceCamera)
            {
                Debug.LogError("RenderMode should be ScreenSpaceCamera. Other render modes not supported yet!");
                return Vector2.zero;
            }
            
            // Result is in canvas units relative to the canvas centre. For example, a 1080×1920
            // screen and canvas with point (1080,960) give ratio (1,0.5) and result (540,0).
            Vector2 screenSize = new Vector2(Screen.width, Screen.height);

            Vector2 screenPositionRatio = new Vector2(screenPosition.x / screenSize.x, screenPosition.y / screenSize.y);

            // sizeDelta is taken as the full canvas size.
            Vector2 canvasSize = canvas.GetComponent<RectTransform>().sizeDelta;

            Vector2 canvasPosition = new Vector2(canvasSize.x * (screenPositionRatio.x - 0.5f),
                canvasSize.y * (screenPositionRatio.y - 0.5f));

            return canvasPosition;
        }
        
        /// <summary>
        /// Counter-clockwise for positive degrees. For example, (1,0) by 90 gives (0,1).
        /// </summary>
        public static Vector2 Rotate(this Vector2 v, float degrees) {
            float radians = degrees * Mathf.Deg2Rad;
            float sin = Mathf.Sin(radians);
            float cos = Mathf.Cos(radians);
            float tx = v.x;
            float ty = v.y;
            return new Vector2(cos * tx - sin * ty, sin * tx + cos * ty);
        }

        public static Vector3 Rotate(this Vector3 v, float degrees, Vector3 axis)
        {
            return Quaternion.AngleAxis(degrees, axis) * v;
        }

        /// <summary>
        /// Projection of A onto B. For example, A (2,3,0) onto B (1,0,0) gives (2,0,0). B must be
        /// non-zero.
        /// </summary>
        public static Vector3 ProjectedVector(this Vector3 A, Vector3 B)
        {
            return Vector3.Dot(B, A) * B / (B.sqrMagnitude);
        }
    }
}
