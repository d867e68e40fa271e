/*
 * Pause overlay for a training assignment with three rows: resume, restart the academy, or quit to
 * the main menu. LoadContent centres the menu and background art on the viewport and stops rumble.
 * Update measures time since the screen became active, moves the selected row on edge-triggered
 * keyboard or d-pad presses, and places the highlight over that row. HandleInput ignores all input
 * until a short delay has passed, then lets A on any pad confirm the row. Rows two and three push
 * a confirmation MessageBoxScreen; its Accepted handler hands a new screen to LoadingScreen, and
 * its Cancelled handler removes the box again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    public class PauseMenu_TrainingAcademy : GameScreen
    {

        #region Fields
        /// <summary>
        /// Selected row, kept between 1 and 3 by Update; both moveOnToNextScreen and the highlight
        /// position branch on it.
        /// </summary>
        int currentLevel = 1;

        /// <summary>
        /// Held so ConfirmMessageBoxCancelled can remove whichever confirmation box
        /// moveOnToNextScreen pushed last.
        /// </summary>
        MessageBoxScreen confirmAbortMessageBox;

        SpriteBatch spriteBatch;

        Sprite MenuBlock;
        Sprite Background;
        Sprite HighlightedMenuItem;
        Sprite ControllerButtons3;

        KeyboardState newKeyBoardState;
        KeyboardState previousKeyboardState;

        ContentManager content;

        /// <summary>
        /// Pad whose d-pad Update reads. It starts as ActiveControllers[0], and HandleInput
        /// switches it to any pad pressing up or down.
        /// </summary>
        PlayerIndex activeController;
        GamePadState player1GamePadState;
        GamePadState player1PreviousGamePadState;

        /// <summary>
        /// Until this is set, HandleInput ignores every pad, so A presses in the first moments
        /// after the menu opens do nothing.
        /// </summary>
        bool timeToMoveOn;
        int entryTime;
        int elapsedSeconds;
        /// <summary>
        /// Delay in whole seconds. Both times are truncated to seconds, so with entryTime 40 the
        /// test 41 - 40 &gt; 1 fails and 42 - 40 &gt; 1 passes. The real wait is therefore between
        /// one and two seconds.
        /// </summary>
        int holdMe = 1;
        #endregion


        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenu_TrainingAcademy()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion


        #region Handle Input


        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            if (timeToMoveOn)
            {

                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    GamePadState state = GamePad.GetState(i);
                    // A pad holding the d-pad becomes the one Update reads. Continue skips that
                    // pad's A check this frame, so the first pad in order with A pressed and no
                    // d-pad held triggers the selection.
                    if (state.IsButtonDown(Buttons.DPadDown) || state.IsButtonDown(Buttons.DPadUp))
                    {
                        activeController = i;
                        continue;
                    }

                    if (GamePad.GetState(i).Buttons.A == ButtonState.Pressed)
                    {
                        moveOnToNextScreen();
                        return;
                    }
                }


            }
        }
        #endregion


        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // ActiveControllers is indexed at 0 and 1 in this method, so it must hold at least two
            // entries before this screen loads.
            activeController = ScreenManager.ActiveControllers[0];
            ControllerButtons3 = new Sprite();
            ControllerButtons3.Scale = 1;
            ControllerButtons3.LoadContent(content, "ControllerButtons3");
            MenuBlock = new Sprite();
            MenuBlock.Scale = 1;

            MenuBlock.LoadContent(content, "PauseMenu_TrainingAcademy");
            // Centres on the viewport with integer maths: a 1280-wide viewport and a 600-wide
            // texture give X = 640 - 300 = 340.
            MenuBlock.Position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - MenuBlock.mSpriteTexture.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2 - MenuBlock.mSpriteTexture.Height / 2);
            Background = new Sprite();
            Background.Scale = 1;
            Background.LoadContent(content, "MachineGunBackground");
            Background.Position = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - Background.mSpriteTexture.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2 - Background.mSpriteTexture.Height / 2);
            HighlightedMenuItem = new Sprite();
            HighlightedMenuItem.Scale = 1;
            HighlightedMenuItem.LoadContent(content, "HighlightedDrawer");
            // Only a starting spot; on the first active frame, Update moves the highlight onto the
            // selected row relative to MenuBlock.
            HighlightedMenuItem.Position = Background.Position;
            spriteBatch = ScreenManager.SpriteBatch;

            // Stops any rumble on the first two active controllers while the menu is up.
            GamePad.SetVibration(ScreenManager.ActiveControllers[0], 0, 0);
            GamePad.SetVibration(ScreenManager.ActiveControllers[1], 0, 0);
        }

        public override void UnloadContent()
        {
            content.Unload();
        }



        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            if (IsActive)
            {
                newKeyBoardState = Keyboard.GetState();
                player1GamePadState = GamePad.GetState(activeController);

                // An entryTime of 0 means it has not been captured yet; the first active frame
                // records the game time in whole seconds.
                if (entryTime.Equals(0))
                    entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

                if (elapsedSeconds - entryTime > holdMe)
                    timeToMoveOn = true;
                // Edge-triggered, so holding a key moves only one step. Keys.Up and d-pad down
                // raise the level (the next row down), Keys.Down and d-pad up lower it, each
                // stopping at the ends of the range.
                if ((newKeyBoardState.IsKeyDown(Keys.Up) && previousKeyboardState.IsKeyUp(Keys.Up)) || (player1GamePadState.IsButtonDown(Buttons.DPadDown) && player1PreviousGamePadState.IsButtonUp(Buttons.DPadDown)))
                {
                    if (!currentLevel.Equals(3))
                        currentLevel++;
                }
                else
                    if ((newKeyBoardState.IsKeyDown(Keys.Down) && previousKeyboardState.IsKeyUp(Keys.Down)) || (player1GamePadState.IsButtonDown(Buttons.DPadUp) && player1PreviousGamePadState.IsButtonUp(Buttons.DPadUp)))
                    {
                        if (!currentLevel.Equals(1))
                            currentLevel--;
                    }

                // Row offsets from the menu's top-left corner: row 1 at +155, row 2 at +225, row 3
                // at +290, all 50 px in. Changing the menu art means adjusting these together.
                if (currentLevel.Equals(1))
                    HighlightedMenuItem.Position = new Vector2(MenuBlock.Position.X + 50, MenuBlock.Position.Y + 155);
                else
                    if (currentLevel.Equals(2))
                        HighlightedMenuItem.Position = new Vector2(MenuBlock.Position.X + 50, MenuBlock.Position.Y + 225);
                    else
                        if (currentLevel.Equals(3))
                            HighlightedMenuItem.Position = new Vector2(MenuBlock.Position.X + 50, MenuBlock.Position.Y + 290);

                // Stored after the comparisons so next frame's edge test sees this frame as the
                // previous state.
                previousKeyboardState = newKeyBoardState;
                player1PreviousGamePadState = player1GamePadState;
            }

        }

        public override void Draw(GameTime gameTime)
        {

            spriteBatch.Begin();
            Background.Draw(spriteBatch);
            MenuBlock.Draw(spriteBatch);
            HighlightedMenuItem.Draw(spriteBatch);

            // Draws one 130x54 strip of the button-prompt sheet, taken from y 55, at 0.65 scale
            // (about 85x35). It sits 80 px right of the menu's left edge and 5 px below its
            // bottom.
            spriteBatch.Draw(ControllerButtons3.mSpriteTexture, MenuBlock.Position + new Vector2(80, MenuBlock.mSpriteTexture.Height + 5), new Rectangle(0, 55, 130, 54), Color.White, 0, Vector2.Zero, .65f, SpriteEffects.None, 0f);

            spriteBatch.End();


            // While transitioning, darkens the finished frame by 255 - TransitionAlpha; once the
            // screen is fully on, the amount is 0.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        #endregion

        #region Action Processing

        void moveOnToNextScreen()
        {
            // Row 1 closes only this overlay; rows 2 and 3 ask for confirmation first.
            if (currentLevel.Equals(1))
            {
                ExitScreen();
            }
            else
                if (currentLevel.Equals(2))
                {
                    AudioManager.PlaySound(ScreenManager, "Error");
                    // Accepting leads to ConfirmQuitMessageBoxAccepted and a fresh
                    // TrainingAcademy; cancelling only removes the box.
                    confirmAbortMessageBox = new MessageBoxScreen("Are you sure you want to abort this assignment?");

                    confirmAbortMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
                    confirmAbortMessageBox.Cancelled += ConfirmMessageBoxCancelled; ;

                    ScreenManager.AddScreen(confirmAbortMessageBox);
                    
                }
                else
                    if (currentLevel.Equals(3))
                    {
                        AudioManager.PlaySound(ScreenManager, "Error");
                        confirmAbortMessageBox = new MessageBoxScreen("Exit to mission control?");

                        confirmAbortMessageBox.Accepted += MissionControlConfirmQuitMessageBoxAccepted;
                        confirmAbortMessageBox.Cancelled += ConfirmMessageBoxCancelled;

                        ScreenManager.AddScreen(confirmAbortMessageBox);
                    }

        }

        /// <summary>
        /// Event handler for when the user cancels out of the message box.
        /// </summary>
        void ConfirmMessageBoxCancelled(object sender, EventArgs e)
        {
            ScreenManager.RemoveScreen(confirmAbortMessageBox);
        }
        /// <summary>
        /// Pauses the engine sound, then passes a new TrainingAcademy to LoadingScreen.Load.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, EventArgs e)
        {
            AudioManager.EngineSound.Pause();
            LoadingScreen.Load(ScreenManager, false, new TrainingAcademy());
        }

        /// <summary>
        /// Stops any music before passing a new MainMenu to LoadingScreen.Load.
        /// </summary>
        void MissionControlConfirmQuitMessageBoxAccepted(object sender, EventArgs e)
        {
            AudioManager.PauseAnyMusicThatMayBeOn();
            LoadingScreen.Load(ScreenManager, false, new MainMenu());
        }
        #endregion
    }
}
