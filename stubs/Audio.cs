// Stand-in for Unity's audio: sources play their clip's length (or loop) over frames and make no sound. It is not Unity.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Host: a clip of the given length in seconds.</summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _playedTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }

        public bool isPlaying => _playing && clip != null && (loop || _playedTime < clip.length);

        public void Play()
        {
            _playing = true;
            _playedTime = 0f;
        }

        public void Stop() => _playing = false;

        internal override void Tick(float unscaledDeltaTime)
        {
            if (_playing && (!AudioListener.pause || ignoreListenerPause))
            {
                _playedTime += unscaledDeltaTime;
            }
        }
    }
}
