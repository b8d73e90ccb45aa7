/*
 * Event naming the runner whose run started, completed, went idle or found no reachable target
 * waypoint.
 */
using Belmera.Common.Events;

namespace Belmera.Game.LevelObject.Components.Runner
{
    public class RunnerComponentEvent : BaseEvent<RunnerComponentEventType, RunnerComponent>
    {
        public RunnerComponentEvent(RunnerComponentEventType eventSubtype, RunnerComponent target)
        {
            EventSubtype = eventSubtype;
            Target = target;
        }
    }
}
