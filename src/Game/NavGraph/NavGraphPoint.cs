/*
 * Describes a circle, given as a center offset and a radius. The circle is registered with
 * NavGraph while it is enabled. On registration the graph fills AffectedEdges with the 0 to 1
 * positions where the circle crosses each edge. If the point is an obstacle, those positions also
 * block the edges. A moved transform causes a removal and a re-add, so the intersections follow
 * the point.
 */
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.NavGraph
{
    public class NavGraphPoint : MonoBehaviour
    {
        [SerializeField]
        private Vector2 _center;

        [SerializeField]
        private float _radius;

        /// <summary>
        /// Marks the circle's crossings as blockers on the edges; otherwise they are only recorded.
        /// </summary>
        [SerializeField]
        private bool _obstacle;

        /// <summary>
        ///     Key edge index, value edges intersections positions. Array size is 2.
        /// </summary>
        private Dictionary<int, float[]> _affectedEdges;

        //*************************************************
        // IO edit-mode
        //*************************************************

        public float Radius
        {
            get { return _radius; }
        }

        public bool Obstacle
        {
            get { return _obstacle; }
        }

        public Dictionary<int, float[]> AffectedEdges
        {
            get { return _affectedEdges; }
        }

        public Vector2 Center
        {
            get { return _center; }
        }

        //*************************************************
        // IO runtime
        //*************************************************

        private void Awake()
        {
            // Awake runs before OnEnable, so the dictionary exists when the graph fills it.
            _affectedEdges = new Dictionary<int, float[]>();
        }

        private void OnEnable()
        {
            // The null-conditional skips registration when no graph instance exists.
            SceneSingleton<NavGraph>.Instance?.AddPoint(this);
        }

        private void OnDisable()
        {
            SceneSingleton<NavGraph>.Instance?.RemovePoint(this);
        }

        private void Update()
        {
            if (!transform.hasChanged)
            {
                return;
            }

            // Reset so that the point registers again only after the next move.
            transform.hasChanged = false;
            // Removal comes first so that the old intersections and obstacle positions are cleared
            // before new ones are computed.
            OnDisable();
            OnEnable();
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = _obstacle ? NavGraphSettings.Instance.ObstacleGizmoPointColor : NavGraphSettings.Instance.PointGizmoColor;
            Gizmos.DrawWireSphere((Vector2)transform.position + _center, _radius);
        }
    }
}
