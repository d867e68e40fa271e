#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Enemy torpedo that moves for a fixed number of updates after Fire and then hides itself.
    /// </summary>
    class Torpedo : Sprite
    {
        /// <summary>
        /// Counted in Update calls, not pixels; at 60 updates per second 150 lasts 2.5 s.
        /// </summary>
        private const int MAX_DISTANCE = 150;

        // Track active state.
        public bool Visible;

        // Final bos rotation angle
        public float enemyDroneOrientation;

        // Track how long all currently fired fire balls should last
        public int _fireBall_Life;

        private Vector2 mStartPosition;

        // Hold the speed (direction and pixels per millisecond) on fire ball
        private Vector2 mSpeed;

        // Direction that the bullet is moving in
        public Vector2 mDirection;

        public float currentTorpedoAngle;


        public Torpedo()
        {
            // Set fireball life
            _fireBall_Life = MAX_DISTANCE;
        }

        public void LoadContent(ContentManager theContentManager, string assetName)
        {
            // Load the base content     
            base.LoadContent(theContentManager, assetName);

            Scale = 1.0f;
        }

        public void Update(GameTime theGameTime)
        {
            // Check whether fire should continue to be visible
            if (_fireBall_Life <= 0)
            {
                Visible = false;
            }

            // Update the fire if it is visible
            if (Visible)
            {
                // Decrease life
                _fireBall_Life--;

                // Update       
                Update(theGameTime, mSpeed, mDirection);
            }
        }

        public override void Draw(SpriteBatch theSpriteBatch)
        {
            // Draw if visible
            if (Visible)
            {
                // Draw normally
                base.Draw(theSpriteBatch);
            }
        }

        // Fire a fire ball
        public void Fire(Vector2 theStartPosition, Vector2 theSpeed, Vector2 theDirection)
        {
            // Set the starting position
            Position = theStartPosition;

            // Fire resets position, speed, direction and life, so a hidden torpedo can be reused.
            mStartPosition = theStartPosition;


            // Set the speed (direction and pixels per millisecond)
            mSpeed = theSpeed;

            // Set the just the direction
            mDirection = theDirection;

            // Set active state
            Visible = true;

            // Set fireball life
            _fireBall_Life = MAX_DISTANCE;
        }
    }
}
