/*
 * Sets up the worker flow shared by the J9–J14 tests. It builds assets and scene objects with
 * settings written by field name, and it reaches non-public types through reflection. World must
 * run first because it creates the Level, the task manager, the nav graph and the base. NewSite
 * and NewWorker then add a site with workpoints and workers whose state machines react to task and
 * runner events. J09TaskTests covers task payment, choice of worker, costs changed by bonuses and
 * modifiers, refunds on cancel, tagged targets, and next tasks queued after a task completes,
 * together with the workers they inherit. Until plays frames until a condition holds and fails the
 * test if it never does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.TaskCostModifier;
using Belmera.Game.LevelObject.Components.UnitsBase;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using UnityEngine;
using Xunit;
using LO = Belmera.Game.LevelObject.LevelObject;

namespace Belmera.Tests
{
    /// <summary>
    /// The worker flow of J9-J14: a level with gold, a task manager, a nav graph from x 0 to 32 on y 0, a base at 0 (point tagged
    /// Base, radius 2), a site with workpoints, workers going Idle -> ToWork (task received) -> ToBase (task complete or cancelled) -> Idle.
    /// </summary>
    public abstract class WorkFlowTest : SceneTest
    {
        /// <summary>
        /// Gold and Peasant are new assets for each test instance, so resource counts do not carry
        /// over between tests.
        /// </summary>
        protected readonly Resource Gold = NewResource("Gold");
        protected readonly WorkerResource Peasant = WorkerRes("Peasant");
        protected SimpleLevel Level;
        protected TaskManager Tasks;
        protected LO Base, Site;

        /// <summary>
        /// A worker resource that can also fill costs of the resources listed. For example,
        /// WorkerRes("Builder", Peasant) can take a Peasant cost. The name is set so assertions can
        /// compare workers by name.
        /// </summary>
        protected static WorkerResource WorkerRes(string name, params WorkerResource[] alsoCanActAs)
        {
            var resource = Asset<WorkerResource>(("_alsoCanActAs", alsoCanActAs.ToList()));
            resource.name = name;
            return resource;
        }

        /// <summary>
        /// A Task asset with an optional next task that is queued once it completes, and with each
        /// (resource, count) pair turned into a TaskCost.
        /// </summary>
        protected static Task NewTask(Task next, params (Resource Resource, int Count)[] costs) =>
            Asset<Task>(("_nextTask", next), ("_taskCostsNew", costs.Select(c => new TaskCost(c.Resource, c.Count)).ToList()));

        /// <summary>
        /// A trigger whose target is the level object that owns it, with any extra fields written
        /// after that.
        /// </summary>
        protected static T Owner<T>(object eventType, params (string, object)[] fields) where T : BaseTrigger =>
            Fill(Trigger<T>(eventType, 1, ("_targetType", TriggerWithLevelObjectType.TriggerOwner)), fields);

        /// <summary>
        /// An endless level object bonus limited to the target's states, given as a comma-separated
        /// list such as "Burning,Half".
        /// </summary>
        protected static T Bonus<T>(LO target, string states, params (string, object)[] fields) where T : LevelObjectBonus =>
            Fill(Asset<T>(("_type", BonusType.Endless), ("_affectedLevelObjects", new List<AffectedLevelObject>
            {
                Data<AffectedLevelObject>(("_targetGameObject", target.gameObject), ("_levelObjectStatesList", StatesList(states.Split(','))))
            })), fields);

        /// <summary>
        /// Plays at most 300 frames, stopping as soon as done() is true, then asserts done() so a
        /// condition that is never reached fails the test.
        /// </summary>
        protected static void Until(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                Frames(1);
            }

            Assert.True(done());
        }

        /// <summary>
        /// Gold starts at the given amount with a cap of 100. The nav graph is a line through x 0,
        /// 16 and 32, with edges 0–1 and 1–2. The base's optional transition is attached to its
        /// Open state.
        /// </summary>
        protected void World(float gold, TriggeredStateTransition baseTransition = null)
        {
            Level = NewLevel(Config(LimitedValue(Gold, gold, 100)));
            Level.IgnoreMouse = true;
            Tasks = new GameObject("Tasks").AddComponent<TaskManager>();
            NewNavGraph(new[] { Vector2.zero, new Vector2(16, 0), new Vector2(32, 0) }, (0, 1), (1, 2));
            var open = State("Open", null, baseTransition == null ? new TriggeredStateTransition[0] : new[] { baseTransition });
            Base = NewLevelObject("Base", "Open", new[] { open, State("Alarm") });
            // The units base stays Idle in both of the base's states.
            Component<UnitsBaseComponent>(Base, Data<UnitsBaseComponentState>(("_levelObjectStatesList", StatesList("Open", "Alarm")), ("_stateType", UnitsBaseStateType.Idle)));
            // The Base-tagged point at the origin, radius 2, is where ToBase runners head. It sits
            // under the base's transform.
            NewPoint("BasePoint", Vector2.zero, 2, "Base", parent: Base.transform);
            Base.gameObject.SetActive(true);
        }

        /// <summary>A work state for the site's states; each worker's backpack gets the gold at its index.</summary>
        protected WorkComponentState Work(WorkStateType type, float time, string states = "Site", int count = 0, params float[] gold)
        {
            // ResourcesForWorker is non-public, so both the element type and the List<> of it are
            // built through reflection. With gold 3 and 5, the first worker's entry holds 3 Gold
            // and the second worker's entry holds 5 Gold.
            Type forWorker = typeof(WorkComponentState).GetNestedType("ResourcesForWorker", BindingFlags.NonPublic);
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(forWorker));
            foreach (float g in gold)
            {
                list.Add(Fill(Activator.CreateInstance(forWorker, true), ("_resourceValues", new List<ResourceValue> { Value(Gold, g) })));
            }

            // A count of 0 is passed for the rules that do not use "_workersCount".
            return Data<WorkComponentState>(("_levelObjectStatesList", StatesList(states.Split(','))), ("_stateType", type), ("_workTime", time),
                ("_workersCount", count), ("_resourceValuesForWorkers", list));
        }

        /// <summary>The site: Site (the task) -> House (the next task) once the task is complete.</summary>
        protected WorkComponent NewSite(Task task, WorkComponentState work, params float[] workpoints) =>
            NewSite(new[]
            {
                State("Site", new List<Task> { task }, Transition(Owner<TaskTrigger>(TaskManagerEventType.TaskComplete), "House")),
                State("House", new List<Task> { task.NextTask })
            }, work, workpoints);

        protected WorkComponent NewSite(LevelObjectState[] states, WorkComponentState work, params float[] workpoints)
        {
            // The site starts in the first state given and is tagged "site", which tag-targeted
            // tasks and triggers look for.
            Site = NewLevelObject("Site", states[0].Name, states, "site");
            // A null work state adds the WorkComponent with no states.
            WorkComponent component = work == null ? Component<WorkComponent>(Site) : Component<WorkComponent>(Site, work);
            foreach (float x in workpoints)
            {
                // Each workpoint is a point of radius 1 on y 0 under the site. OccupableWorkpoint
                // is looked up by name in WorkComponent's assembly and namespace because it is not
                // reachable by type.
                NewPoint("Workpoint", new Vector2(x, 0), 1, parent: Site.transform).gameObject
                    .AddComponent(typeof(WorkComponent).Assembly.GetType(typeof(WorkComponent).Namespace + ".OccupableWorkpoint"));
            }

            // The site is activated only after its components and workpoints exist.
            Site.gameObject.SetActive(true);
            return component;
        }

        /// <summary>
        /// A runner state for a comma-separated list of owner states, with extra fields applied
        /// after the state type.
        /// </summary>
        protected static RunnerComponentState Run(RunnerStateType type, string states, params (string, object)[] fields) =>
            Fill(Data<RunnerComponentState>(("_levelObjectStatesList", StatesList(states.Split(','))), ("_stateType", type)), fields);

        /// <summary>A worker tagged with its name, running at 7 (a lone runner without a worker component when the resource is null).</summary>
        protected static LO NewWorker(string name, float x, WorkerResource resource, string state = "Idle", LevelObjectState extra = null,
            params RunnerComponentState[] runnerStates)
        {
            // The fifth state is Other unless an extra state is passed. That lets tests add
            // Resting with its own transition.
            LO worker = NewLevelObject(name, state, new[]
            {
                State("Idle", null, Transition(Owner<WorkerComponentTrigger>(WorkerComponentEventType.TaskRecieved), "ToWork")),
                State("ToWork", null, Transition(Owner<WorkerComponentTrigger>(WorkerComponentEventType.TaskComplete), "ToBase"),
                    Transition(Owner<WorkerComponentTrigger>(WorkerComponentEventType.TaskCancelled), "ToBase")),
                State("ToBase", null, Transition(Owner<RunnerComponentTrigger>(RunnerComponentEventType.CompleteRunning), "Idle")),
                extra ?? State("Other")
            }, name);
            worker.transform.position = new Vector3(x, 0);
            // A null resource leaves the worker with only a runner, so it can never receive a
            // task.
            if (resource != null)
            {
                // The worker component lists Resting, so a task can reach it while it rests.
                Component<WorkerComponent>(worker, Data<WorkerComponentState>(("_levelObjectStatesList", StatesList("Idle", "ToWork", "ToBase", "Resting")),
                    ("_resource", resource)));
            }

            // Unless runner states are passed, Idle and Resting stand still, ToWork runs to the
            // task, and ToBase runs to the Base-tagged waypoint and empties the backpack there.
            // Speed 7 applies to every state.
            Component<RunnerComponent>(worker, runnerStates.Length > 0 ? runnerStates : new[]
                {
                    Run(RunnerStateType.Idle, "Idle,Resting"), Run(RunnerStateType.Task, "ToWork"),
                    Run(RunnerStateType.TaggedWaypoint, "ToBase", ("_targetWaypointTag", "Base"), ("_clearBackpackOnArrival", true))
                })
                .Set("_speedParameters", new List<RunnerComponentStateSpeedParameter> { Data<RunnerComponentStateSpeedParameter>(("_speed", 7f)) });
            worker.gameObject.SetActive(true);
            return worker;
        }
    }

    public class J09TaskTests : WorkFlowTest
    {
        /// <summary>
        /// Gold 10. Build costs 3 Gold plus one Peasant, and its next task, upgrade, costs 2.
        /// Workers are excluded in turn: Loaded carries gold, Soldier cannot act as Peasant, and
        /// Cut off at 30 is behind the rock at 27. That leaves Near (20 from the workpoint at 24)
        /// ahead of Far (23 from it).
        /// </summary>
        [Fact]
        public void J9_a_task_is_paid_once_goes_to_the_nearest_free_worker_that_can_act_as_its_resource_and_completing_it_queues_the_next()
        {
            World(10);
            Task upgrade = NewTask(null, (Gold, 2));
            Task build = NewTask(upgrade, (Gold, 3), (Peasant, 1));
            NewSite(build, Work(WorkStateType.WorkStartsWithOneWorker, 1), 24);
            NewWorker("Far", 1, Peasant);
            LO near = NewWorker("Near", 4, WorkerRes("Builder", Peasant));
            NewWorker("Loaded", 8, Peasant).GetComponent<RunnerComponent>().AddToBackpack(new[] { Value(Gold, 1) });
            NewWorker("Soldier", 12, WorkerRes("Soldier"));
            NewWorker("Cut off", 30, Peasant);
            NewPoint("Rock", new Vector2(27, 0), 1, obstacle: true);
            // Upgrade is restricted before any task is added. It is still queued and paid as the
            // next task below.
            Level.LevelConfig.Set("_restrictedTasks", new List<Task> { upgrade });
            var tasks = Record<TaskInQueueEvent>();
            Frames(2);

            // The same task is added twice, but gold drops only once: 10 − 3 = 7.
            Tasks.AddTask(Site, build);
            Tasks.AddTask(Site, build);
            Assert.Equal(7, Level.GetResourceCount(Gold));
            Frames(1);
            Assert.Same(near.GetComponent<WorkerComponent>(), tasks.Single().Target.Workers.Single());

            // The site's TaskComplete transition moves it to House, and completing build queues
            // upgrade. That gives the four events Queued, Started, Complete, Queued.
            Until(() => Site.CurrentStateName == "House");
            Frames(1);
            Assert.Equal(new[] { TaskManagerEventType.TaskQueued, TaskManagerEventType.TaskStarted, TaskManagerEventType.TaskComplete, TaskManagerEventType.TaskQueued },
                tasks.Select(t => t.EventSubtype));
            Assert.Same(upgrade, tasks[3].Target.Task);
            // Paying for the queued upgrade takes 7 − 2, leaving 5.
            Assert.Equal(5, Level.GetResourceCount(Gold));
            Assert.False(Level.IsTaskAllowed(upgrade));
            Assert.True(Level.IsTaskAllowed(build));
        }

        /// <summary>
        /// Gold 12, build costs 20, and the modifier adds 4. The first add is not queued and takes
        /// no gold. Once the bonus halves the cost, (20 + 4) × 0.5 = 12 is paid in full, leaving 0.
        /// Cancelling refunds the 12.
        /// </summary>
        [Fact]
        public void Costs_cut_by_a_bonus_and_raised_by_a_modifier_are_paid_then_refunded_on_cancel_when_TaskAvailableTrigger_completes()
        {
            World(12);
            Task build = NewTask(null, (Gold, 20));
            NewSite(build, null, 24);
            var modifier = Component<TaskCostModifierComponent>(Site, Data<TaskCostModifierComponentState>(("_levelObjectStatesList", StatesList("Site"))));
            var tasks = Record<TaskInQueueEvent>();
            Frames(2);
            modifier.Modify(new[] { new TaskCost(Gold, 4) });
            Level.Started = true;
            // The trigger handler is built for build on "site"-tagged targets with the Base tag.
            // It is started after Level.Started is set.
            ITriggerHandler available = Asset<TaskAvailableTrigger>(("_targetLevelObjectTags", Tags("site")), ("_task", build), ("_baseTag", "Base")).GetHandler();
            available.Start();

            Tasks.AddTask(Site, build);
            Assert.Empty(tasks);
            Assert.Equal(12, Level.GetResourceCount(Gold));

            Asset<TaskCostReduceBonus>(("_type", BonusType.Endless), ("_costModifier", 0.5f), ("_affectedTasks", new List<Task> { build })).Activate();
            Tasks.AddTask(Site, build);
            Assert.Equal(0, Level.GetResourceCount(Gold));
            // While build sits in the queue the trigger stays incomplete. It completes only once
            // the cancel has refunded the gold.
            Assert.False(available.IsComplete);

            Tasks.CancelTask(tasks.Single().Target);
            Assert.Equal(TaskManagerEventType.TaskCancelled, tasks.Last().EventSubtype);
            Assert.Equal(12, Level.GetResourceCount(Gold));
            Assert.True(available.IsComplete);
        }

        [Fact]
        public void A_task_for_a_tagged_target_is_worked_there_and_frees_the_target_workpoint_on_cancel_and_on_completion()
        {
            World(0);
            // The task costs only a worker and is aimed at objects tagged "site", so adding it on
            // the market puts it on the site.
            Task build = Fill(NewTask(null, (Peasant, 1)), ("_targetType", TaskTargetType.LevelObjectWithTags), ("_targetTags", Tags("site")));
            WorkComponent work = NewSite(build, Work(WorkStateType.WorkStartsWithOneWorker, 1), 24);
            LO market = NewLevelObject("Market", "Open", new[] { State("Open") });
            market.gameObject.SetActive(true);
            NewWorker("Peasant", 2, Peasant);
            // The edges around the base's point are the starting place for asking the site's
            // nearest free workpoint. A null result means every workpoint is taken.
            var basePoint = Base.GetComponentsInChildren<Game.NavGraph.NavGraphPoint>()[0].AffectedEdges;
            var tasks = Record<TaskInQueueEvent>();
            Frames(2);

            Tasks.AddTask(market, build);
            Frames(2);
            Assert.Same(Site, tasks[0].Target.Target);
            // The single workpoint is held as soon as the worker is assigned, before it arrives.
            // The cancel frees it, and so does completion.
            Assert.Null(work.GetNearestFreeWaypointWithDistance(basePoint).Item1);
            Tasks.CancelTask(tasks[0].Target);
            Assert.NotNull(work.GetNearestFreeWaypointWithDistance(basePoint).Item1);

            Tasks.AddTask(market, build);
            Until(() => Site.CurrentStateName == "House");
            Assert.NotNull(work.GetNearestFreeWaypointWithDistance(basePoint).Item1);
        }

        /// <summary>
        /// Both tasks cost two Peasants and the site has workpoints at 24 and 28. The second state
        /// list adds a House work state, so the next task can be worked where the first one was.
        /// </summary>
        [Fact]
        public void A_next_task_goes_to_the_workers_of_the_task_done_each_filling_one_cost_at_its_own_workpoint()
        {
            World(0);
            Task second = NewTask(null, (Peasant, 2));
            WorkComponentState siteWork = Work(WorkStateType.WorkStartsWithAllWorkers, 1);
            WorkComponent work = NewSite(NewTask(second, (Peasant, 2)), siteWork, 24, 28);
            work.Set("_componentStates", new List<WorkComponentState> { siteWork, Work(WorkStateType.WorkStartsWithAllWorkers, 1, "House") });
            NewWorker("M1", 2, Peasant);
            NewWorker("M2", 4, Peasant);
            var basePoint = Base.GetComponentsInChildren<Game.NavGraph.NavGraphPoint>()[0].AffectedEdges;
            var tasks = Record<TaskInQueueEvent>();
            Frames(2);

            Tasks.AddTask(Site, Site.CurrentState.Tasks[0]);
            Until(() => tasks.Count(t => t.EventSubtype == TaskManagerEventType.TaskQueued) == 2);
            TaskInQueue next = tasks.Last().Target;
            Assert.Same(second, next.Task);
            // The next task takes M1 and M2 over from the task done, so it has no worker costs
            // left. Their workpoints stay occupied, so no free workpoint is found.
            Assert.Equal(new[] { "M1", "M2" }, next.Workers.Select(w => w.name).OrderBy(n => n));
            Assert.Empty(next.WorkerCosts);
            Assert.Null(work.GetNearestFreeWaypointWithDistance(basePoint).Item1);
            Until(() => tasks.Last().EventSubtype == TaskManagerEventType.TaskStarted);
        }

        /// <summary>
        /// The first task takes M1, the nearer Peasant, and the Soldier S1. The next task needs two
        /// Peasants. S1 fits neither cost, so M1 stays and M2 is brought in, giving the order M1,
        /// M2.
        /// </summary>
        [Fact]
        public void A_worker_of_the_task_done_that_fits_no_cost_of_the_next_task_leaves_the_costs_to_other_workers()
        {
            World(0);
            WorkerResource soldier = WorkerRes("Soldier");
            NewSite(NewTask(NewTask(null, (Peasant, 2)), (Peasant, 1), (soldier, 1)), Work(WorkStateType.WorkStartsWithAllWorkers, 1), 24, 28);
            NewWorker("M1", 4, Peasant);
            NewWorker("S1", 2, soldier);
            NewWorker("M2", 1, Peasant);
            var tasks = Record<TaskInQueueEvent>();
            Frames(2);

            Tasks.AddTask(Site, Site.CurrentState.Tasks[0]);
            Until(() => tasks.Count(t => t.EventSubtype == TaskManagerEventType.TaskQueued) == 2);
            TaskInQueue next = tasks.Last(t => t.EventSubtype == TaskManagerEventType.TaskQueued).Target;
            Until(() => next.Workers.Count == 2);
            Assert.Equal(new[] { "M1", "M2" }, next.Workers.Select(w => w.name));
        }

        /// <summary>
        /// Each chop targets the forest with its tag, and its haul targets the previous task's
        /// target. Entering Felling starts work of time 1 without workers, so both chops complete
        /// together. Each haul must then be queued on its own forest, a and then b.
        /// </summary>
        [Fact]
        public void Tasks_done_in_the_same_frame_each_queue_their_next_task_on_the_target_of_the_task_done()
        {
            World(0);
            LO market = NewLevelObject("Market", "Open", new[] { State("Open") });
            market.gameObject.SetActive(true);
            var chops = new List<Task>();
            foreach (string tag in new[] { "a", "b" })
            {
                Task haul = Fill(NewTask(null), ("_targetType", TaskTargetType.PreviousTaskTarget));
                chops.Add(Fill(NewTask(haul), ("_targetType", TaskTargetType.LevelObjectWithTags), ("_targetTags", Tags(tag))));
                LO forest = NewLevelObject(tag, "Wood", new[] { State("Wood", null, Transition(Owner<TaskTrigger>(TaskManagerEventType.TaskQueued), "Felling")), State("Felling") }, tag);
                Component<WorkComponent>(forest, Work(WorkStateType.WorkStartsWithoutWorkers, 1, "Felling"));
                forest.gameObject.SetActive(true);
            }

            var tasks = Record<TaskInQueueEvent>();
            Frames(2);
            chops.ForEach(chop => Tasks.AddTask(market, chop));
            Frames(15);
            // Only hauls have a null NextTask, so this lists just their targets, in queue order.
            Assert.Equal(new[] { "a", "b" }, tasks.Where(t => t.EventSubtype == TaskManagerEventType.TaskQueued && t.Target.Task.NextTask == null)
                .Select(t => t.Target.Target.name));
        }
    }
}
