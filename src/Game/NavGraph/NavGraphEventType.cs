/*
 * Nav graph events; BlockersUpdated is the only one.
 */
namespace Belmera.Game.NavGraph
{
    public enum NavGraphEventType
    {
        BlockersUpdated
    }
}
