using System;
using Belmera.Common.Events;
using Belmera.Utils.Singleton;

namespace Belmera.Common.Triggers
{
    /// <summary>
    /// Counts the trigger's events at runtime and reports each count through the EventManager.
    /// </summary>
    public class TriggerHandler<TEvent, TEventType, TEventTarget> : ITriggerHandler
        where TEvent : BaseEvent<TEventType, TEventTarget>
        where TEventType : struct, IConvertible
    {
        public int NeededCount { get; protected set; }
        public TEventType EventType { get; protected set; }
        public Trigger<TEvent, TEventType, TEventTarget> Trigger { get; protected set; }
        public int CurrentCount { get; private set; }
        /// <summary>
        /// Uses &gt;=, so counts past NeededCount stay complete.
        /// </summary>
        public bool IsComplete => CurrentCount >= NeededCount;

        public TriggerHandler(int neededCount, TEventType eventType, Trigger<TEvent, TEventType, TEventTarget> trigger)
        {
            NeededCount = neededCount;
            EventType = eventType;
            Trigger = trigger;
        }

        /// <summary>
        /// Count from zero and listen to the trigger's events.
        /// </summary>
        public virtual void Start()
        {
            CurrentCount = 0;
            // Removing first keeps repeated Start calls from registering the callback twice.
            SceneSingleton<EventManager>.Instance.RemoveEventListener<TEvent>(OnEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<TEvent>(OnEvent);
        }

        public virtual void Stop()
        {
            // Instance may be null here, for example during teardown.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TEvent>(OnEvent);
        }

        /// <summary>
        /// An event of the trigger's type that fits its conditions counts.
        /// </summary>
        protected virtual void OnEvent(TEvent triggerEvent)
        {
            // The subtype is checked first, so the trigger's conditions see only matching events.
            if (triggerEvent.EventSubtype.Equals(EventType) && Trigger.EventFitsConditions(triggerEvent, this))
            {
                IncreaseCount();
            }
        }

        protected void IncreaseCount()
        {
            // Counting continues past NeededCount, and each further event reports Complete again.
            // The dispatch is queued and runs after the current event.
            CurrentCount++;
            SceneSingleton<EventManager>.Instance.DispatchEvent(new TriggerHandlerEvent(
                IsComplete ? TriggerHandlerEventType.TriggerHandlerComplete : TriggerHandlerEventType.TriggerHandlerUpdate, this));
        }
    }
}
