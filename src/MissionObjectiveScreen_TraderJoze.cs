/*
 * Shows the finished stage's statistics over a centred briefing background and, once any gamepad
 * presses A, loads the TraderJose screen. LoadContent picks a starting state: a full game that
 * began in trial mode first asks for a storage device, another full game saves straight away, and
 * a trial game skips saving. Update then runs a small state machine. LoadingStorageDevice opens
 * the Guide selector and polls its result each frame. Saving writes the leader's stats, plus the
 * subordinate's in two-player games, and then switches to MissionBriefing. MissionBriefing starts
 * a short timer, after which HandleInput accepts A.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace GameStateManagement
{
    class MissionObjectiveScreen_TraderJoze : GameScreen
    {
        #region Fields

        /// <summary>
        /// Controller button images.
        /// </summary>
        Sprite ControllerButtons;
        SpriteBatch spriteBatch;

        Sprite TJBackground;
        SpriteFont spriteFont;

        ContentManager content;

        GameTime elapsedTime = new GameTime();

        /// <summary>
        /// Set by Update only after the hold period in MissionBriefing has passed, so HandleInput
        /// ignores A presses before then.
        /// </summary>
        bool timeToMoveOn = false;
        /// <summary>
        /// An entryTime of zero means the timer has not started yet. All three values are whole
        /// seconds of total game time. For example, if entryTime is 40, A is accepted from second
        /// 43 onward, because the difference must exceed holdMe (2).
        /// </summary>
        int entryTime = 0, elapsedSeconds = 0, holdMe = 2;
        string missionStatistics = string.Empty;

        Vector2 statisticsDisplayPosition;

        /// <summary>
        /// Once set, Draw stops drawing the statistics text, while the background and button image
        /// keep drawing.
        /// </summary>
        bool proceedToExit = false;

        /// <summary>
        /// Holds the pending selector call. It is non-null only between
        /// BeginShowStorageDeviceSelector and EndShowStorageDeviceSelector.
        /// </summary>
        IAsyncResult result;
        /// <summary>
        /// Keeps Update from opening a second selector while one is still pending.
        /// </summary>
        bool isStorageDeviceLoadingFromThisScreen = false;

        enum StorageDeviceScreenStatus { LoadingStorageDevice, Saving, MissionBriefing };
        StorageDeviceScreenStatus currentScreenState;

        #endregion

        #region Initialization
        /// <summary>
        /// Constructs the mission objective screen.
        /// </summary>
        public MissionObjectiveScreen_TraderJoze()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Pausing takes priority, so an A press in the same frame is ignored.
            if (input.PauseGame)
            {
                ScreenManager.AddScreen(new PauseMenu());
            }
            else if (timeToMoveOn)
            {
                // Checks controllers One through Four, so any connected pad can advance, not only
                // the active controllers. The break makes sure only one pad triggers
                // moveOnToNextScreen in a frame.
                for (PlayerIndex x = PlayerIndex.One; x <= PlayerIndex.Four; x++)
                {
                    if (GamePad.GetState(x).Buttons.A == ButtonState.Pressed)
                    {
                        moveOnToNextScreen();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Loads graphics content for this screen into its own ContentManager.
        /// </summary>
        public override void LoadContent()
        {
            // The ContentManager is created only once, so a repeated LoadContent reuses it, and
            // UnloadContent frees everything it loaded.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            TJBackground = new Sprite();
            TJBackground.Scale = 1f;
            TJBackground.LoadContent(content, "MissionBriefingTJ");
            // Calculate the screen position to center the background image on.
            TJBackground.Position = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width / 2) - (TJBackground.mSpriteTexture.Width / 2),
                                                     (ScreenManager.GraphicsDevice.Viewport.Height / 2) - (TJBackground.mSpriteTexture.Height / 2));

            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1f;
            ControllerButtons.LoadContent(content, "ControllerButtons1");

            // Tells the game not to run a burst of catch-up updates for the time spent loading.
            ScreenManager.Game.ResetElapsedTime();

            spriteBatch = ScreenManager.SpriteBatch;
            spriteFont = content.Load<SpriteFont>("Arial");

            // The text starts 15 pixels right of and 250 pixels below the background's top-left
            // corner.
            statisticsDisplayPosition = TJBackground.Position +
                new Vector2(15.0f, 250);

            // A trial game never saves; it goes straight to the briefing.
            if (!Guide.IsTrialMode)
            {
                if (ScreenManager.UserStartedGameInTrialMode)
                {
                    // The flag is cleared so that the device prompt after leaving trial mode
                    // happens only once. Later screens then save directly.
                    ScreenManager.UserStartedGameInTrialMode = false;
                    currentScreenState = StorageDeviceScreenStatus.LoadingStorageDevice;
                }
                else
                    currentScreenState = StorageDeviceScreenStatus.Saving;
            }
            else
                currentScreenState = StorageDeviceScreenStatus.MissionBriefing;
        }

        /// <summary>
        /// Unloads graphics content for this screen.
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
            // The base update advances the transition state that Draw uses for the fade.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (currentScreenState.Equals(StorageDeviceScreenStatus.Saving))
            {
                //If the storagedevice hasbeen disconnected, reconnect via the StorageDevice selection screen
                if (ScreenManager.StorageDisk == null || ScreenManager.StorageDisk.IsConnected == false)
                {
                    currentScreenState = StorageDeviceScreenStatus.LoadingStorageDevice;
                }
                else
                {
                    // ActiveControllers[0] is the leader's controller, and its stats are saved
                    // under that controller.
                    StorageHandler.SaveCurrentGameStats(ScreenManager.StorageDisk,
                        ScreenManager.ActiveControllers[0], ScreenManager.LeaderMissionStats);

                    if (ScreenManager.Is2PlayerGame)
                    {
                        // In two-player games, ActiveControllers[1] holds the subordinate's
                        // controller.
                        StorageHandler.SaveSubordinateGameStats(ScreenManager.StorageDisk,
                            ScreenManager.ActiveControllers[1], ScreenManager.SubordinateMissionStats);
                    }

                    // Leaving Saving right away means the stats are written once per entry into
                    // this state, not every frame.
                    currentScreenState = StorageDeviceScreenStatus.MissionBriefing;
                }
            }
            else if (currentScreenState.Equals(StorageDeviceScreenStatus.LoadingStorageDevice))
            {
                /*
                 * Only request the device if not requested from this screen already
                 * and if the StorageDevice has been disconnected manually from the player
                 */
                if (!isStorageDeviceLoadingFromThisScreen &&
                   (ScreenManager.StorageDisk == null || ScreenManager.StorageDisk.IsConnected == false))
                {
                    // The selector can't open while the Guide is already on screen. The request is
                    // tried again on a later frame, because isStorageDeviceLoadingFromThisScreen
                    // stays false.
                    if (!Guide.IsVisible)
                    {
                        // Begin the process by prompting the user for a storage device:
                        result = Guide.BeginShowStorageDeviceSelector(null, null);
                        isStorageDeviceLoadingFromThisScreen = true;
                    }
                }
                else if (!isStorageDeviceLoadingFromThisScreen)
                {
                    // A connected device is already set, so no selection is needed.
                    currentScreenState = StorageDeviceScreenStatus.Saving;
                    // Return so the polling below does not run with no pending result.
                    return;
                }

                // Polls the asynchronous selector and returns until the user has finished
                // choosing.
                if (result == null || !result.IsCompleted)
                    return;

                if (result.IsCompleted)
                {
                    // Store the storage device the user selected:
                    ScreenManager.StorageDisk = Guide.EndShowStorageDeviceSelector(result);
                    // Clearing the flag and the result lets a later disconnection prompt again.
                    isStorageDeviceLoadingFromThisScreen = false;
                    result = null;

                    // If the user cancels, or the device is not connected, the state stays
                    // LoadingStorageDevice. The next frame then opens the selector again.
                    if (ScreenManager.StorageDisk != null && ScreenManager.StorageDisk.IsConnected)
                        currentScreenState = StorageDeviceScreenStatus.Saving;
                }
            }
            else
            {
                // The timer starts on the first MissionBriefing frame, so time spent choosing a
                // device or saving is not counted.
                if (entryTime.Equals(0))
                {
                    entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                }

                this.elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

                //Give the player a few seconds to read the text
                if (this.elapsedSeconds - entryTime > holdMe)
                {
                    timeToMoveOn = true;
                }
            }
        }

        /// <summary>
        /// Draws the mission statistics screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            // The text is rebuilt every frame from ScreenManager.CurrentStageStatistics and the
            // running total in ScreenManager.PointsEarned.
            this.missionStatistics = string.Empty +
                                    "Missiles used: " + ScreenManager.CurrentStageStatistics._missilesUsed.ToString() +
                                    "\nFacilities destroyed: " + ScreenManager.CurrentStageStatistics._facilityHits.ToString() +
                                    "\nGround defence systems destroyed: " + ScreenManager.CurrentStageStatistics._groundDefenceHits.ToString() +
                                    "\nDrones shot down: " + ScreenManager.CurrentStageStatistics._droneHits.ToString() +
                                    "\nHits on target: " + ScreenManager.CurrentStageStatistics._hitsOnTarget.ToString() +
                                    "\nPoints earned: " + ScreenManager.CurrentStageStatistics._pointsEarned.ToString() +
                                    "\nTotal Points: " + ScreenManager.PointsEarned.ToString();

            spriteBatch.Begin();

            if (!proceedToExit)
            {
                //Draw the statistics
                //Draw the shade for the "enlarged" version of the text.
                spriteBatch.DrawString(spriteFont, this.missionStatistics, statisticsDisplayPosition +
                    Vector2.One,
                    Color.Black);
                //Write out the main message
                spriteBatch.DrawString(spriteFont, this.missionStatistics, statisticsDisplayPosition,
                                                                                            Color.White);
            }
            this.TJBackground.Draw(spriteBatch);

            // Draws the 288x54 region at (0, 163) of the ControllerButtons sheet, scaled by 0.65
            // to about 187x35 pixels, at the shared right-hand button position.
            spriteBatch.Draw(this.ControllerButtons.mSpriteTexture, this.ScreenManager.ControllerButtonPositionRight,
                                           new Rectangle(0, 163, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f,
                                           SpriteEffects.None, 0f);

            spriteBatch.End();

            // If the game is transitioning on or off, fade it out to black.
            if (this.TransitionPosition > 0)
                this.ScreenManager.FadeBackBufferToBlack(255 - this.TransitionAlpha);
        }

        private void moveOnToNextScreen()
        {
            // Hides the statistics text before the current stage statistics are cleared, so the
            // reset values are never shown.
            proceedToExit = true;
            ScreenManager.ClearCurrentStageStatistics();
            // Hands over to the loading screen with TraderJose as the next screen. The false
            // argument is passed as is to LoadingScreen.Load.
            LoadingScreen.Load(this.ScreenManager, false, new GameScreen[] { new TraderJose() });
        }

        #endregion
    }
}
