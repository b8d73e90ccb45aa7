/*
 * Runs workers through RunnerComponent states. A runner carries its backpack to a task's workpoint
 * and then back to the base. It reports TargetWaypointNotFound when no waypoint with its tag can
 * be reached, runs faster under a RunnerSpeedBonus, and empties its backpack into the level only
 * on an arrival that clears it. The recorded RunnerComponentEvent reports give the order of idle,
 * start and complete reports.
 */
using System.Linq;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.TaskManagement;
using UnityEngine;
using Xunit;
using LO = Belmera.Game.LevelObject.LevelObject;

namespace Belmera.Tests
{
    public class J13RunnerTests : WorkFlowTest
    {
        [Fact]
        public void J13_runner_runs_to_its_task_workpoint_then_to_the_base_where_its_backpack_goes_to_the_level_and_it_idles()
        {
            World(0);
            Task build = NewTask(null, (Peasant, 1));
            NewSite(build, Work(WorkStateType.WorkStartsWithOneWorker, 1, "Site", 0, 5), 24);
            LO worker = NewWorker("Peasant", 2, Peasant);
            var events = Record<RunnerComponentEvent>();
            Frames(2);

            // Adding the task sends the peasant from x=2 toward the site at x=24.
            Tasks.AddTask(Site, build);
            Until(() => worker.CurrentStateName == "ToBase");
            // On the way back the collected gold is in the backpack, not yet in the level count.
            Assert.False(worker.GetComponent<RunnerComponent>().BackpackIsEmpty);
            Assert.Equal(0, Level.GetResourceCount(Gold));
            Until(() => worker.CurrentStateName == "Idle");
            // Arrival at the base moves the 5 gold into the level and empties the backpack.
            Assert.Equal(5, Level.GetResourceCount(Gold));
            Assert.True(worker.GetComponent<RunnerComponent>().BackpackIsEmpty);
            // The worker ends back where it started, at x=2.
            Assert.Equal(new Vector3(2, 0).ToString(), worker.transform.position.ToString());
            Frames(2);
            // There are two Start/Complete pairs, one run to the site and one back, framed by the
            // idle reports before and after.
            Assert.Equal(new[]
            {
                RunnerComponentEventType.Idle, RunnerComponentEventType.StartRunning, RunnerComponentEventType.CompleteRunning,
                RunnerComponentEventType.StartRunning, RunnerComponentEventType.CompleteRunning, RunnerComponentEventType.Idle
            }, events.Select(e => e.EventSubtype));
        }

        [Fact]
        public void Runner_without_a_reachable_waypoint_reports_it_then_runs_faster_with_a_bonus_to_a_reachable_one_keeping_its_backpack()
        {
            World(0);
            // This is the only waypoint tagged Cliff, and the scout finds no reachable one, which
            // fires TargetWaypointNotFound and moves it to ToBase.
            NewPoint("Cliff", new Vector2(8, -20), 1, "Cliff");
            // Two points carry the Camp tag, but the scout ends beside the one at x=24, not this
            // one far below.
            NewPoint("Island", new Vector2(8, -30), 1, "Camp");
            NewPoint("Camp", new Vector2(24, 0), 1, "Camp");
            LO scout = NewWorker("Scout", 2, null, "Lost",
                State("Lost", null, Transition(Owner<RunnerComponentTrigger>(RunnerComponentEventType.TargetWaypointNotFound), "ToBase")),
                Run(RunnerStateType.TaggedWaypoint, "Lost", ("_targetWaypointTag", "Cliff")),
                Run(RunnerStateType.TaggedWaypoint, "ToBase", ("_targetWaypointTag", "Camp")));
            // The bonus, with a speed modifier of 2, applies while the scout is in ToBase.
            Bonus<RunnerSpeedBonus>(scout, "ToBase", ("_speedModifier", 2f)).Activate();
            var events = Record<RunnerComponentEvent>();
            var runner = scout.GetComponent<RunnerComponent>();
            // Gold is put straight into the backpack, and this run state does not clear it on
            // arrival.
            runner.AddToBackpack(new[] { Value(Gold, 5) });
            Frames(3);
            // The failure is reported first, then the new run in ToBase starts.
            Assert.Equal(RunnerComponentEventType.TargetWaypointNotFound, events[0].EventSubtype);
            Assert.Equal(RunnerComponentEventType.StartRunning, events[1].EventSubtype);

            Frames(10);
            // Ten frames carry the scout 14 units, from x=2 to x=16.
            Assert.Equal(16f, scout.transform.position.x, 2);
            Frames(10);
            Assert.Equal(RunnerComponentEventType.CompleteRunning, events.Last().EventSubtype);
            // It stops at x=23, one unit before the Camp point at 24, and the gold stays in the
            // backpack.
            Assert.Equal(23f, scout.transform.position.x, 2);
            Assert.Equal(0, Level.GetResourceCount(Gold));
            Assert.False(runner.BackpackIsEmpty);
        }

        [Fact]
        public void A_runner_stopped_on_its_way_and_sent_again_to_the_same_waypoint_runs_on_and_empties_its_backpack_on_arrival()
        {
            World(0);
            NewPoint("Camp", new Vector2(24, 0), 1, "Camp");
            // There are two run states: Other keeps the runner idle, and ToBase runs to Camp with
            // _clearBackpackOnArrival set.
            LO carrier = NewWorker("Carrier", 2, null, "ToBase", null, Run(RunnerStateType.Idle, "Other"),
                Run(RunnerStateType.TaggedWaypoint, "ToBase", ("_targetWaypointTag", "Camp"), ("_clearBackpackOnArrival", true)));
            carrier.GetComponent<RunnerComponent>().AddToBackpack(new[] { Value(Gold, 5) });
            Frames(3);
            // Switching away and straight back interrupts the run after 3 frames.
            carrier.CurrentStateName = "Other";
            Frames(1);
            carrier.CurrentStateName = "ToBase";
            Frames(1);
            // Re-entering ToBase does not empty the backpack, so the level still has no gold.
            Assert.Equal(0, Level.GetResourceCount(Gold));

            Until(() => carrier.CurrentStateName == "Idle");
            // The resumed run ends at x=23, and only then does the 5 gold reach the level.
            Assert.Equal(23f, carrier.transform.position.x, 2);
            Assert.Equal(5, Level.GetResourceCount(Gold));
        }
    }
}
