/*
 * Level object bonus that adds a speed modifier set in the inspector.
 */
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses.Speed
{
    public abstract class SpeedBonus : LevelObjectBonus
    {
        [SerializeField] private float _speedModifier;

        public float SpeedModifier => _speedModifier;
    }
}
