/*
 * Shows the last stage's statistics over a centred mission-briefing image, saves game stats first
 * when not in trial mode, and then lets the A button on any of the four gamepads load the next
 * gameplay screen. LoadContent picks the starting phase. Update then moves through the phases:
 * LoadingStorageDevice polls an asynchronous device selector until a connected device is set,
 * Saving writes the stats and moves to MissionBriefing, and only in MissionBriefing does the timer
 * run. The timer sets the flag that HandleInput waits for, and moveOnToNextScreen clears the stage
 * statistics before loading the next screen.
 */
#region Using blocks

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

#endregion Using blocks

namespace GameStateManagement
{
    /// <summary>
    /// This screen shows stats after an area battle.
    /// </summary>
    class MissionObjectiveScreen_GP4 : GameScreen
    {
        #region Enumerations
        /// <summary>
        /// Update handles one phase per frame, and the timer runs only once MissionBriefing is
        /// reached.
        /// </summary>
        private enum ScreenPhase
        {
            LoadingStorageDevice,
            Saving,
            MissionBriefing,
        }
        #endregion Enumerations

        #region Fields 

        Sprite ControllerButtons;
        SpriteBatch spriteBatch;
        string missionStatistics = string.Empty;
        Sprite HelpScreen;
        SpriteFont spriteFont;
        ContentManager content;
        GameTime elapsedTime = new GameTime();
        Vector2 statisticsDisplayPosition;
        bool timeToMoveOn = false;
        /// <summary>
        /// Zero means the entry time has not yet been recorded.
        /// </summary>
        int entryTime = 0;
        int elapsedSeconds = 0;
        /// <summary>
        /// Whole seconds that must be exceeded before the player may continue.
        /// </summary>
        int holdMe = 1;
        bool proceedToExit = false;

        /// <summary>
        /// Pending device-selector request, polled on each frame until it completes.
        /// </summary>
        IAsyncResult result;
        /// <summary>
        /// Set while this screen has a selector open, so that a second selector is not started.
        /// </summary>
        private bool isStorageDeviceLoadingFromThisScreen = false;
        private ScreenPhase currentScreenState;

        #endregion Fields 

        #region Constructors 

        /// <summary>
        /// Constructor.
        /// </summary>
        public MissionObjectiveScreen_GP4()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            
        }
        #endregion Constructors 

        #region Methods 

        /// <summary>
        /// Handles player input.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Pause is checked first, so a pause press wins over A on the same frame.
            if (input.PauseGame)
            {
                ScreenManager.AddScreen(new PauseMenu());
            }
            else if (timeToMoveOn)
            {
                for (PlayerIndex controller = PlayerIndex.One;
                    controller <= PlayerIndex.Four;
                    controller++)
                {
                    if (GamePad.GetState(controller).Buttons.A == ButtonState.Pressed)
                    {
                        moveOnToNextScreen();
                        // Returning stops other pads that are also pressing A from starting the
                        // move a second time.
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
            HelpScreen.Scale = 1;


            HelpScreen = new Sprite();
            HelpScreen.Scale = 1;
            HelpScreen.LoadContent(content, "MissionBriefingGP4");
            // Centres the image with integer division: a 1280x720 viewport and an 800x600 texture
            // give (240, 60).
            HelpScreen.Position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - HelpScreen.mSpriteTexture.Width / 2,
                ScreenManager.GraphicsDevice.Viewport.Height / 2 - HelpScreen.mSpriteTexture.Height / 2);

            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1;
            ControllerButtons.LoadContent(content, "ControllerButtons1");

            // Resets XNA's elapsed time so the frames after loading do not try to catch up on the
            // load time.
            ScreenManager.Game.ResetElapsedTime();
            spriteBatch = ScreenManager.SpriteBatch;
            spriteFont = content.Load<SpriteFont>("Arial");


            // The stats text starts 15 px right of and 150 px below the image's top-left corner.
            statisticsDisplayPosition = HelpScreen.Position + new Vector2(15f, 150);

            // Trial mode skips saving. A game that started in trial mode and is no longer in trial
            // goes through device selection first. Otherwise it saves directly, and Saving itself
            // falls back to selection if no device is connected.
            if (!Guide.IsTrialMode)
            {
                if (ScreenManager.UserStartedGameInTrialMode)
                {
                    ScreenManager.UserStartedGameInTrialMode = false;
                    currentScreenState = ScreenPhase.LoadingStorageDevice;
                }
                else
                {
                    currentScreenState = ScreenPhase.Saving;
                }
            }
            else
            {
                currentScreenState = ScreenPhase.MissionBriefing;
            }

            
        }

        public override void UnloadContent()
        {
            // Releases everything loaded through this screen's own ContentManager.
            content.Unload();
        }


        /// <summary>
        /// Updates the screen. Saves the game stats when possible and allows moving on
        /// once a short delay has passed.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (currentScreenState.Equals(ScreenPhase.Saving))
            {
                // Saving needs a connected device. Without one the phase reverts to selection and
                // nothing is written this frame.
                if (ScreenManager.StorageDisk == null ||
                    !ScreenManager.StorageDisk.IsConnected)
                {
                    currentScreenState = ScreenPhase.LoadingStorageDevice;
                    return;
                }
                // Controller 0 holds the leader's stats and controller 1 the subordinate's.
                StorageHandler.SaveCurrentGameStats(ScreenManager.StorageDisk, 
                    ScreenManager.ActiveControllers[0],
                    ScreenManager.LeaderMissionStats);

                if (ScreenManager.Is2PlayerGame)
                {
                    StorageHandler.SaveSubordinateGameStats(ScreenManager.StorageDisk,
                    ScreenManager.ActiveControllers[1],
                    ScreenManager.SubordinateMissionStats);
                }

                // Leaving Saving at once means the stats are written only on this pass.
                currentScreenState = ScreenPhase.MissionBriefing;

            }

            else if (currentScreenState.Equals(ScreenPhase.LoadingStorageDevice))
            {
                // The selector opens only when no request from this screen is pending, no
                // connected device exists and the Guide is hidden. If the Guide is showing, the
                // attempt repeats next frame.
                if (!isStorageDeviceLoadingFromThisScreen &&
                    (ScreenManager.StorageDisk == null ||
                    !ScreenManager.StorageDisk.IsConnected))
                {
                    if (!Guide.IsVisible)
                    {
                        result = Guide.BeginShowStorageDeviceSelector(null, null);
                        isStorageDeviceLoadingFromThisScreen = true;
                    }
                }
                else if (!isStorageDeviceLoadingFromThisScreen)
                {
                    // A connected device is already set, so no selection is needed.
                    currentScreenState = ScreenPhase.Saving;
                    return;
                }

                // Keeps returning until the selector finishes, which blocks the timer and the
                // other phases.
                if (result == null || !result.IsCompleted)
                    return;

                if (result.IsCompleted)
                {
                    // If the player cancels or picks nothing usable, the phase stays
                    // LoadingStorageDevice, and with the flag cleared the selector opens again
                    // next frame.
                    ScreenManager.StorageDisk = Guide.EndShowStorageDeviceSelector(result);

                    isStorageDeviceLoadingFromThisScreen = false;

                    result = null;

                    if (ScreenManager.StorageDisk != null &&
                        ScreenManager.StorageDisk.IsConnected)
                    {
                        currentScreenState = ScreenPhase.Saving;
                    }
                }
                // Returning here keeps the timer from starting during device selection.
                return;
            }



            #region timer code
            // Seconds are truncated. An entry at 10.9 s records 10, and at 12.0 s the difference
            // is 2 > 1, so continuing is allowed after roughly 1.1 to 2 real seconds. An entry
            // before 1 s records 0 and is re-read on the next frame.
            if (entryTime.Equals(0))
            {
                entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
            }
            elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
            if ((elapsedSeconds - entryTime) > holdMe)
            {
                timeToMoveOn = true;
            }
            #endregion

        }

