/*
 * Looks up the placement settings for UI element prefabs, keyed by prefab. When a state activates,
 * its list of element positions is loaded into a dictionary. Deactivation empties the dictionary,
 * so lookups only find entries of the active state.
 */
using System.Collections.Generic;
using Belmera.Utils;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.UIElementsPositions {
    [DisallowMultipleComponent]
    public class UIElementsPositionsComponent : BaseComponent<UIElementsPositionsComponentState, UIElementsPositionsComponentStateType> {
        private Dictionary<GameObject, UIElementPosition> _activeElementPositions;


        protected override void Awake() {
            base.Awake();

            _activeElementPositions = new Dictionary<GameObject, UIElementPosition>();
        }

        protected override void ActivateCurrentState() {
            foreach (UIElementPosition elementPosition in CurrentState.ElementsPositions) {
                // Dictionary.Add throws if two entries in the state share a prefab, or if an
                // entry's prefab is null.
                _activeElementPositions.Add(elementPosition.ElementPrefab, elementPosition);
            }
        }
        protected override void OnActivationComplete() {
        }
        protected override void DeactivateCurrentState() {
            _activeElementPositions.Clear();
        }
        

        /// <summary>
        /// Returns null instead of throwing when the prefab has no entry, which includes any time
        /// no state is active.
        /// </summary>
        public UIElementPosition GetUIElementPositionFor(GameObject elementPrefab) {
            if (_activeElementPositions.ContainsKey(elementPrefab)) {
                return _activeElementPositions[elementPrefab];
            }

            return null;
        }
    }
}
