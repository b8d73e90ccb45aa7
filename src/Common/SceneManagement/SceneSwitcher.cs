namespace Belmera.Common.SceneManagement
{
    /// <summary>
    /// IsSwitching can only be set inside this class.
    /// </summary>
    public static class SceneSwitcher
    {
        /// <summary>
        /// Whether a scene switch is under way.
        /// </summary>
        public static bool IsSwitching { get; private set; }
    }
}
