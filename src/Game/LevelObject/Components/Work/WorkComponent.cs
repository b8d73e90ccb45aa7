/*
 * Runs a timed job on a level object while a matching WorkComponentState is active. On activation,
 * progress resets and, depending on StateType, work starts at once or waits until enough workers
 * of the current task report TaskStarted. A coroutine raises WorkProgress from 0 to at least 1 in
 * 0.1 s steps, scaled by WorkTime, worker speed and work-speed bonuses, mirroring it to an
 * animator parameter and dispatching progress events. On completion it gives resources to the
 * started workers, dispatches WorkComplete and completes the task. Deactivation instead completes,
 * cancels or only stops, depending on the task. TaskQueued events assign CurrentTask, and the
 * workpoint helpers choose and mark free navigation points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.AnimationBehaviours;
using Belmera.Common.Events;
using Belmera.Game.Bonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.StatedGameObjects;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Work
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(StatedGameObjectsComponent))]
    public class WorkComponent : BaseComponent<WorkComponentState, WorkStateType>
    {
        [SerializeField, AnimatorParameterSelector] private string _animatorProgressParameter;
        [SerializeField, AnimatorParameterSelector] private string _animatorSpeedBonusParameter;
        [SerializeField] private NavGraphPoint[] _workPoints;

        /// <summary>
        /// Set to true when PerformWork begins. It is set back to false by StopWork, by activation
        /// and by a TaskQueued event for this object, and it stays true after work finishes.
        /// </summary>
        private bool _workStarted;
        /// <summary>
        /// Workers of CurrentTask that reported TaskStarted during this activation. Being a set,
        /// repeated reports from one worker count once.
        /// </summary>
        private HashSet<WorkerComponent> _workersStarted;
        private Coroutine _workCoroutine;
        /// <summary>
        /// Product of every WorkSpeedBonus modifier affecting this level object, or 1 when there
        /// are none or no Level exists.
        /// </summary>
        private float _resultSpeedBonus;
        private Animator _animator;
        private float _lastStepTime;
        /// <summary>
        /// The task that was current when StartWork ran. Comparing it by reference with CurrentTask
        /// decides whether completion or deactivation settles that task.
        /// </summary>
        private TaskInQueue _workStartedWithTask;

        public bool WorkStarted => _workStarted;
        public float WorkTime => CurrentState?.WorkTime ?? 0;
        public float WorkProgress { get; set; }
        public TaskInQueue CurrentTask { get; set; }
        /// <summary>
        /// With no current state this reports WorkStartsWithoutWorkers.
        /// </summary>
        public WorkStateType CurrentStateType => CurrentState?.StateType ?? WorkStateType.WorkStartsWithoutWorkers;

        public NavGraphPoint GetWorkpoint()
        {
            var workpoints = _workPoints;
            // Assigned _workPoints take priority; if none are assigned, every NavGraphPoint in the
            // children is used. The three methods below repeat this fallback.
            if (workpoints == null || workpoints.Length == 0)
            {
                workpoints = GetComponentsInChildren<NavGraphPoint>();
            }

            // If there are no workpoints at all, First throws InvalidOperationException.
            return workpoints.First();
        }

        /// <summary>
        /// Returns the AffectedEdges of the nearest unoccupied workpoint and its path distance from
        /// fromEdges. A point without an OccupableWorkpoint counts as free. If none is chosen,
        /// Item1 is null and the distance is float.MaxValue.
        /// </summary>
        public Tuple<IReadOnlyDictionary<int, float[]>, float> GetNearestFreeWaypointWithDistance(
            IReadOnlyDictionary<int, float[]> fromEdges, bool allowBlocked = false)
        {
            float closestDist = float.MaxValue;
            NavGraphPoint closestWorkpoint = null;
            var workpoints = _workPoints;
            if (workpoints == null || workpoints.Length == 0)
            {
                workpoints = GetComponentsInChildren<NavGraphPoint>();
            }

            foreach (var workpoint in workpoints)
            {
                var occupableWorkpoint = workpoint.GetComponent<OccupableWorkpoint>();
                bool ocupied = false;
                if (occupableWorkpoint != null)
                {
                    ocupied = occupableWorkpoint.IsOcupied;
                }

                if (ocupied)
                {
                    continue;
                }

                var dist = SceneSingleton<NavGraph.NavGraph>.Instance
                    .GetPath(fromEdges, workpoint.AffectedEdges, null, allowBlocked);
                // Only a strictly shorter path replaces the best one, so ties keep the earlier
                // point and a distance of float.MaxValue is never chosen.
                if (dist >= closestDist)
                {
                    continue;
                }

                closestDist = dist;
                closestWorkpoint = workpoint;
            }

            return new Tuple<IReadOnlyDictionary<int, float[]>, float>(closestWorkpoint?.AffectedEdges, closestDist);
        }

        /// <summary>
        /// Finds the point by reference identity of the edges dictionary that
        /// GetNearestFreeWaypointWithDistance returned and marks every such point with the worker's
        /// instance id. Points without an OccupableWorkpoint are skipped silently.
        /// </summary>
        public void OccupeWorkpoint(Tuple<IReadOnlyDictionary<int, float[]>, float> workpointInfo,
            WorkerComponent worker)
        {
            var workpoints = _workPoints;
            if (workpoints == null || workpoints.Length == 0)
            {
                workpoints = GetComponentsInChildren<NavGraphPoint>();
            }

            foreach (var workpoint in workpoints)
            {
                if (!ReferenceEquals(workpoint.AffectedEdges, workpointInfo.Item1))
                {
                    continue;
                }

                var occupableWorkpoint = workpoint.GetComponent<OccupableWorkpoint>();
                if (occupableWorkpoint != null)
                {
                    occupableWorkpoint.SetOccuped(worker.GetInstanceID());
                }
            }
        }

        /// <summary>
        /// Frees every point whose stored worker id equals workerId, whichever component it is on.
        /// </summary>
        public void DisoccupeWorkpoint(int workerId)
        {
            var workpoints = _workPoints;
            if (workpoints == null || workpoints.Length == 0)
            {
                workpoints = GetComponentsInChildren<NavGraphPoint>();
            }

            foreach (var workpoint in workpoints)
            {
                var occupableWorkpoint = workpoint.GetComponent<OccupableWorkpoint>();
                if (occupableWorkpoint != null && occupableWorkpoint.WorkerId == workerId)
                {
                    occupableWorkpoint.Disoccuped();
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();

            _workersStarted = new HashSet<WorkerComponent>();

            // Task events are heard for the component's whole life, so TaskQueued is caught even
            // with no active state. Worker and bonus events are heard only while a state is
            // active.
            EventManager.Instance.AddEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
            _animator = LevelObject.GetComponent<Animator>();
        }

        private void OnDestroy()
        {
            EventManager.Instance?.RemoveEventListener<TaskInQueueEvent>(OnTaskManagerEvent);
        }

        protected override void ActivateCurrentState()
        {
            WorkProgress = 0;

            UpdateAnimatorProgressParameter();

            _workersStarted.Clear();
            _workStarted = false;

            // For WorkStartsWithoutWorkers this starts the coroutine at once. Its first step adds
            // zero because _lastStepTime equals Time.time, so the bonus refresh that follows still
            // applies before any progress accrues.
            CheckWorkCanBeStarted();
            RefreshResultSpeedBonus();

            EventManager.Instance.AddEventListener<WorkerComponentEvent>(OnWorkerEvent);
            EventManager.Instance.AddEventListener<BonusEvent>(OnBonusEvent);
        }

        protected override void OnActivationComplete()
        {
        }

        protected override void DeactivateCurrentState()
        {
            // There are three cases. If work is running for the task it started with, the task is
            // completed and work stopped. If it started with this task but is not running, the
            // task is cancelled. Otherwise work only stops and CurrentTask is kept.
            if (CurrentTask != null && ReferenceEquals(_workStartedWithTask, CurrentTask) && _workStarted)
            {
                SceneSingleton<TaskManager>.Instance?.CompleteTask(CurrentTask);
                StopWork();
                CurrentTask = null;
            }
            else if (CurrentTask != null && ReferenceEquals(_workStartedWithTask, CurrentTask))
            {
                SceneSingleton<TaskManager>.Instance?.CancelTask(CurrentTask);
                CurrentTask = null;
            }
            else
            {
                StopWork();
            }

            EventManager.Instance?.RemoveEventListener<WorkerComponentEvent>(OnWorkerEvent);
            EventManager.Instance?.RemoveEventListener<BonusEvent>(OnBonusEvent);
        }

        private void OnBonusEvent(BonusEvent bonusEvent)
        {
            // Only WorkSpeedBonus events for a bonus affecting this level object cause a
            // recalculation.
            if (!(bonusEvent.Target is WorkSpeedBonus))
            {
                return;
            }

            var bonus = (WorkSpeedBonus) bonusEvent.Target;

            if (bonus == null || !bonus.IsLevelObjectAffected(LevelObject))
            {
                return;
            }

            RefreshResultSpeedBonus();
        }

        private void RefreshResultSpeedBonus()
        {
            // The bonus restarts from 1 and multiplies: two affecting bonuses of 1.5 and 2 give 3.
            _resultSpeedBonus = 1;

            if (Level.Level.Instance == null)
            {
                return;
            }

            var workSpeedBonuses = Level.Level.Instance.GetBonuses<WorkSpeedBonus>();
            foreach (var bonus in workSpeedBonuses)
            {
                if (bonus.IsLevelObjectAffected(LevelObject))
                {
                    _resultSpeedBonus *= bonus.SpeedModifier;
                }
            }

            if (!string.IsNullOrEmpty(_animatorSpeedBonusParameter))
            {
                _animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorSpeedBonusParameter),
                    _resultSpeedBonus);
            }
        }

        private void CheckWorkCanBeStarted()
        {
            if (_workStarted)
            {
                return;
            }

            // The StateType rules work as follows. One worker needs a task and at least one
            // started worker. Without workers starts even with no task. All workers needs the
            // started count to equal WorkerCosts.Count plus Workers.Count; for example, 2 costs
            // and 1 assigned worker need 3 starts. Specific count needs at least WorkersCount. Any
            // other value throws ArgumentOutOfRangeException.
            switch (CurrentState.StateType)
            {
                case WorkStateType.WorkStartsWithOneWorker:
                {
                    if (CurrentTask == null)
                    {
                        return;
                    }

                    if (_workersStarted.Count > 0)
                    {
                        StartWork();
                    }

                    break;
                }
                case WorkStateType.WorkStartsWithoutWorkers:
                {
                    StartWork();
                    break;
                }
                case WorkStateType.WorkStartsWithAllWorkers:
                {
                    if (CurrentTask == null)
                    {
                        return;
                    }

                    if (_workersStarted.Count == CurrentTask.WorkerCosts.Count + CurrentTask.Workers.Count)
                    {
                        StartWork();
                    }

                    break;
                }
                case WorkStateType.WorkStartsWithSpecificWorkersCount:
                {
                    if (CurrentTask == null)
                    {
                        return;
                    }

                    if (_workersStarted.Count >= CurrentState.WorkersCount)
                    {
                        StartWork();
                    }

                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gives the speed factor for the next step. In one-worker mode it is the sum of the
        /// started workers' ResultSpeedBonus over the total worker slots: with 3 slots and two
        /// workers at 1, the speed is 2/3, so each arrival speeds the work up. It is 0 with no
        /// task, which stalls progress, and 1 for the other types.
        /// </summary>
        private float CurrentWorkSpeed()
        {
            switch (CurrentState.StateType)
            {
                case WorkStateType.WorkStartsWithOneWorker:
                {
                    if (CurrentTask == null)
                    {
                        return 0;
                    }

                    var commonSpeedBonus = 0f;
                    foreach (var worker in _workersStarted)
                    {
                        commonSpeedBonus += worker.ResultSpeedBonus;
                    }

                    return commonSpeedBonus / (CurrentTask.WorkerCosts.Count + CurrentTask.Workers.Count);
                }
                case WorkStateType.WorkStartsWithoutWorkers:
                case WorkStateType.WorkStartsWithAllWorkers:
                case WorkStateType.WorkStartsWithSpecificWorkersCount:
                {
                    return 1f;
                }
                default:
                {
                    return 0f;
                }
            }
        }

        private void StartWork()
        {
            // TaskStarted is announced only when a task exists. WorkStartsWithoutWorkers can run
            // with none.
            if (CurrentTask != null)
            {
                EventManager.Instance.DispatchEvent(new TaskInQueueEvent(TaskManagerEventType.TaskStarted,
                    CurrentTask));
            }

            _workStartedWithTask = CurrentTask;
            // Any running work coroutine is replaced, so only one advances progress at a time.
            if (_workCoroutine != null)
            {
                StopCoroutine(_workCoroutine);
            }
            _workCoroutine = StartCoroutine(PerformWork());
        }

        /// <summary>
        /// Resets the animator's progress parameter to 0 but leaves WorkProgress as it is.
        /// </summary>
        public void StopWork()
        {
            if (_animator != null && !string.IsNullOrEmpty(_animatorProgressParameter))
            {
                _animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorProgressParameter), 0);
            }

            if (_workCoroutine != null)
            {
                StopCoroutine(_workCoroutine);
            }

            _workStarted = false;
            _workStartedWithTask = null;
        }

        private IEnumerator PerformWork()
        {
            var wait = new WaitForSeconds(0.1f);

            // Starting the step clock now makes the first step add zero progress.
            _lastStepTime = Time.time;
            _workStarted = true;

            while (WorkProgress < 1)
            {
                var deltaTime = Time.time - _lastStepTime;
                _lastStepTime = Time.time;
                // For example, with WorkTime 10, speed 1 and bonus 1, each 0.1 s step adds 0.01,
                // taking about 10 s. A time scale above 1 multiplies the step, while one at or
                // below 1 counts as 1. The last step can push progress past 1.
                WorkProgress += deltaTime * (Time.timeScale > 1 ? Time.timeScale : 1) / CurrentState.WorkTime * CurrentWorkSpeed() * _resultSpeedBonus;

                UpdateAnimatorProgressParameter();

                EventManager.Instance.DispatchEvent(new WorkComponentEvent(WorkComponentEventType.WorkProgress, this));

                yield return wait;
            }

            // Once progress is done, no more workers are recorded as started.
            EventManager.Instance.RemoveEventListener<WorkerComponentEvent>(OnWorkerEvent);

            // Each started worker receives its share by index, in the set's enumeration order,
            // scaled by the product of every WorkResourcesBonus affecting this object.
            if (CurrentState.HasResourcesForWorkers())
            {
                var resourceMultiplier = Level.Level.Instance.GetBonuses<WorkResourcesBonus>().Where(resourceBonus =>
                        resourceBonus.IsLevelObjectAffected(LevelObject))
                    .Aggregate(1f, (current, resourceBonus) => current * resourceBonus.ResourceCountModifier);

                var workerIndex = 0;
                foreach (var workerComponent in _workersStarted)
                {
                    workerComponent.AddResourceValuesToBackpack(CurrentState.GetResourcesForWorker(workerIndex, resourceMultiplier));
                    workerIndex++;
                }
            }

            EventManager.Instance.DispatchEvent(new WorkComponentEvent(WorkComponentEventType.WorkComplete, this));

            // CurrentTask is cleared before completion, so a later deactivation finds no task and
            // neither completes nor cancels it a second time.
            if (CurrentTask != null && ReferenceEquals(_workStartedWithTask, CurrentTask))
            {
                var taskToComplete = CurrentTask;
                CurrentTask = null;
                SceneSingleton<TaskManager>.Instance.CompleteTask(taskToComplete);
            }
        }

        private void OnWorkerEvent(WorkerComponentEvent baseEvent)
        {
            // Only TaskStarted reports from workers listed in CurrentTask.Workers count toward
            // starting work.
            if (baseEvent.EventSubtype != WorkerComponentEventType.TaskStarted)
            {
                return;
            }

            if (CurrentTask == null)
            {
                return;
            }

            if (!CurrentTask.Workers.Contains(baseEvent.Target))
            {
                return;
            }

            _workersStarted.Add(baseEvent.Target);

            CheckWorkCanBeStarted();
        }

        private void OnTaskManagerEvent(TaskInQueueEvent baseEvent)
        {
            switch (baseEvent.EventSubtype)
            {
                case TaskManagerEventType.TaskQueued:
                {
                    // A task queued for this level object replaces CurrentTask and clears
                    // _workStarted. Other subtypes are ignored.
                    if (baseEvent.Target.Target != LevelObject)
                    {
                        break;
                    }

                    _workStarted = false;
                    CurrentTask = baseEvent.Target;
                    break;
                }
            }
        }

        private void UpdateAnimatorProgressParameter()
        {
            if (_animator != null && !string.IsNullOrEmpty(_animatorProgressParameter))
            {
                _animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorProgressParameter), WorkProgress);
            }
        }

        /// <summary>
        /// Returns null when no configured state matches the name.
        /// </summary>
        public IEnumerable<ResourceValue> GetResourcesForWorker(string levelObjectStateName)
        {
            return GetInnerStateForLevelObjectState(levelObjectStateName)?.GetAllResourcesForWorkers();
        }

        /// <summary>
        /// Checks every configured state, not only the current one.
        /// </summary>
        public bool HasResorcesForWorker()
        {
            foreach (var state in ComponentStates)
            {
                if (state.HasResourcesForWorkers())
                {
                    return true;
                }
            }

            return false;
        }

        public void OccupyWorkpoint(IReadOnlyDictionary<int, float[]> taskWaypoint)
        {
        }
    }
}
