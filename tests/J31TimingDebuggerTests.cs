/*
 * Checks the timing debugger's window. Once the level has started, it times work, production,
 * running and units on base from their start events to their end events. It also counts completed
 * tasks and measures the time since the last task event and the longest such gap. All of this is
 * drawn as GUI lines with a Close button that hides the window.
 */
using System.Linq;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.Producer.ObjectProducer;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.UnitsBase;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.TaskManagement;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J31TimingDebuggerTests : SceneTest
    {
        /// <summary>
        /// The parts stay inactive, so each component serves only as an event sender and none of
        /// its own callbacks run.
        /// </summary>
        private static T Part<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        [Fact]
        public void J31_started_work_producers_runners_and_units_on_base_are_timed_in_its_window_with_tasks_and_their_longest_gap()
        {
            new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            SimpleLevel level = NewLevel(Config());
            var timing = new GameObject("Timing").AddComponent<TimingDebugger>();
            timing.ShowInfo = true;
            var work = Part<WorkComponent>("Mill");
            var producer = Part<ObjectProducerComponent>("Barracks");
            var runner = Part<RunnerComponent>("Runner");
            var unitsBase = Part<UnitsBaseComponent>("Camp");
            // Timing counts from here. Two 0.5 s frames put the start events at 1.0 s.
            level.Started = true;
            Frames(2, 0.5f);
            Events.DispatchEvent(new WorkComponentEvent(WorkComponentEventType.WorkProgress, work));
            Events.DispatchEvent(new ObjectProducerEvent(ObjectProducerEventType.StartProduce, producer));
            Events.DispatchEvent(new RunnerComponentEvent(RunnerComponentEventType.StartRunning, runner));
            Events.DispatchEvent(new UnitsBaseComponentEvent(UnitsBaseComponentEventType.UnitArrived, unitsBase));
            // A queue event with no task still counts toward the task timings.
            Events.DispatchEvent(new TaskInQueueEvent(TaskManagerEventType.TaskQueued, null));
            Frames(2, 0.5f);
            Events.DispatchEvent(new WorkComponentEvent(WorkComponentEventType.WorkProgress, work));
            Frames(2, 0.5f);
            // At 3.0 s each timed item has run 2.0 s and the task queued at 1.0 s has waited 2.0
            // s. The second WorkProgress does not restart the work timing.
            Assert.Equal(Enumerable.Repeat("2.0", 12).Concat(new[] { "[Timings]", "Level time: 3.0", "Tasks complete: 0", "Time from last task: 2.0",
                "Max time between tasks: 2.0", "Unit is on base max time:", "Camp: 2.0", "<Close>" }), GUI.Lines);

            Events.DispatchEvent(new WorkComponentEvent(WorkComponentEventType.WorkComplete, work));
            Events.DispatchEvent(new ObjectProducerEvent(ObjectProducerEventType.Produced, producer));
            Events.DispatchEvent(new RunnerComponentEvent(RunnerComponentEventType.CompleteRunning, runner));
            Events.DispatchEvent(new UnitsBaseComponentEvent(UnitsBaseComponentEventType.UnitLeft, unitsBase));
            Events.DispatchEvent(new TaskInQueueEvent(TaskManagerEventType.TaskComplete, null));
            Events.DispatchEvent(new TaskInQueueEvent(TaskManagerEventType.TaskQueued, null));
            // After the end events the per-item lines are gone, but Camp's longest time on base
            // stays. The completed task raises the count to 1, and the queue event 0.5 s earlier
            // is now the last task event, while the longest gap stays 2.0.
            Frames(1, 0.5f);
            Assert.Equal(new[] { "[Timings]", "Level time: 3.5", "Tasks complete: 1", "Time from last task: 0.5", "Max time between tasks: 2.0",
                "Unit is on base max time:", "Camp: 2.0", "<Close>" }, GUI.Lines);

            // Close hides the window, so once frames have run nothing is drawn.
            GUI.Click("Close");
            Frames(2);
            Assert.Empty(GUI.Lines);
        }
    }
}
