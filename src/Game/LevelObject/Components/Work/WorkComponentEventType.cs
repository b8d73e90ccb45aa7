/*
 * Work component events: a progress update and work completion.
 */
namespace Belmera.Game.LevelObject.Components.Work
{
    public enum WorkComponentEventType
    {
        WorkProgress,
        WorkComplete
    }
}
