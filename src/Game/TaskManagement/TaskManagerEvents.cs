/*
 * Event carrying a queued task and what happened to it, such as queued, cancelled or completed.
 */
using Belmera.Common.Events;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    public class TaskInQueueEvent : BaseEvent<TaskManagerEventType, TaskInQueue>
    {
        public TaskInQueueEvent(TaskManagerEventType eventSubtype, TaskInQueue target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
