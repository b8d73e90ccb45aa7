/*
 * Bonus activator state that lists the bonus assets to activate when this state becomes current.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.BonusActivator
{
    [System.Serializable]
    public class BonusActivatorComponentState : BaseComponentState<BonusActivatorComponentStateType>
    {
        [SerializeField] private List<Bonuses.Bonus> _bonuses;

        public IEnumerable<Bonuses.Bonus> Bonuses => _bonuses;
    }
}
