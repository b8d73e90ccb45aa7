/*
 * Defines a level condition that can be undone after it completes. Events from the main trigger
 * handler and the cancel trigger handler both arrive in OnTriggerEvent. Update events become
 * condition Update events. Any other event either cancels or re-checks completion, and then stops
 * the handler that sent it. On completion the cancel handler starts. When the cancel handler
 * reaches its needed count, the condition turns incomplete, restarts its main handler and
 * dispatches CancelComplete.
 */
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using System;
using UnityEngine;
using Belmera.Utils.Singleton;

namespace Belmera.Game.Level
{
    [Serializable]
    public class CancelableLevelCondition : LevelCondition
    {
        [SerializeField]
        private BaseTrigger _cancelTrigger;

        /// <summary>
        /// Created in StartListen; null before that and again after StopListen.
        /// </summary>
        private ITriggerHandler _cancelTriggerHandler;

        public override int CurrentCount
        {
            // Progress comes only from the main handler; the cancel handler's count never shows
            // here.
            get { return _triggerHandler.CurrentCount; }
        }

        public override void StartListen()
        {
            base.StartListen();
            IsComplete = false;

            // A repeated StartListen keeps the existing handler. With no cancel trigger assigned,
            // the condition cannot be undone.
            if (_cancelTriggerHandler != null || _cancelTrigger == null)
            {
                return;
            }

            // Obtained but not started; CheckComplete starts it only once the condition completes.
            _cancelTriggerHandler = _cancelTrigger.GetHandler();
        }

        public override void StopListen()
        {
            base.StopListen();
            IsComplete = false;
            if (_cancelTriggerHandler == null)
            {
                return;
            }

            _cancelTriggerHandler.Stop();
            _cancelTriggerHandler = null;
        }

        protected override void OnTriggerEvent(TriggerHandlerEvent triggerHandlerEvent)
        {
            // Events from any other handler are ignored.
            if(_triggerHandler != triggerHandlerEvent.Target && _cancelTriggerHandler != triggerHandlerEvent.Target)
            {
                return;
            }

            switch (triggerHandlerEvent.EventSubtype)
            {
                case TriggerHandlerEventType.TriggerHandlerUpdate:
                    {
                        SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelConditionEvent(LevelConditionEventType.Update, this));
                        break;
                    }

                default:
                    {
                        // Cancels only while complete and once the cancel handler's count reaches
                        // its needed count; any other non-update event re-checks completion.
                        if(triggerHandlerEvent.Target == _cancelTriggerHandler && IsComplete && _cancelTriggerHandler.CurrentCount >= _cancelTriggerHandler.NeededCount)
                        {
                            IsComplete = false;
                            _triggerHandler.Start();
                            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelConditionEvent(LevelConditionEventType.CancelComplete, this));
                        }
                        else
                        {
                            CheckComplete();
                        }

                        // On completion this stops the main handler after CheckComplete started
                        // the cancel one; on cancel it stops the cancel handler after the main one
                        // restarted.
                        triggerHandlerEvent.Target.Stop();
                        break;
                    }
            }
        }

        protected override void CheckComplete()
        {
            // With NeededCount 3 and count 3, this completes once; later checks while complete
            // return early, so Complete is dispatched once per completion.
            if(CurrentCount < NeededCount || IsComplete)
            {
                return;
            }

            IsComplete = true;
            SceneSingleton<EventManager>.Instance.DispatchEvent(new LevelConditionEvent(LevelConditionEventType.Complete, this));
            _cancelTriggerHandler?.Start();
        }
    }
}
