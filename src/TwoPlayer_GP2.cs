/*
 * Runs one two-player stage of a side-scrolling shooter as a GameScreen. LoadContent builds the
 * sprites, small reusable pools of missiles, shells and a torpedo, and five particle components
 * that it adds to Game.Components. Each active Update reads both gamepads, scrolls the terrain and
 * every world object by one shared offset, moves both jets, runs the artillery, drone and enemy
 * helicopter, and resolves hits into the shared score, fuel and two health levels. Draw reads
 * those same fields to render the world and then the HUD. The stage ends in OverAndOut on empty
 * fuel or health, where Y restarts and X offers an abort, or when progress reaches Stage4Length,
 * which records statistics and medals, removes the particle components and loads the next screen.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameStateManagement;
#endregion

namespace GameStateManagement
{
    class TwoPlayer_GP2 : GameScreen
    {
        #region Fields

        /// <summary>
        /// Life cycle of each chemical facility: Visible until a missile hits it, Hit for one pass,
        /// DestructionSequence while its frame counter advances, then Disabled until it scrolls
        /// past the left edge and is respawned as Visible.
        /// </summary>
        enum NuclearFacilityState
        {
            Disabled = 0,
            Visible = 1,
            Hit = 2,
            DestructionSequence = 3
        }

        /// <summary>
        /// Update skips all gameplay in OverAndOut and only waits for Y or X; StageCompleted is set
        /// just before moveOnToNextScreen hands control to the next screen.
        /// </summary>
        enum GameState
        {
            MissionInProgress = 0,
            OverAndOut = 1,
            StageCompleted = 2            
        }

        /// <summary>
        /// Kept in a field so the cancel handler can remove exactly the message box that this
        /// screen added.
        /// </summary>
        MessageBoxScreen confirmAbortMessageBox;

        /// <summary>
        /// Turn-rate limit handed to HelperClass.TurnToFace when the artillery re-aims at a jet
        /// each frame.
        /// </summary>
        const float artilleryTurnSpeed = 1.0f;

        /// <summary>
        /// Vertical offset for the missile counters in the HUD; Draw sets it to 25 once the
        /// controller hints are hidden so the counters move down into the freed space, and back to
        /// 0 on game over.
        /// </summary>
        int counterOffset = 0;

        //vibration controller settings
        int vibrationCounter = 10;

        //the current number of missiles in the JETs possession
        int JetMissileCounter = 0;
        /// <summary>
        /// Frames that player 2 has held A since the last shot; a shot needs more than 10, and
        /// releasing A sets it to 11 so the next press fires at once.
        /// </summary>
        int JetMissileCounter_Player2 = 0;

        //pause
        bool isGamePaused = false;

        //Chapter Visual Support Files
        Sprite ChapterName;
        /// <summary>
        /// Crater sprite placed where an artillery piece was destroyed; it scrolls with the terrain
        /// every frame.
        /// </summary>
        private Sprite DestroyedArea;
        /// <summary>
        /// Sprite sheet of controller prompts; Draw cuts 288x54 strips out of it at different
        /// vertical offsets.
        /// </summary>
        private Sprite ControllerButtons;
        /// <summary>
        /// Icon drawn twice in the HUD, once beside each jet's remaining missile count.
        /// </summary>
        Sprite MissileLogo;
        /// <summary>
        /// Moves left by EnemyHelicopterVelocity every frame; when hidden it is placed again
        /// somewhere past the right edge on the next call.
        /// </summary>
        Sprite EnemyHelicopter;

        /// <summary>
        /// Fuel drops by this every active frame; from 100 it reaches 0 after about 8334 frames,
        /// roughly 139 seconds if Update runs 60 times a second.
        /// </summary>
        const float FUEL_BAR_DECREMENT = 0.012f;

        //player 1's controller
        GamePadState player1GamePadState;
        /// <summary>
        /// Last frame's state for player 1; comparing it with the current state turns held buttons
        /// into single presses for Y and X on the game-over screen.
        /// </summary>
        GamePadState player1PreviousGamePadState;
        /// <summary>
        /// Taken from ActiveControllers[0]; steers the first jet and receives vibration when that
        /// jet is hit.
        /// </summary>
        PlayerIndex controllingPlayer;

        //player 2's controller
        GamePadState player2GamePadState;
        /// <summary>
        /// Last frame's state for player 2, used the same way as player 1's.
        /// </summary>
        GamePadState player2PreviousGamePadState;
        /// <summary>
        /// Taken from ActiveControllers[1]; steers the second jet and receives vibration when that
        /// jet is hit.
        /// </summary>
        PlayerIndex subordinatePlayer;

        /// <summary>
        /// Viewport captured once in LoadContent; every spawn position and HUD placement is
        /// computed from it.
        /// </summary>
        Viewport vp;
        /// <summary>
        /// The ScreenManager's shared batch; Draw wraps everything in a single Begin/End pair.
        /// </summary>
        SpriteBatch spriteBatch;

        //player 1's points
        int player1Points = 0;
        /// <summary>
        /// Score shown on screen; it steps by 1 per frame toward player1Points, so a jump from 1000
        /// to 1300 ticks up over 300 frames.
        /// </summary>
        int player1PointsRunning = 0;

        /// <summary>
        /// Which of the two enemy helicopter frames to draw, 1 or 2; its source x is (value - 1) *
        /// 108.
        /// </summary>
        int helicopterWingsToDisplay = 1;
        /// <summary>
        /// Draw-call counter that times the switch between the two helicopter frames.
        /// </summary>
        int helicopterWingsSwitch = 1;

        //the helicopters, drone and ground artillery
        Sprite HelicopterGunship;
        /// <summary>
        /// Player 2's jet, starting at (125, 445), 200 pixels below player 1's jet.
        /// </summary>
        Sprite HelicopterGunship2;
        /// <summary>
        /// Takes its position from enemyDronePosition each frame and is drawn around its texture
        /// centre.
        /// </summary>
        Sprite Drone;
        /// <summary>
        /// Centred on screen in LoadContent and drawn only in the OverAndOut state.
        /// </summary>
        Sprite BustedLogo;
        /// <summary>
        /// Artillery piece that scrolls with the terrain, aims at a randomly chosen jet and is
        /// respawned to the right whenever it is hidden.
        /// </summary>
        Sprite GroundDefence;

        /// <summary>
        /// Single sprite that is moved to the latest impact; Draw shows it for one frame when
        /// registerExplosion is set.
        /// </summary>
        Sprite Explosion;

        //background 
        Sprite BackgroundScreenOne;
        /// <summary>
        /// Extra terrain layer drawn 4 pixels left of BackgroundScreenTwo's position.
        /// </summary>
        Sprite BackgroundScreen12;
        /// <summary>
        /// Second terrain tile, placed directly after the first so the two cover the scroll
        /// seamlessly.
        /// </summary>
        Sprite BackgroundScreenTwo;
        /// <summary>
        /// Extra terrain layer drawn 4 pixels left of BackgroundScreenOne's position.
        /// </summary>
        Sprite BackgroundScreen21;
        /// <summary>
        /// Refers to whichever tile is currently on the left; swapped with the follower once that
        /// tile has scrolled fully off screen.
        /// </summary>
        Sprite BackgroundLeader;
        /// <summary>
        /// The other tile; Draw places its texture right after the leader's width.
        /// </summary>
        Sprite BackgroundFollower;

        int JetBombCount = 0;
        /// <summary>
        /// Sheet of 92x76 frames that Draw shows in place of a facility while its destruction runs.
        /// </summary>
        Sprite FacilityDestructionSequence;
        /// <summary>
        /// First target; it starts at (500, 400), with EnemyDroneEngageDistance supplying the x
        /// value.
        /// </summary>
        Sprite ChemicalFacility;
        /// <summary>
        /// Progress marker that Update moves along JetSliderBase in proportion to
        /// currentGamePosition / Stage4Length.
        /// </summary>
        Sprite JetSlider;
        Sprite JetSliderBase;

        /// <summary>
        /// While true, Draw shows the current destruction frame instead of the facility; it stays
        /// true after the state reaches Disabled, until the facility respawns or the game restarts.
        /// </summary>
        bool runDestructionSequence = false;
        /// <summary>
        /// Missile-loop passes since the last frame advance; the first facility's frame advances
        /// each time this exceeds 1.
        /// </summary>
        int facilityDestructionLocalCounter = 0;
        /// <summary>
        /// Index of the destruction frame being drawn, counted from 0 up to 4.
        /// </summary>
        int facilityDestructionSpriteXCounter = 0;

        /// <summary>
        /// Second target, starting at (1000, 200) at half scale.
        /// </summary>
        Sprite ChemicalFacility_Two;

        /// <summary>
        /// Same role as runDestructionSequence, for the second facility.
        /// </summary>
        bool runDestructionSequence_Two = false;
        /// <summary>
        /// Pass counter for the second facility; its frame advances each time this exceeds 2, so
        /// its animation runs slower than the first one's.
        /// </summary>
        int facilityDestructionLocalCounter_Two = 0;
        /// <summary>
        /// Destruction frame index for the second facility.
        /// </summary>
        int facilityDestructionSpriteXCounter_Two = 0;

        /// <summary>
        /// Advanced inside the missile loops, so Hit and DestructionSequence step once for every
        /// visible missile in either jet's pool each frame; with no missile in flight the sequence
        /// waits.
        /// </summary>
        NuclearFacilityState currentNuclearFacilityState;
        NuclearFacilityState currentNuclearFacilityTwoState;

        /// <summary>
        /// Missiles left for jet 1; set to 87 at load and on restart, and counted again in
        /// moveOnToNextScreen.
        /// </summary>
        int Jet1MissileCount = 0;
        /// <summary>
        /// Missiles left for jet 2; set to 87 at load and on restart.
        /// </summary>
        int Jet2MissileCount = 0;


        //vibrate the controller if the ship is being shot at, and a life is lost
        bool isControllerVibrating = false;

        //position to represent movement of the background
        Vector2 positionVector = new Vector2(0f, 0f);

        //enemy helicopter Position
        Vector2 EnemyHelicopterVelocity = new Vector2(-2.0f, 0);
        /// <summary>
        /// X position (viewport x minus 50) past which the enemy helicopter is hidden and its sound
        /// paused.
        /// </summary>
        float helicopterRespawnXPosition;

        //for every bullet fired store it in this structure - to measure
        //the life of the bullet
        List<Fireball> shipBullets = new List<Fireball>();
        /// <summary>
        /// Pool of five missiles for jet 2; a shot reuses the first hidden entry, so no more than
        /// five are in flight at once.
        /// </summary>
        List<Fireball> shipBulletsTwo = new List<Fireball>();

        /// <summary>
        /// Holds one torpedo, which is relaunched from the drone as soon as it becomes hidden.
        /// </summary>
        List<Torpedo> droneBullets = new List<Torpedo>();

        /// <summary>
        /// Two artillery shells that share a single reload countdown.
        /// </summary>
        List<Fireball> groundDefenceBullets = new List<Fireball>();

        /// <summary>
        /// UpdateDrone chooses the state from the drone's distance to jet 1, with a hysteresis band
        /// between the two thresholds.
        /// </summary>
        enum DroneAIState
        {
            Accosting,
            Wander
        }

        //current behaviour of the enemy drone
        DroneAIState enemyDroneState = DroneAIState.Wander;

        //use this random number to generate random values for positions and speed
        Random random = new Random(55);


        /// <summary>
        /// One-shot flag set on any impact; Draw clears it after drawing the Explosion sprite once.
        /// </summary>
        bool registerExplosion = false;
        /// <summary>
        /// Gauge slot; the gray background and the white overlay both use this same rectangle.
        /// </summary>
        Rectangle fuelBarDestinationRect = Rectangle.Empty;
        /// <summary>
        /// Strip at y 45 of the bar texture, used both for the gray background and for the tinted
        /// fill.
        /// </summary>
        Rectangle fuelBarSourceRectGray = Rectangle.Empty;
        /// <summary>
        /// Strip at y 0 of the bar texture, drawn last over each gauge.
        /// </summary>
        Rectangle fuelBarSourceRectWhite = Rectangle.Empty;
        /// <summary>
        /// Slot for jet 1's health gauge, 15 pixels below the fuel gauge.
        /// </summary>
        Rectangle healthBar1DestinationRect = Rectangle.Empty;
        /// <summary>
        /// Slot for jet 2's health gauge, 30 pixels below the fuel gauge.
        /// </summary>
        Rectangle healthBar2DestinationRect = Rectangle.Empty;
        /// <summary>
        /// HUD text is drawn once in black shifted by this (1, 1) and then in white on top to give
        /// a drop shadow.
        /// </summary>
        Vector2 shadowOffset = Vector2.One;
        /// <summary>
        /// Centre of the artillery texture; also used as the crater's origin so the crater lands
        /// exactly where the artillery stood.
        /// </summary>
        Vector2 GroundDefenceOrigin = Vector2.Zero;
        Texture2D fuelBar;

        /// <summary>
        /// Radians; new shells are fired along (cos, sin) of this angle.
        /// </summary>
        float artilleryAngle = 0.0f;

        /// <summary>
        /// Kept on a 0 to 100 scale; the gauge fill width is half the bar texture width times level
        /// / 100.
        /// </summary>
        float currentFuelLevel = 100f;
        float currentHealth1Level = 100f;
        float currentHealth2Level = 100f;

        /// <summary>
        /// At or below this level the fuel bar turns red and the level is clamped to 0 to 100.
        /// </summary>
        float fuelBarAlertLevel = 30f;
        /// <summary>
        /// At or below this level a jet's health bar turns red.
        /// </summary>
        float healthBarAlertLevel = 30f;

        Color fuelBarColor = Color.LightGreen;
        Color healthBar1Color = Color.LightGreen;
        Color healthBar2Color = Color.LightGreen;

        /// <summary>
        /// Set while the world scrolls; after the stick is released it keeps the scroll going at a
        /// fading speed until deccelMeter reaches 0.
        /// </summary>
        bool deccelerateShip = false;
        /// <summary>
        /// Coasting multiplier that starts at SCROLLSCALE (1.25) and drops by 0.05 per frame, so a
        /// coast lasts about 25 frames.
        /// </summary>
        float deccelMeter;
        /// <summary>
        /// Stage progress; each scrolling or coasting frame adds 0.01, and so does each frame a jet
        /// flies forward before the scroll point.
        /// </summary>
        float currentGamePosition = 0;

        //scroll direction and speed
        Vector2 ScrollDirection = new Vector2(-1, 0);
        /// <summary>
        /// Pixels per second, multiplied by ScrollDirection (-1, 0); at 1/60 s per frame that is 5
        /// pixels left.
        /// </summary>
        Vector2 ScrollSpeed = new Vector2(300, 0);

        //location of drone
        Vector2 enemyDronePosition;
        /// <summary>
        /// Drone heading in radians; it sets the drone's movement and the launch direction of new
        /// torpedoes.
        /// </summary>
        float enemyDroneOrientation;
        /// <summary>
        /// Random-walk vector that Wander nudges and normalizes every frame.
        /// </summary>
        Vector2 enemyDroneWanderDirection;

        //a drone has the ability to be disabled - this is that variable
        bool disabledDrone = false;

        //which helicopter the drone is targetting
        int droneIsCurrentlyTargetting = 1;

        /// <summary>
        /// Arial font used for all HUD text.
        /// </summary>
        SpriteFont spriteFont;

        /// <summary>
        /// Each jet flies right on its own up to this x; at or beyond it, pushing right scrolls the
        /// world instead.
        /// </summary>
        const int SCROLL_STARTPOSITION_X = 200;

        /// <summary>
        /// Upper bound of the random extra distance past the right edge where hidden artillery is
        /// respawned; also the points given for a drone hit.
        /// </summary>
        const int GROUNDDEFENCE_GAP = 300;

        /// <summary>
        /// Starting value of the coasting multiplier, so the first coasting frames scroll a little
        /// faster than the push speed.
        /// </summary>
        const float SCROLLSCALE = 1.25f;

        /// <summary>
        /// Left x of the gauges: the title-safe right edge minus half the bar texture width.
        /// </summary>
        int TopRightGuage_XPosition;
        /// <summary>
        /// Gauge labels are drawn 60 pixels left of the gauges.
        /// </summary>
        int TopRightGuagePrompt_XPosition;

        /// <summary>
        /// Pixels per frame while accosting; wandering uses a fixed 1.25.
        /// </summary>
        const float MaxEnemyDroneSpeed = 5;
        /// <summary>
        /// Turn-rate limit for the drone; Wander uses only a fraction of it.
        /// </summary>
        const float EnemyDroneTurnSpeed = .1f;
        /// <summary>
        /// Centre distance of the engage band; it also serves as the first facility's starting x.
        /// </summary>
        const float EnemyDroneEngageDistance = 500;
        /// <summary>
        /// The drone switches to Accosting below 400 pixels and to Wander above 600 pixels, and
        /// keeps its state in between so it does not flicker.
        /// </summary>
        const float EnemyDroneHysteresis = 100f;

        /// <summary>
        /// Restarts in this screen instance; three or more set the Perseverance medal.
        /// </summary>
        int gameRestartCounter = 0;

        /// <summary>
        /// Starts as MissionInProgress; set to OverAndOut on empty fuel or health, and to
        /// StageCompleted at the end of the stage.
        /// </summary>
        GameState currentGameState;

        //content manager loads all the game content
        ContentManager content;

        //the particle system that we use
        ExplosionParticleSystem explosion;
        /// <summary>
        /// Second explosion system; the missile loops call its helper for hits scored by jet 2.
        /// </summary>
        ExplosionTwoParticleSystem explosionTwo;

        ExplosionSmokeParticleSystem smoke;
        /// <summary>
        /// Emits particles where the drone is destroyed.
        /// </summary>
        ExplosionSmokeParticleSystemForFadeOff fadeOffEffect;
        /// <summary>
        /// Emits particles where the enemy helicopter is destroyed.
        /// </summary>
        ExplosionSmokeParticleSystemForFadeOff fadeOffEffectDrone;

        /// <summary>
        /// Point 25 pixels right and 10 pixels down from the first facility where its explosion is
        /// emitted.
        /// </summary>
        Vector2 explosionPosition;
        /// <summary>
        /// Explosion point for the second facility, with the same offset.
        /// </summary>
        Vector2 explosionPositionTwo;

        /// <summary>
        /// Starts true and is cleared when a facility leaves the screen still Visible or when the
        /// artillery leaves unhit; reported as the Flying Bully medal.
        /// </summary>
        bool flyingBully = true;
        /// <summary>
        /// Cleared when the artillery scrolls off screen without being hit; reported as the Bulls
        /// Eye medal.
        /// </summary>
        bool bullsEye = true;

        //how long is the animation on the chapter name display
        bool timeToRemoveChapterName = false;
        /// <summary>
        /// Whole seconds of total game time when the chapter name first appeared; a value of 0
        /// means it has not been recorded yet.
        /// </summary>
        int entryTime = 0;
        /// <summary>
        /// Current whole seconds, compared with entryTime to decide when to hide the chapter name.
        /// </summary>
        int elapsedSeconds2 = 0;

        /// <summary>
        /// Frame countdown shared by both shells; it is reduced once for each hidden shell per
        /// frame, so two idle shells run it down twice as fast.
        /// </summary>
        int groundDefenceMissileRespawnInterval = 0;

        #endregion

        #region Game Code

        /// <summary>
        /// Normal constructor
        /// </summary>
        public TwoPlayer_GP2()
        {
            // Half-second fade in and half-second fade out, which Draw applies through
            // TransitionAlpha.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// The flag set here lets Update, while this screen is inactive, keep the previous gamepad
        /// states equal to the current ones, so a button still held when play resumes is not read
        /// as a new press.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Cleared on every call so the flag only reflects a pause requested by this input.
            isGamePaused = false;

            // Look up inputs for the active player profile.
            if (input.PauseGame)
            {
                isGamePaused = true;
                // Vibration is stopped before the pause menu covers the screen, because the
                // countdown that stops it only runs while this screen is active.
                resetControllerVibration();

                ScreenManager.AddScreen(new PauseMenu());
                
            }
           
        }

        /// <summary>
        /// Zeroes the shared explosion position, which Update then shifts by each frame's scroll
        /// offset, and emits explosion particles at the facility.
        /// </summary>
        private void UpdateExplosions(Vector2 facilityPosition)
        {
            // Update the particle system
            CommonVariables.ExplosionPosition = Vector2.Zero;

            explosion.AddParticles(facilityPosition);
        }

        /// <summary>
        /// Same as UpdateExplosions, but for the second explosion system and its shared position.
        /// </summary>
        private void UpdateExplosionsTwo(Vector2 facilityPosition)
        {
            // Update the particle system
            CommonVariables.ExplosionTwoPosition = Vector2.Zero;

            explosionTwo.AddParticles(facilityPosition);
        }

        /// <summary>
        /// Everything here runs once per screen; the particle systems added to Game.Components must
        /// be taken off again by removeParticleSystemComponents on each way out (unload, abort,
        /// sign-out, stage end).
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            //who is the controlling player, and what is their index
            controllingPlayer = ScreenManager.ActiveControllers[0];
            // A second active controller is required; Update leaves to the main menu if either
            // gamer signs out.
            subordinatePlayer = ScreenManager.ActiveControllers[1];
            // Sets the text used by the screen manager's tell-a-friend message.
            ScreenManager.TellAFriendThisMessage = "Hey, check out this awesome shooter game 'Kapture' on the Indie games channel.";

            // Create a new particle system and add it to the game's components. 
            //As this is a shared particles system, we need to add it to the game components once
            //per game. 
            explosion = new ExplosionParticleSystem(ScreenManager.Game, 1);
            // Added as game components, so they update and draw on their own alongside this
            // screen.
            ScreenManager.Game.Components.Add(explosion);

            explosionTwo = new ExplosionTwoParticleSystem(ScreenManager.Game, 1);
            ScreenManager.Game.Components.Add(explosionTwo);
            
            //smoke
            smoke = new ExplosionSmokeParticleSystem(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smoke);

            fadeOffEffect = new ExplosionSmokeParticleSystemForFadeOff(ScreenManager.Game, 2, "SmokeForFadeOff");
            ScreenManager.Game.Components.Add(fadeOffEffect);

            fadeOffEffectDrone = new ExplosionSmokeParticleSystemForFadeOff(ScreenManager.Game, 2, "SmokeForDroneFadeOff");
            ScreenManager.Game.Components.Add(fadeOffEffectDrone);


            // Both jets start with 87 missiles; restartGame uses the same number.
            this.Jet1MissileCount = 87;
            this.Jet2MissileCount = 87;
            // Points carried over from earlier stages through ScreenManager.PointsEarned become
            // the starting score.
            player1Points = this.ScreenManager.PointsEarned;
            player1PointsRunning = player1Points;

            //set the viewport
            vp = ScreenManager.GraphicsDevice.Viewport;

            //the sprites
            HelicopterGunship = new Sprite();
            HelicopterGunship2 = new Sprite();
            Drone = new Sprite();
            Drone.Scale = 1f;

            BustedLogo = new Sprite();
            Explosion = new Sprite();
            GroundDefence = new Sprite();

            BackgroundScreenOne = new Sprite();
            BackgroundScreenOne.Scale = 1f;

            BackgroundScreenTwo = new Sprite();
            BackgroundScreenTwo.Scale = 1f;

            BackgroundScreen12 = new Sprite();
            BackgroundScreen12.Scale = 1f;

            BackgroundScreen21 = new Sprite();
            BackgroundScreen21.Scale = 1f;

            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1f;
            ControllerButtons.LoadContent(content, "ControllerButtons1");

            DestroyedArea = new Sprite();
            DestroyedArea.Scale = 1f;
            DestroyedArea.LoadContent(content, "DestroyedArea");
            DestroyedArea.Position = new Vector2(-100, 0);


            // The drone starts far to the right: with a 1280-wide viewport, x falls between 3780
            // and 5060, so it takes a while to arrive.
            enemyDronePosition = new Vector2(vp.Width + 2500 + vp.Width * (float)random.NextDouble()
                , vp.TitleSafeArea.Top + vp.Height * (float)random.NextDouble());


            //what state is the game in
            currentGameState = GameState.MissionInProgress;
            // Both facilities start as targets, in the Visible state.
            currentNuclearFacilityState = NuclearFacilityState.Visible;
            currentNuclearFacilityTwoState = NuclearFacilityState.Visible;

            //the sprites
            Torpedo torpedo = new Torpedo();
            torpedo.LoadContent(content, "EnemyDroneFire");
            // The only torpedo in the pool gets its life value before it joins the pool.
            torpedo._fireBall_Life = 800;      
            droneBullets.Add(torpedo);


            //offensive
            Fireball fireball = new Fireball();
            fireball.LoadContent(content, "EnemyFire");

            Fireball fireball2 = new Fireball();
            fireball2.LoadContent(content, "EnemyFire");

            // The two shells are added in this order and share one countdown in
            // UpdateGroundMissiles.
            groundDefenceBullets.Add(fireball);
            groundDefenceBullets.Add(fireball2);

            //JET GUNS!
            Fireball fireball_New = new Fireball();
            fireball_New.LoadContent(content, "Firepower");
            fireball_New.tagged = false;
            // Each jet's pool gets five missiles, all untagged so Draw shows them when they are
            // visible.
            shipBullets.Add(fireball_New);

            Fireball fireball_New2 = new Fireball();
            fireball_New2.LoadContent(content, "Firepower");
            fireball_New2.tagged = false;
            shipBullets.Add(fireball_New2);

            Fireball fireball_New3 = new Fireball();
            fireball_New3.LoadContent(content, "Firepower");
            fireball_New3.tagged = false;
            shipBullets.Add(fireball_New3);

            Fireball fireball_New4 = new Fireball();
            fireball_New4.LoadContent(content, "Firepower");
            fireball_New4.tagged = false;
            shipBullets.Add(fireball_New4);

            Fireball fireball_New5 = new Fireball();
            fireball_New5.LoadContent(content, "Firepower");
            fireball_New5.tagged = false;
            shipBullets.Add(fireball_New5);

            Fireball fireball_NewTwo = new Fireball();
            fireball_NewTwo.LoadContent(content, "Firepower");
            fireball_NewTwo.tagged = false;
            // Player 2's pool is built the same way as player 1's.
            shipBulletsTwo.Add(fireball_NewTwo);

            Fireball fireball_New2Two = new Fireball();
            fireball_New2Two.LoadContent(content, "Firepower");
            fireball_New2Two.tagged = false;
            shipBulletsTwo.Add(fireball_New2Two);

            Fireball fireball_New3Two = new Fireball();
            fireball_New3Two.LoadContent(content, "Firepower");
            fireball_New3Two.tagged = false;
            shipBulletsTwo.Add(fireball_New3Two);

            Fireball fireball_New4Two = new Fireball();
            fireball_New4Two.LoadContent(content, "Firepower");
            fireball_New4Two.tagged = false;
            shipBulletsTwo.Add(fireball_New4Two);

            Fireball fireball_New5Two = new Fireball();
            fireball_New5Two.LoadContent(content, "Firepower");
            fireball_New5Two.tagged = false;
            shipBulletsTwo.Add(fireball_New5Two);

           
            //tell the game loop to reset it's time
            ScreenManager.Game.ResetElapsedTime();

            //the spritebatch
            spriteBatch = ScreenManager.SpriteBatch;
            // One texture serves the fuel gauge and both health gauges; only its left half width
            // is used.
            fuelBar = content.Load<Texture2D>("HealthBar");

            //HELICOPTER
            HelicopterGunship.LoadContent(content, "NewJet");
            // Jet 1 starts at (125, 445 - 200); restartGame resets it to this same spot.
            HelicopterGunship.Position = new Vector2(125f, 245f);
            HelicopterGunship2.LoadContent(content, "NewJet2");
            HelicopterGunship2.Position = new Vector2(125f, 445f);


            Drone.LoadContent(content, "BlackBird");
            Drone.Scale = 1f;
            // The centre origin is used both when drawing the drone and in Update's
            // bounding-rectangle matrix, so the hit area matches the drawn sprite.
            Drone.Origin = new Vector2((float)(Drone.mSpriteTexture.Width / 2), (float)(Drone.mSpriteTexture.Height / 2));

            //ENEMY HELICOPTERS
            EnemyHelicopter = new Sprite();
            EnemyHelicopter.Scale = 1f;
            EnemyHelicopter.LoadContent(content, "EnemyHelicopter");
            // The enemy helicopter starts 500 pixels past the right edge at the top of the
            // title-safe area.
            EnemyHelicopter.Position = new Vector2(vp.Width + 500, vp.TitleSafeArea.Top);
            // A quarter of the texture width, which is the middle of one frame when the sheet
            // holds two frames side by side.
            EnemyHelicopter.Origin = new Vector2((float)(EnemyHelicopter.mSpriteTexture.Width / 4),
                                                    (float)(EnemyHelicopter.mSpriteTexture.Height / 2));
            // Respawn threshold set 50 pixels left of the viewport.
            helicopterRespawnXPosition = vp.X - 50;


            BustedLogo.LoadContent(content, "Busted");
            // Centred on screen; note that Scale 1.3 is set after the position is computed.
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2,
                (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);
            BustedLogo.Scale = 1.3f;

            //Missile Logo
            MissileLogo = new Sprite();
            MissileLogo.Scale = 1f;
            MissileLogo.LoadContent(content, "Missile");
            MissileLogo.Position = new Vector2(vp.TitleSafeArea.Left + 10, vp.TitleSafeArea.Bottom - 80);

            GroundDefence.LoadContent(content, "Artillery");
            // Artillery starts between one and two viewport widths to the right, and at least 50
            // pixels above the title-safe bottom.
            GroundDefence.Position = new Vector2(vp.Width + vp.Width * (float)random.NextDouble()
                , vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());

            // Centre origin so the artillery is drawn around its position, and TurnToFace measures
            // from that position.
            GroundDefenceOrigin = new Vector2(GroundDefence.mSpriteTexture.Width / 2, GroundDefence.mSpriteTexture.Height / 2);

            Explosion.LoadContent(content, "ShipExplosion");

            //MAIN BACKGROUND
            this.BackgroundScreenOne.LoadContent(this.content, "Terrain1");
            this.BackgroundScreenOne.Position = new Vector2(0f, 0f);

            BackgroundScreen12.LoadContent(this.content, "Terrain12");
            BackgroundScreen12.Position = new Vector2(0f, 0f);

            this.BackgroundScreenTwo.LoadContent(this.content, "Terrain2");
            // Tile two starts exactly where tile one ends.
            this.BackgroundScreenTwo.Position = new Vector2(this.BackgroundScreenOne.Position.X
                + this.BackgroundScreenOne.Size.Width, 0f);

            BackgroundScreen21.LoadContent(content, "Terrain21");
            BackgroundScreen21.Position = new Vector2(0f, 0f);

            // Tile one starts as the leader; Update swaps the roles as the tiles wrap.
            this.BackgroundLeader = this.BackgroundScreenOne;
            this.BackgroundFollower = this.BackgroundScreenTwo;

            ChemicalFacility = new Sprite();
            ChemicalFacility.LoadContent(content, "ChemicalFacility");
            // Reuses the 500 of EnemyDroneEngageDistance as the facility's x; restartGame puts it
            // back to the same spot.
            ChemicalFacility.Position = new Vector2(EnemyDroneEngageDistance, 400);
            ChemicalFacility.Scale = 1f;

            FacilityDestructionSequence = new Sprite();
            FacilityDestructionSequence.LoadContent(content, "FacilityDestructionSequence");
            FacilityDestructionSequence.Scale = 1f;

            ChemicalFacility_Two = new Sprite();
            ChemicalFacility_Two.LoadContent(content, "ChemicalFacility");
            ChemicalFacility_Two.Position = new Vector2(1000, 200);
            // The second facility starts at half scale; on later respawns its scale comes from its
            // y position instead.
            ChemicalFacility_Two.Scale = 0.5f;

            //chapter names
            ChapterName = new Sprite();
            ChapterName.Scale = 1f;
            ChapterName.LoadContent(content, "ChapterNames");
            // Horizontally centred, 100 pixels above the vertical middle; Draw shows one 1000x100
            // strip of the sheet.
            ChapterName.Position = new Vector2((vp.Width - ChapterName.mSpriteTexture.Width) / 2
                , (vp.Height - 100) / 2);


            JetSliderBase = new Sprite();
            JetSliderBase.Scale = 1f;
            JetSliderBase.LoadContent(content, "SliderBase");
            // Slider track centred at the top of the title-safe area.
            JetSliderBase.Position = new Vector2((vp.Width - JetSliderBase.mSpriteTexture.Width) / 2, vp.TitleSafeArea.Top + 8);

            JetSlider = new Sprite();
            JetSlider.Scale = 1f;
            JetSlider.LoadContent(content, "JetSlider");
            // Centre origin so the marker's centre sits on the computed progress point.
            JetSlider.Origin = new Vector2((float)(JetSlider.mSpriteTexture.Width / 2)
                , (float)(JetSlider.mSpriteTexture.Height / 2));
            JetSlider.Position = new Vector2(vp.TitleSafeArea.Left, JetSliderBase.Position.Y);

            spriteFont = content.Load<SpriteFont>("Arial");

            // Gauges are right-aligned in the title-safe area, each half the bar texture wide.
            TopRightGuage_XPosition = vp.TitleSafeArea.Right - (fuelBar.Width / 2);
            TopRightGuagePrompt_XPosition = TopRightGuage_XPosition - 60;

            player1PointsRunning = player1Points;

            //a few codes to reveal 'current state of presence' to Xbox Live
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                // Sets each signed-in gamer's presence mode and value through the GamerServices
                // Presence API, using the numbers as given.
                gamer.Presence.PresenceMode = (GamerPresenceMode)41;
                gamer.Presence.PresenceValue = 2;
            }

            //where is the Fuel Meter going to stay?
            this.fuelBarDestinationRect = new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top, fuelBar.Width / 2, 10);
            // Source strips for the gauges: the gray strip at y 45 and the white overlay strip at
            // y 0, each 10 pixels high.
            this.fuelBarSourceRectGray = new Rectangle(0, 45, fuelBar.Width / 2, 10);
            this.fuelBarSourceRectWhite = new Rectangle(0, 0, fuelBar.Width / 2, 10);

            // The health gauges sit 15 and 30 pixels below the fuel gauge, in the same column.
            this.healthBar1DestinationRect = new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 15,
                fuelBar.Width / 2, 10);
            this.healthBar2DestinationRect = new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 30,
                fuelBar.Width / 2, 10);
        }

        /// <summary>
        /// Particle components are removed before the content is unloaded, so they are off the
        /// component list before their content goes away.
        /// </summary>
        public override void UnloadContent()
        {       
            removeParticleSystemComponents();
            content.Unload();
        }


        /// <summary>
        /// Abort order: record the aborted mission unless the game is in trial mode, clear the
        /// stage statistics, stop vibration, remove the particle components, silence engine and
        /// copter audio, then load the main menu.
        /// </summary>
        private void ConfirmAbortMessageBoxAccepted(object sender, EventArgs e)
        {
            //if it is a trial game - then don't record current status of achievements
            if (!Guide.IsTrialMode)
            {
                this.ScreenManager.UpdateProfile(ScreenManager.MissionStatus.MissionAborted);
            }

            this.ScreenManager.ClearCurrentStageStatistics();

            //check if controller is vibrating
            resetControllerVibration();

            removeParticleSystemComponents();

            AudioManager.EngineSound.Pause();
            AudioManager.PauseMusic("Copter");

            LoadingScreen.Load(this.ScreenManager, false, new MainMenu());
        }

        private void ConfirmMessageBoxCancelled(object sender, EventArgs e)
        {
            // Removes only the message box, which returns play to the game-over screen underneath.
            ScreenManager.RemoveScreen(confirmAbortMessageBox);
        }

        /// <summary>
        /// One frame of the stage; each branch that ends the frame early still keeps the previous
        /// gamepad states current where edge detection needs them.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // While another screen such as a pause menu or message box is on top, no gameplay
            // runs; only the gamepad snapshots are kept equal while the pause is requested.
            if (!IsActive)
            {                
                //if the game is paused, then check for vibration                
                if (isGamePaused)
                {
                    player1GamePadState = GamePad.GetState(controllingPlayer);
                    player1PreviousGamePadState = player1GamePadState;

                    player2GamePadState = GamePad.GetState(subordinatePlayer);
                    player2PreviousGamePadState = player2GamePadState;
                }

            }
            else if (IsActive)
            {

                // Both gamepads are read once here, and every later check in this frame uses these
                // snapshots.
                player1GamePadState = GamePad.GetState(controllingPlayer);
                player2GamePadState = GamePad.GetState(subordinatePlayer);
                

                //checking for abort messages
                //restart the game, if you hit Y when the game is over
                if (currentGameState == GameState.OverAndOut)
                {
                    // A press counts only on the frame the button goes down (down now, up last
                    // frame), from either player.
                    if ((player1GamePadState.IsButtonDown(Buttons.Y) && player1PreviousGamePadState.IsButtonUp(Buttons.Y))
                        || (player2GamePadState.IsButtonDown(Buttons.Y) && player2PreviousGamePadState.IsButtonUp(Buttons.Y)))
                    {
                        this.restartGame();
                    }
                    //hit and an abort game message (X)
                    else if ((player1GamePadState.IsButtonDown(Buttons.X) && player1PreviousGamePadState.IsButtonUp(Buttons.X)) ||
                            (player2GamePadState.IsButtonDown(Buttons.X) && player2PreviousGamePadState.IsButtonUp(Buttons.X)))
                    {
                        // X opens a confirmation box; the box's Accepted and Cancelled handlers
                        // decide what happens next.
                        AudioManager.PlaySound(ScreenManager, "Error");
                        confirmAbortMessageBox = new MessageBoxScreen("Are you sure you want to abort this mission?");
                        confirmAbortMessageBox.Accepted += ConfirmAbortMessageBoxAccepted;
                        confirmAbortMessageBox.Cancelled += ConfirmMessageBoxCancelled;
                        ScreenManager.AddScreen(confirmAbortMessageBox);

                      
                    }

                    //reset the fire engine counter and vibrate controller 
                    if (isControllerVibrating)
                    {
                        // Stops any vibration still running from the hit that ended the game.
                        resetControllerVibration();                        
                    }



                    // Snapshots are stored before returning so the next frame can detect new
                    // presses.
                    player1PreviousGamePadState = player1GamePadState;
                    player2PreviousGamePadState = player2GamePadState;

                    //cancel any other further updates until the user makes a decision to restart the game
                    return;
                }

                //if a player has signed out - back to the main menu
                if (Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]] == null ||
                    Gamer.SignedInGamers[ScreenManager.ActiveControllers[1]] == null)
                {
                    //check if controller is vibrating
                    resetControllerVibration();
                    // Sign-out exit follows the same cleanup as an abort, minus the profile
                    // update, and sets a flag for the main menu.
                    removeParticleSystemComponents();


                    //thrownout because of sign out 
                    this.ScreenManager.ThrownoutBecauseOfSignOut = true;

                    AudioManager.EngineSound.Pause();
                    AudioManager.PauseMusic("Copter");

                    LoadingScreen.Load(this.ScreenManager, false, new MainMenu());
                    return;
                }

                //controller is not connected - display the pause menu
                if (!player1GamePadState.IsConnected || !player2GamePadState.IsConnected)
                {
                    // A disconnected pad pauses the game; the flag set here tells later screens
                    // why the pause happened.
                    isGamePaused = true;
                    resetControllerVibration();

                    //controller disconnected
                    this.ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;

                    ScreenManager.AddScreen(new PauseMenu());
                    return;
                }

                //fuel level
                currentFuelLevel -= FUEL_BAR_DECREMENT;
                // The clamp only applies once the alert level is reached, and it keeps fuel from
                // going below 0 so the gauge width cannot turn negative.
                if (this.currentFuelLevel <= this.fuelBarAlertLevel)
                {
                    this.fuelBarColor = Color.Red;
                    this.currentFuelLevel = MathHelper.Clamp(this.currentFuelLevel, 0f, 100f);
                }

                // Example: with a 400-pixel track and progress 25 of a Stage4Length of 100, the
                // marker sits 100 pixels into the track.
                this.JetSlider.Position.X = this.JetSliderBase.Position.X + JetSliderBase.mSpriteTexture.Width * (this.currentGamePosition / this.ScreenManager.Stage4Length);

                //stop the controller vibration after a short while
                if (isControllerVibrating)
                {
                    // A hit vibrates the pad for 10 active frames; resetControllerVibration
                    // restores the counter.
                    vibrationCounter--;
                    if (vibrationCounter.Equals(0))
                    {
                        resetControllerVibration();
                    }
                }


                //chapter name to be displayed
                if (!timeToRemoveChapterName)
                {
                    // The chapter name stays up until more than ChapterNameDisplayTime whole
                    // seconds have passed since entryTime.
                    if (entryTime.Equals(0))
                    {
                        entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                    }

                    elapsedSeconds2 = (int)gameTime.TotalGameTime.TotalSeconds;
                    if ((elapsedSeconds2 - entryTime) > this.ScreenManager.ChapterNameDisplayTime)
                    {
                        timeToRemoveChapterName = true;
                    }
                }

                //reset the scroll vector
                positionVector = new Vector2(0f, 0f);


                //update the ground artillery
                GroundDefence.Update(gameTime, Vector2.Zero, Vector2.Zero);

                //scroll the background when a helicopter is pushed forward
                if ((HelicopterGunship.Position.X >= SCROLL_STARTPOSITION_X && player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight))
                    || (HelicopterGunship2.Position.X >= SCROLL_STARTPOSITION_X && player2GamePadState.IsButtonDown(Buttons.LeftThumbstickRight)))
                {
                    // Scroll the background
                    positionVector = ScrollDirection * ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // Every world object that should move with the terrain gets this same offset;
                    // an object left out would drift against the ground.
                    BackgroundLeader.Position += positionVector;
                    BackgroundFollower.Position += positionVector;


                    // Shifts the shared explosion positions so the facility explosions stay
                    // attached to the scrolling ground.
                    CommonVariables.ExplosionPosition += positionVector;      
                    CommonVariables.ExplosionTwoPosition += positionVector;      

                    // Hidden artillery is not shifted, because it is placed somewhere new when it
                    // reappears.
                    if (this.GroundDefence.Visible)
                    {
                        this.GroundDefence.Position += positionVector;
                    }

                    ChemicalFacility.Position += positionVector;
                    ChemicalFacility_Two.Position += positionVector;

                    // Each pushing frame re-arms coasting at full strength, so letting go always
                    // starts from 1.25.
                    this.deccelerateShip = true;
                    this.deccelMeter = SCROLLSCALE;

                    this.currentGamePosition += 0.01f;
                }
                else if (this.deccelerateShip)
                {
                    // Coasting scroll, scaled by deccelMeter: the first frame uses 1.20, which at
                    // 1/60 s is 6 pixels, and later frames shrink until the meter reaches 0.
                    this.deccelerateShip = true;
                    this.deccelMeter -= 0.05f;

                    positionVector = ScrollDirection * ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds * deccelMeter;
                    BackgroundLeader.Position += positionVector;
                    BackgroundFollower.Position += positionVector;


                    CommonVariables.ExplosionPosition += positionVector;
                    CommonVariables.ExplosionTwoPosition += positionVector;   

                    if (this.GroundDefence.Visible)
                    {
                        this.GroundDefence.Position += positionVector;
                    }

                    ChemicalFacility.Position += positionVector;
                    ChemicalFacility_Two.Position += positionVector;

                    if (this.deccelMeter <= 0f)
                    {
                        this.deccelerateShip = false;
                        this.deccelMeter = SCROLLSCALE;
                    }

                    this.currentGamePosition += 0.01f;
                }

                // The crater scrolls every frame; positionVector is zero when nothing moved.
                this.DestroyedArea.Position += positionVector;


                // Tile wrapping is checked only on frames that actually scrolled.
                if (positionVector.X != 0f)
                {
                    //if the leader goes off the screen - swap it's position
                    if (this.BackgroundScreenOne.Position.X <= -this.BackgroundScreenOne.Size.Width)
                    {
                        // Once tile one is fully past the left edge, tile two becomes the leader
                        // and tile one's x is set to tile two's texture width plus 1.
                        this.BackgroundLeader = this.BackgroundScreenTwo;
                        this.BackgroundFollower = this.BackgroundScreenOne;

                        this.BackgroundScreenOne.Position.X = this.BackgroundScreenTwo.mSpriteTexture.Width + 1;
                    }
                    else if (this.BackgroundScreenTwo.Position.X <= -this.BackgroundScreenTwo.Size.Width)
                    {
                        // Same swap the other way round when tile two has left the screen.
                        this.BackgroundLeader = this.BackgroundScreenOne;
                        this.BackgroundFollower = this.BackgroundScreenTwo;

                        this.BackgroundScreenTwo.Position.X = this.BackgroundScreenOne.mSpriteTexture.Width + 1;
                    }
                }



                // A facility that has scrolled 100 pixels past the left edge respawns; if it left
                // while still Visible (never hit), the Flying Bully medal is lost.
                if (ChemicalFacility.Position.X < -100)
                {
                    if (this.currentNuclearFacilityState.Equals(NuclearFacilityState.Visible))
                    {
                        flyingBully = false;
                    }

                    // Respawned one to two viewport widths to the right, at a random height within
                    // the title-safe area.
                    ChemicalFacility.Position.X = vp.Width + vp.Width * (float)random.NextDouble();
                    ChemicalFacility.Position.Y = vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top) * (float)random.NextDouble();

                    ChemicalFacility.Scale = 1f;
                    // Higher placements are drawn smaller: above one third of the height gives
                    // 0.6, above half gives 0.75, otherwise 1.
                    if (ChemicalFacility.Position.Y < vp.Height / 3)
                    {
                        ChemicalFacility.Scale = 0.6f;
                    }
                    else if (ChemicalFacility.Position.Y < vp.Height / 2)
                    {
                        ChemicalFacility.Scale = 0.75f;
                    }

                    this.currentNuclearFacilityState = NuclearFacilityState.Visible;
                    // Clears the destruction overlay so the respawned facility is drawn normally
                    // again.
                    runDestructionSequence = false;
                }

                // Same respawn rule for the second facility.
                if (ChemicalFacility_Two.Position.X < -100)
                {
                    if (this.currentNuclearFacilityTwoState.Equals(NuclearFacilityState.Visible))
                    { 
                        flyingBully = false;    
                    }

                    ChemicalFacility_Two.Position.X = vp.Width + vp.Width * (float)random.NextDouble();
                    ChemicalFacility_Two.Position.Y = vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top) * (float)random.NextDouble();

                    ChemicalFacility_Two.Scale = 1f;
                    if (ChemicalFacility_Two.Position.Y < vp.Height / 3)
                    {
                        ChemicalFacility_Two.Scale = 0.6f;
                    }
                    else if (ChemicalFacility_Two.Position.Y < vp.Height / 2)
                    {
                        ChemicalFacility_Two.Scale = 0.75f;
                    }

                    this.currentNuclearFacilityTwoState = NuclearFacilityState.Visible;
                    runDestructionSequence_Two = false;
                }


                //move the HELICOPTER!


                //move the Helicopters positions
                bool noVerticalInput = true;
                // Up and down move 3 pixels per frame; for player 1 the else-if lets up win when
                // both register.
                if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickUp))
                {
                    HelicopterGunship.Position.Y -= 3f;
                    noVerticalInput = false;
                }
                else if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickDown))
                {
                    HelicopterGunship.Position.Y += 3f;
                    noVerticalInput = false;
                }

                //check the left thumbstick for forward movement
                if (HelicopterGunship.Position.X < SCROLL_STARTPOSITION_X && player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight))
                {
                    // Before reaching the scroll point the jet itself moves 3 pixels per frame,
                    // and that also counts as stage progress.
                    HelicopterGunship.Position.X += 3;
                    this.HelicopterGunship.Update(gameTime, Vector2.Zero, Vector2.Zero);

                    //update the game state position
                    this.currentGamePosition += 0.01f;
                }

                //drift downwards, unless the stick is being pressed
                if (HelicopterGunship.Position.Y <= 580){
                    // With no vertical input the jet sinks 0.2 pixels per frame, but only while
                    // its y is 580 or less.
                    if (noVerticalInput)
                        HelicopterGunship.Position.Y += 0.2f;
                }

                // Keeps the jet inside the title-safe area, 10 pixels short of the bottom.
                HelicopterGunship.Position.Y = MathHelper.Clamp(HelicopterGunship.Position.Y,
                                            vp.TitleSafeArea.Top,
                                            vp.TitleSafeArea.Bottom - 10);



                //move the Helicopters positions
                noVerticalInput = true;
                // Player 2 uses two separate ifs, so up and down are each applied when pressed.
                if (player2GamePadState.IsButtonDown(Buttons.LeftThumbstickUp))
                {
                    HelicopterGunship2.Position.Y -= 3f;
                    noVerticalInput = false;
                }
                if (player2GamePadState.IsButtonDown(Buttons.LeftThumbstickDown))
                {
                    HelicopterGunship2.Position.Y += 3f;
                    noVerticalInput = false;
                }

                //check the left thumbstick for forward movement
                if (HelicopterGunship2.Position.X < SCROLL_STARTPOSITION_X && player2GamePadState.IsButtonDown(Buttons.LeftThumbstickRight))
                {
                    HelicopterGunship2.Position.X += 3;
                    this.HelicopterGunship2.Update(gameTime, Vector2.Zero, Vector2.Zero);

                    //update the game state position
                    this.currentGamePosition += 0.01f;
                }

                //drift downwards, unless the stick is being pressed
                if (HelicopterGunship2.Position.Y <= 580)
                {
                    if (noVerticalInput)
                        HelicopterGunship2.Position.Y += 0.2f;
                }

                // Player 2's jet is clamped to the same vertical range as player 1's.
                HelicopterGunship2.Position.Y = MathHelper.Clamp(HelicopterGunship2.Position.Y,
                                            vp.TitleSafeArea.Top,
                                            vp.TitleSafeArea.Bottom - 10);


                // The shells are updated only while the artillery is visible, so hiding the
                // artillery freezes its shells too.
                if (GroundDefence.Visible)
                {
                    //update ammunition position
                    this.UpdateGroundMissiles(gameTime);

                    //update ground defence artillery angle
                    if (GroundDefence.Position.X > -100)
                    {
                            // random.Next(1, 3) returns 1 or 2, so each frame the artillery turns
                            // toward one jet picked at random.
                            int player = random.Next(1, 3);
                            if (player.Equals(1))
                            {
                                this.artilleryAngle = HelperClass.TurnToFace(GroundDefence.Position, this.HelicopterGunship.Position, artilleryAngle, artilleryTurnSpeed);
                            }
                            else
                            {
                                this.artilleryAngle = HelperClass.TurnToFace(GroundDefence.Position, this.HelicopterGunship2.Position, artilleryAngle, artilleryTurnSpeed);
                            }
                    }
                    else
                    {
                        // Artillery that scrolled off unhit is hidden and costs both the Flying
                        // Bully and Bulls Eye medals.
                        GroundDefence.Visible = false;
                        flyingBully = false;
                        bullsEye = false;

                    }
                }
                else
                {
                    // Respawns between the right edge and GROUNDDEFENCE_GAP (300) pixels beyond
                    // it, at least 50 pixels above the title-safe bottom.
                    GroundDefence.Position = new Vector2(vp.Width + GROUNDDEFENCE_GAP * (float)random.NextDouble(), vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());
                    GroundDefence.Visible = true;
                }

                //out of fuel - the mission is over
                if (currentFuelLevel <= 0f)
                {
                    // Empty fuel ends the mission; the next Update then waits for Y or X.
                    currentGameState = GameState.OverAndOut;
                }

                //update the enemy drone
                if (!disabledDrone)
                {
                    // While active, the drone steers and moves every frame.
                    UpdateDrone(gameTime);
                }
                else
                {
                    // A drone destroyed last frame is placed up to DroneRespawnInterval2Players
                    // pixels past the right edge, and play goes on.
                    disabledDrone = false;                   
                    enemyDronePosition = new Vector2(vp.Width + this.ScreenManager.DroneRespawnInterval2Players * (float)random.NextDouble()
                        , vp.TitleSafeArea.Top + vp.Height * (float)random.NextDouble());

                    //targetting decision handed off to the spawning of the drone (preferably the first time)
                    int player = random.Next(1, 3);
                    // Each respawn picks which jet the drone and its torpedo will chase.
                    if (player.Equals(1))
                    {
                        this.droneIsCurrentlyTargetting = 1;
                    }
                    else
                    {
                        this.droneIsCurrentlyTargetting = 2;
                    }

                }

                // The sprite follows the steering state so drawing and hit tests use this frame's
                // position.
                Drone.Position = enemyDronePosition;

                //update Jet bullets
                this.HelicopterGunship.Update(gameTime, Vector2.Zero, Vector2.Zero);
                HelicopterGunship2.Update(gameTime, Vector2.Zero, Vector2.Zero);


                //update drone bullets
                Matrix matrix = Matrix.CreateTranslation(new Vector3(-Drone.Origin, 0.0f)) * Matrix.CreateTranslation(new Vector3(Drone.Position, 0.0f));
                // The drone's hit box is computed once, from the same origin and position used in
                // drawing, and shared by both jets' missile loops.
                Rectangle rectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, Drone.mSpriteTexture.Width, Drone.mSpriteTexture.Height), matrix);
                this.UpdateHelicopterFire(gameTime, rectangle);
                this.UpdateHelicopter2Fire(gameTime, rectangle);

                // Checked again because the missile loops may have destroyed the drone this frame;
                // its torpedo is not updated then.
                if (!disabledDrone)
                {
                    this.UpdateDroneBullets(gameTime);
                }

                this.UpdateEnemyHelicopters();

                // Keeps the shared score between 0 and 100000 before the displayed counter chases
                // it.
                player1Points = MathHelper.Clamp(player1Points, 0, 100000);
                // Moves the displayed score one point toward the real score, or leaves it where it
                // is when they already match.
                player1PointsRunning = player1PointsRunning == player1Points ? player1PointsRunning :
                                        player1PointsRunning < player1Points ? player1PointsRunning + 1 :
                                        player1PointsRunning - 1;

                //check if game is over - 100 meters
                if (currentGamePosition >= this.ScreenManager.Stage4Length)
                {
                    // Sets StageCompleted and leaves the stage for the next screen.
                    this.currentGameState = GameState.StageCompleted;
                    this.moveOnToNextScreen();
                }

                // Stored at the end of every full frame so the next frame can detect new presses.
                player1PreviousGamePadState = player1GamePadState;
                player2PreviousGamePadState = player2GamePadState;
            }
        }

        /// <summary>
        /// Prevents the ship from wandering off-screen
        /// </summary>
        Vector2 ClampToViewport(Vector2 vector)
        {
            // Keeps a point inside the full viewport, not the title-safe area: with a 1280x720
            // viewport at the origin, (1300, -5) becomes (1280, 0).
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            vector.X = MathHelper.Clamp(vector.X, viewport.X, viewport.X + viewport.Width);
            vector.Y = MathHelper.Clamp(vector.Y, viewport.Y, viewport.Y + viewport.Height);

            return vector;
        }

        /// <summary>
        /// Updates the bullets being fired by the ship
        /// </summary>
        private void UpdateHelicopterFire(GameTime theGameTime, Rectangle droneRectangle)
        {
            //update the drone before checking if the bullets hit it
            this.Drone.Update(theGameTime, Vector2.Zero, Vector2.Zero);

            //update the bullets
            foreach (Fireball tempBullet in this.shipBullets)
            {
                // Only visible missiles are updated and tested; each hit hides the missile, which
                // returns it to the pool for ShootFireball.
                if (tempBullet.Visible)
                {
                    tempBullet.Update(theGameTime);

                    //if the bullet destroyed the drone
                    //check if the bullet has destroyed the drone first
                    if (tempBullet.Size.Intersects(droneRectangle))
                    {
                        // All points, from either jet, go to the single shared score; a drone hit
                        // is worth GROUNDDEFENCE_GAP, that is 300.
                        player1Points += GROUNDDEFENCE_GAP;

                        this.ScreenManager.CurrentStageStatistics._droneHits++;
                        this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;
                        // Setting this makes the next Update respawn the drone, and it stops the
                        // drone and its torpedo from drawing.
                        this.disabledDrone = true;

                        //register the impact that you have with the drone
                        foreach (Torpedo droneTorpedo in droneBullets)
                        {
                            // The torpedo is hidden together with its drone.
                            droneTorpedo.Visible = false;
                        }
                        AudioManager.PlaySound(this.ScreenManager, "Explosion3");

                        tempBullet.Visible = false;

                        this.registerExplosion = true;
                        this.Explosion.Position = tempBullet.Position;

                        this.fadeOffEffect.AddParticles(this.Explosion.Position);
                    }

                    if (this.EnemyHelicopter.Visible)
                    {
                        //have to update the missile's here because they are first 2 to go in bullet registery
                        this.EnemyHelicopter.Update(theGameTime, Vector2.Zero, Vector2.Zero);
                        // An enemy helicopter hit scores 50 points and hides the helicopter, which
                        // UpdateEnemyHelicopters then places past the right edge on its next call.
                        if (tempBullet.Size.Intersects(this.EnemyHelicopter.Size))
                        {
                            AudioManager.PlaySound(this.ScreenManager, "Explosion3");
                            player1Points += 50;
                            this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                            this.EnemyHelicopter.Visible = false;
                            // Stops the looping copter sound, which UpdateEnemyHelicopters
                            // restarts once a helicopter is on screen again.
                            AudioManager.PauseMusic("Copter");

                            tempBullet.Visible = false;

                            this.registerExplosion = true;
                            this.Explosion.Position = tempBullet.Position;

                            this.fadeOffEffectDrone.AddParticles(this.Explosion.Position);
                        }
                    }

                    //check if the bullets are in contact with the ground missiles
                    if (tempBullet.Size.Intersects(this.GroundDefence.Size))
                    {
                        // Hidden artillery is respawned to the right on the next Update; the
                        // crater marks where it stood.
                        this.GroundDefence.Visible = false;
                        player1Points += 150;

                        this.ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                        AudioManager.PlaySound(this.ScreenManager, "Explosion3");

                        // Puts the crater where the artillery stood; the shared origin lines the
                        // two sprites up.
                        this.DestroyedArea.Position = GroundDefence.Position;

                        tempBullet.Visible = false;


                        this.registerExplosion = true;
                        this.Explosion.Position = tempBullet.Position;                                
                    }


                    //check if you've got the nuclear facility targeted
                    switch (this.currentNuclearFacilityState)
                    {
                        // Each visible missile runs the facility state machine once per frame, so
                        // the later steps advance at a pace that depends on how many missiles are
                        // in flight.
                        case NuclearFacilityState.Visible:
                            ChemicalFacility.Update(theGameTime, new Vector2(0f, 0f), new Vector2(0f, 0f));

                            if (tempBullet.Size.Intersects(this.ChemicalFacility.Size))
                            {
                                // Draw skips tagged missiles, so the missile vanishes from view on
                                // impact while it stays Visible in its pool slot.
                                tempBullet.tagged = true;
                                
                                player1Points += 200;

                                this.ScreenManager.CurrentStageStatistics._facilityHits++;
                                this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                                // Points and statistics are counted only on the Visible-to-Hit
                                // step, so one facility scores once per appearance.
                                this.currentNuclearFacilityState = NuclearFacilityState.Hit;

                                //set position of facility to explode                                
                                explosionPosition = ChemicalFacility.Position + new Vector2(25, 10);
                                // Emits the explosion 25 pixels right and 10 pixels down from the
                                // facility's position.
                                this.UpdateExplosions(explosionPosition);
                            }
                            break;
                        // The next pass plays the blast sound and starts the destruction animation
                        // at frame 0.
                        case NuclearFacilityState.Hit:
                            AudioManager.PlaySound(this.ScreenManager, "Explosion");

                            this.currentNuclearFacilityState = NuclearFacilityState.DestructionSequence;
                            this.facilityDestructionSpriteXCounter = 0;
                            runDestructionSequence = true;
                            break;
                        // Trace: passes 1 to 8 raise the frame from 0 to 4, one step every second
                        // pass; at 4 the missile being processed is hidden and the state becomes
                        // Disabled, while Draw keeps showing the last frame.
                        case NuclearFacilityState.DestructionSequence:
                            this.facilityDestructionLocalCounter++;
                            if (facilityDestructionLocalCounter > 1)
                            {
                                facilityDestructionLocalCounter = 0;
                                facilityDestructionSpriteXCounter++;


                                if (facilityDestructionSpriteXCounter >= 4)
                                {
                                    tempBullet.Visible = false;
                                    this.currentNuclearFacilityState = NuclearFacilityState.Disabled;
                                }
                            }
                            break;
                        case NuclearFacilityState.Disabled:
                            //Nuclear facility is disabled - nothing to do
                            break;
                    }


                    // The second facility follows the same state machine, checked against the same
                    // missile.
                    switch (this.currentNuclearFacilityTwoState)
                    {
                        case NuclearFacilityState.Disabled:
                            //Nuclear facility is disabled - nothing to do
                            break;
                        case NuclearFacilityState.Visible:
                            ChemicalFacility_Two.Update(theGameTime, new Vector2(0f, 0f), new Vector2(0f, 0f));
                            if (tempBullet.Size.Intersects(this.ChemicalFacility_Two.Size))
                            {                                
                                player1Points += 200;

                                this.ScreenManager.CurrentStageStatistics._facilityHits++;
                                this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                                this.currentNuclearFacilityTwoState = NuclearFacilityState.Hit;


                                //set position of facility to explode
                                explosionPositionTwo = ChemicalFacility_Two.Position + new Vector2(25, 10);
                                this.UpdateExplosions(explosionPositionTwo);
                            }
                            break;
                        case NuclearFacilityState.Hit:
                            AudioManager.PlaySound(this.ScreenManager, "Explosion");
                            this.currentNuclearFacilityTwoState = NuclearFacilityState.DestructionSequence;
                            this.facilityDestructionSpriteXCounter_Two = 0;
                            runDestructionSequence_Two = true;
                            break;
                        case NuclearFacilityState.DestructionSequence:
                            this.facilityDestructionLocalCounter_Two++;
                            // Needs more than 2 passes, so this animation moves at a third of the
                            // pass rate.
                            if (facilityDestructionLocalCounter_Two > 2)
                            {
                                facilityDestructionLocalCounter_Two = 0;
                                facilityDestructionSpriteXCounter_Two++;


                                if (facilityDestructionSpriteXCounter_Two >= 4)
                                {
                                    tempBullet.Visible = false;
                                    this.currentNuclearFacilityTwoState = NuclearFacilityState.Disabled;
                                }
                            }
                            break;
                            
                    }
                } 
            }

            // Holding A fires whenever more than 10 frames have passed since the last shot,
            // missiles remain and a pool slot is free; for example the first press fires at once
            // and a held A then fires every 11th frame.
            if (player1GamePadState.IsButtonDown(Buttons.A))
            {

                JetMissileCounter++;

                // The Exists check guarantees ShootFireball finds a hidden missile, so a missile
                // is never counted off without being fired.
                if (JetMissileCounter > 10 && Jet1MissileCount > 0 && shipBullets.Exists(b => !b.Visible))
                {   
                    //reduce the number of missiles in the jet's possession
                    Jet1MissileCount--;
                    
                    ShootFireball();
                    
                    AudioManager.PlaySound(this.ScreenManager, "MissileFired");
                    JetMissileCounter = 0;
                }
            }
            else
            {
                // Releasing A primes the counter so the next press fires immediately.
                JetMissileCounter = 11;
            }
        }

        /// <summary>
        /// Updates the bullets being fired by the ship
        /// </summary>
        private void UpdateHelicopter2Fire(GameTime theGameTime, Rectangle droneRectangle)
        {
            //update the drone before checking if the bullets hit it
            this.Drone.Update(theGameTime, Vector2.Zero, Vector2.Zero);

            //update the bullets
            foreach (Fireball tempBullet in this.shipBulletsTwo)
            {
                // Player 2's missile loop mirrors player 1's, with hits still added to the single
                // shared score.
                if (tempBullet.Visible)
                {
                    tempBullet.Update(theGameTime);

                    //if the bullet destroyed the drone
                    //check if the bullet has destroyed the drone first
                    if (tempBullet.Size.Intersects(droneRectangle))
                    {
                        // Drone hits by jet 2 score the same 300 points into the shared score.
                        player1Points += GROUNDDEFENCE_GAP;
                        this.ScreenManager.CurrentStageStatistics._droneHits++;
                        this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;
                        this.disabledDrone = true;

                        //register the impact that you have with the drone
                        foreach (Torpedo droneTorpedo in droneBullets)
                        {
                            droneTorpedo.Visible = false;
                        }
                        AudioManager.PlaySound(this.ScreenManager, "Explosion3");

                        tempBullet.Visible = false;

                        this.registerExplosion = true;
                        this.Explosion.Position = tempBullet.Position;

                        this.fadeOffEffect.AddParticles(this.Explosion.Position);
                    }

                    if (this.EnemyHelicopter.Visible)
                    {
                        //have to update the missile's here because they are first 2 to go in bullet registery
                        this.EnemyHelicopter.Update(theGameTime, Vector2.Zero, Vector2.Zero);
                        if (tempBullet.Size.Intersects(this.EnemyHelicopter.Size))
                        {
                            AudioManager.PlaySound(this.ScreenManager, "Explosion3");
                            player1Points += 50;
                            this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                            this.EnemyHelicopter.Visible = false;
                            AudioManager.PauseMusic("Copter");

                            tempBullet.Visible = false;

                            this.registerExplosion = true;
                            this.Explosion.Position = tempBullet.Position;

                            this.fadeOffEffectDrone.AddParticles(this.Explosion.Position);
                        }
                    }

                    //check if the bullets are in contact with the ground missiles
                    if (tempBullet.Size.Intersects(this.GroundDefence.Size))
                    {
                        this.GroundDefence.Visible = false;
                        player1Points += 150;

                        this.ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;
                        AudioManager.PlaySound(this.ScreenManager, "Explosion3");

                        this.DestroyedArea.Position = GroundDefence.Position;

                        tempBullet.Visible = false;


                        this.registerExplosion = true;
                        this.Explosion.Position = tempBullet.Position;
                    }

                    //check if you've got the nuclear facility targeted
                    switch (this.currentNuclearFacilityState)
                    {
                        case NuclearFacilityState.Visible:
                            ChemicalFacility.Update(theGameTime, new Vector2(0f, 0f), new Vector2(0f, 0f));
                            if (tempBullet.Size.Intersects(this.ChemicalFacility.Size))
                            {
                                tempBullet.tagged = true;

                                player1Points += 200;
                                this.ScreenManager.CurrentStageStatistics._facilityHits++;
                                this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                                this.currentNuclearFacilityState = NuclearFacilityState.Hit;

                                //set position of facility to explode                                
                                explosionPosition = ChemicalFacility.Position + new Vector2(25, 10);
                                // Facility hits from jet 2 emit through the second explosion
                                // system.
                                this.UpdateExplosionsTwo(explosionPosition);
                            }
                            break;
                        case NuclearFacilityState.Hit:
                            AudioManager.PlaySound(this.ScreenManager, "Explosion");

                            this.currentNuclearFacilityState = NuclearFacilityState.DestructionSequence;
                            this.facilityDestructionSpriteXCounter = 0;
                            runDestructionSequence = true;
                            break;
                        case NuclearFacilityState.DestructionSequence:
                            this.facilityDestructionLocalCounter++;
                            if (facilityDestructionLocalCounter > 1)
                            {
                                facilityDestructionLocalCounter = 0;
                                facilityDestructionSpriteXCounter++;


                                if (facilityDestructionSpriteXCounter >= 4)
                                {
                                    // In this loop, the facility's end frame hides only a missile
                                    // that was tagged by hitting the facility.
                                    if (tempBullet.tagged)
                                    {
                                        tempBullet.Visible = false;
                                    }
                                    
                                    this.currentNuclearFacilityState = NuclearFacilityState.Disabled;
                                }
                            }
                            break;
                        case NuclearFacilityState.Disabled:
                            //Nuclear facility is disabled - nothing to do
                            break;
                    }


                    switch (this.currentNuclearFacilityTwoState)
                    {
                        case NuclearFacilityState.Disabled:
                            //Nuclear facility is disabled - nothing to do
                            break;
                        case NuclearFacilityState.Visible:
                            ChemicalFacility_Two.Update(theGameTime, new Vector2(0f, 0f), new Vector2(0f, 0f));
                            if (tempBullet.Size.Intersects(this.ChemicalFacility_Two.Size))
                            {
                                player1Points += 200;
                                this.ScreenManager.CurrentStageStatistics._facilityHits++;
                                this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                                this.currentNuclearFacilityTwoState = NuclearFacilityState.Hit;


                                //set position of facility to explode
                                explosionPositionTwo = ChemicalFacility_Two.Position + new Vector2(25, 10);
                                this.UpdateExplosionsTwo(explosionPositionTwo);
                            }
                            break;
                        case NuclearFacilityState.Hit:
                            AudioManager.PlaySound(this.ScreenManager, "Explosion");
                            this.currentNuclearFacilityTwoState = NuclearFacilityState.DestructionSequence;
                            this.facilityDestructionSpriteXCounter_Two = 0;
                            runDestructionSequence_Two = true;
                            break;
                        case NuclearFacilityState.DestructionSequence:
                            this.facilityDestructionLocalCounter_Two++;
                            if (facilityDestructionLocalCounter_Two > 2)
                            {
                                facilityDestructionLocalCounter_Two = 0;
                                facilityDestructionSpriteXCounter_Two++;


                                if (facilityDestructionSpriteXCounter_Two >= 4)
                                {
                                    tempBullet.Visible = false;
                                    
                                    this.currentNuclearFacilityTwoState = NuclearFacilityState.Disabled;
                                }
                            }
                            break;

                    }
                }
            }

            // Jet 2's fire rate uses its own counter with the same 10-frame threshold and reset
            // rules as jet 1.
            if (player2GamePadState.IsButtonDown(Buttons.A))
            {

                JetMissileCounter_Player2++;

                if (JetMissileCounter_Player2 > 10 && Jet2MissileCount > 0 && shipBulletsTwo.Exists(b => !b.Visible))
                {                    
                    //reduce the number of missiles in the jet's possession
                    Jet2MissileCount--;
                    
                    ShootFireballTwo();
                    
                    AudioManager.PlaySound(this.ScreenManager, "MissileFired");
                    JetMissileCounter_Player2 = 0;
                }
            }
            else
            {
                JetMissileCounter_Player2 = 11;
            }
        }

        /// <summary>
        /// Updates the bullets being fired by the enemy drone, and 
        /// checks for collisions with ship
        /// </summary>
        private void UpdateDroneBullets(GameTime theGameTime)
        {
            // Visible torpedoes home on the targeted jet and move; a hidden torpedo is relaunched
            // from the drone straight away.
            foreach (Torpedo tempBullet in droneBullets)
            {
                if (tempBullet.Visible)
                {
                    //update target for the torpedo
                    if (this.droneIsCurrentlyTargetting.Equals(1))
                    {
                        // Turns at most 0.025 radians per frame toward the targeted jet's
                        // position, so a fast jet can outturn it.
                        tempBullet.currentTorpedoAngle = HelperClass.TurnToFace(tempBullet.Position, this.HelicopterGunship.Position, tempBullet.currentTorpedoAngle, 0.025f);
                    }
                    else
                    {
                        tempBullet.currentTorpedoAngle = HelperClass.TurnToFace(tempBullet.Position, this.HelicopterGunship2.Position, tempBullet.currentTorpedoAngle, 0.025f);
                    }

                    // Movement direction is rebuilt from the steered angle before the torpedo
                    // moves.
                    tempBullet.mDirection = new Vector2((float)Math.Cos(tempBullet.currentTorpedoAngle), (float)Math.Sin(tempBullet.currentTorpedoAngle));
                    tempBullet.Update(theGameTime);

                    //check if the drone torpedo hit the helicopters
                    if (tempBullet.Size.Intersects(this.HelicopterGunship.Size) || tempBullet.Size.Intersects(this.HelicopterGunship2.Size))
                    {
                        // A torpedo hit on either jet costs 50 shared points and counts as a hit
                        // taken; it does not change health or cause vibration.
                        AudioManager.PlaySound(this.ScreenManager, "hithard");
                        player1Points -= 50;
                        this.ScreenManager.CurrentStageStatistics._hitsTaken++;

                        this.registerExplosion = true;
                        this.Explosion.Position = tempBullet.Position;

                        tempBullet.Visible = false;
                    }
                }
                else
                {
                    // Relaunch along the drone's current heading, passing (300, 300) as the speed.
                    tempBullet.Visible = true;
                    tempBullet.enemyDroneOrientation = this.enemyDroneOrientation;

                    //the direction it will fire
                    Vector2 mDirection = new Vector2((float)Math.Cos(this.enemyDroneOrientation), (float)Math.Sin(this.enemyDroneOrientation));

                    //fire the torpedo
                    tempBullet.Fire(this.Drone.Position, new Vector2(300f, 300f), mDirection);
                }
            }
        }

        /// <summary>
        /// Shells are tested against jet 1 first, so a shell touching both jets damages only jet 1;
        /// hidden shells wait for the shared countdown before refiring.
        /// </summary>
        private void UpdateGroundMissiles(GameTime theGameTime)
        {
            foreach (Fireball tempBullet in this.groundDefenceBullets)
            {
                if (tempBullet.Visible)
                {
                    tempBullet.Update(theGameTime);

                    //check if the ground missile hit the helicopters
                    if (tempBullet.Size.Intersects(HelicopterGunship.Size))
                    {
                        AudioManager.PlaySound(this.ScreenManager, "hithard");
                        // Vibration starts only when the session allows it; Update's 10-frame
                        // countdown then turns it off.
                        if (this.ScreenManager.SessionParameters.gameVibrationEnabled)
                        {
                            isControllerVibrating = true;
                            GamePad.SetVibration(controllingPlayer, 1.0f, 1.0f); //Full power on both motors
                        }                        
                        player1Points -= 50;
                        this.ScreenManager.CurrentStageStatistics._hitsTaken++;

                        // Example: with a decrement of 10, the bar turns red after 7 hits (30
                        // left) and the mission ends after 10 hits.
                        this.currentHealth1Level -= this.ScreenManager.Stage4HealthDecrement;
                        if (currentHealth1Level <= healthBarAlertLevel)
                        {
                            this.healthBar1Color = Color.Red;

                            if (currentHealth1Level <= 0f)
                            {
                                // Either jet's health reaching 0 ends the mission for both
                                // players.
                                currentGameState = GameState.OverAndOut;
                            }
                        }

                        tempBullet.Visible = false;

                        this.registerExplosion = true;
                        this.Explosion.Position = tempBullet.Position;
                    }
                    else if (tempBullet.Size.Intersects(HelicopterGunship2.Size))
                    {
                        AudioManager.PlaySound(this.ScreenManager, "hithard");
                        if (this.ScreenManager.SessionParameters.gameVibrationEnabled)
                        {
                            isControllerVibrating = true;
                            GamePad.SetVibration(subordinatePlayer, 1.0f, 1.0f); //Full power on both motors
                        }                        
                        player1Points -= 50;
                        this.ScreenManager.CurrentStageStatistics._hitsTaken++;

                        this.currentHealth2Level -= this.ScreenManager.Stage4HealthDecrement;
                        if (currentHealth2Level <= healthBarAlertLevel)
                        {
                            this.healthBar2Color = Color.Red;

                            if (currentHealth2Level <= 0f)
                            {
                                currentGameState = GameState.OverAndOut;
                            }
                        }

                        tempBullet.Visible = false;

                        this.registerExplosion = true;
                        this.Explosion.Position = tempBullet.Position;
                    }
                }
                else
                {
                    // When one shell fires it reloads the shared countdown, so the other shell has
                    // to wait for a new countdown.
                    if (groundDefenceMissileRespawnInterval.Equals(0))
                    {
                        tempBullet.Visible = true;
                        tempBullet._fireBall_Life = 500;

                        //select the fireball to be fired
                        Vector2 mDirection = new Vector2((float)Math.Cos(this.artilleryAngle), (float)Math.Sin(this.artilleryAngle));

                        // Shell speed comes from the Stage3 value until progress passes
                        // Stage3Length, and from the Stage4 value after that.
                        if (this.currentGamePosition < this.ScreenManager.Stage3Length)
                            tempBullet.Fire(this.GroundDefence.Position, this.ScreenManager.Stage3GroundFiringSpeedTwoPlayers, mDirection);
                        else
                            tempBullet.Fire(this.GroundDefence.Position, this.ScreenManager.Stage4GroundFiringSpeedTwoPlayers, mDirection);

                        // Reloads the countdown from the ScreenManager's interval, which sets the
                        // delay before the next shell can fire.
                        groundDefenceMissileRespawnInterval = this.ScreenManager.GroundDefenceMissileRespawnInterval;
                    }
                    else
                    {
                        //decrement missle respawn timing
                        groundDefenceMissileRespawnInterval = groundDefenceMissileRespawnInterval.Equals(0) ? 0 : groundDefenceMissileRespawnInterval - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the visible helicopter 2 pixels left per frame; hidden ones are placed at a random
        /// spot past the right edge on the next call.
        /// </summary>
        public void UpdateEnemyHelicopters()
        {
            if (this.EnemyHelicopter.Visible)
            {
                //move the enemy Helicopter
                EnemyHelicopter.Position += EnemyHelicopterVelocity;

                // Past the respawn line the helicopter is hidden and its sound paused.
                if (EnemyHelicopter.Position.X < this.helicopterRespawnXPosition)
                {
                    this.EnemyHelicopter.Visible = false;
                    AudioManager.PauseMusic("Copter");
                }
                else if (EnemyHelicopter.Position.X < vp.Width)
                {
                    // The copter sound starts only once the helicopter is inside the viewport, and
                    // is not restarted while already playing.
                    if (!AudioManager.IsCopterSoundPlaying)
                    {
                        //it is on the screen, hence we can hear it
                        AudioManager.PlayMusic(this.ScreenManager, "Copter");
                    }
                }
            }
            else
            {
                //get ready to respawn it
                this.EnemyHelicopter.Visible = true;
                // Respawns one to two viewport widths to the right, at a random height measured
                // from the title-safe top.
                EnemyHelicopter.Position = new Vector2(vp.Width + vp.Width * (float)random.NextDouble(),
                    vp.TitleSafeArea.Top + vp.Height * (float)random.NextDouble());
            }
        }

        public void UpdateHelicopterHealth()
        {
        }

        /// <summary>
        /// Launches only the first hidden missile, from 85 pixels right and 15 pixels down from the
        /// jet, moving right at (600, 0).
        /// </summary>
        void ShootFireball()
        {
            foreach (Fireball fireball in shipBullets)
            {
                if (!fireball.Visible)
                {
                    fireball.tagged = false;
                    fireball.Fire(new Vector2(this.HelicopterGunship.Position.X + 85f, this.HelicopterGunship.Position.Y + 15f),
                                                                     new Vector2(600f, 0f), new Vector2(1f, 0f));
                    break;
                }
            }
        }

        /// <summary>
        /// Same launch for jet 2's pool and position.
        /// </summary>
        void ShootFireballTwo()
        {
            foreach (Fireball fireball in shipBulletsTwo)
            {
                if (!fireball.Visible)
                {
                    fireball.tagged = false;
                    fireball.Fire(new Vector2(this.HelicopterGunship2.Position.X + 85f, this.HelicopterGunship2.Position.Y + 15f),
                                                                     new Vector2(600f, 0f), new Vector2(1f, 0f));
                    break;
                }
            }
        }

        /// <summary>
        /// Whether the drone engages is decided by its distance to jet 1 only, while
        /// droneIsCurrentlyTargetting decides which jet it aims at once engaged.
        /// </summary>
        private void UpdateDrone(GameTime gameTime)
        {
            //how far is the drone from the first helicopter
            float distance = Vector2.Distance(this.Drone.Position, HelicopterGunship.Position);

            // Inside the band between 400 and 600 pixels the previous state is kept.
            if (distance > EnemyDroneEngageDistance + EnemyDroneHysteresis)
            {
                enemyDroneState = DroneAIState.Wander;
            }
            else if (distance < EnemyDroneEngageDistance - EnemyDroneHysteresis)
            {
                enemyDroneState = DroneAIState.Accosting;
            }

            float MoveSpeed;
            if (enemyDroneState == DroneAIState.Accosting)
            {

                Vector2 targetNinja;
                if (droneIsCurrentlyTargetting.Equals(1))
                {
                    // The drone aims 400 pixels ahead of the target jet, at the same height.
                    targetNinja = new Vector2(HelicopterGunship.Position.X + 400f, HelicopterGunship.Position.Y);

                }
                else
                {
                    targetNinja = new Vector2(HelicopterGunship2.Position.X + 400f, HelicopterGunship2.Position.Y);

                }

                this.enemyDroneOrientation = HelperClass.TurnToFace(this.enemyDronePosition, targetNinja, enemyDroneOrientation, EnemyDroneTurnSpeed);

                // Accosting moves at 5 pixels per frame along the turned heading.
                MoveSpeed = MaxEnemyDroneSpeed;
            }

            else
            {
                // Wandering moves at a slow 1.25 pixels per frame.
                this.Wander(this.enemyDronePosition, ref enemyDroneWanderDirection, ref enemyDroneOrientation, EnemyDroneTurnSpeed);
                MoveSpeed = 1.25f;
            }

            // Heading vector from the orientation; this moves the drone, and the torpedo launch
            // uses the same angle.
            Vector2 enemyHeading = new Vector2((float)Math.Cos(this.enemyDroneOrientation), (float)Math.Sin(this.enemyDroneOrientation));
            this.enemyDronePosition += enemyHeading * MoveSpeed;
        }

        /// <summary>
        /// Behavior used by the enemydrone when they are roaming
        /// </summary>
        void Wander(Vector2 position, ref Vector2 wanderDirection,
            ref float orientation, float turnSpeed)
        {
            // Each component gets a random nudge between -0.25 and 0.25, then the vector is
            // normalized unless it is exactly zero, which cannot be normalized.
            wanderDirection.X += MathHelper.Lerp(-.25f, .25f, (float)random.NextDouble());
            wanderDirection.Y += MathHelper.Lerp(-.25f, .25f, (float)random.NextDouble());


            if (wanderDirection != Vector2.Zero)
            {
                wanderDirection.Normalize();
            }

            // First turn: toward the wandered direction, at only 0.15 of the given turn speed.
            orientation = HelperClass.TurnToFace(
                position,
                position + wanderDirection,
                orientation,
                .15f * turnSpeed);

            Vector2 target = Vector2.Zero;
            // try and go back to the center of the screen
            float distance;
            float offscreenDistance;
            float distanceModifier;
            float edgeAttraction;
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            // Target point is the screen centre.
            target.X = viewport.Width / 2;
            target.Y = this.ScreenManager.GraphicsDevice.Viewport.Height / 2;

            // how far are we from that spot
            distance = Vector2.Distance(target, position);
            //how far off the screen should we wander?
            offscreenDistance = Math.Min(target.Y, target.X);
            // Example for 1280x720: offscreenDistance is 360, so a drone 720 pixels from the
            // centre gets a modifier of 2 and an attraction of 0.3 * 4 * 0.1 = 0.12.
            distanceModifier = distance / offscreenDistance;

            edgeAttraction = 0.3f * distanceModifier * distanceModifier * turnSpeed;

            // Second turn pulls toward the centre, with a pull that grows with the square of the
            // distance, so a far-off drone swings back firmly.
            orientation = HelperClass.TurnToFace(position, target, orientation, edgeAttraction);


        }

        /// <summary>
        /// Lets draw the game now
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Everything is drawn in call order within one batch, so the terrain comes first and
            // the HUD last.
            this.ScreenManager.GraphicsDevice.Clear(Color.Brown);

            this.spriteBatch.Begin();

            // The two extra terrain layers sit 4 pixels left of their matching tiles.
            this.spriteBatch.Draw(this.BackgroundScreen12.mSpriteTexture, new Vector2(this.BackgroundScreenTwo.Position.X - 4f, 0f), null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
            this.spriteBatch.Draw(this.BackgroundScreen21.mSpriteTexture, new Vector2(this.BackgroundScreenOne.Position.X - 4f, 0.0f), null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
            // The follower is drawn right after the leader's texture width, whatever the
            // follower's own Position is.
            this.spriteBatch.Draw(this.BackgroundFollower.mSpriteTexture, new Vector2(BackgroundLeader.Position.X + BackgroundLeader.mSpriteTexture.Width, 0f), null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
          

            this.BackgroundLeader.Draw(this.spriteBatch);

            // Source x is frame * 92 + 1, so frame 2 reads from x 185; the frame is drawn at the
            // facility's position and scale.
            if (runDestructionSequence)
            {
                spriteBatch.Draw(FacilityDestructionSequence.mSpriteTexture, ChemicalFacility.Position,
                                            new Rectangle(facilityDestructionSpriteXCounter * 92+1, 0, 92, 76),
                                            Color.White, 0f, Vector2.Zero, ChemicalFacility.Scale,
                                            SpriteEffects.None, 0);
            }
            else
                this.ChemicalFacility.Draw(this.spriteBatch);

            if (runDestructionSequence_Two)
            {
                spriteBatch.Draw(FacilityDestructionSequence.mSpriteTexture, ChemicalFacility_Two.Position,
                                            new Rectangle(facilityDestructionSpriteXCounter_Two * 92+1, 0, 92, 76),
                                            Color.White, 0f, Vector2.Zero, ChemicalFacility_Two.Scale,
                                            SpriteEffects.None, 0);
            }
            else
                this.ChemicalFacility_Two.Draw(this.spriteBatch);

            // The crater is drawn every frame wherever it was last placed, starting at (-100, 0).
            this.spriteBatch.Draw(this.DestroyedArea.mSpriteTexture, this.DestroyedArea.Position, null, Color.White, 0.0f, this.GroundDefenceOrigin, 1f, SpriteEffects.None, 0);


            //draw the bullets
            foreach (Fireball fireball in shipBullets)
            {
                // Tagged missiles have hit a facility and are not drawn.
                if (fireball.Visible && !fireball.tagged)
                {

                    spriteBatch.Draw(fireball.mSpriteTexture, fireball.Position,
                                                null, Color.White, 0.0f, new Vector2(0f, 0f), 1f,
                                                SpriteEffects.None, 0);
                }
            }

            foreach (Fireball fireball in shipBulletsTwo)
            {
                if (fireball.Visible && !fireball.tagged)
                {

                    spriteBatch.Draw(fireball.mSpriteTexture, fireball.Position,
                                                null, Color.White, 0.0f, new Vector2(0f, 0f), 1f,
                                                SpriteEffects.None, 0);
                }
            }


            // The drone and its torpedo are not drawn on the frame the drone is destroyed.
            if (!disabledDrone)
            {
                //draw the drone bullets
                foreach (Torpedo torpedo in droneBullets)
                {
                    torpedo.Draw(spriteBatch);
                }
                spriteBatch.Draw(this.Drone.mSpriteTexture, this.Drone.Position,
                                        null, Color.White, 0f, Drone.Origin, 1f, SpriteEffects.None, 0);
            }

            // Shown for a single frame, then the flag is cleared.
            if (registerExplosion)
            {
                this.registerExplosion = false;
                Explosion.Draw(spriteBatch);
            }

            //draw the ground missiles
            foreach (Fireball fireball in groundDefenceBullets)
            {
                fireball.Draw(spriteBatch);
            }

            if (GroundDefence.Visible)
            {
                spriteBatch.Draw(this.GroundDefence.mSpriteTexture, this.GroundDefence.Position,
                                        null, Color.White, 0f, GroundDefenceOrigin, 1f, SpriteEffects.None, 0);
            }

            // Picks the current 108x38 frame of the enemy helicopter sheet.
            if (EnemyHelicopter.Visible)
            {
                spriteBatch.Draw(this.EnemyHelicopter.mSpriteTexture, this.EnemyHelicopter.Position,
                                    new Rectangle((helicopterWingsToDisplay - 1) * 108, 0, 108, 38),
                                    Color.White, 0f, EnemyHelicopter.Origin, 1f, SpriteEffects.None, 0);

                //animate the spinning wings of the helicopter!!!
                if (helicopterWingsSwitch++ > 5)
                {
                    // The post-increment compares the old value, so the frame flips on every 6th
                    // draw of a visible helicopter.
                    helicopterWingsToDisplay = helicopterWingsToDisplay == 1 ? 2 : 1;
                    helicopterWingsSwitch = 1;
                }

            }

            //draw the helicopter
            this.HelicopterGunship.Draw(spriteBatch);
            this.HelicopterGunship2.Draw(spriteBatch);

            this.JetSliderBase.Draw(spriteBatch);
            //draw the slider
            this.JetSlider.Draw(spriteBatch);



            //draw the fuelbar
            spriteBatch.DrawString(spriteFont, "Fuel", new Vector2(TopRightGuagePrompt_XPosition, vp.TitleSafeArea.Top), Color.White);
            // Each gauge draws a gray full-width background, a tinted fill scaled by its level,
            // and a white overlay; with a 200-pixel texture and fuel at 45, the fill is 45 of 100
            // pixels.
            spriteBatch.Draw(fuelBar, fuelBarDestinationRect, fuelBarSourceRectGray, Color.Gray);
            spriteBatch.Draw(fuelBar, new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top, (int)((fuelBar.Width / 2) * (this.currentFuelLevel / 100)), 10), fuelBarSourceRectGray, fuelBarColor);
            spriteBatch.Draw(fuelBar, fuelBarDestinationRect, fuelBarSourceRectWhite, Color.White);

            spriteBatch.DrawString(spriteFont, "Health", new Vector2(TopRightGuagePrompt_XPosition, vp.TitleSafeArea.Top + 15), Color.White);
            spriteBatch.Draw(fuelBar, healthBar1DestinationRect, fuelBarSourceRectGray, Color.Gray);
            // Jet 1's health gauge, built the same way as the fuel gauge.
            spriteBatch.Draw(fuelBar, new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 15, (int)((fuelBar.Width / 2) * (this.currentHealth1Level / 100)), 10), fuelBarSourceRectGray, healthBar1Color);
            spriteBatch.Draw(fuelBar, healthBar1DestinationRect, fuelBarSourceRectWhite, Color.White);

            //Health of the second helicopter
            spriteBatch.DrawString(spriteFont, "Health", new Vector2(TopRightGuagePrompt_XPosition, vp.TitleSafeArea.Top + 30), Color.White);
            spriteBatch.Draw(fuelBar, healthBar2DestinationRect, fuelBarSourceRectGray, Color.Gray);
            // Jet 2's health gauge, built the same way.
            spriteBatch.Draw(fuelBar, new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 30, (int)((fuelBar.Width / 2) * (this.currentHealth2Level / 100)), 10), fuelBarSourceRectGray, healthBar2Color);
            spriteBatch.Draw(fuelBar, healthBar2DestinationRect, fuelBarSourceRectWhite, Color.White);

            //points code
            spriteBatch.DrawString(spriteFont, "Points: " + this.player1PointsRunning.ToString(),
                                                        new Vector2(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 45) + shadowOffset, Color.Black);
            // The white text follows the black copy so the black shows only as a shadow.
            spriteBatch.DrawString(spriteFont, "Points: " + this.player1PointsRunning.ToString(),
                                                        new Vector2(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 45), Color.White);


            //chapter names
            if (!this.timeToRemoveChapterName)
            {
                // Draws one 1000x100 strip of the chapter sheet until the display time runs out.
                spriteBatch.Draw(ChapterName.mSpriteTexture, ChapterName.Position, new Rectangle(0, 201, 1000, 100), Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
            }


            //Missile Logo
            spriteBatch.Draw(MissileLogo.mSpriteTexture, new Vector2(MissileLogo.Position.X,
                    MissileLogo.Position.Y + counterOffset), Color.White);
            // Jet 1's count is drawn 70 pixels right of its logo and 5 pixels higher, shadow
            // first.
            spriteBatch.DrawString(spriteFont, this.Jet1MissileCount.ToString(), new Vector2(MissileLogo.Position.X + 70,
                    MissileLogo.Position.Y - 5 + counterOffset) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, this.Jet1MissileCount.ToString(), new Vector2(MissileLogo.Position.X + 70,
                    MissileLogo.Position.Y - 5 + counterOffset), Color.White);

            //Missile Logo
            Vector2 tempMissileLogo = MissileLogo.Position + new Vector2(0,30 + counterOffset);
            // Jet 2's logo and count sit 30 pixels below jet 1's, shifted by the same
            // counterOffset.
            spriteBatch.Draw(MissileLogo.mSpriteTexture, tempMissileLogo, Color.White);
            spriteBatch.DrawString(spriteFont, this.Jet2MissileCount.ToString(), new Vector2(MissileLogo.Position.X + 70,
                  tempMissileLogo.Y - 5 ) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, this.Jet2MissileCount.ToString(), new Vector2(MissileLogo.Position.X + 70,
                  tempMissileLogo.Y - 5 ), Color.White);


            // Controller hints show until progress passes Stage4ControllerButtonHide; after that
            // Draw pushes the missile counters down into the freed space.
            if (this.currentGameState.Equals(GameState.MissionInProgress))
            {
                //display controller button and screen 
                if (this.currentGamePosition <= ScreenManager.Stage4ControllerButtonHide)
                {
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 24)
                        , new Rectangle(0, 55, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 150, vp.TitleSafeArea.Bottom - 29)
                        , new Rectangle(0, 0, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                }
                else
                {
                    counterOffset = 25;
                }
            }
            else if (this.currentGameState.Equals(GameState.OverAndOut))
            {
                // Game-over view: the logo plus two prompt strips; counterOffset returns to 0 so
                // the counters do not overlap the prompts.
                BustedLogo.Draw(spriteBatch);
                counterOffset = 0;
                
                //put instructions on how to restart the game
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 25)
                        , new Rectangle(0, 109, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 160, vp.TitleSafeArea.Bottom - 25)
                      , new Rectangle(0, 379, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
            }

            spriteBatch.End();
            // During a screen transition the back buffer is faded toward black by the transition
            // alpha.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);


        }

        #endregion

        #region Reset Controller Vibration
        //Reset Controller Vibration
        private void resetControllerVibration()
        {
            // Stops both pads and restores the 10-frame counter so the next hit vibrates for the
            // full time.
            GamePad.SetVibration(controllingPlayer, 0f, 0f);
            GamePad.SetVibration(subordinatePlayer, 0f, 0f);
            isControllerVibrating = false;
            vibrationCounter = 10;
        }
        #endregion

        #region Restart Game
        //Restart Game
        private void restartGame()
        {
            //check if controller is vibrating
            if (isControllerVibrating)
            {
                resetControllerVibration();
            }

            // Restores the stage to its starting values; the score goes back to the points carried
            // in from earlier stages.
            this.Jet1MissileCount = 87;
            this.Jet2MissileCount = 87;
            this.player1Points = this.ScreenManager.PointsEarned;
            this.player1PointsRunning = player1Points;

            this.deccelMeter = SCROLLSCALE;

            this.currentGameState = GameState.MissionInProgress;

            this.currentNuclearFacilityState = NuclearFacilityState.Visible;

            this.HelicopterGunship.Position = new Vector2(125f, 245f);

            // Marks the drone as destroyed so the next Update respawns it off screen and picks a
            // new target.
            this.disabledDrone = true;

            foreach (Torpedo torpedo in droneBullets)
            {
                torpedo.Visible = false;
            }

            //ensure that bullets don't jump/fly across from left to right
            foreach (Fireball f in this.shipBullets)
            {
                // Hides every pooled projectile so none resume flight from where they were.
                f.Visible = false;
            }

            foreach (Fireball f in this.shipBulletsTwo)
            {
                f.Visible = false;
            }

            foreach (Fireball f in this.groundDefenceBullets)
            {
                f.Visible = false;
            }

            this.GroundDefence.Position = new Vector2(vp.Width + vp.Width * (float)random.NextDouble()
                , vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());

            // Puts the first facility back at its LoadContent spot at full scale.
            this.ChemicalFacility.Position = new Vector2(EnemyDroneEngageDistance, 400);
            this.ChemicalFacility.Scale = 1f;

            this.currentFuelLevel = 100;
            this.currentHealth1Level = 100;
            this.currentHealth2Level = 100;
            this.fuelBarColor = Color.LightGreen;
            this.healthBar1Color = Color.LightGreen;
            this.healthBar2Color = Color.LightGreen;
            this.currentGamePosition = 0f;

            // Tiles and their leader/follower roles are reset to the LoadContent layout.
            this.BackgroundScreenOne.Position = new Vector2(0, 0);
            this.BackgroundScreenTwo.Position = new Vector2(this.BackgroundScreenOne.Position.X 
                + this.BackgroundScreenOne.Size.Width, 0f);

            this.BackgroundLeader = this.BackgroundScreenOne;
            this.BackgroundFollower = this.BackgroundScreenTwo;

            flyingBully = true;
            bullsEye = true;

            this.ScreenManager.CurrentStageStatistics._droneHits = 0;
            this.ScreenManager.CurrentStageStatistics._missilesUsed = 0;
            this.ScreenManager.CurrentStageStatistics._hitsOnTarget = 0;

            // Counts this restart toward the Perseverance medal awarded in moveOnToNextScreen.
            gameRestartCounter++;

            this.ScreenManager.CurrentStageStatistics._droneHits = 0;
            this.ScreenManager.CurrentStageStatistics._groundDefenceHits = 0;
            this.ScreenManager.CurrentStageStatistics._facilityHits = 0;
            this.ScreenManager.CurrentStageStatistics._hitsOnTarget = 0;
            this.ScreenManager.CurrentStageStatistics._hitsTaken = 0;
            
            counterOffset = 0;
            runDestructionSequence = false;
            facilityDestructionLocalCounter = 0;
            facilityDestructionSpriteXCounter = 0;

            runDestructionSequence_Two = false;
            facilityDestructionLocalCounter_Two = 0;
            facilityDestructionSpriteXCounter_Two = 0;
        }
        #endregion

        /// <summary>
        /// Undoes the Components.Add calls from LoadContent.
        /// </summary>
        private void removeParticleSystemComponents()
        {
            this.ScreenManager.Game.Components.Remove(explosion);
            this.ScreenManager.Game.Components.Remove(explosionTwo);
            this.ScreenManager.Game.Components.Remove(smoke);
            this.ScreenManager.Game.Components.Remove(fadeOffEffect);
            this.ScreenManager.Game.Components.Remove(fadeOffEffectDrone);
        }
        private void moveOnToNextScreen()
        {
            // The shared score becomes the stage's points and the new carried-over total.
            this.ScreenManager.CurrentStageStatistics._pointsEarned = this.player1Points;
            // Example: 80 and 70 missiles left gives 175 - 150 = 25 used.
            this.ScreenManager.CurrentStageStatistics._missilesUsed = 175 - (this.Jet1MissileCount + this.Jet2MissileCount);

            this.ScreenManager.PointsEarned = player1Points;
            // Missiles left from both jets are handed on as the next stage's ammunition.
            this.ScreenManager.GunshipBullets = this.Jet1MissileCount + this.Jet2MissileCount;

            this.ScreenManager.LeaderMissionStats.Is2PlayerGame = this.ScreenManager.Is2PlayerGame;
            this.ScreenManager.LeaderMissionStats.MissionLevel = (int)this.ScreenManager.MissionLevel;
            this.ScreenManager.LeaderMissionStats.PurchasedGunType = (int)this.ScreenManager.SelectedGun;
            this.ScreenManager.LeaderMissionStats.TotalGrenadeCount = this.ScreenManager.GrenadeCount;
            this.ScreenManager.LeaderMissionStats.TotalBulletCount = this.ScreenManager.BulletCount;
            this.ScreenManager.LeaderMissionStats.TotalPoints = this.ScreenManager.PointsEarned;
            // The stage level is reported as the fixed number 5.
            this.ScreenManager.LeaderMissionStats.StageLevel = 5;
            this.ScreenManager.LeaderMissionStats.Medal13_FlyingBully = this.flyingBully;

            this.ScreenManager.SubordinateMissionStats.Medal53_TeamPlayer = true;

            // Accuracy uses integer division and is skipped when no missiles were used; 23 hits
            // from 25 missiles gives 92, which earns the medal.
            if (this.ScreenManager.CurrentStageStatistics._missilesUsed > 0 && ((this.ScreenManager.CurrentStageStatistics._hitsOnTarget * 100) / this.ScreenManager.CurrentStageStatistics._missilesUsed) >= 90)
            {
                this.ScreenManager.LeaderMissionStats.Medal31_SurgicalStrikes = true;
            }

            //destroy at least 5 drones
            this.ScreenManager.LeaderMissionStats.Medal21_Eliminator =  this.ScreenManager.CurrentStageStatistics._droneHits < 5 ? false : true;

            // True only if no artillery piece ever scrolled off unhit during this run.
            this.ScreenManager.LeaderMissionStats.Medal41_BullsEye = bullsEye;

            //play through it multiple times, you will get this honor
            this.ScreenManager.LeaderMissionStats.Medal44_Perseverance = this.gameRestartCounter < 3 ? false : true;

            //end the engine sound effects
            AudioManager.EngineSound.Pause();
            // Audio, vibration and particle components are stopped before the loading screen
            // replaces this one.
            AudioManager.PauseMusic("Copter");
            resetControllerVibration();
            removeParticleSystemComponents();

            //on to the next mission objective
            LoadingScreen.Load(this.ScreenManager, true, new BackgroundScreen(), new MissionObjectiveScreen_TraderJoze());
            
        }
    }
}
