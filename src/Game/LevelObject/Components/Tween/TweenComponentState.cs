/*
 * Serialized state naming the ScriptableTween asset that builds this state's sequence.
 */
using System;
using UnityEngine;

namespace Belmera.Game.LevelObject.Components.Tween
{
    [Serializable]
    public class TweenComponentState : BaseComponentState<TweenComponentStateType>
    {
        [SerializeField]
        private ScriptableTween _scriptableTween;

        public ScriptableTween ScriptableTween => _scriptableTween;
    }
}
