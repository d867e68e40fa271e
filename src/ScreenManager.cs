/*
 * Keeps an ordered list of game screens, updates them each frame from topmost to bottom so that
 * only the topmost active screen reads input, and draws them from bottom to top. It also serves as
 * the shared store that screens read and write for tuning values, session toggles, per-player
 * mission stats and profiles, and the hall-of-fame table. Initialize must run first: it fills
 * defaults, assigns controllers and creates the audio objects that later calls use. At the end of
 * a mission, UpdateProfile folds the mission stats into the lasting profiles, saves them, merges
 * the hall-of-fame entries with the saved file and rewrites that file.
 */
#region Using Statements
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Compile-time constants shared with the screens; unlike the public fields under
        /// Additional Fields, they cannot be changed at run time.
        /// </summary>
        public const int InitialJetMissiles = 125;
        public const int InitialJetMissilesGP2 = 125;
        public const int InitialJetBombs = 10;
        public const int InitialAgentBullets = 200;
        public const int HIT_DRONE = 300;
        public const int HIT_GROUNDDEFENCE = 150;
        public const int HIT_HELICOPTER = 50;
        public const int HIT_FACILITY = 200;
        public const int TAKEHIT_DRONE = 50;
        public const int TAKEHIT_GROUNDDEFENCE = 50;
        public const int DogFightStageLength = 35;
        public const int EngageTheBossStageLength = 35;
        public const int Stage1ControllerButtonHide = 10;

        /// <summary>
        /// These three stay null until Initialize creates them, so PopUpInformation, which plays a
        /// cue through soundBank, must not be called before Initialize when sounds are enabled.
        /// </summary>
        private AudioEngine audioEngine;
        private WaveBank waveBank;
        private SoundBank soundBank;

        private SpriteBatch spriteBatch;
        private SpriteFont font;
        private Texture2D blankTexture;

        /// <summary>
        /// Set at the end of Initialize; AddScreen and RemoveScreen check it to decide whether to
        /// load or unload a screen's content right away.
        /// </summary>
        private bool isInitialized;

        private bool traceEnabled;

        public int PointsEarned;
        public int GunshipBullets;
        public int GunshipBombs;
        public GameStatistics CurrentStageStatistics;
        public bool UserStartedGameInTrialMode = false;
        public bool IsAResumedGame = false;
        public bool ThrownoutBecauseOfSignOut = false;
        public bool ThrownoutBecauseOfControllerDisconnect = false;
        public TraineePhase AgentTrainingStage;

        public MissionLevels MissionLevel;
        public int MissionGrant;
        public GunType SelectedGun;

        public Vector2 LeftTopCounter1;
        public Vector2 LeftTopCounter2;
        public Vector2 LeftTopCounter3;

        public Vector2 RightTopGuage1;
        public Vector2 RightTopGuage1Prompt;
        public Vector2 RightTopGuage2;
        public Vector2 RightTopGuage2Prompt;

        public Vector2 ControllerButtonPositionRight;

        /// <summary>
        /// The member values 0 to 3 follow declaration order, and SetOffsetValue compares them with
        /// the int in PlayerMissionStats.PurchasedGunType; reordering the members changes which
        /// stored number selects which gun.
        /// </summary>
        public enum GunType 
        {
            Rifle, Sprayer, MachineGun, LongShot
        }

        public enum TraineePhase
        {
            Untrained, MissileTraining, SharpShooter, GrenadeTraining, ActiveWarfare, CarDriving, WellTrained
        }

        /// <summary>
        /// Easy, Medium and Hard are 0, 1 and 2 by declaration order, matching the int kept in
        /// PlayerMissionStats.MissionLevel.
        /// </summary>
        public enum MissionLevels
        {
            Easy, Medium, Hard
        }

        /// <summary>
        /// Copies the leader's stored int choices into the typed MissionLevel and SelectedGun
        /// fields and picks TSA_VerticalOffset. Each comparison boxes the int and compares by
        /// value, so a stored 2 matches MissionLevels.Hard. A stored level outside 0 to 2 leaves
        /// MissionLevel and TSA_VerticalOffset as they were.
        /// </summary>
        public void SetOffsetValue() 
        {
            if (LeaderMissionStats.MissionLevel.Equals((int)MissionLevels.Easy)) 
            {
                this.MissionLevel = MissionLevels.Easy;
                // Easy and Medium both give 476; Hard gives 576, which is also the field's initial
                // value.
                TSA_VerticalOffset = 476;
            }
            else if (LeaderMissionStats.MissionLevel.Equals((int)MissionLevels.Medium)) 
            {
                this.MissionLevel = MissionLevels.Medium;
                TSA_VerticalOffset = 476;
            }
            else if (LeaderMissionStats.MissionLevel.Equals((int)MissionLevels.Hard))
            {
                this.MissionLevel = MissionLevels.Hard;
                TSA_VerticalOffset = 576;
            }

            // Only the Rifle, MachineGun and LongShot values are mapped; any other stored value
            // leaves SelectedGun as it was.
            if (LeaderMissionStats.PurchasedGunType.Equals((int)GunType.Rifle))
                SelectedGun = GunType.Rifle;
            else if (LeaderMissionStats.PurchasedGunType.Equals((int)GunType.MachineGun))
                SelectedGun = GunType.MachineGun;
            else if (LeaderMissionStats.PurchasedGunType.Equals((int)GunType.LongShot))
                SelectedGun = GunType.LongShot;
            
        }

        /// <summary>
        /// A value type: code in this class edits LeaderMissionStats and SubordinateMissionStats in
        /// place through the field, but passing one to a method hands over a copy.
        /// </summary>
        [Serializable]
        public struct PlayerMissionStats
        {
            public int StageLevel;
            public int TotalPoints;
            public bool Is2PlayerGame;
            public string SubordinateName;
            public int MissionLevel;
            public int PurchasedGunType;
            public int TotalGrenadeCount;
            public int TotalBulletCount;

            public bool Medal11_MOH;
            public bool Medal12_TotalWipeOut;
            public bool Medal13_FlyingBully;
            public bool Medal14_Terminator;
            public bool Medal21_Eliminator;
            public bool Medal22_SharpShooter;
            public bool Medal23_Strategists;
            public bool Medal24_IRuleTheRoads;
            public bool Medal31_SurgicalStrikes;
            public bool Medal32_SmartTrader;
            public bool Medal33_AceCombatant;
            public bool Medal34_ElusiveCombatant;
            public bool Medal41_BullsEye;
            public bool Medal42_Competitor;
            public bool Medal43_GrenadeExpert;
            public bool Medal44_Perseverance;
            public bool Medal51_WellTrained;
            public bool Medal52_SuperStar;
            public bool Medal53_TeamPlayer;
            public bool Medal54_PillarOfStength;
            
        }

        /// <summary>
        /// NumberOfMedals and NumberOfStars are not set by hand here; UpdateProfile recomputes them
        /// from the medal flags with determineMedalsCount and determineStars.
        /// </summary>
        [Serializable]
        public struct PlayerProfile
        {
            public int NumberOfMedals;
            public int NumberOfStars;

            public bool Medal11_MOH;
            public bool Medal12_TotalWipeOut;
            public bool Medal13_FlyingBully;
            public bool Medal14_Terminator;
            public bool Medal21_Eliminator;
            public bool Medal22_SharpShooter;
            public bool Medal23_Strategists;
            public bool Medal24_IRuleTheRoads;
            public bool Medal31_SurgicalStrikes;
            public bool Medal32_SmartTrader;
            public bool Medal33_AceCombatant;
            public bool Medal34_ElusiveCombatant;
            public bool Medal41_BullsEye;
            public bool Medal42_Competitor;
            public bool Medal43_GrenadeExpert;
            public bool Medal44_Perseverance;
            public bool Medal51_WellTrained;
            public bool Medal52_SuperStar;
            public bool Medal53_TeamPlayer;
            public bool Medal54_PillarOfStength;

            /// <summary>
            /// UpdateProfile raises TotalMissions on every call and one of the status counters by
            /// the mission result; aborted and failed missions both go into FailedMissions.
            /// </summary>
            public int TotalMissions;
            public int SuccessfulMissions;
            public int CompletedMissions;
            public int AbortedMissions;
            public int FailedMissions;
            
        }

        #region Additional Fields

        /// <summary>
        /// Public and writable, so screens can read or adjust these per session, unlike the const
        /// values above.
        /// </summary>
        public int Stage1Length = 15;
        public int Stage2Length = 35;
        public int Stage3Length = 20;
        public int Stage4Length = 50;
        public int GroundDefenceMissileRespawnInterval = 100;
        public int DroneRespawnInterval = 1024;
        public int DroneRespawnInterval2Players = 1024;
        
        /// <summary>
        /// PopUpInformation reads gameSoundsEnabled from here before it plays its cue.
        /// </summary>
        public SessionCustomization SessionParameters = new SessionCustomization();
        public int ChapterNameDisplayTime = 2;
        public int Stage4ControllerButtonHide = 5;
        public float Stage1HealthDecrement = 10;
        public float Stage2HealthDecrement = 10;
        public float Stage3HealthDecrement = 10;
        public float Stage4HealthDecrement = 10;
        public Vector2 Stage1GroundFiringSpeed = new Vector2(500, 500);
        public Vector2 Stage2GroundFiringSpeed = new Vector2(600, 600);
        public Vector2 Stage3GroundFiringSpeed = new Vector2(650, 650);
        public Vector2 Stage4GroundFiringSpeed = new Vector2(750, 750);
        public Vector2 Stage1GroundFiringSpeedTwoPlayers = new Vector2(550, 550);
        public Vector2 Stage2GroundFiringSpeedTwoPlayers = new Vector2(650, 650);
        public Vector2 Stage3GroundFiringSpeedTwoPlayers = new Vector2(700, 700);
        public Vector2 Stage4GroundFiringSpeedTwoPlayers = new Vector2(800, 800);
        public Vector2 AdditionalTerrorBoost = Vector2.Zero;
        /// <summary>
        /// Index 0 is the leader's controller and index 1 the subordinate's; UpdateProfile uses
        /// them to pick storage and Gamertags. Initialize sets them to players One and Two.
        /// </summary>
        public PlayerIndex[] ActiveControllers = new PlayerIndex[2];

        public string TraineeName = string.Empty;
        public int BulletLife = 500;
        public int GrenadeCount = 3;
        public int BulletCount = 50;
        public int MinPointsRequiredForPurchase = 500;
        public int PriceSprayer = 15000;
        public int PriceMachineGun = 12000;
        public int PriceLongShot = 17000;
        public int PriceGrenade = 3000;
        public int PriceBullets = 500;
        
        /// <summary>
        /// Keyed by ProfileName, which UpdateAgentHallOfFameData sets to the Gamertag, so each
        /// gamer has at most one entry.
        /// </summary>
        public Dictionary<string, HallOfFame> hallOfFameData = new Dictionary<string, HallOfFame>();
        /// <summary>
        /// This field hides the base component's Game property, so every use of Game in this class,
        /// such as Game.Content in LoadContent and Game.IsActive in Update, reads this field; it
        /// has to be assigned before Initialize, because base.Initialize already calls LoadContent.
        /// </summary>
        public new GameStateManagementGame Game;
        /// <summary>
        /// Starts at 576 and is overwritten by SetOffsetValue from the leader's mission level.
        /// </summary>
        public int TSA_VerticalOffset = 576;

        /// <summary>
        /// The mission stats hold what was earned in the current mission; the profiles hold what is
        /// kept across missions. UpdateProfile copies medals from the first into the second.
        /// </summary>
        public PlayerMissionStats LeaderMissionStats = new PlayerMissionStats();
        public PlayerMissionStats SubordinateMissionStats = new PlayerMissionStats();
        public PlayerProfile LeaderProfile = new PlayerProfile();
        public PlayerProfile SubordinateProfile = new PlayerProfile();

        /// <summary>
        /// Gates the subordinate half of UpdateProfile; when false, nothing is saved for controller
        /// index 1.
        /// </summary>
        public bool Is2PlayerGame;
        public bool IsThereAPendingAbort = false;

        public string TellAFriendThisMessage = string.Empty;


        /// <summary>
        /// In UpdateProfile, MissionAccomplished counts as successful, MissionCompleted as
        /// completed, MissionAborted and MissionFailed as failed, and MissionInProgress raises only
        /// TotalMissions.
        /// </summary>
        public enum MissionStatus 
        { 
            MissionInProgress, MissionAccomplished, MissionCompleted, MissionFailed, MissionAborted 
        }

        #endregion

        /// <summary>
        /// List order is stacking order: the last element is the topmost screen, so Update walks it
        /// from the end and Draw from the start.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Scratch copy rebuilt each Update, so screens can add or remove screens while they update
        /// without disturbing the loop.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        /// <summary>
        /// One instance is reused for every popup; PopUpInformation changes its text and ClosePopUp
        /// takes it off the list.
        /// </summary>
        MessageBoxScreen informationMessageBox = new MessageBoxScreen(" ");

        InputState input = new InputState();
        /// <summary>
        /// Must be set before UpdateProfile runs; both hall-of-fame methods open a container on it.
        /// </summary>
        public StorageDevice StorageDisk;

        #endregion

        #region Properties

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }


        public SpriteFont Font
        {
            get { return font; }
        }


        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        #endregion


        #region Constructor

        public ScreenManager(Game game)
            : base(game)
        {
        }

        #endregion

        #region Initialization


        /// <summary>
        /// Runs base.Initialize first so the base can call LoadContent on screens added so far,
        /// then sets isInitialized; later AddScreen calls load content themselves. Audio and the
        /// popup handler are set up last.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            CurrentStageStatistics = new GameStatistics();

            this.ActiveControllers[0] = PlayerIndex.One;
            this.ActiveControllers[1] = PlayerIndex.Two;

            // Set after base.Initialize, so screens already in the list have their content loaded
            // once, by LoadContent, and not a second time.
            isInitialized = true;

            SetMissionStatsDefaults();
            SetPlayerProfileDefaults();

            // These paths are relative to the working directory and are not loaded through the
            // ContentManager; a missing file throws here and stops Initialize.
            audioEngine = new AudioEngine("Content\\Audio\\SpaceShipAudio.xgs");
            waveBank = new WaveBank(audioEngine, "Content\\Audio\\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content\\Audio\\Sound Bank.xsb");


            // The popup's Accepted event gets a handler that does nothing, so accepting the popup
            // runs no further code from this class.
            informationMessageBox.Accepted +=
                DummyMethodForInformationMessageBoxAcceptedEvent;

        }

        /// <summary>
        /// Turns all three session toggles back on.
        /// </summary>
        private void restoreSessionParameterDefaults()
        {
            SessionParameters.gameSoundsEnabled = true;
            SessionParameters.gameMusicEnabled = true;
            SessionParameters.gameVibrationEnabled = true;
        }

       
        /// <summary>
        /// Only SubordinateName and the twenty medal flags of both mission stats are reset;
        /// StageLevel, TotalPoints, MissionLevel, PurchasedGunType and the counts keep their
        /// values.
        /// </summary>
        public void SetMissionStatsDefaults()
        {
            LeaderMissionStats.SubordinateName = String.Empty;
            LeaderMissionStats.Medal11_MOH = false;
            LeaderMissionStats.Medal12_TotalWipeOut = false;
            LeaderMissionStats.Medal13_FlyingBully = false;
            LeaderMissionStats.Medal14_Terminator = false;
            LeaderMissionStats.Medal21_Eliminator = false;
            LeaderMissionStats.Medal22_SharpShooter = false;
            LeaderMissionStats.Medal23_Strategists = false;
            LeaderMissionStats.Medal24_IRuleTheRoads = false;
            LeaderMissionStats.Medal31_SurgicalStrikes = false;
            LeaderMissionStats.Medal32_SmartTrader = false;
            LeaderMissionStats.Medal33_AceCombatant = false;
            LeaderMissionStats.Medal34_ElusiveCombatant = false;
            LeaderMissionStats.Medal41_BullsEye = false;
            LeaderMissionStats.Medal42_Competitor = false;
            LeaderMissionStats.Medal43_GrenadeExpert = false;
            LeaderMissionStats.Medal44_Perseverance = false;
            LeaderMissionStats.Medal51_WellTrained = false;
            LeaderMissionStats.Medal52_SuperStar = false;
            LeaderMissionStats.Medal53_TeamPlayer = false;
            LeaderMissionStats.Medal54_PillarOfStength = false;

            //Reset for Subordinate
            SubordinateMissionStats.SubordinateName = String.Empty;
            SubordinateMissionStats.Medal11_MOH = false;
            SubordinateMissionStats.Medal12_TotalWipeOut = false;
            SubordinateMissionStats.Medal13_FlyingBully = false;
            SubordinateMissionStats.Medal14_Terminator = false;
            SubordinateMissionStats.Medal21_Eliminator = false;
            SubordinateMissionStats.Medal22_SharpShooter = false;
            SubordinateMissionStats.Medal23_Strategists = false;
            SubordinateMissionStats.Medal24_IRuleTheRoads = false;
            SubordinateMissionStats.Medal31_SurgicalStrikes = false;
            SubordinateMissionStats.Medal32_SmartTrader = false;
            SubordinateMissionStats.Medal33_AceCombatant = false;
            SubordinateMissionStats.Medal34_ElusiveCombatant = false;
            SubordinateMissionStats.Medal41_BullsEye = false;
            SubordinateMissionStats.Medal42_Competitor = false;
            SubordinateMissionStats.Medal43_GrenadeExpert = false;
            SubordinateMissionStats.Medal44_Perseverance = false;
            SubordinateMissionStats.Medal51_WellTrained = false;
            SubordinateMissionStats.Medal52_SuperStar = false;
            SubordinateMissionStats.Medal53_TeamPlayer = false;
            SubordinateMissionStats.Medal54_PillarOfStength = false;

        }

        /// <summary>
        /// Clears just the medal flags of both profiles; the mission counters and the stored
        /// NumberOfMedals and NumberOfStars keep their values until UpdateProfile recomputes them.
        /// </summary>
        public void SetPlayerProfileDefaults()
        {
            LeaderProfile.Medal11_MOH = false;
            LeaderProfile.Medal12_TotalWipeOut = false;
            LeaderProfile.Medal13_FlyingBully = false;
            LeaderProfile.Medal14_Terminator = false;
            LeaderProfile.Medal21_Eliminator = false;
            LeaderProfile.Medal22_SharpShooter = false;
            LeaderProfile.Medal23_Strategists = false;
            LeaderProfile.Medal24_IRuleTheRoads = false;
            LeaderProfile.Medal31_SurgicalStrikes = false;
            LeaderProfile.Medal32_SmartTrader = false;
            LeaderProfile.Medal33_AceCombatant = false;
            LeaderProfile.Medal34_ElusiveCombatant = false;
            LeaderProfile.Medal41_BullsEye = false;
            LeaderProfile.Medal42_Competitor = false;
            LeaderProfile.Medal43_GrenadeExpert = false;
            LeaderProfile.Medal44_Perseverance = false;
            LeaderProfile.Medal51_WellTrained = false;
            LeaderProfile.Medal52_SuperStar = false;
            LeaderProfile.Medal53_TeamPlayer = false;
            LeaderProfile.Medal54_PillarOfStength = false;

            //Reset for Subordinate
            SubordinateProfile.Medal11_MOH = false;
            SubordinateProfile.Medal12_TotalWipeOut = false;
            SubordinateProfile.Medal13_FlyingBully = false;
            SubordinateProfile.Medal14_Terminator = false;
            SubordinateProfile.Medal21_Eliminator = false;
            SubordinateProfile.Medal22_SharpShooter = false;
            SubordinateProfile.Medal23_Strategists = false;
            SubordinateProfile.Medal24_IRuleTheRoads = false;
            SubordinateProfile.Medal31_SurgicalStrikes = false;
            SubordinateProfile.Medal32_SmartTrader = false;
            SubordinateProfile.Medal33_AceCombatant = false;
            SubordinateProfile.Medal34_ElusiveCombatant = false;
            SubordinateProfile.Medal41_BullsEye = false;
            SubordinateProfile.Medal42_Competitor = false;
            SubordinateProfile.Medal43_GrenadeExpert = false;
            SubordinateProfile.Medal44_Perseverance = false;
            SubordinateProfile.Medal51_WellTrained = false;
            SubordinateProfile.Medal52_SuperStar = false;
            SubordinateProfile.Medal53_TeamPlayer = false;
            SubordinateProfile.Medal54_PillarOfStength = false;
        }

        /// <summary>
        /// Needs the GameStatistics object made in Initialize; calling this earlier dereferences
        /// null.
        /// </summary>
        public void ClearCurrentStageStatistics()
        {
            CurrentStageStatistics._missilesUsed = 0;
            CurrentStageStatistics._hitsOnTarget = 0;
            CurrentStageStatistics._hitsTaken = 0;
            CurrentStageStatistics._pointsEarned = 0;
            CurrentStageStatistics._totalPoints = 0;
            CurrentStageStatistics._facilityHits = 0;
            CurrentStageStatistics._groundDefenceHits = 0;

            CurrentStageStatistics._droneHits = 0;
        }

        /// <summary>
        /// Called by base.Initialize before isInitialized is true, which is why screens added
        /// before Initialize get their content loaded only here.
        /// </summary>
        protected override void LoadContent()
        {
            ContentManager content = Game.Content;

            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = content.Load<SpriteFont>("Arial");
            blankTexture = content.Load<Texture2D>("blank");


            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        /// <summary>
        /// Turns the finished mission into lasting profile data. Each medal is merged once: a
        /// profile flag already true is never set back to false, and a false one takes the mission
        /// value. The status raises one counter, TotalMissions always rises, medal and star counts
        /// are recomputed, and then everything is written to storage.
        /// </summary>
        public void UpdateProfile(MissionStatus currentMissionStatus) 
        {

            #region Update Leader Profile
            //update profile data
            if (!LeaderProfile.Medal11_MOH)
                LeaderProfile.Medal11_MOH = LeaderMissionStats.Medal11_MOH;
            
            if (!LeaderProfile.Medal12_TotalWipeOut) 
                LeaderProfile.Medal12_TotalWipeOut = LeaderMissionStats.Medal12_TotalWipeOut;
            
            if (!LeaderProfile.Medal13_FlyingBully) 
                LeaderProfile.Medal13_FlyingBully = LeaderMissionStats.Medal13_FlyingBully;
            
            if (!LeaderProfile.Medal14_Terminator) 
                LeaderProfile.Medal14_Terminator = LeaderMissionStats.Medal14_Terminator;
                       
            if (!LeaderProfile.Medal21_Eliminator) 
                LeaderProfile.Medal21_Eliminator = LeaderMissionStats.Medal21_Eliminator;

            if (!LeaderProfile.Medal22_SharpShooter) 
                LeaderProfile.Medal22_SharpShooter = LeaderMissionStats.Medal22_SharpShooter;
            
            if (!LeaderProfile.Medal23_Strategists) 
                LeaderProfile.Medal23_Strategists = LeaderMissionStats.Medal23_Strategists;
            
            if (!LeaderProfile.Medal24_IRuleTheRoads) 
                LeaderProfile.Medal24_IRuleTheRoads = LeaderMissionStats.Medal24_IRuleTheRoads;
            
            if (!LeaderProfile.Medal31_SurgicalStrikes) 
                LeaderProfile.Medal31_SurgicalStrikes = LeaderMissionStats.Medal31_SurgicalStrikes;
            
            if (!LeaderProfile.Medal32_SmartTrader) 
                LeaderProfile.Medal32_SmartTrader = LeaderMissionStats.Medal32_SmartTrader;
            
            if (!LeaderProfile.Medal33_AceCombatant) 
                LeaderProfile.Medal33_AceCombatant = LeaderMissionStats.Medal33_AceCombatant;
            
            if (!LeaderProfile.Medal34_ElusiveCombatant) 
                LeaderProfile.Medal34_ElusiveCombatant = LeaderMissionStats.Medal34_ElusiveCombatant;

            if (!LeaderProfile.Medal41_BullsEye) 
                LeaderProfile.Medal41_BullsEye = LeaderMissionStats.Medal41_BullsEye;
            
            if (!LeaderProfile.Medal42_Competitor) 
                LeaderProfile.Medal42_Competitor = LeaderMissionStats.Medal42_Competitor;
            
            if (!LeaderProfile.Medal43_GrenadeExpert) 
                LeaderProfile.Medal43_GrenadeExpert = LeaderMissionStats.Medal43_GrenadeExpert;
            
            if (!LeaderProfile.Medal44_Perseverance) 
                LeaderProfile.Medal44_Perseverance = LeaderMissionStats.Medal44_Perseverance;
            
            if (!LeaderProfile.Medal51_WellTrained) 
                LeaderProfile.Medal51_WellTrained = LeaderMissionStats.Medal51_WellTrained;

            if (!LeaderProfile.Medal52_SuperStar) 
                LeaderProfile.Medal52_SuperStar = LeaderMissionStats.Medal52_SuperStar;
            
            if (!LeaderProfile.Medal53_TeamPlayer) 
                LeaderProfile.Medal53_TeamPlayer = LeaderMissionStats.Medal53_TeamPlayer;
            
            if (!LeaderProfile.Medal54_PillarOfStength) 
                LeaderProfile.Medal54_PillarOfStength = LeaderMissionStats.Medal54_PillarOfStength;
                       
            // MissionInProgress matches none of these branches, so it raises only TotalMissions
            // below.
            if (currentMissionStatus.Equals(MissionStatus.MissionAccomplished))
                LeaderProfile.SuccessfulMissions = LeaderProfile.SuccessfulMissions + 1;
            else if (currentMissionStatus.Equals(MissionStatus.MissionCompleted))
                LeaderProfile.CompletedMissions = LeaderProfile.CompletedMissions + 1;
            else if (currentMissionStatus.Equals(MissionStatus.MissionAborted) || currentMissionStatus.Equals(MissionStatus.MissionFailed))
                LeaderProfile.FailedMissions = LeaderProfile.FailedMissions + 1;

            LeaderProfile.TotalMissions = LeaderProfile.TotalMissions + 1;

            // Counts are taken before the MOH check below, so an MOH set in this call shows up in
            // NumberOfMedals and NumberOfStars only on the next call.
            LeaderProfile.NumberOfMedals = determineMedalsCount(LeaderProfile);
            LeaderProfile.NumberOfStars = determineStars(LeaderProfile);

            // Leader MOH needs at least 20 missions, successes of at least 60 percent of the total
            // with integer division, and at least 15 medals. With 23 missions, 23 * 60 / 100 = 13,
            // so 13 successes are enough and 12 are not.
            if ( LeaderProfile.TotalMissions >= 20 && 
                     LeaderProfile.SuccessfulMissions >= (LeaderProfile.TotalMissions * 60 / 100) &&
                     LeaderProfile.NumberOfMedals >= 15 ) {
                LeaderProfile.Medal11_MOH = true;
            }
            #endregion

            // Any exception from storage, Gamertag lookup or the hall-of-fame file jumps to the
            // empty catch, which drops it and skips every later step, including the whole
            // subordinate update.
            try
            {
                //always remove current mission stats
                StorageHandler.DeleteCurrentMissionGameStats(StorageDisk, ActiveControllers[0], true);
            
                // The leader's profile is saved before the subordinate's is changed, so a failure
                // in the subordinate part still leaves the leader's save written.
                StorageHandler.SavePlayerProfile(StorageDisk, ActiveControllers[0], LeaderProfile);

                
                UpdateAgentHallOfFameData(LeaderProfile, ActiveControllers[0]);
            
                #region Update Subordinate Profile

                // The subordinate profile takes only the TeamPlayer and PillarOfStength medals
                // from its mission stats; its other medal flags are left as they were.
                if (Is2PlayerGame)
                {
                    if (!SubordinateProfile.Medal53_TeamPlayer)
                        SubordinateProfile.Medal53_TeamPlayer = SubordinateMissionStats.Medal53_TeamPlayer;
                    if (!SubordinateProfile.Medal54_PillarOfStength)
                        SubordinateProfile.Medal54_PillarOfStength = SubordinateMissionStats.Medal54_PillarOfStength;

                    if (currentMissionStatus.Equals(MissionStatus.MissionAccomplished))
                        SubordinateProfile.SuccessfulMissions = SubordinateProfile.SuccessfulMissions + 1;
                    else if (currentMissionStatus.Equals(MissionStatus.MissionCompleted))
                        SubordinateProfile.CompletedMissions = SubordinateProfile.CompletedMissions + 1;
                    else if (currentMissionStatus.Equals(MissionStatus.MissionAborted) || currentMissionStatus.Equals(MissionStatus.MissionFailed))
                        SubordinateProfile.FailedMissions = SubordinateProfile.FailedMissions + 1;
 
                    SubordinateProfile.TotalMissions = SubordinateProfile.TotalMissions + 1;

                    SubordinateProfile.NumberOfMedals = determineMedalsCount(SubordinateProfile);
                    SubordinateProfile.NumberOfStars = determineStars(SubordinateProfile);
                    
                    // Subordinate MOH has different terms: at least 20 missions, at least 5
                    // successes, failures at most 30 percent of the total with integer division,
                    // and at least 15 medals. With 20 missions, 20 * 30 / 100 = 6, so 6 failures
                    // still qualify and 7 do not.
                    if (SubordinateProfile.TotalMissions >= 20 &&
                             SubordinateProfile.SuccessfulMissions >= 5 &&
                             SubordinateProfile.FailedMissions <= ((SubordinateProfile.TotalMissions * 30) / 100) &&
                             SubordinateProfile.NumberOfMedals >= 15)
                    {
                        SubordinateProfile.Medal11_MOH = true;
                    }
                    

                    //always remove subordinate mission stats
                    StorageHandler.DeleteCurrentMissionGameStats(StorageDisk, ActiveControllers[1], false);
                    
                    StorageHandler.SavePlayerProfile(StorageDisk, ActiveControllers[1], SubordinateProfile);

                    UpdateAgentHallOfFameData(SubordinateProfile, ActiveControllers[1]);
                }
                #endregion

                // Load comes after the in-memory entries were updated, and the loader skips names
                // already present, so this session's fresh entries win over older ones in the
                // file; the merged table is then written back whole.
                loadSavedHallOfFameData();
                saveHallOfFameData();

            }
            catch (Exception)
            {
            }

            
        }

        /// <summary>
        /// Builds a hall-of-fame record from the profile's counts under the Gamertag of the gamer
        /// signed in on the given controller, replacing any older record for that name.
        /// </summary>
        private void UpdateAgentHallOfFameData(PlayerProfile agentProfile, PlayerIndex currentController)
        {
            #region Update HallOfFame Data

            string gamerName = Gamer.SignedInGamers[currentController].Gamertag;

            HallOfFame hof = new HallOfFame();
            hof.ProfileName = gamerName;
            hof.NumberOfStars = agentProfile.NumberOfStars;
            hof.NumberOfMedals = agentProfile.NumberOfMedals;
            hof.NumberOfMissions = agentProfile.TotalMissions;

            // Dictionary.Add throws on a duplicate key, so the old entry has to be removed first.
            if (hallOfFameData.ContainsKey(gamerName))
                hallOfFameData.Remove(gamerName);

            hallOfFameData.Add(hof.ProfileName, hof);

            #endregion
        }

        /// <summary>
        /// Writes one encoded line per entry and then an empty line, overwriting the file each
        /// time.
        /// </summary>
        private void saveHallOfFameData()
        {
            StorageContainer container = StorageDisk.OpenContainer("Kapture");
            string filename = Path.Combine(container.Path, "HallOfFame.sav");

            using (StreamWriter writer = new StreamWriter(filename))
            {
                foreach (KeyValuePair<string, HallOfFame> kv in hallOfFameData)
                {
                    string dataToWrite = kv.Value.Encode();
                    // Empty encodings are skipped because an empty line marks the end of the data
                    // for loadSavedHallOfFameData.
                    if (dataToWrite != null && dataToWrite != "")
                        writer.WriteLine(dataToWrite);
                }
                // Ending marker: the loader stops at the first empty line, so anything after it is
                // never read.
                writer.WriteLine();
            }

            container.Dispose();
        }

        /// <summary>
        /// Adds entries from the saved file to hallOfFameData without replacing any that are
        /// already in memory. With no file yet, it does nothing.
        /// </summary>
        private void loadSavedHallOfFameData()
        {
            StorageContainer container = StorageDisk.OpenContainer("Kapture");
            string filename = Path.Combine(container.Path, "HallOfFame.sav");

            if (!File.Exists(filename))
            {
                // The container must be disposed on this early return too, as at the normal end of
                // the method.
                container.Dispose();
                return;
            }

            using (StreamReader reader = new StreamReader(filename))
            {
                while (!reader.EndOfStream)
                {
                    string dataToRead = reader.ReadLine();

                    // The empty line written by saveHallOfFameData ends the data, so reading stops
                    // here rather than at end of stream.
                    if (dataToRead == "")
                        break;

                    HallOfFame hof = new HallOfFame();
                    // A line that HallOfFame.Decode rejects is skipped and reading continues with
                    // the next line.
                    if (hof.Decode(dataToRead))
                    {
                        // For duplicate names, the in-memory entry is kept and the one in the file
                        // is dropped.
                        if (!hallOfFameData.ContainsKey(hof.ProfileName))
                        {
                            hallOfFameData.Add(hof.ProfileName, hof);
                        }
                    }
                }

                reader.Close();
            }

            container.Dispose();
        }

        /// <summary>
        /// Unloads every screen still on the list; screens removed earlier were already unloaded by
        /// RemoveScreen.
        /// </summary>
        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }
        #endregion

        #region Update and Draw


        /// <summary>
        /// Visits screens from topmost to bottom. Two flags pass down the stack:
        /// otherScreenHasFocus, which stops input after the first active screen has it, and
        /// coveredByOtherScreen, which turns true below the first active screen that is not a
        /// popup.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            // Copies the list so screens added during this frame are not updated until the next
            // one.
            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // When the game window is not active, no screen is handed input this frame, as if
            // another screen already had focus.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                // Taking from the end walks from the topmost screen downward; RemoveScreen also
                // removes from this list, so a screen removed while the loop runs is not updated
                // afterwards.
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Screens that are transitioning off or hidden neither take input nor cover the
                // screens below them.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);

                        // Only the first active screen found from the top is handed input; every
                        // screen below it sees otherScreenHasFocus as true.
                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }


        /// <summary>
        /// Writes the screen type names to the trace output on one comma-separated line, from
        /// bottom to top.
        /// </summary>
        private void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            System.Diagnostics.Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }


        /// <summary>
        /// Draws from first to last, so the screen added last is drawn over the others; hidden
        /// screens are skipped, but covered ones that are not hidden still draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Attaches the screen to this manager and puts it on top. Before Initialize, its content
        /// is loaded later by LoadContent; afterwards, it is loaded here, immediately.
        /// </summary>
        public void AddScreen(GameScreen screen)
        {
            screen.ScreenManager = this;
            // Cleared so a screen that exited earlier can be added again and run normally.
            screen.IsExiting = false;

            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }


        /// <summary>
        /// Unloads content only after Initialize. Removing a screen that is not on the list does
        /// nothing to either list, but after Initialize its UnloadContent is still called.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Keeps a screen removed during Update from still being updated later in the same
            // frame.
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Returns a copy, so callers can add or remove screens while looping over the result.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Gives 0 to 5 stars, one per group: MOH, SuperStar, IRuleTheRoads, either Competitor or
        /// SurgicalStrikes, and any of Terminator, Eliminator or BullsEye. A profile with MOH,
        /// Terminator and BullsEye gets 2 stars, because the last group counts only once.
        /// </summary>
        private int determineStars(PlayerProfile agentProfile)
        {
            int stars = 0;

            
            
            if (agentProfile.Medal11_MOH)
                stars = stars + 1;
            if (agentProfile.Medal52_SuperStar)
                stars = stars + 1;
            if (agentProfile.Medal24_IRuleTheRoads)
                stars = stars + 1;
            if (agentProfile.Medal42_Competitor || agentProfile.Medal31_SurgicalStrikes)
                stars = stars + 1;
            if (agentProfile.Medal14_Terminator || agentProfile.Medal21_Eliminator || agentProfile.Medal41_BullsEye)
                stars = stars + 1;

            return stars;
        }

        /// <summary>
        /// Counts the true medal flags one by one, giving 0 to 20; adding a medal to the profile
        /// struct needs a matching check here.
        /// </summary>
        private int determineMedalsCount(PlayerProfile agentProfile)
        {
            int medalCount = 0;

            if (agentProfile.Medal11_MOH)
                medalCount = medalCount + 1;
            if (agentProfile.Medal12_TotalWipeOut)
                medalCount = medalCount + 1;
            if (agentProfile.Medal13_FlyingBully)
                medalCount = medalCount + 1;
            if (agentProfile.Medal14_Terminator)
                medalCount = medalCount + 1;
            if (agentProfile.Medal21_Eliminator)
                medalCount = medalCount + 1;
            if (agentProfile.Medal22_SharpShooter)
                medalCount = medalCount + 1;
            if (agentProfile.Medal23_Strategists)
                medalCount = medalCount + 1;
            if (agentProfile.Medal24_IRuleTheRoads)
                medalCount = medalCount + 1;
            if (agentProfile.Medal31_SurgicalStrikes)
                medalCount = medalCount + 1;
            if (agentProfile.Medal32_SmartTrader)
                medalCount = medalCount + 1;
            if (agentProfile.Medal33_AceCombatant)
                medalCount = medalCount + 1;
            if (agentProfile.Medal34_ElusiveCombatant)
                medalCount = medalCount + 1;
            if (agentProfile.Medal41_BullsEye)
                medalCount = medalCount + 1;
            if (agentProfile.Medal42_Competitor)
                medalCount = medalCount + 1;
            if (agentProfile.Medal43_GrenadeExpert)
                medalCount = medalCount + 1;
            if (agentProfile.Medal44_Perseverance)
                medalCount = medalCount + 1;
            if (agentProfile.Medal51_WellTrained)
                medalCount = medalCount + 1;
            if (agentProfile.Medal52_SuperStar)
                medalCount = medalCount + 1;
            if (agentProfile.Medal53_TeamPlayer)
                medalCount = medalCount + 1;
            if (agentProfile.Medal54_PillarOfStength)
                medalCount = medalCount + 1;

            return medalCount;
        }

        /// <summary>
        /// Shows the shared message box with the given text. If it is already on screen, only its
        /// text changes; the sound cue plays and the box is added only when it was not showing.
        /// </summary>
        public void PopUpInformation( string message) {
            this.informationMessageBox.message = message;
            // The popup is given the value 1 in questionOrInformation; its meaning is set in
            // MessageBoxScreen.
            this.informationMessageBox.questionOrInformation = 1;
            if (!this.screens.Contains(informationMessageBox as GameScreen))
            {
                if (SessionParameters.gameSoundsEnabled)
                    this.soundBank.PlayCue("Error");

                this.AddScreen(informationMessageBox as GameScreen);
            }
        }

        /// <summary>
        /// Does nothing when the popup is not on the list, so it can be called even if no popup is
        /// showing.
        /// </summary>
        public void ClosePopUp()
        {
            if (this.screens.Contains(informationMessageBox)) 
            {
                this.RemoveScreen(this.informationMessageBox as GameScreen);
            }
        }

        /// <summary>
        /// Covers the whole viewport with black at the given alpha, where 0 leaves the frame as it
        /// is and 255 makes it fully black.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            // The byte cast keeps only the low 8 bits, so callers should pass 0 to 255; 256 would
            // give alpha 0 and 300 would give 44.
            spriteBatch.Draw(blankTexture,new Rectangle(0, 0, viewport.Width, viewport.Height),
                            new Color((byte)0, (byte)0, (byte)0, (byte)alpha));

            spriteBatch.End();
        }

        #endregion
        
        /// <summary>
        /// Has no body; accepting the popup leaves its removal to other code, such as ClosePopUp.
        /// </summary>
        private void DummyMethodForInformationMessageBoxAcceptedEvent(object sender, EventArgs e)
        {
            
        }
    }
}
