#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Boss-stage briefing screen. It moves from LoadingStorageDevice and Saving to
    /// MissionBriefing, and only then accepts A to continue.
    /// </summary>
    class MissionObjectiveScreen_EB : GameScreen
    {
        #region Fields
        Sprite ControllerButtons; //texture file to display A-button

        SpriteBatch spriteBatch;
        Sprite HelpScreen;
        SpriteFont spriteFont; //font used for message

        ContentManager content;

        bool timeToMoveOn = false;
        int entryTime = 0;
        int elapsedSeconds = 0;

        bool proceedToExit = false;

        int holdMe = 1;

        IAsyncResult result;
        bool isStorageDeviceLoadingFromThisScreen = false;

        ScreenState currentScreenState;
        #endregion

        #region Initialization
        public MissionObjectiveScreen_EB()
        {
            // The time it takes to fade between screens.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

        }

        /// <summary>
        /// Handles input: pauses the game, or moves on once the briefing has been shown long enough.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            if (input.PauseGame)
            {
                ScreenManager.AddScreen(new PauseMenu());
                return;
            }


            //once the hold time has passed, pressing A on any controller loads the next stage
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)

            {
                // timeToMoveOn is only set while the state is MissionBriefing, so A is ignored
                // during saving or device selection.
                if (timeToMoveOn && GamePad.GetState(i).Buttons.A == ButtonState.Pressed)
                {
                    // Break so that one press loads the stage only once even if several pads hold
                    // A.
                    moveOnToNextScreen();
                    break;
                }
            }
        }

        /// <summary>
        /// Load graphics content needed for the loading screen.
        /// </summary>
        public override void LoadContent()
        {
            // Create our own content manager to load unloadable assets.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            HelpScreen = new Sprite();
            HelpScreen.Scale = 1f;
            HelpScreen.LoadContent(content, "MissionBriefingEB");
            // Centres the briefing image in the viewport using its unscaled texture size, which
            // matches Scale 1.
            HelpScreen.Position = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width) / 2 - HelpScreen.mSpriteTexture.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2 - HelpScreen.mSpriteTexture.Height / 2);

            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1f;
            ControllerButtons.LoadContent(content, "ControllerButtons1");

            // Resets the game clock's elapsed time after loading so the load time is not counted
            // as one long frame.
            ScreenManager.Game.ResetElapsedTime();

            spriteBatch = ScreenManager.SpriteBatch;
            spriteFont = content.Load<SpriteFont>("Arial");

            // Trial players skip saving and go straight to the briefing. A full-mode player who
            // began in trial must pick a device before saving; the flag is cleared so this happens
            // only once.
            if (!Guide.IsTrialMode)
            {
                //If the user just went from trial mode to full mode, prompt them to choose
                //a new storage device, which will create a new save and unlock the game
                if (ScreenManager.UserStartedGameInTrialMode)
                {
                    ScreenManager.UserStartedGameInTrialMode = false;
                    currentScreenState = ScreenState.LoadingStorageDevice;
                }
                else
                {
                    //Start saving immediately
                    currentScreenState = ScreenState.Saving;
                }
            }
            else
            {
                currentScreenState = ScreenState.MissionBriefing;
            }
        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion


        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Saving runs once per screen entry: a missing or disconnected device sends the flow
            // to device selection, which returns here once a connected device is chosen.
            if (currentScreenState.Equals(ScreenState.Saving))
            {
                //If not connected, attempt to open the device selector
                if (ScreenManager.StorageDisk == null || !ScreenManager.StorageDisk.IsConnected)
                {
                    currentScreenState = ScreenState.LoadingStorageDevice;
                }
                else
                {
                    // The leader's stats are tied to the first active controller and the
                    // subordinate's to the second, so ActiveControllers must hold two entries in a
                    // two-player game.
                    StorageHandler.SaveCurrentGameStats(ScreenManager.StorageDisk, ScreenManager.ActiveControllers[0], ScreenManager.LeaderMissionStats);
                    if (ScreenManager.Is2PlayerGame)
                    {
                        StorageHandler.SaveSubordinateGameStats(ScreenManager.StorageDisk, ScreenManager.ActiveControllers[1], ScreenManager.SubordinateMissionStats);
                    }
                    currentScreenState = ScreenState.MissionBriefing;
                }
            }
            else if (currentScreenState.Equals(ScreenState.LoadingStorageDevice))
            {
                // Guards against starting a second selector while one opened here is still
                // pending.
                if (!isStorageDeviceLoadingFromThisScreen)
                {
                    if (ScreenManager.StorageDisk != null && ScreenManager.StorageDisk.IsConnected)
                    {
                        currentScreenState = ScreenState.Saving;
                        return;
                    }

                    //If a device isn't selected or connected, load another storage device
                    if ((ScreenManager.StorageDisk == null) || !ScreenManager.StorageDisk.IsConnected)
                    {
                        // Only one guide can be shown at a time, so the selector waits until the
                        // guide closes and is retried on a later update.
                        if (!Guide.IsVisible) //storage selector will fail if the guide is enabled because it needs to display
                        {
                            result = Guide.BeginShowStorageDeviceSelector(null, null);
                            isStorageDeviceLoadingFromThisScreen = true;
                        }
                    }
                }

                // Polled every frame until the selector finishes. If the player cancels or picks a
                // disconnected device, the state stays LoadingStorageDevice and the next update
                // opens the selector again.
                if (result != null && result.IsCompleted)
                {
                    if (result.IsCompleted)
                    {
                        ScreenManager.StorageDisk = Guide.EndShowStorageDeviceSelector(result);
                        isStorageDeviceLoadingFromThisScreen = false;
                        result = null;
                        if (ScreenManager.StorageDisk != null && ScreenManager.StorageDisk.IsConnected)
                        {
                            currentScreenState = ScreenState.Saving;
                        }
                    }
                }
            }
            else
            {
                // Zero marks "not yet stamped", so entry is recorded on the first briefing update.
                // If total game time truncates to 0 here, the stamp is taken again on later frames
                // until it is nonzero.
                if (entryTime.Equals(0))
                {
                    entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                }

                elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

                // Strictly greater with whole seconds: with holdMe 1, entry at 10 unlocks only
                // once the truncated time reads 12, so the hold lasts between one and two seconds.
                if ((elapsedSeconds - entryTime) > holdMe)
                {
                    timeToMoveOn = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            //Draw the helpscreen 
            HelpScreen.Draw(spriteBatch);

            //Add "A" buttopn on bottom to indicate it has to be pressed to proceed.
            spriteBatch.Draw(
                    ControllerButtons.mSpriteTexture,
                    ScreenManager.ControllerButtonPositionRight,
                    new Rectangle(0, 163, 288, 54)
                    , Color.White,
                    0,
                    Vector2.Zero,
                    0.65f,
                    SpriteEffects.None,
                    0f);

            spriteBatch.End();

            // When exiting the helpscreen, fade the screen to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        private void moveOnToNextScreen()
        {
            proceedToExit = true;
            // Statistics are cleared only after they were saved in Saving, so the boss stage
            // starts from empty counts.
            ScreenManager.ClearCurrentStageStatistics();

            if (ScreenManager.Is2PlayerGame)
            {
                LoadingScreen.Load(ScreenManager, false, new TwoPlayer_EngageTheBoss());
            }
            else
            {
                LoadingScreen.Load(ScreenManager, false, new EngageTheBoss());
            }
        }

        enum ScreenState
        {
            LoadingStorageDevice,
            Saving,
            MissionBriefing
        }
        #endregion
    }
}
