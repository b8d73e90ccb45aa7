using UnityEngine;

namespace Belmera.Utils.Tags
{
    public class CoreTag : PropertyAttribute
    {
    }
}
