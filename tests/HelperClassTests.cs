using Microsoft.Xna.Framework;
using Xunit;

namespace GameStateManagement.Tests
{
    /// <summary>
    /// The rules the collisions and the aiming rest on.
    /// </summary>
    public class HelperClassTests
    {
        [Fact]
        public void BoundingRectangle_EnclosesTheTurnedAndMovedCorners()
        {
            // A 10x20 rectangle turned a quarter turn clockwise on screen lies 20 wide and 10
            // high to the left of its pivot, then moves by (100, 50).
            Matrix transform = Matrix.CreateRotationZ(MathHelper.PiOver2) * Matrix.CreateTranslation(100, 50, 0);

            Rectangle box = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, 10, 20), transform);

            Assert.Equal(new Rectangle(80, 50, 20, 10), box);
        }

        [Fact]
        public void IntersectPixels_CollidesWhereOpaquePixelsOverlap()
        {
            // B sits one pixel down and right, so only A's bottom-right pixel meets B's top-left.
            Color[] a = { Color.Red, Color.Red, Color.Red, Color.Red };
            Color[] b = { Color.Blue, Color.Blue, Color.Blue, Color.Blue };

            Assert.True(HelperClass.IntersectPixels(
                Matrix.Identity, 2, 2, a, Matrix.CreateTranslation(1, 1, 0), 2, 2, b));
        }

        [Fact]
        public void IntersectPixels_IgnoresTransparentPixelsAndSpritesApart()
        {
            Color[] a = { Color.Red, Color.Red, Color.Red, Color.Transparent };
            Color[] b = { Color.Blue, Color.Blue, Color.Blue, Color.Blue };

            // The only overlapping pixel of A is transparent.
            Assert.False(HelperClass.IntersectPixels(
                Matrix.Identity, 2, 2, a, Matrix.CreateTranslation(1, 1, 0), 2, 2, b));
            // No pixel of A falls inside B.
            Assert.False(HelperClass.IntersectPixels(
                Matrix.Identity, 2, 2, b, Matrix.CreateTranslation(5, 5, 0), 2, 2, b));
        }

        [Fact]
        public void TurnToFace_TurnsTheShortWayByAtMostTurnSpeedAndWraps()
        {
            // Facing 3.0 rad, the target sits at about -3.04 rad: the short way is +0.24 across
            // Pi, limited to 0.2, which ends past Pi and so wraps to 3.2 - 2Pi.
            float angle = HelperClass.TurnToFace(Vector2.Zero, new Vector2(-10, -1), 3.0f, 0.2f);

            Assert.Equal(3.2f - MathHelper.TwoPi, angle, 4);
        }

        [Fact]
        public void RotatePosDiffAroundCenter_TurnsTheOffsetWithTheSprite()
        {
            // A muzzle 32 px ahead of an agent turned a quarter turn points down the screen.
            Vector2 muzzle = HelperClass.RotatePosDiffAroundCenter(new Vector2(100, 50), new Vector2(32, 0), MathHelper.PiOver2);

            Assert.Equal(100f, muzzle.X, 3);
            Assert.Equal(82f, muzzle.Y, 3);
        }
    }
}
