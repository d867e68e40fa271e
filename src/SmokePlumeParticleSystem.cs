using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// A slow plume of smoke: each puff rises within 10 degrees of straight up and drifts to the
    /// right, as if in a wind. Drawn where it was added.
    /// </summary>
    public class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(GameStateManagementGame game, int howManyEffects)
            : base(game, howManyEffects)
        {
        }

        #region Constants
        protected override void InitializeConstants()
        {
            textureFilename = "smoke";

            minInitialSpeed = 20;
            maxInitialSpeed = 100;

            // No acceleration along the launch direction; the wind is added per particle.
            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = 5.0f;
            maxLifetime = 7.0f;

            minScale = .5f;
            maxScale = 1.0f;

            minNumParticles = 7;
            maxNumParticles = 15;

            minRotationSpeed = -MathHelper.PiOver4 / 2.0f;
            maxRotationSpeed = MathHelper.PiOver4 / 2.0f;

            spriteBlendMode = SpriteBlendMode.AlphaBlend;
            DrawOrder = AlphaBlendDrawOrder;
        }

        protected override Vector2 PickRandomDirection()
        {
            // Between 80 and 100 degrees; Y is negated because the screen's Y points down.
            float radians = HelperClass.RandomBetween(MathHelper.ToRadians(80), MathHelper.ToRadians(100));
            return new Vector2((float)Math.Cos(radians), -(float)Math.Sin(radians));
        }

        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);

            // The wind pushes every puff to the right.
            p.Acceleration.X += HelperClass.RandomBetween(10, 50);
        }
        #endregion
    }
}
