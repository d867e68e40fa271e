using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace GameStateManagement.Tests
{
    /// <summary>
    /// The game's jobs, run in the real game from its start.
    /// </summary>
    [Collection("Game")]
    public class GameJobTests
    {
        readonly GameFixture game;

        public GameJobTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void TheGameStartsWithTheIntroAndReachesTheMainMenu()
        {
            // The fixture has run the game from its start until the main menu opened.
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(IntroScreen) }, game.StartScreens);
        }

        [Fact]
        public void ASavedProfileAndMissionAreResumedFromANewStorageDevice()
        {
            Gamer.SignedInGamers.SignIn(PlayerIndex.One);
            try
            {
                ScreenManager.PlayerMissionStats mission = new ScreenManager.PlayerMissionStats();
                mission.StageLevel = 7;
                mission.TotalPoints = 4200;
                ScreenManager.PlayerProfile profile = new ScreenManager.PlayerProfile();
                profile.TotalMissions = 3;
                profile.Medal41_BullsEye = true;

                StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
                StorageHandler.SaveCurrentGameStats(device, PlayerIndex.One, mission);
                StorageHandler.SavePlayerProfile(device, PlayerIndex.One, profile);

                // The main menu reads both back from the device the player picks next time.
                StorageDevice again = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
                bool savedGameFound = false;
                ScreenManager.PlayerMissionStats resumed = StorageHandler.ResumeSavedMission(again, PlayerIndex.One, ref savedGameFound, true);
                ScreenManager.PlayerProfile retrieved = new MainMenu().RetrievePlayerProfile(again, PlayerIndex.One);

                Assert.True(savedGameFound);
                Assert.Equal(7, resumed.StageLevel);
                Assert.Equal(4200, resumed.TotalPoints);
                Assert.Equal(3, retrieved.TotalMissions);
                Assert.True(retrieved.Medal41_BullsEye);
            }
            finally
            {
                Gamer.SignedInGamers.SignOut(PlayerIndex.One);
            }
        }

        [Fact]
        public void EveryScreenOpensWithItsContent()
        {
            Gamer.SignedInGamers.SignIn(PlayerIndex.One);
            Gamer.SignedInGamers.SignIn(PlayerIndex.Two);
            try
            {
                Func<GameScreen>[] screens =
                {
                    () => new MainMenu(), () => new MissionLevel(), () => new TrainingAcademy(),
                    () => new TrainingAcademy_FiringMissiles(), () => new TrainingAcademy_SharpShooter(),
                    () => new TrainingAcademy_GrenadeTraining(), () => new TrainingAcademy_ActiveWarfare(),
                    () => new TrainingAcademy_CarDriving(), () => new PauseMenu_TrainingAcademy(),
                    () => new MissionObjectiveScreen_GP1(), () => new GameplayScreen_Simple(),
                    () => new MissionObjectiveScreen_GP4(), () => new GameplayScreen_FinalAmbush(),
                    () => new MissionObjectiveScreen_TraderJoze(), () => new TraderJose(),
                    () => new MissionObjectiveScreen_GB(), () => new GroundBattle(),
                    () => new MissionObjectiveScreen_TraderJoze2(), () => new TraderJoseEB(),
                    () => new MissionObjectiveScreen_EB(), () => new EngageTheBoss(),
                    () => new MissionObjectiveScreen_CarChase(), () => new CarChase(),
                    () => new TwoPlayer_GP1(), () => new TwoPlayer_GP2(), () => new TwoPlayer_GroundBattle(),
                    () => new TwoPlayer_EngageTheBoss(), () => new TwoPlayer_CarChase(), () => new TwoPlayerResume(),
                    () => new PauseMenu(), () => new PlayerProfileScreen(false), () => new MedalScreen(false),
                    () => new EarnedMedals(new ScreenManager.PlayerProfile()), () => new AwardedMedals(),
                    () => new ThankYou(),
                };
                foreach (Func<GameScreen> screen in screens)
                {
                    game.Show(new BackgroundScreen(), screen());
                    game.Step(3);
                }
            }
            finally
            {
                Gamer.SignedInGamers.SignOut(PlayerIndex.One);
                Gamer.SignedInGamers.SignOut(PlayerIndex.Two);
            }
        }
    }
}
