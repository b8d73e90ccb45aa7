/*
 * Runner targeting modes: tagged waypoint, task, random, or idle.
 */
namespace Belmera.Game.LevelObject.Components.Runner
{
    public enum RunnerStateType
    {
        TaggedWaypoint, Task, Random,Idle
    }
}
