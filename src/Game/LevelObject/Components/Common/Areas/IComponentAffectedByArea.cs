/*
 * Implemented by components that areas affect, and exposes the world point to test.
 */
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Common.Areas
{
    public interface IComponentAffectedByArea
    {
        Vector3 AffectedPoint { get; }
    }
}
