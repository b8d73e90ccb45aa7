/*
 * Abstract asset that describes a level: its resources and restricted tasks are stored here, and
 * subclasses supply the groups of conditions. Start and Stop walk the same five groups in the same
 * order: win, loose, dialogs, tutorials, bonus triggers.
 */
using System.Collections.Generic;
using Belmera.Game.Resources;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.Level
{
	public abstract class LevelConfig : ScriptableObject
	{
		[SerializeField]
		private List<LimitedResourceValue> _onLevelResources;

		[SerializeField]
		private List<Task> _restrictedTasks;

		public List<LimitedResourceValue> OnLevelResources => _onLevelResources;

		public List<Task> RestrictedTasks => _restrictedTasks;

		public abstract bool ResourcesAreLimited { get; }

		public abstract IEnumerable<string> CheatResourcesNames { get; }

		public abstract IEnumerable<LevelCondition> WinConditions { get; }

		public abstract IEnumerable<LevelCondition> LooseConditions { get; }

		public abstract IEnumerable<LevelCondition> Dialogs { get; }

		public abstract IEnumerable<LevelCondition> Tutorials { get; }

		public abstract IEnumerable<LevelCondition> BonusTriggers { get; }

		/// <summary>
		/// For base LevelCondition objects, calling this twice is harmless, because StartListen
		/// skips conditions that already have a handler.
		/// </summary>
		public void Start()
		{
			foreach (LevelCondition winCondition in WinConditions)
			{
				winCondition.StartListen();
			}
			foreach (LevelCondition looseCondition in LooseConditions)
			{
				looseCondition.StartListen();
			}
			foreach (LevelCondition dialog in Dialogs)
			{
				dialog.StartListen();
			}
			foreach (LevelCondition tutorial in Tutorials)
			{
				tutorial.StartListen();
			}
			foreach (LevelCondition bonusTrigger in BonusTriggers)
			{
				bonusTrigger.StartListen();
			}
		}

		/// <summary>
		/// Each group is enumerated again here, so Stop reaches the started conditions only if the
		/// properties return the same objects each time.
		/// </summary>
		public void Stop()
		{
			foreach (LevelCondition winCondition in WinConditions)
			{
				winCondition.StopListen();
			}
			foreach (LevelCondition looseCondition in LooseConditions)
			{
				looseCondition.StopListen();
			}
			foreach (LevelCondition dialog in Dialogs)
			{
				dialog.StopListen();
			}
			foreach (LevelCondition tutorial in Tutorials)
			{
				tutorial.StopListen();
			}
			foreach (LevelCondition bonusTrigger in BonusTriggers)
			{
				bonusTrigger.StopListen();
			}
		}
	}
}
