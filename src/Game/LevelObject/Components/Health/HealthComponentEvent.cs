/*
 * Event naming the HealthComponent whose health changed; listeners read CurrentHealth from the
 * target rather than from the event.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Health
{
    public class HealthComponentEvent : BaseEvent<HealthComponentEventType, HealthComponent>
    {
        public HealthComponentEvent(HealthComponentEventType eventSubtype, HealthComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
