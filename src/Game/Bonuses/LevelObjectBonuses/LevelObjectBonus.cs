/*
 * Bonus limited to the level objects matched by any of its AffectedLevelObject entries; an empty
 * list matches no object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses
{
    public abstract class LevelObjectBonus : Bonus
    {
        [SerializeField] private List<AffectedLevelObject> _affectedLevelObjects;
        
        public bool IsLevelObjectAffected(LevelObject.LevelObject levelObject)
        {
            return _affectedLevelObjects.Any(affectedLevelObject =>
                    affectedLevelObject.IsLevelObjectAffected(levelObject));
        }
    }
}
