/*
 * Checks that LevelCameraCenter, when enabled, sets the main camera's x from its offset and the
 * camera's aspect compared with 16:9.
 */
using Belmera.Game.Level;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J30CameraCenterTests : SceneTest
    {
        [Fact]
        public void J30_main_camera_moves_sideways_by_the_offset_of_its_aspect_against_16_by_9()
        {
            var cameraObject = new GameObject("Camera") { tag = "MainCamera" };
            cameraObject.transform.position = new Vector3(7, 2, -10);
            Camera camera = cameraObject.AddComponent<Camera>();
            camera.aspect = 4f / 3f;
            var center = new GameObject("Center");
            center.SetActive(false);
            center.AddComponent<LevelCameraCenter>().Set("_cameraOffset", -0.5f);
            center.SetActive(true);

            // The original x of 7 is replaced, not shifted: offset -0.5 with aspect 4/3 gives
            // -10/9, while y and z stay at 2 and -10.
            Assert.Equal(new Vector3(-10f / 9f, 2, -10).ToString(), cameraObject.transform.position.ToString());
        }
    }
}
