/*
 * Runs one two-player stage as a screen. LoadContent builds every sprite, the bullet pools, the
 * particle systems and the list of points where the enemy throws a grenade; the screen manager
 * then calls Update and Draw each frame. Update reads both gamepads and moves and aims each agent,
 * but a move or turn only goes ahead if a pixel-level test against the sandbags and the other
 * agent allows it. It scrolls the desert and every actor left when a leading agent pushes right
 * past x 400, and it runs the grenades, the two enemies' fire, the health and mobility meters and
 * the end conditions. Transforms and rectangles built late in one Update are read by collision
 * checks early in the next, so the order of steps inside Update matters. Progress is kept in
 * currentGamePosition, which grows by 0.01 per scroll step: passing 35 completes the stage, and
 * either agent's health reaching zero switches to a game-over state that waits for retry or abort.
 */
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

namespace GameStateManagement
{
    /// <summary>
    /// This screen implements the two player 'Engage the Boss' stage, in which
    /// both agents fight their way through the desert.
    /// </summary>
    class TwoPlayer_EngageTheBoss : GameScreen
    {
        /// <summary>
        /// Update branches on this value. MissionInProgress runs the full frame. OverAndOut only
        /// listens for retry (Y on the first pad) and abort (X on either pad). MissionAccomplished
        /// makes Update return at once, after moveOnToNextScreen has handed control to the next
        /// screen.
        /// </summary>
        enum GameState {MissionInProgress, OverAndOut, MissionAccomplished};

        /// <summary>
        /// Set by HandleInput when pause is requested and cleared on each HandleInput call. While
        /// the screen is inactive, Update reads it to decide whether to refresh the stored pad
        /// readings.
        /// </summary>
        bool isGamePaused = false;

        // Per frame turn speed.
        const float SpotlightTurnSpeed = 0.25f;
        const float agentTurnSpeed = 0.5f;
        const float terrorTurnSpeed = 0.5f;
        const float scrollScale = 0.75f;

        /// <summary>
        /// An agent must be at or past this screen X, and be holding the left stick right, before
        /// the scene may scroll. Each scroll step carries the leader back by the same distance it
        /// just moved, so it holds near this line while the desert moves.
        /// </summary>
        const int SCROLL_STARTPOSITION_X = 400;
        /// <summary>
        /// Width of the random band beyond the right edge of the viewport in which a terror
        /// respawns: X is drawn from [vp.Width, vp.Width + 1000).
        /// </summary>
        const int TERROR_GAP = 1000;                    // Creates gap between terrors
        const int HIT_TERROR = 200;
        const int HIT_HELICOPTER = 50;
        /// <summary>
        /// Whatever its name suggests, this value of 100 also serves in Draw as full health when
        /// picking the accuracy meter frame, and in LoadContent as the vertical offset that places
        /// the chapter title.
        /// </summary>
        const int HIT_FACILITY = 100;
        const int HIT_MISS = -10;
        const int TAKEHIT_TERROR = 50;
        
        /// <summary>
        /// Upper bound of each mobility meter. The meters are clamped to 1..5 each frame, and Draw
        /// picks a 50-pixel-high band per point, so a larger bound would address bands further down
        /// the MobilityMeter texture.
        /// </summary>
        const int mobilityBarMaxStrength = 5;

        /// <summary>
        /// Frames left before each terror's single bullet is fired again after it has vanished. The
        /// counter is reloaded from ScreenManager.GroundDefenceMissileRespawnInterval after every
        /// shot. It starts at zero, so a terror fires on its first frame with no bullet in flight.
        /// </summary>
        int terror1MissileRespawnInterval;
        int terror2MissileRespawnInterval;

        // The Cool Guys
        Sprite Agent1Thumbnail;               // 1st player's profile pic
        Sprite Agent2Thumbnail;               // 2nd player's profile pic

        /// <summary>
        /// Its texture, centre and pixel data stand in for both agents in every pixel test, and
        /// goNoGoDecision moves it to whatever position is being probed.
        /// </summary>
        Sprite AlterEgo;                      // A substitute for checking pixel collisions in the texture data
        Vector2 alterEgoOrigin;

        Sprite ChapterName;                   // Displays chapter name

        Sprite ControllerButtons;             // Displays controller buttons and their mappings

        Sprite GrenadeLogo;                 // Logo on agent's top right hand corner

        Sprite AccuracyMeterAgent1;       // Health display for 1st player
        Sprite AccuracyMeterAgent2;       // Health display for 2nd player

        Sprite CountersBackgroundAgent1;
        Sprite CountersBackgroundAgent2;

        Sprite Agent1Crosshair;               // Cross hairs for agent 1
        Sprite Agent2Crosshair;               // Cross hairs for agent 2

        Sprite AgentSlider;                   // Displays the two players as they progress
        Sprite AgentSliderBase;

        Sprite BulletForTexture;

        /// <summary>
        /// One grenade object is shared by both players, and grenadeDropped allows only one in
        /// flight at a time.
        /// </summary>
        Fireball grenade;                     // Grenade thrown by Agent 1

        // For pixel collision purpose
        Color[] agentOneTextureData;
        Color[] sandbagTextureData;
        Color[] missileTextureData;
        Color[] bulletTextureData;
        Color[] grenadeExplosionTextureData;
        
        /// <summary>
        /// Rebuilt at the start of each active Update, before any movement test, so that
        /// goNoGoDecision and the bullet loops see the sandbags where the last scroll step left
        /// them.
        /// </summary>
        Matrix sandbagTransform;
        Rectangle sandbagRectangle;
        /// <summary>
        /// Each terror's pivot is the midpoint of its texture's right edge (full width, half
        /// height), so a terror rotates about that point rather than about its centre.
        /// </summary>
        Vector2 terror1Origin;
        Vector2 terror2Origin;

        /// <summary>
        /// True while a hit rumble is running. Update counts vibrationCounter down from 10 once per
        /// in-progress frame and stops both pads when it reaches zero.
        /// </summary>
        bool isControllerVibrating = false;
        
        /// <summary>
        /// Added to HUD text positions to draw a black copy of the text one pixel down and right,
        /// underneath the white text.
        /// </summary>
        Vector2 shadowOffset = new Vector2(1, 1);

        Vector2 agent1Origin;
        Vector2 agent2Origin;
       
        // To move the gun nozzle to any position we will first calculate the diff
        // between the agent and the new gun nozzle location
        Vector2 diffBetweenNozzleAgent;

        SpriteBatch spriteBatch;
       
        /// <summary>
        /// Left edge of the title-safe area. The trailing agent must be right of it for a scroll
        /// step to happen, so scrolling stops once that agent has been carried back to this edge.
        /// </summary>
        int Scroll_MinThreshold;

        /// <summary>
        /// Spin angles in radians for the in-flight agent grenade and enemy grenade sprites; Draw
        /// advances them.
        /// </summary>
        float grenadeInMotionAngle = 0f;
        float grenadeInMotionAngleOz = 0f;

        // Gamepad state for both players
        GamePadState player1GamePadState;
        /// <summary>
        /// The previous readings give edge detection: a press counts when a button is down now and
        /// was up last frame. They are copied from the current readings near the end of Update.
        /// </summary>
        GamePadState player1PreviousGamePadState;

        GamePadState player2GamePadState;
        GamePadState player2PreviousGamePadState;

        /// <summary>
        /// Taken from ScreenManager.ActiveControllers[0] and [1]. The first pad drives Agent_One
        /// and is the only one that can retry after game over; the second drives Agent_Two.
        /// </summary>
        PlayerIndex controllingPlayer;
        PlayerIndex subordinatePlayer;

        // Controls the response from individual player controller
        bool showControllerButtons = true;
        int controllerButtonsYOffset = 35;
        int vibrationCounter = 10;

        // Player's count of grenades and bullets
        int GrenadesInHandAgentOne;
        int GrenadesInHandAgentTwo;

        /// <summary>
        /// Bullets are split the same way as grenades. BulletInventoryOnScreenEntry keeps their sum
        /// so that moveOnToNextScreen can report how many were used.
        /// </summary>
        int BulletInventoryAgent1;
        int BulletInventoryAgent2;

        int BulletInventoryOnScreenEntry;
        
        // Vectors for the transformations in HelperClass
        Vector2 positionVector;

        // Speed of agent's movement
        Vector2 agentMoveSpeed = new Vector2(4.5f, 4.5f);

        /// <summary>
        /// Unit vector derived from the left stick each frame. Multiplied by agentMoveSpeed it
        /// gives a step of 4.5 pixels whatever the stick's deflection.
        /// </summary>
        Vector2 agentMoveDirection = new Vector2(0, 0);

        // Agent's firing speed
        Vector2 agentBulletSpeed = new Vector2(1600f, 1600f);

        // Terrorist's firing speed
        Vector2 Terror_BulletFiringSpeed = new Vector2(850f, 850f);

        // Health level updates
        float agentOneHealthLevel = 100;
        float agentTwoHealthLevel = 100;

        /// <summary>
        /// Health at or below 30 turns the agent's health colour red. Each enemy bullet costs 13
        /// and an enemy grenade blast costs 65 (five times 13). From 100, bullets leave 87, 74, 61,
        /// 48, 35, 22 (red), 9, then -4, so the eighth bullet ends the mission; two blasts also end
        /// it (35, then -30).
        /// </summary>
        float healthBarAlertLevel = 30;
        float healthDecrement = 13;

        /// <summary>
        /// Set to red by hits at the alert level and back to light green by restartGame.
        /// </summary>
        Color healthBarColorLeader = Color.LightGreen, healthBarColorSubordinate = Color.LightGreen;

        // Create a new Random object to generate random numbers
        Random random = new Random();

        Vector2 grenadeSpeed = new Vector2(600f, 600f);         // Grenade's speed

        // Meter's influence on the character movements
        int mobilityBarStrengthLeader = 5;
        /// <summary>
        /// Mobility points per agent. An enemy bullet hit removes 1 and a grenade blast removes 3,
        /// firing needs at least 3, and a point returns once more than one whole second has passed
        /// since the last change. Both values are clamped to 1..5 after the firing updates.
        /// </summary>
        int mobilityBarStrengthSubordinate = 5;

        // Automatic Respawning Missiles
        List<Fireball> agentOneBullets = new List<Fireball>();
        /// <summary>
        /// Fixed pools of five bullets per agent, filled in LoadContent. ShootBullet reuses the
        /// first bullet that is not visible, so at most five of an agent's bullets are in flight.
        /// Each terror list holds a single bullet.
        /// </summary>
        List<Fireball> agentTwoBullets = new List<Fireball>();
        List<Fireball> terror1Bullets = new List<Fireball>();
        List<Fireball> terror2Bullets = new List<Fireball>();

        // Game positions at which the enemy throws a grenade
        List<int> activateGrAtPositions = new List<int>();

        /// <summary>
        /// Left limit for agent X, 50 pixels left of the title-safe area; LoadContent sets it.
        /// </summary>
        float agentXClampValue;
        SpriteFont spriteFont;
        Texture2D healthBar;

        // Agents moved forward while the screen scrolls
        bool agentOneMovedForward;
        /// <summary>
        /// Read by the scroll step: an agent whose flag is false is shifted back along with the
        /// scenery. Both flags start false.
        /// </summary>
        bool agentTwoMovedForward;

        int TopRightGuage_XPosition;
        int TopRightGuagePrompt_XPosition;

        // Mobility meters
        Sprite MobilityMeterLeader;
        /// <summary>
        /// Whole-second timestamps of the last mobility change for each agent, compared against
        /// game time by the replenish rule in Update.
        /// </summary>
        int mobilityElapsedCounterLeader;
        Sprite MobilityMeterSubordinate;
        int mobilityElapsedCounterSubordinate;
        
        // Gun Handling for our agent
        Sprite AgentsGun;

        // Screen
        Viewport vp;

        // Confirmation handling
        MessageBoxScreen confirmAbortMessageBox;

        // Contents
        ContentManager content;

        Sprite Agent_One;                     // Our man
        Sprite Agent_Two;
        Sprite Sandbags1;                     // For more cover to the agents
        Sprite BustedLogo;                    // For displaying game over
        Sprite Terror1;
        Sprite Terror2;
        Sprite EnemyGrenade;                  // Grenade thrown by the terrorists
        /// <summary>
        /// The enemy grenade homes on this crosshair, which is placed at agent one's position when
        /// a throw begins. The grenade detonates when their rectangles meet.
        /// </summary>
        Sprite EnemyGhostCrossHair;           // Ghost crosshair for the grenade
         
        Sprite Explosion;                     // Grenade thrown by Agent 1's explosion
        Sprite EnemyGrenadeExplosion;         // Enemy grenade explosion handler

        /// <summary>
        /// Frames the explosion sprite stays on screen. It is set to 15 on detonation and counted
        /// down in Draw, and a new agent grenade cannot be thrown until it reaches zero.
        /// </summary>
        int holdExplosion;
        int enemyGrenadeHoldExplosion;

        /// <summary>
        /// Three copies of the same desert texture at scale 2, laid end to end. Update moves any
        /// tile that has fully left the screen to the right of the tile before it, so the strip
        /// repeats.
        /// </summary>
        Sprite BackgroundDesertScene1;
        Sprite BackgroundDesertScene2;
        Sprite BackgroundDesertScene3;

        // Angles of individual sprites
        float agentOneAngle;
        float agentTwoAngle;
        float terrorOneAngle;
        float terrorTwoAngle;
        float grenadeAngle;
        float enemyGrenadeAngle;

