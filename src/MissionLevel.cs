#region File Description
//-----------------------------------------------------------------------------
// MissionLevel.cs
// 
// Notes: This screen asks the user what level they want to start playing at.
//        
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion // Using Statements

namespace GameStateManagement
{
    /// <summary>
    /// Difficulty picker. It tracks currentLevel, and after a short hold any A press writes that
    /// level's enemy settings to ScreenManager and loads the mission briefing.
    /// </summary>
    public class MissionLevel : GameScreen
    {
        /// <summary>
        /// Both fades take 0.4 seconds.
        /// </summary>
        public MissionLevel()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.4);
            TransitionOffTime = TimeSpan.FromSeconds(0.4);
        }

        SpriteBatch spriteBatch; // The Sprite Batch Variable

        Sprite MenuBlock; // The Menu Block

        Sprite ImportantDecisions; // Sprite for the player decision text

        Sprite Background; // Sprite for the image background

        Sprite HighlightedMenuItem; // Highlights the menu item to show which level you are on

        Sprite ControllerButtons3; // The sprite for the player buttons

        KeyboardState newKeyBoardState; // Keeps track of the current keyboardstate

        KeyboardState previousKeyboardState; // Keeps track of the previous keybaordstate

        public override void HandleInput(InputState input)
        {
            // Input is not otherwise used here, but a null value is still rejected.
            if (input == null)
                throw new ArgumentNullException("input");

            // timeToMoveOn is only set in Update, once the hold delay has passed, so an early A
            // press is ignored.
            if (timeToMoveOn)
            {
                // Every pad from One to Four is polled directly, not only activeController, so any
                // connected controller can accept. There is no previous-state check, so this runs
                // on every frame the A button is held.
                for (int i = 0; i <= (int)PlayerIndex.Four; i++)
                {
                    if (GamePad.GetState((PlayerIndex)i).Buttons.A == ButtonState.Pressed)
                    {
                        moveOnToNextScreen();
                    }
                }
            }
        }

        ContentManager content;

        // What is the active controller
        PlayerIndex activeController;

        // Current state for the current game pad
        GamePadState player1GamePadState;

        // Current state for the previous game pad
        GamePadState player1PreviousGamePadState;

        // Current level starts on the medium level
        int currentLevel = 2;

        // Checks to see if its time to move onto the next screen
        bool timeToMoveOn = false;

        // Makes the user wait before they press accept/enter
        int holdMe = 1;

        // When does this menu options screen laod
        int entryTime = 0;

        // Keeps track when were are on the real-time time scale
        int elapsedSeconds = 0;

        public override void LoadContent()
        {
            // The screen owns this ContentManager and UnloadContent releases everything loaded
            // through it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // What is the active controller
            activeController = ScreenManager.ActiveControllers[0];

            // Get the viewport
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Load in the controller images
            ControllerButtons3 = new Sprite();
            ControllerButtons3.Scale = 1.0f;
            ControllerButtons3.LoadContent(content, "ControllerButtons3");

            // Load the background menu sprites
            MenuBlock = new Sprite();
            MenuBlock.Scale = 1.0f;
            MenuBlock.LoadContent(content, "MenuMissionLevel");
            // Centres the menu block in the viewport using integer division, so odd sizes round
            // down.
            Vector2 pos = new Vector2(viewport.Width / 2 - MenuBlock.mSpriteTexture.Width / 2,
                         viewport.Height / 2 - MenuBlock.mSpriteTexture.Height / 2);
            MenuBlock.Position = pos;

            ImportantDecisions = new Sprite();
            ImportantDecisions.Scale = 1.0f;
            ImportantDecisions.LoadContent(content, "ImportantDecisions");
            // The decision text is centred horizontally and placed 35 px below the menu block. It
            // is only drawn in two-player games.
            ImportantDecisions.Position = new Vector2((viewport.Width - ImportantDecisions.mSpriteTexture.Width) / 2,
                                                      pos.Y + MenuBlock.mSpriteTexture.Height + 35);

            Background = new Sprite();
            Background.Scale = 1.0f;
            Background.LoadContent(content, "MachineGunBackground");
            pos = new Vector2(viewport.Width / 2 - Background.mSpriteTexture.Width / 2,
                         viewport.Height / 2 - Background.mSpriteTexture.Height / 2);
            Background.Position = pos;

            HighlightedMenuItem = new Sprite();
            HighlightedMenuItem.Scale = 1.0f;
            HighlightedMenuItem.LoadContent(content, "HighlightedDrawer");

            // The batch is shared from ScreenManager, so this screen must not dispose it.
            spriteBatch = ScreenManager.SpriteBatch;
        }
        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Darkens the screens underneath in proportion to the transition, reaching two thirds
            // of full alpha once fully on.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            if (IsActive)
            {
                // Keep track of the current keyboard state
                newKeyBoardState = Keyboard.GetState();

                // Keep track of the current game pad state
                player1GamePadState = GamePad.GetState(activeController);

                // Figure out when this menu screen was loaded
                if (entryTime.Equals(0))
                {
                    // Zero marks "not yet recorded". While total game time is under one second the
                    // cast gives 0, so the entry time keeps being re-recorded until a later
                    // second.
                    entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                }

                // Find out what time it is
                elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

                // Check to see if its time to move on to the next screen
                if ((elapsedSeconds - entryTime) > holdMe)  
                {
                    timeToMoveOn = true;
                }

                // Determine the active level based on the user's arrow movements
                if (newKeyBoardState.IsKeyDown(Keys.Up) && previousKeyboardState.IsKeyUp(Keys.Up) ||
                   (player1GamePadState.IsButtonDown(Buttons.DPadDown) && player1PreviousGamePadState.IsButtonUp(Buttons.DPadDown)))
                {
                    // Levels stay within 1 (easy) to 3 (hard). Keys.Up and d-pad down raise the
                    // level, which moves the highlight further down the menu.
                    if (!currentLevel.Equals(3))
                    {
                        currentLevel += 1;
                    }
                }
                else if (newKeyBoardState.IsKeyDown(Keys.Down) && previousKeyboardState.IsKeyUp(Keys.Down) ||
                        (player1GamePadState.IsButtonDown(Buttons.DPadUp) && player1PreviousGamePadState.IsButtonUp(Buttons.DPadUp)))
                {
                    if (!currentLevel.Equals(1))
                    {
                        currentLevel -= 1;
                    }
                }

                // The Y offsets 129, 208 and 288 place the highlight on each row of the
                // MenuMissionLevel texture, relative to the block's centred position.
                if (currentLevel.Equals(1))
                {
                    HighlightedMenuItem.Position = new Vector2(MenuBlock.Position.X + 50, MenuBlock.Position.Y + 129);
                }
                else if (currentLevel.Equals(2))
                {
                    HighlightedMenuItem.Position = new Vector2(MenuBlock.Position.X + 50, MenuBlock.Position.Y + 208);
                }
                else if (currentLevel.Equals(3))
                {
                    HighlightedMenuItem.Position = new Vector2(MenuBlock.Position.X + 50, MenuBlock.Position.Y + 288);
                }

                // Set the previous keyboard state equal to the current
                previousKeyboardState = newKeyBoardState;

                // Copy the current game pad state to the previous state
                player1PreviousGamePadState = player1GamePadState;
            }
        }

        public override void Draw(GameTime gameTime)
        {

            spriteBatch.Begin();

            Background.Draw(spriteBatch);

            MenuBlock.Draw(spriteBatch);

            HighlightedMenuItem.Draw(spriteBatch);

            // Draw the first controller button pressed
            spriteBatch.Draw(ControllerButtons3.mSpriteTexture,
                             (MenuBlock.Position + new Vector2(-10, MenuBlock.mSpriteTexture.Height + 5)),
                             new Rectangle(0, 55, 288, 54), Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);

            // Draw the first controller button released
            spriteBatch.Draw(ControllerButtons3.mSpriteTexture,
                           (MenuBlock.Position + new Vector2(130, MenuBlock.mSpriteTexture.Height)),
                           new Rectangle(0, 0, 288, 54), Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);

            if (ScreenManager.Is2PlayerGame)
            {
                ImportantDecisions.Draw(spriteBatch);
            }

            spriteBatch.End();

            // If the game is transitioning between screens, this darkens the background
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        /// <summary>
        /// This function is called to move this screen onto the next
        /// </summary>
        void moveOnToNextScreen()
        {
            // Based on the user's mission level decide which difficulty parameters to set
            if (currentLevel.Equals(1))
            {
                ScreenManager.MissionLevel = ScreenManager.MissionLevels.Easy;
                ScreenManager.TSA_VerticalOffset = 476;
                ScreenManager.AdditionalTerrorBoost = Vector2.Zero;
                ScreenManager.GroundDefenceMissileRespawnInterval = 100;
                // Drone intervals derive from the viewport width. At a width of 1280, medium gives
                // 980 and 780 (two players), and hard gives 780 and 480.
                ScreenManager.DroneRespawnInterval = ScreenManager.GraphicsDevice.Viewport.Width;
                ScreenManager.DroneRespawnInterval2Players = ScreenManager.GraphicsDevice.Viewport.Width;
            }
            else if(currentLevel.Equals(2))
            {
                ScreenManager.MissionLevel = ScreenManager.MissionLevels.Medium;
                ScreenManager.TSA_VerticalOffset = 476;
                ScreenManager.Stage4HealthDecrement = 15;
                ScreenManager.AdditionalTerrorBoost = new Vector2(100f, 100f);
                ScreenManager.GroundDefenceMissileRespawnInterval = 50;
                ScreenManager.Stage3GroundFiringSpeed = new Vector2(700f, 700f);
                ScreenManager.Stage4GroundFiringSpeed = new Vector2(800f, 800f);
                ScreenManager.Stage3GroundFiringSpeedTwoPlayers = new Vector2(750f, 750f);
                ScreenManager.Stage4GroundFiringSpeedTwoPlayers = new Vector2(850f, 850f);
                ScreenManager.DroneRespawnInterval = ScreenManager.GraphicsDevice.Viewport.Width - 300;
                ScreenManager.DroneRespawnInterval2Players = ScreenManager.GraphicsDevice.Viewport.Width - 500;
            }
            else if (currentLevel.Equals(3))
            {
                ScreenManager.MissionLevel = ScreenManager.MissionLevels.Hard;
                ScreenManager.TSA_VerticalOffset = 576;
                ScreenManager.Stage3HealthDecrement = 20;
                ScreenManager.Stage4HealthDecrement = 20;
                ScreenManager.Stage1GroundFiringSpeed = new Vector2(700f, 700f);
                ScreenManager.Stage2GroundFiringSpeed = new Vector2(800f, 800f);
                ScreenManager.Stage3GroundFiringSpeed = new Vector2(900f, 900f);
                ScreenManager.Stage4GroundFiringSpeed = new Vector2(1000f, 1000f);
                ScreenManager.Stage1GroundFiringSpeedTwoPlayers = new Vector2(700f, 700f);
                ScreenManager.Stage2GroundFiringSpeedTwoPlayers = new Vector2(900f, 900f);
                ScreenManager.Stage3GroundFiringSpeedTwoPlayers = new Vector2(1000f, 1000f);
                ScreenManager.Stage4GroundFiringSpeedTwoPlayers = new Vector2(1100f, 1100f);
                ScreenManager.AdditionalTerrorBoost = new Vector2(200f, 200f);
                ScreenManager.GroundDefenceMissileRespawnInterval = 20;
                ScreenManager.DroneRespawnInterval = ScreenManager.GraphicsDevice.Viewport.Width - 500;
                ScreenManager.DroneRespawnInterval2Players = ScreenManager.GraphicsDevice.Viewport.Width - 800;
            }

            // Pause the main menu's music
            AudioManager.MainMusic.Pause();
            // The music is paused before the loading screen replaces this one. The false argument
            // means no loading indicator is requested.
            LoadingScreen.Load(ScreenManager, false, new MissionObjectiveScreen_GP1());
        }
    }
} // End of namespace GameStateManagement
