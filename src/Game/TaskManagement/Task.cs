/*
 * Describes a task as an editor asset: a localized description, base costs, how its target is
 * chosen, and an optional follow-up task. Current costs are computed on demand. Every base cost,
 * plus any extra costs from the given object's TaskCostModifierComponent, is scaled by the product
 * of all cost-reduce bonuses that affect this task. A task is available when the level's resources
 * cover every one of those costs.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Localization;
using Belmera.Game.Bonuses;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.TaskCostModifier;
using Belmera.Utils.Singleton;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    [CreateAssetMenu(menuName = "Belmera/Task/New Task", fileName = "Task")]
    public class Task : ScriptableObject
    {
        [SerializeField]
        [LocalizationKey]
        private string _taskDescription;
        [SerializeField]
        private List<TaskCost> _taskCostsNew;
        [SerializeField]
        private Task _nextTask;
        
        [SerializeField]
        private TaskTargetType _targetType;
        /// <summary>
        /// These target fields are hidden from the default inspector.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private TagCollection _targetTags;
        [SerializeField]
        [HideInInspector]
        private int _targetPrefabId;
        [SerializeField]
        [HideInInspector]
        private int _targetInstanceId;

        /// <summary>
        /// A buffer reused by every GetCurrentCosts call. The returned sequence is this same list,
        /// so a later call overwrites earlier results. Being private without SerializeField, it is
        /// not saved with the asset.
        /// </summary>
        private List<TaskCost> _currentTaskCosts;

        #region Properties

        public List<TaskCost> TaskCostsNew
        {
            get => _taskCostsNew;
            set => _taskCostsNew = value;
        }
        public TaskTargetType TargetType => _targetType;
        public ITagCollection TargetTags => _targetTags;
        public int TargetInstanceId => _targetInstanceId;
        public int TargetPrefabId => _targetPrefabId;
        public string TaskDescription => _taskDescription;
        public Task NextTask => _nextTask;
        #endregion

        public IEnumerable<TaskCost> GetCurrentCosts(LevelObject.LevelObject targetLevelObject)
        {
            if (_currentTaskCosts == null)
            {
                _currentTaskCosts = new List<TaskCost>();
            }
            // Bonuses multiply: two affecting bonuses with modifiers 0.8 and 0.5 give 0.4. With
            // none, the seed of 1 leaves costs unchanged.
            var bonusCostModifier = SceneSingleton<Level.Level>.Instance.GetBonuses<TaskCostReduceBonus>()
                .Where(costReduceBonus => costReduceBonus.IsTaskAffected(this))
                .Aggregate(1f, (current, costReduceBonus) => current * costReduceBonus.CostModifier);
            _currentTaskCosts.Clear();
            foreach (var taskCost in _taskCostsNew)
            {
                // Each cost is copied with the scaled, rounded amount, so the asset's own list is
                // never altered.
                _currentTaskCosts.Add(new TaskCost(taskCost, bonusCostModifier));
            }

            // Extra costs come from whichever object is passed in; TaskInQueue and
            // TaskManager.AddTask pass the task's initiator.
            TaskCostModifierComponent taskCostModifierComponent = targetLevelObject.GetComponent<TaskCostModifierComponent>();
            if (taskCostModifierComponent == null) return _currentTaskCosts;
            foreach (var taskCost in taskCostModifierComponent.AdditionalTaskCosts)
            {
                _currentTaskCosts.Add(new TaskCost(taskCost, bonusCostModifier));
            }
            return _currentTaskCosts;
        }

        public bool IsTaskAvailable(LevelObject.LevelObject targetLevelObject)
        {
            // All returns true for an empty sequence, so a task with no costs is always available.
            return GetCurrentCosts(targetLevelObject).All(cost => cost.IsAvailable());
        }
    }
}
