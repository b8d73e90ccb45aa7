/*
 * Trigger handler notifications, sent on completion or on a count update.
 */
namespace Belmera.Common.Triggers
{
    public enum TriggerHandlerEventType
    {
        TriggerHandlerComplete, TriggerHandlerUpdate
    }
}
