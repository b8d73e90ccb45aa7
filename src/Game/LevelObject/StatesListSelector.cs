using Belmera.Game.LevelObject;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Tags;
using UnityEngine;

// ReSharper disable CheckNamespace

namespace Belmera.Game.LevelObject
{
    /// <summary>
    /// Property attribute placed on fields that hold level object state names. It carries the names
    /// of a related GameObject field and a tags field given where the attribute is applied.
    /// </summary>
    public class StatesListSelector : PropertyAttribute
    {
        public string GameObjectPropertyName { get; }
        public string TagsPropertyName { get; }

        /// <summary>
        /// Leaves both property names null, which gives the same result as the other constructor
        /// with its defaults.
        /// </summary>
        public StatesListSelector()
        {
        }

        public StatesListSelector(string gameObjectPropertyName = null, string tagsPropertyName = null)
        {
            GameObjectPropertyName = gameObjectPropertyName;
            TagsPropertyName = tagsPropertyName;
        }
    }
}
