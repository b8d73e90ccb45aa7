/*
 * Resource value events, raised when a value or its limit changes.
 */
namespace Belmera.Game.Resources
{
    public enum ResourceValueEventType
    {
        ResourceValueChanged,
        ResourceLimitChanged
    }
}
