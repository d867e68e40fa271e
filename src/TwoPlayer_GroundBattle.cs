/*
 * Runs a two-player side-scrolling ground battle: each gamepad steers, aims and fires one agent,
 * the agents share one grenade slot, and two enemy figures re-spawn beyond the right edge and
 * shoot back. LoadContent builds sprites, pixel-collision arrays, bullet pools and particle
 * components. Update reads both pads, moves and collision-tests the agents, scrolls the world,
 * then resolves firing, hits and stage progress. Draw renders the world and HUD from the same
 * fields and also counts down the explosion hold that Update starts. Play ends in restart or abort
 * after an agent falls, or at progress 35 in a hand-off to the next screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace GameStateManagement
{
    /// <summary>
    /// This class is the most complicated and heart of game screens.
    /// </summary>
    class TwoPlayer_GroundBattle : GameScreen
    {
        #region Fields

        /// <summary>
        /// Kept in a field so ConfirmMessageBoxCancelled can remove the same box instance that
        /// Update created and added to ScreenManager when X was pressed after a failure.
        /// </summary>
        private MessageBoxScreen confirmAbortMessageBox;

        /// <summary>
        /// Per-enemy countdowns, in updates, between shots. When an enemy's pooled bullet is idle
        /// and its count is 0, a new shot is fired and the count is reset to
        /// ScreenManager.GroundDefenceMissileRespawnInterval; otherwise the count drops by one in
        /// each update that the enemy's firing logic runs.
        /// </summary>
        int terror1MissileRespawnInterval = 0;
        int terror2MissileRespawnInterval = 0;
        /// <summary>
        /// Set when the pause button is handled or when a pad disconnects, and cleared at the start
        /// of every HandleInput call. While the screen is inactive and this is true, Update copies
        /// each pad's current state into its previous state every update, so a button held on the
        /// pause menu is not read as a fresh press when play resumes.
        /// </summary>
        bool isGamePaused = false;

        Sprite Agent1Thumbnail;
        /// <summary>
        /// AlterEgo is not drawn by Draw. goNoGoDecision moves it to a candidate position, and its
        /// texture supplies the size, the centre (alterEgoOrigin) and the pixel data used as the
        /// collision shape of both agents, while Draw shows the agents with the
        /// AgentWithinCrosshair texture.
        /// </summary>
        Sprite AlterEgo;
        Vector2 alterEgoOrigin;
        Sprite Agent2Thumbnail;
        Sprite ChapterName;
        Sprite ControllerButtons;
        Sprite GrenadeLogo;

        Sprite AccuracyMeterAgent1;
        Sprite AccuracyMeterAgent2;
        Sprite CountersBackgroundAgent1;
        Sprite CountersBackgroundAgent2;
        Sprite BulletForTexture;
        Sprite Agent1Crosshair;
        Sprite Agent2Crosshair;

        /// <summary>
        /// Pixel colours copied from the textures once in LoadContent so
        /// HelperClass.IntersectPixels can be given each sprite's colours after a cheaper
        /// bounding-box test has passed. agentOneTextureData comes from AlterEgo and stands for
        /// either agent; the sandbag and bullet arrays come from their own textures.
        /// </summary>
        Color[] agentOneTextureData;
        Color[] sandbagTextureData;
        Color[] missileTextureData;
        Color[] bulletTextureData;
        /// <summary>
        /// Rebuilt in every in-progress update from the sandbags' origin and position: translating
        /// by -Origin and then by Position puts the texture centre at Position. sandbagRectangle is
        /// the world-space box of that transform and serves as the coarse test for all bullets and
        /// for goNoGoDecision.
        /// </summary>
        Matrix sandbagTransform;
        Rectangle sandbagRectangle;

        /// <summary>
        /// Rotation and draw pivots. Agents pivot on their texture centre; enemies pivot on the
        /// middle of their right edge (full width, half height), so they swing around that point,
        /// and their bullets leave from Terror.Position, which is where that point sits on screen.
        /// </summary>
        Vector2 terror1Origin;
        Vector2 terror2Origin;
        Vector2 agent1Origin;
        Vector2 agent2Origin;
        /// <summary>
        /// Vector from an agent's centre to its gun nozzle, set to (32, 0) in LoadContent.
        /// UpdateGunFireSmoke turns it by the agent's current angle through
        /// HelperClass.RotatePosDiffAroundCenter so the smoke follows the aim.
        /// </summary>
        Vector2 diffBetweenNozzleAgent;

        /// <summary>
        /// showControllerButtons turns the help strip off once progress reaches 10.
        /// controllerButtonsYOffset lifts player one's lower HUD by 35 px to leave room for that
        /// strip or for the failure prompts, and is 0 otherwise. vibrationCounter is the number of
        /// in-progress updates left before a hit's rumble stops.
        /// </summary>
        bool showControllerButtons = true;
        bool isControllerVibrating = false;
        int vibrationCounter = 10, controllerButtonsYOffset = 35;

        /// <summary>
        /// agentMoveSpeed scales a unit direction, so any stick tilt moves an agent 4.5 px per
        /// update along the stick; only the direction of the tilt matters. The bullet and enemy
        /// speeds are handed to Fireball.Fire; the enemy speed starts at 650 plus
        /// ScreenManager.AdditionalTerrorBoost and rises to 750 and 850 at progress 10 and 20.
        /// </summary>
        Vector2 Terror_BulletFiringSpeed = new Vector2(650.0f, 650.0f);
        Vector2 agentBulletSpeed = new Vector2(1600.0f, 1600.0f);
        Vector2 agentMoveSpeed = new Vector2(4.5f, 4.5f);
        Vector2 agentMoveDirection = new Vector2(0.0f, 0.0f);

        SpriteBatch spriteBatch;
        /// <summary>
        /// Serves both as the progress value where enemy bullets get faster (case 20 in Update) and
        /// as the 20 px top margin of player two's accuracy meter in LoadContent, so changing it
        /// moves both.
        /// </summary>
        const int INCREASE_BULLETSPEED_LEVEL2 = 20;

        /// <summary>
        /// Set to the left edge of the title-safe area. A scroll shifts the trailing agent left, so
        /// Update scrolls only while that agent is to the right of this value. SpotlightTurnSpeed
        /// is the value passed to HelperClass.TurnToFace when the enemies turn.
        /// </summary>
        int Scroll_MinThreshold;
        const float SpotlightTurnSpeed = 0.25f;
        const float agentTurnSpeed = 0.50f;
        const float terrorTurnSpeed = 0.50f;
        const float scrollScale = 0.75f;

        /// <summary>
        /// An agent must be at x = 400 or beyond before pushing right scrolls the world; enemies
        /// re-spawn up to 1000 px past the right edge; each enemy kill adds 200 points and each hit
        /// taken removes 50. TAKEHIT_TERROR also sets how far agents may walk left of the
        /// title-safe area.
        /// </summary>
        const int SCROLL_STARTPOSITION_X = 400;
        const int TERROR_GAP = 1000;
        const int HIT_TERROR = 200;
        const int HIT_FACILITY = 100;
        const int HIT_MISS = -10;
        const int TAKEHIT_TERROR = 50;

        const int MissionPresenceMode = 41;

        /// <summary>
        /// player1Points holds the score shared by both agents. player1PointsRunning is the value
        /// shown on screen; Update moves it one point per update toward player1Points, so the
        /// readout counts up or down instead of jumping.
        /// </summary>
        int player1Points;
        int player1PointsRunning;

        float grenadeInMotionAngle = 0.0f;

        /// <summary>
        /// Current and previous pad states for edge detection: a press counts when a button is down
        /// now and was up in the stored previous state. Update stores the previous states after all
        /// reads for that update are done.
        /// </summary>
        GamePadState player1GamePadState, player1PreviousGamePadState;
        GamePadState player2GamePadState, player2PreviousGamePadState;

        /// <summary>
        /// Pad owners taken from ScreenManager.ActiveControllers: index 0 drives Agent_One and the
        /// lower HUD, index 1 drives Agent_Two and the upper HUD.
        /// </summary>
        PlayerIndex controllingPlayer;
        PlayerIndex subordinatePlayer;

        /// <summary>
        /// Inventories split at screen entry from ScreenManager.GrenadeCount and
        /// ScreenManager.BulletCount. BulletInventoryOnScreenEntry keeps the split total so
        /// moveOnToNextScreen can work out how many rounds were used.
        /// </summary>
        int GrenadesInHandAgentOne;
        int GrenadesInHandAgentTwo;
        int BulletInventoryAgent1;
        int BulletInventoryAgent2;
        int BulletInventoryOnScreenEntry;

        /// <summary>
        /// Last movement step of an agent, stored as the negative of the on-screen move: pushing
        /// the stick fully right gives X = -4.5 and moves the agent 4.5 px right. Update reads it
        /// for the scroll before clearing it, so each scroll acts on the step left by the previous
        /// update.
        /// </summary>
        Vector2 positionVector = new Vector2();

        Sprite Agent_One;
        Sprite Agent_Two;

        Sprite Sandbags1;
        Sprite BustedLogo;
        Sprite Terror1;
        Sprite Terror2;
        Sprite Explosion;
        /// <summary>
        /// Number of Draw calls that will still show the explosion sprite. Update sets it to 15
        /// when a grenade goes off and Draw decrements it; while it is above 0, Update tests the
        /// explosion against the enemies and refuses a new throw.
        /// </summary>
        int holdExplosion = 0;

        /// <summary>
        /// Three copies of the same desert texture at scale 2, laid end to end and recycled by
        /// Update so the ground appears endless while scrolling.
        /// </summary>
        Sprite BackgroundDesertScene1;
        Sprite BackgroundDesertScene2;
        Sprite BackgroundDesertScene3;

        Sprite AgentsGun;
        Sprite AgentSlider;
        Sprite AgentSliderBase;
        /// <summary>
        /// The one grenade shared by both agents; grenadeDropped tells whether it is in flight, so
        /// only one can be thrown at a time.
        /// </summary>
        Fireball grenade;
        Viewport vp;

        /// <summary>
        /// Scroll progress. It rises by 0.01 in each update that the world scrolls; its truncated
        /// value triggers stage events in Update (10, 20, 35) and places the progress slider, so
        /// reaching 35 takes about 3,500 scrolling updates.
        /// </summary>
        float currentGamePosition = 0.0f;

        bool grenadeDropped = false;

        Color healthBarColorLeader = Color.LightGreen;
        Color healthBarColorSubordinate = Color.LightGreen;

        Texture2D healthBar;
        /// <summary>
        /// Health runs from 100 down by healthDecrement per confirmed enemy hit: 84, 68, 52, 36,
        /// then 20, where the bar colour turns red because it is at or below 30, then 4, and -12 on
        /// the seventh hit, which ends the mission.
        /// </summary>
        float agentOneHealthLevel = 100.0f, agentTwoHealthLevel = 100.0f;
        float healthBarAlertLevel = 30.0f, healthDecrement = 16.0f;
        float agentOneAngle = 0.0f;
        float agentTwoAngle = 0.0f;
        float terrorOneAngle = 0.0f;
        float terrorTwoAngle = 0.0f;

        float grenadeAngle = 0.0f;

        /// <summary>
        /// Lower bound for agent X, set in LoadContent to 50 px left of the title-safe area so
        /// agents may step slightly past it.
        /// </summary>
        float agentXClampValue = 0.0f;

        Random random = new Random();

        SpriteFont spriteFont;
        Vector2 shadowOffset = Vector2.One;

        List<Fireball> agentOneBullets = new List<Fireball>();
        List<Fireball> agentTwoBullets = new List<Fireball>();
        List<Fireball> terror1Bullets = new List<Fireball>();
        List<Fireball> terror2Bullets = new List<Fireball>();

        /// <summary>
        /// When an agent's flag is false, a scroll shifts that agent left along with the world,
        /// keeping its place relative to the ground.
        /// </summary>
        bool agentOneMovedForward = false, agentTwoMovedForward = false;
        Vector2 grenadeSpeed = new Vector2(600.0f, 600.0f);
        /// <summary>
        /// X of the points readout near the top right, and a second position 60 px to its left.
        /// </summary>
        int TopRightGuage_XPosition;
        int TopRightGuagePrompt_XPosition;

        GameState currentGameState;

        ContentManager content;
        ExplosionParticleSystem explosion;
        ExplosionSmokeParticleSystem smoke;
        ExplosionSmokeParticleSystemForGunNozzle smokeAfterGunFiring;
        ExplosionSmokeParticleSystemForFadeOff fadeOffEffect;
        Vector2 explosionPosition;
        int reloadTime = 0;
        int gun2reloadTime = 0;

        int gunLogoWidth = 0;

        /// <summary>
        /// Medal flags reported by moveOnToNextScreen: sharpShooter is lost when an enemy escapes
        /// past x = -100, elusiveCombatant when either agent takes a hit. restartGame sets both
        /// back to true.
        /// </summary>
        bool sharpShooter = true;
        bool elusiveCombatant = true;
        /// <summary>
        /// Chapter-title timer: entryTime holds whole seconds of total game time at the first
        /// in-progress update, with 0 meaning not yet captured, and the title is hidden once the
        /// elapsed whole seconds exceed ScreenManager.ChapterNameDisplayTime.
        /// </summary>
        bool timeToRemoveChapterName = false;
        int entryTime = 0;
        int elapsedSeconds2 = 0;

        /// <summary>
        /// Shot and kill counts per agent; getHitPercentage turns such a pair into a whole-number
        /// percentage.
        /// </summary>
        int Agent1ShotsFired = 0;
        int Agent1Kills = 0;
        int Agent2ShotsFired = 0;
        int Agent2Kills = 0;

        /// <summary>
        /// World-space boxes and transforms of the agents and enemies, computed late in each
        /// in-progress update. Enemy bullet tests use them in the same update, while
        /// goNoGoDecision, which runs earlier in Update, sees the agent values stored by the
        /// previous update.
        /// </summary>
        Rectangle AgentOneRectangle = Rectangle.Empty;
        Rectangle AgentTwoRectangle = Rectangle.Empty;
        Rectangle terror1Rectangle = Rectangle.Empty;
        Rectangle terror2Rectangle = Rectangle.Empty;

        // Store the transform matrices
        Matrix agentOneTransform;    // Scope: global
        Matrix agentTwoTransform;    // Scope: global
        Matrix terror1Transform;

        Matrix terror2Transform;


        #endregion

        public TwoPlayer_GroundBattle() : base()
        {
            // Half-second transitions in and out; Draw fades the back buffer while
            // TransitionPosition is above 0.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        private void UpdateExplosions(Vector2 facilityPosition)
        {
            // CommonVariables.ExplosionPosition, which Update shifts along with each scroll, is
            // reset to zero here; then explosion and smoke particles are emitted at the given
            // point.
            CommonVariables.ExplosionPosition = Vector2.Zero;

            explosion.AddParticles(facilityPosition);
            smoke.AddParticles(facilityPosition);
        }

        private void UpdateGunFireSmoke(Vector2 agentPosition, float agentAngle)
        {
            // The nozzle offset is turned about the agent's centre by its aim angle, so the smoke
            // appears at the muzzle whatever direction the agent faces.
            smokeAfterGunFiring.AddParticles(HelperClass.RotatePosDiffAroundCenter(agentPosition,
                diffBetweenNozzleAgent, agentAngle));
        }

        /// <summary>
        /// Respond to user input.
        /// </summary>
        /// <param name="input">InputState that has the input state parameter</param>
        public override void HandleInput(InputState input)
        {
            // The pause flag is cleared on every call and set again only when pause is pressed;
            // pausing stops rumble on both pads before PauseMenu is pushed on top of this screen.
            if (input == null)
                throw new ArgumentNullException("input");

            isGamePaused = false;

            if (input.PauseGame)
            {
                isGamePaused = true;
                resetControllerVibration();
                // otherwise someone has hit the pause button
                ScreenManager.AddScreen(new PauseMenu());
            }// if the user presses the pause button then this screen gets paused.
        }

        /// <summary>
        /// Create all the variables and sprites that are necessary for this screen.
        /// </summary>
        public override void LoadContent()
        {
            // The content manager is created once per screen instance; UnloadContent unloads it,
            // releasing the assets loaded through it here.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Index 0 of ScreenManager.ActiveControllers becomes player one (Agent_One, lower HUD)
            // and index 1 player two (Agent_Two, upper HUD); every pad read and rumble call later
            // goes through these two fields.
            controllingPlayer = ScreenManager.ActiveControllers[0];
            subordinatePlayer = ScreenManager.ActiveControllers[1];

            // The share message is chosen by gun type here; moveOnToNextScreen replaces it when
            // the mission is completed.
            if ((ScreenManager.SelectedGun).Equals(ScreenManager.GunType.MachineGun))
            {
                ScreenManager.TellAFriendThisMessage = "Woohoo, We purchased a machine gun at Trader Joze.";
            }

            if ((ScreenManager.SelectedGun).Equals(ScreenManager.GunType.LongShot))
            {
                ScreenManager.TellAFriendThisMessage = "Woohoo, We purchased a long shot at Trader Joze.";
            }

            vp = ScreenManager.GraphicsDevice.Viewport;

            // Enemy bullet speed starts at the base plus the boost, and both the score and its
            // displayed copy start from ScreenManager.PointsEarned, so scoring carries on from
            // earlier screens.
            Terror_BulletFiringSpeed = new Vector2(650.0f, 650.0f) + ScreenManager.AdditionalTerrorBoost;
            player1Points = ScreenManager.PointsEarned;
            player1PointsRunning = player1Points;

            // The particle systems are added to Game.Components rather than held only by this
            // screen, so the unload, abort, sign-out and next-screen paths each call
            // removeParticleSystemComponents.
            explosion = new ExplosionParticleSystem(ScreenManager.Game, 1);
            ScreenManager.Game.Components.Add(explosion);
            smoke = new ExplosionSmokeParticleSystem(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smoke);
            smokeAfterGunFiring = new ExplosionSmokeParticleSystemForGunNozzle(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smokeAfterGunFiring);
            fadeOffEffect = new ExplosionSmokeParticleSystemForFadeOff(ScreenManager.Game, 2, "SmokeForFadeOff");
            ScreenManager.Game.Components.Add(fadeOffEffect);

            // Grenades: agent two gets the rounded-down half and agent one the rest, so 5 becomes
            // 3 and 2. Bullets: each agent gets half, so 200 becomes 100 each; the entry total
            // records the sum for the rounds-used figure.
            GrenadesInHandAgentTwo = ScreenManager.GrenadeCount / 2;
            GrenadesInHandAgentOne = ScreenManager.GrenadeCount - GrenadesInHandAgentTwo;

            BulletInventoryAgent1 = ScreenManager.BulletCount / 2;
            BulletInventoryAgent2 = ScreenManager.BulletCount / 2;
            BulletInventoryOnScreenEntry = BulletInventoryAgent1 + BulletInventoryAgent2;

            Agent_One = new Sprite();
            Agent_Two = new Sprite();

            Sandbags1 = new Sprite();
            BustedLogo = new Sprite();
            Explosion = new Sprite();
            Terror1 = new Sprite();
            Terror2 = new Sprite();

            BackgroundDesertScene1 = new Sprite();
            // Scale is set before loading; the tiles are placed after loading, each starting at
            // the previous tile's X plus its Size.Width.
            BackgroundDesertScene1.Scale = 2.0f;
            BackgroundDesertScene2 = new Sprite();
            BackgroundDesertScene2.Scale = 2.0f;
            BackgroundDesertScene3 = new Sprite();
            BackgroundDesertScene3.Scale = 2.0f;

            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1.0f;
            ControllerButtons.LoadContent(content, "ControllerButtons2");

            ChapterName = new Sprite();
            ChapterName.Scale = 1.0f;
            ChapterName.LoadContent(content, "ChapterNames");
            // The vertical position centres a strip 100 pixels tall, matching the 100-pixel-high
            // source rectangle Draw uses for the chapter title.
            ChapterName.Position = new Vector2((vp.Width - ChapterName.mSpriteTexture.Width) / 2,
                                                (vp.Height - 100) / 2);

            // The scroll threshold is the title-safe left edge, and the screen starts in
            // MissionInProgress.
            Scroll_MinThreshold = vp.TitleSafeArea.X;
            currentGameState = GameState.MissionInProgress;

            // Each enemy gets a pool of one bullet, so it has at most one shot in flight; the pool
            // starts idle and fires once its countdown is 0.
            Fireball missileBullet1 = new Fireball();
            missileBullet1.LoadContent(content, "Bullets");
            terror1Bullets.Add(missileBullet1);

            Fireball missileBullet2 = new Fireball();
            missileBullet2.LoadContent(content, "Bullets");
            terror2Bullets.Add(missileBullet2);

            // Tells the game loop to restart its elapsed-time measure after the loading above, so
            // that time is not treated as lag to catch up on.
            ScreenManager.Game.ResetElapsedTime();

            spriteBatch = ScreenManager.SpriteBatch;
            healthBar = content.Load<Texture2D>("HealthBar");

            Agent_One.LoadContent(content, "AgentWithinCrosshair");
            Agent_One.Scale = 1.0f;
            // Agent_One starts 120 px right of and 150 px below the title-safe top-left corner;
            // Agent_Two is placed 100 px below it.
            Agent_One.Position = new Vector2(vp.TitleSafeArea.Left + 120,
                                        vp.TitleSafeArea.Y + 150);
            agent1Origin = new Vector2(Agent_One.mSpriteTexture.Width / 2, Agent_One.mSpriteTexture.Height / 2);

            Agent1Crosshair = new Sprite();
            Agent1Crosshair.LoadContent(content, "CrosshairAgentOne");
            Agent2Crosshair = new Sprite();
            Agent2Crosshair.LoadContent(content, "CrosshairAgentTwo");

            Vector2 nozzlePoint;
            // nozzlePoint is the agent position plus (32, 0), so the stored difference is exactly
            // (32, 0).
            nozzlePoint = Agent_One.Position + new Vector2(32, 0);
            diffBetweenNozzleAgent.X = nozzlePoint.X - Agent_One.Position.X;
            diffBetweenNozzleAgent.Y = nozzlePoint.Y - Agent_One.Position.Y;

            AlterEgo = new Sprite();
            AlterEgo.LoadContent(content, "AgentNormalPosture");
            AlterEgo.Scale = 1.0f;
            // AlterEgo starts on Agent_One; its pixels are read once below and then shared by both
            // agents' collision tests.
            AlterEgo.Position = Agent_One.Position;
            alterEgoOrigin = new Vector2(AlterEgo.mSpriteTexture.Width / 2, AlterEgo.mSpriteTexture.Height / 2);

            // Extract collision data
            agentOneTextureData =
                new Color[AlterEgo.mSpriteTexture.Width * AlterEgo.mSpriteTexture.Height];
            AlterEgo.mSpriteTexture.GetData(agentOneTextureData);

            Agent_Two.LoadContent(content, "AgentWithinCrosshair");
            Agent_Two.Scale = 1.0f;
            Agent_Two.Position = new Vector2(vp.TitleSafeArea.Left + 120,
                                        vp.TitleSafeArea.Y + 250);
            agent2Origin = new Vector2(Agent_Two.mSpriteTexture.Width / 2, Agent_Two.mSpriteTexture.Height / 2);

            Sandbags1.LoadContent(content, "SandBags");
            // The sandbags are centred on their position by the origin set below, matching the
            // transform Update builds from the same origin.
            Sandbags1.Position = new Vector2(vp.TitleSafeArea.X + 200,
                                        vp.TitleSafeArea.Y + 200);
            Sandbags1.Scale = 1.0f;
            Sandbags1.Origin = new Vector2(Sandbags1.mSpriteTexture.Width / 2,
                                        Sandbags1.mSpriteTexture.Height / 2);
            // Extract collision data
            sandbagTextureData =
                new Color[Sandbags1.mSpriteTexture.Width * Sandbags1.mSpriteTexture.Height];
            Sandbags1.mSpriteTexture.GetData(sandbagTextureData);

            BustedLogo.LoadContent(content, "Busted");
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2,
                                                (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);
            BustedLogo.Scale = 1.3f;

            Terror1.LoadContent(content, "Terror1");
            Terror1.Scale = 1.0f;
            // First enemy positions are off the right edge: x lies between one and two viewport
            // widths and y between 0 and the title-safe bottom. With a 1280 px viewport and a
            // random value of 0.25, x = 1280 + 320 = 1600.
            float xPos1 = vp.Width + vp.Width * (float)(random.NextDouble());
            float yPos1 = vp.TitleSafeArea.Bottom * (float)(random.NextDouble());
            Terror1.Position = new Vector2(xPos1, yPos1);
            terror1Origin = new Vector2((float)Terror1.mSpriteTexture.Width, (float)Terror1.mSpriteTexture.Height / 2);

            Terror2.LoadContent(content, "Terror2");
            Terror2.Scale = 1.0f;
            float xPos2 = vp.Width + vp.Width * (float)(random.NextDouble());
            float yPos2 = vp.TitleSafeArea.Bottom * (float)(random.NextDouble());
            Terror2.Position = new Vector2(xPos2, yPos2);
            terror2Origin = new Vector2((float)Terror2.mSpriteTexture.Width, (float)Terror2.mSpriteTexture.Height / 2);
            
            Explosion.LoadContent(content, "GrenadeExplosion");
            Explosion.Scale = 1.0f;

            BackgroundDesertScene1.LoadContent(content, "Desert1");
            // Tiles are placed end to end from x = 0; Update recycles them as they leave the left
            // edge.
            BackgroundDesertScene1.Position = new Vector2(0.0f, 0.0f);
            BackgroundDesertScene2.LoadContent(content, "Desert1");
            BackgroundDesertScene2.Position = new Vector2(
                BackgroundDesertScene1.Position.X + BackgroundDesertScene1.Size.Width, 0.0f);
            BackgroundDesertScene3.LoadContent(content, "Desert1");
            BackgroundDesertScene3.Position = new Vector2(
                BackgroundDesertScene2.Position.X + BackgroundDesertScene2.Size.Width, 0.0f);

            spriteFont = content.Load<SpriteFont>("Arial");

            AgentsGun = new Sprite();
            AgentsGun.Scale = 0.5f;
            // The gun icon texture and scale follow the selected gun; Draw uses this one icon for
            // both players' counters.
            AgentsGun.Position = new Vector2(vp.TitleSafeArea.Left + 30, vp.TitleSafeArea.Bottom - 35 - 10);
            if ((ScreenManager.SelectedGun).Equals(ScreenManager.GunType.MachineGun))
            {
                AgentsGun.LoadContent(content, "MachineGun3");
            }
            else if ((ScreenManager.SelectedGun).Equals(ScreenManager.GunType.LongShot))
            {
                AgentsGun.LoadContent(content, "MachineGun2");
                AgentsGun.Scale = 0.45f;
            }
            else
            {
                AgentsGun.LoadContent(content, "MachineGun1");
            }

            // Half the icon texture width, used to place the bullet count to the right of the icon
            // drawn at half scale.
            gunLogoWidth = AgentsGun.mSpriteTexture.Width / 2;

            // The points readout sits half a health-bar texture width left of the title-safe right
            // edge.
            TopRightGuage_XPosition = vp.TitleSafeArea.Right - healthBar.Width / 2;
            TopRightGuagePrompt_XPosition = TopRightGuage_XPosition - 60;

            GrenadeLogo = new Sprite();
            GrenadeLogo.Scale = 1.0f;
            GrenadeLogo.LoadContent(content, "GrenadeLogo");
            GrenadeLogo.Position = new Vector2(vp.TitleSafeArea.Left + 35,
                                                AgentsGun.Position.Y - 25);

            AccuracyMeterAgent1 = new Sprite();
            AccuracyMeterAgent1.Scale = 1.0f;
            AccuracyMeterAgent1.LoadContent(content, "AccuracyMeter");
            // Player one's meter sits near the bottom of the title-safe area and player two's at
            // its top; the meter sheet holds 27-px-wide frames that Draw picks by health.
            AccuracyMeterAgent1.Position = new Vector2(vp.TitleSafeArea.Left,
                                                        vp.TitleSafeArea.Bottom - 35 - 45);

            AccuracyMeterAgent2 = new Sprite();
            AccuracyMeterAgent2.Scale = 1.0f;
            AccuracyMeterAgent2.LoadContent(content, "AccuracyMeter");
            AccuracyMeterAgent2.Position = new Vector2(vp.TitleSafeArea.Left, 
                                                        vp.TitleSafeArea.Top + INCREASE_BULLETSPEED_LEVEL2);

            grenade = new Fireball();
            grenade.LoadContent(content, "grenade");

            GamerProfile gamer1, gamer2;

            // Thumbnails are built only for controllers with a signed-in gamer at load time; Draw
            // checks sign-in again before drawing them.
            if (Gamer.SignedInGamers[controllingPlayer] != null)
            {
                gamer1 = Gamer.SignedInGamers[controllingPlayer].GetProfile();

                Agent1Thumbnail = new Sprite();
                Agent1Thumbnail.Scale = 0.35f;
                Agent1Thumbnail.mSpriteTexture = gamer1.GamerPicture;
                Agent1Thumbnail.Position = new Vector2(AccuracyMeterAgent1.Position.X + 3,
                                                        AccuracyMeterAgent1.Position.Y + 60);
            }

            if (Gamer.SignedInGamers[subordinatePlayer] != null)
            {
                gamer2 = Gamer.SignedInGamers[subordinatePlayer].GetProfile();

                Agent2Thumbnail = new Sprite();
                Agent2Thumbnail.Scale = 0.35f;
                Agent2Thumbnail.mSpriteTexture = gamer2.GamerPicture;
                Agent2Thumbnail.Position = new Vector2(AccuracyMeterAgent2.Position.X + 3,
                                                        AccuracyMeterAgent2.Position.Y + 60);
            }

            CountersBackgroundAgent1 = new Sprite();
            CountersBackgroundAgent1.Scale = 1.0f;
            CountersBackgroundAgent1.LoadContent(content, "CountersBackground");
            CountersBackgroundAgent1.Position = new Vector2(vp.TitleSafeArea.Left + 30,
                                                        AccuracyMeterAgent1.Position.Y);

            CountersBackgroundAgent2 = new Sprite();
            CountersBackgroundAgent2.Scale = 1.0f;
            CountersBackgroundAgent2.LoadContent(content, "CountersBackground");
            CountersBackgroundAgent2.Position = new Vector2(vp.TitleSafeArea.Left + 30,
                                                        AccuracyMeterAgent2.Position.Y);

            AgentSliderBase = new Sprite();
            AgentSliderBase.Scale = 1.0f;
            AgentSliderBase.LoadContent(content, "SliderBase");
            AgentSliderBase.Position = new Vector2((vp.Width - AgentSliderBase.mSpriteTexture.Width) / 2,
                                                    vp.TitleSafeArea.Top + 8);

            AgentSlider = new Sprite();
            AgentSlider.Scale = 1.0f;
            AgentSlider.LoadContent(content, "AgentSlider");
            AgentSlider.Origin = new Vector2(AgentSlider.mSpriteTexture.Width / 2, AgentSlider.mSpriteTexture.Height / 2);
            AgentSlider.Position = new Vector2(vp.TitleSafeArea.Left, AgentSliderBase.Position.Y);

            BulletForTexture = new Fireball();
            BulletForTexture.LoadContent(content, "Bullets");
            bulletTextureData = new Color[BulletForTexture.mSpriteTexture.Width *
                                                                BulletForTexture.mSpriteTexture.Height];
            BulletForTexture.mSpriteTexture.GetData(bulletTextureData);

            AudioManager.PlayMusic(ScreenManager, "Action1");

            foreach (SignedInGamer sIGamer in Gamer.SignedInGamers)
            {
                // Presence is set for each signed-in gamer from the numeric MissionPresenceMode
                // constant and a presence value of 4.
                sIGamer.Presence.PresenceMode = (GamerPresenceMode)MissionPresenceMode;
                sIGamer.Presence.PresenceValue = 4;
            }

            // Example: a title-safe left edge of 64 gives an agent X lower bound of 64 - 50 = 14.
            agentXClampValue = vp.TitleSafeArea.Left - TAKEHIT_TERROR;

            // Each agent gets a pool of five bullets whose life comes from
            // ScreenManager.BulletLife; ShootBullet reuses idle ones, so an agent has at most five
            // shots in flight.
            Fireball agentOneMissileBullet1 = new Fireball();
            agentOneMissileBullet1.LoadContent(content, "Bullets");
            agentOneMissileBullet1._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(agentOneMissileBullet1);

            Fireball agentOneMissileBullet2 = new Fireball();
            agentOneMissileBullet2.LoadContent(content, "Bullets");
            agentOneMissileBullet2._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(agentOneMissileBullet2);

            Fireball agentOneMissileBullet3 = new Fireball();
            agentOneMissileBullet3.LoadContent(content, "Bullets");
            agentOneMissileBullet3._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(agentOneMissileBullet3);

            Fireball agentOneMissileBullet4 = new Fireball();
            agentOneMissileBullet4.LoadContent(content, "Bullets");
            agentOneMissileBullet4._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(agentOneMissileBullet4);

            Fireball agentOneMissileBullet5 = new Fireball();
            agentOneMissileBullet5.LoadContent(content, "Bullets");
            agentOneMissileBullet5._fireBall_Life = ScreenManager.BulletLife;
            agentOneBullets.Add(agentOneMissileBullet5);

            Fireball agentTwoMissileBullet1 = new Fireball();
            agentTwoMissileBullet1.LoadContent(content, "Bullets");
            agentTwoMissileBullet1._fireBall_Life = ScreenManager.BulletLife;
            agentTwoBullets.Add(agentTwoMissileBullet1);

            Fireball agentTwoMissileBullet2 = new Fireball();
            agentTwoMissileBullet2.LoadContent(content, "Bullets");
            agentTwoMissileBullet2._fireBall_Life = ScreenManager.BulletLife;
            agentTwoBullets.Add(agentTwoMissileBullet2);

            Fireball agentTwoMissileBullet3 = new Fireball();
            agentTwoMissileBullet3.LoadContent(content, "Bullets");
            agentTwoMissileBullet3._fireBall_Life = ScreenManager.BulletLife;
            agentTwoBullets.Add(agentTwoMissileBullet3);

            Fireball agentTwoMissileBullet4 = new Fireball();
            agentTwoMissileBullet4.LoadContent(content, "Bullets");
            agentTwoMissileBullet4._fireBall_Life = ScreenManager.BulletLife;
            agentTwoBullets.Add(agentTwoMissileBullet4);

            Fireball agentTwoMissileBullet5 = new Fireball();
            agentTwoMissileBullet5.LoadContent(content, "Bullets");
            agentTwoMissileBullet5._fireBall_Life = ScreenManager.BulletLife;
            agentTwoBullets.Add(agentTwoMissileBullet5);

        }

        public override void UnloadContent()
        {
            // Particle components are taken out of Game.Components before the content they use is
            // unloaded.
            removeParticleSystemComponents();
            content.Unload();
        }

        #region Abort Mission and related confirmation

        // Event handler for when the user selects ok on the "are you sure
        // you want to abort mission?" message box.
        void ConfirmAbortMessageBoxAccepted(object sender, EventArgs e)
        {
            // Trial mode skips the profile update; the rest of the cleanup always runs, and then
            // the main menu loads behind a loading screen.
            if (!Guide.IsTrialMode)
            {
                ScreenManager.UpdateProfile(ScreenManager.MissionStatus.MissionAborted);
            }
            ScreenManager.ClearCurrentStageStatistics();
            resetControllerVibration();
            removeParticleSystemComponents();
            AudioManager.Action1Music.Pause();
            LoadingScreen.Load(ScreenManager, false, new MainMenu());
        }


        // Event handler for when the user cancels the "are you sure
        // you want to abort mission?" message box.
        void ConfirmMessageBoxCancelled(object sender, EventArgs e)
        {
            // Cancelling only removes the box; the screen stays in OverAndOut and Update keeps
            // waiting for Y or X.
            ScreenManager.RemoveScreen(confirmAbortMessageBox); 
           
        }

        #endregion

        /// <summary>
        /// MissionInProgress is normal play; OverAndOut follows an agent's health reaching 0 and
        /// waits for restart or abort; MissionAccomplished follows progress 35, after which Update
        /// does nothing while the next screen loads.
        /// </summary>
        enum GameState
        {
            MissionInProgress,
            OverAndOut,
            MissionAccomplished
        }

        /// <summary>
        /// Updates the state of the game.  This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        /// <param name="gameTime">Main game timer class</param>
        /// <param name="otherScreenHasFocus">Boolean to ensure that the current screen is the one that receives user input.</param>
        /// <param name="coveredByOtherScreen">Boolean to ensure that the current screen is the one that receives user input.</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // base.Update runs first so the transition state and IsActive are current. An inactive
            // screen does no game work; if it became inactive through a pause, the previous pad
            // states are kept equal to the current ones.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!IsActive)
            {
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
                // Both pads are read once per active update, and every later check in this update
                // uses these states.
                player1GamePadState = GamePad.GetState(controllingPlayer);
                player2GamePadState = GamePad.GetState(subordinatePlayer);

                if (currentGameState == GameState.OverAndOut)
                {
                    // After a failure only fresh presses count: Y on either pad restarts in place,
                    // otherwise X on either pad opens the abort confirmation. Rumble is stopped,
                    // and the previous states are stored here because this branch skips the main
                    // branch that normally stores them.
                    if (player1GamePadState.IsButtonDown(Buttons.Y) && (player1PreviousGamePadState.IsButtonUp(Buttons.Y)) ||
                        player2GamePadState.IsButtonDown(Buttons.Y) && (player2PreviousGamePadState.IsButtonUp(Buttons.Y)))
                    {
                        restartGame();
                    }
                    else
                        if (player1GamePadState.IsButtonDown(Buttons.X) && (player1PreviousGamePadState.IsButtonUp(Buttons.X)) ||
                            player2GamePadState.IsButtonDown(Buttons.X) && (player2PreviousGamePadState.IsButtonUp(Buttons.X)))
                        {
                            AudioManager.PlaySound(ScreenManager, "Error");
                            confirmAbortMessageBox = new MessageBoxScreen(
                                                        "Are you sure you want to abort this mission?");
                            confirmAbortMessageBox.Accepted += ConfirmAbortMessageBoxAccepted;
                            confirmAbortMessageBox.Cancelled += ConfirmMessageBoxCancelled;
                            ScreenManager.AddScreen(confirmAbortMessageBox);
                        }

                    if (isControllerVibrating)
                    {
                        resetControllerVibration();
                    }

                    player1PreviousGamePadState = player1GamePadState;
                    player2PreviousGamePadState = player2GamePadState;
                }
                else if (currentGameState == GameState.MissionAccomplished)
                {
                }
                else
                {

                    // If either active controller no longer has a signed-in gamer, play ends at
                    // once: rumble and particles are cleared,
                    // ScreenManager.ThrownoutBecauseOfSignOut is set and the main menu loads.
                    // Returning here keeps the rest of the update, including the gamertag read in
                    // moveOnToNextScreen, from running.
                    if (Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]] == null ||
                        Gamer.SignedInGamers[ScreenManager.ActiveControllers[1]] == null)
                    {
                        resetControllerVibration();
                        removeParticleSystemComponents();
                        ScreenManager.ThrownoutBecauseOfSignOut = true;
                        AudioManager.Action1Music.Pause();
                        LoadingScreen.Load(ScreenManager, false, new MainMenu());
                        return;
                    }

                    // A disconnected pad pauses the game with
                    // ScreenManager.ThrownoutBecauseOfControllerDisconnect set; isGamePaused then
                    // makes the inactive branch keep pad states in step until play resumes.
                    if (!player1GamePadState.IsConnected || !player2GamePadState.IsConnected)
                    {
                        isGamePaused = true;
                        resetControllerVibration();
                        ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;
                        // otherwise someone has hit the pause button
                        ScreenManager.AddScreen(new PauseMenu());
                        return;
                    }

                    // Rumble started by a hit lasts 10 in-progress updates: the counter counts
                    // down from 10, and at 0 resetControllerVibration stops both pads and sets it
                    // back to 10.
                    if (isControllerVibrating)
                    {
                        vibrationCounter--;
                        if (vibrationCounter.Equals(0))
                        {
                            resetControllerVibration();
                        }
                    }

                    // Example: if the first in-progress update happens at 12.4 s, 12 is stored;
                    // with a display time of 3, the title hides at the first update at 16 s or
                    // later, since 16 - 12 = 4 > 3.
                    if (!timeToRemoveChapterName)
                    {
                        if (entryTime.Equals(0))
                        {
                            entryTime = (int)(gameTime.TotalGameTime.TotalSeconds);
                        }
                        elapsedSeconds2 = (int)(gameTime.TotalGameTime.TotalSeconds);
                        if ((elapsedSeconds2 - entryTime) > ScreenManager.ChapterNameDisplayTime)
                        {
                            timeToRemoveChapterName = true;
                        }
                    }

                    // The slider crosses the base texture width in proportion to progress out of
                    // 35; with a 350 px base, progress 17.5 places it 175 px from the base's left
                    // edge.
                    AgentSlider.Position.X = AgentSliderBase.Position.X +
                                            ((AgentSliderBase.mSpriteTexture.Width * currentGamePosition) / 35.0f);
                    // The sandbag transform and box are built before any movement test in this
                    // update, so goNoGoDecision and the bullet tests use the sandbags' current
                    // position.
                    sandbagTransform = Matrix.CreateTranslation(new Vector3(-Sandbags1.Origin, 0.0f)) *
                                            Matrix.CreateTranslation(new Vector3(Sandbags1.Position, 0.0f));
                    sandbagRectangle = HelperClass.CalculateBoundingRectangle(
                           new Rectangle(0, 0, Sandbags1.mSpriteTexture.Width,
                                               Sandbags1.mSpriteTexture.Height),
                           sandbagTransform);

                    // Machine-gun reload counters drop once per update, before the firing methods
                    // below read them.
                    if (reloadTime > 0)
                        reloadTime--;
                    if (gun2reloadTime > 0)
                        gun2reloadTime--;


                    // Either player pushing right while their agent is at x = 400 or beyond asks
                    // for a scroll, and only a rightward step from the previous update (negative
                    // X) scrolls. && binds tighter than ||, so: agent one leads (ties included),
                    // its shifted spot passes goNoGoDecision and agent two is right of
                    // Scroll_MinThreshold; or agent two leads with the roles swapped.
                    if (((Agent_One.Position.X >= SCROLL_STARTPOSITION_X) && (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight))) ||
                        ((Agent_Two.Position.X >= SCROLL_STARTPOSITION_X) && (player2GamePadState.IsButtonDown(Buttons.LeftThumbstickRight))))
                    {
                        if (positionVector.X < 0)
                        {
                            if (Agent_One.Position.X >= Agent_Two.Position.X &&
                                goNoGoDecision(new Vector2(Agent_One.Position.X + positionVector.X,
                                                            Agent_One.Position.Y), agentOneAngle, true, gameTime) &&
                                Agent_Two.Position.X > Scroll_MinThreshold ||
                                Agent_Two.Position.X > Agent_One.Position.X &&
                                goNoGoDecision(new Vector2(Agent_Two.Position.X + positionVector.X,
                                                            Agent_Two.Position.Y), agentTwoAngle, false, gameTime) &&
                                Agent_One.Position.X > Scroll_MinThreshold)
                            {
                                // The scroll moves the backgrounds, the explosion point, visible
                                // enemies, the sandbags and each agent whose moved-forward flag is
                                // false left by the stored step, 4.5 px for a full move; hidden
                                // enemies are skipped because they are re-placed when re-spawned.
                                BackgroundDesertScene1.Position = BackgroundDesertScene1.Position +
                                                                    new Vector2(positionVector.X, 0.0f);
                                BackgroundDesertScene2.Position = BackgroundDesertScene2.Position +
                                                                    new Vector2(positionVector.X, 0.0f);
                                BackgroundDesertScene3.Position = BackgroundDesertScene3.Position +
                                                                    new Vector2(positionVector.X, 0.0f);

                                CommonVariables.ExplosionPosition = CommonVariables.ExplosionPosition +
                                                                    new Vector2(positionVector.X, 0.0f);

                                if (Terror1.Visible)
                                {
                                    Terror1.Position = Terror1.Position + new Vector2(positionVector.X, 0.0f);
                                }
                                if (Terror2.Visible)
                                {
                                    Terror2.Position = Terror2.Position + new Vector2(positionVector.X, 0.0f);
                                }
                                if (!agentOneMovedForward)
                                {
                                    Agent_One.Position = Agent_One.Position +
                                                            new Vector2(positionVector.X, 0.0f);
                                }
                                if (!agentTwoMovedForward)
                                {
                                    Agent_Two.Position = Agent_Two.Position +
                                                            new Vector2(positionVector.X, 0.0f);
                                }
                                Sandbags1.Position = Sandbags1.Position + new Vector2(positionVector.X, 0.0f);
                                // Each scrolling update adds 0.01 to progress, which drives the
                                // slider and the stage events at the end of Update.
                                currentGamePosition = currentGamePosition + 0.01f;
                            }
                        }
                    }
                    if (positionVector.X != 0)
                    {
                        // The first tile found fully past the left edge (X below minus its width)
                        // moves to the right end of the tile before it in the cycle 1, 2, 3; only
                        // one tile moves per update. With 1600 px tiles at -1604, -4 and 1596,
                        // tile 1 moves to 1596 + 1600 = 3196.
                        if (BackgroundDesertScene1.Position.X < -(BackgroundDesertScene1.Size.Width))
                        {
                            BackgroundDesertScene1.Position.X = BackgroundDesertScene3.Position.X +
                                                                BackgroundDesertScene3.Size.Width;
                        }
                        else if (BackgroundDesertScene2.Position.X < -(BackgroundDesertScene2.Size.Width))
                        {
                            BackgroundDesertScene2.Position.X = BackgroundDesertScene1.Position.X +
                                                                BackgroundDesertScene1.Size.Width;
                        }
                        else if (BackgroundDesertScene3.Position.X < -(BackgroundDesertScene3.Size.Width))
                        {
                            BackgroundDesertScene3.Position.X = BackgroundDesertScene2.Position.X +
                                                                BackgroundDesertScene2.Size.Width;
                        }
                    }

                    Sandbags1.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    Terror1.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    Terror2.Update(gameTime, Vector2.Zero, Vector2.Zero);

                    // Sandbags that pass 100 px beyond the left edge are re-placed at random: x
                    // from one to two viewport widths, y from 0 to the title-safe bottom.
                    if (Sandbags1.Position.X < -100)
                    {
                        Sandbags1.Position = new Vector2(vp.Width + vp.Width *
                                                                    (float)(new Random().NextDouble()),
                                                                    vp.TitleSafeArea.Bottom *
                                                                    (float)(new Random().NextDouble()));
                    }

                    // The step has now served this update's scroll; clearing it means an update
                    // with no stick input leaves nothing to scroll next time.
                    positionVector = new Vector2(0.0f, 0.0f);

                    if (player1GamePadState.ThumbSticks.Left.Y != 0.0f || player1GamePadState.ThumbSticks.Left.X != 0.0f)
                    {
                        // Stick fully right (X = 1, Y = 0): atan2(0, -1) = π gives direction (-1,
                        // 0), the step is (-4.5, 0) and subtracting it moves the agent 4.5 px
                        // right. The facing below is atan2(0, 1) = 0, to the right; stick up (Y =
                        // 1) gives -π/2, which faces up on screen where Y grows downward.
                        float newMoveDirection = (float)Math.Atan2(player1GamePadState.ThumbSticks.Left.Y,
                                                            -player1GamePadState.ThumbSticks.Left.X);
                        agentMoveDirection = new Vector2((float)Math.Cos(newMoveDirection),
                                                         (float)Math.Sin(newMoveDirection));

                        float tmpAgentOneAngle = agentOneAngle;

                        agentOneAngle = (float)Math.Atan2(-player1GamePadState.ThumbSticks.Left.Y,
                                                            player1GamePadState.ThumbSticks.Left.X);

                        positionVector = agentMoveSpeed * agentMoveDirection;

                        // The move is applied only if goNoGoDecision accepts the new spot; X is
                        // then clamped between agentXClampValue and the viewport width, and Y
                        // between the title-safe top and bottom.
                        if (goNoGoDecision(Agent_One.Position - positionVector, agentOneAngle, true, gameTime))
                        {
                            Agent_One.Position = Agent_One.Position - positionVector;
                            Agent_One.Position.X = MathHelper.Clamp(Agent_One.Position.X, agentXClampValue,
                                                                        vp.Width);
                            Agent_One.Position.Y = MathHelper.Clamp(Agent_One.Position.Y, vp.TitleSafeArea.Top,
                                                                        vp.TitleSafeArea.Bottom);
                            Agent_One.Update(gameTime, Vector2.Zero, Vector2.Zero);
                        }
                        else
                        {
                            // A refused move restores the old facing and zeroes the step, so no
                            // scroll follows in the next update.
                            agentOneAngle = tmpAgentOneAngle;
                            positionVector = new Vector2(0.0f, 0.0f);
                        }
                    }

                    // The right stick only aims. The new angle is checked with goNoGoDecision so
                    // an agent cannot turn its shape into the sandbags or the other agent; if
                    // refused, the previous angle is kept.
                    if (player1GamePadState.ThumbSticks.Right.Y != 0.0f || player1GamePadState.ThumbSticks.Right.X != 0.0f)
                    {
                        float tmpAgentOneAngle = agentOneAngle;

                        agentOneAngle = (float)Math.Atan2(-player1GamePadState.ThumbSticks.Right.Y,
                                                            player1GamePadState.ThumbSticks.Right.X);

                        if (!goNoGoDecision(new Vector2(Agent_One.Position.X + positionVector.X,
                                                        Agent_One.Position.Y + positionVector.Y),
                                            agentOneAngle, true, gameTime))
                        {
                            agentOneAngle = tmpAgentOneAngle;
                        }
                    }

                    // Player two's handling mirrors player one's but writes the same
                    // positionVector, so when player two moves or is refused, player one's step is
                    // replaced for the next update's scroll.
                    if (player2GamePadState.ThumbSticks.Left.Y != 0.0f || player2GamePadState.ThumbSticks.Left.X != 0.0f)
                    {
                        float newMoveDirection = (float)Math.Atan2(player2GamePadState.ThumbSticks.Left.Y,
                                                            -player2GamePadState.ThumbSticks.Left.X);
                        agentMoveDirection = new Vector2((float)Math.Cos(newMoveDirection),
                                                         (float)Math.Sin(newMoveDirection));

                        float tmpAgentTwoAngle = agentTwoAngle;

                        agentTwoAngle = (float)Math.Atan2(-player2GamePadState.ThumbSticks.Left.Y,
                                                            player2GamePadState.ThumbSticks.Left.X);

                        positionVector = agentMoveSpeed * agentMoveDirection;

                        if (goNoGoDecision(Agent_Two.Position - positionVector, agentTwoAngle, false, gameTime))
                        {
                            Agent_Two.Position = Agent_Two.Position - positionVector;
                            Agent_Two.Position.X = MathHelper.Clamp(Agent_Two.Position.X, agentXClampValue, vp.Width);
                            Agent_Two.Position.Y = MathHelper.Clamp(Agent_Two.Position.Y, vp.TitleSafeArea.Top,
                                                                        vp.TitleSafeArea.Bottom);
                            Agent_Two.Update(gameTime, Vector2.Zero, Vector2.Zero);
                        }
                        else
                        {
                            // Otherwise go back to the angle.
                            agentTwoAngle = tmpAgentTwoAngle;
                            positionVector = new Vector2(0.0f, 0.0f);
                        }
                    }

                    if (player2GamePadState.ThumbSticks.Right.Y != 0.0f || player2GamePadState.ThumbSticks.Right.X != 0.0f)
                    {
                        float tmpAgentTwoAngle = agentTwoAngle;

                        agentTwoAngle = (float)Math.Atan2(-player2GamePadState.ThumbSticks.Right.Y,
                                                            player2GamePadState.ThumbSticks.Right.X);

                        if (!goNoGoDecision(new Vector2(Agent_Two.Position.X + positionVector.X,
                                                        Agent_Two.Position.Y + positionVector.Y),
                                            agentTwoAngle, false, gameTime))
                        {
                            agentTwoAngle = tmpAgentTwoAngle;
                        }
                    }

                    // Player one's right shoulder is checked first, so if both press on the same
                    // update player one throws. A throw needs no grenade in flight, no explosion
                    // showing and a grenade in hand; it leaves the agent's centre along its aim
                    // with a life of 500.
                    if (!grenadeDropped && holdExplosion <= 0 && player1GamePadState.IsButtonDown(Buttons.RightShoulder))
                    {
                        if (!GrenadesInHandAgentOne.Equals(0))
                        {
                            grenadeDropped = true;
                            GrenadesInHandAgentOne--;
                            Vector2 grenadeDirection = new Vector2((float)Math.Cos(agentOneAngle),
                                                                   (float)Math.Sin(agentOneAngle));
                            grenade._fireBall_Life = 500;
                            grenade.Fire(Agent_One.Position, grenadeSpeed, grenadeDirection);
                        }
                    }
                    else if (!grenadeDropped && holdExplosion <= 0 && player2GamePadState.IsButtonDown(Buttons.RightShoulder))
                    {
                        if (!GrenadesInHandAgentTwo.Equals(0))
                        {
                            grenadeDropped = true;
                            GrenadesInHandAgentTwo--;
                            Vector2 grenadeDirection = new Vector2((float)Math.Cos(agentTwoAngle),
                                                                   (float)Math.Sin(agentTwoAngle));
                            grenade._fireBall_Life = 500;
                            grenade.Fire(Agent_Two.Position, grenadeSpeed, grenadeDirection);
                        }
                    }
                    else if (grenadeDropped)
                    {
                        // Once the grenade is no longer visible it goes off: a sound plays,
                        // holdExplosion becomes 15, the explosion sprite is placed 200 px left of
                        // and above the grenade, and particles start at that point plus (215,
                        // 200), which is 15 px right of the grenade.
                        grenade.Update(gameTime);
                        if (!grenade.Visible)
                        {
                            AudioManager.PlaySound(ScreenManager, "explosion2");
                            grenadeDropped = false;
                            holdExplosion = 15;
                            Explosion.Position = new Vector2(grenade.Position.X - 200,
                                                                grenade.Position.Y - 200);
                            explosionPosition = Explosion.Position + new Vector2(215, 200);
                            UpdateExplosions(explosionPosition);
                        }
                    }
                    else if (holdExplosion > 0)
                    {
                        // While the explosion shows, an overlap with enemy one's box hides it;
                        // enemy two is tested only when enemy one does not overlap, so at most one
                        // enemy is hidden per update. No points are given, and a hidden enemy is
                        // re-spawned later in the same update.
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

                    // Calculate the bounding rectangle of this agent in world space.
                    agentOneTransform = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                                        Matrix.CreateRotationZ(agentOneAngle) *
                                        Matrix.CreateTranslation(new Vector3(Agent_One.Position, 0.0f));

                    // Agent boxes are computed after movement from AlterEgo's size and each
                    // agent's position and angle; the enemy bullet tests below use them, and the
                    // next update's movement checks reuse them.
                    AgentOneRectangle = HelperClass.CalculateBoundingRectangle(
                           new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width,
                                               AlterEgo.mSpriteTexture.Height),
                           agentOneTransform);

                    // Calculate the bounding rectangle of this agent in world space.
                    agentTwoTransform = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                                        Matrix.CreateRotationZ(agentTwoAngle) *
                                        Matrix.CreateTranslation(new Vector3(Agent_Two.Position, 0.0f));

                    AgentTwoRectangle = HelperClass.CalculateBoundingRectangle(
                           new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width,
                                               AlterEgo.mSpriteTexture.Height),
                           agentTwoTransform);

                    // A visible enemy turns toward its own agent (enemy one toward Agent_One,
                    // enemy two toward Agent_Two) while it is right of x = -100; past that it is
                    // hidden and sharpShooter is lost. Its firing logic runs in each update that
                    // began with it visible.
                    if (Terror1.Visible)
                    {
                        if (Terror1.Position.X > -100.0f)
                        {
                            terrorOneAngle = HelperClass.TurnToFace(Terror1.Position,
                                                                    Agent_One.Position,
                                                                    terrorOneAngle,
                                                                    SpotlightTurnSpeed);
                        }
                        else
                        {
                            Terror1.Visible = false;
                            sharpShooter = false;
                        }
                        updateTerrorOneFiring(gameTime);
                    }
                    else
                    {
                        // A hidden enemy is re-spawned at once: x is 0 to 1000 px past the right
                        // edge, and y runs from the title-safe top to 150 px above its bottom.
                        // With a title-safe area from 36 to 684, y falls between 36 and 534.
                        Terror1.Position = new Vector2(vp.Width + TERROR_GAP * (float)(random.NextDouble()),
                                            vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 150) *
                                                (float)(random.NextDouble()));
                        Terror1.Visible = true;
                    }


                    if (Terror2.Visible)
                    {
                        if (Terror2.Position.X > -100.0f)
                        {
                            terrorTwoAngle = HelperClass.TurnToFace(Terror2.Position,
                                                                    Agent_Two.Position,
                                                                    terrorTwoAngle,
                                                                    SpotlightTurnSpeed);
                        }
                        else
                        {
                            Terror2.Visible = false;
                            sharpShooter = false;
                        }
                        updateTerrorTwoFiring(gameTime);
                    }
                    else
                    {
                        Terror2.Position = new Vector2(vp.Width + TERROR_GAP * (float)(random.NextDouble()),
                                            vp.TitleSafeArea.Top + (vp.TitleSafeArea.Bottom - vp.TitleSafeArea.Top - 150) *
                                                (float)(random.NextDouble()));
                        Terror2.Visible = true;
                    }
                    // Calculate the bounding rectangle of this terror in world space.
                    terror1Transform = Matrix.CreateTranslation(new Vector3(-terror1Origin, 0.0f)) *
                                        Matrix.CreateRotationZ(terrorOneAngle) *
                                        Matrix.CreateTranslation(new Vector3(Terror1.Position, 0.0f));
                    // Enemy boxes use the right-edge pivot and the current facing; the agents'
                    // bullets in the firing methods below are tested against these boxes.
                    terror1Rectangle = HelperClass.CalculateBoundingRectangle(
                            new Rectangle(0, 0, Terror1.mSpriteTexture.Width,
                                                Terror1.mSpriteTexture.Height),
                            terror1Transform);

                    // Calculate the bounding rectangle of this terror in world space.
                    terror2Transform = Matrix.CreateTranslation(new Vector3(-terror2Origin, 0.0f)) *
                                        Matrix.CreateRotationZ(terrorTwoAngle) *
                                        Matrix.CreateTranslation(new Vector3(Terror2.Position, 0.0f));
                    terror2Rectangle = HelperClass.CalculateBoundingRectangle(
                            new Rectangle(0, 0, Terror2.mSpriteTexture.Width,
                                                Terror2.mSpriteTexture.Height),
                            terror2Transform);

                    // Firing runs after every box for this update is ready. The score is then
                    // clamped to 0..100000 and the readout steps one point toward it; after a kill
                    // raises 1000 to 1200, the display takes 200 updates to catch up.
                    UpdateAgentOneFiring(gameTime);
                    UpdateAgentTwoFiring(gameTime);
                    player1Points = (int)MathHelper.Clamp((float)player1Points, 0.0f, 100000.0f);
                    player1PointsRunning = player1PointsRunning == player1Points ? player1PointsRunning :
                                            player1PointsRunning < player1Points ? player1PointsRunning + 1 :
                                            player1PointsRunning - 1;

                    // Previous pad states are stored only after all of this update's reads, so
                    // edge checks in the next update compare against this one.
                    player1PreviousGamePadState = player1GamePadState;
                    player2PreviousGamePadState = player2GamePadState;

                    // The switch runs every in-progress update, so each case repeats for the whole
                    // span its whole number covers; 10.00 to 10.99 lasts about 100 scrolling
                    // updates, and the assignments give the same result each time. At 10 the help
                    // strip is hidden and player one's HUD drops back unless the mission has just
                    // failed.
                    switch ((int)currentGamePosition)
                    {
                        case 10:
                            showControllerButtons = false;
                            if (!currentGameState.Equals(GameState.OverAndOut))
                            {
                                controllerButtonsYOffset = 0;
                            }
                            Terror_BulletFiringSpeed = new Vector2(750.0f, 750.0f) + ScreenManager.AdditionalTerrorBoost;
                            break;
                        case INCREASE_BULLETSPEED_LEVEL2:
                            Terror_BulletFiringSpeed = new Vector2(850.0f, 850.0f) + ScreenManager.AdditionalTerrorBoost;
                            break;
                        // The state changes before moveOnToNextScreen runs; from then on Update's
                        // accomplished branch does nothing, so the hand-off happens once.
                        case 35:
                            currentGameState = GameState.MissionAccomplished;
                            moveOnToNextScreen();
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Advances player one's live bullets and resolves their hits before handling player one's
        /// trigger, so a bullet fired now is first moved in the next update.
        /// </summary>
        private void UpdateAgentOneFiring(GameTime theGameTime)
        {
            foreach (Fireball missileBullet in agentOneBullets)
            {
                if (missileBullet.Visible)
                {
                    missileBullet.Update(theGameTime);

                    // A live bullet is tested by bounding box in order: sandbags, enemy one, enemy
                    // two; the first match hides it, so one bullet counts at most one target. A
                    // kill hides the enemy, adds 200 to the shared score, raises the stage hit
                    // counters and leaves a fade-off puff at the enemy.
                    if (missileBullet.Size.Intersects(sandbagRectangle))
                    {
                        missileBullet.Visible = false;
                        AudioManager.PlaySound(ScreenManager, "Explosion3");
                    }
                    else if (missileBullet.Size.Intersects(terror1Rectangle))
                    {
                        missileBullet.Visible = false;
                        Terror1.Visible = false;
                        player1Points = player1Points + HIT_TERROR;
                        ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget++;
                        AudioManager.PlaySound(ScreenManager, "Explosion");
                        Agent1Kills = Agent1Kills + 1;
                        fadeOffEffect.AddParticles(Terror1.Position);
                    }
                    else if (missileBullet.Size.Intersects(terror2Rectangle))
                    {
                        missileBullet.Visible = false;
                        Terror2.Visible = false;
                        player1Points = player1Points + HIT_TERROR;
                        ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget++;
                        AudioManager.PlaySound(ScreenManager, "Explosion");
                        Agent1Kills = Agent1Kills + 1;
                        fadeOffEffect.AddParticles(Terror2.Position);
                    }
                }
            }
            // Machine gun: holding the trigger fires whenever reloadTime has counted down to 0 and
            // then sets it to 10; Update lowers it once per update before this runs, so shots come
            // every 10 updates. Other guns fire once per press, on the update where the trigger
            // goes from up to down. An empty inventory blocks firing.
            if (player1GamePadState.IsButtonDown(Buttons.RightTrigger))
            {

                if (BulletInventoryAgent1 > 0)
                {
                    if ((ScreenManager.SelectedGun).Equals(ScreenManager.GunType.MachineGun))
                    {
                        if (reloadTime.Equals(0))
                        {
                            BulletInventoryAgent1--;
                            ShootBullet(Agent_One, ref agentOneBullets, agentOneAngle);
                            UpdateGunFireSmoke(Agent_One.Position, agentOneAngle);
                            AudioManager.PlaySound(ScreenManager, "GunFiringSound");
                            reloadTime = 10;
                            Agent1ShotsFired = Agent1ShotsFired + 1;

                        }
                    }
                    else
                    {
                        if (player1PreviousGamePadState.IsButtonUp(Buttons.RightTrigger))
                        {
                            BulletInventoryAgent1--;
                            ShootBullet(Agent_One, ref agentOneBullets, agentOneAngle);
                            UpdateGunFireSmoke(Agent_One.Position, agentOneAngle);
                            AudioManager.PlaySound(ScreenManager, "GunFiringSound");
                            Agent1ShotsFired = Agent1ShotsFired + 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns 10 when there are no kills; otherwise the whole-number share of shots that
        /// killed, so 3 kills from 8 shots gives 300 / 8 = 37.
        /// </summary>
        private int getHitPercentage(int shotsFired, int kills)
        {

            if (kills == 0)
            {
                return 10;
            }
            else
            {
                return ((100 * kills) / shotsFired);
            }


        }
        /// <summary>
        /// Same flow as UpdateAgentOneFiring for player two's pool, trigger and gun2reloadTime,
        /// with its own hit sound; kills still add to the shared player1Points.
        /// </summary>
        private void UpdateAgentTwoFiring(GameTime theGameTime)
        {
            foreach (Fireball missileBullet in agentTwoBullets)
            {
                if (missileBullet.Visible)
                {
                    missileBullet.Update(theGameTime);

                    if (missileBullet.Size.Intersects(sandbagRectangle))
                    {
                        missileBullet.Visible = false;
                    }
                    else if (missileBullet.Size.Intersects(terror1Rectangle))
                    {
                        missileBullet.Visible = false;
                        Terror1.Visible = false;
                        player1Points = player1Points + HIT_TERROR;
                        ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget++;
                        AudioManager.PlaySound(ScreenManager, "hithard");
                        Agent2Kills = Agent2Kills + 1;
                        fadeOffEffect.AddParticles(Terror1.Position);
                    }
                    else if (missileBullet.Size.Intersects(terror2Rectangle))
                    {
                        missileBullet.Visible = false;
                        Terror2.Visible = false;
                        player1Points = player1Points + HIT_TERROR;
                        ScreenManager.CurrentStageStatistics._groundDefenceHits++;
                        ScreenManager.CurrentStageStatistics._hitsOnTarget++;
                        AudioManager.PlaySound(ScreenManager, "hithard");
                        Agent2Kills = Agent2Kills + 1;
                        fadeOffEffect.AddParticles(Terror2.Position);

                    }
                }
            }

            if (player2GamePadState.IsButtonDown(Buttons.RightTrigger))
            {
                if (BulletInventoryAgent2 > 0)
                {
                    if ((ScreenManager.SelectedGun).Equals(ScreenManager.GunType.MachineGun))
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
                    else
                    {
                        if (player2PreviousGamePadState.IsButtonUp(Buttons.RightTrigger))
                        {
                            BulletInventoryAgent2--;
                            ShootBullet(Agent_Two, ref agentTwoBullets, agentTwoAngle);
                            UpdateGunFireSmoke(Agent_Two.Position, agentTwoAngle);
                            AudioManager.PlaySound(ScreenManager, "GunFiringSound");
                            Agent2ShotsFired++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves enemy one's bullet, tests it against the sandbags and both agents, and re-fires it
        /// after the countdown. Update calls this only while enemy one is visible, so its bullet
        /// does not move in other updates.
        /// </summary>
        private void updateTerrorOneFiring(GameTime theGameTime)
        {
            foreach (Fireball missileBullet in terror1Bullets)
            {
                if (missileBullet.Visible)
                {
                    bool hit = false;
                    missileBullet.Update(theGameTime);
                    // The bullet transform is a plain translation; it pairs with the bullet's
                    // texture data for the pixel test, while the box test uses missileBullet.Size.
                    Matrix fireBallTransform = Matrix.CreateTranslation(new Vector3(missileBullet.Position, 0.0f));
                    Rectangle missileBulletRectangle = HelperClass.CalculateBoundingRectangle(
                            new Rectangle(0, 0, missileBullet.mSpriteTexture.Width,
                                                missileBullet.mSpriteTexture.Height),
                            fireBallTransform);

                    // Tests run in order: the sandbags stop the bullet, then agent one, then agent
                    // two, each needing a box overlap and then a pixel overlap with the shared
                    // AlterEgo shape under that agent's transform.
                    if (missileBullet.Size.Intersects(sandbagRectangle))
                    {
                        missileBullet.Visible = false;
                    }
                    else if (missileBullet.Size.Intersects(AgentOneRectangle))
                    {
                        // Check for pixel content intersection
                        if (HelperClass.IntersectPixels(fireBallTransform,
                                missileBullet.mSpriteTexture.Width,
                                missileBullet.mSpriteTexture.Height,
                                bulletTextureData,
                                agentOneTransform,
                                AlterEgo.mSpriteTexture.Width,
                                AlterEgo.mSpriteTexture.Height,
                                agentOneTextureData))
                        {
                            hit = true;
                            // A confirmed hit on agent one rumbles player one's pad at full
                            // strength when vibration is enabled and lowers agent one's health by
                            // 16; at or below 30 its colour turns red, and at or below 0 the
                            // mission fails.
                            if (ScreenManager.SessionParameters.gameVibrationEnabled)
                            {
                                isControllerVibrating = true;
                                GamePad.SetVibration(controllingPlayer, 1.0f, 1.0f);
                            }
                            agentOneHealthLevel = agentOneHealthLevel - healthDecrement;
                            if (agentOneHealthLevel <= healthBarAlertLevel)
                            {
                                healthBarColorLeader = Color.Red;

                                if (agentOneHealthLevel <= 0)
                                    startAgentFallDownProcedure();
                            }
                        }
                    }
                    else if (missileBullet.Size.Intersects(AgentTwoRectangle))
                    {
                        // Check for pixel content intersection
                        if (HelperClass.IntersectPixels(fireBallTransform,
                                missileBullet.mSpriteTexture.Width,
                                missileBullet.mSpriteTexture.Height,
                                bulletTextureData,
                                agentTwoTransform,
                                AlterEgo.mSpriteTexture.Width,
                                AlterEgo.mSpriteTexture.Height,
                                agentOneTextureData))
                        {
                            hit = true;
                            if (ScreenManager.SessionParameters.gameVibrationEnabled)
                            {
                                isControllerVibrating = true;
                                GamePad.SetVibration(subordinatePlayer, 1.0f, 1.0f);
                            }
                            agentTwoHealthLevel = agentTwoHealthLevel - healthDecrement;
                            if (agentTwoHealthLevel <= healthBarAlertLevel)
                            {
                                healthBarColorSubordinate = Color.Red;

                                if (agentTwoHealthLevel <= 0)
                                    startAgentFallDownProcedure();
                            }
                        }
                    }
                    // Costs shared by a hit on either agent: a sound, the loss of
                    // elusiveCombatant, 50 points off the shared score and one more hit taken in
                    // the stage statistics. The bullet is hidden so it can fire again after the
                    // countdown.
                    if (hit)
                    {
                        AudioManager.PlaySound(ScreenManager, "hithard");
                        elusiveCombatant = false;
                        if (ScreenManager.SessionParameters.gameVibrationEnabled)
                        {
                            isControllerVibrating = true;
                        }
                        player1Points = player1Points - TAKEHIT_TERROR;
                        ScreenManager.CurrentStageStatistics._hitsTaken++;
                        missileBullet.Visible = false;
                    }
                }
                else
                {
                    // An idle bullet fires when the countdown is 0: from the enemy's pivot along
                    // its current facing, with a life of 700 and the current stage speed;
                    // otherwise the countdown drops by one.
                    if (terror1MissileRespawnInterval == 0)
                    {
                        missileBullet.Visible = true;
                        missileBullet._fireBall_Life = 700;
                        Vector2 missileDirection = new Vector2((float)Math.Cos(terrorOneAngle),
                                                               (float)Math.Sin(terrorOneAngle));
                        missileBullet.Fire(Terror1.Position, Terror_BulletFiringSpeed, missileDirection);
                        terror1MissileRespawnInterval = ScreenManager.GroundDefenceMissileRespawnInterval;
                    }
                    else
                    {
                        terror1MissileRespawnInterval = (terror1MissileRespawnInterval == 0) ?
                                                        0 : terror1MissileRespawnInterval - 1;
                    }

                }
            }
        }

        /// <summary>
        /// Same logic as updateTerrorOneFiring for enemy two's bullet, countdown and facing; enemy
        /// two turns toward Agent_Two in Update, but its bullet is still tested against both
        /// agents.
        /// </summary>
        private void updateTerrorTwoFiring(GameTime theGameTime)
        {

            foreach (Fireball missileBullet in terror2Bullets)
            {
                if (missileBullet.Visible)
                {
                    bool hit = false;
                    missileBullet.Update(theGameTime);
                    Matrix fireBallTransform = Matrix.CreateTranslation(new Vector3(missileBullet.Position, 0.0f));
                    Rectangle missileBulletRectangle = HelperClass.CalculateBoundingRectangle(
                            new Rectangle(0, 0, missileBullet.mSpriteTexture.Width,
                                                missileBullet.mSpriteTexture.Height),
                            fireBallTransform);

                    if (missileBullet.Size.Intersects(sandbagRectangle))
                    {
                        missileBullet.Visible = false;
                    }
                    else if (missileBullet.Size.Intersects(AgentOneRectangle))
                    {
                        // Check for pixel content intersection
                        if (HelperClass.IntersectPixels(fireBallTransform,
                                missileBullet.mSpriteTexture.Width,
                                missileBullet.mSpriteTexture.Height,
                                bulletTextureData,
                                agentOneTransform,
                                AlterEgo.mSpriteTexture.Width,
                                AlterEgo.mSpriteTexture.Height,
                                agentOneTextureData))
                        {
                            hit = true;
                            if (ScreenManager.SessionParameters.gameVibrationEnabled)
                            {
                                isControllerVibrating = true;
                                GamePad.SetVibration(controllingPlayer, 1.0f, 1.0f);
                            }
                            agentOneHealthLevel = agentOneHealthLevel - healthDecrement;
                            if (agentOneHealthLevel <= healthBarAlertLevel)
                            {
                                healthBarColorLeader = Color.Red;

                                if (agentOneHealthLevel <= 0)
                                    startAgentFallDownProcedure();
                            }
                        }
                    }
                    else
                        if (missileBullet.Size.Intersects(AgentTwoRectangle))
                        {
                            // Check for pixel content intersection
                            if (HelperClass.IntersectPixels(fireBallTransform,
                                    missileBullet.mSpriteTexture.Width,
                                    missileBullet.mSpriteTexture.Height,
                                    bulletTextureData,
                                    agentTwoTransform,
                                    AlterEgo.mSpriteTexture.Width,
                                    AlterEgo.mSpriteTexture.Height,
                                    agentOneTextureData))
                            {
                                hit = true;
                                if (ScreenManager.SessionParameters.gameVibrationEnabled)
                                {
                                    isControllerVibrating = true;
                                    GamePad.SetVibration(subordinatePlayer, 1.0f, 1.0f);
                                }
                                agentTwoHealthLevel = agentTwoHealthLevel - healthDecrement;
                                if (agentTwoHealthLevel <= healthBarAlertLevel)
                                {
                                    healthBarColorSubordinate = Color.Red;

                                    if (agentTwoHealthLevel <= 0)
                                        startAgentFallDownProcedure();
                                }
                            }
                        }
                    if (hit)
                    {
                        AudioManager.PlaySound(ScreenManager, "hithard");
                        elusiveCombatant = false;
                        if (ScreenManager.SessionParameters.gameVibrationEnabled)
                        {
                            isControllerVibrating = true;
                        }
                        player1Points = player1Points - TAKEHIT_TERROR;
                        ScreenManager.CurrentStageStatistics._hitsTaken++;
                        missileBullet.Visible = false;
                    }
                }
                else
                {
                    if (terror2MissileRespawnInterval == 0)
                    {
                        missileBullet.Visible = true;
                        missileBullet._fireBall_Life = 700;
                        Vector2 missileDirection = new Vector2((float)Math.Cos(terrorTwoAngle),
                                                               (float)Math.Sin(terrorTwoAngle));
                        missileBullet.Fire(Terror2.Position, Terror_BulletFiringSpeed, missileDirection);
                        terror2MissileRespawnInterval = ScreenManager.GroundDefenceMissileRespawnInterval;
                    }
                    else
                    {
                        terror2MissileRespawnInterval = (terror2MissileRespawnInterval == 0) ?
                                                            0 : terror2MissileRespawnInterval - 1;
                    }

                }
            }
        }

        /// <summary>
        /// Ends play after an agent's health reaches 0: raises player one's HUD 35 px for the
        /// failure prompts, plays a sound, switches to OverAndOut so Update only waits for Y or X,
        /// and clears any grenade or explosion in progress.
        /// </summary>
        private void startAgentFallDownProcedure()
        {
            controllerButtonsYOffset = 35;
            AudioManager.PlaySound(ScreenManager, "Hurt");
            currentGameState = GameState.OverAndOut;
            ResetVariablesOnFailure();
        }

        private void ResetVariablesOnFailure()
        {
            // Clearing grenadeDropped and holdExplosion stops Draw from showing the grenade or
            // explosion and lets a new throw start after a restart.
            grenadeDropped = false;
            holdExplosion = 0;
        }

        private void ShootBullet(Sprite agent, ref List<Fireball> agentBullets, float agentAngle)
        {
            // Fires the first idle bullet in the pool from the agent's centre along its aim at
            // agentBulletSpeed; when all pooled bullets are in flight, nothing is launched.
            Vector2 bulletDirection = new Vector2((float)Math.Cos(agentAngle), (float)Math.Sin(agentAngle));

            foreach (Fireball missileBullet in agentBullets)
            {
                if (!missileBullet.Visible)
                {
                    missileBullet.Fire(agent.Position, agentBulletSpeed, bulletDirection);
                    break;
                }
            }
        }

        /// <summary>
        /// Tests whether an agent may occupy newPosition at agentAngle. It puts the AlterEgo probe
        /// there, builds its transform (centre to origin, rotate, move), and returns false if its
        /// box meets the sandbag box with overlapping pixels, or meets the other agent's box with
        /// overlapping pixels; otherwise true. agentOneProbed picks the other agent, whose stored
        /// transform dates from the previous update.
        /// </summary>
        private bool goNoGoDecision(Vector2 newPosition, float agentAngle, bool agentOneProbed, GameTime theGameTime)
        {
            // Assign true by default so ensuing code does not have to do it at all the branching points
            bool decisionFinal = true;

            AlterEgo.Position = newPosition;

            Matrix newAgentTransform = Matrix.CreateTranslation(new Vector3(-alterEgoOrigin, 0.0f)) *
                                    Matrix.CreateRotationZ(agentAngle) *
                                    Matrix.CreateTranslation(new Vector3(AlterEgo.Position, 0.0f));
            Rectangle newAgentRectangle = HelperClass.CalculateBoundingRectangle(
                   new Rectangle(0, 0, AlterEgo.mSpriteTexture.Width,
                                       AlterEgo.mSpriteTexture.Height),
                   newAgentTransform);


            // The cheap box test gates the per-pixel test, which compares the probe's AlterEgo
            // pixels with the sandbag pixels under their two transforms.
            if (sandbagRectangle.Intersects(newAgentRectangle))
            {
                // Check for pixel content intersection
                if (HelperClass.IntersectPixels(newAgentTransform,
                        AlterEgo.mSpriteTexture.Width,
                        AlterEgo.mSpriteTexture.Height,
                        agentOneTextureData,
                        sandbagTransform,
                        Sandbags1.mSpriteTexture.Width,
                        Sandbags1.mSpriteTexture.Height,
                        sandbagTextureData))
                {
                    decisionFinal = false;
                }
            }

            // The caller tells which agent is probed: agent one's probe is tested against agent
            // two, and agent two's against agent one.
            if (agentOneProbed && (newAgentRectangle.Intersects(AgentTwoRectangle)))
            {
                // Check for pixel content intersection with agent 2
                if (HelperClass.IntersectPixels(newAgentTransform,
                        AlterEgo.mSpriteTexture.Width,
                        AlterEgo.mSpriteTexture.Height,
                        agentOneTextureData,
                        agentTwoTransform,
                        AlterEgo.mSpriteTexture.Width,
                        AlterEgo.mSpriteTexture.Height,
                        agentOneTextureData))
                {
                    decisionFinal = false;
                }
            }
            else
                if (!agentOneProbed && (newAgentRectangle.Intersects(AgentOneRectangle)))
                {
                    // Check for pixel content intersection with agent 1
                    if (HelperClass.IntersectPixels(newAgentTransform,
                            AlterEgo.mSpriteTexture.Width,
                            AlterEgo.mSpriteTexture.Height,
                            agentOneTextureData,
                            agentOneTransform,
                            AlterEgo.mSpriteTexture.Width,
                            AlterEgo.mSpriteTexture.Height,
                            agentOneTextureData))
                    {
                        decisionFinal = false;
                    }
                }

            return decisionFinal;
        }

        /// <summary>
        /// Lets the game screen draw itself.
        /// </summary>
        /// <param name="gameTime">Main game timer class</param>
        public override void Draw(GameTime gameTime)
        {

            // Clears to black and draws back to front in one SpriteBatch pass: desert tiles,
            // sandbags, grenade or explosion, each agent's bullets then crosshair and body, enemy
            // bullets, enemies, then the HUD, so enemies cover agents and bullets and the HUD sits
            // on top.
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();

            // Draw all the sprites. 
            BackgroundDesertScene3.Draw(spriteBatch);
            BackgroundDesertScene2.Draw(spriteBatch);
            BackgroundDesertScene1.Draw(spriteBatch);
            Sandbags1.Draw(spriteBatch);
            if (grenadeDropped)
            {
                // The spin angle grows by 0.1 on each Draw call and is reset to 0 once it exceeds
                // 359; the grenade turns about its texture's top-left corner because the origin is
                // Vector2.Zero.
                grenadeInMotionAngle = grenadeInMotionAngle + 0.1f;
                if (grenadeInMotionAngle > 359)
                {
                    grenadeInMotionAngle = 0;
                }

                spriteBatch.Draw(grenade.mSpriteTexture, grenade.Position, null,
                                    Color.White, grenadeInMotionAngle, Vector2.Zero, 1.0f,
                                    SpriteEffects.None, 0.0f);
            }
            else if (holdExplosion > 0)
            {
                Explosion.Draw(spriteBatch);
                // holdExplosion counts down here, once per Draw call, so the explosion stays on
                // screen for 15 draws after Update sets it.
                holdExplosion--;
            }

            foreach (Fireball missileBullet in agentOneBullets)
            {
                missileBullet.Draw(spriteBatch);
            }

            // The crosshair is drawn unrotated on the agent's centre, then the agent is drawn over
            // it turned by its aim angle, both pivoting on the agent texture's centre.
            spriteBatch.Draw(Agent1Crosshair.mSpriteTexture, Agent_One.Position, null,
                Color.White, 0.0f, agent1Origin, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(Agent_One.mSpriteTexture, Agent_One.Position, null,
                Color.White, agentOneAngle, agent1Origin, 1.0f, SpriteEffects.None, 0.0f);

            foreach (Fireball missileBullet in agentTwoBullets)
            {
                missileBullet.Draw(spriteBatch);
            }

            spriteBatch.Draw(Agent2Crosshair.mSpriteTexture, Agent_Two.Position, null,
                Color.White, 0.0f, agent2Origin, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(Agent_Two.mSpriteTexture, Agent_Two.Position, null,
                Color.White, agentTwoAngle, agent2Origin, 1.0f, SpriteEffects.None, 0.0f);

            foreach (Fireball missileBullet in terror1Bullets)
            {
                missileBullet.Draw(spriteBatch);
            }
            
            foreach (Fireball missileBullet in terror2Bullets)
            {
                missileBullet.Draw(spriteBatch);
            }

            // Enemies are drawn about their right-edge pivot at their facing angle, the same angle
            // their bullets are fired along.
            spriteBatch.Draw(Terror1.mSpriteTexture, Terror1.Position, null,
                Color.White, terrorOneAngle, terror1Origin, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(Terror2.mSpriteTexture, Terror2.Position, null,
                Color.White, terrorTwoAngle, terror2Origin, 1.0f, SpriteEffects.None, 0.0f);

            AgentSliderBase.Draw(spriteBatch);
            AgentSlider.Draw(spriteBatch);

            //Show score for agent1 only.
            spriteBatch.DrawString(spriteFont, "Points: " + player1PointsRunning.ToString(),
                                    new Vector2(TopRightGuage_XPosition,
                                                (vp.TitleSafeArea.Top + 30)) + shadowOffset, Color.Black);
            // Drop shadow: the black copy one pixel down and right is drawn first and the white
            // text over it; the counters below use the same pairing.
            spriteBatch.DrawString(spriteFont, "Points: " + player1PointsRunning.ToString(),
                                    new Vector2(TopRightGuage_XPosition,
                                                (vp.TitleSafeArea.Top + 30)), Color.White);

            spriteBatch.Draw(CountersBackgroundAgent1.mSpriteTexture,
                new Vector2(CountersBackgroundAgent1.Position.X, CountersBackgroundAgent1.Position.Y -
                            controllerButtonsYOffset), null, Color.White,
                0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            // Picks a 27 x 81 frame from the meter sheet by health lost in tens: health 100 uses x
            // = 0, 84 gives (16 / 10) * 27 = 27, 20 gives 8 * 27 = 216, and -12 after the last hit
            // gives 11 * 27 = 297.
            spriteBatch.Draw(AccuracyMeterAgent1.mSpriteTexture, new Vector2(AccuracyMeterAgent1.Position.X,
                                                        AccuracyMeterAgent1.Position.Y - controllerButtonsYOffset),
                            new Rectangle(((100 - (int)agentOneHealthLevel) / 10) * 27, 0,
                                            27, 81), Color.WhiteSmoke, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            // The thumbnail is drawn only while the controller has a signed-in gamer, and shifted
            // with the rest of player one's HUD.
            if (Gamer.SignedInGamers[controllingPlayer] != null)
                spriteBatch.Draw(Agent1Thumbnail.mSpriteTexture, new Vector2(Agent1Thumbnail.Position.X,
                                                        Agent1Thumbnail.Position.Y - controllerButtonsYOffset),
                                null, Color.White, 0.0f, Vector2.Zero, 0.35f, SpriteEffects.None, 0.0f);

            // Player two's meter, thumbnail and counters sit at the top of the title-safe area and
            // ignore controllerButtonsYOffset, which moves only player one's lower HUD.
            spriteBatch.Draw(AccuracyMeterAgent2.mSpriteTexture, AccuracyMeterAgent2.Position,
                            new Rectangle(((100 - (int)agentTwoHealthLevel) / 10) * 27, 0,
                                            27, 81), Color.White);

            if (Gamer.SignedInGamers[subordinatePlayer] != null)
                Agent2Thumbnail.Draw(spriteBatch);

            CountersBackgroundAgent2.Draw(spriteBatch);

            spriteBatch.Draw(AgentsGun.mSpriteTexture,
                new Vector2(AgentsGun.Position.X + 5, AgentsGun.Position.Y - controllerButtonsYOffset),
                null, Color.White, 0.0f, Vector2.Zero, AgentsGun.Scale, SpriteEffects.None, 0.0f);

            spriteBatch.Draw(AgentsGun.mSpriteTexture,
                new Vector2(CountersBackgroundAgent2.Position.X + 5, CountersBackgroundAgent2.Position.Y + 30),
                null, Color.White, 0.0f, Vector2.Zero, AgentsGun.Scale, SpriteEffects.None, 0.0f);

            // The chapter title is a 1000 x 100 region of the ChapterNames sheet, shown until
            // Update's timer sets timeToRemoveChapterName.
            if (!timeToRemoveChapterName)
            {
                spriteBatch.Draw(ChapterName.mSpriteTexture, ChapterName.Position,
                                new Rectangle(0, 501, 1000, 100), Color.White);
            }

            spriteBatch.Draw(GrenadeLogo.mSpriteTexture,
                new Vector2(GrenadeLogo.Position.X, GrenadeLogo.Position.Y - controllerButtonsYOffset), null,
                Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(GrenadeLogo.mSpriteTexture,
                new Vector2(CountersBackgroundAgent2.Position.X + 5, CountersBackgroundAgent2.Position.Y + 5), null,
                Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);

            // Grenade and bullet counts sit to the right of their icons: grenades after the
            // grenade logo's width plus 10 px, bullets after half the gun texture's width plus 10
            // px.
            spriteBatch.DrawString(spriteFont, (GrenadesInHandAgentOne).ToString(),
                new Vector2(GrenadeLogo.Position.X + GrenadeLogo.mSpriteTexture.Width + 10, GrenadeLogo.Position.Y - controllerButtonsYOffset) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, (GrenadesInHandAgentOne).ToString(),
                new Vector2(GrenadeLogo.Position.X + GrenadeLogo.mSpriteTexture.Width + 10, GrenadeLogo.Position.Y - controllerButtonsYOffset), Color.White);
            spriteBatch.DrawString(spriteFont, (BulletInventoryAgent1).ToString(),
                new Vector2(AgentsGun.Position.X + gunLogoWidth + 10, AgentsGun.Position.Y + 5 - controllerButtonsYOffset) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, (BulletInventoryAgent1).ToString(),
                new Vector2(AgentsGun.Position.X + gunLogoWidth + 10, AgentsGun.Position.Y + 5 - controllerButtonsYOffset), Color.White);

            spriteBatch.DrawString(spriteFont, (GrenadesInHandAgentTwo).ToString(),
                new Vector2(CountersBackgroundAgent2.Position.X + 5 + GrenadeLogo.mSpriteTexture.Width + 10, CountersBackgroundAgent2.Position.Y) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, (GrenadesInHandAgentTwo).ToString(),
                new Vector2(CountersBackgroundAgent2.Position.X + 5 + GrenadeLogo.mSpriteTexture.Width + 10, CountersBackgroundAgent2.Position.Y), Color.White);
            spriteBatch.DrawString(spriteFont, (BulletInventoryAgent2).ToString(),
                new Vector2(CountersBackgroundAgent2.Position.X + 5 + gunLogoWidth + 10, CountersBackgroundAgent2.Position.Y + 30 + 5) + shadowOffset, Color.Black);
            spriteBatch.DrawString(spriteFont, (BulletInventoryAgent2).ToString(),
                new Vector2(CountersBackgroundAgent2.Position.X + 5 + gunLogoWidth + 10, CountersBackgroundAgent2.Position.Y + 30 + 5), Color.White);

            // During play, four 288 x 54 strips of the ControllerButtons2 sheet are drawn at 0.65
            // scale while help is enabled; after a failure the busted logo and two other strips
            // from the same sheet are drawn; once the mission is accomplished no overlay is added.
            if (currentGameState.Equals(GameState.MissionInProgress))
            {

                if (showControllerButtons)
                {
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left,
                                                vp.TitleSafeArea.Bottom - 25), new Rectangle(0, 55, 288, 54),
                                                Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 160,
                                                vp.TitleSafeArea.Bottom - 25), new Rectangle(0, 271, 288, 54),
                                                Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 320,
                                                vp.TitleSafeArea.Bottom - 25), new Rectangle(0, 217, 288, 54),
                                                Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);
                    spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 510,
                                                vp.TitleSafeArea.Bottom - 25), new Rectangle(0, 379, 288, 54),
                                                 Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);
                }
            }
            else if (currentGameState.Equals(GameState.OverAndOut))
            {
                BustedLogo.Draw(spriteBatch);
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left,
                                            vp.TitleSafeArea.Bottom - 25), new Rectangle(0, 109, 288, 54),
                                            Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 160,
                                            vp.TitleSafeArea.Bottom - 25), new Rectangle(0, 325, 288, 54),
                                            Color.White, 0.0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0.0f);
            }

            // The batch is ended before the transition fade, which is applied only while
            // TransitionPosition is above 0.
            spriteBatch.End();

            // If the game is transitioning between screens, fade it in after the draw.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        /// <summary>
        /// Reset the state of the controller to default.
        /// </summary>
        private void resetControllerVibration()
        {
            // Stops rumble on both pads and resets the rumble counter to 10 for the next hit.
            GamePad.SetVibration(controllingPlayer, 0.0f, 0.0f);
            GamePad.SetVibration(subordinatePlayer, 0.0f, 0.0f);
            isControllerVibrating = false;
            vibrationCounter = 10;
        }

        /// <summary>
        /// Restart the game upon mission failure.
        /// </summary>
        private void restartGame()
        {
            // Restores the screen's starting state from the ScreenManager values it began with;
            // this screen writes those values back only in moveOnToNextScreen, so inventories and
            // score return to their entry amounts.
            if (isControllerVibrating)
                resetControllerVibration();

            GrenadesInHandAgentTwo = ScreenManager.GrenadeCount / 2;
            GrenadesInHandAgentOne = ScreenManager.GrenadeCount - GrenadesInHandAgentTwo;

            BulletInventoryAgent1 = ScreenManager.BulletCount / 2;
            BulletInventoryAgent2 = ScreenManager.BulletCount / 2;

            player1Points = ScreenManager.PointsEarned;
            player1PointsRunning = player1Points;

            controllerButtonsYOffset = 0;
            currentGameState = GameState.MissionInProgress;
            // Agents restart 250 px apart vertically, sandbags near the left, and enemies just
            // past the right edge of the title-safe area; health, progress, bullet speed, colours
            // and background tiles return to their starting values.
            Agent_One.Position = new Vector2(vp.TitleSafeArea.Left + 120,
                                        vp.TitleSafeArea.Y + 100);
            Agent_Two.Position = new Vector2(vp.TitleSafeArea.Left + 120,
                                        vp.TitleSafeArea.Y + 350);
            agentOneHealthLevel = 100;
            agentTwoHealthLevel = 100;
            Sandbags1.Position = new Vector2(vp.TitleSafeArea.Left + 300,
                                        200 + 0);
            Terror1.Position = new Vector2(vp.TitleSafeArea.Right + 100,
                                            vp.TitleSafeArea.Y + 200);
            Terror2.Position = new Vector2(vp.TitleSafeArea.Right + 50,
                                            vp.TitleSafeArea.Y + 400);
            BackgroundDesertScene1.Position = new Vector2(0.0f, 0.0f);
            Terror_BulletFiringSpeed = new Vector2(650.0f, 650.0f) + ScreenManager.AdditionalTerrorBoost;
            currentGamePosition = 0.0f;
            healthBarColorLeader = Color.LightGreen;
            healthBarColorSubordinate = Color.LightGreen;
            BackgroundDesertScene1.Position = new Vector2(0.0f, 0.0f);
            BackgroundDesertScene2.Position = new Vector2(BackgroundDesertScene1.Position.X +
                BackgroundDesertScene1.Size.Width, 0.0f);
            BackgroundDesertScene3.Position = new Vector2(BackgroundDesertScene2.Position.X +
                BackgroundDesertScene2.Size.Width, 0.0f);

            // Both medals become available again for the new attempt.
            sharpShooter = true;
            elusiveCombatant = true;

            // Stage statistics counted during the failed attempt are set to zero so the next
            // attempt counts from the start.
            ScreenManager.CurrentStageStatistics._groundDefenceHits = 0;
            ScreenManager.CurrentStageStatistics._hitsOnTarget = 0;
            ScreenManager.CurrentStageStatistics._hitsTaken = 0;

            grenadeDropped = false;
            holdExplosion = 0;
            // Hiding every pooled bullet returns it to its pool; enemy bullets fire again when
            // their countdowns reach 0.
            foreach (Fireball missileBullet in agentOneBullets)
            {
                missileBullet.Visible = false;
            }
            foreach (Fireball missileBullet in agentTwoBullets)
            {
                missileBullet.Visible = false;
            }
            foreach (Fireball missileBullet in terror1Bullets)
            {
                missileBullet.Visible = false;
            }
            foreach (Fireball missileBullet in terror2Bullets)
            {
                missileBullet.Visible = false;
            }
        }

        private void removeParticleSystemComponents()
        {
            // Removes the four particle components LoadContent added to Game.Components; when a
            // later exit path calls this again, there is nothing left to remove.
            ScreenManager.Game.Components.Remove(explosion);
            ScreenManager.Game.Components.Remove(smoke);
            ScreenManager.Game.Components.Remove(fadeOffEffect);
            ScreenManager.Game.Components.Remove(smokeAfterGunFiring);
        }

        /// <summary>
        /// This is the most important function.  Here the state of the game get recorded.
        /// Update the profiles accordingly. Load the next level of the game.
        /// </summary>
        private void moveOnToNextScreen()
        {
            // Writes the finished run back to ScreenManager for later screens: score, rounds used,
            // the remaining bullets and grenades as the new totals, and this mission's leaderboard
            // stats. It then sets medals and the share message, stops rumble, removes the particle
            // components and loads the next screens behind a loading screen.
            AudioManager.Action1Music.Pause();
            ScreenManager.CurrentStageStatistics._pointsEarned = player1Points;
            // Rounds used are the entry total minus what both agents still hold: 200 at entry with
            // 60 and 70 left gives 70.
            ScreenManager.CurrentStageStatistics._missilesUsed =
                            BulletInventoryOnScreenEntry - (BulletInventoryAgent1 + BulletInventoryAgent2);
            ScreenManager.PointsEarned = player1Points;
            ScreenManager.GunshipBullets = BulletInventoryAgent1;
            ScreenManager.GunshipBombs = GrenadesInHandAgentOne + GrenadesInHandAgentTwo;
            ScreenManager.BulletCount = BulletInventoryAgent1 + BulletInventoryAgent2;
            ScreenManager.GrenadeCount = GrenadesInHandAgentOne + GrenadesInHandAgentTwo;

            ScreenManager.LeaderMissionStats.Is2PlayerGame = ScreenManager.Is2PlayerGame;
            ScreenManager.LeaderMissionStats.MissionLevel = (int)ScreenManager.MissionLevel;
            ScreenManager.LeaderMissionStats.PurchasedGunType = (int)ScreenManager.SelectedGun;
            ScreenManager.LeaderMissionStats.TotalGrenadeCount = ScreenManager.GrenadeCount;
            ScreenManager.LeaderMissionStats.TotalBulletCount = ScreenManager.BulletCount;
            ScreenManager.LeaderMissionStats.TotalPoints = ScreenManager.PointsEarned;
            ScreenManager.LeaderMissionStats.StageLevel = 7;

            // Reads player two's gamertag; earlier in the same update Update leaves the screen if
            // either active controller has no signed-in gamer, so the entry exists here.
            ScreenManager.TellAFriendThisMessage = "We 'ROCK' at Kapture. Just completed " +
            "2 player Ground Battle with " +
            Gamer.SignedInGamers[ScreenManager.ActiveControllers[1]].Gamertag;

            ScreenManager.LeaderMissionStats.Medal22_SharpShooter = sharpShooter;
            ScreenManager.LeaderMissionStats.Medal34_ElusiveCombatant = elusiveCombatant;
            ScreenManager.LeaderMissionStats.Medal23_Strategists = true;

            // On the Hard mission level the superstar medal is set and the share message is
            // replaced.
            if ((ScreenManager.MissionLevel).Equals(ScreenManager.MissionLevels.Hard))
            {
                ScreenManager.LeaderMissionStats.Medal52_SuperStar = true;
                ScreenManager.TellAFriendThisMessage = "We 'ROCK' at Kapture. Just earned " +
                    "a Superstar Medal.";
            }

            // Cleanup happens before the load so no rumble or particle component carries over into
            // the next screens.
            resetControllerVibration();
            removeParticleSystemComponents();
            LoadingScreen.Load(ScreenManager, true,
                new BackgroundScreen(),
                new MissionObjectiveScreen_TraderJoze2());
        }
    }
}
