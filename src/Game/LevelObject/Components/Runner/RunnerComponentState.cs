/*
 * Serialized per-state runner settings: the tag searched for waypoints in the TaggedWaypoint
 * state, whether arriving moves the backpack into the level, and a run-to-blocker flag.
 */
using System;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Runner
{
    [Serializable]
    public class RunnerComponentState : BaseComponentState<RunnerStateType>
    {
        [SerializeField]
        private string _targetWaypointTag;

        [SerializeField]
        private bool _clearBackpackOnArrival;

        [SerializeField]
        private bool _runToBlocker;

        public bool ClearBackpackOnArrival => _clearBackpackOnArrival;

        public bool RunToBlocker => _runToBlocker;

        public string TargetWaypointTag => _targetWaypointTag;
    }
}
