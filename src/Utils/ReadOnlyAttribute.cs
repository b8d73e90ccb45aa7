using UnityEngine;

namespace Belmera.Utils
{
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
