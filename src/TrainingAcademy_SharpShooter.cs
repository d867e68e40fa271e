/*
 * Runs a shooting drill: the player moves an agent framed by a crosshair with the left stick, aims
 * with either stick, and fires pooled bullets at one target that is drawn from five frames of a
 * sprite sheet in turn. Update drives a small state machine: Initialize shows help until a short
 * hold passes and A is pressed, AssignmentInProgress handles movement, firing, hit tests and timed
 * enemy relocation, and AssignmentCompleted shows a success sign before the screen exits. Timers
 * count whole seconds of total game time, and a zero entry time means the timer has not started
 * yet. Two particle systems are registered as game components when content loads and are removed
 * again on exit or unload. Draw reads the same state to choose between the help overlay, the
 * advice text and the success sign.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
namespace GameStateManagement
{
    class TrainingAcademy_SharpShooter : GameScreen
    {
        /// <summary>
        /// Update and Draw both branch on this; AssignmentFailed is declared but no shown code
        /// assigns it.
        /// </summary>
        enum GameState
        {
            Initialize,
            AssignmentInProgress,
            AssignmentFailed,
            AssignmentCompleted
        }

        private const float agentTurnSpeed = 0.5f;
        Sprite Agent_One;
        Sprite BackgroundDesertScene1;
        Sprite BustedLogo;
        Sprite ControllerButtons;
        Sprite Enemy;
        Sprite GamerThumbnail;
        Sprite GhostEnemy;
        Sprite InitializeHelp;
        Sprite TraineeAdviceBackground;
        Sprite SucceededSign;
        Sprite Agent1Crosshair;
        Viewport vp;
        Rectangle traineeAdviceBgRectangle = Rectangle.Empty;
        Random random = new Random();
        SpriteFont spriteFont;
        SpriteBatch spriteBatch;
        ContentManager content;
        /// <summary>
        /// One-based index of the current target, from 1 to 5. It picks the 100-pixel-high frame
        /// row in Draw, and a hit on target 5 completes the assignment.
        /// </summary>
        int currentlyActiveEnemy = 1;
        int elapsedSeconds;
        int entryTime;
        /// <summary>
        /// Seconds the target may stay in one place before it is moved. It starts at 30 for the
        /// first target and drops to 3 once recreateEnemy runs with a later target. The completion
        /// sign reuses it for its hold time.
        /// </summary>
        int holdMe = 30;
        int InitHold_entryTime;
        int InitHold_holdMe = 1;
        int InitHold_elapsedSeconds;
        /// <summary>
        /// Counts Update calls, not seconds, since the advice text last changed. After 200 the
        /// sandbag advice replaces whatever is shown.
        /// </summary>
        int previousMessageNowDisplayedForDuration = 0;
        /// <summary>
        /// Updates left before the next shot is allowed. Firing sets it to 10 and each in-progress
        /// Update lowers it by one.
        /// </summary>
        int reloadTime = 0;
        string TraineeAdvice1;
        string TraineeAdvice2;

        bool isGamePaused = false;
        bool controllerInitiated = false;
        bool InitHold_timeToMoveOn = false;
        bool timeToMoveOn = false;

        /// <summary>
        /// Passed to Fireball.Fire together with the unit direction from the agent's angle.
        /// </summary>
        Vector2 agentBulletSpeed = new Vector2(1600, 1600);
        Vector2 ScrollSpeed = new Vector2(2, 2);
        Vector2 ScrollDirection = new Vector2(0, 0);
        /// <summary>
        /// Multiplied by the unit stick direction and a further 1.1 each update, which gives at
        /// most about 4.95 pixels per axis.
        /// </summary>
        Vector2 agentMoveSpeed = new Vector2(4.5f, 4.5f);
        Vector2 agentMoveDirection = new Vector2(0, 0);

        GamePadState player1GamePadState;
        GamePadState player1PreviousGamePadState;
        PlayerIndex controllingPlayer;
        KeyboardState newKeyBoardState;
        KeyboardState previousKeyboardState;
        Vector2 agentOrigin;
        /// <summary>
        /// Nozzle offset from the agent's position before rotation. LoadContent sets it to (32, 0),
        /// so the gun tip lies 32 pixels along the unrotated facing.
        /// </summary>
        Vector2 diffBetweenNozzleAgent;

        /// <summary>
        /// Rotation in radians used for drawing the agent, the bullet direction and the placement
        /// of the nozzle smoke.
        /// </summary>
        float agentOneAngle;
        float desiredAgentOneAngle;

        ExplosionSmokeParticleSystemForFadeOff fadeOffEffect;
        ExplosionSmokeParticleSystemForGunNozzle smokeAfterGunFiring;

        /// <summary>
        /// Fixed pool of four bullets filled in LoadContent. An invisible bullet is free to be
        /// fired again.
        /// </summary>
        List<Fireball> agentOneBullets = new List<Fireball>();

        GameState currentGameState;

        public TrainingAcademy_SharpShooter()
        {
            // Both transitions take half a second. Draw fades the back buffer by TransitionAlpha
            // while TransitionPosition is above zero.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            // Cleared on every input pass, so the flag holds only while the pause input is
            // present. Update reads it when the screen is no longer active.
            isGamePaused = false;
            if (input.PauseGame)
            {
                isGamePaused = true;
                // Stops any rumble before the pause menu covers this screen.
                resetControllerVibration();
                ScreenManager.AddScreen(new PauseMenu_TrainingAcademy());
            }
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Only the first active controller is read for the whole drill, both for input and for
            // the signed-in gamer checks.
            controllingPlayer = ScreenManager.ActiveControllers[0];
            Agent_One = new Sprite();
            BustedLogo = new Sprite();
            Enemy = new Sprite();
            GhostEnemy = new Sprite();
            BackgroundDesertScene1 = new Sprite();
            BackgroundDesertScene1.Scale = 2;
            vp = ScreenManager.GraphicsDevice.Viewport;
            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1;
            ControllerButtons.LoadContent(content,"ControllerButtonsTrainingAcademy");

            ScreenManager.Game.ResetElapsedTime();
            spriteBatch = ScreenManager.SpriteBatch;

            //particle systems
            fadeOffEffect = new ExplosionSmokeParticleSystemForFadeOff(ScreenManager.Game, 2, "SmokeForFadeOff");
            // Components added to the game update and draw on their own, outside this screen's
            // Update and Draw. removeParticleSystemComponents must therefore take them out again
            // when the screen leaves.
            ScreenManager.Game.Components.Add(fadeOffEffect);
            smokeAfterGunFiring = new ExplosionSmokeParticleSystemForGunNozzle(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smokeAfterGunFiring);

            //Load sprites, character ina box, limited view(for aiming)
            Agent_One.LoadContent(content,"AgentWithinCrosshair");
            Agent_One.Position = new Vector2(vp.TitleSafeArea.Left,vp.TitleSafeArea.Y + 100);
            // Center of the agent texture. Draw also uses it as the origin for the crosshair, so
            // both textures are centered on Agent_One.Position.
            agentOrigin = new Vector2(Agent_One.mSpriteTexture.Width / 2, Agent_One.mSpriteTexture.Height / 2);           
            Agent1Crosshair = new Sprite();
            Agent1Crosshair.LoadContent(content, "CrosshairAgentOne");
            // Only the difference matters: the next two lines reduce this to the constant offset
            // (32, 0), whatever the agent's start position is.
            Vector2 nozzlePosition = Agent_One.Position + new Vector2(32, 0);
            diffBetweenNozzleAgent.X = nozzlePosition.X - Agent_One.Position.X;
            diffBetweenNozzleAgent.Y = nozzlePosition.Y - Agent_One.Position.Y;            
            BustedLogo.LoadContent(content,"AssignmentFailed");
            // Centers the texture using its unscaled size, while Scale 1.3 is set afterwards.
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2, (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);
            BustedLogo.Scale = 1.3f;
            Enemy.LoadContent(content,"Enemy_Numbers");
            GhostEnemy.LoadContent(content,"GhostEnemy");
            GhostEnemy.Position = new Vector2(600, 300);
            // Origin at the texture center makes Position the target's center. Both the hit
            // rectangle and the enemy frame drawn in Draw rely on this.
            GhostEnemy.Origin = new Vector2(GhostEnemy.mSpriteTexture.Width / 2, GhostEnemy.mSpriteTexture.Height / 2);
            BackgroundDesertScene1.LoadContent(content,"Desert1");
            BackgroundDesertScene1.Position = new Vector2(0, 0);

            InitializeHelp = new Sprite();
            InitializeHelp.Scale = 1;
            InitializeHelp.LoadContent(content,"InitializeHelp_SharpShooter");
            InitializeHelp.Position = new Vector2((vp.Width - InitializeHelp.mSpriteTexture.Width) / 2, (vp.Height - InitializeHelp.mSpriteTexture.Height) / 2);
            SucceededSign = new Sprite();
            SucceededSign.LoadContent(content,"AssignmentSucceeded");
            SucceededSign.Position = new Vector2((vp.Width - SucceededSign.mSpriteTexture.Width) / 2, (vp.Height - SucceededSign.mSpriteTexture.Height) / 2);
            SucceededSign.Scale = 1.3f;

            TraineeAdviceBackground = new Sprite();
            TraineeAdviceBackground.Scale = 1;
            TraineeAdviceBackground.LoadContent(content,"TraineeAdviceBackground");
            TraineeAdviceBackground.Position = new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 80);
            TraineeAdvice1 = "Swift movement and accurate aim is the key to your success.";
            TraineeAdvice2 = "Go in for the kill.";

            spriteFont = content.Load<SpriteFont>("Arial");

            // A strip across the full viewport width, 60 pixels high, placed 80 pixels above the
            // bottom of the title-safe area. The two advice lines are drawn on it.
            traineeAdviceBgRectangle = new Rectangle(0, vp.TitleSafeArea.Bottom - 80, vp.Width, 60);

            //Fireball generator
            Fireball newInstanceOfFireball;
            // Four identical bullets are built here. ShootFireball picks the first one that is not
            // visible, so at most four can be in flight.
            newInstanceOfFireball = new Fireball();
            newInstanceOfFireball.LoadContent(content,"Bullets");
            agentOneBullets.Add(newInstanceOfFireball);

            newInstanceOfFireball = new Fireball();
            newInstanceOfFireball.LoadContent(content,"Bullets");
            agentOneBullets.Add(newInstanceOfFireball);

            newInstanceOfFireball = new Fireball();
            newInstanceOfFireball.LoadContent(content, "Bullets");
            agentOneBullets.Add(newInstanceOfFireball);
            newInstanceOfFireball = new Fireball();
            newInstanceOfFireball.LoadContent(content,"Bullets");
            agentOneBullets.Add(newInstanceOfFireball);
        }

        public override void UnloadContent()
        {
            // Takes the particle systems out of the game's component list so they stop updating
            // after the screen is gone.
            removeParticleSystemComponents();
            // This releases only what this screen's own content manager loaded.
            content.Unload();
        }

        private void fetchControllingPlayer()
        {
            // This is a check of the button's current state. Once set, controllerInitiated is
            // never cleared in the shown code.
            if (GamePad.GetState(controllingPlayer).Buttons.A == ButtonState.Pressed)
            {
                controllerInitiated = true;
            }

            // A sprite is built from the gamer picture on each call while these conditions hold.
            // Draw shows it whenever a gamer is signed in outside Initialize.
            if (controllerInitiated && Gamer.SignedInGamers[controllingPlayer] != null)
            {
                GamerProfile gamerProf = Gamer.SignedInGamers[controllingPlayer].GetProfile();
                GamerThumbnail = new Sprite();
                GamerThumbnail.Scale = 0.5f;
                GamerThumbnail.mSpriteTexture = gamerProf.GamerPicture;
                GamerThumbnail.Position = new Vector2((vp.Width - GamerThumbnail.mSpriteTexture.Width) / 2, vp.TitleSafeArea.Top);
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            //Pause screen goes to the PauseMenu_TrainingAcademy class screen after pressing Back, so that my screen doesn't vanish instantly after coming back.
            if(!IsActive)
                if (isGamePaused == true && controllerInitiated == true)
                {
                    // Both stored pad states are set to the controller's present state while the
                    // pause menu is on top. Nothing else runs for this screen until it becomes
                    // active again.
                    player1GamePadState = GamePad.GetState(controllingPlayer);
                    player1PreviousGamePadState = player1GamePadState;
                    return;
                }
                else
                    return;

            if (IsActive == true)
            {
                // Signing out of the controlling profile ends the drill at once. The particle
                // components are removed before the exit.
                if (Gamer.SignedInGamers[controllingPlayer] == null)
                {
                    removeParticleSystemComponents();
                    ExitScreen();
                    return;
                }

                newKeyBoardState = Keyboard.GetState();
                player1GamePadState = GamePad.GetState(controllingPlayer);
                // A disconnected pad opens the pause menu with the screen manager's disconnect
                // flag set, and the rest of the update is skipped.
                if (player1GamePadState.IsConnected == false)
                {
                    isGamePaused = true;
                    resetControllerVibration();
                    ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;
                    ScreenManager.AddScreen(new PauseMenu_TrainingAcademy());
                    return;
                }

                //First initializing screen
                if (currentGameState == GameState.Initialize)
                {
                    // Timer start on the first Initialize update. With InitHold_holdMe at 1, a
                    // whole-second difference of 2 is needed, so the help stays up for about two
                    // seconds before A is accepted.
                    if (InitHold_entryTime.Equals(0))
                        InitHold_entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                    InitHold_elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
                    if (InitHold_elapsedSeconds - InitHold_entryTime > InitHold_holdMe)
                        InitHold_timeToMoveOn = true;
                    if (InitHold_timeToMoveOn == true)
                    {
                        // Called on every update after the hold until A is seen. The state changes
                        // in the same update that detects the press.
                        fetchControllingPlayer();
                        if (controllerInitiated == true)
                            currentGameState = GameState.AssignmentInProgress;
                        previousMessageNowDisplayedForDuration = 0;
                        // Stores the current pad state as the previous one before play begins.
                        player1PreviousGamePadState = player1GamePadState;
                    }
                    return;
                }

                //Completion Sign
                if (currentGameState.Equals(GameState.AssignmentCompleted))
                {
                    // The success sign keeps its own start time: the hit on the last target zeroed
                    // entryTime. holdMe is 3 by then, so the screen exits once 4 whole seconds
                    // have passed.
                    if (entryTime.Equals(0))
                        entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                    elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
                    if (elapsedSeconds - entryTime > holdMe)
                        timeToMoveOn = true;
                    if (timeToMoveOn == true)
                        terminateAssignment();
                    return;
                }


                //Game after initializing screen
                if (entryTime.Equals(0))
                    entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;



                // Counts down once per in-progress update and lets UpdateAgentOneFiring fire again
                // when it reaches 0.
                if (reloadTime > 0)
                    reloadTime--;

                //New instance of enemies
                if (elapsedSeconds - entryTime > holdMe)
                {
                    recreateEnemy(gameTime);
                }
                previousMessageNowDisplayedForDuration++;
                // Any event message, such as a hit, is replaced by this advice after 201 updates.
                // The counter is then reset, so the same advice is set again every 201 updates.
                if (previousMessageNowDisplayedForDuration > 200)
                {
                    TraineeAdvice1 = "In a real mission, quickly hiding behind sandbags will help you";
                    TraineeAdvice2 = " from getting shot at.";
                    previousMessageNowDisplayedForDuration = 0;
                }

                GhostEnemy.Update(gameTime, Vector2.Zero, Vector2.Zero);

                Vector2 agentMovebySpeed = new Vector2(0, 0);

                if (player1GamePadState.ThumbSticks.Left.Y != 0 || player1GamePadState.ThumbSticks.Left.X != 0)
                {
                    // The X component is negated and the result is later subtracted from the
                    // position. Stick (1, 0) gives an angle of π and a direction of (-1, 0), so
                    // the speed is (-4.95, 0) and the position moves 4.95 pixels right. Stick (0,
                    // 1) moves the agent up the screen.
                    float moveAngle = (float)Math.Atan2(player1GamePadState.ThumbSticks.Left.Y, -player1GamePadState.ThumbSticks.Left.X);
                    agentMoveDirection = new Vector2((float)Math.Cos(moveAngle), (float)Math.Sin(moveAngle));
                    agentMovebySpeed = agentMoveSpeed * agentMoveDirection * 1.1f;
                    // Screen Y grows downward, so the stick's Y is negated. Pushing up gives -π/2
                    // and the agent faces up. The right stick overrides this below when it is
                    // moved.
                    agentOneAngle = (float)Math.Atan2(-player1GamePadState.ThumbSticks.Left.Y, player1GamePadState.ThumbSticks.Left.X);
                    Agent_One.Position -= agentMovebySpeed;
                    // Keeps the agent's position inside the title-safe area. The clamping is done
                    // on Position, which is the center of the drawn textures.
                    Agent_One.Position.X = MathHelper.Clamp(Agent_One.Position.X, vp.TitleSafeArea.Left, vp.TitleSafeArea.Right);
                    Agent_One.Position.Y = MathHelper.Clamp(Agent_One.Position.Y, vp.TitleSafeArea.Top, vp.TitleSafeArea.Bottom);
                    Agent_One.Update(gameTime, Vector2.Zero, Vector2.Zero);
                }

                if (player1GamePadState.ThumbSticks.Right.Y != 0 || player1GamePadState.ThumbSticks.Right.X != 0)
                {
                    agentOneAngle = (float)Math.Atan2(-player1GamePadState.ThumbSticks.Right.Y, player1GamePadState.ThumbSticks.Right.X);
                }

                // Runs after both sticks are read, so shots use this update's angle.
                UpdateAgentOneFiring(gameTime);

                // The previous states are saved last. The B key test in UpdateAgentOneFiring then
                // fires once per press, not once per held frame.
                previousKeyboardState = newKeyBoardState;
                player1PreviousGamePadState = player1GamePadState;
            }
        }

        private void recreateEnemy(GameTime gameTime)
        {
            // A zero entry time restarts the relocation timer on the next update.
            entryTime = 0;
            // holdMe drops to 3 for every target after the first. Only the first target gets the
            // 30-second hold.
            if(currentlyActiveEnemy != 1)
                holdMe = 3;
            bool notCollided = false;
            int collidedCounter = 0;
            while (notCollided == false)
            {
                notCollided = true;
                // X spans Left to Left + Right - 100 and Y spans Top to Top + Bottom - 50. With
                // Top 72 and Bottom 648, a random value of 0.98 gives Y ≈ 658, which is below the
                // safe area. The next check then changes the advice.
                GhostEnemy.Position = new Vector2(vp.TitleSafeArea.Left + (vp.TitleSafeArea.Right - 100) * (float)random.NextDouble(), vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - 50) * (float)random.NextDouble());
                if (GhostEnemy.Position.Y > vp.TitleSafeArea.Bottom)
                {
                    TraineeAdvice1 = "Enemy soldiers may be outside your visible range.";
                    TraineeAdvice2 = "You can however aim and easily shoot them.";
                    previousMessageNowDisplayedForDuration = 0;
                }
                // A target placed on top of the agent is drawn again. Sprite.Size is used for both
                // sides of the test.
                if (GhostEnemy.Size.Intersects(Agent_One.Size))
                    notCollided = false;
                collidedCounter++;
                // The loop tries at most 11 positions. After that the last one is kept, even if it
                // overlaps the agent.
                if (collidedCounter > 10)
                    break;
            }
        }

        /// <summary>
        /// Agent one firing section.
        /// </summary>
        private void UpdateAgentOneFiring(GameTime theGameTime)
        {
            // Moves the target's texture so that its center is at Position, matching the origin
            // used in Draw. The rectangle that follows is computed from the full GhostEnemy
            // texture.
            Matrix enemy1toWorld = Matrix.CreateTranslation(new Vector3(-GhostEnemy.Origin, 0)) * Matrix.CreateTranslation(new Vector3(GhostEnemy.Position, 0));
            Rectangle enemy1Rectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, GhostEnemy.mSpriteTexture.Width, GhostEnemy.mSpriteTexture.Height), enemy1toWorld);
            foreach (Fireball aBullet in agentOneBullets)
            {
                if (aBullet.Visible == true)
                {
                    aBullet.Update(theGameTime);
                    // Bullet bounds use the bullet's position as the top-left corner and its
                    // texture size.
                    Rectangle fireballRectangle = new Rectangle((int)aBullet.Position.X, (int)aBullet.Position.Y,
                            aBullet.mSpriteTexture.Width, aBullet.mSpriteTexture.Height);
                    if (fireballRectangle.Intersects(enemy1Rectangle))
                    {
                        AudioManager.PlaySound(ScreenManager, "hithard");
                        fadeOffEffect.AddParticles(GhostEnemy.Position);
                        // Hiding the bullet and moving it to the origin returns it to the pool for
                        // ShootFireball.
                        aBullet.Visible = false;
                        aBullet.Position = new Vector2(0, 0);
                        // The fifth hit ends the drill. The return skips the rest of the bullets
                        // and the firing check for this update.
                        if (currentlyActiveEnemy.Equals(5))
                        {
                            currentGameState = GameState.AssignmentCompleted;
                            entryTime = 0;
                            timeToMoveOn = false;
                            return;
                        }
                        else
                        {
                            // The next target advances the frame row in Draw and is moved at once,
                            // which also lowers holdMe to 3.
                            currentlyActiveEnemy++;
                            recreateEnemy(theGameTime);
                            TraineeAdvice1 = "Bulls eye! Good job.";
                            TraineeAdvice2 = "In a real mission, the enemy will shoot back, be prepared.";
                            previousMessageNowDisplayedForDuration = 0;
                        }
                    }
                }
            }

            // The shoulder button is tested as held, so holding it fires every 10 updates as the
            // reload timer allows. The B key fires only on a new press.
            if (player1GamePadState.IsButtonDown(Buttons.RightShoulder) || (newKeyBoardState.IsKeyDown(Keys.B) && previousKeyboardState.IsKeyUp(Keys.B)))
            {
                if (reloadTime.Equals(0))
                {
                    ShootFireball(Agent_One, agentOneAngle);
                    AudioManager.PlaySound(ScreenManager, "GunFiringSound");
                    reloadTime = 10;
                }
            }

        }

        private void ShootFireball(Sprite agent, float agentAngle)
        {
            // Unit vector from the angle. An angle of 0 fires right and π/2 fires down the screen.
            Vector2 fireballDirection = new Vector2((float)Math.Cos(agentAngle), (float)Math.Sin(agentAngle));
            foreach (Fireball bullet in agentOneBullets)
            {
                // Takes the first free bullet from the pool. If all four are in flight no bullet
                // is fired, but the sound and the smoke in UpdateAgentOneFiring and below still
                // happen.
                if (!bullet.Visible)
                {
                    bullet.Fire(agent.Position, agentBulletSpeed, fireballDirection);
                    break;
                }
            }
            UpdateGunFireSmoke();
        }

        /// <summary>
        /// Creates smoke particles system near the tip of the gun nozzle of the agent
        /// </summary>
        private void UpdateGunFireSmoke()
        {
            Vector2 gunNozzlePosition;
            // Rotates the (32, 0) nozzle offset about the agent's position by the current angle,
            // so the smoke appears at the gun tip for any facing.
            gunNozzlePosition = HelperClass.RotatePosDiffAroundCenter(Agent_One.Position, diffBetweenNozzleAgent, agentOneAngle);
            smokeAfterGunFiring.AddParticles(gunNozzlePosition);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();
            BackgroundDesertScene1.Draw(spriteBatch);
            // The target is hidden during the help screen and the success sign.
            if (!currentGameState.Equals(GameState.Initialize) && !currentGameState.Equals(GameState.AssignmentCompleted))
            {
                // Picks frame row currentlyActiveEnemy - 1, each 100 by 100 pixels, and draws it
                // at 0.75 scale around the GhostEnemy origin. Target 3, for example, uses the
                // source at Y 200.
                spriteBatch.Draw(Enemy.mSpriteTexture, GhostEnemy.Position, new Rectangle(0, ((currentlyActiveEnemy - 1) * 100), 100, 100), Color.White, 0f, GhostEnemy.Origin, 0.75f, SpriteEffects.None, 0f);
            }
            foreach (Fireball bullet in agentOneBullets)
            {
                bullet.Draw(spriteBatch);
            }

            if (Agent_One.Visible == true)
            {
                // The crosshair is drawn unrotated and the agent is drawn over it with
                // agentOneAngle. Both use agentOrigin, so they share one center.
                spriteBatch.Draw(Agent1Crosshair.mSpriteTexture, Agent_One.Position, null, Color.White, 0f, agentOrigin, 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(Agent_One.mSpriteTexture, Agent_One.Position, null, Color.White, agentOneAngle, agentOrigin, 1f, SpriteEffects.None, 0);
            }

            if (currentGameState == GameState.Initialize)
            {
                InitializeHelp.Draw(spriteBatch);
            }
            else
            {
                if (Gamer.SignedInGamers[controllingPlayer] != null)
                    GamerThumbnail.Draw(spriteBatch);
                // The advice strip is stretched to traineeAdviceBgRectangle, while the text lines
                // use the sprite's Position for their Y. Both come from the same Bottom - 80.
                spriteBatch.Draw(TraineeAdviceBackground.mSpriteTexture, traineeAdviceBgRectangle, Color.White);
                spriteBatch.DrawString(spriteFont, TraineeAdvice1, new Vector2(vp.TitleSafeArea.Left, TraineeAdviceBackground.Position.Y + 5), Color.Yellow, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                spriteBatch.DrawString(spriteFont, TraineeAdvice2, new Vector2(vp.TitleSafeArea.Left, TraineeAdviceBackground.Position.Y + 25), Color.Yellow, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }

            //Displays game complete sign
            if (currentGameState.Equals(GameState.AssignmentCompleted))
            {
                // Ends the batch early, so the control hints and the transition fade are not drawn
                // while the sign is shown.
                SucceededSign.Draw(spriteBatch);
                spriteBatch.End();
                return;
            }

            if (currentGameState.Equals(GameState.AssignmentInProgress))
            {
                // Three rows of the controls sheet, at Y 55, 162 and 217, each 288 by 54 pixels.
                // At 0.65 scale each shows about 187 by 35 pixels along the bottom of the safe
                // area.
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 23), new Rectangle(0, 55, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 122, vp.TitleSafeArea.Bottom - 24), new Rectangle(0, 162, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 300, vp.TitleSafeArea.Bottom - 25), new Rectangle(0, 217, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
            }

            spriteBatch.End();

            // If the game is transitioning between screens, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        private void resetControllerVibration()
        {
            // Setting both motors to zero stops any rumble for the controlling player.
            GamePad.SetVibration(controllingPlayer, 0f, 0f);
        }

        private void removeParticleSystemComponents()
        {
            ScreenManager.Game.Components.Remove(fadeOffEffect);
            ScreenManager.Game.Components.Remove(smokeAfterGunFiring);
        }

        private void terminateAssignment()
        {
            resetControllerVibration();
            // The training stage is set only when the drill ended in the completed state.
            if (currentGameState.Equals(GameState.AssignmentCompleted))
                ScreenManager.AgentTrainingStage = ScreenManager.TraineePhase.SharpShooter;
            removeParticleSystemComponents();
            ExitScreen();
        }
    }
}
