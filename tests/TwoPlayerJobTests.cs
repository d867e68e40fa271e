using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;
using static GameStateManagement.Tests.GameFixture;

namespace GameStateManagement.Tests
{
    /// <summary>
    /// The two-player jobs, run in the real game from the main menu.
    /// </summary>
    [Collection("Game")]
    public class TwoPlayerJobTests
    {
        static readonly Vector2 Right = new Vector2(1, 0), Left = new Vector2(-1, 0),
            Up = new Vector2(0, 1), Down = new Vector2(0, -1);

        readonly GameFixture game;

        public TwoPlayerJobTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void APartnerIsRefusedOnTheProfileScreenToATrialPlayer()
        {
            game.StartAtMainMenu();
            Gamer.SignedInGamers.SignIn(PlayerIndex.One);
            try
            {
                // Y opens the profile screen over the difficulty menu.
                EnrolOnPage3();
                game.HoldUntilOnTop<PlayerProfileScreen>(PlayerIndex.One, Buttons.Y);
                // The partner's X brings a box, and pad 2 is not even asked to sign in; B closes it.
                MessageBoxScreen box = game.HoldUntilOnTop<MessageBoxScreen>(PlayerIndex.Two, Buttons.X);
                Assert.Equal("Sorry, two player mode not enabled in the trial version of the game.", box.message);
                Assert.False(game.ScreenManager.Is2PlayerGame);
                Assert.Null(Gamer.SignedInGamers[PlayerIndex.Two]);

                game.Press(PlayerIndex.Two, Buttons.B);
                game.Step(2);
                Assert.IsType<PlayerProfileScreen>(game.Top);
            }
            finally
            {
                KeyboardGamePads.ClearState(PlayerIndex.Two);
                Gamer.SignedInGamers.SignOut(PlayerIndex.One);
            }
        }