        public override void Draw(GameTime gameTime)
        {
            // Rebuilt on every frame from the current ScreenManager statistics.
            missionStatistics = string.Empty + "Missiles used: "
               + ScreenManager.CurrentStageStatistics._missilesUsed
               + "\nFacilities destroyed: " + ScreenManager.CurrentStageStatistics._facilityHits
               + "\nGround defence systems destroyed: " + ScreenManager.CurrentStageStatistics._groundDefenceHits
               + "\nDrones shot down: " + ScreenManager.CurrentStageStatistics._droneHits
               + "\nHits on target: " + ScreenManager.CurrentStageStatistics._hitsOnTarget
               + "\nPoints earned in this chapter: " + ScreenManager.CurrentStageStatistics._pointsEarned
               + "\nTotal points: " + ScreenManager.PointsEarned;

            spriteBatch.Begin();
            // The text is hidden once the player has chosen to continue.
            if (!proceedToExit)
            {
                // A black copy one pixel down and right, drawn under the white one, gives a drop
                // shadow.
                spriteBatch.DrawString(spriteFont, missionStatistics, statisticsDisplayPosition + Vector2.One, Color.Black);
                spriteBatch.DrawString(spriteFont, missionStatistics, statisticsDisplayPosition, Color.White);
            }

            HelpScreen.Draw(spriteBatch);
            // Draws the 288x54 region at y = 163 of the button sheet, scaled to 65% (about
            // 187x35).
            spriteBatch.Draw(ControllerButtons.mSpriteTexture, ScreenManager.ControllerButtonPositionRight,
                new Rectangle(0, 163, 288, 54), Color.White, 0, Vector2.Zero, .65f, SpriteEffects.None, 0); 
            spriteBatch.End();

            
            // During a transition the screen is faded toward black by the inverse of the
            // transition alpha.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        #endregion Methods 

        #region Private Methods

        // when a player chooses to continue
        private void moveOnToNextScreen()
        {
            // Set before clearing so that Draw stops showing the statistics being reset.
            proceedToExit = true;
            ScreenManager.ClearCurrentStageStatistics();


            // Two-player games load the two-player screen and single-player games load the
            // final-ambush screen, both without a loading-screen delay flag.
            if (ScreenManager.Is2PlayerGame)
            {
                LoadingScreen.Load(ScreenManager, false, new TwoPlayer_GP2());
            }
            else
            {
                LoadingScreen.Load(ScreenManager, false, new GameplayScreen_FinalAmbush());
            }

            
            
        }
        #endregion Private Methods
    }
}
