/*
 * Serialized list of resource amounts by which the component raises or lowers level resource
 * limits. It is exposed only as a sequence to iterate.
 */
using System;
using System.Collections.Generic;
using Belmera.Game.Resources;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.LevelResourceLimitModifier
{
    [Serializable]
    public class LevelResourceLimitModifierComponentState : BaseComponentState<LevelResourceLimitModifierComponentStateType>
    {
        [SerializeField]
        private List<ResourceValue> _resourceLimitsModifiers;

        public IEnumerable<ResourceValue> ResourceLimitsModifiers => _resourceLimitsModifiers;
    }
}
