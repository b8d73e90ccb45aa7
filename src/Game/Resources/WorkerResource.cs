/*
 * A worker resource that also stands in for each worker resource in its list.
 */
using Belmera.Game.Level;
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.Resources
{
    [CreateAssetMenu(menuName = "Belmera/Resource/New worker resource")]
    public class WorkerResource : Resource
    {
        [SerializeField]
        private List<WorkerResource> _alsoCanActAs;

        public IEnumerable<WorkerResource> AlsoCanActAs
        {
            get { return _alsoCanActAs; }
        }

        public bool CanActAS(WorkerResource workerResource)
        {
            // True for itself or a direct list entry; entries' own lists are not followed.
            return workerResource == this || _alsoCanActAs.Contains(workerResource);
        }
    }
}
