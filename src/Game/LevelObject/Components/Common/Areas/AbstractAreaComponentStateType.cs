/*
 * Selects which objects an area component affects: inside, outside, or all.
 */
namespace Belmera.Game.LevelObject.Components.Common.Areas
{
    public enum AbstractAreaComponentStateType
    {
        AllObjectsInArea,
        AllObjectsOutsideArea,
        AllObjects,
    }
}
