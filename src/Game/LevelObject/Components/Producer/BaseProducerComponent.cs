/*
 * Runs a timed production cycle for a level object state. A coroutine steps every 0.1 seconds and
 * adds to Progress the elapsed time divided by the state's Time and multiplied by SpeedModifier.
 * When Progress reaches 1 it calls the subclass's Produce. Activation starts the cycle at once if
 * the scene's Level has started, and otherwise waits for a LevelStarted event. Deactivation
 * removes that listener, stops the coroutine, and resets Progress and the animator progress
 * parameter to zero. Subclasses supply Produce, the per-step update event and their own speed
 * modifier.
 */
using System.Collections;
using Belmera.Common.AnimationBehaviours;
using Belmera.Utils.Cache;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Producer
{
    public abstract class BaseProducerComponent<T> : BaseComponent<T, BaseProducerComponentStateType> where T : BaseProducerComponentState
    {
        [SerializeField, AnimatorParameterSelector]
        private string _animatorProgressParameter;
        
        [SerializeField, AnimatorParameterSelector]
        private string _animatorSpeedBonusParameter;
        
        
        private Animator _animator;
        
        /// <summary>
        /// Stays 0 until a subclass assigns SpeedModifier, and while it is 0 each step adds nothing
        /// to Progress.
        /// </summary>
        private float _speedModifier;
        
        private Coroutine _producingCoroutine;
        
        /// <summary>
        /// Time.time of the previous step, so each step measures the time that really passed
        /// instead of assuming exactly 0.1 seconds.
        /// </summary>
        private float _lastStepTime;
        
        protected abstract void Produce();
        
        protected abstract void DispatchUpdateEvent();
        
        public float Progress { get; set; }
        
        protected float SpeedModifier { get => _speedModifier; set => _speedModifier = value; }

        protected override void Awake()
        {
            base.Awake();
            
            _animator = LevelObject.GetComponent<Animator>();
        }

        protected override void ActivateCurrentState()
        {            
            // With no Level or a Level that has not started, production is deferred: the listener
            // below starts it when LevelStarted arrives.
            if (Belmera.Utils.Singleton.SceneSingleton<Level.Level>.Instance == null ||
                !Belmera.Utils.Singleton.SceneSingleton<Level.Level>.Instance.Started)
            {
                Belmera.Utils.Singleton.SceneSingleton<Belmera.Common.Events.EventManager>.Instance?.AddEventListener<Level.LevelEvent>(OnLevelEvent);
                return; 
            }

            StartProducing();
        }
        
        private void OnLevelEvent(Level.LevelEvent levelEvent)
        {
            // Any other level event subtype is ignored.
            if(levelEvent.EventSubtype != Level.LevelEventType.LevelStarted)
                return;
            
            StartProducing();
        }

        protected override void OnActivationComplete()
        {
        }

        protected override void DeactivateCurrentState()
        {
            Belmera.Utils.Singleton.SceneSingleton<Belmera.Common.Events.EventManager>.Instance?.RemoveEventListener<Level.LevelEvent>(OnLevelEvent);
            StopProducing();
            Progress = 0.0f;
            UpdateAnimatorProgressParameter();
        }

        protected virtual void RefreshResultSpeedBonus()
        {
            // Skipped when no parameter name is set.
            if (!string.IsNullOrEmpty(_animatorSpeedBonusParameter))
                LevelObject.GetComponent<Animator>().SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorSpeedBonusParameter), _speedModifier);
        }

        protected virtual void StartProducing()
        {
            // Stopping first means a restart never leaves two producing coroutines running, and
            // each new cycle begins at zero progress.
            StopProducing();
            Progress = 0.0f;
            _producingCoroutine = StartCoroutine(Producing());
        }

        protected void StopProducing()
        {
            if (_producingCoroutine == null)
                return;

            StopCoroutine(_producingCoroutine);
            _producingCoroutine = null;
        }

        private IEnumerator Producing()
        {
            // One WaitForSeconds instance is reused for every iteration.
            WaitForSeconds waitForTime = new WaitForSeconds(0.1f);

            _lastStepTime = Time.time;

            while (true)
            {
                yield return waitForTime;
                float deltaTime = Time.time - _lastStepTime;
                _lastStepTime = Time.time;
                
                // Without a state the elapsed time is still consumed, because _lastStepTime has
                // already moved on, but no progress is added.
                if(CurrentState == null)
                    continue;
                
                // A time scale above 1 multiplies the step again; at 1 or below the factor is 1.
                // Example: state Time 5, SpeedModifier 1.5, deltaTime 0.1 and timeScale 1 give 0.1
                // / 5 * 1.5 = 0.03 per step, so about 34 steps.
                Progress += deltaTime * (Time.timeScale > 1.0f ? Time.timeScale : 1.0f) / CurrentState.Time * SpeedModifier;
                DispatchUpdateEvent();

                // Progress can overshoot 1; the surplus is dropped when it is reset to 0.
                if (Progress >= 1.0f)
                {
                    Produce();
                    Progress = 0.0f;
                    // A OneTimeProducing state, or a state cleared during Produce, ends the loop
                    // after one product.
                    if (CurrentState == null || CurrentState.StateType == BaseProducerComponentStateType.OneTimeProducing)
                        yield break;
                    
                }

                // Runs after the reset, so the animator shows 0 right after a product.
                UpdateAnimatorProgressParameter();
            }
        }

        private void UpdateAnimatorProgressParameter()
        {
            if (_animator != null && !string.IsNullOrEmpty(_animatorProgressParameter))
                _animator.SetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorProgressParameter), Progress);
        }
    }
}
