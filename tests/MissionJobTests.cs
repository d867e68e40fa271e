/*
 * Plays the single-player mission in the real game one part at a time. Each test enrols player one
 * on page 3. Chapter tests then open a briefing with OpenBriefing at the stage the chapter before
 * would leave, play a little, and force the end by writing private fields with SetField. The saved
 * stage is then read back from storage with SavedMission. Further tests cover resume, a profile
 * that fails to load, the pause menu's rows and the profile screens. Every test ends in CleanUp,
 * which clears player one's pad, signs the player out and turns trial mode back on.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;
using static GameStateManagement.Tests.GameFixture;

namespace GameStateManagement.Tests
{
    /// <summary>
    /// The single-player mission's jobs: each chapter from its briefing, resume, the pause menu
    /// and the player profile, run in the real game from the main menu.
    /// </summary>
    [Collection("Game")]
    public class MissionJobTests
    {
        /// <summary>
        /// The running game shared by the "Game" collection. It carries sign-ins, pad state and
        /// trial mode from test to test unless CleanUp undoes them.
        /// </summary>
        readonly GameFixture game;

        public MissionJobTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Reaches the first chapter through the menus as a player would, flies it briefly, then
        /// jumps it to its end. The save in storage must then read stage 4, with the GP4 briefing
        /// on top.
        /// </summary>
        [Fact]
        public void GameplayScreenSimpleFromTheGP1BriefingEndsAtTheGP4BriefingWithStage4Saved()
        {
            game.StartAtMainMenu();
            try
            {
                // Full game, so enrolment picks the storage device that SavedMission reads.
                EnrolPlayerOne(true);
                // Y opens the profile, A the difficulty, A the GP1 briefing, A the chapter.
                game.Press(PlayerIndex.One, Buttons.Y);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is PlayerProfileScreen);
                game.HoldUntilOnTop<MissionLevel>(PlayerIndex.One, Buttons.A);
                game.HoldUntilOnTop<MissionObjectiveScreen_GP1>(PlayerIndex.One, Buttons.A);
                // HoldUntilOnTop hands back the screen it waited for, which later steps read and
                // change.
                GameScreen chapter = game.HoldUntilOnTop<GameplayScreen_Simple>(PlayerIndex.One, Buttons.A);

                // The gunship flies forward and fires.
                game.Hold(PlayerIndex.One, Buttons.A, new Vector2(1, 0), 30);
                game.Run(() =>
                {
                    Assert.True(Field<float>(chapter, "currentGamePosition") > 0);
                    Assert.True(Field<int>(chapter, "JetMissileCount") < 125);
                    // Jumping currentGamePosition to Stage2Length ends the chapter without flying
                    // the whole distance.
                    SetField(chapter, "currentGamePosition", (float)game.ScreenManager.Stage2Length);
                });

                // SavedMission reads from storage, so this waits for the chapter's own save rather
                // than an in-memory value.
                game.StepUntil(() => SavedMission().StageLevel == 4);
                Assert.IsType<MissionObjectiveScreen_GP4>(game.Top);
                // The chapter's statistics keep the missiles fired during the flight.
                game.Run(() => Assert.True(game.ScreenManager.CurrentStageStatistics._missilesUsed > 0));
            }
            finally
            {
                CleanUp();
            }
        }

        [Fact]
        public void GameplayScreenFinalAmbushFromTheGP4BriefingEndsAtTheTraderJozeBriefingWithStage5Saved()
        {
            game.StartAtMainMenu();
            try
            {
                EnrolPlayerOne(true);
                // Stage 4, as the first chapter leaves it.
                OpenBriefing(new MissionObjectiveScreen_GP4(), 4);
                GameScreen chapter = game.HoldUntilOnTop<GameplayScreen_FinalAmbush>(PlayerIndex.One, Buttons.A);

                // HelicopterGunship is the sprite the player moves in this chapter.
                PlayForward(chapter, "HelicopterGunship");
                // Stage4Length ends this chapter just as Stage2Length ended the first one.
                game.Run(() => SetField(chapter, "currentGamePosition", (float)game.ScreenManager.Stage4Length));

                game.StepUntil(() => SavedMission().StageLevel == 5);
                Assert.IsType<MissionObjectiveScreen_TraderJoze>(game.Top);
            }
            finally
            {
                CleanUp();
            }
        }

        /// <summary>
        /// At the first shop, a grenade is affordable and the long shot is not. Leaving saves stage
        /// 6 with the remaining points and grenades.
        /// </summary>
        [Fact]
        public void TraderJoseSellsOneGrenadeRefusesTheLongShotForWantOfPointsAndEndsAtTheGBBriefingWithStage6Saved()
        {
            game.StartAtMainMenu();
            try
            {
                EnrolPlayerOne(true);
                // The points the chapter before left: a grenade (3000) but not the long shot (17000).
                game.Run(() => game.ScreenManager.PointsEarned = 4000);
                OpenBriefing(new MissionObjectiveScreen_TraderJoze(), 5);
                game.HoldUntilOnTop<TraderJose>(PlayerIndex.One, Buttons.A);

                // Right highlights the grenades; A asks to confirm, A buys.
                game.Hold(PlayerIndex.One, 0, new Vector2(1, 0), 2);
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is MessageBoxScreen);
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is TraderJose);
                // One grenade bought brings the count to 4.
                game.Run(() => Assert.Equal(4, game.ScreenManager.GrenadeCount));

                // Left highlights the long shot; A is refused, no box opens.
                game.Hold(PlayerIndex.One, 0, new Vector2(-1, 0), 2);
                game.Press(PlayerIndex.One, Buttons.A);
                game.Step(5);
                Assert.IsType<TraderJose>(game.Top);

                // X asks to leave the shop once its hold is over; A leaves.
                game.HoldUntilOnTop<MessageBoxScreen>(PlayerIndex.One, Buttons.X);
                game.Press(PlayerIndex.One, Buttons.A);
                // Leaving the shop writes the save that the next lines read.
                game.StepUntil(() => SavedMission().StageLevel == 6);
                Assert.IsType<MissionObjectiveScreen_GB>(game.Top);
                game.Run(() =>
                {
                    Assert.Equal(4, SavedMission().TotalGrenadeCount);
                    // 4000 - 3000 = 1000 points remain after the grenade, and that is the value
                    // saved.
                    Assert.Equal(1000, SavedMission().TotalPoints);
                });
            }
            finally
            {
                CleanUp();
            }
        }

        /// <summary>
        /// In trial mode, the GB briefing shows the upsell. A there opens the marketplace, and the
        /// ground battle is never loaded.
        /// </summary>
        [Fact]
        public void ATrialPlayerGetsTheUpsellAtTheGBBriefingAndGoesNoFurther()
        {
            game.StartAtMainMenu();
            TextWriter standardOutput = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                // Trial mode, so enrolment waits for no storage device.
                EnrolPlayerOne(false);
                MissionObjectiveScreen_GB briefing = new MissionObjectiveScreen_GB();
                OpenBriefing(briefing, 6);
                // Output captured from here holds only what the briefing prints.
                Console.SetOut(output);

                // A on the upsell opens the marketplace (never X there: it quits the game).
                KeyboardGamePads.SetState(PlayerIndex.One, Buttons.A, Vector2.Zero, Vector2.Zero);
                // The marketplace line names the pad that pressed, One.
                game.StepUntil(() => output.ToString().Contains("Marketplace for One"));
                KeyboardGamePads.ClearState(PlayerIndex.One);
                // A is released and 30 more steps pass, showing the briefing stays put with no
                // chapter behind it.
                game.Step(30);

                Assert.Same(briefing, game.Top);
                // ScreenTypes must not include GroundBattle: the chapter was never loaded.
                Assert.DoesNotContain(typeof(GroundBattle), game.ScreenTypes());
                // time2ShowUpsell stays true after the marketplace opened.
                game.Run(() => Assert.True(Field<bool>(briefing, "time2ShowUpsell")));
            }
            finally
            {
                Console.SetOut(standardOutput);
                CleanUp();
            }
        }

        [Fact]
        public void GroundBattleFromTheGBBriefingEndsAtTheTraderJoze2BriefingWithStage7Saved()
        {
            game.StartAtMainMenu();
            try
            {
                EnrolPlayerOne(true);
                OpenBriefing(new MissionObjectiveScreen_GB(), 6);
                GameScreen chapter = game.HoldUntilOnTop<GroundBattle>(PlayerIndex.One, Buttons.A);

                // Agent_One is the sprite the player moves on foot in this chapter.
                PlayForward(chapter, "Agent_One");
                // A currentGamePosition of 35 ends this chapter, as the stage 7 save below shows.
                game.Run(() => SetField(chapter, "currentGamePosition", 35f));

                game.StepUntil(() => SavedMission().StageLevel == 7);
                Assert.IsType<MissionObjectiveScreen_TraderJoze2>(game.Top);
            }
            finally
            {
                CleanUp();
            }
        }

        [Fact]
        public void TraderJoseEBSellsBulletsAndEndsAtTheEBBriefingWithStage8Saved()
        {
            game.StartAtMainMenu();
            try
            {
                EnrolPlayerOne(true);
                // The points that the first shop's test saw saved after one grenade.
                game.Run(() => game.ScreenManager.PointsEarned = 1000);
                OpenBriefing(new MissionObjectiveScreen_TraderJoze2(), 7);
                game.HoldUntilOnTop<TraderJoseEB>(PlayerIndex.One, Buttons.A);

                // Right, down highlights the bullets; A asks to confirm, A buys ten.
                game.Hold(PlayerIndex.One, 0, new Vector2(1, 0), 2);
                game.Hold(PlayerIndex.One, 0, new Vector2(0, -1), 2);
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is MessageBoxScreen);
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is TraderJoseEB);
                // Ten bullets bought bring the count to 60, so 50 were held before.
                game.Run(() => Assert.Equal(60, game.ScreenManager.BulletCount));

                game.HoldUntilOnTop<MessageBoxScreen>(PlayerIndex.One, Buttons.X);
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => SavedMission().StageLevel == 8);
                Assert.IsType<MissionObjectiveScreen_EB>(game.Top);
                // The stage 8 save keeps the bought bullets.
                game.Run(() => Assert.Equal(60, SavedMission().TotalBulletCount));
            }
            finally
            {
                CleanUp();
            }
        }

        [Fact]
        public void EngageTheBossFromTheEBBriefingEndsAtTheCarChaseBriefingWithStage9Saved()
        {
            game.StartAtMainMenu();
            try
            {
                EnrolPlayerOne(true);
                OpenBriefing(new MissionObjectiveScreen_EB(), 8);
                GameScreen chapter = game.HoldUntilOnTop<EngageTheBoss>(PlayerIndex.One, Buttons.A);

                PlayForward(chapter, "Agent_One");
                // A currentGamePosition of 36 ends this chapter.
                game.Run(() => SetField(chapter, "currentGamePosition", 36f));

                game.StepUntil(() => SavedMission().StageLevel == 9);
                Assert.IsType<MissionObjectiveScreen_CarChase>(game.Top);
            }
            finally
            {
                CleanUp();
            }
        }

        /// <summary>
        /// The last chapter: the agent's car drives and brakes, and then catches the other car.
        /// After the medals screen and leaving the mission, both the profile and the hall of fame
        /// file must hold this mission.
        /// </summary>
        [Fact]
        public void CarChaseCapturedShowsTheAwardedMedalsAndSavesTheProfileAndTheHallOfFame()
        {
            game.StartAtMainMenu();
            try
            {
                EnrolPlayerOne(true);
                OpenBriefing(new MissionObjectiveScreen_CarChase(), 9);
                GameScreen chapter = game.HoldUntilOnTop<CarChase>(PlayerIndex.One, Buttons.A);

                // The right trigger drives the agent's car on.
                Vector2 start = Vector2.Zero;
                game.Run(() => start = Field<Sprite>(chapter, "AgentsCar").Position);
                game.Hold(PlayerIndex.One, Buttons.RightTrigger, Vector2.Zero, 30);
                // Braking into reverse and letting go rolls the car back to rest on the road.
                game.Hold(PlayerIndex.One, Buttons.LeftTrigger, Vector2.Zero, 40);
                // 200 idle steps let the car come to rest after the triggers are released.
                game.Step(200);
                game.Run(() =>
                {
                    // The resting speed is exactly 0.1, not 0.
                    Assert.Equal(0.1f, Field<float>(chapter, "currentCarSpeed"));
                    Assert.NotEqual(start, Field<Sprite>(chapter, "AgentsCar").Position);
                    // The agent catches Ozaka's car; the chapter's own collision test captures him.
                    Field<Sprite>(chapter, "AgentsCar").Position = Field<Sprite>(chapter, "EnemyCar").Position;
                });
                // The status enum is compared by its name, like the game states elsewhere.
                game.StepUntil(() => Field<object>(chapter, "OzakasStatus").ToString() == "Captured");

                // X shows the medals, B closes them, B again ends the mission.
                game.Press(PlayerIndex.One, Buttons.X);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is AwardedMedals);
                game.Press(PlayerIndex.One, Buttons.B);
                // B on the medals screen returns to the chapter itself, not to a new screen.
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() == chapter);
                game.Press(PlayerIndex.One, Buttons.B);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is MainMenu);

                game.Run(() =>
                {
                    // EndShowStorageDeviceSelector waits on the result of Begin, so the device is
                    // in hand on the next line.
                    StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
                    Assert.Equal(1, new MainMenu().RetrievePlayerProfile(device, PlayerIndex.One).SuccessfulMissions);
                    string[] hallOfFame;
                    using (StorageContainer container = device.OpenContainer("Kapture"))
                        hallOfFame = File.ReadAllLines(Path.Combine(container.Path, "HallOfFame.sav"));
                    HallOfFame entry = new HallOfFame();
                    // Decode returns whether the line could be parsed, so this is checked before
                    // the name is read.
                    Assert.True(entry.Decode(hallOfFame[0]));
                    Assert.Equal("Player One", entry.ProfileName);
                });
            }
            finally
            {
                CleanUp();
            }
        }

        /// <summary>
        /// A mission saved at stage 7 is resumed with X on page 3. The shop for that stage loads
        /// under the profile screen, and the saved points and bullets are restored.
        /// </summary>
        [Fact]
        public void ResumeOnPage3ReopensTheSavedStageWithItsStats()
        {
            game.StartAtMainMenu();
            try
            {
                game.Run(() =>
                {
                    ScreenManager.PlayerMissionStats saved = new ScreenManager.PlayerMissionStats();
                    saved.StageLevel = 7;
                    saved.TotalPoints = 4200;
                    saved.TotalBulletCount = 80;
                    Gamer.SignedInGamers.SignIn(PlayerIndex.One);
                    StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
                    // The save is written before enrolment, so page 3 finds it.
                    StorageHandler.SaveCurrentGameStats(device, PlayerIndex.One, saved);
                });
                EnrolPlayerOne(true);

                game.Press(PlayerIndex.One, Buttons.X);
                // The shop is loaded somewhere in the screen list while the profile screen stays
                // on top.
                game.StepUntil(() => game.ScreenManager.GetScreens().Any(s => s is TraderJoseEB));
                Assert.IsType<PlayerProfileScreen>(game.Top);
                game.Run(() =>
                {
                    Assert.Equal(4200, game.ScreenManager.PointsEarned);
                    // Both values equal what was saved, not defaults.
                    Assert.Equal(80, game.ScreenManager.BulletCount);
                });
            }
            finally
            {
                CleanUp();
            }
        }

        /// <summary>
        /// A profile file that can't be read brings up an error box. Holding A through that box
        /// enrols again, and the device selector runs anew.
        /// </summary>
        [Fact]
        public void AProfileThatFailsToLoadOnPage3ShowsTheErrorAndTheNextEnrolmentPicksADeviceAgain()
        {
            game.StartAtMainMenu();
            try
            {
                game.Run(() =>
                {
                    Gamer.SignedInGamers.SignIn(PlayerIndex.One);
                    StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
                    using (StorageContainer container = device.OpenContainer("Kapture"))
                        File.WriteAllText(Path.Combine(container.Path, Gamer.SignedInGamers[PlayerIndex.One].Gamertag + "_Profile.sav"), "not a profile");
                });
                EnrolPlayerOne(true);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is MessageBoxScreen);
                // The device chosen for the failed load is kept, to be compared with the next one.
                StorageDevice first = game.Read<StorageDevice>(game.ScreenManager, "StorageDisk");

                // A on the error box closes it and, held on, enrols again: the device selector
                // is shown anew.
                game.Hold(PlayerIndex.One, Buttons.A, Vector2.Zero, 10);
                // A different StorageDisk object shows that the selector ran again.
                game.StepUntil(() => game.ScreenManager.StorageDisk != first, 60);
            }
            finally
            {
                CleanUp();
            }
        }

        /// <summary>
        /// In a chapter's pause menu, checks each row in order: resume, the screens that close with
        /// B, brag, abort with its saved failure, and quit to the main menu.
        /// </summary>
        [Fact]
        public void PauseMenuInAMissionResumesShowsMedalsProfileBragAndMedalGuideAbortsAndQuits()
        {
            game.StartAtMainMenu();
            TextWriter standardOutput = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                EnrolPlayerOne(true);
                OpenBriefing(new MissionObjectiveScreen_GP4(), 4);
                GameScreen chapter = game.HoldUntilOnTop<GameplayScreen_FinalAmbush>(PlayerIndex.One, Buttons.A);

                // Resume.
                GameScreen pause = OpenPauseMenu();
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() == chapter);

                // Awarded medals, the profile and the medal guide each close with B.
                pause = OpenPauseMenu();
                // Rows two to five in order. A null entry stands for brag, which opens no screen.
                foreach (Type item in new[] { typeof(AwardedMedals), typeof(PlayerProfileScreen), null, typeof(MedalScreen) })
                {
                    // Each pass moves down first, so the pass for row n starts on row n - 1.
                    game.Hold(PlayerIndex.One, 0, new Vector2(0, -1), 2);
                    if (item == null)
                    {
                        // Brag prints the current brag.
                        Console.SetOut(output);
                        game.Press(PlayerIndex.One, Buttons.A);
                        game.Step(2);
                        Console.SetOut(standardOutput);
                        // Only the prefix is checked, with Contains; the brag text itself is not
                        // compared.
                        Assert.Contains("Message from One: ", output.ToString());
                        continue;
                    }
                    game.Press(PlayerIndex.One, Buttons.A);
                    game.StepUntil(() => game.ScreenManager.GetScreens().Last().GetType() == item);
                    game.HoldUntilOnTop<PauseMenu>(PlayerIndex.One, Buttons.B);
                    // The loop waits for timeToMoveOn again before the next push, so it isn't
                    // lost.
                    game.StepUntil(() => Field<bool>(pause, "timeToMoveOn"));
                }

                // Abort, confirmed: the failure is booked in the saved profile.
                game.Hold(PlayerIndex.One, 0, new Vector2(0, -1), 2);
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is MessageBoxScreen);
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is MainMenu);
                game.Run(() =>
                {
                    StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
                    // The profile read back from storage counts the abort as one failed mission.
                    Assert.Equal(1, new MainMenu().RetrievePlayerProfile(device, PlayerIndex.One).FailedMissions);
                });

                // Quit, confirmed, leads to the main menu (mission control), not out of the game.
                game.Run(() => LoadingScreen.Load(game.ScreenManager, false, new GameplayScreen_FinalAmbush()));
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is GameplayScreen_FinalAmbush);
                OpenPauseMenu();
                // Six pushes from the first row reach quit, the seventh row.
                for (int i = 0; i < 6; i++)
                    game.Hold(PlayerIndex.One, 0, new Vector2(0, -1), 2);
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is MessageBoxScreen);
                // This A confirms the box that quitting opens in the full game.
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => game.ScreenManager.GetScreens().Length == 1 && game.ScreenManager.GetScreens()[0] is MainMenu);
            }
            finally
            {
                Console.SetOut(standardOutput);
                CleanUp();
            }
        }

        [Fact]
        public void ATrialPlayerQuitsAMissionFromThePauseMenuStraightToTheMainMenu()
        {
            game.StartAtMainMenu();
            try
            {
                EnrolPlayerOne(false);
                OpenBriefing(new MissionObjectiveScreen_GP4(), 4);
                game.HoldUntilOnTop<GameplayScreen_FinalAmbush>(PlayerIndex.One, Buttons.A);

                // Quit is the seventh row; from stage 4 on the full game asks to save, a trial not.
                OpenPauseMenu();
                for (int i = 0; i < 6; i++)
                    game.Hold(PlayerIndex.One, 0, new Vector2(0, -1), 2);
                // A single A is enough: no confirmation box opens in a trial.
                game.Press(PlayerIndex.One, Buttons.A);
                game.StepUntil(() => game.ScreenManager.GetScreens().Length == 1 && game.ScreenManager.GetScreens()[0] is MainMenu, 120);
                // The chapter's particle systems leave with it: only gamer services and the
                // screen manager stay.
                game.Run(() => Assert.Equal(2, game.Game.Components.Count));
            }
            finally
            {
                CleanUp();
            }
        }

        [Fact]
        public void PlayerProfileAndEarnedMedalsShowTheSavedProfile()
        {
            game.StartAtMainMenu();
            try
            {
                game.Run(() =>
                {
                    // Saved before enrolment, so the profile screen shows these values.
                    ScreenManager.PlayerProfile saved = new ScreenManager.PlayerProfile();
                    saved.SuccessfulMissions = 3;
                    saved.Medal41_BullsEye = true;
                    Gamer.SignedInGamers.SignIn(PlayerIndex.One);
                    StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
                    StorageHandler.SavePlayerProfile(device, PlayerIndex.One, saved);
                });
                EnrolPlayerOne(true);

                game.Press(PlayerIndex.One, Buttons.Y);
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() is PlayerProfileScreen);
                GameScreen profile = game.Top;
                // The profile screen holds the saved counts, not a fresh profile.
                game.Run(() => Assert.Equal(3, Field<ScreenManager.PlayerProfile>(profile, "agentProfile").SuccessfulMissions));

                // Start opens the earned medals of the profile shown.
                GameScreen medals = game.HoldUntilOnTop<EarnedMedals>(PlayerIndex.One, Buttons.Start);
                game.Run(() => Assert.True(Field<ScreenManager.PlayerProfile>(medals, "agentProfile").Medal41_BullsEye));
                game.Press(PlayerIndex.One, Buttons.B);
                // B on the medals returns to the same profile screen instance.
                game.StepUntil(() => game.ScreenManager.GetScreens().Last() == profile);
            }
            finally
            {
                CleanUp();
            }
        }

        /// <summary>
        /// Signs player one in, turns the main menu to page 3 and enrols the pad with A; in the
        /// full game the enrolment also picks the storage device.
        /// </summary>
        void EnrolPlayerOne(bool fullGame)
        {
            game.Run(() =>
            {
                // Trial mode is set first, so page 3 already sees it when A enrols.
                Guide.SimulateTrialMode = !fullGame;
                // Sign-in is skipped when a test already signed the player in to write files.
                if (Gamer.SignedInGamers[PlayerIndex.One] == null)
                    Gamer.SignedInGamers.SignIn(PlayerIndex.One);
            });
            game.NextPage(2);
            game.Press(PlayerIndex.One, Buttons.A);
            // A trial enrolment picks no storage device, so there is nothing to wait for.
            if (fullGame)
                game.StepUntil(() => game.ScreenManager.StorageDisk != null);
        }

        /// <summary>
        /// Opens a chapter's briefing as the chapter before it does at its end.
        /// </summary>
        void OpenBriefing(GameScreen briefing, int stageLevel)
        {
            game.Run(() =>
            {
                // A one-player mission, as Y on page 3 starts it.
                game.ScreenManager.Is2PlayerGame = false;
                // Set in memory only; nothing is written to storage here.
                game.ScreenManager.LeaderMissionStats.StageLevel = stageLevel;
                LoadingScreen.Load(game.ScreenManager, true, new BackgroundScreen(), briefing);
            });
            // The wait is for this briefing instance itself to be last, so callers can press at
            // once.
            game.StepUntil(() => game.ScreenManager.GetScreens().Last() == briefing);
        }

        /// <summary>
        /// Moves forward for half a second and sees the player's jet or agent move.
        /// </summary>
        void PlayForward(GameScreen chapter, string mover)
        {
            Vector2 start = Vector2.Zero;
            // The position is read on the game's thread, both before and after the stick is held.
            game.Run(() => start = Field<Sprite>(chapter, mover).Position);
            // 30 steps of stick right with no button held.
            game.Hold(PlayerIndex.One, 0, new Vector2(1, 0), 30);
            game.Run(() => Assert.NotEqual(start, Field<Sprite>(chapter, mover).Position));
        }

        /// <summary>
        /// Start pauses the chapter; returns the pause menu once it takes input.
        /// </summary>
        GameScreen OpenPauseMenu()
        {
            game.Press(PlayerIndex.One, Buttons.Start);
            game.StepUntil(() => game.ScreenManager.GetScreens().Last() is PauseMenu);
            GameScreen pause = game.Top;
            // Callers press only after timeToMoveOn is true, or the press could be lost.
            game.StepUntil(() => Field<bool>(pause, "timeToMoveOn"));
            return pause;
        }

        /// <summary>
        /// The mission saved for player one in the storage folder (stage 0 when none); call it on
        /// the game's thread.
        /// </summary>
        static ScreenManager.PlayerMissionStats SavedMission()
        {
            StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
            bool found = false;
            // found reports whether a save exists for player one on that device.
            ScreenManager.PlayerMissionStats saved = StorageHandler.ResumeSavedMission(device, PlayerIndex.One, ref found, true);
            if (!found)
                saved.StageLevel = 0;
            return saved;
        }

        void CleanUp()
        {
            // The pad is cleared outside game.Run, while sign-out and trial mode are set on the
            // game's thread.
            KeyboardGamePads.ClearState(PlayerIndex.One);
            game.Run(() =>
            {
                Gamer.SignedInGamers.SignOut(PlayerIndex.One);
                // Trial mode goes back on, the setting every test starts from.
                Guide.SimulateTrialMode = true;
            });
        }
    }
}