        /// <summary>
        /// Frames until each agent's machine gun may fire again. It is set to 10 after a shot and
        /// decremented once per active frame.
        /// </summary>
        int reloadTime;
        int gun2reloadTime;
        int gunLogoWidth;

        // Screen moves forward
        float currentGamePosition;
        /// <summary>
        /// True while the agent grenade is in flight; enemyGrenadeDropped plays the same role for
        /// the enemy grenade.
        /// </summary>
        bool grenadeDropped;
        bool enemyGrenadeDropped;

        // Verify whether player qualifies for medal
        bool verifyingWhetherGrenadeExpert;
        /// <summary>
        /// Cleared by any agent grenade whose blast misses at least one terror. moveOnToNextScreen
        /// reports it as Medal43_GrenadeExpert, and restartGame sets it back to true.
        /// </summary>
        bool grenadeExpert = true;

        // Matrices for pixel collisions
        Matrix agentOneTransform;
        /// <summary>
        /// Built in Update after movement. goNoGoDecision and the enemy grenade test read the
        /// values left by the previous frame, while the terror bullet tests, which run later in
        /// Update, read this frame's values.
        /// </summary>
        Matrix agentTwoTransform;
        Matrix terror1Transform;
        Matrix terror2Transform;

        // Rectangles for both the agents and terrors
        Rectangle AgentOneRectangle = Rectangle.Empty;
        Rectangle AgentTwoRectangle = Rectangle.Empty;
        Rectangle terror1Rectangle = Rectangle.Empty;
        Rectangle terror2Rectangle = Rectangle.Empty;

        // Game level
        GameState currentGameState;

        /// <summary>
        /// The chapter title stays up until more than ScreenManager.ChapterNameDisplayTime whole
        /// seconds have passed since entryTime, which is the first whole-second game time seen by
        /// Update.
        /// </summary>
        bool timeToRemoveChapterName;
        int entryTime;
        int elapsedSeconds2;

        // Analysis
        int Agent1ShotsFired;
        int Agent1Kills;
        int Agent2ShotsFired;
        int Agent2Kills;

        // Partcile system variables
        ExplosionParticleSystem explosion;

        /// <summary>
        /// These particle systems are added to the game's component list in LoadContent, so the
        /// game updates them separately from this screen. removeParticleSystemComponents takes them
        /// out again when the stage is left.
        /// </summary>
        ExplosionSmokeParticleSystem smoke;

        ExplosionSmokeParticleSystemForGunNozzle smokeAfterGunFiring;

        ExplosionSmokeParticleSystemForFadeOff fadeOffEffect;

        // Positional Handling
        Vector2 explosionPosition;
        
        #region Constructor

        /// <summary>
        /// Sets a half-second fade in and out; the transition code uses these times to produce the
        /// TransitionPosition and TransitionAlpha that Draw reads.
        /// </summary>
        public TwoPlayer_EngageTheBoss()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

        }

        #endregion

        #region Handle Explosions
        /// <summary>
        /// Helper for updating the explosions effect.
        /// </summary>
        void UpdateExplosions(Vector2 facilityPosition)
        {
            // Both grenade detonations call this with the blast centre.
            // CommonVariables.ExplosionPosition is zeroed here, and the scroll step shifts it by
            // the same amount as the scenery.
            CommonVariables.ExplosionPosition = Vector2.Zero;

            explosion.AddParticles(facilityPosition);

            smoke.AddParticles(facilityPosition);
        }

