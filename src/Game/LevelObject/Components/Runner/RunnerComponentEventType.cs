/*
 * Runner movement events, numbered from 1 through 7, from StartRunning to RoadBlockerReached.
 */
namespace Belmera.Game.LevelObject.Components.Runner
{
    public enum RunnerComponentEventType
    {
        StartRunning = 1,
        TargetWaypointNotFound,
        Moved,
        CompleteRunning,
        Idle,
        WaypointReached,
        RoadBlockerReached
    }
}
