/*
 * Cross-fades a sprite each time its SpriteRenderer's sprite is swapped. A hidden child renderer
 * keeps showing the previous sprite and fades out while the original fades in. A coroutine polls
 * for the change at the end of every frame, so the code that swaps the sprite does not need to
 * call this class.
 */
using System.Collections;
using UnityEngine;

namespace Belmera.Common.Effects
{
    public class SpriteFadeEffect : MonoBehaviour
    {
        private SpriteRenderer _originalRenderer;
        private SpriteRenderer _effectRenderer;
        private Sprite _targetSprite;
        
        private Animator _animator;
        private float _transitionProgress;
        private Coroutine _effectCoroutine;
        
        
        //
        // Unity events
        //
        private void Awake()
        {
            _animator = GetComponentInParent<Animator>();
            _originalRenderer = GetComponent<SpriteRenderer>();

            _transitionProgress = 1;
            
            // The child shares this object's position and copies its sorting layer and order, so
            // during a fade the old sprite is drawn in the same place.
            var effectObject = new GameObject("FadeEffect");
            effectObject.transform.SetParent(transform, false);
            effectObject.transform.position = transform.position;
            effectObject.SetActive(false);
            
            _effectRenderer = effectObject.AddComponent<SpriteRenderer>();
            _effectRenderer.sortingLayerName = _originalRenderer.sortingLayerName;
            _effectRenderer.sortingOrder = _originalRenderer.sortingOrder;
        }

        private void OnEnable()
        {
            _effectRenderer.gameObject.SetActive(false);
            _effectRenderer.sprite = _originalRenderer.sprite;
            // Syncing both sprites here means a sprite set while the object was disabled does not
            // start a fade when it is enabled.
            _targetSprite = _originalRenderer.sprite;

            _effectCoroutine = StartCoroutine(UpdateEffect());
        }

        private void OnDisable()
        {
            StopCoroutine(_effectCoroutine);
            // Resets the sprite to opaque white, so an interrupted fade does not leave it
            // part-transparent; this also drops any tint.
            _originalRenderer.color = Color.white;
            _effectRenderer.gameObject.SetActive(false);
        }

        //
        // Class impl
        //

        private IEnumerator UpdateEffect()
        {
            var wait = new WaitForEndOfFrame();
            while (true)
            {
                yield return wait;

                var isLocked = false;
                // A change restarts the fade from 0 even in the middle of a fade. The child takes
                // the last recorded sprite and the new sprite becomes the target.
                if (_targetSprite != _originalRenderer.sprite)
                {
                    _effectRenderer.sprite = _targetSprite;
                    _targetSprite = _originalRenderer.sprite;                    
                    _effectRenderer.gameObject.SetActive(true);
                    _transitionProgress = 0;
                    isLocked = true;
                }                

                if (_transitionProgress < 1)
                {
                    // Progress steps by 0.02 per frame, so a full fade takes 50 frames. At 0.4,
                    // for example, the original is 40% opaque and the child is 60% opaque.
                    _transitionProgress = Mathf.Min(_transitionProgress + 0.02f, 1);
                    _effectRenderer.sortingOrder = _originalRenderer.sortingOrder;

                    var color = _originalRenderer.color;
                    color.a = _transitionProgress;
                    _originalRenderer.color = color;

                    color = _effectRenderer.color;
                    color.a = 1 - _transitionProgress;
                    _effectRenderer.color = color;

                    // The child is hidden only once progress reaches 1, and never in the frame in
                    // which a change was picked up.
                    if (!isLocked)
                    {
                        if (_transitionProgress >= 1)
                        {
                            _effectRenderer.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }
}
