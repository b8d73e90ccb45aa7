/*
 * Tracks which runners are at this base and counts them, with an optional tag filter. It listens
 * to runner events. When a runner on the base starts running, it is removed and a UnitLeft event
 * is dispatched. When a runner goes idle, it is checked against the base, or queued while
 * CurrentState is null and checked once activation completes. The listener is added on state
 * activation and removed on deactivation.
 */
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using Belmera.Utils.Tags;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.UnitsBase {
    [DisallowMultipleComponent]
    public partial class UnitsBaseComponent : BaseComponent<UnitsBaseComponentState, UnitsBaseStateType> {
        /// <summary>
        /// Runners reported idle while CurrentState was null; each is checked in
        /// OnActivationComplete.
        /// </summary>
        private HashSet<RunnerComponent> _runnersToCheckOnStart;
        /// <summary>
        /// Runners currently counted as on the base; being a set, each runner is held at most once.
        /// </summary>
        private HashSet<RunnerComponent> _runnersOnBase;


        /// <summary>
        /// Null or empty tags return the full count. Otherwise only runners whose level object's
        /// tag collection Contains the given tags are counted. E.g. three runners on the base, two
        /// of them matching: returns 2.
        /// </summary>
        public int GetUnitsOnBaseCount(ITagCollection unitTags) {
            int count = 0;
            if (unitTags == null || unitTags.Count == 0) {
                return _runnersOnBase.Count;
            }
            
            foreach (RunnerComponent runnerComponent in _runnersOnBase) {
                if (runnerComponent.LevelObject.TagCollection.Contains(unitTags)) {
                    count++;
                }
            }

            return count;
        }


        protected override void Awake() {
            base.Awake();

            _runnersToCheckOnStart = new HashSet<RunnerComponent>();
            _runnersOnBase = new HashSet<RunnerComponent>();
        }

        protected override void ActivateCurrentState() {
            SceneSingleton<EventManager>.Instance.AddEventListener<RunnerComponentEvent>(OnRunnerComponentEvent);
        }
        protected override void OnActivationComplete() {
            foreach (RunnerComponent runnerToCheck in _runnersToCheckOnStart) {
                CheckIfRunnerIsHere(runnerToCheck);
            }
        }
        protected override void DeactivateCurrentState() {
            // Instance? skips the removal when no event manager instance exists.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<RunnerComponentEvent>(OnRunnerComponentEvent);
        }


        private void OnRunnerComponentEvent(RunnerComponentEvent runnerComponentEvent) {
            if (runnerComponentEvent.EventSubtype == RunnerComponentEventType.StartRunning) {
                // Runners that start moving without having been on the base are ignored, so
                // UnitLeft fires only for runners that were counted.
                if (!_runnersOnBase.Contains(runnerComponentEvent.Target)) {
                    return;
                }
                
                _runnersOnBase.Remove(runnerComponentEvent.Target);
                SceneSingleton<EventManager>.Instance.DispatchEvent(new UnitsBaseComponentEvent(UnitsBaseComponentEventType.UnitLeft, this));
            } else if (runnerComponentEvent.EventSubtype == RunnerComponentEventType.Idle) {
                // Idle events that arrive before a state is set are deferred rather than dropped.
                if (CurrentState == null) {
                    _runnersToCheckOnStart.Add(runnerComponentEvent.Target);
                    return;
                }
                
                CheckIfRunnerIsHere(runnerComponentEvent.Target);
            }
        }
    }
}
