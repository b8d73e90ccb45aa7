using UnityEngine;

namespace Belmera.Game.LevelObject.Components.StatedGameObjects
{
    public class StatedGameObjectsComponent : BaseComponent<StatedGameObjectsComponentState, StatedGameObjectsComponentStateType>
    {
        protected override void ActivateCurrentState()
        {
            AddCurrentStatePoints();            
        }

        protected override void OnActivationComplete()
        {
            
        }

        protected override void DeactivateCurrentState()
        {
            RemoveCurrentStatePoints();
        }
        
        private void AddCurrentStatePoints()
        {
            foreach (var gameObject in CurrentState.GameObjects)
            {
                gameObject.SetActive(true);
            }
        }   
        
        private void RemoveCurrentStatePoints()
        {
            foreach (var gameObject in CurrentState.GameObjects)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
