/*
 * Shows a pause screen over the game with a seven-entry menu, a highlight bar and a
 * controller-button hint, and runs the chosen entry. Update dims the screens below, reads the
 * keyboard and the active controller's stick to move currentLevel between 1 and 7, and places the
 * highlight to match. On entry it also starts a timer that sets timeToMoveOn once more than holdMe
 * whole seconds have passed. HandleInput acts only after that flag is set, letting any of four
 * pads become the active controller, confirm with A, or close the brag popup with B.
 * moveOnToNextScreen maps currentLevel to an action, and two reusable message boxes send confirm
 * or cancel to the handlers at the end.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The NewPause Menu is just that, a brand new pause menu
    /// </summary>
    public class PauseMenu : GameScreen
    {

        #region messagebox to abort level
        /// <summary>
        /// Created once with placeholder text; moveOnToNextScreen sets the real message and rewires
        /// its events each time entry 6 is chosen, so the same instance is shown again.
        /// </summary>
        MessageBoxScreen confirmAbortMessageBox = new MessageBoxScreen(" ");
        #endregion

        #region messagebox to save and quit
        /// <summary>
        /// Reused in the same way as the abort box, for entry 7 when the stage level is 4 or more.
        /// </summary>
        MessageBoxScreen confirmSaveAndQuitMessageBox = new MessageBoxScreen(" ");
        #endregion

        /// <summary>
        /// Set when the brag entry shows a popup; while it is true, B closes that popup.
        /// </summary>
        bool bragIssueWithoutLiveAccount;

        #region Fields

        private SpriteBatch spriteBatch ;
        Sprite MenuBlock;
        Sprite Background;
        Sprite HighlightedMenuItem;
        Sprite ControllerButtons3;

        /// <summary>
        /// Current and previous snapshots allow edge detection: a move counts only on the frame a
        /// key or stick direction goes from up to down, so holding it moves the highlight one step.
        /// </summary>
        KeyboardState newKeyBoardState;
        KeyboardState previousKeyboardState;

        

        ContentManager content;

        /// <summary>
        /// Pad whose stick drives navigation in Update and whose profile is checked for bragging;
        /// it starts as the first active controller and changes whenever another pad moves its
        /// stick in HandleInput.
        /// </summary>
        PlayerIndex activeController;
        GamePadState player1GamePadState;
        GamePadState player1PreviousGamePadState;


        /// <summary>
        /// False until the entry delay has elapsed; it guards HandleInput so a button still held
        /// from opening the menu does not select at once.
        /// </summary>
        private bool timeToMoveOn;

        /// <summary>
        /// Truncated TotalGameTime seconds at entry; 0 means not yet sampled, so entry 3 clears it
        /// to restart the delay after the profile screen closes.
        /// </summary>
        private int entryTime = 0;
        /// <summary>
        /// Selected menu entry, from 1 at the top to 7 at the bottom.
        /// </summary>
        private int currentLevel = 1;
        private int elapsedSeconds;
        /// <summary>
        /// Delay threshold in whole seconds; the gap must exceed it, so with 1 it must reach 2.
        /// </summary>
        private int holdMe = 1;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenu()
        {
            // Half-second fades on and off; Draw and Update scale their dimming by the resulting
            // TransitionAlpha.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }



        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            // Only the first load creates a content manager; every texture it loads is released
            // together in UnloadContent.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            activeController = ScreenManager.ActiveControllers[0];


            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            ControllerButtons3 = new Sprite();
            ControllerButtons3.Scale = 1f;
            ControllerButtons3.LoadContent(content, "ControllerButtons3");

            MenuBlock = new Sprite();
            MenuBlock.Scale = 1f;
            MenuBlock.LoadContent(content, "PauseMenu");
            // Centres the menu on screen with integer halves: a 1280-pixel-wide viewport and a
            // 600-pixel-wide texture give X = 640 - 300 = 340.
            Vector2 strPosition = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width / 2) - (MenuBlock.mSpriteTexture.Width / 2), (float)(ScreenManager.GraphicsDevice.Viewport.Height / 2) - (MenuBlock.mSpriteTexture.Height / 2));
            MenuBlock.Position = strPosition;

            //Setup background blend
            Background = new Sprite();
            Background.Scale = 1f;
            Background.LoadContent(content, "MachineGunBackground");

            viewport = ScreenManager.GraphicsDevice.Viewport;
            // Background is centred the same way, and its position also seeds the highlight until
            // the first active Update moves it beside the menu.
            strPosition = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width / 2) - (Background.mSpriteTexture.Width / 2), (float)(ScreenManager.GraphicsDevice.Viewport.Height / 2) - (Background.mSpriteTexture.Height / 2));
            Background.Position = strPosition;




            HighlightedMenuItem = new Sprite();
            HighlightedMenuItem.Scale = 1f;
            HighlightedMenuItem.LoadContent(content, "HighlightedDrawer");
            HighlightedMenuItem.Position = strPosition;

            spriteBatch = ScreenManager.SpriteBatch;
            // Stops any rumble on the first two active controllers, so ActiveControllers must hold
            // at least two entries here.
            GamePad.SetVibration(ScreenManager.ActiveControllers[0], 0, 0);
            GamePad.SetVibration(ScreenManager.ActiveControllers[1], 0, 0);

        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // Releases every asset loaded through this screen's content manager.
            content.Unload();
        }


        #endregion

        #region Handle Input




        /// <summary>
        /// Handle user input
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");



            // Input is ignored until Update has set timeToMoveOn after the entry delay.
            if (timeToMoveOn)
            {
                // Look for any player who has moved the stick or pressed A or B.
                for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                {
  
                    // A pad moving its stick becomes the navigation pad, and its buttons are not
                    // checked on this pass; Update reads the new pad from the next frame.
                    if ((GamePad.GetState(index).IsButtonDown(Buttons.LeftThumbstickDown)) || (GamePad.GetState(index).IsButtonDown(Buttons.LeftThumbstickUp)))
                    {
                        activeController = index;
                        // loop back round
                    }
                    else
                    {



                        // The first pad in index order holding A triggers the selected entry; A is
                        // read as a held state, not a fresh press, so only the entry delay keeps a
                        // held A from selecting at once.
                        if (GamePad.GetState(index).Buttons.A == ButtonState.Pressed)
                        {
                            moveOnToNextScreen();
                            return;
                        }

                        if (GamePad.GetState(index).Buttons.B == ButtonState.Pressed)
                        {
                            // exit
                            if (bragIssueWithoutLiveAccount)
                            {
                                // Clears the flag before closing, so the next B press is not
                                // treated as closing a popup.
                                bragIssueWithoutLiveAccount = false;
                                ScreenManager.ClosePopUp();
                                return;
                            }


                            // B with no popup stops the scan, so pads with higher indexes are not
                            // checked this frame.
                            break;
                        }
                    }
                }

            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the state of the background screen. 
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            // The base update advances the transition that TransitionAlpha and TransitionPosition
            // are read from.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Dims the screens below by up to two thirds; with an alpha of 255, integer maths
            // gives 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

 



            // Navigation and the entry timer run only while this screen is active, so they pause
            // while a pushed screen or message box is on top.
            if (IsActive)
            {
                newKeyBoardState = Keyboard.GetState();
                player1GamePadState = GamePad.GetState(activeController);

                // On the first active frame the entry second is recorded; if the game is still
                // within its first second, it truncates to 0 and is sampled again each frame until
                // it reaches 1.
                if (entryTime.Equals(0))
                {
                    entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                }

                elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

                // Example: with entry at 10 s, at 11 s the gap of 1 is not more than holdMe, and
                // at 12 s the gap of 2 sets timeToMoveOn.
                if ((elapsedSeconds - entryTime) > holdMe)
                {
                    timeToMoveOn = true;
                }


                // The Up key or stick-down increments the index, capped at 7; because of the
                // else-if, only one direction applies per frame.
                if ((newKeyBoardState.IsKeyDown(Keys.Up) && previousKeyboardState.IsKeyUp(Keys.Up)) ||
                    (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickDown)))
                {
                    if (!currentLevel.Equals(7))
                    {
                        currentLevel++;
                    }
                }
                else if ((newKeyBoardState.IsKeyDown(Keys.Down) && previousKeyboardState.IsKeyUp(Keys.Down)) ||
                   (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickUp)))
                {
                    // Down or stick-up decrements, with a floor of 1.
                    if (!currentLevel.Equals(1))
                    {
                        currentLevel--;
                    }
                }



                // Each index places the highlight 30 pixels right of the menu's left edge at a
                // fixed vertical offset, from 95 for entry 1 to 378 for entry 7.
                if (currentLevel.Equals(1))
                {
                    HighlightedMenuItem.Position = new Vector2(MenuBlock.Position.X + 30, MenuBlock.Position.Y + 95);
                }
                else if (currentLevel.Equals(2))
                {
                    HighlightedMenuItem.Position = new Vector2(MenuBlock.Position.X + 30, MenuBlock.Position.Y + 142);
                }
                else if (currentLevel.Equals(3))
                {
                    HighlightedMenuItem.Position = new Vector2(MenuBlock.Position.X + 30, MenuBlock.Position.Y + 190);
                }
                else if (currentLevel.Equals(4))
                {
                    HighlightedMenuItem.Position = new Vector2(MenuBlock.Position.X + 30, MenuBlock.Position.Y + 240);
                }
                else if (currentLevel.Equals(5))
                {
                    HighlightedMenuItem.Position = new Vector2(MenuBlock.Position.X + 30, MenuBlock.Position.Y + 286);
                }
                else if (currentLevel.Equals(6))
                {
                    HighlightedMenuItem.Position = new Vector2(MenuBlock.Position.X + 30, MenuBlock.Position.Y + 333);
                }
                else if (currentLevel.Equals(7))
                {
                    HighlightedMenuItem.Position = new Vector2(MenuBlock.Position.X + 30, MenuBlock.Position.Y + 378);
                }




                // Stored after the comparison so the next frame sees this one as previous; this is
                // skipped while inactive, so a key pressed on another screen and still held on
                // return counts as a new press.
                previousKeyboardState = newKeyBoardState;
                player1PreviousGamePadState = player1GamePadState;
            }



        }

        #region DrawBar000
        /// <summary>
        /// Draws the pause menu screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {


            // Draw the background rectangle.
            spriteBatch.Begin();
            Background.Draw(spriteBatch);
            MenuBlock.Draw(spriteBatch);
            HighlightedMenuItem.Draw(spriteBatch);

            // Draws a 130 by 54 region of the button sheet starting at y 55, scaled by 0.65 to
            // about 85 by 35, placed 80 pixels in from the menu's left and 20 pixels above its
            // bottom edge.
            spriteBatch.Draw(ControllerButtons3.mSpriteTexture, MenuBlock.Position + new Vector2(80, MenuBlock.mSpriteTexture.Height - 20), new Rectangle(0, 55, 130, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);
            
            spriteBatch.End();

            // If the screen is in the process of transitioning on or off,
            // fade it out to  a per-determined blackness.
            if (TransitionPosition > 0)
            {
                // During transitions the whole frame is darkened by the remaining transition: at
                // alpha 0 it is fully black, and at 255 nothing is added.
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }
        #endregion DrawBar000

        #endregion


        #region PauseMenuSelection
        /// <summary>
        /// When a user selects an option from the menu, we need to perform an appropriate action
        /// </summary>
        void moveOnToNextScreen()
        {
            // Entry 1 closes the pause screen and returns to the screen beneath.
            if (currentLevel.Equals(1))
            {
                ExitScreen();
                return;
            }
            else if (currentLevel.Equals(2))
            {

                // Pushes the awarded-medals screen over this one; the delay flag stays set.
                ScreenManager.AddScreen(new AwardedMedals());
                return;

            }
            else if (currentLevel.Equals(3))
            {
                // Restarts the entry delay so the A press that leaves the profile screen does not
                // immediately select again here.
                entryTime = 0;
                timeToMoveOn = false;

                ScreenManager.AddScreen(new PlayerProfileScreen(true));
                return;

            }
            else if (currentLevel.Equals(4))
            {

                // Entry 4 composes a message from the active controller's profile; a missing
                // profile or one not signed in to Live gets the same popup and sets the flag for
                // B.
                SignedInGamer gamer = Gamer.SignedInGamers[activeController];
                if (gamer != null)
                {
                  if (gamer.IsSignedInToLive)
                  {
                      Guide.ShowComposeMessage(activeController, ScreenManager.TellAFriendThisMessage, null);
                      return;
                  }

                  bragIssueWithoutLiveAccount = true;
                  ScreenManager.PopUpInformation("Oops! Only a signed in live profile can brag.");
                  return;
                }

                bragIssueWithoutLiveAccount = true;
                ScreenManager.PopUpInformation("Oops! Only a signed in live profile can brag.");
                return;
            }
            else if (currentLevel.Equals(5))
            {
                ScreenManager.AddScreen(new MedalScreen(true));
                return;
            }
            else if (currentLevel.Equals(6))
            {

                // Entry 6 asks for confirmation. Removing the handlers before adding them keeps
                // exactly one subscription each, since the same box is reused every time.
                AudioManager.PlaySound(ScreenManager, "Error");
                confirmAbortMessageBox.message = "Are you sure you want to abort this mission?";
                confirmAbortMessageBox.Accepted -= ConfirmAbortMessageBoxAccepted;
                confirmAbortMessageBox.Cancelled -= ConfirmAbortMessageBoxCancelled;
                confirmAbortMessageBox.Accepted += ConfirmAbortMessageBoxAccepted;
                confirmAbortMessageBox.Cancelled += ConfirmAbortMessageBoxCancelled;
                ScreenManager.AddScreen(confirmAbortMessageBox);
            }
            else if (currentLevel.Equals(7))
            {
                // Quit!
                AudioManager.PauseAnyMusicThatMayBeOn();
                // Trial mode skips confirmation and goes straight to the main menu; otherwise the
                // confirmation appears only from stage level 4 up, and lower levels also leave
                // directly.
                if (Guide.IsTrialMode)
                {
                    LoadingScreen.Load(ScreenManager, false, new MainMenu());
                    return;
                }
                else
                {
                    if (ScreenManager.LeaderMissionStats.StageLevel >= 4)
                    {
                        AudioManager.PlaySound(ScreenManager, "Error");
                        confirmSaveAndQuitMessageBox.message = "Save mission status and exit to mission control?"; ;
                        confirmSaveAndQuitMessageBox.Accepted -= MissionControlConfirmQuitMessageBoxAccepted;
                        confirmSaveAndQuitMessageBox.Cancelled -= MissionControlConfirmQuitMessageBoxCancelled;
                        confirmSaveAndQuitMessageBox.Accepted += MissionControlConfirmQuitMessageBoxAccepted;
                        confirmSaveAndQuitMessageBox.Cancelled += MissionControlConfirmQuitMessageBoxCancelled;
                        ScreenManager.AddScreen(confirmSaveAndQuitMessageBox);
                    }
                    else
                    {
                        LoadingScreen.Load(ScreenManager, false, new MainMenu());
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// do you want to abort" message box.
        /// </summary>
        void ConfirmAbortMessageBoxAccepted(object sender, EventArgs e)
        {
            // Outside trial mode the profile records the abort before the stage statistics are
            // cleared.
            if (!Guide.IsTrialMode)
            {
                ScreenManager.UpdateProfile(ScreenManager.MissionStatus.MissionAborted);
            }
            ScreenManager.ClearCurrentStageStatistics();


            AudioManager.PauseAnyMusicThatMayBeOn();

            // Music is paused before the main menu loads.
            LoadingScreen.Load(ScreenManager, false, new MainMenu());
        }

        /// <summary>
        /// Event handler for when the user selects cancel ("are you sure
        /// do you want to abort" message box.
        /// </summary>
        void ConfirmAbortMessageBoxCancelled(object sender, EventArgs e)
        {
            // Only the message box is removed; the pause menu stays open with its selection
            // unchanged.
            ScreenManager.RemoveScreen(confirmAbortMessageBox);
            return;
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "save mission
        /// status and exit" message box.
        /// </summary>
        void MissionControlConfirmQuitMessageBoxAccepted(object sender, EventArgs e)
        {
            // Unlike the abort handler, this path does not update the profile; it clears the stage
            // statistics, pauses music and loads the main menu.
            ScreenManager.ClearCurrentStageStatistics();


            AudioManager.PauseAnyMusicThatMayBeOn();

            LoadingScreen.Load(ScreenManager, false, new MainMenu());
        }

        /// <summary>
        /// Event handler for when the user selects cancel on the "save mission
        /// status and exit" message box.
        /// </summary>
        void MissionControlConfirmQuitMessageBoxCancelled(object sender, EventArgs e)
        {
            // Removes only the confirmation box, leaving the pause menu open on entry 7.
            ScreenManager.RemoveScreen(confirmSaveAndQuitMessageBox);
            return;
        }

        #endregion PauseMenuSelection

    }
}
