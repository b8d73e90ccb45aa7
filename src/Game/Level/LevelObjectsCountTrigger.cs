/*
 * Trigger asset that checks how many level objects in the current Level match a tag set, using a
 * configured comparison. It creates its own handler type.
 */
using Belmera.Common.Triggers;
using Belmera.Game.LevelObject;
using Belmera.Utils;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.Level
{
	[CreateAssetMenu(menuName = "Belmera/Trigger/Level objects count trigger")]
	public class LevelObjectsCountTrigger : Trigger<LevelObjectEvent, LevelObjectEventType, LevelObject.LevelObject>
	{
		[SerializeField]
		private TagCollection _tagCollection;

		[SerializeField]
		private ValueComparer _levelObjectCount;

		public override ITriggerHandler GetHandler()
		{
			return new LevelObjectsCountTriggerHandler(base.NeededCount, base.EventType, this);
		}

		public override bool EventFitsConditions(LevelObjectEvent triggerEvent, TriggerHandler<LevelObjectEvent, LevelObjectEventType, LevelObject.LevelObject> triggerHandler)
		{
			// With no Level in the scene, no event can fit.
			if (SceneSingleton<Level>.Instance == null)
			{
				return false;
			}
			// A null event passes the subtype check, so only the count decides. Otherwise only
			// Enabled and Disabled events lead to a recount.
			return (triggerEvent == null || triggerEvent.EventSubtype == LevelObjectEventType.Disabled || triggerEvent.EventSubtype == LevelObjectEventType.Enabled) && _levelObjectCount.IsValidValue(SceneSingleton<Level>.Instance.GetLevelObjectsCountByTags(_tagCollection));
		}
	}
}
