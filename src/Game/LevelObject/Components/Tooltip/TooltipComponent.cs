/*
 * Level object component with no activation behaviour of its own; it exposes the current state so
 * callers can read its tooltip text and tags.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Tooltip
{
    [DisallowMultipleComponent]
    public class TooltipComponent : BaseComponent<TooltipComponentState, TooltipComponentStateType>
    {
        public TooltipComponentState GetCurrentState() => CurrentState;
        
        protected override void ActivateCurrentState()
        {            
        }

        protected override void OnActivationComplete()
        {
        }

        protected override void DeactivateCurrentState()
        {           
        }
    }
}
