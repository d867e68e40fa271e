/*
 * A textured sprite that keeps a position, scale, origin and rotation, loads its texture by asset
 * name, moves by direction times speed times elapsed seconds, and draws the whole texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameStateManagement
{
    class Sprite
    {
        public Vector2 Position = new Vector2(0f,0f);
        public float Scale = .5f;
        public Vector2 Origin = Vector2.Zero;
        public Rectangle Size;
        public string enemyKeyPosition;
        public bool Visible = true;
        public float Rotation = 0f;

        public Texture2D mSpriteTexture;

        public void LoadContent(ContentManager theContentManager, string theAssetName)
        {
            mSpriteTexture = theContentManager.Load<Texture2D>(theAssetName);
            // Size is built from the Scale set before this call; with the default 0.5, a 64×64
            // texture gives 32×32.
            Size = new Microsoft.Xna.Framework.Rectangle(0, 0,
                (int)(mSpriteTexture.Width * Scale), (int)(mSpriteTexture.Height * Scale));
        }

        public void Update(GameTime theGameTime, Vector2 theSpeed, Vector2 theDirection)
        {
            // Componentwise product: direction (1,0), speed (300,300) and 0.5 seconds add (150,0)
            // to Position.
            Position += (theDirection * theSpeed * (float)theGameTime.ElapsedGameTime.TotalSeconds);
            Size = new Microsoft.Xna.Framework.Rectangle((int)Position.X, (int)Position.Y,
                (int)(mSpriteTexture.Width * Scale), (int)(mSpriteTexture.Height * Scale));
        }

        public virtual void Draw(SpriteBatch theSpriteBatch)
        {
            theSpriteBatch.Draw(mSpriteTexture, Position, new Rectangle(0, 0, mSpriteTexture.Width, mSpriteTexture.Height),
                Color.White, Rotation, Origin, Scale, SpriteEffects.None, 0);
        }
    }
}
