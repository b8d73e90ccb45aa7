/*
 * Audio component states; Base is the only one.
 */
namespace Belmera.Game.LevelObject.Components.AudioComponent
{
    public enum AudioComponentStateType
    {
        Base
    }
}
