/*
 * Speed bonus asset type for resource value producers, adding nothing beyond SpeedBonus.
 */
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses.Speed
{
    [CreateAssetMenu(menuName = "Belmera/Bonus/Resource value producer speed bonus",
            fileName = "ResourceValueProducerSpeedBonus")]
    public class ResourceValueProducerSpeedBonus : SpeedBonus
    {
    }
}
