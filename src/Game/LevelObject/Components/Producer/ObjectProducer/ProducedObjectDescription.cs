/*
 * Serializable pair of a prefab to spawn and the state name given to the spawned object's
 * LevelObject. The selector attribute on the name refers to the _producedObject field.
 */
using System;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer.ObjectProducer
{
    [Serializable]
    public class ProducedObjectDescription
    {
        [SerializeField]
        private GameObject _producedObject;
        
        [SerializeField, StatesListSelector("_producedObject")]
        private string _levelObjectStateName;

        public GameObject ProducedObject { get => _producedObject;}
        public string LevelObjectStateName { get => _levelObjectStateName;}
    }
}
