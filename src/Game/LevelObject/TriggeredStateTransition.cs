/*
 * A serializable transition made of one trigger and the state descriptions it can lead to.
 * SetupTriggerHandler must run before Active is set, since both branches of the setter use the
 * handler. Setting Active to true subscribes and starts the handler; setting it to false stops and
 * unsubscribes. When the handler reports and IsComplete holds, this dispatches TriggersComplete
 * with itself, and a listener can then read TransitionDescription, a random pick from the list.
 */
using System;
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.Serialization;

namespace Belmera.Game.LevelObject
{
    [Serializable]
    public class TriggeredStateTransition
    {
        [SerializeField, Obsolete("Remove after RescueTeam")] private List<BaseTrigger> _triggers;
        [SerializeField] private BaseTrigger _trigger;

        [SerializeField, FormerlySerializedAs("_transitions")]
        private List<StateTransitionDescription> _states;

        private ITriggerHandler _triggerHandler;

        public bool Active
        {
            set
            {
                if (value)
                {
                    // With no states, activation neither subscribes nor starts the handler.
                    // Setting Active to false still stops it.
                    if (_states == null || _states.Count == 0)
                    {
                        return;
                    }

                    EventManager.Instance.AddEventListener<TriggerHandlerEvent>(OnTriggerEvent);
                    _triggerHandler.Start();
                }
                else
                {
                    _triggerHandler.Stop();
                    EventManager.Instance.RemoveEventListener<TriggerHandlerEvent>(OnTriggerEvent);
                }
            }
        }

        /// <summary>
        /// Random.Range excludes its int maximum, so 3 states give an index of 0 to 2.
        /// </summary>
        public StateTransitionDescription TransitionDescription => _states[UnityEngine.Random.Range(0, _states.Count)];

        public void SetupTriggerHandler(LevelObject owner)
        {
            // Owner-mode triggers get a handler bound to the owner. All others use the
            // parameterless GetHandler.
            if (_trigger is ITriggerWithLevelObject trigger &&
                trigger.TargetType == TriggerWithLevelObjectType.TriggerOwner)
            {
                _triggerHandler = trigger.GetHandler(owner);
                return;
            }

            _triggerHandler = _trigger.GetHandler();
        }

        private void OnTriggerEvent(TriggerHandlerEvent triggerHandlerEvent)
        {
            // Events from other transitions' handlers are ignored by reference comparison.
            if (!ReferenceEquals(_triggerHandler, triggerHandlerEvent.Target))
            {
                return;
            }

            if (_triggerHandler.IsComplete)
            {
                EventManager.Instance.DispatchEvent(
                    new TriggeredStateTransitionEvent(TriggeredStateTransitionEventType.TriggersComplete, this));
            }
        }

        public ITriggerHandler TriggerHandler => _triggerHandler;
    }
}
