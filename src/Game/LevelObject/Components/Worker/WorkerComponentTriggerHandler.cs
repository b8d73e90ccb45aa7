/*
 * Handler for worker triggers. When bound to a level object, it runs a one-off check at the end of
 * the frame after Start. If the trigger accepts a null event for the bound worker, the count is
 * increased as though a matching event had arrived, so a worker already in the wanted state is
 * counted.
 */
using System.Collections;
using Belmera.Common.Triggers;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.Worker {
    public class WorkerComponentTriggerHandler : TriggerWithLevelObjectHandler<WorkerComponentEvent, WorkerComponentEventType, WorkerComponent> {
        private Coroutine _checkCoroutine;
        
        public WorkerComponent Target { get; }
        
        
        public WorkerComponentTriggerHandler(int neededCount, WorkerComponentEventType eventType, Trigger<WorkerComponentEvent, WorkerComponentEventType, WorkerComponent> trigger) : base(neededCount, eventType, trigger) { }

        public WorkerComponentTriggerHandler(int neededCount, WorkerComponentEventType eventType, Trigger<WorkerComponentEvent, WorkerComponentEventType, WorkerComponent> trigger, LevelObject targetLevelObject) : base(neededCount, eventType, trigger, targetLevelObject) {
            TargetLevelObject = targetLevelObject;
            // Target is the WorkerComponent on the bound object, or null if that object has none.
            Target = targetLevelObject.GetComponent<WorkerComponent>();
        }

        public override void Start() {
            base.Start();
            if (TargetLevelObject != null) {
                // The coroutine runs on the level object, so Unity stops it if that object is
                // deactivated.
                _checkCoroutine = TargetLevelObject.StartCoroutine(DelayedCheck());
            }
        }

        public override void Stop() {
            base.Stop();
            // Stopping the pending check keeps a stopped handler from increasing its count.
            if (_checkCoroutine != null && TargetLevelObject != null) {
                TargetLevelObject.StopCoroutine(_checkCoroutine);
            }
        }


        private IEnumerator DelayedCheck() {
            // The check waits until the end of the current frame before reading the worker's
            // status.
            yield return new WaitForEndOfFrame();
            if (Trigger.EventFitsConditions(null, this)) {
                IncreaseCount();
            }
        }
    }
}
