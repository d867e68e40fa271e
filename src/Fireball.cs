/*
 * Fireball is a sprite that, once Fire sets its start point, speed and direction, moves on each
 * Update until it has travelled more than _fireBall_Life units from that start, then stops
 * updating and drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    class Fireball : Sprite
    {
        private const int MAX_DISTANCE = 500;

        /// <summary>
        /// Declares a new field that hides Sprite.Visible; it starts false, so nothing moves or
        /// draws before Fire is called.
        /// </summary>
        public bool Visible;
        public bool tagged;
        public float enemyDroneOrientation;
        public int _fireBall_Life;
         
        private Vector2 mStartPosition;
        private Vector2 mSpeed;
        private Vector2 mDirection;

        public Fireball()
        {
            _fireBall_Life = MAX_DISTANCE;
        }

        public void LoadContent(ContentManager theContentManager, string assetName)
        {
            base.LoadContent(theContentManager, assetName);
            Scale = 1.0f;
        }

        public void Update(GameTime theGameTime)
        {
            // With the default life of 500, a shot fired from (0,0) is hidden once it passes 500
            // units from that point.
            if (Vector2.Distance(mStartPosition, Position) > _fireBall_Life)
            {
                Visible = false;
            }

            if (Visible)
            {
                Update(theGameTime, mSpeed, mDirection);
            }
        }

        public override void Draw(SpriteBatch theSpriteBatch)
        {
            if (Visible)
            {
                base.Draw(theSpriteBatch);
            }
        }

        public void Fire(Vector2 theStartPosition, Vector2 theSpeed, Vector2 theDirection)
        {
            Position = theStartPosition;
            mStartPosition = theStartPosition;
            mSpeed = theSpeed;
            mDirection = theDirection;
            Visible = true;
        }
    }
}
