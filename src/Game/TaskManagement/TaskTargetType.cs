/*
 * Task target kinds: the initiator, objects with tags, or the previous task's target.
 */
namespace Belmera.Game.TaskManagement
{
    public enum TaskTargetType
    {
        TaskInitiator,
        LevelObjectWithTags,
        PreviousTaskTarget
    }
}
