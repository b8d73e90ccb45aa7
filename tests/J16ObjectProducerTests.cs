/*
 * Exercises ObjectProducerComponent on a started level, where each production spawns copies of a
 * sheep prefab in a given state, either at the nearest point with a tag or at set positions.
 * Continuous producing without wait starts again at once, and skips spawning when no graph path
 * leads from the spawn point to the base point. Producing with wait gathering starts anew only
 * once its produced objects are gone. FinishProducing ends a cycle on demand, and an
 * ObjectProducerSpeedBonus shortens it.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses;
using Belmera.Game.Bonuses.LevelObjectBonuses.Speed;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.Producer;
using Belmera.Game.LevelObject.Components.Producer.ObjectProducer;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J16ObjectProducerTests : SceneTest
    {
        private readonly SimpleLevel _level;
        /// <summary>
        /// This prefab is copied for each produced sheep; the constructor gives it the tag sheep
        /// and the states Idle and Walking.
        /// </summary>
        private readonly GameObject _sheep = StandIn.Prefab("Sheep");

        public J16ObjectProducerTests()
        {
            _level = NewLevel(Config());
            _level.Started = true;
            _sheep.AddComponent<Game.LevelObject.LevelObject>().Set("_tagCollection", Tags("sheep"))
                .Set("_states", new List<Game.LevelObject.LevelObjectState> { State("Idle"), State("Walking") });
        }

        /// <summary>
        /// Builds an active pen tagged pen whose producer, in state On, takes the given fields plus
        /// a 1 s production time.
        /// </summary>
        private ObjectProducerComponent Producer(BaseProducerComponentStateType type, params (string, object)[] fields)
        {
            Game.LevelObject.LevelObject pen = NewLevelObject("Pen", "On", new[] { State("On") }, "pen");
            var producer = Component<ObjectProducerComponent>(pen, ComponentState<ObjectProducerComponentState>("On", type, fields.Append(("_time", 1f)).ToArray()));
            pen.gameObject.SetActive(true);
            return producer;
        }

        /// <summary>
        /// Returns the sheep now in the level, ordered by x so that indexes in assertions are
        /// stable.
        /// </summary>
        private List<Game.LevelObject.LevelObject> Sheep() =>
            _level.LevelObjects.Where(s => s.TagCollection.Contains(new[] { "sheep" })).OrderBy(s => s.transform.position.x).ToList();

        /// <summary>
        /// One produced-object entry: the sheep prefab, created in the named state.
        /// </summary>
        private ProducedObjectDescription Produced(string state) => Data<ProducedObjectDescription>(("_producedObject", _sheep), ("_levelObjectStateName", state));

        [Fact]
        public void J16_creates_its_objects_at_the_nearest_tagged_point_again_at_once_and_skips_when_no_path_leads_to_the_base()
        {
            // A single edge from x=0 to x=10 carries both exits and the base.
            NewNavGraph(new[] { new Vector2(0, 0), new Vector2(10, 0) }, (0, 1));
            NewPoint("Far exit", new Vector2(8, 0), tag: "Exit");
            NewPoint("Exit", new Vector2(2, 0), tag: "Exit");
            NewPoint("Base", new Vector2(9, 0), tag: "Base");
            ITriggerHandler produced = Trigger<ObjectProducerTrigger>(ObjectProducerEventType.Produced, 3).GetHandler();
            produced.Start();
            Producer(BaseProducerComponentStateType.ContinuousProducingWithoutWaitGathering,
                ("_nearestPointTag", "Exit"), ("_basePointTag", "Base"), ("_objects", new List<ProducedObjectDescription> { Produced("Walking") }));

            // 1.25 s covers one 1 s cycle, giving one sheep in Walking at the Exit at x=2 rather
            // than the one at x=8.
            Frames(5, 0.25f);
            Assert.Equal("Walking", Sheep().Single().CurrentStateName);
            Assert.Equal(new Vector3(2, 0).ToString(), Sheep()[0].transform.position.ToString());
            Frames(4, 0.25f);
            // The next cycle starts at once and adds a second sheep within another second.
            Assert.Equal(2, Sheep().Count);

            // The rock at x=5 cuts the edge between the exit at x=2 and the base at x=9.
            NewPoint("Rock", new Vector2(5, 0), obstacle: true);
            Frames(4, 0.25f);
            Assert.True(produced.IsComplete);
            // The third cycle still reports Produced, completing the three-report trigger, but
            // spawns no sheep.
            Assert.Equal(2, Sheep().Count);

            // A one-time producer without a base tag spawns even with the rock in place.
            Producer(BaseProducerComponentStateType.OneTimeProducing, ("_nearestPointTag", "Exit"), ("_objects", new List<ProducedObjectDescription> { Produced("Idle") }));
            Frames(5, 0.25f);
            Assert.Equal(3, Sheep().Count);
        }

        [Fact]
        public void J16_with_wait_gathering_at_its_positions_restarts_when_they_are_gone_finishes_on_demand_faster_with_its_bonus()
        {
            Transform[] positions = { new GameObject("P1").transform, new GameObject("P2").transform };
            positions[0].position = new Vector3(3, 3);
            positions[1].position = new Vector3(4, 4);
            // The bonus targets a separate Pen object tagged pen in state On, and the timing below
            // shows it doubles the producer's speed.
            var speed = Asset<ObjectProducerSpeedBonus>(("_type", BonusType.Endless), ("_speedModifier", 2f), ("_affectedLevelObjects",
                new List<AffectedLevelObject> { Data<AffectedLevelObject>(("_targetGameObject", StandIn.Prefab("Pen").AddComponent<Game.LevelObject.LevelObject>().Set("_tagCollection", Tags("pen")).gameObject), ("_levelObjectStatesList", StatesList("On"))) }));
            speed.Activate();
            var reports = Record<ObjectProducerEvent>();
            ObjectProducerComponent producer = Producer(BaseProducerComponentStateType.ContinuousProducingWithWaitGathering,
                ("_positions", positions), ("_objects", new List<ProducedObjectDescription> { Produced("Idle"), Produced("Walking") }));

            // 0.75 s at double speed fills the 1 s production, so one sheep per description
            // appears, each in its state and at its position.
            Frames(3, 0.25f);
            Assert.Equal(new[] { "Idle", "Walking" }, Sheep().Select(s => s.CurrentStateName));
            Assert.Equal(new[] { positions[0].position.ToString(), positions[1].position.ToString() }, Sheep().Select(s => s.transform.position.ToString()));

            Object.Destroy(Sheep()[0].gameObject);
            // With one sheep still out, two seconds bring no new production.
            Frames(8, 0.25f);
            Assert.Single(Sheep());
            reports.Clear();
            Object.Destroy(Sheep()[0].gameObject);
            Frames(1, 0.25f);
            // Removing the last sheep starts a new production within one frame.
            Assert.Equal(ObjectProducerEventType.StartProduce, reports.Single().EventSubtype);
            // Finishing on demand spawns both sheep on the next frame instead of waiting out the
            // time.
            producer.FinishProducing();
            Frames(1, 0.25f);
            Assert.Equal(2, Sheep().Count);
        }
    }
}
