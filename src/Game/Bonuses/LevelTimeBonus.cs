/*
 * Bonus asset that only holds an inspector-set amount of bonus time.
 */
using UnityEngine;

namespace Belmera.Game.Bonuses
{
    [CreateAssetMenu(menuName = "Belmera/Bonus/Level time bonus")]
    public class LevelTimeBonus : Bonus
    {
        [SerializeField] private float _bonusTime;

        public float BonusTime => _bonusTime;
    }
}
