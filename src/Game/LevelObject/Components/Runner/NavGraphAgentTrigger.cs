/*
 * Trigger asset for whether a level object's nav graph agent can reach any point tagged with
 * TargetPointTag. It hands that work to NavGraphAgentTriggerHandler. Its own event checks never
 * accept an event; counting comes from the handler's path check.
 */
using Belmera.Common.Triggers;
using Belmera.Game.NavGraph;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Runner
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Nav Graph Agent Trigger", fileName = "NavGraphAgentTrigger")]
    public class NavGraphAgentTrigger : TriggerWithLevelObject<NavGraphEvent, NavGraphEventType, NavGraph.NavGraph>
    {
        [SerializeField]
        private string _targetPointTag;

        public string TargetPointTag => _targetPointTag;

        public override ITriggerHandler GetHandler()
        {
            // Without a level object the handler has no agent and no points, so it never counts.
            return new NavGraphAgentTriggerHandler(NeededCount, EventType, this);
        }

        public override ITriggerHandler GetHandler(LevelObject levelObject)
        {
            return new NavGraphAgentTriggerHandler(NeededCount, EventType, this, levelObject);
        }

        public override bool EventFitsConditions(NavGraphEvent triggerEvent, TriggerHandler<NavGraphEvent, NavGraphEventType, NavGraph.NavGraph> triggerHandler)
        {
            // Always false; the handler's OnEvent does not consult it and counts through its own
            // path check instead.
            return false;
        }

        protected override LevelObject GetEventLevelObject(NavGraphEvent triggerEvent)
        {
            // No level object is resolved from nav graph events; the handler receives its object
            // through the constructor.
            return null;
        }
    }
}
