using System;
using System.Collections.Generic;

namespace Belmera.Common.Profiles
{
    /// <summary>
    /// Holds the names of the profile files and which one is active; this is stored in
    /// profiles.collection.
    /// </summary>
    [Serializable]
    public class ProfileCollection
    {
        public List<string> ProfileNames { get; } = new List<string>();

        public string ActiveProfileName { get; set; }
    }
}
