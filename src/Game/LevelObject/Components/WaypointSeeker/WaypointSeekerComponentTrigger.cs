/*
 * Trigger asset, created from the Belmera/Trigger menu, that reacts to waypoint seeker events and
 * takes the level object from the seeker.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.WaypointSeeker
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Waypoint seeker trigger")]
    public class WaypointSeekerComponentTrigger : TriggerWithLevelObject<WaypointSeekerComponentEvent, WaypointSeekerComponentEventType, WaypointSeekerComponent>
    {
        protected override LevelObject GetEventLevelObject(WaypointSeekerComponentEvent triggerEvent) => triggerEvent.Target.LevelObject;
    }
}
