/*
 * Covers three components that expose the settings of their current state: tooltip text, UI
 * element positions and waypoint seeking. Each returns its values while the owning state is
 * current and null once that state ends. A second test runs a waypoint seeker on a two-node nav
 * graph. There, only a waypoint with one of the target tags, within the radius around the seeking
 * point, fires the trigger that moves the wolf to "Found".
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Tooltip;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Game.LevelObject.Components.WaypointSeeker;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J23StateDataTests : SceneTest
    {
        /// <summary>Reads the seeker's state as the game's subclasses do.</summary>
        private class Seeker : WaypointSeekerComponent
        {
            /// <summary>
            /// Returns null once no seeker state is current, which the last assertion of the first
            /// test depends on.
            /// </summary>
            public WaypointSeekerComponentState State => CurrentState;
        }

        [Fact]
        public void J23_tooltip_ui_element_position_and_seeking_data_of_the_active_state_and_none_once_it_ends()
        {
            GameObject button = StandIn.Prefab("Button");
            Game.LevelObject.LevelObject well = NewLevelObject("Well", "Full", new[] { State("Full"), State("Dry") });
            var tooltip = Component<TooltipComponent>(well, ComponentState<TooltipComponentState>("Full", TooltipComponentStateType.Basic, ("_tooltipText", "well.full")));
            var positions = Component<UIElementsPositionsComponent>(well, ComponentState<UIElementsPositionsComponentState>("Full", UIElementsPositionsComponentStateType.Basic,
                ("_elementsPositions", new List<UIElementPosition> { Data<UIElementPosition>(("_elementPrefab", button), ("_elementPosition", new Vector3(0, 2))) })));
            var seeker = Component<Seeker>(well, ComponentState<WaypointSeekerComponentState>("Full", WaypointSeekerComponentStateType.Base,
                ("_targetTags", Tags("bucket")), ("_seekingRadius", 3f)));
            well.gameObject.SetActive(true);

            // One frame lets the three components take up the "Full" state before their data is
            // read.
            Frames(1);
            Assert.Equal("well.full", tooltip.GetCurrentState().TooltipText);
            Assert.Equal(new Vector3(0, 2), positions.GetUIElementPositionFor(button).ElementPosition);
            Assert.Equal((3f, true), (seeker.State.SeekingRadius, seeker.State.TargetTags.Contains(new[] { "bucket" })));

            // "Dry" has no state for any of the three components, so all their data clears right
            // away.
            well.CurrentStateName = "Dry";
            Assert.Null(tooltip.GetCurrentState());
            Assert.Null(positions.GetUIElementPositionFor(button));
            Assert.Null(seeker.State);
        }

        [Fact]
        public void J23_waypoint_seeker_ignores_far_and_other_tagged_waypoints_and_reports_a_near_one_that_appears_later()
        {
            // Two nodes at x=0 and x=20 joined by a single edge, (0,1).
            NewNavGraph(new[] { Vector2.zero, new Vector2(20, 0) }, (0, 1));
            Game.LevelObject.LevelObject wolf = NewLevelObject("Wolf", "Seeking", new[]
            {
                State("Seeking", null, Transition(Trigger<WaypointSeekerComponentTrigger>(WaypointSeekerComponentEventType.WaypointFound, 1,
                    ("_targetType", TriggerWithLevelObjectType.TriggerOwner)), "Found")),
                State("Found")
            });
            // With the seeking point (1,0) the search is centred at x=11, so radius 3 reaches from
            // 8 to 14.
            wolf.transform.position = new Vector3(10, 0);
            Component<WaypointSeekerComponent>(wolf, ComponentState<WaypointSeekerComponentState>("Seeking", WaypointSeekerComponentStateType.Base,
                ("_targetTags", Tags("Den", "Lair")), ("_seekingRadius", 3f), ("_seekingPoint", new Vector3(1, 0))));
            wolf.gameObject.SetActive(true);
            NewPoint("Far", new Vector2(15, 0), tag: "Den");
            NewPoint("Camp", new Vector2(11, 0), tag: "Camp");
            // "Far" has the "Den" tag but lies 4 from x=11, and "Camp" is close but has neither
            // target tag. Three frames therefore leave the wolf seeking.
            Frames(3);
            Assert.Equal("Seeking", wolf.CurrentStateName);

            // At 13.5, "Lair" is 2.5 from the seeking point, inside the radius, but 3.5 from the
            // wolf itself. Finding it shows the seeking point offset is applied.
            NewPoint("Lair", new Vector2(13.5f, 0), tag: "Lair");
            Frames(2);
            Assert.Equal("Found", wolf.CurrentStateName);
        }
    }
}
