/*
 * Checks level resources. Counts are kept between zero and a limit that modifier components on
 * level objects can raise, and a win condition can rest on a resource value. Further tests cover a
 * config whose limits do not apply, a worker counted as the kinds it can act as, and persistent
 * resources stored in the active profile. The last tests check triggers comparing a resource value
 * or the number of tagged level objects. Modifier builds a two-state building whose Built state
 * raises one limit, and Level ignores mouse input.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Profiles;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.LevelResourceLimitModifier;
using Belmera.Game.Resources;
using UnityEngine;
using Xunit;
using static Belmera.Utils.ValueComparer.ComparisonType;

namespace Belmera.Tests
{
    public class J04LevelResourceTests : SceneTest
    {
        private static Game.LevelObject.LevelObject Modifier(string name, Resource resource, int raise, LevelResourceLimitModifierComponentStateType type)
        {
            Game.LevelObject.LevelObject building = NewLevelObject(name, "Built", new[] { State("Built"), State("Ruin") }, "Building");
            // The raise is attached to Built. In the first test, OnlyWhenActive loses it when the
            // building turns to Ruin, while Permanent keeps it.
            Component<LevelResourceLimitModifierComponent>(building, ComponentState<LevelResourceLimitModifierComponentState>("Built", type,
                ("_resourceLimitsModifiers", new List<ResourceValue> { Value(resource, raise) })));
            building.gameObject.SetActive(true);
            return building;
        }

        private static SimpleLevel Level(SimpleLevelConfig config)
        {
            SimpleLevel level = NewLevel(config);
            level.IgnoreMouse = true;
            return level;
        }

        [Fact]
        public void J4_counts_kept_within_limits_raised_by_modifiers_and_a_resource_value_win_condition_completes()
        {
            Resource gold = NewResource("Gold");
            // Gold starts at 5 under a limit of 10, as 5 + 20 clamped to 10 below shows. The win
            // condition needs at least 16.
            SimpleLevelConfig config = Config(LimitedValue(gold, 5, 10)).Set("_winConditions", new List<LevelCondition>
            {
                Condition(Trigger<ResourceValueTrigger>(ResourceValueEventType.ResourceValueChanged, 1, ("_resource", gold), ("_resourceCount", Compare(GreaterOrEqual, 16))))
            });
            SimpleLevel level = Level(config);

            level.ModifyResourceCount(gold, 20);
            Assert.Equal(10, level.GetResourceCount(gold));
            Game.LevelObject.LevelObject house = Modifier("House", gold, 5, LevelResourceLimitModifierComponentStateType.OnlyWhenActive);
            Game.LevelObject.LevelObject tower = Modifier("Tower", gold, 3, LevelResourceLimitModifierComponentStateType.Permanent);
            Frames(1);
            // 10 + 5 from House + 3 from Tower = 18, after one frame for the buildings to
            // register.
            Assert.Equal(18, level.GetResourceLimit(gold));

            level.ModifyResourceCount(Value(gold, 5));
            Assert.Equal(15, level.GetResourceCount(gold));
            Assert.False(level.Complete);
            level.ModifyResourceCount(gold, 1);
            // 15 + 1 = 16 meets the >= 16 condition and completes the level at once.
            Assert.True(level.Complete);

            house.CurrentStateName = "Ruin";
            tower.CurrentStateName = "Ruin";
            // Only Tower's Permanent 3 survives the Ruin state, giving 10 + 3 = 13, and the count
            // of 16 is cut down to that new limit.
            Assert.Equal(13, level.GetResourceLimit(gold));
            Assert.Equal(13, level.GetResourceCount(gold));
            level.ModifyResourceCount(gold, -20);
            // 13 - 20 stops at zero.
            Assert.Equal(0, level.GetResourceCount(gold));
        }

        [Fact]
        public void Unlimited_config_ignores_limits_even_raised_and_a_worker_also_counts_as_those_it_can_act_as_never_below_zero()
        {
            var porter = Asset<WorkerResource>();
            var builder = Asset<WorkerResource>(("_alsoCanActAs", new List<WorkerResource> { porter }));
            // This config is built directly instead of through Config. The test expects neither
            // its limit of 2 nor the Barracks' 3 to cap the builder's count.
            SimpleLevel level = Level(Asset<SimpleLevelConfig>(("_onLevelResources", new List<LimitedResourceValue> { LimitedValue(builder, 1, 2) })));
            Modifier("Barracks", builder, 3, LevelResourceLimitModifierComponentStateType.Permanent);
            Frames(1);

            // The builder can act as a porter, and after these two changes the test expects both
            // kinds to read 6.
            level.ModifyResourceCount(builder, 5);
            level.ModifyResourceCount(porter, 1);
            Assert.Equal(6, level.GetResourceCount(builder));
            Assert.Equal(6, level.GetResourceCount(porter));
            level.ModifyResourceCount(porter, -1);
            // Removing more than is held leaves both counts at zero.
            level.ModifyResourceCount(builder, -9);
            Assert.Equal(0, level.GetResourceCount(builder));
            Assert.Equal(0, level.GetResourceCount(porter));
        }

        [Fact]
        public void Persistent_resource_is_read_from_and_written_to_the_active_profile()
        {
            // The level reads and writes gems through whichever profile is active at the time of
            // each call.
            var profiles = new GameObject("Profiles").AddComponent<ProfileManager>();
            profiles.SetActiveProfile<PlayerProfile>("Ann");
            Resource gems = NewResource("Gems", true);
            SimpleLevel level = Level(Config(LimitedValue(gems, 50, 10)));

            // A persistent resource starts from the profile, 0 for a fresh one, not from the
            // config's 50.
            Assert.Equal(0, level.GetResourceCount(gems));
            level.ModifyResourceCount(gems, 30);
            // The profile holds 30 although the config's limit is 10.
            Assert.Equal(30, profiles.GetActiveProfile<PlayerProfile>().GetPersistentResourceCount("Gems"));
            level.ModifyResourceCount(gems, -40);
            // 30 - 40 stops at zero, then 7 is added.
            level.ModifyResourceCount(gems, 7);
            profiles.SetActiveProfile<PlayerProfile>("Bob");
            // Bob's profile has no gems, and switching back finds Ann's 7.
            Assert.Equal(0, level.GetResourceCount(gems));
            profiles.SetActiveProfile<PlayerProfile>("Ann");
            Assert.Equal(7, level.GetResourceCount(gems));
        }

        [Fact]
        public void Resource_value_trigger_completes_at_start_or_on_a_fitting_change_of_its_resource_and_reports_other_changes()
        {
            Resource gold = NewResource("Gold"), wood = NewResource("Wood");
            SimpleLevel level = Level(Config(LimitedValue(gold, 5, 20), LimitedValue(wood, 0, 20)));
            var reports = Record<TriggerHandlerEvent>();
            // Gold starts at 5, so the >= 5 comparison is met as soon as this handler starts.
            ITriggerHandler already = Trigger<ResourceValueTrigger>(ResourceValueEventType.ResourceValueChanged, 1, ("_resource", gold), ("_resourceCount", Compare(GreaterOrEqual, 5))).GetHandler();
            ITriggerHandler rich = Trigger<ResourceValueTrigger>(ResourceValueEventType.ResourceValueChanged, 1, ("_resource", gold), ("_resourceCount", Compare(Greater, 8))).GetHandler();
            already.Start();
            rich.Start();
            Assert.True(already.IsComplete);
            Assert.False(rich.IsComplete);

            level.ModifyResourceCount(gold, 2);
            level.ModifyResourceCount(wood, 9);
            // Gold changing to 7 misses > 8 and gives one update, while the wood change gives this
            // handler nothing.
            Assert.Equal(new[] { TriggerHandlerEventType.TriggerHandlerUpdate }, reports.Where(r => r.Target == rich).Select(r => r.EventSubtype));
            level.ModifyResourceCount(gold, 2);
            // 7 + 2 = 9 > 8 completes it.
            Assert.True(rich.IsComplete);
        }

        [Fact]
        public void Level_objects_count_trigger_compares_the_count_of_tagged_level_objects_on_enable_and_disable()
        {
            Level(Config());
            // One handler looks for exactly 2 Tree-tagged objects when objects are enabled, the
            // other for none when they are disabled.
            ITriggerHandler pair = Trigger<LevelObjectsCountTrigger>(LevelObjectEventType.Enabled, 1,
                ("_tagCollection", Tags("Tree")), ("_levelObjectCount", Compare(Equal, 2))).GetHandler();
            ITriggerHandler cleared = Trigger<LevelObjectsCountTrigger>(LevelObjectEventType.Disabled, 1,
                ("_tagCollection", Tags("Tree")), ("_levelObjectCount", Compare(Equal, 0))).GetHandler();
            pair.Start();
            cleared.Start();

            var trees = Enumerable.Range(0, 2).Select(i => NewLevelObject("Tree", "Grown", new[] { State("Grown") }, "Tree", "Old")).ToList();
            // The rock lacks the Tree tag, so enabling it adds nothing to the count.
            NewLevelObject("Rock", "Still", new[] { State("Still") }, "Stone").gameObject.SetActive(true);
            trees[0].gameObject.SetActive(true);
            Frames(1);
            Assert.False(pair.IsComplete);
            trees[1].gameObject.SetActive(true);
            Frames(1);
            Assert.True(pair.IsComplete);

            trees[0].gameObject.SetActive(false);
            // Disabling one tree leaves a count of 1, not 0.
            Assert.False(cleared.IsComplete);
            // The other tree is destroyed and given a frame, which brings the count to 0.
            Object.Destroy(trees[1].gameObject);
            Frames(1);
            Assert.True(cleared.IsComplete);
        }
    }
}
