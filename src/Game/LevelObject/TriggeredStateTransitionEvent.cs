/*
 * An event that a TriggeredStateTransition dispatches with subtype TriggersComplete once its
 * trigger handler completes, carrying the transition itself.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject
{
    public class TriggeredStateTransitionEvent : BaseEvent<TriggeredStateTransitionEventType, TriggeredStateTransition>
    {
        public TriggeredStateTransitionEvent(TriggeredStateTransitionEventType eventSubtype,
            TriggeredStateTransition target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
