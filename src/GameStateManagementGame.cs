using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// The main game class. It is extremely simple: all the interesting
    /// stuff happens in the ScreenManager component.
    /// </summary>
    public class GameStateManagementGame : Game
    {
        GraphicsDeviceManager graphics;
		ScreenManager screenManager;
		private SpriteBatch spriteBatch;

		public SpriteBatch SpriteBatch { get { return spriteBatch; } }

        public GameStateManagementGame()
        {
            Content.RootDirectory = "Content";
			
			graphics = new GraphicsDeviceManager(this);
			// Fixed 1024x576 back buffer, a 16:9 ratio.
			graphics.PreferredBackBufferWidth = 1024;
			graphics.PreferredBackBufferHeight = 576;
			// No multisampling: Mesa's software GL under Xvfb has no multisampled visual, and
			// MonoGame fails to create the device instead of falling back as XNA did.
			graphics.PreferMultiSampling = false;

			screenManager = new ScreenManager(this);
			screenManager.Game = this;
			// Gamer services is added before the screen manager so it updates first.
			Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
			Components.Add(screenManager);

            // Activate the first screens.
			screenManager.AddScreen(new BackgroundScreen());
			screenManager.AddScreen(new IntroScreen());
        }

		protected override void LoadContent()
		{
			// Created here because the graphics device does not exist until LoadContent.
			spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
		}

        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            // The real drawing happens inside the screen manager component.
            base.Draw(gameTime);
        }
    }
}
