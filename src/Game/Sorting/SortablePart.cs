/*
 * Marks an object whose "LevelObjects"-layer renderers are ordered by the scene's Sorter. It
 * registers with the Sorter when enabled and unregisters when disabled. It compares itself with
 * other parts by world Y, so that higher objects sort first. On wake it collects only the
 * renderers whose nearest SortablePart ancestor is itself, so nested parts do not claim each
 * other's renderers.
 */
using System;
using System.Collections.Generic;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.Sorting
{
    public class SortablePart : MonoBehaviour, IComparable<SortablePart>
    {
         [SerializeField] private List<Vector3> _corners;

         public List<Vector3> Corners
         {
             get => _corners;
             set
             {
                 // The corner list can be replaced only outside play mode; at runtime the setter
                 // ignores the value.
                 if(!Application.isPlaying) _corners = value;
             }
         }
         
        private Vector3 LeftCorner => transform.TransformPoint (_corners[0]);
        private Vector3 DownCorner => transform.TransformPoint (_corners[2]);
        private Vector3 RightCorner => transform.TransformPoint (_corners[3]);
        private Vector3 UpCorner => transform.TransformPoint (_corners[1]);
        
        public List<Renderer> AffectedRenderers { get; private set; }
        
        public int CompareTo(SortablePart other)
        {
            if (this == other) return 0;
            const int result = 1;

            // A higher part returns -1 and sorts earlier. Equal heights also return -1, so each of
            // two distinct parts at the same Y compares as the smaller.
            if (transform.position.y < other.transform.position.y) return result;
            if (transform.position.y > other.transform.position.y) return -1 * result;
            return -1 * result;
        }
        
        private void Awake()
        {
            AffectedRenderers = new List<Renderer>();
            foreach (var childRenderer in GetComponentsInChildren<Renderer>(true))
            {
                if(childRenderer.sortingLayerName != "LevelObjects") continue;
                // GetComponentInParent checks the renderer's own object first, so a renderer under
                // a nested SortablePart belongs to that nested part.
                if (childRenderer.gameObject.GetComponentInParent<SortablePart>() != this) continue;
                AffectedRenderers.Add(childRenderer);        
            }
        }

        private void OnEnable()
        {
            SceneSingleton<Sorter>.Instance.AddSortablePart(this);
        }

        private void OnDisable()
        {
            // Skipped when no Sorter instance exists.
            if (SceneSingleton<Sorter>.Instance == null) return;
            SceneSingleton<Sorter>.Instance.RemoveSortablePart(this);
        }
    }
}
