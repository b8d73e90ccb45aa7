/*
 * Level object events: enabled, disabled, state changed and animation end.
 */
namespace Belmera.Game.LevelObject
{
    public enum LevelObjectEventType
    {
        Enabled,
        Disabled,
        StateChanged,
        AnimationEnd            
    }
}
