/*
 * Empty PropertyAttribute with no data that only tags a serialized field.
 */
using UnityEngine;

namespace Belmera.Common.Localization
{
    public class LocalizationImageName: PropertyAttribute
    {
    }
}
