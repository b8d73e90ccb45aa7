/*
 * Speed bonus asset type for work, adding nothing beyond SpeedBonus.
 */
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses.Speed
{
    [CreateAssetMenu(menuName = "Belmera/Bonus/Work speed bonus",
            fileName = "WorkSpeedBonus")]
    public class WorkSpeedBonus : SpeedBonus
    {
    }
}
