/*
 * Checks two sprite effects. The fade effect shows a renderer's previous sprite on an extra child
 * renderer with the same layer and order while the main renderer fades in. The highlight effect
 * raises the material's _Highlight value while running and lowers it after cancel. Sprite builds
 * the renderer inactive, adds the effect, then activates it and waits a frame so the effect can
 * set itself up.
 */
using Belmera.Common.Effects;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J28SpriteEffectTests : SceneTest
    {
        private static SpriteRenderer Sprite<TEffect>(out TEffect effect) where TEffect : MonoBehaviour
        {
            var go = new GameObject("House");
            go.SetActive(false);
            SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = new Sprite { name = "first" };
            renderer.sortingLayerName = "LevelObjects";
            renderer.sortingOrder = 4;
            effect = go.AddComponent<TEffect>();
            go.SetActive(true);
            Frames(1);
            return renderer;
        }

        [Fact]
        public void J28_a_changed_sprite_shows_the_previous_one_on_the_fade_renderer_until_the_effect_is_disabled()
        {
            SpriteRenderer renderer = Sprite(out SpriteFadeEffect effect);
            // The fade renderer is the second SpriteRenderer found, counting inactive children. It
            // stays hidden until the sprite changes.
            SpriteRenderer fade = renderer.GetComponentsInChildren<SpriteRenderer>(true)[1];
            Assert.False(fade.gameObject.activeSelf);

            renderer.sprite = new Sprite { name = "second" };
            Frames(1);
            // One frame after the change, the fade child shows "first" on the same layer and with
            // the same order.
            Assert.Equal("first LevelObjects 4 True", $"{fade.sprite} {fade.sortingLayerName} {fade.sortingOrder} {fade.gameObject.activeSelf}");
            Frames(24);
            // After 24 frames the main renderer is half faded in, at alpha 0.5. By 50 frames the
            // fade child is off and alpha is back to 1.
            Assert.Equal(0.5f, renderer.color.a, 3);
            Frames(26);
            Assert.Equal((false, 1f), (fade.gameObject.activeSelf, renderer.color.a));
            renderer.sprite = new Sprite { name = "third" };
            Frames(1);
            // The fade child always holds the sprite shown just before the latest change.
            Assert.Equal("second", fade.sprite.name);

            effect.enabled = false;
            // Disabling the effect hides the fade child at once.
            Assert.False(fade.gameObject.activeSelf);
        }

        [Fact]
        public void J28_highlight_rises_to_its_top_while_running_and_falls_back_after()
        {
            Material material = Sprite(out SpriteHighlightEffect effect).material;
            effect.StartEffect();
            Frames(5);
            // Five frames raise _Highlight to 1.1, and after 25 frames it holds at its top of
            // 1.26.
            Assert.Equal(1.1f, material.GetFloat("_Highlight"), 3);
            Frames(20);
            Assert.Equal(1.26f, material.GetFloat("_Highlight"), 3);
            effect.CancelEffect();
            Frames(5);
            // After cancel it falls by 0.1 in five frames and is back near 1 within twenty more.
            Assert.Equal(1.16f, material.GetFloat("_Highlight"), 3);
            Frames(20);
            Assert.InRange(material.GetFloat("_Highlight"), 0.979f, 1.001f);
        }
    }
}
