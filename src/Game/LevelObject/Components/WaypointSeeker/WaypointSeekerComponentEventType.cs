/*
 * Waypoint seeker events; WaypointFound is the only one.
 */
namespace Belmera.Game.LevelObject.Components.WaypointSeeker
{
    public enum WaypointSeekerComponentEventType
    {
        WaypointFound
    }
}
