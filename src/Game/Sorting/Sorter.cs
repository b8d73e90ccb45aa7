/*
 * Orders the renderers of every registered SortablePart. A coroutine, started only in play mode,
 * reruns the ordering every 0.1 seconds until the sorter is destroyed. Each pass repeatedly picks
 * the remaining part that compares lowest, gives its renderers consecutive sorting orders starting
 * at 0, and removes it. Parts therefore go from highest Y to lowest, and the lower ones draw on
 * top.
 */
using System.Collections;
using System.Collections.Generic;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.Sorting
{
    public class Sorter : SceneSingleton<Sorter>
    {
        private Coroutine            _updateCoroutine;
        private List<SortablePart> _sortableParts;
        protected override void Init ()
        {
            _sortableParts = new List<SortablePart>();
            // The list is still created in edit mode so that register and unregister calls work,
            // but no sorting loop runs there.
            if(!Application.isPlaying) return;
            _updateCoroutine = StartCoroutine(SortLevelObjects());
        }
		
        protected override void OnDestroy ()
        {
            base.OnDestroy();
            if(_updateCoroutine != null)
				StopCoroutine(_updateCoroutine);
        }

        public void AddSortablePart(SortablePart sortablePart)
        {
            if(!_sortableParts.Contains(sortablePart))
                _sortableParts.Add(sortablePart);
        }

        public void RemoveSortablePart(SortablePart sortablePart)
        {
            if(_sortableParts.Contains(sortablePart))
                _sortableParts.Remove(sortablePart);
        }
        
        private IEnumerator SortLevelObjects()
        {
            // Hot loop
            var wait = new WaitForSeconds(0.1f);
            while (true)
            {
                RefreshSorting();
                yield return wait;
            }

            // ReSharper disable once IteratorNeverReturns
        }

        private void RefreshSorting()
        {
            // Works on a copy so the registered list stays intact. Picking the minimum each round
            // makes a pass quadratic in the number of parts.
            var remainParts = new List<SortablePart>(_sortableParts);
            int sortOrder = 0;
            while (remainParts.Count > 0)
            {
                var first = remainParts[0];
                foreach (var part in remainParts)
                {
                    if (part.CompareTo(first) < 0)
                    {
                        first = part;
                    }
                }
                
                // An inactive part is still picked and removed but gets no orders, so numbering
                // stays contiguous. Example: active parts at Y 3 and Y 1 with two renderers each
                // get orders 0,1 and 2,3.
                if (first.isActiveAndEnabled)
                {
                    foreach (var renderer in first.AffectedRenderers)
                    {
                        renderer.sortingOrder = sortOrder;
                        ++sortOrder;
                    }
                }
                remainParts.Remove(first);
            }
        }
    }
}
