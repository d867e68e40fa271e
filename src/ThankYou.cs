#region File Description
//-----------------------------------------------------------------------------
// ThankYou.cs
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Shows the thank-you screen, or the upsell screen in trial mode, before the game exits.
    /// </summary>
    class ThankYou : GameScreen
    {
        #region Fields

        SpriteBatch spriteBatch;
        Sprite BackgroundBase;
        Sprite CC2010;
        SpriteFont spriteFont;
        ContentManager content;
        /// <summary>
        /// Input is ignored until the hold time has passed; this flag is cleared again each time
        /// the timer restarts.
        /// </summary>
        bool timeToQuit = false;
        /// <summary>
        /// Whole second of game time when the current hold began; 0 means not yet started, so
        /// Update reads the clock again, and during the game's first second it keeps re-reading it.
        /// </summary>
        int entryTime = 0;
        int elapsedSeconds;
        /// <summary>
        /// Hold length in whole seconds; the hold ends once more than this many seconds have passed
        /// since entryTime.
        /// </summary>
        int holdMe = 2;
        SpriteFont gameFont;
        Viewport vp;
        /// <summary>
        /// Once true, Draw shows CC2010 instead of the background, and Update exits the game at the
        /// end of the next hold.
        /// </summary>
        bool displayCC2009;
        /// <summary>
        /// Set when a buy attempt cannot go ahead; while it is true, B closes the pop-up.
        /// </summary>
        public bool isThereAPurchaseIssue;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public ThankYou()
        {
            // Half-second fades, drawn at the end of Draw.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, changing menu selection.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Input is only checked for null; buttons are read straight from GamePad.
            if (input == null)
                throw new ArgumentNullException("input");

            // Controllers are scanned from One to Four, and every branch that acts breaks, so only
            // the first controller pressing X, A or B is handled in a frame.
            if (timeToQuit)
            {
                for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)    
                {                    
                    //-----MAKES SURE THAT A CONTROLLER BUTTON WAS PRESSED TO EXIT TO MAIN MENU--------
                    GamePadState gamepad = GamePad.GetState(index);
                    // X switches to CC2010 and exits after a one-second hold: with entryTime 10,
                    // Update exits once the clock reads 12.
                    if (gamepad.Buttons.X == ButtonState.Pressed)
                    {
                        displayCC2009 = true;
                        entryTime = 0;
                        timeToQuit = false;
                        holdMe = 1;
                        break;
                    }
                    else
                    {
                        if (GamePad.GetState(index).Buttons.A == ButtonState.Pressed)
                        {
                            // In trial mode, A tries to open the marketplace for this controller's
                            // profile; in the full version it behaves like X but with a
                            // four-second hold.
                            if (Guide.IsTrialMode == true)
                            {
                                // Null when no profile is signed in on this controller.
                                SignedInGamer currentPlayer = Gamer.SignedInGamers[index];

                                if (currentPlayer != null)
                                {
                                    if (currentPlayer.IsSignedInToLive)
                                    {
                                        // Make sure that the user signed in is allowed to buy game content
                                        if (currentPlayer.Privileges.AllowPurchaseContent)
                                        {
                                            isThereAPurchaseIssue = false;
                                            // Start the purchase process.
                                            Guide.ShowMarketplace(currentPlayer.PlayerIndex);
                                        }
                                        else
                                        {
                                            isThereAPurchaseIssue = true;
                                        }
                                    }
                                    else
                                    {
                                        isThereAPurchaseIssue = true;
                                    }
                                }
                                else if (Gamer.SignedInGamers.Count == 0 && !Guide.IsVisible)
                                {
                                    // With no profiles signed in anywhere and the Guide closed,
                                    // this opens sign-in for one profile, online only, without
                                    // setting the issue flag.
                                    Guide.ShowSignIn(1, true);
                                }
                                else
                                {
                                    isThereAPurchaseIssue = true;
                                }

                                // Any failed check raises the pop-up; both paths break so that
                                // later controllers are not checked.
                                if (isThereAPurchaseIssue == true)
                                {
                                    this.ScreenManager.PopUpInformation("Only a signed in XBox Live profile that is allowed to \npurchase marketplace content can purchase this game.");
                                    break;
                                }
                                else
                                    break;     // exit breakout
                            }
                            else
                            {
                                displayCC2009 = true;
                                entryTime = 0;
                                timeToQuit = false;
                                holdMe = 4;
                                break;
                            }
                        }
                        else
                        {
                            if (GamePad.GetState(index).Buttons.B == ButtonState.Pressed)
                            {
                                // B only acts while the pop-up is up; otherwise it just ends the
                                // scan.
                                if (isThereAPurchaseIssue == true)
                                {
                                    isThereAPurchaseIssue = false;
                                    this.ScreenManager.ClosePopUp();
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Update and Draw
        /// <summary>
        /// Loads the content
        /// </summary>
        public override void LoadContent()
        {
            // Created once; all textures and fonts loaded below belong to it and are freed in
            // UnloadContent.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            gameFont = content.Load<SpriteFont>("gamefont");

            vp = ScreenManager.GraphicsDevice.Viewport;

            BackgroundBase = new Sprite();
            BackgroundBase.Scale = 1f;
            // Trial players see the upsell image, and buyers see the thank-you image.
            if(Guide.IsTrialMode == true)
            {
                BackgroundBase.LoadContent(content, "Upsell");
            }
            else
            {
                BackgroundBase.LoadContent(content, "Thanks");
            }

            // Integer centring: an 800×600 texture on a 1280×720 viewport is placed at (240,60).
            Vector2 tempPosition = new Vector2(
                (vp.Width - BackgroundBase.mSpriteTexture.Width) / 2,
                (vp.Height - BackgroundBase.mSpriteTexture.Height) / 2 );
            BackgroundBase.Position = tempPosition;

            CC2010 = new Sprite();
            CC2010.Scale = 1f;
            // Centred the same way; its position is not recomputed when Update later loads another
            // texture into it.
            CC2010.LoadContent(content, "ZalleLio2010");
            CC2010.Position = new Vector2(
                (vp.Width - CC2010.mSpriteTexture.Width) / 2,
                (vp.Height - CC2010.mSpriteTexture.Height) / 2 );

            // Tells the game loop not to catch up on the time spent loading.
            ScreenManager.Game.ResetElapsedTime();

            // Shared batch from the screen manager, not owned here.
            spriteBatch = ScreenManager.SpriteBatch;

            spriteFont = content.Load<SpriteFont>("Arial");

            }



        /// <summary>
        /// Unloads the content
        /// </summary>
        public override void UnloadContent()
        {
            // Frees the images and fonts loaded through this screen's manager.
            content.Unload();
        }


        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (entryTime == 0)
                entryTime = (int)gameTime.TotalGameTime.TotalSeconds;


            elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

            // Example: entryTime 10 and holdMe 2 end the hold when the clock reads 13.
            if (elapsedSeconds - entryTime > holdMe)
                timeToQuit = true;

            // Exiting needs both flags, so the first hold only unlocks input; after X, A or a
            // purchase, the next hold ends the game.
            if (displayCC2009 == true)
                if (timeToQuit == true)
                    ScreenManager.Game.Exit();

            // once the trial has been purchased, show the purchase thank-you screen
            if (ScreenManager.UserStartedGameInTrialMode == true)
            {
                // A trial that has just been bought: swap in the purchase thank-you image, show
                // it, restart a two-second hold, and clear the manager's flag so this runs only
                // once.
                if (Guide.IsTrialMode == false)
                {
                    CC2010.LoadContent(content, "PurchaseThanks");
                    displayCC2009 = true;
                    entryTime = 0;
                    timeToQuit = false;
                    holdMe = 2;
                ScreenManager.UserStartedGameInTrialMode = false;
                }

            }
        }

        /// <summary>
        /// Lets the game screen draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Cleared to black each frame so the centred image sits on a plain border.
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            // Only one image is drawn, chosen by displayCC2009.
            spriteBatch.Begin();
            //Draws the background base
            if (displayCC2009 == false)
                BackgroundBase.Draw(spriteBatch);
            else
                CC2010.Draw(spriteBatch);
            spriteBatch.End();

            // If the game is transitioning between menus, draw transition
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }


        #endregion
    }
}
