/*
 * Runs one side-scrolling gunship stage. Each active Update reads the pad and keyboard, drains
 * fuel, and scrolls three looping desert tiles and the ground objects by a shared positionVector.
 * It also steers the drone and the enemy helicopter and moves pooled Fireball bullets, testing
 * them against their targets; Draw then renders that state with fuel, health, score and missile
 * gauges. LoadContent must run before Update or Draw: it creates the sprites, the three bullet
 * pools and four particle systems added to Game.Components, which each exit path removes again
 * through removeParticleSystemComponents. currentGameState decides the flow: OverAndOut freezes
 * play until Y restarts or X asks to abort, and reaching ScreenManager.Stage2Length hands score,
 * missile use and medal flags to ScreenManager before the next screen loads.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;




namespace GameStateManagement
{

    /// <summary>
    /// A GameScreen whose play state is held entirely in instance fields; HandleInput only raises
    /// the pause flag, and all game logic runs inside Update.
    /// </summary>
    internal class GameplayScreen_Simple : GameScreen
    {

        #region Constants

        /// <summary>
        /// Passed to HelperClass.TurnToFace as the turn speed when the ground turret's
        /// spotlightAngle follows the gunship, once per Update while the turret is visible and on
        /// screen.
        /// </summary>
        private const float DEFENCE_TURN_SPEED = 0.025f;
        /// <summary>
        /// Fuel drained per Update; from a full 100 it reaches zero after about 7,700 updates,
        /// roughly 128 seconds at 60 updates per second, and zero fuel ends the mission.
        /// </summary>
        private const float FUEL_BAR_DECREMENT = 0.013f;
        /// <summary>
        /// Starting multiplier for the coast after forward input is released; Update lowers
        /// deccelMeter from it by 0.05 per update, so a coast lasts about 25 updates.
        /// </summary>
        private const float SCROLLSCALE = 1.25f;
        /// <summary>
        /// Gunship X at which forward input stops moving the ship and scrolls the world instead.
        /// The same value 200 is also the score for a facility hit and, divided by 20, the
        /// 10-update gap between shots while fire is held.
        /// </summary>
        private const int SCROLL_STARTPOSITION_X = 200;
        /// <summary>
        /// Upper bound of the random extra distance beyond the right screen edge at which a
        /// vanished ground turret respawns.
        /// </summary>
        private const int GROUNDDEFENCE_GAP = 1500;

        /// <summary>
        /// Drone movement in pixels per Update: the full value while Accosting, a quarter (1.25)
        /// while wandering.
        /// </summary>
        private const float MaxEnemyDroneSpeed = 5.0f;
        private const float EnemyDroneTurnSpeed = 0.1f;
        /// <summary>
        /// With EnemyDroneHysteresis this gives two switch points: the drone wanders once it is
        /// farther than 600 pixels from the gunship and accosts once it is nearer than 400, keeping
        /// its state in between so it does not flicker at a single boundary. The value 500 is also
        /// the facility's starting X.
        /// </summary>
        private const float EnemyDroneEngageDistance = 500f;
        private const float EnemyDroneHysteresis = 100f;

        #endregion

        Sprite HelicopterGunship;
        Sprite Drone;
        Sprite BustedLogo;
        Sprite GroundDefence;
        Sprite Explosion;
        Sprite BackgroundDesertScene1;
        /// <summary>
        /// BackgroundDesertScene12, 23 and 31 are drawn but never moved: Draw places each one 4
        /// pixels left of scene 2, 3 and 1 respectively, beneath the main tiles.
        /// </summary>
        Sprite BackgroundDesertScene12;
        Sprite BackgroundDesertScene23;
        Sprite BackgroundDesertScene31; 
        Sprite BackgroundDesertScene2;
        Sprite BackgroundDesertScene3;


        /// <summary>
        /// Sprite sheet for the facility blast; Draw cuts 92x76 cells from it, picked by
        /// facilityDestructionSpriteXCounter.
        /// </summary>
        Sprite FacilityDestructionSequence; 

        Sprite ChemicalFacility;
        Sprite ChapterName;
        Sprite MissileLogo;
        /// <summary>
        /// Marks where the ground turret was destroyed; it moves to the turret on a hit and is
        /// shifted by positionVector every Update, starting off screen at X -100.
        /// </summary>
        Sprite DestroyedArea;
        Sprite ControllerButtons;
        Sprite EnemyHelicopter;
        /// <summary>
        /// Progress marker slid along JetSliderBase in proportion to currentGamePosition /
        /// Stage2Length.
        /// </summary>
        Sprite JetSlider;
        Sprite JetSliderBase;

        /// <summary>
        /// Set by HandleInput when the pause menu opens, or by Update on controller disconnect;
        /// while the screen is inactive and this is true, Update keeps the previous pad state in
        /// step with the current one.
        /// </summary>
        bool isGamePaused = false;
        bool isControllerVibrating = false;
        /// <summary>
        /// Set by any hit; Draw shows the Explosion sprite for one frame and clears it.
        /// </summary>
        bool registerExplosion = false;   
        /// <summary>
        /// True from the facility's Hit step until the facility respawns; while true, Draw shows a
        /// destruction frame in place of the facility.
        /// </summary>
        bool runDestructionSequence = false;
        /// <summary>
        /// True while the world coasts after forward input is released; see deccelMeter.
        /// </summary>
        bool deccelerateShip = false;
        /// <summary>
        /// Becomes true once ChapterNameDisplayTime seconds have passed since entryTime; Draw then
        /// stops drawing the chapter name.
        /// </summary>
        bool timeToRemoveChapterName = false;

        GamePadState player1GamePadState;
        /// <summary>
        /// Previous pad and keyboard states are stored at the end of each active Update, so Y and X
        /// on the game-over screen act once per press instead of on every frame they are held.
        /// </summary>
        GamePadState player1PreviousGamePadState;
        KeyboardState newKeyBoardState;
        KeyboardState previousKeyboardState;
        /// <summary>
        /// Taken from ScreenManager.ActiveControllers[0] in LoadContent; every pad read and
        /// vibration call uses this player.
        /// </summary>
        PlayerIndex controllingPlayer;
        Viewport vp;
        SpriteBatch spriteBatch;
        MessageBoxScreen confirmAbortMessageBox;
        Texture2D fuelBar;
        SpriteFont spriteFont;

        /// <summary>
        /// A per-screen ContentManager, so UnloadContent releases only this screen's assets.
        /// </summary>
        ContentManager content;

        /// <summary>
        /// Fixed seed: every new screen produces the same sequence of spawn positions and wander
        /// jitter.
        /// </summary>
        Random random = new Random(55);
        /// <summary>
        /// Multiplied component-wise by ScrollSpeed and the frame time: (-1,0) * (300,0) * dt =
        /// (-300 dt, 0), about -5 pixels per update at 1/60 s.
        /// </summary>
        Vector2 ScrollDirection = new Vector2(-1, 0);
        Vector2 ScrollSpeed = new Vector2(300, 0);

        /// <summary>
        /// Extra Y offset for the missile counter: 0 while the control hints show, 25 once they are
        /// gone, and back to 0 on game over.
        /// </summary>
        int counterOffset = 0;
        /// <summary>
        /// The real score, clamped to 0..100000 each Update; player1PointsRunning is the displayed
        /// value and steps one point per Update toward it, so a 300-point drone kill takes 300
        /// updates to tally.
        /// </summary>
        int player1Points;
        int player1PointsRunning;        
        /// <summary>
        /// Missiles left. It starts at 125, and moveOnToNextScreen reports 125 minus this as used,
        /// so both numbers must change together.
        /// </summary>
        int JetMissileCount;
        /// <summary>
        /// Left edge of the gauges, half the HealthBar texture width in from the title-safe right
        /// edge; the Fuel and Health labels sit 60 pixels further left.
        /// </summary>
        int TopRightGuage_XPosition;
        int TopRightGuagePrompt_XPosition;
        /// <summary>
        /// Counts updates since the last shot while the fire input is held; see
        /// UpdateHelicopterFire.
        /// </summary>
        int JetMissileCounter;
        /// <summary>
        /// This Update's scroll step. It is zero when neither scrolling nor coasting runs, which
        /// also skips the background wrap test.
        /// </summary>
        Vector2 positionVector;

        /// <summary>
        /// Each gauge is drawn from the same texture as a gray full-width strip, a colored strip
        /// scaled by its level, and a white full-width strip, using source rows 45 and 0.
        /// </summary>
        Rectangle fuelBarDestinationRect;
        Rectangle fuelBarSourceRectGray;
        Rectangle fuelBarSourceRectWhite;
        Rectangle healthBarDestinationRect;

        /// <summary>
        /// Enemy helicopter animation: frame 1 or 2 of the 77-pixel-wide cells, toggled by Draw on
        /// every sixth draw through helicopterWingsSwitch.
        /// </summary>
        int helicopterWingsToDisplay = 1;
        int helicopterWingsSwitch = 1;
        /// <summary>
        /// Updates left before an active vibration is stopped; resetControllerVibration sets it
        /// back to 10.
        /// </summary>
        int vibrationCounter = 10;
        /// <summary>
        /// Centre of the Artillery texture; used as the draw origin of both the turret and
        /// DestroyedArea.
        /// </summary>
        Vector2 GroundDefenceOrigin = Vector2.Zero ;
        /// <summary>
        /// Per-update movement of the enemy helicopter; it is not shifted by the scroll.
        /// </summary>
        Vector2 EnemyHelicopterVelocity = new Vector2(-2, 0) ; 

        /// <summary>
        /// facilityDestructionLocalCounter counts switch passes, and every second pass advances
        /// facilityDestructionSpriteXCounter, the frame index.
        /// </summary>
        int facilityDestructionLocalCounter = 0;
        int facilityDestructionSpriteXCounter = 0;
        /// <summary>
        /// Fuel and health run from 0 to 100 and set the fill width of their bars; at or below the
        /// alert levels of 30 the bar turns red.
        /// </summary>
        float currentFuelLevel = 100.0f;
        float currentHealthLevel = 100.0f;
        float fuelBarAlertLevel =30.0f;
        float healthBarAlertLevel = 30.0f;   
        /// <summary>
        /// Current coast multiplier; reset to SCROLLSCALE whenever forward scrolling runs or a
        /// coast ends.
        /// </summary>
        float deccelMeter = GameplayScreen_Simple.SCROLLSCALE;
        /// <summary>
        /// Stage progress: +0.01 per Update of forward movement or coasting. The stage completes at
        /// ScreenManager.Stage2Length, and ground missile speed switches at Stage1Length.
        /// </summary>
        float currentGamePosition;
        /// <summary>
        /// The enemy helicopter counts as escaped once its X drops below a point 50 pixels left of
        /// the viewport X.
        /// </summary>
        float helicopterRespawnXPosition;

        Color fuelBarColor = Color.LightGreen;
        Color healthBarColor = Color.LightGreen;

        /// <summary>
        /// Ground turret aim angle, turned toward the gunship and used as the launch direction
        /// (cos, sin) of ground missiles.
        /// </summary>
        float spotlightAngle = 0;           

        /// <summary>
        /// Drone behaviour, switched in UpdateDrone by distance to the gunship with hysteresis.
        /// </summary>
        enum DroneAIState
        {
            Accosting,
            Wander
        }       
                 
        DroneAIState enemyDroneState = DroneAIState.Wander;
                
        /// <summary>
        /// The drone's logical position; Drone.Position is copied from it each Update for drawing
        /// and hit tests.
        /// </summary>
        Vector2 enemyDronePosition;
        float enemyDroneOrientation = 0;
        /// <summary>
        /// Starts at zero and is jittered and normalised on each Wander call.
        /// </summary>
        Vector2 enemyDroneWanderDirection;
        /// <summary>
        /// Set when a ship bullet hits the drone. The next Update respawns the drone off screen and
        /// clears the flag; while it is true, Draw hides the drone and its bullet.
        /// </summary>
        bool disabledDrone = false;        

        /// <summary>
        /// MissionInProgress runs the full Update, OverAndOut only waits for restart or abort, and
        /// StageCompleted is set just before the next screen loads.
        /// </summary>
        enum GameState
        {
            MissionInProgress,
            OverAndOut,
            StageCompleted
        }

        GameState currentGameState;

        /// <summary>
        /// Facility hit cycle, advanced only inside UpdateHelicopterFire's bullet loop. A hit moves
        /// it from Visible to Hit, then to DestructionSequence, and after four frame steps to
        /// Disabled; it returns to Visible when the facility scrolls off and respawns.
        /// </summary>
        enum NuclearFacilityState
        {
            Disabled,
            Visible,
            Hit,
            DestructionSequence
        }

        NuclearFacilityState currentNuclearFacilityState;
       
        /// <summary>
        /// Offset (1,1) of the black copy drawn under the score and missile count text.
        /// </summary>
        Vector2 shadowOffset = Vector2.One;
        /// <summary>
        /// Fixed bullet pools reused by toggling Visible: five ship bullets, one drone bullet and
        /// two ground missiles, all filled in LoadContent.
        /// </summary>
        List<Fireball> shipBullets = new List<Fireball>();
        List<Fireball> droneBullets = new List<Fireball>();
        List<Fireball> groundDefenceBullets = new List<Fireball>();
        ExplosionParticleSystem explosion;
        ExplosionSmokeParticleSystem smoke;
        ExplosionSmokeParticleSystemForFadeOff fadeOffEffect;
        ExplosionSmokeParticleSystemForFadeOff fadeOffEffectDrone;
        /// <summary>
        /// Facility position offset by (25,10), where explosion particles start on a facility hit.
        /// </summary>
        Vector2 explosionPosition; 

        /// <summary>
        /// Whole seconds of TotalGameTime when the chapter name timer starts; 0 means the time has
        /// not yet been captured.
        /// </summary>
        int entryTime = 0;
        int elapsedSeconds2 = 0;        
        /// <summary>
        /// Countdown, in ground-missile checks, between launches; reset from
        /// ScreenManager.GroundDefenceMissileRespawnInterval after each launch.
        /// </summary>
        int groundDefenceMissileRespawnInterval;

        /// <summary>
        /// Medal flags, all true at start and on restart. aceCombatant clears if the enemy
        /// helicopter escapes, terminator if the facility scrolls off unhit, and totalWipeOut on
        /// either of those or on an escaped ground turret.
        /// </summary>
        bool aceCombatant = true;
        bool terminator = true;
        bool totalWipeOut = true;
                

        /// <summary>
        /// Only sets half-second fade transitions; all content and state setup happens in
        /// LoadContent.
        /// </summary>
        public GameplayScreen_Simple()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Handles only the pause action; movement, firing and game-over keys are polled directly
        /// in Update.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Cleared on every input pass, so the flag stays true only from the pass that opened
            // the pause menu until input is handled again.
            isGamePaused = false;

            if (input.PauseGame)
            {
                isGamePaused = true;
                resetControllerVibration();
                ScreenManager.AddScreen(new PauseMenu());
            }            
                        
        }        

        /// <summary>
        /// Restarts the shared explosion offset at zero and spawns particles at the given point.
        /// CommonVariables.ExplosionPosition is then shifted by positionVector in each scrolling
        /// Update, so it holds the scroll made since this call.
        /// </summary>
        private void UpdateExplosions(Vector2 facilityPosition)
        {
            CommonVariables.ExplosionPosition = Vector2.Zero;
            explosion.AddParticles(facilityPosition);                           
        }
                

        /// <summary>
        /// Builds everything Update and Draw read: particle components, bullet pools, sprites and
        /// their positions, gauge rectangles and the starting score. It reads ScreenManager
        /// throughout, so it must run after the screen has been added to a manager.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            controllingPlayer = ScreenManager.ActiveControllers[0];

            ScreenManager.TellAFriendThisMessage = "Hey, check out this awesome shooter game 'Kapture' on the Indie games channel.";
            // Each particle system is added to Game.Components so the game updates it;
            // removeParticleSystemComponents must take all four out when the screen ends.
            explosion = new ExplosionParticleSystem(ScreenManager.Game, 1);
            this.ScreenManager.Game.Components.Add(explosion);

            smoke = new ExplosionSmokeParticleSystem(ScreenManager.Game, 2);
            this.ScreenManager.Game.Components.Add(smoke);

            fadeOffEffect = new ExplosionSmokeParticleSystemForFadeOff(ScreenManager.Game, 2, "SmokeForFadeOff");
            this.ScreenManager.Game.Components.Add(fadeOffEffect);

            fadeOffEffectDrone = new ExplosionSmokeParticleSystemForFadeOff(ScreenManager.Game, 2, "SmokeForDroneFadeOff");
            this.ScreenManager.Game.Components.Add(fadeOffEffectDrone);

            JetMissileCount = 125;

            // In trial mode the well-trained medal is set only when AgentTrainingStage equals
            // CarDriving and is otherwise left unchanged; in the full game it is copied from the
            // leader profile.
            if (Guide.IsTrialMode == true)
            {
                if (ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.CarDriving))
                {
                    ScreenManager.LeaderMissionStats.Medal51_WellTrained = true;
                }

            }
            else
            {
                ScreenManager.LeaderMissionStats.Medal51_WellTrained = ScreenManager.LeaderProfile.Medal51_WellTrained;
                
            }

            // The mission grant is the starting score, and restartGame resets the score to it
            // again.
            player1Points = this.ScreenManager.MissionGrant;
            player1PointsRunning = player1Points;

            vp = this.ScreenManager.GraphicsDevice.Viewport;
            
            HelicopterGunship = new Sprite();
            
            Drone = new Sprite();
            BustedLogo = new Sprite();
            Explosion = new Sprite();
            GroundDefence = new Sprite();

            BackgroundDesertScene1 = new Sprite();
            BackgroundDesertScene1.Scale = 1.0f;
            
            BackgroundDesertScene12 = new Sprite(); 
            BackgroundDesertScene12.Scale = 1.0f;
            


            BackgroundDesertScene23 = new Sprite();
            BackgroundDesertScene23.Scale = 1.0f;

            BackgroundDesertScene31 = new Sprite(); 
            BackgroundDesertScene31.Scale = 1.0f;

            BackgroundDesertScene2 = new Sprite();
            BackgroundDesertScene2.Scale = 1.0f;

            BackgroundDesertScene3 = new Sprite();
            BackgroundDesertScene3.Scale = 1.0f;

          


            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1.0f;
            ControllerButtons.LoadContent(this.content, "ControllerButtons1");

            DestroyedArea = new Sprite();
            DestroyedArea.Scale = 1.0f;
            DestroyedArea.LoadContent(this.content, "DestroyedArea");
            // Starts off screen to the left until a turret is destroyed.
            DestroyedArea.Position = new Vector2(-100, 0);


            // The drone starts with X in [vp.Width, 2 * vp.Width), between one and two screen
            // widths from the left edge, so it enters from the right.
            enemyDronePosition = new Vector2(vp.Width + (float)(vp.Width * random.NextDouble()),
                                                      vp.TitleSafeArea.Top + (vp.Height * (float)random.NextDouble()));

            currentGameState = GameState.MissionInProgress;
            currentNuclearFacilityState = NuclearFacilityState.Visible;


            // One drone bullet with a life of 800, two ground missiles and five ship bullets.
            // Shots only reuse invisible entries, so these counts cap how many of each can be in
            // flight.
            Fireball theTemporaryFire1 = new Fireball();
            theTemporaryFire1.LoadContent(content, "EnemyDroneFire");
            theTemporaryFire1._fireBall_Life = 800;
            droneBullets.Add(theTemporaryFire1);

            Fireball _temporaryDefenceFire1 = new Fireball();
            _temporaryDefenceFire1.LoadContent(content, "EnemyFire");

            Fireball _temporaryDefenceFire2 = new Fireball();
            _temporaryDefenceFire2.LoadContent(content, "EnemyFire");

            groundDefenceBullets.Add(_temporaryDefenceFire1);
            groundDefenceBullets.Add(_temporaryDefenceFire2);

            Fireball _temporaryFire1 = new Fireball();
            _temporaryFire1.LoadContent(content, "Firepower");
            // Untagged bullets are drawn; tagging hides a bullet that has hit the facility.
            _temporaryFire1.tagged = false;
            shipBullets.Add(_temporaryFire1);
            
            Fireball _temporaryFire2 = new Fireball();
            _temporaryFire2.LoadContent(content, "Firepower");
            _temporaryFire2.tagged = false;
            shipBullets.Add(_temporaryFire2);

            Fireball _temporaryFire3 = new Fireball();
            _temporaryFire3.LoadContent(content, "Firepower");
            _temporaryFire3.tagged = false;
            shipBullets.Add(_temporaryFire3);

            Fireball _temporaryFire4 = new Fireball();
            _temporaryFire4.LoadContent(content, "Firepower");
            _temporaryFire4.tagged = false;
            shipBullets.Add(_temporaryFire4);

            Fireball _temporaryFire5 = new Fireball();
            _temporaryFire5.LoadContent(content, "Firepower");
            _temporaryFire5.tagged = false;
            shipBullets.Add(_temporaryFire5);

            // Tells the game loop that a long load has just happened, so the first Update does not
            // try to catch up on the elapsed time.
            ScreenManager.Game.ResetElapsedTime(); 

            spriteBatch = ScreenManager.SpriteBatch;

            fuelBar = content.Load<Texture2D>("HealthBar");

            HelicopterGunship.LoadContent(content, "NewJet");
            // Same start as in restartGame; X 125 is left of SCROLL_STARTPOSITION_X, so the ship
            // flies forward on its own before the world starts to scroll.
            HelicopterGunship.Position = new Vector2(125, 245);

            Drone.LoadContent(content, "BlackBird");
            Drone.Scale = 1.0f;
            // Centred origin; UpdateHelicopterFire offsets the drone's hit box by the same origin.
            Drone.Origin = new Vector2(Drone.mSpriteTexture.Width / 2,
                                       Drone.mSpriteTexture.Height / 2);

            BustedLogo.LoadContent(content, "Busted");
            // Centres the game-over logo on the viewport using its unscaled size, then scales it
            // by 1.3.
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2,
                                                (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);

            BustedLogo.Scale = 1.3f;

            GroundDefence.LoadContent(content, "Artillery");

            // The turret starts with X in [vp.Width, 2 * vp.Width) and Y at least 50 pixels above
            // the title-safe bottom.
            GroundDefence.Position = new Vector2(vp.Width + (float)(vp.Width * random.NextDouble()),
                                       vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());
        
            GroundDefenceOrigin = new Vector2(GroundDefence.mSpriteTexture.Width / 2,
                                              GroundDefence.mSpriteTexture.Height / 2);


            ChemicalFacility = new Sprite();
            ChemicalFacility.LoadContent(content, "ChemicalFacility");
            // Starts at X 500 (EnemyDroneEngageDistance), Y 400.
            ChemicalFacility.Position = new Vector2(GameplayScreen_Simple.EnemyDroneEngageDistance, 400);
            ChemicalFacility.Scale = 1.0f;

            FacilityDestructionSequence = new Sprite();
            FacilityDestructionSequence.LoadContent(content, "FacilityDestructionSequence");
            FacilityDestructionSequence.Scale = 1.0f;


            Explosion.LoadContent(content, "ShipExplosion");

            BackgroundDesertScene1.LoadContent(content, "DesertSands1");
            BackgroundDesertScene1.Position = new Vector2(0, 0);

            BackgroundDesertScene12.LoadContent(content, "DesertSands12");
            BackgroundDesertScene12.Position = new Vector2(0, 0);

            BackgroundDesertScene23.LoadContent(content, "DesertSands23");
            BackgroundDesertScene23.Position = new Vector2(0, 0);

            BackgroundDesertScene31.LoadContent(content, "DesertSands31");
            BackgroundDesertScene31.Position = new Vector2(0, 0);

            BackgroundDesertScene2.LoadContent(content, "DesertSands2");
            // Tiles 1, 2 and 3 are laid edge to edge from X 0; Update keeps that chain by moving
            // whichever tile leaves the screen to the end of its neighbour.
            BackgroundDesertScene2.Position = new Vector2(BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width,0);

            BackgroundDesertScene3.LoadContent(content, "DesertSands3");
            BackgroundDesertScene3.Position = new Vector2(BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width, 0);
           
            ChapterName = new Sprite();
            ChapterName.Scale = 1.0f;
            ChapterName.LoadContent(content, "ChapterNames");
            ChapterName.Position = new Vector2((vp.Width - ChapterName.mSpriteTexture.Width) / 2,
                                                ((vp.Height-100) / 2));

            EnemyHelicopter = new Sprite();
            EnemyHelicopter.Scale = 1.0f;

            EnemyHelicopter.LoadContent(content, "EnemyHelicopter2");
            // The first helicopter enters from 500 pixels beyond the right edge at the top of the
            // safe area; later ones respawn at random in UpdateEnemyHelicopters.
            EnemyHelicopter.Position = new Vector2(vp.Width + 500, vp.TitleSafeArea.Top);
            EnemyHelicopter.Origin = new Vector2(EnemyHelicopter.mSpriteTexture.Width/4, EnemyHelicopter.mSpriteTexture.Height/2) ;
            helicopterRespawnXPosition = (vp.X - 50);

            MissileLogo = new Sprite();
            MissileLogo.Scale = 1.0f;
            MissileLogo.LoadContent(content, "Missile");
            MissileLogo.Position = new Vector2(vp.TitleSafeArea.Left + 10,
                                                vp.TitleSafeArea.Bottom - 50);

            JetSliderBase = new Sprite();
            JetSliderBase.Scale = 1.0f;
            JetSliderBase.LoadContent(content, "SliderBase");           
            // Slider track centred horizontally, 8 pixels below the safe top; the slider rides on
            // its Y.
            JetSliderBase.Position = new Vector2(((vp.Width - JetSliderBase.mSpriteTexture.Width) / 2), (vp.TitleSafeArea.Top + 8)); 
            
            JetSlider = new Sprite();
            JetSlider.Scale = 1.0f;
            JetSlider.LoadContent(content, "JetSlider");            
            JetSlider.Origin = new Vector2(JetSlider.mSpriteTexture.Width/2, JetSlider.mSpriteTexture.Height/2); 
            JetSlider.Position = new Vector2(vp.TitleSafeArea.Left, JetSliderBase.Position.Y);
            
            spriteFont = content.Load<SpriteFont>("Arial");
            TopRightGuage_XPosition = vp.TitleSafeArea.Right - (fuelBar.Width / 2);
            TopRightGuagePrompt_XPosition = TopRightGuage_XPosition - 60;                      

            player1PointsRunning = player1Points;            

            // Sets the same presence mode and value on each signed-in gamer.
            foreach (SignedInGamer s in Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers)
            {
                s.Presence.PresenceMode = (GamerPresenceMode)41;
                s.Presence.PresenceValue = 1;
            }

            // Bars are half the texture width and 10 pixels tall; the health bar sits 15 pixels
            // below the fuel bar.
            fuelBarDestinationRect = new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top, fuelBar.Width / 2, 10);
            fuelBarSourceRectGray = new Rectangle(0, 45, fuelBar.Width / 2, 10);
            fuelBarSourceRectWhite = new Rectangle(0, 0, fuelBar.Width / 2, 10);
            healthBarDestinationRect = new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 15, fuelBar.Width / 2, 10);

            AudioManager.PlayMusic(this.ScreenManager, "engine_2");
        }


        /// <summary>
        /// Takes the four particle components out of Game.Components, then releases this screen's
        /// content.
        /// </summary>
        public override void UnloadContent()
        {
            removeParticleSystemComponents();
            content.Unload();
        }


        /// <summary>
        /// Abort path: outside trial mode it records the abort in the profile, then clears stage
        /// statistics, stops vibration, particles and looping sounds, and loads the main menu.
        /// </summary>
        void ConfirmAbortMessageBoxAccepted(object sender, EventArgs e)
        {
            if (Guide.IsTrialMode == false)
            {
                ScreenManager.UpdateProfile(ScreenManager.MissionStatus.MissionAborted);
            }

            ScreenManager.ClearCurrentStageStatistics();
            resetControllerVibration();
            removeParticleSystemComponents();
            AudioManager.EngineSound.Pause();
            AudioManager.PauseMusic("Copter");
            LoadingScreen.Load(ScreenManager, false, new MainMenu());

        }


        /// <summary>
        /// Closes the confirmation box and leaves the game-over state as it was.
        /// </summary>
        void ConfirmMessageBoxCancelled(object sender, EventArgs e)
        {
            ScreenManager.RemoveScreen(confirmAbortMessageBox);
        }



        /// <summary>
        /// Order per active Update: game-over handling with early return; sign-out and disconnect
        /// checks; fuel, vibration and chapter timers; scroll; facility respawn; ship movement;
        /// turret and its missiles; drone; ship bullets; drone bullet; enemy helicopter; score;
        /// stage-end test. Later steps read the positions that earlier steps have just moved.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // While the screen is covered and the game is paused, the current pad state is copied
            // into the previous one, so a button held while leaving the pause menu is not read as
            // a fresh press.
            if (!IsActive)
            {
                if (isGamePaused == true)
                {
                    player1GamePadState = GamePad.GetState(controllingPlayer);
                    player1PreviousGamePadState = player1GamePadState;
                }
                
            }

            else if (IsActive)
            {
                newKeyBoardState = Keyboard.GetState();
                

                player1GamePadState = GamePad.GetState(controllingPlayer);

                // On game over only edge-triggered Y (restart) and X (abort prompt) are read; the
                // input states are then stored and the rest of Update is skipped, which freezes
                // the world.
                if (currentGameState == GameState.OverAndOut)
                {
                    if ((player1GamePadState.IsButtonDown(Buttons.Y) && player1PreviousGamePadState.IsButtonUp(Buttons.Y))
                        || ((newKeyBoardState.IsKeyDown(Keys.Y) && previousKeyboardState.IsKeyUp(Keys.Y))))
                    {
                        restartGame();
                    }

                    else if ((player1GamePadState.IsButtonDown(Buttons.X) && player1PreviousGamePadState.IsButtonUp(Buttons.X))
                        || ((newKeyBoardState.IsKeyDown(Keys.X) && previousKeyboardState.IsKeyUp(Keys.X))))
                    {
                        AudioManager.PlaySound(this.ScreenManager, "Error");
                        confirmAbortMessageBox = new MessageBoxScreen("Are you sure you want to abort this mission?");
                        confirmAbortMessageBox.Accepted += ConfirmAbortMessageBoxAccepted;
                        confirmAbortMessageBox.Cancelled += ConfirmMessageBoxCancelled;
                        resetControllerVibration();
                        ScreenManager.AddScreen(confirmAbortMessageBox);
                    }

                    if (isControllerVibrating == true)
                    {
                        resetControllerVibration();                        
                    }

                    previousKeyboardState = newKeyBoardState;
                    player1PreviousGamePadState = player1GamePadState;
                    return;
                }


                /*---------------------------if signedinplayer is null, go to MainMenu--------------*/
                if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]] == null)
                {
                    // No signed-in gamer on the controlling pad: stop vibration, particles and
                    // sounds, set ThrownoutBecauseOfSignOut, and go back to the main menu.
                    resetControllerVibration();
                    removeParticleSystemComponents();
                    ScreenManager.ThrownoutBecauseOfSignOut = true;
                    AudioManager.EngineSound.Pause();
                    AudioManager.PauseMusic("Copter");
                    LoadingScreen.Load(ScreenManager, false, new MainMenu());
                }

                /*- on disconnection of the controller, game pauses and notify of same and instruct to  put the controller back in----*/
                else if (player1GamePadState.IsConnected == false)
                {
                    isGamePaused = true;
                    resetControllerVibration();
                    ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;
                    ScreenManager.AddScreen(new PauseMenu());

                }

                else
                {                    
                    
                    // Fuel drains on every active in-play Update, whether or not the ship moves.
                    currentFuelLevel -= GameplayScreen_Simple.FUEL_BAR_DECREMENT;
                    if (currentFuelLevel <= fuelBarAlertLevel)
                    {
                        fuelBarColor = Color.Red;
                        // The clamp runs only once the level is at or below the alert level, and
                        // keeps it from going below 0; the game-over test further down checks for
                        // 0.
                        currentFuelLevel = MathHelper.Clamp(currentFuelLevel, 0f, 100f);
                    }
                    
                    
                    /*--------------Stop Vibration if VibrationCounter reaches 0-----------*/
                    if (isControllerVibrating == true)
                    {
                        // Counts down the 10 updates that follow the hit that started vibration.
                        vibrationCounter -= 1;
                        if (vibrationCounter.Equals(0))
                        {
                            resetControllerVibration();                            
                        }
                    }

                    if(timeToRemoveChapterName==false)
                    {                        

                        // TotalGameTime in whole seconds. A reading of 0 leaves entryTime unset,
                        // so it is read again on the next Update. Example: with entry 12 and
                        // ChapterNameDisplayTime 3, the name goes when the clock reads 16, since
                        // 16 - 12 = 4 > 3.
                        if(entryTime.Equals(0))
                            entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                        
                        elapsedSeconds2 = (int)gameTime.TotalGameTime.TotalSeconds;

                        if (elapsedSeconds2 - entryTime > ScreenManager.ChapterNameDisplayTime)
                        {
                            timeToRemoveChapterName = true;
                        }
                        
                    }
                    

                    // Example: with a 400-pixel base, Stage2Length 50 and currentGamePosition 25,
                    // the slider sits 200 pixels right of the base's left edge.
                    JetSlider.Position.X = JetSliderBase.Position.X + (JetSliderBase.mSpriteTexture.Width * currentGamePosition / ScreenManager.Stage2Length);// (relative distance travelled) / (total distance of stage)

                    // Reset each Update; it stays zero unless forward scrolling or coasting runs,
                    // which keeps DestroyedArea still and skips the wrap test.
                    positionVector = new Vector2(0f, 0f); 

                    GroundDefence.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    // Forward input scrolls the world only once the ship has reached X 200; before
                    // that, the ship itself moves right further down.
                    if (HelicopterGunship.Position.X >= SCROLL_STARTPOSITION_X &&
                        (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight) == true || newKeyBoardState.IsKeyDown(Keys.Right)))
                    {
                        // At 1/60 s this is (-5, 0). The tiles, the explosion offset, the facility
                        // and a visible turret all move by it; the drone and the enemy helicopter
                        // do not.
                        positionVector = ScrollDirection * ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

                        BackgroundDesertScene1.Position += positionVector;
                        BackgroundDesertScene2.Position += positionVector;
                        BackgroundDesertScene3.Position += positionVector;

                        CommonVariables.ExplosionPosition += positionVector;

                        if (GroundDefence.Visible == true)
                        {
                            // A hidden turret is not moved, since it gets a fresh position when it
                            // respawns.
                            GroundDefence.Position += positionVector;
                        }

                        ChemicalFacility.Position += positionVector;

                        //hack to keep the scrolling cruise
                        deccelerateShip = true;
                        // Holding forward keeps the coast armed at the full multiplier, so
                        // releasing the input always starts a coast at 1.25.
                        deccelMeter = GameplayScreen_Simple.SCROLLSCALE;
                        this.currentGamePosition += 0.01f;
                    }
                    else if (deccelerateShip == true)
                    {
                        deccelerateShip = true;
                        // Coast step: the multiplier falls by 0.05 per Update, so at 1/60 s the
                        // steps are -6, -5.75 and so on pixels. After about 25 updates the
                        // multiplier reaches zero, the coast ends and the multiplier resets.
                        deccelMeter -= 0.05f;
                        positionVector = ScrollDirection * ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds * deccelMeter;

                        BackgroundDesertScene1.Position += positionVector;
                        BackgroundDesertScene2.Position += positionVector;
                        BackgroundDesertScene3.Position += positionVector;
                        CommonVariables.ExplosionPosition += positionVector;

                        if (GroundDefence.Visible == true)
                        {
                            GroundDefence.Position += positionVector;
                        }

                        ChemicalFacility.Position += positionVector;

                        if (deccelMeter <= 0)
                        {
                            deccelerateShip = false;
                            deccelMeter = GameplayScreen_Simple.SCROLLSCALE;
                        }
                        this.currentGamePosition += 0.01f;
                    }

                    // Moved on every Update, by a zero step when the world is not scrolling.
                    DestroyedArea.Position += positionVector;


                    // Wraps only when the world moved. A tile wraps once it is wholly left of the
                    // screen (X below minus its width) and is placed right after the tile before
                    // it in the loop 1, 2, 3, 1.
                    if (positionVector.X != 0)
                    {
                        if (BackgroundDesertScene1.Position.X < (-BackgroundDesertScene1.Size.Width))
                            BackgroundDesertScene1.Position.X = BackgroundDesertScene3.Position.X + BackgroundDesertScene3.Size.Width;

                        if (BackgroundDesertScene2.Position.X < (-BackgroundDesertScene2.Size.Width))
                            BackgroundDesertScene2.Position.X = BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width;

                        if (BackgroundDesertScene3.Position.X < (-BackgroundDesertScene3.Size.Width))
                            BackgroundDesertScene3.Position.X = BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width;
                    }

                    // The facility has left the screen. If it was never hit, terminator and
                    // totalWipeOut are lost. It respawns right of the screen at a random
                    // title-safe Y, smaller the higher it is: on a 720-pixel-high viewport the
                    // scale is 0.6 above Y 240, 0.75 above Y 360, and 1.0 otherwise.
                    if (ChemicalFacility.Position.X < -100)
                    {
                        if (currentNuclearFacilityState.Equals(NuclearFacilityState.Visible))
                        {
                            terminator = false;
                            totalWipeOut = false;
                        }

                        ChemicalFacility.Position.X = vp.Width + (float)(vp.Width * random.NextDouble());
                        ChemicalFacility.Position.Y = vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top) * (float)random.NextDouble();
                        ChemicalFacility.Scale = 1.0f;

                        if (ChemicalFacility.Position.Y < (vp.Height / 3))
                        {
                            ChemicalFacility.Scale = 0.60f;
                        }
                        else if (ChemicalFacility.Position.Y < (vp.Height / 2))
                        {
                            ChemicalFacility.Scale = 0.75f;
                        }

                        // Respawning also ends any destruction frames still showing.
                        currentNuclearFacilityState = NuclearFacilityState.Visible;
                        runDestructionSequence = false;
                    }

                    // Tracks up/down input; without it the ship sinks 0.2 pixels per Update while
                    // its Y is at most 580.
                    bool noVerticalInput = true;

                    if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickUp) == true || newKeyBoardState.IsKeyDown(Keys.Up))
                    {
                        HelicopterGunship.Position.Y -= 3f;
                        noVerticalInput = false;
                    }
                    else if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickDown) == true || newKeyBoardState.IsKeyDown(Keys.Down))
                    {
                        HelicopterGunship.Position.Y += 3f;
                        noVerticalInput = false;
                    }

                    // Until it reaches the scroll start, the ship moves right 3 pixels per Update
                    // and still advances stage progress.
                    if (HelicopterGunship.Position.X < SCROLL_STARTPOSITION_X)
                    {
                        if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight) == true || newKeyBoardState.IsKeyDown(Keys.Right))
                        {
                            HelicopterGunship.Position.X += 3f;
                            currentGamePosition += 0.01f;
                        }
                    }

                    if(HelicopterGunship.Position.Y <= 580)
                    {
                        if (noVerticalInput == true)
                        {
                            HelicopterGunship.Position.Y += 0.2f;
                        }
                    }

                    // Keeps the ship inside the title-safe area, at least 10 pixels above its
                    // bottom.
                    HelicopterGunship.Position.Y = MathHelper.Clamp(HelicopterGunship.Position.Y, vp.TitleSafeArea.Top, vp.TitleSafeArea.Bottom - 10);
                                        
                    // A visible turret updates its missiles and aims while its X is above -100;
                    // past that it is hidden and counts as escaped for totalWipeOut. A hidden
                    // turret, whether escaped or destroyed, respawns on the next Update.
                    if (GroundDefence.Visible == true)
                    {
                        UpdateGroundMissiles(gameTime);

                        if (GroundDefence.Position.X > -100)
                        {
                            spotlightAngle = HelperClass.TurnToFace(
                                                 GroundDefence.Position,
                                                 HelicopterGunship.Position,
                                                 spotlightAngle,
                                                 GameplayScreen_Simple.DEFENCE_TURN_SPEED);
                        }
                        else
                        {
                            GroundDefence.Visible = false;
                            totalWipeOut = false;
                        }
                    }
                    else
                    {
                        // Respawn X is 0 to GROUNDDEFENCE_GAP (1500) pixels past the right edge; Y
                        // leaves 50 pixels above the safe-area bottom.
                        GroundDefence.Position = new Vector2(vp.Width + (GameplayScreen_Simple.GROUNDDEFENCE_GAP * (float)random.NextDouble()),
                                                   vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());
                        GroundDefence.Visible = true;

                    }

                 
                    // Fuel reaching 0 ends the mission, as health reaching 0 does in
                    // UpdateGroundMissiles. The rest of this Update still runs, and the early
                    // return applies from the next one.
                    if (currentFuelLevel <= 0f)
                    {
                        currentGameState = GameState.OverAndOut;
                    }

                    // After a kill the drone skips its AI for one Update and reappears up to
                    // DroneRespawnInterval pixels beyond the right edge.
                    if (disabledDrone == false)
                    {
                        UpdateDrone(gameTime);                        
                    }
                    else
                    {
                        disabledDrone = false;
                        this.enemyDronePosition = new Vector2(vp.Width + ScreenManager.DroneRespawnInterval * (float)random.NextDouble(),
						                                      vp.TitleSafeArea.Top + (vp.Height * (float)random.NextDouble()));
                    }

                    // Copied after the AI step, so drawing and collision tests use this Update's
                    // position.
                    Drone.Position = enemyDronePosition;
                   
                                        
                    HelicopterGunship.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    this.UpdateHelicopterFire(gameTime);
                    // disabledDrone is set inside UpdateHelicopterFire just above, so the drone
                    // bullet is not moved on the Update that kills the drone.
                    if (disabledDrone == false)
                    {
                        this.UpdateDroneBullets(gameTime);
                    }
                    
                    this.UpdateEnemyHelicopters();

                    //to keep score within bounds
                    this.player1Points = (int)MathHelper.Clamp((float)player1Points, 0, 100000);

                    //to make a incremental display of score
                    player1PointsRunning = player1PointsRunning == player1Points ? player1PointsRunning :
                                                   player1PointsRunning < player1Points ?
                                                   player1PointsRunning + 1 : player1PointsRunning - 1;                   

                    // Stored only on in-play Updates; the game-over branch stores them on its own.
                    previousKeyboardState = newKeyBoardState;
                    player1PreviousGamePadState = player1GamePadState;

                    // Stage end: once progress reaches Stage2Length, the results go to
                    // ScreenManager and the next screen loads.
                    if (currentGamePosition >= ScreenManager.Stage2Length)
                    {
                        currentGameState = GameState.StageCompleted;
                        moveOnToNextScreen();
                    }
                }
            }
        }

