/*
 * Bonus asset that carries a freeze type and a resource list; a resource is affected only if it is
 * listed, so an empty list affects none.
 */
using System.Collections.Generic;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using UnityEngine;

namespace Belmera.Game.Bonuses
{
    [CreateAssetMenu(menuName = "Belmera/Bonus/Level resource freeze bonus")]
    public class LevelResourceFreezeBonus : Bonus
    {
        [SerializeField] private LevelResourceFreezeBonusType _freezeBonusType;
        [SerializeField] private List<Resource> _affectedResources;

        public LevelResourceFreezeBonusType FreezeBonusType => _freezeBonusType;

        public bool IsResourceAffected(Resource resource)
        {
            return _affectedResources.Contains(resource);
        }
    }
}
