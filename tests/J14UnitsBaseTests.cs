/*
 * Checks that a base's UnitsBaseComponent counts the runners idling on it, either all of them or
 * only those with given tags. It also reports each arrival and departure, and moves the base to
 * Alarm through its own UnitArrived trigger.
 */
using System.Linq;
using Belmera.Game.LevelObject.Components.UnitsBase;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.TaskManagement;
using Belmera.Utils;
using Xunit;

namespace Belmera.Tests
{
    public class J14UnitsBaseTests : WorkFlowTest
    {
        [Fact]
        public void J14_base_counts_its_idle_runners_all_or_by_tags_reports_arrivals_and_departures_and_its_trigger_completes()
        {
            // The base goes to Alarm after two UnitArrived reports made while exactly one
            // Builder-tagged unit is on it.
            World(0, Transition(Owner<UnitsBaseComponentTrigger>(UnitsBaseComponentEventType.UnitArrived, ("_neededCount", 2),
                ("_unitsCount", Compare(ValueComparer.ComparisonType.Equal, 1)), ("_unitsTags", Tags("Builder"))), "Alarm"));
            Task build = NewTask(null, (Peasant, 1));
            NewSite(build, Work(WorkStateType.WorkStartsWithOneWorker, 1), 24);
            NewWorker("Peasant", 1, Peasant);
            NewWorker("Builder", 1.5f, WorkerRes("Builder", Peasant));
            // The Stray starts at x=10 and is never counted or reported.
            NewWorker("Stray", 10, WorkerRes("Soldier"));
            var units = Base.GetComponent<UnitsBaseComponent>();
            var events = Record<UnitsBaseComponentEvent>();
            Frames(2);
            Assert.Equal(2, units.GetUnitsOnBaseCount(null));
            Assert.Equal(1, units.GetUnitsOnBaseCount(Tags("Builder")));

            Tasks.AddTask(Site, build);
            Frames(2);
            // The builder has left for the task, so the remaining peasant is the one unit counted
            // under an empty tag set.
            Assert.Equal(1, units.GetUnitsOnBaseCount(Tags()));
            Assert.Equal(0, units.GetUnitsOnBaseCount(Tags("Builder")));
            // The start-up arrivals matched the trigger fewer than two times, so the base is still
            // Open.
            Assert.Equal("Open", Base.CurrentStateName);

            Until(() => events.Count == 4);
            Assert.Equal(2, units.GetUnitsOnBaseCount(null));
            Assert.Equal("Alarm", Base.CurrentStateName);
            // The reports are the two start-up arrivals, the builder leaving for the site, and its
            // return, which supplies the second match.
            Assert.Equal(new[] { UnitsBaseComponentEventType.UnitArrived, UnitsBaseComponentEventType.UnitArrived, UnitsBaseComponentEventType.UnitLeft,
                UnitsBaseComponentEventType.UnitArrived }, events.Select(e => e.EventSubtype));
        }
    }
}
