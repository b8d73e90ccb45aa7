/*
 * Adjusts the level's resource limits by the state's list of resource amounts when the state
 * activates. Only the OnlyWhenActive state takes the adjustment back on deactivation. For any
 * other state type the change stays on the level.
 */
using Belmera.Utils.Singleton;

namespace Belmera.Game.LevelObject.Components.LevelResourceLimitModifier
{
    public class LevelResourceLimitModifierComponent : BaseComponent<
        LevelResourceLimitModifierComponentState,
        LevelResourceLimitModifierComponentStateType
    >
    {
        protected override void ActivateCurrentState()
        {
            foreach (Resources.ResourceValue resourceValue in CurrentState.ResourceLimitsModifiers)
            {
                // The cast drops any fraction of Count; for example, 2.7 becomes 2.
                SceneSingleton<Level.Level>.Instance.ModifyResourceLimit(resourceValue.Resource, (int)resourceValue.Count);
            }
        }

        protected override void OnActivationComplete()
        {
        }

        protected override void DeactivateCurrentState()
        {
            if (CurrentState.StateType != LevelResourceLimitModifierComponentStateType.OnlyWhenActive)
            {
                return;
            }

            foreach (Resources.ResourceValue resourceValue in CurrentState.ResourceLimitsModifiers)
            {
                // Uses the same cast as activation, so the amount removed equals the amount added.
                SceneSingleton<Level.Level>.Instance.ModifyResourceLimit(resourceValue.Resource, -1 * (int)resourceValue.Count);
            }
        }
    }
}
