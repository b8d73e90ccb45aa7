/*
 * Checks the worker component in WorkFlowTest worlds. While its object is active, a worker counts
 * in the level as its own resource and as each resource it can act as. It receives a task, runs to
 * the workpoint, starts and completes the work, and returns to base. Its state machine moves on
 * the worker events TaskRecieved, TaskComplete and TaskCancelled. A task given while it is in a
 * state without that transition is kept until it enters Idle, where the transition's trigger can
 * fire, subject to the trigger's "_possibleTasks" filter.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.TaskManagement;
using UnityEngine;
using Xunit;
using LO = Belmera.Game.LevelObject.LevelObject;

namespace Belmera.Tests
{
    public class J11WorkerTests : WorkFlowTest
    {
        [Fact]
        public void J11_worker_counts_as_its_resources_while_active_receives_a_task_starts_it_at_the_workpoint_and_completes_it()
        {
            World(0);
            Task build = NewTask(null, (Peasant, 1));
            NewSite(build, Work(WorkStateType.WorkStartsWithOneWorker, 1), 24);
            var builder = WorkerRes("Builder", Peasant);
            LO worker = NewWorker("Builder", 2, builder);
            var events = Record<WorkerComponentEvent>();
            Frames(2);
            // One Builder worker counts both as Builder and as the Peasant it can act as. Both
            // counts drop to 0 once its object is deactivated.
            Assert.Equal(1, Level.GetResourceCount(builder));
            Assert.Equal(1, Level.GetResourceCount(Peasant));
            Assert.Contains(worker, Level.LevelObjects);

            Tasks.AddTask(Site, build);
            Frames(2);
            Assert.Equal("ToWork", worker.CurrentStateName);
            Until(() => events.Count > 1);
            // The workpoint at 24 has radius 1, so a worker coming from x 2 stops at 23. Positions
            // are compared as strings, which ignores float noise.
            Assert.Equal(new UnityEngine.Vector3(23, 0).ToString(), worker.transform.position.ToString());
            Until(() => worker.CurrentStateName == "Idle");
            Assert.Equal(new[] { WorkerComponentEventType.TaskRecieved, WorkerComponentEventType.TaskStarted, WorkerComponentEventType.TaskComplete },
                events.Select(e => e.EventSubtype));

            worker.gameObject.SetActive(false);
            Assert.Equal(0, Level.GetResourceCount(builder));
            Assert.Equal(0, Level.GetResourceCount(Peasant));
        }

        /// <summary>
        /// The worker starts Resting and leaves it only when the level starts. A task given while
        /// Resting is held, so the worker is still Resting after the second add.
        /// </summary>
        [Fact]
        public void Cancelled_task_frees_the_worker_a_task_held_on_entering_a_state_fires_its_trigger_and_a_speed_bonus_speeds_its_work()
        {
            World(0);
            Task build = NewTask(null, (Peasant, 1));
            WorkComponent work = NewSite(build, Work(WorkStateType.WorkStartsWithOneWorker, 2), 24);
            LO worker = NewWorker("Peasant", 2, Peasant, "Resting",
                State("Resting", null, Transition(Trigger<LevelTrigger>(LevelEventType.LevelStarted), "Idle")));
            Bonus<WorkerSpeedBonus>(worker, "ToWork", ("_speedModifier", 2f)).Activate();
            var events = Record<WorkerComponentEvent>();
            var tasks = Record<TaskInQueueEvent>();
            Frames(2);

            Tasks.AddTask(Site, build);
            Frames(2);
            // Cancelling clears CurrentTask right away and reports TaskCancelled between the two
            // TaskRecieved events.
            Tasks.CancelTask(tasks[0].Target);
            Assert.Null(worker.GetComponent<WorkerComponent>().CurrentTask);
            Tasks.AddTask(Site, build);
            Frames(2);
            Assert.Equal(new[] { WorkerComponentEventType.TaskRecieved, WorkerComponentEventType.TaskCancelled, WorkerComponentEventType.TaskRecieved },
                events.Select(e => e.EventSubtype));
            Assert.Equal("Resting", worker.CurrentStateName);

            // Entering Idle fires the held task's trigger at once, so two frames are enough to
            // reach ToWork.
            Level.Started = true;
            Frames(2);
            Assert.Equal("ToWork", worker.CurrentStateName);
            Until(() => work.WorkStarted);
            Frames(5);
            // Work time 2 with a ×2 speed bonus in ToWork. The range allows for frame timing.
            Assert.InRange(work.WorkProgress, 0.35f, 0.55f);
        }

        [Fact]
        public void A_task_held_on_entering_a_state_fires_its_filtered_trigger_only_when_the_task_is_allowed()
        {
            World(0);
            Task build = NewTask(null, (Peasant, 1));
            NewSite(build, Work(WorkStateType.WorkStartsWithOneWorker, 2), 24);
            LO worker = NewWorker("Peasant", 2, Peasant, extra: State("Resting", null, Transition(Trigger<LevelTrigger>(LevelEventType.LevelStarted), "Idle")));
            Frames(2);
            // The first transition of Idle is its TaskRecieved trigger. Its filter is set to a
            // different task, so the held build does not pass it.
            var idle = (TriggerHandler<WorkerComponentEvent, WorkerComponentEventType, WorkerComponent>)worker.CurrentState.StateTransitions[0].TriggerHandler;
            idle.Trigger.Set("_possibleTasks", new List<Task> { NewTask(null) });
            worker.CurrentStateName = "Resting";
            Tasks.AddTask(Site, build);
            Frames(2);

            Level.Started = true;
            Frames(2);
            // The worker enters Idle with build held, and the filtered trigger keeps it there.
            Assert.Equal("Idle", worker.CurrentStateName);
        }

        /// <summary>
        /// Pausing the level moves the site from Site, its work state, to Ruin while the work is
        /// running. The worker's first ToWork transition is filtered to build, and the worker is
        /// expected in ToBase right after the pause, with no frame played.
        /// </summary>
        [Fact]
        public void A_filtered_trigger_judges_the_reported_task_when_the_work_target_leaves_its_work_state_while_the_work_runs()
        {
            World(0);
            Task build = NewTask(null, (Peasant, 1));
            WorkComponent work = NewSite(new[] { State("Site", new List<Task> { build }, Transition(Trigger<LevelTrigger>(LevelEventType.LevelPaused), "Ruin")), State("Ruin") },
                Work(WorkStateType.WorkStartsWithOneWorker, 5), 24);
            LO worker = NewWorker("Peasant", 2, Peasant);
            Frames(2);
            Tasks.AddTask(Site, build);
            Until(() => work.WorkStarted);
            // The worker is in ToWork here, so the first transition is its TaskComplete trigger.
            var handler = (TriggerHandler<WorkerComponentEvent, WorkerComponentEventType, WorkerComponent>)worker.CurrentState.StateTransitions[0].TriggerHandler;
            handler.Trigger.Set("_possibleTasks", new List<Task> { build });

            Level.Paused = true;
            Assert.Equal("Ruin", Site.CurrentStateName);
            Assert.Equal("ToBase", worker.CurrentStateName);
        }
    }
}
