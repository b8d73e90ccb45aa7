/*
 * While started, listens for resource changes, level object state changes and nav graph events,
 * and reruns its trigger's availability check on each. It completes once, the first time the check
 * passes, by setting IsComplete and dispatching a completion event. Later events do nothing until
 * Start is called again, which resets the flag and checks immediately. Stop detaches the listeners
 * but leaves IsComplete as it is.
 */
using System.Collections.Generic;
using Belmera.Common.Events;
using Belmera.Common.SceneManagement;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Singleton;

namespace Belmera.Game.TaskManagement
{
    public class TaskAvailableTriggerHandler : ITriggerHandler
    {
        private TaskAvailableTrigger _taskAvailableTrigger;
        private List<LevelObject.LevelObject> _levelObjects;

        /// <summary>
        /// Reports a fixed target of one and progress of zero; completion is tracked only through
        /// IsComplete.
        /// </summary>
        public int NeededCount => 1;
        public int CurrentCount => 0;

        public bool IsComplete
        {
            get;
            private set;
        }

        public TaskAvailableTriggerHandler(TaskAvailableTrigger taskAvailableTrigger)
        {
            _taskAvailableTrigger = taskAvailableTrigger;
            _levelObjects = new List<LevelObject.LevelObject>();
        }
        

        public void Start()
        {
            IsComplete = false;
            SceneSingleton<EventManager>.Instance.AddEventListener<ResourceValueEvent>(OnResourceValueEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<Game.NavGraph.NavGraphEvent>(OnNavGraphEvent);
            CheckTrigger();
        }

        public void Stop()
        {
            // The null-conditional calls let Stop run even after the event manager is gone.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<ResourceValueEvent>(OnResourceValueEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<Game.NavGraph.NavGraphEvent>(OnNavGraphEvent);
        }

        private void OnResourceValueEvent(ResourceValueEvent resourceValueEvent)
        {
            CheckTrigger();
        }

        private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
        {
            // Only state changes are relevant, since the trigger checks which tasks an object's
            // current state lists.
            if (levelObjectEvent.EventSubtype != LevelObjectEventType.StateChanged) return;
            
            CheckTrigger();
        }

        private void OnNavGraphEvent(NavGraph.NavGraphEvent navGraphEvent)
        {
            CheckTrigger();
        }

        private void CheckTrigger()
        {
            // No check runs without a started level, during a scene switch, or once complete; the
            // last case also prevents a second completion event.
            if (SceneSingleton<Level.Level>.Instance == null || SceneSwitcher.IsSwitching || !SceneSingleton<Level.Level>.Instance.Started || IsComplete) return;

            // The handler's list is passed by reference so the trigger refills it instead of
            // allocating a new one.
            if (!_taskAvailableTrigger.CheckTaskAvailability(ref _levelObjects)) return;
            
            IsComplete = true;
            SceneSingleton<EventManager>.Instance.DispatchEvent(
                new TriggerHandlerEvent(TriggerHandlerEventType.TriggerHandlerComplete, this));
        }
    }
}
