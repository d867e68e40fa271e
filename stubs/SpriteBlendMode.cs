// Stand-in for XNA 3.1's SpriteBlendMode and SpriteBatch.Begin(SpriteBlendMode), which MonoGame
// (like XNA 4) replaced with BlendState: each mode is handed on to the BlendState that blends the
// same way. XNA 3.1's textures were not premultiplied, so its alpha blending is NonPremultiplied,
// and its additive mode (source times its alpha, plus the destination) is BlendState.Additive.

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// How SpriteBatch blends sprites with the back buffer (XNA 3.1).
    /// </summary>
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive
    }

    /// <summary>
    /// XNA 3.1's SpriteBatch.Begin(SpriteBlendMode) on MonoGame's SpriteBatch.
    /// </summary>
    public static class SpriteBlendModeExtensions
    {
        #region Methods

        /// <summary>
        /// Begins a sprite batch with the blending of the given XNA 3.1 mode.
        /// </summary>
        public static void Begin(this SpriteBatch spriteBatch, SpriteBlendMode blendMode)
        {
            BlendState blendState;
            switch (blendMode)
            {
                case SpriteBlendMode.None:
                    blendState = BlendState.Opaque;
                    break;
                case SpriteBlendMode.Additive:
                    blendState = BlendState.Additive;
                    break;
                default:
                    blendState = BlendState.NonPremultiplied;
                    break;
            }

            spriteBatch.Begin(SpriteSortMode.Deferred, blendState);
        }

        #endregion
    }
}
