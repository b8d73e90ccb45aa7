/*
 * Handler for bonus triggers that passes its count, event type and trigger straight to the generic
 * base.
 */
using Belmera.Common.Triggers;

namespace Belmera.Game.Bonuses
{
    public class BonusTriggerHandler : TriggerHandler<BonusEvent, BonusEventType, Bonus>
    {
        public BonusTriggerHandler(int neededCount, BonusEventType eventType,
                Trigger<BonusEvent, BonusEventType, Bonus> trigger) : base(neededCount, eventType, trigger)
        {
        }
    }
}
