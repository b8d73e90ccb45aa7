/*
 * Checks level conditions. The level completes only after every win condition completes, and a
 * loose condition fails the level. A cancelable tutorial condition reports its cancellation and
 * can complete again. On builds a condition from a LevelTrigger on one level event type.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Game.Level;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J05LevelConditionTests : SceneTest
    {
        private static LevelCondition On(LevelEventType eventType) => Condition(Trigger<LevelTrigger>(eventType));

        [Fact]
        public void J5_level_completes_only_once_all_win_conditions_are_complete()
        {
            LevelCondition started = On(LevelEventType.LevelStarted), paused = On(LevelEventType.LevelPaused);
            SimpleLevel level = NewLevel(Config().Set("_winConditions", new List<LevelCondition> { started, paused }));
            level.IgnoreMouse = true;
            var reports = Record<LevelEvent>();

            // Setting Started dispatches LevelStarted, which completes the first condition but not
            // the level.
            level.Started = true;
            Assert.True(started.IsComplete);
            Assert.False(level.Complete);
            level.Paused = true;
            Assert.True(level.Complete);
            // LevelComplete follows the two level events once the second condition completes.
            Assert.Equal(new[] { LevelEventType.LevelStarted, LevelEventType.LevelPaused, LevelEventType.LevelComplete }, reports.Select(r => r.EventSubtype));
        }

        [Fact]
        public void A_loose_condition_fails_the_level_and_a_tutorial_cancelled_after_completing_reports_it_and_completes_again()
        {
            // The tutorial completes on LevelPaused and is cancelled on LevelUnpaused.
            var tutorial = Data<CancelableLevelCondition>(("_trigger", Trigger<LevelTrigger>(LevelEventType.LevelPaused)),
                ("_cancelTrigger", Trigger<LevelTrigger>(LevelEventType.LevelUnpaused)));
            SimpleLevel level = NewLevel(Config().Set("_tutorials", new List<CancelableLevelCondition> { tutorial })
                .Set("_looseConditions", new List<LevelCondition> { On(LevelEventType.LevelStarted) }));
            level.IgnoreMouse = true;
            var levelReports = Record<LevelEvent>();
            var reports = Record<LevelConditionEvent>();

            level.Paused = false;
            level.Paused = true;
            level.Paused = true;
            level.Paused = false;
            level.Paused = true;
            // The opening false and the repeated true add no such reports: exactly complete,
            // cancel and complete are expected, for pause, unpause and pause.
            Assert.Equal(new[] { LevelConditionEventType.Complete, LevelConditionEventType.CancelComplete, LevelConditionEventType.Complete },
                reports.Where(r => r.Target == tutorial && r.EventSubtype != LevelConditionEventType.Update).Select(r => r.EventSubtype));
            Assert.True(tutorial.IsComplete);
            // Pausing and unpausing leave the loose condition alone, since it waits for
            // LevelStarted.
            Assert.DoesNotContain(levelReports, r => r.EventSubtype == LevelEventType.LevelFailed);

            level.Started = true;
            Assert.Equal(LevelEventType.LevelFailed, levelReports.Last().EventSubtype);
            // Meeting the loose condition makes LevelFailed the last level event, and Complete
            // then also reads true.
            Assert.True(level.Complete);
        }
    }
}
