/*
 * Worker event that also records the worker's current task when it is constructed, so listeners
 * can read the task even after the worker clears it.
 */
using Belmera.Common.Events;
using Belmera.Game.TaskManagement;


namespace Belmera.Game.LevelObject.Components.Worker {
    public class WorkerComponentEvent : BaseEvent<WorkerComponentEventType, WorkerComponent> {
        public Task Task { get; }

        public WorkerComponentEvent(WorkerComponentEventType eventSubtype, WorkerComponent target) {
            EventSubtype = eventSubtype;
            Target = target;
            Task = target.CurrentTask?.Task;
        }
    }
}
