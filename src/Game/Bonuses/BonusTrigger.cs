/*
 * Trigger asset that builds a BonusTriggerHandler from its needed count and event type, and
 * accepts bonus events by their target.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Triggers;
using UnityEngine;

namespace Belmera.Game.Bonuses
{
    [CreateAssetMenu(menuName = "Belmera/Trigger/Bonus trigger", fileName = "BonusTrigger")]
    public class BonusTrigger : Trigger<BonusEvent, BonusEventType, Bonus>
    {
        [SerializeField] private List<Bonus> _possibleBonuses;

        public override ITriggerHandler GetHandler()
        {
            return new BonusTriggerHandler(NeededCount, EventType, this);
        }

        public override bool EventFitsConditions(BonusEvent triggerEvent,
                TriggerHandler<BonusEvent, BonusEventType, Bonus> triggerHandler)
        {
            return ContainsBonus(triggerEvent.Target);
        }

        public bool ContainsBonus(Bonus bonus)
        {
            // An empty list accepts every bonus; otherwise the bonus must be one of the listed
            // assets.
            return _possibleBonuses.Count == 0 || _possibleBonuses.Contains(bonus);
        }
    }
}
