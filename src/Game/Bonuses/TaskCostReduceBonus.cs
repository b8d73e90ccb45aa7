/*
 * Bonus asset with a cost modifier and the tasks it applies to. A task is affected only if it is
 * listed, so an empty list affects none.
 */
using System.Collections.Generic;
using Belmera.Game.TaskManagement;
using UnityEngine;

namespace Belmera.Game.Bonuses
{
    [CreateAssetMenu(menuName = "Belmera/Bonus/Task cost reduce bonus")]    
    public class TaskCostReduceBonus : Bonus
    {
        [SerializeField] private float _costModifier;
        [SerializeField] private List<Task> _affectedTasks;

        public float CostModifier => _costModifier;

        public bool IsTaskAffected(Task task)
        {
            return _affectedTasks.Contains(task);
        }
    }
}
