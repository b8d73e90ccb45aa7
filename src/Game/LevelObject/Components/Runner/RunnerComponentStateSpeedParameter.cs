/*
 * Serializable pairing of a movement speed with a tag collection. RunnerComponent gives its agent
 * the speed of the first entry at startup.
 */
using System;
using Belmera.Utils.Tags;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Runner
{
    [Serializable]
    public class RunnerComponentStateSpeedParameter
    {
        [SerializeField]
        private float _speed;

        [SerializeField]
        [CoreTag]
        private TagCollection _tags;

        public float Speed => _speed;

        public TagCollection Tags => _tags;
    }
}
