/*
 * Checks the event bus. Listeners register and unregister per event type, and an event dispatched
 * from inside a handler is delivered only after that handler returns. A throwing handler does not
 * block events dispatched later, and neither does an event whose only listener was removed while
 * it waited.
 */
using System;
using System.Collections.Generic;
using Belmera.Game.Level;
using Belmera.Game.Bonuses;
using Xunit;

namespace Belmera.Tests
{
    public class J01EventBusTests : SceneTest
    {
        [Fact]
        public void J1_listeners_per_type_removal_and_events_dispatched_inside_a_handler_come_after_it()
        {
            var handled = new List<string>();
            // Dispatching from inside this handler shows the queuing: "after dispatch" is expected
            // before "bonus Activated".
            void OnLevel(LevelEvent levelEvent)
            {
                handled.Add("level " + levelEvent.EventSubtype);
                if (levelEvent.EventSubtype == LevelEventType.LevelStarted)
                {
                    Events.DispatchEvent(new BonusEvent(BonusEventType.Activated, null));
                    handled.Add("after dispatch");
                }
            }

            void OnBonus(BonusEvent bonusEvent) => handled.Add("bonus " + bonusEvent.EventSubtype);
            Events.AddEventListener<LevelEvent>(OnLevel);
            Events.AddEventListener<BonusEvent>(OnBonus);

            Events.DispatchEvent(new LevelEvent(LevelEventType.LevelStarted));
            // Once OnBonus is removed, the Deactivated event below reaches no one, so it is absent
            // from the expected list.
            Events.RemoveEventListener<BonusEvent>(OnBonus);
            Events.DispatchEvent(new BonusEvent(BonusEventType.Deactivated, null));
            Events.DispatchEvent(new LevelEvent(LevelEventType.LevelPaused));

            Assert.Equal(new[] { "level LevelStarted", "after dispatch", "bonus Activated", "level LevelPaused" }, handled);
        }

        [Fact]
        public void A_throwing_listener_or_an_event_whose_listener_left_while_it_waited_does_not_hold_up_later_events()
        {
            var heard = new List<string>();
            void OnBonus(BonusEvent bonusEvent) => heard.Add("bonus " + bonusEvent.EventSubtype);
            // This handler queues Activated, removes its only listener and throws. The test
            // expects Activated never to be heard, and the outer DispatchEvent to return normally,
            // or the test would stop there.
            void OnLevel(LevelEvent levelEvent)
            {
                Events.DispatchEvent(new BonusEvent(BonusEventType.Activated, null));
                Events.RemoveEventListener<BonusEvent>(OnBonus);
                throw new InvalidOperationException();
            }

            Events.AddEventListener<LevelEvent>(OnLevel);
            Events.AddEventListener<BonusEvent>(OnBonus);
            Events.DispatchEvent(new LevelEvent(LevelEventType.LevelStarted));
            // OnBonus is added again after the throwing handler to show that new events are still
            // delivered.
            Events.AddEventListener<BonusEvent>(OnBonus);
            Events.DispatchEvent(new BonusEvent(BonusEventType.Deactivated, null));

            Assert.Equal(new[] { "bonus Deactivated" }, heard);
        }
    }
}
