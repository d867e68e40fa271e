/*
 * Runs a timed driving drill: the player steers a car sprite over a background and must touch five
 * numbered checkpoint sprites in the order 1 to 5 within drivingTimeToBeat seconds. Update runs a
 * four-state machine held in currentGameState. Initialize shows help until a short hold has passed
 * and A is pressed. AssignmentInProgress applies steering, speed, the clock and checkpoint
 * collisions. AssignmentFailed waits for a restart or quit press, and AssignmentCompleted saves a
 * medal to the player profile and exits. Draw reads the same fields (state, speed, time driven,
 * checkpoint visibility, advice text), so LoadContent must run before either.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using GameStateManagement;
using System.IO;
using System.Xml.Serialization;


namespace GameStateManagement
{
    /// <summary>
    /// Screen transitions, IsActive, ScreenManager and ExitScreen come from GameScreen; a retry is
    /// handled by restartAssignment resetting fields in place rather than by building a new screen.
    /// </summary>
    class TrainingAcademy_CarDriving: GameScreen
    {
        #region Constants
        /// <summary>
        /// Upper bound checked before each 0.3 speed step, and the full-scale speed of the odometer
        /// needle, which then reads 160 degrees.
        /// </summary>
        private const float topCarSpeed = 2.2f;
        /// <summary>
        /// Seconds allowed; an attempt fails once the whole seconds driven exceed this, that is at
        /// 61.
        /// </summary>
        private const int drivingTimeToBeat = 60;
        #endregion

        #region "Fields"

        private Sprite TraineeAdviceBackground;
        private Sprite GamerThumbnail;
        private Sprite Odometer;
        private Sprite OdometerPointer;

        private Sprite InitializeHelp;
        private Sprite ControllerButtons;
        private Sprite ControllerButtonsCarChase;

        private Sprite RaceCar;
        private Sprite BustedLogo;

        private Sprite BackgroundCasual;

        private Sprite TrainingAcademy_Car_Number1;
        private Sprite TrainingAcademy_Car_Number2;
        private Sprite TrainingAcademy_Car_Number3;
        private Sprite TrainingAcademy_Car_Number4;
        private Sprite TrainingAcademy_Car_Number5;

        private Sprite RoadNetwork;
        
        /// <summary>
        /// Frames left before the motors are switched off while isControllerVibrating is set;
        /// resetControllerVibration sets it back to 10.
        /// </summary>
        private int vibrationCounter = 3;

        /// <summary>
        /// Minimum whole-second gap after entering Initialize before the A press is polled.
        /// </summary>
        private int holdMe = 1;

        /// <summary>
        /// Frames Up must be held before the next 0.3 speed step; it grows 5, 15, 25, 35 and then
        /// stays at 35.
        /// </summary>
        int gearChange = 5;
        /// <summary>
        /// Pixels moved per frame along the heading; 0.1 is the idle value at which coasting does
        /// not move the car, and negative values mean reversing.
        /// </summary>
        float currentCarSpeed = 0.1f;

        private string TraineeAdvice1;
        
        private string TraineeAdvice2;
        
        /// <summary>
        /// Strip drawn behind the two advice lines, built in LoadContent across the full viewport
        /// width and 60 pixels tall.
        /// </summary>
        private Rectangle traineeAdviceBgRectangle = Rectangle.Empty; 
         
        Random random = new Random();

        /// <summary>
        /// Gates acceleration in Update; while false, holding Up only bleeds speed that is above
        /// 1.1.
        /// </summary>
        private bool inContactWithRoad = true;

        Vector2 shadowOffset = Vector2.One;

        bool isControllerVibrating = false;
        bool isGamePaused = false;

        /// <summary>
        /// Comparing this with previousKeyboardState turns a held Y or X into a single press.
        /// </summary>
        KeyboardState newKeyBoardState;
        KeyboardState previousKeyboardState;
        
        /// <summary>
        /// Compared with player1PreviousGamePadState so Start and Back act once per press.
        /// </summary>
        GamePadState player1GamePadState;
        GamePadState player1PreviousGamePadState;
        PlayerIndex controllingPlayer;
        
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        ContentManager content;
        Viewport vp;
            
        /// <summary>
        /// Texture centre, used both as the draw origin and as the pivot of the collision
        /// transform, so the picture and the box rotate about the same point.
        /// </summary>
        Vector2 carTextureOrigin = Vector2.Zero;
        Color[] roadTextureData;
        Color[] carTextureData;
        Vector2 ScrollDirection = new Vector2(0.0f, 0.0f);
        Vector2 ScrollSpeed = new Vector2(2.0f, 2.0f);

        /// <summary>
        /// Whole-second game time at which driving began; 0 means not started, and Update uses that
        /// as the trigger to stamp it.
        /// </summary>
        int driveStartTime=0;
        int totalElapsedTime=0;
        /// <summary>
        /// Whole seconds driven in this attempt; Draw shows drivingTimeToBeat minus this as the
        /// countdown.
        /// </summary>
        int totalTimeDriven=0;

        /// <summary>
        /// Set once the hold after entryTime has passed, after which Initialize polls for the A
        /// press each frame.
        /// </summary>
        bool timeToMoveOn=false;
        /// <summary>
        /// Whole-second game time of the first Initialize frame; 0 marks it as not yet stamped.
        /// </summary>
        int entryTime = 0;
        int elapsedSeconds;

        /// <summary>
        /// Pending storage-device selector, started when the last checkpoint is taken and finished
        /// in the AssignmentCompleted branch.
        /// </summary>
        IAsyncResult result;
        /// <summary>
        /// True only when this screen began the selector, so result is read only after it has been
        /// assigned.
        /// </summary>
        bool isStorageDeviceLoadingFromThisScreen = false;

        Matrix RoadTransform;

        /// <summary>
        /// Starts as Initialize, the enum's zero value, so the help overlay shows first.
        /// </summary>
        GameState currentGameState;
        enum GameState
        {
            Initialize,
            AssignmentInProgress,
            AssignmentCompleted,
            AssignmentFailed
        }

        /// <summary>
        /// Frames Up has been held since the last speed step or steering input.
        /// </summary>
        int accelerationLevel=0;
        /// <summary>
        /// Number of the last checkpoint taken in order, 0 to 4; checkpoint n is accepted only when
        /// this equals n minus 1.
        /// </summary>
        int lastHitNumber=0;
        float rotationFactor=0.0f;

        /// <summary>
        /// Latched true on the first A press on controllingPlayer; pad state is read during pause
        /// only after this.
        /// </summary>
        bool controllerInitiated = false;

        #endregion

        /// <summary>
        /// Sets a half-second fade in and out; assets are loaded later in LoadContent.
        /// </summary>
        public TrainingAcademy_CarDriving()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5f);
            TransitionOffTime = TimeSpan.FromSeconds(0.5f);
        }

        /// <summary>
        /// Clears isGamePaused on every call and sets it only on a pause press; Update reads it
        /// while the screen is inactive to keep the pad states in step.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            isGamePaused = false;

            if (input.PauseGame)
            {
                isGamePaused = true;
                resetControllerVibration();
                ScreenManager.AddScreen(new PauseMenu_TrainingAcademy());
            }

        }

        /// <summary>
        /// Creates a ContentManager owned by this screen, so UnloadContent frees only these assets,
        /// then loads the sprites and places them against the viewport and its title-safe area.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // The first active controller is fixed here as the one whose pad, vibration and
            // profile this screen uses.
            controllingPlayer = ScreenManager.ActiveControllers[0];

            // Load Font
            spriteFont = content.Load<SpriteFont>("Arial");

            // Load Sprites
            BustedLogo = new Sprite();

            TrainingAcademy_Car_Number1 = new Sprite();
            TrainingAcademy_Car_Number2 = new Sprite();
            TrainingAcademy_Car_Number3 = new Sprite();
            TrainingAcademy_Car_Number4 = new Sprite();
            TrainingAcademy_Car_Number5 = new Sprite();
            BackgroundCasual = new Sprite();
            BackgroundCasual.Scale = 1.0f;
            BackgroundCasual.LoadContent(content, "TrainingAcademy_Car_CasualDrive");
            BackgroundCasual.Position = new Vector2(0, 0f);

            vp = ScreenManager.GraphicsDevice.Viewport;

            // Resets the game clock's elapsed time so the time spent loading is not counted as one
            // long frame.
            ScreenManager.Game.ResetElapsedTime();

            spriteBatch = ScreenManager.SpriteBatch;
            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1.0f;
            ControllerButtons.LoadContent(content, "ControllerButtonsTrainingAcademy");
            ControllerButtonsCarChase = new Sprite();
            ControllerButtonsCarChase.Scale = 1.0f;
            ControllerButtonsCarChase.LoadContent(content, "ControllerButtonsCarChase");

            BustedLogo.LoadContent(content, "AssignmentFailed");
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2, ((vp.Height - BustedLogo.mSpriteTexture.Height) / 2));
            BustedLogo.Scale = 1.3f;

            TrainingAcademy_Car_Number1.LoadContent(content, "TrainingAcademy_Car_Number1");
            // Checkpoint positions are offsets from the background's top-left corner, which is (0,
            // 0), so they are screen pixels.
            TrainingAcademy_Car_Number1.Position = BackgroundCasual.Position + new Vector2(100f, 370f);
            TrainingAcademy_Car_Number1.Scale = 1.0f;

            TrainingAcademy_Car_Number2.LoadContent(content, "TrainingAcademy_Car_Number2");
            TrainingAcademy_Car_Number2.Position = BackgroundCasual.Position + new Vector2(700f, 60f);
            TrainingAcademy_Car_Number2.Scale = 1.0f;

            TrainingAcademy_Car_Number3.LoadContent(content, "TrainingAcademy_Car_Number3");
            TrainingAcademy_Car_Number3.Position = BackgroundCasual.Position + new Vector2(450f, 200f);
            TrainingAcademy_Car_Number3.Scale = 1.0f;

            TrainingAcademy_Car_Number4.LoadContent(content, "TrainingAcademy_Car_Number4");
            TrainingAcademy_Car_Number4.Position = BackgroundCasual.Position + new Vector2(200f, 50f);
            TrainingAcademy_Car_Number4.Scale = 1.0f;

            TrainingAcademy_Car_Number5.LoadContent(content, "TrainingAcademy_Car_Number5");
            TrainingAcademy_Car_Number5.Position = BackgroundCasual.Position + new Vector2(500f, 450f);
            TrainingAcademy_Car_Number5.Scale = 1.0f;

            RaceCar = new Sprite();
            RaceCar.LoadContent(content, "RaceCar");
            // Start pose: 15 pixels inside the title-safe corner and rotated 90 degrees, so the
            // heading (cos, sin) is (0, 1), straight down the screen; restartAssignment repeats
            // these values.
            RaceCar.Position = new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Top) + new Vector2(15, 15);
            RaceCar.Scale = 1.0f;
            RaceCar.Rotation = MathHelper.ToRadians(90f);
            RaceCar.Origin = new Vector2(0, (RaceCar.mSpriteTexture.Height / 2));
            carTextureData = new Color[RaceCar.mSpriteTexture.Width * RaceCar.mSpriteTexture.Height];
            RaceCar.mSpriteTexture.GetData<Color>(carTextureData);

            // Texture centre; Draw and the collision box use this point rather than
            // RaceCar.Origin.
            carTextureOrigin = new Vector2(RaceCar.mSpriteTexture.Width / 2, RaceCar.mSpriteTexture.Height / 2);

            InitializeHelp = new Sprite();
            InitializeHelp.Scale = 1.0f;
            InitializeHelp.LoadContent(content, "InitializeHelp_CarDriving");
            InitializeHelp.Position = new Vector2((vp.Width - InitializeHelp.mSpriteTexture.Width) / 2, ((vp.Height - InitializeHelp.mSpriteTexture.Height) / 2));

            Odometer = new Sprite();
            Odometer.Scale = 1.0f;
            Odometer.LoadContent(content, "Odometer");
            // Bottom-right corner of the title-safe area, lifted 25 pixels.
            Odometer.Position = new Vector2(vp.TitleSafeArea.Right - Odometer.mSpriteTexture.Width, vp.TitleSafeArea.Bottom - Odometer.mSpriteTexture.Height - 25);

            OdometerPointer = new Sprite();
            OdometerPointer.Scale = 1.0f;
            OdometerPointer.LoadContent(content, "OdometerPointer");
            // The pivot sits at the odometer's bottom-centre and the pointer's origin at its own
            // bottom-right corner, so rotating the pointer swings it about that point.
            OdometerPointer.Position = new Vector2(Odometer.Position.X + Odometer.mSpriteTexture.Width / 2, Odometer.Position.Y + Odometer.mSpriteTexture.Height);
            OdometerPointer.Origin = new Vector2(OdometerPointer.mSpriteTexture.Width, OdometerPointer.mSpriteTexture.Height);

            TraineeAdviceBackground = new Sprite();
            TraineeAdviceBackground.Scale = 1.0f;
            TraineeAdviceBackground.LoadContent(content, "TraineeAdviceBackground");
            // Y equals the top of traineeAdviceBgRectangle, so the text offsets used in Draw land
            // inside the strip.
            TraineeAdviceBackground.Position = new Vector2((vp.TitleSafeArea.Left + 275), vp.TitleSafeArea.Bottom - 80);

            TraineeAdvice1 = "Agent, you need to improve your driving skills.";
            TraineeAdvice2 = "Your real mission may involve a chase sequence to capture Ozhaka.";

            traineeAdviceBgRectangle = new Rectangle(0, vp.TitleSafeArea.Bottom - 80, vp.Width, 60);
        }

        /// <summary>
        /// Releases everything loaded through this screen's ContentManager.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        /// <summary>
        /// Polled on each Initialize frame once the hold has passed. It latches controllerInitiated
        /// on an A press, then builds GamerThumbnail at half scale from the signed-in profile
        /// picture, centred horizontally at the title-safe top. It also updates the five checkpoint
        /// sprites with zero vectors.
        /// </summary>
        void fetchControllingPlayer(GameTime gameTime)
        {
            if (GamePad.GetState(controllingPlayer).Buttons.A == ButtonState.Pressed)
                controllerInitiated = true;

            if (controllerInitiated)
            {
                if (Gamer.SignedInGamers[controllingPlayer] != null)
                {
                    Microsoft.Xna.Framework.GamerServices.GamerProfile gp = Gamer.SignedInGamers[controllingPlayer].GetProfile();
                    GamerThumbnail = new Sprite();
                    GamerThumbnail.Scale = 0.5f;
                    GamerThumbnail.mSpriteTexture = gp.GamerPicture;
                    GamerThumbnail.Position = new Vector2((vp.Width - GamerThumbnail.mSpriteTexture.Width) / 2, vp.TitleSafeArea.Top);
                }
            }

            TrainingAcademy_Car_Number1.Update(gameTime, Vector2.Zero, Vector2.Zero);
            TrainingAcademy_Car_Number2.Update(gameTime, Vector2.Zero, Vector2.Zero);
            TrainingAcademy_Car_Number3.Update(gameTime, Vector2.Zero, Vector2.Zero);
            TrainingAcademy_Car_Number4.Update(gameTime, Vector2.Zero, Vector2.Zero);
            TrainingAcademy_Car_Number5.Update(gameTime, Vector2.Zero, Vector2.Zero);
        }

        /// <summary>
        /// When the screen is inactive, it freezes the clock and keeps the pad states in step. When
        /// active, it checks sign-in and pad connection, then runs the branch for currentGameState.
        /// Only AssignmentInProgress reaches the movement, timing and collision code.
        /// </summary>
        public override void Update (GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Check for pause/unpause
            if (!IsActive)
            {
                // Freezes the clock while another screen covers this one by sliding the start, so
                // that now minus start stays equal to totalTimeDriven; driven 30 s and resumed at
                // 200 s, the start becomes 170 s.
                if (!driveStartTime.Equals(0))
                    driveStartTime = (int)gameTime.TotalGameTime.TotalSeconds - totalTimeDriven;
                
                if (isGamePaused)
                {
                    if(controllerInitiated)
                    {
                        // Copying the live pad into the previous state on every paused frame means
                        // a button still held when leaving the pause menu is not taken as a new
                        // press on resume.
                        player1GamePadState = GamePad.GetState(controllingPlayer);
                        player1PreviousGamePadState = player1GamePadState; //store it
                    }
                }
            }
            else
            {
                // Check for controller exit. If exit, exit screen to reattempt sign on
                if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]] == null)
                {
                    // Returning at once keeps any profile or pad call from running for the
                    // signed-out player.
                    this.ExitScreen();
                    return;
                }

                newKeyBoardState = Keyboard.GetState();
                player1GamePadState = GamePad.GetState(controllingPlayer);

                // Treated as a forced pause that also raises
                // ThrownoutBecauseOfControllerDisconnect; returning before any state branch leaves
                // the previous-state values untouched.
                if(!player1GamePadState.IsConnected)
                {
                    isGamePaused = true;
                    resetControllerVibration();
                    this.ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;
                    ScreenManager.AddScreen(new PauseMenu_TrainingAcademy());
                    return;
                }

                // Get with the instructions
                if(currentGameState.Equals(GameState.Initialize))
                {
                    // 0 marks entryTime as unset, so the first Initialize frame stamps it.
                    if (entryTime.Equals(0))
                    {
                        entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                    }

                    elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

                    // Whole seconds are compared, so with holdMe at 1 the gap must reach 2: entry
                    // at 5 s lets the player start from 7 s.
                    if ((elapsedSeconds - entryTime) > holdMe)
                        timeToMoveOn = true;

                    if (timeToMoveOn)
                    {
                        // The state moves on only in the frame that sees controllerInitiated, so
                        // GamerThumbnail is built before the first in-progress frame.
                        fetchControllingPlayer(gameTime);
                        if(controllerInitiated)
                            currentGameState = GameState.AssignmentInProgress;

                        // Otherwise stay in the same state.
                        player1PreviousGamePadState = player1GamePadState;
                    }

                    // Initialize never reaches the driving code below, so the drive clock does not
                    // start until the state changes.
                    return; //skip the rest
                }

                // Check for a failure. If assignment failed, just hold out for any key to be pressed.
                if (currentGameState == GameState.AssignmentFailed)
                {
                    // Check to see if joystick is still vibrating. If so, reset
                    if(isControllerVibrating)
                        resetControllerVibration();

                    // Start or Y restarts only in the frame the button goes down, not while it is
                    // held.
                    if (((player1GamePadState.IsButtonDown(Buttons.Start)) && (player1PreviousGamePadState.IsButtonUp(Buttons.Start))) || ((newKeyBoardState.IsKeyDown(Keys.Y)) && (previousKeyboardState.IsKeyUp(Keys.Y))))
                    {
                        restartAssignment();
                    }

                    // Back or X quits; the state is not AssignmentCompleted here, so
                    // terminateAssignment grants nothing.
                    if (((player1GamePadState.IsButtonDown(Buttons.Back)) && (player1PreviousGamePadState.IsButtonUp(Buttons.Back))) || ((newKeyBoardState.IsKeyDown(Keys.X)) && (previousKeyboardState.IsKeyUp(Keys.X))))
                    {
                        terminateAssignment();
                    }
                    
                    
                    // Stored before returning so the next Failed frame sees these as the previous
                    // states; the car stays where it stopped.
                    previousKeyboardState = newKeyBoardState; //store it
                    player1PreviousGamePadState = player1GamePadState; //store it
                    return; //just go back
                }

                // Check for completion. If assignment completed, save the progress and leave.
                if (currentGameState.Equals(GameState.AssignmentCompleted))
                {
                    // Stop any vibration
                    GamePad.SetVibration(controllingPlayer, 0.0f, 0.0f);

                    // Profile saving is skipped in trial mode, but the screen still exits below.
                    if (!Guide.IsTrialMode)
                    {
                        // Any exception from the selector, the profile load or the save is
                        // swallowed, so the screen still exits.
                        try
                        {
                            // While the selector opened on the final checkpoint is still showing,
                            // each frame returns here, so the exit waits for the player's choice.
                            if ((isStorageDeviceLoadingFromThisScreen) && (!result.IsCompleted))
                                return; //wait for the storage device selector
                            // The chosen device is stored on ScreenManager; saving below happens
                            // only if the stored device is connected.
                            if ((isStorageDeviceLoadingFromThisScreen) && (result.IsCompleted))
                                ScreenManager.StorageDisk = Guide.EndShowStorageDeviceSelector(result); // end async call
                            if ((ScreenManager.StorageDisk != null) && (ScreenManager.StorageDisk.IsConnected))
                            {
                                ScreenManager.LeaderProfile = RetrievePlayerProfile(ScreenManager.StorageDisk, ScreenManager.ActiveControllers[0]);
                                // The medal count rises only the first time the flag is set, so
                                // finishing again adds no second medal; the profile is saved
                                // either way.
                                if(!ScreenManager.LeaderProfile.Medal51_WellTrained)
                                {
                                    ScreenManager.LeaderProfile.Medal51_WellTrained = true;
                                    ScreenManager.LeaderProfile.NumberOfMedals++;
                                }
                                StorageHandler.SavePlayerProfile(ScreenManager.StorageDisk, ScreenManager.ActiveControllers[0], ScreenManager.LeaderProfile);
                            }
                        }
                        catch (Exception) //something went wrong
                        {
                        }
                    }  

                    // Reached whether or not saving succeeded; in this state terminateAssignment
                    // grants the training stage and the mission grant.
                    terminateAssignment();
                    
                    return; //just go back
                }

                // Initialize the drive start time
                if(driveStartTime.Equals(0))
                {
                    // The first in-progress frame after the start or a restart stamps the clock;
                    // restartAssignment sets it back to 0.
                    driveStartTime=(int)gameTime.TotalGameTime.TotalSeconds;
                }

                totalElapsedTime=(int)gameTime.TotalGameTime.TotalSeconds;
                // Whole seconds: a driven time of 60 still passes and 61 fails.
                totalTimeDriven=totalElapsedTime-driveStartTime;
                
                // Failure returns before movement, so the car stops where it was, and the advice
                // text goes back to the opening lines.
                if(totalTimeDriven>drivingTimeToBeat)
                {
                    // Beep to signal an error.
                    AudioManager.PlaySound(ScreenManager, "Error");
                    currentGameState = GameState.AssignmentFailed;
                    TraineeAdvice1 = "Agent, you need to improve your driving skills.";
                    TraineeAdvice2 = "Your real mission may involve a chase sequence to capture Ozhaka.";
                    return;
                }

                // Check for left key press
                if (player1GamePadState.IsButtonDown(Buttons.DPadLeft) || newKeyBoardState.IsKeyDown(Keys.Left))
                {
                    // Steering turns the heading by 1 degree per frame and zeroes
                    // accelerationLevel, so turning while holding Up delays the next speed step.
                    // Left wins when both are held, and the turn also applies at idle, so the car
                    // can rotate in place.
                    accelerationLevel = 0;
                    rotationFactor = -MathHelper.ToRadians(1.0f);
                    RaceCar.Rotation += rotationFactor;
                }
                // Check for right key press
                else if (player1GamePadState.IsButtonDown(Buttons.DPadRight) || newKeyBoardState.IsKeyDown(Keys.Right))
                {
                    accelerationLevel = 0;
                    rotationFactor = MathHelper.ToRadians(1.0f);
                    RaceCar.Rotation += rotationFactor;
                }

                // Update vibration
                if (isControllerVibrating)
                {
                    // Counts frames down from the value set by resetControllerVibration, then
                    // stops the motors.
                    vibrationCounter--;
                    
                    if(vibrationCounter.Equals(0))
                    {
                        isControllerVibrating=false;
                        GamePad.SetVibration(controllingPlayer, 0.0f, 0.0f);
                    }
                }

                // Create the racecar transform

                Matrix carTransform =
                    Matrix.CreateTranslation(new Vector3(carTextureOrigin, 0.0f)) *
                    Matrix.CreateRotationZ(RaceCar.Rotation) *
                    Matrix.CreateTranslation(new Vector3(RaceCar.Position, 0.0f));

                // Roll car forward
                if (player1GamePadState.IsButtonDown(Buttons.DPadUp) || newKeyBoardState.IsKeyDown(Keys.Up))
                {
                    // Pressing Up while reversing jumps straight to the idle speed and the first
                    // gear threshold, instead of braking through zero.
                    if (currentCarSpeed < 0)
                    {
                        currentCarSpeed = 0.1f;
                        gearChange = 5;
                    }

                    if (inContactWithRoad)
                    {
                        // Worked steps from 0.1: holding Up for 6 frames gives 0.4 with threshold
                        // 15, 16 more frames give 0.7 (25), 26 more give 1.0 (35), then every 36
                        // frames adds 0.3.
                        accelerationLevel++;

                        if (accelerationLevel > gearChange)
                        {
                            // The cap is checked before adding, so depending on float rounding the
                            // last step can leave speed slightly above topCarSpeed, by less than
                            // 0.3.
                            if (currentCarSpeed < topCarSpeed)
                            {
                                currentCarSpeed += 0.3f;
                                if (gearChange < 30)
                                    gearChange += 10;
                            }

                            accelerationLevel = 0;
                        }
                        
                    }
                    else if (currentCarSpeed > 1.1f) // If the car slides off the road, it gets a penality of reduced speed.
                    {
                        currentCarSpeed -= 0.025f;
                    }
                    
                    // The same value is used for X and Y, so each move is speed times the unit
                    // heading: at 90 degrees and speed 1.0 the car moves 1 pixel down.
                    ScrollSpeed = new Vector2(currentCarSpeed, currentCarSpeed);
                    ScrollDirection = new Vector2((float)Math.Cos(RaceCar.Rotation), (float)Math.Sin(RaceCar.Rotation));
                    RaceCar.Position += ScrollDirection * ScrollSpeed; //increment the position
                }
                else if (player1GamePadState.IsButtonDown(Buttons.DPadDown) || newKeyBoardState.IsKeyDown(Keys.Down))
                {
                    // Above idle, Down brakes by 0.05 per frame while the car still moves forward.
                    if (currentCarSpeed > 0.1f)
                    {
                        currentCarSpeed -= 0.05f;
                        ScrollSpeed = new Vector2(currentCarSpeed, currentCarSpeed);
                        ScrollDirection = new Vector2((float)Math.Cos(RaceCar.Rotation), (float)Math.Sin(RaceCar.Rotation));
                        RaceCar.Position += ScrollDirection * ScrollSpeed; //increment the position

                    }
                    else
                    {
                        // At or below idle, Down reverses: from 0.1 it steps to 0.05, 0.0, -0.05
                        // and onward, stopping near -0.5 because the bound is checked before
                        // subtracting.
                        if (currentCarSpeed > -0.5f)
                        {
                            currentCarSpeed -= 0.05f;
                        }

                        ScrollSpeed = new Vector2(currentCarSpeed, currentCarSpeed);
                        ScrollDirection = new Vector2((float)Math.Cos(RaceCar.Rotation), (float)Math.Sin(RaceCar.Rotation));
                        RaceCar.Position += ScrollDirection * ScrollSpeed; //increment the position
                    }
                }
                else
                {
                    // With no throttle input, speed decays by 0.005 per frame toward 0.1; from 2.2
                    // that takes about 420 frames.
                    if (currentCarSpeed > 0.1f)
                    {
                        currentCarSpeed -= 0.005f;
                    }
                    // Also lifts any reverse speed straight back to idle once Down is released.
                    if (currentCarSpeed < 0.1f)
                        currentCarSpeed = 0.1f;

                    // Exactly idle means parked: coasting does not move the car at 0.1.
                    if (currentCarSpeed != 0.1f)
                    {
                        ScrollSpeed = new Vector2(currentCarSpeed, currentCarSpeed);
                        ScrollDirection = new Vector2((float)Math.Cos(RaceCar.Rotation), (float)Math.Sin(RaceCar.Rotation));
                        RaceCar.Position += ScrollDirection * ScrollSpeed; //increment the position
                    }
                }
                
                RaceCar.Update(gameTime, Vector2.Zero, Vector2.Zero);
                // The texture-space rectangle of the whole car is mapped through raceCarTransform
                // by HelperClass.CalculateBoundingRectangle, and the result is tested against each
                // visible checkpoint's Size rectangle.
                if (currentGameState.Equals(GameState.AssignmentInProgress))
                {
                    // The collision box is rotated about carTextureOrigin, as the car is drawn.
                    Matrix raceCarTransform =
                                Matrix.CreateTranslation(new Vector3(-carTextureOrigin, 0.0f)) *
                                Matrix.CreateRotationZ(RaceCar.Rotation) *
                                Matrix.CreateTranslation(new Vector3(RaceCar.Position, 0.0f));

                    // Expand racecar to a box
                    Rectangle raceCarBoundingBox = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, RaceCar.mSpriteTexture.Width, RaceCar.mSpriteTexture.Height), raceCarTransform);

                        

                    // Look for checkpoint intersections

                    if (TrainingAcademy_Car_Number1.Visible == true && raceCarBoundingBox.Intersects(TrainingAcademy_Car_Number1.Size))
                    {
                        // The else-if chain handles at most one checkpoint per frame, trying 1
                        // first. Hidden checkpoints are skipped, so a taken number cannot fire
                        // again, and any touch clears the advice text.
                        resetTraineeAdvice();

                        if(lastHitNumber.Equals(0))
                        {
                            TrainingAcademy_Car_Number1.Visible = false;
                            lastHitNumber = 1;
                            AudioManager.PlaySound(ScreenManager, "BLEEP6");
                        }
                        else
                        {
                            AudioManager.PlaySound(ScreenManager, "Error");
                            // Touching 1 after some progress restarts the sequence; lastHitNumber
                            // is then 0, so the next frame that still overlaps 1 takes it as a new
                            // first hit.
                            makeAllNumbersVisible();
                        }
                    }
                    else if (TrainingAcademy_Car_Number2.Visible == true && raceCarBoundingBox.Intersects(TrainingAcademy_Car_Number2.Size))
                    {
                        resetTraineeAdvice();

                        if(lastHitNumber.Equals(1))
                        {
                            TrainingAcademy_Car_Number2.Visible = false;
                            lastHitNumber = 2;
                            AudioManager.PlaySound(ScreenManager, "BLEEP6");
                        }
                        else
                        {
                            AudioManager.PlaySound(ScreenManager, "Error");
                            // Out of order: lastHitNumber is now 0, so this check fails again on
                            // each frame the car still overlaps 2, and the error sound repeats
                            // until the car drives off.
                            makeAllNumbersVisible();
                        }
                    }
                    else if (TrainingAcademy_Car_Number3.Visible == true && raceCarBoundingBox.Intersects(TrainingAcademy_Car_Number3.Size))
                    {
                        resetTraineeAdvice();

                        // Example: once 1 and 2 are taken, lastHitNumber is 2, so 3 is accepted.
                        if (lastHitNumber.Equals(2))
                        {
                            TrainingAcademy_Car_Number3.Visible = false;
                            lastHitNumber = 3;
                            AudioManager.PlaySound(ScreenManager, "BLEEP6");
                        }
                        else
                        {
                            AudioManager.PlaySound(ScreenManager, "Error");
                            makeAllNumbersVisible();
                        }
                    }
                    else if (TrainingAcademy_Car_Number4.Visible == true && raceCarBoundingBox.Intersects(TrainingAcademy_Car_Number4.Size))
                    {
                        resetTraineeAdvice();

                        if (lastHitNumber.Equals(3))
                        {
                            TrainingAcademy_Car_Number4.Visible = false;
                            lastHitNumber = 4;
                            AudioManager.PlaySound(ScreenManager, "BLEEP6");
                        }
                        else
                        {
                            AudioManager.PlaySound(ScreenManager, "Error");
                            makeAllNumbersVisible();
                        }
                    }
                    else if (TrainingAcademy_Car_Number5.Visible == true && raceCarBoundingBox.Intersects(TrainingAcademy_Car_Number5.Size))
                    {
                        resetTraineeAdvice();

                        if(lastHitNumber.Equals(4))
                        {
                            TrainingAcademy_Car_Number5.Visible = false;
                            AudioManager.PlaySound(ScreenManager, "BLEEP6");
                            // Taking 5 ends the drill: lastHitNumber returns to 0, and the state
                            // change keeps later frames out of the driving and collision code.
                            lastHitNumber=0; 
                            currentGameState = GameState.AssignmentCompleted;
                            GamePad.SetVibration(controllingPlayer, 0.0f, 0.0f);
                            
                            if (!Guide.IsTrialMode)
                            {
                                // Opens the device selector only when no connected device is
                                // stored and the guide is closed; otherwise the Completed branch
                                // uses the stored device or skips saving.
                                if (((ScreenManager.StorageDisk == null) || (!ScreenManager.StorageDisk.IsConnected)) && (!Guide.IsVisible))
                                {
                                    result = Guide.BeginShowStorageDeviceSelector(null, null);
                                    isStorageDeviceLoadingFromThisScreen = true;
                                }
                            }
                        }
                        else
                        {
                            // A wrong-order touch on 5 resets the sequence without the error sound
                            // that the other numbers play.
                            makeAllNumbersVisible();
                        }
                    }

                }

                
                // Stored last so the next frame's edge checks compare against this frame.
                previousKeyboardState = newKeyBoardState; //store it
                player1PreviousGamePadState = player1GamePadState; //store it
            }
        }

        /// <summary>
        /// A default new profile is returned when there is no connected device or no file for this
        /// gamertag. A read or deserialise error is passed on to the caller.
        /// </summary>
        public ScreenManager.PlayerProfile RetrievePlayerProfile(StorageDevice device, PlayerIndex currentController)
        {
            // This default profile is what both early returns below hand back.
            ScreenManager.PlayerProfile loadedProfile = new ScreenManager.PlayerProfile(); //switch this based on characters and costumes

            try
            {
                if ((device == null) || (!device.IsConnected))
                    return loadedProfile;
                // Profiles live in the container named Kapture, one file per gamertag: a gamertag
                // Agent reads Agent_Profile.sav.
                using (StorageContainer container = device.OpenContainer("Kapture"))
                {
                    // The controller must have a signed-in gamer; otherwise reading Gamertag
                    // throws, and that exception leaves through the rethrow.
                    string filePath = Path.Combine(container.Path, Gamer.SignedInGamers[currentController].Gamertag + "_Profile.sav");
                    if (!File.Exists(filePath))
                        return loadedProfile;

                    using (FileStream stream = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.Read))
                    {
                        XmlSerializer xmlSerializer;
                        xmlSerializer = new XmlSerializer(typeof(ScreenManager.PlayerProfile));
                        loadedProfile = (ScreenManager.PlayerProfile)xmlSerializer.Deserialize(stream);
                        stream.Close();
                    }
                }
            }
            catch (Exception) //if file gets not opened. i.e. permission denied
            {
                // Rethrown unchanged; the caller in Update swallows it.
                throw;
            }

            return loadedProfile;
        }

        /// <summary>
        /// Runs on a wrong-order touch: it unhides all five numbers and zeroes progress, so the
        /// player must start again from 1 while the clock keeps running.
        /// </summary>
        private void makeAllNumbersVisible()
        {
            TraineeAdvice1 = string.Empty;
            TraineeAdvice2 = "Oops, you messed up the sequence of numbers.";
            lastHitNumber = 0; //remove effect of partial success
            TrainingAcademy_Car_Number1.Visible = true;
            TrainingAcademy_Car_Number2.Visible = true;
            TrainingAcademy_Car_Number3.Visible = true;
            TrainingAcademy_Car_Number4.Visible = true;
            TrainingAcademy_Car_Number5.Visible = true;
        }

        /// <summary>
        /// Draws in one SpriteBatch pass: the background stretched to the viewport, the failure
        /// logo, the car, then either the help overlay, where Initialize stops, or the checkpoints,
        /// advice strip, odometer, countdown and button tips for the current state.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            // Draw Screen
            spriteBatch.Begin();

            //draw the background
            spriteBatch.Draw(BackgroundCasual.mSpriteTexture, new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height), Color.White);

            if (currentGameState.Equals(GameState.AssignmentFailed))
            {
                // Drawn before the car so the car stays on top of the logo.
                BustedLogo.Draw(spriteBatch);
            }

            // Drawn with carTextureOrigin, the same pivot as the collision transform in Update, so
            // the box and the picture rotate together.
            spriteBatch.Draw(RaceCar.mSpriteTexture, RaceCar.Position, null, Color.White, RaceCar.Rotation, carTextureOrigin, 1.0f, SpriteEffects.None, 0);

            if(currentGameState.Equals(GameState.Initialize))
            {
                InitializeHelp.Draw(spriteBatch);
                    
                //end the sprite batch and return so player can start
                spriteBatch.End();
                // Returning here in Initialize keeps GamerThumbnail, which fetchControllingPlayer
                // creates only when the drive can start, from being drawn before that point.
                return;
            }

            if (Gamer.SignedInGamers[controllingPlayer] != null)
            {
                GamerThumbnail.Draw(spriteBatch);
            }

            if (TrainingAcademy_Car_Number1.Visible == true)
                TrainingAcademy_Car_Number1.Draw(spriteBatch);
            if(TrainingAcademy_Car_Number2.Visible == true)
                TrainingAcademy_Car_Number2.Draw(spriteBatch);
            if(TrainingAcademy_Car_Number3.Visible == true)
                TrainingAcademy_Car_Number3.Draw(spriteBatch);
            if (TrainingAcademy_Car_Number4.Visible == true)
                TrainingAcademy_Car_Number4.Draw(spriteBatch);
            if (TrainingAcademy_Car_Number5.Visible==true)
                TrainingAcademy_Car_Number5.Draw(spriteBatch);

            //draw the dialog box delivering tutorial
            spriteBatch.Draw(TraineeAdviceBackground.mSpriteTexture, traineeAdviceBgRectangle, null, Color.White);
            // Lines are placed 5 and 25 pixels below the strip's top, one line of advice each.
            spriteBatch.DrawString(spriteFont, TraineeAdvice1, new Vector2(vp.TitleSafeArea.Left, TraineeAdviceBackground.Position.Y + 5), Color.Yellow);
            spriteBatch.DrawString(spriteFont, TraineeAdvice2, new Vector2(vp.TitleSafeArea.Left, TraineeAdviceBackground.Position.Y + 25), Color.Yellow);

            Odometer.Draw(spriteBatch);
            // Needle angle in degrees: speed 2.2 gives 160, 1.1 gives 80 and the idle 0.1 about
            // 7.3, while reverse speeds clamp to 0.
            float theta = (160 * currentCarSpeed / topCarSpeed);
            theta = MathHelper.Clamp(theta, 0.0f, 180.0f);
            spriteBatch.Draw(OdometerPointer.mSpriteTexture, OdometerPointer.Position, null, Color.White, MathHelper.ToRadians(theta), OdometerPointer.Origin, 1.0f, SpriteEffects.None, 0);
            
            // The countdown shows 60 down to 1 and disappears at 0, one second before Update
            // declares failure.
            if (drivingTimeToBeat - totalTimeDriven > 0)
            {
                spriteBatch.DrawString(spriteFont, (drivingTimeToBeat - totalTimeDriven).ToString(), new Vector2(vp.TitleSafeArea.Left - 10, vp.TitleSafeArea.Bottom - 30), Color.Black, 0f, Vector2.Zero, 2.0f, SpriteEffects.None, 0);
            }

            // Draw controller tips
            
            // Steering & Throttle Keys
            if (currentGameState == GameState.AssignmentInProgress)
            {
                // Cells of 288 by 54 pixels are cut from the button sheet by their row offset and
                // drawn at 65 percent scale.
                spriteBatch.Draw(ControllerButtonsCarChase.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 30, vp.TitleSafeArea.Bottom - 24), new Rectangle(0, 55, 288, 54), Color.White,0.0f,Vector2.Zero,.65f,SpriteEffects.None,0);
                spriteBatch.Draw(ControllerButtonsCarChase.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left+137, vp.TitleSafeArea.Bottom - 27), new Rectangle(0, 0, 288, 54), Color.White,0.0f,Vector2.Zero,.65f,SpriteEffects.None,0);
                spriteBatch.Draw(ControllerButtonsCarChase.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 250, vp.TitleSafeArea.Bottom - 27), new Rectangle(0, 271, 288, 54), Color.White,0.0f,Vector2.Zero,.65f,SpriteEffects.None,0);
            }
            else if (currentGameState == GameState.AssignmentFailed)
            {
                // In the Failed state the tips come from the ControllerButtons sheet instead, at
                // other row offsets.
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 24), new Rectangle(0, 109, 288, 54), Color.White,0.0f,Vector2.Zero,.65f,SpriteEffects.None,0);
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 150, vp.TitleSafeArea.Bottom - 26), new Rectangle(0, 378, 288, 54), Color.White,0.0f,Vector2.Zero,.65f,SpriteEffects.None,0);
            }
            
            spriteBatch.End();

            // Fades the back buffer during screen transitions, using GameScreen's transition
            // alpha.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        /// <summary>
        /// Returns to AssignmentInProgress without showing the Initialize help. It zeroes the clock
        /// so the next frame restamps driveStartTime, and puts speed, gear, pose, checkpoints and
        /// advice back to their LoadContent values.
        /// </summary>
        private void restartAssignment()
        {
            GamePad.SetVibration(controllingPlayer, 0.0f, 0.0f); //set it

            driveStartTime=0;
            totalElapsedTime=0;
            totalTimeDriven=0;

            currentGameState = GameState.AssignmentInProgress;

            lastHitNumber = 0;

            gearChange = 5;
            currentCarSpeed = 0.1f;
            accelerationLevel = 0;
            rotationFactor = 0.0f;

            RaceCar.Position = new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Top) + new Vector2(15, 15);
            RaceCar.Rotation = MathHelper.ToRadians(90f);

            inContactWithRoad = true;

            TrainingAcademy_Car_Number1.Visible = true;
            TrainingAcademy_Car_Number2.Visible = true;
            TrainingAcademy_Car_Number3.Visible = true;
            TrainingAcademy_Car_Number4.Visible = true;
            TrainingAcademy_Car_Number5.Visible = true;

            TraineeAdvice1 = string.Empty;
            TraineeAdvice1 = "Agent, you need to improve your driving skills.";
            TraineeAdvice2 = "Your real mission may involve a chase sequence to capture Ozhaka.";
        }

        /// <summary>
        /// Stops both motors and rearms the frame counter at 10; it is called on pause, on
        /// disconnect, on failure and on exit.
        /// </summary>
        private void resetControllerVibration()
        {
            GamePad.SetVibration(controllingPlayer, 0.0f, 0.0f); //set it
            isControllerVibrating = false;
            vibrationCounter = 10;
        }

        /// <summary>
        /// Blanks both advice lines whenever a checkpoint is touched.
        /// </summary>
        private void resetTraineeAdvice()
        {
            TraineeAdvice1 = string.Empty;
            TraineeAdvice2 = string.Empty;
        }

        /// <summary>
        /// Only a completed drill grants the CarDriving training stage and a mission grant of 5000;
        /// a quit from the Failed state exits with nothing granted.
        /// </summary>
        private void terminateAssignment()
        {
            resetControllerVibration();

            if (currentGameState.Equals(GameState.AssignmentCompleted))
            {
                ScreenManager.AgentTrainingStage = ScreenManager.TraineePhase.CarDriving;
                ScreenManager.MissionGrant = 5000;
            }
            this.ExitScreen();
        }
    }
}
