/*
 * Switches the current state's listed GameObjects on when the state activates and off when it
 * deactivates, so each state enables its own set of objects.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.StatedGameObjects
{
    public class StatedGameObjectsComponent : BaseComponent<StatedGameObjectsComponentState, StatedGameObjectsComponentStateType>
    {
        protected override void ActivateCurrentState()
        {
            EnableCurrentStateGameObjects();            
        }

        protected override void OnActivationComplete()
        {
            
        }

        protected override void DeactivateCurrentState()
        {
            DisableCurrentStateGameObjects();
        }
        
        private void EnableCurrentStateGameObjects()
        {
            foreach (var gameObject in CurrentState.GameObjects)
            {
                gameObject.SetActive(true);
            }
        }   
        
        private void DisableCurrentStateGameObjects()
        {
            // Reads CurrentState when called, so it must run while the outgoing state is still
            // current.
            foreach (var gameObject in CurrentState.GameObjects)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
