/*
 * Serializable work settings: a duration, a worker count, and a list with the resources each
 * worker receives. GetResourcesForWorker returns one worker's resources, scaled by a modifier.
 * GetAllResourcesForWorkers returns the combined set across all workers, built on first use and
 * cached.
 */
using System;
using System.Collections.Generic;
using Belmera.Game.Resources;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.Work {
    [Serializable]
    public class WorkComponentState : BaseComponentState<WorkStateType> {
        [SerializeField] private float _workTime;
        [SerializeField] private List<ResourcesForWorker> _resourceValuesForWorkers;
        [SerializeField] private int _workersCount;

        /// <summary>
        /// Lazy cache filled by the first GetAllResourcesForWorkers call; once built, later changes
        /// to the per-worker lists are not reflected.
        /// </summary>
        private HashSet<ResourceValue> _allResourcesForWorkers;

        public float WorkTime => _workTime;
        public int WorkersCount => _workersCount;


        /// <summary>
        /// Callers can check this first, because the other methods dereference the list without a
        /// null check.
        /// </summary>
        public bool HasResourcesForWorkers() {
            return _resourceValuesForWorkers != null && _resourceValuesForWorkers.Count > 0;
        }

        public IEnumerable<ResourceValue> GetResourcesForWorker(int workerIndex, float resourceCountModifier) {
            // An index past the end returns null rather than throwing; a negative index still
            // throws from the list indexer.
            if (_resourceValuesForWorkers.Count <= workerIndex) {
                return null;
            }

            // A modifier of 1 (within float.Epsilon) returns the serialized list itself rather
            // than a new list.
            if (Math.Abs(resourceCountModifier - 1) < float.Epsilon) {
                return _resourceValuesForWorkers[workerIndex].ResourceValues;
            }

            // Any other modifier builds new values with scaled counts. E.g. count 4 with modifier
            // 1.5 gives 6.
            var resultResourceValues = new List<ResourceValue>();
            foreach (var resourceValue in _resourceValuesForWorkers[workerIndex].ResourceValues) {
                var resultResourceValue = new ResourceValue {
                    Resource = resourceValue.Resource,
                    Count = resourceValue.Count * resourceCountModifier
                };
                resultResourceValues.Add(resultResourceValue);
            }

            return resultResourceValues;
        }

        public IEnumerable<ResourceValue> GetAllResourcesForWorkers() {
            if (_allResourcesForWorkers != null) {
                return _allResourcesForWorkers;
            }

            // UnionWith keeps one of each value that compares equal under ResourceValue's
            // equality, so equal entries across workers appear once.
            _allResourcesForWorkers = new HashSet<ResourceValue>();
            foreach (var workerResources in _resourceValuesForWorkers) {
                _allResourcesForWorkers.UnionWith(workerResources.ResourceValues);
            }

            return _allResourcesForWorkers;
        }

        [Serializable]
        private class ResourcesForWorker {
            [SerializeField] private List<ResourceValue> _resourceValues;

            public List<ResourceValue> ResourceValues => _resourceValues;
        }
    }
}
