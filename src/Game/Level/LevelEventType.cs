/*
 * Level lifecycle events: start, pause, unpause, completion and failure.
 */
namespace Belmera.Game.Level
{
    public enum LevelEventType
    {
        LevelStarted,
        LevelPaused,
        LevelUnpaused,
        LevelComplete,
        LevelFailed
    }
}
