/*
 * Serializable list of state names; Contains is an exact, case-sensitive string match against it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable CheckNamespace

namespace Belmera.Game.LevelObject
{
    [Serializable]
    public class LevelObjectStatesList
    {
        [SerializeField] private List<string> _levelObjectStateNames;

        public bool Contains(string value)
        {
            return _levelObjectStateNames.Contains(value);
        }
    }
}
