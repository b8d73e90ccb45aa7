/*
 * Checks trigger handlers. A handler counts only fitting events of its trigger's type, reports an
 * update below the needed count and a completion when that count is reached. It restarts from zero
 * on Start and stops counting after Stop. The second test shows a level object trigger filtering
 * by target: any object, objects with its tags, or only the object owning the transition.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J03TriggerTests : SceneTest
    {
        [Fact]
        public void J3_handler_counts_fitting_events_of_its_type_reports_update_then_completion_and_restarts_from_zero()
        {
            var reports = Record<TriggerHandlerEvent>();
            // With a needed count of 2, the first LevelComplete counts, LevelFailed is ignored and
            // the second LevelComplete completes.
            ITriggerHandler handler = Trigger<LevelTrigger>(LevelEventType.LevelComplete, 2).GetHandler();
            handler.Start();

            Events.DispatchEvent(new LevelEvent(LevelEventType.LevelComplete));
            Events.DispatchEvent(new LevelEvent(LevelEventType.LevelFailed));
            Assert.Equal(1, handler.CurrentCount);
            Assert.False(handler.IsComplete);
            Events.DispatchEvent(new LevelEvent(LevelEventType.LevelComplete));

            Assert.True(handler.IsComplete);
            // Two fitting events give two reports. The completing event raises only
            // TriggerHandlerComplete, not an update as well.
            Assert.Equal(new[] { TriggerHandlerEventType.TriggerHandlerUpdate, TriggerHandlerEventType.TriggerHandlerComplete },
                reports.ConvertAll(r => r.EventSubtype));
            Assert.All(reports, r => Assert.Same(handler, r.Target));

            // Starting again resets the count, and after Stop a fitting event leaves it at zero.
            handler.Start();
            Assert.Equal(0, handler.CurrentCount);
            handler.Stop();
            Events.DispatchEvent(new LevelEvent(LevelEventType.LevelComplete));
            Assert.Equal(0, handler.CurrentCount);
        }

        [Fact]
        public void J3_level_object_trigger_counts_any_object_only_tagged_ones_or_for_a_transition_only_its_owner()
        {
            // A count of 5 keeps the handlers open, so CurrentCount shows how many AnimationEnd
            // events each accepted.
            LevelObjectTrigger OnAnimationEnd(TriggerWithLevelObjectType target) => Trigger<LevelObjectTrigger>(LevelObjectEventType.AnimationEnd, 5,
                ("_targetType", target), ("_targetTags", Tags("door")));
            ITriggerHandler any = OnAnimationEnd(TriggerWithLevelObjectType.Any).GetHandler();
            ITriggerHandler tagged = OnAnimationEnd(TriggerWithLevelObjectType.LevelObjectWithTags).GetHandler();
            any.Start();
            tagged.Start();
            // One owner-type trigger instance, needing a single event, is shared by the
            // transitions of both objects.
            LevelObjectTrigger owners = OnAnimationEnd(TriggerWithLevelObjectType.TriggerOwner).Set("_neededCount", 1);
            var objects = new[] { "door", "gate" }.Select(name =>
                NewLevelObject(name, "Closed", new[] { State("Closed", null, Transition(owners, "Open")) }, name)).ToList();
            objects.ForEach(o => o.gameObject.SetActive(true));
            Frames(1);

            var states = new List<string>();
            foreach (var levelObject in objects)
            {
                Events.DispatchEvent(new LevelObjectEvent(LevelObjectEventType.AnimationEnd, levelObject));
                states.AddRange(objects.Select(o => o.CurrentStateName));
            }

            // door's event opens only door and leaves gate Closed, then gate's event opens gate.
            // The shared trigger reacts only for the object owning the transition.
            Assert.Equal(new[] { "Open", "Closed", "Open", "Open" }, states);
            // any accepts both events, tagged accepts only door's.
            Assert.Equal(2, any.CurrentCount);
            Assert.Equal(1, tagged.CurrentCount);
        }
    }
}