        /// <summary>
        /// Places smoke at the gun muzzle. HelperClass.RotatePosDiffAroundCenter is given the
        /// agent's centre, the (32, 0) nozzle offset and the agent's angle.
        /// </summary>
        void UpdateGunFireSmoke(Vector2 agentPosition, float agentAngle)
        {
            smokeAfterGunFiring.AddParticles(HelperClass.RotatePosDiffAroundCenter(agentPosition, diffBetweenNozzleAgent, agentAngle));
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Handles only pausing. Movement, firing and retry or abort read the pads directly in
        /// Update. A pause stops any rumble before pushing the pause menu, and the flag set here
        /// makes Update refresh the stored pad readings while the screen is covered.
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
                this.ScreenManager.AddScreen(new PauseMenu());
            }

          }

        #endregion
     
        #region Loading and Unloading

        public override void LoadContent()
        {
            // The manager is created once and reused if LoadContent runs again; UnloadContent
            // releases everything it loaded.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            vp = ScreenManager.GraphicsDevice.Viewport;

            // Index 0 drives Agent_One and index 1 drives Agent_Two for the whole stage. Both
            // players are also checked for sign-in and pad connection on every active frame.
            controllingPlayer = ScreenManager.ActiveControllers[0];
            subordinatePlayer = ScreenManager.ActiveControllers[1];

            this.ScreenManager.TellAFriendThisMessage = "We are about to face off with the Boss in Engage the Boss.";      

            // Enemy bullet speed is a base of 850 per axis plus a boost from the screen manager;
            // restartGame recomputes it the same way.
            Terror_BulletFiringSpeed = new Vector2(850f, 850f) + this.ScreenManager.AdditionalTerrorBoost;

            // Each particle system becomes a game component, so the game updates and draws it
            // itself. The systems are removed again in removeParticleSystemComponents, which
            // UnloadContent and the exit paths call.
            explosion = new ExplosionParticleSystem(ScreenManager.Game, 1);
            ScreenManager.Game.Components.Add(explosion);

            smoke = new ExplosionSmokeParticleSystem(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smoke);

            smokeAfterGunFiring = new ExplosionSmokeParticleSystemForGunNozzle(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smokeAfterGunFiring);

            fadeOffEffect = new ExplosionSmokeParticleSystemForFadeOff(ScreenManager.Game, 2, "SmokeForFadeOff");
            ScreenManager.Game.Components.Add(fadeOffEffect);

            GrenadesInHandAgentTwo = ScreenManager.GrenadeCount/2;
            GrenadesInHandAgentOne = ScreenManager.GrenadeCount - GrenadesInHandAgentTwo;

            BulletInventoryAgent2 = ScreenManager.BulletCount / 2;
            BulletInventoryAgent1 = ScreenManager.BulletCount - BulletInventoryAgent2;

            // Kept for the end-of-stage report. With 200 bullets on entry and 60 and 45 left,
            // moveOnToNextScreen reports 95 used.
            BulletInventoryOnScreenEntry = BulletInventoryAgent1 + BulletInventoryAgent2;

            Agent_One = new Sprite();                     // Our man
            Agent_Two = new Sprite();
            Sandbags1 = new Sprite();                     // For more cover to the agents
            BustedLogo = new Sprite();                    // For displaying game over
            EnemyGrenade = new Sprite();
            Explosion = new Sprite();
            EnemyGrenadeExplosion = new Sprite();
            Terror1 = new Sprite();
            Terror2 = new Sprite();
            EnemyGhostCrossHair = new Sprite();
            BackgroundDesertScene1 = new Sprite();
            // The three desert tiles are drawn at double size, and their Size.Width, used for
            // chaining and wrapping, is read after this scale is set.
            BackgroundDesertScene1.Scale = 2f;
            BackgroundDesertScene2 = new Sprite();
            BackgroundDesertScene2.Scale = 2f;
            BackgroundDesertScene3 = new Sprite();
            BackgroundDesertScene3.Scale = 2f;
            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1f;
            // ControllerButtons is a sheet of hint images that Draw cuts into 288 x 54 rows for
            // the in-play hints and the game-over prompts.
            ControllerButtons.LoadContent(content, "ControllerButtons2");

            ChapterName = new Sprite();
            ChapterName.Scale = 1f;
            ChapterName.LoadContent(content, "ChapterNames");
            // Centres the title strip horizontally. Vertically it sits at (vp.Height - 100) / 2,
            // for example 310 on a 720-pixel-high viewport.
            ChapterName.Position = new Vector2((vp.Width - ChapterName.mSpriteTexture.Width) / 2, (vp.Height - HIT_FACILITY) / 2);

            grenade = new Fireball();
            grenade.LoadContent(content, "grenade");

            // Scrolling stops when the trailing agent reaches this X.
            Scroll_MinThreshold = vp.TitleSafeArea.X;
            currentGameState = GameState.MissionInProgress;

            // One bullet per terror. updateTerrorOneFiring and updateTerrorTwoFiring fire it again
            // only after it has vanished and the respawn countdown has run out.
            Fireball Obj;

            // First enemy's missiles
            Obj = new Fireball();
            Obj.LoadContent(content, "Bullets");
            terror1Bullets.Add(Obj);

            // Second enemy's missiles
            Obj = new Fireball();
            Obj.LoadContent(content, "Bullets");
            terror2Bullets.Add(Obj);

            // Reset elapsed time counter.
            ScreenManager.Game.ResetElapsedTime();

            spriteBatch = ScreenManager.SpriteBatch;

            healthBar = content.Load<Texture2D>("HealthBar");

            // Agent_One is drawn with this texture, but its collisions use the AlterEgo shape
            // loaded below.
            Agent_One.LoadContent(content, "AgentWithinCrosshair");
            Agent_One.Scale = 1f;
            Agent_One.Position = new Vector2(vp.TitleSafeArea.Left + 120, vp.TitleSafeArea.Y + 150);
            // The drawing origin is at the texture centre, so Position is the agent's centre and
            // rotation turns the agent in place.
            agent1Origin = new Vector2(Agent_One.mSpriteTexture.Width / 2,
            Agent_One.mSpriteTexture.Height / 2);

            Agent1Crosshair = new Sprite();
            Agent1Crosshair.LoadContent(content, "CrosshairAgentOne");

            Agent2Crosshair = new Sprite();
            Agent2Crosshair.LoadContent(content, "CrosshairAgentTwo");

            // gun position
            Vector2 gunNozzlePosition = Agent_One.Position + new Vector2(32f, 0f);
            // The nozzle sits 32 pixels right of the agent's centre, so the stored offset is (32,
            // 0); it is later rotated by the agent's angle.
            diffBetweenNozzleAgent.X = gunNozzlePosition.X - Agent_One.Position.X;
            diffBetweenNozzleAgent.Y = gunNozzlePosition.Y - Agent_One.Position.Y;

            //Load a substitute object for checking pixel collision against the texture data
            AlterEgo = new Sprite();
            // A second texture gives the agents' collision shape. Its colours fill
            // agentOneTextureData, and its centre becomes alterEgoOrigin, which is used in both
            // agents' transforms.
            AlterEgo.LoadContent(content, "AgentNormalPosture");
            AlterEgo.Scale = 1f;
            AlterEgo.Position = new Vector2(Agent_One.Position.X, Agent_One.Position.Y);

            alterEgoOrigin = new Vector2(AlterEgo.mSpriteTexture.Width / 2, AlterEgo.mSpriteTexture.Height / 2);
            agentOneTextureData = new Color[AlterEgo.mSpriteTexture.Width * AlterEgo.mSpriteTexture.Height];
            // GetData copies every texel, so the array is sized width times height of the same
            // texture.
            AlterEgo.mSpriteTexture.GetData(agentOneTextureData);

            Agent_Two.LoadContent(content, "AgentWithinCrosshair");
            Agent_Two.Scale = 1f;
            Agent_Two.Position = new Vector2(vp.TitleSafeArea.Left + 120, vp.TitleSafeArea.Y + 250);
            agent2Origin = new Vector2(Agent_Two.mSpriteTexture.Width / 2,
                Agent_Two.mSpriteTexture.Height / 2);

            Sandbags1.LoadContent(content, "SandBags");
            Sandbags1.Position = new Vector2(vp.TitleSafeArea.X + 200, vp.TitleSafeArea.Y + 200);
            Sandbags1.Scale = 1f;
            // The sandbags are centred on their position, matching the origin that
            // sandbagTransform subtracts.
            Sandbags1.Origin = new Vector2(Sandbags1.mSpriteTexture.Width / 2,
                Sandbags1.mSpriteTexture.Height / 2);
            sandbagTextureData = new Color[Sandbags1.mSpriteTexture.Width * Sandbags1.mSpriteTexture.Height];
            Sandbags1.mSpriteTexture.GetData(sandbagTextureData);

            // Load a bullet for pixel collision testing against the agents
            BulletForTexture = new Fireball();
            BulletForTexture.LoadContent(content, "Bullets");
            bulletTextureData = new Color[BulletForTexture.mSpriteTexture.Width * BulletForTexture.mSpriteTexture.Height];
            BulletForTexture.mSpriteTexture.GetData(bulletTextureData);

            BustedLogo.LoadContent(content, "Busted");
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2, (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);
            BustedLogo.Scale = 1.3f;

            Terror1.LoadContent(content, "Terror1"); ;
            Terror1.Scale = 1f;
            // First spawn: X anywhere from one to two viewport widths, Y from 0 down to the bottom
            // of the title-safe area. Later respawns in Update use a narrower band.
            Terror1.Position = new Vector2(vp.Width + vp.Width * (float)random.NextDouble(), vp.TitleSafeArea.Bottom * (float)random.NextDouble());
            terror1Origin = new Vector2(Terror1.mSpriteTexture.Width,
                Terror1.mSpriteTexture.Height / 2);

            Terror2.LoadContent(content, "Terror2"); ;
            Terror2.Scale = 1f;
            // Starting invisible makes the first Update place Terror2 with the respawn rule and
            // then show it.
            Terror2.Visible = false;
            Terror2.Position = new Vector2(vp.Width + vp.Width * (float)random.NextDouble(), vp.TitleSafeArea.Bottom * (float)random.NextDouble());
            terror2Origin = new Vector2(Terror2.mSpriteTexture.Width,
                Terror2.mSpriteTexture.Height / 2);

            EnemyGrenade.LoadContent(content, "Grenade");
            // The throw code replaces this position when a throw begins, in the same step that
            // sets enemyGrenadeDropped, so this starting value is not used for a throw.
            EnemyGrenade.Position.X = 300;
            EnemyGrenade.Position.Y = 300;

            Explosion.LoadContent(content, "GrenadeExplosion");
            Explosion.Scale = 1f;

            EnemyGrenadeExplosion.LoadContent(content, "GrenadeExplosion");
            EnemyGrenadeExplosion.Scale = 1f;
            // Only the enemy explosion is pixel-tested against the agents; the agent grenade's
            // blast uses plain rectangle overlap with the terrors.
            grenadeExplosionTextureData = new Color[EnemyGrenadeExplosion.mSpriteTexture.Width * EnemyGrenadeExplosion.mSpriteTexture.Height];
            EnemyGrenadeExplosion.mSpriteTexture.GetData(grenadeExplosionTextureData);
            
            BackgroundDesertScene1.LoadContent(content, "Desert1"); ;
            BackgroundDesertScene1.Position = new Vector2(0, 0);

            BackgroundDesertScene2.LoadContent(content, "Desert1"); ;
            // The tiles are chained by Size.Width, so each starts where the previous one ends.
            BackgroundDesertScene2.Position = new Vector2(BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width, 0);

            BackgroundDesertScene3.LoadContent(content, "Desert1"); ;
            BackgroundDesertScene3.Position = new Vector2(BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width, 0);

            spriteFont = content.Load<SpriteFont>("Arial");

            EnemyGhostCrossHair.LoadContent(content, "CrossHair");

            TopRightGuage_XPosition = this.vp.TitleSafeArea.Right - this.healthBar.Width / 2;
            TopRightGuagePrompt_XPosition = this.TopRightGuage_XPosition - 60;

            // This needs the screen manager's mission level. restartGame calls it again to draw a
            // fresh schedule.
            getOzGrenadeThrowPositions();

            AgentsGun = new Sprite();
            AgentsGun.Scale = 0.5f;
            AgentsGun.Position = new Vector2(vp.TitleSafeArea.Left + 30, vp.TitleSafeArea.Bottom - 35 - 10);
                    
            // Select our agent's gun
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

            // Half the raw icon width. The gun icon is drawn at scale 0.5 or 0.45, and the bullet
            // count is written 10 pixels past this width.
            gunLogoWidth = AgentsGun.mSpriteTexture.Width / 2;

            GrenadeLogo = new Sprite();
            GrenadeLogo.Scale = 1f;
            GrenadeLogo.LoadContent(content, "GrenadeLogo");
            GrenadeLogo.Position = new Vector2(vp.TitleSafeArea.Left + 35, AgentsGun.Position.Y - 25);

            AccuracyMeterAgent1 = new Sprite();
            AccuracyMeterAgent1.Scale = 1f;
            AccuracyMeterAgent1.LoadContent(content, "AccuracyMeter");
            // Agent one's HUD column sits at the bottom left, 80 pixels above the title-safe
            // bottom before controllerButtonsYOffset is subtracted; agent two's sits at the top
            // left.
            AccuracyMeterAgent1.Position = new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 35 - 45);

            AccuracyMeterAgent2 = new Sprite();
            AccuracyMeterAgent2.Scale = 1f;
            AccuracyMeterAgent2.LoadContent(content, "AccuracyMeter");
            AccuracyMeterAgent2.Position = new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Top + 20);

            MobilityMeterLeader = new Sprite();
            MobilityMeterLeader.Scale = 0.5f;
            MobilityMeterLeader.LoadContent(content, "MobilityMeter");
            // Each mobility meter sits next to its agent's accuracy meter: above it for agent one,
            // below it for agent two.
            MobilityMeterLeader.Position = new Vector2(vp.TitleSafeArea.Left, AccuracyMeterAgent1.Position.Y - 70);

            MobilityMeterSubordinate = new Sprite();
            MobilityMeterSubordinate.Scale = 0.5f;
            MobilityMeterSubordinate.LoadContent(content, "MobilityMeter");
            MobilityMeterSubordinate.Position = new Vector2(vp.TitleSafeArea.Left, AccuracyMeterAgent2.Position.Y + AccuracyMeterAgent2.mSpriteTexture.Height + 5);

            // Load agent one thumbnail
            if (SignedInGamer.SignedInGamers[controllingPlayer] != null)
            {
                GamerProfile myProfile = SignedInGamer.SignedInGamers[controllingPlayer].GetProfile();
                // Modify our HUD 
                Agent1Thumbnail = new Sprite();
                Agent1Thumbnail.Scale = 0.35f;
                Agent1Thumbnail.mSpriteTexture = myProfile.GamerPicture;
                Agent1Thumbnail.Position = new Vector2(AccuracyMeterAgent1.Position.X + 3, AccuracyMeterAgent1.Position.Y + 60);
            }

            // Load agent two thumbnail
            if (SignedInGamer.SignedInGamers[subordinatePlayer] != null)
            {
                GamerProfile myProfile = SignedInGamer.SignedInGamers[subordinatePlayer].GetProfile();
                // Modify our HUD 
                Agent2Thumbnail = new Sprite();
                Agent2Thumbnail.Scale = 0.35f;
                Agent2Thumbnail.mSpriteTexture = myProfile.GamerPicture;
                Agent2Thumbnail.Position = new Vector2(AccuracyMeterAgent2.Position.X + 3, AccuracyMeterAgent2.Position.Y + 60);
            }

            CountersBackgroundAgent1 = new Sprite();
            CountersBackgroundAgent1.Scale = 1f;
            CountersBackgroundAgent1.LoadContent(content, "CountersBackground");
            CountersBackgroundAgent1.Position = new Vector2(vp.TitleSafeArea.Left + 30, AccuracyMeterAgent1.Position.Y);

            CountersBackgroundAgent2 = new Sprite();
            CountersBackgroundAgent2.Scale = 1f;
            CountersBackgroundAgent2.LoadContent(content, "CountersBackground");
            CountersBackgroundAgent2.Position = new Vector2(vp.TitleSafeArea.Left + 30, AccuracyMeterAgent2.Position.Y);

            AgentSliderBase = new Sprite();
            AgentSliderBase.Scale = 1f;
            AgentSliderBase.LoadContent(content, "SliderBase");
            // The progress slider base is centred horizontally just under the top of the
            // title-safe area.
            AgentSliderBase.Position = new Vector2((vp.Width - AgentSliderBase.mSpriteTexture.Width) / 2, vp.TitleSafeArea.Top + 8);

            AgentSlider = new Sprite();
            AgentSlider.Scale = 1f;
            AgentSlider.LoadContent(content, "AgentSlider");
            // The slider marker is centred on its position, which Update moves along the base as
            // progress grows.
            AgentSlider.Origin = new Vector2(AgentSlider.mSpriteTexture.Width / 2, AgentSlider.mSpriteTexture.Height / 2);
            AgentSlider.Position = new Vector2(vp.TitleSafeArea.Left, AgentSliderBase.Position.Y);

            AudioManager.PlayMusic(ScreenManager, "Action1");

            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = (GamerPresenceMode)42;
                gamer.Presence.PresenceValue = 6;
            }

            // Agents may go up to 50 pixels past the left edge of the title-safe area.
            agentXClampValue = vp.TitleSafeArea.Left - 50;

            // Player 1 can fire 5 bullets in air till they die off

            // Agent 1.1
            Obj = new Fireball();
            Obj.LoadContent(content, "Bullets");
            // Each pooled bullet gets the lifetime chosen by the screen manager. ShootBullet
            // reuses these objects rather than creating new ones.
            Obj._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(Obj);

            // Agent 1.2
            Obj = new Fireball();
            Obj.LoadContent(content, "Bullets");
            Obj._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(Obj);

            // Agent 1.3
            Obj = new Fireball();
            Obj.LoadContent(content, "Bullets");
            Obj._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(Obj);

            // Agent 1.4
            Obj = new Fireball();
            Obj.LoadContent(content, "Bullets");
            Obj._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(Obj);

            // Agent 1.5
            Obj = new Fireball();
            Obj.LoadContent(content, "Bullets");
            Obj._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(Obj);

            // Player 2 can fire 5 bullets in air till they die off
            // Agent 2.1
            Obj = new Fireball();
            Obj.LoadContent(content, "Bullets");
            Obj._fireBall_Life = ScreenManager.BulletLife;
            agentTwoBullets.Add(Obj);

            // Agent 2.2
            Obj = new Fireball();
            Obj.LoadContent(content, "Bullets");
            Obj._fireBall_Life = ScreenManager.BulletLife;
            agentTwoBullets.Add(Obj);

            // Agent 2.3
            Obj = new Fireball();
            Obj.LoadContent(content, "Bullets");
            Obj._fireBall_Life = ScreenManager.BulletLife;
            agentTwoBullets.Add(Obj);

            // Agent 2.4
            Obj = new Fireball();
            Obj.LoadContent(content, "Bullets");
            Obj._fireBall_Life = ScreenManager.BulletLife;
            agentTwoBullets.Add(Obj);

            // Agent 2.5
            Obj = new Fireball();
            Obj.LoadContent(content, "Bullets");
            Obj._fireBall_Life = ScreenManager.BulletLife;
            agentTwoBullets.Add(Obj);

        }

        /// <summary>
        ///  Picks the game positions at which the enemy throws a grenade, depending on the mission level
        /// </summary>
        void getOzGrenadeThrowPositions()
        {
            // Cleared first so that a restart does not append a second schedule. Each
            // Random.Next(min, max) excludes max and the ranges follow one another, so the list is
            // in ascending order, which Update relies on when it checks only element 0. On Easy,
            // picks such as 5, 9, 20, 30 and 33 make the enemy throw as progress reaches each in
            // turn.
            activateGrAtPositions.Clear();

            // Easy and Medium schedule five throws and Hard six. Any other level leaves the list
            // empty, so no enemy grenade is thrown. Every pick is at most 34, below the progress
            // at which the stage ends.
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

        /// <summary>
        /// Unloads the content for the game.
        /// </summary>
        public override void UnloadContent()
        {
            // Removing the particle components here covers exits that had not already removed
            // them. Removing a component that is already gone just returns false.
            removeParticleSystemComponents();
            content.Unload();
        }

        /// <summary>
        /// Event handler for when the Abort Mission menu entry is selected.
        /// </summary>
        void ConfirmAbortMessageBoxAccepted(object sender, EventArgs e)
        {
            // Update the player profile
            if (!Guide.IsTrialMode)
            {
                // The abort path tears the stage down in order: record the aborted mission unless
                // in trial mode, drop this stage's statistics, stop rumble, remove the particle
                // components and pause the music, then let the loading screen replace this screen
                // with the main menu.
                ScreenManager.UpdateProfile(GameStateManagement.ScreenManager.MissionStatus.MissionAborted);
            }

            // Clear out the data of the current stage
            ScreenManager.ClearCurrentStageStatistics();

            // Reset controller 
            resetControllerVibration();

            // Remove any independent game components that really don't bloody serve any purpose
            removeParticleSystemComponents(); 

            AudioManager.Action1Music.Pause();

            LoadingScreen.Load(ScreenManager, false, new MainMenu());
        }
        
        #endregion

        #region Update and Draw
        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Reset player controller readings if game screen is not active
            if (!IsActive)
            {

                // Copying the fresh readings into the previous ones while paused means a button
                // still held when play resumes is not counted as a new press.
                if (isGamePaused)
                {
                    player1GamePadState = GamePad.GetState(controllingPlayer);
                    player1PreviousGamePadState = player1GamePadState;

                    player2GamePadState = GamePad.GetState(subordinatePlayer);
                    player2PreviousGamePadState = player2GamePadState;
                }
                return;
            }

            if (IsActive)
            {
                player1GamePadState = GamePad.GetState(controllingPlayer);
                player2GamePadState = GamePad.GetState(subordinatePlayer);

                // Game over. Y on the first pad restarts in place. X on either pad opens a
                // confirmation box: accepting it leaves for the main menu, and cancelling only
                // closes the box.
                if ((currentGameState.Equals(GameState.OverAndOut)))
                {
                    if (isControllerVibrating)
                    {
                        resetControllerVibration();
                    }

                    if (player1GamePadState.IsButtonDown(Buttons.Y) &&
                        player1PreviousGamePadState.IsButtonUp(Buttons.Y))
                    {
                        restartGame();
                    }
                    else if ((player1GamePadState.IsButtonDown(Buttons.X) &&
                        player1PreviousGamePadState.IsButtonUp(Buttons.X)) ||
                        (player2GamePadState.IsButtonDown(Buttons.X) &&
                        player2PreviousGamePadState.IsButtonUp(Buttons.X)))
                    {
                        AudioManager.PlaySound(ScreenManager, "Error");
                        confirmAbortMessageBox = new MessageBoxScreen(
                        "Are you sure you want to abort this mission?");
                        confirmAbortMessageBox.Accepted += ConfirmAbortMessageBoxAccepted;
                        confirmAbortMessageBox.Cancelled += ConfirmMessageBoxCancelled;

                        resetControllerVibration();

                        ScreenManager.AddScreen(confirmAbortMessageBox);
                    }

                    // The previous readings are refreshed on this path too; otherwise a single
                    // press of X or Y would keep counting as new on later frames.
                    player1PreviousGamePadState = player1GamePadState;
                    player2PreviousGamePadState = player2GamePadState;

                    return;

                }
                else if (currentGameState.Equals(GameState.MissionAccomplished))
                {
                    return; // No need to proceed further since Mission's accomplished
                }
                else if ((SignedInGamer.SignedInGamers[ScreenManager.ActiveControllers[0]] == null) ||
                    (SignedInGamer.SignedInGamers[ScreenManager.ActiveControllers[1]] == null))
                {
                    resetControllerVibration();

                    // Remove any independent game components that really don't bloody serve any purpose
                    removeParticleSystemComponents();

                    this.ScreenManager.ThrownoutBecauseOfSignOut = true;
                    AudioManager.Action1Music.Pause();
                    LoadingScreen.Load(ScreenManager, false, new MainMenu());
                    return;
                }
                else if ((!player1GamePadState.IsConnected) || (!player2GamePadState.IsConnected))
                {
                    // A disconnected pad pauses the game instead, with its own flag, so play can
                    // resume where it stopped.
                    isGamePaused = true;
                    resetControllerVibration();
                    this.ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;
                    ScreenManager.AddScreen(new PauseMenu());
                    return;
                }
                else
                {
                    // A rumble lasts 10 in-progress frames: the counter goes from 10 to 0 on the
                    // tenth decrement, which stops both pads and sets the counter back to 10.
                    if (isControllerVibrating)
                    {
                        vibrationCounter--;

                        if (vibrationCounter.Equals(0))
                        {
                            resetControllerVibration();
                        }
                    }
                }
                #region Lovely Title Screen

                if (!timeToRemoveChapterName)
                {
                    // entryTime stays 0 until game time reaches one whole second, so a screen
                    // entered earlier records its start on a later frame. For example, entry at 40
                    // s with a display time of 3 hides the title at 44 s, since 44 - 40 > 3.
                    if (entryTime.Equals(0))
                    {
                        entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                    }

                    elapsedSeconds2 = (int)gameTime.TotalGameTime.TotalSeconds;
                    if (elapsedSeconds2 - entryTime > this.ScreenManager.ChapterNameDisplayTime)
                    {
                        timeToRemoveChapterName = true;
                    }
                }

                #endregion

                // The slider's X moves across the base in proportion to progress out of 35: at
                // progress 17.5 it sits half the base's width from the base's left edge.
                AgentSlider.Position.X = AgentSliderBase.Position.X + ((AgentSliderBase.mSpriteTexture.Width) * currentGamePosition) / 35;
                
                // Create a pixel transform and bounding rectangle for pixel collision tests
                sandbagTransform = Matrix.CreateTranslation(new Vector3(-Sandbags1.Origin, 0.0f)) *
                       Matrix.CreateTranslation(new Vector3(Sandbags1.Position, 0.0f));
                // The sandbags are not rotated, so their transform only subtracts the origin and
                // adds the position. The bounding rectangle under that transform is what bullets
                // and agent probes test against.
                sandbagRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, Sandbags1.mSpriteTexture.Width,
                                                 Sandbags1.mSpriteTexture.Height),
                                       sandbagTransform);

                // Check whether the user is allowed to fire next bullet;
                // bullets are released every 1/6th of a second
                if (reloadTime > 0)
                {
                    reloadTime--;
                }

                // Check whether the user is allowed to fire next bullet;
                // bullets are released every 1/6th of a second
                if (gun2reloadTime > 0)
                {
                    gun2reloadTime--;
                }

                #region Replenish Meter Status After some time

                // A point returns once the whole-second clock has moved on by more than 1 since
                // the last change. With a hit recorded at 10 s, the point returns at 12 s and the
                // next one at 14 s.
                if (mobilityBarStrengthLeader < mobilityBarMaxStrength)
                {
                    if ((int)gameTime.TotalGameTime.TotalSeconds - mobilityElapsedCounterLeader > 1)
                    {
                        mobilityBarStrengthLeader++;
                        mobilityElapsedCounterLeader = (int)gameTime.TotalGameTime.TotalSeconds;
                    }
                }

                if (mobilityBarStrengthSubordinate < mobilityBarMaxStrength)
                {
                    if ((int)gameTime.TotalGameTime.TotalSeconds - mobilityElapsedCounterSubordinate > 1)
                    {
                        mobilityBarStrengthSubordinate++;
                        mobilityElapsedCounterSubordinate = (int)gameTime.TotalGameTime.TotalSeconds;
                    }
                }
                #endregion

                #region Scroll the entire screen if either agent has crossed threshold of 400

                // Scroll only while an agent at or past x 400 holds the stick right.
                // positionVector still holds last frame's movement step, so its X is negative when
                // that movement went right.
                if (((Agent_One.Position.X >= SCROLL_STARTPOSITION_X) && (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight))) ||
                    ((Agent_Two.Position.X >= SCROLL_STARTPOSITION_X) && (player2GamePadState.IsButtonDown(Buttons.LeftThumbstickRight))))
                {
                    // The agent further right must be able to take its place shifted by the step,
                    // as judged by goNoGoDecision, and the other agent must still be right of the
                    // title-safe edge. For a 4.5-pixel step right, positionVector.X is -4.5, and
                    // the tiles, visible terrors, sandbags and each agent whose moved-forward flag
                    // is false all shift 4.5 pixels left, so the leader that just moved 4.5 right
                    // ends where it started.
                    if (positionVector.X < 0)
                    {
                        // Allow both the agents to freely move around and prevent the screen from being shifted
                        // only if the agent going to cross the threshold should be infront of the other agent
                        if ((((Agent_One.Position.X >= Agent_Two.Position.X) &&
                            goNoGoDecision(new Vector2(Agent_One.Position.X + positionVector.X, Agent_One.Position.Y), agentOneAngle, true, gameTime) &&
                            (Agent_Two.Position.X > Scroll_MinThreshold))
                            || ((Agent_Two.Position.X > Agent_One.Position.X) &&
                            goNoGoDecision(new Vector2(Agent_Two.Position.X + positionVector.X, Agent_Two.Position.Y), agentTwoAngle, false, gameTime) &&
                            (Agent_One.Position.X > Scroll_MinThreshold))))
                        {
                            BackgroundDesertScene1.Position += new Vector2(positionVector.X, 0);
                            BackgroundDesertScene2.Position += new Vector2(positionVector.X, 0);
                            BackgroundDesertScene3.Position += new Vector2(positionVector.X, 0);

                            CommonVariables.ExplosionPosition += new Vector2(positionVector.X, 0);

                            if (Terror1.Visible)
                            {
                                Terror1.Position += new Vector2(positionVector.X, 0);

                            }
                            if (Terror2.Visible)
                            {
                                Terror2.Position += new Vector2(positionVector.X, 0);
                            }

                            // Move Agent either behind the agent 2 (lead by agent 1) or vice versa
                            if (!agentOneMovedForward)
                            {
                                Agent_One.Position += new Vector2(positionVector.X, 0);

                            }
                            if (!agentTwoMovedForward)
                            {
                                Agent_Two.Position += new Vector2(positionVector.X, 0);
                            }

                            Sandbags1.Position += new Vector2(positionVector.X, 0);

                            // Progress rises by 0.01 per scroll step, so the 36 units the stage
                            // needs take roughly 3600 steps. The slider, the enemy throw schedule,
                            // the hint strip and the end test all read this value.
                            currentGamePosition += 0.01f;


                        }
                    }
                }
                #endregion

                // The else-if chain moves at most one tile per frame, placing it at the right edge
                // of the tile it follows in the cycle 1 after 3, 2 after 1, 3 after 2. With tile
                // width W, tile 1 at X = -W - 2 moves to tile 3's X plus W.
                if (positionVector.X != 0)
                {
                    // Switch the background if its gone off the screen
                    if (BackgroundDesertScene1.Position.X < (-(BackgroundDesertScene1.Size.Width)))
                    {
                        BackgroundDesertScene1.Position.X = BackgroundDesertScene3.Position.X + BackgroundDesertScene3.Size.Width;
                    }
                    else if (BackgroundDesertScene2.Position.X < (-(BackgroundDesertScene2.Size.Width)))
                    {
                        BackgroundDesertScene2.Position.X = BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width;
                    }
                    else if (BackgroundDesertScene3.Position.X < (-(BackgroundDesertScene3.Size.Width)))
                    {
                        BackgroundDesertScene3.Position.X = BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width;
                    }
                }

                Sandbags1.Update(gameTime, Vector2.Zero, Vector2.Zero);
                Terror1.Update(gameTime, Vector2.Zero, Vector2.Zero);
                Terror2.Update(gameTime, Vector2.Zero, Vector2.Zero);

                // Bring the sandbags back once they have gone off the screen
                if (Sandbags1.Position.X < -100)
                {
                    // Sandbags that have gone off the left edge are placed again one to two screen
                    // widths to the right, at a random height down to the title-safe bottom.
                    Sandbags1.Position = new Vector2(vp.Width + vp.Width * (float)new Random().NextDouble(), vp.TitleSafeArea.Bottom * (float)new Random().NextDouble());
                }

                // Reset position each time to prevent agents from moving at a higher speed
                positionVector = new Vector2(0f, 0f);

                #region Grenade and Gun Handling / Negotiating Target

                // For a stick held fully right, (1, 0), motionDirection = atan2(0, -1) = pi, the
                // direction is (-1, 0) and positionVector is (-4.5, 0); subtracting it moves the
                // agent 4.5 pixels right. A half-deflected stick gives the same 4.5-pixel step,
                // because only the angle is kept.
                if ((player1GamePadState.ThumbSticks.Left.Y != 0) || (player1GamePadState.ThumbSticks.Left.X != 0))
                {
                    // To allow the agent to move forward only (opposite to the movement of Sprite)
                    float motionDirection = (float)Math.Atan2(player1GamePadState.ThumbSticks.Left.Y, -player1GamePadState.ThumbSticks.Left.X);
                    agentMoveDirection = new Vector2((float)Math.Cos(motionDirection), (float)Math.Sin(motionDirection));

                    //// Rotate the agent according to where his eyes are focused
                    float storePreviousAngle = agentOneAngle;

                    // The facing angle uses screen coordinates, where Y grows downward: stick
                    // right gives 0, and stick up gives atan2(-1, 0) = -pi/2, pointing up the
                    // screen.
                    agentOneAngle = (float)Math.Atan2(-player1GamePadState.ThumbSticks.Left.Y, player1GamePadState.ThumbSticks.Left.X);

                    // Agent will stop only when he is going to collide with the sandbags or the other agent
                    positionVector = agentMoveSpeed * agentMoveDirection;

                    // Update the sprite position
                    if (goNoGoDecision(Agent_One.Position - positionVector, agentOneAngle, true, gameTime))
                    {
                        Agent_One.Position -= positionVector;

                        // X may range from 50 pixels left of the title-safe area to the full
                        // viewport width; Y stays within the title-safe area.
                        Agent_One.Position.X =
                            MathHelper.Clamp(Agent_One.Position.X,
                                                 agentXClampValue,
                                                 vp.Width);

                        Agent_One.Position.Y =
                            MathHelper.Clamp(Agent_One.Position.Y,
                                                 vp.TitleSafeArea.Top,
                                                 vp.TitleSafeArea.Bottom);

                        Agent_One.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    }
                    else
                    {
                        // Restoring the old angle keeps the facing matched to the position that
                        // was kept.
                        agentOneAngle = storePreviousAngle;
                        positionVector = new Vector2(0f, 0f);
                    }
                }

                // The right stick only turns the agent. The new angle is kept if the rotated
                // shape, placed at the agent's position offset by positionVector, overlaps neither
                // the sandbags nor the other agent, so an agent cannot turn into either of them.
                if ((player1GamePadState.ThumbSticks.Right.Y != 0) || (player1GamePadState.ThumbSticks.Right.X != 0))
                {

                    //// Rotate the agent according to where his eyes are focused
                    float previousSpriteAngle = agentOneAngle;

                    agentOneAngle = (float)Math.Atan2(-player1GamePadState.ThumbSticks.Right.Y,
                                            player1GamePadState.ThumbSticks.Right.X);

                    if (!goNoGoDecision(new Vector2(Agent_One.Position.X + positionVector.X, Agent_One.Position.Y + positionVector.Y), agentOneAngle, true, gameTime))
                    {
                        agentOneAngle = previousSpriteAngle;
                    }
                }

                // The same steps as for agent one, on the second pad. positionVector is
                // overwritten here, so when both left sticks move, next frame's scroll uses agent
                // two's step.
                if ((player2GamePadState.ThumbSticks.Left.Y != 0) || (player2GamePadState.ThumbSticks.Left.X != 0))
                {

                    // To allow the agent to move forward only (opposite to the movement of Sprite)
                    float motionDirection = (float)Math.Atan2(player2GamePadState.ThumbSticks.Left.Y, -player2GamePadState.ThumbSticks.Left.X);
                    agentMoveDirection = new Vector2((float)Math.Cos(motionDirection), (float)Math.Sin(motionDirection));

                    //// Rotate the agent according to where his eyes are focused
                    float storePreviousAngle = agentTwoAngle;

                    agentTwoAngle = (float)Math.Atan2(-player2GamePadState.ThumbSticks.Left.Y, player2GamePadState.ThumbSticks.Left.X);

                    // Agent will stop only when he is going to collide with the sandbags or the other agent
                    positionVector = agentMoveSpeed * agentMoveDirection;

                    // Update the sprite position
                    if (goNoGoDecision(Agent_Two.Position - positionVector, agentTwoAngle, false, gameTime))
                    {
                        Agent_Two.Position -= positionVector;

                        Agent_Two.Position.X =
                            MathHelper.Clamp(Agent_Two.Position.X,
                                                 agentXClampValue,
                                                 vp.Width);

                        Agent_Two.Position.Y =
                            MathHelper.Clamp(Agent_Two.Position.Y,
                                                 vp.TitleSafeArea.Top,
                                                 vp.TitleSafeArea.Bottom);

                        Agent_Two.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    }
                    else
                    {
                        agentTwoAngle = storePreviousAngle;
                        positionVector = new Vector2(0f, 0f);
                    }
                }

                if ((player2GamePadState.ThumbSticks.Right.Y != 0) || (player2GamePadState.ThumbSticks.Right.X != 0))
                {
                    //// Rotate the agent according to where his eyes are focused
                    float previousSpriteAngle = agentTwoAngle;

                    agentTwoAngle = (float)Math.Atan2(-player2GamePadState.ThumbSticks.Right.Y,
                                            player2GamePadState.ThumbSticks.Right.X);

                    if (!goNoGoDecision(new Vector2(Agent_Two.Position.X + positionVector.X, Agent_Two.Position.Y + positionVector.Y), agentTwoAngle, false, gameTime))
                    {
                        agentTwoAngle = previousSpriteAngle;
                    }
                }

                // RightShoulder is read as held, not as a fresh press; grenadeDropped and the
                // explosion countdown keep it to one grenade at a time. Player one is checked
                // first, so if both press in the same frame agent one throws. With no grenades
                // left in hand, the press does nothing.
                if ((!grenadeDropped) && (holdExplosion <= 0) && (player1GamePadState.IsButtonDown(Buttons.RightShoulder)))
                {
                    if (!GrenadesInHandAgentOne.Equals(0))
                    {
                        grenadeDropped = true;
                        GrenadesInHandAgentOne--;

                        // Get the orientation of bullet while firing it
                        Vector2 direction = new Vector2((float)Math.Cos(agentOneAngle), (float)Math.Sin(agentOneAngle));
                        // The grenade flies at 600 per axis along the thrower's facing, with a
                        // life of 500, starting from the agent's centre.
                        grenade._fireBall_Life = 500;
                        grenade.Fire(Agent_One.Position, grenadeSpeed, direction);
                    }
                }
                else if ((!grenadeDropped) && (holdExplosion <= 0) && (player2GamePadState.IsButtonDown(Buttons.RightShoulder)))
                {
                    if (!GrenadesInHandAgentTwo.Equals(0))
                    {
                        grenadeDropped = true;
                        GrenadesInHandAgentTwo--;

                        // Get the orientation of bullet while firing it
                        Vector2 direction = new Vector2((float)Math.Cos(agentTwoAngle), (float)Math.Sin(agentTwoAngle));
                        grenade._fireBall_Life = 500;
                        grenade.Fire(Agent_Two.Position, grenadeSpeed, direction);
                    }

                }
                else if (grenadeDropped)
                {
                    grenade.Update(gameTime);
                    // The grenade detonates on the frame it stops being visible.
                    if (!grenade.Visible)
                    {
                        AudioManager.PlaySound(ScreenManager, "explosion2");
                        grenadeDropped = false;
                        holdExplosion = 15;
                        // The explosion sprite is placed 200 left of and 200 above where the
                        // grenade stopped. Adding (215, 200) back puts the particle centre 15
                        // pixels right of that point.
                        Explosion.Position = new Vector2(grenade.Position.X - 200, grenade.Position.Y - 200);

                        explosionPosition = Explosion.Position + new Vector2(215, 200);
                        UpdateExplosions(explosionPosition);

                        // The kill check runs once, on the next frame, in the holdExplosion branch
                        // below.
                        verifyingWhetherGrenadeExpert = true;
                    }
                }
                else if (holdExplosion > 0)
                {
                    Explosion.Update(gameTime, Vector2.Zero, Vector2.Zero);

                    // Any terror whose rectangle touches the blast is removed. If at least one
                    // terror escapes, the grenade-expert medal is lost for the rest of the
                    // attempt. These kills add nothing to the hit statistics or kill counts.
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

                        if (!killedBothInSingleBurst)
                        {
                            grenadeExpert = false;
                        }

                        verifyingWhetherGrenadeExpert = false;
                    }
                }
                if (enemyGrenadeDropped)
                {
                    EnemyGrenade.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    EnemyGhostCrossHair.Update(gameTime, Vector2.Zero, Vector2.Zero);

                    // The enemy grenade detonates when its rectangle meets the crosshair's; until
                    // then the else branch below steers it.
                    if (EnemyGrenade.Size.Intersects(EnemyGhostCrossHair.Size))
                    {
                        AudioManager.PlaySound(ScreenManager, "explosion2");
                        enemyGrenadeDropped = false;
                        enemyGrenadeHoldExplosion = 15;
                        EnemyGrenadeExplosion.Position = new Vector2(EnemyGrenade.Position.X - 200, EnemyGrenade.Position.Y - 200);

                        explosionPosition = EnemyGrenadeExplosion.Position + new Vector2(215, 200);

                        UpdateExplosions(explosionPosition);

                        EnemyGrenadeExplosion.Update(gameTime, Vector2.Zero, Vector2.Zero);

                        // The blast is tested unrotated, placed at its top-left position, against
                        // each agent's transform from the previous frame, using the shared agent
                        // pixel data.
                        Matrix enemyExplosion = Matrix.CreateTranslation(new Vector3(EnemyGrenadeExplosion.Position, 0.0f));

                        // To calculate whether agent has evaded the grenade attack by GroundDefence Units
                        if (HelperClass.IntersectPixels(enemyExplosion, EnemyGrenadeExplosion.mSpriteTexture.Width,
                                        EnemyGrenadeExplosion.mSpriteTexture.Height, grenadeExplosionTextureData,
                                        agentOneTransform, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height,
                                        agentOneTextureData))
                        {
                            // A blast costs 3 mobility and 65 health. From full mobility 5 it
                            // drops to 2, below the 3 needed to fire, until the replenish rule
                            // restores a point; a value below 1 is raised back to 1 later in this
                            // Update.
                            mobilityBarStrengthLeader -= 3;
                            mobilityElapsedCounterLeader = (int)gameTime.TotalGameTime.TotalSeconds;

                            agentOneHealthLevel -= healthDecrement * 5;

                            if (agentOneHealthLevel <= healthBarAlertLevel)
                            {
                                this.healthBarColorLeader = Color.Red;

                                if (agentOneHealthLevel <= 0)
                                {
                                    // A death from a blast switches straight to OverAndOut, while
                                    // a death from a bullet goes through
                                    // startAgentFallDownProcedure.
                                    currentGameState = GameState.OverAndOut;
                                    ResetVariablesOnFailure();
                                }
                            }
                        }
                        if (HelperClass.IntersectPixels(enemyExplosion, EnemyGrenadeExplosion.mSpriteTexture.Width,
                                        EnemyGrenadeExplosion.mSpriteTexture.Height, grenadeExplosionTextureData,
                                        agentTwoTransform, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height,
                                        agentOneTextureData))
                        {
                            mobilityBarStrengthSubordinate -= 3;
                            mobilityElapsedCounterSubordinate = (int)gameTime.TotalGameTime.TotalSeconds;

                            agentTwoHealthLevel -= healthDecrement * 5;

                            if (agentTwoHealthLevel <= healthBarAlertLevel)
                            {
                                this.healthBarColorSubordinate = Color.Red;

                                if (agentTwoHealthLevel <= 0)
                                {
                                    currentGameState = GameState.OverAndOut;
                                    ResetVariablesOnFailure();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Each frame the grenade turns toward the crosshair through
                        // HelperClass.TurnToFace with SpotlightTurnSpeed and moves 6 pixels along
                        // its heading.
                        enemyGrenadeAngle = HelperClass.TurnToFace(EnemyGrenade.Position, EnemyGhostCrossHair.Position,
                                                               enemyGrenadeAngle, SpotlightTurnSpeed);
                        Vector2 directionVector = new Vector2((float)Math.Cos(enemyGrenadeAngle), (float)Math.Sin(enemyGrenadeAngle));
                        EnemyGrenade.Position += directionVector * 6;
                    }
                }

                #endregion

                #region Bounding and Collision Detection

                // Create a pixel transform and bounding rectangle for agent onePixel Collision Tests
                agentOneTransform = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                Matrix.CreateRotationZ(agentOneAngle) *
                Matrix.CreateTranslation(new Vector3(Agent_One.Position, 0.0f));
                // The transform subtracts the AlterEgo centre, rotates by the facing angle and
                // moves to the agent's position. The bounding rectangle of the whole texture under
                // it serves as the cheap first test before any pixel test.
                AgentOneRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width,
                                                 AlterEgo.mSpriteTexture.Height),
                                       agentOneTransform);

                // Create a pixel transform and bounding rectangle for agent two Pixel Collision Tests
                agentTwoTransform = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                                           Matrix.CreateRotationZ(agentTwoAngle) *
                           Matrix.CreateTranslation(new Vector3(Agent_Two.Position, 0.0f));
                AgentTwoRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width,
                                                 AlterEgo.mSpriteTexture.Height),
                                       agentTwoTransform);

                // A visible terror turns toward its agent (terror 1 toward Agent_One, terror 2
                // toward Agent_Two) and fires. Once it is 100 pixels past the left edge it becomes
                // invisible. An invisible terror, whether killed or gone, is placed on the next
                // Update beyond the right edge, with Y between the title-safe top and 150 above
                // the bottom (72 to 498 for a title-safe area from 72 to 648), and shown again.
                if (Terror1.Visible)
                {
                    if (Terror1.Position.X > -100)
                    {
                        terrorOneAngle = HelperClass.TurnToFace(Terror1.Position, Agent_One.Position,
                                                           terrorOneAngle, SpotlightTurnSpeed);
                    }
                    else
                    {
                        Terror1.Visible = false;
                    }

                    updateTerrorOneFiring(gameTime);
                }
                else
                {
                    // Respawn the terror beyond the right edge of the screen
                    Terror1.Position = new Vector2(vp.Width + TERROR_GAP * (float)random.NextDouble(), vp.TitleSafeArea.Top + ((vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top) - 150) * (float)random.NextDouble());
                    Terror1.Visible = true;
                }

                if (Terror2.Visible)
                {
                    if (Terror2.Position.X > -100)
                    {
                        terrorTwoAngle = HelperClass.TurnToFace(Terror2.Position, Agent_Two.Position,
                                                           terrorTwoAngle, SpotlightTurnSpeed);
                    }
                    else
                    {
                        Terror2.Visible = false;
                    }

                    updateTerrorTwoFiring(gameTime);
                }
                else
                {
                    // Respawn the terror beyond the right edge of the screen
                    Terror2.Position = new Vector2(vp.Width + TERROR_GAP * (float)random.NextDouble(), vp.TitleSafeArea.Top + ((vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top) - 150) * (float)random.NextDouble());
                    Terror2.Visible = true;
                }


                // Create a pixel transform and bounding rectangle for terror one Pixel Collision Tests
                terror1Transform = Matrix.CreateTranslation(new Vector3(-terror1Origin, 0.0f)) *
               Matrix.CreateRotationZ(terrorOneAngle) *
               Matrix.CreateTranslation(new Vector3(Terror1.Position, 0.0f));
                // The terror rectangles are rebuilt after this frame's turning and scrolling, and
                // the agent bullet loops below test against them.
                terror1Rectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, Terror1.mSpriteTexture.Width,
                                                 Terror1.mSpriteTexture.Height),
                                       terror1Transform);

                // Create a pixel transform and bounding rectangle for terror two Pixel Collision Tests
                terror2Transform = Matrix.CreateTranslation(new Vector3(-terror2Origin, 0.0f)) *
               Matrix.CreateRotationZ(terrorTwoAngle) *
               Matrix.CreateTranslation(new Vector3(Terror2.Position, 0.0f));
                terror2Rectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, Terror2.mSpriteTexture.Width,
                                                Terror2.mSpriteTexture.Height),
                                      terror2Transform);

                // The clamp after each firing update keeps mobility in 1..5 after this frame's
                // hits, so Draw's meter band offset, (strength - 1) * 50, stays between 0 and 200.
                UpdateAgentOneFiring(gameTime);
                mobilityBarStrengthLeader = (int)MathHelper.Clamp(mobilityBarStrengthLeader,1f,(float)mobilityBarMaxStrength);

                UpdateAgentTwoFiring(gameTime);
                mobilityBarStrengthSubordinate = (int)MathHelper.Clamp(mobilityBarStrengthSubordinate, 1f, (float)mobilityBarMaxStrength);
                #endregion

                // Storing this frame's readings lets the next frame detect fresh presses for the
                // non-machine-gun triggers and the game-over buttons.
                player1PreviousGamePadState = player1GamePadState;
                player2PreviousGamePadState = player2GamePadState;

                // Enemy throws a grenade once the next throw position is reached
                if ((activateGrAtPositions.Count > 0) &&
                    ((int)currentGamePosition >= activateGrAtPositions[0]))
                {
                    activateGrAtPositions.RemoveAt(0);

                    enemyGrenadeDropped = true;
                    EnemyGrenade.Position = new Vector2(vp.TitleSafeArea.Right, vp.TitleSafeArea.Bottom);
                    EnemyGhostCrossHair.Position = Agent_One.Position;
                }

                // Progress over 35 means 36 or more after truncation. The stage hands off to the
                // next screen, and later Updates return early in the MissionAccomplished branch.
                if ((int)currentGamePosition > 35)
                {
                    currentGameState = GameState.MissionAccomplished;
                    moveOnToNextScreen();

                    return;
                }

                if ((int)currentGamePosition > this.ScreenManager.Stage4ControllerButtonHide)
                {
                    showControllerButtons = false;

                    if (!(currentGameState.Equals(GameState.OverAndOut)))
                    {
                        // A game over set earlier in this frame keeps the 35-pixel offset that
                        // makes room for the retry and abort prompts.
                        controllerButtonsYOffset = 0;
                    }
                }

            }
        }

        /// <summary>
        /// Resets certain variables upon player failing in the mission
        /// </summary>
        void ResetVariablesOnFailure()
        {
            // Stops both grenades and their explosion countdowns, so neither is drawn in flight or
            // exploding on the game-over screen.
            grenadeDropped = false;
            holdExplosion = 0;
            enemyGrenadeDropped = false;
            enemyGrenadeHoldExplosion = 0;
        }

        /// <summary>
        /// Event handler for when the abort confirmation is cancelled.
        /// </summary>
        void ConfirmMessageBoxCancelled(object sender, EventArgs e)
        {
            // Only the message box is removed. The game-over state remains, so retry or abort can
            // be chosen again.
            ScreenManager.RemoveScreen(confirmAbortMessageBox);
        }

        /// <summary>
        /// Decides whether the agent may take the given position and angle without colliding
        /// with the sandbags or the other agent
        /// </summary>
        /// <returns>False if the agent would collide, else true</returns>
        bool goNoGoDecision(Vector2 newPosition, float agentAngle, bool agentOneProbed, GameTime theGameTime)
        {
            // Starts as allowed, and any overlap found below turns it down. The probe builds the
            // same transform Update builds for the agents, but from the proposed position and
            // angle, and tries a rectangle test before the costlier pixel test.
            bool answer = true;

            // Set transform for the agent's substitute sprite at the new position
            AlterEgo.Position = newPosition;
            Matrix newAgentTransform = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                               Matrix.CreateRotationZ(agentAngle) *
                Matrix.CreateTranslation(new Vector3(AlterEgo.Position, 0.0f));
            Rectangle newAgentRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width,
                                                 AlterEgo.mSpriteTexture.Height),
                                       newAgentTransform);
            // Calculate pixel collision with sand bags
            
            if (newAgentRectangle.Intersects(sandbagRectangle))
            {
                // The sandbags are checked for either agent, using the sandbag transform built at
                // the start of this Update.
                if (HelperClass.IntersectPixels(newAgentTransform, AlterEgo.mSpriteTexture.Width,
                                AlterEgo.mSpriteTexture.Height, agentOneTextureData,
                                sandbagTransform, Sandbags1.mSpriteTexture.Width, Sandbags1.mSpriteTexture.Height, sandbagTextureData))
                {
                    answer = false;
                }
            }

            // Check if agent1 is preventing agent2 from crossing the threshold
            // and vice versa

            if (agentOneProbed && (newAgentRectangle.Intersects(AgentTwoRectangle)))
            {
                // Agent one is tested against agent two's transform and rectangle from the last
                // Update, and agent two against agent one's; both sides use the single AlterEgo
                // colour array.
                if (HelperClass.IntersectPixels(newAgentTransform, AlterEgo.mSpriteTexture.Width,
                AlterEgo.mSpriteTexture.Height, agentOneTextureData,
                agentTwoTransform, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height, agentOneTextureData))
                {
                    answer = false;
                }
            }
            else if (!agentOneProbed && (newAgentRectangle.Intersects(AgentOneRectangle)))
            {
                if (HelperClass.IntersectPixels(newAgentTransform, AlterEgo.mSpriteTexture.Width,
                AlterEgo.mSpriteTexture.Height, agentOneTextureData,
                agentOneTransform, AlterEgo.mSpriteTexture.Width, AlterEgo.mSpriteTexture.Height, agentOneTextureData))
                {
                    answer = false;
                }
            }

            return answer;
        }

        /// <summary>
        /// Updates agent one's bullets and firing
        /// </summary>
        void UpdateAgentOneFiring(GameTime theGameTime)
        {
            // Each visible bullet moves, then stops at the first of: sandbag rectangle, terror 1,
            // terror 2. A terror hit uses rectangle overlap only, removes the terror (it respawns
            // on a later Update), counts a ground-defence hit and a hit on target, and leaves a
            // fading smoke puff where the terror stood.
            foreach (Fireball Obj in agentOneBullets)
            {
                if (Obj.Visible)
                {
                    Obj.Update(theGameTime);

                    // Verify whether missile has stuck onto any of the walls
                    if (Obj.Size.Intersects(sandbagRectangle))
                    {
                        // Agent one's bullets make a sound when they hit the sandbags; agent two's
                        // vanish silently.
                        Obj.Visible = false;
                        AudioManager.PlaySound(ScreenManager, "Explosion3");

                    }
                    else if (Obj.Size.Intersects(terror1Rectangle))
                    {
                        Obj.Visible = false;
                        Terror1.Visible = false;

                        ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                        AudioManager.PlaySound(ScreenManager, "Explosion");
                        Agent1Kills++;

                        fadeOffEffect.AddParticles(Terror1.Position);
                    }
                    else if (Obj.Size.Intersects(terror2Rectangle))
                    {
                        Obj.Visible = false;
                        Terror2.Visible = false;

                        ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                        AudioManager.PlaySound(ScreenManager, "Explosion");
                        Agent1Kills++;

                        fadeOffEffect.AddParticles(Terror2.Position);
                    }
                }
            }

            // Firing needs mobility of at least 3, the trigger down and a bullet in stock. The
            // stock is decremented and the shot counted before ShootBullet looks for a free slot
            // in the pool.
            if ((mobilityBarStrengthLeader >= 3) && (player1GamePadState.IsButtonDown(Buttons.RightTrigger)) && (BulletInventoryAgent1 > 0))
            {
                if (ScreenManager.SelectedGun.Equals(ScreenManager.GunType.MachineGun))
                {
                    if (reloadTime.Equals(0))
                    {
                        BulletInventoryAgent1--;
                        ShootBullet(Agent_One, ref agentOneBullets, agentOneAngle);

                        UpdateGunFireSmoke(Agent_One.Position, agentOneAngle);

                        AudioManager.PlaySound(ScreenManager, "GunFiringSound");

                        // With the machine gun, a shot sets the counter to 10, and Update counts
                        // it down to 0 over the next 10 active frames, so a held trigger fires
                        // once every 10 frames.
                        reloadTime = 10;
                        
                        Agent1ShotsFired++;
                    }
                }
                else if ((player1PreviousGamePadState.IsButtonUp(Buttons.RightTrigger)))
                {
                    BulletInventoryAgent1--;
                    ShootBullet(Agent_One, ref agentOneBullets, agentOneAngle);

                    // Add some smoke
                    UpdateGunFireSmoke(Agent_One.Position, agentOneAngle);

                    AudioManager.PlaySound(ScreenManager, "GunFiringSound");

                    Agent1ShotsFired++;
                }
            }

         }

        /// <summary>
        /// Updates agent two's bullets and firing
        /// </summary>
        void UpdateAgentTwoFiring(GameTime theGameTime)
        {
            // Mirrors UpdateAgentOneFiring for the second agent, with its own pool, stock and
            // reload counter. Hits on terrors play a different sound, and a sandbag hit is silent.
            foreach (Fireball Obj in agentTwoBullets)
            {
                if (Obj.Visible)
                {
                    Obj.Update(theGameTime);

                    // Verify whether missile has stuck onto any of the walls
                    if (Obj.Size.Intersects(sandbagRectangle))
                    {
                        Obj.Visible = false;

                    }
                    else if (Obj.Size.Intersects(terror1Rectangle))
                    {
                        Obj.Visible = false;
                        Terror1.Visible = false;

                        ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                        AudioManager.PlaySound(ScreenManager, "hithard");
                        Agent2Kills++;

                        fadeOffEffect.AddParticles(Terror1.Position);

                    }
                    else if (Obj.Size.Intersects(terror2Rectangle))
                    {
                        Obj.Visible = false;
                        Terror2.Visible = false;

                        ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget++;

                        AudioManager.PlaySound(ScreenManager, "hithard");
                        Agent2Kills++;

                        fadeOffEffect.AddParticles(Terror2.Position);
                    }
                }
            }

            if ((mobilityBarStrengthSubordinate >= 3) && (player2GamePadState.IsButtonDown(Buttons.RightTrigger)) && (BulletInventoryAgent2 > 0))
            {
                if (ScreenManager.SelectedGun.Equals(ScreenManager.GunType.MachineGun))
                {
                    if (gun2reloadTime.Equals(0))
                    {
                        BulletInventoryAgent2--;
                        ShootBullet(Agent_Two, ref agentTwoBullets, agentTwoAngle);

                        UpdateGunFireSmoke(Agent_Two.Position, agentTwoAngle);

                        AudioManager.PlaySound(ScreenManager, "GunFiringSound");

                        gun2reloadTime = 10;

                        Agent2ShotsFired++;
                    }
                }
                else if ((player2PreviousGamePadState.IsButtonUp(Buttons.RightTrigger)))
                {
                    BulletInventoryAgent2--;
                    ShootBullet(Agent_Two, ref agentTwoBullets, agentTwoAngle);

                    UpdateGunFireSmoke(Agent_Two.Position, agentTwoAngle);

                    AudioManager.PlaySound(ScreenManager, "GunFiringSound");

                    Agent2ShotsFired++;
                }
            }

        }

        /// <summary>
        /// Updates the first terror's bullets and their hits on the agents
        /// </summary>
        void updateTerrorOneFiring(GameTime theGameTime)
        {
            // The single bullet is tested against the sandbags first, then agent one, then agent
            // two: rectangle overlap, then a pixel test of bulletTextureData against the agent
            // shape. Because the tests are chained, a bullet whose rectangle touches agent one is
            // not tested against agent two in that frame.
            foreach (Fireball Obj in terror1Bullets)
            {
                if (Obj.Visible)
                {
                    bool missileStruckTheAgent = false;

                    Obj.Update(theGameTime);

                    // The bullet is not rotated, so a translation alone maps its texels onto the
                    // screen.
                    Matrix tempTransform = Matrix.CreateTranslation(new Vector3(Obj.Position, 0.0f));
                    Rectangle tempMissileRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, Obj.mSpriteTexture.Width,
                                                     Obj.mSpriteTexture.Height),
                                           tempTransform);

                    // Verify whether missile has stuck onto any of the walls
                    if (Obj.Size.Intersects(sandbagRectangle))
                    {
                        Obj.Visible = false;
                    }
                    else if (Obj.Size.Intersects(AgentOneRectangle))
                    {
                        if (HelperClass.IntersectPixels(tempTransform, Obj.mSpriteTexture.Width,
                                                        Obj.mSpriteTexture.Height, bulletTextureData,
                                                        agentOneTransform, AlterEgo.mSpriteTexture.Width,
                                                        AlterEgo.mSpriteTexture.Height, agentOneTextureData))
                        {
                            // A pixel hit costs the agent 1 mobility and 13 health, rumbles that
                            // agent's pad if vibration is enabled, and ends the mission through
                            // startAgentFallDownProcedure once health is zero or below.
                            missileStruckTheAgent = true;

                            if (ScreenManager.SessionParameters.gameVibrationEnabled)
                            {
                                isControllerVibrating = true;

                                GamePad.SetVibration(controllingPlayer, 1.0f, 1.0f);


                            }

                            mobilityBarStrengthLeader--;
                            mobilityElapsedCounterLeader = (int)theGameTime.TotalGameTime.TotalSeconds;

                            agentOneHealthLevel -= healthDecrement;

                            if (agentOneHealthLevel <= healthBarAlertLevel)
                            {
                                this.healthBarColorLeader = Color.Red;

                                if (agentOneHealthLevel <= 0)
                                {
                                    startAgentFallDownProcedure();
                                }
                            }
                        }
                    }
                    else if (Obj.Size.Intersects(AgentTwoRectangle))
                    {
                        if (HelperClass.IntersectPixels(tempTransform, Obj.mSpriteTexture.Width,
                                                        Obj.mSpriteTexture.Height, bulletTextureData,
                                                        agentTwoTransform, AlterEgo.mSpriteTexture.Width,
                                                        AlterEgo.mSpriteTexture.Height, agentOneTextureData))
                        {
                            missileStruckTheAgent = true;

                            if (ScreenManager.SessionParameters.gameVibrationEnabled)
                            {
                                isControllerVibrating = true;

                                GamePad.SetVibration(subordinatePlayer, 1.0f, 1.0f);

                            }

                            mobilityBarStrengthSubordinate--;
                            mobilityElapsedCounterSubordinate = (int)theGameTime.TotalGameTime.TotalSeconds;

                            agentTwoHealthLevel -= healthDecrement;

                            if (agentTwoHealthLevel <= healthBarAlertLevel)
                            {
                                this.healthBarColorSubordinate = Color.Red;

                                if (agentTwoHealthLevel <= 0)
                                {
                                    startAgentFallDownProcedure();
                                }
                            }
                        }
                    }


                    // Every hit on an agent is counted in the stage statistics and removes the
                    // bullet, which frees it for the respawn countdown.
                    if (missileStruckTheAgent)
                    {
                        AudioManager.PlaySound(ScreenManager, "hithard");

                        if (ScreenManager.SessionParameters.gameVibrationEnabled)
                        {
                            isControllerVibrating = true;
                        }

                        ScreenManager.CurrentStageStatistics._hitsTaken++;
                        Obj.Visible = false;
                    }
                }
                else
                {
                    // The bullet is fired from the terror's position along its facing, with a life
                    // of 700. With an interval of 30, the 30 frames after the bullet vanishes
                    // count the counter down to zero and the following frame fires. The countdown
                    // runs only while the terror is visible, since this method is called only
                    // then.
                    if (terror1MissileRespawnInterval.Equals(0))
                    {
                        Obj.Visible = true;
                        Obj._fireBall_Life = 700;

                        // Get the orientation of bullet while firing it
                        Vector2 direction = new Vector2((float)Math.Cos(terrorOneAngle), (float)Math.Sin(terrorOneAngle));
                        Obj.Fire(Terror1.Position, Terror_BulletFiringSpeed, direction);
                        terror1MissileRespawnInterval = this.ScreenManager.GroundDefenceMissileRespawnInterval;
                    }
                    else
                    {
                        terror1MissileRespawnInterval = terror1MissileRespawnInterval.Equals(0) ? 0 : terror1MissileRespawnInterval - 1;
                    }
                }
            }
        }
        
        /// <summary>
        /// Updates the second terror's bullets and their hits on the agents
        /// </summary>
        void updateTerrorTwoFiring(GameTime theGameTime)
        {
            // Same as updateTerrorOneFiring for the second terror, with its own bullet list and
            // countdown. Its bullet is fired along terrorTwoAngle, which tracks Agent_Two, but it
            // can still hit either agent.
            foreach (Fireball Obj in terror2Bullets)
            {
                if (Obj.Visible)
                {
                    bool missileStruckTheAgent = false;

                    Obj.Update(theGameTime);

                    Matrix tempTransform = Matrix.CreateTranslation(new Vector3(Obj.Position, 0.0f));
                    Rectangle tempMissileRectangle = HelperClass.CalculateBoundingRectangle(new Rectangle(0, 0, Obj.mSpriteTexture.Width,
                                                     Obj.mSpriteTexture.Height),
                                           tempTransform);

                    // Verify whether missile has stuck onto any of the walls
                    if (Obj.Size.Intersects(sandbagRectangle))
                    {
                        Obj.Visible = false;
                    }
                    else if (Obj.Size.Intersects(AgentOneRectangle))
                    {
                        if (HelperClass.IntersectPixels(tempTransform, Obj.mSpriteTexture.Width,
                                                        Obj.mSpriteTexture.Height, bulletTextureData,
                                                        agentOneTransform, AlterEgo.mSpriteTexture.Width,
                                                        AlterEgo.mSpriteTexture.Height, agentOneTextureData))
                        {
                            missileStruckTheAgent = true;

                            if (ScreenManager.SessionParameters.gameVibrationEnabled)
                            {
                                isControllerVibrating = true;

                                GamePad.SetVibration(controllingPlayer, 1.0f, 1.0f);

                            }

                            mobilityBarStrengthLeader--;
                            mobilityElapsedCounterLeader = (int)theGameTime.TotalGameTime.TotalSeconds;

                            agentOneHealthLevel -= healthDecrement;

                            if (agentOneHealthLevel <= healthBarAlertLevel)
                            {
                                this.healthBarColorLeader = Color.Red;

                                if (agentOneHealthLevel <= 0)
                                {
                                    startAgentFallDownProcedure();
                                }
                            }
                        }
                    }
                    else if (Obj.Size.Intersects(AgentTwoRectangle))
                    {
                        if (HelperClass.IntersectPixels(tempTransform, Obj.mSpriteTexture.Width,
                                                        Obj.mSpriteTexture.Height, bulletTextureData,
                                                        agentTwoTransform, AlterEgo.mSpriteTexture.Width,
                                                        AlterEgo.mSpriteTexture.Height, agentOneTextureData))
                        {
                            missileStruckTheAgent = true;

                            if (ScreenManager.SessionParameters.gameVibrationEnabled)
                            {
                                isControllerVibrating = true;

                                GamePad.SetVibration(subordinatePlayer, 1.0f, 1.0f);

                            }

                            mobilityBarStrengthSubordinate--;
                            mobilityElapsedCounterSubordinate = (int)theGameTime.TotalGameTime.TotalSeconds;

                            agentTwoHealthLevel -= healthDecrement;

                            if (agentTwoHealthLevel <= healthBarAlertLevel)
                            {
                                this.healthBarColorSubordinate = Color.Red;

                                if (agentTwoHealthLevel <= 0)
                                {
                                    startAgentFallDownProcedure();
                                }
                            }
                        }
                    }


                    if (missileStruckTheAgent)
                    {
                        AudioManager.PlaySound(ScreenManager, "hithard");

                        if (ScreenManager.SessionParameters.gameVibrationEnabled)
                        {
                            isControllerVibrating = true;
                        }

                        ScreenManager.CurrentStageStatistics._hitsTaken++;
                        Obj.Visible = false;
                    }
                }
                else
                {
                    if (terror2MissileRespawnInterval.Equals(0))
                    {
                        Obj.Visible = true;
                        Obj._fireBall_Life = 700;

                        // Get the orientation of bullet while firing it
                        Vector2 direction = new Vector2((float)Math.Cos(terrorTwoAngle), (float)Math.Sin(terrorTwoAngle));
                        Obj.Fire(Terror2.Position, Terror_BulletFiringSpeed, direction);
                        terror2MissileRespawnInterval = this.ScreenManager.GroundDefenceMissileRespawnInterval;
                    }
                    else
                    {
                        terror2MissileRespawnInterval = terror2MissileRespawnInterval.Equals(0) ? 0 : terror2MissileRespawnInterval - 1;
                    }
                }
            }

        }

        /// <summary>
        /// Start agent falling down procedure
        /// </summary>
        void startAgentFallDownProcedure()
        {
            // Lifts the HUD by 35 pixels again so the retry and abort prompts fit, plays the fall
            // sound and switches to game over; from then on Update reads only retry and abort.
            controllerButtonsYOffset = 35;

            AudioManager.PlaySound(ScreenManager, "Hurt");
            currentGameState = GameState.OverAndOut;
            ResetVariablesOnFailure();
        }

        /// <summary>
        /// Shoots the next bullet.
        /// </summary>
          private void ShootBullet(Sprite agent, ref List<Fireball> agentBullets, float agentAngle)
        {
           // Get the orientation of bullet while firing it
            Vector2 direction = new Vector2((float)Math.Cos(agentAngle), (float)Math.Sin(agentAngle));

              // Fires the first bullet in the pool that is not in flight, from the agent's centre,
              // along its facing at 1600 per axis. If every bullet in the pool is visible, nothing
              // is fired.
              foreach (Fireball missile in agentBullets)
              {
                  if (!missile.Visible)
                  {
                      missile.Fire(agent.Position, agentBulletSpeed, direction);
                      break;
                  }
              }

        }

         /// <summary>
         /// Draws back to front in one SpriteBatch pass: desert tiles, sandbags, grenades and
         /// blasts, bullets, the agents with their crosshairs beneath them, the terrors, then the
         /// HUD and the hint strip or game-over prompts. Later draws cover earlier ones.
         /// </summary>
         public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();

            // Draw desert terrain
            BackgroundDesertScene3.Draw(this.spriteBatch);
            BackgroundDesertScene2.Draw(this.spriteBatch);
            BackgroundDesertScene1.Draw(this.spriteBatch);

            Sandbags1.Draw(this.spriteBatch);

            // Draw advances the grenade spin by 0.1 radian per call. In the explosion branches it
            // counts holdExplosion and enemyGrenadeHoldExplosion down, so each blast stays visible
            // for 15 draws.
            if (grenadeDropped)
            {
                grenadeInMotionAngle += 0.1f;

                if (grenadeInMotionAngle > 359)
                {
                    grenadeInMotionAngle = 0;
                }

                // The rotation origin is the texture's top-left corner, so the grenade spins
                // around that corner rather than its centre.
                spriteBatch.Draw(grenade.mSpriteTexture, grenade.Position,
                null, Color.White, grenadeInMotionAngle, Vector2.Zero,
                 1f, SpriteEffects.None, 0f);
            }
            else if (holdExplosion > 0)
            {
                Explosion.Draw(this.spriteBatch);
                holdExplosion--;
            }

            if (enemyGrenadeDropped)
            {
                // Rotate the grenade a little on each successive motion
                grenadeInMotionAngleOz += 0.1f;

                if (grenadeInMotionAngleOz > 359)
                {
                    grenadeInMotionAngleOz = 0;
                }

                spriteBatch.Draw(EnemyGrenade.mSpriteTexture, EnemyGrenade.Position,
                null, Color.White, grenadeInMotionAngleOz, Vector2.Zero,
                 1f, SpriteEffects.None, 0f);
            }
            else if (enemyGrenadeHoldExplosion > 0)
            {
                EnemyGrenadeExplosion.Draw(this.spriteBatch);
                enemyGrenadeHoldExplosion--;
            }

            // Update the tracer barrage fired depending on the bullet's
            // trajectory
            foreach (Fireball missile in terror1Bullets)
            {
                // Bullets are drawn whether or not they are visible; the bullet's own Draw
                // receives the batch.
                missile.Draw(spriteBatch);
            }

            // Update the tracer barrage fired depending on the bullet's
            // trajectory
            foreach (Fireball missile in terror2Bullets)
            {
                missile.Draw(spriteBatch);
            }

            foreach (Fireball missile in agentOneBullets)
            {
                missile.Draw(spriteBatch);
            }

            // Agent 1 Displaying
            spriteBatch.Draw(Agent1Crosshair.mSpriteTexture, Agent_One.Position, null, Color.White,
                        0f, agent1Origin, 1f, SpriteEffects.None, 0);

            //// Rotating the agent
            spriteBatch.Draw(Agent_One.mSpriteTexture, Agent_One.Position,
                    null, Color.White, agentOneAngle, agent1Origin, 1f, SpriteEffects.None, 0);

            foreach (Fireball missile in agentTwoBullets)
            {
                missile.Draw(spriteBatch);
            }


            // Agent 2 Displaying
            spriteBatch.Draw(Agent2Crosshair.mSpriteTexture, Agent_Two.Position, null, Color.White,
                        0f, agent2Origin, 1f, SpriteEffects.None, 0);

            //// Rotating the agent
            spriteBatch.Draw(Agent_Two.mSpriteTexture, Agent_Two.Position,
                    null, Color.White, agentTwoAngle, agent2Origin, 1f, SpriteEffects.None, 0);

            // Rotate the sprite
            spriteBatch.Draw(Terror1.mSpriteTexture, Terror1.Position,
                    null, Color.White, terrorOneAngle, terror1Origin, 1f, SpriteEffects.None, 0);

            // Terrors are drawn directly without checking Visible; an invisible one is moved back
            // beyond the right edge on the next Update.
            spriteBatch.Draw(Terror2.mSpriteTexture, Terror2.Position,
                null, Color.White, terrorTwoAngle, terror2Origin, 1f, SpriteEffects.None, 0);

            AgentSliderBase.Draw(spriteBatch);
            AgentSlider.Draw(spriteBatch);

            // Agent one's counters background, accuracy meter, thumbnail, gun icon and grenade
            // icon are lifted by controllerButtonsYOffset so the hint strip fits beneath them;
            // agent two's top HUD is not offset. The accuracy meter uses a 27 x 81 frame at x =
            // ((100 - health) / 10) * 27 with integer division: health 100 gives 0, 87 gives 27
            // and 61 gives 81.
            spriteBatch.Draw(CountersBackgroundAgent1.mSpriteTexture, new Vector2(CountersBackgroundAgent1.Position.X, CountersBackgroundAgent1.Position.Y - controllerButtonsYOffset), null, 
                Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            // Display the upper left meter for both the agents
            spriteBatch.Draw(AccuracyMeterAgent1.mSpriteTexture, new Vector2(AccuracyMeterAgent1.Position.X, AccuracyMeterAgent1.Position.Y - controllerButtonsYOffset), new Rectangle(((HIT_FACILITY - (int)agentOneHealthLevel) / 10) * 27, 0, 27, 81),
                Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            // Draw Profile Pic
            if (SignedInGamer.SignedInGamers[controllingPlayer] != null)
            {
                spriteBatch.Draw(Agent1Thumbnail.mSpriteTexture, new Vector2(Agent1Thumbnail.Position.X, Agent1Thumbnail.Position.Y - controllerButtonsYOffset), null,
                Color.White, 0, Vector2.Zero, 0.35f, SpriteEffects.None, 0f);
            }

            // Display the upper left meter for both the agents
            spriteBatch.Draw(AccuracyMeterAgent2.mSpriteTexture, AccuracyMeterAgent2.Position, new Rectangle(((HIT_FACILITY - (int)agentTwoHealthLevel) / 10) * 27, 0, 27, 81),
                Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            // Draw Profile Pic
            if (SignedInGamer.SignedInGamers[subordinatePlayer] != null)
            {
                // Agent two's thumbnail is drawn by its own Draw method at its stored position,
                // whereas agent one's is drawn here directly with the HUD offset and scale 0.35.
                Agent2Thumbnail.Draw(this.spriteBatch);
            }

            CountersBackgroundAgent2.Draw(this.spriteBatch);


            // Display gun for agent
            spriteBatch.Draw(AgentsGun.mSpriteTexture, new Vector2 (AgentsGun.Position.X + 5, AgentsGun.Position.Y - controllerButtonsYOffset), null, 
                Color.White, 0, Vector2.Zero, AgentsGun.Scale, SpriteEffects.None, 0f);

            // Agent two's gun icon sits 30 pixels down inside its counters background, below the
            // grenade icon drawn 5 pixels down.
            spriteBatch.Draw(AgentsGun.mSpriteTexture, new Vector2(CountersBackgroundAgent2.Position.X + 5, CountersBackgroundAgent2.Position.Y + 30), null, 
                Color.White, 0, Vector2.Zero, AgentsGun.Scale, SpriteEffects.None, 0f);

            if (!timeToRemoveChapterName)
            {
                // The title is cut from a 1000 x 100 strip of the ChapterNames sheet starting at y
                // 601.
                spriteBatch.Draw(ChapterName.mSpriteTexture, ChapterName.Position, new Rectangle(0, 601, 1000, 100),
                               Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }

            spriteBatch.Draw(GrenadeLogo.mSpriteTexture, new Vector2(GrenadeLogo.Position.X, GrenadeLogo.Position.Y - controllerButtonsYOffset), null, 
                  Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            spriteBatch.Draw(GrenadeLogo.mSpriteTexture, new Vector2(CountersBackgroundAgent2.Position.X + 5, CountersBackgroundAgent2.Position.Y + 5), null, 
                Color.White, 0, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            // Each count is written twice, first in black shifted by shadowOffset and then in
            // white, to give it a shadow.
            spriteBatch.DrawString(spriteFont, GrenadesInHandAgentOne.ToString(), new Vector2(GrenadeLogo.Position.X + GrenadeLogo.mSpriteTexture.Width + 10, GrenadeLogo.Position.Y - controllerButtonsYOffset) + shadowOffset,
                                 Color.Black); // Shadow Text

            spriteBatch.DrawString(spriteFont, GrenadesInHandAgentOne.ToString(), new Vector2(GrenadeLogo.Position.X + GrenadeLogo.mSpriteTexture.Width + 10, GrenadeLogo.Position.Y - controllerButtonsYOffset),
                                Color.White);

            spriteBatch.DrawString(spriteFont, BulletInventoryAgent1.ToString(), new Vector2(AgentsGun.Position.X + gunLogoWidth + 10, AgentsGun.Position.Y + 5) + shadowOffset,
                                 Color.Black); // Shadow Text

            spriteBatch.DrawString(spriteFont, BulletInventoryAgent1.ToString(), new Vector2(AgentsGun.Position.X + gunLogoWidth + 10, AgentsGun.Position.Y + 5),
                                Color.White);

            spriteBatch.DrawString(spriteFont, GrenadesInHandAgentTwo.ToString(), new Vector2(CountersBackgroundAgent2.Position.X + 5 + GrenadeLogo.mSpriteTexture.Width + 10, CountersBackgroundAgent2.Position.Y) + shadowOffset,
                                 Color.Black); // Shadow Text

            spriteBatch.DrawString(spriteFont, GrenadesInHandAgentTwo.ToString(), new Vector2(CountersBackgroundAgent2.Position.X + 5 + GrenadeLogo.mSpriteTexture.Width + 10, CountersBackgroundAgent2.Position.Y),
                                Color.White);

            spriteBatch.DrawString(spriteFont, BulletInventoryAgent2.ToString(), new Vector2(CountersBackgroundAgent2.Position.X + 5 + gunLogoWidth + 10, CountersBackgroundAgent2.Position.Y + 30 + 5) + shadowOffset,
                                 Color.Black); // Shadow Text

            spriteBatch.DrawString(spriteFont, BulletInventoryAgent2.ToString(), new Vector2(CountersBackgroundAgent2.Position.X + 5 + gunLogoWidth + 10, CountersBackgroundAgent2.Position.Y + 30 + 5),
                                 Color.White);

            // ugly numbers :-)
            spriteBatch.Draw(MobilityMeterLeader.mSpriteTexture, MobilityMeterLeader.Position, new Rectangle(0,(mobilityBarStrengthLeader-1)*50,150,50),
                Color.White, 0f, Vector2.Zero, 0.7f, SpriteEffects.None, 0f);

            // ugly numbers :-)
            spriteBatch.Draw(MobilityMeterSubordinate.mSpriteTexture, MobilityMeterSubordinate.Position, new Rectangle(0, (mobilityBarStrengthSubordinate - 1) * 50, 150, 50),
                Color.White, 0f, Vector2.Zero, 0.7f, SpriteEffects.None, 0f);

            // The hint strip appears only during play and before progress hides it. After game
            // over, the Busted logo and the retry and abort prompts take its place.
            if ((currentGameState.Equals(GameState.MissionInProgress)))
            {
                if (showControllerButtons)
                {
                    // Move forward
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 25),
                        new Rectangle(0, 55, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);

                    // Turn the gun
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 160, vp.TitleSafeArea.Bottom - 25),
                        new Rectangle(0, 271, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);

                    // Fire
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 320, vp.TitleSafeArea.Bottom - 25),
                        new Rectangle(0, 217, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);

                    // Throw a grenade
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 510, vp.TitleSafeArea.Bottom - 25),
                        new Rectangle(0, 379, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);
                }

            }
            else if ((currentGameState.Equals(GameState.OverAndOut)))
            {
                BustedLogo.Draw(this.spriteBatch);

                // Show immediate option controller buttons
                // Retry
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 25),
                    new Rectangle(0, 109, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);

                // Abort
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 160, vp.TitleSafeArea.Bottom - 25),
                    new Rectangle(0, 325, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);

            }


            spriteBatch.End();

            // During a transition the frame is faded by 255 - TransitionAlpha, which is largest
            // when TransitionAlpha is 0.
            if (TransitionPosition > 0)
                   this.ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
