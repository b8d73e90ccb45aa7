// Does Unity's part for one small level: builds it in code the way a scene holds it (objects inactive, serialized
// fields set, then activated) on the engine stand-in, starts it and plays frames, printing what happens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Belmera.Common.Events;
using Belmera.Common.Profiles;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components;
using Belmera.Game.LevelObject.Components.Producer;
using Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.LevelObject.Components.Worker;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils;
using Belmera.Utils.Tags;
using UnityEngine;

/// <summary>
/// Helpers at the top fill private serialized fields by name through Set, the way a scene file
/// would supply them. Main uses them to build each object while it is inactive, then activates it
/// so its lifecycle calls see the filled fields.
/// </summary>
internal static class Program
{
    /// <summary>
    /// Creates T even when its parameterless constructor is not public (the true argument), then
    /// passes each name and value pair to Set in the given order.
    /// </summary>
    private static T Data<T>(params (string Field, object Value)[] fields)
    {
        var data = (T)Activator.CreateInstance(typeof(T), true);
        foreach (var (field, value) in fields)
        {
            data.Set(field, value);
        }

        return data;
    }

    /// <summary>
    /// The asset's name is what the event listeners in Main print, in lines such as "Gold: 5".
    /// </summary>
    private static T Asset<T>(string name, params (string Field, object Value)[] fields) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        foreach (var (field, value) in fields)
        {
            asset.Set(field, value);
        }

