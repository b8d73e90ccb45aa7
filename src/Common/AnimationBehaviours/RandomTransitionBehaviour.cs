/*
 * On each entry into a state, writes a random integer to an animator parameter so that transitions
 * can branch on it.
 */
using Belmera.Utils.Cache;

using UnityEngine;

namespace Belmera.Common.AnimationBehaviours
{
    /// <summary>
    /// With this attribute, one instance is shared by all animators that use the controller.
    /// </summary>
    [SharedBetweenAnimators]
    public class RandomTransitionBehaviour : StateMachineBehaviour
    {
        [SerializeField] [AnimatorParameterSelector] private string _animatorRandomParameter;
        [SerializeField] private int _randomTransitionsCount;

        public override void OnStateEnter(Animator         animator, AnimatorStateInfo animatorStateInfo,
                                          int              layerIndex)
        {
            // The integer overload of Random.Range excludes its upper bound, so a count of 3
            // yields 0, 1 or 2.
            animator.SetInteger(AnimatorStringsHashesCache.GetStringHash(_animatorRandomParameter), Random.Range(0, _randomTransitionsCount));
        }
    }
}
