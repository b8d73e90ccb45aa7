/*
 * Delivers events to listeners registered for an exact event type. Each listener is wrapped as an
 * Action<BaseEvent>, and the wrappers for a type are combined into one multicast delegate. The
 * wrappers are kept by their original delegate so that removal can find them. Dispatch runs
 * through a queue, so an event raised inside a listener waits until the current event has
 * finished.
 */
using System;
using System.Collections.Generic;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Common.Events
{
    public class EventManager : ApplicationSingleton<EventManager>, IEventManager
    {
        private Dictionary<Delegate, Action<BaseEvent>> _actions;
        private Dictionary<Type, Action<BaseEvent>> _delegates;
        private Coroutine _eventsCoroutine;
        private Queue<BaseEvent> _eventsQueue;

        //
        // Class impl
        //

        protected override void Init()
        {
            _actions = new Dictionary<Delegate, Action<BaseEvent>>();
            _delegates = new Dictionary<Type, Action<BaseEvent>>();
            _eventsQueue = new Queue<BaseEvent>();
        }

        /// <summary>
        /// Listen on an event.
        /// </summary>
        /// <param name="eventDelegate">Callback to call.</param>
        /// <typeparam name="T">Event type to listen to.</typeparam>
        public void AddEventListener<T>(Action<T> eventDelegate)
            where T : BaseEvent
        {
            var type = typeof(T);
            if (!_delegates.ContainsKey(type))
            {
                _delegates.Add(type, null);
            }

            // The wrapper is stored under the caller's delegate because Delegate.Remove later
            // needs this same wrapper instance.
            _actions[eventDelegate] = y => eventDelegate(y as T);
            _delegates[type] = (Action<BaseEvent>)Delegate.Combine(_delegates[type], _actions[eventDelegate]);
        }

        /// <summary>
        /// Stop listening to an event.
        /// </summary>
        /// <param name="eventDelegate">Callback to remove.</param>
        /// <typeparam name="T">Event type to listen to.</typeparam>
        public void RemoveEventListener<T>(Action<T> eventDelegate)
            where T : BaseEvent
        {
            var type = typeof(T);
            if (!_delegates.ContainsKey(type))
            {
                return;
            }

            if (!_actions.ContainsKey(eventDelegate))
            {
                return;
            }

            // Removing the last listener leaves the type mapped to null, which DispatchEvent
            // treats as having no listeners.
            _delegates[type] = (Action<BaseEvent>)Delegate.Remove(_delegates[type], _actions[eventDelegate]);
            _actions.Remove(eventDelegate);
        }

        /// <summary>
        /// Dispatch event to event manager, all it's listeners will be called in a queue.
        /// </summary>
        /// <param name="baseEvent">Event to dispatch.</param>
        public void DispatchEvent(BaseEvent baseEvent)
        {
            // The lookup uses the event's exact runtime type, so a listener added for a base type
            // does not receive derived events. An event with no listeners is dropped.
            if (_delegates.ContainsKey(baseEvent.GetType()) && _delegates[baseEvent.GetType()] != null)
            {
                _eventsQueue.Enqueue(baseEvent);
            }
            
            // Only the call whose event is the sole queued item drains the queue. For example, if
            // a listener for A dispatches B, B is queued and the count becomes 2, so that call
            // returns and the outer loop delivers B after A.
            if (_eventsQueue.Count != 1 || _eventsQueue.Peek() != baseEvent)
            {
                return;
            }
            
            
            while (_eventsQueue.Count > 0)
            {
                var eventData = _eventsQueue.Peek();
                try
                {
                    _delegates[eventData.GetType()]?.Invoke(eventData);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
                // The event stays at the head of the queue until its listeners return, which stops
                // nested dispatches from starting a second drain. A listener's exception is logged
                // and the queue moves on.
                _eventsQueue.Dequeue();
            }
        }
    }
}
