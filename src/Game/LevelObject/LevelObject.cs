/*
 * A level object's state machine, driven by a serialized list of named states. RefreshState finds
 * the state matching _currentStateName, activates that state's transitions, plays its animator
 * state on the cached child Animators, dispatches StateChanged when the state differs, and invokes
 * onRefreshState. On enable, a coroutine waits until the end of the frame, then subscribes to
 * TriggeredStateTransitionEvent, refreshes the state and dispatches Enabled. OnDisable
 * unsubscribes and dispatches Disabled. A triggered transition that belongs to the current state
 * either destroys the object, replaces it with a new instance, or switches the state in place.
 * CheckForAnimationEnd dispatches AnimationEnd once a non-looping clip has played through.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Game.TaskManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine;

// ReSharper disable CheckNamespace

namespace Belmera.Game.LevelObject
{
    [DisallowMultipleComponent]
    public class LevelObject : MonoBehaviour, IOnLevelMouseHandler
    {
        
        /// <summary>
        /// Invoked at the end of every RefreshState that finds its state, including refreshes where
        /// the state name did not change.
        /// </summary>
        public System.Action onRefreshState;
        
        [SerializeField, CoreTag] private TagCollection _tagCollection;
        public TagCollection TagCollection
        {
            get { return _tagCollection; }
        }
        
        /// <summary>
        /// The setter refreshes at once. Setting the same name again re-applies the state but
        /// dispatches no StateChanged event.
        /// </summary>
        [SerializeField, StatesListSelector] private string _currentStateName;
        public string CurrentStateName
        {
            get { return _currentStateName; }
            set
            {
                _currentStateName = value;
                RefreshState();
            }
        }

        [SerializeField] private List<LevelObjectState> _states;
        public LevelObjectState CurrentState { get; private set; }

        private string _animatorStateName;

        /// <summary>
        /// Coroutine handles are kept so that OnDisable and RefreshState can stop a pending run.
        /// </summary>
        private Coroutine _delayedEnableCoroutine, _animationEndCoroutine;
        private List<Animator> _animators;

        public int GetMouseHandlerPriority()
        {
            return 1;
        }

        /// <summary>
        /// Resolves the state named by stateNameWithTask, which must be one of _states, or uses the
        /// current state when no name is given. With exactly one transition, that transition's
        /// target is returned whatever the task. Otherwise task defaults to the state's first task,
        /// and the first transition whose TaskTriggerHandler contains that task gives the result.
        /// If none matches, the method returns null.
        /// </summary>
        public string GetStateNameAfterTask(string stateNameWithTask = null, Task task = null)
        {
            LevelObjectState stateWithTask = null;
            if (stateNameWithTask != null)
            {
                foreach (var state in _states)
                {
                    if (state.Name != stateNameWithTask)
                    {
                        continue;
                    }

                    stateWithTask = state;
                    break;
                }
            }
            else
            {
                stateWithTask = CurrentState;
            }


            if (stateWithTask.StateTransitions.Count == 1)
            {
                return stateWithTask.StateTransitions[0].TransitionDescription.TargetStateName;
            }

            if (task == null)
            {
                task = stateWithTask.Tasks[0];
            }

            foreach (var stateTransition in stateWithTask.StateTransitions)
            {
                if (stateTransition.TriggerHandler is TaskTriggerHandler taskTriggerHandler && taskTriggerHandler.ContainsTask(task))
                {
                    return stateTransition.TransitionDescription.TargetStateName;
                }
            }

            return null;
        }

        private void Awake()
        {
            // GetComponentsInChildren without includeInactive caches only the Animators active at
            // Awake, including any on this object itself.
            _animators = GetComponentsInChildren<Animator>().ToList();

            foreach (var state in _states)
            {
                // Binds each transition's trigger handler to this object once, before any enable.
                foreach (var transition in state.StateTransitions)
                {
                    transition.SetupTriggerHandler(this);
                }
            }
        }

        private void OnEnable()
        {
            _delayedEnableCoroutine = StartCoroutine(DelayedEnable());
        }


        private void OnDisable()
        {
            foreach (var animator in _animators)
            {
                // Rebind resets each animator, so the next enable starts its animation from a
                // clean state.
                animator.Rebind();
            }

            // Stops a DelayedEnable that has not yet run, so an object disabled in the same frame
            // never subscribes or dispatches Enabled.
            if (_delayedEnableCoroutine != null)
            {
                StopCoroutine(_delayedEnableCoroutine);
            }

            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TriggeredStateTransitionEvent>(OnTriggeredStateTransitionEvent);
            SceneSingleton<EventManager>.Instance?.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.Disabled, this));
        }

        /// <summary>
        /// Every level object receives every triggered transition event, so only transitions listed
        /// in the current state are acted on.
        /// </summary>
        private void OnTriggeredStateTransitionEvent(TriggeredStateTransitionEvent baseEvent)
        {
            if (CurrentState == null)
            {
                return;
            }
            
            TriggeredStateTransition transition = baseEvent.Target;
            
            if (!CurrentState.StateTransitions.Contains(transition))
            {
                return;
            }

            PerformTransition(transition.TransitionDescription);
        }
        
        /// <summary>
        /// Waiting until the end of the frame lets a new instance receive its state name from
        /// PerformTransition before RefreshState reads it.
        /// </summary>
        private IEnumerator DelayedEnable()
        {
            yield return new WaitForEndOfFrame();
            
            SceneSingleton<EventManager>.Instance.AddEventListener<TriggeredStateTransitionEvent>(
                OnTriggeredStateTransitionEvent);
            RefreshState();
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.Enabled, this));
        }

        private void RefreshState()
        {
            // Compared before CurrentState is cleared, so StateChanged fires on the first refresh
            // and whenever the name changes.
            bool stateIsDifferent = CurrentState == null || CurrentState.Name != _currentStateName;
            CurrentState = null;

            foreach (var levelObjectState in _states)
            {
                if (levelObjectState.Name != _currentStateName)
                {
                    continue;
                }

                CurrentState = levelObjectState;
                break;
            }

            if (CurrentState == null)
            {
                Debug.LogError("Missing State: " + name);
                return;
            }

            CurrentState.Active = true;

            // The animation restarts only when the animator state name changes; moving to another
            // state with the same animator state leaves playback untouched.
            if (_animators.Count > 0 && _animatorStateName != CurrentState.AnimatorStateName)
            {
                _animatorStateName = CurrentState.AnimatorStateName;

                if (_animationEndCoroutine != null)
                {
                    StopCoroutine(_animationEndCoroutine);
                }

                int stateHashForAnimator = Animator.StringToHash(_animatorStateName);

                // The state is looked up only in layer 0 of the first animator, and is then played
                // on every layer of every cached animator.
                if (_animators[0].HasState(0, stateHashForAnimator))
                {
                    foreach (var animator in _animators)
                    {
                        for (int layerInd = 0; layerInd < animator.layerCount; layerInd++)
                        {
                            // With randomization, each layer starts at its own normalized time
                            // between 0 and 1.
                            animator.Play(stateHashForAnimator, layerInd,
                                CurrentState.RandomizeAnimatorStartTime ? Random.Range(0f, 1f) : 0);
                        }
                    }

                    _animationEndCoroutine = StartCoroutine(CheckForAnimationEnd());
                }
            }

            if (stateIsDifferent)
            {
                SceneSingleton<EventManager>.Instance.DispatchEvent(
                    new LevelObjectEvent(LevelObjectEventType.StateChanged, this));
            }

            onRefreshState?.Invoke();
        }

        /// <summary>
        /// An empty target state destroys this object. A target prefab is instantiated as a sibling
        /// in the target state, and then this object is destroyed. Otherwise the object switches to
        /// the target state. The names are cleared before Destroy, so code that runs before the
        /// object is gone finds no state.
        /// </summary>
        private void PerformTransition(StateTransitionDescription transition)
        {
            if (string.IsNullOrEmpty(transition.TargetStateName))
            {
                _currentStateName = null;
                CurrentState = null;
                _animatorStateName = null;

                Destroy(gameObject);
                return;
            }

            // The offset is applied before the copy is positioned, so the replacement appears at
            // the shifted position.
            transform.position += transition.TransformOffset;

            if (transition.TargetLevelObject != null)
            {
                var newLevelObject = Instantiate(transition.TargetLevelObject);
                newLevelObject.transform.parent = transform.parent;
                newLevelObject.gameObject.transform.position = transform.position;
                // Setting the private field directly works because the new instance reads it only
                // in its deferred DelayedEnable.
                newLevelObject.GetComponent<LevelObject>()._currentStateName = transition.TargetStateName;
                
                _currentStateName = null;
                CurrentState = null;
                _animatorStateName = null;

                Destroy(gameObject);

            }
            else
            {
                _currentStateName = transition.TargetStateName;
                RefreshState();
            }
        }

        /// <summary>
        /// Polls once per frame until layer 0 of the first animator has entered the current
        /// animator state. Zero-length or looping clips never raise AnimationEnd.
        /// </summary>
        private IEnumerator CheckForAnimationEnd()
        {
            var wait = new WaitForEndOfFrame();

            while (!_animators[0].GetCurrentAnimatorStateInfo(0).IsName(CurrentState.AnimatorStateName))
            {
                yield return wait;
            }

            var info = _animators[0].GetCurrentAnimatorStateInfo(0);

            if (info.length == 0 || info.loop)
            {
                yield break;
            }

            yield return new WaitForSeconds(info.length);

            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.AnimationEnd, this));
        }
        
    }
}
