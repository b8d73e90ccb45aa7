using System.Collections.Generic;
using System.Linq;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J02LevelObjectTests : SceneTest
    {
        [Fact]
        public void J2_enters_its_state_then_moves_through_triggered_transitions_to_a_prefab_copy_and_to_destruction()
        {
            SimpleLevel level = NewLevel(Config());
            var reports = Record<LevelObjectEvent>();
            GameObject prefab = StandIn.Prefab("Ruin");
            prefab.AddComponent<Game.LevelObject.LevelObject>().Set("_states", new List<LevelObjectState>
            {
                State("Burning", null, Transition(Trigger<LevelTrigger>(LevelEventType.LevelUnpaused), ""))
            });
            Game.LevelObject.LevelObject house = NewLevelObject("House", "Built", new[]
            {
                State("Built", null, Transition(Trigger<LevelTrigger>(LevelEventType.LevelStarted), "Upgraded")),
                State("Upgraded", null, Transition(Trigger<LevelTrigger>(LevelEventType.LevelPaused), "Burning", prefab, new Vector3(1, 0)))
            });
            house.transform.position = new Vector3(2, 3);
            house.gameObject.SetActive(true);

            Frames(1);
            Assert.Equal("Built", house.CurrentStateName);
            Assert.Contains(house, level.LevelObjects);
            Assert.Equal(new[] { LevelObjectEventType.StateChanged, LevelObjectEventType.Enabled }, reports.Select(r => r.EventSubtype));

            level.Started = true;
            Assert.Equal("Upgraded", house.CurrentStateName);

            level.Paused = true;
            Frames(1);
            Assert.True(house == null);
            Game.LevelObject.LevelObject ruin = level.LevelObjects.Single();
            Assert.Equal("Burning", ruin.CurrentStateName);
            Assert.Equal(new Vector3(3, 3).ToString(), ruin.transform.position.ToString());

            level.Paused = false;
            Frames(1);
            Assert.True(ruin == null);
            Assert.Empty(level.LevelObjects);
        }
    }
}
