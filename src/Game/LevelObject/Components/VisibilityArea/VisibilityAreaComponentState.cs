/*
 * Area state that adds the inspector-set visibility effect, which visibility components read to
 * decide whether this area shows them.
 */
using Belmera.Game.LevelObject.Components.Common.Areas;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.VisibilityArea {
    [System.Serializable]
    public class VisibilityAreaComponentState : AbstractAreaComponentState {
        [SerializeField] private VisibilityAreaEffect _visibilityAreaEffect;

        public VisibilityAreaEffect VisibilityAreaEffect => _visibilityAreaEffect;
    }
}
