/*
 * Serializable target of a LevelObject state transition, read by PerformTransition. An empty
 * target state name destroys the object, a target prefab replaces the object, and the offset is
 * added to the object's position before either move.
 */
using UnityEngine;

// ReSharper disable CheckNamespace

namespace Belmera.Game.LevelObject
{
    [System.Serializable]
    public class StateTransitionDescription
    {
        [SerializeField] private GameObject _targetLevelObject;
        [SerializeField, StatesListSelector("_targetLevelObject")] private string _targetStateName;
        [SerializeField] private Vector3 _transformOffset;

        public string TargetStateName
        {
            get { return _targetStateName; }
        }

        public GameObject TargetLevelObject
        {
            get { return _targetLevelObject; }
        }

        public Vector3 TransformOffset
        {
            get { return _transformOffset; }
        }
    }
}
