/*
 * Runs a pooled sprite particle effect whose look is set by subclasses through
 * InitializeConstants. Initialize reads those constants, allocates howManyEffects times
 * maxNumParticles particles up front and queues them all as free; base.Initialize then brings on
 * LoadContent, which loads the named texture. AddParticles seeds free particles at a point, Update
 * steps the live ones and returns finished ones to the queue, and Draw fades and grows each live
 * particle while offsetting every one by the shared CommonVariables.ExplosionPosition.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace GameStateManagement
{
    public abstract class ParticleSystemMainExplosion : DrawableGameComponent
    {
        /// <summary>
        /// Lower DrawOrder values are drawn first, so alpha-blended systems go under additive ones.
        /// </summary>
        public const int AlphaBlendDrawOrder = 100;
        public const int AdditiveDrawOrder = 200;


        #region Fields

        GameStateManagementGame game;


        Texture2D texture;
        Vector2 origin;


        int howManyEffects;



        /// <summary>
        /// Every particle the system will ever use; the array is fixed after Initialize, so the
        /// number of live particles is capped at its length.
        /// </summary>
        Particle[] particles;


        /// <summary>
        /// Idle particles ready for AddParticles; Update puts finished ones back.
        /// </summary>
        Queue<Particle> freeParticles;


        #endregion

        #region Public Properties

        // Number of particles that are currently free for use.
        public int FreeParticleCount
        {
            get { return freeParticles.Count; }
        }

        #endregion

        #region Constants
        protected int minNumParticles;

        protected int maxNumParticles;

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
        protected ParticleSystemMainExplosion(
            GameStateManagementGame game, int howManyEffects)
            : base(game)
        {
            this.game = game;
            this.howManyEffects = howManyEffects;


        }

        public override void Initialize()
        {
            InitializeConstants();


            // Sized for howManyEffects simultaneous bursts of the largest size, so 3 effects with
            // a maximum of 25 particles give 75. This reads maxNumParticles, so it must come after
            // InitializeConstants.
            particles = new Particle[howManyEffects * maxNumParticles];

            freeParticles = new Queue<Particle>(howManyEffects * maxNumParticles);
            for (int i = 0; i < particles.Length; i++)
            {
                particles[i] = new Particle();


                freeParticles.Enqueue(particles[i]);

            }

            // Called last because the base Initialize leads to LoadContent, which needs the
            // textureFilename set above.
            base.Initialize();
        }


        protected override void LoadContent()
        {
            if (string.IsNullOrEmpty(textureFilename))
            {
                string message = "textureFilename wasn't set properly, so the " +
                    "particle system doesn't know what texture to load. Make " +
                    "sure your particle system's InitializeConstants function " +
                    "properly sets textureFilename.";
                throw new InvalidOperationException(message);
            }


            texture = game.Content.Load<Texture2D>(textureFilename);

            // Set the origin to the middle of the texture.
            origin.X = texture.Width / 2;
            // A centre origin makes rotation and scaling pivot on the middle; integer division
            // drops half a pixel on odd sizes.
            origin.Y = texture.Height / 2;


            base.LoadContent();
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// The where point is relative to CommonVariables.ExplosionPosition, because Draw adds that
        /// offset to every particle. When the free queue runs dry, the burst is cut short with no
        /// error.
        /// </summary>
        public void AddParticles(Vector2 where)
        {
            // Pick how many particles this effect gets.
            int numParticles = HelperClass.Random.Next(minNumParticles, maxNumParticles);

            // Take free particles from the queue while there are any left.
            for (int i = 0; i < numParticles && freeParticles.Count > 0; i++)
            {
                Particle p = freeParticles.Dequeue();
                InitializeParticle(p, where);
            }
        }
        #endregion

        #region Abstract Methods


        protected abstract void InitializeConstants();



        /// <summary>
        /// Builds velocity and acceleration along the same random direction, so acceleration only
        /// speeds up or slows the particle along its line of travel.
        /// </summary>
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
            // The cosine and sine of one angle give a unit vector, so the chosen speed becomes the
            // length of the velocity.
            float angle = HelperClass.RandomBetween(0, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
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




                    // Checking Active before and after the step means only particles that finish
                    // during this frame are enqueued; idle particles already in the queue are
                    // skipped, so none is queued twice.
                    if (!p.Active)
                        freeParticles.Enqueue(p);
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Each system opens its own batch with its own blend mode.
            game.SpriteBatch.Begin(spriteBlendMode);



            foreach (Particle p in particles)
            {
                // Skip inactive particles.
                if (!p.Active)
                    continue;

                // Normalized lifetime. Takes values from 0 (birth) to 1 (death).
                float normalizedLifetime = p.TimeSinceStart / p.Lifetime;


                // A parabola that is 0 at birth and at death and peaks at 1 halfway: at a quarter
                // of the lifetime, alpha is 4 * 0.25 * 0.75 = 0.75.
                float alpha = 4 * normalizedLifetime * (1 - normalizedLifetime);


                Color color = new Color(new Vector4(1, 1, 1, alpha));




                // grow as the particle ages.
                float scale = p.Scale * (.75f + .25f * normalizedLifetime);




                // Size grows from 75% to 100% of the particle's scale over its life. The position
                // adds the shared ExplosionPosition, so changing that value moves every live
                // particle at once.
                game.SpriteBatch.Draw(texture, p.Position + CommonVariables.ExplosionPosition, null, color,
                    p.Rotation, origin, scale, SpriteEffects.None, 0.0f);
            }

            game.SpriteBatch.End();
            base.Draw(gameTime);
        }

        #endregion

    }

}
