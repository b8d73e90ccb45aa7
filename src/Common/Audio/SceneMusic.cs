/*
 * On Start, asks the audio manager to play this scene's configured clip with the set volume and
 * switch type.
 */
using Belmera.Utils.Singleton;

using UnityEngine;

namespace Belmera.Common.Audio
{
    public class SceneMusic : MonoBehaviour
    {
        [SerializeField] private AudioClip _musicClip;
        [SerializeField] private float _musicVolume;
        [SerializeField] private MusicSwitchType _musicSwitchType;

        private void Start()
        {
            SceneSingleton<AudioManager>.Instance.PlayMusic(_musicClip, _musicSwitchType, _musicVolume);
        }
    }
}
