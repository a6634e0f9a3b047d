/*
 * Starting the game once must create an account with the expected starting trophies, gems and gold
 * and show the main menu.
 */
using Xunit;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void FirstStartCreatesTheAccountAndOpensTheMainMenu()
        {
            Boot();
            string screen = Screen();
            Assert.Contains("[Game_Main]", screen);
            Assert.Contains("Trophies: 1500", screen);
            Assert.Contains("Gems: 12", screen);
            Assert.Contains("Gold: 100", screen);
        }
    }
}
