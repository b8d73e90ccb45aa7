/*
 * Applies a visibility effect to the visibility components inside its areas. Whenever the base
 * area component reports changed areas, it removes itself from components no longer affected and
 * adds itself to every currently affected one. _lastAffectedComponents keeps the record of where
 * it is attached. It dispatches Activate once activation completes, and on deactivation it
 * detaches from each recorded component and dispatches the deactivation event.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.LevelObject.Components.Visibility;
using Belmera.Utils.Singleton;
using System.Collections.Generic;
using System.Linq;


namespace Belmera.Game.LevelObject.Components.VisibilityArea {
    public class VisibilityAreaComponent : AbstractAreaComponent<VisibilityAreaComponentState, VisibilityComponent> {
        /// <summary>
        /// Components this area was last added to; needed to undo the effect when they leave or the
        /// area deactivates.
        /// </summary>
        private HashSet<VisibilityComponent> _lastAffectedComponents;

        public VisibilityAreaEffect VisibilityAreaEffect => CurrentState.VisibilityAreaEffect;
        public IEnumerable<Area> areas => CurrentState.Areas;


        protected override void Awake() {
            base.Awake();
            _lastAffectedComponents = new HashSet<VisibilityComponent>();
        }

        protected override void OnActivationComplete() {
            base.OnActivationComplete();

            SceneSingleton<EventManager>.Instance.DispatchEvent(new VisibilityAreComponentEvent(VisibilityAreComponentEventType.Activate, this));
        }
        protected override void DeactivateCurrentState() {
            base.DeactivateCurrentState();
            foreach (VisibilityComponent component in _lastAffectedComponents) {
                component.RemoveArea(this);
            }
            
            // Instance? skips the event when no event manager instance exists.
            SceneSingleton<EventManager>.Instance?.DispatchEvent(new VisibilityAreComponentEvent(VisibilityAreComponentEventType.Diactivate, this));
        }

        protected override void OnAreasChanged() {
            base.OnAreasChanged();
            UpdateAffectedObjects();
        }


        private void UpdateAffectedObjects() {
            // After ExceptWith the set holds only components that are no longer affected. E.g.
            // last {A, B} and now {B, C} leaves {A}, which then has the area removed.
            _lastAffectedComponents.ExceptWith(AffectedComponents);
            foreach (VisibilityComponent component in _lastAffectedComponents.ToList()) {
                component.RemoveArea(this);
            }
            // The set is then rebuilt as {B, C}. Re-adding B is harmless, because
            // VisibilityComponent keeps areas in a set and dispatches an event only when
            // visibility changes.
            _lastAffectedComponents.Clear();
            _lastAffectedComponents.UnionWith(AffectedComponents);

            foreach (VisibilityComponent component in _lastAffectedComponents.ToList()) {
                component.AddArea(this);
            }
        }
    }
}
