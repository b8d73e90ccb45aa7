/*
 * Eases a "_Highlight" material value between 1 and about 1.25. StartEffect makes a per-frame
 * coroutine raise the value and CancelEffect makes it lower it again. The coroutine runs only
 * while the object is enabled, and the requested direction is kept across a disable.
 */
using System.Collections;
using UnityEngine;

namespace Belmera.Common.Effects
{
    public class SpriteHighlightEffect : MonoBehaviour
    {
        private float _currentHighlightRate;
        private bool _isRunning;
        private Material _material;
        private SpriteRenderer _renderer;
        private Coroutine _effectCoroutine;

        public void StartEffect()
        {
            _isRunning = true;
        }

        public void CancelEffect()
        {
            _isRunning = false;
        }

        //
        // Unity events
        //

        private void Awake()
        {
            _currentHighlightRate = 1;
            
            _renderer = GetComponent<SpriteRenderer>();
            // Reading renderer.material gives this renderer its own material instance, so changing
            // the value does not affect other sprites that share the material.
            _material = _renderer.material;
        }

        private void OnEnable()
        {
            _effectCoroutine = StartCoroutine(UpdateEffect());
        }

        private void OnDisable()
        {
            StopCoroutine(_effectCoroutine);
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

                if (_isRunning)
                {
                    // Each frame adds 0.02 until the value reaches 1.25 or more. Starting from 1
                    // this takes 13 frames and ends near 1.26.
                    if (_currentHighlightRate < 1.25f)
                    {
                        _currentHighlightRate += 0.02f;

                        _material.SetFloat("_Highlight", _currentHighlightRate);
                    }
                }
                else
                {
                    if (_currentHighlightRate > 1)
                    {
                        _currentHighlightRate -= 0.02f;

                        _material.SetFloat("_Highlight", _currentHighlightRate);
                    }
                }
            }
        }
    }
}
