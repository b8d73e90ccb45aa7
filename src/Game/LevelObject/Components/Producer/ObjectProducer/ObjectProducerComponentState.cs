/*
 * Serialized settings for one object producer state: the prefabs to spawn, each with the state it
 * takes; fallback spawn transforms used in turn when there is no out point; and the tags used to
 * find the nearest out point and the base point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer
{
    [Serializable]
    public class ObjectProducerComponentState : BaseProducerComponentState
    {
        [SerializeField]
        private Transform[] _positions;
        
        [SerializeField]
        private string _nearestPointTag;
        
        [SerializeField]
        private string _basePointTag;
        
        [SerializeField]
        private List<ProducedObjectDescription> _objects;

        public IEnumerable<ProducedObjectDescription> Objects => _objects;
        public IReadOnlyList<Transform> Positions => _positions;
        public string NearestPointTag => _nearestPointTag;
        public string BasePointTag => _basePointTag;
    }
}
