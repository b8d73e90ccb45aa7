/*
 * Area component that, once activation completes, gives its state's additional task costs to every
 * TaskCostModifierComponent the area affects and dispatches a Modified event. On deactivation it
 * clears those components' lists.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.LevelObject.Components.TaskCostModifier;
using Belmera.Utils.Singleton;

namespace Belmera.Game.LevelObject.Components.TaskCostModifierArea
{
    public class TaskCostModifierAreaComponent : AbstractAreaComponent<TaskCostModifierAreaComponentState, TaskCostModifierComponent>
    {
        protected override void OnActivationComplete()
        {
            base.OnActivationComplete();
            
            foreach (var component in AffectedComponents)
                component.Modify(CurrentState.AdditionalCosts);
            
            SceneSingleton<EventManager>.Instance.DispatchEvent(new TaskCostModifierAreaComponentEvent(TaskCostModifierAreaComponentEventType.Modified, this));
        }

        protected override void DeactivateCurrentState()
        {
            base.DeactivateCurrentState();

            // Clear empties each component's whole list, including costs another area added.
            foreach (var component in AffectedComponents)
                component.Clear();
        }
    }
}
