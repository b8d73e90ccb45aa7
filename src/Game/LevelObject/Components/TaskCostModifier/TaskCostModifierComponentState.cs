/*
 * Serialized state with no fields beyond those inherited from the base state.
 */
using System;

namespace Belmera.Game.LevelObject.Components.TaskCostModifier
{
    [Serializable]
    public class TaskCostModifierComponentState : BaseComponentState<TaskCostModifierComponentStateType>
    {
    }
}
