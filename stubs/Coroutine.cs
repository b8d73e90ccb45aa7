// Stand-in for Unity's coroutines and yield instructions. It is not Unity.
using System.Collections;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }

        internal float Seconds { get; }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class Coroutine
    {
        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
        }

        internal MonoBehaviour Owner { get; }
        internal IEnumerator Routine { get; }
        internal object Waiting { get; set; }
        internal int ResumeFrame { get; set; }
        internal float ResumeTime { get; set; }
        internal bool Done { get; set; }

        internal void Stop()
        {
            Done = true;
            (Waiting as Coroutine)?.Stop();
        }
    }
}