#region Update Suite




        /// <summary>
        /// Updates Player bullets
        /// </summary>
        private void UpdateHelicopterFire(GameTime theGameTime)
        {

            // Builds the drone's hit box once per Update. The matrix only translates, moving the
            // texture-sized rectangle by Position minus the centred Origin, so the box lines up
            // with where Draw places the drone.
            Drone.Update(theGameTime, Vector2.Zero, Vector2.Zero);
            Matrix localMatrix = Matrix.CreateTranslation(new Vector3(-Drone.Origin, 0f)) *
                                 Matrix.CreateTranslation(new Vector3(Drone.Position, 0f));

            Rectangle transformedBoundingBoxOfEnemyPlane = HelperClass.CalculateBoundingRectangle(
                                                            new Rectangle(0, 0, Drone.mSpriteTexture.Width,
                                                            Drone.mSpriteTexture.Height),
                                                            localMatrix);

            // Each visible ship bullet is moved, then tested against the drone, the enemy
            // helicopter and the ground turret, and through the facility state switch against the
            // facility.
            foreach (Fireball _bullet in shipBullets)
            {
                if (_bullet.Visible == true)
                {   
                    _bullet.Update(theGameTime);

                    // Drone kill: +300 points and hit statistics; disabledDrone makes the next
                    // Update respawn the drone.
                    if (_bullet.Size.Intersects(transformedBoundingBoxOfEnemyPlane))
                    {
                        player1Points += 300;
                        ScreenManager.CurrentStageStatistics._droneHits += 1;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget += 1;
                        this.disabledDrone = true;

                        foreach (Fireball fb in droneBullets)//to prevent bullets from moving on & hitting
                        {
                            fb.Visible = false;
                        }

                        AudioManager.PlaySound(this.ScreenManager, "Explosion3");
                        _bullet.Visible = false;
                        this.registerExplosion=true;
                        this.Explosion.Position = _bullet.Position;
                        // Explosion marks the spot for one drawn frame, and fadeOffEffectDrone
                        // adds smoke there.
                        this.fadeOffEffectDrone.AddParticles(Explosion.Position);

                    }

                    if (EnemyHelicopter.Visible == true)
                    {
                        this.EnemyHelicopter.Update(theGameTime, Vector2.Zero, Vector2.Zero);
                        // +50 points; the hidden helicopter respawns on the next
                        // UpdateEnemyHelicopters call.
                        if (_bullet.Size.Intersects(EnemyHelicopter.Size))
                        {
                            AudioManager.PlaySound(this.ScreenManager, "Explosion3");
                            player1Points += 50;
                            ScreenManager.CurrentStageStatistics._hitsOnTarget += 1;
                            EnemyHelicopter.Visible = false;
                            AudioManager.PauseMusic("Copter");
                            _bullet.Visible = false;
                            this.registerExplosion = true;
                            this.Explosion.Position = _bullet.Position;
                            this.fadeOffEffect.AddParticles(Explosion.Position);

                        }
                    }

                    // +150 points. DestroyedArea moves to the turret so the crater appears where
                    // it stood, and the hidden turret respawns on the next Update.
                    if (_bullet.Size.Intersects(GroundDefence.Size))
                    {
                        GroundDefence.Visible = false;
                        player1Points += 150;
                        ScreenManager.CurrentStageStatistics._groundDefenceHits += 1;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget += 1;
                        AudioManager.PlaySound(this.ScreenManager, "Explosion3");
                        DestroyedArea.Position = GroundDefence.Position;
                        _bullet.Visible = false;
                        this.registerExplosion = true;
                        this.Explosion.Position = _bullet.Position;
                    }


                    // The facility state machine runs once per visible bullet. It advances only
                    // while at least one ship bullet is visible, and several visible bullets
                    // advance it several steps in one Update.
                    switch (this.currentNuclearFacilityState)
                    {
                        case NuclearFacilityState.Disabled:
                            {
                                // continue moves on to the next bullet.
                                continue;
                            }
                        case NuclearFacilityState.Visible:
                            {
                                ChemicalFacility.Update(theGameTime, new Vector2(0, 0), new Vector2(0, 0));
                                if (_bullet.Size.Intersects(this.ChemicalFacility.Size))
                                {
                                    // Draw skips tagged bullets, though they stay Visible and keep
                                    // their pool slot.
                                    _bullet.tagged = true;
                                    // Adds 200 points (SCROLL_STARTPOSITION_X) for a facility hit.
                                    player1Points += SCROLL_STARTPOSITION_X;
                                    ScreenManager.CurrentStageStatistics._hitsOnTarget += 1;
                                    ScreenManager.CurrentStageStatistics._facilityHits += 1;
                                    this.currentNuclearFacilityState = NuclearFacilityState.Hit;

                                    explosionPosition = ChemicalFacility.Position + new Vector2(25, 10);
                                    UpdateExplosions(explosionPosition);
                                }
                                break;
                            }

                        case NuclearFacilityState.Hit:
                            {
                                AudioManager.PlaySound(this.ScreenManager, "Explosion");
                                // Hit lasts one pass: it plays the blast sound and starts the
                                // frame sequence at frame 0.
                                this.currentNuclearFacilityState = NuclearFacilityState.DestructionSequence;
                                this.facilityDestructionSpriteXCounter = 0;
                                runDestructionSequence = true;

                                break;
                            }

                        case NuclearFacilityState.DestructionSequence:
                            {
                                // The frame index advances on every second pass: passes 1 and 2
                                // reach frame 1, and passes 3 and 4 reach frame 2. At frame 4 the
                                // facility becomes Disabled, while Draw keeps showing frame 4
                                // until the facility respawns.
                                facilityDestructionLocalCounter += 1;
                                if (facilityDestructionLocalCounter > 1)
                                {
                                    facilityDestructionLocalCounter = 0;
                                    facilityDestructionSpriteXCounter += 1;

                                    if (facilityDestructionSpriteXCounter >= 4)
                                    {
                                        // Only the bullet being processed on the last step is
                                        // hidden, and only if it is tagged.
                                        if (_bullet.tagged == true)
                                        {
                                            _bullet.Visible = false;
                                        }
                                        this.currentNuclearFacilityState = NuclearFacilityState.Disabled;
                                    }
                                }

                                break;
                            }

                    }                    

                }
            }

            // Fire uses pad A or keyboard B. Holding it fires on every 11th Update, since the
            // counter must exceed 10 (200 / 20) and is then reset to 0. Releasing sets the counter
            // to 11, so the next press fires on its first Update.
            if (player1GamePadState.IsButtonDown(Buttons.A) == true || newKeyBoardState.IsKeyDown(Keys.B))
            {
                JetMissileCounter++;
                if (JetMissileCounter > SCROLL_STARTPOSITION_X / 20)
                {
                    // A shot needs a missile left and a free pool slot. Without a free slot no
                    // missile is spent, but the counter still resets.
                    if (JetMissileCount > 0 && shipBullets.Exists(b => !b.Visible))
                    {

                        JetMissileCount -= 1;
                        ShootFireball();
                        AudioManager.PlaySound(this.ScreenManager, "MissileFired");
                    }
                    JetMissileCounter = 0;

                }
            }
            else
            {
                JetMissileCounter = (SCROLL_STARTPOSITION_X / 20) + 1;
            }
        }



        /// <summary>
        /// Update Drone Bullets
        /// </summary>
        private void UpdateDroneBullets(GameTime theGameTime)
        {

            // The single drone bullet is fired again from the drone as soon as it is not visible,
            // so the drone keeps firing while it is active; the bullet takes the drone's current
            // orientation before Fire.
            foreach (Fireball _droneBullet in droneBullets)
            {
                if (_droneBullet.Visible == true)
                {
                    _droneBullet.Update(theGameTime);
                }
                else
                {
                    _droneBullet.Visible = true;
                    _droneBullet.enemyDroneOrientation = this.enemyDroneOrientation;
                    _droneBullet.Fire(Drone.Position, new Vector2(800, 200), new Vector2(-1, 0));
                    _droneBullet.Update(theGameTime);
                }


                // A hit costs 50 points and counts as a hit taken but leaves health untouched;
                // only ground missiles lower health.
                if (_droneBullet.Size.Intersects(HelicopterGunship.Size))
                {
                    AudioManager.PlaySound(this.ScreenManager, "hithard");
                    player1Points -= 50;
                    ScreenManager.CurrentStageStatistics._hitsTaken  +=1;
                    this.registerExplosion = true;
                    this.Explosion.Position = _droneBullet.Position;

                    _droneBullet.Visible = false;
                }
            }

        }



        /// <summary>
        /// Moves visible ground missiles and tests them against the gunship; an invisible missile
        /// launches when the countdown is 0 and otherwise lowers it. The countdown drops once per
        /// invisible missile per call, so with both missiles idle it falls twice per Update. It
        /// only runs while the turret is visible.
        /// </summary>
        private void UpdateGroundMissiles(GameTime theGameTime)
        {
            Vector2 orientation;

            foreach (Fireball _groundBullet in groundDefenceBullets)
            {
                if (_groundBullet.Visible == true)
                {
                    _groundBullet.Update(theGameTime);
                    if (_groundBullet.Size.Intersects(HelicopterGunship.Size))
                    {
                        AudioManager.PlaySound(this.ScreenManager, "hithard");

                        // Vibrates only when vibration is enabled in the session; Update stops it
                        // after 10 updates.
                        if (ScreenManager.SessionParameters.gameVibrationEnabled == true)
                        {
                            isControllerVibrating = true;
                            GamePad.SetVibration(controllingPlayer, 1, 1);
                        }

                        player1Points -= 50;
                        ScreenManager.CurrentStageStatistics._hitsTaken += 1;

                        // Health falls by Stage2HealthDecrement per hit; the bar turns red at or
                        // below 30, and the mission ends at 0.
                        currentHealthLevel -= ScreenManager.Stage2HealthDecrement;
                        if (currentHealthLevel <= healthBarAlertLevel)
                        {
                            healthBarColor = Color.Red;   

                            if (currentHealthLevel <= 0f)
                            {
                                currentGameState = GameState.OverAndOut;
                            }
                        }
                        


                        _groundBullet.Visible = false;

                        this.registerExplosion = true;
                        this.Explosion.Position = _groundBullet.Position;
                    }
                }
                else if (groundDefenceMissileRespawnInterval.Equals(0))
                {
                    _groundBullet.Visible = true;

                    // Each launch gets a life of 500 and flies along the turret's current
                    // spotlightAngle as (cos, sin).
                    _groundBullet._fireBall_Life = 500;

                    orientation = new Vector2((float)Math.Cos(spotlightAngle),
                                              (float)Math.Sin(spotlightAngle));

                    // Missile speed depends on progress: Stage1GroundFiringSpeed before
                    // currentGamePosition reaches Stage1Length, Stage2GroundFiringSpeed after.
                    if (currentGamePosition < ScreenManager.Stage1Length)
                    {
                        _groundBullet.Fire(GroundDefence.Position, ScreenManager.Stage1GroundFiringSpeed, orientation);
                    }
                    else
                    {
                        _groundBullet.Fire(GroundDefence.Position, ScreenManager.Stage2GroundFiringSpeed, orientation);
                    }

                    this.groundDefenceMissileRespawnInterval = ScreenManager.GroundDefenceMissileRespawnInterval;
                }
                else
                {
                    this.groundDefenceMissileRespawnInterval = this.groundDefenceMissileRespawnInterval.Equals(0) ? 0 : this.groundDefenceMissileRespawnInterval - 1;
                }


            }
        }


        /// <summary>
        /// Moves the helicopter 2 pixels left per call, without the scroll. Past
        /// helicopterRespawnXPosition it counts as escaped and clears aceCombatant and
        /// totalWipeOut; on screen it starts the looping rotor sound if that is not playing. A
        /// hidden helicopter, escaped or shot, respawns on the next call between one and two screen
        /// widths right of the left edge.
        /// </summary>
        public void UpdateEnemyHelicopters()
        {
            if (EnemyHelicopter.Visible == true)
            {
                EnemyHelicopter.Position += EnemyHelicopterVelocity;
                if (EnemyHelicopter.Position.X < helicopterRespawnXPosition)
                {
                    aceCombatant = false;
                    totalWipeOut = false;
                    EnemyHelicopter.Visible = false;
                    AudioManager.PauseMusic("Copter");
                }
                else if (EnemyHelicopter.Position.X < this.vp.Width)
                {
                    if (AudioManager.IsCopterSoundPlaying == false)
                    {
                        AudioManager.PlayMusic(this.ScreenManager, "Copter");
                    }
                }
            }
            else
            {
                EnemyHelicopter.Visible = true;

                EnemyHelicopter.Position = new Vector2(vp.Width + (float)(vp.Width * random.NextDouble()),
                                                      vp.TitleSafeArea.Top + (vp.Height * (float)random.NextDouble()));
            }
        }


        /// <summary>
        /// Shoot bullet
        /// </summary>
        private void ShootFireball()
        {
            // Takes the first invisible bullet in pool order and stops; clearing the tag lets Draw
            // show the bullet again after an earlier facility hit.
            foreach (Fireball bullet in shipBullets)
            {
                if (bullet.Visible == false)
                {
                    bullet.tagged = false;
                    // Spawns from a fixed offset of the gunship position. The caller deducts a
                    // missile only when one of the five pooled bullets is free.
                    bullet.Fire(new Vector2(HelicopterGunship.Position.X + 85, HelicopterGunship.Position.Y + 15),
                                new Vector2(600, 0),
                                new Vector2(1.0f, 0.0f));
                    break;

                }
            }



        }         
         

        /// <summary>
        /// Update Enemy Drone Behaviour
        /// </summary>
        private void UpdateDrone(GameTime gameTime)
        {
            // Above 600 pixels the drone wanders, below 400 it accosts, and in between the
            // previous state holds.
            float distanceFromShip = Vector2.Distance(
                Drone.Position,
                HelicopterGunship.Position);

            // If enemy has strayed too far from the ship,
            // switch to the Wander state.
            if (distanceFromShip > EnemyDroneEngageDistance + EnemyDroneHysteresis)
            {
                enemyDroneState = DroneAIState.Wander;
            }
            // If enemy has moved within the engagement range,
            // switch to the Accosting state.
            else if (distanceFromShip < EnemyDroneEngageDistance - EnemyDroneHysteresis)
            {
                enemyDroneState = DroneAIState.Accosting;

            }
            float speed;
            Vector2 facePosition;
            switch (enemyDroneState)
            {
                case DroneAIState.Accosting:
                    {
                        // Turn to face slightly towards left of ship and accelerate at full.
                        facePosition = new Vector2(HelicopterGunship.Position.X + 400, HelicopterGunship.Position.Y);
                        // Turns toward a point 400 pixels right of the ship at EnemyDroneTurnSpeed
                        // per call, then moves at the full speed of 5.
                        enemyDroneOrientation = HelperClass.TurnToFace(
                                           enemyDronePosition,
                                           facePosition,
                                           enemyDroneOrientation,
                                           EnemyDroneTurnSpeed);

                        speed = MaxEnemyDroneSpeed;
                    }
                    break;

                case DroneAIState.Wander:
                default:
                    {
                        // Make the enemy wander, and accelerate at quarter power.
                        Wander(
                            enemyDronePosition,
                            ref enemyDroneWanderDirection,
                            ref enemyDroneOrientation,
                            EnemyDroneTurnSpeed);

                        // Wandering moves 1.25 pixels per Update.
                        speed = MaxEnemyDroneSpeed * 0.25f;
                    }
                    break;
            }

            // Calculate enemy's orientation vector.
            Vector2 orientation = new Vector2(
                (float)Math.Cos(enemyDroneOrientation),
                (float)Math.Sin(enemyDroneOrientation));

            // Update enemy position.
            enemyDronePosition += orientation * speed;
        }



        /// <summary>
        /// Makes two turns per call: a small one (0.15 x turnSpeed) toward a jittered heading, then
        /// one toward the viewport centre whose rate grows with distance from it. A wandering drone
        /// drifts about but is pulled back toward the screen.
        /// </summary>
        private void Wander(Vector2 position,
                            ref Vector2 wanderDirection,
                            ref float orientation,
                            float turnSpeed)
        {

            // This method is primarily used for enemy AI.

            // Perturb wander direction slightly.
            wanderDirection.X += MathHelper.Lerp(-0.25f, 0.25f, (float)random.NextDouble());
            wanderDirection.Y += MathHelper.Lerp(-0.25f, 0.25f, (float)random.NextDouble());

            // Skipping normalisation of a zero vector avoids dividing by a zero length.
            if (wanderDirection != Vector2.Zero)
                // Normalize wander direction.
                wanderDirection.Normalize();

            orientation = HelperClass.TurnToFace(
                position,
                position + wanderDirection,
                orientation,
                0.15f * turnSpeed);

            // Uses the current viewport rather than the vp copy taken in LoadContent.
            Vector2 centreOfViewPort = Vector2.Zero;
            centreOfViewPort.X = ScreenManager.GraphicsDevice.Viewport.Width / 2;
            centreOfViewPort.Y = ScreenManager.GraphicsDevice.Viewport.Height / 2;

            float viewPortcenterDistance = Vector2.Distance(centreOfViewPort, position);
            float maxDistance = Math.Min(centreOfViewPort.Y, centreOfViewPort.X);

            // Grows with the square of distance from screen centre; for an 800x600 viewport
            // maxDistance is 300, so at 300 pixels out the turn rate is 0.3 times turnSpeed, at 600
            // pixels out 1.2 times.
            float proportion = viewPortcenterDistance / maxDistance;

            float adjustedTurnSpeed = 0.3f * (proportion * proportion) * turnSpeed;

            orientation = HelperClass.TurnToFace(
                position,
                centreOfViewPort,
                orientation,
                adjustedTurnSpeed);
        }

