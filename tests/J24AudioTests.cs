/*
 * Checks the audio paths. State sounds on a level object each get their own audio source, played
 * at clip volume times the profile's sound volume. Scene music is played by the audio manager at
 * clip volume times the profile's music volume, and a fade switch blends one clip into the next.
 * NewAudio sets both profile volumes before the AudioManager is added, so the manager starts with
 * those values.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Audio;
using Belmera.Common.Profiles;
using Belmera.Game.LevelObject.Components.AudioComponent;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J24AudioTests : SceneTest
    {
        private static AudioManager NewAudio(float sound, float music)
        {
            var profiles = new GameObject("Profiles").AddComponent<ProfileManager>();
            profiles.SetActiveProfile<PlayerProfile>("Player");
            profiles.GetActiveProfile<PlayerProfile>().SoundVolume = sound;
            profiles.GetActiveProfile<PlayerProfile>().MusicVolume = music;
            return new GameObject("Audio").AddComponent<AudioManager>();
        }

        /// <summary>
        /// Each sound uses a 1-second clip named after the sound. Only the volume, looping and
        /// interruptable settings change from one sound to the next.
        /// </summary>
        private static AudioData Sound(string name, float volume, bool loop = false, bool interruptable = false) =>
            Asset<AudioData>(("_sound", new AudioClip(name, 1f)), ("_volume", volume), ("_loop", loop), ("_interruptable", interruptable));

        [Fact]
        public void J24_state_sounds_play_at_the_profile_volume_and_looping_or_interruptable_ones_stop_with_the_state()
        {
            AudioManager audio = NewAudio(0.5f, 1f);
            var mill = NewLevelObject("Mill", "Working", new[] { State("Working"), State("Idle") });
            Component<AudioComponent>(mill, ComponentState<AudioComponentState>("Working", AudioComponentStateType.Base, ("_audioDataList",
                new List<AudioData> { Sound("creak", 0.8f), Sound("wheel", 1f, loop: true), Sound("voice", 0.4f, interruptable: true) })));
            mill.gameObject.SetActive(true);
            Frames(2);

            AudioSource[] sources = mill.GetComponents<AudioSource>();
            // The sound volume of 0.5 scales each clip: 0.8 becomes 0.4, 1 becomes 0.5 and 0.4
            // becomes 0.2.
            Assert.Equal(new[] { "creak 0.4 False True", "wheel 0.5 True True", "voice 0.2 False True" },
                sources.Select(s => $"{s.clip.name} {s.volume} {s.loop} {s.isPlaying}"));

            // Leaving "Working" stops the looping and interruptable sources at once, while the
            // plain one-shot keeps playing.
            mill.CurrentStateName = "Idle";
            Assert.Equal(new[] { true, false, false }, sources.Select(s => s.isPlaying));
            audio.SetSoundVolume(1f);
            // Only the source still playing is rescaled, to 0.8 × 1. The stopped ones keep their
            // old 0.5 and 0.2.
            Assert.Equal(new[] { 0.8f, 0.5f, 0.2f }, sources.Select(s => s.volume));
            Frames(10);
            // After ten more frames the one-shot has finished by itself.
            Assert.False(sources[0].isPlaying);
        }

        [Fact]
        public void J24_scene_music_starts_at_once_then_fades_out_and_in_to_the_next_clip_and_music_volume_reaches_it()
        {
            AudioManager audio = NewAudio(1f, 0.5f);
            AudioSource music = audio.GetComponent<AudioSource>();
            var scene = new GameObject("SceneMusic");
            scene.SetActive(false);
            scene.AddComponent<SceneMusic>().Set("_musicClip", new AudioClip("theme", 60f)).Set("_musicVolume", 0.8f);
            scene.SetActive(true);
            Frames(1, 0.02f);
            // Music volume is 0.8 × 0.5 = 0.4, and the first clip starts at that volume with no
            // fade.
            Assert.Equal("theme 0.4 True", $"{music.clip.name} {music.volume} {music.isPlaying}");

            audio.PlayMusic(new AudioClip("battle", 60f), MusicSwitchType.Fade);
            // Ten 0.02 s frames (0.2 s) into the fade, the old clip is still playing but its
            // volume is halved from 0.4 to 0.2.
            Frames(10, 0.02f);
            Assert.Equal("theme", music.clip.name);
            Assert.Equal(0.2f, music.volume, 3);
            Frames(20, 0.02f);
            // By 0.6 s the clip has switched and is fading back in. By 1.2 s it has reached 0.5.
            Assert.Equal("battle", music.clip.name);
            Assert.InRange(music.volume, 0.1f, 0.3f);
            Frames(30, 0.02f);
            Assert.Equal(0.5f, music.volume);

            // A new music volume is applied to the playing source immediately.
            audio.SetMusicVolume(0.2f);
            Assert.Equal(0.2f, music.volume);
        }
    }
}
