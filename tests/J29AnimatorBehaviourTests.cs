/*
 * Checks two animator state behaviours. AnimationForProcess makes its state's normalized time
 * follow a float parameter. RandomTransitionBehaviour sets an integer parameter to a random value
 * below its transitions count each time its state is entered. The progress checks read the current
 * state, which is Work here.
 */
using System.Collections.Generic;
using Belmera.Common.AnimationBehaviours;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J29AnimatorBehaviourTests : SceneTest
    {
        [Fact]
        public void J29_process_animation_follows_its_progress_parameter_and_a_random_transition_is_drawn_in_range_on_each_entry()
        {
            var animator = new GameObject("Mill").AddComponent<Animator>();
            animator.AddState("Work", 2f, true, Asset<AnimationForProcess>(("_animatorProgressParameter", "Progress")));
            animator.AddState("Idle", 1f, true, Asset<RandomTransitionBehaviour>(("_animatorRandomParameter", "Variant"), ("_randomTransitionsCount", 3)));
            animator.AddState("Walk", 1f, true);
            animator.SetFloat(Animator.StringToHash("Progress"), 0.25f);
            Frames(3);
            // Normalized time matches Progress at 0.25 instead of advancing with the three frames.
            Assert.Equal(0.25f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
            animator.SetFloat(Animator.StringToHash("Progress"), 0.7f);
            Frames(1);
            Assert.Equal(0.7f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime);

            var drawn = new HashSet<int>();
            // Starting at -1 means every value read afterwards was drawn by the behaviour, and
            // each must be 0, 1 or 2.
            animator.SetInteger(Animator.StringToHash("Variant"), -1);
            for (int i = 0; i < 30; i++)
            {
                // Alternating the states re-enters Idle on every second loop, giving 15 separate
                // entries.
                animator.Play(Animator.StringToHash(i % 2 == 0 ? "Idle" : "Walk"), 0, 0f);
                Frames(1);
                drawn.Add(animator.GetInteger(Animator.StringToHash("Variant")));
            }

            Assert.Subset(new HashSet<int> { 0, 1, 2 }, drawn);
            // More than one distinct value shows the draws are not fixed.
            Assert.True(drawn.Count > 1);
        }
    }
}
