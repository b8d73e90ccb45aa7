/*
 * Checks VisibilityComponent under VisibilityAreaComponent areas. A unit fully inside Hide areas
 * becomes hidden, and a Show area or the end of the Hide area makes it visible again. A report is
 * raised only when its visibility actually changes. Areas act only in their On state, on objects
 * tagged unit within radius 2.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Triggers;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.LevelObject.Components.Visibility;
using Belmera.Game.LevelObject.Components.VisibilityArea;
using UnityEngine;
using Xunit;
using LO = Belmera.Game.LevelObject.LevelObject;

namespace Belmera.Tests
{
    public class J19VisibilityTests : SceneTest
    {
        /// <summary>
        /// Builds an active area with states On and Off, starting in the given state, that affects
        /// unit-tagged objects in a circle of radius 2 only while On.
        /// </summary>
        private static Game.LevelObject.LevelObject Area(string name, VisibilityAreaEffect effect, string stateName)
        {
            Game.LevelObject.LevelObject area = NewLevelObject(name, stateName, new[] { State("On"), State("Off") });
            Component<VisibilityAreaComponent>(area, ComponentState<VisibilityAreaComponentState>("On", AbstractAreaComponentStateType.AllObjectsInArea,
                ("_affectedObjectsTags", Tags("unit")), ("_visibilityAreaEffect", effect), ("_areas", new List<Area> { Data<Area>(("_areaRadius", 2f)) })));
            area.gameObject.SetActive(true);
            return area;
        }

        /// <summary>
        /// Builds an active hut tagged unit at x, starting in Shown with the given transitions,
        /// whose visibility rule covers both Shown and Hiding.
        /// </summary>
        private static LO Hut(string name, float x, params TriggeredStateTransition[] transitions)
        {
            LO hut = NewLevelObject(name, "Shown", new[] { State("Shown", null, transitions), State("Hiding") }, "unit");
            hut.transform.position = new Vector3(x, 0);
            Component<VisibilityComponent>(hut, Data<VisibilityComponentState>(("_levelObjectStatesList", StatesList("Shown", "Hiding")),
                ("_stateType", VisibilityComponentStateType.HiddenIfFullyInInvisibleAreas)));
            hut.gameObject.SetActive(true);
            return hut;
        }

        [Fact]
        public void J19_hidden_inside_a_hide_area_visible_again_under_a_show_area_or_when_the_area_ends()
        {
            NewLevel(Config());
            var reports = Record<VisibilityComponentEvent>();
            ITriggerHandler hidden = Trigger<VisibilityComponentTrigger>(VisibilityComponentEventType.Hidden).GetHandler();
            hidden.Start();
            Game.LevelObject.LevelObject unit = NewLevelObject("Unit", "Base", new[] { State("Base") }, "unit"),
                far = NewLevelObject("Far", "Base", new[] { State("Base") }, "unit");
            unit.transform.position = new Vector3(1, 0);
            // x=5 lies beyond radius 2 from the areas, which stay at the origin.
            far.transform.position = new Vector3(5, 0);
            var states = new[] { ComponentState<VisibilityComponentState>("Base", VisibilityComponentStateType.HiddenIfFullyInInvisibleAreas) };
            VisibilityComponent visibility = Component<VisibilityComponent>(unit, states), farVisibility = Component<VisibilityComponent>(far, states);
            unit.gameObject.SetActive(true);
            far.gameObject.SetActive(true);
            // Fog starts On and hides, while Light starts Off.
            Game.LevelObject.LevelObject fog = Area("Fog", VisibilityAreaEffect.Hide, "On"), light = Area("Light", VisibilityAreaEffect.Show, "Off");

            Frames(2);
            Assert.False(visibility.Visible);
            // Only the unit inside the fog is hidden; the far one stays visible.
            Assert.True(farVisibility.Visible && hidden.IsComplete);
            // Turning on the Show area over the unit makes it visible on the next frame.
            light.CurrentStateName = "On";
            Frames(1);
            Assert.True(visibility.Visible);
            light.CurrentStateName = "Off";
            // Turning the light off hides the unit at once, with no frame in between, and turning
            // the fog off shows it at once as well.
            Assert.False(visibility.Visible);
            fog.CurrentStateName = "Off";
            Assert.True(visibility.Visible);
            Assert.Equal(new[] { VisibilityComponentEventType.Hidden, VisibilityComponentEventType.Visible, VisibilityComponentEventType.Hidden, VisibilityComponentEventType.Visible },
                reports.Select(r => r.EventSubtype));
            // All four reports belong to the unit, since the far unit never changes.
            Assert.All(reports, r => Assert.Same(visibility, r.Target));
        }

        [Fact]
        public void A_fog_enabled_over_huts_that_leave_their_state_when_hidden_hides_them_all_and_reports_its_activation()
        {
            NewLevel(Config());
            // Huts stand at x=0, 0.5 and 1, each moving to Hiding on its own Hidden report.
            LO[] huts = Enumerable.Range(0, 3).Select(i => Hut("Hut" + i, i * 0.5f,
                Transition(Trigger<VisibilityComponentTrigger>(VisibilityComponentEventType.Hidden, 1, ("_targetType", TriggerWithLevelObjectType.TriggerOwner)), "Hiding"))).ToArray();
            Frames(2);
            // Recording starts after start-up, so only the fog's activation is seen.
            var activations = Record<VisibilityAreComponentEvent>();
            Area("Fog", VisibilityAreaEffect.Hide, "On");
            Frames(3);

            Assert.Equal(VisibilityAreComponentEventType.Activate, activations.Single().EventSubtype);
            // Each hut is within radius 2 of the fog and moves to Hiding.
            Assert.All(huts, hut => Assert.Equal("Hiding", hut.CurrentStateName));
        }

        [Fact]
        public void Areas_and_huts_starting_together_report_only_real_changes_of_visibility()
        {
            NewLevel(Config());
            var reports = Record<VisibilityComponentEvent>();
            // The lantern is moved to x=3 after the helper has activated it.
            Area("Lantern", VisibilityAreaEffect.Show, "On").transform.position = new Vector3(3, 0);
            Area("Fog", VisibilityAreaEffect.Hide, "On");
            Hut("Shed", 0);
            // The Hut at x=1.5 is inside both the fog and the lantern's circle, while the Shed at
            // 0 is inside the fog only.
            Hut("Hut", 1.5f);
            Frames(3);

            // Only the Shed becomes hidden, and the Hut's start-up visibility produces no report.
            Assert.Equal(new[] { "Shed Hidden" }, reports.Select(r => r.Target.name + " " + r.EventSubtype));
        }
    }
}
