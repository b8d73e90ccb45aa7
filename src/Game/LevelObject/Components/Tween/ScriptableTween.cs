/*
 * Abstract asset type that builds a DOTween Sequence for a given tween component.
 */
using DG.Tweening;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.Tween {
    public abstract class ScriptableTween : ScriptableObject {
        public abstract Sequence GetTweenSequenceFor(TweenComponent tweenComponent);
    }
}
