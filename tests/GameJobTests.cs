using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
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
    }
}
