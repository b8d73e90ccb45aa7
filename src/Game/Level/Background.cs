/*
 * Makes this object a priority-zero level mouse handler and, on enable, gives it a trigger polygon
 * collider.
 */
using UnityEngine;

namespace Belmera.Game.Level
{
    public class Background : MonoBehaviour, IOnLevelMouseHandler
    {
        public int GetMouseHandlerPriority()
        {
            return 0;
        }

        private void OnEnable()
        {
            PolygonCollider2D polygonCollider = GetComponent<PolygonCollider2D>();
            // Reuses an attached collider, so repeated enables add at most one.
            if (polygonCollider == null)
            {
                polygonCollider = gameObject.AddComponent<PolygonCollider2D>();
            }
            polygonCollider.isTrigger = true;
        }
    }
}
