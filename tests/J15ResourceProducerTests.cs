/*
 * Drives ResourceValueProducerComponent producers on a level with gold and wood. Each producer
 * adds 5 of its resource whenever its 1-second progress fills, only after the level has started,
 * either continuously or once depending on its state type. A ResourceValueProducerSpeedBonus
 * speeds progress, and a Produced trigger limited to objects tagged Mine counts the mine's
 * outputs.
 */
using System.Collections.Generic;
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Producer;
using Belmera.Game.LevelObject.Components.Producer.ResourceValueProducer;
using Belmera.Game.Resources;
using Xunit;

namespace Belmera.Tests
{
    public class J15ResourceProducerTests : SceneTest
    {
        /// <summary>
        /// Builds an active level object with the single state On, tagged with its own name, whose
        /// producer gives 5 of the resource for every 1 s of progress.
        /// </summary>
        private static Game.LevelObject.LevelObject Producer(string name, BaseProducerComponentStateType type, Resource resource)
        {
            Game.LevelObject.LevelObject lo = NewLevelObject(name, "On", new[] { State("On") }, name);
            Component<ResourceValueProducerComponent>(lo, ComponentState<ResourceValueProducerComponentState>("On", type,
                ("_time", 1f), ("_resourceValues", new List<ResourceValue> { Value(resource, 5) })));
            lo.gameObject.SetActive(true);
            return lo;
        }

        [Fact]
        public void J15_produces_after_the_level_starts_every_time_progress_fills_once_for_one_time_faster_with_its_bonus()
        {
            Resource gold = NewResource("Gold"), wood = NewResource("Wood");
            SimpleLevel level = NewLevel(Config(LimitedValue(gold, 0, 100), LimitedValue(wood, 0, 100)));
            Game.LevelObject.LevelObject mine = Producer("Mine", BaseProducerComponentStateType.ContinuousProducingWithoutWaitGathering, gold);
            Producer("Saw", BaseProducerComponentStateType.OneTimeProducing, wood);
            // Needs four Produced reports from the Mine-tagged object.
            ITriggerHandler produced = Trigger<ResourceValueProducerComponentTrigger>(ResourceValueProducerComponentEventType.Produced, 4,
                ("_targetType", TriggerWithLevelObjectType.LevelObjectWithTags), ("_targetTags", Tags("Mine"))).GetHandler();
            produced.Start();

            // 3 s pass before the level starts, and nothing is produced.
            Frames(12, 0.25f);
            Assert.Equal(0f, level.GetResourceCount(gold));
            level.Started = true;
            Frames(4, 0.25f);
            // 1 s after the start, both producers give their first 5.
            Assert.Equal((5f, 5f), (level.GetResourceCount(gold), level.GetResourceCount(wood)));
            Frames(8, 0.25f);
            // Two more seconds add 10 gold, while the saw, producing once, stays at 5 wood. Three
            // reports are one short of the trigger's four.
            Assert.Equal((15f, 5f), (level.GetResourceCount(gold), level.GetResourceCount(wood)));
            Assert.False(produced.IsComplete);

            // An endless bonus doubles the mine's speed while it is On.
            Asset<ResourceValueProducerSpeedBonus>(("_type", BonusType.Endless), ("_speedModifier", 2f), ("_affectedLevelObjects",
                new List<AffectedLevelObject> { Data<AffectedLevelObject>(("_targetGameObject", mine.gameObject), ("_levelObjectStatesList", StatesList("On"))) })).Activate();
            Frames(2, 0.25f);
            // Two 0.25 s frames at double speed fill a full second of progress, so the fourth
            // output of 5 arrives and completes the trigger.
            Assert.Equal(20f, level.GetResourceCount(gold));
            Assert.True(produced.IsComplete);
        }
    }
}
