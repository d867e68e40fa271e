/*
 * Shows the first mission's briefing over a terrain and jets backdrop. Once the hold time has
 * passed, A on any of the four pads loads the two-player or single-player gameplay screen. Unlike
 * the other briefing screens, it saves nothing and has no pause handling.
 */
using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    internal class MissionObjectiveScreen_GP1 : GameScreen
    {
        Sprite ControllerButtons;
        SpriteBatch spriteBatch;
        Sprite HelpScreen;
        Sprite JetBackground;
        Sprite TerrainBackground;
        private ContentManager content;
        private bool timeToMoveOn;
        /// <summary>
        /// holdMe is in whole seconds: input unlocks once truncated game time is more than 1 past
        /// entryTime, so entering at 5 s unlocks at 7 s.
        /// </summary>
        private int holdMe = 1, entryTime, elapsedSeconds;

        public MissionObjectiveScreen_GP1()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.3);
            TransitionOffTime = TimeSpan.FromSeconds(0.3);
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Until Update sets timeToMoveOn, every button press is ignored.
            if (timeToMoveOn)
            {
                    for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                    {
                        GamePadState currentPad = GamePad.GetState(playerIndex);

                        // The first pad from One to Four with A pressed triggers the load and ends
                        // the method.
                        if (currentPad.Buttons.A == ButtonState.Pressed)
                        {
                            moveOnToNextScreen();
                            return;
                        }
                    }
                
            }
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            HelpScreen = new Sprite();
            HelpScreen.Scale = 1.0f;
            HelpScreen.LoadContent(content, "MissionBriefingGP1");
            HelpScreen.Position = new Vector2((this.ScreenManager.GraphicsDevice.Viewport.Width / 2 - HelpScreen.mSpriteTexture.Width / 2),
                                             (this.ScreenManager.GraphicsDevice.Viewport.Height / 2 - HelpScreen.mSpriteTexture.Height / 2));
            JetBackground = new Sprite();
            JetBackground.Scale = 1.0f;
            JetBackground.LoadContent(content, "BothJets");
            // The jets image is anchored at the top-left of the title-safe area rather than
            // centred.
            JetBackground.Position = new Vector2(this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Left, this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Top);
            TerrainBackground = new Sprite();
            TerrainBackground.Scale = 1.0f;
            TerrainBackground.LoadContent(content, "DesertSands1");
            // Terrain and briefing are centred with integer halves; a 1280-wide viewport and a
            // 1000-wide texture give x = 140.
            TerrainBackground.Position = new Vector2((this.ScreenManager.GraphicsDevice.Viewport.Width / 2 - TerrainBackground.mSpriteTexture.Width / 2),
                                             (this.ScreenManager.GraphicsDevice.Viewport.Height / 2 - TerrainBackground.mSpriteTexture.Height / 2));
            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1.0f;
            ControllerButtons.LoadContent(content, "ControllerButtons1");

            this.ScreenManager.Game.ResetElapsedTime();
            spriteBatch = this.ScreenManager.SpriteBatch;
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // A zero entryTime counts as unset, so it is recorded on the first update whose
            // truncated game time is at least 1 s.
            if (this.entryTime.Equals(0))
            {
                this.entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
            }

            this.elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
            if (this.elapsedSeconds - this.entryTime > this.holdMe)
            {
                this.timeToMoveOn = true;
            }
        }

        /// <summary>
        /// Draws the mission briefing screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            this.spriteBatch.Begin();

            // Sprites are drawn back to front: terrain, then jets, then the briefing, then the
            // button strip.
            TerrainBackground.Draw(spriteBatch);
            JetBackground.Draw(spriteBatch);
            HelpScreen.Draw(spriteBatch);
            // Uses the 288x54 region at y=163 of the button sheet, scaled by 0.65.
            spriteBatch.Draw(ControllerButtons.mSpriteTexture, this.ScreenManager.ControllerButtonPositionRight,
                                new Rectangle(0, 163, 288, 54), Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
            this.spriteBatch.End();

            // While transitioning, fades the frame toward black with alpha 255 − TransitionAlpha.
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        private void moveOnToNextScreen()
        {
            // Picks the two-player or single-player first mission from the screen manager's player
            // mode.
            if (this.ScreenManager.Is2PlayerGame)
            {
                LoadingScreen.Load(ScreenManager, false, new TwoPlayer_GP1());
            }
            else
            {
                LoadingScreen.Load(ScreenManager, false, new GameplayScreen_Simple());
            }
        }
    }
}
