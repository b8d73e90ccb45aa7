/*
 * A debug overlay that shows how long in-level activities have been running. Handlers subscribed
 * to the EventManager in Init store, per component, the level time at which work, production or
 * running began, or at which a unit arrived on a base. OnGUI then draws CurrentLevelTime minus
 * that stored time above each tracked component, and opens a "Timings" window with task counters
 * and maximum times. Each handler removes its entry when the activity ends, so a key that is
 * present means the activity is still going. The maximum values change only while the overlay is
 * drawn, because OnGUI and DrawDebugInfo are the only places that update them.
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Producer.ObjectProducer;
using Belmera.Game.LevelObject.Components.Runner;
using Belmera.Game.LevelObject.Components.UnitsBase;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.TaskManagement;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.Level
{
    public class TimingDebugger : SceneSingleton<TimingDebugger>
    {
        /// <summary>
        /// Gates all drawing in OnGUI, and with it the updating of both maximum-time figures; the
        /// window's Close button sets it back to false.
        /// </summary>
        private bool _showInfo;

        /// <summary>
        /// Counts TaskComplete events over the lifetime of this instance; it is never reset.
        /// </summary>
        private int _tasksComplete;
        /// <summary>
        /// _lastTaskTime holds the level time of the latest TaskQueued event and stays 0 until the
        /// first one arrives; _maxTimeFromLastTask is the largest gap seen while the window was
        /// drawn.
        /// </summary>
        private float _lastTaskTime, _maxTimeFromLastTask;

        /// <summary>
        /// Start times keyed by component; an entry exists from the first start event until the
        /// matching finish event. Destroyed components keep their entries, and OnGUI skips them
        /// through Unity's overloaded null comparison.
        /// </summary>
        private Dictionary<ObjectProducerComponent, float> _objectProducerStartTime;
        private Dictionary<WorkComponent, float> _workStartTime;
        private Dictionary<RunnerComponent, float> _runnerStartTime;
        /// <summary>
        /// Holds -1 when no unit is currently on the base; otherwise it holds the level time of the
        /// latest UnitArrived event.
        /// </summary>
        private Dictionary<UnitsBaseComponent, float> _unitsOnBaseLastArrivalTime;

        /// <summary>
        /// Longest on-base time seen per base. Entries are added lazily in OnGUI, so the window
        /// lists only bases that were occupied while the overlay was showing.
        /// </summary>
        private Dictionary<UnitsBaseComponent, float> _maxOnBaseTime;

        public bool ShowInfo
        {
            get { return _showInfo; }
            set { _showInfo = value; }
        }


        /// <summary>
        /// Creates every dictionary before subscribing, because the work, runner and units-base
        /// handlers use their dictionaries without a null check.
        /// </summary>
        protected override void Init()
        {
            _maxOnBaseTime = new Dictionary<UnitsBaseComponent, float>();
            _objectProducerStartTime = new Dictionary<ObjectProducerComponent, float>();
            _workStartTime = new Dictionary<WorkComponent, float>();
            _runnerStartTime = new Dictionary<RunnerComponent, float>();
            _unitsOnBaseLastArrivalTime = new Dictionary<UnitsBaseComponent, float>();

            SceneSingleton<Common.Events.EventManager>.Instance
                .AddEventListener<TaskInQueueEvent>(OnTaskInQueueEvent);

            SceneSingleton<Common.Events.EventManager>.Instance
                .AddEventListener<UnitsBaseComponentEvent>(OnUnitsBaseEvent);

            SceneSingleton<Common.Events.EventManager>.Instance
                .AddEventListener<RunnerComponentEvent>(OnRunnerEvent);

            SceneSingleton<Common.Events.EventManager>.Instance
                .AddEventListener<ObjectProducerEvent>(OnObjectProducerEvent);

            SceneSingleton<Common.Events.EventManager>.Instance
                .AddEventListener<WorkComponentEvent>(OnWorkEvent);
        }

        /// <summary>
        /// Instance is null-checked here, unlike in Init, so unsubscribing does nothing instead of
        /// throwing when the event manager has already been torn down.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            SceneSingleton<Common.Events.EventManager>.Instance?
                .RemoveEventListener<TaskInQueueEvent>(OnTaskInQueueEvent);

            SceneSingleton<Common.Events.EventManager>.Instance?
                .RemoveEventListener<UnitsBaseComponentEvent>(OnUnitsBaseEvent);

            SceneSingleton<Common.Events.EventManager>.Instance?
                .RemoveEventListener<RunnerComponentEvent>(OnRunnerEvent);

            SceneSingleton<Common.Events.EventManager>.Instance?
                .RemoveEventListener<ObjectProducerEvent>(OnObjectProducerEvent);

            SceneSingleton<Common.Events.EventManager>.Instance?
                .RemoveEventListener<WorkComponentEvent>(OnWorkEvent);
        }

        /// <summary>
        /// Only the first WorkProgress event for a target records a time, so the label counts from
        /// the first progress report. WorkComplete clears the entry, and all other subtypes are
        /// ignored.
        /// </summary>
        private void OnWorkEvent(WorkComponentEvent workComponentEvent)
        {
            switch (workComponentEvent.EventSubtype)
            {
                // The when guard stops Dictionary.Add from throwing a duplicate-key
                // ArgumentException on the second progress event for the same target.
                case WorkComponentEventType.WorkProgress when !_workStartTime.ContainsKey(workComponentEvent.Target):
                    _workStartTime.Add(workComponentEvent.Target, SceneSingleton<Level>.Instance.CurrentLevelTime);
                    break;
                case WorkComponentEventType.WorkComplete:
                {
                    if (_workStartTime.ContainsKey(workComponentEvent.Target))
                    {
                        _workStartTime.Remove(workComponentEvent.Target);
                    }

                    break;
                }
            }
        }


        /// <summary>
        /// Ignores the event when there is no Level, no target, or no dictionary yet, for example
        /// when an event arrives before Init.
        /// </summary>
        private void OnObjectProducerEvent(ObjectProducerEvent objectProducerEvent)
        {
            if (SceneSingleton<Level>.Instance == null)
            {
                return;
            }

            if (objectProducerEvent.Target == null)
            {
                return;
            }

            if (_objectProducerStartTime == null)
            {
                return;
            }

            switch (objectProducerEvent.EventSubtype)
            {
                case ObjectProducerEventType.StartProduce:
                {
                    // A repeated StartProduce keeps the original start time, so the label measures
                    // from the first start.
                    if (!_objectProducerStartTime.ContainsKey(objectProducerEvent.Target))
                    {
                        _objectProducerStartTime.Add(objectProducerEvent.Target,
                            SceneSingleton<Level>.Instance.CurrentLevelTime);
                    }

                    break;
                }
                case ObjectProducerEventType.Produced:
                {
                    if (_objectProducerStartTime.ContainsKey(objectProducerEvent.Target))
                    {
                        _objectProducerStartTime.Remove(objectProducerEvent.Target);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Runner events follow the same start/finish pattern: the first StartRunning stamps the
        /// time and CompleteRunning removes it.
        /// </summary>
        private void OnRunnerEvent(RunnerComponentEvent runnerComponentEvent)
        {
            switch (runnerComponentEvent.EventSubtype)
            {
                case RunnerComponentEventType.StartRunning:
                {
                    if (!_runnerStartTime.ContainsKey(runnerComponentEvent.Target))
                    {
                        _runnerStartTime.Add(runnerComponentEvent.Target,
                            SceneSingleton<Level>.Instance.CurrentLevelTime);
                    }

                    break;
                }
                case RunnerComponentEventType.CompleteRunning:
                {
                    if (_runnerStartTime.ContainsKey(runnerComponentEvent.Target))
                    {
                        _runnerStartTime.Remove(runnerComponentEvent.Target);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Any event first registers the base with -1. UnitArrived then stamps the current time and
        /// any other subtype resets the value to -1, so a new arrival restarts the count. For
        /// example, an arrival at 12.0 shows 3.5 at 15.5.
        /// </summary>
        private void OnUnitsBaseEvent(UnitsBaseComponentEvent unitsBaseComponentEvent)
        {
            if (!_unitsOnBaseLastArrivalTime.ContainsKey(unitsBaseComponentEvent.Target))
            {
                _unitsOnBaseLastArrivalTime.Add(unitsBaseComponentEvent.Target, -1);
            }

            if (unitsBaseComponentEvent.EventSubtype == UnitsBaseComponentEventType.UnitArrived)
            {
                _unitsOnBaseLastArrivalTime[unitsBaseComponentEvent.Target] = SceneSingleton<Level>.Instance.CurrentLevelTime;
            }
            else
            {
                _unitsOnBaseLastArrivalTime[unitsBaseComponentEvent.Target] = -1;
            }
        }

        /// <summary>
        /// TaskStarted and TaskCancelled are deliberately ignored. Any subtype without a case
        /// throws ArgumentOutOfRangeException, so a new TaskManagerEventType member needs its own
        /// case here.
        /// </summary>
        private void OnTaskInQueueEvent(TaskInQueueEvent taskInQueueEvent)
        {
            switch (taskInQueueEvent.EventSubtype)
            {
                case TaskManagerEventType.TaskQueued:
                    _lastTaskTime = SceneSingleton<Level>.Instance.CurrentLevelTime;
                    break;
                case TaskManagerEventType.TaskComplete:
                    _tasksComplete++;
                    break;
                case TaskManagerEventType.TaskCancelled:
                case TaskManagerEventType.TaskStarted:
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// Every label is anchored one world unit above its component. WorldToScreenPoint measures
        /// y from the bottom of the screen while GUI rectangles measure from the top, so y is
        /// flipped: with a screen height of 1080 and a point at y 300, the label goes at 780.
        /// </summary>
        private void OnGUI()
        {
            if (!_showInfo)
            {
                return;
            }

            foreach (var workComponent in _workStartTime.Keys)
            {
                if (workComponent == null)
                {
                    continue;
                }

                // Camera.main must exist while the overlay is shown.
                Vector3 position = Camera.main.WorldToScreenPoint(workComponent.transform.position + new Vector3(0, 1));

                GUIExtend.LabelOutlined(new Rect(position.x, Screen.height - position.y, 100, 100),
                    (SceneSingleton<Level>.Instance.CurrentLevelTime - _workStartTime[workComponent]).ToString("0.0"));
            }

            foreach (var objectProducerComponent in _objectProducerStartTime.Keys)
            {
                if (objectProducerComponent == null)
                {
                    continue;
                }

                Vector3 position = Camera.main.WorldToScreenPoint(objectProducerComponent.transform.position + new Vector3(0, 1));

                GUIExtend.LabelOutlined(new Rect(position.x, Screen.height - position.y, 100, 100),
                    (SceneSingleton<Level>.Instance.CurrentLevelTime - _objectProducerStartTime[objectProducerComponent]).ToString("0.0"));
            }

            foreach (var runnerComponent in _runnerStartTime.Keys)
            {
                if (runnerComponent == null)
                {
                    continue;
                }

                Vector3 position = Camera.main.WorldToScreenPoint(runnerComponent.transform.position + new Vector3(0, 1));

                GUIExtend.LabelOutlined(new Rect(position.x, Screen.height - position.y, 100, 100),
                    (SceneSingleton<Level>.Instance.CurrentLevelTime - _runnerStartTime[runnerComponent]).ToString("0.0"));
            }

            foreach (var unitsBaseComponent in _unitsOnBaseLastArrivalTime.Keys)
            {
                if (unitsBaseComponent == null)
                {
                    continue;
                }
                
                // Skips the -1 value that means no unit is on this base.
                if(_unitsOnBaseLastArrivalTime[unitsBaseComponent] < 0)
                {
                    continue;
                }
                
                if (!_maxOnBaseTime.ContainsKey(unitsBaseComponent))
                {
                    _maxOnBaseTime.Add(unitsBaseComponent, 0);
                }
                
                // Raises the stored maximum when the current stay is longer. For example, an
                // arrival at 10.0 with a level time of 14.0 gives 4.0, which replaces a stored
                // 3.2.
                if (_maxOnBaseTime[unitsBaseComponent] <
                    SceneSingleton<Level>.Instance.CurrentLevelTime - _unitsOnBaseLastArrivalTime[unitsBaseComponent])
                {
                    _maxOnBaseTime[unitsBaseComponent] = SceneSingleton<Level>.Instance.CurrentLevelTime -
                                                     _unitsOnBaseLastArrivalTime[unitsBaseComponent];
                }

                Vector3 position =
                    Camera.main.WorldToScreenPoint(unitsBaseComponent.transform.position + new Vector3(0, 1));

                GUIExtend.LabelOutlined(new Rect(position.x, Screen.height - position.y, 100, 100),
                    (SceneSingleton<Level>.Instance.CurrentLevelTime - _unitsOnBaseLastArrivalTime[unitsBaseComponent])
                    .ToString("0.0"));
            }
            
            // Window id 1003 is fixed. The width is 200, and the zero height lets GUILayout size
            // the window to its content.
            GUILayout.Window(1003, new Rect(0, 0, 200, 0), DrawDebugInfo, "Timings");
        }
        
        /// <summary>
        /// Before any task has been queued, _lastTaskTime is 0, so "Time from last task" equals the
        /// level time and also feeds the maximum.
        /// </summary>
        private void DrawDebugInfo(int id)
        {
            GUILayout.Label($"Level time: {SceneSingleton<Level>.Instance.CurrentLevelTime:0.0}");
            GUILayout.Label($"Tasks complete: {_tasksComplete}");
            GUILayout.Label($"Time from last task: {SceneSingleton<Level>.Instance.CurrentLevelTime - _lastTaskTime:0.0}");
            _maxTimeFromLastTask = Mathf.Max(_maxTimeFromLastTask,
                SceneSingleton<Level>.Instance.CurrentLevelTime - _lastTaskTime);
            GUILayout.Label($"Max time between tasks: {_maxTimeFromLastTask:0.0}");

            GUILayout.Label($"Unit is on base max time:");
            
            foreach (var unitsBaseComponent in _maxOnBaseTime.Keys)
            {
                if(unitsBaseComponent == null)
                {
                    continue;
                }
                
                GUILayout.Label($"{unitsBaseComponent.name}: {_maxOnBaseTime[unitsBaseComponent]:0.0}");
            }
            
            // Clearing _showInfo makes the next OnGUI call return early, which hides both the
            // labels and this window.
            if (GUILayout.Button("Close"))
            {
                _showInfo = false;
            }
        }
        
    }
}
