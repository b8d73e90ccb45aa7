/*
 * Makes a level object a worker in the task system. On state activation it registers with the task
 * manager, adds one unit of its resource to the level, and subscribes to bonus and runner events;
 * deactivation reverses each of these. StartTask assigns a task, occupies a work point on the
 * target and dispatches TaskRecieved. CompleteTask and CancelTask dispatch their events before
 * clearing the task. The speed bonus is the product of the worker-speed bonuses that affect this
 * object. It is recomputed on bonus events and when a task run completes, and is optionally
 * written to the animator.
 */
using Belmera.Common.AnimationBehaviours;
using Belmera.Common.Events;
using Belmera.Game.Bonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.LevelObject.Components.Common;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.Worker {
    [DisallowMultipleComponent]
    public class WorkerComponent : BaseComponent<WorkerComponentState, WorkerComponentStateType> {
        [AnimatorParameterSelector] [SerializeField] private string _animatorSpeedBonusParameter;

        /// <summary>
        /// Product of the modifiers of every WorkerSpeedBonus affecting this object; 1 when none
        /// apply.
        /// </summary>
        private float _resultSpeedBonus;
        /// <summary>
        /// Work point occupied for the current task; set in StartTask and not reset by ClearTask.
        /// </summary>
        private IReadOnlyDictionary<int, float[]> _taskWaypoint;
        private RunnerComponent _runnerComponent;

        /// <summary>
        /// Null when the state's resource is not a WorkerResource, because of the as-cast.
        /// </summary>
        public WorkerResource WorkerResource => CurrentState.Resource as WorkerResource;
        public IReadOnlyDictionary<int, float[]> TaskWaypoint => _taskWaypoint;
        public TaskInQueue CurrentTask { get; private set; }
        public float ResultSpeedBonus => _resultSpeedBonus;


        protected override void Awake() {
            base.Awake();

            // May be null; the worker then counts as having an empty backpack, and backpack
            // additions are skipped.
            _runnerComponent = GetComponent<RunnerComponent>();
        }

        protected override void ActivateCurrentState() {
            SceneSingleton<TaskManager>.Instance.AddWorker(this);
            // Counts this worker in the level's resource total; undone by the -1 in
            // DeactivateCurrentState.
            SceneSingleton<Level.Level>.Instance.ModifyResourceCount(CurrentState.Resource, 1f);
            SceneSingleton<EventManager>.Instance.AddEventListener<BonusEvent>(OnBonusEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<RunnerComponentEvent>(OnRunnerEvent);

            // Computed right away so that bonuses which existed before activation already apply.
            RefreshResultSpeedBonus();
        }
        protected override void OnActivationComplete() {
        }
        protected override void DeactivateCurrentState() {
            // Null-conditional calls skip each step whose singleton instance is missing.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<BonusEvent>(OnBonusEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<RunnerComponentEvent>(OnRunnerEvent);
            SceneSingleton<Level.Level>.Instance?.ModifyResourceCount(CurrentState.Resource, -1f);
            SceneSingleton<TaskManager>.Instance?.RemoveWorker(this);
        }


        /// <summary>
        /// Free means: a state is set, there is no task, the backpack is empty or there is no
        /// runner, and the state type is Active.
        /// </summary>
        public bool IsFree() {
            return CurrentState != null
                   && CurrentTask == null
                   && (_runnerComponent == null || _runnerComponent.BackpackIsEmpty)
                   && CurrentState.StateType == WorkerComponentStateType.Active;
        }

        public void StartTask(TaskInQueue newTask, IReadOnlyDictionary<int, float[]> taskWaypoint) {
            // A new task is ignored while one is in progress, and the caller gets no signal.
            if (CurrentTask != null) {
                return;
            }

            CurrentTask = newTask;
            // Precondition: the task's target carries a WorkComponent.
            newTask.Target.GetComponent<WorkComponent>().OccupyWorkpoint(taskWaypoint);
            _taskWaypoint = taskWaypoint;

            // Dispatched after CurrentTask is set, so the event constructor captures the new task.
            SceneSingleton<EventManager>.Instance.DispatchEvent(new WorkerComponentEvent(WorkerComponentEventType.TaskRecieved, this));
        }
        public void CompleteTask() {
            if (CurrentTask == null) {
                return;
            }

            // Dispatched before ClearTask so that the event still captures the finished task.
            SceneSingleton<EventManager>.Instance?.DispatchEvent(new WorkerComponentEvent(WorkerComponentEventType.TaskComplete, this));
            ClearTask();
        }
        public void CancelTask() {
            if (CurrentTask == null) {
                return;
            }

            SceneSingleton<EventManager>.Instance?.DispatchEvent(new WorkerComponentEvent(WorkerComponentEventType.TaskCancelled, this));
            ClearTask();
        }

        public void AddResourceValuesToBackpack(IEnumerable<ResourceValue> resourceValues) {
            _runnerComponent?.AddToBackpack(resourceValues);
        }


        private void ClearTask() {
            CurrentTask = null;
        }

        private void OnBonusEvent(BonusEvent bonusEvent) {
            // Only worker speed bonuses that affect this level object trigger a recompute.
            if (!(bonusEvent.Target is WorkerSpeedBonus workerSpeedBonus)
                || workerSpeedBonus == null
                || !workerSpeedBonus.IsLevelObjectAffected(LevelObject)) {
                return;
            }

            RefreshResultSpeedBonus();
        }

        private void RefreshResultSpeedBonus() {
            // Resetting to 1 each time means bonuses that no longer apply drop out; the value
            // stays 1 when there is no level instance.
            _resultSpeedBonus = 1f;

            if (SceneSingleton<Level.Level>.Instance == null) {
                return;
            }

            foreach (WorkerSpeedBonus workerBonus in SceneSingleton<Level.Level>.Instance.GetBonuses<WorkerSpeedBonus>()) {
                if (!workerBonus.IsLevelObjectAffected(LevelObject)) {
                    continue;
                }

                // E.g. modifiers 1.5 and 0.8 give 1.2.
                _resultSpeedBonus *= workerBonus.SpeedModifier;
            }

            // The animator is written only when a parameter name is configured; this requires an
            // Animator on the level object.
            if (!string.IsNullOrEmpty(_animatorSpeedBonusParameter)) {
                var animator = LevelObject.GetComponent<Animator>();
                animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorSpeedBonusParameter), _resultSpeedBonus);
            }
        }

        private void OnRunnerEvent(RunnerComponentEvent runnerComponentEvent) {
            // Reacts only while active, only to this object's own runner, and only when a run
            // completes.
            if (!Active
                || runnerComponentEvent.Target.LevelObject != LevelObject
                || runnerComponentEvent.EventSubtype != RunnerComponentEventType.CompleteRunning) {
                return;
            }

            // Finishing a run while in the Task state marks the task as started, and the bonus is
            // refreshed at that point.
            if (runnerComponentEvent.Target.CurrentStateType == RunnerStateType.Task) {
                SceneSingleton<EventManager>.Instance.DispatchEvent(new WorkerComponentEvent(WorkerComponentEventType.TaskStarted, this));
                RefreshResultSpeedBonus();
            }
        }
    }
}
