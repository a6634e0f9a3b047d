using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>The backend (issue 5) through the game's own calls. A taken name: AccountJobTests.J3; a second start: StartTests.</summary>
    public class ServicesTests : GameTest
    {
        [Fact]
        public void ANewInstallOnTheSameDeviceLoadsTheAccountsNameFromTheBackend()
        {
            Boot();
            Call("UI_Menu_SelectName.SetName", "Ann");
            Call("UI_Menu_SelectName.CheckName");
            Wait(1);
            Host.Program.Quit();

            Directory.Delete(SaveFolder, true);
            Boot();
            Assert.Equal("Ann", GameData.GetInstance().playerData.playerName);
        }
    }
}
