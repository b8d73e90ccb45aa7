/*
 * Serializable worker state naming the resource this worker counts as in the level's totals.
 */
using Belmera.Game.Resources;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.Worker {
    [System.Serializable]
    public class WorkerComponentState : BaseComponentState<WorkerComponentStateType> {
        [SerializeField] private Resource _resource;

        public Resource Resource => _resource;
    }
}
