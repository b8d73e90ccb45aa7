/*
 * Bonus asset that only holds an inspector-set speed modifier for level time.
 */
using UnityEngine;

namespace Belmera.Game.Bonuses
{
    [CreateAssetMenu(menuName = "Belmera/Bonus/Level time speed bonus")]    
    public class LevelTimeSpeedBonus : Bonus
    {
        [SerializeField] private float _speedModifier;
        
        public float SpeedModifier => _speedModifier;
    }
}