#endregion





#region Draw Suite
        /// <summary>
        /// With a default Begin, sprites draw back to front in call order: extra strips, background
        /// tiles, facility or its destruction frame, crater, drone and its bullet, ship bullets,
        /// one-frame explosion, ground missiles, turret, enemy helicopter, gunship, slider, gauges,
        /// score, chapter name, missile count, then state-specific hints.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            this.ScreenManager.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
                       

            // Each extra strip sits 4 pixels left of a main tile and is drawn first, so the main
            // tile covers all of it except its leftmost 4 pixels.
            spriteBatch.Draw(BackgroundDesertScene12.mSpriteTexture,
                        new Vector2(BackgroundDesertScene2.Position.X-4,0), null,
                               Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);

            spriteBatch.Draw(BackgroundDesertScene23.mSpriteTexture,
                              new Vector2(BackgroundDesertScene3.Position.X-4,0) , null,
                              Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);

            spriteBatch.Draw(BackgroundDesertScene31.mSpriteTexture,
                               new Vector2(BackgroundDesertScene1.Position.X-4,0)  , null,
                               Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, 0);


            BackgroundDesertScene3.Draw(spriteBatch);
            BackgroundDesertScene2.Draw(spriteBatch);
            BackgroundDesertScene1.Draw(spriteBatch);

            if (runDestructionSequence)
            {
                // Frame n is the 92x76 cell starting at X n * 92 + 1; for example, frame 3 starts
                // at 277. It is drawn at the facility's position and scale.
                spriteBatch.Draw(FacilityDestructionSequence.mSpriteTexture,
                                 this.ChemicalFacility.Position,
                                 new Rectangle(this.facilityDestructionSpriteXCounter * 92 + 1, 0, 92, 76),
                                 Color.White, 0, Vector2.Zero, ChemicalFacility.Scale, SpriteEffects.None, 0);
            }
            else
            { 
                ChemicalFacility.Draw(spriteBatch); 
            }

            // Drawn every frame with the turret's origin, so it is centred where the turret stood;
            // it starts at (-100, 0), off screen.
            spriteBatch.Draw(DestroyedArea.mSpriteTexture, DestroyedArea.Position, null,
                               Color.White, 0, GroundDefenceOrigin, 1.0f, SpriteEffects.None, 0);


            if (disabledDrone == false)
            {
                foreach (Fireball _bullet in droneBullets)
                {
                    _bullet.Draw(spriteBatch);
                }

                spriteBatch.Draw(Drone.mSpriteTexture, Drone.Position, null,
                                Color.White, 0, Drone.Origin, 1.0f, SpriteEffects.None, 0);
                
            }
            

            foreach (Fireball _bullet in shipBullets)
            {
                // Tagged bullets, those that hit the facility, are skipped.
                if ((_bullet.Visible == true) && (_bullet.tagged == false))
                {
                    spriteBatch.Draw(_bullet.mSpriteTexture, _bullet.Position, null,
                                    Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                }
            }


            // The explosion shows for exactly one Draw per hit, because the flag is cleared here.
            if (registerExplosion == true)
            {
                registerExplosion = false;
                Explosion.Draw(spriteBatch);
            }


            foreach (Fireball _bullet in groundDefenceBullets)
            {
                _bullet.Draw(spriteBatch);
            }

            if (GroundDefence.Visible == true)
            {
                spriteBatch.Draw(GroundDefence.mSpriteTexture, GroundDefence.Position, null,
                                    Color.White, 0, GroundDefenceOrigin, 1.0f, SpriteEffects.None, 0);
            }

            if (EnemyHelicopter.Visible == true)
            {

                spriteBatch.Draw(EnemyHelicopter.mSpriteTexture, EnemyHelicopter.Position,
                                new Rectangle((this.helicopterWingsToDisplay - 1) * 77, 0, 77, 38),
                                    Color.White, 0, EnemyHelicopter.Origin, 1.0f, SpriteEffects.None, 0);

                // Post-increment: the counter goes 1 to 6, and the frame flips on the draw where
                // it was 6, which is every sixth draw. Source X is 0 for frame 1 and 77 for frame
                // 2.
                if (this.helicopterWingsSwitch++ > 5)
                {
                    this.helicopterWingsToDisplay = this.helicopterWingsToDisplay == 1 ? 2 : 1;
                    this.helicopterWingsSwitch = 1;
                }
            }



            HelicopterGunship.Draw(spriteBatch);             
            JetSliderBase.Draw(spriteBatch);
            JetSlider.Draw(spriteBatch);           


            //draw fuel bar
            spriteBatch.DrawString(spriteFont, "Fuel",
                                   new Vector2(TopRightGuagePrompt_XPosition, vp.TitleSafeArea.Top), Color.White);

            // Three passes per bar: a gray full-width background; a colored fill whose width is
            // half the texture width times level/100 (100 pixels at level 45 gives 45); and a
            // white full-width overlay from row 0.
            spriteBatch.Draw(fuelBar, fuelBarDestinationRect, fuelBarSourceRectGray, Color.Gray);
            spriteBatch.Draw(fuelBar, new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top,
                                                    (int)((fuelBar.Width / 2) * (currentFuelLevel / 100)), 10),
                                                    fuelBarSourceRectGray, fuelBarColor);

            spriteBatch.Draw(fuelBar, fuelBarDestinationRect, fuelBarSourceRectWhite, Color.White);


            //draw health bar
            spriteBatch.DrawString(spriteFont, "Health",
                                   new Vector2(TopRightGuagePrompt_XPosition, vp.TitleSafeArea.Top + 15), Color.White);

            spriteBatch.Draw(fuelBar, healthBarDestinationRect, fuelBarSourceRectGray, Color.Gray);
            spriteBatch.Draw(fuelBar, new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top+15,
                                                    (int)((fuelBar.Width / 2) * (currentHealthLevel / 100)), 10),
                                                    fuelBarSourceRectGray, healthBarColor);

            spriteBatch.Draw(fuelBar, healthBarDestinationRect, fuelBarSourceRectWhite, Color.White);




            //draw Points

            spriteBatch.DrawString(spriteFont, "Points: " + player1PointsRunning,
                                   new Vector2(TopRightGuage_XPosition ,
                                               vp.TitleSafeArea.Top + 30) + shadowOffset,Color.Black);

            // The black copy offset by (1,1) is drawn first and the white copy on top, giving a
            // drop shadow.
            spriteBatch.DrawString(spriteFont, "Points: " + player1PointsRunning,
                                   new Vector2(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 30), Color.White);

            // Shows the top-left 1000x100 cell of the chapter names texture until the timer in
            // Update expires.
            if(timeToRemoveChapterName == false)
                 spriteBatch.Draw(ChapterName.mSpriteTexture, ChapterName.Position, new Rectangle(0, 0, 1000, 100), Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);


            //draw Missile Count
            spriteBatch.Draw(MissileLogo.mSpriteTexture, new Vector2(MissileLogo.Position.X, MissileLogo.Position.Y + counterOffset), Color.White);
            spriteBatch.DrawString(spriteFont, JetMissileCount.ToString(),
                                   new Vector2(MissileLogo.Position.X + 70, MissileLogo.Position.Y - 5 + counterOffset) + shadowOffset, Color.Black);

            spriteBatch.DrawString(spriteFont, JetMissileCount.ToString(),
                                   new Vector2(MissileLogo.Position.X + 70, MissileLogo.Position.Y - 5 + counterOffset), Color.White);


            if (currentGameState.Equals(GameState.MissionInProgress))
            {
                    
                // Control hints show while progress is at most 10, which is about 1000 updates of
                // forward movement; after that the missile count moves down 25 pixels into their
                // place.
                if (currentGamePosition <= 10)
                {
                     //draw Controller buttons images at the bottom            
                    spriteBatch.Draw(this.ControllerButtons.mSpriteTexture,
                                    new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom-24),
                                    new Rectangle(0, 55, 288, 54),
                                    Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0);

                    spriteBatch.Draw(this.ControllerButtons.mSpriteTexture,
                                    new Vector2(vp.TitleSafeArea.Left + 150, vp.TitleSafeArea.Bottom -29),
                                    new Rectangle(0, 0, 288, 54),
                                    Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                }
                else
                    counterOffset = 25;


            }
            else if (currentGameState.Equals(GameState.OverAndOut))
            {
                // Game over: the logo, the missile count back at its base offset, and two hint
                // strips taken from other rows of the same buttons texture.
                BustedLogo.Draw(spriteBatch);
                counterOffset = 0;

                //draw Controller buttons images at the bottom
                                    

                    spriteBatch.Draw(this.ControllerButtons.mSpriteTexture,
                                    new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom -25),
                                    new Rectangle(0, 109, 288, 54),
                                    Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0);

                    spriteBatch.Draw(this.ControllerButtons.mSpriteTexture,
                                     new Vector2(vp.TitleSafeArea.Left + 160, vp.TitleSafeArea.Bottom - 25),
                                    new Rectangle(0, 379, 288, 54),
                                    Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0);

            }

            spriteBatch.End();
                        

            // Fades the back buffer while the screen transitions on or off.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            

                      
        }

