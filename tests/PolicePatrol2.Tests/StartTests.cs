/*
 * Checks booting to the main menu, restarts that keep saved progress, the menu's exit prompt, page
 * navigation, hints, the rate-us prompt, purchases and cheat codes. Most tests redeem codes
 * through Redeem to raise coins, gems or XP, then call Restart and read the screen again to prove
 * the values were stored. Some tests write ObscuredPrefs values directly before a restart to start
 * the game in a chosen state. Application.quitHandler is swapped in only for the exit test and
 * reset in a finally block.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace PolicePatrol2.Tests
{
    public class StartTests : GameTest
    {
        /// <summary>Redeems a code on the shop's cheat-code page, closing whatever message shows.</summary>
        string Redeem(string code)
        {
            // The screen is captured right after applying, before the message popup is closed and
            // the two Escapes return to the menu.
            return Play("press MainPageController.GoToShop", "wait 1", "click PopUp/yesBtn", "press ShopPageController.ShowCheatCode",
                "type CheatCode/codeInput " + code, "click CheatCode/applyBtn", "screen", "click PopUp/yesBtn", "key Escape", "key Escape");
        }

        [Fact]
        public void BootShowsTheMenuWithCurrencyAndARestartKeepsWhatWasSaved()
        {
            string first = Play("screen");
            Assert.Contains("[MainMenu page]", first);
            // A fresh boot starts at 50000 coins, 50 gems and level 1.
            Assert.Contains("Canvas/coinTxt: 50000", first);
            Assert.Contains("Canvas/gemTxt: 50\n", first.Replace("\r", ""));
            Assert.Contains("Canvas/levelTxt: 1\n", first.Replace("\r", ""));
            Redeem("POLICE2");
            Restart();
            string again = Play("screen");
            Assert.Contains("[MainMenu page]", again);
            // The code adds 5000, and 55000 survives the restart.
            Assert.Contains("Canvas/coinTxt: 55000", again);
        }

        [Fact]
        public void ARestartDuringARepairKeepsABoughtCarAndAUsedCode()
        {
            Redeem("POLICE2");
            // Buys the next car, damages it by 450 and saves its health, then returns to the
            // garage so a repair is under way when the game restarts.
            Play("press MainPageController.GoToGarage", "press GarageMenuController.ChangeItem true", "press GarageMenuController.ApplyBuy", "press PopUpController.Yes",
                "press Health.ApplyDamage 450", "press VehicleCarPlayerManager.SaveHealth", "key Escape", "wait 1", "press MainPageController.GoToGarage", "wait 1");
            Restart();
            Assert.Equal(1, DatabaseManager.Instance.VehiclesData.indexSelected);
            Assert.True(DatabaseManager.Instance.VehiclesData.vehicleNow.repairing);
            // Coins of 7000 after a second redeem show the car purchase was kept and the used code
            // paid nothing again.
            Assert.Contains("Canvas/coinTxt: 7000", Redeem("POLICE2"));
        }

        [Fact]
        public void EscapeOnTheMenuAsksToExitNoStaysYesQuits()
        {
            bool quit = false;
            // Captures quitting instead of ending the test process.
            Application.quitHandler = () => quit = true;
            try
            {
                Assert.Contains("[PopUp popup]", Play("wait 13", "key Escape", "screen"));
                Assert.DoesNotContain("[PopUp popup]", Play("click PopUp/noBtn", "screen"));
                Assert.False(quit);
                Play("key Escape", "click PopUp/yesBtn");
                Assert.True(quit);
            }
            finally
            {
                Application.quitHandler = null;
            }
        }

        [Fact]
        public void MenuButtonsOpenEachPageAndBackReturnsToTheMenu()
        {
            Play("wait 13");
            foreach (var page in new[] { "Garage", "Colleague", "Exhibition", "Map", "GunStore", "Shop", "Profile", "Leaderboard" })
            {
                string shown = Play("press MainPageController.GoTo" + page, "wait 1", "screen");
                Assert.DoesNotContain("error", shown);
                Assert.Contains(page == "Leaderboard" ? "[Profile page]" : "[" + page + " page]", shown);
                Assert.DoesNotContain("[MainMenu page]", shown);
                // Closes any popup the page opened before Escape goes back; the failure message
                // includes the page and its screen.
                string back = Play("click PopUp/yesBtn", "key Escape", "screen");
                Assert.True(back.Contains("[MainMenu page]"), page + ":\n" + back);
                Assert.DoesNotContain("[" + page + " page]", back);
            }
        }

        [Fact]
        public void EachHintShowsItsCountedNumberOfTimes()
        {
            const string welcome = "PopUpInfo/titleTxt: ﯼﺪﻣﺁ ﺵﻮﺧ";
            Assert.DoesNotContain(welcome, Play("screen"));
            // The hint is absent at boot, appears after one second and is gone six seconds later.
            Assert.Contains(welcome, Play("wait 1", "screen"));
            Assert.DoesNotContain(welcome, Play("wait 6", "screen"));
            Restart();
            // After the restart it does not appear at all, so its allowed showings are used up.
            Assert.DoesNotContain(welcome, Play("wait 1", "screen", "wait 6", "screen"));
        }

        [Fact]
        public void RateUsAsksAfterItsTimeFromLevelFourAndNotAgainOnceRated()
        {
            const string back = "press MainPageController.GoToGarage";
            // At level 1 no prompt comes even after 361 seconds.
            Assert.DoesNotContain("[PopUp popup]", Play("wait 361", back, "key Escape", "screen"));
            Redeem("PATROLXP");
            Restart();
            // After the XP code, 300 seconds is too early and 61 more, 361 in all, brings the
            // prompt.
            Assert.DoesNotContain("[PopUp popup]", Play("wait 300", back, "key Escape", "screen"));
            Assert.Contains("[PopUp popup]", Play("wait 61", back, "key Escape", "screen"));
            Play("click PopUp/noBtn");
            // Answering no leaves it to ask again after the next restart; answering yes stops it
            // for good.
            Restart();
            Assert.Contains("[PopUp popup]", Play("wait 361", back, "key Escape", "screen"));
            Play("click PopUp/yesBtn");
            Restart();
            Assert.DoesNotContain("[PopUp popup]", Play("wait 361", back, "key Escape", "screen"));
        }

        [Fact]
        public void CoinsGemsAndXpRiseAndFallThroughTheGameAndAreKept()
        {
            Redeem("POLICE2");
            Redeem("PATROLGEM");
            Redeem("PATROLXP");
            Play("wait 30", "press MainPageController.GoToColleague", "click Colleague/itemsRoot/PatrolCar", "click PopUp/yesBtn");
            Restart();
            string kept = Play("screen");
            // Coins end at 53000, below the 55000 the coin code gives, because the colleague was
            // bought.
            Assert.Contains("Canvas/coinTxt: 53000", kept);
            Assert.Contains("Canvas/gemTxt: 60", kept);
            Assert.Contains("Canvas/levelTxt: 4", kept);
        }

        [Fact]
        public void BuyingWithTooFewCoinsIsRefusedWithTheNeededCurrencyPopup()
        {
            // Prefs set before the restart start the game with 1500 coins and 500 XP.
            ObscuredPrefs.SetInt("CoinSecure", 1500);
            ObscuredPrefs.SetInt("XP", 500);
            // Saving flushes the prefs so the restarted game reads them.
            PlayerPrefs.Save();
            Restart();
            string refused = Play("wait 30", "press MainPageController.GoToColleague", "click Colleague/itemsRoot/PatrolCar", "screen");
            Assert.Contains("[PopUp popup]", refused);
            // A popup appears, but not with the buy confirmation's message.
            Assert.DoesNotContain(PolicePatrol2.UI.UIHelper.Instance.popUpForBuyItem.message, refused);
            string after = Play("click PopUp/yesBtn", "screen");
            Assert.Contains("Canvas/coinTxt: 1500", after);
            Assert.Contains("countTxt: 1", after);
        }

        [Fact]
        public void AKnownCodeGrantsOnceEvenAfterARestartAndAnUnknownOneIsRefused()
        {
            Assert.Contains("Canvas/coinTxt: 55000", Redeem("POLICE2"));
            // Redeeming the same code twice shows a popup and leaves coins at 55000, even after a
            // restart.
            string again = Redeem("POLICE2");
            Assert.Contains("[PopUp popup]", again);
            Assert.Contains("Canvas/coinTxt: 55000", again);
            Restart();
            Assert.Contains("Canvas/coinTxt: 55000", Redeem("POLICE2"));
            // An unknown code shows a popup and leaves coins and gems as they were.
            string unknown = Play("press MainPageController.GoToShop", "wait 1", "click PopUp/yesBtn", "press ShopPageController.ShowCheatCode",
                "type CheatCode/codeInput NOSUCHCODE", "click CheatCode/applyBtn", "wait 3", "screen");
            Assert.Contains("[PopUp popup]", unknown);
            Assert.Contains("Canvas/coinTxt: 55000", unknown);
            Assert.Contains("Canvas/gemTxt: 50", unknown);
        }
    }
}
