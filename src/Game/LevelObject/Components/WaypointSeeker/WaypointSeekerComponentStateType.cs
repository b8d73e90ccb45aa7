/*
 * Waypoint seeker component states; Base is the only one.
 */
namespace Belmera.Game.LevelObject.Components.WaypointSeeker
{
    public enum WaypointSeekerComponentStateType
    {
        Base
    }
}
