using Belmera.Common.Events;


namespace Belmera.Game.LevelObject.Components.Worker {
    public class WorkerComponentEvent : BaseEvent<WorkerComponentEventType, WorkerComponent> {
        public WorkerComponentEvent(WorkerComponentEventType eventSubtype, WorkerComponent target) {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
