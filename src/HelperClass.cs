using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// Shared maths for the screens: random numbers for the particle systems, the bounding boxes
    /// and per-pixel tests the collisions use, and the turning and offsets the aiming uses.
    /// Angles follow the screen's axes (Y down), as Math.Atan2(y, x) and Matrix.CreateRotationZ
    /// give them.
    /// </summary>
    public static class HelperClass
    {
        #region Random

        /// <summary>
        /// One generator for the whole game, so effects made in the same frame differ.
        /// </summary>
        public static readonly Random Random = new Random();

        /// <summary>
        /// A random float from min to max.
        /// </summary>
        public static float RandomBetween(float min, float max)
        {
            return min + (float)Random.NextDouble() * (max - min);
        }

        #endregion

        #region Collision

        /// <summary>
        /// The axis-aligned rectangle around the four corners of a rectangle moved by a
        /// transform; callers pass a texture's local bounds and the matrix it is drawn with.
        /// </summary>
        public static Rectangle CalculateBoundingRectangle(Rectangle rectangle, Matrix transform)
        {
            Vector2 leftTop = Vector2.Transform(new Vector2(rectangle.Left, rectangle.Top), transform);
            Vector2 rightTop = Vector2.Transform(new Vector2(rectangle.Right, rectangle.Top), transform);
            Vector2 leftBottom = Vector2.Transform(new Vector2(rectangle.Left, rectangle.Bottom), transform);
            Vector2 rightBottom = Vector2.Transform(new Vector2(rectangle.Right, rectangle.Bottom), transform);

            Vector2 min = Vector2.Min(Vector2.Min(leftTop, rightTop), Vector2.Min(leftBottom, rightBottom));
            Vector2 max = Vector2.Max(Vector2.Max(leftTop, rightTop), Vector2.Max(leftBottom, rightBottom));

            return new Rectangle((int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y));
        }

        /// <summary>
        /// True when a pixel of A and a pixel of B, neither with an alpha of 0, land on the same
        /// spot once each is placed by its transform. Each pixel of A is carried into B's texture
        /// space, so the cost grows with A's size only.
        /// </summary>
        public static bool IntersectPixels(
            Matrix transformA, int widthA, int heightA, Color[] dataA,
            Matrix transformB, int widthB, int heightB, Color[] dataB)
        {
            Matrix aToB = transformA * Matrix.Invert(transformB);

            // One step along A's row or column is a fixed step in B's space.
            Vector2 stepX = Vector2.TransformNormal(Vector2.UnitX, aToB);
            Vector2 stepY = Vector2.TransformNormal(Vector2.UnitY, aToB);

            Vector2 rowStartInB = Vector2.Transform(Vector2.Zero, aToB);

            for (int yA = 0; yA < heightA; yA++)
            {
                Vector2 posInB = rowStartInB;

                for (int xA = 0; xA < widthA; xA++)
                {
                    int xB = (int)Math.Round(posInB.X);
                    int yB = (int)Math.Round(posInB.Y);

                    if (0 <= xB && xB < widthB && 0 <= yB && yB < heightB)
                    {
                        if (dataA[xA + yA * widthA].A != 0 && dataB[xB + yB * widthB].A != 0)
                            return true;
                    }

                    posInB += stepX;
                }

                rowStartInB += stepY;
            }

            return false;
        }

        #endregion

        #region Aiming

        /// <summary>
        /// The angle turned from currentAngle toward faceThis (as seen from position) by at most
        /// turnSpeed, the short way round, kept within -Pi..Pi.
        /// </summary>
        public static float TurnToFace(Vector2 position, Vector2 faceThis, float currentAngle, float turnSpeed)
        {
            float desiredAngle = (float)Math.Atan2(faceThis.Y - position.Y, faceThis.X - position.X);

            float difference = MathHelper.WrapAngle(desiredAngle - currentAngle);
            difference = MathHelper.Clamp(difference, -turnSpeed, turnSpeed);

            return MathHelper.WrapAngle(currentAngle + difference);
        }

        /// <summary>
        /// The centre plus the offset turned by angle: where a point fixed beside a turned sprite
        /// (a gun's muzzle beside the agent) now is.
        /// </summary>
        public static Vector2 RotatePosDiffAroundCenter(Vector2 center, Vector2 offset, float angle)
        {
            return center + Vector2.Transform(offset, Matrix.CreateRotationZ(angle));
        }

        #endregion
    }
}
