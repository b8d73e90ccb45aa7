/*
 * Trigger asset that accepts BonusActivatorComponentEvents when the component's active bonus count
 * passes the configured comparer and the base class's level-object checks pass.
 */
using Belmera.Common.Triggers;
using Belmera.Utils;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.BonusActivator
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Bonus activator trigger", fileName = "BonusActivatorTrigger")]
    public class BonusActivatorComponentTrigger
            : TriggerWithLevelObject<BonusActivatorComponentEvent, BonusActivatorComponentEventType,
                    BonusActivatorComponent>
    {
        [SerializeField] private ValueComparer _activeBonusesCountValue;

        public override bool EventFitsConditions(BonusActivatorComponentEvent triggerEvent,
                TriggerHandler<BonusActivatorComponentEvent, BonusActivatorComponentEventType, BonusActivatorComponent>
                        triggerHandler)
        {
            // The count is read at dispatch time. After BonusActivated it includes every bonus
            // just added; after BonusDeactivated the set has been cleared, so it is zero. A failed
            // count check skips the base check.
            return _activeBonusesCountValue.IsValidValue(triggerEvent.Target.ActiveBonuses.Count) &&
                   base.EventFitsConditions(triggerEvent, triggerHandler);
        }

        protected override LevelObject GetEventLevelObject(BonusActivatorComponentEvent triggerEvent)
        {
            return triggerEvent.Target.LevelObject;
        }
    }
}
