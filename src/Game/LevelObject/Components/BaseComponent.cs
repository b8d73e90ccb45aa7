/*
 * Runs a MonoBehaviour according to the state of the LevelObject on the same GameObject. While the
 * component is enabled, it listens for StateChanged events about that object and picks the first
 * serialized component state whose list contains the new state name. It then calls the subclass
 * hooks. Moving straight from one matching state to another calls DeactivateCurrentState and then
 * ActivateCurrentState. Leaving every matching state calls Deactivate, which clears CurrentState
 * and Active. OnActivationComplete runs at the end of the frame through a coroutine that each
 * activation restarts and each deactivation stops, and disabling the component deactivates it
 * before unsubscribing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components
{
    [RequireComponent(typeof(LevelObject))]
    public abstract class BaseComponent<TComponentState, TComponentStateType> : MonoBehaviour, IBaseComponent
        where TComponentState : BaseComponentState<TComponentStateType>
        where TComponentStateType : struct, IConvertible
    {
        /// <summary>
        /// The order matters: both lookups return the first entry whose level-object state list
        /// contains the given name.
        /// </summary>
        [SerializeField] private List<TComponentState> _componentStates;

        /// <summary>
        /// Handle of the pending end-of-frame callback, kept so that a newer activation or a
        /// deactivation can stop it before it fires.
        /// </summary>
        private Coroutine _delayedActivationCoroutine;

        /// <summary>
        /// True from the first matching state until Deactivate. It stays true while switching
        /// directly between two matching states.
        /// </summary>
        public bool Active { get; private set; }
        protected TComponentState CurrentState { get; private set; }
        protected List<TComponentState> ComponentStates => _componentStates;
        public LevelObject LevelObject { get; private set; }

        protected virtual void Awake()
        {
            LevelObject = GetComponent<LevelObject>();
        }

        /// <summary>
        /// Returns the first matching entry, or null when none matches. It only looks the state up
        /// and never changes CurrentState.
        /// </summary>
        protected TComponentState GetInnerStateForLevelObjectState(string levelObjectStateName)
        {
            foreach (var state in ComponentStates)
            {
                if (state.IsLevelObjectStateAffected(levelObjectStateName))
                {
                    return state;
                }
            }

            return default(TComponentState);
        }

        protected abstract void ActivateCurrentState();
        protected abstract void OnActivationComplete();
        protected abstract void DeactivateCurrentState();

        private void OnEnable()
        {
            EventManager.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectStateChanged);
        }

        private void OnDisable()
        {
            if (Active)
            {
                Deactivate();
            }

            // Instance is null-checked here, unlike in OnEnable.
            EventManager.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectStateChanged);
        }

        private void OnLevelObjectStateChanged(LevelObjectEvent baseEvent)
        {
            // Events about other level objects and subtypes other than StateChanged are ignored.
            if (baseEvent.Target == null || baseEvent.Target != LevelObject ||
                baseEvent.EventSubtype != LevelObjectEventType.StateChanged)
            {
                return;
            }

            CheckState(baseEvent.Target.CurrentStateName);
        }

        protected void CheckState(string levelObjectStateName)
        {
            foreach (var state in ComponentStates)
            {
                if (!state.IsLevelObjectStateAffected(levelObjectStateName))
                {
                    continue;
                }

                // The same state instance matched again: nothing is reactivated, so subclass
                // progress is not reset.
                if (ReferenceEquals(CurrentState, state))
                {
                    return;
                }

                // Coming from another state, only the old state is deactivated and Active stays
                // true. Coming from no state, Active is set.
                if (CurrentState != null)
                {
                    DeactivateCurrentState();
                }
                else
                {
                    Active = true;
                }

                Activate(state);

                return;
            }

            // No entry matches the new state name: deactivate only if something is active, so
            // DeactivateCurrentState is never reached here without a current state.
            if (!Active)
            {
                return;
            }

            Deactivate();
        }

        private void Activate(TComponentState newState)
        {
            // Assigned before the hook so the subclass reads the new state.
            CurrentState = newState;
            ActivateCurrentState();
            
            if (_delayedActivationCoroutine != null)
            {
                StopCoroutine(_delayedActivationCoroutine);
            }
            _delayedActivationCoroutine = StartCoroutine(DelayedActivation());
        }

        private IEnumerator DelayedActivation()
        {
            yield return new WaitForEndOfFrame();
            OnActivationComplete();
        }

        private void Deactivate()
        {
            if (_delayedActivationCoroutine != null)
            {
                StopCoroutine(_delayedActivationCoroutine);
            }
            DeactivateCurrentState();
            Active = false;
            // Cleared only after the hook so DeactivateCurrentState still sees the outgoing state.
            CurrentState = default(TComponentState);
        }
    }
}
