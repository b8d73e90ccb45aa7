/*
 * Plays looping music through one dedicated AudioSource and plays sounds through reusable pooled
 * AudioSources. Every volume is scaled by the player profile's music or sound setting. Each sound
 * source's base volume is kept so that SetSoundVolume can rescale all registered sources later.
 * Music switches run as a coroutine that can fade out and back in. Init must run before any other
 * member, because it creates the collections and the music source.
 */
using System.Collections;
using System.Collections.Generic;

using Belmera.Common.Profiles;
using Belmera.Game.LevelObject.Components.AudioComponent;
using Belmera.Utils.Singleton;

using UnityEngine;

namespace Belmera.Common.Audio
{
    public class AudioManager : ApplicationSingleton<AudioManager>
    {
        /// <summary>
        /// The base volume of each sound source, before the profile factor. PlaySound writes it and
        /// StopSound removes it, so SetSoundVolume rescales only the sources still registered here.
        /// </summary>
        private Dictionary<AudioSource, float> _volumesBySounds;
        private List<AudioSource>              _audioSources;
        private AudioSource                    _musicAudioSource;

        /// <summary>
        /// The per-track volume passed to PlayMusic; it is multiplied by _profileMusicVolume to get
        /// the source volume.
        /// </summary>
        private float _musicVolume;
        private float _profileMusicVolume;

        private float _profileSoundVolume;

        protected override void Init()
        {
            _profileMusicVolume = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().MusicVolume;
            _profileSoundVolume = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().SoundVolume;

            _volumesBySounds = new Dictionary<AudioSource, float>();
            _audioSources    = new List<AudioSource>();
            _musicAudioSource             = gameObject.AddComponent<AudioSource>();
            _musicAudioSource.ignoreListenerPause = true;
            _musicAudioSource.spatialBlend = 1f;
            _musicAudioSource.loop = true;
            _musicAudioSource.ignoreListenerPause = true;
        }

        /// <summary>
        /// For example, a sound started with base volume 0.5 ends at 0.4 when the new setting is
        /// 0.8.
        /// </summary>
        public void SetSoundVolume(float volume)
        {
            _profileSoundVolume = volume;
            foreach (var source in _volumesBySounds.Keys) { source.volume = _volumesBySounds[source] * _profileSoundVolume; }
        }

        public void SetMusicVolume(float volume)
        {
            _profileMusicVolume = volume;
            _musicAudioSource.volume = _profileMusicVolume * _musicVolume;
        }

        public void PlayMusic(AudioClip music, MusicSwitchType musicSwitchType, float volume = 1.0f)
        {
            if (_musicAudioSource == null || _musicAudioSource.clip != music)
                StartCoroutine(SwitchMusic(music, musicSwitchType, volume));
        }

        /// <summary>
        /// A fade lowers the volume by 0.02 every 0.02 seconds, so from 1.0 it takes 50 steps,
        /// about one second, before the clip is swapped.
        /// </summary>
        private IEnumerator SwitchMusic(AudioClip music, MusicSwitchType musicSwitchType, float volume)
        {
            if (musicSwitchType == MusicSwitchType.Fade)
                while (_musicAudioSource.volume > 0)
                {
                    yield return new WaitForSeconds(0.02f);
                    _musicAudioSource.volume -= 0.02f;
                }

            _musicVolume = volume;

            var newVolume = _profileMusicVolume * _musicVolume;

            _musicAudioSource.clip = music;

            _musicAudioSource.Play();

            if (musicSwitchType == MusicSwitchType.Fade)
            {
                _musicAudioSource.volume = 0f;
                while (_musicAudioSource.volume < newVolume)
                {
                    yield return new WaitForSeconds(0.02f);
                    _musicAudioSource.volume += 0.02f;
                }
            }

            // Sets the exact target, because the fade-in loop stops only after passing it: a
            // target of 0.45 is passed at about 0.46.
            _musicAudioSource.volume = newVolume;
        }

        /// <summary>
        /// Returns the source so that the caller can later pass it to StopSound.
        /// </summary>
        public AudioSource PlaySound(AudioComponent audioComponent, AudioData audioData)
        {
            var source = GetAudioSource(audioComponent);
            _volumesBySounds[source] = audioData.Volume;
            source.volume            = _profileSoundVolume * audioData.Volume;
            source.clip              = audioData.Sound;
            source.loop              = audioData.Loop;
            source.Play();
            return source;
        }

        /// <summary>
        /// Stops only the sources in the manager's own list; sources created on an AudioComponent
        /// are not in that list.
        /// </summary>
        public void StopAllSounds()
        {
            foreach (var source in _audioSources) { source.Stop(); }
        }

        public void StopSound(AudioSource source)
        {
            if (source == null)
                return;

            source.Stop();
            source.clip = null;
            _volumesBySounds.Remove(source);
        }

        /// <summary>
        /// Reuses the first non-playing source from the component's list, or from the manager's
        /// list when no component is given. Otherwise it adds a new fully 3D source to that owner
        /// and list, and registers it with base volume 1.
        /// </summary>
        private AudioSource GetAudioSource(AudioComponent audioComponent = null)
        {
            var list = _audioSources;

            if (audioComponent != null)
                list = audioComponent.AudioSources;

            foreach (var source in list)
                if (!source.isPlaying)
                    return source;

            var newSource = audioComponent == null
                ? gameObject.AddComponent<AudioSource>()
                : audioComponent.gameObject.AddComponent<AudioSource>();

            if (audioComponent == null)
            {
                newSource.ignoreListenerPause = true;
            }

            newSource.playOnAwake = false;
            newSource.spatialBlend = 1f;
            list.Add(newSource);

            newSource.Stop();
            _volumesBySounds.Add(newSource, 1f);
            return newSource;
        }
    }
}
