/*
 * Wraps Unity's Debug logging and line drawing behind a flag given to the constructor, so each
 * call does nothing unless the instance was built with showDebug true. Log levels are kept as they
 * are, and DrawLine without a color draws white.
 */
using UnityEngine;

namespace GalteRia.Common.Scripts
{
    public class DeBug
    {
        /// <summary>
        /// Only the constructor sets this, so an instance's on or off state is fixed for its
        /// lifetime, and a changed ShowDebug needs a new instance.
        /// </summary>
        private bool showDebug;
        
        public DeBug(bool showDebug)
        {
            this.showDebug = showDebug;
        }

        public void Log(string message)
        {
            if (showDebug)
            {
                Debug.Log(message);
            }
        }

        public void LogWarning(string message)
        {
            if (showDebug)
            {
                Debug.LogWarning(message);
            }
        }

        public void LogError(string message)
        {
            if (showDebug)
            {
                Debug.LogError(message);
            }
        }

        public void DrawLine(Vector3 start, Vector3 end)
        {
            if (showDebug)
            {
                Debug.DrawLine(start, end, Color.white);
            }
        }

        public void DrawLine(Vector3 start, Vector3 end , Color color)
        {
            if (showDebug)
            {
                Debug.DrawLine(start, end, color);
            }
        }
    }
}
