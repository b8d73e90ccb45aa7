using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.TaskCostModifier
{
    /// <summary>
    /// Event carrying a task cost modifier subtype and the component that raised it.
    /// </summary>
    public class TaskCostModifierComponentEvent : BaseEvent<TaskCostModifierComponentEventType, TaskCostModifierComponent>
    {
        public TaskCostModifierComponentEvent(TaskCostModifierComponentEventType eventSubtype, TaskCostModifierComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
