/*
 * Implemented by level mouse handlers, which report an integer priority.
 */
namespace Belmera.Game.Level
{
    public interface IOnLevelMouseHandler
    {
        int GetMouseHandlerPriority();
    }
}