        return asset;
    }

    private static T Manager<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

    /// <summary>
    /// The event type is taken as object so each trigger kind can pass its own enum value; the
    /// target is always the trigger's owner.
    /// </summary>
    private static T OwnerTrigger<T>(object eventType) where T : BaseTrigger =>
        Asset<T>(typeof(T).Name, ("_eventType", eventType), ("_targetType", TriggerWithLevelObjectType.TriggerOwner));

    /// <summary>
    /// A null trigger gives an empty transition list, as the mine's Digging state has. Otherwise
    /// the state gets a single transition that names target as the state to go to.
    /// </summary>
    private static LevelObjectState State(string name, BaseTrigger trigger, string target, params Task[] tasks) =>
        Data<LevelObjectState>(("_name", name), ("_tasks", tasks.ToList()), ("_stateTransitions", trigger == null
            ? new List<TriggeredStateTransition>()
            : new List<TriggeredStateTransition>
            {
                Data<TriggeredStateTransition>(("_trigger", trigger),
                    ("_states", new List<StateTransitionDescription> { Data<StateTransitionDescription>(("_targetStateName", target)) }))
            }));

    /// <summary>
    /// The caller's fields are set first. _stateType and the LevelObjectStatesList holding the
    /// given state names are set after them.
    /// </summary>
    private static TState ComponentState<TState>(object stateType, string[] levelObjectStates, params (string, object)[] fields)
    {
        var state = Data<TState>(fields);
        return state.Set("_stateType", stateType)
            .Set("_levelObjectStatesList", Data<LevelObjectStatesList>(("_levelObjectStateNames", levelObjectStates.ToList())));
    }

    /// <summary>
    /// The object is parented before its position is set, and in Unity transform.position is the
    /// world position. So Workpoint sits at (18, 0) whatever its parent's position.
    /// </summary>
    private static GameObject Point(string name, Vector2 position, Transform parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        go.AddComponent<NavGraphPoint>().Set("_radius", 0.5f);
        return go;
    }

    private static LevelObject NewLevelObject(string name, Vector2 position, string state, params LevelObjectState[] states)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        return go.AddComponent<LevelObject>().Set("_currentStateName", state).Set("_states", states.ToList());
    }

    /// <summary>The graph's edges: vertices, length and the edges sharing a vertex.</summary>
    private static Array NavGraphEdges(params (int From, int To, float Length, int Related)[] edges)
    {
        // Edge is a non-public nested type of NavGraph, so the array is built by reflection with
        // that element type.
        Type edgeType = typeof(NavGraph).GetNestedType("Edge", BindingFlags.NonPublic);
        Array array = Array.CreateInstance(edgeType, edges.Length);
        for (int i = 0; i < edges.Length; i++)
        {
            // Each edge names exactly one related edge. For example, (0, 1, 10.05f, 1) makes edge
            // 1 related to edge 0.
            array.SetValue(Activator.CreateInstance(edgeType, true).Set("_vertex1", edges[i].From).Set("_vertex2", edges[i].To)
                .Set("_length", edges[i].Length).Set("_relatedEdges", new[] { edges[i].Related }), i);
        }

        return array;
    }

    private static void Main()
    {
        // Profiles go in a Profiles folder under persistentDataPath, which by default is in the
        // local application-data folder.
        ProfileManager.ProfilesPath = Path.Combine(Application.persistentDataPath, "Profiles");
        var events = Manager<EventManager>();
        // Tagged MainCamera, the tag Unity's Camera.main looks up.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        Manager<ProfileManager>().SetActiveProfile<PlayerProfile>("Player");

        Resource gold = Asset<Resource>("Gold");
        Resource wood = Asset<Resource>("Wood");
        WorkerResource lumberjack = Asset<WorkerResource>("Lumberjacks");
        var chop = Asset<Task>("Chop", ("_taskCostsNew", new List<TaskCost> { new TaskCost(gold, 5), new TaskCost(lumberjack, 1) }));
        // The self-reference can only be set once the asset exists, so it is a separate step.
        chop.Set("_nextTask", chop);
        // The win trigger compares the wood count with 15 using GreaterOrEqual.
        var woodGathered = Asset<ResourceValueTrigger>("Wood gathered", ("_eventType", ResourceValueEventType.ResourceValueChanged),
            ("_resource", wood), ("_resourceCount", Data<ValueComparer>(("_comparison", ValueComparer.ComparisonType.GreaterOrEqual), ("_value", 15f))));
        // Gold is limited to 20 and wood to 50. The only win condition is the wood trigger above.
        var config = Asset<SimpleLevelConfig>("Level config", ("_resourcesAreLimited", true),
            ("_onLevelResources", new List<LimitedResourceValue>
            {
                Data<LimitedResourceValue>(("_resource", gold), ("_resourceLimit", 20)),
                Data<LimitedResourceValue>(("_resource", wood), ("_resourceLimit", 50))
            }),
            ("_winConditions", new List<LevelCondition> { Data<LevelCondition>(("_trigger", woodGathered)) }));

        // SimpleLevel is added and its config set while the object is inactive, so the level wakes
        // only once _levelConfig is filled.
        var levelObject = new GameObject("Level");
        levelObject.SetActive(false);
        var level = levelObject.AddComponent<SimpleLevel>().Set("_levelConfig", config);
        levelObject.SetActive(true);
        var navGraphObject = new GameObject("NavGraph");
        navGraphObject.SetActive(false);
        // Each of the two edge lengths is the straight distance between its vertices. For example,
        // (0,0) to (10,1) is the square root of 101, about 10.05.
        navGraphObject.AddComponent<NavGraph>().Set("_vertices", new[] { new Vector2(0, 0), new Vector2(10, 1), new Vector2(20, 0) })
            .Set("_edges", NavGraphEdges((0, 1, 10.05f, 1), (1, 2, 10.05f, 0)));
        navGraphObject.SetActive(true);
        Manager<TaskManager>();
        // Carries the tag "Base" that the worker's Returning runner state names as its target
        // waypoint tag.
        Point("Base", new Vector2(0, 0), tag: "Base");

        LevelObject mine = NewLevelObject("Mine", new Vector2(5, 3), "Digging", State("Digging", null, null));
        // Its only state is tied to Digging, with a time of 1 and 5 gold. Digging has no
        // transitions, so the mine never leaves it.
        mine.gameObject.AddComponent<ResourceValueProducerComponent>().Set("_componentStates", new List<ResourceValueProducerComponentState>
        {
            ComponentState<ResourceValueProducerComponentState>(BaseProducerComponentStateType.ContinuousProducingWithoutWaitGathering,
                new[] { "Digging" }, ("_time", 1f), ("_resourceValues", new List<ResourceValue> { Data<ResourceValue>(("_resource", gold), ("_count", 5f)) }))
        });
        mine.gameObject.SetActive(true);

        // Ready moves to Chopping on the owner's TaskQueued event, and Chopping moves back to
        // Ready on TaskComplete. Both states carry the chop task.
        LevelObject forest = NewLevelObject("Forest", new Vector2(20, 0), "Ready",
            State("Ready", OwnerTrigger<TaskTrigger>(TaskManagerEventType.TaskQueued), "Chopping", chop),
            State("Chopping", OwnerTrigger<TaskTrigger>(TaskManagerEventType.TaskComplete), "Ready", chop));
        // ResourcesForWorker is non-public, so a List of exactly that element type is made through
        // MakeGenericType and filled through IList.
        Type forWorkerType = typeof(WorkComponentState).GetNestedType("ResourcesForWorker", BindingFlags.NonPublic);
        var forWorkers = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(forWorkerType));
        forWorkers.Add(Activator.CreateInstance(forWorkerType, true)
            .Set("_resourceValues", new List<ResourceValue> { Data<ResourceValue>(("_resource", wood), ("_count", 5f)) }));
        forest.gameObject.AddComponent<WorkComponent>().Set("_componentStates", new List<WorkComponentState>
        {
            ComponentState<WorkComponentState>(WorkStateType.WorkStartsWithOneWorker, new[] { "Chopping" }, ("_workTime", 2f),
                ("_resourceValuesForWorkers", forWorkers))
        });
        // A nav point under the forest, two units short of the forest's own position (20, 0).
        Point("Workpoint", new Vector2(18, 0), forest.transform);
        forest.gameObject.SetActive(true);

        // TaskRecieved sends the worker to work, its TaskComplete starts the return, and finishing
        // running brings it back to Idle.
        LevelObject worker = NewLevelObject("Lumberjack", new Vector2(1, 0), "Idle",
            State("Idle", OwnerTrigger<WorkerComponentTrigger>(WorkerComponentEventType.TaskRecieved), "ToWork"),
            State("ToWork", OwnerTrigger<WorkerComponentTrigger>(WorkerComponentEventType.TaskComplete), "Returning"),
            State("Returning", OwnerTrigger<RunnerComponentTrigger>(RunnerComponentEventType.CompleteRunning), "Idle"));
        worker.gameObject.AddComponent<WorkerComponent>().Set("_componentStates", new List<WorkerComponentState>
        {
            ComponentState<WorkerComponentState>(WorkerComponentStateType.Active, new[] { "Idle" }, ("_resource", lumberjack)),
            ComponentState<WorkerComponentState>(WorkerComponentStateType.Busy, new[] { "ToWork", "Returning" }, ("_resource", lumberjack))
        });
        // Speed is 8. In Returning the runner heads for the waypoint tagged Base with
        // _clearBackpackOnArrival set; in ToWork its state type is Task.
        worker.gameObject.AddComponent<RunnerComponent>()
            .Set("_speedParameters", new List<RunnerComponentStateSpeedParameter> { Data<RunnerComponentStateSpeedParameter>(("_speed", 8f)) })
            .Set("_componentStates", new List<RunnerComponentState>
            {
                ComponentState<RunnerComponentState>(RunnerStateType.Idle, new[] { "Idle" }),
                ComponentState<RunnerComponentState>(RunnerStateType.Task, new[] { "ToWork" }),
                ComponentState<RunnerComponentState>(RunnerStateType.TaggedWaypoint, new[] { "Returning" },
                    ("_targetWaypointTag", "Base"), ("_clearBackpackOnArrival", true))
            });
        worker.GetComponent<NavGraphAgent>().SpeedBonus = 1f;
        worker.gameObject.SetActive(true);

        // Holds the last printed count for each resource.
        var shown = new Dictionary<Resource, float>();
        // Prefixes the level time, five characters wide with one decimal; for example, 2.5 becomes
        // "  2.5s  ".
        void Print(string text) => Console.WriteLine($"{level.CurrentLevelTime,5:0.0}s  {text}");
        events.AddEventListener<ResourceValueEvent>(e =>
        {
            // Prints on the first event for a resource, or when the count differs from the one
            // shown. For example, gold counts of 5, 5 and 10 print 5 and 10.
            if (!shown.TryGetValue(e.Target.Resource, out float count) || count != e.Target.Count)
            {
                shown[e.Target.Resource] = e.Target.Count;
                Print($"{e.Target.Resource.name}: {e.Target.Count}");
            }
        });
        events.AddEventListener<TaskInQueueEvent>(e => Print($"task {e.Target.Task.name} on {e.Target.Target.name}: {e.EventSubtype}"));
        events.AddEventListener<WorkerComponentEvent>(e => Print($"{e.Target.name}: {e.EventSubtype}"));
        events.AddEventListener<RunnerBackpackEvent>(e => Print($"{e.Target.name} brings {string.Join(", ", e.Resources.Select(r => r.Count + " " + r.Resource.name))} to the base"));
        events.AddEventListener<LevelEvent>(e => Print($"level: {e.EventSubtype}"));

        level.Started = true;
        // Makes sure the chop task is added only once, on the first frame the forest can take it.
        bool queued = false;
        // Stops when the level is complete or when its time reaches 60 seconds.
        while (!level.Complete && level.CurrentLevelTime < 60f)
        {
            if (!queued && chop.IsTaskAvailable(forest))
            {
                TaskManager.Instance.AddTask(forest, chop);
                queued = true;
            }

            // Each frame advances 0.05 seconds.
            StandIn.RunFrame(0.05f);
        }

        Console.WriteLine(level.Complete ? "The level is won." : "The level is not won in time.");
    }
}
