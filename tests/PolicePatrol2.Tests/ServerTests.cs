/*
 * Runs the game against a separately launched GameServer process and checks accounts, saved games,
 * profile fields, leaderboards and server commands end to end. GameServerFixture starts the
 * process once for the whole ServerTests class and points the game's backend addresses at it
 * through the UNITY_URL_REWRITE environment variable, which it clears on dispose. Each test drives
 * the game through Play command scripts and reads either the returned screen dump or
 * DatabaseManager state. The tests share the server's stored accounts, so the offline test puts
 * the rewrite back in a finally block for the tests that run after it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PolicePatrol2.Core.Server;
using Xunit;

namespace PolicePatrol2.Tests
{
    /// <summary>The server stand-in (stubs/GameServer) on a free loopback port, the game's addresses pointed at it.</summary>
    public sealed class GameServerFixture : IDisposable
    {
        readonly Process server;

        public GameServerFixture()
        {
            // Takes the build configuration from the test output folder: a base of
            // ".../bin/Debug/net10.0/" loses its trailing separator, its parent is
            // ".../bin/Debug", and the file name of that is "Debug".
            string config = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)));
            // Five levels up from the output folder is the repository root, so the server must be
            // built under the same configuration name and target folder as the tests.
            string dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/GameServer/bin", config, "net10.0/GameServer.dll"));
            var start = new ProcessStartInfo("dotnet", "\"" + dll + "\"") { RedirectStandardOutput = true, UseShellExecute = false };
            // Port 0 asks the server for a free port; the chosen address is only known from its
            // first line of output.
            start.Environment["GAME_SERVER_PORT"] = "0";
            server = Process.Start(start);
            // ReadLine blocks until the server prints its first line and returns null if the
            // process exits first, which is turned into a clear start failure.
            string line = server.StandardOutput.ReadLine() ?? throw new InvalidOperationException("GameServer did not start");
            string url = line.Substring(line.IndexOf("http://", StringComparison.Ordinal));
            // Two from=to pairs separated by a space send both the backend base address and the
            // connectivity-check address to the local server.
            Environment.SetEnvironmentVariable("UNITY_URL_REWRITE", "https://game-backend.example/=" + url + " https://www.connectivity-check.example/=" + url);
        }

        public void Dispose()
        {
            // The variable is cleared before the process is killed so nothing run after this class
            // is routed to a server that is gone.
            Environment.SetEnvironmentVariable("UNITY_URL_REWRITE", null);
            server.Kill();
            server.WaitForExit();
            server.Dispose();
        }
    }

    /// <summary>Jobs 16-19 against the server stand-in: accounts, the saved game, the profile, leaderboards and
    /// the commands TestServer reaches.</summary>
    public class ServerTests : GameTest, IClassFixture<GameServerFixture>
    {
        /// <summary>
        /// Taking the fixture as a parameter is enough: xUnit builds one fixture per class before
        /// its first test and disposes it after the last.
        /// </summary>
        public ServerTests(GameServerFixture server) { }

        /// <summary>
        /// Opens the profile page, fills both login fields, presses login, waits a second for the
        /// reply and returns the screen dump.
        /// </summary>
        string LogIn(string username, string password)
        {
            return Play("press MainPageController.GoToProfile", "type RegisterLogin/usernameInput " + username,
                "type RegisterLogin/passwordInput " + password, "press LoginRegisterPageController.Login", "wait 1", "screen");
        }

        [Fact]
        public void AWrongPasswordOrATakenNameShowsTheServersMessageAndANewPlayerRegisters()
        {
            // The account "sara" exists with a different password, so the server's wrong-password
            // text must appear and the profile must stay logged out.
            Assert.Contains("RegisterLogin/messageTxt: Wrong password", LogIn("sara", "sara9999"));
            Assert.False(DatabaseManager.Instance.ProfileData.Logined);
            // Registering with the same name still in the fields must show the server's taken-name
            // message.
            Assert.Contains("RegisterLogin/messageTxt: Username is already taken",
                Play("press LoginRegisterPageController.Resgister", "wait 1", "screen"));

            // Eight hex digits from a new Guid give a name no earlier run has registered, so
            // registration succeeds on a server that keeps its accounts.
            string name = "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string registered = Play("type RegisterLogin/usernameInput " + name, "type RegisterLogin/passwordInput secret123",
                "press LoginRegisterPageController.Resgister", "wait 1", "screen");
            Assert.Contains("[MainMenu page]", registered);
            Assert.DoesNotContain("[RegisterLogin page]", registered);
            // The restart checks that the new account's login is persisted, not just held in
            // memory.
            Restart();
            Assert.Contains("Profile/userName: " + name, Play("press MainPageController.GoToProfile", "screen"));
        }

        [Fact]
        public void SavedCredentialsLogInWhenTheLoginPageOpensAndTheProfilesSavedGameIsRestored()
        {
            // Credentials stored before the restart make the login page log in by itself when it
            // opens.
            UnityEngine.PlayerPrefs.SetString("Profile_Username", "sara");
            UnityEngine.PlayerPrefs.SetString("Profile_Password", "sara1234");
            Restart();
            // Until the profile page opens, the menu still shows the local starting coins, proving
            // that no login happens at boot.
            Assert.Contains("Canvas/coinTxt: 50000", Play("screen"));

            string shown = Play("press MainPageController.GoToProfile", "wait 1", "screen");
            // Opening the profile logs in and replaces the local currency with the server's saved
            // game: 50000 becomes 123456 coins and gems become 77.
            Assert.Contains("Canvas/coinTxt: 123456", shown);
            Assert.Contains("Canvas/gemTxt: 77", shown);
            Restart();
            Assert.Contains("Profile/XP: 250", Play("press MainPageController.GoToProfile", "screen"));
        }

        [Fact]
        public void TheSavedGameRestoresTheVehiclesExhaust()
        {
            // Selects the garage customize item list entry by its instance index in brackets.
            const string Tile = "click Garage/itemParent/itemPrefab(Clone)";
            var exhaust = DatabaseManager.Instance.VehiclesData.VehiclesSorted[0].ExhaustCustomize;
            // Each tile is clicked twice and the purchase confirmed, then the test server logs in
            // so a later profile upload has an account.
            Play("press MainPageController.GoToGarage", "press GarageMenuController.ShowCustomizeItems", "press GarageMenuController.SelectCustomizeItem 5",
                Tile + "[1]/btn", Tile + "[1]/btn", "press PopUpController.Yes", "invoke TestServer.Login", "wait 1");
            Assert.Equal(1, exhaust.indexSelected);
            // The uploaded profile holds only the vehicles data as it stands now, with the exhaust
            // at index 1.
            UnityEngine.Object.FindObjectOfType<TestServer>().data = new ProfileDataClass { data = new[] { DatabaseManager.Instance.VehiclesData.GetData } };
            // After the upload, tile 0 is chosen locally and the page left, so only the server
            // copy still holds index 1.
            Play("invoke TestServer.UpdateProfile", "wait 1", Tile + "[0]/btn", Tile + "[0]/btn", "key Escape", "wait 1");
            Assert.Equal(0, exhaust.indexSelected);
            // Logging in again restores the server copy, which brings the exhaust back from 0 to
            // 1.
            LogIn("testplayer3", "<PASSWORD>");
            Assert.Equal(1, exhaust.indexSelected);
        }

        [Fact]
        public void WithoutTheServerLoginFailsAsOfflineAndStaysLoggedOut()
        {
            string rewrite = Environment.GetEnvironmentVariable("UNITY_URL_REWRITE");
            // With no rewrite the requests go to the real host names, which do not resolve in the
            // test environment.
            Environment.SetEnvironmentVariable("UNITY_URL_REWRITE", null);
            try
            {
                Assert.Contains("RegisterLogin/messageTxt: Error: Cannot resolve destination host", LogIn("sara", "sara1234"));
                Assert.False(DatabaseManager.Instance.ProfileData.Logined);
                Restart();
                // Each callback adds 1 for an unsuccessful result; the wait lets both replies
                // arrive, so both failing gives 2.
                int failed = 0;
                ServerManager.Instance.CommandGetNews(1, result => failed += result.success ? 0 : 1);
                ServerManager.Instance.CommandGetUsersPoints(result => failed += result.success ? 0 : 1);
                Play("wait 1");
                Assert.Equal(2, failed);
            }
            finally { Environment.SetEnvironmentVariable("UNITY_URL_REWRITE", rewrite); }
        }

        [Fact]
        public void ProfileFieldsRefuseAnEmptyEntryAndOnlyTheFirstFillPaysCoins()
        {
            LogIn("sara", "sara1234");
            Play("press MainPageController.GoToProfile");
            // A name of only spaces leaves the insert popup open and the coins unchanged at
            // 123456.
            Assert.Contains("[PopUpInsert popup]", Play("click Profile/nameProfileBtn", "type PopUpInsert/input    ", "click PopUpInsert/okBtn", "screen"));
            Assert.Equal(123456, DatabaseManager.Instance.CurrencyData.Coin);

            // The first name pays 100 coins, 123456 to 123556; a second name keeps 123556, and
            // choosing a city pays another 100, giving 123656.
            string named = Play("type PopUpInsert/input علی", "click PopUpInsert/okBtn", "screen");
            Assert.Contains("PopUp/messageTxt: \uFEAA\uFBFF\uFE98\uFED3\uFEAE\uFB94 \uFEE9\uFEB0\uFBFE\uFE8E\uFE9F \uFEEA\uFB91\uFEB3 100", named);
            Assert.Contains("Canvas/coinTxt: 123556", named);
            Assert.Contains("Canvas/coinTxt: 123556", Play("click Profile/nameProfileBtn", "type PopUpInsert/input رضا", "click PopUpInsert/okBtn", "screen"));

            string city = Play("click Profile/cityProfileBtn", "click PopUpList/content/\uFEE5\uFE8D\uFEAE\uFEEC\uFE97", "screen");
            Assert.Contains("Profile/cityProfileTxt: \uFEE5\uFE8D\uFEAE\uFEEC\uFE97", city);
            Assert.Contains("Canvas/coinTxt: 123656", city);
            // The restart checks that the chosen city is kept in the profile data.
            Restart();
            Assert.Equal("\uFEE5\uFE8D\uFEAE\uFEEC\uFE97", DatabaseManager.Instance.ProfileData.city);
        }

        [Fact]
        public void LeaderboardSendsTheXpAndShowsMyPositionTopTenAndMyState()
        {
            LogIn("sara", "sara1234");
            Assert.Contains("MainMenu/bestRecordTxt: 2:00.00", Play("screen"));
            Assert.Contains("MainMenu/myRank: \uFEA9\uFEAD\uFEEE\uFB90\uFEAD \uFEE5\uFEED\uFEAA\uFE91", Play("screen"));

            string mine = Play("press MainPageController.GoToProfile", "press ProfilePageController.ShowLeaderboard", "wait 1", "screen");
            // Carriage returns are removed so the multi-line match holds with either line ending;
            // sara is third with score 250 in her own position list.
            Assert.Contains("rankTxt: 3\n  Profile/itemParent/itemPrefab(Clone)/userNameTxt: sara\n  Profile/itemParent/itemPrefab(Clone)/scoreTxt: 250", mine.Replace("\r", ""));
            Assert.Contains("userNameTxt: reza", Play("click Profile/showTopTenBtn", "wait 1", "screen"));
            // The state list keeps sara and drops reza, who is in the top ten but not in her
            // state.
            string state = Play("click Profile/showTopTenStateBtn", "wait 1", "screen");
            Assert.Contains("userNameTxt: sara", state);
            Assert.DoesNotContain("userNameTxt: reza", state);
        }

        [Fact]
        public void MyPositionInMyStateMarksMyRowByTheServersFlag()
        {
            // Logs in with a capitalised name and expects that exact spelling on the first row of
            // the state list.
            LogIn("Sara", "sara1234");
            string state = Play("press MainPageController.GoToProfile", "press ProfilePageController.ShowLeaderboard", "wait 1",
                "click Profile/showMyPositionInStateBtn", "wait 1", "screen");
            Assert.Contains("rankTxt: 1\n  Profile/itemParent/itemPrefab(Clone)/userNameTxt: Sara\n", state.Replace("\r", ""));
        }

        [Fact]
        public void TestServerCommandsReturnWhatTheServerStored()
        {
            bool? unbanned = null;
            ServerCallback sent = null;
            // Both commands are queued before Play; their callbacks only run during the waits in
            // the script that follows.
            ServerManager.Instance.CommandCheckUnbanned("sara", result => unbanned = result);
            ServerManager.Instance.CommandSendCheatCode("sara", "SARA2024", result => sent = result);
            // Every invoke fills a field on the scene's TestServer; the final two-second wait lets
            // all replies land before the asserts read them.
            Play("invoke TestServer.Login", "wait 1", "invoke TestServer.SetCurrency", "invoke TestServer.AddAchievement",
                "invoke TestServer.SetLivingCity", "invoke TestServer.GetTop10LeaderboardbyCity", "invoke TestServer.ReadNews",
                "invoke TestServer.GetMessageBox", "invoke TestServer.GetStaticMessages", "invoke TestServer.GetCalendarEvents",
                "invoke TestServer.GetGameVersionData", "wait 2");
            var test = UnityEngine.Object.FindObjectOfType<TestServer>();
            Assert.Equal(new[] { "score=300", "coin=100", "gem=200", "playerXp=300", "totalCoin=222" }, test.points.Select(p => p.title + "=" + p.value));
            Assert.Equal("testplayer3", Assert.Single(test.leaderboard).userName);
            Assert.Equal(new[] { "مسابقهٔ هفته", "به‌روزرسانی تازه" }, test.news.Select(n => n.subject));
            Assert.Equal("خوش آمدید", Assert.Single(test.messages).title);
            Assert.Equal("https://www.game-studio.example/", Assert.Single(test.staticMessages).messageLink);
            Assert.Equal("2099-12-31", Assert.Single(test.calendarEvents).endEventDate);
            Assert.Equal(1f, test.gameVersionData.forceUpdateVer);
            // The checked name is reported as not unbanned, and the cheat-code send reports
            // success.
            Assert.False(unbanned);
            Assert.True(sent.success);
        }
    }
}
