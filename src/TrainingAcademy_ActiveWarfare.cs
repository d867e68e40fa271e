/*
 * Runs one training round as a game screen. After a short hold and an A press, the player steers
 * an agent with the left stick, aims with the right and fires with B at a target that shoots back
 * along a slowly turning aim line. LoadContent builds sprites, bullet pools, pixel data and eight
 * sandbag spots. Update then drives a four-state machine, and Draw shows the scene and the
 * overlays that state selects. Moves and turns are first tried on the hidden AlterEgo sprite by
 * goNoGoDecision, whose box and per-pixel sandbag checks decide whether Agent_One may follow. A
 * hit on the target completes the round and exits after a hold; a hit on the agent fails it and
 * waits for a restart or exit press.
 */
#region Using Statements
using System;
using System.Collections.Generic;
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
    // It aims to train a player to use the pressure pad and move the agent according

    class TrainingAcademy_ActiveWarfare : GameScreen
    {
        /// <summary>
        /// Update moves Initialize to AssignmentInProgress once the hold has passed and A is
        /// pressed. A pixel hit on the agent sets AssignmentFailed and a hit on Terror1 sets
        /// AssignmentCompleted. restartAssignment returns Failed to AssignmentInProgress, and
        /// terminateAssignment leaves the screen from Failed or Completed.
        /// </summary>
        enum GameState { Initialize, AssignmentInProgress, AssignmentFailed, AssignmentCompleted }
        #region Fields
        // Constants
        private const float SpotlightTurnSpeed = 0.025f;
        private const float agentTurnSpeed = 0.5f;

        //
        private Random random = new Random();
        /// <summary>
        /// Axis-aligned bounds of the rotated AlterEgo at the last position goNoGoDecision tested;
        /// only that method writes it.
        /// </summary>
        private Rectangle agentRectangle;

        // Spirtes
        private Sprite TraineeAdviceBackground;
        private Sprite GamerThumbnail;
        private Sprite InitializeHelp;
        private Sprite ControllerButtons;
        private Sprite Agent_One;
        private Sprite AlterEgo;
        private Sprite Sandbags1;
        private Sprite Sandbags2;
        private Sprite BustedLogo;
        private Sprite SucceededSign;
        private Sprite Terror1;
        private Sprite BackgroundDesertScene;
        /// <summary>
        /// Loaded so its pixels can fill bulletTextureData for the per-pixel tests on Terror1's
        /// bullets, which use the same asset.
        /// </summary>
        private Fireball BulletForTexture;
        private Sprite Agent1Crosshair;

        //
        private SpriteBatch spriteBatch;
        private KeyboardState previousKeyboardState, newKeyBoardState;
        /// <summary>
        /// Speed handed to Fireball.Fire for Terror1's bullets; restartAssignment writes the same
        /// 1250 values back.
        /// </summary>
        private Vector2 Terror_BulletFiringSpeed = new Vector2(1250, 1250);
        /// <summary>
        /// Lowered once per in-progress update while isControllerVibrating is set.
        /// resetControllerVibration puts it back to 1, so vibration stops on the next such update.
        /// </summary>
        private int vibrationCounter = 1;
        /// <summary>
        /// Shared by all three of Terror1's bullets. A hidden bullet fires only when it is 0, and
        /// every other hidden bullet checked lowers it by one, so with two hidden bullets it falls
        /// by two per update.
        /// </summary>
        private int terrorMissileRespawnInterval;

        // These are used to set up the collision between the agent and the sandbags
        private ContentManager content;
        /// <summary>
        /// Centers of the drawn agent texture and the hidden collision texture, used as rotation
        /// origins. diffBetweenNozzleAgent is the gun nozzle's offset from the agent's position
        /// before rotation.
        /// </summary>
        private Vector2 agentOrigin, alterEgoOrigin, diffBetweenNozzleAgent;
        private float desiredAgentOneAngle;
        private Viewport vp;
        private string TraineeAdvice1, TraineeAdvice2;
        /// <summary>
        /// isGamePaused is cleared at the start of every HandleInput call, while
        /// controllerInitiated stays true once A has been seen.
        /// </summary>
        private bool isGamePaused, isControllerVibrating, controllerInitiated;
        private Texture2D fuelBar;

        // Fonts
        private SpriteFont spriteFont;
        /// <summary>
        /// Per-pixel color arrays for IntersectPixels. The agent's array comes from AlterEgo, not
        /// from the drawn Agent_One texture, and sandbagTextureData serves both sandbags.
        /// </summary>
        private Color[] agentOneTextureData, sandbagTextureData, bulletTextureData;
        private Matrix sandbagTransform, sandbag2Transform;
        /// <summary>
        /// Screen-space bounds of both sandbags, recomputed on each in-progress update before
        /// movement and both bullet pools are tested against them.
        /// </summary>
        private Rectangle sandbagRectangle, sandbag2Rectangle, traineeAdviceBgRectangle;

        // Various angles
        private float spotlightAngle, agentOneAngle;

        // Movement Speed and moveDirection of the images
        private Vector2 ScrollSpeed = new Vector2(2, 2);
        private Vector2 ScrollDirection = new Vector2(0, 0);
        private Vector2 agentBulletSpeed = new Vector2(1600, 1600);
        private Vector2 shadowOffset = Vector2.One;

        /// <summary>
        /// Per-update step along the left-stick direction. Update scales it by 1.1, so every move
        /// is 4.95 pixels whatever the stick deflection.
        /// </summary>
        private Vector2 agentMoveSpeed = new Vector2(4.5f, 4.5f);

        // moveDirection vector
        private Vector2 agentMoveDirection = new Vector2(0, 0);
        private float agentMovementXY = 2f;
        private float alterEgoMovementXY = 3f;

        // For finishing this tutorial after pressing B button
        private bool timeToMoveOn;
        /// <summary>
        /// entryTime holds the whole second at which a hold started, with 0 meaning not yet taken,
        /// and elapsedSeconds holds the current whole second. The hold ends once their difference
        /// exceeds holdMe.
        /// </summary>
        private int entryTime, elapsedSeconds;
        /// <summary>
        /// With whole seconds, holdMe 1 means entryTime 5 needs elapsedSeconds 7 before
        /// timeToMoveOn turns true.
        /// </summary>
        private int holdMe = 1;

        // gamestate
        private GameState currentGameState;


        // Controllers
        private PlayerIndex controllingPlayer;
        private GamePadState player1GamePadState, player1PreviousGamePadState;
        /// <summary>
        /// Updates left before the agent can fire again; each shot sets it to 10 and each
        /// in-progress update lowers it by one.
        /// </summary>
        private int reloadTime;

        // Bullets
        private List<Fireball> agentOneBullets = new List<Fireball>();
        /// <summary>
        /// Three pooled bullets for Terror1, reused by toggling Visible instead of creating new
        /// ones.
        /// </summary>
        private List<Fireball> terror1Bullets = new List<Fireball>();

        private ExplosionSmokeParticleSystemForGunNozzle smokeAfterGunFiring;

        /// <summary>
        /// Eight candidate sandbag spots. Each sandbag takes one at random on its own, so both may
        /// land on the same spot.
        /// </summary>
        private List<Vector2> barrierPositions = new List<Vector2>();

        #endregion

        #region Initialization

        /// <summary>
        /// Half-second transition times, also used by the fade at the end of Draw.
        /// </summary>
        public TrainingAcademy_ActiveWarfare()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Only pausing is handled here; gameplay input is read directly in Update. isGamePaused is
        /// reset on every call, so it reflects only the current pause request, which Update checks
        /// while the screen is inactive.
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
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // The screen keeps its own ContentManager, created once; UnloadContent unloads
            // everything loaded through it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Only the first active controller drives this screen.
            controllingPlayer = ScreenManager.ActiveControllers[0];

            Agent_One = new Sprite();
            AlterEgo = new Sprite();

            Sandbags1 = new Sprite();
            Sandbags2 = new Sprite();

            BustedLogo = new Sprite();
            SucceededSign = new Sprite();
            Terror1 = new Sprite();
            BackgroundDesertScene = new Sprite();

            BackgroundDesertScene.Scale = 2f;

            vp = ScreenManager.GraphicsDevice.Viewport;

            // The smoke system is added to the game's components so it runs alongside the screen;
            // UnloadContent removes it again.
            smokeAfterGunFiring = new ExplosionSmokeParticleSystemForGunNozzle(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smokeAfterGunFiring);

            
            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1;
            ControllerButtons.LoadContent(content, "ControllerButtonsTrainingAcademy");

            // These three drone-fire bullets form Terror1's pool, so at most three of its bullets
            // are in flight at once.
            Fireball fireball = new Fireball();
            fireball.LoadContent(content, "EnemyDroneFire");

            Fireball fireball2 = new Fireball();
            fireball2.LoadContent(content, "EnemyDroneFire");

            Fireball fireball3 = new Fireball();
            fireball3.LoadContent(content, "EnemyDroneFire");


            terror1Bullets.Add(fireball);
            terror1Bullets.Add(fireball2);
            terror1Bullets.Add(fireball3);
      
          
            // Resets elapsed time after loading so the time spent loading is not treated as one
            // long frame.
            ScreenManager.Game.ResetElapsedTime();

            spriteBatch = ScreenManager.SpriteBatch;

            // This is used for creating the health bar

            fuelBar = content.Load<Texture2D>("HealthBar");

            //  Agent
            Agent_One.LoadContent(content, "AgentWithinCrosshair");
            Agent_One.Scale = 1f;

            // Set at the left centre position
            Agent_One.Position = new Vector2(vp.TitleSafeArea.Left + 120, (vp.TitleSafeArea.Y + 100));

            // Center of the agent texture; Draw uses it as the origin for both the agent and its
            // crosshair.
            agentOrigin = new Vector2(Agent_One.mSpriteTexture.Width / 2, Agent_One.mSpriteTexture.Height / 2);

            Agent1Crosshair = new Sprite();

            Agent1Crosshair.LoadContent(content, "CrosshairAgentOne");

            //  To adjust the barrel nozzle

            Vector2 xAddition = new Vector2(32f, 0f);
            // The nozzle sits 32 pixels to the right of the agent's position, so
            // diffBetweenNozzleAgent becomes (32, 0) wherever the agent starts.
            Vector2 barrelNozzle = Agent_One.Position + xAddition;

            diffBetweenNozzleAgent.X = barrelNozzle.X - Agent_One.Position.X;
            diffBetweenNozzleAgent.Y = barrelNozzle.Y - Agent_One.Position.Y;

            // Just a representation  of the torso area

            AlterEgo.LoadContent(content, "AgentNormalPosture");
            AlterEgo.Scale = 1f;

            // AlterEgo's position is kept invivible, here below
            AlterEgo.Position = new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Top);


            alterEgoOrigin = new Vector2(AlterEgo.mSpriteTexture.Width / 2, AlterEgo.mSpriteTexture.Height / 2);

            // GetData fills an array of exactly Width times Height entries. The pixels are read
            // once here and reused by every pixel test.
            agentOneTextureData = new Color[AlterEgo.mSpriteTexture.Width * AlterEgo.mSpriteTexture.Height];
            AlterEgo.mSpriteTexture.GetData<Color>(agentOneTextureData);

            //  Sandbag

            Sandbags1.LoadContent(content, "Sandbags");
            Sandbags1.Scale = 1f;

            // A centered origin makes Sandbags1.Position the center of the bags, which the
            // transforms built in Update rely on.
            Sandbags1.Origin = new Vector2(Sandbags1.mSpriteTexture.Width / 2, Sandbags1.mSpriteTexture.Height / 2);

            sandbagTextureData = new Color[Sandbags1.mSpriteTexture.Width * Sandbags1.mSpriteTexture.Height];
            Sandbags1.mSpriteTexture.GetData<Color>(sandbagTextureData);

            //  Terror1's Bullet

            BulletForTexture = new Fireball();
            BulletForTexture.LoadContent(content, "EnemyDroneFire");

            bulletTextureData = new Color[BulletForTexture.mSpriteTexture.Width * BulletForTexture.mSpriteTexture.Height];
            BulletForTexture.mSpriteTexture.GetData<Color>(bulletTextureData);

            // second sandbag
            Sandbags2.LoadContent(content, "SandBags");
            Sandbags2.Scale = 1f;

            Sandbags2.Origin = new Vector2(Sandbags2.mSpriteTexture.Width / 2, Sandbags2.mSpriteTexture.Height / 2);



            BustedLogo.LoadContent(content, "AssignmentFailed");
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2, (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);
            BustedLogo.Scale = 1.3f;

            SucceededSign = new Sprite();
            SucceededSign.LoadContent(content, "AssignmentSucceeded");
            SucceededSign.Position = new Vector2((vp.Width - SucceededSign.mSpriteTexture.Width) / 2, (vp.Height - SucceededSign.mSpriteTexture.Height) / 2);
            SucceededSign.Scale = 1.3f;

            // Terror1

            Terror1.LoadContent(content, "EnemyTargetTopDown");
            Terror1.Scale = 1;
            // Terror1 starts 20 pixels inside the right edge of the safe area, at half of its
            // bottom coordinate; restartAssignment uses the same spot.
            Terror1.Position = new Vector2(vp.TitleSafeArea.Right - 20, vp.TitleSafeArea.Bottom / 2);

            // load Desert as the background
            BackgroundDesertScene.LoadContent(content, "Desert1");
            BackgroundDesertScene.Position = new Vector2(0f, 0f);

            // for writing the controlling player's name on the screen
            spriteFont = content.Load<SpriteFont>("Arial");

            //for Initialization
            InitializeHelp = new Sprite();
            InitializeHelp.Scale = 1f;
            InitializeHelp.LoadContent(content, "InitializeHelp_ActiveWarfare");
            InitializeHelp.Position = new Vector2((vp.Width - InitializeHelp.mSpriteTexture.Width) / 2, (vp.Height - InitializeHelp.mSpriteTexture.Height) / 2);

            TraineeAdviceBackground = new Sprite();
            TraineeAdviceBackground.Scale = 1f;
            TraineeAdviceBackground.LoadContent(content, "TraineeAdviceBackground");
            TraineeAdviceBackground.Position = new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 80);

            // Both advice lines are replaced after a hit on the agent and restored by
            // restartAssignment.
            TraineeAdvice1 = "Taking shelter behind sandbags and swift movement with ";
            TraineeAdvice2 = " an accurate aim is the key to your success.";

            barrierPositions.Add(new Vector2(vp.TitleSafeArea.Left + 250, 200));
            barrierPositions.Add(new Vector2(vp.TitleSafeArea.Left + 300, 250));
            barrierPositions.Add(new Vector2(vp.TitleSafeArea.Left + 500, 300));
            barrierPositions.Add(new Vector2(vp.TitleSafeArea.Left + 600, 150));
            barrierPositions.Add(new Vector2(vp.TitleSafeArea.Left + 200, vp.TitleSafeArea.Bottom - 300));
            barrierPositions.Add(new Vector2(vp.TitleSafeArea.Left + 300, vp.TitleSafeArea.Bottom - 250));
            barrierPositions.Add(new Vector2(vp.TitleSafeArea.Left + 400, vp.TitleSafeArea.Bottom - 400));
            barrierPositions.Add(new Vector2(vp.TitleSafeArea.Left + 700, vp.TitleSafeArea.Bottom - 300));

            // Random.Next excludes its upper bound, so indexes 0 to 7 cover all eight spots.
            Sandbags1.Position = barrierPositions[random.Next(0, 8)];
            Sandbags2.Position = barrierPositions[random.Next(0, 8)];

            // To create a rectangle that'll hide trainee's advice as the text scrolls

            traineeAdviceBgRectangle = new Rectangle(0, vp.TitleSafeArea.Bottom - 80, vp.Width, 60);

           
            // Four agent bullets, each with a life of 500, form the agent's pool; ShootFireball
            // reuses the first hidden one.
            Fireball agentBullet0 = new Fireball();
            agentBullet0.LoadContent(content, "Bullets");
            agentBullet0._fireBall_Life = 500;
            agentOneBullets.Add(agentBullet0);

            Fireball agentBullet1 = new Fireball();
            agentBullet1.LoadContent(content, "Bullets");
            agentBullet1._fireBall_Life = 500;
            agentOneBullets.Add(agentBullet1);

            Fireball agentBullet2 = new Fireball();
            agentBullet2.LoadContent(content, "Bullets");
            agentBullet2._fireBall_Life = 500;
            agentOneBullets.Add(agentBullet2);

            Fireball agentBullet3 = new Fireball();
            agentBullet3.LoadContent(content, "Bullets");
            agentBullet3._fireBall_Life = 500;
            agentOneBullets.Add(agentBullet3);



        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // Removes the component added in LoadContent so the smoke system does not keep running
            // after the screen is gone.
            ScreenManager.Game.Components.Remove(smokeAfterGunFiring);
            content.Unload();
        }
        #endregion

        #region updatePart


        // Check for player's interaction with controller
        private void fetchControllingPlayer()
        {
            // Reads the pad directly rather than through player1GamePadState; once A is seen,
            // controllerInitiated stays set.
            if (GamePad.GetState(controllingPlayer).Buttons.A == ButtonState.Pressed)
                controllerInitiated = true;

            // The profile picture sprite is built only when a gamer is signed in on that
            // controller, centered horizontally on the picture's width at the top of the safe
            // area.
            if (controllerInitiated && (Gamer.SignedInGamers[controllingPlayer]) != null)
            {
                GamerProfile controllerProfile = (Gamer.SignedInGamers[controllingPlayer]).GetProfile();

                //Create the gamerThumbnail and center it

                GamerThumbnail = new Sprite();
                GamerThumbnail.Scale = 0.5f;
                GamerThumbnail.mSpriteTexture = controllerProfile.GamerPicture;
                GamerThumbnail.Position = new Vector2((vp.Width - GamerThumbnail.mSpriteTexture.Width) / 2, vp.TitleSafeArea.Top);

            }
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


            // While the screen is inactive and paused, the current pad state is copied into the
            // previous state so buttons still held on resume are not taken as new presses, and the
            // motors are stopped.
            if (!IsActive)
            {
                // turn off vibration if you take a break 
                if (isGamePaused && controllerInitiated)
                {
                    player1GamePadState = GamePad.GetState(controllingPlayer);
                    player1PreviousGamePadState = player1GamePadState;
                    resetControllerVibration();

                }
            }


            else if (IsActive)
            {
 
                // Here to check if there's a previously signedin gamer
                if ((Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]]) == null)
                {
                    // With no signed-in gamer on the first active controller, the screen closes at
                    // once.
                    ExitScreen();
                    return;
                }

                // get the new keyboard state
                newKeyBoardState = Keyboard.GetState();

                // A disconnected pad pauses the round, sets
                // ScreenManager.ThrownoutBecauseOfControllerDisconnect, opens the pause menu and
                // skips the rest of the update.
                player1GamePadState = GamePad.GetState(controllingPlayer);
                if (!player1GamePadState.IsConnected)
                {
                    isGamePaused = true;
                    resetControllerVibration();
                    ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;
                    ScreenManager.AddScreen(new PauseMenu_TrainingAcademy());
                    return;
                }
             

                // In Initialize, Update waits out the hold and then polls A through
                // fetchControllingPlayer; nothing else runs until the state changes.
                if (currentGameState == GameState.Initialize)
                {
                    // This entryTime acts as a placeholder for the beginning of the gamescreen
                    if (entryTime.Equals(0))
                        entryTime = (int)gameTime.TotalGameTime.TotalSeconds;

                    // Gets the total time elapsed since the beginning of the game

                    elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

                    // This makes things interesting. It waits for more than the (holdMe-entryTime) seconds
                    if (elapsedSeconds - entryTime > holdMe)
                        timeToMoveOn = true;

                    // If timeToMoveOn has been set to true, it moves on

                    if (timeToMoveOn == true)
                    {
                        fetchControllingPlayer();

                        // Move to the game if a controller's A button was pressed
                        if (controllerInitiated)
                        {
                            currentGameState = GameState.AssignmentInProgress;
                        }

                        // Storing the pad state here makes the first in-progress update's press
                        // checks compare against this frame.
                        player1PreviousGamePadState = player1GamePadState;
                    }
                    return;
                }

                // Counts vibration down per update and stops it through resetControllerVibration
                // when the counter reaches 0.
                if (isControllerVibrating)
                {
                    vibrationCounter--;
                    if (vibrationCounter.Equals(0))
                    {
                        resetControllerVibration();
                    }
                }



                // this means assignment has failed, because the agent was hit by Terrorist1's drones
                // So wait and give the player option to restart the game, or go to training menu
                if (((currentGameState == GameState.AssignmentFailed)))
                {
                    // In the failed state the pad is silenced on every update and only the restart
                    // and exit presses are read, each on its press edge. RightShoulder or Y
                    // restarts; LeftShoulder or X leaves.
                    resetControllerVibration();

                    // restart the assignment
                    if ((player1GamePadState.IsButtonDown(Buttons.RightShoulder))
                      && player1PreviousGamePadState.IsButtonUp(Buttons.RightShoulder) || ((newKeyBoardState.IsKeyDown(Keys.Y) && previousKeyboardState.IsKeyUp(Keys.Y))))
                    {
                        restartAssignment();

                    }

                    // go back to the training menu
                    if ((player1GamePadState.IsButtonDown(Buttons.LeftShoulder))
                          && player1PreviousGamePadState.IsButtonUp(Buttons.LeftShoulder) || ((newKeyBoardState.IsKeyDown(Keys.X) && previousKeyboardState.IsKeyUp(Keys.X))))
                    {
                        terminateAssignment();

                    }

                    // Saved before returning so a held button triggers only once.
                    previousKeyboardState = newKeyBoardState;
                    player1PreviousGamePadState = player1GamePadState;
                    return;
                }

                // Here to check if the time elapsed since the game began. If time elapsed > holdMe, move to UpdateTerror_OneFiring
                if (currentGameState.Equals(GameState.AssignmentCompleted))
                {
                    // This entryTime acts as a placeholder for the beginning of the gamescreen
                    if (entryTime.Equals(0))
                        entryTime = (int)gameTime.TotalGameTime.TotalSeconds;

                    // Gets the total time elapsed since the beginning of the game

                    elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

                    // This makes things interesting. It waits for more than the holdMe seconds
                    if (elapsedSeconds - entryTime > holdMe)
                        timeToMoveOn = true;

                    // If timeToMoveOn has been set to true, it moves on

                    if (timeToMoveOn == true)
                    {
                        // UpdateAgentOneFiring zeroed entryTime and timeToMoveOn on the winning
                        // hit, so this hold starts from that moment. The success sign stays up
                        // until terminateAssignment records the stage and exits.
                        terminateAssignment();
                    }
                    return;
                }


                // The count is lowered before the fire check, so holding the pad's B fires once
                // every 10 updates. A shot sets 10, and the tenth update after it reaches 0 and
                // fires again.
                if (reloadTime > 0)
                    reloadTime--;


                // Translating by minus the origin and then by the position puts each sandbag's
                // center on its Position. The rectangles built from these transforms are what
                // movement and both bullet pools test against.
                sandbagTransform = Matrix.CreateTranslation(new Vector3(-Sandbags1.Origin, 0.0f)) *
                                           Matrix.CreateTranslation(new Vector3(Sandbags1.Position, 0.0f));

                sandbagRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, Sandbags1.mSpriteTexture.Width, Sandbags1.mSpriteTexture.Height), sandbagTransform);


                sandbag2Transform = Matrix.CreateTranslation(new Vector3(-Sandbags2.Origin, 0.0f)) *
                                         Matrix.CreateTranslation(new Vector3(Sandbags2.Position, 0.0f));

                sandbag2Rectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, Sandbags2.mSpriteTexture.Width, Sandbags2.mSpriteTexture.Height), sandbag2Transform);




                Sandbags1.Update(gameTime, Vector2.Zero, Vector2.Zero);
                Sandbags2.Update(gameTime, Vector2.Zero, Vector2.Zero);
                Agent_One.Update(gameTime, Vector2.Zero, Vector2.Zero);
                AlterEgo.Update(gameTime, Vector2.Zero, Vector2.Zero);
                Terror1.Update(gameTime, Vector2.Zero, Vector2.Zero);

                // get the inputs 
                Vector2 move = new Vector2(0, 0);

                // Here we use the Y method from the Vector to play with the angle .. 
                // ... replace Right with Left if you want to move with the left stick
                if (player1GamePadState.ThumbSticks.Left.Y != 0 || player1GamePadState.ThumbSticks.Left.X != 0)
                {
                    // Atan2 of (Y, -X) gives the unit direction (-X, Y) over the stick length, and
                    // subtracting the move below turns it into (X, -Y) on screen, where Y grows
                    // downward. For example, the stick fully right gives angle pi, direction (-1,
                    // 0) and move (-4.95, 0), so the agent's X grows by 4.95.
                    float aMoveAngle = (float)Math.Atan2(player1GamePadState.ThumbSticks.Left.Y, -player1GamePadState.ThumbSticks.Left.X);

                    agentMoveDirection = new Vector2((float)Math.Cos(aMoveAngle), (float)Math.Sin(aMoveAngle));

                    move = (agentMoveSpeed * agentMoveDirection);

                    move *= 1.1f;

                    float prevAngle = agentOneAngle;
                    // Facing angle in screen space. The stick fully up gives Atan2(-1, 0) = -pi/2,
                    // which points up the screen, and bullets later fly along the cosine and sine
                    // of this angle.
                    agentOneAngle = (float)Math.Atan2(-player1GamePadState.ThumbSticks.Left.Y, player1GamePadState.ThumbSticks.Left.X);

                    // if the new position of the agent collides with anything, go back to previous state
                    if (goNoGoDecision(Agent_One.Position - move, gameTime))
                    {
                        // The candidate is tested with the new heading already set, because
                        // goNoGoDecision rotates the torso by agentOneAngle. After the move, the
                        // position is clamped to the title-safe area.
                        Agent_One.Position -= move;
                        Agent_One.Position.X = MathHelper.Clamp(Agent_One.Position.X, vp.TitleSafeArea.Left, vp.TitleSafeArea.Right);
                        Agent_One.Position.Y = MathHelper.Clamp(Agent_One.Position.Y, vp.TitleSafeArea.Top, vp.TitleSafeArea.Bottom);

                        Agent_One.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    }

                    // If it collides, don't move the position but at least turn the agent to the direction of the walk
                    else
                    {
                        // When the move is blocked, both the turn and the step are undone, and
                        // move becomes zero for the right-stick test below.
                        agentOneAngle = prevAngle;
                        move = new Vector2(0f, 0f);
                    }

                }

                // Here to use the right thumbstick, X and Y method to add some direction
                if (player1GamePadState.ThumbSticks.Right.Y != 0 || player1GamePadState.ThumbSticks.Right.X != 0)
                {
                    float prevAngleR = agentOneAngle;
                    // The right stick overrides the facing. The turn is kept only if the torso,
                    // rotated to it, clears the sandbags at Agent_One.Position + move, which is
                    // the current position when the left stick did not move the agent.
                    agentOneAngle = (float)Math.Atan2(-player1GamePadState.ThumbSticks.Right.Y, player1GamePadState.ThumbSticks.Right.X);

                    //  if the turn collides, go back to previous state

                    if (!goNoGoDecision(new Vector2(Agent_One.Position.X + move.X, Agent_One.Position.Y + move.Y), gameTime))
                    {
                        agentOneAngle = prevAngleR;
                    }
                }

                // The aim line starts at Terror1 and is turned toward the agent at
                // SpotlightTurnSpeed; Terror1's new bullets fly along it.
                spotlightAngle = HelperClass.TurnToFace(Terror1.Position,
                               Agent_One.Position,
                               spotlightAngle,
                               SpotlightTurnSpeed);

                // Terror1's bullets are updated before the agent's, and both use the sandbag
                // rectangles computed above. The input states are saved last for the next update's
                // press checks.
                updateTerrorOneFiring(gameTime);
                UpdateAgentOneFiring(gameTime);

                previousKeyboardState = newKeyBoardState;
                player1PreviousGamePadState = player1GamePadState;

            }


        }


        /// <summary>
        /// Stops both motors, clears the vibrating flag and puts the counter back to 1.
        /// HandleInput, pausing, disconnects, the failed state and terminateAssignment all call it.
        /// </summary>
        private void resetControllerVibration()
        {
            GamePad.SetVibration(controllingPlayer, 0f, 0f);
            isControllerVibrating = false;
            vibrationCounter = 1;
        }


        // This method checks the direction of the agent and if collides, returns false

        private bool goNoGoDecision(Vector2 newPosition, GameTime theGameTime)
        {
            // Returns true when the hidden torso, moved to newPosition and rotated by the current
            // agentOneAngle, touches neither sandbag. A bounding-box test gates each per-pixel
            // IntersectPixels check, and the second sandbag is tested only when the first one's
            // rectangle is missed. AlterEgo keeps newPosition afterwards, and
            // updateTerrorOneFiring's hit test uses it.
            bool go = true;

            // Update the position of the awesome agent
            AlterEgo.Position = newPosition;

            // Translate by minus the origin, rotate, then move to the position, so the texture
            // turns around its center and that center sits on AlterEgo.Position.
            Matrix alterEgoTransform = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
               Matrix.CreateRotationZ(agentOneAngle) *
               Matrix.CreateTranslation(new Vector3(AlterEgo.Position, 0.0f));

            agentRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height), alterEgoTransform);

            if (agentRectangle.Intersects(sandbagRectangle))
            {
                if (HelperClass.IntersectPixels(alterEgoTransform, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height, agentOneTextureData,
                                                  sandbagTransform, Sandbags1.mSpriteTexture.Width, Sandbags1.mSpriteTexture.Height, sandbagTextureData))
                {
                    go = false;

                }
            }
            else if (agentRectangle.Intersects(sandbag2Rectangle))
            {
                if (HelperClass.IntersectPixels(alterEgoTransform, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height, agentOneTextureData,
                                                 sandbag2Transform, Sandbags2.mSpriteTexture.Width, Sandbags2.mSpriteTexture.Height, sandbagTextureData))
                {
                    go = false;

                }
            }

            return go;
        }

        // Update Agent's firing (bullets and smoke from gun's nozzle

        private void UpdateAgentOneFiring(GameTime theGameTime)
        {
            // Only visible bullets move. A sandbag hit hides the bullet; otherwise a rectangle
            // overlap with Terror1 ends the round as completed, and the loop goes on with the
            // remaining bullets.
            foreach (Fireball fb in agentOneBullets)
            {
                if (fb.Visible)
                {
                    fb.Update(theGameTime);

                    // if a bullet hits a sandbag, make it invisible
                    if (fb.Size.Intersects(sandbagRectangle) || fb.Size.Intersects(sandbag2Rectangle))
                    {
                        fb.Visible = false;
                    }

                    // If Agent's bullet hits Terror1's fighterjet, make it invisible and proceed to the next page
                    else if (fb.Size.Intersects(Terror1.Size))
                    {
                        currentGameState = GameState.AssignmentCompleted;

                        fb.Visible = false;
                        Terror1.Visible = false;


                        AudioManager.PlaySound(ScreenManager, "Explosion");

                        // Restarts the hold timer so the success sign stays up for more than
                        // holdMe seconds from now.
                        entryTime = 0;
                        timeToMoveOn = false;
                    }
                }
            }

            // Check to see when the agent wants to fire a bullet
            //Press B to shoot

            if ((((player1GamePadState.IsButtonDown(Buttons.B))) ||
                         ((newKeyBoardState.IsKeyDown(Keys.B) && previousKeyboardState.IsKeyUp(Keys.B)))))
            {

                // The pad's B counts while held, but the keyboard's B only on its press edge; both
                // still wait for reloadTime to reach 0.
                if (reloadTime.Equals(0))
                {
                    // The sound and the reload delay follow even when all four bullets are already
                    // in flight and none is fired.
                    ShootFireball(Agent_One, agentOneAngle);

                    AudioManager.PlaySound(ScreenManager, "GunFiringSound");

                    // just a time delay
                    reloadTime = 10;
                }
            }

        }
        private void UpdateGunFireSmoke()
        {

            // Passes the agent's position, the nozzle offset and the facing angle to
            // HelperClass.RotatePosDiffAroundCenter and adds smoke particles at the position it
            // returns.
            smokeAfterGunFiring.AddParticles(HelperClass.RotatePosDiffAroundCenter(Agent_One.Position, diffBetweenNozzleAgent, agentOneAngle));

        }

        // A method to update Terror1's bullets (flying toward the agent)
        private void updateTerrorOneFiring(GameTime theGameTime)
        {

            // Built from AlterEgo's position and the current facing, so the agent's hitbox is the
            // hidden torso at the last position goNoGoDecision tested.
            Matrix alterEgoTransform = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                  Matrix.CreateRotationZ(agentOneAngle) *
                  Matrix.CreateTranslation(new Vector3(AlterEgo.Position, 0.0f));

            Rectangle alterEgoRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height), alterEgoTransform);

            foreach (Fireball fb in terror1Bullets)
            { // Is it a new or old bullet
                if (fb.Visible)
                {
                    // update the bullet
                    fb.Update(theGameTime);

                    // Check for the bullet hitting the agent

                    Matrix bulletTransform = Matrix.CreateTranslation(new Vector3(fb.Position, 0.0f));

                    // Bullets are not rotated for this test; their transform is a plain
                    // translation to fb.Position.
                    Rectangle bulletRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, fb.mSpriteTexture.Width, fb.mSpriteTexture.Height), bulletTransform);

                    // if the bullet hits the sandbags, make the bullet disappear
                    if (fb.Size.Intersects(sandbagRectangle) || fb.Size.Intersects(sandbag2Rectangle))
                    {
                        // The sandbag check comes first, so a bullet touching both a sandbag and
                        // the agent is stopped by the bags.
                        fb.Visible = false;
                    }
                    else if (bulletRectangle.Intersects(alterEgoRectangle))
                    {
                        // get the geometric overlap
                        if (HelperClass.IntersectPixels(bulletTransform, fb.mSpriteTexture.Width, fb.mSpriteTexture.Height, bulletTextureData,
                                                            alterEgoTransform, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height, agentOneTextureData))
                        {
                            // A pixel overlap fails the round, hides the bullet and swaps in the
                            // advice text shown after a hit.
                            AudioManager.PlaySound(ScreenManager, "hithard");

                            currentGameState = GameState.AssignmentFailed;
                            // Make the bullet invisibme
                            fb.Visible = false;
                            TraineeAdvice1 = "It may be difficult at times. Pick yourself up";
                            TraineeAdvice2 = " and get moving again. Giving up is not an option.";
                        }
                    }

                }
                // out of the way
                else if (terrorMissileRespawnInterval.Equals(0))
                {
                    // A hidden bullet is relaunched only when the shared interval is 0. It gets a
                    // life of 1000, starts half of Terror1's texture height below Terror1's
                    // position and flies along spotlightAngle, and the interval then restarts from
                    // ScreenManager.GroundDefenceMissileRespawnInterval.
                    fb.Visible = true;
                    fb._fireBall_Life = 1000;

                    Vector2 bulletDirection = new Vector2((float)Math.Cos(spotlightAngle), (float)Math.Sin(spotlightAngle));

                    fb.Fire(new Vector2(Terror1.Position.X, Terror1.Position.Y + (Terror1.mSpriteTexture.Height / 2)), 
                        Terror_BulletFiringSpeed, bulletDirection);

                    terrorMissileRespawnInterval = ScreenManager.GroundDefenceMissileRespawnInterval;
                }

                // Decrease the terrorMissileRespawnInterval
                else
                {
                    // Reached only with a nonzero interval, so this lowers it by one.
                    terrorMissileRespawnInterval = terrorMissileRespawnInterval.Equals(0) ? 0 : terrorMissileRespawnInterval - 1;
                }
            }

        }

        private void ShootFireball(Sprite agent, float agentAngle)
        {
            // Unit direction from the facing angle. The first hidden bullet in the pool is fired
            // from the agent's position and the loop stops, so one call launches at most one
            // bullet.
            Vector2 fireballPath = new Vector2((float)Math.Cos(agentAngle), (float)Math.Sin(agentAngle));

            foreach (Fireball fb in agentOneBullets)
            {
                if (!fb.Visible)
                {
                    fb.Fire(agent.Position, agentBulletSpeed, fireballPath);
                    break;
                }
            }

            // Smoke is added on every call, whether or not a bullet was free.
            UpdateGunFireSmoke();
        }
        #endregion

        #region Draw


        public override void Draw(GameTime gameTime)
        {

            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);


            // Drawn back to front: background, sandbags, Terror1, both bullet pools and then the
            // agent, so the agent stays above the bullets.
            spriteBatch.Begin();

            BackgroundDesertScene.Draw(spriteBatch);
            Sandbags1.Draw(spriteBatch);
            Sandbags2.Draw(spriteBatch);

            Terror1.Draw(spriteBatch);


            // Draw bullets of Agent and Terrorist1
            foreach (Fireball fb in agentOneBullets)
            {
                fb.Draw(spriteBatch);
            }

            foreach (Fireball fb in terror1Bullets)
            {
                fb.Draw(spriteBatch);
            }



            if (Agent_One.Visible)
            {

                // The crosshair is drawn unrotated, and the agent over it is rotated by
                // agentOneAngle; both turn around agentOrigin at the agent's position.
                spriteBatch.Draw(Agent1Crosshair.mSpriteTexture, Agent_One.Position, null, Color.White, 0f,
                   agentOrigin, 1f,
                       SpriteEffects.None, 0f);

                spriteBatch.Draw(Agent_One.mSpriteTexture, Agent_One.Position, null, Color.White, agentOneAngle,
                  agentOrigin, 1f,
                      SpriteEffects.None, 0f);
            }


            // if this is the start of the beginning, then display the InitializeHelp
            if (currentGameState.Equals(GameState.Initialize))
            {
                // The help panel is shown only in Initialize; after that, the thumbnail and advice
                // lines take its place.
                InitializeHelp.Draw(spriteBatch);

            }

            else
            {
                // GamerThumbnail is built in fetchControllingPlayer, and only when a gamer was
                // signed in at the A press.
                if (Gamer.SignedInGamers[controllingPlayer] != null)
                        GamerThumbnail.Draw(spriteBatch);

                // Both advice lines start at the left of the safe area, 5 and 25 pixels below the
                // top of the advice background.
                spriteBatch.Draw(TraineeAdviceBackground.mSpriteTexture, traineeAdviceBgRectangle, null, Color.White);
                spriteBatch.DrawString(spriteFont, TraineeAdvice1, new Vector2(vp.TitleSafeArea.Left, TraineeAdviceBackground.Position.Y + 5), Color.Yellow, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(spriteFont, TraineeAdvice2, new Vector2(vp.TitleSafeArea.Left, TraineeAdviceBackground.Position.Y + 25), Color.Yellow, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }


             if (currentGameState.Equals(GameState.AssignmentFailed))
            {
                // Each source rectangle cuts a 288 by 54 strip from the ControllerButtons sheet,
                // drawn at 0.65 scale, about 187 by 35 pixels. The failed state uses the strips at
                // y 109 and 378; the in-progress state uses those at y 55 and 162.
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 24),
                            new Rectangle(0, 109, 288, 54), 
                            Color.White, 0f, Vector2.Zero, .65f, 
                            SpriteEffects.None, 0);

                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 150, vp.TitleSafeArea.Bottom - 25),
                          new Rectangle(0, 378, 288, 54), 
                          Color.White, 0f, Vector2.Zero, .65f, 
                          SpriteEffects.None, 0);
            }

            if (currentGameState.Equals(GameState.AssignmentFailed))
            {
                // The failed and completed overlays end the batch and return early, so the
                // transition fade below is skipped in those states.
                BustedLogo.Draw(spriteBatch);
                spriteBatch.End();
                return;
                
            }

            // if the player neutralizes Terror1, Display this image
            if (currentGameState.Equals(GameState.AssignmentCompleted))
            {
                SucceededSign.Draw(spriteBatch);
                spriteBatch.End();
                return;
                
            }

            //Show image while getting it all to work...
            if (currentGameState.Equals(GameState.AssignmentInProgress))
            {
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 23),
                          new Rectangle(0, 55, 288, 54), // x, y, W, H
                          Color.White, 0f, Vector2.Zero, .65f, // Rotat, Origin, Scale
                          SpriteEffects.None, 0);

                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 122, vp.TitleSafeArea.Bottom - 24),
                            new Rectangle(0, 162, 288, 54), // x, y, W, H
                            Color.White, 0f, Vector2.Zero, .65f, // rotat, origin, scale
                            SpriteEffects.None, 0);
            }

            // The fade runs after the batch ends, using 255 - TransitionAlpha while the screen is
            // transitioning.
            spriteBatch.End();

                // If the game is transitioning on or off, fade it out to black.
                if (TransitionPosition > 0)
                    ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            
            }
        #endregion

        #region Helpers
        // Restart the Assignment should the Agent fail
        private void restartAssignment()
        {
            // make all the Agent's bullets invisible
            foreach (Fireball bullet in agentOneBullets)
            {

                // Hides every agent bullet; Terror1's bullets, the respawn interval and the hold
                // timer keep their current values.
                bullet.Visible = false;
            }

           currentGameState = GameState.AssignmentInProgress;

            // The agent restarts at the left edge of the safe area, while LoadContent uses a +120
            // offset. AlterEgo is moved with it, so the next hit test starts there.
            Agent_One.Position = new Vector2(vp.TitleSafeArea.Left, (vp.TitleSafeArea.Y + 100));
            AlterEgo.Position = Agent_One.Position;



            // New random sandbag spots; the sandbag rectangles are recomputed on the next
            // in-progress update.
            Sandbags1.Position = barrierPositions[random.Next(0, 8)];
            Sandbags2.Position = barrierPositions[random.Next(0, 8)];

            Terror1.Position = new Vector2(vp.TitleSafeArea.Right - 20, vp.TitleSafeArea.Bottom / 2);
            BackgroundDesertScene.Position = new Vector2(0f, 0f);

            Terror_BulletFiringSpeed.X = 1250;
            Terror_BulletFiringSpeed.Y = 1250;

            BackgroundDesertScene.Position = new Vector2(0f, 0f);

            TraineeAdvice1 = "Taking shelter behind sandbags and swift movement with ";
            TraineeAdvice2 = " an accurate aim is the key to your success.";
        }

        private void terminateAssignment()
        {
            // Silences the pad, records ActiveWarfare as the training stage only when the round
            // was completed, and leaves the screen.
            resetControllerVibration();

            if (currentGameState.Equals(GameState.AssignmentCompleted))
            {
                ScreenManager.AgentTrainingStage = ScreenManager.TraineePhase.ActiveWarfare;

            }
            ExitScreen();

        }
        #endregion
    }

}
