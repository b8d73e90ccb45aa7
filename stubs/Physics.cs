// Stand-in for Unity's orthographic camera and 2D ray casts: a ray at a point hits the enabled polygon
// colliders whose shape holds it. It is not Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private float? _aspect;

        public static Camera main =>
            StandIn.SceneObjects.Where(go => go.tag == "MainCamera" && go.activeInHierarchy)
                .Select(go => go.GetComponent<Camera>()).FirstOrDefault(camera => camera != null && camera.enabled);

        public float orthographicSize { get; set; } = 5f;

        public float aspect
        {
            get => _aspect ?? (float)Screen.width / Screen.height;
            set => _aspect = value;
        }

        private float UnitsPerPixel => orthographicSize * 2f / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position) => new Vector3(
            transform.position.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
            transform.position.y + (position.y - Screen.height / 2f) * UnitsPerPixel,
            position.z);

        public Vector3 WorldToScreenPoint(Vector3 position) => new Vector3(
            (position.x - transform.position.x) / UnitsPerPixel + Screen.width / 2f,
            (position.y - transform.position.y) / UnitsPerPixel + Screen.height / 2f,
            position.z - transform.position.z);
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        /// <summary>
        /// Any collider that is not a PolygonCollider2D is never hit in this stub, unlike Unity,
        /// where each 2D collider type tests its own shape.
        /// </summary>
        internal virtual bool OverlapPoint(Vector2 point) => false;
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];

        internal override bool OverlapPoint(Vector2 point)
        {
            bool inside = false;
            Vector2[] world = points.Select(p => (Vector2)transform.TransformPoint(p)).ToArray();
            for (int i = 0, j = world.Length - 1; i < world.Length; j = i++)
            {
                if ((world[i].y > point.y) != (world[j].y > point.y) &&
                    point.x < (world[j].x - world[i].x) * (point.y - world[i].y) / (world[j].y - world[i].y) + world[i].x)
                {
                    inside = !inside;
                }
            }

            return inside;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Direction and distance are ignored, so only colliders whose shape holds the origin point
        /// are hit, unlike Unity, which casts along the ray.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            var hits = new List<RaycastHit2D>();
            foreach (GameObject go in StandIn.SceneObjects.Where(go => go.activeInHierarchy))
            {
                hits.AddRange(go.GetComponents<Collider2D>().Where(c => c.enabled && c.OverlapPoint(origin))
                    .Select(c => new RaycastHit2D { collider = c }));
            }

            return hits.ToArray();
        }
    }
}
