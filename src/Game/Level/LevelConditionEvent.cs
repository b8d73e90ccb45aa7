using Belmera.Common.Events;

namespace Belmera.Game.Level
{
	public class LevelConditionEvent : BaseEvent<LevelConditionEventType, LevelCondition>
	{
		/// <summary>
		/// Pairs the condition concerned with the subtype describing the event.
		/// </summary>
		public LevelConditionEvent(LevelConditionEventType eventSubtype, LevelCondition target)
		{
			base.EventSubtype = eventSubtype;
			base.Target = target;
		}
	}
}
