/*
 * Holds one queued task together with its initiator and target. On creation it splits the task's
 * current costs into per-worker slots and resource costs; workers assigned later are collected in
 * Workers.
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Worker;

namespace Belmera.Game.TaskManagement
{
    public class TaskInQueue
    {
        public LevelObject.LevelObject Initiator { get; }
        public LevelObject.LevelObject Target { get; }
        public Task Task { get; }
        public List<WorkerComponent> Workers { get; }
        public List<TaskCost> WorkerCosts { get; }
        public List<TaskCost> ResourceCosts { get; }
        
        public TaskInQueue(Task task, LevelObject.LevelObject initiator, LevelObject.LevelObject target)
        {
            Task = task;
            Initiator = initiator;
            Target = target;
            WorkerCosts = new List<TaskCost>();
            ResourceCosts = new List<TaskCost>();
            Workers = new List<WorkerComponent>();
            // Costs are computed from the initiator, so modifier costs come from it, not from the
            // target.
            foreach (var taskCost in Task.GetCurrentCosts(initiator))
            {
                if (taskCost.Resource is Resources.WorkerResource)
                {
                    // A worker cost of count 3 becomes three entries of the same TaskCost, one
                    // slot per worker to assign; other costs stay single entries.
                    for (int i = 0; i < taskCost.ResourceCount; i++)
                    {
                        WorkerCosts.Add(taskCost);   
                    }
                }
                else
                {
                    ResourceCosts.Add(taskCost);
                }
            }
        }
    }
}
