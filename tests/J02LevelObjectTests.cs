/*
 * Exercises level objects as state machines made of named states whose transitions fire on
 * triggers. Tests cover entering the initial state on enabling, switching on level events, and
 * replacing the object with an offset prefab copy. They also cover destroying an object when the
 * target state name is empty, and playing a state's animator state on child animators. Further
 * tests find the state a task leads to and count state entries and exits. Most steps dispatch
 * level events, advance frames, then read back states, recorded events or trigger counts.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using Belmera.Game.LevelObject;
using Belmera.Game.TaskManagement;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J02LevelObjectTests : SceneTest
    {
        [Fact]
        public void J2_enters_its_state_then_moves_through_triggered_transitions_to_a_prefab_copy_and_to_destruction()
        {
            SimpleLevel level = NewLevel(Config());
            // The recorded list keeps every LevelObjectEvent from here on, so the first check sees
            // the ones raised on enabling.
            var reports = Record<LevelObjectEvent>();
            GameObject prefab = StandIn.Prefab("Ruin");
            // The copy made from this prefab starts in Burning, the transition's target. Burning's
            // only transition has an empty target, which the test expects to destroy the copy.
            prefab.AddComponent<Game.LevelObject.LevelObject>().Set("_states", new List<LevelObjectState>
            {
                State("Burning", null, Transition(Trigger<LevelTrigger>(LevelEventType.LevelUnpaused), ""))
            });
            Game.LevelObject.LevelObject house = NewLevelObject("House", "Built", new[]
            {
                State("Built", null, Transition(Trigger<LevelTrigger>(LevelEventType.LevelStarted), "Upgraded")),
                State("Upgraded", null, Transition(Trigger<LevelTrigger>(LevelEventType.LevelPaused), "Burning", prefab, new Vector3(1, 0)))
            });
            // With the transition offset of (1, 0), the copy is expected at (2, 3) + (1, 0) = (3,
            // 3).
            house.transform.position = new Vector3(2, 3);
            house.gameObject.SetActive(true);

            Frames(1);
            Assert.Equal("Built", house.CurrentStateName);
            Assert.Contains(house, level.LevelObjects);
            // Entering the initial state is reported before Enabled.
            Assert.Equal(new[] { LevelObjectEventType.StateChanged, LevelObjectEventType.Enabled }, reports.Select(r => r.EventSubtype));

            // No frame is advanced here, so the LevelStarted transition is expected to run while
            // the setter runs.
            level.Started = true;
            Assert.Equal("Upgraded", house.CurrentStateName);

            level.Paused = true;
            // After this frame the house compares equal to null through Unity's destroyed-object
            // check, and the copy is the single registered level object.
            Frames(1);
            Assert.True(house == null);
            Game.LevelObject.LevelObject ruin = level.LevelObjects.Single();
            Assert.Equal("Burning", ruin.CurrentStateName);
            // Positions are compared as their two-decimal text.
            Assert.Equal(new Vector3(3, 3).ToString(), ruin.transform.position.ToString());

            // LevelUnpaused leads the copy to the empty state name, so after a frame it is gone
            // and the level's list is empty.
            level.Paused = false;
            Frames(1);
            Assert.True(ruin == null);
            Assert.Empty(level.LevelObjects);
        }

        private static LevelTrigger On(LevelEventType type) => Trigger<LevelTrigger>(type);

        private void Dispatch(LevelEventType type) => Events.DispatchEvent(new LevelEvent(type));

        /// <summary>
        /// Adds two child objects, Lid and Lock, each with an Animator holding a 0.25-long
        /// "opening" state and a 1-long "closed" state. This lets the test check that a state's
        /// animation reaches every child animator.
        /// </summary>
        private static Game.LevelObject.LevelObject Animated(Game.LevelObject.LevelObject levelObject)
        {
            foreach (string part in new[] { "Lid", "Lock" })
            {
                var go = new GameObject(part);
                go.transform.SetParent(levelObject.transform, false);
                var animator = go.AddComponent<Animator>();
                animator.AddState("opening", 0.25f, false);
                animator.AddState("closed", 1f, true);
            }

            return levelObject;
        }

        [Fact]
        public void J2_plays_the_state_animation_on_its_child_animators_and_a_prefab_copy_s_and_reports_the_end_of_a_non_looping_one_after_its_length()
        {
            // Where is lazy, so each assertion on ends rereads the recorded list and sees the
            // AnimationEnd events raised up to that point.
            var ends = Record<LevelObjectEvent>().Where(e => e.EventSubtype == LevelObjectEventType.AnimationEnd);
            GameObject prefab = StandIn.Prefab("OpenChest");
            // The prefab copy gets the same Lid and Lock animators, and its Open state plays
            // "opening" too, so its end is reported after the pause.
            Animated(prefab.AddComponent<Game.LevelObject.LevelObject>().Set("_states", new List<LevelObjectState>
            {
                Fill(State("Open"), ("_animatorStateName", "opening"))
            }));
            Game.LevelObject.LevelObject chest = Animated(NewLevelObject("Chest", "Closed", new[]
            {
                Fill(State("Closed", null, Transition(On(LevelEventType.LevelStarted), "Opening")), ("_animatorStateName", "closed")),
                Fill(State("Opening", null, Transition(On(LevelEventType.LevelPaused), "Open", prefab), Transition(On(LevelEventType.LevelUnpaused), "Closed")),
                    ("_animatorStateName", "opening"))
            }));
            // Collected before enabling, with inactive children included, so both child animators
            // are found.
            Animator[] animators = chest.GetComponentsInChildren<Animator>(true);
            chest.gameObject.SetActive(true);
            Frames(1);
            Dispatch(LevelEventType.LevelStarted);
            Frames(2);
            Assert.Equal(new[] { true, true }, animators.Select(a => a.GetCurrentAnimatorStateInfo(0).IsName("opening")));
            Dispatch(LevelEventType.LevelUnpaused);
            // Opening is left for Closed two frames in, before 0.25 can pass, and "closed" then
            // loops for 30 frames. No AnimationEnd is expected from either.
            Frames(30);
            Assert.Equal(new[] { true, true }, animators.Select(a => a.GetCurrentAnimatorStateInfo(0).IsName("closed")));
            Assert.Empty(ends);

            Dispatch(LevelEventType.LevelStarted);
            Frames(2);
            // No end two frames into the second opening, one by the fourth, which brackets the
            // 0.25 length. A single event targets the chest even though two animators play the
            // state.
            Assert.Empty(ends);
            Frames(2);
            Assert.Same(chest, ends.Single().Target);

            Dispatch(LevelEventType.LevelPaused);
            Frames(10);
            // LevelPaused swaps the chest for the prefab copy, whose "opening" end is the second
            // report.
            Assert.Equal(new[] { "Chest", "OpenChest(Clone)" }, ends.Select(e => e.Target.name));
        }

        [Fact]
        public void J2_state_after_a_task_is_the_only_transition_target_or_that_of_the_task_trigger_holding_the_task()
        {
            Task plough = Asset<Task>(), sow = Asset<Task>();
            // Builds a TaskTrigger that completes after one TaskComplete for the given task. The
            // Ploughed state passes null as its task.
            TaskTrigger OnTask(Task task) => Trigger<TaskTrigger>(TaskManagerEventType.TaskComplete, 1, ("_possibleTasks", new List<Task> { task }));
            Game.LevelObject.LevelObject field = NewLevelObject("Field", "Wild", new[]
            {
                State("Wild", new List<Task> { plough, sow }, Transition(OnTask(sow), "Sown"), Transition(OnTask(plough), "Ploughed")),
                State("Ploughed", null, Transition(OnTask(null), "Sown"))
            });
            field.gameObject.SetActive(true);
            Frames(1);

            // With no arguments, the current state Wild has two transitions. The test expects
            // Ploughed, the target of the trigger holding plough, the first task in Wild's list.
            Assert.Equal("Ploughed", field.GetStateNameAfterTask());
            // Naming sow picks the transition whose trigger holds sow.
            Assert.Equal("Sown", field.GetStateNameAfterTask(null, sow));
            // Ploughed has a single transition, so its target Sown is returned whatever task that
            // trigger holds.
            Assert.Equal("Sown", field.GetStateNameAfterTask("Ploughed"));
        }

        [Fact]
        public void J2_state_trigger_counts_entering_the_listed_states_or_on_exit_leaving_them_by_a_change_or_destruction()
        {
            // A needed count of 5 keeps both handlers from completing during the six steps, so
            // CurrentCount just accumulates.
            ITriggerHandler entering = Trigger<LevelObjectStateTrigger>(LevelObjectEventType.StateChanged, 5,
                ("_targetLevelObjectState", StatesList("Open"))).GetHandler();
            // _onExitFromThatStates makes this handler count leaving Open or Ajar instead of
            // entering them.
            ITriggerHandler leaving = Trigger<LevelObjectStateTrigger>(LevelObjectEventType.StateChanged, 5,
                ("_targetLevelObjectState", StatesList("Open", "Ajar")), ("_onExitFromThatStates", true)).GetHandler();
            entering.Start();
            leaving.Start();
            Game.LevelObject.LevelObject door = NewLevelObject("Door", "Closed", new[]
            {
                State("Closed", null, Transition(On(LevelEventType.LevelStarted), "Open")),
                State("Open", null, Transition(On(LevelEventType.LevelPaused), "Ajar")),
                State("Ajar", null, Transition(On(LevelEventType.LevelUnpaused), "Closed"), Transition(On(LevelEventType.LevelComplete), ""))
            });
            door.gameObject.SetActive(true);
            Frames(1);

            var counts = new List<(string, int, int)>();
            foreach (var type in new[] { LevelEventType.LevelStarted, LevelEventType.LevelPaused, LevelEventType.LevelUnpaused,
                         LevelEventType.LevelStarted, LevelEventType.LevelPaused, LevelEventType.LevelComplete })
            {
                Dispatch(type);
                Frames(1);
                // door is tested with Unity's bool conversion, which gives false once the object
                // is destroyed.
                counts.Add((door ? door.CurrentStateName : null, entering.CurrentCount, leaving.CurrentCount));
            }

            // Open to Ajar stays within the listed pair and does not count as leaving. Ajar to
            // Closed makes 1, and destruction from Ajar at LevelComplete makes 2. Entering counts
            // only the two arrivals at Open.
            Assert.Equal(new (string, int, int)[] { ("Open", 1, 0), ("Ajar", 1, 0), ("Closed", 1, 1), ("Open", 2, 1), ("Ajar", 2, 1), (null, 2, 2) }, counts);
        }
    }
}
