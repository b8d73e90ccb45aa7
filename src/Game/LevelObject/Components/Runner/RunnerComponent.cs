/*
 * Moves a level object along the nav graph according to the active runner state and reports the
 * outcome through events. OnActivationComplete picks a destination, either the first reachable
 * tagged waypoint or the worker's task waypoint, and sets _running. Update then feeds the speed
 * bonus to the agent every frame, drives the animator velocity parameters, and ends the run
 * through RunComplete once the agent has no next point. Resources gathered with AddToBackpack can
 * be moved into the level on arrival. While a state is active, bonus events cause the product of
 * applicable RunnerSpeedBonus modifiers to be recomputed.
 */
using System;
using System.Collections.Generic;
using Belmera.Common.AnimationBehaviours;
using Belmera.Common.Events;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.Level;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Runner
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(NavGraphAgent))]
    public class RunnerComponent : BaseComponent<RunnerComponentState, RunnerStateType>
    {
        private const float UpdateRate = 0.013f;

        [SerializeField]
        [AnimatorParameterSelector]
        private string _animatorBackpackParameter;

        [SerializeField]
        [AnimatorParameterSelector]
        private string _animatorVelocityXParameter;

        [SerializeField]
        [AnimatorParameterSelector]
        private string _animatorVelocityYParameter;

        [SerializeField]
        [AnimatorParameterSelector]
        private string _animatorSpeedBonusParameter;

        [SerializeField]
        private List<RunnerComponentStateSpeedParameter> _speedParameters;

        /// <summary>
        /// Resources carried until a run ends in a state with ClearBackpackOnArrival set.
        /// </summary>
        private List<ResourceValue> _backpack;
        /// <summary>
        /// Set when a run starts and cleared when it ends or the state deactivates, so RunComplete
        /// fires once per run.
        /// </summary>
        private bool _running;
        private NavGraphAgent _agent;
        private Animator _animator;

        private HashSet<string> _animatorParametersForTags;
        /// <summary>
        /// Product of all speed bonus modifiers that affect this object; 1 means no bonus.
        /// </summary>
        private float _resultSpeedBonus;

        public RunnerStateType CurrentStateType => CurrentState.StateType;

        public bool BackpackIsEmpty => _backpack.Count == 0;

        public void AddToBackpack(IEnumerable<ResourceValue> resourceValues)
        {
            if (resourceValues == null)
            {
                return;
            }

            // The parameter is set to 1 whenever a non-null sequence arrives, even an empty one.
            // It returns to 0 when the backpack is moved into the level.
            if (!string.IsNullOrEmpty(_animatorBackpackParameter) && _animator != null)
            {
                _animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorBackpackParameter), 1);
            }

            _backpack.AddRange(resourceValues);
        }

        protected override void Awake()
        {
            base.Awake();
            _resultSpeedBonus = 1f;
            _agent = GetComponent<NavGraphAgent>();
            // Requires at least one entry in _speedParameters; only the first entry's speed is
            // applied.
            _agent.Speed = _speedParameters[0].Speed;
            _backpack = new List<ResourceValue>();
            _animator = GetComponent<Animator>();
            if (_animator == null)
            {
                return;
            }

            _animatorParametersForTags = new HashSet<string>();
        }

        protected override void ActivateCurrentState()
        {
            // Subscribing picks up later bonus changes, and the refresh covers bonuses already on
            // the level.
            SceneSingleton<EventManager>.Instance.AddEventListener<Bonuses.BonusEvent>(OnBonusEvent);
            RefreshResultSpeedBonus();
        }

        protected override void OnActivationComplete()
        {
            switch (CurrentState.StateType)
            {
                case RunnerStateType.TaggedWaypoint:
                    bool started = false;

                    // Tagged objects are tried in the order FindGameObjectsWithTag returns them.
                    // The first one that has a NavGraphPoint and a path cost below float.MaxValue
                    // becomes the destination.
                    foreach (GameObject go in GameObject.FindGameObjectsWithTag(CurrentState.TargetWaypointTag))
                    {
                        var targetPoint = go.GetComponent<NavGraphPoint>();

                        if (targetPoint == null)
                        {
                            continue;
                        }

                        if (SceneSingleton<NavGraph.NavGraph>.Instance.GetPath(_agent, targetPoint.AffectedEdges) < float.MaxValue)
                        {
                            _agent.Destination = targetPoint.AffectedEdges;
                            started = true;
                            _running = true;
                            break;
                        }
                    }

                    // Exactly one of StartRunning or TargetWaypointNotFound is sent, so listeners
                    // learn whether the run began.
                    SceneSingleton<EventManager>.Instance.DispatchEvent(
                        started ? new RunnerComponentEvent(RunnerComponentEventType.StartRunning, this) : new RunnerComponentEvent(RunnerComponentEventType.TargetWaypointNotFound, this)
                    );
                    break;
                case RunnerStateType.Task:
                    // The Task state needs a WorkerComponent on the same object; its TaskWaypoint
                    // becomes the destination.
                    var worker = GetComponent<Worker.WorkerComponent>();
                    _agent.Destination = worker.TaskWaypoint;
                    _running = true;
                    SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerComponentEvent(RunnerComponentEventType.StartRunning, this));
                    break;
                case RunnerStateType.Random:
                    throw new NotImplementedException();
                case RunnerStateType.Idle:
                    // Idle sets no destination, so no run starts and Update never reports
                    // completion.
                    SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerComponentEvent(RunnerComponentEventType.Idle, this));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void DeactivateCurrentState()
        {
            _agent.Destination = null;
            // With _running cleared, Update will not call RunComplete for a run that the state
            // change cut short.
            _running = false;
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<Bonuses.BonusEvent>(OnBonusEvent);
        }

        private void OnBonusEvent(Bonuses.BonusEvent bonusEvent)
        {
            // Only speed bonuses that affect this level object cause a recompute.
            if (!(bonusEvent.Target is RunnerSpeedBonus runnerSpeedBonus))
            {
                return;
            }

            if (runnerSpeedBonus == null || !runnerSpeedBonus.IsLevelObjectAffected(LevelObject))
            {
                return;
            }

            // The product is rebuilt from all bonuses on the level, not adjusted by the one bonus
            // in the event.
            RefreshResultSpeedBonus();
        }

        private void RefreshResultSpeedBonus()
        {
            _resultSpeedBonus = 1f;

            if (SceneSingleton<Level.Level>.Instance == null)
            {
                // Without a Level instance the multiplier stays at 1.
                return;
            }

            // Example: modifiers 1.5 and 0.8 that affect this object give 1.5 × 0.8 = 1.2. Bonuses
            // that do not affect it are skipped.
            foreach (RunnerSpeedBonus runnerSpeedBonus in SceneSingleton<Level.Level>.Instance.GetBonuses<RunnerSpeedBonus>())
            {
                if (!runnerSpeedBonus.IsLevelObjectAffected(LevelObject))
                {
                    continue;
                }

                _resultSpeedBonus *= runnerSpeedBonus.SpeedModifier;
            }

            if (!string.IsNullOrEmpty(_animatorSpeedBonusParameter))
            {
                LevelObject.GetComponent<Animator>().SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorSpeedBonusParameter), _resultSpeedBonus);
            }
        }

        private void MoveBackpackToLevelResources()
        {
            if (!string.IsNullOrEmpty(_animatorBackpackParameter) && _animator != null)
            {
                _animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorBackpackParameter), 0);
            }

            // Each entry is added to the level's counts before the event is sent.
            foreach (ResourceValue resourceValue in _backpack)
            {
                SceneSingleton<Level.Level>.Instance.ModifyResourceCount(resourceValue);
            }

            SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerBackpackEvent(RunnerBackpackEventType.ResourcesMovedToTheLevel, this, _backpack));
            // The event holds this same list, so a listener that keeps Resources beyond dispatch
            // will find it emptied.
            _backpack.Clear();
        }

        private void RunComplete()
        {
            switch (CurrentState.StateType)
            {
                case RunnerStateType.TaggedWaypoint:
                case RunnerStateType.Task:
                case RunnerStateType.Random:
                    // Depositing happens before CompleteRunning is dispatched.
                    if (CurrentState.ClearBackpackOnArrival)
                    {
                        MoveBackpackToLevelResources();
                    }

                    SceneSingleton<EventManager>.Instance.DispatchEvent(new RunnerComponentEvent(RunnerComponentEventType.CompleteRunning, this));
                    break;
                case RunnerStateType.Idle:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void Update()
        {
            // Applied every frame, so the agent always moves with the latest multiplier.
            _agent.SpeedBonus = _resultSpeedBonus;

            // No next point means the agent has nothing left to walk; if a run was in progress, it
            // has ended.
            if (!_agent.NextPoint.HasValue)
            {
                if (!_running)
                {
                    return;
                }

                // Cleared before RunComplete, so completion is reported once however many frames
                // the agent stays without a point.
                _running = false;
                RunComplete();
                return;
            }

            Vector2? directionToNextPoint = _agent.NextPoint - (Vector2)transform.position;
            // Example: next point (3,4), position (1,1) and Center (0,1) give (2,3) and then
            // (2,2), which goes to the X and Y animator parameters.
            Vector2? directionFromActualPosition = directionToNextPoint - _agent.Center;

            if (!string.IsNullOrEmpty(_animatorVelocityXParameter))
            {
                _animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorVelocityXParameter), directionFromActualPosition.Value.x);
            }

            if (!string.IsNullOrEmpty(_animatorVelocityYParameter))
            {
                _animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorVelocityYParameter), directionFromActualPosition.Value.y);
            }
        }
    }
}
