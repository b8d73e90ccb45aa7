/*
 * Checks the cheat keys and the cheats window against a level with Gold and Wood, both limited to
 * 0–5000, where only Gold is listed as a cheat resource. Key and Click each simulate one input and
 * then play a frame, so each assertion sees the state after that input is handled. One test turns
 * cheats on and checks window buttons, the resource cheat, the speed toggle and the timings view.
 * The other checks that nothing changes while Cheats.Enabled is off or the level is paused.
 */
using System.Collections.Generic;
using Belmera.Common;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J08CheatTests : SceneTest
    {
        private readonly Resource _gold = NewResource("Gold"), _wood = NewResource("Wood");

        /// <summary>
        /// The TimingDebugger is added before the level so the T key has a scene singleton to show.
        /// The mouse is ignored so only keys and GUI clicks drive the level.
        /// </summary>
        private SimpleLevel CheatLevel()
        {
            new GameObject("TimingDebugger").AddComponent<TimingDebugger>();
            SimpleLevel level = NewLevel(Config(LimitedValue(_gold, 0, 5000), LimitedValue(_wood, 0, 5000))
                .Set("_cheatResourcesNames", new List<string> { "Gold" }));
            level.IgnoreMouse = true;
            return level;
        }

        private static void Key(KeyCode key)
        {
            // The key is simulated as a release, and the cheat is then handled during the
            // following frame.
            Input.ReleaseKey(key);
            Frames(1);
        }

        private static void Click(string text)
        {
            GUI.Click(text);
            Frames(1);
        }

        [Fact]
        public void J8_keys_and_cheats_window_change_speed_add_cheat_resources_and_show_windows()
        {
            Cheats.Enabled = true;
            SimpleLevel level = CheatLevel();
            Key(KeyCode.W);
            Assert.Contains("[Cheats]", GUI.Lines);
            // Only Gold gets an add line, because "_cheatResourcesNames" lists only Gold.
            Assert.Contains("Add Gold: <10> <100> <1000>", GUI.Lines);
            Click("100");
            Click("Slow");
            Assert.Equal(0.2f, Time.timeScale);
            Click("Add 1000 for all");
            Click("Close");
            Frames(1);
            Assert.DoesNotContain("[Cheats]", GUI.Lines);
            // The "100" button plus "Add 1000 for all", which touches only cheat resources: 0 +
            // 100 + 1000 = 1100.
            Assert.Equal(1100, level.GetResourceCount(_gold));

            // The C key adds 1000 more gold (1100 → 2100), and Wood stays at 0 because it is not a
            // cheat resource.
            Key(KeyCode.C);
            Assert.Equal(2100, level.GetResourceCount(_gold));
            Assert.Equal(0, level.GetResourceCount(_wood));
            // The first S sets time scale 3, and the second brings it back to 1. This works as a
            // toggle, whatever "Slow" left behind.
            Key(KeyCode.S);
            Assert.Equal(3f, Time.timeScale);
            Key(KeyCode.S);
            Assert.Equal(1f, Time.timeScale);
            Key(KeyCode.T);
            Frames(1);
            Assert.True(SceneSingleton<TimingDebugger>.Instance.ShowInfo);
            Assert.Contains("[Timings]", GUI.Lines);
        }

        [Fact]
        public void No_cheat_works_with_cheats_off_or_while_paused()
        {
            SimpleLevel level = CheatLevel();
            // Cheats.Enabled is not set yet, so none of these keys changes time scale, resources,
            // the window or timings.
            foreach (KeyCode key in new[] { KeyCode.W, KeyCode.C, KeyCode.T, KeyCode.S })
            {
                Key(key);
            }

            Assert.Equal(1f, Time.timeScale);
            Cheats.Enabled = true;
            // Cheats are on now, but the level is paused while C is pressed, so gold stays 0.
            level.Paused = true;
            Key(KeyCode.C);
            level.Paused = false;
            Frames(1);
            Assert.Empty(GUI.Lines);
            Assert.Equal(0, level.GetResourceCount(_gold));
            Assert.False(SceneSingleton<TimingDebugger>.Instance.ShowInfo);
        }
    }
}
