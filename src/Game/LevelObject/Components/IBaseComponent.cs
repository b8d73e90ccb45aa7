/*
 * Common contract for components: the owning LevelObject and whether the component is active.
 */
namespace Belmera.Game.LevelObject.Components
{
    public interface IBaseComponent
    {
        LevelObject LevelObject { get; }
        bool Active { get; }
    }
}
