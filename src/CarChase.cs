/*
 * Runs a chase level: the player drives a car over a scrolling road while an enemy car follows a
 * queue of waypoints to a helipad, where a helicopter waits a few seconds and then flies off to
 * the right. LoadContent must run first, as it loads sprites, copies their pixels for collision
 * tests and queues the first waypoint. Update moves everything once per call and picks the ending:
 * touching the enemy car before take-off captures it, a rocket hitting the helicopter blasts it,
 * and the helicopter leaving the screen frees it. OzakasStatus and currentGameState carry that
 * outcome into Draw and the X/B handling that follows.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using GameStateManagement;

namespace GameStateManagement
{
    /// <summary>
    /// All run state lives in instance fields, so one instance plays one run; restartGame puts most
    /// of those fields back to their starting values.
    /// </summary>
    class CarChase : GameScreen
    {
        /// <summary>
        /// HUD sprites; ChapterName and ControllerButtons are sheets from which Draw cuts fixed
        /// source rectangles rather than drawing them whole.
        /// </summary>
        private Sprite ChapterName;
        private Sprite ControllerButtons;
        private Sprite Odometer;
        private Sprite OdometerPointer;

        /// <summary>
        /// Scene sprites; while the view scrolls, the road, both backgrounds, both cars, the
        /// helicopter and the helipad are all shifted by the same vector, so they keep their layout
        /// relative to one another.
        /// </summary>
        private Sprite RocketLogo;
        private Sprite AgentsCar;
        private Sprite EnemyCar;
        private Sprite BustedLogo;
        private Sprite MissionAccomplishedLogo;
        private Sprite MissionCompleteLogo;
        private Sprite Helicopter;
        private Sprite Helipad;
        private Sprite Rocket;
        private Sprite RoadNetwork;

        /// <summary>
        /// ChaseBackgroundGeneric loads nothing of its own: it points at ChaseBackground1 until
        /// that image has scrolled fully off the left edge and then at ChaseBackground2, and each
        /// new waypoint is measured from its position.
        /// </summary>
        private Sprite ChaseBackground1;
        private Sprite ChaseBackground2;
        private Sprite ChaseBackgroundGeneric;

        /// <summary>
        /// MedalSheet is the full medal board; LockedMedals is drawn over each cell whose medal
        /// flag is false.
        /// </summary>
        private Sprite MedalSheet;
        private Sprite LockedMedals;

        private System.Random random = new Random();
        /// <summary>
        /// Supplies the 0 to 9 pixel jitter for each rocket smoke puff.
        /// </summary>
        private System.Random randomizer = new Random();

        /// <summary>
        /// Once the player car's X reaches this screen coordinate, the world scrolls left instead
        /// of the car running further right.
        /// </summary>
        private const int SCROLL_STARTPOSITION_X = 300;
        /// <summary>
        /// Upper bound for acceleration steps and the full-scale value for the odometer needle.
        /// </summary>
        private const float topCarSpeed = 2.2f;

        private const float scrollScale = 2f;
        /// <summary>
        /// Enemy car speed in pixels per Update call; LoadContent raises it to 2.1 on Medium and
        /// 2.2 on Hard and leaves 2 otherwise.
        /// </summary>
        private float OzCarSpeedCounter = 2f;
        /// <summary>
        /// Player speed in pixels per Update call; 0.1 is the idle value that coasting settles to,
        /// and braking can push it down to about -0.5 for reverse.
        /// </summary>
        private float currentCarSpeed = 0.1f;
        /// <summary>
        /// Recomputed on every active chase frame from the pixel test against the road; off the
        /// road the trigger cannot add speed and, with no pedal input, the car does not move at
        /// all.
        /// </summary>
        private bool inContactWithRoad = true;

        /// <summary>
        /// Current and previous pad and keyboard states; comparing the two detects presses that
        /// began this frame, which the X and B choices at the end rely on.
        /// </summary>
        private GamePadState player1GamePadState;
        private GamePadState player1PreviousGamePadState;
        private PlayerIndex controllingPlayer;
        private Microsoft.Xna.Framework.Input.KeyboardState newKeyBoardState;
        private Microsoft.Xna.Framework.Input.KeyboardState previousKeyboardState;
        /// <summary>
        /// Viewport captured at load time; the TitleSafeArea and size used for layout and clamping
        /// come from this copy.
        /// </summary>
        private Viewport vp;
        private SpriteBatch spriteBatch;
        private ContentManager content;
        /// <summary>
        /// Turn applied per frame while steering, one degree either way.
        /// </summary>
        private float rotationFactor;
        private float carAngle; //For Ozhaka's car AI
        /// <summary>
        /// Whole seconds the helicopter waits on the helipad; it is compared with truncated second
        /// counts, so the real wait is a little over this value.
        /// </summary>
        private int HelicopterStartUpTime = 3;
        /// <summary>
        /// showRocketLogo blinks the missile icon, rocketFired allows one launch per run, and
        /// OzakaReachedHelipad is set once the waypoint queue has run dry.
        /// </summary>
        private bool showRocketLogo;
        private bool isGamePaused;
        private bool inClimaxScene;
        private bool rocketFired;
        private bool timeToRemoveChapterName;
        private bool OzakaReachedHelipad;
        private bool isControllerVibrating;
        /// <summary>
        /// Whole-second timestamps from TotalGameTime: HelipadReachingTime and elapsedSeconds time
        /// the take-off, entryTime and elapsedSeconds2 time the chapter title.
        /// </summary>
        private int HelipadReachingTime;
        private int elapsedSeconds;
        private int entryTime;
        private int elapsedSeconds2;
        /// <summary>
        /// Seconds past the truncated entry second that the chapter title stays visible.
        /// </summary>
        private int holdMe = 2;

        /// <summary>
        /// Active frames left before rumble is switched off; only counted down while
        /// isControllerVibrating is set.
        /// </summary>
        private int vibrationCounter = 20;

        /// <summary>
        /// Held-trigger frames needed for the next speed step; grows by 10 after each step until it
        /// reaches 35.
        /// </summary>
        private int gearChange = 5;
        /// <summary>
        /// Frames of held trigger since the last speed step; steering either way resets it to 0.
        /// </summary>
        private int accelerationLevel;
        /// <summary>
        /// Counter and current frame for the two-frame helicopter rotor animation in Draw.
        /// </summary>
        private int helicopterWingsSwitch = 1;
        private int helicopterFrame;
        /// <summary>
        /// Frames until the missile icon toggles again.
        /// </summary>
        private int rocketShowCounter;
        /// <summary>
        /// Scroll offset applied this frame; stays zero when the view did not scroll.
        /// </summary>
        private Vector2 positionVector;
        /// <summary>
        /// The enemy car's current waypoint in screen coordinates; it is moved with the scroll so
        /// it stays at the same spot on the map.
        /// </summary>
        private Vector2 carMoveToPosition;
        private Vector2 shadowOffset = Vector2.One;
        /// <summary>
        /// Player heading as a unit vector, rebuilt from the car rotation whenever the car moves;
        /// ScrollSpeed holds the current speed in both components, so their product is the step
        /// taken this frame.
        /// </summary>
        private Vector2 ScrollDirection = new Vector2(-1, 0);
        /// <summary>
        /// Fixed leftward direction; multiplied by ScrollSpeed it turns the player's speed into a
        /// leftward shift of the world.
        /// </summary>
        private Vector2 BackgroundScrollDirection = new Vector2(-1, 0);
        /// <summary>
        /// Only overwritten by the movement branches in Update, so it keeps the last speed set
        /// there; this initial value stands until one of them runs.
        /// </summary>
        private Vector2 ScrollSpeed = new Vector2(250, 0);
        /// <summary>
        /// Centre of the player car texture, the pivot used both for drawing the car and for its
        /// collision matrix.
        /// </summary>
        private Vector2 carTextureOrigin = Vector2.Zero;
        private string lastAgentMove = String.Empty;
        /// <summary>
        /// Queue of enemy waypoints as offsets from the current background's top-left, consumed
        /// from the front.
        /// </summary>
        private List<Vector2> ListOfCarPositions = new List<Vector2>();
        /// <summary>
        /// Points where smoke puffs are drawn behind the rocket; five are added per frame of flight
        /// and nothing in this class removes them.
        /// </summary>
        private List<Vector2> smokeList = new List<Vector2>();
        private Texture2D smokeTexture;
        /// <summary>
        /// Row-by-row pixel copies of the road and car textures, passed to
        /// HelperClass.IntersectPixels for collision tests.
        /// </summary>
        private Color[] roadTextureData;
        private Color[] carTextureData;
        private Color[] enemycarTextureData;
        /// <summary>
        /// Particle systems added to Game.Components in LoadContent and taken out by
        /// removeParticleSystemComponents; they receive particles only when the rocket hits the
        /// helicopter.
        /// </summary>
        private ExplosionParticleSystemForIntro explosion;
        private ExplosionSmokeParticleSystem smoke;
        private Vector2 explosionPosition;

        /// <summary>
        /// Top-left corners of the medal cells on MedalSheet, five columns by four rows; Draw adds
        /// MedalSheet.Position to place each locked overlay.
        /// </summary>
        private Vector2 offsetMedal11_MOH = new Vector2(13f, 5f);
        private Vector2 offsetMedal12_TotalWipeOut = new Vector2(151f, 5f);
        private Vector2 offsetMedal13_FlyingBully = new Vector2(290f, 5f);
        private Vector2 offsetMedal14_Terminator = new Vector2(425f, 5f);
        private Vector2 offsetMedal15_Eliminator = new Vector2(561f, 5f);

        private Vector2 offsetMedal21_SharpShooter = new Vector2(13f, 138f);
        private Vector2 offsetMedal22_Strategists = new Vector2(151f, 136f);
        private Vector2 offsetMedal23_IRuleTheRoads = new Vector2(290f, 136f);
        private Vector2 offsetMedal24_SurgicalStrikes = new Vector2(425f, 136f);
        private Vector2 offsetMedal25_SmartTrader = new Vector2(561f, 136f);

        private Vector2 offsetMedal31_AceCombatant = new Vector2(13f, 270f);
        private Vector2 offsetMedal32_ElusiveCombatant = new Vector2(151f, 270f);
        private Vector2 offsetMedal33_BullsEye = new Vector2(290f, 268f);
        private Vector2 offsetMedal34_Competitor = new Vector2(425f, 270f);
        private Vector2 offsetMedal35_GrenadeExpert = new Vector2(561f, 270f);

        private Vector2 offsetMedal41_Perseverance = new Vector2(13f, 400f);
        private Vector2 offsetMedal42_WellTrained = new Vector2(151f, 400f);
        private Vector2 offsetMedal43_SuperStar = new Vector2(290f, 400f);
        private Vector2 offsetMedal44_TeamPlayer = new Vector2(425f, 400f);
        private Vector2 offsetMedal45_PillarOfStength = new Vector2(561f, 400f);

        //For body animations
        AvatarDescription avatarDescription;
        /// <summary>
        /// Created lazily by TryToLoadPlayer1Avatar once an ending is reached; Draw renders it only
        /// in the OverAndOut state.
        /// </summary>
        AvatarRenderer avatarRenderer;
        /// <summary>
        /// Ending animations: celebrate for a capture, clap for a blast and the preset cast from 25
        /// for an escape; each is swapped for Stand5 when it nears its end.
        /// </summary>
        AvatarAnimation celebrateAnimation;
        AvatarAnimation clapAnimation;
        AvatarAnimation angryAnimation;
        AvatarExpression customExpression;

        //For 3d chacarter rendering
        Matrix world;
        /// <summary>
        /// Built once in LoadContent and assigned to the avatar renderer on every OverAndOut frame.
        /// </summary>
        Matrix view;
        Matrix projection;
        /// <summary>
        /// Arc and rotation are in degrees and distance in world units; LoadContent combines them
        /// into the view matrix.
        /// </summary>
        const float CameraDefaultArc = 30f;
        const float CameraDefaultRotation = 0f;
        const float CameraDefaultDistance = 6f;

        /// <summary>
        /// Bone matrices handed to the avatar renderer; filled with identity at load and
        /// overwritten each frame with the current animation's pose.
        /// </summary>
        private List<Matrix> finalBoneTransforms =
        new List<Matrix>(AvatarRenderer.BoneCount);

        /// <summary>
        /// currentGameState is CarChase during play, StoppedChase after the cars touch and
        /// OverAndOut once an ending is set. OzakasStatus starts at OnTheRun, the enum's default
        /// value, since nothing assigns it before the first Update.
        /// </summary>
        private GameState currentGameState;
        private EnemyStatus OzakasStatus;

        /// <summary>
        /// Half-second fade in and out for the screen transition.
        /// </summary>
        public CarChase()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Clears isGamePaused on each call, then sets it again and opens PauseMenu when the pause
        /// input is present, unless an ending is already showing; Update reads the flag while the
        /// screen is inactive.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            isGamePaused = false;

            if (input.PauseGame && currentGameState != GameState.OverAndOut)
            {
                isGamePaused = true;
                // Rumble is stopped before the pause menu covers the screen, because Update stops
                // counting it down while the screen is inactive.
                resetControllerVibration();
                ScreenManager.AddScreen(new PauseMenu());
            }
        }

        /// <summary>
        /// Appends the 19 waypoints of the enemy route, each an offset from the background's
        /// top-left; the last one lies near the helicopter, which is placed at offset 2923, 320.
        /// </summary>
        private void fillCarPositions()
        {
            ListOfCarPositions.Add(new Vector2(347f, 349f));
            ListOfCarPositions.Add(new Vector2(388f, 355f));
            ListOfCarPositions.Add(new Vector2(712f, 356f));
            ListOfCarPositions.Add(new Vector2(877f, 355f));
            ListOfCarPositions.Add(new Vector2(961f, 380f));
            ListOfCarPositions.Add(new Vector2(1013f, 358f));
            ListOfCarPositions.Add(new Vector2(1042f, 301f));
            ListOfCarPositions.Add(new Vector2(1359f, 287f));
            ListOfCarPositions.Add(new Vector2(1390f, 404f));
            ListOfCarPositions.Add(new Vector2(1821f, 398f));
            ListOfCarPositions.Add(new Vector2(2033f, 404f));
            ListOfCarPositions.Add(new Vector2(2113f, 412f));
            ListOfCarPositions.Add(new Vector2(2203f, 411f));
            ListOfCarPositions.Add(new Vector2(2252f, 523f));
            ListOfCarPositions.Add(new Vector2(2473f, 560f));
            ListOfCarPositions.Add(new Vector2(2548f, 520f));
            ListOfCarPositions.Add(new Vector2(2589f, 309f));
            ListOfCarPositions.Add(new Vector2(2733f, 370f));
            ListOfCarPositions.Add(new Vector2(2923f, 349f));
        }

        /// <summary>
        /// Pops the next waypoint into carMoveToPosition. With the queue empty it only sets
        /// OzakaReachedHelipad and leaves the last target in place; the OnTheRun branch of Update
        /// reads that flag to switch to ReachedHelipad.
        /// </summary>
        private void getNewCarPositions()
        {
            if (ListOfCarPositions.Count.Equals(0))
            {
                OzakaReachedHelipad = true;
                return;
            }

            // Offsets become screen coordinates by adding the current background's position, e.g.
            // background at -500, 0 and offset 1359, 287 give a target of 859, 287.
            carMoveToPosition = ChaseBackgroundGeneric.Position + ListOfCarPositions[0];
            ListOfCarPositions.RemoveAt(0);
        }

        /// <summary>
        /// Emits one burst of explosion and smoke particles at the given point; Update calls it
        /// once, when the rocket hits.
        /// </summary>
        private void UpdateExplosions(Vector2 facilityPosition)
        {
            explosion.AddParticles(facilityPosition);
            smoke.AddParticles(facilityPosition);
        }

        /// <summary>
        /// Builds every sprite, positions it from the viewport, copies textures to pixel arrays,
        /// queues the route, sets up the avatar camera and difficulty, and starts the music. Order
        /// matters where one sprite is placed from another: ChaseBackground2 and OdometerPointer
        /// depend on ChaseBackground1 and Odometer being loaded first.
        /// </summary>
        public override void LoadContent()
        {
            // The content manager is created once and reused if LoadContent runs again;
            // UnloadContent releases everything loaded through it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // The first active controller drives the car, the disconnect check and the rumble for
            // this screen.
            controllingPlayer = ScreenManager.ActiveControllers[0];

            vp = ScreenManager.GraphicsDevice.Viewport;
            // Resetting elapsed time keeps the time spent loading from being reported as one long
            // first frame.
            ScreenManager.Game.ResetElapsedTime();
            spriteBatch = ScreenManager.SpriteBatch;
            ScreenManager.TellAFriendThisMessage = "Reached the final car chase sequence in Kapture. Wish me luck :) Hope to capture Ozhaka alive this time.";

            // Both particle systems are game components, so once added they run alongside the
            // screen until removed.
            explosion = new ExplosionParticleSystemForIntro(ScreenManager.Game, 1);
            ScreenManager.Game.Components.Add(explosion);

            smoke = new ExplosionSmokeParticleSystem(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smoke);

            BustedLogo = new Sprite();
            MissionAccomplishedLogo = new Sprite();
            MissionCompleteLogo = new Sprite();
            Helicopter = new Sprite();
            Helipad = new Sprite();
            Rocket = new Sprite();
            RoadNetwork = new Sprite();
            RoadNetwork.Scale = 1f;

            ChaseBackground1 = new Sprite();
            ChaseBackground1.Scale = 1f;

            ChaseBackground2 = new Sprite();
            ChaseBackground2.Scale = 1f;

            currentGameState = GameState.CarChase;

            ChaseBackground1.LoadContent(content, "CarchaseBackground");
            ChaseBackground1.Position = new Vector2(0, 0);

            AgentsCar = new Sprite();
            AgentsCar.LoadContent(content, "RaceCar");
            // Player starts at the left edge of TitleSafeArea, 50 pixels below its top; the enemy
            // starts 250 pixels below it.
            AgentsCar.Position = new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Top + 50);
            AgentsCar.Scale = 1f;
            AgentsCar.Origin = new Vector2(0, AgentsCar.mSpriteTexture.Height / 2);

            EnemyCar = new Sprite();
            EnemyCar.LoadContent(content, "OzCar");
            EnemyCar.Position = new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Top + 250);
            EnemyCar.Scale = 1f;
            EnemyCar.Origin = new Vector2(0, EnemyCar.mSpriteTexture.Height / 2);


            BustedLogo.LoadContent(content, "Busted");
            // Logos are centred from their unscaled texture size.
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2, (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);
            BustedLogo.Scale = 1.3f;

            MissionAccomplishedLogo.LoadContent(content, "MissionAccomplishedLogo");
            MissionAccomplishedLogo.Position = new Vector2((vp.Width - MissionAccomplishedLogo.mSpriteTexture.Width) / 2, (vp.Height - MissionAccomplishedLogo.mSpriteTexture.Height) / 2);
            MissionAccomplishedLogo.Scale = 1f;

            MissionCompleteLogo.LoadContent(content, "MissionCompleteLogo");
            MissionCompleteLogo.Position = new Vector2((vp.Width - MissionCompleteLogo.mSpriteTexture.Width) / 2, (vp.Height - MissionCompleteLogo.mSpriteTexture.Height) / 2);
            MissionCompleteLogo.Scale = 1f;

            Helicopter.LoadContent(content, "Helicopter");
            // Helicopter and helipad sit at fixed offsets on the first background, next to the
            // route's last waypoint.
            Helicopter.Position = ChaseBackground1.Position + new Vector2(2923, 320);
            Helicopter.Scale = 1f;

            Helipad.LoadContent(content, "Helipad");
            Helipad.Position = ChaseBackground1.Position + new Vector2(2940, 330);
            Helipad.Scale = 1f;

            // The rocket stays visible until it hits or leaves the screen; Draw shows it only
            // after firing.
            Rocket.LoadContent(content, "Firepower");
            Rocket.Scale = 0.3f;
            Rocket.Visible = true;

            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1f;
            ControllerButtons.LoadContent(content, "ControllerButtons4");

            Odometer = new Sprite();
            Odometer.Scale = 1f;
            Odometer.LoadContent(content, "Odometer");
            // Odometer sits in the bottom-right corner of TitleSafeArea.
            Odometer.Position = new Vector2(vp.TitleSafeArea.Right - Odometer.mSpriteTexture.Width, vp.TitleSafeArea.Bottom - Odometer.mSpriteTexture.Height);

            OdometerPointer = new Sprite();
            OdometerPointer.Scale = 1f;
            OdometerPointer.LoadContent(content, "OdometerPointer");
            // The pointer's pivot is its bottom-right corner, placed at the odometer's bottom
            // centre, so the needle sweeps around that point as Draw rotates it.
            OdometerPointer.Position = new Vector2(Odometer.Position.X + Odometer.mSpriteTexture.Width / 2, Odometer.Position.Y + Odometer.mSpriteTexture.Height);
            OdometerPointer.Origin = new Vector2(OdometerPointer.mSpriteTexture.Width, OdometerPointer.mSpriteTexture.Height);

            RoadNetwork.LoadContent(content, "RoadTexture");
            RoadNetwork.Position = new Vector2(0, 0);
            RoadNetwork.Scale = 1f;

            ChapterName = new Sprite();
            ChapterName.Scale = 1f;
            ChapterName.LoadContent(content, "ChapterNames");
            // Centred horizontally and placed for a 100-pixel strip, the height of the source
            // rectangle Draw cuts from this sheet.
            ChapterName.Position = new Vector2((vp.Width - ChapterName.mSpriteTexture.Width) / 2, (vp.Height - 100) / 2);

            ChaseBackground2.LoadContent(content, "OceanFreedom");
            // The second background begins 11 pixels before the first one ends, so the two overlap
            // slightly as they scroll.
            ChaseBackground2.Position = new Vector2(ChaseBackground1.Position.X + ChaseBackground1.mSpriteTexture.Width - 11f, 0);

            smokeTexture = content.Load<Texture2D>("SmokeForRocket");

            // Each array holds one Color per texel, width times height, the size GetData fills for
            // the whole texture.
            carTextureData = new Color[AgentsCar.mSpriteTexture.Width * AgentsCar.mSpriteTexture.Height];
            AgentsCar.mSpriteTexture.GetData(carTextureData);

            carTextureOrigin = new Vector2(AgentsCar.mSpriteTexture.Width / 2, AgentsCar.mSpriteTexture.Height / 2);

            enemycarTextureData = new Color[EnemyCar.mSpriteTexture.Width * EnemyCar.mSpriteTexture.Height];
            EnemyCar.mSpriteTexture.GetData(enemycarTextureData);

            roadTextureData = new Color[RoadNetwork.mSpriteTexture.Width * RoadNetwork.mSpriteTexture.Height];
            RoadNetwork.mSpriteTexture.GetData(roadTextureData);

            // Waypoints are first measured from ChaseBackground1; the switch to ChaseBackground2
            // happens in Update.
            ChaseBackgroundGeneric = ChaseBackground1;

            // Queue the full route and take the first target, leaving 18 entries queued.
            fillCarPositions();
            getNewCarPositions();

            RocketLogo = new Sprite();
            RocketLogo.Scale = 1f;
            RocketLogo.LoadContent(content, "Missile");
            RocketLogo.Position = new Vector2(vp.TitleSafeArea.Left + 10, vp.TitleSafeArea.Top);

            MedalSheet = new Sprite();
            MedalSheet.Scale = 1f;
            MedalSheet.LoadContent(content, "AwardedMedals");
            MedalSheet.Position = new Vector2((vp.Width - MedalSheet.mSpriteTexture.Width) / 2, (vp.Height - MedalSheet.mSpriteTexture.Height) / 2);

            LockedMedals = new Sprite();
            LockedMedals.Scale = 1f;
            LockedMedals.LoadContent(content, "LockedMedals");

            // Created here but only advanced once an ending has been reached.
            celebrateAnimation = new AvatarAnimation(AvatarAnimationPreset.Celebrate);
            clapAnimation = new AvatarAnimation(AvatarAnimationPreset.Clap);
            angryAnimation = new AvatarAnimation((AvatarAnimationPreset)25);

            // AvatarRenderer.Draw takes one matrix per bone, so the list is sized to BoneCount
            // before any animation fills it.
            for (int i = 0; i < AvatarRenderer.BoneCount; ++i)
            {
                finalBoneTransforms.Add(Matrix.Identity);
            }

            // The avatar is turned half a revolution about Y and tilted 30 degrees about X.
            world = Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateRotationX(MathHelper.ToRadians(-30f));
            projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45.0f), vp.AspectRatio, 0.01f, 200.0f);

            // The camera sits 6 units back looking at a point 1 unit up, then the arc tilts it 30
            // degrees.
            Matrix cameraTarget = Matrix.CreateLookAt(new Vector3(0f, 0f, CameraDefaultDistance), new Vector3(0f, 1f, 0f), Vector3.Up);
            view = Matrix.CreateRotationY(MathHelper.ToRadians(CameraDefaultRotation)) *
                Matrix.CreateRotationX(MathHelper.ToRadians(CameraDefaultArc)) * cameraTarget;

            // On Hard the enemy covers 2.2 pixels per Update call, equal to the player's
            // topCarSpeed.
            if (ScreenManager.MissionLevel.Equals(GameStateManagement.ScreenManager.MissionLevels.Medium))
            {
                OzCarSpeedCounter = 2.1f;
            }
            else if (ScreenManager.MissionLevel.Equals(GameStateManagement.ScreenManager.MissionLevels.Hard))
            {
                OzCarSpeedCounter = 2.2f;
            }

            AudioManager.PlayMusic(ScreenManager, "Climax");

            // Sets each signed-in gamer's presence to the numeric mode and value given here;
            // Update changes the mode again for each ending.
            foreach (var player in Gamer.SignedInGamers)
            {
                player.Presence.PresenceMode = (GamerPresenceMode)40;
                player.Presence.PresenceValue = 7;
            }
        }

        /// <summary>
        /// Reads the avatar of the gamer signed in on the first active controller; the renderer and
        /// a neutral-eyed expression are made only when that description is valid. Update calls
        /// this on every OverAndOut frame until a renderer exists.
        /// </summary>
        private void TryToLoadPlayer1Avatar()
        {
            if (Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]] != null)
            {
                avatarDescription = Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]].Avatar;

                if (avatarDescription.IsValid)
                {
                    avatarRenderer = new AvatarRenderer(avatarDescription);
                    customExpression = new AvatarExpression();
                    customExpression.LeftEye = AvatarEye.Neutral;
                    customExpression.RightEye = AvatarEye.Neutral;
                }
            }
        }

        /// <summary>
        /// The particle systems are taken out of the game's components before the content is
        /// unloaded.
        /// </summary>
        public override void UnloadContent()
        {
            removeParticleSystemComponents();
            content.Unload();
        }

        /// <summary>
        /// When inactive it only keeps the pad state current during a pause. When active it counts
        /// down rumble, then runs either the ending (X and B input, avatar pose) or the chase:
        /// chapter timer, sign-out and disconnect checks, steering, road test, speed and movement,
        /// scrolling, car collision, rocket, enemy route and finally clamping the player to
        /// TitleSafeArea.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!IsActive)
            {
                // Previous and current pad states are made equal, so a button held when play
                // resumes is not seen as a new press.
                if (isGamePaused)
                {
                    player1GamePadState = GamePad.GetState(controllingPlayer);
                    player1PreviousGamePadState = player1GamePadState;
                }

                return;
            }
            else if (IsActive)
            {
                newKeyBoardState = Microsoft.Xna.Framework.Input.Keyboard.GetState();
                player1GamePadState = GamePad.GetState(controllingPlayer);

                // Rumble is counted in active frames; at zero it is stopped and the counter
                // rearmed at 10.
                if (isControllerVibrating)
                {
                    vibrationCounter--;

                    if (vibrationCounter.Equals(0))
                    {
                        resetControllerVibration();
                    }
                }

                // Ending phase: only X and B presses and the avatar run, and the return at the end
                // skips the chase logic below.
                if (currentGameState == GameState.OverAndOut)
                {
                    if (player1GamePadState.IsButtonDown(Buttons.X) && player1PreviousGamePadState.IsButtonUp(Buttons.X) ||
                        newKeyBoardState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.X) && previousKeyboardState.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.X))
                    {
                        showAwardedMedalsScreen();
                    }
                    else if (player1GamePadState.IsButtonDown(Buttons.B) && player1PreviousGamePadState.IsButtonUp(Buttons.B) ||
                             newKeyBoardState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.B) && previousKeyboardState.IsKeyUp(Microsoft.Xna.Framework.Input.Keys.B))
                    {
                        moveToMenuScreen();
                    }

                    // States are saved before the avatar code, whose early return would otherwise
                    // leave them stale.
                    previousKeyboardState = newKeyBoardState;
                    player1PreviousGamePadState = player1GamePadState;

                    // Until a renderer exists, each frame retries loading it and returns without
                    // posing.
                    if (avatarRenderer == null)
                    {
                        TryToLoadPlayer1Avatar();
                        return;
                    }

                    avatarRenderer.World = world;
                    avatarRenderer.View = view;
                    avatarRenderer.Projection = projection;

                    // Poses are copied only once the renderer reports IsLoaded.
                    if (avatarRenderer.IsLoaded)
                    {
                        // Each outcome loops its animation; when under 300000 ticks (30 ms) remain
                        // it is replaced by Stand5, which then loops in its place. The current
                        // pose is copied bone by bone into finalBoneTransforms.
                        if (OzakasStatus.Equals(EnemyStatus.Captured))
                        {
                            celebrateAnimation.Update(gameTime.ElapsedGameTime, true);
                            if ((celebrateAnimation.Length.Ticks - celebrateAnimation.CurrentPosition.Ticks) < 300000)
                            {
                                celebrateAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand5);
                            }

                            for (int i = 0; i < finalBoneTransforms.Count; ++i)
                            {
                                finalBoneTransforms[i] = celebrateAnimation.BoneTransforms[i];
                            }
                        }
                        else if (OzakasStatus.Equals(EnemyStatus.Blasted))
                        {
                            clapAnimation.Update(gameTime.ElapsedGameTime, true);
                            if ((clapAnimation.Length.Ticks - clapAnimation.CurrentPosition.Ticks) < 300000)
                            {
                                clapAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand5);
                            }

                            for (int i = 0; i < finalBoneTransforms.Count; ++i)
                            {
                                finalBoneTransforms[i] = clapAnimation.BoneTransforms[i];
                            }
                        }
                        else if (OzakasStatus.Equals(EnemyStatus.Freedom))
                        {
                            angryAnimation.Update(gameTime.ElapsedGameTime, true);
                            if ((angryAnimation.Length.Ticks - angryAnimation.CurrentPosition.Ticks) < 300000)
                            {
                                angryAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand5);
                            }

                            for (int i = 0; i < finalBoneTransforms.Count; ++i)
                            {
                                finalBoneTransforms[i] = angryAnimation.BoneTransforms[i];
                            }
                        }
                    }

                    return;
                }

                // entryTime holds the truncated second of the first active frame. Example: a first
                // frame at 10.7 s stores 10, and the title hides once the truncated time exceeds
                // 12, at 13.0 s, about 2.3 s later. While total time is under 1 s the stored value
                // is 0 and is taken again next frame.
                if (entryTime.Equals(0))
                {
                    entryTime = (int)gameTime.TotalGameTime.TotalSeconds;
                }

                elapsedSeconds2 = (int)gameTime.TotalGameTime.TotalSeconds;

                if ((elapsedSeconds2 - entryTime) > holdMe)
                {
                    timeToRemoveChapterName = true;
                }

                // If the gamer on the first active controller signs out, the chase is abandoned:
                // rumble and particle systems are stopped, the music paused and the main menu
                // loaded with a flag giving the reason.
                if (Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]] == null)
                {
                    resetControllerVibration();
                    removeParticleSystemComponents();
                    ScreenManager.ThrownoutBecauseOfSignOut = true;
                    AudioManager.ClimaxMusic.Pause();
                    LoadingScreen.Load(ScreenManager, false, new MainMenu());
                    return;
                }

                // A disconnected pad pauses the game through PauseMenu, with a flag recording the
                // cause.
                if (!player1GamePadState.IsConnected)
                {
                    isGamePaused = true;
                    resetControllerVibration();
                    ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;
                    ScreenManager.AddScreen(new PauseMenu());
                    return;
                }

                // Steering turns the car one degree per frame and resets accelerationLevel, so
                // turning delays the next speed step; right wins when both directions are held.
                if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight) ||
                    newKeyBoardState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Right))
                {
                    accelerationLevel = 0;
                    rotationFactor = MathHelper.ToRadians(1f);
                    AgentsCar.Rotation += rotationFactor;
                }
                else if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) ||
                        newKeyBoardState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Left))
                {
                    accelerationLevel = 0;
                    rotationFactor = -MathHelper.ToRadians(1f);
                    AgentsCar.Rotation += rotationFactor;
                }

                // mat places the road texture at its scrolled position. These matrices are built
                // before the car moves this frame, so both pixel tests below use start-of-frame
                // positions.
                var mat = Matrix.CreateTranslation(new Vector3(RoadNetwork.Position, 0.0f));
                // The car is rotated about carTextureOrigin (the texture centre) before
                // translation, which matches how Draw renders it. The enemy matrix uses carAngle
                // and a zero origin, as Draw does for the enemy.
                var matrix_myCar = Matrix.CreateTranslation(new Vector3(-carTextureOrigin, 0.0f)) * Matrix.CreateRotationZ(AgentsCar.Rotation) * Matrix.CreateTranslation(new Vector3(AgentsCar.Position, 0.0f));
                var matrix_enemyCar = Matrix.CreateRotationZ(carAngle) * Matrix.CreateTranslation(new Vector3(EnemyCar.Position, 0.0f));

                // Road contact defaults to false and is only set when the helper reports the
                // player car overlapping the road.
                inContactWithRoad = false;

                if (HelperClass.IntersectPixels(matrix_myCar, AgentsCar.mSpriteTexture.Width, AgentsCar.mSpriteTexture.Height, carTextureData, mat, RoadNetwork.mSpriteTexture.Width, RoadNetwork.mSpriteTexture.Height, roadTextureData))
                {
                    inContactWithRoad = true;
                }

                // Acceleration is pad-only and stops within 20 pixels of ChaseBackground2's left
                // edge; past that point the trigger falls through to the brake and coast branches.
                if (player1GamePadState.IsButtonDown(Buttons.RightTrigger) &&
                        AgentsCar.Position.X < ChaseBackground2.Position.X - 20
                        )
                {
                    if (inContactWithRoad)
                    {
                        // Trace from idle 0.1 with no steering: 6 trigger frames on the road give
                        // 0.4 and gearChange 15, 16 more give 0.7 and 25, 26 more give 1.0 and 35,
                        // then each further 0.3 step needs 36 frames until the speed is no longer
                        // below topCarSpeed.
                        accelerationLevel++;

                        if (accelerationLevel > gearChange)
                        {
                            if (currentCarSpeed < topCarSpeed)
                            {
                                currentCarSpeed += 0.3f;

                                if (gearChange < 30)
                                {
                                    gearChange += 10;
                                }
                            }

                            accelerationLevel = 0;
                        }
                    }                   
                    else if (currentCarSpeed > 1.1f)
                    {
                        // Off the road a fast car loses 0.01 per frame down to about 1.1; at or
                        // below that the speed is set to 0.5 outright, so an off-road car under
                        // throttle crawls at 0.5.
                        currentCarSpeed -= 0.01f;
                    }
                    else
                    {
                        currentCarSpeed = 0.5f;
                    }

                    // The same speed goes in both components, so direction times speed steps the
                    // car that many pixels along its heading; speed 1.0 at rotation 0 moves it by
                    // 1, 0.
                    ScrollSpeed = new Vector2(currentCarSpeed, currentCarSpeed);
                    ScrollDirection = new Vector2((float)Math.Cos(AgentsCar.Rotation), (float)Math.Sin(AgentsCar.Rotation));

                    // Once the cars have touched, throttle no longer advances the car.
                    if (!currentGameState.Equals(GameState.StoppedChase))
                    {
                        AgentsCar.Position += ScrollDirection * ScrollSpeed;
                    }
                }
                else if (player1GamePadState.IsButtonDown(Buttons.LeftTrigger) ||
                         newKeyBoardState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Down))
                {
                    // Above idle, braking slows by 0.05 per frame and still moves the car forward
                    // at the new speed. Below idle the speed keeps dropping to about -0.5, and the
                    // heading times a negative speed backs the car up.
                    if (currentCarSpeed > 0.1f)
                    {
                        currentCarSpeed -= 0.05f;
                        ScrollSpeed = new Vector2(currentCarSpeed, currentCarSpeed);
                        ScrollDirection = new Vector2((float)Math.Cos(AgentsCar.Rotation), (float)Math.Sin(AgentsCar.Rotation));
                        AgentsCar.Position += ScrollDirection * ScrollSpeed;
                    }
                    else
                    {
                        if(currentCarSpeed > -0.5f)
                        { 
                            currentCarSpeed -= 0.05f;
                        }
                        
                        ScrollSpeed = new Vector2(currentCarSpeed, currentCarSpeed);
                        ScrollDirection = new Vector2((float)Math.Cos(AgentsCar.Rotation), (float)Math.Sin(AgentsCar.Rotation));

                        if (!currentGameState.Equals(GameState.StoppedChase))
                        {
                            AgentsCar.Position += ScrollDirection * ScrollSpeed;
                        }
                    }
                }
                else if (inContactWithRoad)
                {
                    // Coasting on the road eases the speed toward 0.1 by 0.005 per frame from
                    // either side, clamped so it lands on 0.1 exactly.
                    if (currentCarSpeed > 0.1f)
                    {
                        currentCarSpeed = Math.Max(currentCarSpeed - 0.005f, 0.1f);
                    }
                    else if (currentCarSpeed < 0.1f)
                    {
                        currentCarSpeed = Math.Min(currentCarSpeed + 0.005f, 0.1f);
                    }

                    // At exactly 0.1 the car stands still and ScrollSpeed keeps its previous
                    // value.
                    if (currentCarSpeed != 0.1f)
                    {
                        ScrollSpeed = new Vector2(currentCarSpeed, currentCarSpeed);
                        ScrollDirection = new Vector2((float)Math.Cos(AgentsCar.Rotation), (float)Math.Sin(AgentsCar.Rotation));

                        if (!currentGameState.Equals(GameState.StoppedChase))
                        {
                            AgentsCar.Position += ScrollDirection * ScrollSpeed;
                        }
                    }
                }

                positionVector = new Vector2(0f, 0f);

                // Past SCROLL_STARTPOSITION_X the whole scene, player included, shifts by minus
                // the speed on X, so the player's screen position stops advancing while the map
                // moves. Example: at speed 1.0 heading right, the car moves +1 and the scroll
                // moves it -1. A negative speed shifts the scene right instead.
                if (AgentsCar.Position.X >= SCROLL_STARTPOSITION_X && !currentGameState.Equals(GameState.StoppedChase))
                {
                    positionVector = (BackgroundScrollDirection * ScrollSpeed);
                    RoadNetwork.Position += positionVector;
                    ChaseBackground1.Position += positionVector;
                    ChaseBackground2.Position += positionVector;
                    AgentsCar.Position += positionVector;
                    EnemyCar.Position += positionVector;
                    Helicopter.Position += positionVector;
                    Helipad.Position += positionVector;

                    // Once the route is finished the target is no longer carried along with the
                    // scroll.
                    if (!OzakaReachedHelipad)
                    {
                        carMoveToPosition += positionVector;
                    }
                }

                // When the first background's right edge passes the screen's left edge, later
                // waypoints are measured from ChaseBackground2.
                if (ChaseBackground1.Position.X <= -(ChaseBackground1.mSpriteTexture.Width))
                {
                    ChaseBackgroundGeneric = ChaseBackground2;
                }

                AgentsCar.Update(gameTime, Vector2.Zero, Vector2.Zero);
                EnemyCar.Update(gameTime, Vector2.Zero, Vector2.Zero);

                // Uses the start-of-frame matrices. Rumble starts only on a touch while the chase
                // is still running, since later touches already see StoppedChase.
                if (HelperClass.IntersectPixels(matrix_myCar, AgentsCar.mSpriteTexture.Width, AgentsCar.mSpriteTexture.Height, carTextureData, matrix_enemyCar, EnemyCar.mSpriteTexture.Width, EnemyCar.mSpriteTexture.Height, enemycarTextureData))
                {
                    if (ScreenManager.SessionParameters.gameVibrationEnabled && (!currentGameState.Equals(GameState.StoppedChase)))
                    {
                        isControllerVibrating = true;

                        GamePad.SetVibration(controllingPlayer, 2f, 2f);
                        vibrationCounter = 10;
                    }

                    currentGameState = GameState.StoppedChase;

                    // A touch counts as a capture unless the helicopter is in flight; then the
                    // state stays StoppedChase and the helicopter can still escape or be shot
                    // down.
                    if (!OzakasStatus.Equals(EnemyStatus.Inflight))
                    {
                        currentGameState = GameState.OverAndOut;

                        OzakasStatus = EnemyStatus.Captured;

                        foreach (var player in Gamer.SignedInGamers)
                        {
                            player.Presence.PresenceMode = (GamerPresenceMode)50;
                        }

                        inClimaxScene = false;

                        AudioManager.ClimaxMusic.Pause();
                        AudioManager.PlaySound(ScreenManager, "Applause");

                        // IRuleTheRoads is granted for a capture on any level other than Easy.
                        if (!ScreenManager.MissionLevel.Equals(GameStateManagement.ScreenManager.MissionLevels.Easy))
                        {
                            ScreenManager.LeaderMissionStats.Medal24_IRuleTheRoads = true;
                        }

                        ScreenManager.TellAFriendThisMessage = "Yahooooo! Ozhaka has been captured. I rock this game!!!";
                    }
                }

                // Climax phase, entered once the enemy reaches the helipad: the missile icon
                // toggles every 20 frames and the pad A button or R key fires the single rocket.
                if (inClimaxScene)
                {
                    rocketShowCounter--;

                    if (rocketShowCounter <= 0)
                    {
                        showRocketLogo = !showRocketLogo.Equals(true) ? true : false;
                        rocketShowCounter = 20;
                    }

                    if (!rocketFired)
                    {
                        if (player1GamePadState.IsButtonDown(Buttons.A) ||
                            newKeyBoardState.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.R))
                        {
                            rocketFired = true;
                            // The rocket starts at the player car's position and from then on
                            // moves 5 pixels right per frame, whatever the car does.
                            Rocket.Position = AgentsCar.Position;
                        }
                    }
                    else if (rocketFired && Rocket.Visible)
                    {
                        Rocket.Position.X += 5;
                        Rocket.Update(gameTime, Vector2.Zero, Vector2.Zero);
                        Helicopter.Update(gameTime, Vector2.Zero, Vector2.Zero);

                        // The hit test compares the two sprites' Size rectangles, not their
                        // pixels.
                        if (Helicopter.Size.Intersects(Rocket.Size))
                        {
                            if (ScreenManager.SessionParameters.gameVibrationEnabled)
                            {
                                isControllerVibrating = true;
                                GamePad.SetVibration(controllingPlayer, 10f, 10f);
                                vibrationCounter = 10;
                            }

                            OzakasStatus = EnemyStatus.Blasted;
                            currentGameState = GameState.OverAndOut;

                            foreach (var player in Gamer.SignedInGamers)
                            {
                                player.Presence.PresenceMode = (GamerPresenceMode)49;
                            }

                            inClimaxScene = false;

                            AudioManager.ClimaxMusic.Pause();
                            AudioManager.PlaySound(ScreenManager, "Explosion");
                            AudioManager.PlaySound(ScreenManager, "Applause");

                            Rocket.Visible = false;
                            // The explosion is centred 25, 10 from the helicopter's top-left.
                            explosionPosition = Helicopter.Position + new Vector2(25, 10);
                            UpdateExplosions(explosionPosition);

                            ScreenManager.TellAFriendThisMessage = "I finished Kapture. Ozhaka has been shot down. Just missed capturing him alive. Maybe next time.";
                        }

                        // A rocket that reaches the right edge is hidden and cannot be fired
                        // again, since rocketFired stays set.
                        if (Rocket.Position.X >= vp.Width)
                        {
                            Rocket.Visible = false;
                        }

                        // Each frame of flight adds five puffs scattered 0 to 9 pixels right and
                        // down of the rocket.
                        for (int i = 0; i < 5; ++i)
                        {
                            Vector2 smokePosition = Rocket.Position;
                            smokePosition.X += randomizer.Next(10);
                            smokePosition.Y += randomizer.Next(10);
                            smokeList.Add(smokePosition);
                        }
                    }
                }

                #region If Ozhaka is on OnTheRun
                {
                    // Enemy route: turn toward the current waypoint through HelperClass.TurnToFace
                    // with a turn rate of 0.025, move OzCarSpeedCounter pixels along carAngle, and
                    // take the next waypoint once within 25 pixels.
                    if (OzakasStatus.Equals(EnemyStatus.OnTheRun))
                    {
                        carAngle = HelperClass.TurnToFace(EnemyCar.Position, carMoveToPosition, carAngle, 0.025f);
                        Vector2 sDir = new Vector2((float)Math.Cos(carAngle), (float)Math.Sin(carAngle));
                        EnemyCar.Position += sDir * OzCarSpeedCounter;
                        EnemyCar.Update(gameTime, Vector2.Zero, Vector2.Zero);

                        if (Vector2.Distance(EnemyCar.Position, carMoveToPosition) <= 25)
                        {
                            getNewCarPositions();
                        }

                        // The queue ran dry on this frame's pop, so the arrival second is stored
                        // for the take-off timer.
                        if (OzakaReachedHelipad)
                        {
                            HelipadReachingTime = (int)gameTime.TotalGameTime.TotalSeconds;
                            OzakasStatus = EnemyStatus.ReachedHelipad;
                        }
                    }
                    else if (OzakasStatus.Equals(EnemyStatus.ReachedHelipad))
                    {
                        // These three are set on every waiting frame, so the icon stays lit until
                        // take-off. Example: arrival at 41.9 s stores 41; take-off needs the
                        // truncated time to exceed 44, so it comes at 45.0 s, 3.1 s after arrival.
                        inClimaxScene = true;
                        rocketShowCounter = 20;
                        showRocketLogo = true;

                        elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;

                        if ((elapsedSeconds - HelipadReachingTime) > HelicopterStartUpTime)
                        {
                            OzakasStatus = EnemyStatus.Inflight;
                        }
                    }
                    else if (OzakasStatus.Equals(EnemyStatus.Inflight))
                    {
                        // The helicopter flies right one pixel per frame; reaching the viewport's
                        // width ends the run as an escape.
                        Helicopter.Position += new Vector2(1f, 0f);

                        if (Helicopter.Position.X >= vp.Width)
                        {
                            OzakasStatus = EnemyStatus.Freedom;
                            currentGameState = GameState.OverAndOut;

                            foreach (var player in Gamer.SignedInGamers)
                            {
                                player.Presence.PresenceMode = (GamerPresenceMode)29;
                            }

                            inClimaxScene = false;           
                            ScreenManager.TellAFriendThisMessage = "What the heck! Couldn't Kapture Ozhaka after coming this far. The devil escaped.";

                            AudioManager.ClimaxMusic.Pause();
                            AudioManager.PlaySound(ScreenManager, "Failed");
                        }
                    }

                    // Keeps the player inside TitleSafeArea, with 40 pixels to spare at the
                    // bottom.
                    AgentsCar.Position.X = MathHelper.Clamp(AgentsCar.Position.X, vp.TitleSafeArea.X, vp.TitleSafeArea.Right);
                    AgentsCar.Position.Y = MathHelper.Clamp(AgentsCar.Position.Y, vp.TitleSafeArea.Top, vp.TitleSafeArea.Bottom - 40);

                    AgentsCar.Update(gameTime, Vector2.Zero, Vector2.Zero);

                    // Saving states at the end of the chase path means the first OverAndOut frame
                    // compares against the last chase frame, so a key already held then does not
                    // count as a press.
                    previousKeyboardState = newKeyBoardState;
                    player1PreviousGamePadState = player1GamePadState;
                }
                #endregion
            }
        }

        /// <summary>
        /// Stops both motors and rearms the countdown at 10 frames; called before leaving the
        /// screen or covering it with another one.
        /// </summary>
        private void resetControllerVibration()
        {
            GamePad.SetVibration(controllingPlayer, 0f, 0f);
            isControllerVibrating = false;
            vibrationCounter = 10;
        }

        /// <summary>
        /// Draws back to front in one sprite batch: backgrounds, helipad, rocket and smoke, missile
        /// icon, cars, odometer, helicopter, overlays and ending logo. The avatar follows after the
        /// batch ends, then the transition fade.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();

            // ChaseBackground1 is drawn second so it covers the 11-pixel overlap with
            // ChaseBackground2.
            ChaseBackground2.Draw(spriteBatch);
            ChaseBackground1.Draw(spriteBatch);
            Helipad.Draw(spriteBatch);

            if (rocketFired)
            {
                if (Rocket.Visible)
                {
                    Rocket.Draw(spriteBatch);
                }

                // Smoke puffs are drawn at a fifth of their size around the texture point 40, 35.
                foreach (Vector2 smokePosition in smokeList)
                {
                    spriteBatch.Draw(smokeTexture, smokePosition, null, Color.White, 0.0f, new Vector2(40, 35), 0.2f, SpriteEffects.None, 1f);
                }
            }

            if (showRocketLogo)
            {
                RocketLogo.Draw(spriteBatch);
            }

            // The player car rotates about its texture centre; the enemy car uses carAngle about
            // its top-left corner.
            spriteBatch.Draw(AgentsCar.mSpriteTexture, AgentsCar.Position, null, Color.White, AgentsCar.Rotation, carTextureOrigin, 1f, SpriteEffects.None, 0f);
            spriteBatch.Draw(EnemyCar.mSpriteTexture, EnemyCar.Position, null, Color.White, carAngle, Vector2.Zero, 1f, SpriteEffects.None, 0f);

            Odometer.Draw(spriteBatch);
            // Needle angle in degrees is 160 times speed over topCarSpeed, clamped to 0 to 180.
            // Example: speed 1.1 gives 80 degrees, while a reversing car clamps to 0.
            float OdometerPointerRotation = (160f * currentCarSpeed / topCarSpeed);
            OdometerPointerRotation = MathHelper.Clamp(OdometerPointerRotation, 0f, 180f);
            spriteBatch.Draw(OdometerPointer.mSpriteTexture, OdometerPointer.Position, null, Color.White, MathHelper.ToRadians(OdometerPointerRotation), OdometerPointer.Origin, 1f, SpriteEffects.None, 0f);

            // The rotor frame flips once every six Draw calls: the counter runs 2 to 6, passes 6
            // and resets to 1, and the flip happens when it reads 5. A blasted helicopter is not
            // drawn.
            if (!OzakasStatus.Equals(EnemyStatus.Blasted))
            {
                if (helicopterWingsSwitch++ > 5)
                {
                    helicopterWingsSwitch = 1;
                }

                if (helicopterWingsSwitch.Equals(5))
                {
                    helicopterFrame = helicopterFrame == 1 ? 0 : 1;
                }

                // Frames sit side by side, 173 by 123 pixels, so frame 1 starts at x = 173.
                spriteBatch.Draw(Helicopter.mSpriteTexture, Helicopter.Position, new Rectangle(helicopterFrame * 173, 0, 173, 123), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }

            if (!timeToRemoveChapterName)
            {
                // Only a 1000 by 100 strip of the chapter sheet is shown, starting at y = 701.
                spriteBatch.Draw(ChapterName.mSpriteTexture, ChapterName.Position, new Rectangle(0, 701, 1000, 100), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            }

            if (inClimaxScene)
            {
                // Button hints are 288 by 54 strips of one sheet drawn at 0.65 scale, about 187 by
                // 35 pixels on screen; the strip's y offset selects which hint.
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 275, vp.TitleSafeArea.Bottom - 24), new Rectangle(0, 271, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);
            }

            // Neither of these two hints appears once the state is StoppedChase.
            if (currentGameState.Equals(GameState.CarChase))
            {
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 24), new Rectangle(0, 55, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 130, vp.TitleSafeArea.Bottom - 28), new Rectangle(0, 0, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);
            }
            else if (currentGameState.Equals(GameState.OverAndOut))
            {
                // For each flag that is false, a LockedMedals image covers one cell; which cell is
                // covered is set by the offset each flag is paired with here.
                MedalSheet.Draw(spriteBatch);

                #region OverAndOut Medals
                if (!ScreenManager.LeaderMissionStats.Medal11_MOH)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal11_MOH, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal12_TotalWipeOut)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal12_TotalWipeOut, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal13_FlyingBully)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal13_FlyingBully, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal14_Terminator)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal14_Terminator, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal21_Eliminator)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal15_Eliminator, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }
                #endregion

                #region Mission Medals
                if (!ScreenManager.LeaderMissionStats.Medal22_SharpShooter)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal21_SharpShooter, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal23_Strategists)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal22_Strategists, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal24_IRuleTheRoads)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal23_IRuleTheRoads, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal31_SurgicalStrikes)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal24_SurgicalStrikes, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal32_SmartTrader)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal25_SmartTrader, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }
                #endregion

                #region Combat Medals
                if (!ScreenManager.LeaderMissionStats.Medal33_AceCombatant)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal31_AceCombatant, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal34_ElusiveCombatant)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal32_ElusiveCombatant, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal41_BullsEye)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal33_BullsEye, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal42_Competitor)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal34_Competitor, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal43_GrenadeExpert)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal35_GrenadeExpert, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }
                #endregion

                #region Personality Medals
                if (!ScreenManager.LeaderMissionStats.Medal44_Perseverance)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal41_Perseverance, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal51_WellTrained)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal42_WellTrained, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal52_SuperStar)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal43_SuperStar, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal53_TeamPlayer)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal44_TeamPlayer, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }

                if (!ScreenManager.LeaderMissionStats.Medal54_PillarOfStength)
                {
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal45_PillarOfStength, LockedMedals.Size, Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
                }
                #endregion

                // Ending hint, drawn below the board.
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 23), new Rectangle(0, 217, 288, 54), Color.White, 0f, Vector2.Zero, 0.65f, SpriteEffects.None, 0f);
            }

            // The ending logo follows OzakasStatus; OnTheRun, ReachedHelipad and Inflight draw
            // none.
            if (OzakasStatus.Equals(EnemyStatus.Freedom))
            {
                BustedLogo.Draw(spriteBatch);
            }
            else if (OzakasStatus.Equals(EnemyStatus.Captured))
            {
                MissionAccomplishedLogo.Draw(spriteBatch);
            }
            else if (OzakasStatus.Equals(EnemyStatus.Blasted))
            {
                MissionCompleteLogo.Draw(spriteBatch);
            }

            spriteBatch.End();

            // The avatar is drawn after the sprite batch ends, so it appears above the board.
            if (currentGameState.Equals(GameState.OverAndOut) && avatarRenderer != null)
            {
                avatarRenderer.Draw(finalBoneTransforms, customExpression);
            }

            // During transitions the back buffer is darkened by the inverse of TransitionAlpha.
            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        /// <summary>
        /// The enemy goes from OnTheRun through ReachedHelipad to Inflight, then ends in Freedom,
        /// Captured or Blasted.
        /// </summary>
        private enum EnemyStatus
        {
            OnTheRun, //On The Run
            ReachedHelipad, //Reached helpad
            Inflight, //In flight
            Freedom,
            Captured,
            Blasted,
        }

        /// <summary>
        /// Update and Draw test CarChase, StoppedChase and OverAndOut.
        /// </summary>
        private enum GameState
        {
            CarChase,
            OverAndOut,
            Captured,
            Freedom,
            Blasted,
            StoppedChase
        }

        /// <summary>
        /// Once removed, the particle systems no longer update or draw.
        /// </summary>
        private void removeParticleSystemComponents()
        {
            ScreenManager.Game.Components.Remove(explosion);
            ScreenManager.Game.Components.Remove(smoke);
        }

        /// <summary>
        /// Outside trial mode the profile is updated with the outcome matching OzakasStatus; rumble
        /// and particle systems are then stopped before the loading screen replaces this one.
        /// </summary>
        private void moveToMenuScreen()
        {
            AudioManager.ClimaxMusic.Pause();

            if (!Guide.IsTrialMode)
            {
                if (OzakasStatus.Equals(EnemyStatus.Captured))
                {
                    ScreenManager.UpdateProfile(GameStateManagement.ScreenManager.MissionStatus.MissionAccomplished);
                }
                else if (OzakasStatus.Equals(EnemyStatus.Blasted))
                {
                    ScreenManager.UpdateProfile(GameStateManagement.ScreenManager.MissionStatus.MissionCompleted);
                }
                else if (OzakasStatus.Equals(EnemyStatus.Freedom))
                {
                    ScreenManager.UpdateProfile(GameStateManagement.ScreenManager.MissionStatus.MissionFailed);
                }
            }

            resetControllerVibration();
            removeParticleSystemComponents();
            LoadingScreen.Load(ScreenManager, false, new MainMenu());
        }

        /// <summary>
        /// Opens the medal screen on top of this one, stopping rumble first.
        /// </summary>
        private void showAwardedMedalsScreen()
        {
            resetControllerVibration();
            ScreenManager.AddScreen(new AwardedMedals());
        }

        /// <summary>
        /// Puts the run back to its starting values and positions, refills the route and takes the
        /// first waypoint. fillCarPositions appends, so any waypoints still queued stay ahead of
        /// the new ones.
        /// </summary>
        private void restartGame()
        {
            currentCarSpeed = 0.1f;
            carAngle = 0f;
            showRocketLogo = false;
            isGamePaused = false;
            inClimaxScene = false;
            rocketFired = false;
            timeToRemoveChapterName = false;
            OzakaReachedHelipad = false;
            isControllerVibrating = false;
            inContactWithRoad = true;

            HelipadReachingTime = 0;
            elapsedSeconds = 0;
            HelicopterStartUpTime = 3;
            entryTime = 0;
            elapsedSeconds2 = 0;
            holdMe = 2;
            vibrationCounter = 20;
            accelerationLevel = 0;
            helicopterWingsSwitch = 1;
            helicopterFrame = 0;
            rocketShowCounter = 0;

            lastAgentMove = string.Empty;

            // ChaseBackground2 is placed after ChaseBackground1 is reset, because its position is
            // computed from it.
            ChaseBackground1.Position = new Vector2(0, 0);
            AgentsCar.Position = new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Top + 50);
            EnemyCar.Position = new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Top + 250);
            Helicopter.Position = ChaseBackground1.Position + new Vector2(2923, 320);
            Rocket.Visible = true;
            RoadNetwork.Position = new Vector2(0, 0);
            ChaseBackground2.Position = new Vector2(ChaseBackground1.Position.X + ChaseBackground1.mSpriteTexture.Width - 11f, 0);
            ChaseBackgroundGeneric = ChaseBackground1;

            fillCarPositions();
            getNewCarPositions();

            currentGameState = GameState.CarChase;
        }
    }
}
