/*
 * Serializable sphere made of a radius and a center offset local to the owning object;
 * AbstractAreaComponent tests points against it.
 */
using System;
using Belmera.Utils;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Common.Areas
{
    [Serializable]
    public class Area
    {
        [SerializeField] [DraggablePoint(true)] private Vector3 _areaCenter;
        [SerializeField] [Radius(nameof(_areaCenter))] private float _areaRadius;

        public Vector3 AreaCenter => _areaCenter;
        public float AreaRadius => _areaRadius;
    }
}
