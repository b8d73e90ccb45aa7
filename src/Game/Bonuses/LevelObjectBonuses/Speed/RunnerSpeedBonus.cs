/*
 * Speed bonus asset type for runners, adding nothing beyond SpeedBonus.
 */
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses.Speed
{
    [CreateAssetMenu(menuName = "Belmera/Bonus/Runner speed bonus",
            fileName = "RunnerSpeedBonus")]
    public class RunnerSpeedBonus : SpeedBonus
    {
    }
}
