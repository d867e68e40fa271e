using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// ExplosionParticleSystem's fiery burst drawn where it was added, for screens that place it
    /// in screen positions without the shared scrolling offset (the intro and the car chases).
    /// </summary>
    public class ExplosionParticleSystemForIntro : ParticleSystem
    {
        public ExplosionParticleSystemForIntro(GameStateManagementGame game, int howManyEffects)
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

            // Random.Next excludes 25, so 20 to 24 particles per effect.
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

            // Slows to a stop exactly when its lifetime ends.
            p.Acceleration = -p.Velocity / p.Lifetime;
        }
        #endregion
    }
}
