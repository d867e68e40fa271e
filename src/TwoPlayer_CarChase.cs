/*
 * Runs a two-player car chase in which both players steer and accelerate agent cars toward an
 * enemy car that follows a fixed chain of waypoints to a helipad. Each active frame, Update reads
 * both gamepads (plus the keyboard, mostly for player one) and scrolls the whole scene left once a
 * leading car is far enough right. It tests pixel contact with a road mask, which governs
 * acceleration, and with the enemy car, which can end the chase, and it advances OzakasStatus
 * through OnTheRun, ReachedHelipad and Inflight. Capture, a rocket hit on the helicopter, or the
 * helicopter leaving the screen set currentGameState to OverAndOut. After that, Update only
 * watches the X and B buttons and animates both avatars, and Draw adds a medal sheet. LoadContent
 * must run first, because it loads every sprite, pixel array and particle component that Update
 * and Draw read.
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


namespace GameStateManagement
{
    /// <summary>
    /// Screen for the final chase. All state lives in instance fields that LoadContent initialises,
    /// that Update changes once per active frame and that Draw only reads, apart from the
    /// helicopter wing counter.
    /// </summary>
    class TwoPlayer_CarChase : GameScreen
    {        
        /// <summary>
        /// A car must be at or right of this screen X (300 px) while its own player holds the right
        /// trigger before the scene can scroll.
        /// </summary>
        private const int SCROLL_STARTPOSITION_X = 300;
        /// <summary>
        /// Speed cap tested before each 0.3 step. Steps from 0.1 reach about 2.2, and because the
        /// test comes before the add, a speed just under the cap can end up to 0.3 above it. It
        /// also sets the full deflection of the speed dial in Draw.
        /// </summary>
        private const float topCarSpeed = 2.2f;
        /// <summary>
        /// Only seeds ScrollSpeed. Update overwrites ScrollSpeed from a car's current speed before
        /// every use.
        /// </summary>
        private const float scrollScale = 2.0f;

        /// <summary>
        /// RoadNetwork is not drawn. Its pixels only act as the road mask for contact tests, and it
        /// scrolls with the scene so the mask stays aligned with the visible background.
        /// </summary>
        private Sprite RoadNetwork;
        private Sprite ChapterName;
        private Sprite ControllerButtons;
        private Sprite Odometer;
        private Sprite OdometerPointer;
        private Sprite MedalSheet;
        private Sprite LockedMedals;
        private SpriteBatch spriteBatch;
        
        /// <summary>
        /// The last steering step for each car: plus or minus one degree in radians, added to the
        /// car's Rotation once per frame while the stick is held.
        /// </summary>
        private float rotationFactor1, rotationFactor2;
        /// <summary>
        /// Camera arc, yaw and distance used once in LoadContent to build the view matrix that both
        /// avatar renderers share.
        /// </summary>
        private float CameraDefaultArc = 30.0f;
        private float CameraDefaultRotation = 0.0f;
        private float CameraDefaultDistance = 6.0f;

        /// <summary>
        /// Set to the title-safe left edge. The trailing car must be right of it for scrolling to
        /// happen, so scrolling stops rather than pushing that car out of the safe area.
        /// </summary>
        private int Scroll_MinThreshold;        
        /// <summary>
        /// Frame counters for how long each player has held the trigger on the road. Passing the
        /// matching gear threshold raises the speed one step. Steering resets them to 0.
        /// </summary>
        private int accelerationLevel1, accelerationLevel2;
        /// <summary>
        /// Selects frame 0 or 1 of the helicopter sheet, whose frames are 173 px wide and sit side
        /// by side.
        /// </summary>
        private int helicopterFrame;
        /// <summary>
        /// Counts down once per climax frame. On reaching zero it flips showRocketLogo and restarts
        /// at 20, so the rocket prompt blinks every 20 frames.
        /// </summary>
        private int rocketShowCounter;
        private bool showRocketLogo;
        /// <summary>
        /// Raised by a pause request or a controller disconnect. While the screen is inactive and
        /// this is set, Update copies the current pad states into the previous ones, so a button
        /// still held on resume is not read as a fresh press.
        /// </summary>
        private bool isGamePaused;
        
        private Sprite RocketLogo;
        private Sprite Agent1sCar;
        private Sprite Agent2sCar;
        private Sprite EnemyCar;
        private Sprite BustedLogo;
        private Sprite MissionAccomplishedLogo;
        private Sprite MissionCompleteLogo;
        private Sprite Helicopter;
        private Sprite Rocket;
        private Sprite Helipad;
        
        /// <summary>
        /// Heading of the enemy car in radians. It drives the enemy's movement, its collision
        /// transform and its draw rotation, all pivoting on the texture's top-left corner.
        /// </summary>
        private float carAngle;

        /// <summary>
        /// positionVector1 and positionVector2 are this frame's displacements of the two cars.
        /// positionVector keeps whichever has the larger X and is read by the scroll check at the
        /// start of the next frame.
        /// </summary>
        private Vector2 positionVector, positionVector1, positionVector2;
        private Vector2 shadowOffset = Vector2.One;
        /// <summary>
        /// Unit heading vectors (cos, sin) of each car's rotation, rebuilt whenever that car moves.
        /// </summary>
        private Vector2 ScrollDirection1 = new Vector2(-1, 0);
        private Vector2 ScrollDirection2 = new Vector2(-1, 0);
        private Vector2 BackgroundScrollDirection = new Vector2(-1, 0);
        /// <summary>
        /// Shared scratch value whose two components are always set equal, so multiplying a heading
        /// by it scales the heading uniformly.
        /// </summary>
        private Vector2 ScrollSpeed = new Vector2(scrollScale, scrollScale);
        /// <summary>
        /// Texture centres. Draw and the collision transforms both rotate each car about these
        /// points, so the drawn image and the tested pixels line up.
        /// </summary>
        private Vector2 car1TextureOrigin = Vector2.Zero;
        private Vector2 car2TextureOrigin = Vector2.Zero;
        /// <summary>
        /// Enemy waypoints as offsets from the top-left of ChaseBackgroundGeneric. They are
        /// consumed front first by getNewCarPositions, and an empty list means the enemy has
        /// reached the helipad.
        /// </summary>
        public List<Vector2> ListOfCarPositions = new List<Vector2>();       

        /// <summary>
        /// ChaseBackground2 starts 11 px before the right end of ChaseBackground1.
        /// ChaseBackgroundGeneric is the background that new waypoint offsets are added to, and
        /// Update switches it to ChaseBackground2 once ChaseBackground1 has scrolled fully off the
        /// left edge.
        /// </summary>
        private Sprite ChaseBackground1;
        private Sprite ChaseBackground2;
        private Sprite ChaseBackgroundGeneric;
        /// <summary>
        /// Drawn at every point in smokeList at 0.2 scale, pivoting at (40, 35) in the texture.
        /// </summary>
        private Texture2D smokeTexture;
      
        /// <summary>
        /// Current and previous input states. Comparing the two detects a button going down on this
        /// frame rather than being held.
        /// </summary>
        private KeyboardState newKeyBoardState;

        private GamePadState player1GamePadState;
        private GamePadState player1PreviousGamePadState;

        private GamePadState player2GamePadState;
        private GamePadState player2PreviousGamePadState;

        /// <summary>
        /// Taken from ActiveControllers[0] and [1] in LoadContent. Rumble, pad reads and avatar
        /// lookup all use these two indexes.
        /// </summary>
        private PlayerIndex controllingPlayer;
        private PlayerIndex subordinatePlayer;

        private KeyboardState previousKeyboardState;
        /// <summary>
        /// Viewport cached once in LoadContent, used for layout, the title-safe area and the
        /// off-screen tests for the rocket and the helicopter.
        /// </summary>
        private Viewport vp;
        /// <summary>
        /// Left uninitialised here, so it starts as CarChase (0) until LoadContent sets it
        /// explicitly.
        /// </summary>
        private GameState currentGameState;
        /// <summary>
        /// Not initialised, so it starts at the enum default OnTheRun (0), which is what lets the
        /// enemy start moving on the first frame.
        /// </summary>
        private EnemyStatus OzakasStatus;
        private ContentManager content;
        /// <summary>
        /// Current enemy target in screen coordinates. Scrolling shifts it with the scene while the
        /// enemy is still heading for waypoints.
        /// </summary>
        private Vector2 carMoveToPosition;
        /// <summary>
        /// Enemy speed in pixels per frame: 1.35 by default, raised in LoadContent to 1.40 on
        /// Medium and 1.45 on Hard.
        /// </summary>
        private float OzCarSpeedCounter = 1.35f;
      
        /// <summary>
        /// Set by getNewCarPositions when no waypoints remain. Update then records the time and
        /// moves the enemy to ReachedHelipad.
        /// </summary>
        private bool OzakaReachedHelipad;
        /// <summary>
        /// Row-major copies of texture pixels, of length width * height, filled with GetData in
        /// LoadContent. HelperClass.IntersectPixels reads them with the matching transforms.
        /// </summary>
        private Color[] roadTextureData;
        private Color[] car1TextureData;
        private Color[] car2TextureData;
        private Color[] enemycarTextureData;

        private Matrix RoadTransform;

        /// <summary>
        /// 0.1 is the resting speed. Braking can push a speed below zero, to about -0.5, which
        /// moves the car backward along its heading.
        /// </summary>
        private float currentCar1Speed = 0.1f, currentCar2Speed = 0.1f;
        /// <summary>
        /// Whole seconds of total game time. The helicopter leaves once elapsedSeconds -
        /// HelipadReachingTime exceeds HelicopterStartUpTime, so with arrival at 100 s it lifts off
        /// when the clock reaches 104 s.
        /// </summary>
        private int HelipadReachingTime;
        private int elapsedSeconds;
        private int HelicopterStartUpTime = 3;//in seconds;
        /// <summary>
        /// Set while the enemy waits at the helipad and cleared when the chase ends. It enables the
        /// rocket controls, the rocket prompt and the blinking logo.
        /// </summary>
        private bool inClimaxScene;
        /// <summary>
        /// One shot only. Once set, the fire buttons are ignored for the rest of the chase.
        /// </summary>
        private bool rocketFired;
        /// <summary>
        /// Recomputed each frame from a pixel test against the road mask. They choose between
        /// accelerating and bleeding speed, and whether a car coasts when no trigger is held.
        /// </summary>
        private bool car1inContactWithRoad = true, car2inContactWithRoad = true;

        /// <summary>
        /// Both particle systems are game components added in LoadContent. Game components keep
        /// running independently of this screen, so the exit paths here remove them through
        /// removeParticleSystemComponents.
        /// </summary>
        private ExplosionParticleSystemForIntro explosion;
        private ExplosionSmokeParticleSystem smoke;
        /// <summary>
        /// Adds 0 to 9 px of jitter to each smoke point.
        /// </summary>
        private Random randomizer = new Random();
        private Random random = new Random();
        private string lastAgentMove = String.Empty;
         /// <summary>
         /// Gains five points per frame while the rocket is visible. Draw renders them only after a
         /// rocket has been fired.
         /// </summary>
         private List<Vector2> smokeList = new List<Vector2>();
        /// <summary>
        /// Frames of held trigger needed before the next speed step. It starts at 5 and grows by 10
        /// after each step while under 30, so the sequence is 5, 15, 25, 35, and then 35 for good.
        /// </summary>
        private int gear1Change = 5, gear2Change = 5;
        /// <summary>
        /// Active frames of rumble left. It is counted down only while isControllerVibrating, and
        /// resetControllerVibration restarts it at 10.
        /// </summary>
        private int vibrationCounter = 15;
        private bool isControllerVibrating = false;
        /// <summary>
        /// Counts Draw calls to pace the helicopter wing frames.
        /// </summary>
        private int helicopterWingsSwitch = 1;

        private Vector2 explosionPosition;
        /// <summary>
        /// Becomes true once more than holdMe (2) whole seconds have passed since entryTime. Draw
        /// then stops showing the chapter name strip.
        /// </summary>
        private bool timeToRemoveChapterName;
        private int holdMe = 2;
        private int entryTime;
        private int elapsedSeconds2;

        #region AvatarVariables
        /// <summary>
        /// Per-player avatar data. The renderers stay null until the matching gamer's avatar
        /// description loads and is valid, and Draw skips a null renderer.
        /// </summary>
        private AvatarDescription avatarDescription;
        private AvatarRenderer avatarRenderer;
        private AvatarAnimation celebrateAnimation;
        private AvatarAnimation clapAnimation;
        private AvatarAnimation angryAnimation;
        private AvatarExpression customExpression;

        private AvatarDescription avatarDescription2;
        private AvatarRenderer avatarRenderer2;
        private AvatarAnimation celebrateAnimation2;
        private AvatarAnimation clapAnimation2;
        private AvatarAnimation angryAnimation2;

        /// <summary>
        /// Created with capacity BoneCount but empty. LoadContent fills them with identities, and
        /// the OverAndOut branch of Update overwrites each entry from the current animation.
        /// </summary>
        private List<Matrix> finalBoneTransforms = new List<Matrix>(AvatarRenderer.BoneCount);
        private List<Matrix> finalBoneTransforms2 = new List<Matrix>(AvatarRenderer.BoneCount);
        private Matrix world;
        private Matrix world2;
        private Matrix view;
        private Matrix projection;

        /// <summary>
        /// Offsets of each medal slot from the top-left of MedalSheet: five columns about 138 px
        /// apart and four rows about 130 px apart. Draw places a locked overlay at a slot when
        /// neither player holds that medal.
        /// </summary>
        private Vector2 offsetMedal11_MOH = new Vector2(13, 5);
        private Vector2 offsetMedal12_TotalWipeOut = new Vector2(151, 5);
        private Vector2 offsetMedal13_FlyingBully = new Vector2(290, 5);
        private Vector2 offsetMedal14_Terminator = new Vector2(425, 5);
        private Vector2 offsetMedal15_Eliminator = new Vector2(561, 5);
        private Vector2 offsetMedal21_SharpShooter = new Vector2(13, 138);
        private Vector2 offsetMedal22_Strategists = new Vector2(151, 136);
        private Vector2 offsetMedal23_IRuleTheRoads = new Vector2(290, 136);
        private Vector2 offsetMedal24_SurgicalStrikes = new Vector2(425, 136);
        private Vector2 offsetMedal25_SmartTrader = new Vector2(561, 136);
        private Vector2 offsetMedal31_AceCombatant = new Vector2(13, 270);
        private Vector2 offsetMedal32_ElusiveCombatant = new Vector2(151, 270);
        private Vector2 offsetMedal33_BullsEye = new Vector2(290, 268);
        private Vector2 offsetMedal34_Competitor = new Vector2(425, 270);
        private Vector2 offsetMedal35_GrenadeExpert = new Vector2(561, 270);
        private Vector2 offsetMedal41_Perseverance = new Vector2(13, 400);
        private Vector2 offsetMedal42_WellTrained = new Vector2(151, 400);
        private Vector2 offsetMedal43_SuperStar = new Vector2(290, 400);
        private Vector2 offsetMedal44_TeamPlayer = new Vector2(425, 400);
        private Vector2 offsetMedal45_PillarOfStength = new Vector2(561, 400);
           #endregion
         
        /// <summary>
        /// Fades in and out over half a second each. Draw applies the fade through TransitionAlpha.
        /// </summary>
        public TwoPlayer_CarChase()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// The pause flag is cleared on every call and raised only by a pause request. Requests are
        /// ignored once the game is OverAndOut.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            isGamePaused = false;
            if (input.PauseGame && currentGameState != GameState.OverAndOut)
            {
                // Rumble is stopped before the pause menu opens so it does not keep running
                // underneath it.
                resetControllerVibration();
                isGamePaused = true;
                ScreenManager.AddScreen(new PauseMenu());
            }
        }

        /// <summary>
        /// Appends 19 waypoints, mostly left to right across the background. The last one sits near
        /// the helicopter's spot at (2923, 320).
        /// </summary>
        private void fillCarPositions()
        {
            ListOfCarPositions.Add(new Vector2(347, 349));
            ListOfCarPositions.Add(new Vector2(388, 355));
            ListOfCarPositions.Add(new Vector2(712, 356));
            ListOfCarPositions.Add(new Vector2(877, 355));
            ListOfCarPositions.Add(new Vector2(961, 380));
            ListOfCarPositions.Add(new Vector2(1013, 358));
            ListOfCarPositions.Add(new Vector2(1042, 301));
            ListOfCarPositions.Add(new Vector2(1359, 287));
            ListOfCarPositions.Add(new Vector2(1390, 404));
            ListOfCarPositions.Add(new Vector2(1821, 398));
            ListOfCarPositions.Add(new Vector2(2033, 404));
            ListOfCarPositions.Add(new Vector2(2113, 412));
            ListOfCarPositions.Add(new Vector2(2203, 411));
            ListOfCarPositions.Add(new Vector2(2252, 523));
            ListOfCarPositions.Add(new Vector2(2473, 560));
            ListOfCarPositions.Add(new Vector2(2548, 520));
            ListOfCarPositions.Add(new Vector2(2589, 309));
            ListOfCarPositions.Add(new Vector2(2733, 370));
            ListOfCarPositions.Add(new Vector2(2923, 349));
        }

        /// <summary>
        /// Pops the first waypoint and turns it into a screen position by adding the current
        /// background's position. On an empty list it only raises OzakaReachedHelipad and leaves
        /// the old target in place.
        /// </summary>
        private void getNewCarPositions()
        {
            if (ListOfCarPositions.Count.Equals(0))
            {
                OzakaReachedHelipad = true;
                return;
            }
            // Adding ChaseBackgroundGeneric.Position makes the offset follow however far the scene
            // has already scrolled. With the background at X -500, offset (712, 356) becomes (212,
            // 356).
            carMoveToPosition = ChaseBackgroundGeneric.Position + ListOfCarPositions[0];
            ListOfCarPositions.RemoveAt(0);
        }

        /// <summary>
        /// Emits one burst from both the explosion and the smoke systems at the given point.
        /// </summary>
        private void UpdateExplosions(Vector2 facilityPosition)
        {
            explosion.AddParticles(facilityPosition);
            smoke.AddParticles(facilityPosition);
        }

        /// <summary>
        /// Order matters here. Each sprite's texture must load before its position, because
        /// centering reads the texture size, and ChaseBackgroundGeneric must be set before
        /// getNewCarPositions, which reads its position.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // Requires at least two entries in ActiveControllers: index 0 drives player one and
            // index 1 drives player two.
            controllingPlayer = ScreenManager.ActiveControllers[0];
            subordinatePlayer = ScreenManager.ActiveControllers[1];

            ScreenManager.TellAFriendThisMessage = "Reached the final car chase sequence in Kapture. Wish us luck :) Hope to capture Ozhaka alive this time.";           

            explosion = new ExplosionParticleSystemForIntro(ScreenManager.Game, 1);
            ScreenManager.Game.Components.Add(explosion);

            smoke = new ExplosionSmokeParticleSystem(ScreenManager.Game, 2);
            ScreenManager.Game.Components.Add(smoke);

            BustedLogo = new Sprite();
            MissionAccomplishedLogo = new Sprite();
            MissionCompleteLogo = new Sprite();
            Helicopter = new Sprite();
            ChaseBackground1 = new Sprite();
            ChaseBackground1.Scale = 1.0f;
            ChaseBackground2 = new Sprite();
            ChaseBackground2.Scale = 1.0f;
            Rocket = new Sprite();            
            vp = ScreenManager.GraphicsDevice.Viewport;
            currentGameState = GameState.CarChase;
            // Resets the game clock's elapsed time so the long load is not treated as one huge
            // frame.
            ScreenManager.Game.ResetElapsedTime();
            spriteBatch = ScreenManager.SpriteBatch;
            Scroll_MinThreshold = vp.TitleSafeArea.X; 
            ChaseBackground1.LoadContent(content, "CarchaseBackground");
            ChaseBackground1.Position = new Vector2(0, 0);
            Agent1sCar = new Sprite();
            Agent1sCar.LoadContent(content, "RaceCar");
            // The three cars start stacked 100 px apart in the title-safe area, at Top+50, Top+150
            // and Top+250.
            Agent1sCar.Position = new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Top + 50);
            Agent1sCar.Scale = 1.0f;
            Agent1sCar.Origin = new Vector2(0, Agent1sCar.mSpriteTexture.Height / 2);
            Agent2sCar = new Sprite();
            Agent2sCar.LoadContent(content, "Agent2Car");
            Agent2sCar.Position = new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Top + 150);
            Agent2sCar.Scale = 1.0f;
            Agent2sCar.Origin = new Vector2(0, Agent2sCar.mSpriteTexture.Height / 2);
            EnemyCar = new Sprite();
            EnemyCar.LoadContent(content, "OzCar");
            EnemyCar.Position = new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Top + 250);
            EnemyCar.Scale = 1.0f;
            EnemyCar.Origin = new Vector2(0, EnemyCar.mSpriteTexture.Height / 2);

            MedalSheet = new Sprite();            
            MedalSheet.Scale = 1.0f;
            MedalSheet.LoadContent(content, "AwardedMedals");
            // Centred with integer division. A 1280x720 viewport and a 700x540 sheet give (290,
            // 90).
            MedalSheet.Position = new Vector2((vp.Width - MedalSheet.mSpriteTexture.Width) / 2, (vp.Height - MedalSheet.mSpriteTexture.Height) / 2);

            LockedMedals = new Sprite();
            LockedMedals.Scale = 1.0f;
            LockedMedals.LoadContent(content, "LockedMedals");            

            BustedLogo.LoadContent(content, "Busted");
            BustedLogo.Position = new Vector2((vp.Width - BustedLogo.mSpriteTexture.Width) / 2, (vp.Height - BustedLogo.mSpriteTexture.Height) / 2);
            BustedLogo.Scale = 1.3f;

            MissionAccomplishedLogo.LoadContent(content, "MissionAccomplishedLogo");
            MissionAccomplishedLogo.Position = new Vector2((vp.Width - MissionAccomplishedLogo.mSpriteTexture.Width) / 2, (vp.Height - MissionAccomplishedLogo.mSpriteTexture.Height) / 2);
            MissionAccomplishedLogo.Scale = 1.0f;

            MissionCompleteLogo.LoadContent(content, "MissionCompleteLogo");
            MissionCompleteLogo.Position = new Vector2((vp.Width - MissionCompleteLogo.mSpriteTexture.Width) / 2, (vp.Height - MissionCompleteLogo.mSpriteTexture.Height) / 2);
            MissionCompleteLogo.Scale = 1.0f;

            Helicopter.LoadContent(content, "Helicopter");
            // The helicopter and helipad are placed at fixed offsets on the first background, so
            // they scroll with it.
            Helicopter.Position = ChaseBackground1.Position + new Vector2(2923, 320);//as per background image
            Helicopter.Scale = 1.0f;
            Rocket.LoadContent(content, "Firepower");
            Rocket.Scale = 0.3f;
            Rocket.Visible = true;
            ControllerButtons = new Sprite();
            ControllerButtons.Scale = 1.0f;
            ControllerButtons.LoadContent(content, "ControllerButtons4");
            Odometer = new Sprite();
            Odometer.Scale = 1.0f;
            Odometer.LoadContent(content, "Odometer");
            Odometer.Position = new Vector2(vp.TitleSafeArea.Right - Odometer.mSpriteTexture.Width, vp.TitleSafeArea.Bottom - Odometer.mSpriteTexture.Height);
            OdometerPointer = new Sprite();
            OdometerPointer.Scale = 1.0f;
            OdometerPointer.LoadContent(content, "OdometerPointer");
            // The pointer's origin is its own bottom-right corner, pinned to the dial's bottom
            // centre. Rotating the pointer therefore sweeps it around that point.
            OdometerPointer.Position = new Vector2(Odometer.Position.X + Odometer.mSpriteTexture.Width / 2, Odometer.Position.Y + Odometer.mSpriteTexture.Height);
            OdometerPointer.Origin = new Vector2(OdometerPointer.mSpriteTexture.Width, OdometerPointer.mSpriteTexture.Height);
            Helipad = new Sprite();
            Helipad.LoadContent(content, "Helipad");
            Helipad.Position = ChaseBackground1.Position + new Vector2(2940, 330);//as per background image
            Helipad.Scale = 1.0f;
            RoadNetwork = new Sprite();
            RoadNetwork.Scale = 1.0f;
            RoadNetwork.LoadContent(content, "RoadTexture");
            RoadNetwork.Position = new Vector2(0, 0);
            ChapterName = new Sprite();
            ChapterName.Scale = 1.0f;
            ChapterName.LoadContent(content, "ChapterNames");
            // Centred horizontally, and vertically as a 100 px tall strip, which matches the 100
            // px high source rectangle Draw cuts from this sheet.
            ChapterName.Position = new Vector2((vp.Width - ChapterName.mSpriteTexture.Width) / 2, (vp.Height - 100) / 2);
            ChaseBackground2.LoadContent(content, "OceanFreedom");
            // Placed so it begins 11 px before the first background's right edge, so the two
            // overlap rather than leave a gap.
            ChaseBackground2.Position = new Vector2(ChaseBackground1.Position.X + ChaseBackground1.mSpriteTexture.Width - 11, 0);
            smokeTexture = content.Load<Texture2D>("SmokeForRocket");

            // Pixel copies for the contact tests. These must be taken after the textures load and
            // sized exactly width * height for GetData.
            car1TextureData = new Color[Agent1sCar.mSpriteTexture.Width * Agent1sCar.mSpriteTexture.Height];
            Agent1sCar.mSpriteTexture.GetData(car1TextureData);
            car1TextureOrigin = new Vector2(Agent1sCar.mSpriteTexture.Width / 2, Agent1sCar.mSpriteTexture.Height / 2);
            car2TextureData = new Color[Agent2sCar.mSpriteTexture.Width * Agent2sCar.mSpriteTexture.Height];
            Agent2sCar.mSpriteTexture.GetData(car2TextureData);
            car2TextureOrigin = new Vector2(Agent2sCar.mSpriteTexture.Width / 2, Agent2sCar.mSpriteTexture.Height / 2);
            enemycarTextureData = new Color[EnemyCar.mSpriteTexture.Width * EnemyCar.mSpriteTexture.Height];
            EnemyCar.mSpriteTexture.GetData(enemycarTextureData);          
            roadTextureData = new Color[RoadNetwork.mSpriteTexture.Width * RoadNetwork.mSpriteTexture.Height];
            RoadNetwork.mSpriteTexture.GetData(roadTextureData);     

            // Waypoint offsets start out relative to the first background.
            ChaseBackgroundGeneric = ChaseBackground1;
            fillCarPositions();
            getNewCarPositions();

            RocketLogo = new Sprite();
            RocketLogo.Scale = 1.0f;
            RocketLogo.LoadContent(content, "Missile");
            RocketLogo.Position = new Vector2(vp.TitleSafeArea.Left + 10, vp.TitleSafeArea.Top);

            // Easy and any other level keep the default 1.35.
            if (ScreenManager.MissionLevel.Equals(ScreenManager.MissionLevels.Medium))
                OzCarSpeedCounter = 1.40f;
            else if (ScreenManager.MissionLevel.Equals(ScreenManager.MissionLevels.Hard))
                OzCarSpeedCounter = 1.45f;        

            #region Avatar_Gamepady
            celebrateAnimation = new AvatarAnimation(AvatarAnimationPreset.Celebrate);
            clapAnimation = new AvatarAnimation(AvatarAnimationPreset.Clap);
            angryAnimation = new AvatarAnimation(AvatarAnimationPreset.MaleAngry);


            // Fills each bone list to BoneCount so the OverAndOut branch can assign entries by
            // index.
            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
            {
                finalBoneTransforms.Add(Matrix.Identity);
            }

            // Shifts avatar one 0.8 left and 0.8 down, turns it 180 degrees about Y to face the
            // camera and tilts it -30 degrees about X. world2 is the same without the X shift, so
            // the two avatars stand 0.8 apart.
            world = Matrix.CreateTranslation(new Vector3(-0.8f, -0.8f, 0)) * Matrix.CreateRotationY(MathHelper.Pi) *
            Matrix.CreateRotationX(MathHelper.ToRadians(-30));

            projection =
            Matrix.CreatePerspectiveFieldOfView(
            MathHelper.PiOver4, vp.AspectRatio, 0.01f, 200);

            // Camera sits 6 units out on +Z looking at (0, 1, 0). The view then applies 0 degrees
            // of yaw and a 30 degree arc before the look-at.
            Matrix cameraLookAtMatrix = Matrix.CreateLookAt(new Vector3(0.0f, 0.0f, CameraDefaultDistance), new Vector3(0.0f, 1.0f, 0.0f), Vector3.Up);

            view = Matrix.CreateRotationY(MathHelper.ToRadians(CameraDefaultRotation)) * Matrix.CreateRotationX(MathHelper.ToRadians(CameraDefaultArc)) * cameraLookAtMatrix;



            celebrateAnimation2 = new AvatarAnimation(AvatarAnimationPreset.Celebrate);
            clapAnimation2 = new AvatarAnimation(AvatarAnimationPreset.Clap);
            angryAnimation2 = new AvatarAnimation(AvatarAnimationPreset.MaleAngry);

            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
            {
                finalBoneTransforms2.Add(Matrix.Identity);
            }

            world2 = Matrix.CreateTranslation(new Vector3(0, -0.8f, 0)) * Matrix.CreateRotationY(MathHelper.Pi) *
            Matrix.CreateRotationX(MathHelper.ToRadians(-30));

            #endregion

            AudioManager.PlayMusic(ScreenManager, "Climax");

            // Sets rich presence for every signed-in gamer when the chase starts. Later status
            // changes overwrite the mode.
            foreach(SignedInGamer S in Gamer.SignedInGamers)
            {
                S.Presence.PresenceMode = GamerPresenceMode.Stage;
                S.Presence.PresenceValue = 7;
            }
        }

        /// <summary>
        /// Called each OverAndOut frame while avatarRenderer is null. If the gamer is signed out or
        /// the avatar is invalid, nothing is created and the next frame tries again.
        /// </summary>
        private void TryToLoadPlayer1Avatar()
        {
            if (Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]] != null)
            {
                avatarDescription = Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]].Avatar;

                if (avatarDescription.IsValid)
                {
                    avatarRenderer = new AvatarRenderer(avatarDescription);
                    
                        avatarRenderer.World = world;
                        avatarRenderer.View = view;
                        avatarRenderer.Projection = projection;

                        // The only place customExpression is created. Draw passes it to both
                        // renderers, so player two's avatar shares player one's expression.
                        customExpression = new AvatarExpression();
                        customExpression.LeftEye = AvatarEye.Neutral;
                        customExpression.RightEye = AvatarEye.Neutral;
                    
                }
            }
        }

        /// <summary>
        /// Same retry pattern as player one, using world2. It does not create an expression.
        /// </summary>
        private void TryToLoadPlayer2Avatar()
        {
            if (Gamer.SignedInGamers[ScreenManager.ActiveControllers[1]] != null)
            {
                avatarDescription2 = Gamer.SignedInGamers[ScreenManager.ActiveControllers[1]].Avatar;

                if (avatarDescription2.IsValid)
                {
                    avatarRenderer2 = new AvatarRenderer(avatarDescription2);
                   
                        avatarRenderer2.World = world2;
                        avatarRenderer2.View = view;
                        avatarRenderer2.Projection = projection;
                    
                }
            }
        }
        
        /// <summary>
        /// Removes the particle components before unloading the content they were built from.
        /// </summary>
        public override void UnloadContent()
        {            
            removeParticleSystemComponents();
            content.Unload();
        }
       
        /// <summary>
        /// Order of work per active frame: bail out for end-of-game, sign-out or disconnect; scroll
        /// using last frame's displacement; steer; test road contact and move each car; test enemy
        /// contact; run the rocket; advance the enemy; store input for edge detection.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // While another screen has focus, only the pad states are kept in sync, so no game
            // logic runs.
            if (!IsActive)
            {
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
                newKeyBoardState = Keyboard.GetState();
                player1GamePadState = GamePad.GetState(controllingPlayer);
                player2GamePadState = GamePad.GetState(subordinatePlayer);

                // With the counter at 10 after a reset, rumble stops on the tenth active frame
                // after it started.
                if (isControllerVibrating)
                {
                    vibrationCounter--;
                    if (vibrationCounter.Equals(0))
                        resetControllerVibration();
                }                
               
    #region Code_for_gameOver_+_avatar_expression_+_button_detects              

                // After the chase ends, X on either pad (or the X key) opens the medal screen and
                // B (or the B key) leaves to the main menu. A press counts only on the frame it
                // goes down.
                if (currentGameState == GameState.OverAndOut)
                {
                    if (player1GamePadState.IsButtonDown(Buttons.X) && player1PreviousGamePadState.IsButtonUp(Buttons.X)
                        || (player2GamePadState.IsButtonDown(Buttons.X) && player2PreviousGamePadState.IsButtonUp(Buttons.X))                        
                        || (newKeyBoardState.IsKeyDown(Keys.X) && previousKeyboardState.IsKeyUp(Keys.X)))
                    {
                        showAwardedMedalsScreen();
                    }
                    else if (player1GamePadState.IsButtonDown(Buttons.B) && player1PreviousGamePadState.IsButtonUp(Buttons.B)
                        || (player2GamePadState.IsButtonDown(Buttons.B) && player2PreviousGamePadState.IsButtonUp(Buttons.B))                        
                        || (newKeyBoardState.IsKeyDown(Keys.B) && previousKeyboardState.IsKeyUp(Keys.B)))
                    {
                        moveToMenuScreen();
                    }

                    // Stored here because this branch returns before the storing at the end of
                    // Update.
                    previousKeyboardState = newKeyBoardState;
                    player1PreviousGamePadState = player1GamePadState;
                    player2PreviousGamePadState = player2GamePadState;

#region Avatar_Gamepad
                    // Each avatar plays a looped animation chosen by the outcome: celebrate on
                    // capture, clap on a blast and angry on escape. When under 300000 ticks (30
                    // ms) remain, the field is replaced by a Stand5 animation, which then plays
                    // and is itself replaced near its end.
                    if (avatarRenderer == null)
                        TryToLoadPlayer1Avatar();
                    else if (avatarRenderer.IsLoaded)
                    {
                        if (OzakasStatus.Equals(EnemyStatus.Captured))
                        {
                            celebrateAnimation.Update(gameTime.ElapsedGameTime, true);
                            if (celebrateAnimation.Length.Ticks - celebrateAnimation.CurrentPosition.Ticks < 300000)
                                celebrateAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand5);
                            // Copies the posed bones into the list Draw hands to the renderer.
                            for (int i = 0; i < finalBoneTransforms.Count; i++)
                                finalBoneTransforms[i] = celebrateAnimation.BoneTransforms[i];
                        }
                        else if (OzakasStatus.Equals(EnemyStatus.Blasted))
                        {
                            clapAnimation.Update(gameTime.ElapsedGameTime, true);
                            if (clapAnimation.Length.Ticks - clapAnimation.CurrentPosition.Ticks < 300000)
                                clapAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand5);
                            for (int i = 0; i < finalBoneTransforms.Count; i++)
                                finalBoneTransforms[i] = clapAnimation.BoneTransforms[i];
                        }
                        else if (OzakasStatus.Equals(EnemyStatus.Freedom))
                        {
                            angryAnimation.Update(gameTime.ElapsedGameTime, true);
                            if (angryAnimation.Length.Ticks - angryAnimation.CurrentPosition.Ticks < 300000)
                                angryAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand5);
                            for (int i = 0; i < finalBoneTransforms.Count; i++)
                                finalBoneTransforms[i] = angryAnimation.BoneTransforms[i];
                        }
                    }

                    // Returning here skips only player two's animation, which the return at the
                    // end of this branch would skip anyway.
                    if (avatarRenderer2 == null)
                    {
                        TryToLoadPlayer2Avatar();
                        return;
                    }

                    if (avatarRenderer2.IsLoaded)
                    {
                        if (OzakasStatus.Equals(EnemyStatus.Captured))
                        {
                            celebrateAnimation2.Update(gameTime.ElapsedGameTime, true);
                            if (celebrateAnimation2.Length.Ticks - celebrateAnimation2.CurrentPosition.Ticks < 300000)
                                celebrateAnimation2 = new AvatarAnimation(AvatarAnimationPreset.Stand5);
                            for (int i = 0; i < finalBoneTransforms2.Count; i++)
                                finalBoneTransforms2[i] = celebrateAnimation2.BoneTransforms[i];                            
                        }
                        else if (OzakasStatus.Equals(EnemyStatus.Blasted))
                        {
                            clapAnimation2.Update(gameTime.ElapsedGameTime, true);
                            if (clapAnimation2.Length.Ticks - clapAnimation2.CurrentPosition.Ticks < 300000)
                                clapAnimation2 = new AvatarAnimation(AvatarAnimationPreset.Stand5);
                            for (int i = 0; i < finalBoneTransforms2.Count; i++)
                                finalBoneTransforms2[i] = clapAnimation2.BoneTransforms[i];
                        }
                        else if (OzakasStatus.Equals(EnemyStatus.Freedom))
                        {
                            angryAnimation2.Update(gameTime.ElapsedGameTime, true);
                            if (angryAnimation2.Length.Ticks - angryAnimation2.CurrentPosition.Ticks < 300000)
                                angryAnimation2 = new AvatarAnimation(AvatarAnimationPreset.Stand5);
                            for (int i = 0; i < finalBoneTransforms2.Count; i++)
                                finalBoneTransforms2[i] = angryAnimation2.BoneTransforms[i];
                        }

                    }
#endregion
                    return; //looks like nothing to do when already game over
                }
    #endregion
    
                // If either player signs out, rumble, particles and music are stopped and the game
                // goes straight back to the main menu with the sign-out flag set.
                if (Gamer.SignedInGamers[ScreenManager.ActiveControllers[0]] == null ||
                    Gamer.SignedInGamers[ScreenManager.ActiveControllers[1]] == null)
                {
                    resetControllerVibration();
                    removeParticleSystemComponents();
                    ScreenManager.ThrownoutBecauseOfSignOut = true;
                    AudioManager.ClimaxMusic.Pause();
                    LoadingScreen.Load(ScreenManager, false, new MainMenu());
                    return;
                }
                
                // If either pad disconnects, the game pauses with the disconnect flag set instead
                // of continuing with one player.
                if (!player1GamePadState.IsConnected || !player2GamePadState.IsConnected)
                {
                    isGamePaused = true;
                    resetControllerVibration();
                    ScreenManager.ThrownoutBecauseOfControllerDisconnect = true;
                    ScreenManager.AddScreen(new PauseMenu());
                    return;
                }
                
                // Zero means not yet captured, so the entry time is taken on the first frame that
                // gets this far, in whole seconds.
                if (entryTime.Equals(0))
                {
                    entryTime = (int)gameTime.TotalGameTime.TotalSeconds;

                }

                // Entry at 10 s hides the chapter name from 13 s on, because the difference must
                // exceed holdMe (2).
                elapsedSeconds2 = (int)gameTime.TotalGameTime.TotalSeconds;
                if (elapsedSeconds2 - entryTime > holdMe)
                    timeToRemoveChapterName = true;

                // This scroll check uses positionVector from the previous frame, since the cars
                // have not moved yet this frame.
                if ((Agent1sCar.Position.X >= SCROLL_STARTPOSITION_X && player1GamePadState.IsButtonDown(Buttons.RightTrigger))
                    || (Agent2sCar.Position.X >= SCROLL_STARTPOSITION_X && player2GamePadState.IsButtonDown(Buttons.RightTrigger)))
                {
                    if (positionVector.X > 0 && (!currentGameState.Equals(GameState.Agent1StoppedChase) || !currentGameState.Equals(GameState.Agent2StoppedChase)))
                    {
                        // The car further right leads. The other car must still be right of
                        // Scroll_MinThreshold, and on a tie player one counts as the leader.
                        if ((Agent1sCar.Position.X >= Agent2sCar.Position.X && Agent2sCar.Position.X > Scroll_MinThreshold) ||
                            (Agent2sCar.Position.X > Agent1sCar.Position.X && Agent1sCar.Position.X > Scroll_MinThreshold))
                        {
                            // Every world object shifts by the same X so the leading car stays on
                            // screen as the world moves past. The rocket and smoke points are not
                            // shifted and stay in screen coordinates.
                            RoadNetwork.Position -= new Vector2(positionVector.X, 0);
                            ChaseBackground1.Position -= new Vector2(positionVector.X, 0);
                            ChaseBackground2.Position -= new Vector2(positionVector.X, 0);
                            Agent1sCar.Position -= new Vector2(positionVector.X, 0);
                            Agent2sCar.Position -= new Vector2(positionVector.X, 0);
                            EnemyCar.Position -= new Vector2(positionVector.X, 0);
                            Helicopter.Position -= new Vector2(positionVector.X, 0);
                            Helipad.Position -= new Vector2(positionVector.X, 0);
                            // The target is shifted only while it is still a real waypoint. After
                            // the list empties, the enemy stops using it.
                            if (!OzakaReachedHelipad)
                                carMoveToPosition -= new Vector2(positionVector.X, 0);
                        }
                    }
                }

                // Once the first background is entirely off the left edge, later waypoint offsets
                // are measured from the second background.
                if (ChaseBackground1.Position.X <= -ChaseBackground1.mSpriteTexture.Width)
                    ChaseBackgroundGeneric = ChaseBackground2;

                
                EnemyCar.Update(gameTime, Vector2.Zero, Vector2.Zero);
                // Player one also steers with the arrow keys. One degree per frame means a 90
                // degree turn takes 90 frames, and steering restarts the gear counter.
                if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickRight) || newKeyBoardState.IsKeyDown(Keys.Right))//move right               
                {
                    accelerationLevel1 = 0;
                    rotationFactor1 = MathHelper.ToRadians(1.0f);
                    Agent1sCar.Rotation += rotationFactor1;
                }
                else if (player1GamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) || newKeyBoardState.IsKeyDown(Keys.Left)) //move left 
                {
                    accelerationLevel1 = 0;
                    rotationFactor1 = -MathHelper.ToRadians(1.0f);
                    Agent1sCar.Rotation += rotationFactor1;
                }

                // Player two steers with the gamepad only.
                if (player2GamePadState.IsButtonDown(Buttons.LeftThumbstickRight)) //move right
                {
                    accelerationLevel2 = 0;
                    rotationFactor2 = MathHelper.ToRadians(1.0f);
                    Agent2sCar.Rotation += rotationFactor2;
                }
                else if (player2GamePadState.IsButtonDown(Buttons.LeftThumbstickLeft)) //move left 
                {
                    accelerationLevel2 = 0;
                    rotationFactor2 = -MathHelper.ToRadians(1.0f);
                    Agent2sCar.Rotation += rotationFactor2;
                }

                // Each car transform maps a texture pixel to the screen in the same way Draw does:
                // subtract the origin, rotate, then translate. The enemy rotates about its
                // top-left corner to match its draw call, and the road only translates.
                Matrix RoadTransform = Matrix.CreateTranslation(new Vector3(RoadNetwork.Position, 0f));
                Matrix car1Transform =
                    Matrix.CreateTranslation(new Vector3(-car1TextureOrigin, 0)) *
                        Matrix.CreateRotationZ(Agent1sCar.Rotation) *
                            Matrix.CreateTranslation(new Vector3(Agent1sCar.Position, 0f));
                Matrix car2Transform =
                    Matrix.CreateTranslation(new Vector3(-car2TextureOrigin, 0)) *
                        Matrix.CreateRotationZ(Agent2sCar.Rotation) *
                            Matrix.CreateTranslation(new Vector3(Agent2sCar.Position, 0f));
                Matrix enemyCarTransform =
                    Matrix.CreateRotationZ(carAngle) *
                        Matrix.CreateTranslation(new Vector3(EnemyCar.Position, 0f));

                // Contact is tested with this frame's rotation but before this frame's movement.
                car1inContactWithRoad = false;
                if (HelperClass.IntersectPixels(car1Transform, Agent1sCar.mSpriteTexture.Width,
                                        Agent1sCar.mSpriteTexture.Height, car1TextureData,
                                        RoadTransform, RoadNetwork.mSpriteTexture.Width,
                                        RoadNetwork.mSpriteTexture.Height, roadTextureData))
                    car1inContactWithRoad = true;

                // Accelerates only while the car is at least 20 px left of the second background's
                // left edge, which caps how far right a car can drive.
                positionVector1 = new Vector2(0, 0);
                if (player1GamePadState.IsButtonDown(Buttons.RightTrigger) && Agent1sCar.Position.X < ChaseBackground2.Position.X - 20) //move up 
                {
                    // Pressing the accelerator while reversing snaps the speed back to 0.1 and
                    // restarts the gear thresholds at 5.
                    if (currentCar1Speed < 0)
                    {
                        currentCar1Speed = 0.1f;
                        gear1Change = 5;
                    }
                    // On the road with a held trigger, starting at 0.1 with threshold 5: the 6th
                    // frame gives 0.4 and threshold 15, 16 more give 0.7 and 25, and 26 more give
                    // 1.0 and 35. After that each step takes 36 frames.
                    if (car1inContactWithRoad)
                    {
                        accelerationLevel1++;
                        if (accelerationLevel1 > gear1Change)
                        {
                            if (currentCar1Speed < topCarSpeed)
                            {
                                currentCar1Speed += 0.3f;
                                if (gear1Change < 30)
                                    gear1Change += 10;
                            }
                            accelerationLevel1 = 0;
                        }
                    }
                    else                        
                        if (currentCar1Speed > 1.1f)                        
                            currentCar1Speed-=0.01f;                        
                        else                        
                            currentCar1Speed = 0.5f;                        

                    ScrollSpeed = new Vector2(currentCar1Speed, currentCar1Speed);
                    ScrollDirection1 = new Vector2((float)Math.Cos(Agent1sCar.Rotation), (float)Math.Sin(Agent1sCar.Rotation));
                    positionVector1 = ScrollDirection1 * ScrollSpeed;
                    // After touching the enemy while it is in flight, this car keeps its speed but
                    // no longer moves forward under the trigger or while coasting.
                    if (!currentGameState.Equals(GameState.Agent1StoppedChase))
                    {
                        Agent1sCar.Position += positionVector1;
                        Agent1sCar.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    }
                }
                else if (player1GamePadState.IsButtonDown(Buttons.LeftTrigger) || newKeyBoardState.IsKeyDown(Keys.Down))//move backwards 
                {
                    // Braking above the resting speed removes 0.05 per frame and keeps moving
                    // forward.
                    if (currentCar1Speed > 0.1f)
                    {
                        currentCar1Speed-=0.05f;
                        ScrollSpeed = new Vector2(currentCar1Speed, currentCar1Speed);
                        ScrollDirection1 = new Vector2((float)Math.Cos(Agent1sCar.Rotation), (float)Math.Sin(Agent1sCar.Rotation));
                        positionVector1 = ScrollDirection1 * ScrollSpeed;
                        Agent1sCar.Position += positionVector1;
                        Agent1sCar.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    }
                    else
                    {
                        // At or below resting speed the car reverses, losing 0.05 per frame until
                        // the speed reaches about -0.5, and then holds there.
                        if (currentCar1Speed > -0.5f)
                            currentCar1Speed-=0.05f;

                        ScrollSpeed = new Vector2(currentCar1Speed, currentCar1Speed);
                        ScrollDirection1 = new Vector2((float)Math.Cos(Agent1sCar.Rotation), (float)Math.Sin(Agent1sCar.Rotation));
                        positionVector1 = ScrollDirection1 * ScrollSpeed;
                        Agent1sCar.Position += positionVector1;
                        Agent1sCar.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    }
                }
                else if(car1inContactWithRoad)//still decelerate if car is on the road
                {
                    if (currentCar1Speed > 0.1f)
                        currentCar1Speed = Math.Max(0.1f, currentCar1Speed - 0.005f);
                    else if (currentCar1Speed < 0.1f)
                        currentCar1Speed = Math.Min(0.1f, currentCar1Speed + 0.005f);

                    // Exact comparison works because Math.Max and Math.Min return the literal 0.1f
                    // once the speed reaches it, and at that speed the car stands still.
                    if (currentCar1Speed != 0.1f)
                    {
                        ScrollSpeed = new Vector2(currentCar1Speed, currentCar1Speed);
                        ScrollDirection1 = new Vector2((float)Math.Cos(Agent1sCar.Rotation), (float)Math.Sin(Agent1sCar.Rotation));
                        positionVector1 = ScrollDirection1 * ScrollSpeed;
                        if (!currentGameState.Equals(GameState.Agent1StoppedChase))
                        {
                            Agent1sCar.Position += positionVector1;
                            Agent1sCar.Update(gameTime, Vector2.Zero, Vector2.Zero);
                        }
                    }
                }

                // Player two uses the same contact, acceleration, braking and coasting rules as
                // player one, with its own speed, gear threshold and state.
                car2inContactWithRoad = false;
                if (HelperClass.IntersectPixels(car2Transform, Agent2sCar.mSpriteTexture.Width,
                                        Agent2sCar.mSpriteTexture.Height, car2TextureData,
                                        RoadTransform, RoadNetwork.mSpriteTexture.Width,
                                        RoadNetwork.mSpriteTexture.Height, roadTextureData))
                    car2inContactWithRoad = true;

                positionVector2 = new Vector2(0, 0);
                if (player2GamePadState.IsButtonDown(Buttons.RightTrigger) && Agent2sCar.Position.X < ChaseBackground2.Position.X - 20) //move up 
                {
                    if (currentCar2Speed < 0)
                    {
                        currentCar2Speed = 0.1f;
                        gear2Change = 5;
                    }

                    if (car2inContactWithRoad)
                    {
                        accelerationLevel2++;
                        if (accelerationLevel2 > gear2Change)
                        {
                            if (currentCar2Speed < topCarSpeed)
                            {
                                currentCar2Speed += 0.3f;
                                if (gear2Change < 30)
                                    gear2Change += 10;
                            }
                            accelerationLevel2 = 0;
                        }

                    }
                    else                        
                        if (currentCar2Speed > 1.1f)                                             
                            currentCar2Speed-=0.01f;                         
                        else                        
                            currentCar2Speed = 0.5f;                        

                    ScrollSpeed = new Vector2(currentCar2Speed, currentCar2Speed);
                    ScrollDirection2 = new Vector2((float)Math.Cos(Agent2sCar.Rotation), (float)Math.Sin(Agent2sCar.Rotation));
                    positionVector2 = ScrollDirection2 * ScrollSpeed;
                    if (!currentGameState.Equals(GameState.Agent2StoppedChase))
                    {
                        Agent2sCar.Position += positionVector2;
                        Agent2sCar.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    }
                }
                else if (player2GamePadState.IsButtonDown(Buttons.LeftTrigger) || newKeyBoardState.IsKeyDown(Keys.Down))//move backwards 
                {
                    if (currentCar2Speed > 0.1f)
                    {
                        currentCar2Speed-=0.05f;
                        ScrollSpeed = new Vector2(currentCar2Speed, currentCar2Speed);
                        ScrollDirection2 = new Vector2((float)Math.Cos(Agent2sCar.Rotation), (float)Math.Sin(Agent2sCar.Rotation));
                        positionVector2 = ScrollDirection2 * ScrollSpeed;
                        Agent2sCar.Position += positionVector2;
                        Agent2sCar.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    }
                    else
                    {
                        if (currentCar2Speed > -0.5f)
                            currentCar2Speed-=0.05f;

                        ScrollSpeed = new Vector2(currentCar2Speed, currentCar2Speed);
                        ScrollDirection2 = new Vector2((float)Math.Cos(Agent2sCar.Rotation), (float)Math.Sin(Agent2sCar.Rotation));
                        positionVector2 = ScrollDirection2 * ScrollSpeed;
                        Agent2sCar.Position += positionVector2;
                        Agent2sCar.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    }
                }
                else if (car2inContactWithRoad)
                {
                    if (currentCar2Speed > 0.1f)
                        currentCar2Speed = Math.Max(0.1f, currentCar2Speed - 0.005f);
                    else if (currentCar2Speed < 0.1f)
                        currentCar2Speed = Math.Min(0.1f, currentCar2Speed + 0.005f);
                    if (currentCar2Speed != 0.1f)
                    {
                        ScrollSpeed = new Vector2(currentCar2Speed, currentCar2Speed);
                        ScrollDirection2 = new Vector2((float)Math.Cos(Agent2sCar.Rotation), (float)Math.Sin(Agent2sCar.Rotation));
                        positionVector2 = ScrollDirection2 * ScrollSpeed;
                        if (!currentGameState.Equals(GameState.Agent2StoppedChase))
                        {
                            Agent2sCar.Position += positionVector2;
                            Agent2sCar.Update(gameTime, Vector2.Zero, Vector2.Zero);
                        }
                    }
                }

                // Keeps the displacement that moved further right. If both cars moved left, the X
                // is not positive and next frame's scroll check will not scroll.
                positionVector = positionVector1.X > positionVector2.X ? positionVector1 : positionVector2;
                // Player one's contact is tested first. Player two's is tested only when player
                // one is not touching the enemy.
                if (HelperClass.IntersectPixels(car1Transform, Agent1sCar.mSpriteTexture.Width,
                                                Agent1sCar.mSpriteTexture.Height, car1TextureData,
                                                enemyCarTransform, EnemyCar.mSpriteTexture.Width,
                                                EnemyCar.mSpriteTexture.Height, enemycarTextureData))
                {
                    // Rumble starts only on the first frame of contact, because the state is
                    // Agent1StoppedChase from then on.
                    if (ScreenManager.SessionParameters.gameVibrationEnabled && !currentGameState.Equals(GameState.Agent1StoppedChase))
                    {
                        isControllerVibrating = true;
                        GamePad.SetVibration(controllingPlayer, 2, 2);
                    }

                    currentGameState = GameState.Agent1StoppedChase;
                    // Touching the enemy captures it unless it is already in flight. In flight,
                    // the car simply becomes stopped and the chase goes on.
                    if (!OzakasStatus.Equals(EnemyStatus.Inflight))
                    {
                        currentGameState = GameState.OverAndOut;
                        OzakasStatus = EnemyStatus.Captured;

                        foreach(SignedInGamer S in Gamer.SignedInGamers)
                            S.Presence.PresenceMode = GamerPresenceMode.WaitingForPlayers;

                        inClimaxScene = false;
                        AudioManager.ClimaxMusic.Pause();
                        AudioManager.PlaySound(ScreenManager, "Applause");
                        // The medal is not awarded on Easy.
                        if (!ScreenManager.MissionLevel.Equals(ScreenManager.MissionLevels.Easy))
                            ScreenManager.LeaderMissionStats.Medal24_IRuleTheRoads = true;
                        ScreenManager.TellAFriendThisMessage =  "Yahooooo! Ozhaka has been captured. We rock this game!!!";
                    }
                }
                else if (HelperClass.IntersectPixels(car2Transform, Agent2sCar.mSpriteTexture.Width,
                                                Agent2sCar.mSpriteTexture.Height, car2TextureData,
                                                enemyCarTransform, EnemyCar.mSpriteTexture.Width,
                                                EnemyCar.mSpriteTexture.Height, enemycarTextureData))
                {
                    // Mirrors player one's contact handling, with player two's rumble and stopped
                    // state.
                    if (ScreenManager.SessionParameters.gameVibrationEnabled && !currentGameState.Equals(GameState.Agent2StoppedChase))
                    {
                        isControllerVibrating = true;
                        GamePad.SetVibration(subordinatePlayer, 2, 2);
                    }
                    currentGameState = GameState.Agent2StoppedChase;
                    if (!OzakasStatus.Equals(EnemyStatus.Inflight))
                    {
                        currentGameState = GameState.OverAndOut;
                        OzakasStatus = EnemyStatus.Captured;

                        foreach (SignedInGamer S in Gamer.SignedInGamers)
                            S.Presence.PresenceMode = GamerPresenceMode.WaitingForPlayers;

                        inClimaxScene = false;
                        AudioManager.ClimaxMusic.Pause();
                        AudioManager.PlaySound(ScreenManager, "Applause");
                        if (!ScreenManager.MissionLevel.Equals(ScreenManager.MissionLevels.Easy))
                            ScreenManager.LeaderMissionStats.Medal24_IRuleTheRoads = true;
                        ScreenManager.TellAFriendThisMessage = "Yahooooo! Ozhaka has been captured. We rock this game!!!";
                    }
                }

                if (inClimaxScene)
                {        
                    // This countdown runs before the ReachedHelipad branch below. That branch
                    // resets the counter to 20 each frame, so the logo stays steady while the
                    // helicopter waits and blinks only once it is in flight.
                    rocketShowCounter--;
                    if (rocketShowCounter <= 0)
                    {
                        showRocketLogo = (showRocketLogo.Equals(true) ? false : true);
                        rocketShowCounter = 20;
                    }
                    if (!rocketFired)
                    {
                        // Either player's A button, or the R key, fires one rocket from that
                        // player's car. Player one takes precedence if both press on the same
                        // frame.
                        if (player1GamePadState.IsButtonDown(Buttons.A) || newKeyBoardState.IsKeyDown(Keys.R))
                        {
                            rocketFired = true;
                            Rocket.Position = Agent1sCar.Position;
                        }
                        else if (player2GamePadState.IsButtonDown(Buttons.A) || newKeyBoardState.IsKeyDown(Keys.R))
                        {
                            rocketFired = true;
                            Rocket.Position = Agent2sCar.Position;
                        }
                    }
                    else
                    {                     
                        if (rocketFired && Rocket.Visible)
                        {
                            // The rocket flies 5 px per frame straight right, whatever the firing
                            // car's heading.
                            Rocket.Position.X += 5;
                            Rocket.Update(gameTime, Vector2.Zero, Vector2.Zero);
                            Helicopter.Update(gameTime, Vector2.Zero, Vector2.Zero);

                            // The hit test compares the bounding rectangles of the helicopter and
                            // the rocket, not their pixels.
                            if (Helicopter.Size.Intersects(Rocket.Size))
                            {
                                if (ScreenManager.SessionParameters.gameVibrationEnabled)
                                {
                                    isControllerVibrating = true;
                                    GamePad.SetVibration(controllingPlayer, 1, 1);
                                    GamePad.SetVibration(subordinatePlayer, 1, 1);
                                }
                                OzakasStatus = EnemyStatus.Blasted;
                                currentGameState = GameState.OverAndOut;
                                foreach (SignedInGamer S in Gamer.SignedInGamers)
                                    S.Presence.PresenceMode = GamerPresenceMode.VersusScore;

                                inClimaxScene = false;
                                AudioManager.ClimaxMusic.Pause();
                                AudioManager.PlaySound(ScreenManager, "Explosion");
                                AudioManager.PlaySound(ScreenManager, "Applause");
                                Rocket.Visible = false;

                                // The explosion is centred 25 px right and 10 px below the
                                // helicopter's top-left corner.
                                explosionPosition = Helicopter.Position + new Vector2(25, 10);
                                UpdateExplosions(explosionPosition);

                                ScreenManager.TellAFriendThisMessage = "We finished Kapture. Ozhaka has been shot down. Just missed capturing him alive. Maybe next time.";
                            }
                            // Once the rocket passes the right edge it is hidden, no more smoke is
                            // added, and rocketFired stays set, so no second shot is possible.
                            if (Rocket.Position.X >= vp.Width)
                                Rocket.Visible = false;

                            // Adds five smoke points per frame, each offset 0 to 9 px right and
                            // down from the rocket's position.
                            for (int i = 0; i < 5; i++)
                            {
                                Vector2 smokePosition = Rocket.Position;
                                smokePosition.X += randomizer.Next(10);
                                smokePosition.Y += randomizer.Next(10);
                                smokeList.Add(smokePosition);
                            }
                        }
                    }
                }

                // While running, the enemy turns its heading toward the current target with
                // HelperClass.TurnToFace using a factor of 0.025, then moves OzCarSpeedCounter
                // pixels along it. Within 15 px of the target it takes the next waypoint.
                if (OzakasStatus.Equals(EnemyStatus.OnTheRun))
                {
                    carAngle = HelperClass.TurnToFace(EnemyCar.Position,carMoveToPosition, carAngle, 0.025f);
                    Vector2 sDir = new Vector2((float)Math.Cos(carAngle), (float) Math.Sin(carAngle));
                    EnemyCar.Position += sDir * OzCarSpeedCounter;
                    EnemyCar.Update(gameTime, Vector2.Zero, Vector2.Zero);
                    if (Vector2.Distance(EnemyCar.Position, carMoveToPosition) <= 15)
                        getNewCarPositions();

                    // Seen on the same frame the last waypoint is consumed. The arrival time is
                    // recorded in whole seconds for the take-off delay.
                    if (OzakaReachedHelipad)
                    {
                        HelipadReachingTime = (int)gameTime.TotalGameTime.TotalSeconds;
                        OzakasStatus = EnemyStatus.ReachedHelipad;
                        resetControllerVibration();
                    }
                }
                else if (OzakasStatus.Equals(EnemyStatus.ReachedHelipad))
                {
                    // Repeated every frame while waiting, which keeps the rocket logo lit and the
                    // climax controls enabled.
                    inClimaxScene = true;
                    rocketShowCounter = 20;
                    showRocketLogo = true;                    
                    elapsedSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
                    if (elapsedSeconds - HelipadReachingTime > HelicopterStartUpTime)
                        OzakasStatus = EnemyStatus.Inflight;

                }
                else if (OzakasStatus.Equals(EnemyStatus.Inflight))
                {
                    // In flight the helicopter moves 1 px per frame right, on top of any
                    // scrolling. The enemy escapes once its left edge reaches the viewport width.
                    Helicopter.Position += new Vector2(1, 0);
                    if (Helicopter.Position.X >= vp.Width)
                    {
                        OzakasStatus = EnemyStatus.Freedom;
                        currentGameState = GameState.OverAndOut;

                        foreach (SignedInGamer S in Gamer.SignedInGamers)
                            S.Presence.PresenceMode = GamerPresenceMode.OnARoll;

                        inClimaxScene = false;
                        resetControllerVibration();
                        ScreenManager.TellAFriendThisMessage = "What the heck! Couldn't Kapture Ozhaka after coming this far. The devil escaped.";
                        AudioManager.ClimaxMusic.Pause();
                        AudioManager.PlaySound(ScreenManager, "Failed");
                    }
                }

                // Saved last, so the edge tests in the OverAndOut branch compare against this
                // frame's input.
                previousKeyboardState = newKeyBoardState;
                player1PreviousGamePadState = player1GamePadState;
                player2PreviousGamePadState = player2GamePadState;
            }  
        }

        /// <summary>
        /// Stops rumble on both pads and sets the counter to 10, which sets the length of the next
        /// rumble.
        /// </summary>
        private void resetControllerVibration()
        {
            GamePad.SetVibration(controllingPlayer, 0, 0);
            GamePad.SetVibration(subordinatePlayer, 0, 0);
            isControllerVibrating = false;
            vibrationCounter = 10;
        }
       
        /// <summary>
        /// Draw code goes here
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // Sprites are drawn in a single batch, so later calls appear on top: backgrounds,
            // helipad, rocket and smoke, cars, the dial, the helicopter, the result logo and then
            // the prompts.
            ScreenManager.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(); 
            ChaseBackground2.Draw(spriteBatch);
            ChaseBackground1.Draw(spriteBatch);
            Helipad.Draw(spriteBatch);                
            if (rocketFired)
            {
                if (Rocket.Visible)
                {
                    Rocket.Draw(spriteBatch);
                }
                foreach (Vector2 v in smokeList)
                {
                    // Draws every smoke point at 0.2 scale, pivoting at (40, 35) in the texture.
                    spriteBatch.Draw(smokeTexture, v, null, Color.White, 0, new Vector2(40, 35), 0.2f, SpriteEffects.None, 1);
                }
            }
            if (showRocketLogo)
            {
                RocketLogo.Draw(spriteBatch);
            }
             
            spriteBatch.Draw(Agent1sCar.mSpriteTexture, Agent1sCar.Position, null, Color.White, Agent1sCar.Rotation, car1TextureOrigin, 1.0f, SpriteEffects.None, 0);
            spriteBatch.Draw(Agent2sCar.mSpriteTexture, Agent2sCar.Position, null, Color.White, Agent2sCar.Rotation, car2TextureOrigin, 1.0f, SpriteEffects.None, 0);
            spriteBatch.Draw(EnemyCar.mSpriteTexture, EnemyCar.Position, null, Color.White, carAngle, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
            Odometer.Draw(spriteBatch);
            // Maps player one's speed to degrees, with 160 at topCarSpeed. A speed of 1.0 gives
            // about 72.7 degrees, reverse clamps to 0, and an overshoot to 2.4 gives about 174.5.
            float pointerAngle = 160 * currentCar1Speed/topCarSpeed;
            pointerAngle = MathHelper.Clamp(pointerAngle, 0, 180);
            spriteBatch.Draw(OdometerPointer.mSpriteTexture, OdometerPointer.Position, null, Color.White, MathHelper.ToRadians(pointerAngle), OdometerPointer.Origin, 1.0f, SpriteEffects.None, 0);

            if (!OzakasStatus.Equals(EnemyStatus.Blasted))
            {
                // The post-increment compares the old value, so the counter cycles 2, 3, 4, 5, 6,
                // 1. It equals 5 once every six Draw calls, which is when the wing frame flips.
                if (helicopterWingsSwitch++ > 5)
                    helicopterWingsSwitch = 1;
                if (helicopterWingsSwitch == 5)
                    helicopterFrame = helicopterFrame == 1 ? 0 : 1;
                // Cuts a 173x123 frame from the helicopter sheet, offset by helicopterFrame. The
                // helicopter is not drawn after it is blasted.
                spriteBatch.Draw(Helicopter.mSpriteTexture, Helicopter.Position, new Rectangle(helicopterFrame * 173, 0, 173, 123), Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);      
            }
            
            // Shows the outcome logo centred over the scene once the enemy has escaped, been
            // captured or been blasted.
            if (OzakasStatus.Equals(EnemyStatus.Freedom))
                BustedLogo.Draw(spriteBatch);
            else if (OzakasStatus.Equals(EnemyStatus.Captured))
                MissionAccomplishedLogo.Draw(spriteBatch);
            else if (OzakasStatus.Equals(EnemyStatus.Blasted))
                MissionCompleteLogo.Draw(spriteBatch);

            // The chapter name strip is cut from rows 701 to 800 of the sheet.
            if (!timeToRemoveChapterName)
                spriteBatch.Draw(ChapterName.mSpriteTexture, ChapterName.Position, new Rectangle(0, 701, 1000, 100), Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
            // Each prompt is a 288x54 strip cut from the controller-buttons sheet at a different
            // row and scaled by 0.65.
            if (inClimaxScene)
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 275, vp.TitleSafeArea.Bottom - 24), new Rectangle(0, 271, 288, 54), Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
            if (currentGameState.Equals(GameState.CarChase))
            {
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom-24),new Rectangle(0, 55, 288, 54), Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left + 130, vp.TitleSafeArea.Bottom - 28), new Rectangle(0, 0, 288, 54), Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);               
            }
            else if (currentGameState.Equals(GameState.OverAndOut))
            {
                // After the chase ends, each medal slot gets the locked overlay unless either
                // player's mission stats record that medal.
                MedalSheet.Draw(spriteBatch);
                if (!ScreenManager.LeaderMissionStats.Medal11_MOH && !ScreenManager.SubordinateMissionStats.Medal11_MOH)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal11_MOH, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal12_TotalWipeOut && !ScreenManager.SubordinateMissionStats.Medal12_TotalWipeOut)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal12_TotalWipeOut, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal13_FlyingBully && !ScreenManager.SubordinateMissionStats.Medal13_FlyingBully)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal13_FlyingBully, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal14_Terminator && !ScreenManager.SubordinateMissionStats.Medal14_Terminator)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal14_Terminator, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal21_Eliminator && !ScreenManager.SubordinateMissionStats.Medal21_Eliminator)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal15_Eliminator, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal22_SharpShooter && !ScreenManager.SubordinateMissionStats.Medal22_SharpShooter)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal21_SharpShooter, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal23_Strategists && !ScreenManager.SubordinateMissionStats.Medal23_Strategists)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal22_Strategists, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal24_IRuleTheRoads && !ScreenManager.SubordinateMissionStats.Medal24_IRuleTheRoads)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal23_IRuleTheRoads, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal31_SurgicalStrikes && !ScreenManager.SubordinateMissionStats.Medal31_SurgicalStrikes)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal24_SurgicalStrikes, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal32_SmartTrader && !ScreenManager.SubordinateMissionStats.Medal32_SmartTrader)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal25_SmartTrader, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal33_AceCombatant && !ScreenManager.SubordinateMissionStats.Medal33_AceCombatant)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal31_AceCombatant, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal34_ElusiveCombatant && !ScreenManager.SubordinateMissionStats.Medal34_ElusiveCombatant)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal32_ElusiveCombatant, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal41_BullsEye && !ScreenManager.SubordinateMissionStats.Medal41_BullsEye)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal33_BullsEye, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal42_Competitor && !ScreenManager.SubordinateMissionStats.Medal42_Competitor)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal34_Competitor, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal43_GrenadeExpert && !ScreenManager.SubordinateMissionStats.Medal43_GrenadeExpert)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal35_GrenadeExpert, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal44_Perseverance && !ScreenManager.SubordinateMissionStats.Medal44_Perseverance)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal41_Perseverance, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal51_WellTrained && !ScreenManager.SubordinateMissionStats.Medal51_WellTrained)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal42_WellTrained, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal52_SuperStar && !ScreenManager.SubordinateMissionStats.Medal52_SuperStar)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal43_SuperStar, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal53_TeamPlayer && !ScreenManager.SubordinateMissionStats.Medal53_TeamPlayer)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal44_TeamPlayer, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
                if (!ScreenManager.LeaderMissionStats.Medal54_PillarOfStength && !ScreenManager.SubordinateMissionStats.Medal54_PillarOfStength)
                    spriteBatch.Draw(LockedMedals.mSpriteTexture, MedalSheet.Position + offsetMedal45_PillarOfStength, LockedMedals.Size, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);

                spriteBatch.Draw(ControllerButtons.mSpriteTexture, new Vector2(vp.TitleSafeArea.Left, vp.TitleSafeArea.Bottom - 23), new Rectangle(0, 217, 288, 54), Color.White, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
            }
            // The sprite batch ends before the avatars draw, because the avatar renderers draw in
            // 3D outside the batch.
            spriteBatch.End();

            // Avatars appear only after the chase ends, and only for renderers that have been
            // created.
            if (currentGameState.Equals(GameState.OverAndOut))
            {
                if (avatarRenderer != null)
                    avatarRenderer.Draw(finalBoneTransforms, customExpression);
                if (avatarRenderer2 != null)
                    avatarRenderer2.Draw(finalBoneTransforms2, customExpression); 
            }

            // While the screen transitions, the back buffer fades toward black by the transition
            // amount.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);                
        }

        /// <summary>
        /// Detaches both particle systems from the game's component list so they stop updating and
        /// drawing.
        /// </summary>
        private void removeParticleSystemComponents()
        {
            ScreenManager.Game.Components.Remove(explosion);
            ScreenManager.Game.Components.Remove(smoke);
        }

        /// <summary>
        /// Saves the outcome to the profile before leaving: captured, blasted or failed. It then
        /// stops rumble and removes the particles before loading the main menu.
        /// </summary>
        private void moveToMenuScreen()
        {
            AudioManager.ClimaxMusic.Pause();

            if (OzakasStatus.Equals(EnemyStatus.Captured))
                ScreenManager.UpdateProfile(ScreenManager.MissionStatus.MissionAccomplished);
            else if (OzakasStatus.Equals(EnemyStatus.Blasted))
                ScreenManager.UpdateProfile(ScreenManager.MissionStatus.MissionCompleted);
            else if (OzakasStatus.Equals(EnemyStatus.Freedom))
                ScreenManager.UpdateProfile(ScreenManager.MissionStatus.MissionFailed);

            resetControllerVibration();
            removeParticleSystemComponents();
            LoadingScreen.Load(ScreenManager, false, new MainMenu());
        }

        /// <summary>
        /// Stops rumble and pushes the medal screen on top of this one, which stays on the stack
        /// underneath.
        /// </summary>
        private void showAwardedMedalsScreen()
        {
            resetControllerVibration();
            ScreenManager.AddScreen(new AwardedMedals());
        }

        /// <summary>
        /// Returns the chase fields to their starting values. ChaseBackground1 is repositioned
        /// before ChaseBackground2 and the waypoints, because both are computed from its position.
        /// </summary>
        private void restartGame()
        {            
            currentCar1Speed = 0.1f;
            currentCar2Speed = 0.1f;
            carAngle = 0;
            showRocketLogo = false;
            isGamePaused = false;
            inClimaxScene = false;
            rocketFired = false;
            timeToRemoveChapterName = false;
            OzakaReachedHelipad = false;
            isControllerVibrating = false;
            car1inContactWithRoad = true;
            car2inContactWithRoad = true;
            HelipadReachingTime = 0;
            elapsedSeconds = 0;
            HelicopterStartUpTime = 3;
            entryTime = 0;
            elapsedSeconds2 = 0;
            vibrationCounter = 20;
            accelerationLevel1 = 0;
            accelerationLevel2 = 0;
            helicopterWingsSwitch = 1;
            helicopterFrame = 0;
            rocketShowCounter = 0;
            lastAgentMove = String.Empty;

            ChaseBackground1.Position = new Vector2(0, 0);            
            Agent1sCar.Position = new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Top);
            Agent2sCar.Position = new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Top + 50);
            EnemyCar.Position = new Vector2(vp.TitleSafeArea.X, vp.TitleSafeArea.Top + 250);
            Helicopter.Position = ChaseBackground1.Position + new Vector2(2923, 320);//as per background image            
            Rocket.Visible = true;
            RoadNetwork.Position = new Vector2(0, 0);

            ChaseBackground2.Position = new Vector2(ChaseBackground1.Position.X + ChaseBackground1.mSpriteTexture.Width - 11, 0);
            ChaseBackgroundGeneric = ChaseBackground1;

            // fillCarPositions appends, so the first waypoint is taken from the front of whatever
            // the list holds.
            fillCarPositions();
            getNewCarPositions();
            
            currentGameState = GameState.CarChase;
        }

        /// <summary>
        /// In this class currentGameState is set only to CarChase, OverAndOut, Agent1StoppedChase
        /// and Agent2StoppedChase.
        /// </summary>
        enum GameState
        {
            CarChase = 0,
            OverAndOut = 1,
            Captured = 2,
            Freedom = 3,
            Blasted = 4,
            Agent1StoppedChase = 5,
            Agent2StoppedChase = 6
        }

        /// <summary>
        /// OnTheRun is 0, so it is the default for a field that has not been assigned.
        /// </summary>
        enum EnemyStatus
        {
            OnTheRun = 0,
            ReachedHelipad = 1,
            Inflight = 2,
            Freedom = 3,
            Captured = 4,
            Blasted = 5
        }
    }
}
