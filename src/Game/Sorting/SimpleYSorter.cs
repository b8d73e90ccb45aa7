/*
 * Keeps a GameObject's child renderers in height-based drawing order. On wake it removes any
 * SortingGroup, caches every child renderer (inactive ones included) and moves them onto one
 * sorting layer. Each frame it then recomputes their sorting order from the world Y of a rotated
 * offset point. Renderers in the ignore list keep their own layer and order.
 */
using System.Linq;
using UnityEngine;
using Belmera.Common;
using Belmera.Utils;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace Belmera.Game.Sorting
{
    public class SimpleYSorter : MonoBehaviour
    {
        [SerializeField, SortingLayerSelection] private string _sortingLayer;
        [SerializeField, DraggablePoint(true, 0.1f)] private Vector3 _sortingPoint;
        [SerializeField] private bool _invertOrder;
        [SerializeField] private List<Renderer> _ignoreRenderers;

        private List<Renderer> _renderers;

        /// <summary>
        /// Кешируем и отключаем SortingGroup
        /// </summary>
        private void Awake()
        {
            SortingGroup sortingGroup = GetComponent<SortingGroup>();
            if (sortingGroup != null)
            {
                // Removed so that the renderers are ordered one by one rather than as a single
                // group.
                Destroy(sortingGroup);
            }

            _renderers = GetComponentsInChildren<Renderer>(true).ToList();
            SetSortingLayer();
        }

        private void SetSortingLayer()
        {
            foreach (Renderer spriteRenderer in _renderers)
            {
                if (!_ignoreRenderers.Contains(spriteRenderer))
                {
                    spriteRenderer.sortingLayerName = _sortingLayer;
                }
            }
        }

        private void Update()
        {
            for (int i = 0; i < _renderers.Count; i++)
            {
                var spriteRenderer = _renderers[i];
                if (!_ignoreRenderers.Contains(spriteRenderer))
                {
                    // Lower points draw on top. A world Y of 1.25 gives -125. Each renderer's list
                    // index (negated when inverted) is added so that siblings don't tie: index 2
                    // gives -123.
                    spriteRenderer.sortingOrder = Mathf.RoundToInt((transform.rotation * _sortingPoint + transform.position).y * -100) + i * (_invertOrder ? -1 : 1);
                }
            }
        }
    }
}
