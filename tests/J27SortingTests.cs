/*
 * Checks the sorting components. A Sorter numbers the LevelObjects-layer renderers of every
 * SortablePart by height, highest part first, and leaves other layers alone. A SimpleYSorter sets
 * the layer and order of its renderers from its rotated sorting point and removes the
 * SortingGroup, skipping ignored renderers. The last test shows that a destroyed scene Sorter is
 * created again on first use.
 */
using System.Collections.Generic;
using System.Linq;
using Belmera.Game.Sorting;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Belmera.Tests
{
    public class J27SortingTests : SceneTest
    {
        /// <summary>
        /// Objects start inactive so their components and children are in place before any enable
        /// callbacks run.
        /// </summary>
        private static GameObject Inactive(string name, float y)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(1, y);
            return go;
        }

        private static SpriteRenderer Child(GameObject parent, string layer, int order = 0)
        {
            var go = new GameObject("Sprite");
            go.transform.SetParent(parent.transform, false);
            SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
            renderer.sortingLayerName = layer;
            renderer.sortingOrder = order;
            return renderer;
        }

        [Fact]
        public void J27_sorter_numbers_the_level_object_renderers_of_its_parts_from_the_highest_part_down()
        {
            new GameObject("Sorter").AddComponent<Sorter>();
            GameObject low = Inactive("Low", 0f), high = Inactive("High", 2f);
            low.AddComponent<SortablePart>();
            high.AddComponent<SortablePart>();
            SpriteRenderer lowA = Child(low, "LevelObjects"), lowUi = Child(low, "UI", 7), lowB = Child(low, "LevelObjects");
            SpriteRenderer highA = Child(high, "LevelObjects");
            low.SetActive(true);
            high.SetActive(true);
            Frames(1);
            // High (y=2) gets 0. Low's two LevelObjects renderers follow in child order with 1 and
            // 2, while lowUi on the UI layer keeps 7.
            Assert.Equal(new[] { 1, 2, 0, 7 }, new[] { lowA, lowB, highA, lowUi }.Select(r => r.sortingOrder));

            // At y=-1 High is now below Low. On the next frame Low's renderers take 0 and 1, and
            // High takes 2.
            high.transform.position = new Vector3(0, -1);
            Frames(1);
            Assert.Equal(new[] { 0, 1, 2 }, new[] { lowA, lowB, highA }.Select(r => r.sortingOrder));
        }

        [Fact]
        public void J27_simple_y_sorter_sets_layer_and_order_from_its_turned_sorting_point_leaving_ignored_renderers_alone()
        {
            GameObject tree = Inactive("Tree", 2f);
            // This quaternion is a 180° turn about z, so the sorting point (0,-0.5) is turned
            // before the order is taken from it.
            tree.transform.rotation = new Quaternion(0, 0, 1, 0);
            tree.AddComponent<SortingGroup>();
            SpriteRenderer a = Child(tree, "Default"), ignored = Child(tree, "UI", 7), b = Child(tree, "Default");
            tree.AddComponent<SimpleYSorter>().Set("_sortingLayer", "LevelObjects").Set("_sortingPoint", new Vector3(0, -0.5f))
                .Set("_invertOrder", true).Set("_ignoreRenderers", new List<Renderer> { ignored });
            tree.SetActive(true);
            Frames(1);

            Assert.Null(tree.GetComponent<SortingGroup>());
            // Both sorted renderers move to LevelObjects with inverted, negative orders. The
            // ignored UI renderer keeps its layer and order 7.
            Assert.Equal(new[] { "LevelObjects -250", "UI 7", "LevelObjects -252" },
                new[] { a, ignored, b }.Select(r => $"{r.sortingLayerName} {r.sortingOrder}"));
        }

        [Fact]
        public void A_scene_played_after_another_gets_a_sorter_created_on_first_use_as_the_first_did()
        {
            // Each pass ends by destroying the parts and the Sorter. The next pass still gets
            // correct orders, although no Sorter is added here.
            for (int scene = 0; scene < 2; scene++)
            {
                GameObject low = Inactive("Low", 0f), high = Inactive("High", 2f);
                low.AddComponent<SortablePart>();
                high.AddComponent<SortablePart>();
                SpriteRenderer lowA = Child(low, "LevelObjects"), highA = Child(high, "LevelObjects");
                low.SetActive(true);
                high.SetActive(true);
                Frames(1);
                Assert.Equal(new[] { 1, 0 }, new[] { lowA, highA }.Select(r => r.sortingOrder));

                foreach (GameObject root in new[] { low, high, SceneSingleton<Sorter>.Instance.gameObject })
                {
                    Object.Destroy(root);
                }

                // One frame lets the destroyed objects go before the next pass builds its own.
                Frames(1);
            }
        }
    }
}
