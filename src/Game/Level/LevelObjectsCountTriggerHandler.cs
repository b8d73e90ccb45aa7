/*
 * Handler for level object count triggers that adds no behaviour of its own. It sets the needed
 * count, event type and trigger on the base handler.
 */
using Belmera.Common.Triggers;
using Belmera.Game.LevelObject;

namespace Belmera.Game.Level
{
	public class LevelObjectsCountTriggerHandler : TriggerHandler<LevelObjectEvent, LevelObjectEventType, LevelObject.LevelObject>
	{
		public LevelObjectsCountTriggerHandler(int neededCount, LevelObjectEventType eventType, Trigger<LevelObjectEvent, LevelObjectEventType, LevelObject.LevelObject> trigger)
			: base(neededCount, eventType, trigger)
		{
			base.NeededCount = neededCount;
			base.EventType = eventType;
			base.Trigger = trigger;
		}
	}
}
