/*
 * Checks that a stated-game-objects component turns its listed child on while its owning state is
 * current and off when the level object leaves that state. On return to the state, the child comes
 * back on immediately.
 */
using Belmera.Game.LevelObject.Components.StatedGameObjects;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J21StatedGameObjectsTests : SceneTest
    {
        [Fact]
        public void J21_the_state_objects_are_turned_on_with_the_state_and_off_after_it()
        {
            Game.LevelObject.LevelObject tower = NewLevelObject("Tower", "Raised", new[] { State("Raised"), State("Lowered") });
            var flag = new GameObject("Flag");
            flag.SetActive(false);
            flag.transform.SetParent(tower.transform, false);
            Component<StatedGameObjectsComponent>(tower, ComponentState<StatedGameObjectsComponentState>("Raised", StatedGameObjectsComponentStateType.Idle,
                ("_gameObjects", new[] { flag })));
            tower.gameObject.SetActive(true);

            // The tower is already active in "Raised", yet the flag stays off until the component
            // has run one frame.
            Assert.False(flag.activeSelf);
            Frames(1);
            Assert.True(flag.activeInHierarchy);
            // Leaving and re-entering the state switch the flag within the same frame.
            tower.CurrentStateName = "Lowered";
            Assert.False(flag.activeSelf);
            tower.CurrentStateName = "Raised";
            Assert.True(flag.activeSelf);
        }
    }
}
