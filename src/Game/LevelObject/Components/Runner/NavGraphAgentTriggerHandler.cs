/*
 * Counts each time a level object's nav graph agent has a finite-cost path to any NavGraphPoint on
 * an object tagged with the trigger's TargetPointTag. The agent and the tagged points are looked
 * up once, in the constructor. Start subscribes to every NavGraphEvent and checks at once, and
 * each later event repeats the check. A single check adds at most one to the count, however many
 * points are reachable.
 */
using System.Linq;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Game.NavGraph;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Runner
{
    public class NavGraphAgentTriggerHandler
        : TriggerWithLevelObjectHandler<NavGraphEvent, NavGraphEventType, NavGraph.NavGraph>
    {
        private NavGraphAgent _navGraphAgent;
        private NavGraphPoint[] _navGraphPoints;

        public NavGraphAgentTriggerHandler(int neededCount, NavGraphEventType eventType, Trigger<NavGraphEvent, NavGraphEventType, NavGraph.NavGraph> trigger)
            : base(neededCount, eventType, trigger)
        {
            NeededCount = neededCount;
            EventType = eventType;
            Trigger = trigger;
            // With no target object there is nothing to path from, so an empty array makes
            // CheckPath do nothing.
            _navGraphPoints = new NavGraphPoint[0];
        }

        public NavGraphAgentTriggerHandler(
            int neededCount,
            NavGraphEventType eventType,
            Trigger<NavGraphEvent, NavGraphEventType, NavGraph.NavGraph> trigger,
            LevelObject targetLevelObject
        )
            : base(neededCount, eventType, trigger, targetLevelObject)
        {
            NeededCount = neededCount;
            EventType = eventType;
            Trigger = trigger;
            TargetLevelObject = targetLevelObject;
            _navGraphAgent = targetLevelObject.GetComponent<NavGraphAgent>();
            // The trigger must be a NavGraphAgentTrigger for this cast. Points are gathered here,
            // so objects tagged later are not seen. Tagged objects without a NavGraphPoint leave
            // null entries, which CheckPath skips.
            _navGraphPoints = GameObject.FindGameObjectsWithTag(((NavGraphAgentTrigger)trigger).TargetPointTag)
                .Select(go => go.GetComponent<NavGraphPoint>())
                .ToArray();
        }

        public override void Start()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<NavGraphEvent>(OnEvent);
            // Checking right away counts a path that already exists, without waiting for a graph
            // change.
            CheckPath();
        }

        public override void Stop()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<NavGraphEvent>(OnEvent);
        }

        protected override void OnEvent(NavGraphEvent triggerEvent)
        {
            // The event's subtype and data are ignored; any graph event causes a fresh check.
            CheckPath();
        }

        private void CheckPath()
        {
            foreach (var point in _navGraphPoints)
            {
                if (point == null)
                {
                    continue;
                }

                // A cost of float.MaxValue is treated as no path, and any smaller cost counts as
                // reachable.
                if (SceneSingleton<NavGraph.NavGraph>.Instance.GetPath(_navGraphAgent, point.AffectedEdges) < float.MaxValue)
                {
                    IncreaseCount();
                    return;
                }
            }
        }
    }
}
