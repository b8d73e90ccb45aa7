/*
 * Holds extra task costs that area components push onto this level object, and exposes its
 * position as the point the area tests. Modify appends costs only while a state is current. Clear
 * and deactivation empty the list.
 */
using System.Collections.Generic;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.TaskManagement;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.TaskCostModifier
{
    public class TaskCostModifierComponent : BaseComponent<TaskCostModifierComponentState, TaskCostModifierComponentStateType>, IComponentAffectedByArea
    {
        private List<TaskCost> _additionalTaskCosts;
        
        /// <summary>
        /// Position tested by area components to decide whether this component is inside them.
        /// </summary>
        public Vector3 AffectedPoint => transform.position;

        public List<TaskCost> AdditionalTaskCosts => _additionalTaskCosts;

        protected override void Awake()
        {
            base.Awake();
            _additionalTaskCosts = new List<TaskCost>();
        }

        protected override void ActivateCurrentState()
        {
        }

        protected override void OnActivationComplete()
        {
        }
        
        protected override void DeactivateCurrentState()
        {
            _additionalTaskCosts.Clear();
        }
        
        public void Modify(IEnumerable<TaskCost> additionalTaskCosts)
        {
            if (CurrentState == null)
                return;

            // Calls accumulate, duplicates included: two areas adding two costs each leave four
            // entries.
            _additionalTaskCosts.AddRange(additionalTaskCosts);
        }

        public void Clear()
        {
            _additionalTaskCosts.Clear();
        }
    }
}
