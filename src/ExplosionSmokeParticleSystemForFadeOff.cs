/*
 * Sets up a smoke-puff variant of ParticleSystem that differs from its base only in its settings.
 * The constructor passes the game and the effect count to the base and records which texture to
 * use, and InitializeConstants fills the inherited ranges for speed, acceleration, lifetime,
 * scale, particle count and spin, plus the blend mode and draw order.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;



namespace GameStateManagement
{
    #region ExplosionSmokeParticleSystemForFadeOff
    public class ExplosionSmokeParticleSystemForFadeOff : ParticleSystem
    {
        public ExplosionSmokeParticleSystemForFadeOff(GameStateManagementGame game, int howManyEffects, string textureToUse)
            : base(game, howManyEffects) 
        {
            textureFilename = textureToUse;
        }

        protected override void InitializeConstants()
        {
            minInitialSpeed = 1.0f;
            maxInitialSpeed = 5.0f;

            minAcceleration = -10.0f;
            maxAcceleration = -100.0f;

            minLifetime = 1.0f;
            maxLifetime = 1.5f;

            minScale = 0.1f;
            maxScale = 0.5f;

            minNumParticles = 5;
            maxNumParticles = 20;

            // Spin spans ±π/4, about ±0.785 radians for each unit of time passed to
            // Particle.Update.
            minRotationSpeed = -(float)Math.PI / 4.0f;
            maxRotationSpeed = (float)Math.PI / 4.0f;

            spriteBlendMode = SpriteBlendMode.AlphaBlend;

            DrawOrder = 100;
        }
    }
    #endregion
}
