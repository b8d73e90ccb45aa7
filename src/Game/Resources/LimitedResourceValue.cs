/*
 * Adds a serialized integer resource limit, editable in the inspector, on top of the base resource
 * value.
 */
using System;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Belmera.Game.Resources
{
    [Serializable]
    public class LimitedResourceValue : ResourceValue
    {
        [SerializeField]
        private int _resourceLimit;

        public int ResourceLimit
        {
            get => _resourceLimit;
            set => _resourceLimit = value;
        }
    }
}
