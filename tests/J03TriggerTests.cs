using System.Collections.Generic;
using Belmera.Common.Triggers;
using Belmera.Game.Level;
using Xunit;

namespace Belmera.Tests
{
    public class J03TriggerTests : SceneTest
    {
        [Fact]
        public void J3_handler_counts_fitting_events_of_its_type_reports_update_then_completion_and_restarts_from_zero()
        {
            var reports = Record<TriggerHandlerEvent>();
            ITriggerHandler handler = Trigger<LevelTrigger>(LevelEventType.LevelComplete, 2).GetHandler();
            handler.Start();

            Events.DispatchEvent(new LevelEvent(LevelEventType.LevelComplete));
            Events.DispatchEvent(new LevelEvent(LevelEventType.LevelFailed));
            Assert.Equal(1, handler.CurrentCount);
            Assert.False(handler.IsComplete);
            Events.DispatchEvent(new LevelEvent(LevelEventType.LevelComplete));

            Assert.True(handler.IsComplete);
            Assert.Equal(new[] { TriggerHandlerEventType.TriggerHandlerUpdate, TriggerHandlerEventType.TriggerHandlerComplete },
                reports.ConvertAll(r => r.EventSubtype));
            Assert.All(reports, r => Assert.Same(handler, r.Target));

            handler.Start();
            Assert.Equal(0, handler.CurrentCount);
            handler.Stop();
            Events.DispatchEvent(new LevelEvent(LevelEventType.LevelComplete));
            Assert.Equal(0, handler.CurrentCount);
        }
    }
}
