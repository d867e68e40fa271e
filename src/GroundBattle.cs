/*
 * Runs one side-scrolling ground battle level. The player moves the agent with the left stick,
 * aims with the right stick, fires pooled bullets at two enemies that keep re-entering from the
 * right, throws grenades and steers around two sandbag obstacles, while enemy bullets drain
 * health. LoadContent builds the sprites, bullet pools and particle components from settings held
 * on ScreenManager. Update runs gameplay only while the screen is active, branching on a
 * three-value GameState and calling goNoGoDecision, UpdateAgentOneFiring and the two terror firing
 * methods each frame; Draw renders the scene and HUD from the same fields. Progress lives in
 * currentGamePosition, which grows by 0.01 for each frame the scene scrolls; enemy bullets speed
 * up at 15 and 25 and the level ends at 35, where results are written back to ScreenManager before
 * the next screen loads.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;

#endregion Using Directives

namespace GameStateManagement
{
    /// <summary> This screen implements the gameplay of the ground battle chapter. </summary>
    internal class GroundBattle : GameScreen
    {
        #region Fields

        /// <summary>
        /// Selects what Update and Draw do: MissionInProgress runs gameplay, OverAndOut only waits
        /// for Y (restart) or X (abort), and MissionAccomplished makes Update return at once.
        /// </summary>
        private GameState currentGameState = GameState.MissionInProgress;
        /// <summary>
        /// Shared generator for the starting and respawn positions of enemies and of the second
        /// sandbag; recycled sandbags build their own Random instances instead.
        /// </summary>
        private Random random = new Random();
        
        // Sprites and Special Effects
        private Sprite Agent_One, AlterEgo, Sandbags1, Sandbags2, BustedLogo, Terror1, Terror2;
        /// <summary>
        /// HUD sprites; Agent1Thumbnail is created only when the controlling player is signed in,
        /// and Draw checks the same condition before using it.
        /// </summary>
        private Sprite Agent1Thumbnail, AccuracyMeter, GrenadeLogo, ChapterName, ControllerButtons;
        /// <summary>
        /// Three copies of the same desert texture laid end to end, so the scene can wrap by moving
        /// whichever tile has left the screen to the end of the row.
        /// </summary>
        private Sprite BackgroundDesertScene1, BackgroundDesertScene2, BackgroundDesertScene3;
        /// <summary>
        /// One Fireball reused for every throw; grenadeDropped keeps a second grenade from being
        /// thrown while this one is in flight.
        /// </summary>
        private Fireball grenade;
        /// <summary>
        /// Drawn at the landing point for holdExplosion frames; while it shows, Update hides any
        /// enemy it overlaps.
        /// </summary>
        private Sprite Explosion;
        private Sprite AgentsGun;
        private Sprite CountersBackground, AgentSlider, AgentSliderBase, Agent1Crosshair;
        /// <summary>
        /// Loaded only so its pixel data can be copied into bulletTextureData, which the per-pixel
        /// hit test uses for every enemy bullet.
        /// </summary>
        private Fireball BulletForTexture;

        /// <summary>
        /// Pixels per frame along each axis; multiplied by a unit direction, so the agent moves 4.5
        /// pixels a frame whatever the stick deflection.
        /// </summary>
        private Vector2 agentMoveSpeed = new Vector2(4.5f, 4.5f);
        /// <summary>
        /// Progress thresholds at which enemy bullets speed up; the same values also serve as pixel
        /// offsets, 15 for the points text and 25 for the agent's left clamp and the button hint
        /// row.
        /// </summary>
        private const int INCREASE_BULLETSPEED_LEVEL1 = 15;
        private const int INCREASE_BULLETSPEED_LEVEL2 = 25;
        /// <summary>
        /// Current enemy bullet speed, always rebuilt from a base of 650, 750 or 850 plus
        /// ScreenManager.AdditionalTerrorBoost.
        /// </summary>
        private Vector2 Terror_BulletFiringSpeed = new Vector2(650, 650);

        // Crosshair and Targeting
        private Vector2 agentBulletSpeed = new Vector2(1600, 1600);
        /// <summary>
        /// Largest per-frame turn step passed to HelperClass.TurnToFace when each enemy rotates
        /// toward the agent.
        /// </summary>
        private const float SpotlightTurnSpeed = 0.25f;
        private const float agentTurnSpeed = 0.5f;
        private const float terrorTurnSpeed = 0.5f;
        /// <summary>
        /// Level progress: each frame the scene scrolls adds 0.01, so reaching 35 takes 3500
        /// scrolling frames. It positions the HUD slider and its integer part drives the switch at
        /// the end of Update.
        /// </summary>
        private float currentGamePosition = 0.0f; 

        // Game GFX and Audio
        private ContentManager content;
        /// <summary>
        /// Borrowed from ScreenManager, not owned here.
        /// </summary>
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Captured once in LoadContent; all layout, spawning and clamping use this snapshot.
        /// </summary>
        private Viewport vp;
        /// <summary>
        /// Only its width is used here, to place the points text near the right edge.
        /// </summary>
        private Texture2D healthBar;
        /// <summary>
        /// Set to red once health reaches the alert level and back to LightGreen on restart.
        /// </summary>
        private Color healthBarColor = Color.LightGreen;
        private SpriteFont spriteFont;
        /// <summary>
        /// Kept so the cancel handler can remove the same dialog it was attached to.
        /// </summary>
        MessageBoxScreen confirmAbortMessageBox;

        // Context Flags and Variables
        private GamePadState player1GamePadState, player1PreviousGamePadState;
        /// <summary>
        /// The first active controller; it alone drives input, vibration and the sign-in checks.
        /// </summary>
        private PlayerIndex controllingPlayer;
        private KeyboardState newKeyBoardState, previousKeyboardState;
        /// <summary>
        /// Particle systems registered as game components in LoadContent, so the Game updates and
        /// draws them apart from this screen until they are removed.
        /// </summary>
        private ExplosionParticleSystem explosion;
        private ExplosionSmokeParticleSystem smoke;
        private ExplosionSmokeParticleSystemForGunNozzle smokeAfterGunFiring;
        private ExplosionSmokeParticleSystemForFadeOff fadeOffEffect;
        
        /// <summary>
        /// Cleared on each HandleInput call and set when this screen opens the pause menu or the
        /// controller disconnects; while the screen is inactive it decides whether vibration is
        /// stopped and pad states resynced.
        /// </summary>
        private bool isGamePaused = false;
        /// <summary>
        /// Hint row shown until progress reaches 10.
        /// </summary>
        private bool showControllerButtons = true;
        /// <summary>
        /// While true, Update counts vibrationCounter down once per active frame and stops the
        /// rumble when it reaches zero, giving 10 frames of vibration per hit.
        /// </summary>
        private bool isControllerVibrating = false;
        /// <summary>
        /// True from the throw until the grenade Fireball turns invisible.
        /// </summary>
        bool grenadeDropped = false; 
        /// <summary>
        /// Becomes true once the chapter title has been shown longer than
        /// ScreenManager.ChapterNameDisplayTime seconds; Draw stops drawing it then.
        /// </summary>
        private bool timeToRemoveChapterName = false;
        /// <summary>
        /// Pixels by which the bottom-left HUD is raised: 35 while button hints are shown or after
        /// death, 0 once hints are hidden or after a restart.
        /// </summary>
        private int controllerButtonsYOffset = 35;
        private int vibrationCounter = 10;
        /// <summary>
        /// Frame countdowns, one per enemy, that run only while that enemy's bullet is not visible;
        /// at zero the enemy fires again.
        /// </summary>
        private int terror1MissileRespawnInterval = 0;
        private int terror2MissileRespawnInterval = 0;
        /// <summary>
        /// X positions derived from the viewport and health bar width in LoadContent; the first
        /// places the points text.
        /// </summary>
        private int TopRightGuage_XPosition, TopRightGuagePrompt_XPosition;
        /// <summary>
        /// Frames left to show the grenade explosion; set to 15 on detonation and decremented in
        /// Draw, not Update.
        /// </summary>
        private int holdExplosion = 0;
        /// <summary>
        /// Frames until the machine gun may fire again; set to 10 per shot and decremented once per
        /// Update.
        /// </summary>
        private int reloadTime = 0;
        /// <summary>
        /// Whole seconds of total game time when the chapter title first appeared; zero means it
        /// has not been captured yet.
        /// </summary>
        private int entryTime = 0;
        private int elapsedSeconds2 = 0;

        // Gun and Medal related
        private int Agent1ShotsFired = 0;
        private int Agent1Kills = 0;
        /// <summary>
        /// Left edge the agent may not move past: title-safe left plus 25 pixels.
        /// </summary>
        private float agentXClampValue;
        /// <summary>
        /// Half the gun icon's texture width; the bullet count is drawn that far right of the icon
        /// plus 10 pixels, which suits the icon's 0.5 or 0.45 draw scale.
        /// </summary>
        private int gunLogoWidth = 0;
        private int GrenadesInHand = 0;
        /// <summary>
        /// The entry value is kept so moveOnToNextScreen can report how many bullets this level
        /// used.
        /// </summary>
        private int BulletInventory = 0, BulletInventoryOnScreenEntry = 0;
        /// <summary>
        /// Medal flags: sharpShooter is lost when an enemy drifts off the left edge alive,
        /// elusiveCombatant when the agent takes any bullet.
        /// </summary>
        private bool sharpShooter = true;
        private bool elusiveCombatant = true;

        // Scoring and Hits
        private float agentOneHealthLevel = 100;
        private float healthBarAlertLevel = 30;
        private float healthDecrement = 13;
        /// <summary>
        /// player1Points is the real score; player1PointsRunning steps toward it by one per frame
        /// so the displayed score counts up or down.
        /// </summary>
        int player1Points = 0, player1PointsRunning = 0;
        /// <summary>
        /// Points gained per bullet kill and lost per hit taken.
        /// </summary>
        private const int HIT_TERROR = 200, TAKEHIT_TERROR = 50;

        // Collision Detection
        private Color[] agentOneTextureData, sandbagTextureData, bulletTextureData;
        /// <summary>
        /// Rebuilt each Update from the sandbag origins and positions; the transforms feed the
        /// pixel tests and the rectangles the cheap bounding-box tests.
        /// </summary>
        Matrix sandbagTransform, sandbag2Transform;
        Rectangle sandbagRectangle, sandbag2Rectangle;

        // Movement
        private Vector2 positionVector;
        /// <summary>
        /// Movement for the frame, built from the left stick and subtracted from the agent's
        /// position. The scroll step at the top of Update still sees the previous frame's value,
        /// because it runs before this is reset and rebuilt.
        /// </summary>
        private Vector2 agentMoveDirection = new Vector2(0, 0);
        /// <summary>
        /// Enemies respawn at a random distance of up to 1000 pixels past the right edge of the
        /// viewport.
        /// </summary>
        private const int TERROR_GAP = 1000;
        private const float scrollScale = 0.75f;
        /// <summary>
        /// Scrolling begins only once the agent's X reaches 300 and the player keeps pushing right.
        /// </summary>
        private const int SCROLL_STARTPOSITION_X = 300;

        // Angles
        private float agentOneAngle, desiredAgentOneAngle;
        private float terrorOneAngle;
        private float terrorTwoAngle;
        /// <summary>
        /// Enemy origins sit at the right-middle of their textures, so enemies rotate around that
        /// point; the agent and AlterEgo rotate around their centers.
        /// </summary>
        Vector2 terror1Origin, terror2Origin, agentOrigin, alterEgoOrigin;
        private float grenadeAngle;
        /// <summary>
        /// Spin of the grenade while in flight, advanced 0.1 per Draw and reset to zero once it
        /// exceeds 359.
        /// </summary>
        float grenadeInMotionAngle = 0;

        // Fireball collections
        private List<Fireball> agentOneBullets = new List<Fireball>();
        /// <summary>
        /// Each enemy owns a pool with a single bullet, so it has at most one shot in the air.
        /// </summary>
        private List<Fireball> terror1Bullets = new List<Fireball>();
        private List<Fireball> terror2Bullets = new List<Fireball>();
        private Vector2 grenadeSpeed = new Vector2(600,600);

        // Particle Systems
        private Vector2 explosionPosition;
        /// <summary>
        /// Offset from the agent's center to the gun muzzle, (32, 0) when the agent faces right.
        /// </summary>
        private Vector2 diffBetweenNozzleAgent;
        /// <summary>
        /// Text is drawn once in black shifted by one pixel right and down, then in white on top,
        /// to give it a shadow.
        /// </summary>
        private Vector2 shadowOffset = Vector2.One;
        #endregion Fields

        #region Initialization

        /// <summary> Constructor. </summary>
        public GroundBattle()
        {
            // Half-second fades; Draw fades the back buffer while TransitionPosition is above
            // zero.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary> Updates explosions </summary>
        private void UpdateExplosions(Vector2 facilityPosition)
        {
            // The shared explosion position is reset before new fire and smoke start at the given
            // point; scrolling later shifts that shared value together with the scene.
            CommonVariables.ExplosionPosition = Vector2.Zero;
            explosion.AddParticles(facilityPosition);
            smoke.AddParticles(facilityPosition);
        }

        /// <summary> Updates the gun fire smoke effect </summary>
        private void UpdateGunFireSmoke()
        {
            // Passes the agent position, the muzzle offset and the current facing to
            // HelperClass.RotatePosDiffAroundCenter and starts gun smoke at the point it returns.
            smokeAfterGunFiring.AddParticles(HelperClass.RotatePosDiffAroundCenter(Agent_One.Position, diffBetweenNozzleAgent, agentOneAngle));
        }

        /// <summary> Handles user input </summary>
        public override void HandleInput(InputState input)
        {
            // Unlike Update, this is called only for the screen that has input focus.
            if (input == null)
                throw new ArgumentNullException("input");

            // Pause the game if needed
            isGamePaused = false;
            if (input.PauseGame)
            {
                // Marks the pause as this screen's own, so the inactive branch of Update stops
                // vibration and resyncs the pad states while the menu covers it.
                isGamePaused = true;
                resetControllerVibration();
                // The pause menu takes focus, which makes IsActive false for this screen until it
                // closes.
                ScreenManager.AddScreen(new PauseMenu());
            }
        }

        /// <summary> Load graphics content for the game. </summary>
        public override void LoadContent()
        {
            // The content manager is created only once and reused if LoadContent runs again;
            // UnloadContent unloads everything it holds.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            // Input, vibration and sign-in checks all follow this one controller.
            controllingPlayer = ScreenManager.ActiveControllers[0];

            //ScreenManager's properties retain their values when quitting to dashboard and returning back
            if (ScreenManager.SelectedGun.Equals(ScreenManager.GunType.MachineGun))
            {
                ScreenManager.TellAFriendThisMessage = "Woohoo, I purchased a machine gun at Trader Joze.";
            }
            else if (ScreenManager.SelectedGun.Equals(ScreenManager.GunType.LongShot))
            {
                ScreenManager.TellAFriendThisMessage = "Woohoo, I purchased a long shot at Trader Joze.";
            }

            // Enemy bullets start at the base speed of 650 plus the boost set elsewhere on
            // ScreenManager.
            Terror_BulletFiringSpeed = new Vector2(650, 650) + ScreenManager.AdditionalTerrorBoost;

            // Score carries over from earlier stages; starting the running value equal to it keeps
            // the scoreboard from counting up from zero.
            player1Points = ScreenManager.PointsEarned;
            player1PointsRunning = player1Points;

            // Each particle system is added to Game.Components so the Game drives it; the same
            // four must be taken out again through removeParticleSystemComponents before this
            // screen goes away.
            explosion = new ExplosionParticleSystem(ScreenManager.Game, 1);
            ScreenManager.Game.Components.Add(explosion);

            smoke = new ExplosionSmokeParticleSystem(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smoke);

            smokeAfterGunFiring = new ExplosionSmokeParticleSystemForGunNozzle(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smokeAfterGunFiring);

            fadeOffEffect = new ExplosionSmokeParticleSystemForFadeOff(ScreenManager.Game, 2, "SmokeForFadeOff");
            ScreenManager.Game.Components.Add(fadeOffEffect);
            
            // Inventories are copied from ScreenManager here and written back only when the level
            // is completed.
            GrenadesInHand = ScreenManager.GrenadeCount;
            BulletInventory = ScreenManager.BulletCount;
            BulletInventoryOnScreenEntry = BulletInventory;

            currentGameState = GameState.MissionInProgress;
            
            // Load background content
            vp = ScreenManager.GraphicsDevice.Viewport;

            Agent_One = new Sprite();
            AlterEgo = new Sprite();
            Sandbags1 = new Sprite();
            Sandbags2 = new Sprite();
            BustedLogo = new Sprite();
            Explosion = new Sprite();
            Terror1 = new Sprite();
            Terror2 = new Sprite();

            BackgroundDesertScene1 = new Sprite();
            BackgroundDesertScene1.Scale = 1.0f;
            BackgroundDesertScene2 = new Sprite();
            BackgroundDesertScene2.Scale = 1.0f;
            BackgroundDesertScene3 = new Sprite();
            BackgroundDesertScene3.Scale = 1.0f;

            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1.0f;
            ControllerButtons.LoadContent(content, "ControllerButtons2");

            ChapterName = new Sprite();
            ChapterName.Scale = 1.0f;
            ChapterName.LoadContent(content, "ChapterNames");
            // Title centered horizontally and placed just above the vertical middle.
            ChapterName.Position = new Vector2
                ((vp.Width - ChapterName.mSpriteTexture.Width) / 2, (vp.Height - 100) / 2);

            // Single-bullet pools for each enemy; the bullets start hidden to the firing code,
            // which launches them once their countdown reaches zero.
            Fireball localBullet1 = new Fireball();
            localBullet1.LoadContent(content, "Bullets");
            terror1Bullets.Add(localBullet1);

            Fireball localBullet2 = new Fireball();
            localBullet2.LoadContent(content, "Bullets");
            terror2Bullets.Add(localBullet2);

            // Tells the game loop not to treat the time spent loading as a long frame it must
            // catch up on.
            ScreenManager.Game.ResetElapsedTime();
            spriteBatch = ScreenManager.SpriteBatch;
            healthBar = content.Load<Texture2D>("HealthBar");
            
            Agent_One.LoadContent(content, "AgentWithinCrosshair");
            Agent_One.Scale = 1.0f;
            // Starting position, 120 pixels right of and 100 pixels below the top-left of the
            // title-safe area.
            Agent_One.Position = new
                Vector2(vp.TitleSafeArea.Left + 120, vp.TitleSafeArea.Y + 100);
            agentOrigin = new Vector2
                (Agent_One.mSpriteTexture.Width / 2, Agent_One.mSpriteTexture.Height / 2);
            
            Agent1Crosshair = new Sprite();
            Agent1Crosshair.LoadContent(content, "CrosshairAgentOne");

            // The muzzle sits 32 pixels right of the agent's center, so diffBetweenNozzleAgent is
            // (32, 0) whatever the start position.
            Vector2 nozzlePosition = Agent_One.Position + new Vector2(32, 0);
            diffBetweenNozzleAgent.X = nozzlePosition.X - Agent_One.Position.X;
            diffBetweenNozzleAgent.Y = nozzlePosition.Y - Agent_One.Position.Y;

            // AlterEgo is never drawn here: goNoGoDecision moves it to a proposed position to test
            // for overlap, and the enemy firing code uses its transform as the agent's hit shape.
            AlterEgo.LoadContent(content, "AgentNormalPosture");
            AlterEgo.Scale = 1.0f;
            AlterEgo.Position = new
                Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Top);
            alterEgoOrigin = new Vector2
                (AlterEgo.mSpriteTexture.Width / 2, AlterEgo.mSpriteTexture.Height / 2);

            //create array to hold AlterEgo's color data
            agentOneTextureData =
                new Color[AlterEgo.mSpriteTexture.Width * AlterEgo.mSpriteTexture.Height];

            //extract color data from AlterEgo's texture
            AlterEgo.mSpriteTexture.GetData(agentOneTextureData);
            
            // First sandbag has a fixed start; its pixel data below serves both sandbags in the
            // pixel tests.
            Sandbags1.LoadContent(content, "Sandbags");
            Sandbags1.Position = new
                Vector2(vp.TitleSafeArea.X + 200, vp.TitleSafeArea.Y + 200);
            Sandbags1.Scale = 1.0f;
            Sandbags1.Origin = new Vector2
                (Sandbags1.mSpriteTexture.Width / 2, Sandbags1.mSpriteTexture.Height / 2);
            
            //create array to hold Sandbags1's color data then extract
            sandbagTextureData = new Color[Sandbags1.mSpriteTexture.Width * Sandbags1.mSpriteTexture.Height];
            Sandbags1.mSpriteTexture.GetData(sandbagTextureData);

            // COLLISION DETECTION TERROR BULLETS AGAINST AGENT
            //create a collection to hold all of Terror bullet's color data
            BulletForTexture = new Fireball();
            BulletForTexture.LoadContent(content, "Bullets");
            bulletTextureData = new Color[BulletForTexture.mSpriteTexture.Width * BulletForTexture.mSpriteTexture.Height];
            BulletForTexture.mSpriteTexture.GetData(bulletTextureData);

            // Second sandbag starts somewhere between X 300 and 2300, mostly off screen to the
            // right, at a random height within the title-safe area.
            Sandbags2.LoadContent(content, "SandBags");
            Sandbags2.Position = new
                Vector2(300 + 2000 * (float)random.NextDouble(), vp.TitleSafeArea.Bottom * (float)random.NextDouble());
            Sandbags2.Scale = 1.0f;
            Sandbags2.Origin = new Vector2
                (Sandbags2.mSpriteTexture.Width / 2, Sandbags2.mSpriteTexture.Height / 2);
            
            BustedLogo.LoadContent(content, "Busted");
            BustedLogo.Position = new Vector2
                ((vp.Width - BustedLogo.mSpriteTexture.Width) / 2, (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);
            BustedLogo.Scale = 1.3f;

            // Enemies start between one and two viewport widths from the left edge, at a random
            // height.
            Terror1.LoadContent(content, "Terror1");
            Terror1.Scale = 1.0f;
            Terror1.Position = new
                Vector2(vp.Width + (vp.Width * (float)random.NextDouble()), vp.TitleSafeArea.Bottom * (float)random.NextDouble());
            // Rotation origin at the right-middle of the enemy texture.
            terror1Origin = new Vector2
                (Terror1.mSpriteTexture.Width, Terror1.mSpriteTexture.Height / 2);

            Terror2.LoadContent(content, "Terror2");
            Terror2.Scale = 1.0f;
            Terror2.Position = new
                Vector2(vp.Width + (vp.Width * (float)random.NextDouble()), vp.TitleSafeArea.Bottom * (float)random.NextDouble());
            terror2Origin = new Vector2
                (Terror2.mSpriteTexture.Width, Terror2.mSpriteTexture.Height / 2);

            // The grenade's pixel size and life are set at each throw; only its texture is loaded
            // here.
            grenade = new Fireball();
            grenade.LoadContent(content, "grenade");

            Explosion.LoadContent(content, "GrenadeExplosion");
            Explosion.Scale = 1.0f;

            // Tiles are placed edge to edge: with a 1280-pixel texture they start at 0, 1280 and
            // 2560.
            BackgroundDesertScene1.LoadContent(content, "Desert1");
            BackgroundDesertScene1.Position = new Vector2(0, 0);
            BackgroundDesertScene2.LoadContent(content, "Desert1");
            BackgroundDesertScene2.Position = new Vector2(BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width, 0);
            BackgroundDesertScene3.LoadContent(content, "Desert1");
            BackgroundDesertScene3.Position = new Vector2(BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width, 0);

            spriteFont = content.Load<SpriteFont>("Arial");


            AgentsGun = new Sprite();
            AgentsGun.Scale = 0.5f;
            AgentsGun.Position = new Vector2(vp.TitleSafeArea.Left + 30, vp.TitleSafeArea.Bottom - 35 - 10);
            // The HUD gun icon follows the selected gun; the long shot icon is drawn slightly
            // smaller.
            if (ScreenManager.SelectedGun.Equals(ScreenManager.GunType.MachineGun))
            {
                AgentsGun.LoadContent(content, "MachineGun3");
            }
            else if (ScreenManager.SelectedGun.Equals(ScreenManager.GunType.LongShot))
            {
                AgentsGun.LoadContent(content, "MachineGun2");
                AgentsGun.Scale = 0.45f;
            }
            else
            {
                AgentsGun.LoadContent(content, "MachineGun1");
            }

            // Half width, matching the icon's roughly half-size draw scale.
            gunLogoWidth = AgentsGun.mSpriteTexture.Width/2;

            GrenadeLogo = new Sprite();
            GrenadeLogo.Scale = 1.0f;
            GrenadeLogo.LoadContent(content, "GrenadeLogo");
            // Grenade icon drawn 25 pixels above the gun icon.
            GrenadeLogo.Position = new Vector2(vp.TitleSafeArea.Left + 35, (AgentsGun.Position.Y - 25));

            AccuracyMeter = new Sprite();
            AccuracyMeter.Scale = 1.0f;
            AccuracyMeter.LoadContent(content, "AccuracyMeter");
            // The accuracy meter sheet is cut into 27-pixel frames by health in Draw.
            AccuracyMeter.Position = new Vector2(vp.TitleSafeArea.Left,
                vp.TitleSafeArea.Bottom - 35 - 45);

            CountersBackground = new Sprite();
            CountersBackground.Scale = 1.0f;
            CountersBackground.LoadContent(content, "CountersBackground");
            // Counter background aligned with the accuracy meter's top, 30 pixels in from the
            // left.
            CountersBackground.Position = new Vector2((vp.TitleSafeArea.Left+30), AccuracyMeter.Position.Y);

            AgentSliderBase = new Sprite();
            AgentSliderBase.Scale = 1.0f;
            AgentSliderBase.LoadContent(content, "SliderBase");
            // Slider base centered horizontally near the top of the title-safe area.
            AgentSliderBase.Position = new Vector2((vp.Width - AgentSliderBase.mSpriteTexture.Width) / 2,
                (vp.TitleSafeArea.Top + 8));

            AgentSlider = new Sprite();
            AgentSlider.Scale = 1.0f;
            AgentSlider.LoadContent(content, "AgentSlider");
            // Centered origin so the slider marker sits on its X position, which Update sets from
            // level progress.
            AgentSlider.Origin = new
                    Vector2
                (AgentSlider.mSpriteTexture.Width / 2, AgentSlider.mSpriteTexture.Height / 2);
            AgentSlider.Position = new Vector2(vp.TitleSafeArea.Left,
                AgentSliderBase.Position.Y);

            // Points text starts half a health-bar width left of the title-safe right edge.
            TopRightGuage_XPosition = (vp.TitleSafeArea.Right - healthBar.Width / 2);
            TopRightGuagePrompt_XPosition = TopRightGuage_XPosition - 60;

            // The gamer picture is used only when the controlling player is signed in; otherwise
            // Agent1Thumbnail stays null and Draw skips it.
            if (Gamer.SignedInGamers[controllingPlayer] != null)
            {
                GamerProfile thePlayerProfile =
                    Gamer.SignedInGamers[controllingPlayer].GetProfile();
                Agent1Thumbnail = new Sprite();
                Agent1Thumbnail.Scale = 0.35f;
                Agent1Thumbnail.mSpriteTexture = thePlayerProfile.GamerPicture;
                Agent1Thumbnail.Position = new Vector2(AccuracyMeter.Position.X +3,
                    AccuracyMeter.Position.Y + 60);
            }

            AudioManager.PlayMusic(ScreenManager, "Action1");
            // Sets presence for every signed-in gamer, not just the controlling one.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = (GamerPresenceMode)41; // in Battle mode
                gamer.Presence.PresenceValue = 4; // Ground Battle screen
            }

            // Left clamp for the agent, 25 pixels inside the title-safe area.
            agentXClampValue = vp.TitleSafeArea.Left + INCREASE_BULLETSPEED_LEVEL2;

            // Five player bullets, each given the life value from ScreenManager.BulletLife.
            Fireball localFireball0 = new Fireball();
            localFireball0.LoadContent(content, "Bullets");
            localFireball0._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(localFireball0);

            Fireball localFireball1 = new Fireball();
            localFireball1.LoadContent(content, "Bullets");
            localFireball1._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(localFireball1);

            Fireball localFireball2 = new Fireball();
            localFireball2.LoadContent(content, "Bullets");
            localFireball2._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(localFireball2);

            Fireball localFireball3 = new Fireball();
            localFireball3.LoadContent(content, "Bullets");
            localFireball3._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(localFireball3);

            Fireball localFireball4 = new Fireball();
            localFireball4.LoadContent(content, "Bullets");
            localFireball4._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(localFireball4);
        }

        /// <summary> Unload graphics content used by the game. </summary>
        public override void UnloadContent()
        {
            // Particle components are removed from the Game first so none of them keeps drawing
            // after the content is unloaded.
            this.removeParticleSystemComponents();
            content.Unload();
        }
       

        #endregion Initialization
        #region MessageBoxScreen Handlers
        //Handles the Accepted event or invokes the abort mission dialog box
        void ConfirmAbortMessageBoxAccepted(object sender, EventArgs e)
        {
            // The profile records the abort only outside trial mode; stage statistics are cleared
            // either way.
            if (!Guide.IsTrialMode)
            {
                ScreenManager.UpdateProfile(ScreenManager.MissionStatus.MissionAborted);
            }
            ScreenManager.ClearCurrentStageStatistics();
            // Vibration is stopped and particle components removed before leaving, since neither
            // is tied to this screen's lifetime.
            resetControllerVibration();
            this.removeParticleSystemComponents();
            AudioManager.Action1Music.Pause();
            // Returns to the main menu through the loading screen, which removes the current
            // screens.
            LoadingScreen.Load(ScreenManager, false, new GameScreen[] { new MainMenu() });
        }

        /// <summary> Event handler for when the user cancels exit confirmation dialog. </summary>
        void ConfirmMessageBoxCancelled(object sender, EventArgs e)
        {
            // Closing the dialog returns focus here; the state stays OverAndOut, so the player can
            // choose again.
            ScreenManager.RemoveScreen(confirmAbortMessageBox);
        }
        #endregion
        #region Update and Draw


        /// <summary> Unlike the Update method, this will only be called when the gameplay 
        /// screen is active. </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The base call updates transition state and IsActive, which the branches below depend
            // on.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            
            // While another screen has focus, gameplay is frozen and nothing below runs.
            if (!IsActive)
            {
                if (isGamePaused)
                {
                    resetControllerVibration();
                    player1GamePadState = GamePad.GetState(controllingPlayer);
                    // Setting the previous state to the current one means a button held while
                    // returning from the pause menu is not seen as a fresh press.
                    player1PreviousGamePadState = player1GamePadState;
                }
            }// Screen is not active
            
            else
            {
               // Always true inside this branch; it mirrors the outer test.
               if (IsActive)
                {
                    newKeyBoardState = Keyboard.GetState();
                    player1GamePadState = GamePad.GetState(controllingPlayer);

                    // After death only Y (restart) and X (abort) are handled, each on the frame
                    // the button or key goes down.
                    if (currentGameState == GameState.OverAndOut)
                    {
                        if (((player1GamePadState.IsButtonDown(Buttons.Y))
                                           && (player1PreviousGamePadState.IsButtonUp(Buttons.Y))) ||
                            ((newKeyBoardState.IsKeyDown(Keys.Y)) && (previousKeyboardState.IsKeyUp(Keys.Y))))
                        {
                            restartGame();
                        }// Game Restart

                        else if (((player1GamePadState.IsButtonDown(Buttons.X))
                        && (player1PreviousGamePadState.IsButtonUp(Buttons.X))) ||
                                                                (newKeyBoardState.IsKeyDown(Keys.X)
                                                                && previousKeyboardState.IsKeyUp(Keys.X)))
                        {
                        //Show Confirm Abort Message Box dialog
                            AudioManager.PlaySound(ScreenManager, "Error");
                            // Abort asks for confirmation first; the handlers below either leave
                            // for the main menu or remove the dialog.
                            confirmAbortMessageBox = new MessageBoxScreen("Are you sure you want to abort this mission?");
                            confirmAbortMessageBox.Accepted += ConfirmAbortMessageBoxAccepted;
                            confirmAbortMessageBox.Cancelled += ConfirmMessageBoxCancelled;
                            resetControllerVibration();
                            ScreenManager.AddScreen(confirmAbortMessageBox);
                        }// Confirm Abort Mission
                        if (isControllerVibrating)
                        {
                            resetControllerVibration();
                        }
                        // States are saved before returning so edge detection stays correct next
                        // frame.
                        previousKeyboardState = newKeyBoardState;
                        player1PreviousGamePadState = player1GamePadState;
                        return;
                    }// Help Stop, get out

                    //Update Regular Gameplay
                    if (currentGameState.Equals(GameState.MissionAccomplished))
                    {
                        return;
                    }// Mission Accomplished, nothing to update

                    // SCENE UPDATE STARTS HERE as no special condition applies

                    if (Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]] == null)
                    {
                        resetControllerVibration();
                        this.removeParticleSystemComponents();
                        ScreenManager.ThrownoutBecauseOfSignOut = true;
                        AudioManager.Action1Music.Pause();
                        LoadingScreen.Load(ScreenManager, false, new GameScreen[] { new MainMenu() });
                        return;
                    }// In case player signs out

                    else if (!player1GamePadState.IsConnected)
                    {
                        isGamePaused = true;
                        resetControllerVibration();
                        ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;
                        ScreenManager.AddScreen(new PauseMenu());
                        return;
                    }// In case controller disconnects

                    // Counts down vibration frames; at zero the rumble stops and the counter is
                    // reset to 10.
                    if (isControllerVibrating)
                    {
                        vibrationCounter--;

                        if (vibrationCounter.Equals(0))
                        {
                            resetControllerVibration();
                        }
                    }

                    //handle timer section
                    if (!timeToRemoveChapterName)
                    {
                        // Records the first second seen; if it truncates to zero, it is captured
                        // again next frame.
                        if (entryTime.Equals(0))
                        {
                            entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                        }

                        elapsedSeconds2 = (int)gameTime.TotalGameTime.TotalSeconds;
                        // Whole-second difference, so with entryTime 12 and a display time of 3
                        // the title goes away when total time reaches 16.
                        if ((elapsedSeconds2 - entryTime) > ScreenManager.ChapterNameDisplayTime)
                        {
                            timeToRemoveChapterName = true;
                        }
                    }

                    // Maps progress 0..35 onto the slider base width: with a 350-pixel base and
                    // progress 17.5 the marker sits 175 pixels from its left edge.
                    AgentSlider.Position.X = AgentSliderBase.Position.X + (1.0f * AgentSliderBase.mSpriteTexture.Width * currentGamePosition)/(35);
                    // Translation-only transform, since sandbags do not rotate; the bounding
                    // rectangle is its screen-space box.
                    sandbagTransform = Matrix.CreateTranslation(new Vector3(-Sandbags1.Origin, 0.0f)) *
                                                                            Matrix.CreateTranslation(new Vector3(Sandbags1.Position, 0.0f));
                    sandbagRectangle =
                        HelperClass.CalculateBoundingRectangle(
                                            new Rectangle(0, 0, Sandbags1.mSpriteTexture.Width, Sandbags1.mSpriteTexture.Height),
                                                                                                        sandbagTransform);

                    sandbag2Transform = Matrix.CreateTranslation(new Vector3(-Sandbags2.Origin, 0.0f)) *
                                                                            Matrix.CreateTranslation(new Vector3(Sandbags2.Position, 0.0f));
                    sandbag2Rectangle =
                        HelperClass.CalculateBoundingRectangle(
                                            new Rectangle(0, 0, Sandbags2.mSpriteTexture.Width, Sandbags2.mSpriteTexture.Height),
                                                                                                        sandbag2Transform);

                    // Machine gun cooldown, one frame per Update.
                    if (reloadTime > 0)
                    {
                        reloadTime--;
                    }
                    
                    //check if it is time to scroll
                    if (Agent_One.Position.X >= SCROLL_STARTPOSITION_X)
                    {
                        if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight) ||
                                                    newKeyBoardState.IsKeyDown(Keys.Right))
                        {
                            // Scrolling uses the previous frame's movement: the scene moves only
                            // if the agent at its current position plus that vector would not
                            // overlap a sandbag.
                            if (goNoGoDecision(new Vector2(Agent_One.Position.X +
                                                    positionVector.X, Agent_One.Position.Y +
                                                    positionVector.Y), gameTime))
                            {
                              // positionVector.X is negative when pushing right, so every layer
                              // moves left by the same amount; shifting the agent too keeps it
                              // where it is on screen. With full right stick the step is -4.5
                              // pixels.
                              BackgroundDesertScene1.Position = 
                                  BackgroundDesertScene1.Position + new Vector2(positionVector.X, 0);
                              BackgroundDesertScene2.Position =
                                  BackgroundDesertScene2.Position + new Vector2(positionVector.X, 0);
                              BackgroundDesertScene3.Position =
                                  BackgroundDesertScene3.Position + new Vector2(positionVector.X, 0);

                              // The shared explosion position is moved with the scene so an
                              // explosion in progress stays attached to the ground.
                              CommonVariables.ExplosionPosition = CommonVariables.ExplosionPosition +
                                  new Vector2(positionVector.X, 0);

                              if (Terror1.Visible)
                              {
                                  Terror1.Position = Terror1.Position + new Vector2(positionVector.X, 0);
                              }
                              if (Terror2.Visible)
                              {
                                  Terror2.Position = Terror2.Position + new Vector2(positionVector.X, 0);
                              }
                              Sandbags1.Position = Sandbags1.Position + new Vector2(positionVector.X, 0);
                              Sandbags2.Position = Sandbags2.Position + new Vector2(positionVector.X, 0);
                              Agent_One.Position = Agent_One.Position + new Vector2(positionVector.X, 0);
                              // 0.01 per scrolling frame; progress only grows while the player
                              // pushes right past the scroll start.
                              currentGamePosition += 0.01f;
                            }
                        }
                    }

                    //Update Background Scene reentry points
                    if (positionVector.X != 0)
                    {
                        if (BackgroundDesertScene1.Position.X < -BackgroundDesertScene1.Size.Width)
                        {
                            BackgroundDesertScene1.Position.X =
                                                BackgroundDesertScene3.Position.X + BackgroundDesertScene3.Size.Width;
                        }
                        else if (BackgroundDesertScene2.Position.X < -BackgroundDesertScene2.Size.Width)
                        {
                            BackgroundDesertScene2.Position.X =
                                                BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width;
                        }
                        else if (BackgroundDesertScene3.Position.X < -BackgroundDesertScene3.Size.Width)
                        {
                            BackgroundDesertScene3.Position.X =
                                                BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width;
                        }
                    }

                    // A sandbag more than 100 pixels off the left edge reappears between one and
                    // two viewport widths to the right; only one sandbag is recycled per frame.
                    if (Sandbags1.Position.X < -100)
                    {
                        Sandbags1.Position = new
                Vector2(vp.Width + (vp.Width * (float)(new Random()).NextDouble()), vp.TitleSafeArea.Bottom * (float)(new Random()).NextDouble());
                    }
                    else if (Sandbags2.Position.X < -100)
                    {
                        Sandbags2.Position = new
                Vector2(vp.Width + (vp.Width * (float)(new Random()).NextDouble()), vp.TitleSafeArea.Bottom * (float)(new Random()).NextDouble());
                    }
                    
                    // Updates each sprite with zero speed and direction; positions are changed
                    // only by the code in this method.
                    Sandbags1.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    Sandbags2.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    Agent_One.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    AlterEgo.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    Terror1.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    Terror2.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    

                    // Reset before reading the left stick, so a frame with the stick centered has
                    // no movement.
                    positionVector = new Vector2(0.0f, 0.0f);

                    //TURN AGENT TOWARDS MOVEMENT DIRECTION
                    if ((player1GamePadState.ThumbSticks.Left.Y != 0) ||
                            (player1GamePadState.ThumbSticks.Left.X != 0))
                    {
                        // The angle is taken from (-X, Y), so positionVector points opposite to
                        // the desired motion and is subtracted below. Full right stick: atan2(0,
                        // -1) is pi, the direction is (-1, 0), positionVector is (-4.5, 0) and the
                        // agent moves 4.5 pixels right.
                        float agentMovementRadian = (float)Math.Atan2(
                                    player1GamePadState.ThumbSticks.Left.Y,
                                    -player1GamePadState.ThumbSticks.Left.X);

                        agentMoveDirection = new Vector2((float)Math.Cos(agentMovementRadian),
                                                                         (float)Math.Sin(agentMovementRadian));
                        float tempAgentOneAngle = agentOneAngle;
                        // Y is negated because screen Y grows downward: stick up gives -pi/2,
                        // which points up the screen.
                        agentOneAngle = (float)Math.Atan2(
                                                  (-1) * player1GamePadState.ThumbSticks.Left.Y,
                                                  player1GamePadState.ThumbSticks.Left.X);
                        
                        positionVector = agentMoveSpeed * agentMoveDirection;

                        // Moves only if the agent at the new position and facing would not overlap
                        // a sandbag; after moving it is clamped to the left limit, the viewport
                        // width and the title-safe top and bottom.
                        if (goNoGoDecision(Agent_One.Position - positionVector, gameTime))
                        {
                            Agent_One.Position -= positionVector;
                            Agent_One.Position.X = MathHelper.Clamp(
                                                            Agent_One.Position.X, agentXClampValue, vp.Width);
                            Agent_One.Position.Y = MathHelper.Clamp(
                                    Agent_One.Position.Y, vp.TitleSafeArea.Top, vp.TitleSafeArea.Bottom);
                            Agent_One.Update(gameTime, Vector2.Zero, Vector2.Zero);
                        }
                        else
                        {
                            // A blocked move also keeps the old facing and zero movement, so the
                            // next frame's scroll step does nothing.
                            agentOneAngle = tempAgentOneAngle;
                            positionVector = new Vector2(0.0f, 0.0f);
                        }
                    }

                    //TURN AGENT TOWARDS AIMING DIRECTION
                    if ((player1GamePadState.ThumbSticks.Right.Y != 0) ||
                            (player1GamePadState.ThumbSticks.Right.X != 0))
                    {
                        float tempAgentOneAngle = agentOneAngle;
                        agentOneAngle = (float)Math.Atan2(
                                                  (-1) * player1GamePadState.ThumbSticks.Right.Y,
                                                  player1GamePadState.ThumbSticks.Right.X);

                        if (!goNoGoDecision(new Vector2(Agent_One.Position.X +
                                                    positionVector.X, Agent_One.Position.Y +
                                                    positionVector.Y), gameTime))
                        {
                            agentOneAngle = tempAgentOneAngle;
                        }
                    }
                    
                    //grenade
                    if (!grenadeDropped && holdExplosion <= 0 &&
                        (player1GamePadState.IsButtonDown(Buttons.RightShoulder) || newKeyBoardState.IsKeyDown(Keys.Space)))
                    {
                        if (!GrenadesInHand.Equals(0))
                        {
                            grenadeDropped = true;
                            GrenadesInHand--;
                            Vector2 direction = new Vector2((float)Math.Cos(agentOneAngle),
                                                                     (float)Math.Sin(agentOneAngle));
                            // The grenade flies in the agent's facing direction at 600 pixels per
                            // second along each axis until its life runs out.
                            grenade._fireBall_Life = 500;
                            grenade.Fire(Agent_One.Position, grenadeSpeed, direction);
                        }
                    }
                    else if (grenadeDropped)
                    {
                        grenade.Update(gameTime);
                        // The grenade turns invisible when it stops, which is taken as the moment
                        // it explodes.
                        if (!grenade.Visible)
                        {
                            AudioManager.PlaySound(ScreenManager, "explosion2");
                            grenadeDropped = false;
                            holdExplosion = 15;
                            // The explosion sprite is placed 200 pixels up and left of the
                            // grenade, and the particles start at that point plus (215, 200), i.e.
                            // 15 pixels right of the grenade.
                            Explosion.Position = new Vector2(grenade.Position.X - 200, grenade.Position.Y - 200);
                            explosionPosition = Explosion.Position + new Vector2(215, 200);
                            UpdateExplosions(explosionPosition);
                        }
                    }
                    else if (holdExplosion > 0)
                    {
                        Explosion.Update(gameTime, Vector2.Zero, Vector2.Zero);
                        if (Explosion.Size.Intersects(Terror1.Size))
                        {
                            Terror1.Visible = false;
                        }
                        else if (Explosion.Size.Intersects(Terror2.Size))
                        {
                            Terror2.Visible = false;
                        }
                    }
                    

                    //UPDATE ENEMY FIGHTERS AND FIRING
                    if (Terror1.Visible)
                    {
                        if (Terror1.Position.X > -100)
                        {
                            terrorOneAngle = HelperClass.TurnToFace(Terror1.Position,
                                    Agent_One.Position, terrorOneAngle, SpotlightTurnSpeed);
                        }
                        else
                        {
                            Terror1.Visible = false;
                            sharpShooter = false;
                        }
                        // Its bullet keeps moving and can still hit even on the frame the enemy
                        // itself is hidden.
                        updateTerrorOneFiring(gameTime);
                    }
                    else
                    {
                        // A hidden enemy respawns the next frame up to 1000 pixels past the right
                        // edge, at a height that keeps it at least 150 pixels above the title-safe
                        // bottom.
                        Terror1.Position = new Vector2(vp.Width + (TERROR_GAP * (float)random.NextDouble()),
                             vp.TitleSafeArea.Top + ((vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 150)
                             * ((float)random.NextDouble())));
                        Terror1.Visible = true;
                    }

                    if (Terror2.Visible)
                    {
                        if (Terror2.Position.X > -100)
                        {
                            terrorTwoAngle = HelperClass.TurnToFace(Terror2.Position,
                                       Agent_One.Position, terrorTwoAngle, SpotlightTurnSpeed);
                        }
                        else
                        {
                            Terror2.Visible = false;
                            sharpShooter = false;
                        }
                        updateTerrorTwoFiring(gameTime);
                    }
                    else if (!Terror2.Visible)
                    {
                        
                        Terror2.Position = new Vector2(vp.Width + (TERROR_GAP * (float)random.NextDouble()),
                                vp.TitleSafeArea.Top + ((vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 150)
                              * ((float)random.NextDouble())));
                        Terror2.Visible = true;
                    }
                    
                    // Player bullets are tested against both enemies after this frame's respawns.
                    UpdateAgentOneFiring(gameTime);

                    // Score is kept between 0 and 100000.
                    player1Points = MathHelper.Clamp(player1Points, 0, 100000);

                    // only for visual-effect. when points change, the
                    //increased or decreased amount is shown slowly on scoreboard
                    player1PointsRunning = player1PointsRunning.Equals(player1Points)?
                        player1PointsRunning : player1PointsRunning < player1Points?
                        player1PointsRunning + 1 : player1PointsRunning - 1;
                    previousKeyboardState = newKeyBoardState;
                    player1PreviousGamePadState = player1GamePadState;

                    // Acts on the integer part of progress, so each case repeats on every frame
                    // while progress stays within that whole number; the repeats only reassign the
                    // same values, and case 35 stops them by changing the state.
                    switch ((int)currentGamePosition)
                    {
                        // At 10 the button hints disappear and the HUD drops back to its lower
                        // position.
                        case 10:
                            showControllerButtons = false;
                            if (!currentGameState.Equals(GameState.OverAndOut))
                            {
                                controllerButtonsYOffset = 0;
                            }
                            break;
                        case INCREASE_BULLETSPEED_LEVEL1:
                            Terror_BulletFiringSpeed = new Vector2(750, 750) + ScreenManager.AdditionalTerrorBoost;
                            break;
                        case INCREASE_BULLETSPEED_LEVEL2:
                            Terror_BulletFiringSpeed = new Vector2(850, 850) + ScreenManager.AdditionalTerrorBoost;
                            break;
                        // Level complete: the state change makes later Updates return early while
                        // the next screen loads.
                        case 35:
                            currentGameState = GameState.MissionAccomplished;
                            moveOnToNextScreen();
                            break;
                    }
                }// Is Screen Active and not Paused
            }//Paused
        }

        //does collision check between agent and sandbags
        private bool goNoGoDecision(Vector2 newPosition, GameTime theGameTime)
        {
            // Returns true when the agent, placed at newPosition with its current facing, would
            // not touch either sandbag. AlterEgo is left at the tested position, and the enemy
            // firing methods later use that position as the agent's hit shape.
            bool goDecision = true;
            AlterEgo.Position = newPosition;
            // Transform order: move the texture center to the origin, rotate by the facing, then
            // translate to the test position.
            Matrix alterEgoTransform = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                                                           Matrix.CreateRotationZ(agentOneAngle) *
                                                           Matrix.CreateTranslation(new Vector3(AlterEgo.Position, 0.0f));
            Rectangle alterEgoRectangle =
                HelperClass.CalculateBoundingRectangle(
                                    new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height),
                                                                                                alterEgoTransform);
            // A cheap bounding-box test comes first; the per-pixel test runs only when the boxes
            // overlap. Sandbags2 is checked only when the box misses Sandbags1.
            if (alterEgoRectangle.Intersects(sandbagRectangle))
            {
                if (HelperClass.IntersectPixels(alterEgoTransform,
                    AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height, agentOneTextureData,
                    sandbagTransform, Sandbags1.mSpriteTexture.Width, Sandbags1.mSpriteTexture.Height, sandbagTextureData))
                {
                    goDecision = false;
                }
            }
            else if (alterEgoRectangle.Intersects(sandbag2Rectangle))
            {
                if (HelperClass.IntersectPixels(alterEgoTransform,
                    AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height, agentOneTextureData,
                    sandbag2Transform, Sandbags2.mSpriteTexture.Width, Sandbags2.mSpriteTexture.Height, sandbagTextureData))
                {
                    goDecision = false;
                }
            }
            return goDecision;
        }

        /// <summary>
        /// Moves player bullets and resolves their hits, then handles the trigger. Player bullets
        /// are tested only by bounding box, against enemy boxes built from each enemy's rotation
        /// around its right-middle origin.
        /// </summary>
        private void UpdateAgentOneFiring(GameTime theGameTime)
        {
            Matrix terror1Transform = Matrix.CreateTranslation(new Vector3(-terror1Origin, 0.0f)) *
                                                           Matrix.CreateRotationZ(terrorOneAngle) *
                                                           Matrix.CreateTranslation(new Vector3(Terror1.Position, 0.0f));
            Rectangle terror1Rectangle =
                HelperClass.CalculateBoundingRectangle(
                                    new Rectangle(0, 0, Terror1.mSpriteTexture.Width, Terror1.mSpriteTexture.Height),
                                    terror1Transform);

            Matrix terror2Transform = Matrix.CreateTranslation(new Vector3(-terror2Origin, 0.0f)) *
                                                           Matrix.CreateRotationZ(terrorTwoAngle) *
                                                           Matrix.CreateTranslation(new Vector3(Terror2.Position, 0.0f));
            Rectangle terror2Rectangle =
                HelperClass.CalculateBoundingRectangle(
                                    new Rectangle(0, 0, Terror2.mSpriteTexture.Width, Terror2.mSpriteTexture.Height),
                                    terror2Transform);

            // Update the player1 projectile position
            foreach (Fireball localFireball in agentOneBullets)
            {
                if (localFireball.Visible)
                {
                    localFireball.Update(theGameTime);
                    // Sandbags stop a bullet before any enemy test, so a bullet that overlaps both
                    // is lost to the sandbag.
                    if ((localFireball.Size.Intersects(sandbagRectangle)) ||
                                (localFireball.Size.Intersects(sandbag2Rectangle)))
                    {
                        localFireball.Visible = false;
                        AudioManager.PlaySound(ScreenManager, "Explosion3");
                    }
                    else if (localFireball.Size.Intersects(terror1Rectangle))
                    {
                        // A kill hides the enemy, which makes Update respawn it next frame, adds
                        // 200 points and counts the hit in the stage statistics.
                        localFireball.Visible = false;
                        Terror1.Visible = false;
                        player1Points = player1Points + HIT_TERROR;

                        ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget++;
                        AudioManager.PlaySound(ScreenManager, "Explosion");
                        Agent1Kills++;
                        fadeOffEffect.AddParticles(Terror1.Position);
                    }
                    else if (localFireball.Size.Intersects(terror2Rectangle))
                    {
                        localFireball.Visible = false;
                        Terror2.Visible = false;
                        player1Points = player1Points + HIT_TERROR;

                        ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget++;
                        AudioManager.PlaySound(ScreenManager, "Explosion");
                        Agent1Kills++;
                        fadeOffEffect.AddParticles(Terror2.Position);
                    }
                }
            }

            //Fire
            if (player1GamePadState.IsButtonDown(Buttons.RightTrigger) && BulletInventory > 0)
            {
                if (ScreenManager.SelectedGun.Equals(ScreenManager.GunType.MachineGun))
                {
                    if (reloadTime.Equals(0))
                    {
                        // Inventory and the shot count drop before ShootBullet looks for a free
                        // pooled bullet.
                        BulletInventory--;
                        ShootBullet(Agent_One, agentOneAngle);
                        AudioManager.PlaySound(ScreenManager, "GunFiringSound");
                        reloadTime = 10;
                        Agent1ShotsFired++;
                    }
                    
                }
                else if (player1PreviousGamePadState.IsButtonUp(Buttons.RightTrigger))
                {
                    BulletInventory--;
                    ShootBullet(Agent_One, agentOneAngle);
                    AudioManager.PlaySound(ScreenManager, "GunFiringSound");
                    Agent1ShotsFired++;
                }
            }
        }

        /// <summary>
        /// Whole-number percentage of shots that downed an enemy, e.g. 3 kills from 8 shots gives
        /// 37. With no kills it returns 10 instead of 0.
        /// </summary>
        private int getHitPercentage(int shotsFired, int kills)
        {
            if (kills.Equals(0))
            {
                return 10;
            }
            else
            {
                return ((100 * kills)/shotsFired);
            }
        }

        /// <summary>
        /// Moves Terror1's bullet, resolves hits on sandbags or the agent, and relaunches the
        /// bullet when its countdown ends.
        /// </summary>
        private void updateTerrorOneFiring(GameTime theGameTime)
        {
            // The agent's hit shape is built from AlterEgo's position, last set by goNoGoDecision,
            // rotated by the agent's facing.
            Matrix agentOneTransform = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                                                           Matrix.CreateRotationZ(agentOneAngle) *
                                                           Matrix.CreateTranslation(new Vector3(AlterEgo.Position, 0.0f));
            Rectangle agentOneRectangle =
                HelperClass.CalculateBoundingRectangle(
                                    new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height),
                                    agentOneTransform);

            foreach (Fireball localFireball in terror1Bullets)
            {
                if (localFireball.Visible)
                {
                    localFireball.Update(theGameTime);

                    //get transform matrix and bounding rectangle for bullet
                    Matrix bulletTransform = Matrix.CreateTranslation(new Vector3(localFireball.Position, 0.0f));
                    Rectangle bulletRectangle = HelperClass.CalculateBoundingRectangle(
                                    new Rectangle(0, 0, localFireball.mSpriteTexture.Width,
                                                        localFireball.mSpriteTexture.Height),
                                                                               bulletTransform);
                    // Sandbags absorb enemy bullets before the agent is tested.
                    if ((localFireball.Size.Intersects(sandbagRectangle)) ||
                                (localFireball.Size.Intersects(sandbag2Rectangle)))
                    {
                        localFireball.Visible = false;
                    }
                    else if (localFireball.Size.Intersects(agentOneRectangle))
                    {
                        if (HelperClass.IntersectPixels(bulletTransform, localFireball.mSpriteTexture.Width,
                            localFireball.mSpriteTexture.Height, bulletTextureData,
                            agentOneTransform, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height,
                            agentOneTextureData))
                        {
                            AudioManager.PlaySound(ScreenManager, "hithard");
                            elusiveCombatant = false;
                            // Vibration is started only when the session allows it; Update stops
                            // it after 10 frames.
                            if (ScreenManager.SessionParameters.gameVibrationEnabled)
                            {
                                isControllerVibrating = true;
                                GamePad.SetVibration(controllingPlayer, 1.0f, 1.0f);
                            }

                            // Each hit costs 50 points and 13 health and is counted in the stage
                            // statistics.
                            player1Points = player1Points - TAKEHIT_TERROR;
                            ScreenManager.CurrentStageStatistics._hitsTaken++;
                            agentOneHealthLevel -= healthDecrement;

                            if (agentOneHealthLevel <= healthBarAlertLevel)
                            {
                                healthBarColor = Color.Red;
                                if (agentOneHealthLevel <= 0)
                                {
                                    controllerButtonsYOffset = 35;
                                    AudioManager.PlaySound(ScreenManager, "Hurt");
                                    // Death switches to OverAndOut and cancels any grenade in
                                    // flight or explosion in progress.
                                    currentGameState = GameState.OverAndOut;
                                    grenadeDropped = false;
                                    holdExplosion = 0; //Just In case Grenade got dropped and he was hit/dead and Mission isnt over yet
                                    
                                }// DEAD !!!
                            }
                            //this bullet has done its job
                            localFireball.Visible = false;
                        }
                    }
                }
                //TERROR FIRING TIMING
                else
                {
                    // While the bullet is hidden the countdown runs once per frame; with an
                    // interval of 60 the enemy fires again on the 61st frame after its bullet
                    // disappears. The bullet starts at the enemy position along the enemy's
                    // facing, with life 700.
                    if (terror1MissileRespawnInterval.Equals(0))
                    {
                        localFireball.Visible = true;
                        localFireball._fireBall_Life = 700;
                        Vector2 direction = new Vector2((float)Math.Cos(terrorOneAngle), (float)Math.Sin(terrorOneAngle));
                        localFireball.Fire(Terror1.Position, Terror_BulletFiringSpeed, direction);
                        terror1MissileRespawnInterval = ScreenManager.GroundDefenceMissileRespawnInterval;
                    }
                    else
                    {
                        terror1MissileRespawnInterval = (terror1MissileRespawnInterval.Equals(0))? 0 : terror1MissileRespawnInterval - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Same logic as updateTerrorOneFiring, applied to Terror2, its bullet pool and its own
        /// countdown.
        /// </summary>
        private void updateTerrorTwoFiring(GameTime theGameTime)
        {
            // Uses the same AlterEgo-based hit shape for the agent.
            Matrix agentOneTransform = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                                                           Matrix.CreateRotationZ(agentOneAngle) *
                                                           Matrix.CreateTranslation(new Vector3(AlterEgo.Position, 0.0f));
            Rectangle agentOneRectangle =
                HelperClass.CalculateBoundingRectangle(
                                    new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height),
                                                                                                agentOneTransform);

            foreach (Fireball localFireball in terror2Bullets)
            {
                if (localFireball.Visible)
                {
                    localFireball.Update(theGameTime);

                    //get transform matrix and bounding rectangle for bullet
                    Matrix bulletTransform = Matrix.CreateTranslation(new Vector3(localFireball.Position, 0.0f));
                    Rectangle bulletRectangle = HelperClass.CalculateBoundingRectangle(
                                    new Rectangle(0, 0, localFireball.mSpriteTexture.Width,
                                                        localFireball.mSpriteTexture.Height),
                                                                               bulletTransform);
                    // Sandbags absorb the bullet before the agent is tested.
                    if ((localFireball.Size.Intersects(sandbagRectangle)) ||
                                (localFireball.Size.Intersects(sandbag2Rectangle)))
                    {
                        localFireball.Visible = false;
                    }
                    else if (localFireball.Size.Intersects(agentOneRectangle))
                    {
                        // Bounding boxes first, then pixels, as for the first enemy.
                        if (HelperClass.IntersectPixels(bulletTransform, localFireball.mSpriteTexture.Width,
                            localFireball.mSpriteTexture.Height, bulletTextureData,
                            agentOneTransform, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height,
                            agentOneTextureData))
                        {
                            AudioManager.PlaySound(ScreenManager, "hithard");
                            elusiveCombatant = false;
                            if (ScreenManager.SessionParameters.gameVibrationEnabled)
                            {
                                isControllerVibrating = true;
                                GamePad.SetVibration(controllingPlayer, 1.0f, 1.0f);
                            }

                            // Same penalties as the first enemy: 50 points, 13 health and a hit
                            // taken.
                            player1Points = player1Points - TAKEHIT_TERROR;
                            ScreenManager.CurrentStageStatistics._hitsTaken++;
                            agentOneHealthLevel -= healthDecrement;

                            if (agentOneHealthLevel <= healthBarAlertLevel)
                            {
                                healthBarColor = Color.Red;
                                if (agentOneHealthLevel <= 0)
                                {
                                    controllerButtonsYOffset = 35;
                                    AudioManager.PlaySound(ScreenManager, "Hurt");
                                    // Death switches to OverAndOut and cancels grenade and
                                    // explosion state.
                                    currentGameState = GameState.OverAndOut;
                                    grenadeDropped = false;
                                    holdExplosion = 0; //Just In case Grenade got dropped and he was hit/dead and Mission isnt over yet
                                }// DEAD !!!
                            }
                            //this bullet has done its job
                            localFireball.Visible = false;
                        }
                    }
                }
                //TERROR FIRING TIMING
                else
                {
                    // Fires when the countdown is zero, then reloads it from
                    // ScreenManager.GroundDefenceMissileRespawnInterval.
                    if (terror2MissileRespawnInterval.Equals(0))
                    {
                        localFireball.Visible = true;
                        localFireball._fireBall_Life = 700;
                        Vector2 direction = new Vector2((float)Math.Cos(terrorTwoAngle), (float)Math.Sin(terrorTwoAngle));
                        localFireball.Fire(Terror2.Position, Terror_BulletFiringSpeed, direction);
                        terror2MissileRespawnInterval = ScreenManager.GroundDefenceMissileRespawnInterval;
                    }
                    else
                    {
                        terror2MissileRespawnInterval = (terror2MissileRespawnInterval.Equals(0)) ? 0 : terror2MissileRespawnInterval - 1;
                    }
                }
            }
        }


        //search for available bullet and fire it
        private void ShootBullet(Sprite agent, float agentAngle)
        {
            // Launches the first hidden bullet from the agent's center along its facing at 1600
            // pixels per second per axis. If all five are in flight, no bullet is launched, but
            // muzzle smoke still appears.
            Vector2 direction = new Vector2((float)Math.Cos(agentAngle),
                                                       (float)Math.Sin(agentAngle));
            foreach (Fireball localFireball in agentOneBullets)
            {
                if (!localFireball.Visible)
                {
                    localFireball.Fire(agent.Position, agentBulletSpeed, direction);
                    break;
                }
            }
            UpdateGunFireSmoke();
        }

       

        /// <summary> This is called when the game should draw itself. </summary>
        public override void Draw(GameTime gameTime)
        {
            // Drawn back to front: background tiles, sandbags, grenade or explosion, bullets,
            // agent, enemies, then the HUD on top.
            ScreenManager.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();

            BackgroundDesertScene3.Draw(spriteBatch);
            BackgroundDesertScene2.Draw(spriteBatch);
            BackgroundDesertScene1.Draw(spriteBatch);

            Sandbags1.Draw(spriteBatch);
            Sandbags2.Draw(spriteBatch);

            if (grenadeDropped)
            {
                // The spin advances once per Draw call, so its speed follows the draw rate.
                grenadeInMotionAngle += 0.1f;
                if (grenadeInMotionAngle > 359)
                {
                    grenadeInMotionAngle = 0;
                }
                spriteBatch.Draw(grenade.mSpriteTexture, grenade.Position, null,
                                 Color.White, grenadeInMotionAngle, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            }
            else if (holdExplosion > 0)
            {
                Explosion.Draw(spriteBatch);
                // The explosion's lifetime is counted in drawn frames; Update's overlap test runs
                // while this is above zero.
                holdExplosion--; //reduce until 0
            }
            //draw bullets
            foreach (Fireball localFireball in agentOneBullets)
            {
                localFireball.Draw(spriteBatch);
            }
            foreach (Fireball localFireball in terror1Bullets)
            {
                localFireball.Draw(spriteBatch);
            }
            foreach (Fireball localFireball in terror2Bullets)
            {
                localFireball.Draw(spriteBatch);
            }

            //draw agent
            spriteBatch.Draw(Agent1Crosshair.mSpriteTexture, Agent_One.Position, null,
                Color.White, 0.0f, agentOrigin, 1.0f,
                    SpriteEffects.None, 0.0f);

            // Rotated around agentOrigin so the drawn agent matches the center-based collision
            // transform.
            spriteBatch.Draw(Agent_One.mSpriteTexture, Agent_One.Position, null,
                Color.White, agentOneAngle, agentOrigin, 1.0f,
                    SpriteEffects.None, 0.0f);
            
            // Enemies are drawn around their right-middle origin, the same point their collision
            // transforms use.
            spriteBatch.Draw(Terror1.mSpriteTexture, Terror1.Position, null,
                    Color.White, terrorOneAngle, terror1Origin, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(Terror2.mSpriteTexture, Terror2.Position, null,
                    Color.White, terrorTwoAngle, terror2Origin, 1.0f, SpriteEffects.None, 0.0f);
            
            AgentSliderBase.Draw(spriteBatch);
            AgentSlider.Draw(spriteBatch);

            // Black copy one pixel down-right, then white on top, for a shadowed score.
            spriteBatch.DrawString(spriteFont, "Points: " + player1PointsRunning.ToString(),
                                   new Vector2(TopRightGuage_XPosition, (vp.TitleSafeArea.Top + INCREASE_BULLETSPEED_LEVEL1)) + shadowOffset,
                                                                                                        Color.Black);
            spriteBatch.DrawString(spriteFont, "Points: " + player1PointsRunning.ToString(),
                                   new Vector2(TopRightGuage_XPosition, (vp.TitleSafeArea.Top + INCREASE_BULLETSPEED_LEVEL1)),
                                   Color.White);

            #region Display Gauge Segment
            //Counter Background
            spriteBatch.Draw(CountersBackground.mSpriteTexture,
                            new Vector2(CountersBackground.Position.X,
                                CountersBackground.Position.Y - controllerButtonsYOffset),
                       null, Color.White,
                       0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);


                // Picks a 27 by 81 frame from the meter sheet by lost health: health 61 gives (100
                // - 61) / 10 = 3, so the frame starts at X 81; full health uses frame 0 and -4
                // health uses frame 10 at X 270.
                spriteBatch.Draw(AccuracyMeter.mSpriteTexture,
                        new Vector2(AccuracyMeter.Position.X, AccuracyMeter.Position.Y - controllerButtonsYOffset),
                        new Rectangle((((100 - (int)agentOneHealthLevel) / 10) * 27), 0, 27, 81),
                        Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            // Same sign-in check that decided whether Agent1Thumbnail was created.
            if (Gamer.SignedInGamers[controllingPlayer] != null)
                {
                    spriteBatch.Draw(Agent1Thumbnail.mSpriteTexture,
                            new Vector2(Agent1Thumbnail.Position.X, Agent1Thumbnail.Position.Y - controllerButtonsYOffset),
                            null, Color.White,
                            0.0f, Vector2.Zero, 0.35f, SpriteEffects.None, 0.0f);
                }
            #endregion display Gauge Segment

            
                spriteBatch.Draw(AgentsGun.mSpriteTexture, 
                    new Vector2(AgentsGun.Position.X, AgentsGun.Position.Y - controllerButtonsYOffset),
                    null, Color.White,
                        0.0f, Vector2.Zero, AgentsGun.Scale, SpriteEffects.None, 0.0f);

                // Shows one 1000 by 100 band of the chapter names sheet until the display time has
                // passed.
                if (!timeToRemoveChapterName)
                {
                    spriteBatch.Draw(ChapterName.mSpriteTexture, ChapterName.Position,
                        new Rectangle(0, 501, 1000, 100), Color.White,
                            0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
                }

                // Bottom-left HUD items are all raised by controllerButtonsYOffset so they clear
                // the button hint row.
                spriteBatch.Draw(GrenadeLogo.mSpriteTexture, new Vector2(GrenadeLogo.Position.X,
                        GrenadeLogo.Position.Y - controllerButtonsYOffset),
                        null, Color.White,
                            0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

                // Grenade count with shadow, 10 pixels right of the grenade icon.
                spriteBatch.DrawString(spriteFont, GrenadesInHand.ToString(), new Vector2((GrenadeLogo.Position.X + GrenadeLogo.mSpriteTexture.Width +
                    10), GrenadeLogo.Position.Y - controllerButtonsYOffset) + shadowOffset,
                        Color.Black);
                spriteBatch.DrawString(spriteFont, GrenadesInHand.ToString(), new Vector2((GrenadeLogo.Position.X + GrenadeLogo.mSpriteTexture.Width +
                    10), GrenadeLogo.Position.Y - controllerButtonsYOffset),
                        Color.White); 

                // Bullet count with shadow, right of the gun icon and 5 pixels lower.
                spriteBatch.DrawString(spriteFont, BulletInventory.ToString(), new Vector2(
                    (AgentsGun.Position.X + gunLogoWidth + 10), (AgentsGun.Position.Y + 5) - controllerButtonsYOffset) + shadowOffset,
                        Color.Black);
                spriteBatch.DrawString(spriteFont, BulletInventory.ToString(), new Vector2(
                    (AgentsGun.Position.X + gunLogoWidth + 10), (AgentsGun.Position.Y + 5) - controllerButtonsYOffset),
                        Color.White);

           

            // During play, four 288 by 54 cells of the button sheet are drawn at 0.65 scale as
            // hints, until progress reaches 10.
            if (currentGameState.Equals(GameState.MissionInProgress))
            {
                if (showControllerButtons)
                {
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left,
                        vp.TitleSafeArea.Bottom - INCREASE_BULLETSPEED_LEVEL2), new Rectangle(0, 55, 288, 54),
                    Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);// FIRE

                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left+160,
                        vp.TitleSafeArea.Bottom - INCREASE_BULLETSPEED_LEVEL2), new Rectangle(0, 271, 288, 54),
                    Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);// GRENADE

                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left+320,
                       vp.TitleSafeArea.Bottom - INCREASE_BULLETSPEED_LEVEL2), new Rectangle(0, 217, 288, 54),
                    Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);// RIGHT STICK

                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left+510,
                        vp.TitleSafeArea.Bottom - INCREASE_BULLETSPEED_LEVEL2), new Rectangle(0, 379, 288, 54),
                    Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);//  LEFT STICK
                }
            }

            else if (currentGameState.Equals(GameState.OverAndOut))
            {
                BustedLogo.Draw(spriteBatch);

                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left,
                        vp.TitleSafeArea.Bottom - INCREASE_BULLETSPEED_LEVEL2), new Rectangle(0, 109, 288, 54),
                        Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);//Abort

                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 160,
                        vp.TitleSafeArea.Bottom - INCREASE_BULLETSPEED_LEVEL2), new Rectangle(0, 325, 288, 54),
                        Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);//Start

            }
            spriteBatch.End();

            // If the game is transitioning between screens, fade it
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        /// <summary>
        /// Stops the rumble and resets the countdown so the next hit vibrates for the full 10
        /// frames.
        /// </summary>
        private void resetControllerVibration()
        {
            GamePad.SetVibration(controllingPlayer, 0.0f, 0.0f);
            isControllerVibrating = false;
            vibrationCounter = 10;
        }

        /// <summary>
        /// Resets the level to its entry values: inventories and score come again from
        /// ScreenManager, positions, health, speed and progress go back to their starting values,
        /// and stage hit statistics are zeroed.
        /// </summary>
        private void restartGame()
        {
            if (isControllerVibrating)
            {
                resetControllerVibration();
            }
            // Zero because the button hints are no longer shown after a restart, so the HUD sits
            // in its lower position.
            controllerButtonsYOffset = 0;  //To adjust location for controller Buttons
            currentGameState = GameState.MissionInProgress;
            GrenadesInHand = ScreenManager.GrenadeCount;
            BulletInventory = ScreenManager.BulletCount;
            player1Points = ScreenManager.PointsEarned;
            player1PointsRunning = player1Points;
            Agent_One.Position = new
                Vector2(vp.TitleSafeArea.Left + 120, vp.TitleSafeArea.Y + 100);
            Sandbags1.Position = new
                Vector2(vp.TitleSafeArea.Left + 200, vp.TitleSafeArea.Y + 200);
            Sandbags2.Position = new
                Vector2(250 + 2000 * (float)random.NextDouble(), vp.TitleSafeArea.Bottom * (float)random.NextDouble());

            // After a restart both enemies start at fixed points just past the right title-safe
            // edge instead of at random positions.
            Terror1.Position = new Vector2(vp.TitleSafeArea.Right + 100, vp.TitleSafeArea.Y + 200);
            Terror2.Position = new Vector2(vp.TitleSafeArea.Right + 50, vp.TitleSafeArea.Y + 400);

            BackgroundDesertScene1.Position = new Vector2(0, 0);
            agentOneHealthLevel = 100;
            Terror_BulletFiringSpeed = new Vector2(650, 650) + ScreenManager.AdditionalTerrorBoost;

            currentGamePosition = 0.0f;
            healthBarColor = Color.LightGreen;

            // Tiles are laid end to end again from zero.
            BackgroundDesertScene1.Position = new Vector2(0, 0);
            BackgroundDesertScene2.Position = new Vector2(BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width, 0);
            BackgroundDesertScene3.Position = new Vector2(BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width, 0);

            // Medals become reachable again for the new attempt.
            sharpShooter = true;
            elusiveCombatant = true;

            ScreenManager.CurrentStageStatistics._groundDefenceHits = 0;
            ScreenManager.CurrentStageStatistics._hitsOnTarget = 0;
            ScreenManager.CurrentStageStatistics._hitsTaken = 0;

            // Clears any grenade in flight or explosion in progress.
            grenadeDropped = false;
            holdExplosion = 0;

            // Hides every bullet so nothing from the last attempt keeps flying; enemy bullets then
            // wait for their countdowns.
            foreach (Fireball localFireball in agentOneBullets)
            {
                localFireball.Visible = false;
            }
            foreach (Fireball localFireball in terror1Bullets)
            {
                localFireball.Visible = false;
            }
            foreach (Fireball localFireball in terror2Bullets)
            {
                localFireball.Visible = false;
            }
        }

        #endregion Update and Draw
        #region Particle System Services

        //remove all particle system components from auto update and draw pipeline
        private void removeParticleSystemComponents()
        {
            // Takes the four particle systems out of the Game's update and draw loop; called on
            // each path that leaves this screen shown here.
            ScreenManager.Game.Components.Remove(this.explosion);
            ScreenManager.Game.Components.Remove(this.smoke);
            ScreenManager.Game.Components.Remove(this.fadeOffEffect);
            ScreenManager.Game.Components.Remove(this.smokeAfterGunFiring);
        }

        #endregion
        #region Medal Calculation Service

        /// <summary>
        /// Completes the level: records results and inventories on ScreenManager, sets medals and
        /// the share message, stops vibration and particles, and loads the next screen.
        /// </summary>
        void moveOnToNextScreen()
        {
            //check for sharpshooter medal and elusive combatant medal
            AudioManager.Action1Music.Pause();
            // Bullets used is the entry count minus what is left, e.g. 120 at entry and 85 left
            // gives 35.
            ScreenManager.CurrentStageStatistics._pointsEarned = player1Points;
            ScreenManager.CurrentStageStatistics._missilesUsed = BulletInventoryOnScreenEntry - BulletInventory;

            // Remaining bullets and grenades are written under both the gunship names and the
            // counts this screen reads on entry.
            ScreenManager.PointsEarned = player1Points;
            ScreenManager.GunshipBullets = BulletInventory;
            ScreenManager.GunshipBombs = GrenadesInHand;
            ScreenManager.BulletCount = BulletInventory;
            ScreenManager.GrenadeCount = GrenadesInHand;
            
                ScreenManager.LeaderMissionStats.Is2PlayerGame = ScreenManager.Is2PlayerGame;
                ScreenManager.LeaderMissionStats.MissionLevel = (int)ScreenManager.MissionLevel;
                ScreenManager.LeaderMissionStats.PurchasedGunType = (int)ScreenManager.SelectedGun;

                ScreenManager.LeaderMissionStats.TotalGrenadeCount = ScreenManager.GrenadeCount;
                ScreenManager.LeaderMissionStats.TotalBulletCount = ScreenManager.BulletCount;
                ScreenManager.LeaderMissionStats.TotalPoints = ScreenManager.PointsEarned;
                // Records this level as stage 7 in the leader statistics.
                ScreenManager.LeaderMissionStats.StageLevel = 7;

                ScreenManager.TellAFriendThisMessage = "I 'ROCK' at Kapture. Just completed Ground Battle chapter. Marching confidently ahead..";

                // Medals earned only if no enemy escaped off the left edge and no hit was taken
                // during the attempt.
                ScreenManager.LeaderMissionStats.Medal22_SharpShooter = sharpShooter;
                ScreenManager.LeaderMissionStats.Medal34_ElusiveCombatant = elusiveCombatant;
            

                // Finishing on the hard level also awards the superstar medal and replaces the
                // share message.
                if (ScreenManager.MissionLevel.Equals(ScreenManager.MissionLevels.Hard))
                {
                    ScreenManager.LeaderMissionStats.Medal52_SuperStar = true;
                    ScreenManager.TellAFriendThisMessage =
                        "I 'ROCK' at Kapture. Just earned a Superstar Medal.";
                }
                resetControllerVibration();
                this.removeParticleSystemComponents();
                // Loads a background screen and the mission objective screen through the loading
                // screen.
                LoadingScreen.Load(ScreenManager, true, 
                    new GameScreen[] { new BackgroundScreen(), new MissionObjectiveScreen_TraderJoze2() });
            }

            #endregion Medal Calculation Service
            #region Enumerated type - GameState

            /// <summary>
            /// Three gameplay states: playing, dead and waiting for restart or abort, and completed
            /// with the next screen loading.
            /// </summary>
            private enum GameState
            {
                MissionInProgress,   // On gameplay screen
                OverAndOut,          // Player Overwhelmed
                MissionAccomplished  // On to next screen after this
            }

             #endregion Enumerated type - GameState
        }
    }
