/*
 * Runs the scene's task queue. AddTask picks a target, queues the task, and reserves its
 * non-worker resources by subtracting them from the level. It can also hand the task straight to
 * workers passed in. After each frame a coroutine walks the queue and, for every task still
 * missing workers, assigns the closest free registered worker able to act as a missing worker
 * type. CompleteTask and CancelTask release the workers and their work points. Cancelling refunds
 * the reserved resources; completing queues any next task one frame later, with the same workers
 * and the previous target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    public class TaskManager : SceneSingleton<TaskManager>
    {
        /// <summary>
        /// Workers registered through AddWorker. Only these are considered by the assignment loop
        /// and by HasFreeWorkers.
        /// </summary>
        private List<WorkerComponent> _taskWorkers;
        private List<TaskInQueue> _tasksQueue;
        private Coroutine _taskCoroutine;

        protected override void Init()
        {
            _taskWorkers = new List<WorkerComponent>();
            _tasksQueue = new List<TaskInQueue>();
            _taskCoroutine = StartCoroutine(CheckTasksToStart());
        }

        private void OnDisable()
        {
            StopCoroutine(_taskCoroutine);
        }

        public void AddWorker(WorkerComponent newWorkerComponent)
        {
            if (!_taskWorkers.Contains(newWorkerComponent))
            {
                _taskWorkers.Add(newWorkerComponent);
            }
        }

        public void RemoveWorker(WorkerComponent workerComponent)
        {
            _taskWorkers.Remove(workerComponent);
        }

        public void AddTask(LevelObject.LevelObject taskInitiator, Task task, List<WorkerComponent> taskWorkers = null, LevelObject.LevelObject previousTaskTarget = null)
        {
            // An initiator can have only one queued copy of the same task; repeated calls are
            // ignored.
            if(_tasksQueue.Any(existingTask => existingTask.Initiator == taskInitiator && existingTask.Task == task)) return;
            // Availability is checked against the initiator's costs before anything is reserved.
            if (!task.IsTaskAvailable(taskInitiator)) return;

            LevelObject.LevelObject target;
            // For PreviousTaskTarget, the target is set only when the caller supplies one, as the
            // deferred follow-up from CompleteTask does; otherwise the task is dropped below.
            switch (task.TargetType)
            {
                case TaskTargetType.TaskInitiator:
                    target = taskInitiator;
                    break;
                case TaskTargetType.PreviousTaskTarget:
                    target = previousTaskTarget;
                    break;
                case TaskTargetType.LevelObjectWithTags:
                    target = SceneSingleton<Level.Level>.Instance.GetLevelObjectByTags(task.TargetTags);
                    break;
                default:
                    target = null;
                    break;
            }
            // Tasks without a target are dropped before any queue entry, event or resource change.
            if (target == null) return;
            
            var taskInQueue = new TaskInQueue(task, taskInitiator, target);
            _tasksQueue.Add(taskInQueue);
            SceneSingleton<EventManager>.Instance.DispatchEvent(new TaskInQueueEvent(TaskManagerEventType.TaskQueued, taskInQueue));
            // Reserves resources by adding each resource cost times -1. CancelTask adds them back
            // with +1, but CompleteTask does not, so completed work keeps them spent.
            UpdateLevelResources(taskInQueue, -1);
            // Add preparing task worker(if nearby) to free task costs.
            if (taskWorkers == null) return;
            // Passed-in workers skip the free check. Each takes at most one matching worker slot,
            // and only if the target has a free waypoint for that worker.
            foreach (var taskWorker in taskWorkers)
            {
                TaskCost usedTaskCost = null;
                foreach (var taskCost in taskInQueue.WorkerCosts)
                {
                    if(!taskWorker.WorkerResource.CanActAS(taskCost.Resource as WorkerResource)) continue;
                    var workWaypointWithDistance = taskInQueue.Target.GetComponent<WorkComponent>().GetNearestFreeWaypointWithDistance(taskWorker.GetComponent<NavGraph.NavGraphAgent>(), false);
                    if(workWaypointWithDistance?.Item1 == null) continue;
                    taskInQueue.Workers.Add(taskWorker);
                    taskWorker.StartTask(taskInQueue, workWaypointWithDistance.Item1);
                    taskInQueue.Target.GetComponent<WorkComponent>().OccupeWorkpoint(workWaypointWithDistance, taskWorker);
                    usedTaskCost = taskCost;
                    break;
                }
                // Removes the slot the worker filled. When no slot matched, usedTaskCost is null
                // and List.Remove finds nothing to remove.
                taskInQueue.WorkerCosts.Remove(usedTaskCost);
            }
        }

        public void CancelTask(TaskInQueue taskInQueue)
        {
            if (!_tasksQueue.Contains(taskInQueue)) return;
            // Each assigned worker is cancelled, and its work point is freed by the worker's
            // instance id.
            foreach (var taskWorker in taskInQueue.Workers)
            {
                taskWorker.CancelTask();
                taskInQueue.Target.GetComponent<WorkComponent>().DisoccupeWorkpoint(taskWorker.GetInstanceID());
            }

            WorkComponent workComponent = taskInQueue.Target?.GetComponent<WorkComponent>();
            if (workComponent != null)
            {
                workComponent.StopWork();
                workComponent.CurrentTask = null;
            }
            
            // Removal and refund happen after the workers are released; the refund returns only
            // the reserved non-worker resources.
            _tasksQueue.Remove(taskInQueue);
            SceneSingleton<EventManager>.Instance?.DispatchEvent(new TaskInQueueEvent(TaskManagerEventType.TaskCancelled, taskInQueue));
            UpdateLevelResources(taskInQueue, 1);
        }

        public void CompleteTask(TaskInQueue taskInQueue)
        {
            // Workers are completed and their work points freed, provided the target still has a
            // WorkComponent.
            foreach (var taskInQueueWorker in taskInQueue.Workers)
            {
                taskInQueueWorker.CompleteTask();
                if (taskInQueue.Target.GetComponent<WorkComponent>())
                {
                    taskInQueue.Target.GetComponent<WorkComponent>().DisoccupeWorkpoint(taskInQueueWorker.GetInstanceID());
                }
                else
                {
                    Debug.LogError("WorkComponent is null");
                }
            }

            SceneSingleton<EventManager>.Instance?.DispatchEvent(new TaskInQueueEvent(TaskManagerEventType.TaskComplete, taskInQueue));
            if(taskInQueue.Task.NextTask != null)
            {
                StartCoroutine(AddDeferredNextTask(taskInQueue, taskInQueue.Workers));
            }
            _tasksQueue.Remove(taskInQueue);
        }

        private IEnumerator AddDeferredNextTask(TaskInQueue taskInQueue, List<WorkerComponent> workers)
        {
            // Because of this wait, the follow-up is added after this task has been removed from
            // the queue. So a NextTask equal to the same task is not rejected as a duplicate.
            yield return new WaitForEndOfFrame();
            AddTask(taskInQueue.Initiator, taskInQueue.Task.NextTask, workers, taskInQueue.Target);
        }

        private static void UpdateLevelResources(TaskInQueue taskInQueue, int modifier)
        {
            // Skipped when the scene has no Level instance.
            if(SceneSingleton<Level.Level>.Instance == null) return;
            foreach (var taskCost in taskInQueue.ResourceCosts)
            {
                SceneSingleton<Level.Level>.Instance.ModifyResourceCount(taskCost.Resource, taskCost.ResourceCount * modifier);
            }            
        }
        
        private IEnumerator CheckTasksToStart()
        {
            // Hot loop.
            var wait = new WaitForEndOfFrame();
            while (true)
            {
                yield return wait;
                // Each pass gives at most one new worker to each queued task, so a task needing
                // three workers fills over at least three frames.
                foreach (var taskInQueue in _tasksQueue)
                {
                    if(taskInQueue.WorkerCosts.Count == 0) continue;
                    WorkerComponent nearestWorker = null;
                    TaskCost usedTaskCost = null;
                    Tuple<IReadOnlyDictionary<int, float[]>, float> nearestWorkPointWithDistance = null;
                    foreach (var taskWorker in _taskWorkers)
                    {
                        // Only free workers are candidates here.
                        if(!taskWorker.IsFree()) continue;
                        foreach (var taskCost in taskInQueue.WorkerCosts)
                        {
                            if(!taskWorker.WorkerResource.CanActAS(taskCost.Resource as WorkerResource)) continue;
                            var workWaypointWithDistance = taskInQueue.Target.GetComponent<WorkComponent>().GetNearestFreeWaypointWithDistance(taskWorker.GetComponent<NavGraph.NavGraphAgent>(), false);
                            if(workWaypointWithDistance?.Item1 == null) continue;
                            // The scan of this worker's slots ends when its waypoint is no closer
                            // than the best found so far, so a later worker wins only when
                            // strictly closer. Distances 4 then 4 keep the first worker; 4 then 2
                            // pick the second.
                            if(nearestWorkPointWithDistance != null && workWaypointWithDistance.Item2 >= nearestWorkPointWithDistance.Item2) break;
                            nearestWorker = taskWorker;
                            usedTaskCost = taskCost;
                            nearestWorkPointWithDistance = workWaypointWithDistance;
                            break;

                        }
                    }
                    if(nearestWorker == null) continue;
                    // The chosen slot is consumed, the worker is recorded and started, and its
                    // waypoint is occupied, so later searches see that waypoint as taken.
                    taskInQueue.WorkerCosts.Remove(usedTaskCost);
                    taskInQueue.Workers.Add(nearestWorker);
                    nearestWorker.StartTask(taskInQueue, nearestWorkPointWithDistance.Item1);
                    taskInQueue.Target.GetComponent<WorkComponent>().OccupeWorkpoint(nearestWorkPointWithDistance, nearestWorker);
                }
            }
        }

        /// <summary>
        /// Matches the worker type by equality, unlike assignment, which uses CanActAS. A worker
        /// that can only stand in for this type is not counted.
        /// </summary>
        public bool HasFreeWorkers(WorkerResource workerResource)
        {
            foreach (var taskWorker in _taskWorkers)
            {
                if (taskWorker.WorkerResource == workerResource && taskWorker.IsFree())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
