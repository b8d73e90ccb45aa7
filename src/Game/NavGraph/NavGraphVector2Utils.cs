/*
 * Vector2 helpers for finding the position of a point along a segment and for rotating a vector.
 */
using UnityEngine;

namespace Belmera.Game.NavGraph
{
    public static class Vector2Utils
    {
        public static float InverseLerp(Vector2 a, Vector2 b, Vector2 value)
        {
            Vector2 AB = b - a;
            Vector2 AV = value - a;
            // Example: a (0,0), b (4,0) and value (1,3) give 4/16 = 0.25; the result is not
            // clamped, so points past b give more than 1.
            return Vector2.Dot(AV, AB) / Vector2.Dot(AB, AB);
        }

        /// <summary>
        /// Rotates counterclockwise by the given degrees.
        /// </summary>
        public static Vector2 Rotate(this Vector2 v, float degrees)
        {
            float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
            float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);
            
            float tx = v.x;
            float ty = v.y;
            v.x = (cos * tx) - (sin * ty);
            v.y = (sin * tx) + (cos * ty);
            return v;
        }
    }
}
