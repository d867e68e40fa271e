#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Car chase briefing screen, the last chapter's. It moves from LoadingStorageDevice and
    /// Saving to MissionBriefing, and only then accepts A to continue.
    /// </summary>
    class MissionObjectiveScreen_CarChase : GameScreen
    {
        #region Fields
        Sprite ControllerButtons; //texture file to display A-button

        SpriteBatch spriteBatch;
        Sprite HelpScreen;

        ContentManager content;

        bool timeToMoveOn = false;
        int entryTime = 0;
        int elapsedSeconds = 0;

        int holdMe = 1;

        IAsyncResult result;
        bool isStorageDeviceLoadingFromThisScreen = false;

        ScreenState currentScreenState;
        #endregion

        #region Initialization
        public MissionObjectiveScreen_CarChase()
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

            //once the hold time has passed, pressing A on any controller loads the car chase
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (timeToMoveOn && GamePad.GetState(i).Buttons.A == ButtonState.Pressed)
                {
                    moveOnToNextScreen();
                    break;
                }
            }
        }

        /// <summary>
        /// Load graphics content needed for the briefing screen.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            HelpScreen = new Sprite();
            HelpScreen.Scale = 1f;
            HelpScreen.LoadContent(content, "MissionBriefingCC");
            HelpScreen.Position = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width) / 2 - HelpScreen.mSpriteTexture.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2 - HelpScreen.mSpriteTexture.Height / 2);

            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1f;
            ControllerButtons.LoadContent(content, "ControllerButtons1");

            ScreenManager.Game.ResetElapsedTime();

            spriteBatch = ScreenManager.SpriteBatch;

            // Trial players save nothing and go straight to the briefing. A full-mode player who
            // began in trial must pick a device before saving.
            if (!Guide.IsTrialMode)
            {
                if (ScreenManager.UserStartedGameInTrialMode)
                {
                    ScreenManager.UserStartedGameInTrialMode = false;
                    currentScreenState = ScreenState.LoadingStorageDevice;
                }
                else
                {
                    currentScreenState = ScreenState.Saving;
                }
            }
            else
            {
                currentScreenState = ScreenState.MissionBriefing;
            }
        }

        /// <summary>
        /// Unload graphics content used by the screen.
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

            if (currentScreenState.Equals(ScreenState.Saving))
            {
                //If not connected, attempt to open the device selector
                if (ScreenManager.StorageDisk == null || !ScreenManager.StorageDisk.IsConnected)
                {
                    currentScreenState = ScreenState.LoadingStorageDevice;
                }
                else
                {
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
                if (!isStorageDeviceLoadingFromThisScreen)
                {
                    if (ScreenManager.StorageDisk != null && ScreenManager.StorageDisk.IsConnected)
                    {
                        currentScreenState = ScreenState.Saving;
                        return;
                    }

                    //If a device isn't selected or connected, load another storage device
                    if (((ScreenManager.StorageDisk == null) || !ScreenManager.StorageDisk.IsConnected) && !Guide.IsVisible)
                    {
                        result = Guide.BeginShowStorageDeviceSelector(null, null);
                        isStorageDeviceLoadingFromThisScreen = true;
                    }
                }

                // Polled every frame until the selector finishes; a cancelled or disconnected
                // choice opens the selector again on the next update.
                if (result != null && result.IsCompleted)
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
            else
            {
                if (entryTime.Equals(0))
                {
                    entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                }

                elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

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

            //Add "A" button on bottom to indicate it has to be pressed to proceed.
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
            // Statistics are cleared only after they were saved, so the car chase starts from
            // empty counts.
            ScreenManager.ClearCurrentStageStatistics();

            if (ScreenManager.Is2PlayerGame)
            {
                LoadingScreen.Load(ScreenManager, false, new TwoPlayer_CarChase());
            }
            else
            {
                LoadingScreen.Load(ScreenManager, false, new CarChase());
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
