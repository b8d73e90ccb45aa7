/*
 * Stated game objects component events; it holds only None, set to 1.
 */
namespace Belmera.Game.LevelObject.Components.StatedGameObjects
{
    public enum StatedGameObjectsComponentEventType
    {
        None = 1
    }
}
