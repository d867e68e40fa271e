/*
 * Drives the real game from its main menu through the jobs a player reaches on its pages: paging,
 * the options rows, exit and the thank-you screen, brag, the marketplace sign-in, the hall of
 * fame, the medal guide, the training sheet and its assignments, and a new mission's first
 * screens. Each test calls StartAtMainMenu, feeds pad input through Press, Hold and
 * KeyboardGamePads, and waits with Step and StepUntil before asserting. Reads of game objects run
 * inside game.Run. Every test puts back in finally what it changed, such as pad state, sign-ins,
 * trial mode, console output or session flags, because one GameFixture serves each test of the
 * "Game" collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;
using static GameStateManagement.Tests.GameFixture;

namespace GameStateManagement.Tests
{
    /// <summary>
    /// The jobs a player starts from the main menu, and the Guide checks that those jobs do not
    /// already make, run in the real game from the main menu.
    /// </summary>
    [Collection("Game")]
    public class MainMenuJobTests
    {
        /// <summary>
        /// The running game that xUnit shares across the "Game" collection. Anything a test leaves
        /// behind here, such as a signed-in gamer or a held button, is seen by the next test.
        /// </summary>
        readonly GameFixture game;

        /// <summary>
        /// Nothing is reset here. Each test sets its own starting point with StartAtMainMenu.
        /// </summary>
        public MainMenuJobTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Pages forward from page 1 to 8 one push at a time and checks that page 8 goes no
        /// further. It then steps back to the options page, turns its three rows off and applies
        /// them with A.
        /// </summary>
        [Fact]
        public void MainMenuPagesAndTheOptionsPageKeepMusicSoundsAndVibrationWithA()
        {
            game.StartAtMainMenu();
            try
            {
                MainMenu menu = (MainMenu)game.Top;
                // currentMenuItem counts pages from 1, so the first push reads 2 and the seventh
                // reads 8.
                for (int page = 2; page <= 8; page++)
                {
                    game.NextPage(1);
                    Assert.Equal(page, game.Read<int>(menu, "currentMenuItem"));
                }
                // Page 8 is the last; the stick pushed up goes back to the options page.
                game.NextPage(1);
                // A push past the last page leaves currentMenuItem at 8 rather than wrapping round
                // to 1.
                Assert.Equal(8, game.Read<int>(menu, "currentMenuItem"));
                // Buttons value 0 holds no button, so only the stick vector acts.
                game.Hold(PlayerIndex.One, 0, new Vector2(0, 1), 3);
                Assert.Equal(7, game.Read<int>(menu, "currentMenuItem"));

                // D-pad right turns the selected row off, d-pad down selects the next row.
                game.Press(PlayerIndex.One, Buttons.DPadRight);
                game.Press(PlayerIndex.One, Buttons.DPadDown);
                game.Press(PlayerIndex.One, Buttons.DPadRight);
                game.Press(PlayerIndex.One, Buttons.DPadDown);
                game.Press(PlayerIndex.One, Buttons.DPadRight);
                // session refers to the live SessionCustomization object, so the assertions below
                // see whatever the menu has written into it.
                SessionCustomization session = game.ScreenManager.SessionParameters;
                // Three rows turned off with the d-pad still leave every flag true: moving right
                // only changes what the rows show.
                game.Run(() => Assert.True(session.gameMusicEnabled && session.gameSoundsEnabled && session.gameVibrationEnabled));

                // A applies the three rows together, so all three flags now read false.
                game.Press(PlayerIndex.One, Buttons.A);
                game.Run(() => Assert.False(session.gameMusicEnabled || session.gameSoundsEnabled || session.gameVibrationEnabled));
            }
            finally
            {
                // The flags are set back to true by hand, so the next test starts with music,
                // sounds and vibration on, however this test ended.
                KeyboardGamePads.ClearState(PlayerIndex.One);
                game.Run(() =>
                {
                    game.ScreenManager.SessionParameters.gameMusicEnabled = true;
                    game.ScreenManager.SessionParameters.gameSoundsEnabled = true;
                    game.ScreenManager.SessionParameters.gameVibrationEnabled = true;
                });
            }
        }

        /// <summary>
        /// On page 8, A opens an exit confirmation. B dismisses it back to the main menu, then A
        /// and A confirm. The ThankYou screen's background texture name shows which version of the
        /// screen a trial player got.
        /// </summary>
        [Fact]
        public void ExitFromPage8AsksToConfirmAndThankYouShowsTheUpsellToATrialPlayer()
        {
            game.StartAtMainMenu();
            try
            {
                // Seven pushes from page 1 land on page 8, as the first test's count shows.
                game.NextPage(7);
                game.Press(PlayerIndex.One, Buttons.A);
                MessageBoxScreen box = Assert.IsType<MessageBoxScreen>(game.Top);
                // The exact text pins which message box opened.
                game.Run(() => Assert.Equal("Are you sure you want to exit the game?", box.message));

                game.Press(PlayerIndex.One, Buttons.B);
                Assert.IsType<MainMenu>(game.Top);

                // The first A reopens the confirmation and the second confirms the exit.
                game.Press(PlayerIndex.One, Buttons.A);
                game.Press(PlayerIndex.One, Buttons.A);
                // The screen change takes several updates, so the test steps until ThankYou is
                // last in the screen list, with 60 as the limit.
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is ThankYou, 60);
                GameScreen thankYou = game.Top;
                // Trial mode is on here, because the tests that turn it off set it back to true.
                // The background therefore uses the Upsell texture.
                game.Run(() => Assert.Equal("Upsell", Field<Sprite>(thankYou, "BackgroundBase").mSpriteTexture.Name));
            }
            finally
            {
                KeyboardGamePads.ClearState(PlayerIndex.One);
            }
        }

        [Fact]
        public void ExitFromPage8ShowsThePaidPlayerTheThankYou()
        {
            game.StartAtMainMenu();
            // Turned off for this test only and set back to true in finally, since the other tests
            // start from a trial game.
            Guide.SimulateTrialMode = false;
            try
            {
                game.NextPage(7);
                game.Press(PlayerIndex.One, Buttons.A);
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is ThankYou, 60);
                GameScreen thankYou = game.Top;
                // With trial mode off, the same exit path picks the Thanks texture instead of
                // Upsell.
                game.Run(() => Assert.Equal("Thanks", Field<Sprite>(thankYou, "BackgroundBase").mSpriteTexture.Name));
            }
            finally
            {
                KeyboardGamePads.ClearState(PlayerIndex.One);
                Guide.SimulateTrialMode = true;
            }
        }

        /// <summary>
        /// Y on page 8 with nobody signed in gives a message box instead of a brag. Once player one
        /// is signed in, holding Y for several steps must print exactly one brag line.
        /// </summary>
        [Fact]
        public void BragOnPage8PrintsOneBragForASignedInPlayerAndOtherwiseShowsTheLiveProfileBox()
        {
            game.StartAtMainMenu();
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                game.NextPage(7);
                // No gamer is signed in yet, so Y gives the sign-in message instead of a brag.
                game.Press(PlayerIndex.One, Buttons.Y);
                MessageBoxScreen box = Assert.IsType<MessageBoxScreen>(game.Top);
                game.Run(() => Assert.Equal("Oops! Only a signed in live profile can brag.", box.message));
                game.Press(PlayerIndex.One, Buttons.B);
                Assert.IsType<MainMenu>(game.Top);

                // Sign-in happens on the game's thread, like every other change to gamer state in
                // these tests.
                game.Run(() => Gamer.SignedInGamers.SignIn(PlayerIndex.One));
                // Output is captured only after the box is gone, so the captured text holds
                // nothing but what the brag prints.
                Console.SetOut(output);
                // As long as a key press lasts.
                game.Hold(PlayerIndex.One, Buttons.Y, Vector2.Zero, 6);
                string brag = null;
                // The expected line is the fixed prefix plus the brag text the screen manager
                // holds at this point.
                game.Run(() => brag = "Message from One: " + game.ScreenManager.TellAFriendThisMessage);
                // The split output must equal a one-element array. A brag printed on each held
                // step would leave more than one entry.
                Assert.Equal(new[] { brag }, output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
            }
            finally
            {
                // The console goes back to the saved writer first, so a failed assertion can't
                // leave later tests writing into this StringWriter.
                Console.SetOut(console);
                KeyboardGamePads.ClearState(PlayerIndex.One);
                game.Run(() => Gamer.SignedInGamers.SignOut(PlayerIndex.One));
            }
        }

        /// <summary>
        /// Player two, not player one, holds X on page 8. The sign-in must go to that pad alone,
        /// and the marketplace may open at most once during the hold.
        /// </summary>
        [Fact]
        public void XOnPage8SignsInThePlayerWhoPressedItAndOpensTheMarketplaceAtMostOnce()
        {
            game.StartAtMainMenu();
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                game.NextPage(7);
                Console.SetOut(output);
                // The press comes from pad two while nobody is signed in, so the sign-in has to
                // follow the pad that pressed.
                game.Hold(PlayerIndex.Two, Buttons.X, Vector2.Zero, 6);

                game.Run(() =>
                {
                    Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.Two]);
                    // Assert.Single proves that no other pad was signed in together with pad two.
                    Assert.Single(Gamer.SignedInGamers);
                });
                string[] lines = output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
                // Holding X across steps may print at most one Marketplace line. The whole output
                // is passed as the failure message so any extra lines show.
                Assert.True(lines.Count(line => line.StartsWith("Marketplace")) <= 1, output.ToString());
            }
            finally
            {
                Console.SetOut(console);
                // Only player two's pad and sign-in were touched, so only they are undone.
                KeyboardGamePads.ClearState(PlayerIndex.Two);
                game.Run(() => Gamer.SignedInGamers.SignOut(PlayerIndex.Two));
            }
        }

        /// <summary>
        /// In trial mode, page 5 draws its message where the full game lists the hall of fame, and
        /// it asks for no sign-in and no storage device.
        /// </summary>
        [Fact]
        public void HallOfFamePage5ShowsATrialPlayerTheTrialMessage()
        {
            game.StartAtMainMenu();
            try
            {
                MainMenu menu = (MainMenu)game.Top;
                // Four pushes from page 1 reach page 5.
                game.NextPage(4);
                game.Step(10);

                // The message is drawn in white on the row where the full game lists the hall of
                // fame; the trial page asks for no sign-in and no storage device.
                Assert.Equal(5, game.Read<int>(menu, "currentMenuItem"));
                // The helper draws the menu into an off-screen target and counts white pixels on
                // the list's first row. Any white there shows the message was drawn.
                Assert.True(WhitePixelsOnTheHallOfFameRow(menu) > 0);
                game.Run(() =>
                {
                    Assert.Empty(Gamer.SignedInGamers);
                    // StorageDisk is still null: showing the trial page picked no storage device.
                    Assert.Null(game.ScreenManager.StorageDisk);
                });
            }
            finally
            {
                KeyboardGamePads.ClearState(PlayerIndex.One);
            }
        }

        /// <summary>
        /// Plays one aborted mission in the full game so that the hall of fame gets written. It
        /// then forgets the device and the loaded data and checks that page 5 reads the entry back
        /// from storage.
        /// </summary>
        [Fact]
        public void HallOfFamePage5ListsTheHallOfFameTheGameWroteInTheFullGame()
        {
            game.StartAtMainMenu();
            Guide.SimulateTrialMode = false;
            try
            {
                // Enrolled on page 3, the player's profile is read from the empty storage device; a
                // mission aborted from its pause menu books the abort and writes the hall of fame.
                game.Run(() => Gamer.SignedInGamers.SignIn(PlayerIndex.One));
                // Two pushes reach page 3. A there enrols the signed-in player, and StorageDisk
                // turns non-null once a device is picked.
                game.NextPage(2);
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => game.ScreenManager.StorageDisk != null);
                // The Simple chapter is shown directly behind a BackgroundScreen, skipping its
                // briefing.
                game.Show(new BackgroundScreen(), new GameplayScreen_Simple());
                game.Step(3);
                game.Press(PlayerIndex.One, Buttons.Start);
                PauseMenu pause = Assert.IsType<PauseMenu>(game.Top);
                // The stick pushes below are sent only after timeToMoveOn turns true, the point at
                // which the pause menu takes input.
                game.StepUntil(() => Field<bool>(pause, "timeToMoveOn"), 200);
                // Five pushes down move the highlight from the first row to the sixth, the abort
                // row.
                for (int row = 2; row <= 6; row++)
                    game.Hold(PlayerIndex.One, 0, new Vector2(0, -1), 1);
                // The first A picks abort and the second confirms it.
                game.Press(PlayerIndex.One, Buttons.A);
                game.Press(PlayerIndex.One, Buttons.A);
                // Leaving the mission ends with the main menu as the only screen, within 120
                // steps.
                game.StepUntil(() => game.ScreenManager.GetScreens().Length == 1 && game.ScreenManager.GetScreens()[0] is MainMenu, 120);

                // As in a new run: no storage device chosen yet, nothing read.
                game.Run(() =>
                {
                    // With both cleared, page 5 has to pick a device and read the file again. The
                    // count checked below therefore comes from storage, not from memory.
                    game.ScreenManager.StorageDisk = null;
                    game.ScreenManager.hallOfFameData.Clear();
                });
                MainMenu menu = (MainMenu)game.Top;
                game.NextPage(3);
                // The first push from page 4 stops on page 5.
                game.NextPage(1);
                game.Step(10);

                Assert.Equal(5, game.Read<int>(menu, "currentMenuItem"));
                // readyToListHallOfFameData turning true shows that page 5 finished loading its
                // list.
                Assert.True(game.Read<bool>(menu, "readyToListHallOfFameData"));
                // The one aborted mission is counted once, under the key "Player One".
                game.Run(() => Assert.Equal(1, game.ScreenManager.hallOfFameData["Player One"].NumberOfMissions));
            }
            finally
            {
                KeyboardGamePads.ClearState(PlayerIndex.One);
                game.Run(() => Gamer.SignedInGamers.SignOut(PlayerIndex.One));
                Guide.SimulateTrialMode = true;
            }
        }

        /// <summary>
        /// Opens the medal guide from page 6, moves its highlight by one row and one column, then
        /// leaves with B.
        /// </summary>
        [Fact]
        public void MedalGuidePage6OpensMovesAndBReturnsToTheMainMenu()
        {
            game.StartAtMainMenu();
            try
            {
                game.NextPage(5);
                game.Press(PlayerIndex.One, Buttons.A);
                // The guide opens over a few updates, so the test waits for it with 60 as the
                // limit.
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is MedalScreen, 60);
                MedalScreen medals = (MedalScreen)game.Top;

                // A negative stick Y moves down, as it does in the other tests here.
                game.Hold(PlayerIndex.One, 0, new Vector2(0, -1), 1);
                game.Hold(PlayerIndex.One, 0, new Vector2(1, 0), 1);
                // After one push down and one push right, the highlight reads row 2, column 2.
                Assert.Equal(2, game.Read<int>(medals, "HighlightedRow"));
                Assert.Equal(2, game.Read<int>(medals, "HighlightedColumn"));

                game.Press(PlayerIndex.One, Buttons.B);
                // B closes the guide. The test then waits until the main menu is the only screen,
                // so the guide is gone and not merely covered.
                game.StepUntil(() => game.ScreenManager.GetScreens().Length == 1 && game.ScreenManager.GetScreens()[0] is MainMenu, 120);
            }
            finally
            {
                KeyboardGamePads.ClearState(PlayerIndex.One);
            }
        }

        /// <summary>
        /// The pad that presses Y on the training sheet is the one signed in. Its first assignment,
        /// ended with success, returns to the sheet with the stage advanced, and the next Y opens
        /// the following assignment.
        /// </summary>
        [Fact]
        public void TrainingSheetSignsInThePadAskingAndAnAssignmentEndedWithSuccessReturnsToTheSheetWithTheNextStage()
        {
            game.StartAtMainMenu();
            try
            {
                game.OpenTrainingSheet();

                // Y from a player not signed in opens the sign-in for that pad only.
                game.Hold(PlayerIndex.Two, Buttons.Y, Vector2.Zero, 6);
                game.Run(() =>
                {
                    Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.Two]);
                    Assert.Single(Gamer.SignedInGamers);
                });

                // A second Y from the now signed-in pad opens the missile assignment.
                game.Press(PlayerIndex.Two, Buttons.Y);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is TrainingAcademy_FiringMissiles, 60);
                GameScreen assignment = game.Top;
                // A, held, starts the assignment once its instructions have been shown, then fires.
                KeyboardGamePads.SetState(PlayerIndex.Two, Buttons.A, Vector2.Zero, Vector2.Zero);
                // currentGameState is compared by its name, so the test needs no access to the
                // enum type.
                game.StepUntil(() => Field<object>(assignment, "currentGameState").ToString() == "AssignmentInProgress", 200);
                // A visible bullet shows that the held A fired after the assignment started.
                game.StepUntil(() => Field<List<Fireball>>(assignment, "shipBullets").Any(b => b.Visible), 60);

                // The fifth facility down ends it.
                game.Run(() => SetField(assignment, "facilitiesHit", 5));
                // Success puts the sheet back on top, and the stage then reads MissileTraining.
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is TrainingAcademy, 300);
                game.Run(() => Assert.Equal(ScreenManager.TraineePhase.MissileTraining, game.ScreenManager.AgentTrainingStage));

                // A is released and two steps pass, so the next Y arrives as a fresh press rather
                // than a held one.
                KeyboardGamePads.ClearState(PlayerIndex.Two);
                game.Step(2);
                game.Press(PlayerIndex.Two, Buttons.Y);
                // The next Y opens SharpShooter, the assignment after the missiles.
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is TrainingAcademy_SharpShooter, 60);
            }
            finally
            {
                KeyboardGamePads.ClearState(PlayerIndex.Two);
                game.Run(() => Gamer.SignedInGamers.SignOut(PlayerIndex.Two));
            }
        }

        /// <summary>
        /// In the full game, passing the driving assignment must write medal 51 into the profile on
        /// the storage device, not just into memory.
        /// </summary>
        [Fact]
        public void TheCarDrivePassedInTheFullGameSavesMedal51InTheProfile()
        {
            game.StartAtMainMenu();
            Guide.SimulateTrialMode = false;
            try
            {
                game.OpenTrainingSheet();
                // The four assignments before the drive passed.
                game.Run(() =>
                {
                    Gamer.SignedInGamers.SignIn(PlayerIndex.One);
                    game.ScreenManager.TraineeName = Gamer.SignedInGamers[PlayerIndex.One].Gamertag;
                    // Setting the stage by hand skips playing the earlier assignments. TraineeName
                    // takes the signed-in gamertag.
                    game.ScreenManager.AgentTrainingStage = ScreenManager.TraineePhase.ActiveWarfare;
                });
                game.Press(PlayerIndex.One, Buttons.Y);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is TrainingAcademy_CarDriving, 60);
                GameScreen drive = game.Top;
                // A stays held so the instructions pass and the drive starts.
                KeyboardGamePads.SetState(PlayerIndex.One, Buttons.A, Vector2.Zero, Vector2.Zero);
                game.StepUntil(() => Field<object>(drive, "currentGameState").ToString() == "AssignmentInProgress", 200);

                // Up drives the car on.
                Sprite car = game.Read<Sprite>(drive, "RaceCar");
                Vector2 start = Vector2.Zero, driven = Vector2.Zero;
                game.Run(() => start = car.Position);
                game.Hold(PlayerIndex.One, Buttons.DPadUp, Vector2.Zero, 20);
                game.Run(() => driven = car.Position);
                // Screen Y grows downward. With the car facing down, driving forward raises its Y.
                Assert.True(driven.Y > start.Y);

                // Checkpoints 1 to 4 taken, the car reaches checkpoint 5: facing down, its collision
                // box lies 20 to 60 px left of its position.
                game.Run(() =>
                {
                    SetField(drive, "lastHitNumber", 4);
                    // With the car 60 px right of checkpoint 5, its box, 20 to 60 px left of the
                    // car, covers 0 to 40 px right of the checkpoint's position. The chapter's own
                    // collision test then hits it on a later step.
                    car.Position = Field<Sprite>(drive, "TrainingAcademy_Car_Number5").Position + new Vector2(60, 0);
                });
                // Passing the drive returns to the sheet within 120 steps.
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is TrainingAcademy, 120);
                game.Run(() =>
                {
                    Assert.Equal(ScreenManager.TraineePhase.CarDriving, game.ScreenManager.AgentTrainingStage);
                    StorageDevice device = game.ScreenManager.StorageDisk;
                    // A fresh MainMenu is used only to read the profile back from the device. This
                    // proves the medal was written to storage.
                    Assert.True(new MainMenu().RetrievePlayerProfile(device, PlayerIndex.One).Medal51_WellTrained);
                });
            }
            finally
            {
                KeyboardGamePads.ClearState(PlayerIndex.One);
                game.Run(() => Gamer.SignedInGamers.SignOut(PlayerIndex.One));
                Guide.SimulateTrialMode = true;
            }
        }

        /// <summary>
        /// The training pause menu's three rows, in turn: resume goes back to the assignment, abort
        /// goes to the sheet, and the third row leaves for the main menu.
        /// </summary>
        [Fact]
        public void TrainingPauseMenuResumesAbortsToTheSheetAndLeavesForMissionControl()
        {
            game.StartAtMainMenu();
            try
            {
                game.OpenTrainingSheet();
                // The helper below presses Y as player one, so player one must be signed in first.
                game.Run(() => Gamer.SignedInGamers.SignIn(PlayerIndex.One));

                // Resume.
                PauseMenu_TrainingAcademy pause = StartAssignmentAndPause();
                game.Press(PlayerIndex.One, Buttons.A);
                // Resume removes the pause menu and leaves the assignment on top.
                game.StepUntil(() => !game.ScreenManager.GetScreens().Contains(pause), 60);
                Assert.IsType<TrainingAcademy_FiringMissiles>(game.Top);

                // Abort the assignment: d-pad down selects the second row.
                game.Press(PlayerIndex.One, Buttons.Start);
                // The pause menu is waited on again before the d-pad, so the push isn't lost.
                pause = Assert.IsType<PauseMenu_TrainingAcademy>(game.Top);
                game.StepUntil(() => Field<bool>(pause, "timeToMoveOn"), 200);
                game.Press(PlayerIndex.One, Buttons.DPadDown);
                game.Press(PlayerIndex.One, Buttons.A);
                game.Press(PlayerIndex.One, Buttons.A);
                // Aborting leaves the sheet as the only screen.
                game.StepUntil(() => game.ScreenManager.GetScreens().Length == 1 && game.ScreenManager.GetScreens()[0] is TrainingAcademy, 120);

                // Mission control: the third row.
                pause = StartAssignmentAndPause();
                game.Press(PlayerIndex.One, Buttons.DPadDown);
                game.Press(PlayerIndex.One, Buttons.DPadDown);
                game.Press(PlayerIndex.One, Buttons.A);
                game.Press(PlayerIndex.One, Buttons.A);
                // Leaving for mission control drops the sheet as well, leaving the main menu
                // alone.
                game.StepUntil(() => game.ScreenManager.GetScreens().Length == 1 && game.ScreenManager.GetScreens()[0] is MainMenu, 120);
            }
            finally
            {
                KeyboardGamePads.ClearState(PlayerIndex.One);
                game.Run(() => Gamer.SignedInGamers.SignOut(PlayerIndex.One));
            }
        }

        /// <summary>
        /// On page 3, the first A signs the player in and the second enrols. Y then leads through
        /// the profile and the difficulty to the GP1 briefing.
        /// </summary>
        [Fact]
        public void NewMissionFromPage3EnrolsAndOpensTheProfileTheDifficultyAndTheGP1Briefing()
        {
            game.StartAtMainMenu();
            try
            {
                MainMenu menu = (MainMenu)game.Top;
                game.NextPage(2);
                // The first A signs in the player, the second enrols.
                game.Press(PlayerIndex.One, Buttons.A);
                game.Run(() => Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.One]));
                game.Press(PlayerIndex.One, Buttons.A);
                // leaderHasEnrolled turns true only after the second A.
                Assert.True(game.Read<bool>(menu, "leaderHasEnrolled"));

                game.Press(PlayerIndex.One, Buttons.Y);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is PlayerProfileScreen, 60);
                GameScreen profile = game.Top;
                // The profile is pressed only once its timeToMoveOn is true.
                game.StepUntil(() => Field<bool>(profile, "timeToMoveOn"), 200);
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is MissionLevel, 60);

                MissionLevel level = (MissionLevel)game.Top;
                game.StepUntil(() => Field<bool>(level, "timeToMoveOn"), 200);
                // The highlight starts on the middle row; d-pad up moves it to the top one.
                game.Press(PlayerIndex.One, Buttons.DPadUp);
                // currentLevel counts from 1, so the top row reads 1.
                Assert.Equal(1, game.Read<int>(level, "currentLevel"));
                game.Press(PlayerIndex.One, Buttons.A);
                // A on the top difficulty opens the first chapter's briefing.
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is MissionObjectiveScreen_GP1, 60);
            }
            finally
            {
                KeyboardGamePads.ClearState(PlayerIndex.One);
                game.Run(() => Gamer.SignedInGamers.SignOut(PlayerIndex.One));
            }
        }

        /// <summary>
        /// Y on the training sheet starts the assignment; Start pauses it once the pause menu
        /// takes input.
        /// </summary>
        PauseMenu_TrainingAcademy StartAssignmentAndPause()
        {
            // The training sheet must be on top and player one signed in. Y there opens the
            // missile assignment.
            game.Press(PlayerIndex.One, Buttons.Y);
            game.StepUntil(() => game.ScreenManager.GetScreens().Last() is TrainingAcademy_FiringMissiles, 60);
            game.Press(PlayerIndex.One, Buttons.Start);
            PauseMenu_TrainingAcademy pause = Assert.IsType<PauseMenu_TrainingAcademy>(game.Top);
            // The menu is returned only once timeToMoveOn is true, so callers can press at once.
            game.StepUntil(() => Field<bool>(pause, "timeToMoveOn"), 200);
            return pause;
        }

        /// <summary>
        /// Draws the main menu alone and counts the white pixels on the hall of fame's first row.
        /// </summary>
        int WhitePixelsOnTheHallOfFameRow(MainMenu menu)
        {
            // Written inside the lambda and returned after game.Run, which runs the drawing on the
            // game's thread.
            int white = 0;
            game.Run(() =>
            {
                GraphicsDevice device = game.Game.GraphicsDevice;
                // The menu is drawn into a target the size of the viewport, so its pixels can be
                // read without touching the back buffer.
                using (RenderTarget2D target = new RenderTarget2D(device, device.Viewport.Width, device.Viewport.Height))
                {
                    device.SetRenderTarget(target);
                    // Drawing this screen alone keeps the screens behind it from adding white
                    // pixels.
                    menu.Draw(new GameTime());
                    // The target is unbound before GetData, because XNA can't read a target while
                    // it is still set on the device.
                    device.SetRenderTarget(null);
                    Color[] pixels = new Color[target.Width * target.Height];
                    target.GetData(pixels);
                    // The row's left edge and top come from the menu's own layout fields,
                    // truncated to whole pixels.
                    int left = (int)Field<float>(menu, "hofXpositionCell1"), top = (int)Field<float>(menu, "hofRowYPosition");
                    // Counts the pixels in 20 rows of 500 px each, read row by row. For example,
                    // with a width of 1280, left at 100 and top at 300, the first run starts at
                    // index 300 * 1280 + 100 = 384100.
                    for (int y = top; y < top + 20; y++)
                        white += pixels.Skip(y * target.Width + left).Take(500).Count(pixel => pixel == Color.White);
                }
            });
            return white;
        }
    }
}
