/*
 * Serialized state data giving Time, the seconds one production cycle takes at speed modifier 1.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer
{
    public class BaseProducerComponentState : BaseComponentState<BaseProducerComponentStateType>
    {    
        [SerializeField]
        private float _time;

        public float Time => _time;
    }
}
