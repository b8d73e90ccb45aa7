/*
 * Trigger asset that counts a health area's tick events only when the area's tick counter passes
 * the configured comparison, such as reacting once a given number of ticks is reached. The level
 * object is the one that owns the area.
 */
using Belmera.Common.Triggers;
using Belmera.Utils;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.HealthArea
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Health Area trigger", fileName = "HealthAreaTrigger")]
    public class HealthAreaComponentTrigger : TriggerWithLevelObject<
        HealthAreaComponentEvent,
        HealthAreaComponentEventType,
        HealthAreaComponent
    >
    {
        [SerializeField]
        private ValueComparer _modifyTimesCounterValue;

        public override bool EventFitsConditions(HealthAreaComponentEvent triggerEvent, TriggerHandler<HealthAreaComponentEvent, HealthAreaComponentEventType, HealthAreaComponent> triggerHandler)
        {
            // The comparer runs first; the base conditions are checked only if it passes.
            return _modifyTimesCounterValue.IsValidValue(triggerEvent.Target.ModifyTimesCounter)
                   && base.EventFitsConditions(triggerEvent, triggerHandler);
        }

        protected override LevelObject GetEventLevelObject(HealthAreaComponentEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }
    }
}
