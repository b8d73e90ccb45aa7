using UnityEngine;

namespace Belmera.Game.LevelObject.Components.WaypointSeeker
{
    public class WaypointSeekerComponent : BaseComponent<WaypointSeekerComponentState, WaypointSeekerComponentStateType>
    {
                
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
