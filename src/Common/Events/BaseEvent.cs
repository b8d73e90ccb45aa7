/*
 * Gives every event a shared base type for queuing, and lets typed events carry a subtype and a
 * target that only subclasses can set.
 */
using System;

namespace Belmera.Common.Events
{
    public abstract class BaseEvent
    {
    }

    public abstract class BaseEvent<TEventType, TEventTarget>: BaseEvent
        where TEventType:struct, IConvertible
    {
        public TEventType EventSubtype { get; protected set; }
        public TEventTarget Target { get; protected set; }
    }
}
