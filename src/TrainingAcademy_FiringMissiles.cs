/*
 * Runs a side-scrolling training exercise: the player's jet flies over a tiled desert, fires
 * missiles at a target facility that keeps reappearing, and dodges fire from two ground defences
 * that turn to aim at it. LoadContent builds every sprite and adds two particle systems to the
 * game's component list. Update then runs a four-state machine and, while the assignment is in
 * progress, scrolls the world, moves the jet and calls the fire-update helpers; Draw renders
 * whatever that state implies. The facility has its own state cycle, advanced from inside the
 * ship-missile loop, and destroying facilitiesToHit of them completes the assignment. Every exit
 * path removes the particle components before ExitScreen so they stop running.
 */
using System;
using System.Collections.Generic;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// Screen driven by the GameScreen framework through HandleInput, Update and Draw. Nearly all
    /// behaviour comes from fields shared between those three methods and the private helpers
    /// below.
    /// </summary>
    class TrainingAcademy_FiringMissiles : GameScreen
    {
        #region Variables

        /// <summary>
        /// controllerInitiated latches once the controlling player presses A during Initialize, and
        /// gates leaving that state. registerExplosion is set by a jet hit and cleared by Draw
        /// after it draws the explosion sprite for a single frame.
        /// </summary>
        private Boolean controllerInitiated = false, registerExplosion = false;
        /// <summary>
        /// Passed to HelperClass.TurnToFace as the turn-speed argument on every in-progress frame.
        /// The resulting angles later feed Math.Cos and Math.Sin, so they are in radians.
        /// </summary>
        private const float spotlightTurnSpeed = 0.025f;		// Amount of turn speed
        /// <summary>
        /// Starting in Initialize makes Draw show the help overlay, and Update waits for the hold
        /// time and an A press before play begins.
        /// </summary>
        private GameState currentGameState = GameState.Initialize;
        private NuclearFacilityState currentNuclearFacilityState = NuclearFacilityState.Visible;
        /// <summary>
        /// Start and reset value of deccelMeter. Because the glide subtracts 0.05 before each use,
        /// its first frame scrolls at 1.70 times the normal speed and it ends after about 35 frames
        /// (1.75 / 0.05).
        /// </summary>
        private const float scrollScale = 1.75f;
        /// <summary>
        /// Maximum random extra distance past the right edge when a defence respawns, so its x
        /// falls in [vp.Width, vp.Width + 1024).
        /// </summary>
        private const int GROUNDDEFENCE_GAP = 1024;

        private Sprite GamerThumbnail, InitializeHelp, HelicopterGunship;
        private Sprite GroundDefence1, GroundDefence2, Explosion, BackgroundDesertScene1, BackgroundDesertScene2, BackgroundDesertScene3;
        private Sprite BustedLogo, FacilityDestructionSequence, ChemicalFacility, TraineeAdviceBackground, ControllerButtons;
        private Sprite DestroyedArea1, DestroyedArea2, SucceededSign;
        /// <summary>
        /// Health bar texture. Only its left half is drawn: rows 0-9 as the outline and rows 45-54
        /// as the fill strip.
        /// </summary>
        private Texture2D fuelBar;
        /// <summary>
        /// The two advice lines drawn in the bottom strip; collision handlers, the facility respawn
        /// and the periodic rotation all overwrite them.
        /// </summary>
        private string TraineeAdvice1, TraineeAdvice2;
        /// <summary>
        /// previousMessageNowDisplayedForDuration counts in-progress frames since the advice last
        /// changed and triggers a random tip after 1200. facilityDestructionLocalCounter makes the
        /// destruction animation advance only on every second call.
        /// </summary>
        private int previousMessageNowDisplayedForDuration = 0, facilitiesHit = 0, facilityDestructionLocalCounter = 0;
        /// <summary>
        /// Column index into the destruction strip. Draw turns it into a source x of index * 92 +
        /// 1.
        /// </summary>
        private int facilityDestructionSpriteXCounter = 0;
        /// <summary>
        /// vibrationCounter is the number of in-progress frames left before rumble is switched off.
        /// The two respawn intervals count down while a defence's missile is out of flight, and a
        /// new missile is fired at zero.
        /// </summary>
        private int vibrationCounter = 10, groundDefenceMissileRespawnInterval1 = 0, groundDefenceMissileRespawnInterval2 = 0;
        private int facilitiesToHit = 5;
        private Boolean isControllerVibrating = false;
        /// <summary>
        /// Jet x at which right input stops moving the jet and scrolls the world instead. The same
        /// constant is also subtracted from TitleSafeArea.Bottom when defences get their starting
        /// y.
        /// </summary>
        private const int SCROLL_STARTPOSITION_X = 200;
        /// <summary>
        /// deccelerateShip stays true from a scroll frame until the glide ends. timeToMoveOn marks
        /// that the hold time of the Initialize or AssignmentCompleted state has passed.
        /// </summary>
        private Boolean deccelerateShip = false, timeToMoveOn = false;
        private SpriteBatch spriteBatch;
        /// <summary>
        /// The previous pad state allows edge detection, so a held Y or X counts as a single press
        /// on the failure screen.
        /// </summary>
        private GamePadState player1GamePadState, player1PreviousGamePadState;
        private KeyboardState newKeyBoardState;
        private PlayerIndex controllingPlayer;

        /// <summary>
        /// This frame's world scroll offset. Update zeroes it each in-progress frame, so the
        /// background wrap check runs only when something actually moved.
        /// </summary>
        private Vector2 positionVector;
        private Rectangle traineeAdviceBgRectangle = Rectangle.Empty;

        /// <summary>
        /// deccelMeter multiplies the scroll speed during the glide. currentGamePosition grows by
        /// 0.01 on every frame the jet or the world moves forward.
        /// </summary>
        private float deccelMeter = scrollScale, currentGamePosition = 0.0f;
        private Viewport vp;
        private Random random = new Random();
        /// <summary>
        /// Velocity argument passed to Fireball.Fire for every ground-defence missile.
        /// </summary>
        private Vector2 GROUNDDEFENCE_FIRINGSPEED = new Vector2(800, 800);
        /// <summary>
        /// entryTime is the whole-second timestamp at which a timed state began, with 0 meaning not
        /// yet taken. Both values are truncated and compared with &gt; holdMe, so the wait lasts
        /// between 1 and 2 seconds: entry 10.9 s gives 10, and 12.0 s gives 12, so 12 - 10 = 2 &gt;
        /// 1 after 1.1 s.
        /// </summary>
        private int entryTime = 0, elapsedSeconds = 0, holdMe = 1;

        /// <summary>
        /// Cleared at the start of every HandleInput call and set when a pause is requested or the
        /// pad disconnects. While the screen is inactive and paused, Update keeps copying pad state
        /// so a button held during the pause is not read as a new press on return.
        /// </summary>
        private Boolean isGamePaused = false;

        private float spotlight1Angle = 0.0f, spotlight2Angle = 0.0f;	// Spotlight angle
        /// <summary>
        /// Pool of five reusable jet missiles. Visible marks one as in flight, and ShootFireball
        /// picks the first one that is not visible.
        /// </summary>
        private List<Fireball> shipBullets = new List<Fireball>();        // List of fireballs
        /// <summary>
        /// Each defence list holds a single missile, so each defence has at most one missile in
        /// flight.
        /// </summary>
        private List<Fireball> groundDefence1Bullets = new List<Fireball>();              // List of ground defence 1 bullets
        private List<Fireball> groundDefence2Bullets = new List<Fireball>();              // List of ground defence 2 bullets
        /// <summary>
        /// Counts frames the fire input has been held. A missile fires when the count passes 10, so
        /// holding fire gives one shot every 11 frames; releasing sets it to 11, so the next press
        /// fires at once.
        /// </summary>
        private int JetMissileCounter = 0;
        /// <summary>
        /// While true, Draw shows a frame of the destruction strip at the facility's position
        /// instead of the facility sprite. It is only cleared on respawn or restart.
        /// </summary>
        Boolean runDestructionSequence = false;
        private SpriteFont spriteFont;
        KeyboardState previousKeyboardState;
        /// <summary>
        /// Multiplied component-wise with ScrollSpeed and the frame time, this gives the world
        /// offset. At a 1/60 s frame that is (-1*300/60, 0) = (-5, 0) pixels.
        /// </summary>
        private Vector2 ScrollDirection = new Vector2(-1, 0);
        private Vector2 ScrollSpeed = new Vector2(300, 0);
        /// <summary>
        /// Created lazily in LoadContent. UnloadContent calls Unload on it, which releases every
        /// asset loaded through it.
        /// </summary>
        ContentManager content = null;
        /// <summary>
        /// Both particle systems are added to Game.Components, so they update and draw outside this
        /// screen's own Draw; removeParticleSystemComponents detaches them.
        /// </summary>
        ExplosionParticleSystem explosion;
        ExplosionSmokeParticleSystem smoke;
        Vector2 explosionPosition;
        /// <summary>
        /// One-pixel offset used to draw a black copy of the counter text behind the white one.
        /// </summary>
        Vector2 shadowOffset = Vector2.One;
        /// <summary>
        /// Texture centres, so the defences and destroyed-area markers are drawn centred on their
        /// Position rather than from the top-left corner.
        /// </summary>
        Vector2 GroundDefence1Origin = Vector2.Zero, GroundDefence2Origin = Vector2.Zero, DestroyedArea1Origin = Vector2.Zero, DestroyedArea2Origin = Vector2.Zero;

        /// <summary>
        /// Each missile hit removes 5, so the bar turns red on the 14th hit (100 - 70 = 30, which
        /// reaches healthBarAlertLevel) and the assignment fails on the 20th (0).
        /// </summary>
        private float currentHealthLevel = 100.0f;
        private float healthBarAlertLevel = 30.0f;
        private Color healthBarColor = Color.LightGreen;

        /// <summary>
        /// Update and Draw both branch on this. Failed waits for Y or X, Completed waits for the
        /// hold time and then exits, and only AssignmentInProgress runs the gameplay.
        /// </summary>
        enum GameState
        {
            Initialize, AssignmentInProgress, AssignmentCompleted, AssignmentFailed
        }

        /// <summary>
        /// The facility cycles Visible → Hit → DestructionSequence → Disabled, and goes back to
        /// Visible when it scrolls off the left edge and is repositioned.
        /// </summary>
        enum NuclearFacilityState
        {
            Disabled, Visible, Hit, DestructionSequence
        }

        #endregion

        public TrainingAcademy_FiringMissiles()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Throws on null input. Otherwise it clears the pause flag and, on a pause request, stops
        /// vibration before pushing the pause menu so the pad does not keep rumbling underneath it.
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
        /// Zeroes the shared CommonVariables.ExplosionPosition, which the scroll code then shifts
        /// along with the world, and emits explosion particles at the given point.
        /// </summary>
        private void UpdateExplosions(Vector2 facilityPosition)
        {
            CommonVariables.ExplosionPosition = Vector2.Zero;
            explosion.AddParticles(facilityPosition);
        }

        public override void LoadContent()
        {
            // Everything below loads through this manager, so it has to exist first. Reusing an
            // existing one keeps a second LoadContent call from creating another.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // The first active controller becomes the player whose pad is read, whose rumble is
            // set and whose sign-in is checked every frame.
            controllingPlayer = ScreenManager.ActiveControllers[0];

            explosion = new ExplosionParticleSystem(ScreenManager.Game, 1);
            ScreenManager.Game.Components.Add(explosion);
            smoke = new ExplosionSmokeParticleSystem(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smoke);

            HelicopterGunship = new Sprite();
            Explosion = new Sprite();
            GroundDefence1 = new Sprite();
            GroundDefence2 = new Sprite();
            BackgroundDesertScene1 = new Sprite();
            BackgroundDesertScene1.Scale = 1.0f;
            BackgroundDesertScene2 = new Sprite();
            BackgroundDesertScene2.Scale = 1.0f;
            BackgroundDesertScene3 = new Sprite();
            BackgroundDesertScene3.Scale = 1.0f;
            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1.0f;
            ControllerButtons.LoadContent(content, "ControllerButtonsTrainingAcademy");

            // The viewport is captured once, before any centring or random placement below uses
            // its size.
            vp = ScreenManager.GraphicsDevice.Viewport;

            currentNuclearFacilityState = NuclearFacilityState.Visible;

            BustedLogo = new Sprite();
            BustedLogo.LoadContent(content, "AssignmentFailed");
            // Centres the sign with integer division: on a 1280x720 viewport a 400x200 texture
            // lands at (440, 260).
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2, (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);
            BustedLogo.Scale = 1.0f;

            Fireball groundDefence1Bullet = new Fireball();
            groundDefence1Bullet.LoadContent(content, "EnemyFire");
            Fireball groundDefence1Bullet2 = new Fireball();
            groundDefence1Bullet2.LoadContent(content, "EnemyFire");
            groundDefence1Bullets.Add(groundDefence1Bullet);

            Fireball groundDefence2Bullet = new Fireball();
            groundDefence2Bullet.LoadContent(content, "EnemyFire");
            Fireball groundDefence2Bullet2 = new Fireball();
            groundDefence2Bullet2.LoadContent(content, "EnemyFire");
            groundDefence2Bullets.Add(groundDefence2Bullet);

            Fireball bullet = new Fireball();
            bullet.LoadContent(content, "Firepower");
            bullet.tagged = false;
            // Five missiles go into the pool, which caps the jet at five missiles in flight.
            shipBullets.Add(bullet);

            Fireball bullet2 = new Fireball();
            bullet2.LoadContent(content, "Firepower");
            bullet2.tagged = false;
            shipBullets.Add(bullet2);

            Fireball bullet3 = new Fireball();
            bullet3.LoadContent(content, "Firepower");
            bullet3.tagged = false;
            shipBullets.Add(bullet3);

            Fireball bullet4 = new Fireball();
            bullet4.LoadContent(content, "Firepower");
            bullet4.tagged = false;
            shipBullets.Add(bullet4);

            Fireball bullet5 = new Fireball();
            bullet5.LoadContent(content, "Firepower");
            bullet5.tagged = false;
            shipBullets.Add(bullet5);

            // Resets the game clock so the time spent loading is not reported as one long frame to
            // the first Update.
            ScreenManager.Game.ResetElapsedTime();
            spriteBatch = ScreenManager.SpriteBatch;
            fuelBar = content.Load<Texture2D>("HealthBar");
            HelicopterGunship.LoadContent(content, "NewJet");
            // The jet starts left of SCROLL_STARTPOSITION_X. Right input first moves the jet
            // itself 3 px per frame, reaching x = 200 after 25 frames, before the world starts to
            // scroll.
            HelicopterGunship.Position = new Vector2(125, 245);
            GroundDefence1.LoadContent(content, "SpotBase");
            // x falls in [vp.Width, 2 * vp.Width), so the defence starts off-screen to the right.
            // y falls in [Top, Top + Bottom - 200), which is [36, 520) for a TitleSafeArea from 36
            // to 684.
            float x1 = vp.Width + vp.Width * (float)random.NextDouble();
            float y1 = vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - SCROLL_STARTPOSITION_X) * (float)random.NextDouble();
            GroundDefence1Origin = new Vector2(GroundDefence1.mSpriteTexture.Width / 2, GroundDefence1.mSpriteTexture.Height / 2);
            GroundDefence1.Position = new Vector2(x1, y1);

            GroundDefence2.LoadContent(content, "SpotBase");
            float x2 = vp.Width + vp.Width * (float)random.NextDouble();
            float y2 = vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - SCROLL_STARTPOSITION_X) * (float)random.NextDouble();
            GroundDefence2Origin = new Vector2(GroundDefence2.mSpriteTexture.Width / 2, GroundDefence2.mSpriteTexture.Height / 2);
            GroundDefence2.Position = new Vector2(x2, y2);
            
            Explosion.LoadContent(content, "ShipExplosion");
            // Three copies of the same background are laid edge to edge at x = 0, W and 2W, giving
            // the wrap logic in Update a spare tile to move ahead.
            BackgroundDesertScene1.LoadContent(content, "Training_Flying");
            BackgroundDesertScene1.Position = new Vector2(0, 0);

            BackgroundDesertScene2.LoadContent(content, "Training_Flying");
            BackgroundDesertScene2.Position = new Vector2(BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width, 0);

            BackgroundDesertScene3.LoadContent(content, "Training_Flying");
            BackgroundDesertScene3.Position = new Vector2(BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width, 0);

            ChemicalFacility = new Sprite();
            ChemicalFacility.LoadContent(content, "EnemyTarget");
            // Fixed first position of the facility. Later positions come from the respawn code in
            // Update.
            ChemicalFacility.Position = new Vector2(1200, 400);
            ChemicalFacility.Scale = 1.0f;

            FacilityDestructionSequence = new Sprite();
            FacilityDestructionSequence.LoadContent(content, "FacilityDestructionSequence");
            FacilityDestructionSequence.Scale = 1.0f;

            // Load the score font
            spriteFont = content.Load<SpriteFont>("Arial");

            InitializeHelp = new Sprite();
            InitializeHelp.Scale = 1.0f;
            InitializeHelp.LoadContent(content, "InitializeHelp_FiringMissiles");
            InitializeHelp.Position = new Vector2((vp.Width - InitializeHelp.mSpriteTexture.Width) / 2, (vp.Height - InitializeHelp.mSpriteTexture.Height) / 2);

            DestroyedArea1 = new Sprite();
            DestroyedArea1.Scale = 1.0f;
            DestroyedArea1.LoadContent(content, "DestroyedArea");
            DestroyedArea1Origin = new Vector2(DestroyedArea1.mSpriteTexture.Width / 2, DestroyedArea1.mSpriteTexture.Height / 2);
            // Destroyed-area markers start at x = -100, left of the screen, and move to a
            // defence's position when that defence is hit.
            DestroyedArea1.Position = new Vector2(-100, 0);

            DestroyedArea2 = new Sprite();
            DestroyedArea2.Scale = 1.0f;
            DestroyedArea2.LoadContent(content, "DestroyedArea");
            DestroyedArea2Origin = new Vector2(DestroyedArea2.mSpriteTexture.Width / 2, DestroyedArea2.mSpriteTexture.Height / 2);
            DestroyedArea2.Position = new Vector2(-100, 0);

            TraineeAdviceBackground = new Sprite();
            TraineeAdviceBackground.Scale = 1.0f;
            TraineeAdviceBackground.LoadContent(content, "TraineeAdviceBackground");

            TraineeAdviceBackground.Position = new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 80);
            TraineeAdvice1 = "Align your jet with ground units and fire.";
            TraineeAdvice2 = "Quick lateral movements are the key to success.";
            // Destination rectangle that stretches the advice background across the full viewport
            // width at 60 px high.
            traineeAdviceBgRectangle = new Rectangle(0, vp.TitleSafeArea.Bottom - 80, vp.Width, 60);

            SucceededSign = new Sprite();
            SucceededSign.LoadContent(content, "AssignmentSucceeded");
            SucceededSign.Position = new Vector2((vp.Width - SucceededSign.mSpriteTexture.Width) / 2, (vp.Height - SucceededSign.mSpriteTexture.Height) / 2);
            SucceededSign.Scale = 1.3f;

            // Starts the engine loop. Every exit path pauses AudioManager.EngineSound before
            // leaving.
            AudioManager.PlayMusic(ScreenManager, "engine_2");
        }


        /// <summary>
        /// Unload graphics content used by the game screen.
        /// </summary>
        public override void UnloadContent()
        {
            // Detaches the particle systems before unloading the assets. If an exit path already
            // removed them, removing them again from the component collection does nothing.
            removeParticleSystemComponents();
            content.Unload();
        }
        
        /// <summary>
        /// Latches controllerInitiated on an A press. From then on, if the player is signed in, it
        /// builds the gamer thumbnail from the profile picture. Update calls this only in
        /// Initialize and leaves that state in the same frame the latch is set, so the thumbnail is
        /// normally built once.
        /// </summary>
        private void fetchControllingPlayer()
        {
            if (GamePad.GetState(controllingPlayer).Buttons.A == ButtonState.Pressed)
            {
                controllerInitiated = true;
            }

            if (controllerInitiated && Gamer.SignedInGamers[controllingPlayer] != null)
            {
                GamerProfile gamerProfile = Gamer.SignedInGamers[controllingPlayer].GetProfile();
                GamerThumbnail = new Sprite();
                GamerThumbnail.Scale = .5f;
                GamerThumbnail.mSpriteTexture = gamerProfile.GamerPicture;
                // Half scale; the x centring uses the unscaled picture width.
                GamerThumbnail.Position = new Vector2((vp.Width - GamerThumbnail.mSpriteTexture.Width) / 2, vp.TitleSafeArea.Top);
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // While another screen such as the pause menu has focus, gameplay is frozen. Copying
            // the current pad state into the previous one keeps a button held during the pause
            // from triggering an edge on the failure screen.
            if (!IsActive)
            {
                if (isGamePaused && controllerInitiated)
                {
                    player1GamePadState = GamePad.GetState(controllingPlayer);
                    player1PreviousGamePadState = player1GamePadState;
                }
                return;
            }

            if (IsActive)
            {
                // If the controlling player signs out, the screen leaves immediately, stopping the
                // engine sound and removing the particle components first.
                if (Gamer.SignedInGamers[controllingPlayer] == null)
                {
                    AudioManager.EngineSound.Pause();
                    removeParticleSystemComponents();
                    ExitScreen();
                    return;
                }

                newKeyBoardState = Keyboard.GetState();
                player1GamePadState = GamePad.GetState(controllingPlayer);
                // A disconnected pad pauses the game, stops rumble and records on the screen
                // manager that the pause came from a disconnect before pushing the pause menu.
                if (!player1GamePadState.IsConnected)
                {
                    isGamePaused = true;
                    resetControllerVibration();
                    ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;
                    ScreenManager.AddScreen(new PauseMenu_TrainingAcademy());
                    return;
                }

                // Shows the help overlay until at least the hold time has passed. After that, each
                // frame checks for an A press and switches to AssignmentInProgress once it is
                // latched.
                if (currentGameState == GameState.Initialize)
                {
                    if (entryTime.Equals(0))
                        entryTime = (int)gameTime.TotalGameTime.TotalSeconds;

                    elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

                    if (elapsedSeconds - entryTime > holdMe)
                    {
                        timeToMoveOn = true;
                    }

                    if (timeToMoveOn)
                    {
                        fetchControllingPlayer();
                        if (controllerInitiated)
                        {
                            currentGameState = GameState.AssignmentInProgress;
                        }
                        previousMessageNowDisplayedForDuration = 0;
                        // Seeds the previous pad state so the first in-progress frame compares
                        // against the current buttons.
                        player1PreviousGamePadState = player1GamePadState;
                    }

                    return;
                }

                // On failure only Y (restart) or X (leave) is read, each as a new press on pad or
                // keyboard. The previous states are saved here because this branch returns before
                // the end of Update.
                if (currentGameState == GameState.AssignmentFailed)
                {
                    if (isControllerVibrating)
                        resetControllerVibration();

                    if ((player1GamePadState.IsButtonDown(Buttons.Y) && player1PreviousGamePadState.IsButtonUp(Buttons.Y)) || (newKeyBoardState.IsKeyDown(Keys.Y) && previousKeyboardState.IsKeyUp(Keys.Y)))
                    {
                        restartAssignment();
                    }
                    else if ((player1GamePadState.IsButtonDown(Buttons.X) && player1PreviousGamePadState.IsButtonUp(Buttons.X)) || (newKeyBoardState.IsKeyDown(Keys.X) && previousKeyboardState.IsKeyUp(Keys.X)))
                    {
                        returnToAcademy();
                    }
                    previousKeyboardState = newKeyBoardState;
                    player1PreviousGamePadState = player1GamePadState;
                    return;
                }

                // entryTime was reset to 0 when completion was set, so the hold timer starts fresh
                // here. After 1-2 seconds terminateAssignment records progress and exits.
                if (currentGameState.Equals(GameState.AssignmentCompleted))
                {
                    if (isControllerVibrating)
                        resetControllerVibration();

                    if (entryTime.Equals(0))
                        entryTime = (int)gameTime.TotalGameTime.TotalSeconds;

                    elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

                    if (elapsedSeconds - entryTime > holdMe)
                    {
                        timeToMoveOn = true;
                    }

                    if (timeToMoveOn)
                    {
                        terminateAssignment();
                        return;
                    }

                    return;
                }

                // Rumble started by a missile hit lasts 10 in-progress frames and is then switched
                // off.
                if (isControllerVibrating)
                {
                    vibrationCounter--;
                    if (vibrationCounter.Equals(0))
                        resetControllerVibration();
                }

                previousMessageNowDisplayedForDuration = previousMessageNowDisplayedForDuration + 1;
                // 10 * 120 = 1200 frames, about 20 seconds at 60 updates per second, before a
                // random tip replaces the current advice.
                if (previousMessageNowDisplayedForDuration > 10 * 120)
                {
                    // random.Next(0, 2) returns 0 or 1, so each tip has an even chance.
                    if (random.Next(0, 2).Equals(0))
                    {
                        TraineeAdvice1 = "Keep an eye on fuel bar at the top right.";
                        TraineeAdvice2 = String.Empty;
                    }
                    else
                    {
                        TraineeAdvice1 = "In a real mission try to reach your next base before your fuel runs out.";
                        TraineeAdvice2 = string.Empty;
                    }
                    previousMessageNowDisplayedForDuration = 0;
                }

                // Zeroed before the scroll code so the wrap check below sees movement only from
                // this frame.
                positionVector = new Vector2(0, 0);
                GroundDefence1.Update(gameTime, Vector2.Zero, Vector2.Zero);
                GroundDefence2.Update(gameTime, Vector2.Zero, Vector2.Zero);

                bool scrolledRight = false;
                // Right key moves ship right and the background left
                if (HelicopterGunship.Position.X >= SCROLL_STARTPOSITION_X)
                {
                    if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight) || newKeyBoardState.IsKeyDown(Keys.Right))
                    {
                        // With right held at 1/60 s per frame this is (-5, 0). The same offset is
                        // applied to every world-anchored object so they stay aligned with the
                        // background.
                        positionVector = ScrollDirection * ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

                        BackgroundDesertScene1.Position += positionVector;
                        BackgroundDesertScene2.Position += positionVector;
                        BackgroundDesertScene3.Position += positionVector;
                        CommonVariables.ExplosionPosition += positionVector;
                        DestroyedArea1.Position += positionVector;
                        DestroyedArea2.Position += positionVector;
                        // Hidden defences are not scrolled because they are given a fresh position
                        // when they reappear.
                        if (GroundDefence1.Visible)
                            GroundDefence1.Position += positionVector;
                        if (GroundDefence2.Visible)
                            GroundDefence2.Position += positionVector;
                        ChemicalFacility.Position += positionVector;
                        deccelerateShip = true;
                        // Every scroll frame re-arms the glide at full strength, so releasing
                        // right always starts the same 35-frame slowdown.
                        deccelMeter = scrollScale;
                        currentGamePosition = currentGamePosition + 0.01f;
                        scrolledRight = true;
                    }
                }

                // Deccelerate
                if (!scrolledRight && deccelerateShip)
                {
                    deccelerateShip = true;
                    deccelMeter = deccelMeter - 0.05f;

                    positionVector = ScrollDirection * ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds * deccelMeter;

                    BackgroundDesertScene1.Position += positionVector;
                    BackgroundDesertScene2.Position += positionVector;
                    BackgroundDesertScene3.Position += positionVector;
                    CommonVariables.ExplosionPosition += positionVector;
                    DestroyedArea1.Position += positionVector;
                    DestroyedArea2.Position += positionVector;
                    if (GroundDefence1.Visible)
                        GroundDefence1.Position += positionVector;
                    if (GroundDefence2.Visible)
                        GroundDefence2.Position += positionVector;
                    ChemicalFacility.Position += positionVector;

                    // Once the meter reaches zero the glide ends and the meter is reset for the
                    // next release.
                    if (deccelMeter <= 0)
                    {
                        deccelerateShip = false;
                        deccelMeter = scrollScale;
                    }
                    currentGamePosition = currentGamePosition + 0.01f;
                }

                // If the background isn't where we want it, jump...
                if (positionVector.X != 0)
                {
                    // A tile further left than its own width is fully off-screen and jumps to the
                    // right end of the row. With W = 1280, tile 1 at x = -1281 moves to tile3.X +
                    // 1280. The tiles are checked in order 1, 2, 3, so each jump uses the
                    // neighbour's position from this frame.
                    if (BackgroundDesertScene1.Position.X < -BackgroundDesertScene1.Size.Width)
                    {
                        // BackgroundDesertScene1 is off the left edge, move it just right of tile 3
                        BackgroundDesertScene1.Position.X = BackgroundDesertScene3.Position.X + BackgroundDesertScene3.Size.Width;
                    }
                    if (BackgroundDesertScene2.Position.X < -BackgroundDesertScene2.Size.Width)
                    {
                        // BackgroundDesertScene2 is off the left edge, move it just right of tile 1
                        BackgroundDesertScene2.Position.X = BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width;
                    }
                    if (BackgroundDesertScene3.Position.X < -BackgroundDesertScene3.Size.Width)
                    {
                        // BackgroundDesertScene3 is off the left edge, move it just right of tile 2
                        BackgroundDesertScene3.Position.X = BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width;
                    }
                }

                // A facility that scrolls past x = -100 respawns 1 to 2 screen widths to the
                // right, at a random y from Top to Bottom - 100, with its state set back to
                // Visible.
                if (ChemicalFacility.Position.X < -100)
                {
                    ChemicalFacility.Position.X = vp.Width + vp.Width * (float)random.NextDouble();
                    ChemicalFacility.Position.Y = (vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 100) * (float)random.NextDouble());
                    ChemicalFacility.Scale = 1.0f;
                    if (ChemicalFacility.Position.Y > vp.TitleSafeArea.Bottom)
                    {
                        TraineeAdvice1 = "Some ground units may be outside your range.";
                        TraineeAdvice2 = "  Avoid/dodge those and proceed with caution.";
                        previousMessageNowDisplayedForDuration = 0;
                    }
                    else if (ChemicalFacility.Position.Y < vp.Height / 3)
                    {
                        ChemicalFacility.Scale = 0.6f;
                    }
                    else if (ChemicalFacility.Position.Y < vp.Height / 2)
                    {
                        ChemicalFacility.Scale = 0.75f;
                    }

                    currentNuclearFacilityState = NuclearFacilityState.Visible;
                    runDestructionSequence = false;
                }

                // Tracks whether up or down was pressed this frame. Without vertical input the jet
                // drifts down 0.5 px per frame further on.
                bool noVerticalInput = true;
                //  Press Up to go up, Down to go down
                if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickUp) || newKeyBoardState.IsKeyDown(Keys.Up))
                {
                    HelicopterGunship.Position.Y -= 3;
                    noVerticalInput = false;
                }
                else if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickDown) || newKeyBoardState.IsKeyDown(Keys.Down))
                {
                    HelicopterGunship.Position.Y += 3;
                    noVerticalInput = false;
                }
                //  Don't let the ship leave the screen to the top or bottom
                HelicopterGunship.Position.Y = MathHelper.Clamp(HelicopterGunship.Position.Y, vp.TitleSafeArea.Top, vp.TitleSafeArea.Bottom - 10);

                //Shift the ship right
                if (HelicopterGunship.Position.X < SCROLL_STARTPOSITION_X)
                {
                    if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight) || newKeyBoardState.IsKeyDown(Keys.Right))
                    {
                        HelicopterGunship.Position.X += 3;
                        currentGamePosition = currentGamePosition + 0.01f;
                    }
                }

                // Downward drift applies only while the jet is at y ≤ 580.
                if (HelicopterGunship.Position.Y <= 580)
                {
                    if (noVerticalInput)
                        HelicopterGunship.Position.Y += .5f;
                }

                // A visible defence fires and turns toward the jet until it scrolls past x = -100,
                // when it is hidden. A hidden defence, whether it scrolled off or was shot, is
                // placed right of the screen on the next frame and made visible again.
                if (GroundDefence1.Visible)
                {
                    UpdateGround1Missiles(gameTime);
                    if (GroundDefence1.Position.X > -100)
                    {
                        // Turn B to face A at speed spotlightTurnSpeed
                        spotlight1Angle = HelperClass.TurnToFace(GroundDefence1.Position, HelicopterGunship.Position, spotlight1Angle, spotlightTurnSpeed);
                    }
                    else
                    {
                        GroundDefence1.Visible = false;
                    }
                }
                else
                {
                    // New position with x in [vp.Width, vp.Width + 1024) and y from Top to 50 px
                    // above TitleSafeArea.Bottom.
                    GroundDefence1.Position = new Vector2(vp.Width + GROUNDDEFENCE_GAP * (float)random.NextDouble(), vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());
                    GroundDefence1.Visible = true;
                }

                if (GroundDefence2.Visible)
                {
                    UpdateGround2Missiles(gameTime);
                    if (GroundDefence2.Position.X > -100)
                    {
                        // Turn B to face A at speed spotlightTurnSpeed
                        spotlight2Angle = HelperClass.TurnToFace(GroundDefence2.Position, HelicopterGunship.Position, spotlight2Angle, spotlightTurnSpeed);
                    }
                    else
                    {
                        GroundDefence2.Visible = false;
                    }
                }
                else
                {
                    GroundDefence2.Position = new Vector2(vp.Width + GROUNDDEFENCE_GAP * (float)random.NextDouble(), vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());
                    GroundDefence2.Visible = true;
                }

                HelicopterGunship.Update(gameTime, Vector2.Zero, Vector2.Zero);
                // Create new fireballs and update previous ones
                UpdateHelicopterFire(gameTime);
                // Saved only at the end of an in-progress frame, so the next frame's edge checks
                // compare against this one.
                previousKeyboardState = newKeyBoardState;

                player1PreviousGamePadState = player1GamePadState;
            }
        }

        // Create new fireballs and update previous ones
        private void UpdateHelicopterFire(GameTime theGameTime)
        {
            foreach (Fireball f in shipBullets)
            {
                if (f.Visible)
                {
                    // Update the fireball
                    f.Update(theGameTime);

                    // Intersect with ground defence 1
                    if (f.Size.Intersects(GroundDefence1.Size))
                    {
                        GroundDefence1.Visible = false;
                        AudioManager.PlaySound(ScreenManager, "Explosion");
                        f.Visible = false;
                        DestroyedArea1.Position = GroundDefence1.Position;
                        TraineeAdvice1 = "Bang on target! Good job.";
                        TraineeAdvice2 = "In a real mission, destroy all facilities to get points for trading later.";
                        previousMessageNowDisplayedForDuration = 0;
                    }
                    else if (f.Size.Intersects(GroundDefence2.Size))
                    {
                        GroundDefence2.Visible = false;
                        AudioManager.PlaySound(ScreenManager, "Explosion");
                        f.Visible = false;
                        DestroyedArea2.Position = GroundDefence2.Position;
                        TraineeAdvice1 = "Bang on target! Good job.";
                        TraineeAdvice2 = "In a real mission, destroy all facilities to get points for trading later.";
                        previousMessageNowDisplayedForDuration = 0;
                    }

                    switch (currentNuclearFacilityState)
                    {
                        case (NuclearFacilityState.Visible):
                            ChemicalFacility.Update(theGameTime, new Vector2(0, 0), new Vector2(0, 0));

                            if (f.Size.Intersects(ChemicalFacility.Size))
                            {
                                // Tagging hides the missile in Draw while it keeps flying, and
                                // marks it as the one to retire when the destruction animation
                                // finishes.
                                f.tagged = true;  
                                currentNuclearFacilityState = NuclearFacilityState.Hit;
                                
                                // Particles are emitted 25 px right and 10 px below the facility's
                                // position.
                                explosionPosition = ChemicalFacility.Position + new Vector2(25, 10);
                                UpdateExplosions(explosionPosition);
                            }

                            break;
                        // Hit lasts a single call: it plays the explosion sound and starts the
                        // destruction animation at frame 0.
                        case (NuclearFacilityState.Hit):
                            AudioManager.PlaySound(ScreenManager, "Explosion");
                            currentNuclearFacilityState = NuclearFacilityState.DestructionSequence;
                            facilityDestructionSpriteXCounter = 0;
                            runDestructionSequence = true;
                            break;
                        case (NuclearFacilityState.DestructionSequence):
                            // Moves to the next frame on every second call, so frames 1, 2, 3 and
                            // 4 appear at source x = 93, 185, 277 and 369. On reaching 4 the
                            // facility is Disabled and counted, and runDestructionSequence stays
                            // true, so Draw keeps showing frame 4 until the facility respawns.
                            facilityDestructionLocalCounter = facilityDestructionLocalCounter + 1;
                            if (facilityDestructionLocalCounter > 1)
                            {
                                facilityDestructionLocalCounter = 0;
                                facilityDestructionSpriteXCounter = facilityDestructionSpriteXCounter + 1;
                                if (facilityDestructionSpriteXCounter >= 4)
                                {
                                    if (f.tagged)
                                        f.Visible = false;

                                    currentNuclearFacilityState = NuclearFacilityState.Disabled;
                                    facilitiesHit = facilitiesHit + 1;
                                }
                            }
                            break;
                        case (NuclearFacilityState.Disabled):
                            break;
                    }

                    // Checked inside the loop, so completion is set on the frame the fifth
                    // facility is counted. entryTime and timeToMoveOn are reset so the Completed
                    // branch times its own hold.
                    if (facilitiesHit.Equals(facilitiesToHit))
                    {
                        currentGameState = GameState.AssignmentCompleted;
                        entryTime = 0;
                        timeToMoveOn=false;
                    }
                }
            }

            //  Press A to fire, a delay in button to prevent continuous pressing
            if (player1GamePadState.IsButtonDown(Buttons.A) || newKeyBoardState.IsKeyDown(Keys.B))
            {
                JetMissileCounter++;
                if (JetMissileCounter > 10)
                {
                    ShootFireball();
                    AudioManager.PlaySound(ScreenManager, "MissileFired");
                    JetMissileCounter = 0;
                }
            }
            else
            {
                JetMissileCounter = 11;
            }
        }

        /// <summary>
        /// A missile in flight moves and checks for a hit on the jet. A hit plays a sound, may
        /// start rumble, costs 5 health and hides the missile. Once the missile is out of flight,
        /// the reload counter runs down, and at zero the missile is fired again along the defence's
        /// current aim.
        /// </summary>
        private void UpdateGround1Missiles(GameTime theGameTime)
        {
            foreach(Fireball f in groundDefence1Bullets)
            {
                if (f.Visible)
                {
                    f.Update(theGameTime);

                    if (f.Size.Intersects(HelicopterGunship.Size))
                    {
                        AudioManager.PlaySound(ScreenManager, "hithard");
                        if (ScreenManager.SessionParameters.gameVibrationEnabled)
                        {
                            isControllerVibrating = true;
                            // Full strength on both motors. Update counts vibrationCounter down
                            // and switches it off after 10 frames.
                            GamePad.SetVibration(controllingPlayer, 1.0f, 1.0f);
                        }

                        currentHealthLevel = currentHealthLevel - 5;
                        if (currentHealthLevel <= healthBarAlertLevel)
                        {
                            healthBarColor = Color.Red;
                            if (currentHealthLevel <= 0)
                            {
                                // At zero health the assignment fails and every jet missile is
                                // hidden, so none keeps flying behind the failure screen.
                                currentGameState = GameState.AssignmentFailed;
                                foreach (Fireball bullet in shipBullets)
                                    bullet.Visible = false;
                                TraineeAdvice1 = "It may be difficult at times. Pick yourself up";
                                TraineeAdvice2 = " and get moving again. Giving up is not an option.";
                            }
                        }

                        f.Visible = false;
                        // Draw shows the explosion sprite at the missile's last position for one
                        // frame.
                        registerExplosion = true;
                        Explosion.Position = f.Position;
                        TraineeAdvice1 = "Ouch! that hurts. Your jet can only take a handful of hits from";
                        TraineeAdvice2 = "ground based missiles. Try to maintain a safe distance.";
                        previousMessageNowDisplayedForDuration = 0;
                    }
                }
                else
                {
                    if (groundDefenceMissileRespawnInterval1.Equals(0))
                    {
                        // The anti-aircraft sound plays only when the defence overlaps
                        // TitleSafeArea, so defences still off-screen fire silently.
                        if (GroundDefence1.Size.Intersects(vp.TitleSafeArea))
                            AudioManager.PlaySound(ScreenManager, "AntiAircraft");
                        // If not in flight and not reloading, fire again
                        f.Visible = true;
                        f._fireBall_Life = 400;
                        // Unit vector from the aim angle: angle 0 gives (1, 0), and π/2 gives (0,
                        // 1), which points down in screen coordinates.
                        Vector2 directionVector2 = new Vector2((float)Math.Cos(spotlight1Angle), (float)Math.Sin(spotlight1Angle));
                        f.Fire(GroundDefence1.Position, GROUNDDEFENCE_FIRINGSPEED, directionVector2);
                        // The reload delay comes from
                        // ScreenManager.GroundDefenceMissileRespawnInterval and is counted down
                        // one step per frame while the missile is out of flight.
                        groundDefenceMissileRespawnInterval1 = ScreenManager.GroundDefenceMissileRespawnInterval;
                    }
                    else
                    {
                        groundDefenceMissileRespawnInterval1 = groundDefenceMissileRespawnInterval1.Equals(0)? 0 : groundDefenceMissileRespawnInterval1 - 1;
                    }

                }
            }
        }

        /// <summary>
        /// Same flow as defence 1's handler, using spotlight2Angle and its own reload counter. On a
        /// fatal hit it sets AssignmentFailed and the advice but leaves the jet missiles as they
        /// are.
        /// </summary>
        private void UpdateGround2Missiles(GameTime theGameTime)
        {
            foreach (Fireball f in groundDefence2Bullets)
            {
                if (f.Visible)
                {
                    // Update the fireball
                    f.Update(theGameTime);

                    // Intersect with the jet
                    if (f.Size.Intersects(HelicopterGunship.Size))
                    {
                        AudioManager.PlaySound(ScreenManager, "hithard");
                        if (ScreenManager.SessionParameters.gameVibrationEnabled)
                        {
                            isControllerVibrating = true;
                            GamePad.SetVibration(controllingPlayer, 1.0f, 1.0f);
                        }

                        currentHealthLevel = currentHealthLevel - 5;
                        if (currentHealthLevel <= healthBarAlertLevel)
                        {
                            healthBarColor = Color.Red;
                            if (currentHealthLevel <= 0)
                            {
                                currentGameState = GameState.AssignmentFailed;
                                TraineeAdvice1 = "It may be difficult at times. Pick yourself up";
                                TraineeAdvice2 = " and get moving again. Giving up is not an option.";
                            }
                        }

                        f.Visible = false;
                        registerExplosion = true;
                        Explosion.Position = f.Position;
                        
                        TraineeAdvice1 = "Ouch! that hurts. Your jet can take upto 5 hits from";
                        TraineeAdvice2 = "ground based missiles. Try to maintain a safe distance.";
                        previousMessageNowDisplayedForDuration = 0;
                    }
                }
                else
                {
                    if (groundDefenceMissileRespawnInterval2.Equals(0))
                    {
                        if (GroundDefence2.Size.Intersects(vp.TitleSafeArea))
                            AudioManager.PlaySound(ScreenManager, "AntiAircraft");
                        // If not in flight and not reloading, fire again
                        f.Visible = true;
                        f._fireBall_Life = 400;
                        // Fire the fireball
                        Vector2 directionVector2 = new Vector2((float)Math.Cos(spotlight2Angle), (float)Math.Sin(spotlight2Angle));
                        f.Fire(GroundDefence2.Position, GROUNDDEFENCE_FIRINGSPEED, directionVector2);
                        groundDefenceMissileRespawnInterval2 = ScreenManager.GroundDefenceMissileRespawnInterval;
                    }
                    else
                    {
                        groundDefenceMissileRespawnInterval2 = groundDefenceMissileRespawnInterval2.Equals(0) ? 0 : groundDefenceMissileRespawnInterval2 - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Reuses the first missile not in flight, clears its tag and launches it 85 px right and
        /// 15 px below the jet's position at 600 px per second to the right. If all five are in
        /// flight, nothing is fired.
        /// </summary>
        private void ShootFireball()
        {
            // Find the first inactive fireball in the list
            foreach (Fireball ball in shipBullets)
            {
                if (!ball.Visible)
                {
                    // Fire the fireball
                    ball.tagged = false;
                    ball.Fire(new Vector2(HelicopterGunship.Position.X + 85, HelicopterGunship.Position.Y + 15), new Vector2(600, 0), new Vector2(1, 0));
                    break;
                }
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Draws back to front: background tiles, facility, destroyed markers, defence
            // missiles, defences, jet missiles, jet, then overlays and HUD for the current state.
            ScreenManager.GraphicsDevice.Clear(Color.Black);
            
            spriteBatch.Begin();
            
            BackgroundDesertScene3.Draw(spriteBatch);
            BackgroundDesertScene2.Draw(spriteBatch);
            BackgroundDesertScene1.Draw(spriteBatch);
            
            if (runDestructionSequence)
            {
                // Selects one 92x76 frame from the destruction strip by column index and draws it
                // at the facility's position and scale.
                spriteBatch.Draw(FacilityDestructionSequence.mSpriteTexture, ChemicalFacility.Position, new Rectangle(facilityDestructionSpriteXCounter * 92 + 1, 0, 92, 76), Color.White, 0.0f, Vector2.Zero, ChemicalFacility.Scale, SpriteEffects.None, 0);
            }
            else
            {
                ChemicalFacility.Draw(spriteBatch);
            }

            // Both destroyed-area markers are always drawn, centred on their position; until a
            // defence is hit they sit off-screen at x = -100.
            spriteBatch.Draw(DestroyedArea1.mSpriteTexture, DestroyedArea1.Position, null, Color.White, 0.0f, DestroyedArea1Origin, 1.0f, SpriteEffects.None, 0);

            spriteBatch.Draw(DestroyedArea2.mSpriteTexture, DestroyedArea2.Position, null, Color.White, 0.0f, DestroyedArea2Origin, 1.0f, SpriteEffects.None, 0);
            
            foreach (Fireball g in groundDefence1Bullets)
            {
                g.Draw(spriteBatch);
            }
            foreach (Fireball g in groundDefence2Bullets)
            {
                g.Draw(spriteBatch);
            }

            if (GroundDefence1.Visible)
                spriteBatch.Draw(GroundDefence1.mSpriteTexture, GroundDefence1.Position, null, Color.White, 0.0f, GroundDefence1Origin, 1.0f, SpriteEffects.None, 0);
            if (GroundDefence2.Visible)
                spriteBatch.Draw(GroundDefence2.mSpriteTexture, GroundDefence2.Position, null, Color.White, 0.0f, GroundDefence2Origin, 1.0f, SpriteEffects.None, 0);

            foreach (Fireball bullet in shipBullets)
            {
                // Tagged missiles are skipped so the one that hit the facility disappears while it
                // still travels.
                if (bullet.Visible && !bullet.tagged)
                {
                    spriteBatch.Draw(bullet.mSpriteTexture, bullet.Position, null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                }
            }
            
            HelicopterGunship.Draw(spriteBatch);
            
            // During Initialize only the help overlay is shown. Afterwards the gamer thumbnail (if
            // signed in) and the advice strip are drawn.
            if (currentGameState.Equals(GameState.Initialize))
            {
                InitializeHelp.Draw(spriteBatch);
            }
            else
            {
                if (Gamer.SignedInGamers[controllingPlayer] != null)
                {
                    GamerThumbnail.Draw(spriteBatch);
                }

                spriteBatch.Draw(TraineeAdviceBackground.mSpriteTexture, traineeAdviceBgRectangle, null, Color.White);
                spriteBatch.DrawString(spriteFont, TraineeAdvice1, new Vector2(vp.TitleSafeArea.Left, TraineeAdviceBackground.Position.Y + 5), Color.Yellow);
                spriteBatch.DrawString(spriteFont, TraineeAdvice2, new Vector2(vp.TitleSafeArea.Left, TraineeAdviceBackground.Position.Y + 25), Color.Yellow);
            }

            // The failure view draws the failure sign and two 54-px-high strips from the button
            // sheet at 0.65 scale, then ends the batch and returns, skipping the HUD and the
            // transition fade.
            if (currentGameState.Equals(GameState.AssignmentFailed))
            {
                BustedLogo.Draw(spriteBatch);

                // Draw the controller button hints
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 24), new Rectangle(0, 109, 288, 54), Color.White, 0.0f, Vector2.Zero, .65f, SpriteEffects.None, 0);
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2((vp.TitleSafeArea.Left + 150), vp.TitleSafeArea.Bottom - 25), new Rectangle(0, 378, 288, 54), Color.White, 0.0f, Vector2.Zero, .65f, SpriteEffects.None, 0);

                spriteBatch.End();
                return;
            }

            // The success view shows only the success sign over the scene and returns early like
            // the failure view.
            if (currentGameState.Equals(GameState.AssignmentCompleted))
            {
                SucceededSign.Draw(spriteBatch);
                spriteBatch.End();
                return;
            }
            
            // The explosion sprite is drawn once per hit, and the flag is cleared so the next
            // frame omits it.
            if (registerExplosion)
            {
                registerExplosion = false;
                Explosion.Draw(spriteBatch);
            }
            spriteBatch.DrawString(spriteFont, "Facilities Destroyed: " + facilitiesHit, new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Y + 10) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, "Facilities Destroyed: " + facilitiesHit, new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Y + 10), Color.White);

            // The health bar is drawn in three layers: a gray full-width strip, the same strip
            // tinted healthBarColor at a width scaled by health, and the outline on top. With a
            // 300-px texture the bar is 150 px wide, and at 65 health the fill is (int)(150 *
            // 0.65) = 97 px.
            spriteBatch.DrawString(spriteFont, "Health", new Vector2(vp.TitleSafeArea.Right - fuelBar.Width / 2 - 60, vp.TitleSafeArea.Top + 15), Color.White);
            spriteBatch.Draw(fuelBar, new Rectangle(vp.TitleSafeArea.Right - fuelBar.Width / 2, vp.TitleSafeArea.Top + 15, fuelBar.Width / 2, 10), new Rectangle(0, 45, fuelBar.Width / 2, 10), Color.Gray);
            spriteBatch.Draw(fuelBar, new Rectangle(vp.TitleSafeArea.Right - fuelBar.Width / 2, vp.TitleSafeArea.Top + 15, (int)((fuelBar.Width / 2) * (currentHealthLevel / 100)), 10), new Rectangle(0, 45, fuelBar.Width / 2, 10), healthBarColor);
            spriteBatch.Draw(fuelBar, new Rectangle(vp.TitleSafeArea.Right - fuelBar.Width / 2, vp.TitleSafeArea.Top + 15, fuelBar.Width / 2, 10), new Rectangle(0, 0, fuelBar.Width / 2, 10), Color.White);

            // While in progress, two more strips from the button sheet are drawn at the bottom
            // left at 0.65 scale.
            if (currentGameState.Equals(GameState.AssignmentInProgress))
            {
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 24), new Rectangle(0, 55, 288, 54), Color.White, 0.0f, Vector2.Zero, .65f, SpriteEffects.None, 0);
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 100, vp.TitleSafeArea.Bottom - 29), new Rectangle(0, 0, 288, 54), Color.White, 0.0f, Vector2.Zero, .65f, SpriteEffects.None, 0);
            }
            spriteBatch.End();

            // During a transition the back buffer fades toward black, using the framework's
            // TransitionAlpha.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        /// <summary>
        /// Resets score, health, advice, background tiles and facility state for another attempt.
        /// Defences restart at x in [0, vp.Width), so they can appear already on screen, and the
        /// facility restarts at (500, 400).
        /// </summary>
        private void restartAssignment()
        {
            facilitiesHit = 0;
            currentGameState = GameState.AssignmentInProgress;
            currentNuclearFacilityState = NuclearFacilityState.Visible;
            deccelMeter = scrollScale;
            float x1 = vp.Width * (float)random.NextDouble();
            float y1 = vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - SCROLL_STARTPOSITION_X) * (float)random.NextDouble();
            GroundDefence1.Position = new Vector2(x1, y1);
            
            float x2 = vp.Width * (float)random.NextDouble();
            float y2 = vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - SCROLL_STARTPOSITION_X) * (float)random.NextDouble();
            GroundDefence2.Position = new Vector2(x2, y2);

            ChemicalFacility.Position = new Vector2(500, 400);
            ChemicalFacility.Scale = 1.0f;
            currentHealthLevel = 100.0f;
            healthBarColor = Color.LightGreen;
            BackgroundDesertScene1.Position = new Vector2(0, 0);
            currentGamePosition = 0;
            BackgroundDesertScene1.Position = new Vector2(0, 0);
            BackgroundDesertScene2.Position = new Vector2(BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width, 0);
            BackgroundDesertScene3.Position = new Vector2(BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width, 0);

            ChemicalFacility.LoadContent(content, "EnemyTarget");
            TraineeAdvice1 = "Align your jet with ground units and fire.";
            TraineeAdvice2 = "Quick lateral movements are the key to success.";
            previousMessageNowDisplayedForDuration = 0;
            
            runDestructionSequence = false;
            facilityDestructionLocalCounter = 0;
            facilityDestructionSpriteXCounter = 0;
        }

        /// <summary>
        /// Records MissileTraining as the trainee's stage only when the assignment was completed,
        /// then stops the engine sound, detaches the particle systems and exits.
        /// </summary>
        private void terminateAssignment()
        {
            if (currentGameState.Equals(GameState.AssignmentCompleted))
                ScreenManager.AgentTrainingStage = ScreenManager.TraineePhase.MissileTraining;
            
            AudioManager.EngineSound.Pause();
            removeParticleSystemComponents();
            ExitScreen();
            return;
        }

        private void removeParticleSystemComponents()
        {
            ScreenManager.Game.Components.Remove(explosion);
            ScreenManager.Game.Components.Remove(smoke);
        }

        /// <summary>
        /// Leaves without recording progress, using the same cleanup order as terminateAssignment.
        /// </summary>
        private void returnToAcademy()
        {
            AudioManager.EngineSound.Pause();
            removeParticleSystemComponents();
            ExitScreen();
            return;
        }

        /// <summary>
        /// Stops both motors and re-arms the 10-frame counter so the next hit gets a full rumble.
        /// </summary>
        private void resetControllerVibration()
        {
            GamePad.SetVibration(controllingPlayer, 0.0f, 0.0f);
            isControllerVibrating = false;
            vibrationCounter = 10;
        }
    }
}
