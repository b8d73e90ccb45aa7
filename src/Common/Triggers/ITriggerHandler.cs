/*
 * A counting trigger that can be started and stopped and exposes its needed count, current count
 * and completion.
 */
namespace Belmera.Common.Triggers
{
    public interface ITriggerHandler
    {
        int NeededCount { get; }
        bool IsComplete { get; }
        int CurrentCount { get; }
        void Start();
        void Stop();
    }
}
