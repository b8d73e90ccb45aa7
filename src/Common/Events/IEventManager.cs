/*
 * Contract for adding and removing typed callbacks for events derived from BaseEvent, and for
 * dispatching an event instance.
 */
using System;

namespace Belmera.Common.Events
{
    public interface IEventManager
    {
        void AddEventListener<T>(Action<T> eventDelegate) where T : BaseEvent;
        void RemoveEventListener<T>(Action<T> eventDelegate) where T : BaseEvent;
        void DispatchEvent(BaseEvent baseEvent);
    }
}
