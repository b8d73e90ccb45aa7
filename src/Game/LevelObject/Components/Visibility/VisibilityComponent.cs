/*
 * Decides whether a level object is visible, based on the visibility areas currently covering it.
 * Areas register and unregister through AddArea and RemoveArea. Each change recomputes visibility
 * and dispatches a Visible or Hidden event, but only when the result flips. Activating a state
 * clears the set of areas, and the object starts out visible.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject.Components.Common.Areas;
using Belmera.Game.LevelObject.Components.VisibilityArea;
using Belmera.Utils.Singleton;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.Visibility {
    public class VisibilityComponent : BaseComponent<VisibilityComponentState, VisibilityComponentStateType>, IComponentAffectedByArea {
        /// <summary>
        /// Set to true in Awake; after that only RefreshVisibility changes it.
        /// </summary>
        private bool _visible;

        private HashSet<VisibilityAreaComponent> _visibilityAreas;

        public bool Visible => _visible;
        /// <summary>
        /// The point exposed through IComponentAffectedByArea: the transform's world position.
        /// </summary>
        public Vector3 AffectedPoint => transform.position;


        protected override void Awake() {
            base.Awake();

            _visibilityAreas = new HashSet<VisibilityAreaComponent>();
            _visible = true;
        }

        protected override void ActivateCurrentState() {
            // Drops areas recorded under the previous state; _visible keeps its last value until
            // the next refresh.
            _visibilityAreas.Clear();
        }
        protected override void OnActivationComplete() {
        }
        protected override void DeactivateCurrentState() {
        }


        public void AddArea(VisibilityAreaComponent visibilityAreaComponent) {
            _visibilityAreas.Add(visibilityAreaComponent);
            RefreshVisibility();
        }

        public void RemoveArea(VisibilityAreaComponent visibilityAreaComponent) {
            _visibilityAreas.Remove(visibilityAreaComponent);
            RefreshVisibility();
        }


        private void RefreshVisibility() {
            // With no state, the area set is still updated, but visibility is not recomputed.
            if (CurrentState == null) {
                return;
            }

            bool resultVisibility;
            // Visible when no area covers the object or at least one covering area has the Show
            // effect. E.g. areas {Show, any other} give visible; areas with no Show among them
            // give hidden.
            if (CurrentState.StateType == VisibilityComponentStateType.HiddenIfFullyInInvisibleAreas) {
                resultVisibility = _visibilityAreas.Count == 0
                                   || _visibilityAreas.Any(area => area.VisibilityAreaEffect == VisibilityAreaEffect.Show);
            } else {
                // Any other state type is unsupported and throws.
                throw new ArgumentOutOfRangeException();
            }

            // No event when the result is unchanged, so repeated area updates do not re-notify
            // listeners.
            if (_visible == resultVisibility) {
                return;
            }

            _visible = resultVisibility;
            SceneSingleton<EventManager>.Instance.DispatchEvent(
                new VisibilityComponentEvent(_visible
                    ? VisibilityComponentEventType.Visible
                    : VisibilityComponentEventType.Hidden, this));
        }
    }
}
