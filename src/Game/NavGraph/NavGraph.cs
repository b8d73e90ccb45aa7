using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Belmera.Game.NavGraph
{
    /// <summary>
    /// Plain 2D segment maths, used to snap agents onto graph edges.
    /// </summary>
    public static class Vector2Projection
    {
        /// <summary>
        ///     Project point on line segment and return the projection.
        /// </summary>
        public static Vector2 ProjectOnLineSegment(this Vector2 point, Vector2 linePoint1, Vector2 linePoint2)
        {
            Vector2 e1 = linePoint2 - linePoint1;
            Vector2 e2 = point - linePoint1;

            // normalize
            Vector2 eNormalized = e1.normalized;
            Vector2 projectionPoint = linePoint1 + (eNormalized * Vector2.Dot(e2, eNormalized));

            // A non-positive dot product puts the foot of the projection before linePoint1, so it
            // clamps to that end. A zero-length segment also lands here and returns linePoint1.
            if (Vector2.Dot(e2, e1) <= 0)
            {
                return linePoint1;
            }
            // The dot product divided by the squared length is the fraction along the segment, so
            // this keeps it at or below 1. For example, with ends (0,0) and (2,0) and point (3,1),
            // the dot product is 6 and the squared length is 4, so it clamps to linePoint2.
            if(Vector2.Dot(e2, e1) <= e1.sqrMagnitude)
            {
                return projectionPoint;
            }
            return linePoint2;
        }
    }

    /// <summary>
    /// Path search runs over edges rather than vertices. Positions along an edge are fractions in
    /// [0,1] from Vertex1 towards Vertex2, and -1 marks an empty slot.
    /// </summary>
    public class NavGraph : SceneSingleton<NavGraph>
    {
        /// <summary>
        /// Cost added for crossing an edge with obstacles when obstacles are ignored. GetPath reads
        /// any total below it as a route that crossed no blocked edge, so unblocked routes must
        /// stay shorter than this.
        /// </summary>
        private const float BlockerDistance = 1000f;

        [SerializeField]
        private Vector2[] _vertices;

        [SerializeField]
        private Edge[] _edges;

        /// <summary>
        ///     Distance to start point.
        /// </summary>
        private float[] _distances;

        /// <summary>
        ///     Visited edges.
        /// </summary>
        private bool[] _edgeVisited;

        /// <summary>
        ///     Edge from
        /// </summary>
        private int[] _edgeOrigin;

        private int[] _edgeOriginVertex;

        //*************************************************
        // Init
        //*************************************************

        protected override void Init()
        {
            // Scratch arrays shared by every GetPath call and sized once, so _edges must not
            // change after Init.
            _distances = new float[_edges.Length];
            _edgeVisited = new bool[_edges.Length];
            _edgeOrigin = new int[_edges.Length];
            _edgeOriginVertex = new int[_edges.Length];

            for (int i = 0; i < _edges.Length; ++i)
            {
                // Creates each edge's obstacle list. HasObstacles and the obstacle methods fail
                // before this runs.
                _edges[i].Init();
            }
        }

        /// <summary>
        /// Undoes AddPoint by removing exactly the positions it recorded. The record is cleared
        /// even for non-obstacle points, so the next AddPoint starts empty.
        /// </summary>
        public void RemovePoint(NavGraphPoint point)
        {
            if (point.Obstacle)
            {
                foreach (KeyValuePair<int, float[]> pair in point.AffectedEdges)
                {
                    _edges[pair.Key].RemoveObstacle(pair.Value);
                }

                SceneSingleton<EventManager>.Instance?.DispatchEvent(new NavGraphEvent(NavGraphEventType.BlockersUpdated, this));
            }

            point.AffectedEdges.Clear();
        }

        /// <summary>
        /// Intersects the point's circle with every edge and stores the crossings, as edge
        /// fractions, in point.AffectedEdges. Obstacle points also register those crossings on the
        /// edges.
        /// </summary>
        public void AddPoint(NavGraphPoint point)
        {
            // The circle centre is the world position plus the local Center offset.
            Vector2 center = point.transform.position;
            center += point.Center;
            float radius = point.Radius;

            for (int i = 0; i < _edges.Length; ++i)
            {
                bool intersects = false;

                Edge edge = _edges[i];
                Vector2 edgeVertex1 = _vertices[edge.Vertex1];
                Vector2 edgeVertex2 = _vertices[edge.Vertex2];
                Vector2 edgeCenter = center;

                // a vertical edge has no line equation: solve it with x and y swapped, which keeps the positions on the edge
                if (edgeVertex1.x == edgeVertex2.x)
                {
                    edgeVertex1 = new Vector2(edgeVertex1.y, edgeVertex1.x);
                    edgeVertex2 = new Vector2(edgeVertex2.y, edgeVertex2.x);
                    edgeCenter = new Vector2(center.y, center.x);
                }

                // get a and b from line equation y = a * x + b
                float a = (edgeVertex2.y - edgeVertex1.y) / (edgeVertex2.x - edgeVertex1.x);
                float b = (edgeVertex1.y - (a * edgeVertex1.x));

                // a1 = 1 + a^2;
                float a1 = 1f + a * a;

                // b1 = 2 * a * b = 2 * a * (edge.Vertex1.y - a * edge.Vertex1.x) = 2 * a * edge.Vertex1.y - 2 * a^2 * edge.Vertex1.x
                // b1 -= 2 * circle.x + 2 * a * circle.y = 2 * a * edge.Vertex1.y - 2 * a^2 * edge.Vertex1.x - 2 * circle.x - 2 * a * circle.y ;
                float b1 = 2f * a * b - 2 * edgeCenter.x - 2 * a * edgeCenter.y;

                // c1 = circle.x^2 + b^2 + circle.y^2 - 2 * b * circle.y - radius^2
                // c1 = circle.x^2 + (edge.Vertex1.y - a * edge.Vertex1.x)^2 + circle.y^2 - 2 * (edge.Vertex1.y - a * edge.Vertex1.x) * circle.y - radius^2
                float c1 = edgeCenter.x * edgeCenter.x + b * b + edgeCenter.y * edgeCenter.y - 2 * b * edgeCenter.y - radius * radius;

                // Discriminant of a1*x^2 + b1*x + c1 = 0; a negative value means the line misses
                // the circle. For example, an edge from (0,0) to (4,0) with a circle at (2,0) of
                // radius 1 gives a=0, b=0, a1=1, b1=-4, c1=3 and D=4. The roots are x=3 and x=1,
                // stored as 0.75 and 0.25.
                float D = b1 * b1 - 4 * a1 * c1;

                if (D >= 0)
                {
                    // The bounds check keeps only crossings inside the segment, ends included, not
                    // the whole infinite line.
                    float minX = Mathf.Min(edgeVertex1.x, edgeVertex2.x);
                    float minY = Mathf.Min(edgeVertex1.y, edgeVertex2.y);

                    float maxX = Mathf.Max(edgeVertex1.x, edgeVertex2.x);
                    float maxY = Mathf.Max(edgeVertex1.y, edgeVertex2.y);

                    // In the tangent case only slot 1 is filled and slot 0 stays -1.
                    if (Math.Abs(D) < float.Epsilon)
                    {
                        float onePointX = -b1 / (2 * a1);
                        float onePointY = a * onePointX + b;
                        if (onePointX >= minX && onePointX <= maxX && onePointY >= minY && onePointY <= maxY)
                        {
                            intersects = true;
                            AddEdgeIntersectionsToPoint(point, i, 1, Vector2Utils.InverseLerp(edgeVertex1, edgeVertex2, new Vector2(onePointX, onePointY)));
                        }
                    }
                    else
                    {
                        float DSqrt = Mathf.Sqrt(D);

                        float firstPointX = (-b1 + DSqrt) / (2 * a1);
                        float firstPointY = a * firstPointX + b;

                        float secondPointX = (-b1 - DSqrt) / (2 * a1);
                        float secondPointY = a * secondPointX + b;

                        // The first accepted crossing goes to slot 1 and a second one to slot 0.
                        // An empty slot is therefore always slot 0, holding -1, and the array
                        // stays ascending.
                        int intersectionIndex = 1;

                        if (firstPointX >= minX && firstPointX <= maxX && firstPointY >= minY && firstPointY <= maxY)
                        {
                            intersects = true;
                            AddEdgeIntersectionsToPoint(point, i, intersectionIndex, Vector2Utils.InverseLerp(edgeVertex1, edgeVertex2, new Vector2(firstPointX, firstPointY)));
                            --intersectionIndex;
                        }

                        if (secondPointX >= minX && secondPointX <= maxX && secondPointY >= minY && secondPointY <= maxY)
                        {
                            intersects = true;
                            AddEdgeIntersectionsToPoint(point, i, intersectionIndex, Vector2Utils.InverseLerp(edgeVertex1, edgeVertex2, new Vector2(secondPointX, secondPointY)));

                            // Only when both slots are filled can their order be wrong, so only
                            // then is the array sorted.
                            if(intersectionIndex == 0)
                            {
                                Array.Sort(point.AffectedEdges[i]);
                            }
                        }
                    }

                    // One event is sent per blocked edge, so a single AddPoint may dispatch
                    // several events.
                    if(intersects && point.Obstacle)
                    {
                        _edges[i].AddObstacle(point.AffectedEdges[i]);
                        SceneSingleton<EventManager>.Instance?.DispatchEvent(new NavGraphEvent(NavGraphEventType.BlockersUpdated, this));
                    }
                }
            }
        }

        /// <summary>
        ///     Snaps position to the closest point on the graph and returns the edge and position on it.
        /// </summary>
        public void AddAgent(ref Vector2 position, out int edgeIndex, out float edgePosition)
        {
            Vector2 closestPoint = Vector2.zero;
            float closestDistance = float.MaxValue;
            edgeIndex = 0;
            edgePosition = 0f;

            for (int i = 0; i < _edges.Length; ++i)
            {
                Edge edge = _edges[i];
                Vector2 edgeVertex1 = _vertices[edge.Vertex1];
                Vector2 edgeVertex2 = _vertices[edge.Vertex2];

                Vector2 projection = position.ProjectOnLineSegment(edgeVertex1, edgeVertex2);
                float projectionDistance = Vector2.Distance(position, projection);

                // The strict comparison means that on equal distances the lower edge index wins.
                if (projectionDistance < closestDistance)
                {
                    edgeIndex = i;
                    closestDistance = projectionDistance;
                    closestPoint = projection;
                }
            }

            edgePosition = Vector2Utils.InverseLerp(_vertices[_edges[edgeIndex].Vertex1], _vertices[_edges[edgeIndex].Vertex2], closestPoint);
            position = closestPoint;
        }

        /// <summary>
        /// Slots start at -1, and readers treat only values &gt;= 0 as real crossings.
        /// </summary>
        private void AddEdgeIntersectionsToPoint(NavGraphPoint point, int edgeIndex, int intersectionIndex, float position)
        {
            Dictionary<int, float[]> affectedEdges = point.AffectedEdges;

            if (!affectedEdges.ContainsKey(edgeIndex))
            {
                affectedEdges.Add(edgeIndex, new float[] { -1f, -1f });
            }

            affectedEdges[edgeIndex][intersectionIndex] = position;
        }

        /// <summary>
        /// Length is stored separately from the vertices and turns edge fractions into distances.
        /// _relatedEdges lists the indices of neighbouring edges.
        /// </summary>
        [Serializable]
        private class Edge
        {
            [SerializeField]
            private int _vertex1;

            [SerializeField]
            private int _vertex2;

            [SerializeField]
            private float _length;

            [SerializeField]
            private int[] _relatedEdges;

            /// <summary>
            /// Obstacle crossing fractions kept sorted, so the first entry is nearest Vertex1 and
            /// the last is nearest Vertex2.
            /// </summary>
            private List<float> _obstacles;

            public int Vertex1
            {
                get { return _vertex1; }
            }

            public int Vertex2
            {
                get { return _vertex2; }
            }

            public float Length
            {
                get { return _length; }
            }

            public IEnumerable<int> RelatedEdges
            {
                get { return _relatedEdges; }
            }

            public void Init()
            {
                _obstacles = new List<float>();
            }

            public bool HasObstacles
            {
                get { return _obstacles.Count > 0; }
            }

            /// <summary>
            /// Slots holding -1 are skipped.
            /// </summary>
            public void AddObstacle(float[] positions)
            {
                if (positions[0] >= 0)
                {
                    _obstacles.Add(positions[0]);
                }

                if (positions[1] >= 0)
                {
                    _obstacles.Add(positions[1]);
                }

                _obstacles.Sort();
            }

            /// <summary>
            /// List.Remove drops the first equal float, so this needs exactly the values that were
            /// passed to AddObstacle.
            /// </summary>
            public void RemoveObstacle(float[] positions)
            {
                if (positions[0] >= 0)
                {
                    _obstacles.Remove(positions[0]);
                }

                if (positions[1] >= 0)
                {
                    _obstacles.Remove(positions[1]);
                }

                _obstacles.Sort();
            }

            /// <summary>
            /// Returns -1 when the edges do not touch, and _vertex1 when they share both vertices.
            /// </summary>
            public int GetCommonVertex(Edge other)
            {
                if(_vertex1 == other.Vertex1 || _vertex1 == other.Vertex2)
                {
                    return _vertex1;
                }

                if(_vertex2 == other.Vertex1 || _vertex2 == other.Vertex2)
                {
                    return _vertex2;
                }

                return -1;
            }

            /// <summary>
            ///     Gets the closet intersection of positions to edge's vertex, which is a point
            ///     shared between edge and other.
            ///     Pass position arrays sorted!
            ///     Intersection regards blockers location, meaning that if given position is >=0
            ///     there is no obstacle between passed edge and this one.
            /// </summary>
            /// <returns>
            ///     Position, >=0 is valid.
            ///     If no such point exists, -1.
            /// </returns>
            public float GetClosestIntersectionFromEdge(IEnumerable<float> sortedPositions, Edge other, bool ignoreObstacles)
            {
                bool firstVertexIsCommon = GetCommonVertex(other) == _vertex1;
                // The obstacle nearest the shared vertex is the first one when that vertex is
                // Vertex1, and the last one otherwise.
                int nearestObstacleIndex = firstVertexIsCommon ? 0 : _obstacles.Count - 1;

                // First throws if no position is >= 0. Last relies on the array being sorted
                // ascending.
                float intersection = firstVertexIsCommon ? sortedPositions.First(p => p >= 0) : sortedPositions.Last();

                if (_obstacles.Count == 0 || ignoreObstacles)
                {
                    return intersection;
                }

                // A crossing up to 0.2 past the nearest obstacle still counts as reachable. For
                // example, with an obstacle at 0.5 measured from Vertex1, a crossing at 0.6 passes
                // and one at 0.75 gives -1.
                if(firstVertexIsCommon && intersection <= _obstacles[nearestObstacleIndex] + 0.2f ||
                    !firstVertexIsCommon && intersection >= _obstacles[nearestObstacleIndex] - 0.2f)
                {
                    return intersection;
                }

                return -1;
            }

            /// <summary>
            ///     Gets the closet distance between two position arrays sorted at start.
            ///     Doesn't care about edges order.
            ///     If there is no proper position, both positions are -1.
            ///     
            ///     Intersection regards blockers location, meaning that if given positions are >=0
            ///     there is no obstacle between edges.
            /// </summary>
            public void GetClosestIntersections(float[] positions1, float[] positions2, out float position1, out float position2)
            {
                float closestDistance = float.MaxValue;
                position1 = position2 = -1;
                foreach (float tempPosition1 in positions1)
                {
                    foreach (float tempPosition2 in positions2)
                    {
                        float dist = Mathf.Abs(tempPosition1 - tempPosition2);
                        if (dist < closestDistance && tempPosition1 >= 0 && tempPosition2 >= 0)
                        {
                            if(!_obstacles.Any(o => (o > tempPosition1 && o < tempPosition2) || (o < tempPosition1 && o > tempPosition2)))
                            {
                                closestDistance = dist;
                                position1 = tempPosition1;
                                position2 = tempPosition2;
                            }
                        }
                    }
                }
            }

            /// <summary>
            ///     Gets distance from intersection position to edge's vertex,
            ///     which is shared with second edge. 
            /// </summary>
            public float GetIntersectionDistanceToEdge(float intersectionPosition, Edge other)
            {
                // An unreachable crossing costs float.MaxValue, which keeps that route from
                // winning.
                if(intersectionPosition < 0)
                {
                    return float.MaxValue;
                }

                return (GetCommonVertex(other) == _vertex1 ? intersectionPosition : 1f - intersectionPosition) * _length;
            }
        }

        //*************************************************
        // IO
        //*************************************************

        /// <summary>
        ///     Gets shortest path from start point (can be many points) to one of end points (can be many points).
        /// </summary>
        /// <param name="startEdges">
        ///     Dictionary with edges indices and positions of the start point intersections or position of the end point intersections.
        ///     Dictionary must contain only ids of edges which exist in graph and cannot contain null arrays.
        ///     position is in range [0,1] and means the intersection between edge and agent path
        ///     or the intersection between edge and shortest way from start edge to end point.
        /// </param>
        /// <param name="endEdges">
        ///     Dictionary with edges indices and positions of the end point intersections.
        ///     Dictionary must contain only ids of edges which exist in graph and cannot contain null arrays.
        ///     position is in range [0,1] and means the intersection between edge and end point.
        /// </param>
        /// <returns>
        ///     Path length, float.MaxValue if there is no path.
        ///     Path points are pushed to pathStack, last point is the end point.
        /// </returns>
        public float GetPath(IReadOnlyDictionary<int, float[]> startEdges, IReadOnlyDictionary<int, float[]> endEdges, Stack<Vector2> pathStack = null, bool ignoreObstacles = false)
        {
            // The stack is cleared even when no path is found.
            pathStack?.Clear();

            //Try to check if path is possible on one or more same edge.
            foreach (int edgeIndex in startEdges.Keys.Intersect(endEdges.Keys))
            {
                float startPosition;
                float finishPosition;

                _edges[edgeIndex].GetClosestIntersections(startEdges[edgeIndex], endEdges[edgeIndex], out startPosition, out finishPosition);

                if (startPosition < 0 || finishPosition < 0)
                {
                    continue;
                }

                if (pathStack == null)
                {
                    return Math.Abs(startPosition - finishPosition) * _edges[edgeIndex].Length;
                }
                else
                {
                    // Only the end point is pushed, because the agent is already on this edge.
                    pathStack.Push(Vector2.Lerp(_vertices[_edges[edgeIndex].Vertex1], _vertices[_edges[edgeIndex].Vertex2], finishPosition));
                    return Math.Abs(startPosition - finishPosition) * _edges[edgeIndex].Length;
                }
            }

            //Dijkstra's path
            Vector2 endPosition = Vector2.zero;
            // Best cost found so far to any end edge. Edges costing more are pruned from
            // selection.
            float distance = float.MaxValue;
            int edgeTo = -1;

            for(int i = 0; i < _edges.Length; ++i)
            {
                _distances[i] = float.MaxValue;
                _edgeVisited[i] = false;
                _edgeOrigin[i] = -1;
                _edgeOriginVertex[i] = -1;
            }

            foreach (int startEdgeIndex in startEdges.Keys)
            {
                // Every start edge is seeded at cost 0, and a cost near 0 later marks an edge as a
                // start edge.
                _distances[startEdgeIndex] = 0;
            }

            while(true)
            {
                int closestEdge = -1;

                // A linear scan for the cheapest unvisited edge makes the search quadratic in the
                // edge count.
                for (int i = 0; i < _edges.Length; ++i)
                {
                    if (_edgeVisited[i] || _distances[i] > distance)
                    {
                        continue;
                    }

                    if(closestEdge == -1 || _distances[i] < _distances[closestEdge])
                    {
                        closestEdge = i;
                    }
                }

                if(closestEdge < 0)
                {
                    break;
                }

                Edge visitedEdge = _edges[closestEdge];
                foreach(int relatedEdgeIndex in visitedEdge.RelatedEdges)
                {
                    bool isEndEdge = endEdges.ContainsKey(relatedEdgeIndex);
                    // End edges are re-examined even after being visited, so a cheaper arrival can
                    // still replace their cost.
                    if (_edgeVisited[relatedEdgeIndex] && !isEndEdge)
                    {
                        continue;
                    }

                    Edge relatedEdge = _edges[relatedEdgeIndex];
                    int commonVertex = visitedEdge.GetCommonVertex(relatedEdge);

                    if(commonVertex >= 0)
                    {
                        float intersection = -1;
                        float tempDist;

                        // If edge is closest to start position..
                        if (_distances[closestEdge] < float.Epsilon)
                        {
                            intersection = visitedEdge.GetClosestIntersectionFromEdge(startEdges[closestEdge], relatedEdge, ignoreObstacles);
                            tempDist = visitedEdge.GetIntersectionDistanceToEdge(intersection, relatedEdge);
                        }
                        else
                        {
                            // An intermediate edge is crossed in full. Any obstacle anywhere on it
                            // makes it cost BlockerDistance when obstacles are ignored, or
                            // float.MaxValue otherwise.
                            tempDist = (visitedEdge.HasObstacles ? (ignoreObstacles ? BlockerDistance : float.MaxValue) : visitedEdge.Length) + _distances[closestEdge];
                        }

                        //If related edge is end point edge, set to distance betwenn edge's and start position.
                        if (isEndEdge)
                        {
                            intersection = relatedEdge.GetClosestIntersectionFromEdge(endEdges[relatedEdgeIndex], visitedEdge, ignoreObstacles);
                            tempDist += relatedEdge.GetIntersectionDistanceToEdge(intersection, visitedEdge);
                        }

                        // With <=, equal costs replace the origin. The second clause lets a start
                        // edge that is also an end edge take its first real cost instead of 0.
                        if (tempDist <= _distances[relatedEdgeIndex] || (_distances[relatedEdgeIndex] < float.Epsilon && isEndEdge))
                        {
                            _distances[relatedEdgeIndex] = tempDist;
                            _edgeOrigin[relatedEdgeIndex] = closestEdge;
                            _edgeOriginVertex[relatedEdgeIndex] = commonVertex;

                            if(isEndEdge && tempDist < distance)
                            {
                                distance = tempDist;
                                edgeTo = relatedEdgeIndex;

                                // If the end crossing is unreachable, endPosition keeps its
                                // previous value.
                                if (intersection >= 0)
                                {
                                    endPosition = Vector2.Lerp(_vertices[relatedEdge.Vertex1], _vertices[relatedEdge.Vertex2], intersection);
                                }
                            }
                        }
                    }
                }

                _edgeVisited[closestEdge] = true;
            }

            if (edgeTo < 0)
            {
                return float.MaxValue;
            }

            // With obstacles respected, a cost of float.MaxValue means the only routes are
            // blocked.
            if (!ignoreObstacles && _distances[edgeTo] >= float.MaxValue)
            {
                return float.MaxValue;
            }

            if (pathStack == null)
            {
                return _distances[edgeTo];
            }

            int pathEdgeIndex = edgeTo;
            pathStack.Push(endPosition);

            // Walking back, costs fall towards 0. The first cost below BlockerDistance marks the
            // blocked edge. The (MaxValue, MaxValue) sentinel therefore falls, in pop order,
            // between that edge's two vertices.
            bool ignored = _distances[pathEdgeIndex] < BlockerDistance;

            // Copy path to pathStack
            while (true)
            {
                if(ignoreObstacles && !ignored && _distances[pathEdgeIndex] < BlockerDistance)
                {
                    ignored = true;
                    pathStack.Push(new Vector2(float.MaxValue, float.MaxValue));
                }

                // Each step pushes the vertex shared with the previous edge, so popping yields the
                // vertices from start to end.
                pathStack.Push(_vertices[_edgeOriginVertex[pathEdgeIndex]]);

                // The walk stops at a start edge without pushing a start point, because the agent
                // already stands on it.
                if (startEdges.ContainsKey(_edgeOrigin[pathEdgeIndex]))
                {
                    break;
                }

                pathEdgeIndex = _edgeOrigin[pathEdgeIndex];
            }

            return _distances[edgeTo];
        }

        private void OnDrawGizmos()
        {
            // Reading the settings loads the asset through Resources on first use.
            Gizmos.color = NavGraphSettings.Instance.NormalGizmoColor;
            foreach (Edge edge in _edges)
            {
                Gizmos.DrawLine(_vertices[edge.Vertex1], _vertices[edge.Vertex2]);
            }
        }
    }
}