        [Fact]
        public void TwoPlayersEnrolOnTheProfileScreenAndPlayFromTwoPlayerGP1ToTheTwoPlayerCarChase()
        {
            game.StartAtMainMenu();
            Guide.SimulateTrialMode = false;
            Gamer.SignedInGamers.SignIn(PlayerIndex.One);
            try
            {
                // Y opens the profile screen over the difficulty menu.
                EnrolOnPage3();
                game.HoldUntilOnTop<PlayerProfileScreen>(PlayerIndex.One, Buttons.Y);
                // The partner's X signs pad 2 in through the Guide, then enrols it.
                KeyboardGamePads.SetState(PlayerIndex.Two, Buttons.X, Vector2.Zero, Vector2.Zero);
                game.StepUntil(() => game.ScreenManager.Is2PlayerGame);
                KeyboardGamePads.ClearState(PlayerIndex.Two);
                // The Guide closes once every pad is let go.
                game.Step(1);
                Assert.False(Guide.IsVisible);
                Assert.Equal(PlayerIndex.Two, game.ScreenManager.ActiveControllers[1]);
                Assert.Equal("Player Two", game.ScreenManager.LeaderMissionStats.SubordinateName);

                // A leaves the profile, picks the difficulty and starts the GP1 briefing.
                game.HoldUntilOnTop<MissionObjectiveScreen_GP1>(PlayerIndex.One, Buttons.A);
                PlayTheJets(game.HoldUntilOnTop<TwoPlayer_GP1>(PlayerIndex.One, Buttons.A), game.ScreenManager.Stage2Length);
                // Each chapter's own code opens the next briefing (0: no button held).
                game.HoldUntilOnTop<MissionObjectiveScreen_GP4>(PlayerIndex.One, 0);
                PlayTheJets(game.HoldUntilOnTop<TwoPlayer_GP2>(PlayerIndex.One, Buttons.A), game.ScreenManager.Stage4Length);
                game.HoldUntilOnTop<MissionObjectiveScreen_TraderJoze>(PlayerIndex.One, 0);
                game.HoldUntilOnTop<TraderJose>(PlayerIndex.One, Buttons.A);
                // X, once the shop's hold time is over, asks to leave it; A confirms.
                game.HoldUntilOnTop<MessageBoxScreen>(PlayerIndex.One, Buttons.X);
                game.Press(PlayerIndex.One, Buttons.A);
                game.HoldUntilOnTop<MissionObjectiveScreen_GB>(PlayerIndex.One, 0);
                PlayTheAgents(game.HoldUntilOnTop<TwoPlayer_GroundBattle>(PlayerIndex.One, Buttons.A), 35);
                game.HoldUntilOnTop<MissionObjectiveScreen_TraderJoze2>(PlayerIndex.One, 0);
                game.HoldUntilOnTop<TraderJoseEB>(PlayerIndex.One, Buttons.A);
                game.HoldUntilOnTop<MessageBoxScreen>(PlayerIndex.One, Buttons.X);
                game.Press(PlayerIndex.One, Buttons.A);
                game.HoldUntilOnTop<MissionObjectiveScreen_EB>(PlayerIndex.One, 0);
                PlayTheAgents(game.HoldUntilOnTop<TwoPlayer_EngageTheBoss>(PlayerIndex.One, Buttons.A), 36);
                game.HoldUntilOnTop<MissionObjectiveScreen_CarChase>(PlayerIndex.One, 0);

                // Both cars drive and turn; then a car rams the enemy's, and X shows the medals.
                TwoPlayer_CarChase chase = game.HoldUntilOnTop<TwoPlayer_CarChase>(PlayerIndex.One, Buttons.A);
                Vector2 car1 = game.Read<Vector2>(chase, "Agent1sCar.Position"), car2 = game.Read<Vector2>(chase, "Agent2sCar.Position");
                HoldBoth(Buttons.RightTrigger, Right, 30);
                Assert.NotEqual(car1, game.Read<Vector2>(chase, "Agent1sCar.Position"));
                Assert.NotEqual(car2, game.Read<Vector2>(chase, "Agent2sCar.Position"));
                game.Run(() => (Field<Sprite>(chase, "Agent1sCar")).Position = (Field<Sprite>(chase, "EnemyCar")).Position);
                game.Step(2);
                Assert.Equal("Captured", game.Read<object>(chase, "OzakasStatus").ToString());
                game.HoldUntilOnTop<AwardedMedals>(PlayerIndex.Two, Buttons.X);
            }
            finally
            {
                KeyboardGamePads.ClearState(PlayerIndex.One);
                KeyboardGamePads.ClearState(PlayerIndex.Two);
                Gamer.SignedInGamers.SignOut(PlayerIndex.One);
                Gamer.SignedInGamers.SignOut(PlayerIndex.Two);
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void TwoPlayerResumeTakesThePartnerToTheTwoPlayerCarChaseAndTheLeaderAloneToTheCarChase()
        {
            try
            {
                OpenTheSavedTwoPlayerCarChase();
                game.HoldUntilOnTop<TwoPlayer_CarChase>(PlayerIndex.Two, Buttons.X);
                Assert.True(game.ScreenManager.Is2PlayerGame);
                Assert.Equal(PlayerIndex.Two, game.ScreenManager.ActiveControllers[1]);

                OpenTheSavedTwoPlayerCarChase();
                game.HoldUntilOnTop<CarChase>(PlayerIndex.One, Buttons.Y);
                Assert.False(game.ScreenManager.Is2PlayerGame);
            }
            finally
            {
                Gamer.SignedInGamers.SignOut(PlayerIndex.One);
                Gamer.SignedInGamers.SignOut(PlayerIndex.Two);
                Guide.SimulateTrialMode = true;
            }
        }

        // Page 3 of the main menu, where A enrols pad 1 as the leader.
        void EnrolOnPage3()
        {
            game.NextPage(2);
            game.Press(PlayerIndex.One, Buttons.A);
        }

        // The full game with both pads signed in and a two-player mission with pad 2's gamer saved
        // at the car chase (stage 9) for pad 1; the leader enrols on page 3 and X resumes it.
        void OpenTheSavedTwoPlayerCarChase()
        {
            game.StartAtMainMenu();
            Guide.SimulateTrialMode = false;
            Gamer.SignedInGamers.SignIn(PlayerIndex.One);
            Gamer.SignedInGamers.SignIn(PlayerIndex.Two);
            ScreenManager.PlayerMissionStats mission = new ScreenManager.PlayerMissionStats();
            mission.Is2PlayerGame = true;
            mission.StageLevel = 9;
            mission.SubordinateName = "Player Two";
            StorageDevice device = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(null, null));
            StorageHandler.SaveCurrentGameStats(device, PlayerIndex.One, mission);

            EnrolOnPage3();
            game.HoldUntilOnTop<TwoPlayerResume>(PlayerIndex.One, Buttons.X);
        }

        // Both jets climb and fire, then the stage position is set to the chapter's length.
        void PlayTheJets(GameScreen chapter, int stageLength)
        {
            float y1 = game.Read<float>(chapter, "HelicopterGunship.Position.Y"), y2 = game.Read<float>(chapter, "HelicopterGunship2.Position.Y");
            int missiles1 = game.Read<int>(chapter, "Jet1MissileCount"), missiles2 = game.Read<int>(chapter, "Jet2MissileCount");
            HoldBoth(Buttons.A, Up, 20);
            Assert.True(game.Read<float>(chapter, "HelicopterGunship.Position.Y") < y1);
            Assert.True(game.Read<float>(chapter, "HelicopterGunship2.Position.Y") < y2);
            Assert.True(game.Read<int>(chapter, "Jet1MissileCount") < missiles1);
            Assert.True(game.Read<int>(chapter, "Jet2MissileCount") < missiles2);
            game.Run(() => SetField(chapter, "currentGamePosition", (float)stageLength));
        }

        // Right after the chapter starts both agents walk right and fire until the
        // screen scrolls; then each agent is stopped by the other, and agent one by the sandbags;
        // then the game position is set to the chapter's end.
        void PlayTheAgents(GameScreen chapter, float endPosition)
        {
            int bullets1 = game.Read<int>(chapter, "BulletInventoryAgent1"), bullets2 = game.Read<int>(chapter, "BulletInventoryAgent2");
            KeyboardGamePads.SetState(PlayerIndex.One, Buttons.RightTrigger, Right, Vector2.Zero);
            KeyboardGamePads.SetState(PlayerIndex.Two, Buttons.RightTrigger, Right, Vector2.Zero);
            game.StepUntil(() => Field<float>(chapter, "currentGamePosition") > 0, 120);
            KeyboardGamePads.ClearState(PlayerIndex.One);
            KeyboardGamePads.ClearState(PlayerIndex.Two);
            // Both have reached SCROLL_STARTPOSITION_X, 400.
            Assert.True(game.Read<float>(chapter, "Agent_One.Position.X") >= 400);
            Assert.True(game.Read<float>(chapter, "Agent_Two.Position.X") >= 400);
            Assert.True(game.Read<int>(chapter, "BulletInventoryAgent1") < bullets1);
            Assert.True(game.Read<int>(chapter, "BulletInventoryAgent2") < bullets2);

            // Agents stop where their opaque 40 px middles meet (centres 40 px apart), and the
            // sandbags' 100 by 60 px (centres 70 px apart), within a 4.5 px step and pixel rounding.
            game.Hold(PlayerIndex.One, 0, Down, 30);
            Vector2 agent2 = game.Read<Vector2>(chapter, "Agent_Two.Position");
            Assert.InRange(agent2.Y - game.Read<float>(chapter, "Agent_One.Position.Y"), 38f, 44.5f);
            game.Hold(PlayerIndex.Two, 0, Up, 10);
            Assert.Equal(agent2, game.Read<Vector2>(chapter, "Agent_Two.Position"));
            game.Hold(PlayerIndex.One, 0, Left, 45);
            Assert.InRange(game.Read<float>(chapter, "Agent_One.Position.X") - game.Read<float>(chapter, "Sandbags1.Position.X"), 68f, 74.5f);

            game.Run(() => SetField(chapter, "currentGamePosition", endPosition));
        }

        void HoldBoth(Buttons buttons, Vector2 leftStick, int frames)
        {
            KeyboardGamePads.SetState(PlayerIndex.One, buttons, leftStick, Vector2.Zero);
            KeyboardGamePads.SetState(PlayerIndex.Two, buttons, leftStick, Vector2.Zero);
            game.Step(frames);
            KeyboardGamePads.ClearState(PlayerIndex.One);
            KeyboardGamePads.ClearState(PlayerIndex.Two);
            game.Step(1);
        }
    }
}
