/*
 * Stages reported while switching scenes: started, progress and complete.
 */
namespace Belmera.Common.SceneManagement
{
    public enum SceneSwitcherEventType
    {
        SceneSwitchingStarted, SceneSwitchingProgress, SceneSwitchingComplete
    }
}