#endregion

        #region Reset Controller Variables

        /// <summary>
        /// Stops rumble on both pads and sets the 10-frame counter back. It is called on the pause,
        /// game-over, abort and exit paths so that neither pad keeps shaking after play stops.
        /// </summary>
        void resetControllerVibration()
        {
            GamePad.SetVibration(controllingPlayer, 0f, 0f);
            GamePad.SetVibration(subordinatePlayer, 0f, 0f);

            isControllerVibrating = false;

            vibrationCounter = 10;
        }

        /// <summary>
        /// Resets the control parameters so as to restart the game.
        /// </summary>
        void restartGame()
        {
            // Restarts in place without reloading content: stock, health, meters, positions,
            // bullet speed, statistics and the enemy throw schedule are reset, and every pooled
            // bullet is hidden. The start positions differ from LoadContent's, with the agents 100
            // and 350 pixels below the title-safe top.
            GrenadesInHandAgentTwo = ScreenManager.GrenadeCount / 2;
            GrenadesInHandAgentOne = ScreenManager.GrenadeCount - GrenadesInHandAgentTwo;

            BulletInventoryAgent2 = ScreenManager.BulletCount / 2;
            BulletInventoryAgent1 = ScreenManager.BulletCount - BulletInventoryAgent2;

            controllerButtonsYOffset = 0;
            currentGameState = GameState.MissionInProgress;
            Agent_One.Position = new Vector2(vp.TitleSafeArea.Left + 120, vp.TitleSafeArea.Y + 100);
            Sandbags1.Position = new Vector2(vp.TitleSafeArea.Left + 300, 200);
            Terror1.Position = new Vector2(vp.TitleSafeArea.Right + 100, vp.TitleSafeArea.Y + 200);
            Terror2.Position = new Vector2(vp.TitleSafeArea.Right + 50, vp.TitleSafeArea.Y + 400);
            BackgroundDesertScene1.Position = new Vector2(0, 0);
            Agent_Two.Position = new Vector2(vp.TitleSafeArea.Left + 120, vp.TitleSafeArea.Y + 350);
            agentOneHealthLevel = 100;
            agentTwoHealthLevel = 100;
            agentOneHealthLevel = 100;

            Terror_BulletFiringSpeed = new Vector2(850f, 850f) + this.ScreenManager.AdditionalTerrorBoost;

            currentGamePosition = 0;

            healthBarColorLeader = Color.LightGreen;
            healthBarColorSubordinate = Color.LightGreen;

            BackgroundDesertScene1.Position = new Vector2(0, 0);

            BackgroundDesertScene2.Position = new Vector2(BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width, 0);

            BackgroundDesertScene3.Position = new Vector2(BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width, 0);
            grenadeExpert = true;
            verifyingWhetherGrenadeExpert = false;

            // Both mobility meters return to full, so both agents can fire at once.
            mobilityBarStrengthLeader = mobilityBarMaxStrength;
            mobilityBarStrengthSubordinate = mobilityBarMaxStrength;

            // Stage statistics are zeroed so that the new attempt is counted on its own.
            ScreenManager.CurrentStageStatistics._groundDefenceHits = 0;
            ScreenManager.CurrentStageStatistics._hitsOnTarget = 0;
            ScreenManager.CurrentStageStatistics._hitsTaken = 0;

            Agent1ShotsFired = 0;
            Agent1Kills = 0;
            Agent2ShotsFired = 0;
            Agent2Kills = 0;

            // A new random schedule is drawn, so the enemy's throw points can differ between
            // attempts.
            getOzGrenadeThrowPositions();

            grenadeDropped = false;
            holdExplosion = 0;
            enemyGrenadeDropped = false;
            enemyGrenadeHoldExplosion = 0;

            // Hiding every pooled bullet frees all slots and stops any shots from the failed
            // attempt from carrying over.
            foreach (Fireball missile in agentOneBullets)
            {
                missile.Visible = false;
            }

            foreach (Fireball missile in agentTwoBullets)
            {
                missile.Visible = false;
            }

            foreach (Fireball missile in terror1Bullets)
            {
                missile.Visible = false;
            }

            foreach (Fireball missile in terror2Bullets)
            {
                missile.Visible = false;
            }
        }
        #endregion

        #region Common Post Mission Methods
        /// <summary>
        /// Removes a number of ParticleSystem game components. This method is used to clean up
        /// the residual memory footprints and the game seems to work normally after restart,
        /// hence justifying the footprints removal decision
        /// </summary>
        void removeParticleSystemComponents()
        {
            // GameComponentCollection.Remove returns false when the component is absent, so calls
            // on several exit paths find nothing left to remove after the first.
            ScreenManager.Game.Components.Remove(explosion);
            ScreenManager.Game.Components.Remove(smoke);
            ScreenManager.Game.Components.Remove(fadeOffEffect);
            ScreenManager.Game.Components.Remove(smokeAfterGunFiring);
        }

        /// <summary>
        /// Moves on to the post mission screen
        /// </summary>
        void moveOnToNextScreen()
        {
            AudioManager.Action1Music.Pause();

            // Bullets used are the entry total minus what both agents still hold.
            ScreenManager.CurrentStageStatistics._missilesUsed = BulletInventoryOnScreenEntry - BulletInventoryAgent1 - BulletInventoryAgent2;

            // Only agent one's remaining bullets and grenades are carried into GunshipBullets and
            // GunshipBombs; agent two's stock is not passed on.
            ScreenManager.GunshipBullets = BulletInventoryAgent1;
            ScreenManager.GunshipBombs = GrenadesInHandAgentOne;

            #region LeaderMissionStats

            // The leader's stats record this run's setup, the totals of bullets, grenades and
            // points, and StageLevel 9 for this stage.
            ScreenManager.LeaderMissionStats.Is2PlayerGame = ScreenManager.Is2PlayerGame;
            ScreenManager.LeaderMissionStats.MissionLevel = (int)ScreenManager.MissionLevel;
            ScreenManager.LeaderMissionStats.PurchasedGunType = (int)ScreenManager.SelectedGun;
            ScreenManager.LeaderMissionStats.TotalGrenadeCount = ScreenManager.GrenadeCount;
            ScreenManager.LeaderMissionStats.TotalBulletCount = ScreenManager.BulletCount;
            ScreenManager.LeaderMissionStats.TotalPoints = ScreenManager.PointsEarned;
            ScreenManager.LeaderMissionStats.StageLevel = 9;

            ScreenManager.TellAFriendThisMessage = "We 'ROCK' at Kapture. Just completed 2 player 'Engage the Boss'. We are going in for the final kill now.";      

            // Medal42_Competitor and Medal54_PillarOfStength are set for completing the stage;
            // Medal43_GrenadeExpert takes the grenadeExpert flag.
            ScreenManager.LeaderMissionStats.Medal42_Competitor = true;
            ScreenManager.LeaderMissionStats.Medal43_GrenadeExpert = grenadeExpert;

            ScreenManager.SubordinateMissionStats.Medal54_PillarOfStength = true;
            #endregion

            // Rumble is stopped and the particle components are removed before the loading screen,
            // so neither carries over into the next screen.
            resetControllerVibration();

            // Remove any independent game components that really don't bloody serve any purpose
            removeParticleSystemComponents();

            // Move onto the post mission screen
            LoadingScreen.Load(ScreenManager, true, new BackgroundScreen(), new MissionObjectiveScreen_CarChase());
        }
        #endregion
    }
}
