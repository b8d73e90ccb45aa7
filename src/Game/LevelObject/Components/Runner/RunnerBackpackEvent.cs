/*
 * Event telling listeners that a runner moved its backpack into the level's resources, carrying
 * the resource list. The list is the runner's own backpack, which the runner clears right after
 * dispatch.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Game.Resources;

namespace Belmera.Game.LevelObject.Components.Runner
{
    public class RunnerBackpackEvent : BaseEvent<RunnerBackpackEventType, RunnerComponent>
    {
        public List<ResourceValue> Resources { get; }

        public RunnerBackpackEvent(RunnerBackpackEventType eventSubtype, RunnerComponent target, List<ResourceValue> resources)
        {
            EventSubtype = eventSubtype;
            Target = target;
            Resources = resources;
        }
    }
}
