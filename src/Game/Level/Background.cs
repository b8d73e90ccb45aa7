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
            PolygonCollider2D posColl = GetComponent<PolygonCollider2D>();
            if (posColl == null)
            {
                posColl = gameObject.AddComponent<PolygonCollider2D>();
            }
            posColl.isTrigger = true;
        }
    }
}
