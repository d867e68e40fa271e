/*
 * Shows a medal grid and lets one controller or the keyboard move a highlight over it; rows 1 to 5
 * and columns 1 to 4 each have an explanation strip, and row 6 shows the star text instead. Update
 * reads key and button edges, moves the highlight across columns at once, scrolls the medal sheet
 * between rows over many frames, then picks the explanation strip that matches the cell. Draw
 * paints the sheet, a mask over it, and then either the highlight with that strip or the star
 * text. HandleInput only picks the active controller and leaves the screen on B.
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
    /// <summary>
    /// This screen is used to display ALL the players medals while not in the game.
    /// </summary>
    public class MedalScreen : GameScreen
    {
        #region Fields
        //ContentManager that unloads the content when called...
        ContentManager content;

        //Main SpriteBatch the is used to display all the changes on screen...
        SpriteBatch spriteBatch;

        //Sprite the id to the medal spread sheet...
        Sprite MedalSheet;
        
        //Sprite to the screen layout...
        Sprite MedalScreenMask;

        //Sprite that gives the "relief" for the medals when click on (display the ACTUAL medals)
        Sprite HighlightedMedal;

        //Sprite that displays the medal spread sheet...
        Sprite ExplanationSheet;

        //sprite of controller and it's actions (A, B) for selection screen
        Sprite ControllerButtons3;

        //shows how to read the medal determination
        Sprite StarDeterminationExplained;

        /// <summary>
        /// Current and last-frame states; a key or button counts only on the frame it goes from up
        /// to down, so holding it moves just one step.
        /// </summary>
        KeyboardState newKeyBoardState, previousKeyboardState;

        /// <summary>
        /// Set in HandleInput by whichever controller last pushed the stick up or down; until then
        /// it holds PlayerIndex.One, the enum's default.
        /// </summary>
        PlayerIndex activeController;
        /// <summary>
        /// Read from activeController each frame, so the first frame after a switch compares
        /// against the state saved from the previous controller.
        /// </summary>
        GamePadState player1GamePadState, player1PreviousGamePadState;

        //DETETMINES IF THE CODE CAME FROM THE PAUSE MENU OR THE SELECTION SCREEN
        bool isCalledFromPauseMenu;

        //used for scrolling the medal sheet up down on the screen...
        bool scrollingDown, scrollingUp;

        //tells where you are on the medal screen...
        int HighlightedRow = 1, HighlightedColumn = 1;
        /// <summary>
        /// One row step on the medal sheet: the sheet moves 200 pixels up for the next row and 200
        /// pixels down for the previous one.
        /// </summary>
        Vector2 NegativeYAxisMoveOffset = new Vector2(0f, -200f);          // rc12 requirement
        Vector2 PositiveYAxisMoveOffset = new Vector2(0f, 200f);          // rc12 requirement

        /// <summary>
        /// One column step: the highlight sprite itself moves 193 pixels, so column 4 sits 579
        /// pixels to the right of column 1.
        /// </summary>
        Vector2 NegativeXAxisMoveOffset = new Vector2(-193f, 0f);          // rc12 requirement
        Vector2 PositiveXAxisMoveOffset = new Vector2(193f, 0f);          // rc12 requirement

        /// <summary>
        /// Scroll targets: finalYPosition is where the sheet stops, and intermediateYPosition is
        /// its Y read at the start of each step.
        /// </summary>
        float intermediateYPosition,finalYPosition;

        /// <summary>
        /// Source rectangle into the explanation texture; Update sets it on each active frame from
        /// the highlighted cell.
        /// </summary>
        Rectangle ExplanationSheetDisplayRect;
        #region Explanation Sheet Rectangles

        //---Row 1---
        Rectangle RC11Rect = new Rectangle(0, 0, 800, 50);
        /// <summary>
        /// Each strip is 800 wide by 50 tall, stacked in row-major order, so row r, column c starts
        /// at y = 200(r-1) + 50(c-1) + 1 (0 for the first strip); row 2, column 3 gives 301.
        /// </summary>
        Rectangle RC12Rect = new Rectangle(0, 51, 800, 50);
        Rectangle RC13Rect = new Rectangle(0, 101, 800, 50);
        Rectangle RC14Rect = new Rectangle(0, 151, 800, 50);
        //---Row 2---
        Rectangle RC21Rect = new Rectangle(0, 201, 800, 50);
        Rectangle RC22Rect = new Rectangle(0, 251, 800, 50);
        Rectangle RC23Rect = new Rectangle(0, 301, 800, 50);
        Rectangle RC24Rect = new Rectangle(0, 351, 800, 50);
        //---Row 3---
        Rectangle RC31Rect = new Rectangle(0, 401, 800, 50);
        Rectangle RC32Rect = new Rectangle(0, 451, 800, 50);
        Rectangle RC33Rect = new Rectangle(0, 501, 800, 50);
        Rectangle RC34Rect = new Rectangle(0, 551, 800, 50);
        //---Row 4---
        Rectangle RC41Rect = new Rectangle(0, 601, 800, 50);
        Rectangle RC42Rect = new Rectangle(0, 651, 800, 50);
        Rectangle RC43Rect = new Rectangle(0, 701, 800, 50);
        Rectangle RC44Rect = new Rectangle(0, 751, 800, 50);
        //---Row 5---
        Rectangle RC51Rect = new Rectangle(0, 801, 800, 50);
        Rectangle RC52Rect = new Rectangle(0, 851, 800, 50);
        Rectangle RC53Rect = new Rectangle(0, 901, 800, 50);
        Rectangle RC54Rect = new Rectangle(0, 951, 800, 50);


        #endregion

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MedalScreen(bool calledFromPauseMenu)
        {
            // Half-second fades in and out, which drive the fade drawn at the end of Draw.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Chooses where B goes: back to the pause menu by closing this screen, or to a newly
            // loaded main menu.
            isCalledFromPauseMenu = calledFromPauseMenu;

        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting or
        /// cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Beyond this check, input is not read; controller state comes straight from GamePad
            // for each of the four players.
            if (input == null)
                throw new ArgumentNullException("input");

            //-------SETTING UP THE POINTING?SELECTING INFORMATION FOR THE CONTROLLERS--------
            #region Controller Input Setup
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            #endregion
            {
                //check for which controller is being used and assign the player accordingly
                if (GamePad.GetState(index).IsButtonDown(Buttons.LeftThumbstickDown) ||
                  GamePad.GetState(index).IsButtonDown(Buttons.LeftThumbstickUp))
                    activeController = index;
                else
                    if (GamePad.GetState(index).IsButtonDown(Buttons.B) ||
                        GamePad.GetState(index).IsButtonDown(Buttons.B))
                    {
                        // The break after either exit stops the scan, so several controllers
                        // holding B in the same frame trigger only one exit.
                        if (isCalledFromPauseMenu == true)
                        {
                            ExitScreen();
                            break;
                        }
                        else
                        {
                            LoadingScreen.Load(ScreenManager, false, new GameScreen[] { new MainMenu() });
                            break;
                        }
                    }
            }
        }
        #endregion



        #region Update and Draw

        #region LoadContent

        /// <summary>
        /// Loads the necessary content for the medal screen
        /// </summary>
        public override void LoadContent()
        {
            

            // The manager is created once and kept, so every texture loaded here belongs to it and
            // is released in UnloadContent.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");


            // The sprite batch is shared from the screen manager and is neither created nor
            // disposed here.
            spriteBatch = ScreenManager.SpriteBatch;

            ControllerButtons3 = new Sprite();
            ControllerButtons3.Scale = 1f;
            ControllerButtons3.LoadContent(content, "ControllerButtons3");


            MedalScreenMask = new Sprite();
            MedalScreenMask.Scale = 1f;
            MedalScreenMask.LoadContent(content, "MedalScreenMask");

            MedalSheet = new Sprite();
            MedalSheet.Scale = 1f;
            MedalSheet.LoadContent(content, "MedalSheet");
            // Scrolling moves only this sprite's Y, in 200-pixel steps, so row n rests at Y =
            // -200(n-1) when no scroll is running.
            MedalSheet.Position = new Vector2(0, 0);                // rc12 requirement

            ExplanationSheet = new Sprite();
            ExplanationSheet.Scale = 1f;
            ExplanationSheet.LoadContent(content, "ExplanationSheet");
            // The mask stays at (0,0), so the explanation strip lands at (120,460); the star text
            // reuses this spot.
            ExplanationSheet.Position = new Vector2(MedalScreenMask.Position.X + 120, MedalScreenMask.Position.Y + 460);                     // rc12 requirement

            HighlightedMedal = new Sprite();
            HighlightedMedal.Scale = 1f;
            HighlightedMedal.LoadContent(content, "HighlightedMedal");
            // Starts on row 1, column 1 at (110,65); only column moves shift it, because row
            // changes scroll the sheet beneath it.
            HighlightedMedal.Position = new Vector2(MedalScreenMask.Position.X + 110, MedalScreenMask.Position.Y + 65);                     // rc12 requirement

            StarDeterminationExplained = new Sprite();
            StarDeterminationExplained.Scale = 1f;
            StarDeterminationExplained.LoadContent(content, "StarDeterminationText");
            StarDeterminationExplained.Position = ExplanationSheet.Position;

            ExplanationSheetDisplayRect = RC11Rect;          // rc12 requirement
        }
        /// <summary>
        /// Unloads the content when it's not needed anymore...
        /// </summary>
        public override void UnloadContent()
        {
            // Unloads every asset loaded through this screen's own manager; the shared sprite
            // batch is left alone.
            content.Unload();
            
        }
        #endregion

        #region Update

        /// <summary>
        /// Lets the medal screen update it self according to the gametime.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update runs even when the screen is inactive; input handling and scrolling
            // below run only while IsActive.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


            //---STORY SCREEN KEYBOARD AND CONTROLLER LOOP---
            if (IsActive)
            {
                newKeyBoardState = Keyboard.GetState();                            //PC Specific for this class
                player1GamePadState = GamePad.GetState(activeController);           //PlayerIndex.One does not work if you did not also plug in your controller FIRST

                // The Up key and the stick pushed down both move to the next row, which scrolls
                // the sheet up by 200; the guards skip the step on row 6 or while a scroll is
                // still running, so the target never changes mid-animation.
                if (((newKeyBoardState.IsKeyDown(Keys.Up)) && (previousKeyboardState.IsKeyUp(Keys.Up))) ||
                     ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickDown)) && (player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickDown))))
                {
                    if ((HighlightedRow.Equals(6) != true) && (scrollingDown != true) && (scrollingUp != true))
                    {
                        HighlightedRow += 1;
                        scrollingDown = true;
                        scrollingUp = false;
                        // From Y = 0 on row 1, this sets a target of -200 for row 2.
                        finalYPosition = (MedalSheet.Position.Y + NegativeYAxisMoveOffset.Y);
                    }
                }
                else
                    if (((newKeyBoardState.IsKeyDown(Keys.Down)) && (previousKeyboardState.IsKeyUp(Keys.Down))) ||   //checks for the down key (PC ONLY)
                    ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickUp)) && (player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickUp))))  //checks for the thumbstick pushed up (XBOX ONLY)
                    {
                        // Mirror of the step above: back one row, never past row 1, with the
                        // target 200 pixels lower.
                        if ((HighlightedRow.Equals(1) != true) && (scrollingDown != true) && (scrollingUp != true))
                        {
                            HighlightedRow -= 1;
                            scrollingDown = false;
                            scrollingUp = true;
                            finalYPosition = (MedalSheet.Position.Y + PositiveYAxisMoveOffset.Y);
                        }
                    }

                //----HIGHLIGHTED TOKEN NAVIGATION LEFT RIGHT HERE-------
                if (((newKeyBoardState.IsKeyDown(Keys.Left)) && (previousKeyboardState.IsKeyUp(Keys.Left))) ||
                     ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickLeft)) && (player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft))))
                {
                    // Columns stay within 1 to 4 and, unlike rows, the highlight jumps at once
                    // with no animation.
                    if (HighlightedColumn.Equals(1) != true)
                    {
                        HighlightedColumn -= 1;
                        HighlightedMedal.Position = HighlightedMedal.Position + NegativeXAxisMoveOffset;
                    }
                }
                else
                    if (((newKeyBoardState.IsKeyDown(Keys.Right)) && (previousKeyboardState.IsKeyUp(Keys.Right))) ||   //checks for the right key (PC ONLY)
                    ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight)) && (player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickRight))))  //checks for the thumbstick pushed right (XBOX ONLY)
                    {
                        if (HighlightedColumn.Equals(4) != true)
                        {
                            HighlightedColumn += 1;
                            HighlightedMedal.Position = HighlightedMedal.Position + PositiveXAxisMoveOffset;
                        }
                   
                    }
                // Each Update moves the sheet 5 pixels, or 1 pixel once it is within 15 of the
                // target, and the step is not scaled by elapsed time; a 200-pixel step takes 37
                // moves of 5 to get 15 away, then 15 moves of 1, and the flag clears on the next
                // frame once the target is met.
                intermediateYPosition = MedalSheet.Position.Y;
                if (scrollingDown == true)
                {
                    if (intermediateYPosition > finalYPosition)
                    {
                        if (intermediateYPosition - finalYPosition <= 15)
                            MedalSheet.Position.Y -= 1;
                        else
                            MedalSheet.Position.Y -= 5;
                    }
                    else
                        scrollingDown = false;
                }
                else
                    if (scrollingUp == true)
                    {
                        // The upward scroll clears its flag the same way once Y is no longer below
                        // the target.
                        if (intermediateYPosition < finalYPosition)
                        {
                            if (finalYPosition - intermediateYPosition <= 15)
                                MedalSheet.Position.Y += 1;
                            else
                                MedalSheet.Position.Y += 5;
                        }
                        else
                            scrollingUp = false;
                    }

                // The key joins the row and column digits, so row 3, column 2 gives "32" and
                // selects RC32Rect; row 6 has no case and falls to the default, whose strip Draw
                // does not show.
                switch (HighlightedRow.ToString() + HighlightedColumn.ToString())
                {
                    
                    case ("11"):
                        ExplanationSheetDisplayRect = RC11Rect;
                        break;

                    case ("12"):
                        ExplanationSheetDisplayRect = RC12Rect;
                        break;

                    case ("13"):
                        ExplanationSheetDisplayRect = RC13Rect;
                        break;

                    case ("14"):
                        ExplanationSheetDisplayRect = RC14Rect;
                        break;
                    //---Row 2---
                    case ("21"):
                        ExplanationSheetDisplayRect = RC21Rect;
                        break;

                    case ("22"):
                        ExplanationSheetDisplayRect = RC22Rect;
                        break;

                    case ("23"):
                        ExplanationSheetDisplayRect = RC23Rect;
                        break;

                    case ("24"):
                        ExplanationSheetDisplayRect = RC24Rect;
                        break;
                    //---Row 3---
                    case ("31"):
                        ExplanationSheetDisplayRect = RC31Rect;
                        break;

                    case ("32"):
                        ExplanationSheetDisplayRect = RC32Rect;
                        break;

                    case ("33"):
                        ExplanationSheetDisplayRect = RC33Rect;
                        break;

                    case ("34"):
                        ExplanationSheetDisplayRect = RC34Rect;
                        break;
                    //---Row 4---
                    case ("41"):
                        ExplanationSheetDisplayRect = RC41Rect;
                        break;

                    case ("42"):
                        ExplanationSheetDisplayRect = RC42Rect;
                        break;

                    case ("43"):
                        ExplanationSheetDisplayRect = RC43Rect;
                        break;

                    case ("44"):
                        ExplanationSheetDisplayRect = RC44Rect;
                        break;
                    //---Row 5---
                    case ("51"):
                        ExplanationSheetDisplayRect = RC51Rect;
                        break;

                    case ("52"):
                        ExplanationSheetDisplayRect = RC52Rect;
                        break;

                    case ("53"):
                        ExplanationSheetDisplayRect = RC53Rect;
                        break;

                    case ("54"):
                        ExplanationSheetDisplayRect = RC54Rect;
                        break;
                    
                    default:
                        ExplanationSheetDisplayRect = RC11Rect;
                        break;
          
                }                   

                // Saved last so the next frame's edge checks compare against this frame; these are
                // only saved while the screen is active.
                previousKeyboardState = newKeyBoardState;
                player1PreviousGamePadState = player1GamePadState;
            }
        }
        #endregion

        #region Draw

        /// <summary>
        /// Lets the medal screen draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            // Order matters: the mask is drawn over the sheet so only its window shows, and then
            // the highlight and text go on top.
            spriteBatch.Begin();
            MedalSheet.Draw(spriteBatch);
            MedalScreenMask.Draw(spriteBatch);
            if (HighlightedRow.Equals(6) != true)
            {
                HighlightedMedal.Draw(spriteBatch);
                // Only the selected 800 by 50 strip is drawn, scaled by 0.8 to 640 by 40, at the
                // explanation position.
                spriteBatch.Draw(ExplanationSheet.mSpriteTexture,
                    ExplanationSheet.Position,
                    ExplanationSheetDisplayRect,
                    Color.White,
                    0f,
                    Vector2.Zero,
                    .8f,
                    SpriteEffects.None,
                    0);
            }
            else
            {
                // On row 6 the highlight is hidden, and the whole star text texture replaces the
                // strip at the same spot and scale.
                spriteBatch.Draw(StarDeterminationExplained.mSpriteTexture,
                    ExplanationSheet.Position,
                    null,
                    Color.White,
                    0f,
                    Vector2.Zero,
                    .8f,
                    SpriteEffects.None,
                    0);
            }
            spriteBatch.End();

            // If the game is transitioning between menus, draw transition
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
        #endregion

        #endregion
    }
}
