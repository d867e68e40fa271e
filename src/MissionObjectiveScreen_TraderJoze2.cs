/*
 * Shows a trader mission briefing with the finished stage's statistics, after first saving mission
 * statistics to a storage device outside trial mode. LoadContent chooses whether the screen starts
 * by selecting a device, by saving, or, in trial mode, directly at the briefing. Update drives
 * that sequence and starts the hold timer only once the briefing state is reached. After the hold,
 * A on any pad clears the stage statistics and loads the next screen, while the pause button opens
 * the pause menu at any time.
 */
using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace GameStateManagement
{
    internal class MissionObjectiveScreen_TraderJoze2 : GameScreen
    {
        Sprite ControllerButtons;
        SpriteBatch spriteBatch;
        Sprite TJBackground;
        SpriteFont spriteFont;
        private ContentManager content;
        /// <summary>
        /// timeToMoveOn unlocks button handling; proceedToExit is set on leaving and stops the
        /// statistics text being drawn.
        /// </summary>
        private bool timeToMoveOn, proceedToExit;
        /// <summary>
        /// Rebuilt from the current stage statistics on every Draw.
        /// </summary>
        private string missionStatistics = String.Empty;
        /// <summary>
        /// A two-second hold: input unlocks once truncated game time exceeds entryTime by more than
        /// 2, so entering at 10 s unlocks at 13 s.
        /// </summary>
        private int holdMe = 2, entryTime, elapsedSeconds;
        private Vector2 statisticsDisplayPosition;
        GameTime elapsedTime = new GameTime();
        /// <summary>
        /// Pending storage-device selector opened by this screen; read and cleared in Update once
        /// it completes, while the flag below blocks opening another meanwhile.
        /// </summary>
        private IAsyncResult result;
        private bool isStorageDeviceLoadingFromThisScreen = false;
        /// <summary>
        /// MissionBriefing is the only state in which the hold timer runs; the other two return
        /// early from Update.
        /// </summary>
        private enum cScreenState { LoadingStorageDevice, Saving, MissionBriefing };
        private cScreenState currentScreenState;

        public MissionObjectiveScreen_TraderJoze2()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            if (input.PauseGame)
            {
                // Pause is checked first, so on a frame with pause pressed no A press is read.
                this.ScreenManager.AddScreen(new PauseMenu());
            }
            else
            {
                if (timeToMoveOn)
                {
                    for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                    {
                        GamePadState currentState = GamePad.GetState(playerIndex);

                        // The first pad from One to Four with A pressed leaves the screen.
                        if (currentState.Buttons.A == ButtonState.Pressed)
                        {
                            moveOnToNextScreen();
                            return;
                        }
                    }
                }
            }
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            this.TJBackground = new Sprite();
            TJBackground.Scale = 1.0f;
            TJBackground.LoadContent(content, "MissionBriefingTJ2");
            TJBackground.Position = new Vector2((this.ScreenManager.GraphicsDevice.Viewport.Width / 2 - TJBackground.mSpriteTexture.Width / 2),
                                             (this.ScreenManager.GraphicsDevice.Viewport.Height / 2 - TJBackground.mSpriteTexture.Height / 2));
            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1.0f;
            ControllerButtons.LoadContent(content, "ControllerButtons1");

            this.ScreenManager.Game.ResetElapsedTime();
            this.spriteBatch = this.ScreenManager.SpriteBatch;
            this.spriteFont = this.content.Load<SpriteFont>("Arial");
            // Statistics text starts 15 px right of and 250 px below the background's top-left
            // corner.
            this.statisticsDisplayPosition = (this.TJBackground.Position) + new Vector2(15, 250);

            // A full game that began in trial mode goes through device selection first and clears
            // the flag; a full game otherwise saves at once, and trial mode never saves.
            if (!Guide.IsTrialMode)
            {
                if (ScreenManager.UserStartedGameInTrialMode == true)
                {
                    this.ScreenManager.UserStartedGameInTrialMode = false;
                    this.currentScreenState = cScreenState.LoadingStorageDevice;
                }
                else
                {
                    this.currentScreenState = cScreenState.Saving;
                }
            }
            else
            {
                this.currentScreenState = cScreenState.MissionBriefing;
            }
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (this.currentScreenState.Equals(cScreenState.Saving))
            {
                // A missing or disconnected device sends the screen back to device selection
                // before anything is saved.
                if (this.ScreenManager.StorageDisk == null ||
                    this.ScreenManager.StorageDisk.IsConnected == false)
                {
                    this.currentScreenState = cScreenState.LoadingStorageDevice;
                    return;
                }
                else
                {
                    //save best file and current file

                    StorageHandler.SaveCurrentGameStats(this.ScreenManager.StorageDisk, this.ScreenManager.ActiveControllers[0],
                                                            this.ScreenManager.LeaderMissionStats);

                    // Leader statistics were just saved under ActiveControllers[0]; the
                    // subordinate's are saved under ActiveControllers[1] only in a two-player
                    // game.
                    if (this.ScreenManager.Is2PlayerGame)
                    {
                        StorageHandler.SaveSubordinateGameStats(this.ScreenManager.StorageDisk, this.ScreenManager.ActiveControllers[1],
                                                                    this.ScreenManager.SubordinateMissionStats);
                    }

                    // The save runs once; later updates go straight to the hold timer.
                    this.currentScreenState = cScreenState.MissionBriefing;
                }
            }
            else
            {
                if (this.currentScreenState.Equals(cScreenState.LoadingStorageDevice))
                {
                    if (!this.isStorageDeviceLoadingFromThisScreen)
                    {
                        // A device that is already connected needs no selector, so saving starts
                        // on the next update.
                        if (this.ScreenManager.StorageDisk != null &&
                            this.ScreenManager.StorageDisk.IsConnected)
                        {
                            this.currentScreenState = cScreenState.Saving;
                            return;
                        }

                        if (this.ScreenManager.StorageDisk == null ||
                                this.ScreenManager.StorageDisk.IsConnected == false)
                        {
                            // The selector opens only while the Guide is hidden; otherwise it is
                            // retried on a later frame.
                            if (!Guide.IsVisible)
                            {
                                result = Guide.BeginShowStorageDeviceSelector(null, null);
                                this.isStorageDeviceLoadingFromThisScreen = true;
                            }
                        }
                    }

                    // The selector result is polled each frame instead of blocked on.
                    if (this.result != null)
                    {
                        if (this.result.IsCompleted)
                        {
                            this.ScreenManager.StorageDisk = Guide.EndShowStorageDeviceSelector(result);
                            this.isStorageDeviceLoadingFromThisScreen = false;
                            this.result = null;

                            // If no device comes back or it is not connected, the state is
                            // unchanged and the selector is opened again on a later frame.
                            if (this.ScreenManager.StorageDisk != null)
                            {
                                if (this.ScreenManager.StorageDisk.IsConnected)
                                {
                                    this.currentScreenState = cScreenState.Saving;
                                }
                            }
                        }
                    }

                    // Returns until saving is done, so the hold timer has not started yet.
                    return;
                }
            }

            // Zero counts as unset, so entry time is recorded on the first briefing update whose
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
        /// Draws the mission briefing screen with the stage statistics.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Kills come from the ground-defence hit counter, and the total comes from the screen
            // manager's running points rather than the stage statistics.
            this.missionStatistics = String.Empty + "Shots fired: " + this.ScreenManager.CurrentStageStatistics._missilesUsed.ToString() +
                                                                   "\nKills: " + this.ScreenManager.CurrentStageStatistics._groundDefenceHits.ToString() +
                                                                   "\nHits on target: " + this.ScreenManager.CurrentStageStatistics._hitsOnTarget.ToString() +
                                                                   "\nHits taken: " + this.ScreenManager.CurrentStageStatistics._hitsTaken.ToString() +
                                                                   "\nPoints earned: " + this.ScreenManager.CurrentStageStatistics._pointsEarned.ToString() +
                                                                   "\nTotal Points: " + this.ScreenManager.PointsEarned.ToString();

            this.spriteBatch.Begin();

            // Once moveOnToNextScreen has cleared the stage statistics, the text is no longer
            // drawn during the transition out.
            if (!this.proceedToExit)
            {
                // Drawn twice, first in black offset one pixel down and right, then in white on
                // top, giving a drop shadow.
                this.spriteBatch.DrawString(this.spriteFont, this.missionStatistics, (this.statisticsDisplayPosition) + Vector2.One, Color.Black);
                this.spriteBatch.DrawString(this.spriteFont, this.missionStatistics, this.statisticsDisplayPosition, Color.White);
            }

            this.TJBackground.Draw(spriteBatch);
            // The button prompt is the 288x54 region at y=163 of the sheet, scaled to 0.65.
            spriteBatch.Draw(this.ControllerButtons.mSpriteTexture, this.ScreenManager.ControllerButtonPositionRight,
                                new Rectangle(0, 163, 288, 54), Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
            this.spriteBatch.End();

            // While transitioning, alpha 255 − TransitionAlpha darkens the frame, which is 0 when
            // the screen is fully shown.
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        private void moveOnToNextScreen()
        {
            // Set before the statistics are cleared, so the text is hidden from the next Draw on.
            this.proceedToExit = true;
            this.ScreenManager.ClearCurrentStageStatistics();

            LoadingScreen.Load(ScreenManager, false, new TraderJoseEB());
        }
    }
}
