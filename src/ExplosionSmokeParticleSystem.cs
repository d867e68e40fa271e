using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// The grey smoke left by an explosion: 10 to 19 large puffs, alpha blended, that spread
    /// fast and slow down. Drawn where it was added.
    /// </summary>
    public class ExplosionSmokeParticleSystem : ParticleSystem
    {
        public ExplosionSmokeParticleSystem(GameStateManagementGame game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        #region Constants
        protected override void InitializeConstants()
        {
            textureFilename = "smoke";

            minInitialSpeed = 20;
            maxInitialSpeed = 200;

            // Negative: the puffs slow as they spread.
            minAcceleration = -10;
            maxAcceleration = -50;

            minLifetime = 1.0f;
            maxLifetime = 2.5f;

            minScale = 1.0f;
            maxScale = 2.0f;

            minNumParticles = 10;
            maxNumParticles = 20;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = SpriteBlendMode.AlphaBlend;
            DrawOrder = AlphaBlendDrawOrder;
        }
        #endregion
    }
}
