// Stand-in for Unity's Transform: position, rotation, parent and children. It is not Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;

        internal Transform()
        {
        }

        public bool hasChanged { get; set; } = true;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Vector3 localPosition
        {
            get => _localPosition;
            set
            {
                _localPosition = value;
                MarkChanged();
            }
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set
            {
                _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
                MarkChanged();
            }
        }

        /// <summary>
        /// No scale is kept, so points are only rotated and moved, while Unity's TransformPoint
        /// also applies the scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => rotation * point + position;

        /// <summary>
        /// A new parent from among this transform's own children is not refused here, while Unity
        /// rejects a parent that would make a loop.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            _parent?.Children.Remove(this);
            _parent = newParent;
            _parent?.Children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }

            MarkChanged();
            if (!wasActive && gameObject.activeInHierarchy)
            {
                StandIn.Activate(gameObject);
            }
            else if (wasActive && !gameObject.activeInHierarchy)
            {
                StandIn.Deactivate(gameObject);
            }
        }

        private void MarkChanged()
        {
            hasChanged = true;
            foreach (Transform child in Children)
            {
                child.MarkChanged();
            }
        }
    }
}
