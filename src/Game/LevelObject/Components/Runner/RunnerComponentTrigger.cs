/*
 * Trigger asset that counts runner events for a level object, taking the object from the runner
 * that sent the event. It holds tag collections for target and reached waypoints. Whether target
 * waypoint tags are set decides which subtype checks apply before the base conditions decide.
 */
using System;
using Belmera.Common.Triggers;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Runner
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Runner trigger", fileName = "RunnerTrigger")]
    public class RunnerComponentTrigger : TriggerWithLevelObject<RunnerComponentEvent, RunnerComponentEventType, RunnerComponent>
    {
        [SerializeField]
        private TagCollection _targetTagWaypoint;

        [SerializeField]
        private TagCollection _reachedWaypointTags;

        public override bool EventFitsConditions(RunnerComponentEvent triggerEvent, TriggerHandler<RunnerComponentEvent, RunnerComponentEventType, RunnerComponent> triggerHandler)
        {
            if (triggerEvent.EventSubtype == RunnerComponentEventType.WaypointReached)
            {
                throw new NotImplementedException();
            }

            // When target waypoint tags are set, subtypes other than TargetWaypointNotFound go
            // straight to the base conditions.
            if (_targetTagWaypoint.Count > 0)
            {
                switch (triggerEvent.EventSubtype)
                {
                    case RunnerComponentEventType.TargetWaypointNotFound:
                        throw new NotImplementedException();

                    default:
                        return base.EventFitsConditions(triggerEvent, triggerHandler);
                }
            }

            // With no target waypoint tags, the base conditions decide on their own.
            return base.EventFitsConditions(triggerEvent, triggerHandler);
        }

        protected override LevelObject GetEventLevelObject(RunnerComponentEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }
    }
}
