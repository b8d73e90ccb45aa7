/*
 * Drives a state's playback position from a float animator parameter instead of from elapsed time.
 */
using Belmera.Utils.Cache;

using UnityEngine;

namespace Belmera.Common.AnimationBehaviours
{
    public class AnimationForProcess : StateMachineBehaviour
    {
        [SerializeField] [AnimatorParameterSelector] private string _animatorProgressParameter;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Every update replays the current state at the parameter's normalized time, so a
            // value of 0.5 shows the state halfway through.
            animator.Play(stateInfo.fullPathHash, layerIndex, 
                animator.GetFloat(AnimatorStringsHashesCache.GetStringHash(_animatorProgressParameter)));
        }
    }
}
