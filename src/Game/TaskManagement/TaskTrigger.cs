/*
 * A trigger asset that reacts to task queue events of its configured subtype. The event's task
 * must be in the allowed list, and an empty list allows every task. The event's level object is
 * the task's target. Handlers can be created with or without a bound level object.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Game.LevelObject;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{ 
    [CreateAssetMenu(menuName = "Belmera/Trigger/Task trigger", fileName = "TaskTrigger")]
    public class TaskTrigger : TriggerWithLevelObject<TaskInQueueEvent, TaskManagerEventType, TaskInQueue>
    {
        [SerializeField]
        private List<Task> _possibleTasks;
        
        public override ITriggerHandler GetHandler()
        {
            return new TaskTriggerHandler(NeededCount, EventType, this);
        }
        
        public override ITriggerHandler GetHandler(LevelObject.LevelObject levelObject)
        {
            return new TaskTriggerHandler(NeededCount, EventType, this, levelObject);
        }

        public override bool EventFitsConditions(TaskInQueueEvent triggerEvent, TriggerHandler<TaskInQueueEvent, TaskManagerEventType, TaskInQueue> triggerHandler)
        {
            // The task filter runs first; the base conditions are evaluated only for allowed
            // tasks.
            return ContainsTask(triggerEvent.Target.Task) &&
                   base.EventFitsConditions(triggerEvent, triggerHandler);
        }

        public bool ContainsTask(Task task)
        {
            // An empty list matches any task, including one that appears in no list.
            return _possibleTasks.Count == 0 || _possibleTasks.Contains(task);
        }
        
        protected override LevelObject.LevelObject GetEventLevelObject(TaskInQueueEvent triggerEvent)
        {
            return triggerEvent.Target.Target;
        }
    }
}
