using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Triggers;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.LevelObject.Components.Visibility;
using Belmera.Game.LevelObject.Components.VisibilityArea;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J19VisibilityTests : SceneTest
    {
        private static Game.LevelObject.LevelObject Area(string name, VisibilityAreaEffect effect, string stateName)
        {
            Game.LevelObject.LevelObject area = NewLevelObject(name, stateName, new[] { State("On"), State("Off") });
            Component<VisibilityAreaComponent>(area, ComponentState<VisibilityAreaComponentState>("On", AbstractAreaComponentStateType.AllObjectsInArea,
                ("_affectedObjectsTags", Tags("unit")), ("_visibilityAreaEffect", effect), ("_areas", new List<Area> { Data<Area>(("_areaRadius", 2f)) })));
            area.gameObject.SetActive(true);
            return area;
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
            far.transform.position = new Vector3(5, 0);
            var states = new[] { ComponentState<VisibilityComponentState>("Base", VisibilityComponentStateType.HiddenIfFullyInInvisibleAreas) };
            VisibilityComponent visibility = Component<VisibilityComponent>(unit, states), farVisibility = Component<VisibilityComponent>(far, states);
            unit.gameObject.SetActive(true);
            far.gameObject.SetActive(true);
            Game.LevelObject.LevelObject fog = Area("Fog", VisibilityAreaEffect.Hide, "On"), light = Area("Light", VisibilityAreaEffect.Show, "Off");

            Frames(2);
            Assert.False(visibility.Visible);
            Assert.True(farVisibility.Visible && hidden.IsComplete);
            light.CurrentStateName = "On";
            Frames(1);
            Assert.True(visibility.Visible);
            light.CurrentStateName = "Off";
            Assert.False(visibility.Visible);
            fog.CurrentStateName = "Off";
            Assert.True(visibility.Visible);
            Assert.Equal(new[] { VisibilityComponentEventType.Hidden, VisibilityComponentEventType.Visible, VisibilityComponentEventType.Hidden, VisibilityComponentEventType.Visible },
                reports.Select(r => r.EventSubtype));
            Assert.All(reports, r => Assert.Same(visibility, r.Target));
        }
    }
}
