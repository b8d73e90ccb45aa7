/*
 * An event carrying a WorkComponent and its subtype, such as WorkProgress or WorkComplete,
 * dispatched through the EventManager.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Work
{
    public class WorkComponentEvent : BaseEvent<WorkComponentEventType, WorkComponent>
    {
        public WorkComponentEvent(WorkComponentEventType eventSubtype, WorkComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
