/*
 * Serializable component state holding the list of UI element placements, set in the inspector,
 * that the positions component loads on activation.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.UIElementsPositions {
    [System.Serializable]
    public class UIElementsPositionsComponentState : BaseComponentState<UIElementsPositionsComponentStateType> {
        [SerializeField] private List<UIElementPosition> _elementsPositions;

        public List<UIElementPosition> ElementsPositions => _elementsPositions;
    }
}
