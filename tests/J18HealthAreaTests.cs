/*
 * Checks HealthAreaComponent against tree objects carrying a HealthComponent. Once per 1 s
 * interval the area changes the health of objects tagged tree inside it, outside it or everywhere,
 * depending on the state type, with health kept between 0 and the maximum of 10. Triggers confirm
 * a health of 0 and a third modification.
 */
using System.Collections.Generic;
using Belmera.Common.Triggers;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.LevelObject.Components.Health;
using Belmera.Game.LevelObject.Components.HealthArea;
using Belmera.Utils;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J18HealthAreaTests : SceneTest
    {
        public J18HealthAreaTests() => NewLevel(Config());

        /// <summary>
        /// Builds an active object with the given tag at x on the axis, whose health has a maximum
        /// of 10 and starts full.
        /// </summary>
        private static HealthComponent Tree(string tag, float x)
        {
            Game.LevelObject.LevelObject tree = NewLevelObject(tag + x, "Alive", new[] { State("Alive") }, tag);
            tree.transform.position = new Vector3(x, 0);
            var health = Component<HealthComponent>(tree, ComponentState<HealthComponentState>("Alive", HealthComponentStateType.BaseHealth, ("_maximumHealth", 10f)));
            tree.gameObject.SetActive(true);
            return health;
        }

        /// <summary>
        /// Builds one area state for objects tagged tree, applying the modifier every 1 s within
        /// one circle of radius 2 whose center is set at (1,0).
        /// </summary>
        private static HealthAreaComponentState AreaState(string state, AbstractAreaComponentStateType type, float modifier) =>
            ComponentState<HealthAreaComponentState>(state, type, ("_affectedObjectsTags", Tags("tree")), ("_healthModifier", modifier), ("_timeInterval", 1f),
                ("_areas", new List<Area> { Data<Area>(("_areaCenter", new Vector3(1, 0)), ("_areaRadius", 2f)) }));

        /// <summary>
        /// Builds an active fire object at x=-1 with states Dry and Wet, carrying the given area
        /// states.
        /// </summary>
        private static Game.LevelObject.LevelObject Area(params HealthAreaComponentState[] states)
        {
            Game.LevelObject.LevelObject fire = NewLevelObject("Fire", "Dry", new[] { State("Dry"), State("Wet") });
            fire.transform.position = new Vector3(-1, 0);
            Component<HealthAreaComponent>(fire, states);
            fire.gameObject.SetActive(true);
            return fire;
        }

        [Fact]
        public void J18_every_interval_the_tagged_objects_in_the_area_lose_health_down_to_zero()
        {
            ITriggerHandler dead = Trigger<HealthComponentTrigger>(HealthComponentEventType.HealthChanged, 1,
                ("_healthValue", Compare(ValueComparer.ComparisonType.Equal, 0))).GetHandler();
            ITriggerHandler thrice = Trigger<HealthAreaComponentTrigger>(HealthAreaComponentEventType.Modified, 1,
                ("_modifyTimesCounterValue", Compare(ValueComparer.ComparisonType.GreaterOrEqual, 3))).GetHandler();
            dead.Start();
            thrice.Start();
            // The tree at x=1 lies in the area and the one at 5 does not; the rock is inside but
            // has another tag.
            HealthComponent inside = Tree("tree", 1), outside = Tree("tree", 5), rock = Tree("rock", 0);
            Area(AreaState("Dry", AbstractAreaComponentStateType.AllObjectsInArea, -4));

            Frames(5, 0.25f);
            // 1.25 s is one interval, so 10 - 4 = 6 for the tree inside only.
            Assert.Equal((6f, 10f, 10f), (inside.CurrentHealth, outside.CurrentHealth, rock.CurrentHealth));
            Frames(4, 0.25f);
            // After 2.25 s, two intervals have left 2, which is neither 0 nor three modifications.
            Assert.False(dead.IsComplete || thrice.IsComplete);
            Frames(4, 0.25f);
            // The third interval would give -2, so health stops at 0 and both triggers complete.
            Assert.Equal((0f, 10f), (inside.CurrentHealth, outside.CurrentHealth));
            Assert.True(dead.IsComplete && thrice.IsComplete);
        }

        [Fact]
        public void J18_outside_state_changes_only_those_outside_all_state_changes_every_one_kept_within_the_maximum()
        {
            HealthComponent inside = Tree("tree", 1), outside = Tree("tree", 5);
            Game.LevelObject.LevelObject area = Area(AreaState("Dry", AbstractAreaComponentStateType.AllObjectsOutsideArea, -3),
                AreaState("Wet", AbstractAreaComponentStateType.AllObjects, 2));

            Frames(5, 0.25f);
            // In Dry, only the tree outside loses 3.
            Assert.Equal((10f, 7f), (inside.CurrentHealth, outside.CurrentHealth));
            area.CurrentStateName = "Wet";
            // In Wet every tree gains 2, but the inside tree is held at its maximum of 10 while
            // the other goes from 7 to 9.
            Frames(4, 0.25f);
            Assert.Equal((10f, 9f), (inside.CurrentHealth, outside.CurrentHealth));
        }
    }
}
