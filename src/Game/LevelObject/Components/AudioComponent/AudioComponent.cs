/*
 * Plays the sounds listed by the current state on a level object and stops them again when the
 * state ends. Each AudioData is tracked in _activeSounds together with the AudioSource the
 * AudioManager returned. A given clip is therefore started at most once until StopSound or a state
 * deactivation removes its entry.
 */
using System.Collections.Generic;
using Belmera.Common.Audio;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.AudioComponent
{
    public class AudioComponent : BaseComponent<AudioComponentState, AudioComponentStateType>
    {
        private List<AudioSource> _audioSources;
        /// <summary>
        /// Keyed by AudioData; while a key is present, that clip cannot be started again.
        /// </summary>
        private Dictionary<AudioData, AudioSource> _activeSounds;

        public List<AudioSource> AudioSources => _audioSources;


        protected override void Awake()
        {
            base.Awake();

            _audioSources = new List<AudioSource>();
            _activeSounds = new Dictionary<AudioData, AudioSource>();
        }

        private void OnDestroy()
        {
            // Stops every AudioSource on the GameObject; the null-conditional covers an
            // AudioManager that is already gone.
            foreach (var source in GetComponents<AudioSource>())
            {
                SceneSingleton<AudioManager>.Instance?.StopSound(source);
            }

            _audioSources.Clear();
        }

        protected override void ActivateCurrentState()
        {
        }

        protected override void OnActivationComplete()
        {
            if (CurrentState == null || CurrentState.AudioDataList == null)
            {
                return;
            }

            foreach (var audioData in CurrentState.AudioDataList)
            {
                if (!_activeSounds.ContainsKey(audioData))
                {
                    _activeSounds.Add(audioData, SceneSingleton<AudioManager>.Instance?.PlaySound(this, audioData));
                }
            }
        }

        protected override void DeactivateCurrentState()
        {
            // Only interruptable or looping clips are stopped and the others play out. Every entry
            // is still cleared, so all clips can restart in the next state.
            foreach (var audioData in _activeSounds.Keys)
            {
                if (audioData.Interruptable || audioData.Loop)
                {
                    SceneSingleton<AudioManager>.Instance?.StopSound(_activeSounds[audioData]);
                }
            }

            _activeSounds.Clear();
        }

        /// <summary>
        /// Starts a clip outside the state lists, under the same at-most-once rule.
        /// </summary>
        public void PlaySound(AudioData audioData)
        {
            if (!_activeSounds.ContainsKey(audioData))
            {
                _activeSounds.Add(audioData, SceneSingleton<AudioManager>.Instance.PlaySound(this, audioData));
            }
        }

        public void StopSound(AudioData audioData)
        {
            if (!_activeSounds.ContainsKey(audioData))
            {
                return;
            }

            SceneSingleton<AudioManager>.Instance.StopSound(_activeSounds[audioData]);
            _activeSounds.Remove(audioData);
        }
    }
}
