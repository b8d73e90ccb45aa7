using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belmera.Common;
using Belmera.Common.Events;
using Belmera.Common.Profiles;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils;
using Belmera.Utils.Tags;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belmera.Tests
{
    /// <summary>
    /// Each test builds its own scene on the engine stand-in, as Unity loads one: objects inactive, serialized fields set, then activated.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        /// <summary>
        /// The GUID in N format has no dashes, and xUnit makes a new instance for each test, so
        /// each test writes to its own folder.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "belmera-tests", Guid.NewGuid().ToString("N"));

        protected SceneTest()
        {
            // Called before anything is created here, and again in Dispose.
            StandIn.Clear();
            Cheats.Enabled = false;
            Debug.isDebugBuild = false;
            Application.persistentDataPath = Folder;
            // Profiles are kept in a subfolder of the same folder, so Dispose removes them too.
            ProfileManager.ProfilesPath = Path.Combine(Folder, "Profiles");
            // The EventManager's object is never set inactive, so Record can add listeners right
            // away.
            Events = new GameObject("EventManager").AddComponent<EventManager>();
        }

        protected EventManager Events { get; }

        public void Dispose()
        {
            StandIn.Clear();
            // The folder may not exist if the test wrote no files. The recursive delete also
            // removes subfolders such as Profiles.
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }

        protected static void Frames(int count, float deltaTime = 0.1f)
        {
            for (int i = 0; i < count; i++)
            {
                StandIn.RunFrame(deltaTime);
            }
        }

        /// <summary>
        /// The list is filled as events of TEvent are raised, so the test can read it after acting.
        /// The listener is never removed here.
        /// </summary>
        protected List<TEvent> Record<TEvent>() where TEvent : BaseEvent
        {
            var events = new List<TEvent>();
            Events.AddEventListener<TEvent>(events.Add);
            return events;
        }

        protected static T Asset<T>(params (string Field, object Value)[] fields) where T : ScriptableObject =>
            Fill(ScriptableObject.CreateInstance<T>(), fields);

        /// <summary>An instance of a serializable class with its fields set.</summary>
        protected static T Data<T>(params (string Field, object Value)[] fields) => Fill((T)Activator.CreateInstance(typeof(T), true), fields);

        /// <summary>
        /// Fields are set in the order given, and the same target is returned so the calls can be
        /// chained.
        /// </summary>
        protected static T Fill<T>(T target, params (string Field, object Value)[] fields)
        {
            foreach (var (field, value) in fields)
            {
                target.Set(field, value);
            }

            return target;
        }

        protected static TagCollection Tags(params string[] tags) => Data<TagCollection>(("_tags", tags.ToList()));

        protected static ValueComparer Compare(ValueComparer.ComparisonType comparison, float value) =>
            Data<ValueComparer>(("_comparison", comparison), ("_value", value));

        protected static LevelObjectStatesList StatesList(params string[] states) => Data<LevelObjectStatesList>(("_levelObjectStateNames", states.ToList()));

        /// <summary>
        /// The state gets a states list holding just the one state name, plus its type, and the
        /// extra fields are set after those two.
        /// </summary>
        protected static TState ComponentState<TState>(string levelObjectState, object stateType, params (string Field, object Value)[] fields) =>
            Fill(Data<TState>(("_levelObjectStatesList", StatesList(levelObjectState)), ("_stateType", stateType)), fields);

        /// <summary>
        /// One trigger leads to one target state. The prefab defaults to null and the offset to
        /// zero.
        /// </summary>
        protected static TriggeredStateTransition Transition(BaseTrigger trigger, string targetState, GameObject targetPrefab = null, Vector3 offset = default) =>
            Data<TriggeredStateTransition>(("_trigger", trigger), ("_states", new List<StateTransitionDescription>
            {
                Data<StateTransitionDescription>(("_targetStateName", targetState), ("_targetLevelObject", targetPrefab), ("_transformOffset", offset))
            }));

        /// <summary>
        /// Null tasks become an empty list, and no transitions gives an empty list, not null.
        /// </summary>
        protected static LevelObjectState State(string name, List<Task> tasks = null, params TriggeredStateTransition[] transitions) =>
            Data<LevelObjectState>(("_name", name), ("_tasks", tasks ?? new List<Task>()), ("_stateTransitions", transitions.ToList()));

        /// <summary>An inactive game object holding a level object in the given state; add components, then activate it.</summary>
        protected static Game.LevelObject.LevelObject NewLevelObject(string name, string stateName, IEnumerable<LevelObjectState> states, params string[] tags)
        {
            var go = new GameObject(name);
            // Made inactive before the level object is added, so its fields are set before it
            // starts.
            go.SetActive(false);
            return go.AddComponent<Game.LevelObject.LevelObject>()
                .Set("_currentStateName", stateName).Set("_states", states.ToList()).Set("_tagCollection", Tags(tags));
        }

        /// <summary>A level object component on the level object's game object with one component state.</summary>
        protected static TComponent Component<TComponent>(Game.LevelObject.LevelObject levelObject, params object[] componentStates) where TComponent : MonoBehaviour, IBaseComponent
        {
            var component = levelObject.gameObject.AddComponent<TComponent>();
            // Walks up the base types to the closed BaseComponent<,> and takes its first type
            // argument as the state type. TComponent must derive from it; otherwise the walk
            // reaches past object and throws.
            Type stateListType = typeof(TComponent).BaseType;
            while (!stateListType.IsGenericType || stateListType.GetGenericTypeDefinition() != typeof(BaseComponent<,>))
            {
                stateListType = stateListType.BaseType;
            }

            // A list of that exact state type is built, because the field's list type has to
            // match. Adding a state of another type through IList throws ArgumentException.
            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(stateListType.GetGenericArguments()[0]));
            foreach (object state in componentStates)
            {
                list.Add(state);
            }

            return component.Set("_componentStates", list);
        }

        protected static Resource NewResource(string name, bool persistent = false)
        {
            var resource = Asset<Resource>(("_persistent", persistent));
            // The name is the Unity object name, set directly rather than as a serialized field.
            resource.name = name;
            return resource;
        }

        protected static LimitedResourceValue LimitedValue(Resource resource, float count, int limit) =>
            Data<LimitedResourceValue>(("_resource", resource), ("_count", count), ("_resourceLimit", limit));

        protected static ResourceValue Value(Resource resource, float count) => Data<ResourceValue>(("_resource", resource), ("_count", count));

        protected static LevelCondition Condition(BaseTrigger trigger) => Data<LevelCondition>(("_trigger", trigger));

        /// <summary>A level with its config, active in the scene.</summary>
        protected static SimpleLevel NewLevel(SimpleLevelConfig config)
        {
            var go = new GameObject("Level");
            go.SetActive(false);
            // The config is set while the object is inactive, and only then is it activated.
            SimpleLevel level = go.AddComponent<SimpleLevel>().Set("_levelConfig", config);
            go.SetActive(true);
            return level;
        }

        protected static SimpleLevelConfig Config(params LimitedResourceValue[] resources) =>
            Asset<SimpleLevelConfig>(("_onLevelResources", resources.ToList()), ("_resourcesAreLimited", true));

        /// <summary>A nav graph over the vertices; each edge links two vertices and is related to the edges sharing one.</summary>
        protected static Game.NavGraph.NavGraph NewNavGraph(Vector2[] vertices, params (int From, int To)[] edges)
        {
            // Edge is a non-public nested type, so it is found and created by reflection, and the
            // edges go into an array of that exact type.
            Type edgeType = typeof(Game.NavGraph.NavGraph).GetNestedType("Edge", System.Reflection.BindingFlags.NonPublic);
            Array edgeArray = Array.CreateInstance(edgeType, edges.Length);
            for (int i = 0; i < edges.Length; i++)
            {
                var (from, to) = edges[i];
                // Related edges are the other edges sharing an endpoint. For (0,1), (1,2) and
                // (3,4), edge 0 relates to [1], edge 1 to [0] and edge 2 to none.
                int[] related = Enumerable.Range(0, edges.Length)
                    .Where(j => j != i && new[] { edges[j].From, edges[j].To }.Intersect(new[] { from, to }).Any()).ToArray();
                // The length is the straight distance between the two vertices, such as 5 from
                // (0,0) to (3,4). From and To must be valid vertex indices.
                edgeArray.SetValue(Fill(Activator.CreateInstance(edgeType, true), ("_vertex1", from), ("_vertex2", to),
                    ("_length", Vector2.Distance(vertices[from], vertices[to])), ("_relatedEdges", related)), i);
            }

            var go = new GameObject("NavGraph");
            go.SetActive(false);
            var navGraph = go.AddComponent<Game.NavGraph.NavGraph>().Set("_vertices", vertices).Set("_edges", edgeArray);
            go.SetActive(true);
            return navGraph;
        }

        /// <summary>A nav graph point (inactive when it has a parent, which activates it).</summary>
        protected static Game.NavGraph.NavGraphPoint NewPoint(string name, Vector2 position, float radius = 0.5f, string tag = "Untagged",
            bool obstacle = false, Transform parent = null)
        {
            var go = new GameObject(name) { tag = tag };
            go.SetActive(false);
            // The Vector2 position is set with z = 0. Parenting keeps the world position, and a
            // null parent leaves the object at the root.
            go.transform.position = position;
            go.transform.SetParent(parent, true);
            var point = go.AddComponent<Game.NavGraph.NavGraphPoint>().Set("_radius", radius).Set("_obstacle", obstacle);
            go.SetActive(true);
            return point;
        }

        /// <summary>
        /// The event type and needed count are set first, the count defaulting to 1, and the extra
        /// fields are applied after them.
        /// </summary>
        protected static TTrigger Trigger<TTrigger>(object eventType, int neededCount = 1, params (string Field, object Value)[] fields) where TTrigger : BaseTrigger =>
            Fill(Asset<TTrigger>(("_eventType", eventType), ("_neededCount", neededCount)), fields);
    }
}
