/*
 * Shows the ground-battle mission briefing, but first saves mission statistics to a storage
 * device, or in trial mode shows an upsell image instead. LoadContent picks the starting state.
 * Update walks the save flow, asking for a storage device through the Guide when none is
 * connected, and only then starts the hold timer. HandleInput acts on gamepad buttons only after
 * that timer has set timeToMoveOn. In the full game, A clears the stage statistics and loads the
 * one- or two-player ground battle; in trial mode, A opens the marketplace, X exits the game and B
 * dismisses the purchase pop-up.
 */
using System;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace GameStateManagement
{
    internal class MissionObjectiveScreen_GB : GameScreen
    {
        Sprite ControllerButtons;
        SpriteBatch spriteBatch;
        Sprite HelpScreen;
        Sprite UpsellScreen;
        SpriteFont spriteFont;
        private ContentManager content;
        private Vector2 statisticsDisplayPosition;
        /// <summary>
        /// timeToMoveOn gates all button handling; time2ShowUpsell is set only in trial mode and
        /// switches Draw to the upsell image; isThereAPurchaseIssue records that the last purchase
        /// attempt could not proceed, so B can close its pop-up.
        /// </summary>
        private bool timeToMoveOn, time2ShowUpsell, isThereAPurchaseIssue;
        /// <summary>
        /// holdMe is the hold in whole seconds: input is accepted once truncated game time exceeds
        /// entryTime by more than 1, so entering at 10 s unlocks at 12 s; entryTime stays zero
        /// until Update records it.
        /// </summary>
        private int holdMe = 1, entryTime, elapsedSeconds;

        /// <summary>
        /// Pending storage-device selector opened by this screen; polled in Update and set back to
        /// null once its result has been read.
        /// </summary>
        private IAsyncResult result;
        /// <summary>
        /// Keeps Update from opening a second selector while the one in result is still open.
        /// </summary>
        private bool isStorageDeviceLoadingFromThisScreen = false;
        /// <summary>
        /// Saving writes the statistics, LoadingStorageDevice waits for a connected device before
        /// moving to Saving, and MissionBriefing is the only state in which the hold timer runs.
        /// </summary>
        private enum cScreenState { LoadingStorageDevice, Saving, MissionBriefing };
        private cScreenState currentScreenState;

        public MissionObjectiveScreen_GB()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // While the upsell is showing, the pause button does nothing.
            if (input.PauseGame)
            {
                if (!this.time2ShowUpsell)
                {
                    this.ScreenManager.AddScreen(new PauseMenu());
                }
            }
            else
            {
                if (timeToMoveOn)
                {
                    // All four pads are polled, so any controller can act on the screen.
                    for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                    {
                        GamePadState curPad1 = GamePad.GetState(playerIndex);
                        GamePadButtons pad1 = curPad1.Buttons;

                        // X exits the game only on the upsell; in the full game it just stops
                        // checking the remaining pads for this frame.
                        if (pad1.X == ButtonState.Pressed)
                        {
                            if (this.time2ShowUpsell)
                            {
                                this.ScreenManager.Game.Exit();
                                return;
                            }

                            break;
                        }

                        GamePadState curPad2 = GamePad.GetState(playerIndex);
                        GamePadButtons pad2 = curPad2.Buttons;

                        // A is read only for a pad whose X is not pressed, and B only when A is
                        // not pressed either.
                        if (pad2.A == ButtonState.Pressed)
                        {
                            // Outside trial mode A goes straight to the next mission.
                            if (!Guide.IsTrialMode)
                            {
                                moveOnToNextScreen();
                                return;
                            }
                            else
                            {
                                if (Guide.IsTrialMode)
                                {
                                    if (time2ShowUpsell)
                                    {
                                        // The purchase has to come from the profile signed in on
                                        // the pad that pressed A.
                                        SignedInGamer gamer = SignedInGamer.SignedInGamers[playerIndex];

                                        if (gamer != null)
                                        {
                                            if (gamer.IsSignedInToLive)
                                            {
                                                if (gamer.Privileges.AllowPurchaseContent)
                                                {
                                                    isThereAPurchaseIssue = false;
                                                    Guide.ShowMarketplace(gamer.PlayerIndex);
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
                                        else
                                        {
                                            // With nobody signed in and no Guide on screen, the
                                            // sign-in pane is shown for one profile, online
                                            // profiles only; any other case without a gamer counts
                                            // as a purchase issue.
                                            if ((SignedInGamer.SignedInGamers.Count == 0) && !Guide.IsVisible)
                                            {
                                                Guide.ShowSignIn(1, true);
                                            }
                                            else
                                            {
                                                isThereAPurchaseIssue = true;
                                            }
                                        }
                                    }

                                    // With no issue the loop ends here, so later pads are not
                                    // checked this frame; with an issue the pop-up is shown and
                                    // the method returns.
                                    if(!this.isThereAPurchaseIssue)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        this.ScreenManager.PopUpInformation("Only a signed in XBox Live profile that is allowed to \npurchase marketplace content can purchase this game.");
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // B only closes the purchase pop-up; when there is no issue it does
                            // nothing.
                            if (GamePad.GetState(playerIndex).Buttons.B == ButtonState.Pressed)
                            {
                                if (this.isThereAPurchaseIssue)
                                {
                                    this.isThereAPurchaseIssue = false;
                                    this.ScreenManager.ClosePopUp();
                                }
                            }
                        }
                    }
                }
            }
        }

        public override void LoadContent()
        {
            if (this.content == null)
            {
                this.content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            this.HelpScreen = new Sprite();
            HelpScreen.Scale = 1.0f;
            HelpScreen.LoadContent(this.content, "MissionBriefingGB");
            // Centres the briefing with integer halves: on a 1280x720 viewport an 800x600 texture
            // lands at (240, 60).
            HelpScreen.Position = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width / 2 - HelpScreen.mSpriteTexture.Width / 2),
                                             (ScreenManager.GraphicsDevice.Viewport.Height / 2 - HelpScreen.mSpriteTexture.Height / 2));
            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1.0f;
            ControllerButtons.LoadContent(this.content, "ControllerButtons1");

            this.ScreenManager.Game.ResetElapsedTime();
            this.spriteBatch = this.ScreenManager.SpriteBatch;
            spriteFont = this.content.Load<SpriteFont>("Arial");
            // Text anchor 15 px right of and 185 px below the briefing image's top-left corner.
            statisticsDisplayPosition = (HelpScreen.Position) + new Vector2(15, 185);

            // A full game that was started in trial mode first goes through device selection and
            // clears the flag, so only this first pass does so; a full game otherwise saves at
            // once, and trial mode never saves.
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

                //What to do if this is a Trial Experience
                this.time2ShowUpsell = true;
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                this.UpsellScreen = new Sprite();
                UpsellScreen.Scale = 1.0f;
                UpsellScreen.LoadContent(this.content, "Upsell");
                // Centres the upsell by halving the spare space, (viewport − texture) / 2.
                UpsellScreen.Position = new Vector2((viewport.Width - UpsellScreen.mSpriteTexture.Width) / 2,
                                                       (viewport.Height - UpsellScreen.mSpriteTexture.Height) / 2);
            }
        }

        public override void UnloadContent()
        {
            this.content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (this.currentScreenState.Equals(cScreenState.Saving))
            {
                // With no device, or one no longer connected, saving waits until a device has been
                // chosen.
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

                    // The leader's statistics were just saved under ActiveControllers[0]; the
                    // subordinate's are saved under ActiveControllers[1] only in a two-player
                    // game.
                    if (this.ScreenManager.Is2PlayerGame)
                    {
                        StorageHandler.SaveSubordinateGameStats(this.ScreenManager.StorageDisk, this.ScreenManager.ActiveControllers[1],
                                                                    this.ScreenManager.SubordinateMissionStats);
                    }

                    // The save runs once; later updates fall straight through to the hold timer.
                    this.currentScreenState = cScreenState.MissionBriefing;
                }
            }
            else
            {
                if (this.currentScreenState.Equals(cScreenState.LoadingStorageDevice))
                {
                    // A device that is already connected needs no selector, so the state moves to
                    // Saving for the next update.
                    if(!this.isStorageDeviceLoadingFromThisScreen)
                    {
                        if (this.ScreenManager.StorageDisk != null &&
                            this.ScreenManager.StorageDisk.IsConnected)
                        {
                            this.currentScreenState = cScreenState.Saving;
                            return;
                        }

                        // The selector is opened only while the Guide is hidden; otherwise the
                        // request is retried on a later frame.
                        if ((this.ScreenManager.StorageDisk == null || 
                            this.ScreenManager.StorageDisk.IsConnected == false) && 
                            !Guide.IsVisible) //trying to fix multi-threading deadlock problem
                        {
                            result = Guide.BeginShowStorageDeviceSelector(null, null);
                            this.isStorageDeviceLoadingFromThisScreen = true;
                        }
                    }

                    // The selector result is polled every frame instead of blocked on, so drawing
                    // and input keep running while it is open.
                    if (this.result != null)
                    {
                        if (this.result.IsCompleted)
                        {
                            this.ScreenManager.StorageDisk = Guide.EndShowStorageDeviceSelector(result);
                            this.isStorageDeviceLoadingFromThisScreen = false;
                            this.result = null;

                            // If no device comes back or it is not connected, the state stays
                            // LoadingStorageDevice and a later frame opens the selector again.
                            if(this.ScreenManager.StorageDisk != null)
                            {
                                if(this.ScreenManager.StorageDisk.IsConnected)
                                {
                                    this.currentScreenState = cScreenState.Saving;
                                }
                            }
                        }
                    }

                    // Nothing past the device wait runs, so the hold timer does not start until
                    // saving is done.
                    return;
                }
            }

            // Zero counts as unset: during the first second of game time the truncated value stays
            // 0, so entry is recorded once the clock reaches 1 s.
            if (this.entryTime.Equals(0))
            {
                this.entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
            }

            this.elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
            if (this.elapsedSeconds - this.entryTime > this.holdMe)
            {
                this.timeToMoveOn = true;
            }

            // Once trial mode ends, for example after a purchase, the upsell is dropped and Draw
            // shows the briefing.
            if (this.time2ShowUpsell)
            {
                if (!Guide.IsTrialMode)
                {
                    this.time2ShowUpsell = false;
                }
            }
        }

        /// <summary>
        /// Draws the mission briefing screen, or the upsell screen in trial mode.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            // The upsell path returns before the transition fade, so the upsell is never faded.
            if (this.time2ShowUpsell)
            {
                UpsellScreen.Draw(spriteBatch);
                spriteBatch.End();
                return;
            }

            HelpScreen.Draw(spriteBatch);
            // Draws only the 288x54 strip at y=163 of the button sheet at 0.65 scale, about 187x35
            // pixels on screen.
            spriteBatch.Draw(ControllerButtons.mSpriteTexture, this.ScreenManager.ControllerButtonPositionRight,
                                new Rectangle(0, 163, 288, 54), Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
            spriteBatch.End();

            // While transitioning, darkens the frame with alpha 255 − TransitionAlpha, which is 0
            // when fully shown and 255 when fully hidden.
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        private void moveOnToNextScreen()
        {
            // Statistics of the finished stage are cleared before the next battle is loaded.
            this.ScreenManager.ClearCurrentStageStatistics();

            if (this.ScreenManager.Is2PlayerGame)
            {
                LoadingScreen.Load(ScreenManager, false, new TwoPlayer_GroundBattle());
            }
            else
            {
                LoadingScreen.Load(ScreenManager, false, new GroundBattle());
            }
        }
    }
}
