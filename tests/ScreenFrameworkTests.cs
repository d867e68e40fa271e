/*
 * Drives the shared game through message boxes, information pop-ups and the loading screen,
 * checking the screen stack by type after each step. Each test builds its stack with Show, runs
 * game code through Run, advances frames with Step or StepUntil and sends pad input with Press.
 * New screens get two frames before any button is pressed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GameStateManagement.Tests
{
    /// <summary>
    /// The screen stack as the game drives it: message boxes and the loading screen.
    /// </summary>
    [Collection("Game")]
    public class ScreenFrameworkTests
    {
        /// <summary>
        /// One game instance shared by every test class in the "Game" collection, which xUnit runs
        /// one after another.
        /// </summary>
        readonly GameFixture game;

        public ScreenFrameworkTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void MessageBoxRaisesAcceptedOnAAndCancelledOnBAndLeavesTheStack()
        {
            // Records the order the events fire in, so the asserts check both which events ran and
            // their sequence.
            string raised = "";
            MessageBoxScreen box = new MessageBoxScreen("Are you sure?");
            box.Accepted += (sender, e) => raised += "accepted ";
            // Like the callers' own handlers, this one removes the box before it closes itself.
            box.Cancelled += (sender, e) => { raised += "cancelled "; game.ScreenManager.RemoveScreen(box); };
            game.Show(new BackgroundScreen(), box);
            game.Step(2);

            // An A from pad two accepts the box, so it does not listen to pad one only.
            game.Press(PlayerIndex.Two, Buttons.A);
            Assert.Equal("accepted ", raised);
            // After Accepted the box has left the stack by itself, with no handler removing it.
            Assert.Equal(new[] { typeof(BackgroundScreen) }, game.ScreenTypes());

            // The same box can be added again, and B cancels it.
            game.Run(() => game.ScreenManager.AddScreen(box));
            game.Step(2);
            game.Press(PlayerIndex.One, Buttons.B);
            Assert.Equal("accepted cancelled ", raised);
            Assert.Equal(new[] { typeof(BackgroundScreen) }, game.ScreenTypes());
        }

        [Fact]
        public void InformationPopUpIsShownOnceAndClosesOnA()
        {
            game.Show(new BackgroundScreen());
            game.Run(() =>
            {
                // Two calls in a row still yield a single MessageBoxScreen, as the next assert
                // shows.
                game.ScreenManager.PopUpInformation("First");
                game.ScreenManager.PopUpInformation("Second");
            });
            game.Step(2);
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MessageBoxScreen) }, game.ScreenTypes());

            game.Press(PlayerIndex.One, Buttons.A);
            Assert.Equal(new[] { typeof(BackgroundScreen) }, game.ScreenTypes());
        }

        [Fact]
        public void LoadingScreenReplacesTheScreensOnceTheyHaveGone()
        {
            game.Show(new BackgroundScreen(), new TrainingAcademy());
            game.Step(2);

            game.Run(() => LoadingScreen.Load(game.ScreenManager, true, new BackgroundScreen(), new MainMenu()));
            // One frame after Load, the LoadingScreen is already on the stack.
            game.Step(1);
            Assert.Contains(typeof(LoadingScreen), game.ScreenTypes());

            // Up to 120 frames are allowed for the old screens to go and the background and main
            // menu to become the whole stack.
            game.StepUntil(() => game.ScreenManager.GetScreens()[0] is BackgroundScreen &&
                                 game.ScreenManager.GetScreens().Length == 2 &&
                                 game.ScreenManager.GetScreens()[1] is MainMenu, 120);
        }
    }
}
