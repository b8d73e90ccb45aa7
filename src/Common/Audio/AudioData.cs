/*
 * Holds one sound's settings as an asset: the clip, its volume, whether it loops and whether it
 * may be interrupted. The values are set in the inspector and read through read-only properties.
 */
using UnityEngine;

namespace Belmera.Common.Audio
{
    [CreateAssetMenu(menuName = "Belmera/Audio/Audio Data", fileName = "AudioData")]
    public class AudioData : ScriptableObject
    {
        [SerializeField]
        private AudioClip _sound;
        
        [SerializeField]
        private float _volume;
        
        [SerializeField]
        private bool _loop;
        
        [SerializeField]
        private bool _interruptable;

        public AudioClip Sound => _sound;

        public float Volume => _volume;

        public bool Loop => _loop;

        public bool Interruptable => _interruptable;
    }
}
