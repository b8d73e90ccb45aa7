// Stand-in for Unity's Animator: one layer of states the host gives it (name, length, loop, behaviours),
// played over frames, with float and integer parameters. It is not Unity.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string Name;

        public int fullPathHash => Animator.StringToHash(Name);
        public float length { get; internal set; }
        public bool loop { get; internal set; }

        /// <summary>Host: how far the state has played, in lengths.</summary>
        public float normalizedTime { get; internal set; }

        public bool IsName(string name) => Name == name;
    }

    /// <summary>
    /// Only OnStateEnter and OnStateUpdate exist here, and only these are called by Tick. Unity's
    /// class also has OnStateExit and other callbacks.
    /// </summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        private readonly List<(AnimatorStateInfo Info, StateMachineBehaviour[] Behaviours)> _states =
            new List<(AnimatorStateInfo, StateMachineBehaviour[])>();
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> _integers = new Dictionary<int, int>();
        private int _current = -1, _next;
        private float _nextTime;

        /// <summary>
        /// Always 1 in this stub, while Unity returns the number of layers in the controller.
        /// </summary>
        public int layerCount => 1;

        /// <summary>Host: adds a state; the first one is the default state.</summary>
        public void AddState(string name, float length, bool loop, params StateMachineBehaviour[] behaviours) =>
            _states.Add((new AnimatorStateInfo { Name = name, length = length, loop = loop }, behaviours));

        internal void CopyStates(Animator original) => _states.AddRange(original._states);

        public static int StringToHash(string name) =>
            (int)Encoding.UTF8.GetBytes(name ?? "").Aggregate(2166136261u, (hash, b) => (hash ^ b) * 16777619u);

        /// <summary>
        /// The layer index is ignored here, as is the layer argument of Play, because the stub has
        /// a single layer.
        /// </summary>
        public bool HasState(int layerIndex, int stateId) => _states.Any(s => s.Info.fullPathHash == stateId);

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            _next = _states.FindIndex(s => s.Info.fullPathHash == stateNameHash);
            _nextTime = normalizedTime;
            if (_next >= 0 && _next == _current)
            {
                SetTime(normalizedTime);
                _next = -1;
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _current >= 0 ? _states[_current].Info : default;

        public void Rebind()
        {
            _current = -1;
            _next = 0;
            _nextTime = 0f;
        }

        public void SetFloat(int id, float value) => _floats[id] = value;

        public float GetFloat(int id) => _floats.TryGetValue(id, out float value) ? value : 0f;

        public void SetInteger(int id, int value) => _integers[id] = value;

        /// <summary>Host: reads an integer parameter.</summary>
        public int GetInteger(int id) => _integers.TryGetValue(id, out int value) ? value : 0;

        private void SetTime(float normalizedTime)
        {
            var state = _states[_current];
            state.Info.normalizedTime = normalizedTime;
            _states[_current] = state;
        }

        internal override void Tick(float unscaledDeltaTime)
        {
            if (_next >= 0 && _next < _states.Count)
            {
                _current = _next;
                _next = -1;
                SetTime(_nextTime);
                foreach (StateMachineBehaviour behaviour in _states[_current].Behaviours)
                {
                    behaviour.OnStateEnter(this, _states[_current].Info, 0);
                }
            }

            if (_current < 0)
            {
                return;
            }

            var info = _states[_current].Info;
            if (info.length > 0f)
            {
                SetTime(info.normalizedTime + Time.deltaTime / info.length);
            }

            foreach (StateMachineBehaviour behaviour in _states[_current].Behaviours)
            {
                behaviour.OnStateUpdate(this, _states[_current].Info, 0);
            }
        }
    }
}
