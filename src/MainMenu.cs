/*
 * Runs the title menu as one screen under the screen manager. Update pages through eight menu
 * pages and keeps each page's state, HandleInput scans the four gamepads for a confirm, secondary
 * or brag press and passes it to selectMenuItem, and Draw paints the page chosen by
 * currentMenuItem. The mission and hall-of-fame pages work across frames: each starts an
 * asynchronous storage-device prompt, keeps the IAsyncResult in a shared field and finishes it on
 * a later Update. Results go into shared ScreenManager state before LoadingScreen replaces this
 * menu with a gameplay, training, medal or closing screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
#endregion
namespace GameStateManagement
{
    /// <summary>
    /// The main menu screen of the game.
    /// </summary>
    public class MainMenu : GameScreen
    {
        #region Fields
        
        /// <summary>
        /// Camera setup for the avatar in LoadContent. The view tilts the scene by the arc and
        /// turns it by the rotation, both in degrees, and the eye sits this many units out along
        /// +Z.
        /// </summary>
        private const float CameraDefaultArc = 30;
        private const float CameraDefaultRotation = 0;
        private const float CameraDefaultDistance = 6;

        /// <summary>
        /// Index of the page on show, kept between 1 and 8 by Update. Draw maps 1 to story, 2
        /// training, 3 mission, 4 help, 5 hall of fame, 6 medals, 7 options and 8 exit.
        /// </summary>
        int currentMenuItem = 1;
        /// <summary>
        /// Working copies of the three options. loadSessionSettings fills them from
        /// ScreenManager.SessionParameters, and they go back there only when saveSessionSettings
        /// runs on an A press on page 7.
        /// </summary>
        bool gameSoundsEnabled = true;
        bool gameMusicEnabled = true;
        bool gameVibrationEnabled = true;
        /// <summary>
        /// Selected row on the options page, kept between 1 and 3: 1 music, 2 sounds, 3 vibration.
        /// </summary>
        int currentlyActiveItem = 1;
        /// <summary>
        /// Set when a trial purchase from the exit page is refused. While this flag or
        /// bragIssueWithoutLiveAccount is set, B in Update closes the pop-up and clears both.
        /// </summary>
        public bool isThereAPurchaseIssue = false;
        bool bragIssueWithoutLiveAccount = false;

        SpriteFont spriteFont;
        Sprite ControllerButtons;

        SpriteBatch spriteBatch;
        Sprite Background;
        Sprite MenuItem_Story;
        Sprite MenuItem_Training;
        Sprite MenuItem_Mission;
        Sprite MenuItem_HallOfFame;
        Sprite MenuItem_Help;
        Sprite MenuItem_Medals;
        Sprite MainMenu_Customize;
        Sprite MenuItem_Exit;
        Sprite MenuItem_Exit_TrialOverlay;
        Sprite MenuItem_Exit_RegularOverlay;
        Sprite MainMenuSignIn;
        Sprite MainMenuSignInNoSaves;
        Sprite MainMenuSignInWithMask;
        Sprite MainMenuButtons;
        Sprite CustomizeMenu_Selector;
        Sprite GamerThumbnail;

        /// <summary>
        /// Current and last-frame keyboard states. Update compares them so that a held key counts
        /// only once, and copies current into previous at the end of each active frame.
        /// </summary>
        KeyboardState newKeyBoardState = new KeyboardState();
        KeyboardState previousKeyboardState;

        /// <summary>
        /// Pad whose stick or d-pad last moved, or that last pressed A or X, as seen by
        /// HandleInput. Update reads navigation from this pad alone. It starts as PlayerIndex.One,
        /// the enum's zero value.
        /// </summary>
        PlayerIndex activeController;
        /// <summary>
        /// Same edge detection as the keyboard pair, for the active pad only.
        /// </summary>
        GamePadState player1GamePadState;
        GamePadState player1PreviousGamePadState;
        /// <summary>
        /// Records which face button led to selectMenuItem: A clears both, X sets XPressed and Y
        /// sets YPressed. selectMenuItem branches on them.
        /// </summary>
        bool XPressed = false;
        bool YPressed = false;
        /// <summary>
        /// True once a pad has pressed A on the mission page and become
        /// ScreenManager.ActiveControllers[0]. Update clears it on pages 1, 2, 4, 5 and 7, and
        /// whenever that pad has no signed-in gamer.
        /// </summary>
        bool leaderHasEnrolled = false;
        /// <summary>
        /// savedSessionRestored stops the mission page from loading the save twice for one
        /// enrollment, and GameLoadRequested marks a device prompt in flight. savedGameFound is set
        /// through ref by StorageHandler.ResumeSavedMission; it decides whether X resumes and
        /// whether Y asks for confirmation.
        /// </summary>
        bool savedSessionRestored = false;
        bool GameLoadRequested;
        bool savedGameFound = false;

        /// <summary>
        /// Content manager owned by this screen. LoadContent creates it once, and UnloadContent
        /// releases everything loaded through it.
        /// </summary>
        ContentManager content;

        /// <summary>
        /// Top-left corner shared by every page sprite. LoadContent sets it so that the story page
        /// texture is centred on the viewport.
        /// </summary>
        Vector2 menuPosition;

        Sprite CustomizationBoard;
        Sprite OptionsMenuText;

        /// <summary>
        /// Avatar of the leader's signed-in gamer. TryToLoadPlayer1Avatar builds a renderer from it
        /// only when IsValid is true.
        /// </summary>
        AvatarDescription avatarDescription;

        // Renderer for the main avatar.
        AvatarRenderer avatarRenderer;

        // Animation for Player1 avatar.
        AvatarAnimation waveAnimation;

        // A custom expression applied to Player1 avatar
        AvatarExpression customExpression;

        /// <summary>
        /// Avatar transforms built in LoadContent and copied to each renderer when it is created.
        /// </summary>
        Matrix world;
        Matrix view;
        Matrix projection;

        /// <summary>
        /// Slider row drawn for each option: 0 when the option is on, 1 when it is off. Draw
        /// multiplies the row by 76 pixels to pick its source rectangle.
        /// </summary>
        int SoundOnOffCounter = 0;
        int MusicOnOffCounter = 0;
        int VibrationOnOffCounter = 0;

        //ypositions for Hall of fame
        float hofRowYPosition;
        /// <summary>
        /// Column x positions for name, stars, medals and missions on the hall-of-fame page,
        /// measured as offsets from the story page corner.
        /// </summary>
        float hofXpositionCell1;
        float hofXpositionCell2;
        float hofXpositionCell3;
        float hofXpositionCell4;

        /// <summary>
        /// readyToListHallOfFameData lets Draw list entries and is set only after
        /// FetchHallOfFameData decodes at least one line. loadingHOF marks a hall-of-fame device
        /// prompt in flight.
        /// </summary>
        bool readyToListHallOfFameData = false;
        bool loadingHOF = false;

        // Storage for our avatar's bone rotations.
        List<Matrix> finalBoneTransforms = new List<Matrix>(AvatarRenderer.BoneCount);

        /// <summary>
        /// Cap on decoded hall-of-fame lines. The read stops once the count passes this value, so
        /// at most 13 decoded lines are read.
        /// </summary>
        int limitListingTo = 12;

        /// <summary>
        /// Pending storage-device prompt, shared by the mission page and the hall-of-fame page.
        /// Each page polls IsCompleted on later frames and then passes the result to
        /// EndShowStorageDeviceSelector.
        /// </summary>
        IAsyncResult result;

        /// <summary>
        /// The exit confirmation box is built fresh for each request. The new-mission confirmation
        /// box is created once and reused; its message is set and its handlers rewired each time it
        /// is shown.
        /// </summary>
        MessageBoxScreen confirmQuitMessageBox;
        MessageBoxScreen confirmStartNewWhenSavedFoundMessageBox = new MessageBoxScreen(" ");

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenu()
        {
            // Base-class transition lengths. Draw fades toward black while the transition is
            // running.
            TransitionOnTime = TimeSpan.FromSeconds(0.3);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Only the null check uses input. All buttons are read directly with GamePad.GetState
            // for each of the four pads.
            if (input == null)
                throw new ArgumentNullException("input");

            // Scans pads One to Four in order each frame. A pad holding a direction becomes
            // activeController, and its buttons are skipped for that frame. The first pad found
            // pressing A or X becomes active and is handed to selectMenuItem, which ends the scan.
            for (PlayerIndex tmpactiveController = PlayerIndex.One; tmpactiveController <= PlayerIndex.Four; tmpactiveController++)
            {
                if (GamePad.GetState(tmpactiveController).IsButtonDown(Buttons.LeftThumbstickDown) ||
                GamePad.GetState(tmpactiveController).IsButtonDown(Buttons.LeftThumbstickUp) ||
                GamePad.GetState(tmpactiveController).IsButtonDown(Buttons.DPadDown) ||
                GamePad.GetState(tmpactiveController).IsButtonDown(Buttons.DPadUp) || GamePad.GetState(tmpactiveController).IsButtonDown(Buttons.DPadLeft) ||
                GamePad.GetState(tmpactiveController).IsButtonDown(Buttons.DPadRight))
                {
                    activeController = tmpactiveController;
                    continue;
                }

                // A leaves both flags false, which selectMenuItem reads as a plain confirm of the
                // current page.
                if (GamePad.GetState(tmpactiveController).Buttons.A == ButtonState.Pressed)
                {
                    XPressed = false;
                    YPressed = false;
                    activeController = tmpactiveController;
                    selectMenuItem(tmpactiveController);
                    return;
                }

                // X is the secondary action: it resumes a saved mission on the mission page and
                // buys the game on the exit page in trial mode.
                if (GamePad.GetState(tmpactiveController).Buttons.X == ButtonState.Pressed)
                {
                    XPressed = true;
                    YPressed = false;
                    activeController = tmpactiveController;
                    selectMenuItem(tmpactiveController);
                    return;
                }

                // Y acts on two pages only. On the mission page with an enrolled leader it starts
                // a new single-player mission, and on the exit page it opens the brag message. On
                // any other page, or from a pad that is not the leader's, break ends the scan, so
                // later pads are not checked this frame.
                if (GamePad.GetState(tmpactiveController).Buttons.Y == ButtonState.Pressed)
                {
                    if (leaderHasEnrolled && currentMenuItem.Equals(3))
                    {
                        // Only the pad enrolled as leader, stored in ActiveControllers[0] at
                        // enrollment, may start a new mission.
                        if (!tmpactiveController.Equals(ScreenManager.ActiveControllers[0]))
                        {
                            break;
                        }
                        YPressed = true;
                        XPressed = false;
                        // Y always starts a one-player game, so the two-player flag left from any
                        // earlier session is cleared before selectMenuItem runs.
                        ScreenManager.Is2PlayerGame = false;
                        selectMenuItem(tmpactiveController);
                        return;
                    }
                    // Brag
                    else if (currentMenuItem.Equals(8))
                    {
                        // Bragging needs a gamer who is signed in on the pressing pad and
                        // connected to Live. Both failure cases set bragIssueWithoutLiveAccount,
                        // so that B can later close the pop-up.
                        SignedInGamer gamer = Gamer.SignedInGamers[tmpactiveController];
                        if (gamer != null)
                        {
                            if (gamer.IsSignedInToLive)
                            {
                                Guide.ShowComposeMessage(tmpactiveController, ScreenManager.TellAFriendThisMessage, null);
                                return;
                            }
                            else
                            {
                                bragIssueWithoutLiveAccount = true;
                                ScreenManager.PopUpInformation("Oops! Only a signed in live profile can brag.");
                                return;
                            }
                        }
                        else
                        {
                            bragIssueWithoutLiveAccount = true;
                            ScreenManager.PopUpInformation("Oops! Only a signed in live profile can brag.");
                            return;
                        }
                    }
                    else
                        break;
                }
            }

        }

        /// <summary>
        /// Accept on the exit confirmation. It pauses the menu music and loads the closing screen
        /// in place of this menu.
        /// </summary>
        void ConfirmGameQuitMessageBoxAccepted(object sender, EventArgs e)
        {
            AudioManager.MainMusic.Pause();
            LoadingScreen.Load(ScreenManager, false, new ThankYou());
        }


        /// <summary>
        /// Event handler for when the user cancels the "are you sure
        /// you want to exit" message box, or accepts the load error box.
        /// </summary>
        void ConfirmMessageBoxCancelled(object sender, EventArgs e)
        {
            // Removes whichever message box raised the event. One handler therefore serves both
            // the exit box's Cancel and the load-error box's Accept.
            ScreenManager.RemoveScreen((GameScreen)sender);
        }

        /// <summary>
        /// Accept on the abort-saved-mission box. It flags the pending abort in ScreenManager,
        /// resets the mission statistics, then loads a new mission together with the profile
        /// screen.
        /// </summary>
        void ConfirmStartNewWhenSavedFoundMessageBoxAccepted(object sender, EventArgs e)
        {
            ScreenManager.IsThereAPendingAbort = true;
            ScreenManager.SetMissionStatsDefaults();

            LoadingScreen.Load(ScreenManager, false, new MissionLevel(), new PlayerProfileScreen(false));
        }
        /// <summary>
        /// Removes the reused box. Its handlers stay attached until selectMenuItem rewires them.
        /// </summary>
        private void confirmStartNewWhenSavedFoundMessageBoxCancelled(object sender, EventArgs e)
        {
            ScreenManager.RemoveScreen(confirmStartNewWhenSavedFoundMessageBox);
        }
        /// <summary>
        /// Loads graphics content for this screen.
        /// </summary>
        public override void LoadContent()
        {
            // content survives between LoadContent calls, so the manager is created only the first
            // time.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            spriteFont = content.Load<SpriteFont>("Arial");
            // The brag text that Y sends from the exit page is stored on ScreenManager here.
            ScreenManager.TellAFriendThisMessage = "Hey, check out this awesome " +
                "shooter game 'Kapture' on Games Marketplace >> Indie games. Includes shooting, flying, " +
                "trading, car chase, medals and loads of action. And you know what! Only 80 points!";

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1f;
            ControllerButtons.LoadContent(content, "ControllerButtons_MainMenu");


            Background = new Sprite();
            Background.Scale = 1f;
            Background.LoadContent(content, "background");
            // Centres the background. For example, a 1280×720 viewport with a 1000×600 texture
            // gives (640-500, 360-300) = (140, 60). menuPosition is then replaced by the story
            // page's centre, which the other page sprites share.
            menuPosition = new Vector2(viewport.Width / 2 - Background.mSpriteTexture.Width / 2, viewport.Height / 2 - Background.mSpriteTexture.Height / 2);
            Background.Position = menuPosition;

            MenuItem_Story = new Sprite();
            MenuItem_Story.Scale = 1f;
            MenuItem_Story.LoadContent(content, "MainMenu_Story");
            // Uses integer division, so an odd difference rounds the corner down. For example,
            // (1280-1001)/2 gives 139.
            menuPosition = new Vector2((viewport.Width - MenuItem_Story.mSpriteTexture.Width) / 2, (viewport.Height - MenuItem_Story.mSpriteTexture.Height) / 2);
            MenuItem_Story.Position = menuPosition;

            MenuItem_Training = new Sprite();
            MenuItem_Training.Scale = 1f;
            MenuItem_Training.LoadContent(content, "MainMenu_Training");
            MenuItem_Training.Position = menuPosition;

            MenuItem_Mission = new Sprite();
            MenuItem_Mission.Scale = 1f;
            MenuItem_Mission.LoadContent(content, "MainMenu_Mission");
            MenuItem_Mission.Position = menuPosition;

            MenuItem_HallOfFame = new Sprite();
            MenuItem_HallOfFame.Scale = 1f;
            MenuItem_HallOfFame.LoadContent(content, "MainMenu_HallOfFame");
            MenuItem_HallOfFame.Position = menuPosition;

            MenuItem_Help = new Sprite();
            MenuItem_Help.Scale = 1f;
            MenuItem_Help.LoadContent(content, "MainMenu_Help");
            MenuItem_Help.Position = menuPosition;


            MenuItem_Medals = new Sprite();
            MenuItem_Medals.Scale = 1f;
            MenuItem_Medals.LoadContent(content, "MainMenu_Medals");
            MenuItem_Medals.Position = menuPosition;

            MainMenu_Customize = new Sprite();
            MainMenu_Customize.Scale = 1f;
            MainMenu_Customize.LoadContent(content, "MainMenu_Customize");
            MainMenu_Customize.Position = menuPosition;

            MenuItem_Exit = new Sprite();
            MenuItem_Exit.Scale = 1f;
            MenuItem_Exit.LoadContent(content, "MainMenu_Exit");
            MenuItem_Exit.Position = menuPosition;

            MenuItem_Exit_TrialOverlay = new Sprite();
            MenuItem_Exit_TrialOverlay.Scale = 1f;
            MenuItem_Exit_TrialOverlay.LoadContent(content, "MainMenu_Exit_TrialOverlay");
            MenuItem_Exit_TrialOverlay.Position = menuPosition;

            MenuItem_Exit_RegularOverlay = new Sprite();
            MenuItem_Exit_RegularOverlay.Scale = 1f;
            MenuItem_Exit_RegularOverlay.LoadContent(content, "MainMenu_Exit_RegularOverlay");
            MenuItem_Exit_RegularOverlay.Position = menuPosition;

            MainMenuSignIn = new Sprite();
            MainMenuSignIn.Scale = 1f;
            MainMenuSignIn.LoadContent(content, "MainMenuSignIn");
            // The three mission-page sign-in panels share one spot. Draw shows one of them
            // depending on leaderHasEnrolled and savedGameFound.
            MainMenuSignIn.Position = menuPosition + new Vector2(480, 235);

            MainMenuSignInNoSaves = new Sprite();
            MainMenuSignInNoSaves.Scale = 1f;
            MainMenuSignInNoSaves.LoadContent(content, "MainMenuSignInNoSaves");
            MainMenuSignInNoSaves.Position = menuPosition + new Vector2(480, 235);

            MainMenuSignInWithMask = new Sprite();
            MainMenuSignInWithMask.Scale = 1f;
            MainMenuSignInWithMask.LoadContent(content, "MainMenuSignInWithMask");
            MainMenuSignInWithMask.Position = menuPosition + new Vector2(480, 235);

            MainMenuButtons = new Sprite();
            MainMenuButtons.Scale = 1f;
            MainMenuButtons.LoadContent(content, "MainMenuButtons");
            MainMenuButtons.Position = menuPosition + new Vector2(60, 410);

            // Anchors the shared controller-hint position to the bottom-right of the title-safe
            // area: one texture width in from the right edge and 40 pixels up from the bottom.
            ScreenManager.ControllerButtonPositionRight = new Vector2(viewport.TitleSafeArea.Right - ControllerButtons.mSpriteTexture.Width, viewport.TitleSafeArea.Bottom - 40);

            // The batch belongs to ScreenManager; this screen only borrows it.
            spriteBatch = ScreenManager.SpriteBatch;

            CustomizationBoard = new Sprite();
            CustomizationBoard.Scale = 1f;
            CustomizationBoard.LoadContent(content, "OptionsMenu");

            OptionsMenuText = new Sprite();
            OptionsMenuText.Scale = 1f;
            OptionsMenuText.LoadContent(content, "OptionsMenuText");
            OptionsMenuText.Position = MenuItem_Story.Position + new Vector2(290, 40);

            // Order matters here: setSliderPositions reads the flags that loadSessionSettings has
            // just copied from SessionParameters.
            loadSessionSettings();
            setSliderPositions();

            CustomizeMenu_Selector = new Sprite();
            CustomizeMenu_Selector.Scale = 1f;
            CustomizeMenu_Selector.LoadContent(content, "CustomizeMenu_Selector");

            // The audio manager is loaded once per game run. The flag keeps later visits to this
            // screen from loading it again.
            if (!AudioManager.IsAudioManagerInitialized)
            {
                AudioManager.LoadContent();
                AudioManager.IsAudioManagerInitialized = true;
            }

            AudioManager.PlayMusic(ScreenManager, "MainMusic");

            // Origin of the hall-of-fame table, relative to the story page corner. Rows start 50
            // pixels down, and Draw steps them 20 pixels apart.
            hofRowYPosition = MenuItem_Story.Position.Y + 50;
            hofXpositionCell1 = MenuItem_Story.Position.X + 190;
            hofXpositionCell2 = MenuItem_Story.Position.X + 492;
            hofXpositionCell3 = MenuItem_Story.Position.X + 605;
            hofXpositionCell4 = MenuItem_Story.Position.X + 712;


            // Create an animation in the pool to play when we
            // tell Player1 to wave.
            waveAnimation = new AvatarAnimation(AvatarAnimationPreset.Wave);

            // Initialize all bones to identity.
            for (int i = 0; 
                i < AvatarRenderer.BoneCount; 
                ++i)
            {
                // Update copies bones by index up to finalBoneTransforms.Count, so the list must
                // hold BoneCount entries before any animation runs. Identity leaves each bone
                // unmoved.
                finalBoneTransforms.Add(Matrix.Identity);
            }


            // Set up matrices.
            world = Matrix.CreateTranslation(1.0f, -0.8f, 0) *
                    Matrix.CreateRotationY(MathHelper.Pi) *
                    Matrix.CreateRotationX(MathHelper.ToRadians(-30));

            // 45-degree field of view at the viewport's aspect ratio, with near and far planes at
            // 0.01 and 200 units.
            projection = Matrix.CreatePerspectiveFieldOfView(
                            MathHelper.PiOver4,
                            viewport.AspectRatio,
                            .01f, 200);

            // The camera sits 6 units out on +Z and looks at a point one unit up.
            Matrix cameraLookAtMatrix = Matrix.CreateLookAt(
                            new Vector3(0, 0, CameraDefaultDistance), // position of the camera
                            new Vector3(0, 1, 0), // target camera is looking at
                            Vector3.Up);
            // The view first turns the scene by CameraDefaultRotation about Y, then tilts it by
            // CameraDefaultArc (30 degrees) about X, then applies the look-at. With a rotation of
            // 0, only the tilt has any effect.
            view = Matrix.CreateRotationY(MathHelper.ToRadians(CameraDefaultRotation)) *
                   Matrix.CreateRotationX(MathHelper.ToRadians(CameraDefaultArc)) *
                   cameraLookAtMatrix;

            // ** Live-related steps start **

            if (Guide.IsTrialMode)
            {
                // Records that this run started as a trial. Update clears the flag once the guide
                // no longer reports trial mode.
                this.ScreenManager.UserStartedGameInTrialMode = true;
            }

            // ** Live-related steps end **

        }

        /// <summary>
        /// Builds a renderer for the leader's avatar. This needs a signed-in gamer on
        /// ActiveControllers[0] and a valid avatar description. Otherwise avatarRenderer keeps its
        /// current value, and Draw skips the avatar while it is null.
        /// </summary>
        void TryToLoadPlayer1Avatar()
        {
            // If Player1 is signed in, then use his avatar.
            // Otherwise, we'll just draw the default avatar.

            if (Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]] != null)
            {
                avatarDescription = Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]].Avatar;

                if (avatarDescription.IsValid)
                {
                    // Each new renderer takes the current world, view and projection. Update waits
                    // for IsLoaded before feeding it bone transforms.
                    avatarRenderer = new AvatarRenderer(avatarDescription);
                    avatarRenderer.World = world;
                    avatarRenderer.View = view;
                    avatarRenderer.Projection = projection;
                    // Create a custom expression for our avatar.
                    customExpression = new AvatarExpression();

                    // Keep both eyes in their neutral state.
                    customExpression.LeftEye = AvatarEye.Neutral;
                    customExpression.RightEye = AvatarEye.Neutral;

                    // Create an animation in the pool to play when we
                    // tell Player1 to wave.
                    waveAnimation = new AvatarAnimation(AvatarAnimationPreset.Wave);
                }
            }
        }

        /// <summary>
        /// Turns each on/off flag into the slider row that Draw uses: enabled gives row 0, disabled
        /// gives row 1.
        /// </summary>
        void setSliderPositions()
        {
            if (gameMusicEnabled)
                MusicOnOffCounter = 0;
            else
                MusicOnOffCounter = 1;

            if (gameSoundsEnabled)
                SoundOnOffCounter = 0;
            else
                SoundOnOffCounter = 1;

            if (gameVibrationEnabled)
                VibrationOnOffCounter = 0;
            else
                VibrationOnOffCounter = 1;
        }

        /// <summary>
        /// Unloads graphics content for this screen.
        /// </summary>
        public override void UnloadContent()
        {
            // Releases everything loaded through this screen's content manager.
            content.Unload();
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates menu navigation and the state of the selected menu item.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Update increments the screen transition timer
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Navigation and page logic run only while this screen is active. While it is
            // inactive, the previous input states are not updated either.
            if (this.IsActive)
            {
                newKeyBoardState = Keyboard.GetState();
                player1GamePadState = GamePad.GetState(activeController);
                // Edge-triggered: a key or stick direction counts only on the frame it goes down.
                // The Up key or a new stick-down push raises the page number, and the Down key or
                // stick-up lowers it, within 1 to 8. B acts only while a pop-up flag is set.
                if (newKeyBoardState.IsKeyDown(Keys.Up) && previousKeyboardState.IsKeyUp(Keys.Up) || 
                    player1GamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickDown))
                {
                    if (!currentMenuItem.Equals(8))
                    {
                        currentMenuItem += 1;
                    }
                }
                else if (newKeyBoardState.IsKeyDown(Keys.Down) && previousKeyboardState.IsKeyUp(Keys.Down) || 
                    player1GamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && player1PreviousGamePadState.IsButtonUp(Buttons.LeftThumbstickUp))
                {
                    if (!currentMenuItem.Equals(1))
                    {
                        currentMenuItem -= 1;
                    }
                }
                else if (player1GamePadState.IsButtonDown(Buttons.B) && player1PreviousGamePadState.IsButtonUp(Buttons.B))
                {
                    if (bragIssueWithoutLiveAccount || isThereAPurchaseIssue)
                    {
                        isThereAPurchaseIssue = false;
                        bragIssueWithoutLiveAccount = false;
                        ScreenManager.ClosePopUp();
                    }
                }

                // Drops the trial-start flag as soon as the guide stops reporting trial mode.
                if (this.ScreenManager.UserStartedGameInTrialMode && !Guide.IsTrialMode)
                {
                    this.ScreenManager.UserStartedGameInTrialMode = false;
                }

                // Losing the leader's signed-in gamer undoes enrollment, so the mission page falls
                // back to the masked sign-in panel.
                SignedInGamer leader = Gamer.SignedInGamers[this.ScreenManager.ActiveControllers[0]];
                if (leader == null)
                {
                    leaderHasEnrolled = false;
                }
                #region menuItem=1

                // Moving to page 1, 2, 4, 5 or 7 clears enrollment, so returning to the mission
                // page needs a new A press.
                if (currentMenuItem.Equals(1))
                {
                    leaderHasEnrolled = false;
                }

                #endregion
                #region menuItem=2

                else if (currentMenuItem.Equals(2))
                {
                    leaderHasEnrolled = false;
                }

                #endregion
                #region menuItem=3

                else if (currentMenuItem.Equals(3))
                {
                    {
                        // Full game only: after enrollment, the page runs one storage prompt and
                        // then restores the leader's saved mission, profile and avatar. In trial
                        // mode only the avatar is loaded.
                        if (!Guide.IsTrialMode)
                        {
                            if (leaderHasEnrolled && !savedSessionRestored)
                            {
                                try
                                {
                                    // Starts the device prompt only when the guide is closed and
                                    // no prompt is pending. Later frames then poll result.
                                    if (!Guide.IsVisible && !GameLoadRequested)
                                    {
                                        GameLoadRequested = true;
                                        result = Guide.BeginShowStorageDeviceSelector(null, null);
                                    }

                                    if (GameLoadRequested && result.IsCompleted)
                                    {
                                        // Ends the prompt. If no connected device was chosen, the
                                        // leader is unenrolled. GameLoadRequested is cleared
                                        // either way, so a later enrollment can start a new
                                        // prompt.
                                        ScreenManager.StorageDisk = Guide.EndShowStorageDeviceSelector(result);
                                        if (ScreenManager.StorageDisk != null && ScreenManager.StorageDisk.IsConnected)
                                        {
                                            savedSessionRestored = true;
                                            // ResumeSavedMission sets savedGameFound through ref.
                                            // savedSessionRestored is set first, so this block
                                            // does not run again for the same enrollment.
                                            ScreenManager.LeaderMissionStats = StorageHandler.ResumeSavedMission(ScreenManager.StorageDisk,
                                                ScreenManager.ActiveControllers[0], ref savedGameFound, true);


                                            ScreenManager.LeaderProfile = RetrievePlayerProfile(ScreenManager.StorageDisk, ScreenManager.ActiveControllers[0]);
                                            TryToLoadPlayer1Avatar();
                                        }
                                        else
                                            leaderHasEnrolled = false;

                                        GameLoadRequested = false;
                                    }
                                }
                                catch (Exception)
                                {
                                    // Any failure during the prompt or the loads unenrolls the
                                    // leader and clears the pending flag. It then shows an error
                                    // box whose Accept simply removes it.
                                    leaderHasEnrolled = false;
                                    GameLoadRequested = false;
                                    AudioManager.PlaySound(ScreenManager, "Error");
                                    MessageBoxScreen gameResumeError = new MessageBoxScreen("Failed to load saved game and/or player profile! Please try again.",
                                        Color.White, 1);
                                    gameResumeError.Accepted += new EventHandler<EventArgs>(ConfirmMessageBoxCancelled);
                                    ScreenManager.AddScreen(gameResumeError);
                                }
                            }
                        }
                        else
                        {
                            if (leaderHasEnrolled && avatarRenderer == null)
                                TryToLoadPlayer1Avatar();
                        }

                        if (avatarRenderer != null)
                        {
                            // Animation starts only once the renderer has finished loading.
                            if (avatarRenderer.IsLoaded)
                            {

                                // Update Player1 avatar's animation.
                                waveAnimation.Update(gameTime.ElapsedGameTime, true);

                                // Kora's wave animation is not really looping, and at a
                                // point that corresponds with the end of its animation,
                                // her parts like hair gets stuck in a bizarre state
                                // even if we reset the animation to start, at start 
                                // also she hair is restrained, so feeding her animation
                                // at the time it expires with a standing animation
                                if (waveAnimation.Length.Ticks - waveAnimation.CurrentPosition.Ticks < 300000)
                                {
                                    // TimeSpan ticks are 100 ns each, so 300000 ticks means 30 ms
                                    // before the end. A standing preset then takes over. The same
                                    // check applies to it, so it is replaced by a new standing
                                    // animation each time it nears its end.
                                    waveAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand7);
                                }

                                // Apply that animation to the bone matrices.
                                for (int i = 0; i < finalBoneTransforms.Count; i++)
                                {
                                    // Copies the bone matrices in place; Draw passes this list to
                                    // the renderer.
                                    finalBoneTransforms[i] = waveAnimation.BoneTransforms[i];
                                }
                            }
                        }

                    }
                }
                #endregion
                #region menuItem=4

                else if (currentMenuItem.Equals(4))
                {
                    leaderHasEnrolled = false;
                }

                #endregion
                #region menuItem=5

                else if (currentMenuItem.Equals(5))
                {
                    // Full game only. Without a connected storage disk, the page first opens
                    // sign-in on the active pad if nobody is signed in there. Otherwise it starts
                    // a device prompt, and it reads the hall of fame once the prompt completes.
                    leaderHasEnrolled = false;
                    if (!Guide.IsTrialMode)
                    {
                        // Storage and guide errors are swallowed here; the page then simply shows
                        // no list.
                        try
                        {
                            if (ScreenManager.StorageDisk == null || !ScreenManager.StorageDisk.IsConnected)
                            {
                                #region if there is no 'storage device w/ saved game!'

                                if (!Guide.IsVisible)
                                {
                                    if (Gamer.SignedInGamers[activeController] == null)
                                    {
                                        if (!Guide.IsVisible)
                                        {
                                            Guide.ShowSignIn(1, false);
                                        }
                                    }
                                    else if (!loadingHOF)
                                    {
                                        // loadingHOF stops a second prompt from starting while the
                                        // first is still pending.
                                        result = Guide.BeginShowStorageDeviceSelector(null, null);
                                        loadingHOF = true;
                                    }
                                }
                                if (loadingHOF && result.IsCompleted)
                                {
                                    ScreenManager.StorageDisk = Guide.EndShowStorageDeviceSelector(result);
                                    FetchHallOfFameData();
                                    loadingHOF = false;
                                }
                                // Returns before the end of Update, so the input state is saved
                                // here too: the push that brought the menu here counts only once.
                                previousKeyboardState = newKeyBoardState;
                                player1PreviousGamePadState = player1GamePadState;
                                return;
                                #endregion
                            }
                            else
                            {
                                // With a disk already connected, the file is read again on each
                                // frame until one read decodes an entry.
                                if (!readyToListHallOfFameData)
                                {
                                    FetchHallOfFameData();
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                #endregion
                #region menuItem=7

                else if (currentMenuItem.Equals(7))
                {
                    // Options page. W or DPadDown moves the selector to the next row, and X or
                    // DPadUp moves it to the previous row, within 1 to 3.
                    leaderHasEnrolled = false;

                    #region Keyboard actions

                    if ((newKeyBoardState.IsKeyDown(Keys.W) && previousKeyboardState.IsKeyUp(Keys.W)) || 
                        (player1GamePadState.IsButtonDown(Buttons.DPadDown) && player1PreviousGamePadState.IsButtonUp(Buttons.DPadDown)))
                    {
                        if (!currentlyActiveItem.Equals(3))
                        {
                            currentlyActiveItem += 1;
                        }
                    }
                    else if (newKeyBoardState.IsKeyDown(Keys.X) && previousKeyboardState.IsKeyUp(Keys.X) || 
                        (player1GamePadState.IsButtonDown(Buttons.DPadUp) && player1PreviousGamePadState.IsButtonUp(Buttons.DPadUp)))
                    {
                        if (!currentlyActiveItem.Equals(1))
                        {
                            currentlyActiveItem -= 1;
                        }
                    }


                    // Selector rows sit 100 pixels apart, at 70, 170 and 270 below the page
                    // corner. Each is 10 pixels below the matching slider that Draw places at 60,
                    // 160 and 260.
                    if (currentlyActiveItem.Equals(1))
                    {
                        CustomizeMenu_Selector.Position = MenuItem_Story.Position + new Vector2(235, 70);
                    }
                    else if (currentlyActiveItem.Equals(2))
                    {
                        CustomizeMenu_Selector.Position = MenuItem_Story.Position + new Vector2(235, 170);
                    }
                    else if (currentlyActiveItem.Equals(3))
                    {
                        CustomizeMenu_Selector.Position = MenuItem_Story.Position + new Vector2(235, 270);
                    }


                    // DPadLeft turns the selected option on and DPadRight turns it off. The change
                    // stays local until A saves it.
                    if (player1GamePadState.IsButtonDown(Buttons.DPadLeft) && player1PreviousGamePadState.IsButtonUp(Buttons.DPadLeft))
                    {
                        if (currentlyActiveItem.Equals(1))
                        {
                            gameMusicEnabled = true;
                            MusicOnOffCounter = 0;
                        }
                        else if (currentlyActiveItem.Equals(2))
                        {
                            gameSoundsEnabled = true;
                            SoundOnOffCounter = 0;
                        }
                        else if (currentlyActiveItem.Equals(3))
                        {
                            gameVibrationEnabled = true;
                            VibrationOnOffCounter = 0;
                        }
                    }
                    else if (player1GamePadState.IsButtonDown(Buttons.DPadRight) && player1PreviousGamePadState.IsButtonUp(Buttons.DPadRight))
                    {
                        if (currentlyActiveItem.Equals(1))
                        {
                            gameMusicEnabled = false;
                            MusicOnOffCounter = 1;
                        }
                        else if (currentlyActiveItem.Equals(2))
                        {
                            gameSoundsEnabled = false;
                            SoundOnOffCounter = 1;
                        }
                        else if (currentlyActiveItem.Equals(3))
                        {
                            gameVibrationEnabled = false;
                            VibrationOnOffCounter = 1;
                        }
                    }
                    #endregion
                }
                #endregion

                // Stores this frame's input, so that the next Update can tell fresh presses from
                // held ones.
                previousKeyboardState = newKeyBoardState;
                player1PreviousGamePadState = player1GamePadState;
            }
        }

        /// <summary>
        /// Reads the profile of the gamer on currentController from the game's storage container.
        /// Without a connected device, or with no profile file, it returns a new default
        /// PlayerProfile. Read or parse errors reach the caller after the container has been
        /// disposed.
        /// </summary>
        public ScreenManager.PlayerProfile RetrievePlayerProfile(StorageDevice device, PlayerIndex currentController)
        {
            ScreenManager.PlayerProfile playerProfile = new ScreenManager.PlayerProfile();
            if (device == null || !device.IsConnected)
            {
                return playerProfile;
            }

            StorageContainer container = device.OpenContainer("Kapture");

            try
            {
                // The file name is the gamertag followed by _Profile.sav. If no gamer is signed in
                // on that pad, the lookup yields null and the exception from it reaches the
                // caller.
                string profileStore = Path.Combine(container.Path, Gamer.SignedInGamers[currentController].Gamertag + "_Profile.sav");
                if (!File.Exists(profileStore))
                {
                    //File not found!; Return default profile
                    return playerProfile;
                }

                using (FileStream stream = File.Open(profileStore, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    // XML deserialization of the whole stream replaces the default profile.
                    XmlSerializer x = new XmlSerializer(typeof(ScreenManager.PlayerProfile));
                    playerProfile = (ScreenManager.PlayerProfile)x.Deserialize(stream);
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The container is disposed on every path, including early returns and rethrown
                // errors.
                container.Dispose();
            }

            return playerProfile;
        }

        /// <summary>
        /// Marks the saved session as not restored and sets GameLoadRequested. The mission branch
        /// of Update reads both flags.
        /// </summary>
        private void ConfirmQuitMessageBoxAccepted(object sender, EventArgs e)
        {
            savedSessionRestored = false;
            GameLoadRequested = true;
        }

        /// <summary>
        /// Draws the MainMenu screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // One sprite batch covers all 2D drawing; the 3D avatar is drawn after End.
            spriteBatch.Begin();

            Background.Draw(spriteBatch);

            if (currentMenuItem.Equals(1))
            {
                MenuItem_Story.Draw(spriteBatch);
            }
            else if (currentMenuItem.Equals(2))
            {
                MenuItem_Training.Draw(spriteBatch);
            }
            else if (currentMenuItem.Equals(3))
            {
                MenuItem_Mission.Draw(spriteBatch);

                // Picks the sign-in panel: enrolled with a save, enrolled without one, or not
                // enrolled.
                if (leaderHasEnrolled && savedGameFound)
                    MainMenuSignIn.Draw(spriteBatch);
                else if (leaderHasEnrolled)
                    MainMenuSignInNoSaves.Draw(spriteBatch);
                else
                    MainMenuSignInWithMask.Draw(spriteBatch);


            }
            else if (currentMenuItem.Equals(4))
            {
                MenuItem_Help.Draw(spriteBatch);
            }
            else if (currentMenuItem.Equals(5))
            {

                MenuItem_HallOfFame.Draw(spriteBatch);
                // Row y starts at the table origin and grows by 20 per entry. For example, the
                // 13th row sits 240 pixels below the first.
                float itemHoFindex = hofRowYPosition;
                if (!Guide.IsTrialMode)
                {
                    if (readyToListHallOfFameData)
                    {
                        // Entries are drawn in the order the collection enumerates them. Each gets
                        // one row, with name, stars, medals and missions in the four columns.
                        foreach (KeyValuePair<string, HallOfFame> pair in ScreenManager.hallOfFameData)
                        {
                            HallOfFame item = pair.Value;

                            spriteBatch.DrawString(spriteFont, item.ProfileName,
                                new Vector2(hofXpositionCell1, itemHoFindex), Color.Black);

                            spriteBatch.DrawString(spriteFont, item.NumberOfStars.ToString(),
                                new Vector2(hofXpositionCell2, itemHoFindex), Color.Black);

                            spriteBatch.DrawString(spriteFont, item.NumberOfMedals.ToString(),
                                new Vector2(hofXpositionCell3, itemHoFindex), Color.Black);

                            spriteBatch.DrawString(spriteFont, item.NumberOfMissions.ToString(),
                                new Vector2(hofXpositionCell4, itemHoFindex), Color.Black);

                            itemHoFindex += 20;
                        }
                    }
                }
                else
                {
                    spriteBatch.DrawString(spriteFont, "'Hall of fame' feature is not enabled in the trial mode.",
                                new Vector2(hofXpositionCell1, itemHoFindex), Color.White);
                }

            }
            else if (currentMenuItem.Equals(6))
            {
                MenuItem_Medals.Draw(spriteBatch);
            }

            else if (currentMenuItem.Equals(7))
            {
                MainMenu_Customize.Draw(spriteBatch);
                OptionsMenuText.Draw(spriteBatch);
                CustomizeMenu_Selector.Draw(spriteBatch);

                // Each slider is a 451×76 row of the options texture picked by its counter (row 0
                // at y 0, row 1 at y 76). It is drawn at 80% scale, about 361×61 pixels.
                spriteBatch.Draw(CustomizationBoard.mSpriteTexture, MenuItem_Story.Position + new Vector2(300, 60),
                    new Rectangle(0, MusicOnOffCounter * 76, 451, 76),
                    Color.White, 0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);

                spriteBatch.Draw(CustomizationBoard.mSpriteTexture, MenuItem_Story.Position + new Vector2(300, 160),
                    new Rectangle(0, SoundOnOffCounter * 76, 451, 76),
                    Color.White, 0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);

                spriteBatch.Draw(CustomizationBoard.mSpriteTexture, MenuItem_Story.Position + new Vector2(300, 260),
                    new Rectangle(0, VibrationOnOffCounter * 76, 451, 76),
                    Color.White, 0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);

                // Draws the 40×40 cell at x 41 of the buttons strip, 43 pixels to the right of the
                // common button drawn after the page switch.
                spriteBatch.Draw(MainMenuButtons.mSpriteTexture, MainMenuButtons.Position + new Vector2(43, 0), 
                    new Rectangle(41, 0, 40, 40),
                    Color.White, 0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);
            }
            else if (currentMenuItem.Equals(8))
            {
                MenuItem_Exit.Draw(spriteBatch);

                // The exit page overlay differs between trial mode and the full game.
                if (Guide.IsTrialMode)
                {
                    MenuItem_Exit_TrialOverlay.Draw(spriteBatch);
                }
                else
                {
                    MenuItem_Exit_RegularOverlay.Draw(spriteBatch);
                }
            }


            // Drawn on every page: the 40×40 cell at the strip's origin, at 80% scale.
            spriteBatch.Draw(MainMenuButtons.mSpriteTexture, MainMenuButtons.Position,
                    new Rectangle(0, 0, 40, 40),
                    Color.White , 0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0f);

            if (currentMenuItem.Equals(2))
            {
                // Controller hints: each is a 288×54 band of the ControllerButtons texture at a
                // per-page y offset. It is drawn at 65% scale, about 187×35, on a row 401 pixels
                // below the page corner.
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, MenuItem_Story.Position + new Vector2(375, 401),
                    new Rectangle(0, 433, 288, 54),
                    Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);
            }
            else if (currentMenuItem.Equals(3))
            {
                //No Mission X Y here!
            }
            else if (currentMenuItem.Equals(5))
            {
                if (!Guide.IsTrialMode)
                {
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, MenuItem_Story.Position + new Vector2(185, 401),
                    new Rectangle(0, 0, 288, 54),
                    Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);
                }
            }
            else if (currentMenuItem.Equals(6))
            {
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, MenuItem_Story.Position + new Vector2(385, 401),
                    new Rectangle(0, 379, 288, 54),
                    Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);
            }

            else if (currentMenuItem.Equals(7))
            {
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, MenuItem_Story.Position + new Vector2(400, 401),
                    new Rectangle(0, 163, 288, 54),
                    Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);
            }

            else if (currentMenuItem.Equals(8))
            {
                // The exit page shows one extra hint in trial mode, to the left of the two it
                // always shows.
                if (Guide.IsTrialMode)
                {
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, MenuItem_Story.Position + new Vector2(175, 401),
                        new Rectangle(0, 324, 288, 54),
                        Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);
                }

                spriteBatch.Draw(ControllerButtons.mSpriteTexture, MenuItem_Story.Position + new Vector2(330, 401),
                    new Rectangle(0, 109, 288, 54),
                    Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);

                spriteBatch.Draw(ControllerButtons.mSpriteTexture, MenuItem_Story.Position + new Vector2(465, 402),
                    new Rectangle(0, 217, 288, 54),
                    Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);


            }

            // GamerThumbnail is created at enrollment in selectMenuItem, and it is drawn only
            // while the leader is enrolled on the mission page.
            if (leaderHasEnrolled && currentMenuItem.Equals(3))
            {
                GamerThumbnail.Draw(spriteBatch);
            }

            spriteBatch.End();

            // The avatar renders after the sprite batch has ended, on top of the finished 2D page.
            if (currentMenuItem.Equals(3) && leaderHasEnrolled)
            {
                if (avatarRenderer != null)
                {
                    // Draw the avatar.
                    avatarRenderer.Draw(finalBoneTransforms, customExpression);
                }
            }

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
                
            
        }

        /// <summary>
        /// Carries out a press passed on by HandleInput for the current page, using XPressed and
        /// YPressed to tell A, X and Y apart. Pages 1 and 4 have no action, and pages 2, 5, 6 and 7
        /// act on A only.
        /// </summary>
        private void selectMenuItem(PlayerIndex index)
        {
            #region menuItem=2

            if (currentMenuItem.Equals(2))
            {
                if (!XPressed && !YPressed)
                {
                    // Training starts from a clean slate: the stage is set to untrained and the
                    // trainee name is emptied.
                    ScreenManager.AgentTrainingStage = ScreenManager.TraineePhase.Untrained;
                    ScreenManager.TraineeName = string.Empty;
                    AudioManager.MainMusic.Pause();
                    LoadingScreen.Load(ScreenManager, false, new TrainingAcademy());
                    return;
                }
            }
            #endregion
            #region menuItem=3

            else if (currentMenuItem.Equals(3))
            {
                // Three HUD counter anchors, 15 pixels apart, down the left edge of the title-safe
                // area.
                ScreenManager.LeftTopCounter1 = new Vector2(
                    ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Left,
                    ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Top);
                ScreenManager.LeftTopCounter2 = new Vector2(
                    ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Left,
                    ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Top + 15);
                ScreenManager.LeftTopCounter3 = new Vector2(
                    ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Left,
                    ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Top + 30);
                // Cleared first; only the X resume path sets it back to true.
                ScreenManager.IsAResumedGame = false;
                if (XPressed)
                {
                    // Resuming needs an enrolled leader and a save that was found; otherwise X
                    // does nothing on this page.
                    if (leaderHasEnrolled && savedGameFound)
                    {
                        ScreenManager.IsAResumedGame = true;
                        
                        // Copies score, player count and ammunition from the saved stats into
                        // ScreenManager before the stage loads.
                        ScreenManager.PointsEarned = ScreenManager.LeaderMissionStats.TotalPoints;
                        ScreenManager.Is2PlayerGame = ScreenManager.LeaderMissionStats.Is2PlayerGame;

                        ScreenManager.GrenadeCount = ScreenManager.LeaderMissionStats.TotalGrenadeCount;
                        ScreenManager.BulletCount = ScreenManager.LeaderMissionStats.TotalBulletCount;

                        ScreenManager.SetOffsetValue();
                        loadMissionLevelSettings();
                        AudioManager.MainMusic.Pause();

                        if (ScreenManager.Is2PlayerGame)
                        {
                            LoadingScreen.Load(ScreenManager, false, new TwoPlayerResume());
                        }
                        else
                        {
                            // The saved stage level picks the screen to load. Values outside 4 to
                            // 9 match no case, and then nothing is loaded.
                            switch (ScreenManager.LeaderMissionStats.StageLevel)
                            {
                                case 4:
                                    LoadingScreen.Load(ScreenManager, false, new GameplayScreen_FinalAmbush(),
                                        new PlayerProfileScreen(false));
                                    break;
                                case 5:
                                    LoadingScreen.Load(ScreenManager, false, new TraderJose(),
                                        new PlayerProfileScreen(false));
                                    break;
                                case 6:
                                    LoadingScreen.Load(ScreenManager, false, new GroundBattle(),
                                        new PlayerProfileScreen(false));
                                    break;
                                case 7:
                                    LoadingScreen.Load(ScreenManager, false, new TraderJoseEB(),
                                        new PlayerProfileScreen(false));
                                    break;
                                case 8:
                                    LoadingScreen.Load(ScreenManager, false, new EngageTheBoss(),
                                        new PlayerProfileScreen(false));
                                    break;
                                case 9:
                                    LoadingScreen.Load(ScreenManager, false, new CarChase(),
                                        new PlayerProfileScreen(false));
                                    break;
                            }
                        }
                    }
                }
                else if (YPressed)
                {
                    // With a save present, a new mission needs confirmation, because accepting it
                    // aborts the saved mission.
                    if (savedGameFound)
                    {
                        confirmStartNewWhenSavedFoundMessageBox.message =
                            "Abort saved mission and proceed for your new mission?";
                        // Handlers are removed before they are added, so the reused box never
                        // holds two copies and each handler fires once per choice.
                        confirmStartNewWhenSavedFoundMessageBox.Accepted -=
                            new EventHandler<EventArgs>(ConfirmStartNewWhenSavedFoundMessageBoxAccepted);
                        confirmStartNewWhenSavedFoundMessageBox.Cancelled -=
                            new EventHandler<EventArgs>(confirmStartNewWhenSavedFoundMessageBoxCancelled);
                        confirmStartNewWhenSavedFoundMessageBox.Accepted +=
                            new EventHandler<EventArgs>(ConfirmStartNewWhenSavedFoundMessageBoxAccepted);
                        confirmStartNewWhenSavedFoundMessageBox.Cancelled +=
                            new EventHandler<EventArgs>(confirmStartNewWhenSavedFoundMessageBoxCancelled);
                        this.ScreenManager.AddScreen(confirmStartNewWhenSavedFoundMessageBox);
                    }
                    else
                        LoadingScreen.Load(ScreenManager, false, new BackgroundScreen(),
                            new MissionLevel(), new PlayerProfileScreen(false));
                }
                else
                {
                    // A on the mission page enrolls the pressing pad as leader, once only. That
                    // pad becomes ActiveControllers[0], and stage statistics, grenades (3),
                    // bullets (50), gun, boost, bullet life (500), difficulty and vertical offset
                    // return to their starting values.
                    if (!leaderHasEnrolled)
                    {
                        savedSessionRestored = false;
                        ScreenManager.ActiveControllers[0] = index;
                        leaderHasEnrolled = true;
                        ScreenManager.ClearCurrentStageStatistics();
                        ScreenManager.GrenadeCount = 3;
                        ScreenManager.BulletCount = 50;
                        ScreenManager.SelectedGun = ScreenManager.GunType.Rifle;
                        ScreenManager.AdditionalTerrorBoost = Vector2.Zero;
                        ScreenManager.BulletLife = 500;
                        ScreenManager.MissionLevel = ScreenManager.MissionLevels.Easy;

                        ScreenManager.TSA_VerticalOffset = 476;


                        // The thumbnail sits 10 pixels right of the sign-in panel, at half scale.
                        // If the pad has no signed-in gamer, the sign-in guide opens and
                        // enrollment is undone.
                        GamerThumbnail = new Sprite();
                        GamerThumbnail.Scale = 0.5f;
                        GamerThumbnail.Position = new Vector2(MainMenuSignIn.Position.X + 10, MainMenuSignIn.Position.Y);

                        if (Gamer.SignedInGamers[index] == null)
                        {
                            if (!Guide.IsVisible)
                            {
                                Guide.ShowSignIn(1, false);
                            }
                            leaderHasEnrolled = false;
                        }
                        else
                        {
                            GamerProfile profile = Gamer.SignedInGamers[index].GetProfile();
                            GamerThumbnail.mSpriteTexture = profile.GamerPicture;
                        }
                        // Dropping the old renderer lets the mission branch of Update build one
                        // for the new leader.
                        if (avatarRenderer != null)
                            avatarRenderer = null;
                        
                    }
                    XPressed = false;

                }
                return;
            }
            #endregion
            #region menuItem=5

            else if (currentMenuItem.Equals(5))
            {
                if (!XPressed && !YPressed)
                {
                    // Forgetting the storage disk makes the hall-of-fame branch of Update prompt
                    // for a device again on its next pass.
                    ScreenManager.StorageDisk = null;
                    return;
                }
            }
            #endregion
            #region menuItem=6

            else if (currentMenuItem.Equals(6))
            {
                if (!XPressed && !YPressed)
                {
                    AudioManager.MainMusic.Pause();
                    LoadingScreen.Load(ScreenManager, false, new BackgroundScreen(),
                        new MedalScreen(false));
                    return;
                }
            }
            #endregion
            #region menuItem=7

            else if (currentMenuItem.Equals(7))
            {
                if (!XPressed && !YPressed)
                {
                    // A on the options page commits the local flags; this page has no other
                    // confirm.
                    saveSessionSettings();
                    return;
                }
            }
            #endregion
            #region menuItem=8

            else if (currentMenuItem.Equals(8))
            {
                // In trial mode, X on the exit page opens the marketplace only for a gamer signed
                // in to Live with purchase rights. Every other case sets isThereAPurchaseIssue,
                // except when nobody is signed in and the guide is closed; that case opens sign-in
                // limited to online accounts.
                if (XPressed)
                {
                    if (Guide.IsTrialMode)
                    {
                        SignedInGamer gamer = Gamer.SignedInGamers[index];

                        if (gamer != null)
                        {
                            if (gamer.IsSignedInToLive)
                            {
                                if (gamer.Privileges.AllowPurchaseContent == true)
                                {
                                    isThereAPurchaseIssue = false;
                                    ScreenManager.ClosePopUp();
                                    Guide.ShowMarketplace(gamer.PlayerIndex);
                                    return;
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
                            if (Gamer.SignedInGamers.Count == 0 && !Guide.IsVisible)
                            {
                                Guide.ShowSignIn(1, true);
                            }
                            else
                            {
                                isThereAPurchaseIssue = true;
                            }
                        }
                    }
                }
                else
                {
                    // Reached by A, since Y on this page is handled in HandleInput. Each request
                    // builds a new exit confirmation box.
                    AudioManager.PlaySound(ScreenManager, "Error");
                    confirmQuitMessageBox = new MessageBoxScreen("Are you sure you " +
                       "want to exit the game?");
                    confirmQuitMessageBox.Accepted +=
                        new EventHandler<EventArgs>(ConfirmGameQuitMessageBoxAccepted);
                    confirmQuitMessageBox.Cancelled +=
                        new EventHandler<EventArgs>(this.ConfirmMessageBoxCancelled);
                    ScreenManager.AddScreen(confirmQuitMessageBox);
                }

                // All refused purchases show the same pop-up, which B in Update later closes.
                if (isThereAPurchaseIssue)
                {
                    ScreenManager.PopUpInformation
                        ("Only a signed in XBox Live profile " +
                        "that is allowed to \npurchase marketplace content " +
                        "can purchase this game.");
                }
            }
            #endregion
        }

        /// <summary>
        /// Copies the three option flags into SessionParameters. The music setting takes effect at
        /// once, by pausing or resuming the menu track.
        /// </summary>
        void saveSessionSettings()
        {
            ScreenManager.SessionParameters.gameMusicEnabled = gameMusicEnabled;
            ScreenManager.SessionParameters.gameSoundsEnabled = gameSoundsEnabled;
            ScreenManager.SessionParameters.gameVibrationEnabled = gameVibrationEnabled;

            if (!ScreenManager.SessionParameters.gameMusicEnabled)
                AudioManager.MainMusic.Pause();
            else
                AudioManager.MainMusic.Resume();
        }
        /// <summary>
        /// The reverse of saveSessionSettings: the local flags are filled from SessionParameters.
        /// </summary>
        void loadSessionSettings()
        {
            gameMusicEnabled = ScreenManager.SessionParameters.gameMusicEnabled;
            gameSoundsEnabled = ScreenManager.SessionParameters.gameSoundsEnabled;
            gameVibrationEnabled = ScreenManager.SessionParameters.gameVibrationEnabled;
        }
        /// <summary>
        /// Maps saved difficulty 0, 1 and 2 to easy, medium and hard tuning. Values a level does
        /// not set keep whatever ScreenManager already holds, and any other saved value changes
        /// nothing. Drone intervals derive from viewport width: at 1280, medium gives 980 and 780,
        /// and hard gives 780 and 480.
        /// </summary>
        void loadMissionLevelSettings()
        {
            if (ScreenManager.LeaderMissionStats.MissionLevel.Equals(0))
            {
                ScreenManager.MissionLevel = ScreenManager.MissionLevels.Easy;
                ScreenManager.TSA_VerticalOffset = 476;
                ScreenManager.AdditionalTerrorBoost = Vector2.Zero;
                ScreenManager.GroundDefenceMissileRespawnInterval = 100;
                ScreenManager.DroneRespawnInterval = ScreenManager.GraphicsDevice.Viewport.Width;
                ScreenManager.DroneRespawnInterval2Players = ScreenManager.GraphicsDevice.Viewport.Width;

            }
            else if (ScreenManager.LeaderMissionStats.MissionLevel.Equals(1))
            {
                ScreenManager.MissionLevel = ScreenManager.MissionLevels.Medium;
                ScreenManager.TSA_VerticalOffset = 476;
                ScreenManager.Stage4HealthDecrement = 15f;
                ScreenManager.AdditionalTerrorBoost = new Vector2(100, 100);
                ScreenManager.GroundDefenceMissileRespawnInterval = 50;
                ScreenManager.DroneRespawnInterval = ScreenManager.GraphicsDevice.Viewport.Width - 300;
                ScreenManager.DroneRespawnInterval2Players = ScreenManager.GraphicsDevice.Viewport.Width - 500;
            }
            else if (ScreenManager.LeaderMissionStats.MissionLevel.Equals(2))
            {
                ScreenManager.MissionLevel = ScreenManager.MissionLevels.Hard;
                ScreenManager.TSA_VerticalOffset = 576;
                ScreenManager.Stage3HealthDecrement = 20f;
                ScreenManager.Stage4HealthDecrement = 20f;

                ScreenManager.Stage1GroundFiringSpeed = new Vector2(700, 700);
                ScreenManager.Stage2GroundFiringSpeed = new Vector2(800, 800);
                ScreenManager.Stage3GroundFiringSpeed = new Vector2(900, 900);
                ScreenManager.Stage4GroundFiringSpeed = new Vector2(1000, 1000);


                ScreenManager.Stage1GroundFiringSpeedTwoPlayers = new Vector2(700, 700);
                ScreenManager.Stage2GroundFiringSpeedTwoPlayers = new Vector2(900, 900);
                ScreenManager.Stage3GroundFiringSpeedTwoPlayers = new Vector2(1000, 1000);
                ScreenManager.Stage4GroundFiringSpeedTwoPlayers = new Vector2(1100, 1100);


                ScreenManager.AdditionalTerrorBoost = new Vector2(200, 200);
                ScreenManager.GroundDefenceMissileRespawnInterval = 20;
                ScreenManager.DroneRespawnInterval = ScreenManager.GraphicsDevice.Viewport.Width - 500;
                ScreenManager.DroneRespawnInterval2Players = ScreenManager.GraphicsDevice.Viewport.Width - 800;
            }
        }

        /// <summary>
        /// Rebuilds ScreenManager.hallOfFameData from the hall-of-fame file on the current storage
        /// disk, clearing it first. Without a disk the table is therefore empty. Lines decode one
        /// entry each until end of file, an empty line, or the 13th decoded line. A duplicate
        /// profile name keeps its first entry.
        /// </summary>
        void FetchHallOfFameData()
        {
            bool fetched = false;
            int index = 0;

            ScreenManager.hallOfFameData.Clear();

            if (ScreenManager.StorageDisk == null || !ScreenManager.StorageDisk.IsConnected)
            {
                return;
            }

            StorageContainer container = ScreenManager.StorageDisk.OpenContainer("Kapture");

            try
            {
                string hofStore = Path.Combine(container.Path, "HallOfFame.sav");
                if (File.Exists(hofStore))
                {
                    using (StreamReader outputFile = new StreamReader(hofStore))
                    {
                        while (!outputFile.EndOfStream)
                        {
                            string readString = outputFile.ReadLine();
                            if (readString.Equals(""))
                            {
                                break;
                            }
                            else
                            {

                                HallOfFame hof = new HallOfFame();
                                // Lines that fail Decode are skipped and do not count toward the
                                // limit.
                                if (hof.Decode(readString))
                                {
                                    fetched = true;
                                    index = index + 1;
                                    if (!this.ScreenManager.hallOfFameData.ContainsKey(hof.ProfileName))
                                    {
                                        ScreenManager.hallOfFameData.Add(hof.ProfileName, hof);
                                    }
                                }
                                // Checked after counting, so with limitListingTo at 12 the read
                                // stops right after the 13th decoded line.
                                if (index > limitListingTo)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //No Hall of fame available!
            }
            finally
            {
                // Disposed on every path. Read errors are swallowed and simply leave fewer
                // entries.
                container.Dispose();
            }

            // When nothing decodes, readyToListHallOfFameData keeps its earlier value.
            if (!fetched)
            {
                return;
            }
            readyToListHallOfFameData = true;
        }

        #endregion
    }
}
