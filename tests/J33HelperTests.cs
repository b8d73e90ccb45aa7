/*
 * Pins the output of the colour hash and of the Vector2 helpers with fixed inputs. The segment
 * from (0,0) to (4,0) lies on the x axis, so the expected results can be checked by hand.
 */
using Belmera.Game.NavGraph;
using Belmera.Utils;
using UnityEngine;
using Xunit;

namespace Belmera.Tests
{
    public class J33HelperTests
    {
        /// <summary>
        /// Red, green and blue are rounded to four decimals so the comparison does not hang on
        /// float noise, and alpha is printed as is.
        /// </summary>
        private static string Text(Color c) => $"{c.r:0.0000} {c.g:0.0000} {c.b:0.0000} {c.a}";

        [Fact]
        public void J33_hash_colour_from_the_sines_of_the_character_sum_inverse_lerp_rotation_and_projection_onto_a_segment()
        {
            Assert.Equal("0.3819 0.2068 0.3656 1", Text(ColorHash.GetHashColor("a")));
            Assert.NotEqual(ColorHash.GetHashColor("a"), ColorHash.GetHashColor("b"));
            Assert.Equal("0.8025 0.9243 0.4155 1", Text(ColorHash.GetHashColor("12")));

            Vector2 a = Vector2.zero, b = new Vector2(4, 0);
            // (1,3) projects onto x = 1 of a segment 4 long, so the result is 1 / 4 = 0.25.
            Assert.Equal(0.25f, Vector2Utils.InverseLerp(a, b, new Vector2(1, 3)));
            // (6,1) lies past b, giving 6 / 4 = 1.5, so the parameter is not clamped to 0..1.
            Assert.Equal(1.5f, Vector2Utils.InverseLerp(a, b, new Vector2(6, 1)));
            // A positive angle turns counter-clockwise: (1,3) turned 90 degrees becomes (-3,1).
            Assert.Equal("(-3.00, 1.00)", new Vector2(1, 3).Rotate(90).ToString());

            Assert.Equal("(1.00, 0.00)", new Vector2(1, 3).ProjectOnLineSegment(a, b).ToString());
            // Unlike InverseLerp, projection is clamped, so a point before a lands on a and one
            // past b lands on b.
            Assert.Equal("(0.00, 0.00)", new Vector2(-2, 1).ProjectOnLineSegment(a, b).ToString());
            Assert.Equal("(4.00, 0.00)", new Vector2(9, 1).ProjectOnLineSegment(a, b).ToString());
        }
    }
}
