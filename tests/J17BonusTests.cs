/*
 * Tests LevelResourceFreezeBonus through BonusActivatorComponent. The activator pays a bonus's
 * gold cost, the level lists the bonus while it is active, and frozen resources ignore increases,
 * decreases or all changes. Continuous bonuses end after their duration, while endless ones stay
 * until an activator with DeactivateWithComponent leaves its state. A bonus whose cost the level
 * cannot pay is never activated, and both resources start at 10 of at most 100.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.BonusActivator;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Xunit;

namespace Belmera.Tests
{
    public class J17BonusTests : SceneTest
    {
        private readonly Resource _gold = NewResource("Gold"), _wood = NewResource("Wood");
        private readonly SimpleLevel _level;

        public J17BonusTests() => _level = NewLevel(Config(LimitedValue(_gold, 10, 100), LimitedValue(_wood, 10, 100)));

        /// <summary>
        /// Builds a 1 s bonus that freezes one resource and costs the given gold, 0 by default.
        /// </summary>
        private LevelResourceFreezeBonus Freeze(BonusType type, LevelResourceFreezeBonusType freeze, Resource resource, int cost = 0) =>
            Asset<LevelResourceFreezeBonus>(("_type", type), ("_duration", 1f), ("_freezeBonusType", freeze), ("_affectedResources", new List<Resource> { resource }),
                ("_costs", new List<TaskCost> { new TaskCost(_gold, cost) }));

        /// <summary>
        /// Builds an active Shrine with states On and Off whose activator works only in On.
        /// </summary>
        private static Game.LevelObject.LevelObject Shrine(BonusActivatorComponentStateType type, params Bonus[] bonuses)
        {
            Game.LevelObject.LevelObject shrine = NewLevelObject("Shrine", "On", new[] { State("On"), State("Off") });
            Component<BonusActivatorComponent>(shrine, ComponentState<BonusActivatorComponentState>("On", type, ("_bonuses", bonuses.ToList())));
            shrine.gameObject.SetActive(true);
            return shrine;
        }

        /// <summary>
        /// Gives the current gold in the level.
        /// </summary>
        private float Gold => _level.GetResourceCount(_gold);

        [Fact]
        public void J17_activator_pays_a_continuous_bonus_that_joins_the_level_freezes_increase_and_ends_after_its_duration()
        {
            LevelResourceFreezeBonus bonus = Freeze(BonusType.Continuous, LevelResourceFreezeBonusType.FreezeIncrease, _gold, 4);
            // Completes on activation of this very bonus.
            ITriggerHandler activated = Trigger<BonusTrigger>(BonusEventType.Activated, 1, ("_possibleBonuses", new List<Bonus> { bonus })).GetHandler();
            // Completes when a BonusActivated report shows exactly one active bonus on the
            // activator.
            ITriggerHandler activator = Trigger<BonusActivatorComponentTrigger>(BonusActivatorComponentEventType.BonusActivated, 1,
                ("_activeBonusesCountValue", Compare(Utils.ValueComparer.ComparisonType.Equal, 1))).GetHandler();
            activated.Start();
            activator.Start();
            var shrine = Shrine(BonusActivatorComponentStateType.OnlyActivate, bonus).GetComponent<BonusActivatorComponent>();

            Frames(2, 0.25f);
            // The 4 gold cost was paid, so 10 becomes 6.
            Assert.Equal(6f, Gold);
            Assert.Same(bonus, _level.GetBonuses<Bonus>().Single());
            Assert.True(activated.IsComplete && activator.IsComplete);
            // With increases frozen, the +5 is ignored while the -1 applies, leaving 5.
            _level.ModifyResourceCount(_gold, 5);
            _level.ModifyResourceCount(_gold, -1);
            Assert.Equal(5f, Gold);

            // 1.5 s in all outlasts the 1 s duration, so the bonus leaves both the level and the
            // activator, and increases apply again.
            Frames(4, 0.25f);
            Assert.Empty(_level.GetBonuses<Bonus>());
            Assert.Empty(shrine.ActiveBonuses);
            _level.ModifyResourceCount(_gold, 5);
            Assert.Equal(10f, Gold);
        }

        [Fact]
        public void J17_unpaid_bonus_does_nothing_endless_ones_stay_and_end_with_the_state_only_when_deactivated_with_it()
        {
            // dear costs 11 gold against the 10 in the level, so it cannot be paid.
            LevelResourceFreezeBonus frost = Freeze(BonusType.Endless, LevelResourceFreezeBonusType.FreezeAll, _wood),
                dear = Freeze(BonusType.Endless, LevelResourceFreezeBonusType.FreezeAll, _gold, 11),
                calm = Freeze(BonusType.Endless, LevelResourceFreezeBonusType.FreezeDecrease, _gold);
            var reports = Record<BonusEvent>();
            var activators = Record<BonusActivatorComponentEvent>();
            Game.LevelObject.LevelObject a = Shrine(BonusActivatorComponentStateType.DeactivateWithComponent, frost, dear),
                b = Shrine(BonusActivatorComponentStateType.OnlyActivate, calm);

            // Only frost and calm are reported as activated, and gold stays 10, so dear charged
            // nothing.
            Frames(20, 0.25f);
            Assert.Equal(new Bonus[] { frost, calm }, reports.Select(r => r.Target));
            // OrderBy puts calm last, so the comparison does not depend on the level's order.
            Assert.Equal(new Bonus[] { frost, calm }, _level.GetBonuses<Bonus>().OrderBy(x => x == calm));
            _level.ModifyResourceCount(_wood, 5);
            _level.ModifyResourceCount(_gold, -5);
            // Wood is fully frozen and gold decreases are frozen, so both stay 10.
            Assert.Equal((10f, 10f), (_level.GetResourceCount(_wood), Gold));
            _level.ModifyResourceCount(_gold, 5);
            // Gold increases still apply.
            Assert.Equal(15f, Gold);

            // Both shrines leave On at once, but only a, with DeactivateWithComponent, ends its
            // bonus, so calm from b stays.
            a.CurrentStateName = "Off";
            b.CurrentStateName = "Off";
            Assert.Equal(new Bonus[] { calm }, _level.GetBonuses<Bonus>());
            // The last activator report is a deactivation, and it comes from shrine a.
            Assert.Equal(BonusActivatorComponentEventType.BonusDeactivated, activators.Last().EventSubtype);
            Assert.Same(a.gameObject, activators.Last().Target.gameObject);
        }
    }
}
