/*
 * Checks that a state's tween moves a level object over frames and reports its start and
 * completion through events and a trigger. It also checks that leaving the state kills a running
 * tween. Every frame here lasts 0.25 s against a 1 s tween with an offset of 4 along x.
 */
using System.Linq;
using Belmera.Common.Triggers;
using Belmera.Game.LevelObject.Components.Tween;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J22TweenTests : SceneTest
    {
        [Fact]
        public void J22_the_state_tween_plays_over_frames_reports_start_and_completion_and_is_killed_when_the_state_ends()
        {
            var reports = Record<TweenComponentEvent>();
            ITriggerHandler complete = Trigger<TweenComponentTrigger>(TweenComponentEventType.TweenComplete).GetHandler();
            complete.Start();
            Game.LevelObject.LevelObject boat = NewLevelObject("Boat", "Docked", new[] { State("Sailing"), State("Docked") });
            Component<TweenComponent>(boat, ComponentState<TweenComponentState>("Sailing", TweenComponentStateType.Base,
                ("_scriptableTween", Asset<MoveTween>(("_offset", new Vector3(4, 0)), ("_duration", 1f)))));
            boat.gameObject.SetActive(true);
            // One frame in "Docked" shows the tween does not run outside its own state.
            Frames(1, 0.25f);

            boat.CurrentStateName = "Sailing";
            // Two 0.25 s frames cover half of the 1 s tween, so the boat has moved 2 of its 4
            // units.
            Frames(2, 0.25f);
            Assert.Equal(new Vector3(2, 0).ToString(), boat.transform.position.ToString());
            Assert.Equal(TweenComponentEventType.TweenStart, reports.Single().EventSubtype);
            // Three more frames pass the 1 s mark. The position stops at the full offset and
            // completion is reported, which also completes the trigger handler.
            Frames(3, 0.25f);
            Assert.Equal(new Vector3(4, 0).ToString(), boat.transform.position.ToString());
            Assert.Equal(TweenComponentEventType.TweenComplete, reports.Last().EventSubtype);
            Assert.True(complete.IsComplete);

            // The second run starts from x=4, and one frame adds 1. Leaving "Sailing" then kills
            // it, so eight more frames leave x=5 and add no completion. The three reports are the
            // first start, its completion and the second start.
            boat.CurrentStateName = "Docked";
            boat.CurrentStateName = "Sailing";
            Frames(1, 0.25f);
            boat.CurrentStateName = "Docked";
            Frames(8, 0.25f);
            Assert.Equal(new Vector3(5, 0).ToString(), boat.transform.position.ToString());
            Assert.Equal(3, reports.Count);
        }
    }
}
