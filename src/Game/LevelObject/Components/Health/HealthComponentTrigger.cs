/*
 * Trigger asset that counts health events only when the component's current health passes the
 * configured comparison. The level object for the trigger is taken from the component that sent
 * the event.
 */
using Belmera.Common.Triggers;
using Belmera.Utils;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Health
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Health trigger", fileName = "HealthTrigger")]
    public class HealthComponentTrigger : TriggerWithLevelObject<HealthComponentEvent, HealthComponentEventType, HealthComponent>
    {
        [SerializeField]
        private ValueComparer _healthValue;

        public override bool EventFitsConditions(
            HealthComponentEvent triggerEvent,
            TriggerHandler<HealthComponentEvent, HealthComponentEventType, HealthComponent> triggerHandler
        )
        {
            // CurrentHealth is read when the event is handled, after Modify has stored the new
            // value. The comparer runs first, so the base conditions are checked only when it
            // passes.
            return _healthValue.IsValidValue(triggerEvent.Target.CurrentHealth) && base.EventFitsConditions(triggerEvent, triggerHandler);
        }

        protected override LevelObject GetEventLevelObject(HealthComponentEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }
    }
}
