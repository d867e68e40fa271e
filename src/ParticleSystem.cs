using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// Base for pooled particle effects drawn where they were added: callers pass screen
    /// positions. Like ParticleSystemMainExplosion, every particle is made once in Initialize and
    /// reused through a queue of free ones. A subclass that moves with the world gives an offset
    /// through DrawOffset.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        public const int AlphaBlendDrawOrder = 100;
        public const int AdditiveDrawOrder = 200;

        #region Fields

        GameStateManagementGame game;

        Texture2D texture;
        Vector2 origin;

        int howManyEffects;

        /// <summary>
        /// Fixed capacity of howManyEffects * maxNumParticles.
        /// </summary>
        Particle[] particles;

        /// <summary>
        /// Holds exactly the particles that are inactive.
        /// </summary>
        Queue<Particle> freeParticles;

        #endregion

        #region Constants

        protected int minNumParticles;
        protected int maxNumParticles;

        /// <summary>
        /// Set by InitializeConstants, or by a constructor before it (the fade-off smoke takes
        /// its texture from its caller); nothing here overwrites it.
        /// </summary>
        protected string textureFilename;

        protected float minInitialSpeed;
        protected float maxInitialSpeed;

        protected float minAcceleration;
        protected float maxAcceleration;

        protected float minRotationSpeed;
        protected float maxRotationSpeed;

        protected float minLifetime;
        protected float maxLifetime;

        protected float minScale;
        protected float maxScale;

        protected SpriteBlendMode spriteBlendMode;

        #endregion

        #region Initialization

        protected ParticleSystem(GameStateManagementGame game, int howManyEffects)
            : base(game)
        {
            this.game = game;
            this.howManyEffects = howManyEffects;
        }

        public override void Initialize()
        {
            // The pool size depends on maxNumParticles, which the subclass sets here.
            InitializeConstants();

            particles = new Particle[howManyEffects * maxNumParticles];
            freeParticles = new Queue<Particle>(howManyEffects * maxNumParticles);
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle();
                freeParticles.Enqueue(particles[i]);
            }

            base.Initialize();
        }

        protected override void LoadContent()
        {
            if (string.IsNullOrEmpty(textureFilename))
            {
                throw new InvalidOperationException(
                    "textureFilename wasn't set, so the particle system doesn't know what texture to load.");
            }

            // The game's shared ContentManager, so no single screen unloads the texture.
            texture = game.Content.Load<Texture2D>(textureFilename);

            origin.X = texture.Width / 2;
            origin.Y = texture.Height / 2;

            base.LoadContent();
        }

        #endregion

        #region Adding Particles

        /// <summary>
        /// Starts one effect at where; when the pool runs out the effect gets fewer particles.
        /// </summary>
        public void AddParticles(Vector2 where)
        {
            int numParticles = HelperClass.Random.Next(minNumParticles, maxNumParticles);

            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                Particle p = freeParticles.Dequeue();
                InitializeParticle(p, where);
            }
        }

        #endregion

        #region Overridables

        protected abstract void InitializeConstants();

        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            Vector2 direction = PickRandomDirection();

            float velocity = HelperClass.RandomBetween(minInitialSpeed, maxInitialSpeed);
            float acceleration = HelperClass.RandomBetween(minAcceleration, maxAcceleration);
            float lifetime = HelperClass.RandomBetween(minLifetime, maxLifetime);
            float scale = HelperClass.RandomBetween(minScale, maxScale);
            float rotationSpeed = HelperClass.RandomBetween(minRotationSpeed, maxRotationSpeed);

            p.Initialize(where, velocity * direction, acceleration * direction,
                lifetime, scale, rotationSpeed);
        }

        protected virtual Vector2 PickRandomDirection()
        {
            float angle = HelperClass.RandomBetween(0, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// Added to every particle's position when it is drawn; none here.
        /// </summary>
        protected virtual Vector2 DrawOffset
        {
            get { return Vector2.Zero; }
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (Particle p in particles)
            {
                if (p.Active)
                {
                    p.Update(elapsedTime);

                    // Queued again only on the frame it turns inactive.
                    if (!p.Active)
                        freeParticles.Enqueue(p);
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            Vector2 offset = DrawOffset;

            game.SpriteBatch.Begin(spriteBlendMode);

            foreach (Particle p in particles)
            {
                if (!p.Active)
                    continue;

                // 0 at birth, 1 at death.
                float normalizedLifetime = p.TimeSinceStart / p.Lifetime;

                // Fades in and out, fully opaque halfway.
                float alpha = 4 * normalizedLifetime * (1 - normalizedLifetime);
                Color color = new Color(new Vector4(1, 1, 1, alpha));

                // Grows as it ages.
                float scale = p.Scale * (.75f + .25f * normalizedLifetime);

                game.SpriteBatch.Draw(texture, p.Position + offset, null, color,
                    p.Rotation, origin, scale, SpriteEffects.None, 0.0f);
            }

            game.SpriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion
    }
}
