/*
 * Counts level objects that enter listed states, or, in exit mode, level objects that leave them.
 * It reacts only to Disabled and StateChanged events and relies on LevelObjectStateTrigger for the
 * state-membership check.
 */
using System.Collections.Generic;
using Belmera.Common.Triggers;

// ReSharper disable CheckNamespace

namespace Belmera.Game.LevelObject
{
    public class LevelObjectStateTriggerHandler : TriggerWithLevelObjectHandler<LevelObjectEvent, LevelObjectEventType, LevelObject>
    {
        /// <summary>
        /// In exit mode, holds objects last seen in a listed state; each one can add to the count
        /// at most once per stay.
        /// </summary>
        private HashSet<LevelObject> _levelObjectsWaitingForExit = new HashSet<LevelObject>();

        public LevelObjectStateTriggerHandler(int neededCount, LevelObjectEventType eventType,
            Trigger<LevelObjectEvent, LevelObjectEventType, LevelObject> trigger) : base(
            neededCount, eventType, trigger)
        {
        }

        public LevelObjectStateTriggerHandler(int neededCount, LevelObjectEventType eventType,
            Trigger<LevelObjectEvent, LevelObjectEventType, LevelObject> trigger,
            LevelObject targetLevelObject) : base(
            neededCount, eventType, trigger, targetLevelObject)
        {
        }

        protected override void OnEvent(LevelObjectEvent triggerEvent)
        {
            if (triggerEvent.EventSubtype != LevelObjectEventType.Disabled && triggerEvent.EventSubtype != LevelObjectEventType.StateChanged)
            {
                return;
            }
            
            // An object that is waiting and now fails the conditions has left a listed state, so
            // it counts once. For example, with the list {Open}, a change to Open records the
            // object and a later change to Closed increases the count.
            if (_levelObjectsWaitingForExit.Contains(triggerEvent.Target) && !Trigger.EventFitsConditions(triggerEvent, this))
            {
                _levelObjectsWaitingForExit.Remove(triggerEvent.Target);
                IncreaseCount();
                return;
            }

            if (Trigger.EventFitsConditions(triggerEvent, this))
            {
                if (((LevelObjectStateTrigger) Trigger).OnExitFromThatStates)
                {
                    // In exit mode, an object that matches is only recorded here; HashSet makes a
                    // repeated match a no-op.
                    _levelObjectsWaitingForExit.Add(triggerEvent.Target);
                }
                else
                {
                    IncreaseCount();
                }
            }
        }
    }
}