#endregion



#region Handle functions (vibrate, reset, remove, move)
        /// <summary>
        /// Stops both motors and re-arms the 10-update vibration countdown. It is called on the
        /// pause, abort, sign-out, disconnect and stage-end paths, so the pad stops rumbling when
        /// the screen gives up control.
        /// </summary>
        private void resetControllerVibration()
        {
            
            GamePad.SetVibration(controllingPlayer, 0, 0);
            isControllerVibrating = false; 
            vibrationCounter = 10;
        }


        /// <summary>
        /// Resets play for another try from game over: score, missiles, fuel, health, positions,
        /// bullet pools, scroll tiles, medal flags and stage statistics.
        /// </summary>
        private void restartGame()
        {
            //stopTheControllerVibration
            if (isControllerVibrating == true)
            {
                this.resetControllerVibration();
            }

            JetMissileCount = 125;
            player1Points = this.ScreenManager.MissionGrant;
            player1PointsRunning = player1Points;
            deccelMeter = GameplayScreen_Simple.SCROLLSCALE;
            currentGameState = GameState.MissionInProgress;
            currentNuclearFacilityState = NuclearFacilityState.Visible;
            HelicopterGunship.Position = new Vector2(125, 245);
            // Setting disabledDrone makes the next Update respawn the drone off screen, as after a
            // kill.
            disabledDrone = true;

            foreach (Fireball _temp in this.droneBullets)
            {
                _temp.Visible = false;
            }


            foreach (Fireball _temp in this.shipBullets)
            {
                _temp.Visible = false;
            }


            foreach (Fireball _temp in this.groundDefenceBullets)
            {
                _temp.Visible = false;
            }


            GroundDefence.Position = new Vector2(vp.Width + (float)(vp.Width * random.NextDouble()),
                                       vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());
            // Same facility start as in LoadContent: X 500, Y 400, full scale.
            ChemicalFacility.Position = new Vector2(GameplayScreen_Simple.EnemyDroneEngageDistance, 400);
            ChemicalFacility.Scale = 1.0f;

            currentFuelLevel = 100f;
            currentHealthLevel = 100f;

            fuelBarColor = Color.LightGreen;
            healthBarColor = Color.LightGreen;

            BackgroundDesertScene1.Position = new Vector2(0, 0);
            currentGamePosition = 0f;
                        
            BackgroundDesertScene1.Position = new Vector2(0, 0);
            BackgroundDesertScene2.Position = new Vector2(BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width, 0);
            BackgroundDesertScene3.Position = new Vector2(BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width, 0);
            this.DestroyedArea.Position = new Vector2(-100, 0);

            aceCombatant = true;
            terminator = true;
            totalWipeOut = true;

            ScreenManager.CurrentStageStatistics._droneHits = 0;
            ScreenManager.CurrentStageStatistics._groundDefenceHits = 0;
            ScreenManager.CurrentStageStatistics._facilityHits = 0;
            ScreenManager.CurrentStageStatistics._hitsOnTarget = 0;
            ScreenManager.CurrentStageStatistics._hitsTaken = 0;

            counterOffset = 0;
            runDestructionSequence = false;
            this.facilityDestructionLocalCounter = 0;
            this.facilityDestructionSpriteXCounter = 0;
        }

        /// <summary>
        /// Removes each of the four systems added in LoadContent; unloading, aborting, signing out
        /// and finishing the stage all call this.
        /// </summary>
        private void removeParticleSystemComponents()
        {
            this.ScreenManager.Game.Components.Remove(explosion);
            this.ScreenManager.Game.Components.Remove(smoke);
            this.ScreenManager.Game.Components.Remove(fadeOffEffect);
            this.ScreenManager.Game.Components.Remove(fadeOffEffectDrone);
        }


        /// <summary>
        /// Copies the results to ScreenManager and its leaderboard stats, stops sounds, vibration
        /// and particles, then loads the next screen.
        /// </summary>
        private void moveOnToNextScreen()
        {
            ScreenManager.CurrentStageStatistics._pointsEarned = player1Points;
            // 125 is the starting missile count set in LoadContent and restartGame.
            ScreenManager.CurrentStageStatistics._missilesUsed = 125 - JetMissileCount;

            ScreenManager.PointsEarned = player1Points;
            ScreenManager.GunshipBullets = JetMissileCount;

            this.ScreenManager.LeaderMissionStats.Is2PlayerGame = ScreenManager.Is2PlayerGame;
            this.ScreenManager.LeaderMissionStats.MissionLevel = (int)(ScreenManager.MissionLevel);
            this.ScreenManager.LeaderMissionStats.PurchasedGunType = (int)ScreenManager.SelectedGun;
            this.ScreenManager.LeaderMissionStats.TotalGrenadeCount = ScreenManager.GrenadeCount;
            this.ScreenManager.LeaderMissionStats.TotalBulletCount = ScreenManager.BulletCount;
            this.ScreenManager.LeaderMissionStats.TotalPoints = ScreenManager.PointsEarned;
            this.ScreenManager.LeaderMissionStats.StageLevel = 4;
            this.ScreenManager.LeaderMissionStats.Medal33_AceCombatant = this.aceCombatant;
            this.ScreenManager.LeaderMissionStats.Medal12_TotalWipeOut = this.totalWipeOut;
            this.ScreenManager.LeaderMissionStats.Medal14_Terminator = this.terminator;
            // The chapter medal count adds one each for aceCombatant and totalWipeOut; terminator
            // is only written to LeaderMissionStats.
            this.ScreenManager.CurrentStageStatistics._medalsEarnedInChapter = 0;

            if (aceCombatant == true) { this.ScreenManager.CurrentStageStatistics._medalsEarnedInChapter += 1; }
            if (totalWipeOut == true) { this.ScreenManager.CurrentStageStatistics._medalsEarnedInChapter += 1; }


            AudioManager.EngineSound.Pause();
            AudioManager.PauseMusic("Copter");

            resetControllerVibration();
            removeParticleSystemComponents();

            LoadingScreen.Load(ScreenManager, true, new BackgroundScreen(), new MissionObjectiveScreen_GP4());
        }

    

#endregion


    }
}
