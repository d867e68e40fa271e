/*
 * Drives the shared running game through three end-to-end jobs: the screens it opens at start-up,
 * a mission and profile saved and read back through storage-device selection, and two training
 * assignments opened from the training sheet. Every class in the "Game" collection shares this one
 * game, so each test that signs a player in signs them out again in a finally block.
 */
using System;
using System.IO;
using System.Linq;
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
        /// <summary>
        /// Injected by xUnit for the "Game" collection. It holds the running game and the input,
        /// stepping and reading helpers that every test here calls.
        /// </summary>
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
            // Saving and loading here are both done for player one, so that pad is signed in
            // first. The finally block signs it out, so the next test starts with no gamer signed
            // in.
            Gamer.SignedInGamers.SignIn(PlayerIndex.One);
            try
            {
                ScreenManager.PlayerMissionStats mission = new ScreenManager.PlayerMissionStats();
                mission.StageLevel = 7;
                mission.TotalPoints = 4200;
                ScreenManager.PlayerProfile profile = new ScreenManager.PlayerProfile();
                profile.TotalMissions = 3;
                profile.Medal41_BullsEye = true;

                // Begin and End of the selector are called back to back with no callback, so the
                // device comes back at once. The same pair is called again below to stand for the
                // player choosing a device in a later session.
                StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
                StorageHandler.SaveCurrentGameStats(device, PlayerIndex.One, mission);
                StorageHandler.SavePlayerProfile(device, PlayerIndex.One, profile);

                // The main menu reads both back from the device the player picks next time.
                StorageDevice again = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
                bool savedGameFound = false;
                // savedGameFound starts false and only becomes true if ResumeSavedMission sets it
                // through the ref argument. It is asserted below before the stage and points are
                // trusted.
                ScreenManager.PlayerMissionStats resumed = StorageHandler.ResumeSavedMission(again, PlayerIndex.One, ref savedGameFound, true);
                // A new MainMenu instance serves only to call RetrievePlayerProfile; it is never
                // put on the screen manager.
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
        public void TheGrenadeAndActiveWarfareAssignmentsOpenFromTheTrainingSheetWithTheirContent()
        {
            // The job tests open every other screen; these two follow the assignment before them.
            (ScreenManager.TraineePhase Passed, Type Next)[] assignments =
            {
                (ScreenManager.TraineePhase.SharpShooter, typeof(TrainingAcademy_GrenadeTraining)),
                (ScreenManager.TraineePhase.GrenadeTraining, typeof(TrainingAcademy_ActiveWarfare)),
            };
            try
            {
                // Each pair holds the stage to record as passed and the screen Y must open next.
                // For example, with SharpShooter recorded, Y must put
                // TrainingAcademy_GrenadeTraining on top.
                foreach ((ScreenManager.TraineePhase passed, Type next) in assignments)
                {
                    // Each round starts again at the main menu and reopens the sheet, so the
                    // second assignment does not start from the screens the first one left behind.
                    game.StartAtMainMenu();
                    game.OpenTrainingSheet();
                    // Sign-in, trainee name and stage are written inside game.Run, as game state
                    // is everywhere in these tests. The trainee name is the signed-in gamer's
                    // gamertag.
                    game.Run(() =>
                    {
                        Gamer.SignedInGamers.SignIn(PlayerIndex.One);
                        game.ScreenManager.TraineeName = Gamer.SignedInGamers[PlayerIndex.One].Gamertag;
                        game.ScreenManager.AgentTrainingStage = passed;
                    });
                    game.Press(PlayerIndex.One, Buttons.Y);
                    // Steps the game until the expected assignment is the last screen, with 60 as
                    // the limit.
                    game.StepUntil(() => game.ScreenManager.GetScreens().Last().GetType() == next, 60);
                    // A few more steps run the new assignment on top, so a failure in its first
                    // updates fails this test.
                    game.Step(3);
                }
            }
            finally
            {
                // Sign-out also runs inside game.Run and happens even when an assertion above
                // fails.
                game.Run(() => Gamer.SignedInGamers.SignOut(PlayerIndex.One));
            }
        }
    }
}
