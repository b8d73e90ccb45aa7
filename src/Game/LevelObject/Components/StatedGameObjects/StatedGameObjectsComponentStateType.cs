/*
 * Stated game objects component states; Idle is the only one.
 */
namespace Belmera.Game.LevelObject.Components.StatedGameObjects
{
    public enum StatedGameObjectsComponentStateType
    {
        Idle
    }
}
