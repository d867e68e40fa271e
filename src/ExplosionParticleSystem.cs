/*
 * Sets up the main explosion burst: additive-blended particles between 20 and 25 per effect,
 * flying out at 10 to 125 speed. It then overrides each particle's acceleration so the particle
 * slows to a stop over its own lifetime.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    public class ExplosionParticleSystem : ParticleSystemMainExplosion
    {
        public ExplosionParticleSystem(GameStateManagementGame game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        #region Constants
        protected override void InitializeConstants()
        {
            textureFilename = "explosion";


            minInitialSpeed = 10;
            maxInitialSpeed = 125;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = 0.5f;
            maxLifetime = 1.0f;

            minScale = 0.3f;
            maxScale = 1.0f;

            minNumParticles = 20;
            maxNumParticles = 25;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;


            spriteBlendMode = SpriteBlendMode.Additive;
            DrawOrder = AdditiveDrawOrder;

            
        }
        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);
            // Replaces the random acceleration from the base class: with speed 100 and lifetime
            // 0.5, acceleration is 200 against the motion, which cancels the velocity just as the
            // lifetime runs out.
            p.Acceleration = -p.Velocity / p.Lifetime;
        }
        #endregion

    }
}
