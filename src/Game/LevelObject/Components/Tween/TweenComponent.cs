/*
 * Plays the DOTween sequence that the current state's ScriptableTween builds for this component.
 * It dispatches TweenStart when the sequence begins and TweenComplete when it finishes. The kill
 * callback clears the stored sequence, and deactivation kills any sequence still held.
 */
using DG.Tweening;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;

namespace Belmera.Game.LevelObject.Components.Tween
{
    public class TweenComponent : BaseComponent<TweenComponentState, TweenComponentStateType>
    {
        private Sequence _tweenSequence;
        
        protected override void ActivateCurrentState()
        {
            // With no current state the sequence is null and nothing plays or dispatches.
            _tweenSequence = CurrentState?.ScriptableTween.GetTweenSequenceFor(this);

            if  (_tweenSequence == null)
                return;
            
            _tweenSequence.onComplete += OnTweenComplete;
            _tweenSequence.onKill += OnTweenKill;

            _tweenSequence.Play();
            
            SceneSingleton<EventManager>.Instance.DispatchEvent(new TweenComponentEvent(TweenComponentEventType.TweenStart, this));
        }

        private void OnTweenKill()
        {
            // Dropping the reference keeps deactivation from killing a sequence that is already
            // dead.
            _tweenSequence = null;
        }

        private void OnTweenComplete()
        {
            SceneSingleton<EventManager>.Instance.DispatchEvent(new TweenComponentEvent(TweenComponentEventType.TweenComplete, this));
        }

        protected override void OnActivationComplete()
        {
        }

        protected override void DeactivateCurrentState()
        {
            // Stops a sequence that may still be running, so it neither keeps animating nor
            // reports TweenComplete after the state changes.
            _tweenSequence?.Kill();
            _tweenSequence = null;
        }
    }
}
