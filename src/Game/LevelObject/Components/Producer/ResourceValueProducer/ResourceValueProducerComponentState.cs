/*
 * Serialized producer state listing the resource values applied to the level on each completed
 * cycle.
 */
using System;
using System.Collections.Generic;
using Belmera.Game.Resources;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer
{
    [Serializable]
    public class ResourceValueProducerComponentState : BaseProducerComponentState
    {
        [SerializeField]
        private List<ResourceValue> _resourceValues;

        public List<ResourceValue> ResourceValues => _resourceValues;
    }
}
