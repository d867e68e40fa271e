/*
 * Runs one two-player stage: both jets fly right over a desert that scrolls while either jet
 * pushes forward, and they fire missiles at a drone, an artillery piece, an enemy helicopter and
 * two facilities. LoadContent builds the sprites, fixed pools of reusable Fireball shots and five
 * particle systems added to Game.Components. Each active Update reads both gamepads, handles game
 * over, sign-out and disconnects, scrolls and recycles the world, moves the enemies, then resolves
 * hits; Draw renders the result and the HUD. Score, fuel and missile stock live in fields shared
 * by both jets. The stage ends when currentGamePosition reaches Stage2Length, and
 * moveOnToNextScreen hands the statistics on.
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
using Microsoft.Xna.Framework.Media;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Two-player stage: both jets fly over the desert, destroying facilities,
    /// artillery, drones and helicopters while fuel and health run down.
    /// </summary>
    class TwoPlayer_GP1 : GameScreen
    {

        # region Declarations

        /// <summary>
        /// Kept in a field so that ConfirmMessageBoxCancelled can remove the same instance that
        /// Update pushed onto the screen manager.
        /// </summary>
        MessageBoxScreen confirmAbortMessageBox;

        /// <summary>
        /// Vertical offset in pixels for both missile counters. Draw sets it to 25 once the control
        /// hint is no longer shown (progress above 10), and to 0 on game over; restartGame also
        /// sets it to 0.
        /// </summary>
        int counterOffset = 0;

        #region Constants

        /// <summary>
        /// Turn limit passed to HelperClass.TurnToFace each frame while the artillery aims at a
        /// jet.
        /// </summary>
        const float artilleryTurnSpeed = 1.0f;

        /// <summary>
        /// Subtracted from currentFuelLevel on every active Update, so a full tank of 100 lasts 100
        /// / 0.013, about 7692 updates, or a little over two minutes at 60 updates per second.
        /// </summary>
        const float FUEL_BAR_DECREMENT = 0.013f;

        /// <summary>
        /// Full deceleration multiplier. Each scrolling or coasting frame adds 1.25 / 125 = 0.01 to
        /// currentGamePosition, and each coasting frame removes 1.25 / 25 = 0.05 from deccelMeter,
        /// so a coast from 1.25 lasts 25 frames.
        /// </summary>
        const float SCROLLSCALE = 1.25f;

        /// <summary>
        /// A jet left of this x flies forward by itself when its stick is pushed right; a jet at or
        /// past it stops advancing, and the world scrolls instead.
        /// </summary>
        const int SCROLL_STARTPOSITION_X = 200;

        /// <summary>
        /// Used both as the helicopter's starting distance beyond the right edge and as the life
        /// given to each ground missile when it is launched.
        /// </summary>
        const int GROUNDDEFENCE_GAP = 500;

        #endregion

        #region Private enums

        /// <summary>
        /// MissionInProgress is normal play. OverAndOut is set when fuel or either jet's health
        /// reaches zero; Update then only listens for Y (restart) or X (abort). StageCompleted is
        /// set just before moving to the next screen.
        /// </summary>
        enum GameState
        {
            MissionInProgress,
            OverAndOut,
            StageCompleted
        }

        /// <summary>
        /// Each facility moves Visible → Hit on a missile collision, Hit → DestructionSequence on
        /// the next pass over a visible missile, and DestructionSequence → Disabled after four
        /// animation frames. It returns to Visible when the facility scrolls past x -100 and is
        /// respawned.
        /// </summary>
        enum NuclearFacilityState
        {
            Disabled,
            Visible,
            Hit,
            DestructionSequence,
        }

        /// <summary>
        /// UpdateDrone picks the state from the drone's distance to jet one: above 600 it wanders,
        /// below 400 it closes in, and in between it keeps its previous state, so the drone does
        /// not flip every frame at a single boundary.
        /// </summary>
        enum DroneAIState
        {
            Accosting,
            Wander
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Chapter title banner, drawn until ChapterNameDisplayTime seconds have passed since the
        /// first timed frame.
        /// </summary>
        Sprite ChapterName;
        Sprite DestroyedArea;
        Sprite ControllerButtons;

        /// <summary>
        /// One texture drawn twice in Draw, once beside each jet's missile counter.
        /// </summary>
        Sprite MissileLogo;

        /// <summary>
        /// Cleared at the start of every HandleInput and set when the pause menu is opened or a pad
        /// disconnects. While the screen is inactive and this is set, Update copies the current pad
        /// state into the previous state, so a button still held when the menu closes is not read
        /// as a fresh press.
        /// </summary>
        bool isGamePaused;

        GamePadState player1GamePadState;
        /// <summary>
        /// The previous-frame states allow edge detection: a press counts only when the button is
        /// down now and was up in the last frame.
        /// </summary>
        GamePadState player1PreviousGamePadState;
        PlayerIndex controllingPlayer;

        GamePadState player2GamePadState;
        GamePadState player2PreviousGamePadState;        
        /// <summary>
        /// Second entry of ScreenManager.ActiveControllers; LoadContent reads index 1, so two
        /// active controllers are expected.
        /// </summary>
        PlayerIndex subordinatePlayer;

        /// <summary>
        /// Viewport cached at load time; spawn points, HUD layout and respawn limits are computed
        /// from it.
        /// </summary>
        Viewport vp;
        
        SpriteBatch spriteBatch;

        /// <summary>
        /// Shared score for both jets; all hits by either player, and all penalties, are applied
        /// here.
        /// </summary>
        int player1Points;
        /// <summary>
        /// Displayed score, moved one point per frame toward player1Points so the counter rolls
        /// rather than jumps.
        /// </summary>
        int player1PointsRunning;

        int JetBombCount;

        int Jet1MissileCount;

        /// <summary>
        /// Frames that A has been held since jet one's last shot. Releasing A sets it to 11, so the
        /// next press fires at once; holding A fires about every 11 frames.
        /// </summary>
        int JetMissileCounter;

        int Jet2MissileCount;

        /// <summary>
        /// Jet two's version of JetMissileCounter, driven by the second pad's A button.
        /// </summary>
        int JetMissileCounter_Player2;

        /// <summary>
        /// Set when a ground missile hits a jet and vibration is enabled; Update then counts
        /// vibrationCounter down and stops both motors at zero.
        /// </summary>
        bool isControllerVibrating;

        /// <summary>
        /// This frame's scroll offset. Update resets it to zero before the scroll step, so when
        /// nothing scrolls the shared additions to DestroyedArea leave it in place.
        /// </summary>
        Vector2 positionVector;

        /// <summary>
        /// Player one's jet; HelicopterGunship2 is player two's.
        /// </summary>
        Sprite HelicopterGunship;
        Sprite HelicopterGunship2;

        Sprite Drone;
        Sprite BustedLogo;
        Sprite GroundDefence;
        Sprite EnemyHelicopter;
        Sprite Explosion;
        /// <summary>
        /// Three desert tiles laid end to end and recycled to the right as they leave the screen;
        /// the three two-digit sprites are seam pieces that Draw places under the tile edges.
        /// </summary>
        Sprite BackgroundDesertScene1;
        Sprite BackgroundDesertScene2;
        Sprite BackgroundDesertScene3;
        Sprite BackgroundDesertScene12;
        Sprite BackgroundDesertScene23;
        Sprite BackgroundDesertScene31;

        Sprite FacilityDestructionSequence;
        Sprite ChemicalFacility;
        Sprite JetSlider;
        Sprite JetSliderBase;

        /// <summary>
        /// Tells Draw to show a frame of the destruction sheet at the facility's position instead
        /// of the facility itself.
        /// </summary>
        bool runDestructionSequence = false;

        /// <summary>
        /// Counts passes through the DestructionSequence branch; facility one's animation advances
        /// one frame each time this exceeds 1, that is, every second pass.
        /// </summary>
        int facilityDestructionLocalCounter = 0;

        /// <summary>
        /// Current column of the destruction sheet for facility one; Draw reads it as a
        /// 92-pixel-wide frame index, and reaching 4 ends the sequence.
        /// </summary>
        int facilityDestructionSpriteXCounter = 0;

        Sprite ChemicalFacility_Two;

        bool runDestructionSequence_Two = false;

        /// <summary>
        /// Facility two's pass counter; it must exceed 2, so its animation advances every third
        /// pass.
        /// </summary>
        int facilityDestructionLocalCounter_Two = 0;

        int facilityDestructionSpriteXCounter_Two = 0;

        /// <summary>
        /// One-shot flag: any hit sets it together with Explosion.Position, and Draw shows the
        /// explosion sprite for that one frame and clears it.
        /// </summary>
        bool registerExplosion = false;

        /// <summary>
        /// Added to the helicopter's position on every update, so it travels 2 pixels left per
        /// frame whether or not the world is scrolling.
        /// </summary>
        Vector2 EnemyHelicopterVelocity = new Vector2(-2, 0);

        /// <summary>
        /// Which of the two 77-pixel frames of the helicopter sheet Draw shows;
        /// helicopterWingsSwitch counts draws between toggles.
        /// </summary>
        int helicopterWingsToDisplay = 1;
        int helicopterWingsSwitch = 1;

        /// <summary>
        /// Frames of vibration left; restored to 10 whenever the motors are reset.
        /// </summary>
        int vibrationCounter = 10;

        /// <summary>
        /// Set while scrolling so that releasing the stick lets the world coast to a stop;
        /// deccelMeter is the speed multiplier during the coast.
        /// </summary>
        bool deccelerateShip = false;
        float deccelMeter;

        /// <summary>
        /// Stage progress. It grows by 0.01 per scrolling or coasting frame and per frame a jet
        /// advances on its own, drives the HUD slider, hides the control hint past 10, ends the
        /// stage at Stage2Length and picks the ground-missile speed against Stage1Length.
        /// </summary>
        float currentGamePosition;
        /// <summary>
        /// One texture serves every gauge: a strip near its top is drawn as the white overlay,
        /// another lower strip is drawn as the gray background and, tinted, as the filled part.
        /// </summary>
        Texture2D fuelBar;
        Rectangle fuelBarDestinationRect = Rectangle.Empty;
        Rectangle fuelBarSourceRectGray = Rectangle.Empty;
        Rectangle fuelBarSourceRectWhite = Rectangle.Empty;

        Rectangle healthBar1DestinationRect = Rectangle.Empty;
        Rectangle healthBar2DestinationRect = Rectangle.Empty;

        /// <summary>
        /// Which jet, 1 or 2, the drone steers toward while accosting; it is picked at random each
        /// time the drone respawns.
        /// </summary>
        int droneIsCurrentlyTargetting = 1;

        /// <summary>
        /// Fuel and both health values run on a 0 to 100 scale, which Draw uses directly as the
        /// percentage of gauge width to fill.
        /// </summary>
        float currentFuelLevel = 100.0f;
        float currentHealth1Level = 100.0f;
        float currentHealth2Level = 100.0f;

        /// <summary>
        /// At or below these levels the matching gauge turns red; the colour only returns to light
        /// green in restartGame.
        /// </summary>
        float fuelBarAlertLevel = 30.0f;
        float healthBarAlertLevel = 30.0f;

        Color fuelBarColor = Color.LightGreen;
        Color healthBar1Color = Color.LightGreen;
        Color healthBar2Color = Color.LightGreen;

        DroneAIState enemyDroneState = DroneAIState.Wander;

        /// <summary>
        /// Artillery heading, turned toward a jet each frame; ground missiles are launched along
        /// (cos, sin) of this angle.
        /// </summary>
        float artilleryAngle;

        /// <summary>
        /// Centre of the artillery texture, used as the draw origin for both the artillery and the
        /// DestroyedArea crater, so the crater lines up with where the artillery stood when it was
        /// hit.
        /// </summary>
        Vector2 GroundDefenceOrigin = Vector2.Zero;

        //Drone space craft related
        Vector2 enemyDronePosition;
        /// <summary>
        /// The drone's true position and heading are kept here; Drone.Position is only a copy made
        /// once per Update for drawing and hit tests.
        /// </summary>
        float enemyDroneOrientation;
        Vector2 enemyDroneWanderDirection;

        /// <summary>
        /// Speed per update while accosting; wandering uses a quarter of it, 1.25.
        /// </summary>
        const float MaxEnemyDroneSpeed = 5.0f;

        /// <summary>
        /// Turn limit for the drone's steering; Wander scales it down further.
        /// </summary>
        const float EnemyDroneTurnSpeed = 0.1f;

        /// <summary>
        /// In this file it sets the random horizontal spread, beyond the right edge, when the
        /// artillery respawns.
        /// </summary>
        const float EnemyDroneEngageDistance = 500;
        /// <summary>
        /// In this file it serves only as the upper bound when fuel is clamped after dropping into
        /// the alert range.
        /// </summary>
        const float EnemyDroneHysteresis = 100.0f;

        /// <summary>
        /// Set when a missile strikes the drone. Draw then skips the drone, and the next Update
        /// respawns it instead of moving it.
        /// </summary>
        bool disabledDrone = false;

        SpriteFont spriteFont;

        /// <summary>
        /// Fixed seed, so the sequence of random values is the same on every run.
        /// </summary>
        Random random = new Random(55);
        /// <summary>
        /// Text is drawn twice, in black shifted by this one-pixel offset and then in white, to
        /// give a drop shadow.
        /// </summary>
        Vector2 shadowOffset = Vector2.One;

        /// <summary>
        /// Fixed pools of reusable shots: five per jet, one for the drone and two for the
        /// artillery. A shot's Visible flag marks it in flight; nothing is allocated after
        /// LoadContent.
        /// </summary>
        List<Fireball> shipBullets = new List<Fireball>();
        List<Fireball> shipBulletsTwo = new List<Fireball>();
        List<Fireball> droneBullets = new List<Fireball>();
        List<Fireball> groundDefenceBullets = new List<Fireball>();

        /// <summary>
        /// Once the helicopter's x falls below this, 50 pixels left of the viewport's x, it counts
        /// as escaped.
        /// </summary>
        float helicopterRespawnXPosition;

        /// <summary>
        /// Left x of the gauges, placed so a bar half the texture's width ends at the right side of
        /// TitleSafeArea; the labels sit 60 pixels to the left of it.
        /// </summary>
        int TopRightGuage_XPosition;

        int TopRightGuagePrompt_XPosition;

        /// <summary>
        /// Scroll offset per frame is direction × speed × elapsed seconds; at 1/60 s that is 300 /
        /// 60 = 5 pixels to the left.
        /// </summary>
        Vector2 ScrollDirection = new Vector2(-1, 0);

        Vector2 ScrollSpeed = new Vector2(300, 0);

        GameState currentGameState;

        NuclearFacilityState currentNuclearFacilityState;

        NuclearFacilityState currentNuclearFacilityTwoState;

        /// <summary>
        /// Countdown shared by both ground missiles; a missile is only relaunched when it reaches
        /// zero, after which it is reset to GroundDefenceMissileRespawnInterval.
        /// </summary>
        int groundDefenceMissileRespawnInterval;

        #endregion

        #endregion

        #region Initialization
        
        /// <summary>
        /// Screen-owned content manager; UnloadContent unloads everything loaded through it.
        /// </summary>
        ContentManager content;

        /// <summary>
        /// The particle systems are added to Game.Components, so the game updates and draws them
        /// apart from this screen. They stay in that collection until
        /// removeParticleSystemComponents takes them out, which the abort, sign-out,
        /// stage-completion and unload paths call.
        /// </summary>
        ExplosionParticleSystem explosion;
        ExplosionTwoParticleSystem explosionTwo;
        ExplosionSmokeParticleSystem smoke;
        ExplosionSmokeParticleSystemForFadeOff fadeOffEffect;
        ExplosionSmokeParticleSystemForFadeOff fadeOffEffectDrone;

        /// <summary>
        /// Where the last facility explosion was started, 25 pixels right and 10 down from the
        /// facility's position.
        /// </summary>
        Vector2 explosionPosition;

        Vector2 explosionPositionTwo;

        /// <summary>
        /// Medal flags start true and are only ever cleared: aceCombatant when the helicopter
        /// escapes, terminator when a facility scrolls off intact, and totalWipeOut on either of
        /// those or when the artillery scrolls off intact.
        /// </summary>
        bool aceCombatant = true;
        bool terminator = true;
        bool totalWipeOut = true;

        /// <summary>
        /// Becomes true once the chapter title has been shown for ChapterNameDisplayTime seconds,
        /// and is never cleared in this class.
        /// </summary>
        bool timeToRemoveChapterName;

        /// <summary>
        /// Whole seconds of total game time at the first timed frame; 0 means not yet recorded, so
        /// it is read again on each frame until it is nonzero.
        /// </summary>
        int entryTime;
        int elapsedSeconds2;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TwoPlayer_GP1()
        {
            // Half-second fades on and off; Draw applies them through FadeBackBufferToBlack.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Only handles pausing; all flight and fire controls are read straight from the gamepads
        /// in Update.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Cleared on each call, so isGamePaused stays true only for the frame in which the
            // pause was requested (or until a disconnect sets it again in Update).
            isGamePaused = false;

            if (input.PauseGame)
            {
                isGamePaused = true;
                // Motors are stopped before the pause menu covers this screen, because Update
                // stops running its vibration countdown while inactive.
                resetControllerVibration();
                this.ScreenManager.AddScreen(new PauseMenu());
            }
        }

        /// <summary>
        /// Starts jet one's facility explosion: the shared CommonVariables.ExplosionPosition is
        /// zeroed, then particles are added at the given point; scrolling later shifts that shared
        /// position along with the world.
        /// </summary>
        private void UpdateExplosions(Vector2 facilityPosition)
        {
            CommonVariables.ExplosionPosition = Vector2.Zero;            

            explosion.AddParticles(facilityPosition);
        }

        /// <summary>
        /// Same as UpdateExplosions but for the second particle system, used by jet two's hits.
        /// </summary>
        private void UpdateExplosionsTwo(Vector2 facilityPosition)
        {
            CommonVariables.ExplosionTwoPosition = Vector2.Zero;

            explosionTwo.AddParticles(facilityPosition);
        }


        /// <summary>
        /// Builds all assets and pools. The order matters where one value is derived from another:
        /// textures must be loaded before origins, centring and gauge rectangles are computed from
        /// their sizes.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // The first two active controllers become player one and player two; Update signs both
            // players out of the stage if either is not signed in.
            controllingPlayer = this.ScreenManager.ActiveControllers[0];
            subordinatePlayer = this.ScreenManager.ActiveControllers[1];

            ScreenManager.TellAFriendThisMessage = "Hey, check out this awesome shooter game 'Kapture' on the Indie games channel.";

            explosion = new ExplosionParticleSystem(this.ScreenManager.Game, 1);
            this.ScreenManager.Game.Components.Add(explosion);

            explosionTwo = new ExplosionTwoParticleSystem(this.ScreenManager.Game, 1);
            this.ScreenManager.Game.Components.Add(explosionTwo);

            smoke = new ExplosionSmokeParticleSystem(this.ScreenManager.Game, 2);
            this.ScreenManager.Game.Components.Add(smoke);

            fadeOffEffect = new ExplosionSmokeParticleSystemForFadeOff(this.ScreenManager.Game, 2, "SmokeForFadeOff");
            this.ScreenManager.Game.Components.Add(fadeOffEffect);

            fadeOffEffectDrone = new ExplosionSmokeParticleSystemForFadeOff(this.ScreenManager.Game, 2, "SmokeForDroneFadeOff");
            this.ScreenManager.Game.Components.Add(fadeOffEffectDrone);

            Jet1MissileCount = 87;

            Jet2MissileCount = 87;

            // In trial mode the medal is granted only when the training stage is CarDriving;
            // otherwise it is copied from the stored profile.
            if (Guide.IsTrialMode)
            {
                if (ScreenManager.AgentTrainingStage.Equals(ScreenManager.TraineePhase.CarDriving))
                {
                    this.ScreenManager.LeaderMissionStats.Medal51_WellTrained = true;
                }
            }
            else
            {
                this.ScreenManager.LeaderMissionStats.Medal51_WellTrained = this.ScreenManager.LeaderProfile.Medal51_WellTrained;
            }

            // Both jets start from the mission grant; player1PointsRunning is set to match so the
            // counter does not roll up from zero.
            player1Points = ScreenManager.MissionGrant;

            player1PointsRunning = player1Points;

            vp = this.ScreenManager.GraphicsDevice.Viewport;

            HelicopterGunship = new Sprite();
            HelicopterGunship2 = new Sprite();

            Drone = new Sprite();
            Drone.Scale = 1.0f;
            BustedLogo = new Sprite();
            Explosion = new Sprite();
            GroundDefence = new Sprite();

            BackgroundDesertScene1 = new Sprite();
            BackgroundDesertScene1.Scale = 1.0f;

            BackgroundDesertScene2 = new Sprite();
            BackgroundDesertScene2.Scale = 1.0f;

            BackgroundDesertScene3 = new Sprite();
            BackgroundDesertScene3.Scale = 1.0f;

            BackgroundDesertScene12 = new Sprite();
            BackgroundDesertScene12.Scale = 1.0f;

            BackgroundDesertScene23 = new Sprite();
            BackgroundDesertScene23.Scale = 1.0f;

            BackgroundDesertScene31 = new Sprite();
            BackgroundDesertScene31.Scale = 1.0f;

            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1.0f;
            ControllerButtons.LoadContent(content, "ControllerButtons1");

            ChemicalFacility = new Sprite();
            ChemicalFacility.LoadContent(content, "ChemicalFacility");
            ChemicalFacility.Position = new Vector2(500, 400);
            ChemicalFacility.Scale = 1.0f;

            FacilityDestructionSequence = new Sprite();
            FacilityDestructionSequence.LoadContent(content, "FacilityDestructionSequence");
            FacilityDestructionSequence.Scale = 1.0f;

            ChemicalFacility_Two = new Sprite();
            ChemicalFacility_Two.LoadContent(content, "ChemicalFacility");
            ChemicalFacility_Two.Position = new Vector2(1000, 200);
            ChemicalFacility_Two.Scale = 0.5f;

            DestroyedArea = new Sprite();
            DestroyedArea.Scale = 1.0f;
            DestroyedArea.LoadContent(content, "DestroyedArea");
            DestroyedArea.Position = new Vector2(-100, 0);

            EnemyHelicopter = new Sprite();
            EnemyHelicopter.Scale = 1.0f;
            EnemyHelicopter.LoadContent(content, "EnemyHelicopter2");
            // The helicopter starts GROUNDDEFENCE_GAP (500) pixels beyond the right edge at the
            // top of TitleSafeArea, so it takes 250 frames at 2 pixels per frame to reach the
            // screen.
            EnemyHelicopter.Position =
            new Vector2(vp.Width + (GROUNDDEFENCE_GAP), this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Top);
            // Horizontal origin is a quarter of the texture width and vertical origin half its
            // height; Draw uses it with 77×38 source frames.
            EnemyHelicopter.Origin = new Vector2(EnemyHelicopter.mSpriteTexture.Width / 4, EnemyHelicopter.mSpriteTexture.Height / 2);

            // Helicopter escape line, 50 pixels left of the viewport's x.
            helicopterRespawnXPosition = vp.X - 50;

            // The drone starts between one and two screen widths to the right at a random height
            // below the top of TitleSafeArea.
            enemyDronePosition = new Vector2(vp.Width + (vp.Width * (float)random.NextDouble()),
                        vp.TitleSafeArea.Top + (vp.Height * (float)random.NextDouble()));

            currentGameState = GameState.MissionInProgress;

            currentNuclearFacilityState = NuclearFacilityState.Visible;

            currentNuclearFacilityTwoState = NuclearFacilityState.Visible;

            // The drone has a single shot with life 800; UpdateDroneBullets relaunches it as soon
            // as it is not visible.
            Fireball firstBullet2 = new Fireball();
            firstBullet2.LoadContent(content, "EnemyDroneFire");
            firstBullet2._fireBall_Life = 800;
            droneBullets.Add(firstBullet2);

            

            // Two artillery shots; they share one respawn countdown in UpdateGroundMissiles.
            Fireball firstBullet3 = new Fireball();
            firstBullet3.LoadContent(content, "EnemyFire");
            Fireball firstBullet4 = new Fireball();
            firstBullet4.LoadContent(content, "EnemyFire");
            groundDefenceBullets.Add(firstBullet3);
            groundDefenceBullets.Add(firstBullet4);

            // Five shots for jet one; tagged starts false so Draw shows them when launched.
            Fireball firstBullet5 = new Fireball();
            firstBullet5.LoadContent(content, "Firepower");
            firstBullet5.tagged = false;
            shipBullets.Add(firstBullet5);

            Fireball firstBullet6 = new Fireball();
            firstBullet6.LoadContent(content, "Firepower");
            firstBullet6.tagged = false;
            shipBullets.Add(firstBullet6);

            Fireball firstBullet7 = new Fireball();
            firstBullet7.LoadContent(content, "Firepower");
            firstBullet7.tagged = false;
            shipBullets.Add(firstBullet7);

            Fireball firstBullet8 = new Fireball();
            firstBullet8.LoadContent(content, "Firepower");
            firstBullet8.tagged = false;
            shipBullets.Add(firstBullet8);

            Fireball firstBullet9 = new Fireball();
            firstBullet9.LoadContent(content, "Firepower");
            firstBullet9.tagged = false;
            shipBullets.Add(firstBullet9);

            // Five shots for jet two, drawn from the same texture as jet one's.
            Fireball firstBullet5_Player2 = new Fireball();
            firstBullet5_Player2.LoadContent(content, "Firepower");
            firstBullet5_Player2.tagged = false;
            shipBulletsTwo.Add(firstBullet5_Player2);

            Fireball firstBullet6_Player2 = new Fireball();
            firstBullet6_Player2.LoadContent(content, "Firepower");
            firstBullet6_Player2.tagged = false;
            shipBulletsTwo.Add(firstBullet6_Player2);

            Fireball firstBullet7_Player2 = new Fireball();
            firstBullet7_Player2.LoadContent(content, "Firepower");
            firstBullet7_Player2.tagged = false;
            shipBulletsTwo.Add(firstBullet7_Player2);

            Fireball firstBullet8_Player2 = new Fireball();
            firstBullet8_Player2.LoadContent(content, "Firepower");
            firstBullet8_Player2.tagged = false;
            shipBulletsTwo.Add(firstBullet8_Player2);

            Fireball firstBullet9_Player2 = new Fireball();
            firstBullet9_Player2.LoadContent(content, "Firepower");
            firstBullet9_Player2.tagged = false;
            shipBulletsTwo.Add(firstBullet9_Player2);

            // Resets the game clock so the time spent loading is not seen as one long first frame.
            ScreenManager.Game.ResetElapsedTime();

            spriteBatch = this.ScreenManager.SpriteBatch;

            fuelBar = content.Load<Texture2D>("HealthBar");


            HelicopterGunship.LoadContent(content, "NewJet");
            // Both jets start at x 125, left of SCROLL_STARTPOSITION_X, so pushing right first
            // moves the jets before the world starts to scroll.
            HelicopterGunship.Position = new Vector2(125, 245);

            HelicopterGunship2.LoadContent(content, "NewJet2");
            HelicopterGunship2.Position = new Vector2(125, 445);

            //BlackBird

            Drone.LoadContent(content, "BlackBird");
            Drone.Scale = 1.0f;
            Drone.Origin = new Vector2(Drone.mSpriteTexture.Width / 2, Drone.mSpriteTexture.Height / 2);

            BustedLogo.LoadContent(content, "Busted");
            // Centred on the screen from the unscaled texture size, although it is drawn at scale
            // 1.3.
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2, (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);
            BustedLogo.Scale = 1.3f;

            GroundDefence.LoadContent(content, "Artillery");
            // The artillery starts between one and two screen widths to the right, with y kept 50
            // pixels above the bottom of TitleSafeArea.
            GroundDefence.Position = new Vector2(vp.Width + (vp.Width * (float)random.NextDouble()),
                        vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());

            GroundDefenceOrigin = new Vector2(GroundDefence.mSpriteTexture.Width / 2, GroundDefence.mSpriteTexture.Height / 2);


            MissileLogo = new Sprite();
            MissileLogo.Scale = 1.0f;
            MissileLogo.LoadContent(content, "Missile");
            MissileLogo.Position = new Vector2(vp.TitleSafeArea.Left + 10, vp.TitleSafeArea.Bottom - 80);

            Explosion.LoadContent(content, "ShipExplosion");

            BackgroundDesertScene1.LoadContent(content, "DesertSands1");
            BackgroundDesertScene1.Position = new Vector2(0, 0);

            BackgroundDesertScene2.LoadContent(content, "DesertSands2");
            // Tiles are laid end to end: tile two starts where tile one ends, tile three where
            // tile two ends.
            BackgroundDesertScene2.Position = new Vector2(BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width, 0);

            BackgroundDesertScene3.LoadContent(content, "DesertSands3");
            BackgroundDesertScene3.Position = new Vector2(BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width, 0);

            // The seam sprites' own positions are not used for drawing; Draw places them from the
            // tiles' positions.
            BackgroundDesertScene12.LoadContent(content, "DesertSands12");
            BackgroundDesertScene12.Position = new Vector2(0, 0);

            BackgroundDesertScene23.LoadContent(content, "DesertSands23");
            BackgroundDesertScene23.Position = new Vector2(0, 0);

            BackgroundDesertScene31.LoadContent(content, "DesertSands31");
            BackgroundDesertScene31.Position = new Vector2(0, 0);

            ChapterName = new Sprite();
            ChapterName.Scale = 1.0f;
            ChapterName.LoadContent(content, "ChapterNames");
            // Centred horizontally from the full texture width, though Draw shows only a 1000×100
            // region of it.
            ChapterName.Position = new Vector2((vp.Width - ChapterName.mSpriteTexture.Width) / 2, (vp.Height - 100) / 2);


            JetSliderBase = new Sprite();
            JetSliderBase.Scale = 1.0f;
            JetSliderBase.LoadContent(content, "SliderBase");
            JetSliderBase.Position = new Vector2((vp.Width - JetSliderBase.mSpriteTexture.Width) / 2, vp.TitleSafeArea.Top + 8);

            JetSlider = new Sprite();
            JetSlider.Scale = 1.0f;
            JetSlider.LoadContent(content, "JetSlider");
            JetSlider.Origin = new Vector2(JetSlider.mSpriteTexture.Width / 2, JetSlider.mSpriteTexture.Height / 2);
            // The slider starts at the left of TitleSafeArea; Update moves it along the base as
            // progress grows.
            JetSlider.Position = new Vector2(vp.TitleSafeArea.Left, JetSliderBase.Position.Y);


            spriteFont = content.Load<SpriteFont>("Arial");

            // TitleSafeArea's right edge minus half the gauge texture's width; gauge bars are
            // drawn half the texture wide, so they end at that edge.
            TopRightGuage_XPosition = vp.TitleSafeArea.Right - (fuelBar.Width / 2);
            
            TopRightGuagePrompt_XPosition = TopRightGuage_XPosition - 60;

            player1PointsRunning = player1Points;

            // Sets each signed-in gamer's presence to the stage mode with value 1.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = GamerPresenceMode.Stage;
                gamer.Presence.PresenceValue = 1;
            }


            // The three gauges stack 15 pixels apart from the top of TitleSafeArea, each 10 pixels
            // high and half the texture wide.
            fuelBarDestinationRect = new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top, fuelBar.Width / 2, 10);
            fuelBarSourceRectGray = new Rectangle(0, 45, fuelBar.Width / 2, 10);
            fuelBarSourceRectWhite = new Rectangle(0, 0, fuelBar.Width / 2, 10);

            healthBar1DestinationRect = new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 15, fuelBar.Width / 2, 10);
            healthBar2DestinationRect = new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 30, fuelBar.Width / 2, 10);

            AudioManager.PlayMusic(this.ScreenManager, "engine_2");
        }

        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // The particle systems are taken out of Game.Components before the content they use is
            // unloaded.
            removeParticleSystemComponents();
            content.Unload();
        }

        /// <summary>
        /// Abort path: the profile records an aborted mission only outside trial mode; stage
        /// statistics are cleared, vibration, particle systems and sounds are stopped, and the main
        /// menu is loaded.
        /// </summary>
        private void ConfirmAbortMessageBoxAccepted(object sender, EventArgs e)
        {
            if (Guide.IsTrialMode == false)
            {                
                this.ScreenManager.UpdateProfile(ScreenManager.MissionStatus.MissionAborted);
            }

            this.ScreenManager.ClearCurrentStageStatistics();
            
            resetControllerVibration();

            removeParticleSystemComponents();

            AudioManager.EngineSound.Pause();

            AudioManager.PauseMusic("Copter");

            LoadingScreen.Load(ScreenManager, false, new MainMenu());
        }

        void ConfirmMessageBoxCancelled(object sender, EventArgs e)
        {
            // Cancelling just removes the confirm box; Update resumes on the game-over screen.
            this.ScreenManager.RemoveScreen(confirmAbortMessageBox);
        }

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Base update runs first so screen transitions keep progressing even when the rest of
            // the method returns early.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!IsActive)
            {
                // Only re-syncs the previous pad states while paused, so no stale press fires when
                // the screen becomes active again.
                if (isGamePaused)
                {
                    player1GamePadState = GamePad.GetState(this.controllingPlayer);
                    player1PreviousGamePadState = player1GamePadState;

                    player2GamePadState = GamePad.GetState(this.subordinatePlayer);
                    player2PreviousGamePadState = player2GamePadState;                    
                }
                return;                
            }

            if (IsActive)
            {
                player1GamePadState = GamePad.GetState(this.controllingPlayer);
                player2GamePadState = GamePad.GetState(this.subordinatePlayer);

                // Game over: world updates stop and only fresh Y (restart) or X (abort confirm)
                // presses from either pad are acted on. Y takes priority if both are pressed in
                // the same frame.
                if (currentGameState == GameState.OverAndOut)
                {
                    if (player1GamePadState.IsButtonDown(Buttons.Y) && player1PreviousGamePadState.IsButtonUp(Buttons.Y)
                        || player2GamePadState.IsButtonDown(Buttons.Y) && player2PreviousGamePadState.IsButtonUp(Buttons.Y))
                    {
                        restartGame();
                    }
                    else if (player1GamePadState.IsButtonDown(Buttons.X) && player1PreviousGamePadState.IsButtonUp(Buttons.X)
                        || player2GamePadState.IsButtonDown(Buttons.X) && player2PreviousGamePadState.IsButtonUp(Buttons.X))
                    {
                        AudioManager.PlaySound(this.ScreenManager, "Error");
                        confirmAbortMessageBox = new MessageBoxScreen("Are you sure you want to abort this mission?");

                        confirmAbortMessageBox.Accepted += ConfirmAbortMessageBoxAccepted;
                        confirmAbortMessageBox.Cancelled += ConfirmMessageBoxCancelled;

                        this.ScreenManager.AddScreen(confirmAbortMessageBox);

                    }

                    if (isControllerVibrating)
                    {
                        resetControllerVibration();
                    }

                    // Previous states must be stored before this early return, or the same held
                    // button would trigger again on the next frame.
                    player1PreviousGamePadState = player1GamePadState;
                    player2PreviousGamePadState = player2GamePadState;
                    
                    return;
                }

                // SignedInGamers indexed by a controller gives null when nobody is signed in on
                // it; losing either player sends both back to the main menu after stopping
                // vibration, particles and sounds.
                if ((Gamer.SignedInGamers[this.ScreenManager.ActiveControllers[0]] == null)
                    || (Gamer.SignedInGamers[this.ScreenManager.ActiveControllers[1]] == null))
                {
                    resetControllerVibration();

                    removeParticleSystemComponents();

                    this.ScreenManager.ThrownoutBecauseOfSignOut = true;

                    AudioManager.EngineSound.Pause();

                    AudioManager.PauseMusic("Copter");

                    LoadingScreen.Load(this.ScreenManager, false, new MainMenu());

                    return;
                }
                
                // A disconnected pad opens the pause menu and flags the reason for the screen
                // manager; play cannot continue with one pad missing.
                if (!player1GamePadState.IsConnected || !player2GamePadState.IsConnected)
                {
                    isGamePaused = true;

                    resetControllerVibration();

                    this.ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;

                    this.ScreenManager.AddScreen(new PauseMenu());
                    return;
                }

                //Ship's fuel decrement by the factor given
                currentFuelLevel -= FUEL_BAR_DECREMENT;

                // Once fuel reaches the alert level the gauge turns red and the value is clamped,
                // which keeps it from going below zero; Update ends the mission when it reaches 0.
                if (currentFuelLevel <= fuelBarAlertLevel)
                {
                    fuelBarColor = Color.Red;

                    currentFuelLevel = MathHelper.Clamp(currentFuelLevel, 0, EnemyDroneHysteresis);
                }

                // Slider x = base x + base width × progress / Stage2Length. Example: base at 300,
                // 400 wide, progress 5 of 20 → 300 + 400 × 5 / 20 = 400.
                JetSlider.Position.X = JetSliderBase.Position.X + ((JetSliderBase.mSpriteTexture.Width * currentGamePosition) / this.ScreenManager.Stage2Length);

                // Vibration lasts 10 active frames after a hit, then both motors are stopped.
                if (isControllerVibrating)
                {
                    vibrationCounter--;

                    if (vibrationCounter.Equals(0))
                    {
                        resetControllerVibration();
                    }
                }

                // The title stays up until the whole-second gap between now and entryTime exceeds
                // ChapterNameDisplayTime.
                if (!timeToRemoveChapterName)
                {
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

                positionVector = new Vector2(0, 0);

                // The artillery sprite is updated even when it is about to be hidden or respawned
                // later in this frame.
                GroundDefence.Update(gameTime, Vector2.Zero, Vector2.Zero);

                // Either jet at or past x 200 with its stick right scrolls the world for both
                // players, because both share one background.
                if ((HelicopterGunship.Position.X >= SCROLL_STARTPOSITION_X) && player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight)
                    || ((HelicopterGunship2.Position.X >= SCROLL_STARTPOSITION_X) && player2GamePadState.IsButtonDown(Buttons.LeftThumbstickRight)))
                {
                    // Every world object moves by the same offset so they stay fixed relative to
                    // the ground; the artillery moves only while visible, since a hidden one is
                    // respawned at a new position anyway.
                    positionVector = ScrollDirection * ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    BackgroundDesertScene1.Position += positionVector;
                    BackgroundDesertScene2.Position += positionVector;
                    BackgroundDesertScene3.Position += positionVector;

                    // Shared explosion anchors are shifted too, so particle effects started on a
                    // facility scroll with it.
                    CommonVariables.ExplosionPosition += positionVector;

                    CommonVariables.ExplosionTwoPosition += positionVector;

                    if (GroundDefence.Visible)
                    {
                        GroundDefence.Position += positionVector;
                    }

                    ChemicalFacility.Position += positionVector;
                    
                    ChemicalFacility_Two.Position += positionVector;

                    // Every scrolling frame rearms the coast at full strength, so releasing the
                    // stick always starts a 25-frame slowdown.
                    deccelerateShip = true;

                    deccelMeter = SCROLLSCALE;

                    currentGamePosition += (SCROLLSCALE / 125);
                }
                else if (deccelerateShip)
                {
                    deccelerateShip = true;

                    deccelMeter -= (SCROLLSCALE / 25);

                    positionVector = ScrollDirection * ScrollSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds * deccelMeter;

                    BackgroundDesertScene1.Position += positionVector;
                    BackgroundDesertScene2.Position += positionVector;
                    BackgroundDesertScene3.Position += positionVector;

                    CommonVariables.ExplosionPosition += positionVector;

                    CommonVariables.ExplosionTwoPosition += positionVector;

                    if (GroundDefence.Visible)
                    {
                        GroundDefence.Position += positionVector;
                    }

                    ChemicalFacility.Position += positionVector;

                    ChemicalFacility_Two.Position += positionVector;

                    // When the multiplier reaches zero the coast ends and the meter is refilled
                    // for the next one.
                    if (deccelMeter <= 0)
                    {
                        deccelerateShip = false;

                        deccelMeter = SCROLLSCALE;
                    }

                    // Progress keeps growing during the coast, at the same 0.01 per frame as full
                    // scrolling.
                    currentGamePosition += (SCROLLSCALE / 125);
                }
            
                DestroyedArea.Position += positionVector;

                // A tile that is fully past the left edge is moved to just after the tile that
                // precedes it in the cycle 1 → 2 → 3 → 1, so the three tiles keep forming one
                // unbroken strip.
                if (positionVector.X != 0)
                {
                    if (BackgroundDesertScene1.Position.X < -BackgroundDesertScene1.Size.Width)
                    {
                        BackgroundDesertScene1.Position.X = BackgroundDesertScene3.Position.X + BackgroundDesertScene3.Size.Width;
                    }

                    if (BackgroundDesertScene2.Position.X < -BackgroundDesertScene2.Size.Width)
                    {
                        BackgroundDesertScene2.Position.X = BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width;
                    }

                    if (BackgroundDesertScene3.Position.X < -BackgroundDesertScene3.Size.Width)
                    {
                        BackgroundDesertScene3.Position.X = BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width;
                    }
                }

                // Facility one is recycled once it passes x -100. If it was still intact,
                // terminator and totalWipeOut are lost. It reappears one to two screen widths to
                // the right at a random height, and any destruction animation is cancelled.
                if (ChemicalFacility.Position.X < -100)
                {
                    if (currentNuclearFacilityState.Equals(NuclearFacilityState.Visible))
                    {
                        terminator = false;
                        totalWipeOut = false;
                    }

                    ChemicalFacility.Position.X = vp.Width + (vp.Width * (float)random.NextDouble());

                    ChemicalFacility.Position.Y = vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top) * (float)random.NextDouble();

                    // Scale fakes depth: in a 720-high viewport, y below 240 gives 0.6, y below
                    // 360 gives 0.75, and anything lower stays at 1.0.
                    ChemicalFacility.Scale = 1.0f;

                    if (ChemicalFacility.Position.Y < vp.Height / 3)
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

                // Facility two follows the same recycling and depth-scale rule as facility one.
                if (ChemicalFacility_Two.Position.X < -100)
                {
                    if (currentNuclearFacilityTwoState.Equals(NuclearFacilityState.Visible))
                    {
                        terminator = false;
                        totalWipeOut = false;
                    }

                    ChemicalFacility_Two.Position.X = vp.Width + (vp.Width * (float)random.NextDouble());
                    ChemicalFacility_Two.Position.Y = vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top) * (float)random.NextDouble();
                    ChemicalFacility_Two.Scale = 1.0f;

                    if (ChemicalFacility_Two.Position.Y < vp.Height / 3)
                    {
                        ChemicalFacility_Two.Scale = 0.6f;
                    }
                    else if (ChemicalFacility_Two.Position.Y < vp.Height / 2)
                    {
                        ChemicalFacility_Two.Scale = 0.75f;
                    }
                    currentNuclearFacilityTwoState = NuclearFacilityState.Visible;

                    runDestructionSequence_Two = false;
                }

                // Up and down move 3 pixels per frame; with no vertical input the jet sinks 0.2
                // pixels per frame while y is at most 580, and it is then clamped to TitleSafeArea
                // (bottom minus 10).
                bool noVerticalInput = true;

                if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickUp))
                {
                    HelicopterGunship.Position.Y -= 3.0f;

                    noVerticalInput = false;
                }
                else if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickDown))
                {
                    HelicopterGunship.Position.Y += 3.0f;

                    noVerticalInput = false;
                }

                // Below the scroll threshold, pushing right moves the jet itself 3 pixels and adds
                // 0.01 to progress; past it, the scroll step above handles forward motion.
                if (HelicopterGunship.Position.X < SCROLL_STARTPOSITION_X)
                {
                    if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight))
                    {
                        HelicopterGunship.Position.X += 3.0f;
                        HelicopterGunship.Update(gameTime, Vector2.Zero, Vector2.Zero);
                        currentGamePosition += 0.01f;
                    }
                }
                if (HelicopterGunship.Position.Y <= 580)
                {
                    if (noVerticalInput)
                    {
                        HelicopterGunship.Position.Y += 0.2f;
                    }
                }

                // Applied after both the input and the sink, so neither can push jet one outside
                // the allowed band.
                HelicopterGunship.Position.Y = MathHelper.Clamp(HelicopterGunship.Position.Y, vp.TitleSafeArea.Top, vp.TitleSafeArea.Bottom - 10);

                // Reused for jet two, which follows the same movement rules with its own pad.
                noVerticalInput = true;

                if (player2GamePadState.IsButtonDown(Buttons.LeftThumbstickUp))
                {
                    HelicopterGunship2.Position.Y -= 3.0f;

                    noVerticalInput = false;
                }
                else if (player2GamePadState.IsButtonDown(Buttons.LeftThumbstickDown))
                {
                    HelicopterGunship2.Position.Y += 3.0f;

                    noVerticalInput = false;
                }

                if (HelicopterGunship2.Position.X < SCROLL_STARTPOSITION_X)
                {
                    if (player2GamePadState.IsButtonDown(Buttons.LeftThumbstickRight))
                    {
                        HelicopterGunship2.Position.X += 3.0f;
                        HelicopterGunship2.Update(gameTime, Vector2.Zero, Vector2.Zero);
                        currentGamePosition += 0.01f;
                    }
                }
                if (HelicopterGunship2.Position.Y <= 580)
                {
                    if (noVerticalInput)
                    {
                        HelicopterGunship2.Position.Y += 0.2f;
                    }
                }

                HelicopterGunship2.Position.Y = MathHelper.Clamp(HelicopterGunship2.Position.Y, vp.TitleSafeArea.Top, vp.TitleSafeArea.Bottom - 10);

                // While visible, the artillery fires and aims, each frame re-choosing at random
                // which jet to turn toward, since Next(1, 3) returns 1 or 2.
                if (GroundDefence.Visible)
                {
                    UpdateGroundMissiles(gameTime);

                    if (GroundDefence.Position.X > -100)
                    {
                        int randNum = this.random.Next(1, 3);
                        if (randNum.Equals(1))
                        {
                            artilleryAngle = HelperClass.TurnToFace(GroundDefence.Position, HelicopterGunship.Position, artilleryAngle, artilleryTurnSpeed);
                        }
                        else
                        {
                            artilleryAngle = HelperClass.TurnToFace(GroundDefence.Position, HelicopterGunship2.Position, artilleryAngle, artilleryTurnSpeed);
                        }
                    }
                    else
                    {
                        // Scrolling past x -100 intact hides the artillery and loses totalWipeOut;
                        // the next frame's else branch respawns it.
                        GroundDefence.Visible = false;
                        totalWipeOut = false;
                    }
                }
                else
                {
                    // Respawn up to EnemyDroneEngageDistance (500) pixels beyond the right edge,
                    // so the artillery returns sooner than at load time.
                    GroundDefence.Position = new Vector2(vp.Width + (EnemyDroneEngageDistance * (float)random.NextDouble()),
                    vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());
                    GroundDefence.Visible = true;
                }

                #region GameState.OverAndOut
                // Empty fuel ends the mission; ground-missile hits can also set OverAndOut through
                // the health checks.
                if (currentFuelLevel <= 0.0f)
                {
                    currentGameState = GameState.OverAndOut;
                }
                #endregion

                // A drone disabled by a hit is not moved this frame but respawned off the right
                // edge, with a new random target jet.
                if (!disabledDrone)
                {
                    UpdateDrone(gameTime);
                }
                else
                {
                    disabledDrone = false;

                    // Horizontal respawn spread beyond the right edge comes from
                    // DroneRespawnInterval2Players.
                    enemyDronePosition = new Vector2(vp.Width + (this.ScreenManager.DroneRespawnInterval2Players * (float)random.NextDouble()),
                    vp.TitleSafeArea.Top + (vp.Height * (float)random.NextDouble()));

                    int randNumber = random.Next(1, 3);
                    if (randNumber.Equals(1))
                    {
                        droneIsCurrentlyTargetting = 1;
                    }
                    else
                    {
                        droneIsCurrentlyTargetting = 2;
                    }
                        

                }

                // Copies the AI position into the sprite so drawing and the hit rectangle below
                // use this frame's movement.
                Drone.Position = enemyDronePosition;

                HelicopterGunship.Update(gameTime, Vector2.Zero, Vector2.Zero);

                HelicopterGunship2.Update(gameTime, Vector2.Zero, Vector2.Zero);

                // Translating by minus the origin and then by the position gives the drone's box
                // centred on Drone.Position, matching how Draw places it with that origin.
                Matrix droneWorldTransform = Matrix.CreateTranslation(new Vector3(-Drone.Origin, 0)) *
                    Matrix.CreateTranslation(new Vector3(Drone.Position, 0));

                Rectangle droneRectangle = HelperClass.CalculateBoundingRectangle(
                    new Rectangle(0, 0, Drone.mSpriteTexture.Width, Drone.mSpriteTexture.Height),
                    droneWorldTransform);

                // Both jets' shots are resolved against the same drone rectangle; jet one's are
                // processed first, so it wins any tie on the same target within a frame.
                UpdateHelicopterFire(gameTime, droneRectangle);

                UpdateHelicopter2Fire(gameTime, droneRectangle);

                // Skipped in the frame the drone was hit, since the hit also hid its shot.
                if (!disabledDrone)
                {
                    UpdateDroneBullets(gameTime);
                }

                UpdateEnemyHelicopters();

                // Penalties can push the score negative and hits can push it high; it is kept
                // between 0 and 100000.
                player1Points = MathHelper.Clamp(player1Points, 0, 100000);

                // Example: shown 100, actual 400 → the counter needs 300 frames, one point per
                // frame, to catch up.
                player1PointsRunning = player1PointsRunning.Equals(player1Points) ? player1PointsRunning : ((player1PointsRunning < player1Points) ? player1PointsRunning + 1 : player1PointsRunning - 1);

                player1PreviousGamePadState = player1GamePadState;
                player2PreviousGamePadState = player2GamePadState;

                

                #region GameState.StageCompleted
                // Reaching the stage length records StageCompleted and leaves the screen in the
                // same frame.
                if (currentGamePosition >= this.ScreenManager.Stage2Length)
                {
                    currentGameState = GameState.StageCompleted;
                    moveOnToNextScreen();
                }
                #endregion
            }
            
        }

        /// <summary>
        /// Clamps the supplied position so that it stays within the
        /// bounds of the active viewport.
        /// </summary>
        Vector2 ClampToViewport(Vector2 vector)
        {
            // Limits each axis to the viewport's range inclusive of its far edge, X to X + Width
            // and Y to Y + Height, and returns the adjusted copy.
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;

            vector.X = MathHelper.Clamp(vector.X, viewport.X, viewport.X + viewport.Width);
            vector.Y = MathHelper.Clamp(vector.Y, viewport.Y, viewport.Y + viewport.Height);

            return vector;
        }

        /// <summary>
        /// Moves jet one's shots and resolves their hits: 300 points for the drone, 50 for the
        /// helicopter, 150 for the artillery and 200 for each facility, with matching statistics.
        /// Facility state changes also run here, inside the loop over visible shots, so a
        /// destruction animation only advances while at least one of jet one's shots is in flight,
        /// and advances once per visible shot in each frame.
        /// </summary>
        private void UpdateHelicopterFire(GameTime theGameTime, Rectangle droneRectangle)
        {
            Drone.Update(theGameTime, Vector2.Zero, Vector2.Zero);

            foreach (Fireball singleBullet in shipBullets)
            {
                if(singleBullet.Visible)
                {
                    singleBullet.Update(theGameTime);

                    if (singleBullet.Size.Intersects(droneRectangle))
                    {
                        player1Points += 300;

                        this.ScreenManager.CurrentStageStatistics._droneHits++;
                        this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                        // Disabling the drone also hides its shot, so a destroyed drone leaves no
                        // shot on screen.
                        disabledDrone = true;

                        foreach (Fireball droneBullet in droneBullets)
                        {
                            droneBullet.Visible = false;
                        }

                        AudioManager.PlaySound(this.ScreenManager, "Explosion3");

                        singleBullet.Visible = false;

                        registerExplosion = true;
                        Explosion.Position = singleBullet.Position;

                        fadeOffEffectDrone.AddParticles(Explosion.Position);
                    }
                    if (EnemyHelicopter.Visible)
                    {
                        EnemyHelicopter.Update(theGameTime, Vector2.Zero, Vector2.Zero);

                        if (singleBullet.Size.Intersects(EnemyHelicopter.Size))
                        {
                            AudioManager.PlaySound(this.ScreenManager, "Explosion3");
                            player1Points += 50;

                            this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                            // Hiding the helicopter also stops its looping sound;
                            // UpdateEnemyHelicopters respawns it on the next frame.
                            EnemyHelicopter.Visible = false;
                            AudioManager.PauseMusic("Copter");

                            singleBullet.Visible = false;

                            registerExplosion = true;
                            Explosion.Position = singleBullet.Position;

                            fadeOffEffect.AddParticles(Explosion.Position);
                        }
                    }

                    if (singleBullet.Size.Intersects(GroundDefence.Size))
                    {
                        GroundDefence.Visible = false;

                        player1Points += 150;

                        this.ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                        AudioManager.PlaySound(this.ScreenManager, "Explosion3");
                        // The crater sprite takes the artillery's last position, and from then on
                        // it scrolls with the world.
                        DestroyedArea.Position = GroundDefence.Position;
                        singleBullet.Visible = false;

                        registerExplosion = true;
                        Explosion.Position = singleBullet.Position;
                    }

                    if (currentNuclearFacilityState.Equals(NuclearFacilityState.Visible))
                    {
                        ChemicalFacility.Update(theGameTime, new Vector2(0, 0), new Vector2(0, 0));

                        if (singleBullet.Size.Intersects(ChemicalFacility.Size))
                        {
                            // A tagged shot is no longer drawn, so the missile seems to vanish
                            // into the facility while it stays in flight until the animation ends.
                            singleBullet.tagged = true;

                            player1Points += 200;

                            this.ScreenManager.CurrentStageStatistics._facilityHits++;
                            this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                            currentNuclearFacilityState = NuclearFacilityState.Hit;

                            // The explosion starts 25 pixels right and 10 down from the facility's
                            // position.
                            explosionPosition = ChemicalFacility.Position + new Vector2(25, 10);
                            
                            UpdateExplosions(explosionPosition);
                        }
                    }
                    else if (currentNuclearFacilityState.Equals(NuclearFacilityState.Hit))
                    {
                        AudioManager.PlaySound(this.ScreenManager, "Explosion");

                        currentNuclearFacilityState = NuclearFacilityState.DestructionSequence;
                        facilityDestructionSpriteXCounter = 0;
                        runDestructionSequence = true;
                    }
                    else if (currentNuclearFacilityState.Equals(NuclearFacilityState.DestructionSequence))
                    {
                        // Example with a single shot in flight: the counter exceeds 1 on every
                        // second pass, so frame 4, and Disabled, is reached after 8 passes.
                        facilityDestructionLocalCounter++;

                        if (facilityDestructionLocalCounter > 1)
                        {
                            facilityDestructionLocalCounter = 0;

                            facilityDestructionSpriteXCounter++;

                            if (facilityDestructionSpriteXCounter >= 4)
                            {
                                // Only a shot tagged by its facility-one hit is hidden here,
                                // releasing it back to the pool.
                                if (singleBullet.tagged)
                                {
                                    singleBullet.Visible = false;
                                }

                                currentNuclearFacilityState = NuclearFacilityState.Disabled;
                            }

                        }
                    }

                    // Facility two is checked against the same shot after facility one, with the
                    // same Visible → Hit → DestructionSequence → Disabled cycle.
                    if (currentNuclearFacilityTwoState.Equals(NuclearFacilityState.Visible))
                    {
                        ChemicalFacility_Two.Update(theGameTime, new Vector2(0, 0), new Vector2(0, 0));

                        if (singleBullet.Size.Intersects(ChemicalFacility_Two.Size))
                        {
                            player1Points += 200;

                            this.ScreenManager.CurrentStageStatistics._facilityHits++;
                            this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                            currentNuclearFacilityTwoState = NuclearFacilityState.Hit;

                            explosionPositionTwo = ChemicalFacility_Two.Position + new Vector2(25, 10);

                            UpdateExplosions(explosionPositionTwo);
                        }
                    }
                    else if (currentNuclearFacilityTwoState.Equals(NuclearFacilityState.Hit))
                    {
                        AudioManager.PlaySound(this.ScreenManager, "Explosion");

                        currentNuclearFacilityTwoState = NuclearFacilityState.DestructionSequence;
                        facilityDestructionSpriteXCounter_Two = 0;
                        runDestructionSequence_Two = true;
                    }
                    else if (currentNuclearFacilityTwoState.Equals(NuclearFacilityState.DestructionSequence))
                    {
                        facilityDestructionLocalCounter_Two++;

                        // Facility two advances every third pass, so with one shot in flight it
                        // needs 12 passes to finish.
                        if (facilityDestructionLocalCounter_Two > 2)
                        {
                            facilityDestructionLocalCounter_Two = 0;

                            facilityDestructionSpriteXCounter_Two++;

                            if (facilityDestructionSpriteXCounter_Two >= 4)
                            {
                                // Hides whichever shot is being processed when the sequence ends,
                                // tagged or not.
                                singleBullet.Visible = false;
                                currentNuclearFacilityTwoState = NuclearFacilityState.Disabled;
                            }

                        }
                    }
                }
            }
            // One shot per qualifying press or repeat, and only while missiles remain and the pool
            // has a free shot, so the count never drops without a launch.
            if (player1GamePadState.IsButtonDown(Buttons.A))
            {
                JetMissileCounter++;
                if (JetMissileCounter > 10)
                {
                    if (Jet1MissileCount > 0 && shipBullets.Exists(b => !b.Visible))
                    {
                        Jet1MissileCount--;
                        ShootFireball();
                        AudioManager.PlaySound(this.ScreenManager, "MissileFired");
                        JetMissileCounter = 0;
                    }
                }
            }
            else
            {
                JetMissileCounter = 11;
            }

        }

        /// <summary>
        /// Jet two's counterpart of UpdateHelicopterFire: same targets, scores added to the shared
        /// player1Points, and the second explosion particle system. Both methods drive the same
        /// facility states, so either player's shots can advance a facility's animation.
        /// </summary>
        private void UpdateHelicopter2Fire(GameTime theGameTime, Rectangle droneRectangle)
        {
            Drone.Update(theGameTime, Vector2.Zero, Vector2.Zero);

            foreach (Fireball singleBullet in shipBulletsTwo)
            {
                if (singleBullet.Visible)
                {
                    singleBullet.Update(theGameTime);

                    if (singleBullet.Size.Intersects(droneRectangle))
                    {
                        player1Points += 300;
                        this.ScreenManager.CurrentStageStatistics._droneHits++;
                        this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                        disabledDrone = true;

                        foreach (Fireball droneBullet in droneBullets)
                        {
                            droneBullet.Visible = false;
                        }

                        AudioManager.PlaySound(this.ScreenManager, "Explosion3");

                        singleBullet.Visible = false;

                        registerExplosion = true;
                        Explosion.Position = singleBullet.Position;

                        fadeOffEffectDrone.AddParticles(Explosion.Position);
                    }
                    if (EnemyHelicopter.Visible)
                    {
                        EnemyHelicopter.Update(theGameTime, Vector2.Zero, Vector2.Zero);

                        if (singleBullet.Size.Intersects(EnemyHelicopter.Size))
                        {
                            AudioManager.PlaySound(this.ScreenManager, "Explosion3");

                            player1Points += 50;

                            this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                            EnemyHelicopter.Visible = false;
                            AudioManager.PauseMusic("Copter");

                            singleBullet.Visible = false;

                            registerExplosion = true;
                            
                            Explosion.Position = singleBullet.Position;

                            fadeOffEffect.AddParticles(Explosion.Position);
                        }
                    }

                    if (singleBullet.Size.Intersects(GroundDefence.Size))
                    {
                        GroundDefence.Visible = false;

                        player1Points += 150;

                        this.ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                        AudioManager.PlaySound(this.ScreenManager, "Explosion3");

                        DestroyedArea.Position = GroundDefence.Position;

                        singleBullet.Visible = false;

                        registerExplosion = true;
                        Explosion.Position = singleBullet.Position;
                    }

                    if (currentNuclearFacilityState.Equals(NuclearFacilityState.Visible))
                    {
                        ChemicalFacility.Update(theGameTime, new Vector2(0, 0), new Vector2(0, 0));

                        if (singleBullet.Size.Intersects(ChemicalFacility.Size))
                        {
                            singleBullet.tagged = true;

                            player1Points += 200;

                            this.ScreenManager.CurrentStageStatistics._facilityHits++;
                            this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                            currentNuclearFacilityState = NuclearFacilityState.Hit;

                            explosionPosition = ChemicalFacility.Position + new Vector2(25, 10);

                            UpdateExplosionsTwo(explosionPosition);
                        }
                    }
                    else if (currentNuclearFacilityState.Equals(NuclearFacilityState.Hit))
                    {
                        AudioManager.PlaySound(this.ScreenManager, "Explosion");

                        currentNuclearFacilityState = NuclearFacilityState.DestructionSequence;
                        facilityDestructionSpriteXCounter = 0;
                        runDestructionSequence = true;
                    }
                    else if (currentNuclearFacilityState.Equals(NuclearFacilityState.DestructionSequence))
                    {
                        facilityDestructionLocalCounter++;

                        if (facilityDestructionLocalCounter > 1)
                        {
                            facilityDestructionLocalCounter = 0;

                            facilityDestructionSpriteXCounter++;

                            if (facilityDestructionSpriteXCounter >= 4)
                            {
                                // In jet two's pass the end of facility one's sequence hides the
                                // current shot without checking tagged.
                                singleBullet.Visible = false;
                                currentNuclearFacilityState = NuclearFacilityState.Disabled;
                            }

                        }
                    }

                    if (currentNuclearFacilityTwoState.Equals(NuclearFacilityState.Visible))
                    {
                        ChemicalFacility_Two.Update(theGameTime, new Vector2(0, 0), new Vector2(0, 0));

                        if (singleBullet.Size.Intersects(ChemicalFacility_Two.Size))
                        {
                            player1Points += 200;

                            this.ScreenManager.CurrentStageStatistics._facilityHits++;
                            this.ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                            currentNuclearFacilityTwoState = NuclearFacilityState.Hit;

                            explosionPositionTwo = ChemicalFacility_Two.Position + new Vector2(25, 10);

                            UpdateExplosionsTwo(explosionPositionTwo);

                        }
                    }
                    else if (currentNuclearFacilityTwoState.Equals(NuclearFacilityState.Hit))
                    {
                        AudioManager.PlaySound(this.ScreenManager, "Explosion");

                        currentNuclearFacilityTwoState = NuclearFacilityState.DestructionSequence;
                        facilityDestructionSpriteXCounter_Two = 0;
                        runDestructionSequence_Two = true;
                    }
                    else if (currentNuclearFacilityTwoState.Equals(NuclearFacilityState.DestructionSequence))
                    {
                        facilityDestructionLocalCounter_Two++;

                        if (facilityDestructionLocalCounter_Two > 2)
                        {
                            facilityDestructionLocalCounter_Two = 0;

                            facilityDestructionSpriteXCounter_Two++;

                            if (facilityDestructionSpriteXCounter_Two >= 4)
                            {
                                singleBullet.Visible = false;
                                currentNuclearFacilityTwoState = NuclearFacilityState.Disabled;
                            }

                        }
                    }
                }
            }

            // Same fire-rate rule as jet one: hold A for a shot every 11 frames, release to make
            // the next press fire at once.
            if (player2GamePadState.IsButtonDown(Buttons.A))
            {
                JetMissileCounter_Player2++;
                if (JetMissileCounter_Player2 > 10)
                {
                    if (Jet2MissileCount > 0 && shipBulletsTwo.Exists(b => !b.Visible))
                    {
                        Jet2MissileCount--;
                        ShootFireballTwo();
                        AudioManager.PlaySound(this.ScreenManager, "MissileFired");
                        JetMissileCounter_Player2 = 0;
                    }
                }
            }
            else
            {
                JetMissileCounter_Player2 = 11;
            }

        }

        /// <summary>
        /// The drone's single shot is relaunched from the drone as soon as it is not visible,
        /// carrying the drone's current heading, so the drone fires continuously while it is
        /// enabled.
        /// </summary>
        private void UpdateDroneBullets(GameTime theGameTime)
        {
            foreach (Fireball singleBullet in droneBullets)
            {
                if(singleBullet.Visible)
                {
                    singleBullet.Update(theGameTime);
                }
                else
                {
                    singleBullet.Visible = true;

                    singleBullet.enemyDroneOrientation = enemyDroneOrientation;

                    // Launch from the drone's position with speed (800, 200) and direction (-1,
                    // 0); how these combine with the stored heading is up to Fireball.Fire.
                    singleBullet.Fire(Drone.Position, new Vector2(800, 200), new Vector2(-1, 0));
                    
                    singleBullet.Update(theGameTime);

                }

                // A drone shot hitting either jet costs 50 points and counts a hit taken, but does
                // not change health; only ground missiles do that.
                if ((singleBullet.Size.Intersects(HelicopterGunship.Size)) || (singleBullet.Size.Intersects(HelicopterGunship2.Size)))
                {
                    AudioManager.PlaySound(this.ScreenManager, "hithard");

                    player1Points -= 50;
                    this.ScreenManager.CurrentStageStatistics._hitsTaken++;

                    registerExplosion = true;
                    Explosion.Position = singleBullet.Position;

                    singleBullet.Visible = false;
                }
            }
        }

        /// <summary>
        /// Moves the artillery's two shots, applies hits to the jets, and relaunches idle shots on
        /// a shared countdown.
        /// </summary>
        private void UpdateGroundMissiles(GameTime theGameTime)
        {
            foreach (Fireball singleBullet in groundDefenceBullets)
            {
                if (singleBullet.Visible)
                {
                    singleBullet.Update(theGameTime);

                    // Jet one is tested first; a shot overlapping both jets damages only jet one.
                    if (singleBullet.Size.Intersects(HelicopterGunship.Size))
                    {
                        AudioManager.PlaySound(this.ScreenManager, "hithard");

                        // Vibrates only the hit player's pad, and only when vibration is enabled
                        // in the session settings.
                        if (this.ScreenManager.SessionParameters.gameVibrationEnabled)
                        {
                            isControllerVibrating = true;

                            GamePad.SetVibration(controllingPlayer, 1.0f, 1.0f);
                        }

                        player1Points -= 50;
                        this.ScreenManager.CurrentStageStatistics._hitsTaken++;

                        // Each hit takes Stage2HealthDecrement off that jet's health; at 30 or
                        // below its gauge turns red, and at 0 the mission is over for both
                        // players.
                        currentHealth1Level -= this.ScreenManager.Stage2HealthDecrement;

                        if (currentHealth1Level <= healthBarAlertLevel)
                        {
                            healthBar1Color = Color.Red;

                            if (currentHealth1Level <= 0)
                            {
                                currentGameState = GameState.OverAndOut;
                            }
                        }

                        singleBullet.Visible = false;

                        registerExplosion = true;
                        Explosion.Position = singleBullet.Position;
                    }
                    else if (singleBullet.Size.Intersects(HelicopterGunship2.Size))
                    {
                        AudioManager.PlaySound(this.ScreenManager, "hithard");

                        if (this.ScreenManager.SessionParameters.gameVibrationEnabled)
                        {
                            isControllerVibrating = true;

                            GamePad.SetVibration(subordinatePlayer, 1.0f, 1.0f);
                        }

                        player1Points -= 50;
                        this.ScreenManager.CurrentStageStatistics._hitsTaken++;

                        currentHealth2Level -= this.ScreenManager.Stage2HealthDecrement;

                        if (currentHealth2Level <= healthBarAlertLevel)
                        {
                            healthBar2Color = Color.Red;

                            if (currentHealth2Level <= 0)
                            {
                                currentGameState = GameState.OverAndOut;
                            }
                        }

                        singleBullet.Visible = false;

                        registerExplosion = true;
                        Explosion.Position = singleBullet.Position;
                    }
                }
                else
                {
                    // An idle shot relaunches only when the shared countdown is zero. Because each
                    // idle shot decrements it once per frame, two idle shots make it fall by up to
                    // 2 per frame.
                    if (groundDefenceMissileRespawnInterval.Equals(0))
                    {
                        singleBullet.Visible = true;
                        singleBullet._fireBall_Life = GROUNDDEFENCE_GAP;
                        // Fires along the artillery's current heading; example angle 0 gives
                        // direction (1, 0), to the right.
                        Vector2 firingDirection = new Vector2((float)Math.Cos(artilleryAngle), (float)Math.Sin(artilleryAngle));

                        // Uses the slower stage-one speed until progress passes Stage1Length, then
                        // the stage-two speed.
                        if (currentGamePosition < this.ScreenManager.Stage1Length)
                        {
                            singleBullet.Fire(GroundDefence.Position, this.ScreenManager.Stage1GroundFiringSpeedTwoPlayers, firingDirection);
                        }
                        else
                        {
                            singleBullet.Fire(GroundDefence.Position, this.ScreenManager.Stage2GroundFiringSpeedTwoPlayers, firingDirection);
                        }                      

                        groundDefenceMissileRespawnInterval = this.ScreenManager.GroundDefenceMissileRespawnInterval;
                    }
                    else
                    {
                        groundDefenceMissileRespawnInterval = (groundDefenceMissileRespawnInterval.Equals(0)) ? 0 : groundDefenceMissileRespawnInterval - 1;
                    }
                }
            }
        }

        /// <summary>
        /// The helicopter flies left at 2 pixels per frame; its sound loop starts once it is on
        /// screen and stops when it escapes or is shot.
        /// </summary>
        public void UpdateEnemyHelicopters()
        {
            if (EnemyHelicopter.Visible)
            {
                EnemyHelicopter.Position += EnemyHelicopterVelocity;

                if (EnemyHelicopter.Position.X < helicopterRespawnXPosition)
                {
                    // Letting the helicopter escape costs the aceCombatant and totalWipeOut
                    // medals.
                    aceCombatant = false;
                    totalWipeOut = false;

                    EnemyHelicopter.Visible = false;
                    AudioManager.PauseMusic("Copter");
                    return;
                }
                else if (EnemyHelicopter.Position.X < vp.Width && !AudioManager.IsCopterSoundPlaying)
                {
                    AudioManager.PlayMusic(this.ScreenManager, "Copter");
                }
            }
            else
            {
                // A hidden helicopter, shot or escaped, reappears the next frame one to two screen
                // widths to the right at a random height.
                EnemyHelicopter.Visible = true;
                EnemyHelicopter.Position = new Vector2(vp.Width + (vp.Width * (float)random.NextDouble()),
                    vp.TitleSafeArea.Top + (vp.Height * (float)random.NextDouble()));
            }
        }

        public void UpdateHelicopterHealth()
        {
            
        }

        /// <summary>
        /// Launches the first free shot of jet one's pool from 85 pixels right and 15 down of the
        /// jet, at speed (600, 0) to the right; break ensures only one shot per call.
        /// </summary>
        private void ShootFireball()
        {
            foreach (Fireball singleBullet in shipBullets)
            {
                if (!singleBullet.Visible)
                {
                    // Cleared so a shot reused after a facility hit is drawn again.
                    singleBullet.tagged = false;

                    singleBullet.Fire(new Vector2(HelicopterGunship.Position.X + 85, HelicopterGunship.Position.Y + 15),
                                    new Vector2(600, 0), new Vector2(1, 0));

                    break;
                }
            }
        }

        /// <summary>
        /// Jet two's counterpart of ShootFireball, using its own pool and jet position.
        /// </summary>
        private void ShootFireballTwo()
        {
            foreach (Fireball singleBullet in shipBulletsTwo)
            {
                if (!singleBullet.Visible)
                {
                    singleBullet.tagged = false;

                    singleBullet.Fire(new Vector2(HelicopterGunship2.Position.X + 85, HelicopterGunship2.Position.Y + 15),
                                    new Vector2(600, 0), new Vector2(1, 0));

                    break;
                }
            }
        }


        /// <summary>
        /// Distance is always measured to jet one, even when the drone is targeting jet two.
        /// Wandering moves at 1.25 per update; accosting aims 400 pixels ahead of the targeted jet
        /// and moves at 5.
        /// </summary>
        private void UpdateDrone(GameTime gameTime)
        {
            Vector2 target;

            float distance = Vector2.Distance(Drone.Position, HelicopterGunship.Position);

            if (distance > 600)
            {
                enemyDroneState = DroneAIState.Wander;
            }
            else if (distance < 400)
            {
                enemyDroneState = DroneAIState.Accosting;
            }

            float speed;

            switch (enemyDroneState)
            {
                case DroneAIState.Wander:
                    Wander(enemyDronePosition, ref enemyDroneWanderDirection,
                        ref enemyDroneOrientation, EnemyDroneTurnSpeed);
                    speed = MaxEnemyDroneSpeed / 4.0f;
                    break;
                case DroneAIState.Accosting:
                default:
                    if (droneIsCurrentlyTargetting.Equals(1))
                    {
                        target = new Vector2(HelicopterGunship.Position.X + 400, HelicopterGunship.Position.Y);
                        enemyDroneOrientation = HelperClass.TurnToFace(enemyDronePosition, target,
                        enemyDroneOrientation, EnemyDroneTurnSpeed);
                    }
                    else
                    {
                        target = new Vector2(HelicopterGunship2.Position.X + 400, HelicopterGunship2.Position.Y);
                        enemyDroneOrientation = HelperClass.TurnToFace(enemyDronePosition, target,
                        enemyDroneOrientation, EnemyDroneTurnSpeed);
                    }

                    speed = MaxEnemyDroneSpeed;
                    break;
            }
            // Movement follows the heading: (cos, sin) of the orientation times speed; example
            // heading π gives (-1, 0), so the drone moves left by the speed.
            Vector2 velocity = new Vector2((float)Math.Cos(enemyDroneOrientation), (float)Math.Sin(enemyDroneOrientation));

            enemyDronePosition += velocity * speed;
        }

        /// <summary>
        /// Random wander that leans toward the screen centre. position is passed by value and is
        /// not changed; only the heading and wander direction are updated through ref.
        /// </summary>
        private void Wander(Vector2 position, ref Vector2 wanderDirection, ref float orientation, float turnSpeed)
        {
            // Jitters the wander direction by up to 0.25 per axis and renormalises it, giving a
            // slowly drifting random heading.
            wanderDirection.X += MathHelper.Lerp(-0.25f, 0.25f, (float)random.NextDouble());
            wanderDirection.Y += MathHelper.Lerp(-0.25f, 0.25f, (float)random.NextDouble());

            if (wanderDirection != Vector2.Zero)
            {
                wanderDirection.Normalize();
            }

            // First turns only slightly toward the jittered direction, at 0.15 × the given turn
            // speed.
            orientation = HelperClass.TurnToFace(position, position + wanderDirection, orientation, 0.15f * turnSpeed);

            Vector2 viewportCenter = Vector2.Zero;

            float distance;
            float maxDistance;
            float proportion;
            float adjustedTurnSpeed;

            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            viewportCenter.X = viewport.Width / 2;
            viewportCenter.Y = this.ScreenManager.GraphicsDevice.Viewport.Height / 2;

            distance = Vector2.Distance(viewportCenter, position);
            // The pull toward the centre grows with the square of distance. Example: 1280×720
            // viewport, centre (640, 360), maxDistance 360; a drone 720 away has proportion 2, so
            // turn speed = 0.3 × 4 × 0.1 = 0.12.
            maxDistance = Math.Min(viewportCenter.Y, viewportCenter.X);
            proportion = distance / maxDistance;
            adjustedTurnSpeed = 0.3f * proportion * proportion * turnSpeed;

            orientation = HelperClass.TurnToFace(position, viewportCenter, orientation, adjustedTurnSpeed);
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Draws back to front within one batch: seams and tiles, facilities, crater, missiles,
            // drone, explosion, ground shots, artillery, helicopter, jets, then the HUD on top.
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();

            // Seam pieces sit 4 pixels left of the start of tiles two, three and one, and are
            // drawn before the tiles so the tiles cover all but the overlap.
            spriteBatch.Draw(BackgroundDesertScene12.mSpriteTexture, new Vector2(BackgroundDesertScene2.Position.X - 4, 0), null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            spriteBatch.Draw(BackgroundDesertScene23.mSpriteTexture, new Vector2(BackgroundDesertScene3.Position.X - 4, 0), null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            spriteBatch.Draw(BackgroundDesertScene31.mSpriteTexture, new Vector2(BackgroundDesertScene1.Position.X - 4, 0), null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            BackgroundDesertScene3.Draw(spriteBatch);
            BackgroundDesertScene2.Draw(spriteBatch);
            BackgroundDesertScene1.Draw(spriteBatch);

            if (runDestructionSequence)
            {
                // Frame n of the destruction sheet starts at x = n × 92 + 1 and is 92×76; example
                // frame 3 starts at 277. It is drawn at the facility's current scale.
                spriteBatch.Draw(FacilityDestructionSequence.mSpriteTexture, ChemicalFacility.Position,
                    new Rectangle((facilityDestructionSpriteXCounter * 92) + 1, 0, 92, 76), Color.White, 0.0f, Vector2.Zero, ChemicalFacility.Scale, SpriteEffects.None, 0.0f);
            }
            else
            {
                ChemicalFacility.Draw(spriteBatch);
            }

            if (runDestructionSequence_Two)
            {
                spriteBatch.Draw(FacilityDestructionSequence.mSpriteTexture, ChemicalFacility_Two.Position,
                    new Rectangle((facilityDestructionSpriteXCounter_Two * 92) + 1, 0, 92, 76), Color.White, 0.0f, Vector2.Zero, ChemicalFacility_Two.Scale, SpriteEffects.None, 0.0f);
            }
            else
            {
                ChemicalFacility_Two.Draw(spriteBatch);
            }

            // The crater is always drawn; it starts at (-100, 0), away from the screen, until an
            // artillery hit moves it.
            spriteBatch.Draw(DestroyedArea.mSpriteTexture, DestroyedArea.Position, null, Color.White, 0.0f, GroundDefenceOrigin, 1.0f, SpriteEffects.None, 0.0f);

            foreach (Fireball singleBullet in shipBullets)
            {
                // Tagged shots are hidden while a facility's destruction plays.
                if (singleBullet.Visible && !singleBullet.tagged)
                {
                    spriteBatch.Draw(singleBullet.mSpriteTexture, singleBullet.Position, null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                }
            }

            foreach (Fireball singleBullet in shipBulletsTwo)
            {
                if (singleBullet.Visible && !singleBullet.tagged)
                {
                    spriteBatch.Draw(singleBullet.mSpriteTexture, singleBullet.Position, null, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                }
            }

            if (!disabledDrone)
            {
                foreach (Fireball singleBullet in droneBullets)
                {
                    singleBullet.Draw(spriteBatch);
                }

                spriteBatch.Draw(Drone.mSpriteTexture, Drone.Position, null, Color.White, 0.0f, Drone.Origin, 1.0f, SpriteEffects.None, 0.0f);
            }

            // The explosion shows for one frame per hit, since the flag is cleared here.
            if (registerExplosion)
            {
                registerExplosion = false;

                Explosion.Draw(spriteBatch);
            }

            foreach (Fireball singleBullet in groundDefenceBullets)
            {
                singleBullet.Draw(spriteBatch);
            }

            if (GroundDefence.Visible)
            {
                spriteBatch.Draw(GroundDefence.mSpriteTexture, GroundDefence.Position, null, Color.White, 0.0f, GroundDefenceOrigin, 1.0f, SpriteEffects.None, 0.0f);
            }

            if (EnemyHelicopter.Visible)
            {
                // Helicopter frames are 77×38 cells; the frame shown toggles on every sixth draw,
                // since the post-increment counter must exceed 5 before it resets to 1.
                spriteBatch.Draw(EnemyHelicopter.mSpriteTexture, EnemyHelicopter.Position, new Rectangle((helicopterWingsToDisplay - 1) * 77, 0, 77, 38), Color.White, 0.0f, EnemyHelicopter.Origin, 1.0f, SpriteEffects.None, 0.0f);

                if (helicopterWingsSwitch++ > 5)
                {
                    helicopterWingsToDisplay = (helicopterWingsToDisplay == 1) ? 2 : 1;

                    helicopterWingsSwitch = 1;
                }
            }

            HelicopterGunship.Draw(spriteBatch);

            HelicopterGunship2.Draw(spriteBatch);

            JetSliderBase.Draw(spriteBatch);

            JetSlider.Draw(spriteBatch);

            // Each gauge is three layers: a gray background, a tinted fill scaled by level, and a
            // white overlay. Example: a 200-wide texture gives 100-pixel bars, so fuel 30 fills 30
            // pixels.
            spriteBatch.DrawString(spriteFont, "Fuel", new Vector2(TopRightGuagePrompt_XPosition, vp.TitleSafeArea.Top), Color.White);
            //Gray the fuel Gauge

            spriteBatch.Draw(fuelBar, fuelBarDestinationRect, fuelBarSourceRectGray, Color.Gray);

            //White the fuel Gauge to reflect current position

            spriteBatch.Draw(fuelBar, new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top, (int)((fuelBar.Width / 2) * (currentFuelLevel / 100)), 10), fuelBarSourceRectGray, fuelBarColor);

            spriteBatch.Draw(fuelBar, fuelBarDestinationRect, fuelBarSourceRectWhite, Color.White);

            spriteBatch.DrawString(spriteFont, "Health", new Vector2(TopRightGuagePrompt_XPosition, vp.TitleSafeArea.Top + 15), Color.White);
            spriteBatch.Draw(fuelBar, healthBar1DestinationRect, fuelBarSourceRectGray, Color.Gray);

            spriteBatch.Draw(fuelBar, new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 15, (int)((fuelBar.Width / 2) * (currentHealth1Level / 100)), 10), fuelBarSourceRectGray, healthBar1Color);

            spriteBatch.Draw(fuelBar, healthBar1DestinationRect, fuelBarSourceRectWhite, Color.White);

            spriteBatch.DrawString(spriteFont, "Health", new Vector2(TopRightGuagePrompt_XPosition, vp.TitleSafeArea.Top + 30), Color.White);
            
            spriteBatch.Draw(fuelBar, healthBar2DestinationRect, fuelBarSourceRectGray, Color.Gray);

            spriteBatch.Draw(fuelBar, new Rectangle(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 30, (int)((fuelBar.Width / 2) * (currentHealth2Level / 100)), 10), fuelBarSourceRectGray, healthBar2Color);

            spriteBatch.Draw(fuelBar, healthBar2DestinationRect, fuelBarSourceRectWhite, Color.White);

            // Score is the rolling displayed value, drawn with its one-pixel black shadow first.
            spriteBatch.DrawString(spriteFont, "Points: " + player1PointsRunning.ToString(), new Vector2(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 45) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, "Points: " + player1PointsRunning.ToString(), new Vector2(TopRightGuage_XPosition, vp.TitleSafeArea.Top + 45), Color.White);

            // Only the top-left 1000×100 region of the chapter texture is shown.
            if (!timeToRemoveChapterName)
            {
                spriteBatch.Draw(ChapterName.mSpriteTexture, ChapterName.Position,
                    new Rectangle(0, 0, 1000, 100), Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);            
            }

            // Jet one's counter is at the logo position, jet two's 30 pixels below; counterOffset
            // shifts both down 25 once the control hint is gone.
            spriteBatch.Draw(MissileLogo.mSpriteTexture, new Vector2(MissileLogo.Position.X, MissileLogo.Position.Y + counterOffset), Color.White);
            spriteBatch.DrawString(spriteFont, Jet1MissileCount.ToString(), new Vector2(MissileLogo.Position.X + 70, MissileLogo.Position.Y - 5 + counterOffset) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, Jet1MissileCount.ToString(), new Vector2(MissileLogo.Position.X + 70, MissileLogo.Position.Y - 5 + counterOffset), Color.White);


            Vector2 missileCountPosition = MissileLogo.Position + new Vector2(0, (30 + counterOffset));

            spriteBatch.Draw(MissileLogo.mSpriteTexture, missileCountPosition, Color.White);
            spriteBatch.DrawString(spriteFont, Jet2MissileCount.ToString(), new Vector2(MissileLogo.Position.X + 70, missileCountPosition.Y - 5) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, Jet2MissileCount.ToString(), new Vector2(MissileLogo.Position.X + 70, missileCountPosition.Y - 5), Color.White);


            // During the mission the control hint is shown only while progress is 10 or less;
            // beyond that the counters move down into its place.
            if(currentGameState.Equals(GameState.MissionInProgress))
            {
                if (currentGamePosition <= 10)
                {
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 24),
                        new Rectangle(0, 55, 288, 54), Color.White, 0.0f, Vector2.Zero, 0.650f, SpriteEffects.None, 0.0f);
                    
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 150, vp.TitleSafeArea.Bottom - 29),
                        new Rectangle(0, 0, 288, 54), Color.White, 0.0f, Vector2.Zero, 0.650f, SpriteEffects.None, 0.0f);

                }
                else
                {
                    counterOffset = 25;
                }
            }
            else if(currentGameState.Equals(GameState.OverAndOut))
            {
                // Game over shows the Busted logo and the restart/abort button prompts, with
                // counterOffset returned to 0.
                BustedLogo.Draw(spriteBatch);

                counterOffset = 0;

                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 25),
                        new Rectangle(0, 109, 288, 54), Color.White, 0.0f, Vector2.Zero, 0.650f, SpriteEffects.None, 0.0f);

                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 160, vp.TitleSafeArea.Bottom - 25),
                    new Rectangle(0, 379, 288, 54), Color.White, 0.0f, Vector2.Zero, 0.650f, SpriteEffects.None, 0.0f);
            }

            // The batch must be ended before the fade, which draws over the finished frame.
            spriteBatch.End();

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        /// <summary>
        /// Stops both pads regardless of which one was vibrating, and readies the 10-frame
        /// countdown for the next hit.
        /// </summary>
        private void resetControllerVibration()
        {
            GamePad.SetVibration(controllingPlayer, 0.0f, 0.0f);
            GamePad.SetVibration(subordinatePlayer, 0.0f, 0.0f);
            isControllerVibrating = false;
            vibrationCounter = 10;
        }

        /// <summary>
        /// Restarts after game over on the same screen: missile stock, score, fuel, health,
        /// colours, progress, tiles, medals, statistics and facility animations return to their
        /// starting values, and every shot pool is emptied.
        /// </summary>
        private void restartGame()
        {
            if (isControllerVibrating)
            {
                resetControllerVibration();
            }

            Jet1MissileCount = 87;
            Jet2MissileCount = 87;

            player1Points = this.ScreenManager.MissionGrant;
            player1PointsRunning = player1Points;

            deccelMeter = SCROLLSCALE;

            currentGameState = GameState.MissionInProgress;

            currentNuclearFacilityState = NuclearFacilityState.Visible;

            HelicopterGunship.Position = new Vector2(125, 245);
            
            // Marking the drone disabled makes the next Update respawn it off screen instead of
            // continuing from where it was.
            disabledDrone = true;
            foreach (Fireball singleBullet in droneBullets)
            {
                singleBullet.Visible = false;
            }

            foreach (Fireball singleBullet in shipBullets)
            {
                singleBullet.Visible = false;
            }

            foreach (Fireball singleBullet in shipBulletsTwo)
            {
                singleBullet.Visible = false;
            }

            foreach (Fireball singleBullet in groundDefenceBullets)
            {
                singleBullet.Visible = false;
            }

            GroundDefence.Position = new Vector2(vp.Width + (vp.Width * (float)random.NextDouble()),
                        vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 50) * (float)random.NextDouble());

            ChemicalFacility.Position = new Vector2(500, 400);
            ChemicalFacility.Scale = 1.0f;

            currentFuelLevel = 100.0f;
            currentHealth1Level = 100.0f;
            currentHealth2Level = 100.0f;

            fuelBarColor = Color.LightGreen;
            healthBar1Color = Color.LightGreen;
            healthBar2Color = Color.LightGreen;

            BackgroundDesertScene1.Position = new Vector2(0, 0);
            currentGamePosition = 0;

            // Tiles are rebuilt end to end from x 0, as in LoadContent.
            BackgroundDesertScene1.Position = new Vector2(0, 0);
            BackgroundDesertScene2.Position = new Vector2(BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width, 0);
            BackgroundDesertScene3.Position = new Vector2(BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width, 0);

            aceCombatant = true;
            terminator = true;
            totalWipeOut = true;

            // Zeroes the shared stage statistics so the retry starts counting from nothing.
            this.ScreenManager.CurrentStageStatistics._droneHits = 0;
            this.ScreenManager.CurrentStageStatistics._groundDefenceHits = 0;
            this.ScreenManager.CurrentStageStatistics._facilityHits = 0;
            this.ScreenManager.CurrentStageStatistics._hitsOnTarget = 0;
            this.ScreenManager.CurrentStageStatistics._hitsTaken = 0;

            counterOffset = 0;

            #region ChemicalFacility
            runDestructionSequence = false;

            facilityDestructionLocalCounter = 0;

            facilityDestructionSpriteXCounter = 0;

            runDestructionSequence_Two = false;

            facilityDestructionLocalCounter_Two = 0;

            facilityDestructionSpriteXCounter_Two = 0;
            #endregion
        }

        /// <summary>
        /// Takes the five particle systems out of Game.Components; without this they would keep
        /// updating and drawing after the screen is gone.
        /// </summary>
        private void removeParticleSystemComponents()
        {
            this.ScreenManager.Game.Components.Remove(explosion);
            this.ScreenManager.Game.Components.Remove(explosionTwo);
            this.ScreenManager.Game.Components.Remove(smoke);
            this.ScreenManager.Game.Components.Remove(fadeOffEffect);
            this.ScreenManager.Game.Components.Remove(fadeOffEffectDrone);
        }

        /// <summary>
        /// Writes the stage results and leader stats, then stops sound, vibration and particles
        /// before loading the next screen.
        /// </summary>
        private void moveOnToNextScreen()
        {
            this.ScreenManager.CurrentStageStatistics._pointsEarned = player1Points;
            // Missiles used = 175 − remaining; example 80 + 87 remaining → 175 − 167 = 8.
            this.ScreenManager.CurrentStageStatistics._missilesUsed = 175 - (Jet1MissileCount + Jet2MissileCount);

            this.ScreenManager.PointsEarned = player1Points;

            // The combined remaining missiles of both jets are passed on.
            this.ScreenManager.GunshipBullets = Jet1MissileCount + Jet2MissileCount;
            this.ScreenManager.LeaderMissionStats.Is2PlayerGame = this.ScreenManager.Is2PlayerGame;
            this.ScreenManager.LeaderMissionStats.MissionLevel = (int)this.ScreenManager.MissionLevel;
            this.ScreenManager.LeaderMissionStats.PurchasedGunType = (int)this.ScreenManager.SelectedGun;
            this.ScreenManager.LeaderMissionStats.TotalGrenadeCount = this.ScreenManager.GrenadeCount;
            this.ScreenManager.LeaderMissionStats.TotalBulletCount = this.ScreenManager.BulletCount;
            this.ScreenManager.LeaderMissionStats.TotalPoints = this.ScreenManager.PointsEarned;
            this.ScreenManager.LeaderMissionStats.StageLevel = 4;
            
            // All three medal flags are stored, but only aceCombatant and totalWipeOut add to the
            // medal count below, so it ranges from 0 to 2.
            this.ScreenManager.LeaderMissionStats.Medal33_AceCombatant = aceCombatant;
            this.ScreenManager.LeaderMissionStats.Medal12_TotalWipeOut = totalWipeOut;
            this.ScreenManager.LeaderMissionStats.Medal14_Terminator = terminator;

            this.ScreenManager.CurrentStageStatistics._medalsEarnedInChapter = 0;

            if (aceCombatant)
            {
                this.ScreenManager.CurrentStageStatistics._medalsEarnedInChapter += 1;
            }

            if (totalWipeOut)
            {
                this.ScreenManager.CurrentStageStatistics._medalsEarnedInChapter += 1;
            }

            AudioManager.EngineSound.Pause();

            AudioManager.PauseMusic("Copter");

            resetControllerVibration();

            removeParticleSystemComponents();

            // Loads the background and the next objective screen through the loading screen.
            LoadingScreen.Load(ScreenManager, true, new BackgroundScreen(), new MissionObjectiveScreen_GP4());
        }
        #endregion

    }
}
