using System.IO;
using Local;
using Sce.PlayStation.Core.Input;
using Xunit;

namespace PsmGame.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartLoadsAndShowsTheMainMenu()
        {
            GameDriver.DeleteSaves();
            using (var game = new GameDriver())
            {
                Assert.True(game.WaitFor("Settings"));
                Assert.Contains("Play", game.Screen);
                Assert.Contains("Stuff", game.Screen);
                Assert.NotNull(game.Context.GameResources.GameTexture);
            }
        }
    }
}
