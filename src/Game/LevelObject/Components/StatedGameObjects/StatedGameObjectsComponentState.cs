/*
 * Serialized state listing the GameObjects that are active while this state is current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.StatedGameObjects
{
    [Serializable]
    public class StatedGameObjectsComponentState : BaseComponentState<StatedGameObjectsComponentStateType>
    {
        [SerializeField]
        private GameObject[] _gameObjects;

        public IEnumerable<GameObject> GameObjects => _gameObjects;
    }
}
