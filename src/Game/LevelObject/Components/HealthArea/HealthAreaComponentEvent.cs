/*
 * Event dispatched after each tick of a health area, naming the area so triggers can read its
 * ModifyTimesCounter.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.HealthArea
{
    public class HealthAreaComponentEvent : BaseEvent<HealthAreaComponentEventType, HealthAreaComponent>
    {
        public HealthAreaComponentEvent(HealthAreaComponentEventType eventSubtype, HealthAreaComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
