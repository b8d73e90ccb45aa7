/*
 * Trigger asset for worker events, filtered by an optional task list in which an empty list
 * matches any task. It creates handlers of its own type so that a null event can ask about the
 * worker's present status. For a null event, TaskCancelled matches a worker with no task, and
 * TaskRecieved matches a worker already holding an allowed task.
 */
using Belmera.Common.Triggers;
using Belmera.Game.TaskManagement;
using System.Collections.Generic;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.Worker {
    [CreateAssetMenu(menuName = "Belmera/Trigger/Worker trigger", fileName = "WorkerTrigger")]
    public class WorkerComponentTrigger : TriggerWithLevelObject<WorkerComponentEvent, WorkerComponentEventType, WorkerComponent> {
        [SerializeField] private List<Task> _possibleTasks;


        /// <summary>
        /// This handler has no target level object, so its Target stays null and null-event checks
        /// return false.
        /// </summary>
        public override ITriggerHandler GetHandler() {
            return new WorkerComponentTriggerHandler(NeededCount, EventType, this);
        }
        public override ITriggerHandler GetHandler(LevelObject levelObject) {
            return new WorkerComponentTriggerHandler(NeededCount, EventType, this, levelObject);
        }

        public override bool EventFitsConditions(WorkerComponentEvent triggerEvent, TriggerHandler<WorkerComponentEvent, WorkerComponentEventType, WorkerComponent> triggerHandler) {
            // A null event is a status check, such as the one made by the handler's DelayedCheck.
            if (triggerEvent == null) {
                if (!(triggerHandler is WorkerComponentTriggerHandler workerComponentTriggerHandler)
                    || workerComponentTriggerHandler.Target == null) {
                    return false;
                }
                
                // A worker that already has no task counts as cancelled.
                if (EventType == WorkerComponentEventType.TaskCancelled && workerComponentTriggerHandler.Target.CurrentTask == null) {
                    return true;
                }

                if (EventType == WorkerComponentEventType.TaskRecieved && workerComponentTriggerHandler.Target.CurrentTask != null) {
                    // Same task filter as for real events, applied to the worker's current task.
                    return _possibleTasks.Count == 0 || _possibleTasks.Contains(workerComponentTriggerHandler.Target.CurrentTask.Task);
                }

                return false;
            }
            
            // For real events, the task recorded in the event must be allowed; then the base
            // conditions are checked.
            return (_possibleTasks.Count == 0 || _possibleTasks.Contains(triggerEvent.Task))
                   && base.EventFitsConditions(triggerEvent, triggerHandler);
        }

        protected override LevelObject GetEventLevelObject(WorkerComponentEvent triggerEvent) {
            return triggerEvent.Target.LevelObject;
        }
    }
}
