/*
 * Per-state seeking settings: the tags of candidate waypoints, and a radius around a local-space
 * point that Update rotates and offsets by the object's transform. The Radius attribute refers to
 * the _seekingPoint field.
 */
using System;
using Belmera.Utils;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.WaypointSeeker
{
    [Serializable]
    public class WaypointSeekerComponentState : BaseComponentState<WaypointSeekerComponentStateType>
    {
        [SerializeField] 
        private TagCollection _targetTags;
        
        [SerializeField]
        [Radius("_seekingPoint")]
        private float _seekingRadius;
        
        [SerializeField]
        [DraggablePoint(true)]
        private Vector3 _seekingPoint;

        public TagCollection TargetTags => _targetTags;
        public float SeekingRadius => _seekingRadius;
        public Vector3 SeekingPoint => _seekingPoint;
    }
}
