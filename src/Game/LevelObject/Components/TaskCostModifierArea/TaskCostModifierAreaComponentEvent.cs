/*
 * Event carrying an area subtype, such as Modified, and the task cost modifier area that raised
 * it.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.TaskCostModifierArea
{
    public class TaskCostModifierAreaComponentEvent : BaseEvent<TaskCostModifierAreaComponentEventType, TaskCostModifierAreaComponent>
    {
        public TaskCostModifierAreaComponentEvent(TaskCostModifierAreaComponentEventType eventSubtype, TaskCostModifierAreaComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
