/*
 * Mouse interaction events on the level: over, out, down and up.
 */
namespace Belmera.Game.Level
{
    public enum LevelMouseEventType
    {
        MouseOver,
        MouseOut,
        MouseDown,
        MouseUp
    }
}
