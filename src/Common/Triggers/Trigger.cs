using System;
using Belmera.Common.Events;
using UnityEngine;

namespace Belmera.Common.Triggers
{
    /// <summary>
    /// A trigger asset that completes after NeededCount events of subtype EventType that also pass
    /// EventFitsConditions.
    /// </summary>
    public abstract class Trigger<TEvent, TEventType, TEventTarget> : BaseTrigger
        where TEvent : BaseEvent<TEventType, TEventTarget>
        where TEventType : struct, IConvertible
    {
        [SerializeField] private int _neededCount = 1;
        [SerializeField] private TEventType _eventType;

        public int NeededCount => _neededCount;

        public TEventType EventType => _eventType;

        public override ITriggerHandler GetHandler()
        {
            // Each call returns a new handler, so handlers never share progress.
            return new TriggerHandler<TEvent, TEventType, TEventTarget>(NeededCount, EventType, this);
        }

        public abstract bool EventFitsConditions(TEvent triggerEvent, TriggerHandler<TEvent, TEventType, TEventTarget> triggerHandler);
    }
}
