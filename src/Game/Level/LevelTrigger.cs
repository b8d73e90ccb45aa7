/*
 * Trigger asset for level events that adds no check of its own to the events it is given.
 */
using Belmera.Common.Triggers;
using UnityEngine;

namespace Belmera.Game.Level
{
	[CreateAssetMenu(menuName = "Belmera/Trigger/Level trigger")]
	public class LevelTrigger : Trigger<LevelEvent, LevelEventType, Level>
	{
		public override bool EventFitsConditions(LevelEvent triggerEvent, TriggerHandler<LevelEvent, LevelEventType, Level> triggerHandler)
		{
			return true;
		}
	}
}
