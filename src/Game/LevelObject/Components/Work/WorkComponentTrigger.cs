using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Utils;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.Work {
    [CreateAssetMenu(menuName = "Belmera/Trigger/Work trigger", fileName = "WorkTrigger")]
    public class WorkComponentTrigger : TriggerWithLevelObject<WorkComponentEvent, WorkComponentEventType, WorkComponent> {
        [SerializeField] private ValueComparer _workProgress;


        /// <summary>
        /// Events are matched by the level object that owns the work component.
        /// </summary>
        protected override LevelObject GetEventLevelObject(WorkComponentEvent triggerEvent) {
            return triggerEvent.Target.LevelObject;
        }

        /// <summary>
        /// Matches only when the target's WorkProgress passes _workProgress and the base conditions
        /// also hold.
        /// </summary>
        public override bool EventFitsConditions(WorkComponentEvent triggerEvent, TriggerHandler<WorkComponentEvent, WorkComponentEventType, WorkComponent> triggerHandler) {
            return _workProgress.IsValidValue(triggerEvent.Target.WorkProgress)
                   && base.EventFitsConditions(triggerEvent, triggerHandler);
        }
    }
}
