/*
 * A trigger asset for LevelObject events that adds one condition to the base checks: the object's
 * current state name must be in a configured list. When OnExitFromThatStates is set, its handler
 * counts objects leaving those states instead of entering them.
 */
using Belmera.Common.Triggers;
using UnityEngine;

// ReSharper disable CheckNamespace

namespace Belmera.Game.LevelObject
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Level object state trigger", fileName = "LevelObjectStateTrigger")]
    public class LevelObjectStateTrigger : TriggerWithLevelObject<LevelObjectEvent, LevelObjectEventType, LevelObject>
    {
        [SerializeField, StatesListSelector(null, "_targetTags")] private LevelObjectStatesList _targetLevelObjectState;

        [SerializeField] private bool _onExitFromThatStates;

        public bool OnExitFromThatStates
        {
            get { return _onExitFromThatStates; }
        }
        
        public override ITriggerHandler GetHandler()
        {
            return new LevelObjectStateTriggerHandler(NeededCount, EventType, this);
        }

        public override bool EventFitsConditions(LevelObjectEvent triggerEvent,
            TriggerHandler<LevelObjectEvent, LevelObjectEventType, LevelObject> triggerHandler)
        {
            // The state name is read when the event is handled, so for a StateChanged event it is
            // the new state. Both the base conditions and the list membership must hold.
            return base.EventFitsConditions(triggerEvent, triggerHandler) &&
                   _targetLevelObjectState.Contains(GetEventLevelObject(triggerEvent).CurrentStateName);
        }

        protected override LevelObject GetEventLevelObject(LevelObjectEvent triggerEvent)
        {
            return triggerEvent.Target;
        }
    }
}
