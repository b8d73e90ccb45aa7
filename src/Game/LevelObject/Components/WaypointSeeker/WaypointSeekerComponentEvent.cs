/*
 * Event carrying a waypoint seeker subtype, such as WaypointFound, and the seeker that raised it.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.WaypointSeeker
{
    public class WaypointSeekerComponentEvent : BaseEvent<WaypointSeekerComponentEventType, WaypointSeekerComponent>
    {
        public WaypointSeekerComponentEvent(WaypointSeekerComponentEventType eventSubtype, WaypointSeekerComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
