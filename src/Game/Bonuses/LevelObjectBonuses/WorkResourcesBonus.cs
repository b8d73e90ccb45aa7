/*
 * Level object bonus asset that holds a resource count modifier, set in the inspector, for its
 * affected objects.
 */
using Belmera.Game.Resources;
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses
{
    [CreateAssetMenu(menuName = "Belmera/Bonus/WorkResourcesBonus", fileName = "WorkResourcesBonus")]
    public class WorkResourcesBonus : LevelObjectBonus
    {
        [SerializeField] private float _resourceCountModifier;

        public float ResourceCountModifier => _resourceCountModifier;
    }
}
