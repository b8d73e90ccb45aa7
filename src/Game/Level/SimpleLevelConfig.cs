using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.Level
{
	[CreateAssetMenu(menuName = "Belmera/Level/Simple level config")]
	public class SimpleLevelConfig : LevelConfig
	{
		[SerializeField]
		private bool _resourcesAreLimited;

		[SerializeField]
		private List<string> _cheatResourcesNames;

		[SerializeField]
		private List<LevelCondition> _winConditions;

		[SerializeField]
		private List<LevelCondition> _looseConditions;

		[SerializeField]
		private List<LevelCondition> _dialogs;

		[SerializeField]
		private List<CancelableLevelCondition> _tutorials;

		[SerializeField]
		private List<LevelCondition> _bonusTriggers;

		public override bool ResourcesAreLimited => _resourcesAreLimited;

		public override IEnumerable<string> CheatResourcesNames => _cheatResourcesNames;

		/// <summary>
		/// The level completes only when all of these are complete.
		/// </summary>
		public override IEnumerable<LevelCondition> WinConditions => _winConditions;

		/// <summary>
		/// Any one of these completing fails the level.
		/// </summary>
		public override IEnumerable<LevelCondition> LooseConditions => _looseConditions;

		public override IEnumerable<LevelCondition> Dialogs => _dialogs;

		/// <summary>
		/// The CancelableLevelCondition list is exposed as LevelCondition through IEnumerable
		/// covariance.
		/// </summary>
		public override IEnumerable<LevelCondition> Tutorials => _tutorials;

		public override IEnumerable<LevelCondition> BonusTriggers => _bonusTriggers;
	}
}
