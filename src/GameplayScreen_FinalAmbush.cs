/*
 * Runs one side-scrolling stage in which the player's gunship flies right over scrolling terrain
 * while a fuel gauge drains, shooting at a drone, an enemy helicopter, a ground defence and a
 * chemical facility. LoadContent builds every sprite, fixed pools of projectiles and four particle
 * systems registered as game components. Update reads the gamepad and keyboard, scrolls the world,
 * steps each enemy and projectile pool and resolves hits; Draw then renders that state layer by
 * layer. Hit handlers set one-frame flags such as registerExplosion, which Draw consumes and
 * clears. Progress is a counter compared with ScreenManager.Stage4Length: reaching it stores
 * points, missile use and medal flags on the ScreenManager and loads the next screens, while
 * running out of fuel or health switches to a game-over state offering restart or abort.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace GameStateManagement
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    class GameplayScreen_FinalAmbush : GameScreen
    {

        /// <summary>
        /// Top-level phase of the stage. Update treats OverAndOut as a menu-only state that waits
        /// for Y (restart) or X (abort). Draw shows the game-over logo and prompts only in that
        /// state.
        /// </summary>
        private enum GameState
        {
            MissionInProgress,
            OverAndOut,
            StageCompleted
        }

        /// <summary>
        /// Lifecycle of the facility target. It stays Visible until a ship missile hits it, spends
        /// one step in Hit, which plays the explosion sound, stays in DestructionSequence while
        /// animation frames advance, then becomes Disabled. The respawn in Update puts it back to
        /// Visible once it scrolls past X = -100.
        /// </summary>
        private enum NuclearFacilityState
        {
            Disabled,
            Visible,
            Hit,
            DestructionSequence
        }

        /// <summary>
        /// Turn speed passed to HelperClass.TurnToFace, both for the ground defence's aim
        /// (spotlightAngle) and for the homing drone torpedo.
        /// </summary>
        const float DEFENCE_TURN_SPEED = 0.025f;
        /// <summary>
        /// Fuel drained on every active update. From 100 it reaches the alert level of 30 after 70
        /// / 0.012 ≈ 5834 updates and empties after about 8334, roughly 97 s and 139 s at 60
        /// updates a second.
        /// </summary>
        const float FUEL_BAR_DECREMENT = 0.012f;
        /// <summary>
        /// Starting multiplier for the coasting scroll after the player lets go of right. Update
        /// lowers it by 0.05 per update, so coasting lasts about 25 updates (1.25 / 0.05).
        /// </summary>
        const float SCROLLSCALE = 1.25f;
        /// <summary>
        /// X the gunship must reach before pushing right scrolls the world instead of moving the
        /// ship forward. The same constant is also reused as the 200 points awarded for hitting the
        /// facility.
        /// </summary>
        const int SCROLL_STARTPOSITION_X = 200;
        /// <summary>
        /// Upper bound, in pixels past the right edge, of the random respawn X for the ground
        /// defence after it is destroyed or leaves the screen.
        /// </summary>
        const int GROUNDDEFENCE_GAP = 1000;

        #region ENEMYHELICOPTER AI METHODS AND ENUMS

        /// <summary>
        /// Drone speed in pixels per update while accosting. Wandering uses a quarter of it, 1.25.
        /// </summary>
        const float MaxEnemyDroneSpeed = 5.0f;
        const float EnemyDroneTurnSpeed = 0.1f;
        /// <summary>
        /// Distance at which the drone AI switches, with EnemyDroneHysteresis giving a dead band.
        /// Above 600 pixels it wanders, below 400 it accosts, and in between it keeps its current
        /// state so it does not flip back and forth.
        /// </summary>
        const float EnemyDroneEngageDistance = 500;
        const float EnemyDroneHysteresis = 100;

        /// <summary>
        /// Drone behaviours, selected in UpdateDrone from the distance to the gunship.
        /// </summary>
        private enum DroneAIState
        {
            Accosting,
            Wander
        }

        #endregion


        #region VARIABLES / FIELDS


        ContentManager content;
        /// <summary>
        /// Becomes true once the chapter title has been shown for
        /// ScreenManager.ChapterNameDisplayTime seconds. Draw stops drawing the title from then on,
        /// and nothing sets this back.
        /// </summary>
        bool timeToRemoveChapterName;
        /// <summary>
        /// Whole seconds of total game time when the chapter title first appeared and on the latest
        /// update; their difference times the title.
        /// </summary>
        int entryTime = 0, elapsedSeconds2 = 0;

        /// <summary>
        /// Gauge rectangles, computed in LoadContent from the fuel bar texture. The destination
        /// sits at the top right of the title-safe area, the gray strip is taken from y 45 of the
        /// texture and the white strip from y 0, each half the texture wide and 10 pixels tall.
        /// </summary>
        private Rectangle fuelBarDestinationRect = Rectangle.Empty;
        private Rectangle fuelBarSourceRectGray = Rectangle.Empty;
        private Rectangle fuelBarSourceRectWhite = Rectangle.Empty;
        private Rectangle healthBarDestinationRect = Rectangle.Empty;
        /// <summary>
        /// Updates left before an active vibration is stopped. It counts down from 10 in Update and
        /// is restored to 10 by resetControllerVibration.
        /// </summary>
        private int vibrationCounter = 10;
        /// <summary>
        /// Enemy helicopter movement per update: 2 pixels leftward, independent of frame time and
        /// of the world scroll.
        /// </summary>
        Vector2 EnemyHelicopterVelocity = new Vector2(-2, 0);
        /// <summary>
        /// Centre of the ground defence texture. It is also the draw origin of the DestroyedArea
        /// crater, so the crater lines up with where the defence stood.
        /// </summary>
        Vector2 GroundDefenceOrigin = Vector2.Zero;
        /// <summary>
        /// Which of the two 108-pixel-wide helicopter frames Draw shows (1 or 2). The draw counter
        /// on the next line flips it every sixth draw.
        /// </summary>
        private int helicopterWingsToDisplay = 1;
        private int helicopterWingsSwitch = 1;
        /// <summary>
        /// Shared countdown, in calls of UpdateGroundMissiles, before an idle ground missile may
        /// launch. Both missiles read and lower this same counter.
        /// </summary>
        private int groundDefenceMissileRespawnInterval = 0;
        GameTime elapsedTime = new GameTime();
        /// <summary>
        /// Gauge levels on a 0 to 100 scale. Draw scales the coloured part of each bar by level /
        /// 100.
        /// </summary>
        float currentFuelLevel = 100;
        float currentHealthLevel = 100;
        /// <summary>
        /// Levels at or below which the matching gauge turns red.
        /// </summary>
        float fuelBarAlertLevel = 30;
        float healthBarAlertLevel = 30;
        Color fuelBarColor = Color.LightGreen;
        Color healthBarColor = Color.LightGreen;
        /// <summary>
        /// Current drone behaviour, kept between updates so the hysteresis in UpdateDrone can hold
        /// it.
        /// </summary>
        DroneAIState enemyDroneState = DroneAIState.Wander;
        Random random = new Random();
        /// <summary>
        /// Abort confirmation shown from the game-over state. It is kept so the cancel handler can
        /// remove the same screen.
        /// </summary>
        MessageBoxScreen confirmAbortMessageBox;
        /// <summary>
        /// Vertical shift of the missile icon and count: 25 once the controller hints are hidden, 0
        /// otherwise, so the count moves down into the space the hints used.
        /// </summary>
        int counterOffset = 0;

        /// <summary>
        /// One-pixel offset for the black copy of text drawn behind the white copy as a drop
        /// shadow.
        /// </summary>
        Vector2 shadowOffset = Vector2.One;
        /// <summary>
        /// status of game - true if game is actively playing
        /// false if player is in pause menu with menu open
        /// </summary>
        bool isGamePaused = false;
        Sprite ChapterName;
        Sprite MissileLogo;
        Sprite ControllerButtons;
        Sprite DestroyedArea;
        Sprite EnemyHelicopter;
        /// <summary>
        /// Current and previous gamepad state; comparing them gives the press-once edges used in
        /// the game-over menu.
        /// </summary>
        GamePadState player1GamePadState;
        GamePadState player1PreviousGamePadState;

        // Player control state
        Vector2 ScrollDirection = new Vector2(-1, 0);
        // Track ud how fast the player can scroll
        Vector2 ScrollSpeed = new Vector2(300, 0);
        /// <summary>
        /// Player taken from ScreenManager.ActiveControllers[0] in LoadContent. Every gamepad read
        /// and vibration call uses it.
        /// </summary>
        PlayerIndex controllingPlayer;
        SpriteBatch spriteBatch;
        /// <summary>
        /// Viewport captured once in LoadContent. Positions, respawn ranges and gauges are computed
        /// from it and its title-safe area.
        /// </summary>
        Viewport vp;

        // keeping track of the players points.
        int player1Points;
        /// <summary>
        /// Score shown on screen. Update moves it one point per update toward player1Points, so
        /// gains and losses count up or down visibly.
        /// </summary>
        int player1PointsRunning;


        /// <summary>
        /// Drone sprite. Its Position is copied from enemyDronePosition each update, which is what
        /// the AI actually moves.
        /// </summary>
        Sprite Drone;
        /// <summary>
        /// One-frame flag set when the torpedo hits the gunship. Draw shows the explosion sprite
        /// once and clears it.
        /// </summary>
        bool registerTorpedoHit;
        bool isControllerVibrating = false;
        /// <summary>
        /// Missiles left (125 at start or restart) and the hold-to-fire counter that spaces shots
        /// 11 updates apart.
        /// </summary>
        int JetMissileCount;
        int JetMissileCounter;
        /// <summary>
        /// World scroll applied this update. It is zero when the world is not moving, which also
        /// skips the background wrap check.
        /// </summary>
        Vector2 positionVector;
        /// <summary>
        /// Fixed projectile pools filled in LoadContent: five ship missiles, one drone torpedo and
        /// two ground defence missiles. A projectile is in flight while Visible and is reused once
        /// it turns invisible, so the pools never grow during play.
        /// </summary>
        List<Fireball> shipBullets = new List<Fireball>();
        List<Torpedo> droneBullets = new List<Torpedo>();
        List<Fireball> groundDefenceBullets = new List<Fireball>();
        Sprite HelicopterGunship;
        Sprite BustedLogo;
        Sprite GroundDefence;
        Sprite Explosion;
        Sprite BackgroundScreenOne;
        Sprite BackgroundScreen12;
        Sprite BackgroundScreenTwo;
        Sprite BackgroundScreen21;
        /// <summary>
        /// Background pair. BackgroundLeader is drawn at its own position and BackgroundFollower
        /// directly to its right; Update swaps the roles when a screen scrolls fully off the left.
        /// </summary>
        Sprite BackgroundLeader;
        Sprite BackgroundFollower;
        Sprite ChemicalFacility;
        /// <summary>
        /// Sheet of facility destruction frames, 92 by 76 pixels each, cut out in Draw by
        /// facilityDestructionSpriteXCounter.
        /// </summary>
        Sprite FacilityDestructionSequence;
        Sprite JetSlider;
        /// <summary>
        /// Progress indicator: JetSlider moves along JetSliderBase in proportion to
        /// currentGamePosition / ScreenManager.Stage4Length.
        /// </summary>
        Sprite JetSliderBase;
        /// <summary>
        /// While true, Draw shows a destruction frame in place of the facility. It is cleared only
        /// when the facility respawns or the game restarts.
        /// </summary>
        bool runDestructionSequence;
        /// <summary>
        /// facilityDestructionLocalCounter counts state-machine steps so that the frame index,
        /// facilityDestructionSpriteXCounter, advances every second step.
        /// </summary>
        int facilityDestructionLocalCounter;
        int facilityDestructionSpriteXCounter;
        /// <summary>
        /// One-frame flag set on an explosion from a ship or ground missile hit. Draw shows the
        /// explosion sprite at Explosion.Position once and clears it.
        /// </summary>
        bool registerExplosion;
        /// <summary>
        /// While true, the world keeps scrolling after right is released, scaled by deccelMeter as
        /// it falls from SCROLLSCALE toward 0.
        /// </summary>
        bool deccelerateShip;
        bool bombDropped;
        string enemyKey;
        float deccelMeter;
        /// <summary>
        /// Stage progress. It grows by 0.01 on each update in which the world scrolls or coasts,
        /// and on each update the ship moves forward toward the start X. The stage ends when it
        /// reaches ScreenManager.Stage4Length.
        /// </summary>
        float currentGamePosition;
        /// <summary>
        /// X below which a left-moving enemy helicopter is hidden: 50 pixels left of the viewport's
        /// X.
        /// </summary>
        float helicopterRespawnXPosition;
        Texture2D fuelBar;
        /// <summary>
        /// Aim angle of the ground defence. It is turned toward the gunship each update and used as
        /// the launch direction of the defence's missiles.
        /// </summary>
        float spotlightAngle;
        /// <summary>
        /// Drone position, heading and wander direction, owned by UpdateDrone and Wander;
        /// Drone.Position is copied from enemyDronePosition.
        /// </summary>
        Vector2 enemyDronePosition;
        float enemyDroneOrientation;
        Vector2 enemyDroneWanderDirection;
        /// <summary>
        /// Set when the drone is shot and on restart. The next Update clears it and respawns the
        /// drone off the right edge. While it is set, Draw skips the drone and its torpedo.
        /// </summary>
        bool disabledDrone;
        SpriteFont spriteFont;
        KeyboardState newKeyBoardState;
        /// <summary>
        /// Left X of the gauges and of their labels 60 pixels further left. The gauges are half the
        /// fuel bar texture wide and placed so they end at the title-safe right edge.
        /// </summary>
        int TopRightGuage_XPosition;
        int TopRightGuagePrompt_XPosition;
        GameState currentGameState;
        NuclearFacilityState currentNuclearFacilityState;
        KeyboardState previousKeyboardState;
        /// <summary>
        /// Particle systems created and added to Game.Components in LoadContent. They run as game
        /// components, outside this screen's Update, until removeParticleSystemComponents takes
        /// them out.
        /// </summary>
        ExplosionParticleSystem explosion;
        ExplosionSmokeParticleSystem smoke;
        ExplosionSmokeParticleSystemForFadeOff fadeOffEffect;
        ExplosionSmokeParticleSystemForFadeOff fadeOffEffectDrone;
        /// <summary>
        /// Where the facility explosion particles start: 25 pixels right of and 10 below the
        /// facility's position.
        /// </summary>
        Vector2 explosionPosition;
        /// <summary>
        /// Number of restarts from the game-over state; three or more earn the Perseverance medal
        /// in moveOnToNextScreen.
        /// </summary>
        int gameRestartCounter;
        /// <summary>
        /// Medal flags that start true and can only be cleared during play. flyingBully is lost
        /// when an unhit facility or a surviving ground defence scrolls off the left; bullsEye is
        /// lost only on the latter.
        /// </summary>
        bool flyingBully = true;
        bool bullsEye = true;




        #endregion

        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen_FinalAmbush()
        {
            // Half a second to fade this screen in and out.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion


        #region HANDLE INPUT


        /// <summary>
        /// isGamePaused is cleared on every call and set only when the pause input arrives. Update
        /// reads it while the screen is inactive to keep the gamepad state in sync under the pause
        /// menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Cleared first so a pause from an earlier call does not linger once input reaches
            // this screen again.
            isGamePaused = false;
            if (input.PauseGame)
            {
                // using the instance member values instead of polling here.
                isGamePaused = true;

                // make sure the 360 or XBOX remote doesnt continue to shake when the menu comes up.
                resetControllerVibration();

                // Pause game watch for  Menu Screen.
                this.ScreenManager.AddScreen(new PauseMenu());
            }
        }



        #endregion



        #region EXPLOSIONS

        /// <summary>
        /// Starts the facility explosion. It zeroes the shared CommonVariables.ExplosionPosition,
        /// which Update then shifts along with the world scroll, and emits explosion particles at
        /// the given position.
        /// </summary>
        private void UpdateExplosions(Vector2 facilityPosition)
        {
            CommonVariables.ExplosionPosition = Vector2.Zero;
            // Add the particles at that location
            explosion.AddParticles(facilityPosition);
        }

        #endregion

        #region LOAD / UNLOAD CONTENT

        /// <summary>
        /// Builds every sprite, the projectile pools and the particle systems, places them for the
        /// start of the stage and starts the engine music. The viewport and textures are loaded
        /// before the positions and gauge rectangles that are computed from their sizes.
        /// </summary>
        public override void LoadContent()
        {
            // The ContentManager is created only when absent, so there is a single manager for
            // UnloadContent to unload.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // The first active controller becomes the controlling player for all input and
            // vibration.
            controllingPlayer = ScreenManager.ActiveControllers[0];
            // The string we want to tell our friends about this game
            this.ScreenManager.TellAFriendThisMessage = "Hey, check out this awesome shooter game 'Kapture' on the Indie games channel.";

            // get the status of our game from the screen manager. In this case Jet bullets
            JetMissileCount = 125;

            // get status of player profile / game points from screen manager
            player1Points = this.ScreenManager.PointsEarned;
            // Points carried in from earlier stages. moveOnToNextScreen later subtracts
            // ScreenManager.PointsEarned from the final total to get this stage's points.
            player1PointsRunning = player1Points;

            // The particle systems are registered as game components so they update and draw
            // themselves. Each must be removed again when leaving the screen, which
            // removeParticleSystemComponents does.
            explosion = new ExplosionParticleSystem(ScreenManager.Game, 1);
            ScreenManager.Game.Components.Add(explosion);
            smoke = new ExplosionSmokeParticleSystem(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smoke);

            fadeOffEffect = new ExplosionSmokeParticleSystemForFadeOff(ScreenManager.Game, 2, "SmokeForFadeOff");
            ScreenManager.Game.Components.Add(fadeOffEffect);
            fadeOffEffectDrone = new ExplosionSmokeParticleSystemForFadeOff(ScreenManager.Game, 2, "SmokeForDroneFadeOff");
            ScreenManager.Game.Components.Add(fadeOffEffectDrone);

            vp = ScreenManager.GraphicsDevice.Viewport;

            HelicopterGunship = new Sprite();
            BustedLogo = new Sprite();
            Explosion = new Sprite();
            GroundDefence = new Sprite();
            BackgroundScreenOne = new Sprite();
            BackgroundScreenOne.Scale = 1;
            BackgroundScreen12 = new Sprite();
            BackgroundScreen12.Scale = 1;
            BackgroundScreen21 = new Sprite();
            BackgroundScreen21.Scale = 1;
            Drone = new Sprite();
            Drone.Scale = 1;
            Drone.LoadContent(content, "BlackBird");
            // The drone's origin is its texture centre, so Position marks its centre;
            // UpdateHelicopterFire relies on this when building the drone's hit box.
            Drone.Position = new Vector2(vp.Width / 2, vp.Height / 2);
            Drone.Origin = new Vector2(Drone.mSpriteTexture.Width / 2, Drone.mSpriteTexture.Height / 2);
            BackgroundScreenTwo = new Sprite();
            BackgroundScreenTwo.Scale = 1;
            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1;
            ControllerButtons.LoadContent(content, "ControllerButtons1");
            ChapterName = new Sprite();
            ChapterName.Scale = 1;
            ChapterName.LoadContent(content, "ChapterNames");
            // The chapter title is centred horizontally by its full texture width, with its top at
            // (height − 100) / 2, which centres the 100-pixel-tall strip Draw cuts from the
            // texture.
            ChapterName.Position = new Vector2((vp.Width - ChapterName.mSpriteTexture.Width) / 2, (vp.Height - 100) / 2);
            DestroyedArea = new Sprite();
            DestroyedArea.Scale = 1;
            DestroyedArea.LoadContent(content, "DestroyedArea");
            // The crater starts off screen at (-100, 0) until a ground defence is destroyed.
            DestroyedArea.Position = new Vector2(-100, 0);
            // The drone begins three quarters across and halfway down, e.g. (960, 360) on a 1280 ×
            // 720 viewport.
            enemyDronePosition = new Vector2(3 * vp.Width / 4, vp.Height / 2);

            currentGameState = GameState.MissionInProgress;
            currentNuclearFacilityState = NuclearFacilityState.Visible;


            // A single pooled torpedo, so the drone never has more than one in flight.
            Torpedo _torpedo = new Torpedo();
            _torpedo.LoadContent(content, "EnemyDroneFire");
            _torpedo._fireBall_Life = 800;
            droneBullets.Add(_torpedo);

            // Two ground defence missiles, launched in turn through the shared
            // groundDefenceMissileRespawnInterval countdown.
            Fireball _fireball = new Fireball();
            _fireball.LoadContent(content, "EnemyFire");
            Fireball _fireball2 = new Fireball();
            _fireball2.LoadContent(content, "EnemyFire");
            groundDefenceBullets.Add(_fireball);
            groundDefenceBullets.Add(_fireball2);

            // Five ship missiles cap how many the player can have in flight. tagged marks a
            // missile that has hit the facility; Draw hides tagged missiles.
            Fireball _fireball3 = new Fireball();
            _fireball3.LoadContent(content, "Firepower");
            _fireball3.tagged = false;
            shipBullets.Add(_fireball3);
            Fireball _fireball4 = new Fireball();
            _fireball4.LoadContent(content, "Firepower");
            _fireball4.tagged = false;
            shipBullets.Add(_fireball4);
            Fireball _fireball5 = new Fireball();
            _fireball5.LoadContent(content, "Firepower");
            _fireball5.tagged = false;
            shipBullets.Add(_fireball5);
            Fireball _fireball6 = new Fireball();
            _fireball6.LoadContent(content, "Firepower");
            _fireball6.tagged = false;
            shipBullets.Add(_fireball6);
            Fireball _fireball7 = new Fireball();
            _fireball7.LoadContent(content, "Firepower");
            _fireball7.tagged = false;
            shipBullets.Add(_fireball7);


            // Resets elapsed time so the time spent loading does not reach the first update as one
            // long frame.
            ScreenManager.Game.ResetElapsedTime();
            spriteBatch = ScreenManager.SpriteBatch;
            fuelBar = content.Load<Texture2D>("HealthBar");

            HelicopterGunship.LoadContent(content, "NewJet");
            // The gunship starts left of SCROLL_STARTPOSITION_X, so pushing right first moves the
            // ship forward until it reaches X = 200.
            HelicopterGunship.Position = new Vector2(125, 245);
            BustedLogo.LoadContent(content, "Busted");
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2, (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);
            BustedLogo.Scale = 1.3f;
            GroundDefence.LoadContent(content, "Artillery");
            // The ground defence starts between one and two viewport widths to the right, at a
            // random height in the title-safe area less 50 pixels.
            GroundDefence.Position = new Vector2(
                                                    vp.Width + vp.Width * (float)random.NextDouble(),
                                                    vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());
            GroundDefenceOrigin = new Vector2(GroundDefence.mSpriteTexture.Width / 2, GroundDefence.mSpriteTexture.Height / 2);

            // JET MISSILE LOGO
            MissileLogo = new Sprite();
            MissileLogo.Scale = 1;
            MissileLogo.LoadContent(content, "Missile");
            MissileLogo.Position = new Vector2(vp.TitleSafeArea.Left + 10, vp.TitleSafeArea.Bottom - 50);

            
            EnemyHelicopter = new Sprite();
            EnemyHelicopter.Scale = 1;
            EnemyHelicopter.LoadContent(content, "EnemyHelicopter");
            // The helicopter starts 500 pixels beyond the right edge. At 2 pixels per update it
            // comes into view after 250 updates.
            EnemyHelicopter.Position = new Vector2(vp.Width + 500, vp.TitleSafeArea.Top);
            EnemyHelicopter.Origin = new Vector2(EnemyHelicopter.mSpriteTexture.Width / 4, EnemyHelicopter.mSpriteTexture.Height / 2);
            // used to reset the position of the Enemy helicopter to the right.
            helicopterRespawnXPosition = vp.X - 50;
            Explosion.LoadContent(content, "ShipExplosion");
            BackgroundScreenOne.LoadContent(content, "Terrain1");
            BackgroundScreenOne.Position = new Vector2(0, 0);
            BackgroundScreen12.LoadContent(content, "Terrain12");
            BackgroundScreen12.Position = new Vector2(0, 0);
            BackgroundScreenTwo.LoadContent(content, "Terrain2");
            BackgroundScreenTwo.Position = new Vector2(BackgroundScreenOne.Position.X + BackgroundScreenOne.Size.Width, 0);
            BackgroundScreen21.LoadContent(content, "Terrain21");
            BackgroundScreen21.Position = new Vector2(0, 0);
            BackgroundLeader = BackgroundScreenOne;
            BackgroundFollower = BackgroundScreenTwo;
            ChemicalFacility = new Sprite();
            ChemicalFacility.LoadContent(content, "ChemicalFacility");
            // The facility starts at (500, 400) at full scale, so it is on screen when play
            // begins.
            ChemicalFacility.Position = new Vector2(500, 400);
            ChemicalFacility.Scale = 1;
            FacilityDestructionSequence = new Sprite();
            FacilityDestructionSequence.LoadContent(content, "FacilityDestructionSequence");
            FacilityDestructionSequence.Scale = 1;
            JetSliderBase = new Sprite();
            JetSliderBase.Scale = 1;
            JetSliderBase.LoadContent(content, "SliderBase");
            // The slider base is centred 8 pixels below the title-safe top. The slider starts at
            // the title-safe left at the same height, and Update moves it along the base.
            JetSliderBase.Position = new Vector2((vp.Width - JetSliderBase.mSpriteTexture.Width) / 2, vp.TitleSafeArea.Top + 8);
            JetSlider = new Sprite();
            JetSlider.Scale = 1;
            JetSlider.LoadContent(content, "JetSlider");
            JetSlider.Origin = new Vector2(JetSlider.mSpriteTexture.Width / 2, JetSlider.mSpriteTexture.Height / 2);
            JetSlider.Position = new Vector2(vp.TitleSafeArea.Left, JetSliderBase.Position.Y);
            spriteFont = content.Load<SpriteFont>("Arial");
            // The gauges are placed so their half-texture width ends at the title-safe right edge.
            TopRightGuage_XPosition = vp.TitleSafeArea.Right - fuelBar.Width / 2;
            TopRightGuagePrompt_XPosition = TopRightGuage_XPosition - 60;
            player1PointsRunning = player1Points;

            // Set GamerPresence while playing a game
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                // Show presence while playing a game
                gamer.Presence.PresenceMode = (GamerPresenceMode)41;
                gamer.Presence.PresenceValue = 2;
            }

            // For example, with a 200-pixel-wide bar texture both gauges are 100 × 10 pixels, the
            // health gauge 15 pixels below the fuel gauge.
            fuelBarDestinationRect = new Rectangle(TopRightGuage_XPosition, (vp.TitleSafeArea.Top), fuelBar.Width / 2, 10);
            fuelBarSourceRectGray = new Rectangle(0, 45, fuelBar.Width / 2, 10);
            fuelBarSourceRectWhite = new Rectangle(0, 0, fuelBar.Width / 2, 10);
            healthBarDestinationRect = new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 15, fuelBar.Width / 2, 10);

            // The engine music starts once for the stage; abort, sign-out and stage completion
            // pause the engine sound.
            AudioManager.PlayMusic(this.ScreenManager, "engine_2");

        }
        /// <summary>
        /// Removes the particle components this screen added before unloading its content.
        /// </summary>
        public override void UnloadContent()
        {
            removeParticleSystemComponents();
            content.Unload();
        }

        #endregion

        #region METHODS - MESSAGEBOX - CONFIRMED ACCEPTED / CONFIRMED CANCELLED
        /// <summary>
        /// Called when the abort is confirmed. It records the abort on the profile except in trial
        /// mode, clears this stage's statistics, stops vibration, particles and sounds, and loads
        /// the main menu.
        /// </summary>
        private void ConfirmAbortMessageBoxAccepted(object sender, System.EventArgs e)
        {
            //We don't maintain profile stats if the user is in "trial mode"
            if (!Guide.IsTrialMode)
                this.ScreenManager.UpdateProfile(ScreenManager.MissionStatus.MissionAborted);

            this.ScreenManager.ClearCurrentStageStatistics();
            resetControllerVibration();
            removeParticleSystemComponents();

            AudioManager.EngineSound.Pause();
            AudioManager.PauseMusic("Copter");

            LoadingScreen.Load(this.ScreenManager, false, new MainMenu());
        }

        /// <summary>
        /// Cancelling only removes the confirmation box, leaving the game-over state as it was.
        /// </summary>
        private void ConfirmMessageBoxCancelled(object sender, System.EventArgs e)
        {
            this.ScreenManager.RemoveScreen(confirmAbortMessageBox);
        }

        #endregion


        #region UPDATE
        /// <summary>
        /// While inactive, the screen only resyncs the gamepad. While active, it first handles game
        /// over, sign-out and controller disconnect, each ending the update early. It then runs
        /// fuel, scrolling, ship movement, ground defence, drone, ship missiles, torpedo and
        /// helicopter in that order, eases the shown score and checks for the end of the stage. The
        /// previous input states are saved only after every edge check.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            #region UPDATE - PAUSEGAME

            // if the game is/has been paused keep the controller state in sync.
            // Gameplay screen is the active screen
            if (!IsActive)
            {
                // While paused, the current and previous states are set equal, so a button still
                // held when the pause menu closes does not count as a fresh press.
                if (isGamePaused)
                {
                    player1GamePadState = GamePad.GetState(controllingPlayer);
                    player1PreviousGamePadState = player1GamePadState;
                    
                }
            }
            else if (IsActive) // we need to check to see if the game is still running or has the game stopped.
            {

                // Input is read once per update; every check below uses these snapshots.
                newKeyBoardState = Keyboard.GetState();
                player1GamePadState = GamePad.GetState(controllingPlayer);

                #endregion



                #region UPDATE - GAMESTATUS / OVERANDOUT



                // Either make the game start over, or politely ask the player whether or not to quit the game
                if (currentGameState == GameState.OverAndOut)
                {

                    // playing again
                    if (player1GamePadState.IsButtonDown(Buttons.Y) && player1PreviousGamePadState.IsButtonUp(Buttons.Y)
                        || (newKeyBoardState.IsKeyDown(Keys.Y) && previousKeyboardState.IsKeyUp(Keys.Y)))
                    {
                        // again restart the entire game here.
                        restartGame();

                    }
                    // abort mission
                    else if (player1GamePadState.IsButtonDown(Buttons.X) && player1PreviousGamePadState.IsButtonUp(Buttons.X)
                        || (newKeyBoardState.IsKeyDown(Keys.X) && previousKeyboardState.IsKeyUp(Keys.X)))
                    {
                        // Play sound effect
                        AudioManager.PlaySound(this.ScreenManager, "Error");

                        // Pressing X opens a confirmation box. Its two handlers either load the
                        // main menu or just remove the box.
                        confirmAbortMessageBox = new MessageBoxScreen("Are you sure you want to abort this mission?");

                        confirmAbortMessageBox.Accepted += ConfirmAbortMessageBoxAccepted;
                        confirmAbortMessageBox.Cancelled += ConfirmMessageBoxCancelled;

                        // Vibration is stopped before a menu covers the screen.
                        resetControllerVibration();

                        // use the screen manager to add the screen.
                        this.ScreenManager.AddScreen(confirmAbortMessageBox);

                    }

                    // Verify that the controller vibration setting is off
                    if (isControllerVibrating)
                    {
                        resetControllerVibration();
                    }



                    // Saved here as well because the early return skips the save at the end of
                    // Update; without it the Y and X edge checks would compare against stale
                    // states.
                    previousKeyboardState = newKeyBoardState;
                    player1PreviousGamePadState = player1GamePadState;

                    // In game over nothing else runs: fuel, scrolling, enemies and the stage-end
                    // check are all skipped.
                    return; //done with update
                }


                // return to the main menu if the controlling player has signed out.
                if (Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]] == null)
                {

                    // A null entry means no gamer is signed in on that controller. The stage is
                    // left without a profile update, and the ScreenManager is flagged so the menu
                    // can react.
                    resetControllerVibration();
                    removeParticleSystemComponents();
                    this.ScreenManager.ThrownoutBecauseOfSignOut = true;
                    AudioManager.EngineSound.Pause();
                    AudioManager.PauseMusic("Copter");
                    LoadingScreen.Load(this.ScreenManager, false, new MainMenu());
                    return;
                }

                // processing for controller disconnected
                // first pause the game by using the screenmanager.addscreen menu pause screen.

                if (!player1GamePadState.IsConnected)
                {
                    // show the pause screen 
                    isGamePaused = true;

                    // make sure the 360 or XBOX remote doesnt continue to shake when the menu comes up.
                    resetControllerVibration();

                    // The disconnect flag is left on the ScreenManager for the pause menu, and
                    // this update stops here.
                    this.ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;
                    // Pause game watch for  Menu Screen.
                    this.ScreenManager.AddScreen(new PauseMenu());
                    return;
                }






                #endregion



                #region UPDATE -  FUINEL - CONTROLLER VIBRATION / UPDATE JET SLIDER / CHAPTER NAME DISPLAY FOR TIME CONFIGURED

                // the fuel quantity left decreases over time
                currentFuelLevel -= FUEL_BAR_DECREMENT;
                // The clamp is reached only in this red range, the only range where fuel can drop
                // below 0. It holds the level at exactly 0, so the empty check below still
                // triggers and the bar width in Draw never goes negative.
                if (currentFuelLevel <= fuelBarAlertLevel)
                {
                    fuelBarColor = Color.Red;
                    currentFuelLevel = MathHelper.Clamp(currentFuelLevel, 0, 100);
                }


                // Check to end vibration
                if (isControllerVibrating)
                {
                    // With the counter starting at 10, vibration lasts 10 active updates before it
                    // is stopped.
                    vibrationCounter--;
                    if (vibrationCounter.Equals(0))
                    {
                        resetControllerVibration();
                    }

                }
                // For example, with a 1000-pixel base and currentGamePosition at a quarter of
                // Stage4Length, the slider sits 250 pixels from the base's left edge.
                JetSlider.Position.X = JetSliderBase.Position.X + JetSliderBase.mSpriteTexture.Width * currentGamePosition / ScreenManager.Stage4Length;

                // display Chapter Name for a configured seconds on screen.
                if (!timeToRemoveChapterName)
                {
                    // entryTime is taken on the first update whose whole-second total is nonzero.
                    // With entry 12 and a display time of 3, the title goes away at 16 seconds,
                    // since 16 − 12 = 4 > 3.
                    if (entryTime.Equals(0)) { entryTime = (int)gameTime.TotalGameTime.TotalSeconds; }
                    elapsedSeconds2 = (int)gameTime.TotalGameTime.TotalSeconds;
                    if (elapsedSeconds2 - entryTime > ScreenManager.ChapterNameDisplayTime)
                    {
                        // Only reachable while the flag is false, so the toggle always sets it to
                        // true.
                        timeToRemoveChapterName = !timeToRemoveChapterName;
                    }
                }

                #endregion


                // Reset each update so that, with no scrolling or coasting, the crater shift and
                // the wrap check below see zero movement.
                positionVector = new Vector2(0, 0);
                GroundDefence.Update(gameTime, Vector2.Zero, Vector2.Zero);

                #region UPDATE - GAMEPLAY POSITION + / - (WHILE NOT GAME OVER)

                //*************** Handle game play position and left / right movement
                // scroll the background once the helicopter has reached the start position
                // and the controller is pushed right.
                if (HelicopterGunship.Position.X >= SCROLL_STARTPOSITION_X &&
                    ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight)) || 
                     (newKeyBoardState.IsKeyDown(Keys.Right))))
                {
                    // The multiplication is per component: (−1, 0) × (300, 0) × dt moves the world
                    // 300 pixels per second leftward, 5 pixels per update at 1/60 s. Every world
                    // object gets the same shift so they stay fixed relative to the ground.
                    positionVector = ScrollDirection * ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    BackgroundLeader.Position += positionVector;
                    BackgroundFollower.Position += positionVector;
                    CommonVariables.ExplosionPosition += positionVector;
                    if (GroundDefence.Visible)
                    {
                        GroundDefence.Position += positionVector;
                    }
                    ChemicalFacility.Position += positionVector;
                    // Holding right keeps the meter at SCROLLSCALE, so releasing always starts a
                    // fresh 1.25× coast.
                    deccelerateShip = true;
                    deccelMeter = SCROLLSCALE;
                    currentGamePosition += 0.01f;

                }
                else
                {
                    if (deccelerateShip)
                    {
                        deccelerateShip = true;
                        // The meter is lowered before use, so the first coasting update moves at
                        // 1.20× the full scroll, then 1.15×, and so on. After about 25 updates the
                        // meter reaches 0, coasting stops and the meter is refilled for the next
                        // release.
                        deccelMeter -= 0.05f;
                        positionVector = ScrollDirection * ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds * (deccelMeter);
                        BackgroundLeader.Position += positionVector;
                        BackgroundFollower.Position += positionVector;
                        CommonVariables.ExplosionPosition += positionVector;
                        if (GroundDefence.Visible)
                        {
                            GroundDefence.Position += positionVector;
                        }
                        ChemicalFacility.Position += positionVector;


                        if (deccelMeter <= 0)
                        {
                            deccelerateShip = false;
                            deccelMeter = SCROLLSCALE;
                        }

                        // Coasting advances progress at the same 0.01 per update as pushing right.
                        currentGamePosition += 0.01f;  // Update the position of game play
                    }

                }

                // The crater takes whatever shift was applied this update, including zero.
                DestroyedArea.Position += positionVector;


                if (positionVector.X != 0)
                {
                    // When screen one has scrolled a full width off the left, it becomes the
                    // follower and is parked one pixel past screen two's texture width; with
                    // 1280-pixel screens it moves from −1280 to 1281. Draw places the follower
                    // beside the leader anyway; the parked X matters for the next wrap check.
                    if (BackgroundScreenOne.Position.X <= -BackgroundScreenOne.Size.Width)
                    {

                        BackgroundLeader = BackgroundScreenTwo;
                        BackgroundFollower = BackgroundScreenOne;
                        BackgroundScreenOne.Position.X = BackgroundScreenTwo.mSpriteTexture.Width + 1;
                    }
                    else if (BackgroundScreenTwo.Position.X <= -BackgroundScreenTwo.Size.Width)
                    {


                        BackgroundLeader = BackgroundScreenOne;
                        BackgroundFollower = BackgroundScreenTwo;
                        BackgroundScreenTwo.Position.X = BackgroundScreenOne.mSpriteTexture.Width + 1;
                    }
                }

                // The facility respawns once it is 100 pixels past the left edge.
                if (ChemicalFacility.Position.X < -100)
                {
                    // A facility still Visible here was never hit, which costs the flyingBully
                    // medal.
                    if (currentNuclearFacilityState.Equals(NuclearFacilityState.Visible))
                        flyingBully = false;

                    // The new position is between one and two viewport widths to the right, at a
                    // random height within the title-safe area.
                    ChemicalFacility.Position.X = vp.Width + (vp.Width * (float)random.NextDouble());
                    ChemicalFacility.Position.Y = vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top) * (float)random.NextDouble();
                    ChemicalFacility.Scale = 1;
                    // Higher placements are drawn smaller. On a 720-pixel-high viewport, Y below
                    // 240 gives scale 0.6, Y from 240 to 359 gives 0.75, and lower gives 1.
                    if (ChemicalFacility.Position.Y < (vp.Height / 3))
                    {
                        ChemicalFacility.Scale = .6f;
                    }
                    else if (ChemicalFacility.Position.Y < (vp.Height / 2))
                    {
                        ChemicalFacility.Scale = .75f;
                    }
                    // Respawning resets the state and the destruction drawing, so a facility that
                    // was mid-destruction comes back whole.
                    currentNuclearFacilityState = NuclearFacilityState.Visible;
                    runDestructionSequence = false;
                }

                // move the jet up and down, and forward until it reaches the start position
                bool noVerticalInput = true;
                // Up and down move the ship 3 pixels per update; up wins when both are pressed.
                if ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickUp)) ||
                     (newKeyBoardState.IsKeyDown(Keys.Up)))
                {
                    HelicopterGunship.Position.Y -= 3;
                    noVerticalInput = false;
                }
                else if ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickDown)) || 
                    (newKeyBoardState.IsKeyDown(Keys.Down)))
                {
                    HelicopterGunship.Position.Y += 3;
                    noVerticalInput = false;
                }
                // Before the start X, right moves the ship 3 pixels per update and also counts as
                // progress. From the starting X of 125 it takes 25 updates to reach 200.
                if (HelicopterGunship.Position.X < SCROLL_STARTPOSITION_X)
                {
                    if ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight)) || 
                        (newKeyBoardState.IsKeyDown(Keys.Right)))
                    {
                        HelicopterGunship.Position.X += 3;
                        // update the game position accounting for the acceleration that does occur at the start
                        currentGamePosition += 0.01f;  // Update the position of game play
                    }
                }

                // Without vertical input the ship sinks 0.5 pixels per update while its Y is at
                // most 580 (screen Y grows downward).
                if (HelicopterGunship.Position.Y <= 580)
                {
                    if (noVerticalInput)
                    {
                        HelicopterGunship.Position.Y += .5f;
                    }
                }

                #endregion

                #region UPDATE - HELO POSITION / GROUNDDEFENCE OBJECT POSITION

                // The clamp after all movement keeps the ship in the title-safe band, 10 pixels
                // short of its bottom.
                HelicopterGunship.Position.Y = MathHelper.Clamp(HelicopterGunship.Position.Y, vp.TitleSafeArea.Top, vp.TitleSafeArea.Bottom - 10);


                if (GroundDefence.Visible)
                {
                    UpdateGroundMissiles(gameTime);

                    // While the defence is no further left than X −100 it keeps aiming. Beyond
                    // that it is hidden, and having survived it costs both medals.
                    if (GroundDefence.Position.X > -100)
                    {
                        spotlightAngle = HelperClass.TurnToFace(GroundDefence.Position,
                                                           HelicopterGunship.Position,
                                                           spotlightAngle,
                                                           DEFENCE_TURN_SPEED);
                    }
                    else
                    {
                        GroundDefence.Visible = false;
                        flyingBully = false;
                        bullsEye = false;
                    }

                }
                else
                {
                    // An invisible defence, whether destroyed or gone off the left, respawns on
                    // this update between the right edge and GROUNDDEFENCE_GAP pixels past it.
                    GroundDefence.Position = new Vector2(vp.Width + (GROUNDDEFENCE_GAP * (float)random.NextDouble()),
                                                     vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());
                    GroundDefence.Visible = true;

                }

                #endregion


                #region GAMESTATUS

                // Out of fuel means game over, taking effect from the next Update; the rest of
                // this update still runs.
                if (currentFuelLevel <= 0)
                {
                    // We're out of Fuel. This is serious - Mission aborted!
                    currentGameState = GameState.OverAndOut;
                }

                #endregion


                #region UPDATE - ENEMY HELICOPTER - ENEMYDRONE - HELICOPTER GUNSHIP

                // On the update after the drone was disabled, it respawns instead of moving: X
                // between the right edge and DroneRespawnInterval beyond it, Y from the title-safe
                // top down one viewport height.
                if (!disabledDrone)
                {
                    UpdateDrone(gameTime);
                }
                else
                {
                    disabledDrone = false;
                    enemyDronePosition = new Vector2(
                                        vp.Width + ScreenManager.DroneRespawnInterval * (float)random.NextDouble(),
                                                    vp.TitleSafeArea.Top + (vp.Height * (float)random.NextDouble()));
                }
                Drone.Position = enemyDronePosition;


                HelicopterGunship.Update(gameTime, Vector2.Zero, Vector2.Zero);

                // UpdateHelicopterFire may disable the drone again; in that case the torpedo
                // update below is skipped for this update.
                UpdateHelicopterFire(gameTime);

                if (!disabledDrone)
                {
                    UpdateDroneBullets(gameTime);
                }


                UpdateEnemyHelicopters();

                #endregion

                //  update player 1 points

                player1Points = MathHelper.Clamp(player1Points, 0, 100000);
                // For example, if points jump from 1000 to 1300, the display shows 1001, 1002, and
                // so on, reaching 1300 after 300 updates.
                player1PointsRunning = player1PointsRunning == player1Points ? player1PointsRunning :
                    player1PointsRunning < player1Points ? player1PointsRunning + 1 : player1PointsRunning - 1;


                // Saved after every edge check in this update.
                previousKeyboardState = newKeyBoardState;
                player1PreviousGamePadState = player1GamePadState;

                // Determine if stage complete, and move on to next screen
                if (currentGamePosition >= ScreenManager.Stage4Length)
                {
                    // Reaching the stage length ends the stage; moveOnToNextScreen records
                    // statistics and medals and loads the next screens.
                    currentGameState = GameState.StageCompleted;
                    moveOnToNextScreen();
                }

            }


        }

        #region UPDATE - HELICOPTER FIRE (FIREBALL)
        /// <summary>
        /// Move all of the objects on the screen based off of the elapsed game time.
        /// </summary>
        /// <param name="gameTime">Current game time.</param>
        private void UpdateHelicopterFire(GameTime theGameTime)
        {
            // Object Update methods.		
            Drone.Update(theGameTime, Vector2.Zero, Vector2.Zero);

            // Make a matrix that transforms our drone's local coordinates
            // to world space, accounting for both the drone's origin and the
            // drone's position
            Matrix enemyDroneMatrix =
                           Matrix.CreateTranslation(new Vector3(-Drone.Origin, 0.0f)) *
                           Matrix.CreateTranslation(new Vector3(Drone.Position, 0.0f));

            // The drone texture's rectangle is moved into world space by the matrix above. With
            // the origin at the centre, a 64 × 32 drone at (500, 300) covers about 468 to 532
            // across and 284 to 316 down.
            Rectangle worldSpaceDroneBoundingBox =
                HelperClass.CalculateBoundingRectangle(
                    new Rectangle(0, 0, Drone.mSpriteTexture.Width, Drone.mSpriteTexture.Height), enemyDroneMatrix);


            // Each visible ship missile is moved once, then tested in turn against the drone, the
            // enemy helicopter, the ground defence and the facility.
            foreach (Fireball bullet in this.shipBullets)
            {

                #region UPDATE - HELICOPTER FIRE
                if (bullet.Visible)
                {
                    // move the bullet and check for intersections with the target.

                    // First we update the location of the bullet using the
                    // Update() method in the Fireball class
                    bullet.Update(theGameTime);
                    // A drone hit gives 300 points and counts as a drone hit and a hit on target.
                    // Disabling the drone also hides its torpedo.
                    if (bullet.Size.Intersects(worldSpaceDroneBoundingBox))
                    {
                        // add to player 1 points for an accurate hit
                        this.player1Points += 300;
                        this.ScreenManager.CurrentStageStatistics._droneHits++;
                        this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;


                        disabledDrone = true;
                        // need to disable the torpedo on screen if drone has been hit b/c after the drone
                        // disabled torpedo still appeared if on screen.
                        // disable TORPEDO
                        foreach (Torpedo t in this.droneBullets)
                        {
                            t.Visible = false;
                        }
                        AudioManager.PlaySound(this.ScreenManager, "Explosion3");
                        bullet.Visible = false;
                        // register that an explosion has occurred. Used for drawing method.
                        registerExplosion = true;
                        Explosion.Position = bullet.Position;
                        fadeOffEffect.AddParticles(Explosion.Position);

                    }

                    // The helicopter's Update runs here, once per visible missile in this loop.
                    if (EnemyHelicopter.Visible)
                    {
                        // First we update the location of the copter
                        EnemyHelicopter.Update(theGameTime, Vector2.Zero, Vector2.Zero);

                        // A helicopter hit gives 50 points, hides the helicopter until it respawns
                        // on the next UpdateEnemyHelicopters call, stops the copter sound and
                        // emits fadeOffEffectDrone particles.
                        if (bullet.Size.Intersects(EnemyHelicopter.Size))
                        {
                            AudioManager.PlaySound(this.ScreenManager, "Explosion3");
                            this.player1Points += 50;
                            // stage hits on target incremented for increased score on their personal rating
                            this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                            EnemyHelicopter.Visible = false;
                            bullet.Visible = false;

                            // register that an explosion has occurred. Used for drawing method.
                            registerExplosion = true;
                            Explosion.Position = bullet.Position;
                            AudioManager.PauseMusic("Copter");
                            fadeOffEffectDrone.AddParticles(Explosion.Position);

                        }
                    }

                    // A ground defence hit gives 150 points and puts the crater where the defence
                    // stood. Update respawns the defence off the right edge on a later update,
                    // because it is no longer Visible.
                    if (bullet.Size.Intersects(GroundDefence.Size))
                    {
                        GroundDefence.Visible = false;
                        this.player1Points += 150;
                        this.ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                        AudioManager.PlaySound(this.ScreenManager, "Explosion3");
                        DestroyedArea.Position = GroundDefence.Position;
                        bullet.Visible = false;
                        registerExplosion = true;
                        Explosion.Position = bullet.Position;
                    }

                    // The facility state machine runs inside the per-missile loop. It advances one
                    // step for each visible missile per update and holds while no missile is
                    // visible.
                    switch (currentNuclearFacilityState)
                    {
                        case NuclearFacilityState.Disabled:
                            break;
                        case NuclearFacilityState.Visible:
                            ChemicalFacility.Update(theGameTime, new Vector2(0, 0), new Vector2(0, 0));
                            if (bullet.Size.Intersects(ChemicalFacility.Size))
                            {

                                // We've successfully disabled this facility.
                                bullet.tagged = true;
                                // The hit gives 200 points through SCROLL_STARTPOSITION_X. The
                                // tagged missile keeps moving but Draw no longer shows it; it is
                                // hidden when the destruction sequence ends.
                                this.player1Points += SCROLL_STARTPOSITION_X;
                                this.ScreenManager.CurrentStageStatistics._facilityHits++;
                                this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                                currentNuclearFacilityState = NuclearFacilityState.Hit;
                                explosionPosition = this.ChemicalFacility.Position + new Vector2(25, 10);
                                UpdateExplosions(explosionPosition);
                                break;
                            }
                            break;
                        // Hit lasts one step: it plays the explosion sound, restarts the frame
                        // index and turns on the destruction drawing.
                        case NuclearFacilityState.Hit:
                            // Play sound effect
                            AudioManager.PlaySound(this.ScreenManager, "Explosion");

                            currentNuclearFacilityState = NuclearFacilityState.DestructionSequence;
                            facilityDestructionSpriteXCounter = 0;
                            runDestructionSequence = true;
                            break;

                        // The frame index advances every second step. After four advances (eight
                        // steps) the facility becomes Disabled and the tagged missile is hidden,
                        // while Draw keeps the last frame index until the facility respawns.
                        case NuclearFacilityState.DestructionSequence:
                            facilityDestructionLocalCounter++;
                            if (facilityDestructionLocalCounter > 1)
                            {
                                facilityDestructionLocalCounter = 0;
                                facilityDestructionSpriteXCounter++;
                                if (facilityDestructionSpriteXCounter >= 4)
                                {
                                    if (bullet.tagged)
                                        bullet.Visible = false;
                                    currentNuclearFacilityState = NuclearFacilityState.Disabled;
                                    break;
                                }
                            }
                            break;
                    }
                }
                #endregion
            }

            #region UPDATE - BULLET FIRE / SEND FIREBALL

            // fire a missile while the fire button is held, limited by the missile counter.
            if ((player1GamePadState.IsButtonDown(Buttons.A)) || newKeyBoardState.IsKeyDown(Keys.B))
            {
                // While fire is held, the counter rises each update and a shot goes out when it
                // passes 10, so shots come every 11th update, about 5.5 a second at 60 updates a
                // second. Releasing sets the counter to 11, so the next press fires at once (12 >
                // 10).
                JetMissileCounter++;
                if (JetMissileCounter > 10)
                {
                    // A missile is spent only when a pooled ship missile is free, so holding fire
                    // with all five in flight costs nothing.
                    if (JetMissileCount > 0 && shipBullets.Exists(b => !b.Visible))
                    {
                        // A missile is deducted only when one of the five ship bullets is free
                        // for ShootFireball.
                        JetMissileCount--;
                        // send fireball to screen.
                        ShootFireball();
                        AudioManager.PlaySound(this.ScreenManager, "MissileFired");
                    }

                    // reset missile counter
                    JetMissileCounter = 0;
                }
            }
            else
            {
                //allow the controller to be able to shoot here.
                JetMissileCounter = 11;
            }

            #endregion

        }
        #endregion

        #region UPDATE - DRONE BULLETS
        /// <summary>
        /// The single torpedo homes on the gunship at DEFENCE_TURN_SPEED. A hit costs 50 points and
        /// counts as a hit taken, but unlike a ground missile it leaves health unchanged. Whenever
        /// the torpedo is invisible, it is relaunched on the same call from the drone along the
        /// drone's heading, so one is in flight on every update this runs.
        /// </summary>
        private void UpdateDroneBullets(GameTime theGameTime)
        {

            // get all of the enemy drone bullets that are visible inside the game window - this 
            // uses the enemy drone torpedo class.
            foreach (Torpedo bullet in this.droneBullets)
            {

                if (bullet.Visible)
                {
                    // Move the torpedo
                    bullet.currentTorpedoAngle = HelperClass.TurnToFace(bullet.Position,
                                                          HelicopterGunship.Position,
                                                          bullet.currentTorpedoAngle,
                                                          DEFENCE_TURN_SPEED);

                    // Verify position of torpedo and helicopter
                    Vector2 difference = new Vector2((float)Math.Cos(bullet.currentTorpedoAngle),
                                                          (float)Math.Sin(bullet.currentTorpedoAngle));
                    // The heading becomes a unit direction: angle 0 gives (1, 0), rightward, and
                    // π/2 gives (0, 1), downward on screen.
                    bullet.mDirection = difference;
                    bullet.Update(theGameTime);

                    //check for a potential explosion
                    if (bullet.Size.Intersects(HelicopterGunship.Size))
                    {
                        // Play sound effect
                        AudioManager.PlaySound(this.ScreenManager, "hithard");

                        // the player loses points for being hit by a torpedo
                        this.player1Points -= 50;
                        this.ScreenManager.CurrentStageStatistics._hitsTaken++;
                        registerTorpedoHit = true;
                        Explosion.Position = bullet.Position;
                        
                        // turn off torpedo
                        bullet.Visible = false;
                        
                    }
                }
                else
                {
                    // Initialize Torpedo firing.
                    bullet.Visible = true;
                    // The launch direction follows the drone's current heading, not the line to
                    // the gunship; homing starts on the next update.
                    bullet.enemyDroneOrientation = enemyDroneOrientation;
                    // Verify position of torpedo and helicopter
                    Vector2 difference = new Vector2((float)Math.Cos(enemyDroneOrientation),
                                                          (float)Math.Sin(enemyDroneOrientation));
                    bullet.Fire(Drone.Position, new Vector2(300, 300), difference);
                }
            }
        }
        #endregion

        #region UPDATE - BOMBER BULLETS
        /// <summary>
        /// Runs only while the ground defence is visible. Visible missiles move and are tested
        /// against the gunship; idle ones wait for the shared countdown, then launch from the
        /// defence along spotlightAngle. With an interval of 60 and both idle at 0, the first
        /// launches and sets 60, and the second lowers it to 59 in that call. The second then
        /// launches 60 calls later, if it stays idle.
        /// </summary>
        private void UpdateGroundMissiles(GameTime theGameTime)
        {
            foreach (Fireball bullet in this.groundDefenceBullets)
            {
                if (bullet.Visible)
                {

                    bullet.Update(theGameTime);
                    if (bullet.Size.Intersects(HelicopterGunship.Size))
                    {
                        // Play sound effect
                        AudioManager.PlaySound(this.ScreenManager, "hithard");
                        // Vibration starts only when enabled in the session settings; Update stops
                        // it after 10 updates.
                        if (this.ScreenManager.SessionParameters.gameVibrationEnabled)
                        {
                            isControllerVibrating = true;
                            GamePad.SetVibration(controllingPlayer, 1.0f, 1.0f);
                        }
                        this.player1Points -= 50;
                        this.ScreenManager.CurrentStageStatistics._hitsTaken++;

                        // For example, with a decrement of 20, health goes 80, 60, 40, then 20
                        // (red) and 0 (game over): five hits end the mission.
                        currentHealthLevel -= ScreenManager.Stage4HealthDecrement;
                        if (currentHealthLevel <= healthBarAlertLevel)
                        {
                            healthBarColor = Color.Red;
                            // Has the helicopter been taken out yet?
                            if (currentHealthLevel <= 0)
                            {
                                // We're out of Health. This is serious - Mission aborted!
                                currentGameState = GameState.OverAndOut;
                            }
                        }

                        bullet.Visible = false;
                        registerExplosion = true;
                        Explosion.Position = bullet.Position;
                    }

                }
                else
                {
                    if (groundDefenceMissileRespawnInterval.Equals(0))
                    {
                        bullet.Visible = true;
                        // The life value is reset on every launch, since the missile is reused
                        // from the pool.
                        bullet._fireBall_Life = 500;
                        Vector2 difference = new Vector2((float)Math.Cos(spotlightAngle),
                                                              (float)Math.Sin(spotlightAngle));
                        // the firing speed depends on how far the game has progressed
                        if (this.currentGamePosition < ScreenManager.Stage3Length)
                        {
                            bullet.Fire(GroundDefence.Position, ScreenManager.Stage3GroundFiringSpeed, difference);
                        }
                        else
                        {
                            bullet.Fire(GroundDefence.Position, ScreenManager.Stage4GroundFiringSpeed, difference);
                        }


                        // Each launch restarts the shared countdown, spacing launches from either
                        // missile.
                        groundDefenceMissileRespawnInterval = ScreenManager.GroundDefenceMissileRespawnInterval;

                    }
                    else
                    {
                        // Each idle missile lowers the countdown by one per call, never below 0.
                        groundDefenceMissileRespawnInterval = groundDefenceMissileRespawnInterval.Equals(0) ? 0 : groundDefenceMissileRespawnInterval - 1;
                    }
                }
            }
        }

        #endregion

        #region UPDATE - HELICOPTERS
        /// <summary>
        /// A visible helicopter moves 2 pixels left per call and is hidden once past
        /// helicopterRespawnXPosition, which stops the copter sound. An invisible one, whether it
        /// flew off or was shot, respawns on the next call at X between one and two viewport widths
        /// and Y from the title-safe top down one viewport height.
        /// </summary>
        public void UpdateEnemyHelicopters()
        {
            if (EnemyHelicopter.Visible)
            {
                EnemyHelicopter.Position += EnemyHelicopterVelocity;

                // if the helicopter has gone past -50 then turn the visibility off.
                if (EnemyHelicopter.Position.X < helicopterRespawnXPosition)
                {
                    EnemyHelicopter.Visible = false;

                    // turn off helicopter sound if visible is false because it ran outside the window.
                    // stop sounds
                    AudioManager.PauseMusic("Copter");

                }
                else if (EnemyHelicopter.Position.X < vp.Width
                    && !AudioManager.IsCopterSoundPlaying)
                {
                    // The copter sound starts once the helicopter crosses into view; the
                    // IsCopterSoundPlaying check keeps it from being restarted on every update.
                    AudioManager.PlayMusic(this.ScreenManager, "Copter");
                }
            }
            else
            {
                // respawn the enemy helicopter off the right side of the screen.
                EnemyHelicopter.Visible = true;
                EnemyHelicopter.Position = new Vector2(vp.Width + (vp.Width * (float)random.NextDouble()),
                        vp.TitleSafeArea.Top + vp.Height * (float)random.NextDouble());
            }
        }

        #endregion

        #region METHOD - SHOOT FIREBALL
        /// <summary>
        /// Launches the first free ship missile 85 pixels right of and 15 below the gunship's
        /// position, moving straight right at speed 600. If all five are visible it does nothing,
        /// which is why the caller checks for a free one first.
        /// </summary>
        private void ShootFireball()
        {
            // shoot the fireballs off the gunship using the fireball class.
            foreach (Fireball bullet in this.shipBullets)
            {
                if (!bullet.Visible)
                {
                    // Clearing tagged makes a reused missile that last hit the facility visible to
                    // Draw again.
                    bullet.tagged = false;
                    bullet.Fire(new Vector2(HelicopterGunship.Position.X + 85, HelicopterGunship.Position.Y + 15), new Vector2(600, 0), new Vector2(1, 0));
                    break;
                }
            }
        }
        #endregion

        #region UPDATE - UPDATE DRONE

        private void UpdateDrone(GameTime gameTime)
        {
            // The distance is measured from the drone sprite's position, which was copied from
            // enemyDronePosition on the previous update.
            float distanceToPlayer = Vector2.Distance(Drone.Position,
                                                 HelicopterGunship.Position);


            // As the computer player wanders to different areas of the map,
            // or gets closer to the player, we update the computer player's
            // AI state to reflect these changing conditions.
            if (distanceToPlayer > EnemyDroneEngageDistance + EnemyDroneHysteresis)
            {
                // Above 600 pixels the drone wanders, below 400 it accosts; between the two the
                // previous state is kept.
                enemyDroneState = DroneAIState.Wander;
            }
            else if (distanceToPlayer < EnemyDroneEngageDistance - EnemyDroneHysteresis)
            {
                enemyDroneState = DroneAIState.Accosting;
            }


            float maxSpeed;
            Vector2 target;

            switch (enemyDroneState)
            {
                // If we're in the accosting mode, we move at full speed. Otherwise,
                // we wander slowly.
                case DroneAIState.Accosting:
                    // turn to face the target
                    target = new Vector2(HelicopterGunship.Position.X + 400, HelicopterGunship.Position.Y);
                    // The drone aims at a point 400 pixels right of the gunship: with the gunship
                    // at (200, 300) it heads for (600, 300).
                    enemyDroneOrientation = HelperClass.TurnToFace(enemyDronePosition, target, enemyDroneOrientation, EnemyDroneTurnSpeed);
                    maxSpeed = MaxEnemyDroneSpeed;
                    break;

                default:
                    Wander(
                        enemyDronePosition,
                        ref enemyDroneWanderDirection,
                        ref enemyDroneOrientation,
                        EnemyDroneTurnSpeed);
                    // Wandering moves at a quarter of full speed, 1.25 pixels per update.
                    maxSpeed = MaxEnemyDroneSpeed * 0.25f;
                    break;
            }


            // Move in the direction we're facing at the chosen speed.
            Vector2 faceTarget = new Vector2((float)Math.Cos(enemyDroneOrientation),
                                              (float)Math.Sin(enemyDroneOrientation));
            // The drone moves along its heading by the chosen speed each update; accosting covers
            // 5 pixels per update.
            enemyDronePosition += faceTarget * maxSpeed;
        }

        #endregion

        /// <summary>
        /// Controls how the computer player wanders in a random direction.
        /// </summary>
        private void Wander(Vector2 position, ref Vector2 wanderDirection, ref float orientation, float turnSpeed)
        {
            // Randomly adjust the direction we've been wandering in.
            wanderDirection.X += MathHelper.Lerp(-0.25f, 0.25f, (float)random.NextDouble());
            // Each axis is nudged by a random amount between −0.25 and 0.25, so the wander
            // direction drifts gradually.
            wanderDirection.Y += MathHelper.Lerp(-0.25f, 0.25f, (float)random.NextDouble());
            // The zero check keeps Normalize from dividing by a zero length, which would give NaN
            // components.
            if (wanderDirection != Vector2.Zero)
                wanderDirection.Normalize();


            // Turn toward the wander direction (which will effectively result in
            // the player wandering towards its wander direction).
            orientation = HelperClass.TurnToFace(position,
                                                 position + wanderDirection,
                                                 orientation,
                                                 0.15f * turnSpeed);

            // Add an additional little bit of turning toward the center if the
            // computer player is getting around the edges of the map.
            Vector2 center = Vector2.Zero;

            // This local viewport hides the vp field and reads the viewport fresh on each call.
            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            center.X = vp.Width / 2;
            center.Y = ScreenManager.GraphicsDevice.Viewport.Height / 2;

            float centroidDistance = Vector2.Distance(center, position);

            float maxDistance = Math.Min(center.Y, center.X);
            // The pull toward the centre grows with the square of distance. On 1280 × 720 the
            // centre is (640, 360) and maxDistance is 360. A drone 360 pixels out gets 0.3 × 1 ×
            // 0.1 = 0.03 per update, one 720 out gets 0.3 × 4 × 0.1 = 0.12, against a wander turn
            // of 0.015.
            float scalingFactor = centroidDistance / maxDistance;

            float turnScaling = 0.3f * scalingFactor * scalingFactor * turnSpeed;

            // The centre turn comes after the wander turn, so near the edges it outweighs the
            // random drift.
            orientation = HelperClass.TurnToFace(position,
                                                 center,
                                                 orientation,
                                                 turnScaling);
        }

        /// <summary>
        /// Clamp a location to the viewable area of the viewport. This is used to
        /// keep the target from visibly moving off screen
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        private Vector2 ClampToViewport(Vector2 vector)
        {
            // Each coordinate is limited to the viewport's range, right and bottom edges included.
            // On a 1280 × 720 viewport at the origin, (−20, 900) becomes (0, 720).
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            vector.X = MathHelper.Clamp(vector.X, viewport.X, viewport.X + viewport.Width);
            vector.Y = MathHelper.Clamp(vector.Y, viewport.Y, viewport.Y + viewport.Height);
            return vector;
        }

        #endregion	


        #region DRAW
        /// <summary>
        /// Everything goes into one SpriteBatch pass. The draw order sets the layering, with later
        /// draws covering earlier ones: backgrounds, facility, crater, ship missiles, drone and
        /// torpedo, explosions, ground missiles, ground defence, helicopter, gunship, then the HUD.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.DarkKhaki);


            spriteBatch.Begin();
            // The Terrain12 and Terrain21 layers are drawn 4 pixels left of screens two and one,
            // underneath them.
            spriteBatch.Draw(BackgroundScreen12.mSpriteTexture, new Vector2(BackgroundScreenTwo.Position.X - 4, 0), null, Color.White, 0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
            spriteBatch.Draw(BackgroundScreen21.mSpriteTexture, new Vector2(BackgroundScreenOne.Position.X - 4, 0), null, Color.White, 0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
            // The follower is drawn directly right of the leader's texture, whatever its own
            // position says.
            spriteBatch.Draw(BackgroundFollower.mSpriteTexture, new Vector2(BackgroundLeader.Position.X + BackgroundLeader.mSpriteTexture.Width, 0), null, Color.White, 0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
            BackgroundLeader.Draw(spriteBatch);
            // Destruction frame n is cut from X = 92n + 1; frame 2, for instance, starts at 185.
            // It is drawn at the facility's position and scale.
            if (runDestructionSequence)
            {
                spriteBatch.Draw(FacilityDestructionSequence.mSpriteTexture,
                    this.ChemicalFacility.Position,
                    new Rectangle((facilityDestructionSpriteXCounter * 92) + 1, 0, 92, 76),
                    Color.White,
                    0f,
                    Vector2.Zero,
                    this.ChemicalFacility.Scale,
                    SpriteEffects.None,
                    0);
            }
            else
            {
                this.ChemicalFacility.Draw(spriteBatch);
            }

            // The crater uses the ground defence's origin, so it is centred where the defence
            // stood.
            spriteBatch.Draw(DestroyedArea.mSpriteTexture, DestroyedArea.Position, null, Color.White, 0f, GroundDefenceOrigin, 1.0f, SpriteEffects.None, 0);


            // display the resulting shots 
            foreach (Fireball bullet in this.shipBullets)
            {
                // Tagged missiles have already hit the facility and are not drawn.
                if (bullet.Visible && !bullet.tagged)
                {
                    spriteBatch.Draw(bullet.mSpriteTexture, bullet.Position, null, Color.White, 0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0f);
                }
            }


            // A drone disabled on this update is not drawn, and its torpedo is skipped as well.
            if (!disabledDrone)
            {
                // Display the drone torpedoes
                foreach (Torpedo bullet in this.droneBullets)
                {
                    bullet.Draw(spriteBatch);
                }
                spriteBatch.Draw(Drone.mSpriteTexture, Drone.Position, null, Color.White, 0f, Drone.Origin, 1.0f, SpriteEffects.None, 0f);
            }

            if (registerExplosion)
            {
                // The flag is cleared as it is used, so each explosion sprite appears for a single
                // draw.
                registerExplosion = false;
                Explosion.Draw(spriteBatch);
            }

            foreach (Fireball bullet in this.groundDefenceBullets)
            {
                bullet.Draw(spriteBatch);
            }


            if (this.GroundDefence.Visible)
            {
                spriteBatch.Draw(GroundDefence.mSpriteTexture, GroundDefence.Position, null, Color.White, 0f, GroundDefenceOrigin, 1.0f, SpriteEffects.None, 0f);
            }


            // display the enemy helicopter with animated wings
            if (EnemyHelicopter.Visible == true)
            {
                // switch the wing frame every few draws
                spriteBatch.Draw(EnemyHelicopter.mSpriteTexture, EnemyHelicopter.Position,
                    new Rectangle((helicopterWingsToDisplay - 1) * 108, 0, 108, 38), Color.White, 0f, EnemyHelicopter.Origin, 1.0f, SpriteEffects.None, 0f);

                // The post-increment compares the old value. Values 1 to 5 pass, and at 6 the
                // frame flips and the counter restarts at 1, so the rotor frame changes every
                // sixth draw.
                if (helicopterWingsSwitch++ > 5)
                {
                    helicopterWingsToDisplay = helicopterWingsToDisplay == 1 ? 2 : 1;
                    helicopterWingsSwitch = 1;
                }
            }






            // display the helo
            HelicopterGunship.Draw(spriteBatch);
            // draw the torpedo hit explosion once.
            if (registerTorpedoHit)
            {
                Explosion.Draw(spriteBatch);
                // Cleared after drawing so a torpedo hit shows for a single draw.
                registerTorpedoHit = false;

            }

            // display the jet slider configuration and movement and quantity
            // used to indicate your position in the game field / distance left to travel.
            JetSliderBase.Draw(spriteBatch);
            JetSlider.Draw(spriteBatch);
            spriteBatch.DrawString(spriteFont, "Fuel", new Vector2(TopRightGuagePrompt_XPosition, vp.TitleSafeArea.Top), Color.White);
            spriteBatch.Draw(fuelBar, fuelBarDestinationRect, fuelBarSourceRectGray, Color.Gray);
            // Each gauge has three layers: a gray base, the coloured fill, and a white overlay.
            // For a 200-pixel-wide texture and fuel 42.7, the fill is (int)(100 × 0.427) = 42
            // pixels wide.
            spriteBatch.Draw(fuelBar, new Rectangle(TopRightGuage_XPosition, (vp.TitleSafeArea.Top), (int)(fuelBar.Width / 2 * (currentFuelLevel / 100)), 10), fuelBarSourceRectGray, fuelBarColor);
            spriteBatch.Draw(fuelBar, fuelBarDestinationRect, fuelBarSourceRectWhite, Color.White);

            spriteBatch.DrawString(spriteFont, "Health", new Vector2(TopRightGuagePrompt_XPosition, vp.TitleSafeArea.Top + 15), Color.White);
            spriteBatch.Draw(fuelBar, healthBarDestinationRect, fuelBarSourceRectGray, Color.Gray);
            spriteBatch.Draw(fuelBar, new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 15, (int)(fuelBar.Width / 2 * (currentHealthLevel / 100)), 10), fuelBarSourceRectGray, healthBarColor);
            spriteBatch.Draw(fuelBar, healthBarDestinationRect, fuelBarSourceRectWhite, Color.White);

            // PLAYER POINTS DRAW UPDATE
            spriteBatch.DrawString(spriteFont, "Points: " + player1PointsRunning.ToString(), new Vector2(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 30) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, "Points: " + player1PointsRunning.ToString(), new Vector2(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 30), Color.White);
            // The title strip comes from a fixed 1000 × 100 region of the chapter names texture.
            if (!timeToRemoveChapterName)
            {
                // chapter name in beginning of game play
                spriteBatch.Draw(ChapterName.mSpriteTexture, ChapterName.Position, new Rectangle(0, 201, 1000, 100), Color.White);
            }

            // description of remaining airoplane missiles
            spriteBatch.Draw(MissileLogo.mSpriteTexture, new Vector2(MissileLogo.Position.X, MissileLogo.Position.Y + counterOffset), Color.White);
            // Black text offset by shadowOffset goes first, so the white copy above it appears
            // shadowed.
            spriteBatch.DrawString(spriteFont, JetMissileCount.ToString(), new Vector2(MissileLogo.Position.X + 70, MissileLogo.Position.Y - 5 + counterOffset) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, JetMissileCount.ToString(), new Vector2(MissileLogo.Position.X + 70, MissileLogo.Position.Y - 5 + counterOffset), Color.White);

            if (this.currentGameState.Equals(GameState.MissionInProgress))
            {
                // Controller hints show until progress passes Stage4ControllerButtonHide. After
                // that, counterOffset drops the missile count by 25 pixels.
                if (currentGamePosition <= ScreenManager.Stage4ControllerButtonHide)
                {

                    // Display the controller buttons to help the player.
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 24),
                        new Rectangle(0, 55, 288, 54), Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 150, vp.TitleSafeArea.Bottom - 29),
                         new Rectangle(0, 0, 288, 54), Color.White, 0.0f, Vector2.Zero, .65f, SpriteEffects.None, 0.0f);
                }
                else
                {
                    // asjust the display range of the jetmissile count sprite
                    counterOffset = 25;
                }
            }
            else if (this.currentGameState.Equals(GameState.OverAndOut))
            {
                // Game over shows the logo, returns the missile count to its normal place and
                // draws the play-again and abort prompts.
                BustedLogo.Draw(spriteBatch);
                counterOffset = 0;


                // Display the controller buttons to play again or abort
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 25),
                    new Rectangle(0, 109, 288, 54), Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 160, vp.TitleSafeArea.Bottom - 25),
                    new Rectangle(0, 379, 288, 54), Color.White, 0.0f, Vector2.Zero, .65f, SpriteEffects.None, 0.0f);
            }
            spriteBatch.End();




            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }


        #endregion


        #region OTHER METHODS

        /// <summary>
        /// Used to reset the vib motor since there is lag to turning it off.
        /// </summary>
        private void resetControllerVibration()
        {
            // Stops both motors, clears the flag and refills the counter, so the next vibration
            // lasts a full 10 updates.
            GamePad.SetVibration(controllingPlayer, 0.0f, 0.0f);
            isControllerVibrating = false;
            vibrationCounter = 10;
        }

        /// <summary>
        /// Resets the stage for another attempt from the game-over state without reloading content.
        /// Points return to those carried in and missiles to 125. Every sprite, pool and gauge is
        /// repositioned or refilled, and the stage statistics are cleared while the restart count
        /// goes up.
        /// </summary>
        private void restartGame()
        {

            if (isControllerVibrating)
            {
                resetControllerVibration();
            }

            // get the status of our game from the screen manager.
            JetMissileCount = 125;

            // get status of player profile / game points from screen manager
            player1Points = this.ScreenManager.PointsEarned;
            player1PointsRunning = player1Points;

            //********
            // reset variables and start the game over when asked with 
            // game over. AND OUT.
            //********
            // reset the distance that the helicopter deccelerates to a stop
            deccelMeter = SCROLLSCALE;
            // reset the missile counter
            JetMissileCounter = 0;


            currentGameState = GameState.MissionInProgress;
            currentNuclearFacilityState = NuclearFacilityState.Visible;
            HelicopterGunship.Position = new Vector2(125, 245);
            // Marking the drone disabled makes the next Update respawn it off the right edge.
            disabledDrone = true;
            // disable the torpedo - can cause game over to shoot torpedo off screen.
            foreach (Torpedo bullet in this.droneBullets)
            {
                bullet.Visible = false;
            }
            foreach (Fireball bullet in this.shipBullets)
            {
                bullet.Visible = false;

            }
            foreach (Fireball bullet in this.groundDefenceBullets)
            {
                bullet.Visible = false;
            }
            GroundDefence.Position = new Vector2(vp.Width + (vp.Width * (float)random.NextDouble()),
                                                     vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());
            // reset the chemical facility
            this.ChemicalFacility.Position = new Vector2(500, 400);
            this.ChemicalFacility.Scale = 1;
            // set fuel, health and bar to full at beginning of game.
            currentFuelLevel = EnemyDroneHysteresis;
            currentHealthLevel = EnemyDroneHysteresis;
            fuelBarColor = Color.LightGreen;
            healthBarColor = Color.LightGreen;

            // reset our position on the map.
            currentGamePosition = 0;
            // reset the status of everything to starting position.
            BackgroundScreenOne.Position = new Vector2(0, 0);
            // As in LoadContent, screen two starts directly right of screen one, with screen one
            // leading.
            BackgroundScreenTwo.Position = new Vector2(BackgroundScreenOne.Position.X + BackgroundScreenOne.Size.Width, 0);
            BackgroundLeader = BackgroundScreenOne;
            BackgroundFollower = BackgroundScreenTwo;
            DestroyedArea.Position = new Vector2(-100, 0);


            // game rating to display games played multiple times.
            flyingBully = true;
            bullsEye = true;
            this.ScreenManager.CurrentStageStatistics._droneHits = 0;
            this.ScreenManager.CurrentStageStatistics._missilesUsed = 0;
            this.ScreenManager.CurrentStageStatistics._hitsOnTarget = 0;
            // Counted for the Perseverance medal in moveOnToNextScreen.
            gameRestartCounter++;


            // Objects statistics clearing
            this.ScreenManager.CurrentStageStatistics._droneHits = 0;
            this.ScreenManager.CurrentStageStatistics._groundDefenceHits = 0;
            this.ScreenManager.CurrentStageStatistics._facilityHits = 0;
            this.ScreenManager.CurrentStageStatistics._hitsOnTarget = 0;
            this.ScreenManager.CurrentStageStatistics._hitsTaken = 0;

            counterOffset = 0;
            runDestructionSequence = false;
            facilityDestructionLocalCounter = 0;
            facilityDestructionSpriteXCounter = 0;
        }

        /// <summary>
        /// Must run before leaving the screen. The four particle systems were added to
        /// Game.Components in LoadContent and would otherwise stay there.
        /// </summary>
        private void removeParticleSystemComponents()
        {
            // removes the particle systems as game components
            ScreenManager.Game.Components.Remove(explosion);
            ScreenManager.Game.Components.Remove(smoke);
            ScreenManager.Game.Components.Remove(fadeOffEffect);
            ScreenManager.Game.Components.Remove(fadeOffEffectDrone);
        }

        /// <summary>
        /// Records the stage results, carries points and missiles into the ScreenManager, sets the
        /// medal flags, stops sound, vibration and particles, then loads the mission objective
        /// screen.
        /// </summary>
        private void moveOnToNextScreen()
        {

            // store the amount of points earned and missiles used during this stage.
            this.ScreenManager.CurrentStageStatistics._pointsEarned = this.player1Points - this.ScreenManager.PointsEarned;
            // Missiles used is 125 minus those left; with 40 left that is 85. Points earned are
            // the difference from the points carried in, e.g. 6200 − 5000 = 1200.
            this.ScreenManager.CurrentStageStatistics._missilesUsed = 125 - this.JetMissileCount;

            // store the points earned to player
            this.ScreenManager.PointsEarned = player1Points;
            // The score and remaining missiles are carried into the ScreenManager for the
            // following screens.
            this.ScreenManager.GunshipBullets = JetMissileCount;


            this.ScreenManager.LeaderMissionStats.Is2PlayerGame = ScreenManager.Is2PlayerGame;
            this.ScreenManager.LeaderMissionStats.MissionLevel = (int)ScreenManager.MissionLevel;
            this.ScreenManager.LeaderMissionStats.PurchasedGunType = (int)ScreenManager.SelectedGun;
            this.ScreenManager.LeaderMissionStats.TotalGrenadeCount = ScreenManager.GrenadeCount;
            this.ScreenManager.LeaderMissionStats.TotalBulletCount = ScreenManager.BulletCount;
            this.ScreenManager.LeaderMissionStats.TotalPoints = ScreenManager.PointsEarned;
            this.ScreenManager.LeaderMissionStats.StageLevel = 5;
            this.ScreenManager.LeaderMissionStats.Medal13_FlyingBully = flyingBully;


            // The ratio uses integer division: 27 hits from 30 missiles gives 2700 / 30 = 90 and
            // earns the medal, while 26 gives 86 and does not. The missile check avoids dividing
            // by zero.
            if ((this.ScreenManager.CurrentStageStatistics._missilesUsed > 0) &&
                ((this.ScreenManager.CurrentStageStatistics._hitsOnTarget * 100) /
                 this.ScreenManager.CurrentStageStatistics._missilesUsed >= 90))
            {
                this.ScreenManager.LeaderMissionStats.Medal31_SurgicalStrikes = true;
            }
            // Eliminator needs five or more drone hits in this stage.
            this.ScreenManager.LeaderMissionStats.Medal21_Eliminator = (this.ScreenManager.CurrentStageStatistics._droneHits >= 5) ? true : false;
            this.ScreenManager.LeaderMissionStats.Medal41_BullsEye = this.bullsEye;
            // Perseverance needs at least three restarts from game over.
            this.ScreenManager.LeaderMissionStats.Medal44_Perseverance = (this.gameRestartCounter >= 3) ? true : false;

            // Turn off sounds
            AudioManager.PauseMusic("Copter");
            AudioManager.EngineSound.Pause();

            resetControllerVibration();
            removeParticleSystemComponents();

            LoadingScreen.Load(this.ScreenManager, true, new BackgroundScreen(), new MissionObjectiveScreen_TraderJoze());
        }

        #endregion
    }

}
