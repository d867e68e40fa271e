/*
 * Runs a grenade-throwing drill: the agent moves with the left stick, faces along the left or
 * right stick, and throws a grenade at a pair of enemies, for five waves. Update drives a state
 * machine: Initialize waits a short hold and an A press, AssignmentInProgress handles movement,
 * throwing, detonation and hit tests, and AssignmentCompleted waits holdMe seconds before
 * terminateAssignment leaves the screen. Update and Draw share holdExplosion: Update sets it on
 * detonation and clears it after the hit test, while Draw shows the explosion sprite and counts it
 * down. The two particle systems are added to Game.Components in LoadContent and must be removed
 * on every exit path.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace GameStateManagement
{
    class TrainingAcademy_GrenadeTraining : GameScreen
    {
        #region Variables Declaration

        /// <summary>
        /// Selects which branch of Update and which overlays in Draw run; the field starts at
        /// Initialize because that is the enum's first value.
        /// </summary>
        private enum GameState
        {
            Initialize,
            AssignmentInProgress,
            AssignmentFailed,
            AssignmentCompleted,
        
        };

        const float SpotlightTurnSpeed = 0.25f;
        const float agentTurnSpeed = 0.5f;

        /// <summary>
        /// The advice strip is drawn by stretching this sprite's texture into
        /// traineeAdviceBgRectangle rather than at its own Position.
        /// </summary>
        Sprite TraineeAdviceBackground;
        Rectangle traineeAdviceBgRectangle = Rectangle.Empty;
        Sprite GamerThumbnail;
        Sprite InitializeHelp;
        Sprite ControllerButtons;
        
        Sprite Agent_One;
        Sprite BustedLogo;
        Sprite Enemy;
        Sprite GhostEnemy1;
        Sprite GhostEnemy2;
        Sprite Explosion;
    
        Sprite BackgroundDesertScene1;
        /// <summary>
        /// Thrown with Fire; Update treats the moment it stops being Visible as the detonation.
        /// </summary>
        Fireball grenade;
        Sprite SucceededSign;
        Sprite Agent1Crosshair;

        string TraineeAdvice1;
        string TraineeAdvice2;

        /// <summary>
        /// Wave number from 1 to 5. Draw also uses it to pick a 100-pixel row of the Enemy_Numbers
        /// sheet, so wave 3 reads the source rectangle at y = 200. Clearing both enemies on wave 5
        /// completes the assignment.
        /// </summary>
        int currentlyActiveEnemy = 1;
        /// <summary>
        /// Seconds to wait before the enemies are repositioned while in progress, or before leaving
        /// once completed. It is 30 for the first wave and becomes 3 once recreateEnemy runs after
        /// wave 1.
        /// </summary>
        int holdMe = 30;

        /// <summary>
        /// Whole seconds of total game time. An entryTime of 0 means the timer has not been stamped
        /// yet, so the next Update stamps it.
        /// </summary>
        int elapsedSeconds;
        int entryTime;

        /// <summary>
        /// Set to 15 on detonation, decremented once per Draw call, and zeroed by the hit test on
        /// the next Update.
        /// </summary>
        int holdExplosion;

        /// <summary>
        /// HandleInput sets this to false on every call, so it stays true only after a pause was
        /// requested or the controller was lost.
        /// </summary>
        bool isGamePaused;
        bool controllerInitiated;
        /// <summary>
        /// True while the grenade is in flight; it blocks new throws and delays the hit test until
        /// detonation.
        /// </summary>
        bool grenadeDropped;

        Random random = new Random();
        Vector2 shadowOffset = Vector2.One;
        /// <summary>
        /// Passed to Fire together with a unit heading, so the grenade moves along the agent's
        /// facing.
        /// </summary>
        Vector2 grenadeSpeed = new Vector2(600, 600);
        SpriteBatch spriteBatch;
        GamePadState player1GamePadState;
        GamePadState player1PreviousGamePadState;
        KeyboardState newKeyBoardState;
        PlayerIndex controllingPlayer;
        Viewport vp;
        SpriteFont spriteFont;
        KeyboardState previousKeyboardState;

        ContentManager content;
        float agentOneAngle;
        /// <summary>
        /// Spin angle for the grenade sprite, advanced by 0.1 on each Draw call while the grenade
        /// is in flight.
        /// </summary>
        float grenadeInMotionAngle;
        float desiredAgentOneAngle;

        /// <summary>
        /// The agent moves by ScrollDirection * ScrollSpeed each frame. Speed is zero unless the
        /// left stick is deflected.
        /// </summary>
        Vector2 ScrollSpeed = new Vector2(2, 2);
        Vector2 ScrollDirection = new Vector2(0, 0);

        /// <summary>
        /// Game components rather than screen members, so they update and draw on their own until
        /// removeParticleSystemComponents takes them out.
        /// </summary>
        ExplosionParticleSystem explosion;
        ExplosionSmokeParticleSystem smoke;

        /// <summary>
        /// Particle emission point. It is the explosion sprite's corner plus (215, 200), which
        /// works out to 15 pixels right of the grenade's final position.
        /// </summary>
        Vector2 explosionPosition;
        /// <summary>
        /// Centre of the agent texture, found by integer division. It is used both as the rotation
        /// pivot and to centre the crosshair on Agent_One.Position.
        /// </summary>
        Vector2 agentOrigin;
        /// <summary>
        /// The InitHold fields time the Initialize phase the same way entryTime and holdMe time the
        /// other states. The elapsed time must exceed 1 whole second, so the A press is accepted
        /// only from two second-boundaries after entry.
        /// </summary>
        bool InitHold_timeToMoveOn;
        bool timeToMoveOn;

        int InitHold_entryTime;
        int InitHold_elapsedSeconds;
        int InitHold_holdMe = 1;

        GameState currentGameState;
        #endregion

        /// <summary>
        /// The half-second transitions feed TransitionPosition and TransitionAlpha, which Draw uses
        /// to fade the screen.
        /// </summary>
        public TrainingAcademy_GrenadeTraining()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Emits one burst from each particle system at the given point; it is called once per
        /// detonation.
        /// </summary>
        private void UpdateExplosions(Vector2 facilityPosition)
        {
            explosion.AddParticles(facilityPosition);
            smoke.AddParticles(facilityPosition);
        }

        #region Handling the pausing of the game

        /// <summary>
        /// A pause request pushes the pause menu on top of this screen, which makes it inactive so
        /// that Update skips gameplay until the menu closes.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            isGamePaused = false;

            if (input.PauseGame)
            {
                isGamePaused = true;
                ScreenManager.AddScreen(new PauseMenu_TrainingAcademy());
            }
        }
        #endregion

        /// <summary>
        /// The content manager is created only if absent, and the controlling player is taken from
        /// the first active controller. Sprites centred on screen use (viewport size - texture
        /// size) / 2.
        /// </summary>
        public override void LoadContent()
        {
            #region Initialization

            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            controllingPlayer = ScreenManager.ActiveControllers[0];

            Agent_One = new Sprite();
            BustedLogo = new Sprite();
            Explosion = new Sprite();
            Enemy = new Sprite();
            GhostEnemy1 = new Sprite();
            GhostEnemy2 = new Sprite();

            BackgroundDesertScene1 = new Sprite();
            BackgroundDesertScene1.Scale = 2.0f;

            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1.0f;
            ControllerButtons.LoadContent(content, @"ControllerButtonsTrainingAcademy");

            vp = ScreenManager.GraphicsDevice.Viewport;
            // Resets the game clock's elapsed time so the time spent loading is not counted as one
            // long first frame.
            ScreenManager.Game.ResetElapsedTime();

            spriteBatch = ScreenManager.SpriteBatch;

            // Both particle systems join Game.Components here, so UnloadContent and
            // terminateAssignment must remove them or they outlive the screen.
            explosion = new ExplosionParticleSystem(ScreenManager.Game, 1);
            ScreenManager.Game.Components.Add(explosion);

            smoke = new ExplosionSmokeParticleSystem(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smoke);
            #endregion

            #region Load assets

            Agent_One.LoadContent(content, @"AgentWithinCrosshair");
            Agent_One.Scale = 1.0f;
            Agent_One.Position = new Vector2(vp.TitleSafeArea.Left + 120, vp.TitleSafeArea.Y + 100);
            agentOrigin = new Vector2(Agent_One.mSpriteTexture.Width/2, Agent_One.mSpriteTexture.Height/2);
            Agent1Crosshair = new Sprite();
            Agent1Crosshair.LoadContent(content, @"CrosshairAgentOne");

            SucceededSign = new Sprite();
            SucceededSign.LoadContent(content, @"AssignmentSucceeded");
            SucceededSign.Position = new Vector2((vp.Width - SucceededSign.mSpriteTexture.Width) / 2, (vp.Height - SucceededSign.mSpriteTexture.Height) / 2);
            SucceededSign.Scale = 1.3f; 

            BustedLogo.LoadContent(content, @"AssignmentFailed");
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2, (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);
            BustedLogo.Scale = 1.3f; ;

            // Enemy serves only as the sprite sheet that Draw paints at each ghost's position. The
            // ghosts supply position, visibility and the Size rectangles used for hit tests.
            Enemy.LoadContent(content, @"Enemy_Numbers");
            Enemy.Position = new Vector2(600, 300);
            Enemy.Origin = new Vector2((Enemy.mSpriteTexture.Width / 2), (Enemy.mSpriteTexture.Height / 2));

            GhostEnemy1.LoadContent(content, @"GhostEnemy");
            GhostEnemy1.Position = Enemy.Position;

            GhostEnemy2.LoadContent(content, @"GhostEnemy");
            // Before the first reposition, the second enemy sits 150 pixels below the first.
            GhostEnemy2.Position = GhostEnemy1.Position + new Vector2(0, 150);

            Explosion.LoadContent(content, @"GrenadeExplosion");
            Explosion.Scale = 1.0f;

            BackgroundDesertScene1.LoadContent(content, @"Desert1");
            BackgroundDesertScene1.Position = new Vector2(0, 0);

            grenade = new Fireball();
            grenade.LoadContent(content, @"grenade");

            spriteFont = content.Load<SpriteFont>("Arial");

            InitializeHelp = new Sprite();
            InitializeHelp.Scale = 1.0f;
            InitializeHelp.LoadContent(content, @"InitializeHelp_GrenadeTraining");
            InitializeHelp.Position = new Vector2((vp.Width - InitializeHelp.mSpriteTexture.Width) / 2, (vp.Height - InitializeHelp.mSpriteTexture.Height) / 2);

            // Both enemies stay hidden until the A press moves the state out of Initialize.
            GhostEnemy1.Visible = false;
            GhostEnemy2.Visible = false;

            TraineeAdviceBackground = new Sprite();
            TraineeAdviceBackground.Scale = 1.0f;
            TraineeAdviceBackground.LoadContent(content, @"TraineeAdviceBackground");
            TraineeAdviceBackground.Position = new Vector2(vp.TitleSafeArea.Left + 275, vp.TitleSafeArea.Bottom - 80);

            TraineeAdvice1 = "Grenades are costly to purchase.";
            TraineeAdvice2 = "Use them wisely and only when you can make multiple kills with one.";

            // A full-width strip 60 pixels tall, starting 80 pixels above the bottom of the
            // title-safe area.
            traineeAdviceBgRectangle = new Rectangle (0, vp.TitleSafeArea.Bottom - 80, vp.Width, 60);

            #endregion

        }

        /// <summary>
        /// The particle components are removed before the content is unloaded, because they belong
        /// to the game, not to this screen's content manager.
        /// </summary>
        public override void UnloadContent()
        {
            removeParticleSystemComponents();
            content.Unload();
        }

        /// <summary>
        /// An A press on the controlling pad latches controllerInitiated. Once it is latched, each
        /// call builds a new thumbnail from the signed-in gamer's profile picture, centred
        /// horizontally at the top of the title-safe area. Draw relies on this having run before
        /// the state leaves Initialize.
        /// </summary>
        private void fetchControllingPlayer()
        {
            if (GamePad.GetState(controllingPlayer).Buttons.A == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
            {
                controllerInitiated = true;
            }

            if (controllerInitiated && Gamer.SignedInGamers[controllingPlayer] != null)
            {
                GamerProfile p = (Gamer.SignedInGamers[controllingPlayer]).GetProfile();
                GamerThumbnail = new Sprite();
                GamerThumbnail.Scale = 0.5f;
                GamerThumbnail.mSpriteTexture = p.GamerPicture;
                GamerThumbnail.Position = new Vector2((vp.Width - GamerThumbnail.mSpriteTexture.Width) / 2, vp.TitleSafeArea.Top);

            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update runs first so that IsActive reflects any screen covering this one.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!IsActive)
            {
                // While paused, the previous pad state is kept equal to the current one, so a
                // button held on the pause menu does not count as a new press on return.
                if (isGamePaused && controllerInitiated)
                {
                    player1GamePadState = GamePad.GetState(controllingPlayer);
                    player1PreviousGamePadState = player1GamePadState;
                    return;
                }
            }
            else if (IsActive)
            {
                // A signed-out player ends the screen at once, and the particle systems are
                // removed first.
                if (Gamer.SignedInGamers[controllingPlayer] == null)
                {
                    removeParticleSystemComponents();
                    ExitScreen();
                    return;
                }
                
                newKeyBoardState = Keyboard.GetState();
                player1GamePadState = GamePad.GetState(controllingPlayer);
                // A disconnected pad pauses the game and flags the disconnect on ScreenManager for
                // the pause menu to read.
                if (!player1GamePadState.IsConnected)
                {
                    isGamePaused = true;
                    ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;
                    ScreenManager.AddScreen(new PauseMenu_TrainingAcademy());
                    return;
                }

                if (currentGameState == GameState.Initialize)
                {
                    if (InitHold_entryTime.Equals(0))
                        InitHold_entryTime = (int)gameTime.TotalGameTime.TotalSeconds;

                    InitHold_elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
                    if ((InitHold_elapsedSeconds - InitHold_entryTime) > InitHold_holdMe)
                    {
                        InitHold_timeToMoveOn = true;
                    }

                    // After the hold, the screen polls for the A press every frame. The previous
                    // pad state is synced every frame, and the return keeps gameplay from running
                    // during Initialize.
                    if (InitHold_timeToMoveOn)
                    {
                        fetchControllingPlayer();
                        if (controllerInitiated)
                        {
                            currentGameState = GameState.AssignmentInProgress;
                            GhostEnemy1.Visible = true;
                            GhostEnemy2.Visible = true;
                        }
                        player1PreviousGamePadState = player1GamePadState;
                    }
                    return;
                }
                else if (currentGameState.Equals(GameState.AssignmentCompleted))
                {
                    // entryTime was zeroed on entering this state, so it is stamped here. After
                    // holdMe (3) seconds plus one, the screen ends.
                    if (entryTime.Equals(0))
                        entryTime = (int)gameTime.TotalGameTime.TotalSeconds;

                    elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
                    if ((elapsedSeconds - entryTime) > holdMe)
                    {
                        timeToMoveOn = true;
                    }

                    if (timeToMoveOn)
                        terminateAssignment();
                    return;
                }
                else
                {
                    // If the wave is not cleared within holdMe seconds, the enemies jump to a new
                    // place. For example, wave 1 repositions after more than 30 seconds, and
                    // recreateEnemy restarts the timer by zeroing entryTime.
                    if (entryTime.Equals(0))
                        entryTime = (int)gameTime.TotalGameTime.TotalSeconds;

                    elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
                    if ((elapsedSeconds - entryTime) > holdMe)
                    {
                        recreateEnemy(gameTime);
                    }

                    GhostEnemy1.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    GhostEnemy2.Update(gameTime, Vector2.Zero, Vector2.Zero);

                    Agent_One.Update(gameTime, Vector2.Zero, Vector2.Zero);

                    ScrollSpeed = Vector2.Zero;
                    if (player1GamePadState.ThumbSticks.Left.Y!=0 || player1GamePadState.ThumbSticks.Left.X != 0)
                    {
                        // The agent moves along the stick on screen, with Y flipped. Stick right:
                        // moveAngle = atan2(0, -1) = π, direction (-1, 0), Position -= (-4.5, 0),
                        // so the agent moves right. Stick up: moveAngle = π/2, so Y falls by 4.5
                        // and the agent moves up. The step is 4.5 whatever the deflection.
                        float moveAngle = (float)Math.Atan2(player1GamePadState.ThumbSticks.Left.Y, -player1GamePadState.ThumbSticks.Left.X);
                        // Negating Y turns stick-up into -π/2, which points up in screen
                        // coordinates, where Y grows downward.
                        agentOneAngle = (float)Math.Atan2(-player1GamePadState.ThumbSticks.Left.Y, player1GamePadState.ThumbSticks.Left.X);

                        ScrollSpeed = new Vector2(4.5f, 4.5f);
                        ScrollDirection = new Vector2((float)Math.Cos(moveAngle), (float)Math.Sin(moveAngle));
                        Agent_One.Position -= ScrollDirection * ScrollSpeed;
                        // Position is the sprite centre because drawing uses agentOrigin, so the
                        // centre is clamped to the title-safe area.
                        Agent_One.Position.X = MathHelper.Clamp(Agent_One.Position.X, vp.TitleSafeArea.X, vp.TitleSafeArea.Right);
                        Agent_One.Position.Y = MathHelper.Clamp(Agent_One.Position.Y, vp.TitleSafeArea.Y, vp.TitleSafeArea.Bottom);
                        Agent_One.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    }

                    // Checked after the left stick, so the right stick's facing wins when both
                    // sticks are deflected.
                    if (player1GamePadState.ThumbSticks.Right.Y != 0 || player1GamePadState.ThumbSticks.Right.X != 0 || (player1GamePadState.ThumbSticks.Right.Y != 0 && player1GamePadState.ThumbSticks.Right.X != 0))
                    {
                        agentOneAngle = (float)Math.Atan2(-player1GamePadState.ThumbSticks.Right.Y, player1GamePadState.ThumbSticks.Right.X);
                    }

                    if (!grenadeDropped)
                    {
                        // Holding the button refires as soon as each explosion has been tested,
                        // because there is no edge check.
                        if (holdExplosion <= 0 && (newKeyBoardState.IsKeyDown(Keys.Space) || player1GamePadState.IsButtonDown(Buttons.RightShoulder)))
                        {
                            // The grenade's life is reset before every throw, and its heading is
                            // the unit vector of the agent's current facing.
                            grenadeDropped = true;
                            Vector2 heading = new Vector2((float)Math.Cos(agentOneAngle), (float)Math.Sin(agentOneAngle));
                            grenade._fireBall_Life = 500;
                            grenade.Fire(Agent_One.Position, grenadeSpeed, heading);
                        }
                        else if (holdExplosion > 0)
                        {
                            Explosion.Update(gameTime, Vector2.Zero, Vector2.Zero);
                            int enemiesHit = 0;
                            if (GhostEnemy1.Visible && Explosion.Size.Intersects(GhostEnemy1.Size))
                            {
                                GhostEnemy1.Visible = false;
                                enemiesHit++;
                            }
                            if (GhostEnemy2.Visible && Explosion.Size.Intersects(GhostEnemy2.Size))
                            {
                                GhostEnemy2.Visible = false;
                                enemiesHit++;
                            }

                            // Zeroing here makes the hit test run once per detonation and
                            // re-enables throwing.
                            holdExplosion = 0;

                            if (enemiesHit.Equals(0))
                            {
                                TraineeAdvice1 = "Oops, that would be a really costly mistake in a real mission.";
                                TraineeAdvice2 = string.Empty;
                            }
                            else if (enemiesHit.Equals(1))
                            {
                                TraineeAdvice1 = "Agent, that was an inefficient use of a grenade.";
                                TraineeAdvice2 = string.Empty;
                            }
                            else if (enemiesHit.Equals(2))
                            {
                                TraineeAdvice1 = "Bang on target!";
                                TraineeAdvice2 = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        grenade.Update(gameTime);

                        // On detonation, the explosion sprite's top-left is placed 200 pixels up
                        // and left of the grenade. A grenade at (640, 360) gives a sprite at (440,
                        // 160) and particles at (655, 360).
                        if (!grenade.Visible)
                        {
                            AudioManager.PlaySound(ScreenManager, "explosion2");
                            grenadeDropped = false;
                            // 15 marks the explosion as pending for both the hit test in Update
                            // and the sprite in Draw.
                            holdExplosion = 15;
                            Explosion.Position = new Vector2(grenade.Position.X - 200, grenade.Position.Y - 200);
                            explosionPosition = Explosion.Position + new Vector2(215, 200);
                            UpdateExplosions(explosionPosition);
                        }
                    }

                    // Clearing both enemies advances the wave, or completes the assignment on wave
                    // 5. On completion, entryTime and timeToMoveOn are reset so the Completed
                    // branch starts a fresh wait.
                    if (GhostEnemy1.Visible.Equals(false) && GhostEnemy2.Visible.Equals(false))
                    {
                        if (currentlyActiveEnemy.Equals(5))
                        {
                            currentGameState = GameState.AssignmentCompleted;
                            
                            entryTime = 0;
                            timeToMoveOn = false;
                            return;
                        }
                        else
                        {
                            // The wave number goes up before recreateEnemy runs, so that call
                            // already sees wave 2 or later and lowers holdMe to 3.
                            currentlyActiveEnemy++;
                            GhostEnemy1.Visible = true;
                            GhostEnemy2.Visible = true;
                            recreateEnemy(gameTime);
                        }
                    }

                    // Previous input states are saved only when the in-progress frame runs to the
                    // end.
                    previousKeyboardState = newKeyBoardState;
                    player1PreviousGamePadState = player1GamePadState;
                }
            }

        }

        /// <summary>
        /// The first enemy is placed at random in x from 0 to the viewport width and y from 0 to
        /// the title-safe bottom. The second is placed 150 pixels right if the first has X &lt;
        /// 500, otherwise 150 below if Y &lt; 400, otherwise 150 above. The loop variable overlaps
        /// is true when neither enemy rectangle meets the agent's rectangle.
        /// </summary>
        private void recreateEnemy(GameTime gameTime)
        {
            // Restarts the reposition timer that Update measures against holdMe.
            entryTime = 0;

            if (!currentlyActiveEnemy.Equals(1))
            {
                holdMe = 3;
            }

            bool overlaps = false;
            int iterations = 0;
            while (!overlaps) 
            {
                overlaps = true;
                    
                GhostEnemy1.Position = new Vector2((vp.Width * (float)random.NextDouble()), (vp.TitleSafeArea.Bottom * (float)random.NextDouble()));

                if (GhostEnemy1.Position.X < 500)
                {
                    GhostEnemy2.Position = GhostEnemy1.Position + new Vector2(150, 0);
                }
                else if (GhostEnemy1.Position.Y < 400)
                {
                    GhostEnemy2.Position = GhostEnemy1.Position + new Vector2(0, 150);
                }
                else
                {
                    GhostEnemy2.Position = GhostEnemy1.Position + new Vector2(0, -150);
                }
                // Only the "150 below" case can push the second enemy past the viewport height.
                // The advice text set here stays until another message replaces it.
                if (GhostEnemy2.Position.Y > vp.Height)
                {
                    TraineeAdvice1 = "Enemy soldiers outside visible range cannot be targetted";
                    TraineeAdvice2 = "with a grenade. Shoot them or avoid them.";
                }

                GhostEnemy1.Update(gameTime, Vector2.Zero, Vector2.Zero);
                GhostEnemy2.Update(gameTime, Vector2.Zero, Vector2.Zero);

                //if we don't intersect any more move on... otherwise repeat with a different random position for our enemy
                if (GhostEnemy1.Size.Intersects(Agent_One.Size) || GhostEnemy2.Size.Intersects(Agent_One.Size))
                    overlaps = false;
                    
                // recreating enemy 10 times is enough, let's move on with whatever we have!
                iterations++;
                // After 11 attempts, the last positions are kept even if they still meet the
                // agent.
                if (iterations > 10)
                    return;
            }

        }

        /// <summary>
        /// Draws in back-to-front order: background, enemies, then the grenade or the explosion,
        /// then the agent, text, and state overlays.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();
            BackgroundDesertScene1.Draw(spriteBatch);

            if (GhostEnemy1.Visible)
            {
                // Each enemy uses a 100×100 frame from the row for the current wave, drawn at
                // scale 0.75, so it covers 75×75 pixels from its position.
                spriteBatch.Draw(Enemy.mSpriteTexture, GhostEnemy1.Position,
                new Rectangle(0, (currentlyActiveEnemy-1) * 100, 100, 100), Color.White, 0.0f, Vector2.Zero, 0.75f, SpriteEffects.None, 0.0f);               
            }
            if (GhostEnemy2.Visible)
            {
                spriteBatch.Draw(Enemy.mSpriteTexture, GhostEnemy2.Position,
                new Rectangle(0, (currentlyActiveEnemy-1) * 100, 100, 100), Color.White, 0.0f, Vector2.Zero, 0.75f, SpriteEffects.None, 0.0f);
            }

            if (grenadeDropped)
            {
                // Advances the spin on each Draw call while the grenade flies, and wraps back to 0
                // once the angle passes 359.
                grenadeInMotionAngle += 0.1f;
                if (grenadeInMotionAngle > 359)
                    grenadeInMotionAngle = 0;
                    
                spriteBatch.Draw(grenade.mSpriteTexture, grenade.Position, null, Color.White, grenadeInMotionAngle, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f); 
            }
            else if (holdExplosion > 0)
            {
                // Decrementing here and zeroing in the hit test mean the explosion sprite appears
                // only in Draw calls that come before that next Update.
                Explosion.Draw(spriteBatch);
                holdExplosion--;
            }

            // The crosshair stays unrotated while the agent texture turns with agentOneAngle; both
            // are centred on the agent position.
            spriteBatch.Draw(Agent1Crosshair.mSpriteTexture, Agent_One.Position, null, Color.White, 0f, agentOrigin, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(Agent_One.mSpriteTexture, Agent_One.Position, null, Color.White, agentOneAngle, agentOrigin, 1.0f, SpriteEffects.None, 0.0f);
            
            if (currentGameState.Equals(GameState.Initialize))
                InitializeHelp.Draw(spriteBatch);
            else
            {
                // GamerThumbnail was built by fetchControllingPlayer before the state left
                // Initialize. It is drawn only while the gamer is still signed in.
                if (Gamer.SignedInGamers[controllingPlayer] != null)
                    GamerThumbnail.Draw(spriteBatch);
                spriteBatch.Draw(TraineeAdviceBackground.mSpriteTexture, traineeAdviceBgRectangle, null, Color.White);
                // The two advice lines sit 5 and 25 pixels below the advice sprite's Y, starting
                // at the title-safe left edge.
                spriteBatch.DrawString(spriteFont, TraineeAdvice1, new Vector2(vp.TitleSafeArea.Left, TraineeAdviceBackground.Position.Y + 5), Color.Yellow, 0.0f, Vector2.Zero, 1, SpriteEffects.None, 0.0f);
                spriteBatch.DrawString(spriteFont, TraineeAdvice2, new Vector2(vp.TitleSafeArea.Left, TraineeAdviceBackground.Position.Y + 25), Color.Yellow, 0.0f, Vector2.Zero, 1, SpriteEffects.None, 0.0f);
                        
            }

            if (currentGameState.Equals(GameState.AssignmentCompleted))
            {
                // The success sign ends the batch and returns, so the fade at the end of Draw is
                // skipped in this state.
                SucceededSign.Draw(spriteBatch);
                spriteBatch.End();
                return;

            }
            else if (currentGameState.Equals(GameState.AssignmentInProgress))
            {
                // Two 288×54 button prompts from the rows at y 55 and 271 of the ControllerButtons
                // sheet. Each is drawn at scale 0.65, about 187×35 pixels, placed 100 pixels
                // apart.
                spriteBatch.Draw(ControllerButtons.mSpriteTexture,
                 new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 24),
                 new Rectangle(0, 55, 288, 54), Color.White, 0, Vector2.Zero, .65f, SpriteEffects.None, 0);
                spriteBatch.Draw(ControllerButtons.mSpriteTexture,
                    new Vector2(vp.TitleSafeArea.Left + 100, vp.TitleSafeArea.Bottom - 24),
                    new Rectangle(0, 271, 288, 54), Color.White, 0, Vector2.Zero, .65f, SpriteEffects.None, 0); 
            }

            spriteBatch.End();

            if (TransitionPosition > 0)
            {
                // Fades toward black by 255 - TransitionAlpha while the screen is transitioning on
                // or off.
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        /// <summary>
        /// Returns to wave 1 with the 30-second hold and the opening advice, and puts the agent at
        /// the title-safe left edge, 100 pixels down.
        /// </summary>
        private void restartAssignment()
        {
            currentGameState = GameState.AssignmentInProgress;
            Agent_One.Position = new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Y + 100);

            grenadeDropped = false;
            holdMe = 30;
            currentlyActiveEnemy = 1;

            TraineeAdvice1 = "Grenades are costly to purchase.";
            TraineeAdvice2 = "Use them wisely and only when you can make multiple kills with one.";
        }

        /// <summary>
        /// Takes both particle systems out of Game.Components so they stop updating and drawing
        /// after this screen.
        /// </summary>
        private void removeParticleSystemComponents()
        {
            ScreenManager.Game.Components.Remove(explosion);
            ScreenManager.Game.Components.Remove(smoke);
        }

        /// <summary>
        /// Records GrenadeTraining as the agent's training stage only when the assignment was
        /// completed, then removes the particle systems and exits the screen in either case.
        /// </summary>
        private void terminateAssignment()
        {
            if (currentGameState.Equals(GameState.AssignmentCompleted))
            {
                ScreenManager.AgentTrainingStage = ScreenManager.TraineePhase.GrenadeTraining;
            }
            removeParticleSystemComponents();
            ExitScreen();
        }
    }
}
