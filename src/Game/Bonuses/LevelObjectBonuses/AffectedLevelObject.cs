/*
 * Serializable rule that matches a level object against a configured target object and a list of
 * that target's states.
 */
using System;
using Belmera.Game.LevelObject;
using UnityEngine;

namespace Belmera.Game.Bonuses.LevelObjectBonuses
{
    [Serializable]
    public class AffectedLevelObject
    {
        [SerializeField] private GameObject _targetGameObject;
        [SerializeField] [StatesListSelector("_targetGameObject")] private LevelObjectStatesList _levelObjectStatesList;

        private LevelObject.LevelObject _targetLevelObject;

        public bool IsLevelObjectAffected(LevelObject.LevelObject levelObject)
        {
            // The target's LevelObject component is fetched on first use and then cached.
            if (_targetLevelObject == null)
            {
                _targetLevelObject = _targetGameObject.GetComponent<LevelObject.LevelObject>();
            }

            // Matching compares tag collections rather than identity, so any object with equal
            // tags in a listed state qualifies.
            return levelObject.TagCollection.Equals(_targetLevelObject.TagCollection) &&
                   _levelObjectStatesList.Contains(levelObject.CurrentStateName);
        }
    }
}
