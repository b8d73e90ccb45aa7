/*
 * Builds a scene with a main camera, a level, a "Crate" level object that has a health component,
 * and a larger "Ground" background, then drives a simulated pointer across them. Every pointer
 * step plays one frame, and the test checks the recorded LevelMouseEvent sequence and the crate's
 * health afterwards. WithSquare gives each target a square collider centred on its object, so
 * whether the pointer hits it depends only on the half size. The crate is checked in two states
 * with the same maximum health and click damage but different state types, so a click lowers
 * health in one state and not in the other.
 */
using System.Linq;
using Belmera.Game.Level;
using Belmera.Game.LevelObject.Components.Health;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J07MouseTests : SceneTest
    {
        /// <summary>
        /// Adds a PolygonCollider2D whose four corners lie at ±halfSize and returns the same
        /// component so it can be chained. For example, halfSize 1 covers x from -1 to 1.
        /// </summary>
        private static T WithSquare<T>(T component, float halfSize) where T : Component
        {
            component.gameObject.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-halfSize, -halfSize), new Vector2(halfSize, -halfSize), new Vector2(halfSize, halfSize), new Vector2(-halfSize, halfSize) };
            return component;
        }

        /// <summary>Moves the pointer to a world point (main camera at the origin), presses or releases the button, plays a frame.</summary>
        private static void Pointer(float x, bool? down = null)
        {
            // Maps a world point on y 0 to screen coordinates through Camera.main, so the camera
            // tagged MainCamera has to exist before the first call.
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, 0));
            if (down.HasValue)
            {
                Input.PressMouseButton(0, down.Value);
            }

            Frames(1);
        }

        [Fact]
        public void J7_pointer_reports_the_level_object_over_the_background_and_a_click_damages_its_health()
        {
            // The camera is created first and tagged MainCamera because Pointer reaches it through
            // Camera.main.
            new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            NewLevel(Config());
            var reports = Record<LevelMouseEvent>();
            Game.LevelObject.LevelObject crate = NewLevelObject("Crate", "Fragile", new[] { State("Fragile"), State("Solid") });
            // Fragile is the start state and is DamagedByClick, so each click takes 3 from 10.
            // Solid uses BaseHealth with the same numbers.
            HealthComponent health = WithSquare(Component<HealthComponent>(crate,
                ComponentState<HealthComponentState>("Fragile", HealthComponentStateType.DamagedByClick, ("_maximumHealth", 10f), ("_clickDamage", 3f)),
                ComponentState<HealthComponentState>("Solid", HealthComponentStateType.BaseHealth, ("_maximumHealth", 10f), ("_clickDamage", 3f))), 1f);
            crate.gameObject.SetActive(true);
            var ground = new GameObject("Ground");
            // The object stays inactive until its collider is attached, so the Background's
            // activation-time code runs with the collider already in place.
            ground.SetActive(false);
            Background background = WithSquare(ground.AddComponent<Background>(), 5f);
            ground.SetActive(true);

            Pointer(0);
            Pointer(0, true);
            Pointer(0.5f, false);
            // One click on the crate in Fragile: 10 − 3 = 7.
            Assert.Equal(7f, health.CurrentHealth);
            // x 3 lies outside the crate (half size 1) but inside the ground (half size 5), so the
            // pointer leaves the crate and enters the background. x 9 then leaves both.
            Pointer(3);
            Pointer(3, true);
            Pointer(9);
            Assert.Equal(7f, health.CurrentHealth);
            // The release is reported only for the crate, because the button pressed over the
            // ground is still down at x 9.
            Assert.Equal(new (LevelMouseEventType, IOnLevelMouseHandler)[]
            {
                (LevelMouseEventType.MouseOver, crate), (LevelMouseEventType.MouseDown, crate), (LevelMouseEventType.MouseUp, crate),
                (LevelMouseEventType.MouseOut, crate), (LevelMouseEventType.MouseOver, background), (LevelMouseEventType.MouseDown, background),
                (LevelMouseEventType.MouseOut, background)
            }, reports.Select(r => (r.EventSubtype, r.Target)));

            crate.CurrentStateName = "Solid";
            Pointer(0, true);
            // After the switch to Solid, health reads its maximum of 10 and the press over the
            // crate takes nothing off.
            Assert.Equal(10f, health.CurrentHealth);
        }
    }
}
