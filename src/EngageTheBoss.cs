/*
 * Runs one side-scrolling combat stage as a screen. LoadContent builds the sprites, bullet pools,
 * particle components and HUD layout. Update reads the gamepad and keyboard each frame, moves the
 * agent and scrolls the world, resolves bullet, grenade and sandbag collisions, and advances a
 * progress value; Draw renders the world first and the HUD on top. The agent's hit box is the
 * undrawn AlterEgo sprite, which goNoGoDecision moves to every position it tests, so terrorist
 * bullets and grenade blasts are judged against the last tested pose. All methods share state
 * through fields, and GameState switches Update between play, the busted prompt (restart or abort)
 * and the hand-off once progress passes 35.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;

namespace GameStateManagement
{
    /// <summary>
    /// Screen for this stage; the transition timing, IsActive, TransitionPosition, TransitionAlpha
    /// and ScreenManager used throughout come from GameScreen.
    /// </summary>
    class EngageTheBoss : GameScreen
    {
        /// <summary>
        /// Starts in play; LoadContent and restartGame set it back to MissionInProgress, health at
        /// or below zero moves it to OverAndOut, and progress past 35 moves it to
        /// MissionAccomplished.
        /// </summary>
        GameState currentGameState = GameState.MissionInProgress;

        /// <summary>
        /// Turn speed handed to HelperClass.TurnToFace each Update for both terrorists and the
        /// enemy grenade, so they swing toward their targets over several frames.
        /// </summary>
        private const float SpotlightTurnSpeed = 0.25f;
        private const float agentTurnSpeed = 0.5f;
        private const float terrorTurnSpeed = 0.5f;
        private const float scrollScale = 0.75f;

        /// <summary>
        /// The agent must be at or beyond this X, in pixels, before holding right scrolls the world
        /// rather than only walking.
        /// </summary>
        const int SCROLL_STARTPOSITION_X = 300;
        /// <summary>
        /// Width of the band past the right screen edge where a hidden terrorist reappears: its X
        /// becomes vp.Width plus a random 0 to 1000.
        /// </summary>
        const int TERROR_GAP = 1000;

        /// <summary>
        /// In this screen its value 200 serves as a layout offset for the first sandbags' start
        /// point and a terrorist restart Y.
        /// </summary>
        const int HIT_TERROR = 200;
        const int HIT_HELICOPTER = 50;
        /// <summary>
        /// In this screen its value 100 serves as a layout offset (agent start Y, chapter-name
        /// centring, terrorist respawn band) and as the full-health and percentage scale in the
        /// AccuracyMeter frame and getHitPercentage.
        /// </summary>
        const int HIT_FACILITY = 100;
        const int HIT_MISS = -10;

        const int TAKEHIT_TERROR = 50;

        /// <summary>
        /// Mobility runs from 1 to 5: Update clamps it to that range every frame and regains one
        /// point about every two seconds, and shooting needs at least 3.
        /// </summary>
        private const int mobilityBarMaxStrength = 5;

        
        /// <summary>
        /// Per-screen content manager, created on the first LoadContent and unloaded in
        /// UnloadContent, so every asset loaded through it lasts only as long as this screen.
        /// </summary>
        ContentManager content;

        #region Sprites for the bitmaps involved

        Sprite Agent1Thumbnail;

        Sprite ChapterName;
        Sprite ControllerButtons;

        Sprite GrenadeLogo;
        Sprite AccuracyMeter;
        Sprite CountersBackground;

        Sprite Agent_One;
        Sprite AlterEgo;
        Sprite Sandbags1;
        Sprite Sandbags2;
        Sprite Sandbags3;

        Sprite BustedLogo;

        Sprite Terror1;
        Sprite Terror2;

        Sprite EnemyGrenade;
        Sprite EnemyGhostCrossHair;

        Sprite Explosion;
        Sprite EnemyGrenadeExplosion;

        Sprite BackgroundDesertScene1;
        Sprite BackgroundDesertScene2;
        Sprite BackgroundDesertScene3;

        Sprite AgentsGun;
        Sprite AgentSlider;
        Sprite AgentSliderBase;
        #endregion

        /// <summary>
        /// Speed passed with the unit aim vector to Fireball.Fire for each of the agent's bullets.
        /// </summary>
        private Vector2 agentBulletSpeed = new Vector2(1600f, 1600f);
        /// <summary>
        /// Left-stick step: multiplied by the unit move direction, it gives at most 4.5 pixels per
        /// Update along each axis.
        /// </summary>
        private Vector2 agentMoveSpeed = new Vector2(4.5f, 4.5f);
        private Vector2 agentMoveDirection = new Vector2(0, 0);
        private Vector2 grenadeSpeed = new Vector2(600f, 600f);

        /// <summary>
        /// Base speed for terrorist bullets; LoadContent and restartGame add
        /// ScreenManager.AdditionalTerrorBoost to it.
        /// </summary>
        private Vector2 Terror_BulletFiringSpeed = new Vector2(850f, 850f);

        /// <summary>
        /// Holds a bullet texture only so its pixels can be read into bulletTextureData for the
        /// pixel test of terrorist bullets against the agent.
        /// </summary>
        Fireball BulletForTexture;
        Fireball grenade;
        Sprite Agent1Crosshair;
        /// <summary>
        /// Pool of the agent's bullets; LoadContent fills it with five and ShootBullet relaunches
        /// the first one not visible, so at most five are in flight at once.
        /// </summary>
        private List<Fireball> agentOneBullets = new List<Fireball>();


        private Random random = new Random();
        /// <summary>
        /// Countdown in Update frames before Terror1's single bullet is fired again; it only runs
        /// down while that bullet is not visible and is reloaded from
        /// ScreenManager.GroundDefenceMissileRespawnInterval after each shot.
        /// </summary>
        private int terror1MissileRespawnInterval;
        /// <summary>
        /// Holds exactly one bullet for Terror1, added in LoadContent, so that terrorist never has
        /// more than one shot in flight.
        /// </summary>
        List<Fireball> terror1Bullets = new List<Fireball>();


        private int terror2MissileRespawnInterval;
        List<Fireball> terror2Bullets = new List<Fireball>();


        /// <summary>
        /// Update frames left before the rumble started by a hit is stopped;
        /// resetControllerVibration puts it back to 10.
        /// </summary>
        private int vibrationCounter = 10;
        /// <summary>
        /// Frames left to show the agent's grenade explosion: set to 15 when the grenade lands and
        /// counted down in Draw, not Update; while above zero, a new throw is refused.
        /// </summary>
        private int holdExplosion;
        /// <summary>
        /// Same countdown for the enemy grenade's explosion sprite, also decremented in Draw.
        /// </summary>
        private int enemyGrenadeHoldExplosion;

        /// <summary>
        /// Set true by HandleInput when pause is requested and by Update on a controller
        /// disconnect; HandleInput clears it again on its next call.
        /// </summary>
        private bool isGamePaused;
        private bool isControllerVibrating;
        /// <summary>
        /// True while the agent's grenade is in flight; Update then advances it instead of
        /// accepting another throw.
        /// </summary>
        private bool grenadeDropped;
        /// <summary>
        /// True from the moment an enemy grenade is launched at a progress threshold until it
        /// reaches the ghost crosshair and explodes.
        /// </summary>
        private bool enemyGrenadeDropped;


        /// <summary>
        /// Pixel colours of the AlterEgo texture, width times height entries in the row order
        /// GetData fills; every pixel test against the agent uses this array.
        /// </summary>
        Color[] agentOneTextureData;
        Color[] sandbagTextureData;
        Color[] bulletTextureData;
        Color[] grenadeExplosionTextureData;

        /// <summary>
        /// Health on a 0 to 100 scale: each terrorist bullet removes healthDecrement (10) and an
        /// enemy grenade blast removes five times that (50); at 30 or less the bar turns red, and
        /// at 0 or less the mission is busted.
        /// </summary>
        private float agentOneHealthLevel = 100;
        private float healthBarAlertLevel = 30;
        private float healthDecrement = 10;

        private Color healthBarColor = Color.LightGreen;

        Vector2 shadowOffset = Vector2.One;

        /// <summary>
        /// Translation that takes Sandbags1 from texture space, with its origin at the centre, into
        /// screen space; rebuilt every Update before any collision test reads it.
        /// </summary>
        Matrix sandbagTransform;
        Matrix sandbag2Transform;

        /// <summary>
        /// Screen-space bounding rectangle of Sandbags1 from that transform, used as the quick
        /// first test for bullets and for agent moves.
        /// </summary>
        Rectangle sandbagRectangle;
        Rectangle sandbag2Rectangle;

        /// <summary>
        /// Terrorist rotation pivot at the texture's right edge and half height, so the sprite
        /// swings about that point; the same origin is used for its collision matrix.
        /// </summary>
        Vector2 terror1Origin;
        Vector2 terror2Origin;

        Vector2 agentOrigin;
        Vector2 alterEgoOrigin;

        /// <summary>
        /// Step of the latest accepted left-stick move; it is zeroed each Update before the stick
        /// is read, so the scroll code at the top of the next Update sees the value left by the
        /// previous frame.
        /// </summary>
        Vector2 positionVector;
        /// <summary>
        /// Offset from the agent's centre to the gun nozzle, (32, 0) in unrotated sprite space;
        /// UpdateGunFireSmoke passes it with the aim angle to place muzzle smoke.
        /// </summary>
        Vector2 diffBetweenNozzleAgent;

        Viewport vp;

        SpriteBatch spriteBatch;

        GamePadState player1GamePadState;
        /// <summary>
        /// Pad state from the previous Update; comparing it with the current one makes Y, X and
        /// single-shot trigger pulls react only to a fresh press.
        /// </summary>
        GamePadState player1PreviousGamePadState;

        PlayerIndex controllingPlayer;

        MessageBoxScreen confirmAbortMessageBox;

        SpriteFont spriteFont;
        KeyboardState newKeyBoardState;


        /// <summary>
        /// Grenade and bullet counts are copied from ScreenManager on load and restart;
        /// BulletInventoryOnScreenEntry keeps the load-time bullet count so moveOnToNextScreen can
        /// report how many were used.
        /// </summary>
        int GrenadesInHand;
        int BulletInventory;
        int BulletInventoryOnScreenEntry;

        /// <summary>
        /// Progress thresholds at which an enemy grenade is launched, kept in ascending order;
        /// Update removes the first entry each time progress reaches it.
        /// </summary>
        List<int> activateGrAtPositions = new List<int>();

        /// <summary>
        /// Stays true only while every agent grenade explosion checked in Update has touched both
        /// terrorists; one miss clears it until restartGame, and moveOnToNextScreen reports it as a
        /// medal.
        /// </summary>
        bool grenadeExpert = true;
        /// <summary>
        /// Spin angles for drawing the two grenades in flight, each advanced by 0.1 per Draw call.
        /// </summary>
        float grenadeInMotionAngle;
        float grenadeInMotionAngleOz;
        /// <summary>
        /// Stage progress: grows by 0.01 in each Update that scrolls the world, so about 3600
        /// scrolling frames take its whole part past 35 and end the stage; it also positions the
        /// slider and triggers enemy grenades.
        /// </summary>
        float currentGamePosition;

        Texture2D healthBar;

        /// <summary>
        /// Agent aim angle in radians; it is also the rotation of the agent's hit box and the
        /// direction given to bullets and grenades.
        /// </summary>
        private float agentOneAngle;
        private float terrorOneAngle;
        private float terrorTwoAngle;
        private float grenadeAngle;
        private float enemyGrenadeAngle;

        /// <summary>
        /// Current mobility, starting full; a terrorist hit takes 1 and an enemy blast takes 3.
        /// Draw shows row (strength - 1) * 50 of the MobilityMeter texture, so strength 1 reads y 0
        /// and strength 5 reads y 200.
        /// </summary>
        private int mobilityBarStrength = mobilityBarMaxStrength;
        /// <summary>
        /// Smallest X the agent may reach: 25 pixels inside the TitleSafeArea left edge.
        /// </summary>
        private float agentXClampValue;
        int TopRightGuage_XPosition;
        int TopRightGuagePrompt_XPosition;

        Sprite MobilityMeter;

        /// <summary>
        /// Whole seconds of game time at the last mobility loss or regain; the regain test in
        /// Update measures from it.
        /// </summary>
        private int mobilityElapsedCounter;

        KeyboardState previousKeyboardState;

        private ExplosionParticleSystem explosion;
        private ExplosionSmokeParticleSystem smoke;
        private ExplosionSmokeParticleSystemForGunNozzle smokeAfterGunFiring;
        private ExplosionSmokeParticleSystemForFadeOff fadeOffEffect;

        private Vector2 explosionPosition;
        private int reloadTime;
        /// <summary>
        /// Becomes true once the chapter name has been shown longer than
        /// ScreenManager.ChapterNameDisplayTime seconds, after which Draw stops drawing it.
        /// </summary>
        private bool timeToRemoveChapterName;
        /// <summary>
        /// Set when the agent's grenade lands so that the next Update checks, exactly once, whether
        /// the blast touched both terrorists.
        /// </summary>
        private bool verifyingWhetherGrenadeExpert;
        /// <summary>
        /// Whole second of game time when the chapter-name timer started; 0 means it has not
        /// started yet.
        /// </summary>
        private int entryTime;
        private int elapsedSeconds2;
        private int Agent1ShotsFired;
        private int Agent1Kills;
        /// <summary>
        /// Half the gun icon's texture width, close to its drawn width at 0.5 scale, so the bullet
        /// count is printed just right of the icon.
        /// </summary>
        private int gunLogoWidth;
        /// <summary>
        /// Lifts the HUD counters by this many pixels so the control prompts fit beneath them; 35
        /// at start and when busted, 0 once prompts are hidden during play or after a restart.
        /// </summary>
        private int controllerButtonsYOffset = 35;
        /// <summary>
        /// Whether the control prompts are drawn during play; cleared once progress passes
        /// ScreenManager.Stage4ControllerButtonHide.
        /// </summary>
        private bool showControllerButtons = true;

        public EngageTheBoss()
        {
            // Half-second transitions in and out; Draw applies the fade through TransitionPosition
            // and TransitionAlpha.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        private void UpdateExplosions(Vector2 facilityPosition)
        {
            // Resets the shared CommonVariables.ExplosionPosition, which the scroll code otherwise
            // moves with the world, then emits fire and smoke particles at the given point.
            CommonVariables.ExplosionPosition = Vector2.Zero;
            explosion.AddParticles(facilityPosition);
            smoke.AddParticles(facilityPosition);
        }

        void UpdateGunFireSmoke()
        {
            // Muzzle smoke is emitted at the point HelperClass.RotatePosDiffAroundCenter computes
            // from the agent centre, the nozzle offset and the current aim angle, so the smoke
            // follows the gun as the agent turns.
            smokeAfterGunFiring.AddParticles(HelperClass.RotatePosDiffAroundCenter(Agent_One.Position, diffBetweenNozzleAgent, agentOneAngle));
        }




        /// <summary>
        /// Responds to user input, accepting an interpreted "command" from the
        /// input handling system.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // A null InputState is rejected with an exception rather than treated as no input.
            if (input == null)
                throw new ArgumentNullException("input");

            // Cleared on every call, so the flag reflects only the latest input pass; Update reads
            // it while this screen is inactive to decide whether to hold the pad state.
            isGamePaused = false;

            if (input.PauseGame)
            {
                isGamePaused = true;
                // Rumble is stopped before the pause menu opens, since the countdown that ends it
                // only runs while this screen is active.
                resetControllerVibration();
                ScreenManager.AddScreen(new PauseMenu());
            }
        }




        public override void LoadContent()
        {
            // Reuses the content manager if LoadContent runs again; it is tied to this screen, so
            // UnloadContent releases everything it loaded.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Only the first active controller drives this stage; its index is used for pad input,
            // vibration and the gamer profile.
            controllingPlayer = ScreenManager.ActiveControllers[0];

            Terror_BulletFiringSpeed = new Vector2(850f, 850f) + ScreenManager.AdditionalTerrorBoost;

            // Each particle system is added to Game.Components so the game updates and draws it
            // outside this screen; removeParticleSystemComponents has to take all four out on
            // every exit, or they stay in the game.
            explosion = new ExplosionParticleSystem(ScreenManager.Game, 1);
            ScreenManager.Game.Components.Add(explosion);

            smoke = new ExplosionSmokeParticleSystem(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smoke);

            smokeAfterGunFiring = new ExplosionSmokeParticleSystemForGunNozzle(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smokeAfterGunFiring);

            fadeOffEffect = new ExplosionSmokeParticleSystemForFadeOff(ScreenManager.Game, 2, "SmokeForFadeOff");
            ScreenManager.Game.Components.Add(fadeOffEffect);

            // Starting ammunition comes from ScreenManager; the load-time bullet count is kept
            // separately for the used-bullet total at the end.
            GrenadesInHand = ScreenManager.GrenadeCount;
            BulletInventory = ScreenManager.BulletCount;

            BulletInventoryOnScreenEntry = BulletInventory;
            // Viewport snapshot taken once; all layout here and the respawn and clamp ranges in
            // Update are computed from it.
            vp = ScreenManager.GraphicsDevice.Viewport;

            #region Create objects of class Sprite
            Agent_One = new Sprite();
            AlterEgo = new Sprite();
            Sandbags1 = new Sprite();
            Sandbags2 = new Sprite();
            BustedLogo = new Sprite();
            EnemyGrenade = new Sprite();
            Explosion = new Sprite();
            EnemyGrenadeExplosion = new Sprite();
            Terror1 = new Sprite();
            Terror2 = new Sprite();
            EnemyGhostCrossHair = new Sprite();
            BackgroundDesertScene1 = new Sprite();
            // The three desert tiles are drawn at scale 2 and laid edge to edge further down using
            // each tile's Size.Width.
            BackgroundDesertScene1.Scale = 2f;
            BackgroundDesertScene2 = new Sprite();
            BackgroundDesertScene2.Scale = 2f;
            BackgroundDesertScene3 = new Sprite();
            BackgroundDesertScene3.Scale = 2f;
            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1f;
            ControllerButtons.LoadContent(content, "ControllerButtons2");

            ChapterName = new Sprite();
            ChapterName.Scale = 1f;
            ChapterName.LoadContent(content, "ChapterNames");
            // Centres the chapter-name strip horizontally by the whole texture width; vertically
            // it uses (vp.Height - 100) / 2, for example 310 on a 720-pixel viewport, which
            // matches the 100-pixel-tall strip Draw cuts from the texture.
            ChapterName.Position = new Vector2((vp.Width - ChapterName.mSpriteTexture.Width) / 2, (vp.Height - HIT_FACILITY) / 2);
            #endregion

            currentGameState = GameState.MissionInProgress;

            #region Insert bullets for the terrorists, before load content is called

            // Each terrorist gets a single bullet in its list; the firing routines launch it only
            // when it is not visible and the respawn countdown has reached zero.
            Fireball fireBallObjectForTerror1 = new Fireball();
            fireBallObjectForTerror1.LoadContent(content, "Bullets");
            terror1Bullets.Add(fireBallObjectForTerror1);

            Fireball fireBallObjectForTerror2 = new Fireball();
            fireBallObjectForTerror2.LoadContent(content, "Bullets");
            terror2Bullets.Add(fireBallObjectForTerror2);
            #endregion

            // Resets elapsed time after the loading work so the first Update does not try to catch
            // up on the time spent loading.
            ScreenManager.Game.ResetElapsedTime();

            #region Load the Secondary CPU content and objects

            spriteBatch = ScreenManager.SpriteBatch;

            grenade = new Fireball();
            grenade.LoadContent(content, "grenade");

            healthBar = content.Load<Texture2D>("HealthBar");

            Agent_One.LoadContent(content, "AgentWithinCrosshair");
            Agent_One.Scale = 1f;
            // The agent starts 120 pixels inside the TitleSafeArea left edge and 100 below its
            // top, and has to walk up to X 300 before right-scrolling begins.
            Agent_One.Position = new Vector2(vp.TitleSafeArea.Left + 120, (vp.TitleSafeArea.Y + HIT_FACILITY));
            // Rotation pivot at the texture centre, used when drawing both the agent and its
            // crosshair.
            agentOrigin = new Vector2(Agent_One.mSpriteTexture.Width / 2, Agent_One.mSpriteTexture.Height / 2);

            Agent1Crosshair = new Sprite();
            Agent1Crosshair.LoadContent(content, "CrosshairAgentOne");

            // The nozzle is taken 32 pixels right of the agent centre; only the difference is
            // kept, so it stays valid however the agent moves.
            Vector2 nozzlePosition = Agent_One.Position + new Vector2(32f, 0);
            diffBetweenNozzleAgent.X = nozzlePosition.X - Agent_One.Position.X;
            diffBetweenNozzleAgent.Y = nozzlePosition.Y - Agent_One.Position.Y;

            // AlterEgo is never drawn; it is a second copy of the agent in its normal posture that
            // serves as the collision shape, and its pixels are read next.
            AlterEgo.LoadContent(content, "AgentNormalPosture");
            AlterEgo.Scale = 1f;
            AlterEgo.Position = new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Top);
            alterEgoOrigin = new Vector2(AlterEgo.mSpriteTexture.Width / 2, AlterEgo.mSpriteTexture.Height / 2);

            agentOneTextureData = new Color[AlterEgo.mSpriteTexture.Width * AlterEgo.mSpriteTexture.Height];
            AlterEgo.mSpriteTexture.GetData(agentOneTextureData);

            Sandbags1.LoadContent(content, "Sandbags");
            Sandbags1.Position = new Vector2(vp.TitleSafeArea.X + HIT_TERROR, vp.TitleSafeArea.Y + HIT_TERROR);
            Sandbags1.Scale = 1f;
            // Centre origin; Update builds the sandbag transform from it, so the collision
            // rectangle is centred on Position.
            Sandbags1.Origin = new Vector2(Sandbags1.mSpriteTexture.Width / 2, Sandbags1.mSpriteTexture.Height / 2);

            // Read once from Sandbags1; the pixel tests against both sandbag sprites use this
            // array.
            sandbagTextureData = new Color[Sandbags1.mSpriteTexture.Width * Sandbags1.mSpriteTexture.Height];
            Sandbags1.mSpriteTexture.GetData(sandbagTextureData);

            Sandbags2.LoadContent(content, "SandBags");
            // The second sandbag lands at a random X from 200 to 2200 pixels right of the
            // TitleSafeArea left edge and a random Y from 0 to the TitleSafeArea bottom, so it may
            // start far off screen and scroll in.
            Sandbags2.Position = new Vector2(vp.TitleSafeArea.X + HIT_TERROR + 2000f * (float)random.NextDouble(), vp.TitleSafeArea.Bottom * (float)random.NextDouble());
            Sandbags2.Scale = 1f;
            Sandbags2.Origin = new Vector2(Sandbags2.mSpriteTexture.Width / 2, Sandbags2.mSpriteTexture.Height / 2);

            BustedLogo.LoadContent(content, "Busted");
            // Centred from the unscaled texture size before the 1.3 scale is applied.
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2, (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);
            BustedLogo.Scale = 1.3f;

            Terror1.LoadContent(content, "Terror1");
            Terror1.Scale = 1f;
            // Terror1 starts between one and two viewport widths to the right, so it enters the
            // view only by scrolling or by its own placement after respawn.
            float terror1Left = vp.Width + vp.Width * (float)random.NextDouble();
            float terror1Bottom = vp.TitleSafeArea.Bottom * (float)random.NextDouble();
            Terror1.Position = new Vector2(terror1Left, terror1Bottom);
            // Right-edge, half-height pivot; drawing and the collision matrix in
            // UpdateAgentOneFiring both rotate the sprite about it with terrorOneAngle.
            terror1Origin = new Vector2(Terror1.mSpriteTexture.Width, (Terror1.mSpriteTexture.Height / 2));

            Terror2.LoadContent(content, "Terror2");
            Terror2.Scale = 1f;
            terror1Left = vp.Width + vp.Width * (float)random.NextDouble();
            terror1Bottom = vp.TitleSafeArea.Bottom * (float)random.NextDouble();
            // Terror2 draws its own random values in the same ranges: X from vp.Width to twice
            // that, Y from 0 to the TitleSafeArea bottom.
            Terror2.Position = new Vector2(vp.Width + vp.Width * (float)random.NextDouble(), vp.TitleSafeArea.Bottom * (float)random.NextDouble());
            terror2Origin = new Vector2(Terror2.mSpriteTexture.Width, (Terror2.mSpriteTexture.Height / 2));

            EnemyGrenade.LoadContent(content, "Grenade");
            // Update moves the enemy grenade to the TitleSafeArea bottom-right corner each time
            // one is launched, and Draw shows it only while one is in flight, so this start point
            // is always replaced before it is seen.
            EnemyGrenade.Position.X = 300;
            EnemyGrenade.Position.Y = 300;

            Explosion.LoadContent(content, "GrenadeExplosion");
            Explosion.Scale = 1f;

            EnemyGrenadeExplosion.LoadContent(content, "GrenadeExplosion");
            EnemyGrenadeExplosion.Scale = 1f;

            // Both explosion sprites load the same asset, but only the enemy blast is pixel-tested
            // against the agent, using the pixels read here.
            grenadeExplosionTextureData = new Color[EnemyGrenadeExplosion.mSpriteTexture.Width * EnemyGrenadeExplosion.mSpriteTexture.Height];
            EnemyGrenadeExplosion.mSpriteTexture.GetData(grenadeExplosionTextureData);
            #endregion

            BackgroundDesertScene1.LoadContent(content, "Desert1");
            BackgroundDesertScene1.Position = new Vector2(0f, 0f);

            BackgroundDesertScene2.LoadContent(content, "Desert1");
            // Each tile starts at the right edge of the previous one; the wrap code in Update
            // keeps this chain as tiles leave on the left.
            BackgroundDesertScene2.Position = new Vector2(BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width, 0f);

            BackgroundDesertScene3.LoadContent(content, "Desert1");
            BackgroundDesertScene3.Position = new Vector2(BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width, 0f);
            
            spriteFont = content.Load<SpriteFont>("Arial");

            EnemyGhostCrossHair.LoadContent(content, "CrossHair");

            #region Choice of Gun Sprite

            AgentsGun = new Sprite();
            AgentsGun.Scale = 0.5f;
            // Gun icon sits 30 pixels in from the left and 45 above the TitleSafeArea bottom; Draw
            // raises it further by controllerButtonsYOffset.
            AgentsGun.Position = new Vector2(vp.TitleSafeArea.Left + 30, vp.TitleSafeArea.Bottom - 35 - 10);

            // The selected gun type picks the icon, and any type other than MachineGun or LongShot
            // falls back to MachineGun1; the same type decides in UpdateAgentOneFiring whether
            // holding the trigger fires repeatedly.
            if (ScreenManager.SelectedGun.Equals(ScreenManager.GunType.MachineGun))
                AgentsGun.LoadContent(content, "MachineGun3");
            else if (ScreenManager.SelectedGun.Equals(ScreenManager.GunType.LongShot))
            {
                AgentsGun.LoadContent(content, "MachineGun2");
                AgentsGun.Scale = 0.45f;
            }
            else
                AgentsGun.LoadContent(content, "MachineGun1");

            gunLogoWidth = AgentsGun.mSpriteTexture.Width / 2;

            #endregion


            #region Initialise Mobility Meters
            MobilityMeter = new Sprite();
            MobilityMeter.Scale = 0.5f;
            MobilityMeter.LoadContent(content, "MobilityMeter");
            MobilityMeter.Position = new Vector2((vp.TitleSafeArea.Width - MobilityMeter.mSpriteTexture.Width) / 2,vp.TitleSafeArea.Top);
            TopRightGuage_XPosition = vp.TitleSafeArea.Right - healthBar.Width / 2;
            TopRightGuagePrompt_XPosition = TopRightGuage_XPosition - 60;
            #endregion


                // Builds the enemy-grenade thresholds for the current difficulty, so
                // ScreenManager.MissionLevel must already be set when this screen loads.
                getOzGrenadeThrowPositions();


            #region Initialize Options Meter

            AccuracyMeter = new Sprite();
            AccuracyMeter.Scale = 1f;
            AccuracyMeter.LoadContent(content, "AccuracyMeter");
            AccuracyMeter.Position = new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 35 - 45);

            // The gamer picture is used only when the controlling player is signed in; Draw
            // repeats the same check before touching Agent1Thumbnail, which is not created
            // otherwise.
            if (Gamer.SignedInGamers[controllingPlayer] != null)
            {
                GamerProfile gm = Gamer.SignedInGamers[controllingPlayer].GetProfile();

                Agent1Thumbnail = new Sprite();
                Agent1Thumbnail.Scale = 0.35f;
                Agent1Thumbnail.mSpriteTexture = gm.GamerPicture;
                Agent1Thumbnail.Position = new Vector2(AccuracyMeter.Position.X + 3, AccuracyMeter.Position.Y + 60);
            }

            GrenadeLogo = new Sprite();
            GrenadeLogo.Scale = 1f;
            GrenadeLogo.LoadContent(content, "GrenadeLogo");
            GrenadeLogo.Position = new Vector2(vp.TitleSafeArea.Left + 35, AgentsGun.Position.Y - 25);

            CountersBackground = new Sprite();
            CountersBackground.Scale = 1f;
            CountersBackground.LoadContent(content, "CountersBackground");
            CountersBackground.Position = new Vector2(vp.TitleSafeArea.Left + 30, AccuracyMeter.Position.Y);

            AgentSliderBase = new Sprite();
            AgentSliderBase.Scale = 1f;
            AgentSliderBase.LoadContent(content, "SliderBase");
            AgentSliderBase.Position = new Vector2((vp.Width - AgentSliderBase.mSpriteTexture.Width) / 2, vp.TitleSafeArea.Top + 8);

            AgentSlider = new Sprite();
            AgentSlider.Scale = 1f;
            AgentSlider.LoadContent(content, "AgentSlider");
            AgentSlider.Origin = new Vector2(AgentSlider.mSpriteTexture.Width / 2, AgentSlider.mSpriteTexture.Height / 2);
            AgentSlider.Position = new Vector2(vp.TitleSafeArea.Left, AgentSliderBase.Position.Y);

            #endregion

            BulletForTexture = new Fireball();
            BulletForTexture.LoadContent(content, "Bullets");

            bulletTextureData = new Color[BulletForTexture.mSpriteTexture.Width * BulletForTexture.mSpriteTexture.Height];
            BulletForTexture.mSpriteTexture.GetData(bulletTextureData);

            AudioManager.PlayMusic(ScreenManager, "Action1");

            // Sets the presence of every signed-in gamer, not only the controlling one, to Stage
            // mode with the value shown.
            foreach (SignedInGamer sg in Gamer.SignedInGamers)
            {
                sg.Presence.PresenceMode = GamerPresenceMode.Stage;
                sg.Presence.PresenceValue = 6;
            }

            agentXClampValue = vp.TitleSafeArea.Left + 25;

            #region Insert bullets for player, before load content is called

            // Five pooled agent bullets, each given ScreenManager.BulletLife as its lifetime here;
            // ShootBullet does not set the lifetime again when it relaunches them.
            Fireball fireBallObject1 = new Fireball();
            fireBallObject1.LoadContent(content, "Bullets");
            fireBallObject1._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(fireBallObject1);


            Fireball fireBallObject2 = new Fireball();
            fireBallObject2.LoadContent(content, "Bullets");
            fireBallObject2._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(fireBallObject2);


            Fireball fireBallObject3 = new Fireball();
            fireBallObject3.LoadContent(content, "Bullets");
            fireBallObject3._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(fireBallObject3);

            Fireball fireBallObject4 = new Fireball();
            fireBallObject4.LoadContent(content, "Bullets");
            fireBallObject4._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(fireBallObject4);

            Fireball fireBallObject5 = new Fireball();
            fireBallObject5.LoadContent(content, "Bullets");
            fireBallObject5._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(fireBallObject5);

            #endregion
        }



        /// <summary>
        /// Fills activateGrAtPositions with one random progress threshold per band for the
        /// difficulty. Random.Next excludes its upper bound, so Easy gives five values in 1-7,
        /// 8-15, 16-23, 24-31 and 32-34, Medium five in 1-6 up to 30-34, and Hard six in 1-5 up to
        /// 30-34. The bands do not overlap, so the list is strictly ascending, as Update expects.
        /// Any other level leaves the list empty and no enemy grenade is thrown.
        /// </summary>
        void getOzGrenadeThrowPositions()
        {
            // Cleared first so a restart does not append to thresholds left from the previous
            // attempt.
            activateGrAtPositions.Clear();
            if (ScreenManager.MissionLevel.Equals(ScreenManager.MissionLevels.Easy))
            {
                activateGrAtPositions.Add(new Random().Next(1, 8));
                activateGrAtPositions.Add(new Random().Next(8, 16));
                activateGrAtPositions.Add(new Random().Next(16, 24));
                activateGrAtPositions.Add(new Random().Next(24, 32));
                activateGrAtPositions.Add(new Random().Next(32, 35));
            }

            else if (ScreenManager.MissionLevel.Equals(ScreenManager.MissionLevels.Medium))
            {
                activateGrAtPositions.Add(new Random().Next(1, 7));
                activateGrAtPositions.Add(new Random().Next(7, 14));
                activateGrAtPositions.Add(new Random().Next(14, 22));
                activateGrAtPositions.Add(new Random().Next(22, 30));
                activateGrAtPositions.Add(new Random().Next(30, 35));
            }

            else if (ScreenManager.MissionLevel.Equals(ScreenManager.MissionLevels.Hard))
            {
                activateGrAtPositions.Add(new Random().Next(1, 6));
                activateGrAtPositions.Add(new Random().Next(6, 12));
                activateGrAtPositions.Add(new Random().Next(12, 18));
                activateGrAtPositions.Add(new Random().Next(18, 24));
                activateGrAtPositions.Add(new Random().Next(24, 30));
                activateGrAtPositions.Add(new Random().Next(30, 35));
            }

        }

        public override void UnloadContent()
        {
            // Particle components go before the content is unloaded;
            // GameComponentCollection.Remove returns false for a component an earlier exit path
            // already removed, so a second call changes nothing.
            removeParticleSystemComponents();
            content.Unload();
        }

        #region Confirmation menu to abort mission halfway

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmAbortMessageBoxAccepted(object sender, EventArgs e)
        {
            // Trial-mode sessions skip the profile update; the stage statistics are cleared in
            // both cases.
            if (!Guide.IsTrialMode)
            {
                // Update the User Profile
                ScreenManager.UpdateProfile(ScreenManager.MissionStatus.MissionAborted);
            }

            ScreenManager.ClearCurrentStageStatistics();
            resetControllerVibration();
            removeParticleSystemComponents();
            // The stage music is paused before the loading screen returns to the main menu.
            AudioManager.Action1Music.Pause();

            LoadingScreen.Load(ScreenManager, false, new MainMenu());
        }
        #endregion



        #region Event handler for when the user refuses to abort the mission
        void ConfirmMessageBoxCancelled(object sender, EventArgs e)
        {
            // Closes only the message box; the stage stays in OverAndOut, waiting for Y or X
            // again.
            ScreenManager.RemoveScreen(confirmAbortMessageBox);
        }
        #endregion


        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Gradually fade in or out depending on whether we are covered by the pause screen.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


            // While inactive, only the paused case does work: the pad is read and stored as
            // previous, so a button held while unpausing is not taken as a new press; otherwise
            // Update does nothing while covered.
            if (!IsActive)
            {
                // If the game is paused, return.
                if (isGamePaused)
                {
                    player1GamePadState = GamePad.GetState(controllingPlayer);
                    player1PreviousGamePadState = player1GamePadState;
                    return;
                }
            }
            else if (IsActive)
            {
                #region Loading while IsActive

                newKeyBoardState = Keyboard.GetState();
                player1GamePadState = GamePad.GetState(controllingPlayer);

                // Busted state: only restart (Y) and abort (X) are handled, each on a fresh press
                // from pad or keyboard, and the rest of the frame is skipped so the world stays
                // frozen.
                if (currentGameState.Equals(GameState.OverAndOut))
                {
                    if ((player1GamePadState.IsButtonDown(Buttons.Y) &&
                        player1PreviousGamePadState.IsButtonUp(Buttons.Y)) ||
                        (newKeyBoardState.IsKeyDown(Keys.Y) &&
                        previousKeyboardState.IsKeyUp(Keys.Y)))
                    {
                        restartGame();
                    }
                    else if ((player1GamePadState.IsButtonDown(Buttons.X) &&
                             player1PreviousGamePadState.IsButtonUp(Buttons.X)) ||
                             (newKeyBoardState.IsKeyDown(Keys.X) &&
                             previousKeyboardState.IsKeyUp(Keys.X)))
                    {
                        AudioManager.PlaySound(ScreenManager, "Error");
                        // The box raises Accepted or Cancelled, wired to the abort and dismiss
                        // handlers; rumble is stopped first because its countdown does not run
                        // while this screen is covered.
                        confirmAbortMessageBox = new MessageBoxScreen("Are you sure you want to abort this mission?");
                        confirmAbortMessageBox.Accepted += ConfirmAbortMessageBoxAccepted;
                        confirmAbortMessageBox.Cancelled += ConfirmMessageBoxCancelled;

                        resetControllerVibration();
                        ScreenManager.AddScreen(confirmAbortMessageBox);
                    }

                    if (isControllerVibrating)
                        resetControllerVibration();

                    // Previous states are stored on this early-return path too; otherwise the next
                    // frame would take a held button as a fresh press.
                    previousKeyboardState = newKeyBoardState;
                    player1PreviousGamePadState = player1GamePadState;

                    return;

                }




                // After the hand-off to the next screen nothing more is updated here.
                if (currentGameState.Equals(GameState.MissionAccomplished))
                {
                    return;
                }


                // If the controlling profile signs out, the stage is abandoned: rumble and
                // particle components are cleared, ThrownoutBecauseOfSignOut is set and the main
                // menu is loaded.
                if (Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]] == null)
                {

                    resetControllerVibration();
                    removeParticleSystemComponents();
                    ScreenManager.ThrownoutBecauseOfSignOut = true;
                    AudioManager.Action1Music.Pause();
                    LoadingScreen.Load(ScreenManager, false, new MainMenu());
                    return;
                }



                // Opens the pause menu with ThrownoutBecauseOfControllerDisconnect set and ends
                // the frame, so no input from a missing pad is processed.
                if (player1GamePadState.IsConnected == false)         // The controller has been disconnected. Check for this during either mode
                {
                    isGamePaused = true;
                    resetControllerVibration();
                    ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;
                    ScreenManager.AddScreen(new PauseMenu());
                    return;

                }



                // Rumble lasts 10 Update frames: the counter drops once per frame while vibrating,
                // and at zero resetControllerVibration stops the motors and restores 10.
                if (isControllerVibrating)
                {
                    vibrationCounter--;
                    if (vibrationCounter.Equals(0))
                    {
                        resetControllerVibration();
                    }
                }



                // Sandbag transforms and rectangles are rebuilt before any test this frame because
                // goNoGoDecision and all three firing routines read them; they use the positions
                // from before this frame's scroll.
                sandbagTransform = Matrix.CreateTranslation(new Vector3(-Sandbags1.Origin, 0.0f)) * Matrix.CreateTranslation(new Vector3(Sandbags1.Position, 0.0f));
                sandbagRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, Sandbags1.mSpriteTexture.Width, Sandbags1.mSpriteTexture.Height), sandbagTransform);

                sandbag2Transform = Matrix.CreateTranslation(new Vector3(-Sandbags2.Origin, 0.0f)) * Matrix.CreateTranslation(new Vector3(Sandbags2.Position, 0.0f));
                sandbag2Rectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, Sandbags2.mSpriteTexture.Width, Sandbags2.mSpriteTexture.Height), sandbag2Transform);


                // Reload Time for the gun
                if (reloadTime > 0)
                    reloadTime--;


                // Restore mobility gradually
                if (mobilityBarStrength < mobilityBarMaxStrength)
                {
                    // One point is regained only when more than one whole second has passed since
                    // the last change: with the counter at 10, 11.9 seconds gives (int)1.9 = 1 and
                    // no gain, while 12.0 seconds gives 2 and a gain.
                    if (((int)(gameTime.TotalGameTime.TotalSeconds - mobilityElapsedCounter)) > 1)
                    {
                        mobilityBarStrength++;
                        mobilityElapsedCounter = (int)gameTime.TotalGameTime.TotalSeconds;
                    }
                }


                // if entering the first time, display the chapter name
                if (!timeToRemoveChapterName)
                {
                    // An entryTime of 0 marks the timer as unstarted; entering during the game's
                    // first second leaves it at 0, so the display is then timed from zero.
                    if (entryTime.Equals(0))
                        entryTime = (int)gameTime.TotalGameTime.TotalSeconds;

                    elapsedSeconds2 = (int)gameTime.TotalGameTime.TotalSeconds;
                    if ((elapsedSeconds2 - entryTime) > ScreenManager.ChapterNameDisplayTime)
                        timeToRemoveChapterName = true;
                }
                // Slider X is the base X plus the base width scaled by progress over 35; for
                // example, a 350-pixel base at progress 17.5 puts the slider 175 pixels in.
                AgentSlider.Position.X = AgentSliderBase.Position.X + ((AgentSliderBase.mSpriteTexture.Width * currentGamePosition) / 35.0f);



                // Scrolling: at or past X 300 with right held, the scene and the agent shift by
                // the previous frame's positionVector.X, which is -4.5 for the stick fully right,
                // and the left-stick move later this frame carries the agent 4.5 back, so the
                // agent holds its place while the scene moves left. Each scrolling frame adds 0.01
                // progress.
                if (Agent_One.Position.X >= SCROLL_STARTPOSITION_X)
                {
                    if ((player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight)) || (newKeyBoardState.IsKeyDown(Keys.Right)))
                    {
                        // The shift is allowed only if the agent's hit box at the shifted point
                        // does not touch a sandbag; goNoGoDecision also moves AlterEgo there.
                        if (goNoGoDecision(new Vector2(Agent_One.Position.X + positionVector.X,
                                                       Agent_One.Position.Y + positionVector.Y), gameTime))
                        {
                            BackgroundDesertScene1.Position = BackgroundDesertScene1.Position + new Vector2(positionVector.X, 0f);

                            BackgroundDesertScene2.Position = BackgroundDesertScene2.Position + new Vector2(positionVector.X, 0f);

                            BackgroundDesertScene3.Position = BackgroundDesertScene3.Position + new Vector2(positionVector.X, 0f);

                            // The shared explosion point is moved with the scene like every other
                            // world object.
                            CommonVariables.ExplosionPosition += new Vector2(positionVector.X, 0f);


                            // Hidden terrorists are not shifted, since they receive a fresh
                            // position when they are respawned later this frame.
                            if (Terror1.Visible)
                                Terror1.Position = Terror1.Position + new Vector2(positionVector.X, 0f);

                            if (Terror2.Visible)
                                Terror2.Position = Terror2.Position + new Vector2(positionVector.X, 0f);


                            Sandbags1.Position = Sandbags1.Position + new Vector2(positionVector.X, 0f);
                            Sandbags2.Position = Sandbags2.Position + new Vector2(positionVector.X, 0f);


                            Agent_One.Position = Agent_One.Position + new Vector2(positionVector.X, 0f);
                            currentGamePosition = currentGamePosition + 0.01f;
                        }
                    }
                }


                // Tile wrap: a tile that has moved wholly off the left edge is placed after the
                // tile before it in the chain (1 after 3, 2 after 1, 3 after 2); only one tile is
                // wrapped per frame.
                if (!positionVector.X.Equals(0f))
                {
                    if (BackgroundDesertScene1.Position.X < -BackgroundDesertScene1.Size.Width)
                        BackgroundDesertScene1.Position.X = BackgroundDesertScene3.Position.X + BackgroundDesertScene3.Size.Width;
                    else if (BackgroundDesertScene2.Position.X < -BackgroundDesertScene2.Size.Width)
                        BackgroundDesertScene2.Position.X = BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width;
                    else if (BackgroundDesertScene3.Position.X < -BackgroundDesertScene3.Size.Width)
                        BackgroundDesertScene3.Position.X = BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width;

                }

                Sandbags1.Update(gameTime, Vector2.Zero, Vector2.Zero);
                Sandbags2.Update(gameTime, Vector2.Zero, Vector2.Zero);

                Agent_One.Update(gameTime, Vector2.Zero, Vector2.Zero);
                AlterEgo.Update(gameTime, Vector2.Zero, Vector2.Zero);

                Terror1.Update(gameTime, Vector2.Zero, Vector2.Zero);
                Terror2.Update(gameTime, Vector2.Zero, Vector2.Zero);

                // A sandbag 100 pixels past the left edge reappears one to two viewport widths to
                // the right at a random height; only one sandbag is moved per frame.
                if (Sandbags1.Position.X < -100)
                {
                    Sandbags1.Position = new Vector2(vp.Width + vp.Width * (float)new Random().NextDouble(),
                        vp.TitleSafeArea.Bottom * (float)new Random().NextDouble());
                }
                else if (Sandbags2.Position.X < -100)
                {
                    Sandbags2.Position = new Vector2(vp.Width + vp.Width * (float)new Random().NextDouble(),
                        vp.TitleSafeArea.Bottom * (float)new Random().NextDouble());
                }


                // The step is cleared before the stick is read, so it stays zero for this frame
                // and the next frame's scroll unless a stick move is accepted.
                positionVector = new Vector2(0f, 0f);

                if ((player1GamePadState.ThumbSticks.Left.Y != 0f) || (player1GamePadState.ThumbSticks.Left.X != 0f))
                {
                    // Turns the stick into a unit vector mirrored in X: Atan2(y, -x) gives the
                    // direction (-x, y) normalised, and the position is reduced by the step, so
                    // stick right (1, 0) gives a step of (-4.5, 0) and moves the agent 4.5 pixels
                    // right, while stick up moves it up the screen.
                    float leftAngle = (float)Math.Atan2(player1GamePadState.ThumbSticks.Left.Y, -player1GamePadState.ThumbSticks.Left.X);
                    agentMoveDirection = new Vector2((float)Math.Cos(leftAngle),
                                                     (float)Math.Sin(leftAngle));

                    // Save away the current angle
                    float tempAngle = agentOneAngle;

                    // Facing follows the move direction; Atan2(-y, x) flips Y into screen space,
                    // so stick up gives -π/2 and a shot along (cos, sin) travels up. A right-stick
                    // input later in the frame overrides it.
                    agentOneAngle = (float)Math.Atan2(-player1GamePadState.ThumbSticks.Left.Y, player1GamePadState.ThumbSticks.Left.X);

                    positionVector = agentMoveSpeed * agentMoveDirection;


                    // The new position is tested with the new angle; if a sandbag blocks it, the
                    // rotation is undone and positionVector is zeroed so the next frame does not
                    // scroll.
                    if (goNoGoDecision(Agent_One.Position - positionVector, gameTime))
                    {
                        Agent_One.Position -= positionVector;

                        // Clamps keep the agent between agentXClampValue and the viewport's right
                        // edge, and inside the TitleSafeArea vertically.
                        Agent_One.Position.X = MathHelper.Clamp(Agent_One.Position.X, agentXClampValue, vp.Width);
                        Agent_One.Position.Y = MathHelper.Clamp(Agent_One.Position.Y, vp.TitleSafeArea.Top, vp.TitleSafeArea.Bottom);

                        Agent_One.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    }
                    else
                    {
                        // Revert to the previous angle, since the movement can't take place
                        agentOneAngle = tempAngle;
                        positionVector = new Vector2(0f, 0f);
                    }
                }

                #region Do the movement based on the Right Thumb stick

                if ((player1GamePadState.ThumbSticks.Right.Y != 0f) || (player1GamePadState.ThumbSticks.Right.X != 0f))
                { 
                    // Save away the current angle
                    float tempAngle = agentOneAngle;

                    // The right stick only turns the agent; the turn is undone if the rotated hit
                    // box at the tested point would overlap a sandbag.
                    agentOneAngle = (float)Math.Atan2(-player1GamePadState.ThumbSticks.Right.Y, player1GamePadState.ThumbSticks.Right.X);

                    if (!goNoGoDecision(new Vector2(Agent_One.Position.X + positionVector.X,
                                                    Agent_One.Position.Y + positionVector.Y), gameTime))
                    {
                        // Revert to the previous angle, since the movement can't take place
                        agentOneAngle = tempAngle;
                    }
                }
                #endregion

                #region Perform the grenade movement
                if (!grenadeDropped)
                {
                         // A throw needs the right shoulder or Space, no explosion still showing,
                         // and at least one grenade in hand.
                         if ((holdExplosion <= 0) && ((player1GamePadState.IsButtonDown(Buttons.RightShoulder)) || (newKeyBoardState.IsKeyDown(Keys.Space))))
                        {
                            if (!GrenadesInHand.Equals(0))
                            {
                                // Holding the button throws only once per flight, because
                                // grenadeDropped stays true until the grenade lands.
                                grenadeDropped = true;
                            --GrenadesInHand;


                            Vector2 angleForThisBullet = new Vector2((float)Math.Cos(agentOneAngle), (float)Math.Sin(agentOneAngle));
                            // The grenade gets a lifetime of 500 and is launched from the agent
                            // centre along the aim vector at grenadeSpeed.
                            grenade._fireBall_Life = 1 * 500;
                            grenade.Fire(Agent_One.Position, grenadeSpeed, angleForThisBullet);
                            }
                        }
                         else if (holdExplosion > 0)
                         {
                             // Runs while the agent's explosion is showing; holdExplosion itself
                             // is counted down in Draw.
                             Explosion.Update(gameTime, Vector2.Zero, Vector2.Zero);

                             // Expert check, run once per explosion on the first frame after it
                             // lands: each terrorist whose rectangle meets the explosion is hidden
                             // and later respawned, and missing either one clears grenadeExpert.
                             // Grenade kills add nothing to Agent1Kills or the stage statistics.
                             if (verifyingWhetherGrenadeExpert)
                             {
                                 bool killedBothInSingleBurst = true;

                                 if (Explosion.Size.Intersects(Terror1.Size))
                                 {
                                     Terror1.Visible = false;
                                 }
                                 else
                                 {
                                     killedBothInSingleBurst = false;
                                 }

                                 if (Explosion.Size.Intersects(Terror2.Size))
                                 {
                                     Terror2.Visible = false;
                                 }
                                 else
                                 {
                                     killedBothInSingleBurst = false;
                                 }

                                 if (killedBothInSingleBurst == false)
                                     grenadeExpert = false;

                                 verifyingWhetherGrenadeExpert = false;
                             }
                         }

                }
                else
                {
                    // Grenade in flight: once its update leaves it invisible, it counts as landed
                    // and explodes where it stopped.
                    grenade.Update(gameTime);
                    if (!grenade.Visible)
                    {
                        AudioManager.PlaySound(ScreenManager, "explosion2");
                        grenadeDropped = false;
                        holdExplosion = 15;
                        // The explosion sprite is placed 200 pixels up and left of the grenade,
                        // and particles at that point plus (215, 200); a grenade at (600, 300)
                        // gives the sprite (400, 100) and particles at (615, 300).
                        Explosion.Position = new Vector2(grenade.Position.X - 200f, grenade.Position.Y - 200f);
                        explosionPosition = Explosion.Position + new Vector2(215f, 200f);
                        UpdateExplosions(explosionPosition);
                        verifyingWhetherGrenadeExpert = true;
                    }
                } 
                #endregion

                // Enemy grenade flight: it homes on the ghost crosshair, which was left at the
                // agent's position at launch, and explodes when their rectangles meet.
                if (enemyGrenadeDropped)
                {
                    EnemyGrenade.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    EnemyGhostCrossHair.Update(gameTime, Vector2.Zero, Vector2.Zero);

                    if (EnemyGrenade.Size.Intersects(EnemyGhostCrossHair.Size))
                    {
                        AudioManager.PlaySound(ScreenManager, "explosion2");
                        enemyGrenadeDropped = false;
                        enemyGrenadeHoldExplosion = 15;
                        EnemyGrenadeExplosion.Position = new Vector2(EnemyGrenade.Position.X - 200f, EnemyGrenade.Position.Y - 200f);

                        explosionPosition = EnemyGrenadeExplosion.Position + new Vector2(215f, 200f);
                        UpdateExplosions(explosionPosition);

                        // Check whether the agent's dimension intersects the dimension of the enemy grenade, after explosion
                        EnemyGrenadeExplosion.Update(gameTime, Vector2.Zero, Vector2.Zero);
                        // Pixel test between the explosion, translated only, and the agent hit box
                        // with its centre pivot and current angle; a hit costs 3 mobility and 50
                        // health and can end the mission.
                        Matrix alterEgoMatrix = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                                Matrix.CreateRotationZ(agentOneAngle) *
                                Matrix.CreateTranslation(new Vector3(AlterEgo.Position, 0.0f));
                        Matrix explosionTransform = Matrix.CreateTranslation(new Vector3(EnemyGrenadeExplosion.Position, 0.0f));


                        if (HelperClass.IntersectPixels(explosionTransform, EnemyGrenadeExplosion.mSpriteTexture.Width, EnemyGrenadeExplosion.mSpriteTexture.Height, grenadeExplosionTextureData, alterEgoMatrix, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height, agentOneTextureData))
                        {
                            // Mobility can drop below 1 here, for example from 2 to -1; the clamp
                            // at the end of Update brings it back to 1.
                            mobilityBarStrength -= 3;
                            mobilityElapsedCounter = (int)gameTime.TotalGameTime.TotalSeconds;

                            agentOneHealthLevel -= (healthDecrement * 5);
                            if (agentOneHealthLevel <= healthBarAlertLevel)
                            {
                                healthBarColor = Color.Red;
                                // Busted: the counters move back up 35 pixels, and any grenade of
                                // the agent is cancelled so Draw shows neither its spin nor its
                                // explosion.
                                if (agentOneHealthLevel <= 0f)
                                {
                                    controllerButtonsYOffset = 35;
                                    AudioManager.PlaySound(ScreenManager, "Hurt");

                                    currentGameState = GameState.OverAndOut;
                                    grenadeDropped = false;
                                    holdExplosion = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Turns the grenade toward the crosshair at SpotlightTurnSpeed and moves
                        // it 6 pixels per Update along its heading.
                        enemyGrenadeAngle = HelperClass.TurnToFace(EnemyGrenade.Position, EnemyGhostCrossHair.Position, enemyGrenadeAngle, SpotlightTurnSpeed);
                        Vector2 directionVector = new Vector2((float)Math.Cos(enemyGrenadeAngle), (float)Math.Sin(enemyGrenadeAngle));
                        EnemyGrenade.Position = EnemyGrenade.Position + directionVector * 6f;
                    }
                }

                // A visible terrorist turns toward the agent until its X drops to -100, where it
                // is hidden; a hidden terrorist is respawned at once at X vp.Width plus 0 to 1000
                // and Y from the TitleSafeArea top to 100 above its bottom.
                if (Terror1.Visible)
                {
                    if (Terror1.Position.X > -100)
                    {
                        terrorOneAngle = HelperClass.TurnToFace(Terror1.Position, Agent_One.Position, terrorOneAngle, SpotlightTurnSpeed);
                    }
                    else
                    {
                        Terror1.Visible = false;
                    }

                    // Firing runs only while the terrorist is visible, so in the frame it respawns
                    // its bullet is neither advanced nor counted down.
                    updateTerrorOneFiring(gameTime);

                }
                else
                {
                    // Bring the terrorist back
                    Terror1.Position = new Vector2(vp.Width + TERROR_GAP * (float)random.NextDouble(),
                                         vp.TitleSafeArea.Top + ((vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - HIT_FACILITY) * (float)random.NextDouble()));
                    Terror1.Visible = true;
                }

                // Same handling for Terror2 with its own angle, bullet list and countdown.
                if (Terror2.Visible)
                {
                    if (Terror2.Position.X > -100)
                    {
                        terrorTwoAngle = HelperClass.TurnToFace(Terror2.Position, Agent_One.Position, terrorTwoAngle, SpotlightTurnSpeed);
                    }
                    else
                    {
                        Terror2.Visible = false;
                    }

                    updateTerrorTwoFiring(gameTime);

                }
                else if (!Terror2.Visible)
                {
                    // Bring the terrorist back
                    Terror2.Position = new Vector2(vp.Width + TERROR_GAP * (float)random.NextDouble(),
                                         vp.TitleSafeArea.Top + ((vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - HIT_FACILITY) * (float)random.NextDouble()));
                    Terror2.Visible = true;
                }


                // Agent bullets are resolved after the terrorists turn, so the hit tests use this
                // frame's terrorist positions and angles.
                UpdateAgentOneFiring(gameTime);

                // Keeps mobility within 1 to 5 after the hits above; the MobilityMeter row chosen
                // in Draw depends on that range.
                mobilityBarStrength = (int)MathHelper.Clamp((float)mobilityBarStrength, 1f, mobilityBarMaxStrength);

                // make current keyboard state as previous keyboard state.
                // Next time, when the fucntion is called, these will be used to make decisions        
                previousKeyboardState = newKeyBoardState;

                player1PreviousGamePadState = player1GamePadState;


                // An enemy grenade is launched when the whole part of progress reaches the first
                // threshold; removing the entry makes each threshold fire once, in order.
                if ((activateGrAtPositions.Count > 0) && ((int)currentGamePosition >= activateGrAtPositions[0]))
                {
                    activateGrAtPositions.RemoveAt(0);
                    enemyGrenadeDropped = true;
                    EnemyGrenade.Position = new Vector2(vp.TitleSafeArea.Right, vp.TitleSafeArea.Bottom);
                    EnemyGhostCrossHair.Position = Agent_One.Position;
                }

                // Progress whose whole part passes 35 completes the stage; moveOnToNextScreen
                // loads the next screen, and the MissionAccomplished check keeps later Updates
                // idle.
                if ((int)currentGamePosition > 35)
                {
                    currentGameState = GameState.MissionAccomplished;
                    moveOnToNextScreen();
                    return;
                }
                // Once progress passes the configured limit, the control prompts are hidden and,
                // unless busted, the counters drop back by 35 pixels.
                if ((int)currentGamePosition > ScreenManager.Stage4ControllerButtonHide)
                {
                    showControllerButtons = false;
                    if (!currentGameState.Equals(GameState.OverAndOut))
                        controllerButtonsYOffset = 0;
                }
            }

                #endregion
        }


        /// <summary>
        /// Returns whether the agent may stand at newPosition with the current agentOneAngle. It
        /// moves AlterEgo there, builds its transform (centre pivot, rotation, translation), then
        /// checks its rotated bounding rectangle against each sandbag rectangle and compares pixels
        /// on overlap. Only the first sandbag whose rectangle overlaps is pixel-tested. Callers set
        /// the candidate angle before calling and restore it on false; AlterEgo keeps the tested
        /// position either way.
        /// </summary>
        private bool goNoGoDecision(Vector2 newPosition, GameTime theGameTime)
        {
            bool statusFlag = true;
            // Set to the new position

            AlterEgo.Position = newPosition;

            // Calculate the new matrix for the transform based on the position and angle
            Matrix alterEgoMatrix = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                                    Matrix.CreateRotationZ(agentOneAngle) *
                                    Matrix.CreateTranslation(new Vector3(AlterEgo.Position, 0.0f));


            Rectangle alterEgoRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height), alterEgoMatrix);


            if (alterEgoRectangle.Intersects(sandbagRectangle))
            {
                if (HelperClass.IntersectPixels(alterEgoMatrix, AlterEgo.mSpriteTexture.Width,
                                                                AlterEgo.mSpriteTexture.Height, agentOneTextureData,
                                                                sandbagTransform, Sandbags1.mSpriteTexture.Width,
                                                                Sandbags1.mSpriteTexture.Height, sandbagTextureData))
                    statusFlag = false;
            }
            else if (alterEgoRectangle.Intersects(sandbag2Rectangle))
            {
                if (HelperClass.IntersectPixels(alterEgoMatrix, AlterEgo.mSpriteTexture.Width,
                                                                AlterEgo.mSpriteTexture.Height, agentOneTextureData,
                                                                sandbag2Transform, Sandbags2.mSpriteTexture.Width,
                                                                Sandbags2.mSpriteTexture.Height, sandbagTextureData))
                    statusFlag = false;
            }

	    return statusFlag;
        }

        /// <summary>
        /// Advances each visible agent bullet and stops it at the first thing it touches, checked
        /// in order: sandbags, Terror1, then Terror2, by rotated bounding rectangles only. A
        /// terrorist hit hides that terrorist, counts a kill and stage hits, plays a sound and adds
        /// fade-off particles; afterwards the trigger is read for a new shot.
        /// </summary>
        private void UpdateAgentOneFiring(GameTime theGameTime)
        {
            // Update agent's shooting bullets and check if they hit the terrorists
            // The followin loop will go through each bullet and handle its update.

            Matrix terror1Matrix = Matrix.CreateTranslation(new Vector3(-terror1Origin, 0.0f)) *
                                Matrix.CreateRotationZ(terrorOneAngle) *
                                Matrix.CreateTranslation(new Vector3(Terror1.Position, 0.0f));

            // Terrorist transforms use the right-edge pivot and current angle, so each bounding
            // rectangle follows the rotated sprite as Draw shows it.
            Rectangle terror1Rectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, Terror1.mSpriteTexture.Width, Terror1.mSpriteTexture.Height), terror1Matrix);



            Matrix terror2Matrix = Matrix.CreateTranslation(new Vector3(-terror2Origin, 0.0f)) *
                                   Matrix.CreateRotationZ(terrorTwoAngle) *
                                   Matrix.CreateTranslation(new Vector3(Terror2.Position, 0.0f));

            Rectangle terror2Rectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, Terror2.mSpriteTexture.Width, Terror2.mSpriteTexture.Height), terror2Matrix);


            foreach (Fireball fireball in agentOneBullets)
            {
                if (fireball.Visible)
                {
                    fireball.Update(theGameTime);

                    #region Check if it intersects the sand bags
                    if (fireball.Size.Intersects(sandbagRectangle) || fireball.Size.Intersects(sandbag2Rectangle))
                    {
                        fireball.Visible = false;
                        AudioManager.PlaySound(ScreenManager, "Explosion3");
                    }

                    #endregion


                    #region Check if the bullet hits terrorist 1
                    else if (fireball.Size.Intersects(terror1Rectangle))
                    { 
                        fireball.Visible = false;
                        Terror1.Visible = false;
                        ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget++;
                        AudioManager.PlaySound(ScreenManager, "Explosion");
                        Agent1Kills++;
                        fadeOffEffect.AddParticles(Terror1.Position);
                    }
                    #endregion

                    #region Check if the bullet hits target
                    else if (fireball.Size.Intersects(terror2Rectangle))
                    {
                        fireball.Visible = false;
                        Terror2.Visible = false;
                        ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget++;
                        AudioManager.PlaySound(ScreenManager, "Explosion");
                        Agent1Kills++;
                        fadeOffEffect.AddParticles(Terror2.Position);
                    }
                    #endregion
                }
            }

            // Check if Agent presses the right trigger
            if ((mobilityBarStrength >= 3) && (player1GamePadState.IsButtonDown(Buttons.RightTrigger)) && (BulletInventory > 0))
            {
                // Shooting needs mobility of 3 or more, the right trigger and bullets left, with
                // no keyboard key. MachineGun fires while the trigger is held, limited by
                // reloadTime to one shot per 10 Updates; the other guns fire once per fresh
                // trigger press.
                if (ScreenManager.SelectedGun.Equals(ScreenManager.GunType.MachineGun))
                {
                    if (reloadTime.Equals(0))
                    {
                        --BulletInventory;
                        ShootBullet(Agent_One, agentOneAngle);
                        AudioManager.PlaySound(ScreenManager, "GunFiringSound");
                        reloadTime = 10;
                        Agent1ShotsFired++;
                    }
                }
                else if (player1PreviousGamePadState.IsButtonUp(Buttons.RightTrigger))
                {
                    --BulletInventory;
                    ShootBullet(Agent_One, agentOneAngle);
                    AudioManager.PlaySound(ScreenManager, "GunFiringSound");
                    Agent1ShotsFired++;
                }
            }
        }

        /// <summary>
        /// Kills as a whole-number percentage of shots, truncated: 3 kills from 12 shots gives 300
        /// / 12 = 25. With no kills it returns 10; shotsFired is above zero whenever kills are,
        /// since kills come only from fired bullets and both are reset together.
        /// </summary>
        private int getHitPercentage(int shotsFired,int kills)
        {
            if (kills.Equals(0))
                return 10;

            return (kills*HIT_FACILITY)/shotsFired;
        }

        /// <summary>
        /// Advances Terror1's bullet and tests it against the sandbags, then against the agent: a
        /// rectangle check on AlterEgo's rotated bounds, then a pixel test with bulletTextureData.
        /// A hit plays a sound, may start rumble, counts in the stage statistics, costs 1 mobility
        /// and 10 health and may end the mission. An idle bullet counts down and is relaunched from
        /// the terrorist along its facing.
        /// </summary>
        private void updateTerrorOneFiring(GameTime theGameTime)
        {
            // Update Terrorist's missile firing bullets and check if they hit the agent
            // The followin loop will go through each terrorist missile and handle its update.



            Matrix alterEgoMatrix = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                                   Matrix.CreateRotationZ(agentOneAngle) *
                                   Matrix.CreateTranslation(new Vector3(AlterEgo.Position, 0.0f));


            Rectangle AlterEgoRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height), alterEgoMatrix);


            foreach (Fireball terrorBullet in terror1Bullets)
            {
                if (terrorBullet.Visible)
                {
                    terrorBullet.Update(theGameTime);

                    // The bullet transform is a translation only, so the pixel test ignores any
                    // rotation of the bullet.
                    Matrix missileMatrix = Matrix.CreateTranslation(new Vector3(terrorBullet.Position, 0.0f));


                    if (terrorBullet.Size.Intersects(sandbagRectangle) || terrorBullet.Size.Intersects(sandbag2Rectangle))
                    {
                        terrorBullet.Visible = false;
                    }

                    else if (terrorBullet.Size.Intersects(AlterEgoRectangle))
                    {
                        if (HelperClass.IntersectPixels(missileMatrix, terrorBullet.mSpriteTexture.Width,
                                                 terrorBullet.mSpriteTexture.Height, bulletTextureData, alterEgoMatrix,
                                                 AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height,
                                                 agentOneTextureData))
                        {
                            AudioManager.PlaySound(ScreenManager, "hithard");

                            // Rumble starts only when the session enables it; Update stops it
                            // after 10 frames.
                            if (ScreenManager.SessionParameters.gameVibrationEnabled == true)
                            {
                                isControllerVibrating = true;
                                GamePad.SetVibration(controllingPlayer, 1.0f, 1.0f);
                            }

                               
                                ScreenManager.CurrentStageStatistics._hitsTaken++;

                                mobilityBarStrength--;
                                
                               mobilityElapsedCounter = (int)theGameTime.TotalGameTime.TotalSeconds;
                                
                                agentOneHealthLevel -= healthDecrement;
                           

                          


                            // At 30 health or less the bar turns red; at 0 or less the state
                            // becomes OverAndOut, the counters move up 35 pixels and any agent
                            // grenade is cancelled.
                            if (agentOneHealthLevel <= healthBarAlertLevel)
                            {
                                healthBarColor = Color.Red;
                                if (agentOneHealthLevel <= 0f)
                                {
                                    controllerButtonsYOffset = 35;
                                    AudioManager.PlaySound(ScreenManager, "Hurt");
                                    currentGameState = GameState.OverAndOut;
                                    grenadeDropped = false;
                                    holdExplosion = 0;
                                }
                            }

                            terrorBullet.Visible = false;

                                    
                        }
                            
                            }
                }

                else if (terror1MissileRespawnInterval.Equals(0))
                {
                    // Relaunched with a lifetime of 700 along the current facing; the countdown is
                    // reloaded, so the next shot waits that many frames after this bullet
                    // disappears.
                    terrorBullet.Visible = true;
                    terrorBullet._fireBall_Life = 700;
                    Vector2 angleForThisBullet = new Vector2((float)Math.Cos(terrorOneAngle), (float)Math.Sin(terrorOneAngle));
                    terrorBullet.Fire(Terror1.Position, Terror_BulletFiringSpeed, angleForThisBullet);
                    terror1MissileRespawnInterval = (ScreenManager.GroundDefenceMissileRespawnInterval);
                }
                else
                    terror1MissileRespawnInterval = terror1MissileRespawnInterval.Equals(0) ? 0 : terror1MissileRespawnInterval - 1;
            }
        }

        /// <summary>
        /// Mirrors updateTerrorOneFiring for Terror2, its bullet list, angle and countdown; the one
        /// difference is that reaching zero health here plays no Hurt sound.
        /// </summary>
        private void updateTerrorTwoFiring(GameTime theGameTime)
        {
            // Update Terrorist's missile firing bullets and check if they hit the agent
            // The followin loop will go through each terrorist missile and handle its update.
            Matrix alterEgoMatrix = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                                   Matrix.CreateRotationZ(agentOneAngle) *
                                   Matrix.CreateTranslation(new Vector3(AlterEgo.Position, 0.0f));

            Rectangle AlterEgoRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height), alterEgoMatrix);


            foreach (Fireball terrorBullet in terror2Bullets)
            {
                if (terrorBullet.Visible)
                {
                    terrorBullet.Update(theGameTime);

                    Matrix missileMatrix = Matrix.CreateTranslation(new Vector3(terrorBullet.Position, 0.0f));


                    if (terrorBullet.Size.Intersects(sandbagRectangle) || terrorBullet.Size.Intersects(sandbag2Rectangle))
                    {
                        terrorBullet.Visible = false;
                    }

                    else if (terrorBullet.Size.Intersects(AlterEgoRectangle))
                    {
                        if (HelperClass.IntersectPixels(missileMatrix, terrorBullet.mSpriteTexture.Width,
                                                 terrorBullet.mSpriteTexture.Height, bulletTextureData, alterEgoMatrix,
                                                 AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height,
                                                 agentOneTextureData))
                        {
                            AudioManager.PlaySound(ScreenManager, "hithard");

                            if (ScreenManager.SessionParameters.gameVibrationEnabled == true)
                            {
                                isControllerVibrating = true;
                                GamePad.SetVibration(controllingPlayer, 1.0f, 1.0f);
                            }

                            ScreenManager.CurrentStageStatistics._hitsTaken++;

                            mobilityBarStrength--;
                            mobilityElapsedCounter = (int)theGameTime.TotalGameTime.TotalSeconds;

                            agentOneHealthLevel -= healthDecrement;
                            if (agentOneHealthLevel <= healthBarAlertLevel)
                            {
                                healthBarColor = Color.Red;
                                if (agentOneHealthLevel <= 0f)
                                {
                                    controllerButtonsYOffset = 35;
                                    currentGameState = GameState.OverAndOut;
                                    grenadeDropped = false;
                                    holdExplosion = 0;
                                }
                            }

                            terrorBullet.Visible = false;


                        }
                            
                            }
                }

                else if (terror2MissileRespawnInterval.Equals(0))
                {
                    terrorBullet.Visible = true;
                    terrorBullet._fireBall_Life = 700;
                    Vector2 angleForThisBullet = new Vector2((float)Math.Cos(terrorTwoAngle), (float)Math.Sin(terrorTwoAngle));
                    terrorBullet.Fire(Terror2.Position, Terror_BulletFiringSpeed, angleForThisBullet);
                    terror2MissileRespawnInterval = (ScreenManager.GroundDefenceMissileRespawnInterval);
                }
                else
                    terror2MissileRespawnInterval = terror2MissileRespawnInterval.Equals(0) ? 0 : terror2MissileRespawnInterval - 1;
            }
        }

        /// <summary>
        /// Fires the first idle bullet in the pool from the agent centre along (cos, sin) of the
        /// angle, then adds muzzle smoke; with all five bullets in flight the loop finds none and
        /// only the smoke appears.
        /// </summary>
        private void ShootBullet(Sprite agent, float agentAngle)
        {
            Vector2 angleForThisBullet = new Vector2((float)Math.Cos(agentAngle), (float)Math.Sin(agentAngle));

            foreach (Fireball fireball in agentOneBullets)
            {
                if (!fireball.Visible)
                {
                    fireball.Fire(agent.Position, agentBulletSpeed, angleForThisBullet);
                    break;
                }
            }

            // Corresponding Image of a Muzzle Smoke
            UpdateGunFireSmoke();
        }





        /// <summary>
        /// Draws back to front in one SpriteBatch pass: background tiles, sandbags, grenades or
        /// explosions, all bullet pools, the agent and its crosshair, the terrorists, then the HUD
        /// and state prompts; the transition fade is applied after End.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            this.ScreenManager.GraphicsDevice.Clear(Color.Black);
            
            spriteBatch.Begin();


            // Tiles are drawn 3, 2, 1, so tile 1 lies on top wherever they overlap.
            BackgroundDesertScene3.Draw(spriteBatch);

            BackgroundDesertScene2.Draw(spriteBatch);

            BackgroundDesertScene1.Draw(spriteBatch);
            

            Sandbags1.Draw(spriteBatch);
            Sandbags2.Draw(spriteBatch);

            if (grenadeDropped)
            {
                // Spin grows 0.1 per Draw call and returns to 0 after passing 359; with origin
                // Vector2.Zero the grenade turns about its top-left corner.
                grenadeInMotionAngle = grenadeInMotionAngle + 0.1f;
                if (grenadeInMotionAngle > 359f)
                    grenadeInMotionAngle = 0f;

                spriteBatch.Draw(grenade.mSpriteTexture, grenade.Position, null, Color.White, grenadeInMotionAngle, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }
            else if (holdExplosion > 0)
            {
                Explosion.Draw(spriteBatch);
                // Explosion countdowns run here, so an explosion lasts 15 Draw calls rather than
                // 15 Updates.
                holdExplosion--;
            }


            if (enemyGrenadeDropped)
            {
                grenadeInMotionAngleOz = grenadeInMotionAngleOz + 0.1f;
                if (grenadeInMotionAngleOz > 359f)
                    grenadeInMotionAngleOz = 0f;

                spriteBatch.Draw(EnemyGrenade.mSpriteTexture, EnemyGrenade.Position, null, Color.White, grenadeInMotionAngleOz, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }
            else if (enemyGrenadeHoldExplosion > 0)
            {
                EnemyGrenadeExplosion.Draw(spriteBatch);
                enemyGrenadeHoldExplosion--;
            }

            // Every pooled bullet is passed to Fireball.Draw whether or not it is visible.
            foreach (Fireball agentBullet in agentOneBullets)
            {
                agentBullet.Draw(spriteBatch);
            }

            foreach (Fireball terror1Missile in terror1Bullets)
            {
                terror1Missile.Draw(spriteBatch);
            }

            foreach (Fireball terror2Missile in terror2Bullets)
            {
                terror2Missile.Draw(spriteBatch);
            }

            // The crosshair is drawn unrotated and the agent rotated, both about agentOrigin.
            spriteBatch.Draw(Agent1Crosshair.mSpriteTexture, Agent_One.Position, null, Color.White, 0f, agentOrigin, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(Agent_One.mSpriteTexture, Agent_One.Position, null, Color.White, agentOneAngle, agentOrigin, 1.0f, SpriteEffects.None, 0f);

            // Terrorists are drawn with the same right-edge pivots and angles used for their hit
            // rectangles; this code does not check their Visible flags.
            spriteBatch.Draw(Terror1.mSpriteTexture, Terror1.Position, null, Color.White, terrorOneAngle, terror1Origin, 1.0f, SpriteEffects.None, 0f);
            spriteBatch.Draw(Terror2.mSpriteTexture, Terror2.Position, null, Color.White, terrorTwoAngle, terror2Origin, 1.0f, SpriteEffects.None, 0f);
            // Draw the Mobility meter
            spriteBatch.Draw(MobilityMeter.mSpriteTexture,new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Top + 25),
            new Rectangle(0, (mobilityBarStrength - 1) * 50, 150, 50), Color.White, 0f, Vector2.Zero, 0.7f, SpriteEffects.None, 0f);



            // Counters should always be drawn at last, so that they are at the top of all graphics
            AgentSliderBase.Draw(spriteBatch);
            AgentSlider.Draw(spriteBatch);


            // Counters are raised by controllerButtonsYOffset so they sit above the prompts while
            // those are shown.
            spriteBatch.Draw(CountersBackground.mSpriteTexture, new Vector2(CountersBackground.Position.X, CountersBackground.Position.Y - controllerButtonsYOffset), null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            // The AccuracyMeter frame comes from lost health: X = (100 - health) / 10 * 27, so
            // full health shows the frame at x 0 and 70 health the one at x 81; each frame is 27
            // by 81.
            spriteBatch.Draw(AccuracyMeter.mSpriteTexture, new Vector2(AccuracyMeter.Position.X, AccuracyMeter.Position.Y - controllerButtonsYOffset),
                             new Rectangle((HIT_FACILITY - (int)agentOneHealthLevel) / 10 * 27, 0, 27, 81), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            
            // Same signed-in check as in LoadContent, which is the only place Agent1Thumbnail is
            // created.
            if (Gamer.SignedInGamers[controllingPlayer] != null)
            {
                spriteBatch.Draw(Agent1Thumbnail.mSpriteTexture, new Vector2(Agent1Thumbnail.Position.X, Agent1Thumbnail.Position.Y - controllerButtonsYOffset), null, Color.White, 0f, Vector2.Zero, 0.35f, SpriteEffects.None, 0f);
            }

            spriteBatch.Draw(AgentsGun.mSpriteTexture, new Vector2(AgentsGun.Position.X, AgentsGun.Position.Y - controllerButtonsYOffset), null, Color.White, 0f, Vector2.Zero, AgentsGun.Scale, SpriteEffects.None, 0f);
            // The chapter name is a fixed 1000 by 100 strip of its texture starting at y 601,
            // shown until timeToRemoveChapterName is set.
            if (!timeToRemoveChapterName)
                spriteBatch.Draw(ChapterName.mSpriteTexture, ChapterName.Position, new Rectangle(0, 601, 1000, 100), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            spriteBatch.Draw(GrenadeLogo.mSpriteTexture, new Vector2(GrenadeLogo.Position.X, GrenadeLogo.Position.Y - controllerButtonsYOffset), null, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            // Each count is drawn twice: in black, moved by shadowOffset (1, 1) as a shadow, then
            // in white on top.
            spriteBatch.DrawString(spriteFont, GrenadesInHand.ToString(), new Vector2(GrenadeLogo.Position.X + GrenadeLogo.mSpriteTexture.Width + 10, GrenadeLogo.Position.Y - controllerButtonsYOffset) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, GrenadesInHand.ToString(), new Vector2(GrenadeLogo.Position.X + GrenadeLogo.mSpriteTexture.Width + 10, GrenadeLogo.Position.Y - controllerButtonsYOffset), Color.White);

            spriteBatch.DrawString(spriteFont, BulletInventory.ToString(), new Vector2(AgentsGun.Position.X + gunLogoWidth + 10, AgentsGun.Position.Y + 5 - controllerButtonsYOffset) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, BulletInventory.ToString(), new Vector2(AgentsGun.Position.X + gunLogoWidth + 10, AgentsGun.Position.Y + 5 - controllerButtonsYOffset), Color.White);


            // Prompts: during play, four rows of ControllerButtons while enabled; when busted, the
            // Busted logo and two other rows. Each row is 288 by 54 and drawn at 0.65 scale along
            // the TitleSafeArea bottom.
            if (currentGameState.Equals(GameState.MissionInProgress))
            {
                if (showControllerButtons)
                {
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 25),
                     new Rectangle(0, 55, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);

                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 160, vp.TitleSafeArea.Bottom - 25), new Rectangle(0, 271, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);

                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 320, vp.TitleSafeArea.Bottom - 25), new Rectangle(0, 217, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);

                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 510, vp.TitleSafeArea.Bottom - 25), new Rectangle(0, 379, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);
                }
            }
            else if (currentGameState.Equals(GameState.OverAndOut))
            {
                BustedLogo.Draw(spriteBatch);

                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 25),
                     new Rectangle(0, 109, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);

                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 160, vp.TitleSafeArea.Bottom - 25), new Rectangle(0, 325, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);
            }
            spriteBatch.End();

            #region Fade in a new screen
            // While a transition is running, the back buffer is faded toward black by the inverse
            // of TransitionAlpha.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            #endregion

        }

        /// <summary>
        /// Stops rumble and rearms the 10-frame counter; it is called on each path shown that
        /// pauses or leaves play, so the pad does not keep vibrating.
        /// </summary>
        private void resetControllerVibration()
        {
            GamePad.SetVibration(controllingPlayer, 0f, 0f);
            isControllerVibrating = false;
            vibrationCounter = 10;
        }

        /// <summary>
        /// Resets the stage after being busted without reloading content: ammunition from
        /// ScreenManager, health, mobility, progress, positions, tiles, stage statistics, medal
        /// tracking and fresh enemy-grenade thresholds. All bullets are hidden and both grenades
        /// cleared, so play resumes from the start of the stage.
        /// </summary>
        private void restartGame()
        {


            if (isControllerVibrating)
            {
                resetControllerVibration();
            }


            GrenadesInHand = ScreenManager.GrenadeCount;
            BulletInventory = ScreenManager.BulletCount;


            controllerButtonsYOffset = 0;

            currentGameState = GameState.MissionInProgress;

            Agent_One.Position = new Vector2(vp.TitleSafeArea.Left + 120, vp.TitleSafeArea.Y + HIT_FACILITY);
            Sandbags1.Position = new Vector2(vp.TitleSafeArea.Left + HIT_TERROR, vp.TitleSafeArea.Y + HIT_TERROR);
            // Random X from 200 to 2200 and Y up to the TitleSafeArea bottom, as in LoadContent
            // but measured from 0 rather than from the TitleSafeArea left edge.
            Sandbags2.Position= new Vector2(200 + 2000f * (float)random.NextDouble(), vp.TitleSafeArea.Bottom * (float)random.NextDouble());


            // Terrorists restart just past the right TitleSafeArea edge at fixed heights rather
            // than random ones.
            Terror1.Position = new Vector2(vp.TitleSafeArea.Right + HIT_FACILITY, vp.TitleSafeArea.Y + HIT_TERROR);
            Terror2.Position= new Vector2(vp.TitleSafeArea.Right + 50, vp.TitleSafeArea.Y + 400);

            BackgroundDesertScene1.Position = new Vector2(0f, 0f);

            agentOneHealthLevel = 100f;
            // Terrorist bullet speed is recomputed from its base plus
            // ScreenManager.AdditionalTerrorBoost.
            Terror_BulletFiringSpeed = new Vector2(850f, 850f) + ScreenManager.AdditionalTerrorBoost;
            currentGamePosition = 0f;
            healthBarColor = Color.LightGreen;


            BackgroundDesertScene1.Position = new Vector2(0f, 0f);

            // Tiles are chained left to right again from X 0, as in LoadContent.
            BackgroundDesertScene2.Position = new Vector2(BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width, 0f);

            BackgroundDesertScene3.Position = new Vector2(BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width, 0f);


            mobilityBarStrength = mobilityBarMaxStrength;


            grenadeExpert = true;
            verifyingWhetherGrenadeExpert = false;


            ScreenManager.CurrentStageStatistics._groundDefenceHits = 0;
            ScreenManager.CurrentStageStatistics._hitsOnTarget = 0;
            ScreenManager.CurrentStageStatistics._hitsTaken = 0;


            Agent1ShotsFired = 0;
            Agent1Kills = 0;

            // New random thresholds; the old list is cleared inside the call.
            getOzGrenadeThrowPositions();


            #region Remove the bullets


            foreach (Fireball fireball in agentOneBullets)
            {
                fireball.Visible = false;
            }

            foreach (Fireball fireball in terror1Bullets)
            {
                fireball.Visible = false;
            }

            foreach (Fireball fireball in terror2Bullets)
            {
                fireball.Visible = false;
            }
            #endregion

            grenadeDropped = false;
            holdExplosion = 0;

            enemyGrenadeDropped = false;
            enemyGrenadeHoldExplosion = 0;
        }


        /// <summary>
        /// Undoes the four Components.Add calls made in LoadContent.
        /// </summary>
        private void removeParticleSystemComponents()
        {
            ScreenManager.Game.Components.Remove(explosion);
            ScreenManager.Game.Components.Remove(smoke);
            ScreenManager.Game.Components.Remove(fadeOffEffect);
            ScreenManager.Game.Components.Remove(smokeAfterGunFiring);
        }


        /// <summary>
        /// Hands the stage result on: bullets used is bullets at entry minus bullets left (120 - 85
        /// = 35, for example), the remaining bullets and grenades carry forward, and the leader
        /// stats record level, gun, totals, points and medals. It then stops rumble, removes the
        /// particle components and loads the next screens through the loading screen.
        /// </summary>
        void moveOnToNextScreen()
        {
            AudioManager.Action1Music.Pause();

            // Copy all the parameters before calling Accomplished Screen
            ScreenManager.CurrentStageStatistics._missilesUsed = BulletInventoryOnScreenEntry - BulletInventory;
            ScreenManager.GunshipBullets = BulletInventory;
            ScreenManager.GunshipBombs = GrenadesInHand;

            ScreenManager.LeaderMissionStats.Is2PlayerGame = ScreenManager.Is2PlayerGame;
            ScreenManager.LeaderMissionStats.MissionLevel = (int)ScreenManager.MissionLevel;
            ScreenManager.LeaderMissionStats.PurchasedGunType = (int)ScreenManager.SelectedGun;
            ScreenManager.LeaderMissionStats.TotalGrenadeCount = ScreenManager.GrenadeCount;
            ScreenManager.LeaderMissionStats.TotalBulletCount = ScreenManager.BulletCount;
            ScreenManager.LeaderMissionStats.TotalPoints = ScreenManager.PointsEarned;

            ScreenManager.LeaderMissionStats.StageLevel = 9;

            ScreenManager.TellAFriendThisMessage = "I 'ROCK' at Kapture. Just completed 'Engage the Boss' chapter. Going in for the final kill!!";

            ScreenManager.LeaderMissionStats.Medal42_Competitor = true;

            // The medal reflects whether every agent grenade explosion in the stage reached both
            // terrorists.
            ScreenManager.LeaderMissionStats.Medal43_GrenadeExpert = grenadeExpert;

            resetControllerVibration();
            removeParticleSystemComponents();

            LoadingScreen.Load(ScreenManager, true, new BackgroundScreen(), new MissionObjectiveScreen_CarChase());

        }

        /// <summary>
        /// States that Update and Draw branch on: in play, busted and waiting for Y or X, and
        /// finished after handing off to the next screen.
        /// </summary>
        enum GameState
        {
            MissionInProgress,
            OverAndOut,
            MissionAccomplished
        }
    }
}
