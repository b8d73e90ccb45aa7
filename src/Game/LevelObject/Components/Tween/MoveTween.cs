using DG.Tweening;
using UnityEngine;


namespace Belmera.Game.LevelObject.Components.Tween {
    [CreateAssetMenu(menuName = "Belmera/Tween/Move tween", fileName = "MoveTween")]
    public class MoveTween : ScriptableTween {
        [SerializeField] private Vector3 _offset;
        [SerializeField] private float _duration;

        public override Sequence GetTweenSequenceFor(TweenComponent tweenComponent) {
            // The target is taken from the position when the sequence is built, e.g. starting at
            // (1,0,0) with offset (0,2,0) moves to (1,2,0).
            return DOTween.Sequence().Append(tweenComponent.transform.DOMove(tweenComponent.transform.position + _offset, _duration));
        }
    }
}
