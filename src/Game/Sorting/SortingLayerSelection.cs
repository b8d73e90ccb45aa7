/*
 * Empty property attribute serving only as a marker on serialized fields.
 */
using UnityEngine;

namespace Belmera.Game.Sorting
{
    public class SortingLayerSelection : PropertyAttribute
    {
    }
}
