using UnityEngine;

namespace Belmera.Utils
{
    public class RadiusAttribute : PropertyAttribute
    {
        public RadiusAttribute(string centerPropertyName)
        {
            CenterPropertyName = centerPropertyName;
        }

        public string CenterPropertyName { get; }
    }
}
