using System;
using System.Collections.Generic;

namespace Belmera.Common.Profiles
{
    /// <summary>
    /// Written and read with BinaryFormatter, so the private fields make up the stored format.
    /// </summary>
    [Serializable]
    public class PlayerProfile
    {
        private Dictionary<string, float> _persistentResources = new Dictionary<string, float>();

        public string PlayerName { get; set; }

        /// <summary>
        /// Volumes start at full (1) for new profiles.
        /// </summary>
        public float MusicVolume { get; set; } = 1f;

        public float SoundVolume { get; set; } = 1f;

        public float GetPersistentResourceCount(string resourceName)
        {
            // An unknown resource counts as 0.
            return _persistentResources.TryGetValue(resourceName, out float count) ? count : 0f;
        }

        public void SavePersistentResourceCount(string resourceName, float count)
        {
            _persistentResources[resourceName] = count;
        }
    }
}
