/*
 * Sets the constants for a small smoke puff at a gun nozzle: a few tiny, slow, alpha-blended
 * particles with a negative acceleration range, drawn at the alpha-blend draw order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    public class ExplosionSmokeParticleSystemForGunNozzle : ParticleSystem
    {
        public ExplosionSmokeParticleSystemForGunNozzle(GameStateManagementGame game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }
        #region Constants
        protected override void InitializeConstants()
        {
            textureFilename = "smoke";


            minInitialSpeed = 1.0f;
            maxInitialSpeed = 3.0f;

            minAcceleration = -10.0f;
            maxAcceleration = -20.0f;

            minLifetime = 0.5f;
            maxLifetime = 1.0f;

            minScale = 0.05f;
            maxScale = 0.10f;

            minNumParticles = 3;
            maxNumParticles = 5;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;


            spriteBlendMode = SpriteBlendMode.AlphaBlend;
            DrawOrder = AlphaBlendDrawOrder;
        }
        #endregion
    }



}
