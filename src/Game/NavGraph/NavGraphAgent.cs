/*
 * Moves an object along the navigation graph. The agent exposes itself as a one-entry dictionary
 * from its edge index to its position on that edge. This lets it be passed straight to
 * NavGraph.GetPath as the start edges. Setting Destination refreshes that entry, fills a stack
 * with waypoints and pops the first. Update then walks the waypoints, carrying leftover distance
 * on to the next one within the same frame. While there is no path or target, every frame snaps
 * the agent back onto the nearest edge.
 */
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.NavGraph
{
    public class NavGraphAgent : MonoBehaviour, IReadOnlyDictionary<int, float[]>
    {
        /// <summary>
        /// Offset from the transform to the point placed on the graph; all movement adds it and
        /// then subtracts it back.
        /// </summary>
        [SerializeField]
        private Vector2 _center;

        /// <summary>
        /// Multiplies Speed each frame; 0 leaves the agent still.
        /// </summary>
        public float SpeedBonus;

        private float _speed;

        private int _edgeIndex;
        /// <summary>
        /// One-element array because GetPath takes position arrays per edge; it holds the 0 to 1
        /// position on the current edge.
        /// </summary>
        private float[] _positionArray;

        private IReadOnlyDictionary<int, float[]> _destination;
        private Stack<Vector2> _currentPath;
        /// <summary>
        /// Null means no waypoint to move to.
        /// </summary>
        private Vector2? _nextPoint;

        public float Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        public Vector2? NextPoint
        {
            get { return _nextPoint; }
        }

        public Vector2 Center
        {
            get { return _center; }
        }

        public IReadOnlyDictionary<int, float[]> Destination
        {
            set
            {
                // Assigning the same dictionary object again does not recompute the path.
                if (_destination == value)
                {
                    return;
                }

                if(value == null)
                {
                    _nextPoint = null;
                    _destination = null;
                    return;
                }

                if (_currentPath == null)
                {
                    _currentPath = new Stack<Vector2>();
                }

                // Refreshes the edge index and position that this object reports as the path's
                // start.
                UpdateRoadPosition();

                // When GetPath finds no route it returns float.MaxValue, and the destination stays
                // unchanged.
                if (Math.Abs(SceneSingleton<NavGraph>.Instance.GetPath(this, value, _currentPath) - float.MaxValue) < float.Epsilon)
                {
                    return;
                }

                // The top of the stack is the first waypoint, because GetPath pushes the end point
                // first.
                _nextPoint = _currentPath.Pop();

                _destination = value;
            }
        }

        private void Awake()
        {
            // Must exist before UpdateRoadPosition writes into it.
            _positionArray = new float[1];

            UpdateRoadPosition();
        }

        private void UpdateRoadPosition()
        {
            Vector2 point = transform.position;
            point += _center;
            // Snapping writes the new edge index and moves the point onto the closest edge.
            SceneSingleton<NavGraph>.Instance.AddAgent(ref point, out _edgeIndex, out float linePosition);
            _positionArray[0] = linePosition;
            transform.position = point - _center;
        }

        private void Update()
        {
            if (_currentPath == null || !_nextPoint.HasValue)
            {
                UpdateRoadPosition();
                return;
            }

            // Example: Speed 2, SpeedBonus 1.5 and deltaTime 0.1 give 0.3 units this frame.
            float distance = Speed * Time.deltaTime * SpeedBonus;
            do
            {
                // With 0.3 to spend and a waypoint 0.1 away, the leftover 0.2 carries on to the
                // next waypoint.
                distance = MoveTowards(_nextPoint.Value, distance);
                if (distance >= float.Epsilon)
                {
                    if(_currentPath.Count > 0)
                    {
                        _nextPoint = _currentPath.Pop();
                    }
                    else
                    {
                        _nextPoint = null;
                    }
                }
            } while (distance > float.Epsilon && _nextPoint.HasValue);
        }

        private float MoveTowards(Vector2 target, float delta)
        {
            Vector2 position = transform.position;
            position += _center;
            float currentDistance = Vector2.Distance(position, target);
            transform.position = Vector2.MoveTowards(position, target, delta) - _center;
            // Negative when the target was not reached, which ends the loop in Update.
            return delta - currentDistance;
        }

        #region IReadOnlyDictionary interface
        public IEnumerator<KeyValuePair<int, float[]>> GetEnumerator()
        {
            // The only entry is the current edge with its position array.
            yield return new KeyValuePair<int, float[]>(_edgeIndex, Positions);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count => 1;

        public bool ContainsKey(int key)
        {
            return _edgeIndex == key;
        }

        public bool TryGetValue(int key, out float[] value)
        {
            if (ContainsKey(key))
            {
                value = Positions;
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Returns the positions for any key without checking it against the edge index.
        /// </summary>
        public float[] this[int key]
        {
            get { return Positions; }
        }

        public IEnumerable<int> Keys
        {
            get { yield return _edgeIndex; }
        }

        public IEnumerable<float[]> Values
        {
            get { yield return Positions; }
        }

        private float[] Positions
        {
            get
            {
                return _positionArray;
            }
        }
        #endregion
    }
}
