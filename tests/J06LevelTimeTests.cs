/*
 * Checks level time. It stays at zero until the level starts, then grows per frame multiplied by
 * the active speed bonuses. Time bonuses wind it back but not below zero, and pausing stops both
 * time and the playing audio.
 */
using System.Linq;
using Belmera.Game.Bonuses;
using Belmera.Game.Level;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J06LevelTimeTests : SceneTest
    {
        private static SimpleLevel Level()
        {
            SimpleLevel level = NewLevel(Config());
            level.IgnoreMouse = true;
            return level;
        }

        [Fact]
        public void J6_time_runs_once_started_scaled_by_speed_bonuses_and_rewound_by_time_bonuses_not_below_zero()
        {
            SimpleLevel level = Level();
            Frames(3);
            Assert.Equal(0f, level.CurrentLevelTime);

            level.Started = true;
            Frames(5);
            // Five frames give 0.5, so each frame adds 0.1 at normal speed.
            Assert.Equal(0.5f, level.CurrentLevelTime, 3);
            // The continuous bonus doubles speed for a duration of 1, and the endless one
            // multiplies by 1.5 with no end.
            var speed = Asset<LevelTimeSpeedBonus>(("_type", BonusType.Continuous), ("_duration", 1f), ("_speedModifier", 2f));
            var slow = Asset<LevelTimeSpeedBonus>(("_type", BonusType.Endless), ("_speedModifier", 1.5f));
            speed.Activate();
            slow.Activate();
            Frames(10);
            // Both active: 0.5 + 10 × 0.1 × 2 × 1.5 = 3.5.
            Assert.Equal(3.5f, level.CurrentLevelTime, 3);
            Frames(2);
            // The 1-long bonus has run out, so only 1.5 applies: 3.5 + 2 × 0.1 × 1.5 = 3.8.
            Assert.Equal(3.8f, level.CurrentLevelTime, 3);

            Asset<LevelTimeBonus>(("_type", BonusType.Endless), ("_bonusTime", 1f)).Activate();
            // A time bonus takes its time off on activation: 3.8 - 1 = 2.8.
            Assert.Equal(2.8f, level.CurrentLevelTime, 3);
            Asset<LevelTimeBonus>(("_type", BonusType.Endless), ("_bonusTime", 10f)).Activate();
            // 2.8 - 10 stops at zero.
            Assert.Equal(0f, level.CurrentLevelTime);
        }

        [Fact]
        public void Pause_stops_time_and_audio_and_reports_it_until_unpaused()
        {
            SimpleLevel level = Level();
            var reports = Record<LevelEvent>();
            AudioSource music = new GameObject("Music").AddComponent<AudioSource>();
            music.clip = new AudioClip("Theme", 1f);
            music.Play();
            level.Started = true;

            level.Paused = true;
            Frames(20);
            Assert.Equal(0f, level.CurrentLevelTime);
            // The clip lasts 1, so it would have ended during 20 frames of play. Still playing
            // shows it did not advance while paused.
            Assert.True(music.isPlaying);
            level.Paused = false;
            Frames(10);
            Assert.Equal(1f, level.CurrentLevelTime, 3);
            // Ten frames after unpausing, time reaches 1 and the 1-long clip has run out.
            Assert.False(music.isPlaying);
            Assert.Equal(new[] { LevelEventType.LevelStarted, LevelEventType.LevelPaused, LevelEventType.LevelUnpaused }, reports.Select(r => r.EventSubtype));
        }
    }
}
