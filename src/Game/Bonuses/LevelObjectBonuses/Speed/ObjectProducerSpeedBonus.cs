/*
 * Speed bonus asset type for object producers, adding nothing beyond SpeedBonus.
 */
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses.Speed
{
    [CreateAssetMenu(menuName = "Belmera/Bonus/Object producer speed bonus",
            fileName = "ObjectProducerSpeedBonus")]
    public class ObjectProducerSpeedBonus : SpeedBonus
    {
    }
}
