/*
 * Serializable settings for one BaseComponent state: the LevelObject state names it applies to and
 * a StateType value picked in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Belmera.Game.LevelObject.Components
{
    [Serializable]
    public abstract class BaseComponentState<TComponentStateType> where TComponentStateType : struct, IConvertible
    {
        [SerializeField, StatesListSelector] private LevelObjectStatesList _levelObjectStatesList;
        /// <summary>
        /// FormerlySerializedAs lets assets saved under any of these field names load into
        /// _stateType.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_workStateType"), FormerlySerializedAs("_waypointsUnblockType"), 
         FormerlySerializedAs("_runnerStateType"), FormerlySerializedAs("_passengerStateType")] 
        private TComponentStateType _stateType;

        public TComponentStateType StateType => _stateType;
        
        public bool IsLevelObjectStateAffected(string stateName)
        {
            return _levelObjectStatesList.Contains(stateName);
        }
    }
}
