/*
 * Checks how the work component starts, moves forward and completes under each start rule, using
 * the WorkFlowTest setup. Progress comes from work time and speed bonuses, and it fires state
 * transitions through WorkProgress and TaskComplete triggers. Workers reserve workpoints when they
 * are assigned and release them when the task is done. The backpack resources each state gives
 * them are multiplied by a resource bonus and delivered at the base.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Game.Bonuses.LevelObjectBonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.TaskManagement;
using Belmera.Utils;
using Xunit;

namespace Belmera.Tests
{
    public class J10WorkTests : WorkFlowTest
    {
        /// <summary>
        /// Work time 2 with a ×2 speed bonus. Three frames reaching 0.3 matches 0.1 per frame (3 ×
        /// 0.1 × 2 / 2). Three more frames pass the 0.5 threshold into Half, and five more finish
        /// the work, so the site moves to Ashes and WorkStarted turns false.
        /// </summary>
        [Fact]
        public void J10_work_without_workers_starts_with_its_state_runs_twice_as_fast_with_a_bonus_and_completes_the_task()
        {
            World(10);
            Task burn = NewTask(null, (Gold, 1));
            WorkComponent work = NewSite(new[]
            {
                State("Site", new List<Task> { burn }, Transition(Owner<TaskTrigger>(TaskManagerEventType.TaskQueued), "Burning")),
                State("Burning", null, Transition(Owner<WorkComponentTrigger>(WorkComponentEventType.WorkProgress,
                    ("_workProgress", Compare(ValueComparer.ComparisonType.GreaterOrEqual, 0.5f))), "Half")),
                State("Half", null, Transition(Owner<TaskTrigger>(TaskManagerEventType.TaskComplete), "Ashes")),
                State("Ashes")
            }, Work(WorkStateType.WorkStartsWithoutWorkers, 2, "Burning,Half"));
            Bonus<WorkSpeedBonus>(Site, "Burning,Half", ("_speedModifier", 2f)).Activate();
            Frames(2);
            // Nothing runs in Site. Queuing the task moves the site to Burning, and the work
            // starts there.
            Assert.False(work.WorkStarted);

            Tasks.AddTask(Site, burn);
            Assert.True(work.WorkStarted);
            Frames(3);
            Assert.Equal(0.3f, work.WorkProgress, 2);
            Assert.Equal("Burning", Site.CurrentStateName);
            Frames(3);
            Assert.Equal("Half", Site.CurrentStateName);
            Frames(5);
            Assert.Equal("Ashes", Site.CurrentStateName);
            Assert.False(work.WorkStarted);
        }

        /// <summary>
        /// One worker, or a specific count of 1, starts the work when Near arrives first. All
        /// workers waits for Far, which is still on its way after 25 frames.
        /// </summary>
        [Theory]
        [InlineData(WorkStateType.WorkStartsWithOneWorker, 0, true)]
        [InlineData(WorkStateType.WorkStartsWithAllWorkers, 0, false)]
        [InlineData(WorkStateType.WorkStartsWithSpecificWorkersCount, 1, true)]
        public void Start_rule_holds_with_the_first_or_all_workers_on_free_workpoints_and_backpacks_get_the_state_resources_times_the_bonus(
            WorkStateType rule, int count, bool startsWithFirst)
        {
            World(0);
            Task build = NewTask(null, (Peasant, 2));
            // Work time 4, two workpoints at 24 and 28, and backpacks of 3 and 5 Gold for the
            // first and second worker.
            WorkComponent work = NewSite(build, Work(rule, 4, "Site", count, 3, 5), 24, 28);
            NewWorker("Far", 1, Peasant);
            NewWorker("Near", 12, Peasant);
            Bonus<WorkResourcesBonus>(Site, "Site", ("_resourceCountModifier", 2f)).Activate();
            var basePoint = Base.GetComponentsInChildren<Game.NavGraph.NavGraphPoint>()[0].AffectedEdges;
            Frames(2);

            Tasks.AddTask(Site, build);
            Frames(2);
            // Both workpoints are reserved as soon as the two workers are assigned.
            Assert.Null(work.GetNearestFreeWaypointWithDistance(basePoint).Item1);
            Frames(25);
            Assert.Equal(startsWithFirst, work.WorkStarted);
            Until(() => Site.CurrentStateName == "House");
            Assert.NotNull(work.GetNearestFreeWaypointWithDistance(basePoint).Item1);
            // Gold is still 0 when the site reaches House because the backpacks are emptied only
            // on arrival at the base. After that it is (3 + 5) × 2 = 16.
            Assert.Equal(0, Level.GetResourceCount(Gold));
            Frames(60);
            Assert.Equal(16, Level.GetResourceCount(Gold));
        }

        /// <summary>
        /// The work runs in both Site and House, so it is already going before any task exists.
        /// Middle at 20 is 2 from each workpoint, at 18 and 22, and still takes one of them, while
        /// Far takes the other.
        /// </summary>
        [Fact]
        public void Work_running_when_a_task_is_queued_runs_once_and_workers_as_near_to_both_workpoints_take_one_each()
        {
            World(0);
            WorkComponent work = NewSite(NewTask(null, (Peasant, 2)), Work(WorkStateType.WorkStartsWithoutWorkers, 8, "Site,House"), 18, 22);
            NewWorker("Middle", 20, Peasant);
            NewWorker("Far", 2, Peasant);
            var reports = Record<WorkComponentEvent>();
            var tasks = Record<TaskInQueueEvent>();
            Frames(2);
            Assert.True(work.WorkStarted);

            Tasks.AddTask(Site, Site.CurrentState.Tasks[0]);
            Until(() => Site.CurrentStateName == "House");
            Frames(2);
            Assert.Equal(new[] { "Middle", "Far" }, tasks[0].Target.Workers.Select(w => w.name));
            // Exactly one WorkComplete, so the running work is not restarted for the queued task.
            Assert.Single(reports, r => r.EventSubtype == WorkComponentEventType.WorkComplete);
        }
    }
}
