/*
 * Pairs a resource with a required amount, and checks that amount against the level's current
 * stock of that resource.
 */
using System;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.TaskManagement
{
    [Serializable]
    public class TaskCost
    {
        #region Variables
        [SerializeField]
        private Resource _resource;
        [SerializeField]
        private int _resourceCount;
        #endregion

        #region Properties
        public Resource Resource
        {
            get => _resource;
            set => _resource = value;
        }

        public int ResourceCount
        {
            get => _resourceCount;
            set => _resourceCount = value;
        }
        #endregion

        public TaskCost(TaskCost taskCost)
        {
            _resource = taskCost._resource;
            _resourceCount = taskCost._resourceCount;
        }

        public TaskCost(Resource resource, int resourceCount)
        {
            _resource = resource;
            _resourceCount = resourceCount;
        }
        
        public TaskCost(TaskCost taskCost, float costModifier)
        {
            _resource = taskCost._resource;
            // The scaled amount is rounded to the nearest integer. For example, 5 at modifier 0.5
            // is 2.5, which Mathf.RoundToInt rounds to the even neighbour, 2.
            _resourceCount = Mathf.RoundToInt(taskCost._resourceCount * costModifier);
        }

        public bool IsAvailable()
        {
            // Available when the level holds at least the required count of this resource.
            return _resourceCount <= SceneSingleton<Level.Level>.Instance.GetResourceCount(_resource);
        }
    }
}
