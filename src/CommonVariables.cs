/*
 * Holds two explosion positions as mutable static state shared game-wide, both starting at
 * Vector2.Zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    public static class CommonVariables
    {
        public static Vector2 ExplosionPosition = Vector2.Zero;
        public static Vector2 ExplosionTwoPosition = Vector2.Zero;
    }
}
