/*
 * Trigger asset that fires on units-base events when the number of units on the base, filtered by
 * the configured tags, passes a value comparison and the base trigger's own conditions also hold.
 */
using UnityEngine;
using Belmera.Utils;
using Belmera.Utils.Tags;
using Belmera.Common.Triggers;


namespace Belmera.Game.LevelObject.Components.UnitsBase {
    [CreateAssetMenu(menuName = "Belmera/Trigger/Units base trigger", fileName = "UnitsBaseTrigger")]
    public class UnitsBaseComponentTrigger : TriggerWithLevelObject<UnitsBaseComponentEvent, UnitsBaseComponentEventType, UnitsBaseComponent> {
        [SerializeField] private ValueComparer _unitsCount;
        [SerializeField] private TagCollection _unitsTags;
        

        public override bool EventFitsConditions(UnitsBaseComponentEvent triggerEvent, TriggerHandler<UnitsBaseComponentEvent, UnitsBaseComponentEventType, UnitsBaseComponent> triggerHandler) {
            // The unit count is tested first, and the base conditions are evaluated only if it
            // passes, because && short-circuits.
            return _unitsCount.IsValidValue(triggerEvent.Target.GetUnitsOnBaseCount(_unitsTags))
                   && base.EventFitsConditions(triggerEvent, triggerHandler);
        }
        
        /// <summary>
        /// Gives the base trigger the level object that owns the base which raised the event.
        /// </summary>
        protected override LevelObject GetEventLevelObject(UnitsBaseComponentEvent triggerEvent) {
            return triggerEvent.Target.LevelObject;
        }
    }
}
