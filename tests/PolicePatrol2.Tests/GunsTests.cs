/*
 * Drives the gun store through scripted commands and checks both the text that Play returns from
 * "screen" and the saved gun and currency data. The constants name the store's recurring commands:
 * Right and Left step through the guns, Buy asks to purchase, and Yes confirms the pop-up that
 * follows. Several tests call Restart and look again, so a pass shows the change was stored and
 * not only displayed. The starting balance these tests rely on is 50000 coins, which the first
 * range tap below leaves untouched.
 */
using Xunit;

namespace PolicePatrol2.Tests
{
    public class GunsTests : GameTest
    {
        const string Store = "press MainPageController.GoToGunStore", Right = "press GunStorePageController.ChangeItem true",
            Left = "press GunStorePageController.ChangeItem false", Buy = "press GunStorePageController.ApplyBuy", Yes = "click PopUp/yesBtn";

        /// <summary>
        /// Read afresh on each use, so XP, coins or gems a test adjusts before playing are what the
        /// store sees.
        /// </summary>
        static DatabaseManager.CurrencyDataClass Currency { get { return DatabaseManager.Instance.CurrencyData; } }

        [Fact]
        public void BoughtGunIsSelectedUpgradedAndKeptAfterRestart()
        {
            Currency.AddXP(100, true);
            // Right moves to the second gun, priced at 30,000. Buying it from 50000 leaves 20000,
            // and the power upgrade then brings the balance down to the expected 16000.
            string bought = Play(Store, Right, Buy, Yes, "press GunStorePageController.UpgradePower", "wait 1", "screen");
            Assert.Contains("coinTxt: 16000", bought);
            Assert.Contains("GunStore/txt: 10\n", bought);
            // Once the gun is bought, its price no longer appears anywhere on screen.
            Assert.DoesNotContain("30,000", bought);
            Restart();
            string again = Play(Store, "wait 1", "screen");
            // The expected name is the bought gun's, so the selection itself survived the restart,
            // not only the purchase.
            Assert.Contains("gunNameTxt: ﯼﺯﻮﯾ", again);
            Assert.Contains("GunStore/txt: 10\n", again);
            Assert.Contains("coinTxt: 16000", again);
        }

        [Fact]
        public void BrowsingSelectsOnlyBoughtGunsAndStopsAtTheEnds()
        {
            Currency.AddXP(100, true);
            // After gun 1 is bought, Left returns to gun 0, which is selectable.
            Play(Store, Right, Buy, Yes, Left);
            Assert.Equal(0, DatabaseManager.Instance.GunsData.indexSelected);
            // Left at the first gun stays on it. The three Rights reach gun 1 and then stop there,
            // because nothing beyond it is bought in this test.
            Play(Left, Right, Right, Right);
            Assert.Equal(1, DatabaseManager.Instance.GunsData.indexSelected);
            Assert.Contains("gunNameTxt: ﻥﺎﮕﺗﺎﺷ", Play("screen"));
        }

        [Fact]
        public void TooFewCoinsBuyNoGunAndNoUpgrade()
        {
            Currency.AddXP(100, true);
            // 50000 less 47000 leaves 3000, which is below both the upgrade's price and the 30,000
            // gun.
            Currency.AddCoin(-47000, Core.Managers.AnalyticsManager.ResourceItems.Test, Core.Managers.AnalyticsManager.ResourceID.Test);
            string upgrade = Play(Store, "press GunStorePageController.UpgradePower", "wait 1", "screen");
            Assert.Contains("GunStore/txt: 10\n", upgrade);
            Assert.Contains("coinTxt: 3000", upgrade);
            string buy = Play(Right, Buy, Yes, "screen");
            Assert.Contains("ﯼﺭﺍﺪﻧ ﯽﻓﺎﮐ ﻪﮑﺳ", buy);
            Assert.Contains("pricePanel/priceTxt: 30,000", buy);
            // The shortage message shows, the price stays on screen and the gun's bought flag
            // stays false.
            Assert.False(DatabaseManager.Instance.GunsData.Guns[1].bought);
        }

        [Fact]
        public void UpgradeTapFirstSelectsThenBuysUntilTheLastTier()
        {
            // The first tap on range only selects it, so the balance stays at 50000.
            Play(Store, "press GunStorePageController.UpgradeRange");
            Assert.Equal(50000, Currency.Coin);
            // Three paying taps raise the shown value from 10 to 50 and spend 7000 in all.
            string bought = Play("press GunStorePageController.UpgradeRange", "press GunStorePageController.UpgradeRange",
                "press GunStorePageController.UpgradeRange", "wait 1", "screen");
            Assert.Contains("GunStore/txt: 50\n", bought);
            Assert.Contains("coinTxt: 43000", bought);
        }

        [Fact]
        public void LockedGunNamesItsLevelOrUnlocksForGems()
        {
            // Below the required level, the lock panel only names the level that is needed.
            Assert.Contains("ﯽﺳﺮﺑ 2 ﺢﻄﺳ ﻪﺑ ﺪﯾﺎﺑ", Play(Store, Right, "click GunStore/lockPanel", "screen"));
            // Dropping to 10 gems, under the 15 the unlock costs, makes the confirmed unlock fail
            // with the shortage message.
            Currency.AddGem(-40, Core.Managers.AnalyticsManager.ResourceItems.Test, Core.Managers.AnalyticsManager.ResourceID.Test);
            Assert.Contains("ﯼﺭﺍﺪﻧ ﯽﻓﺎﮐ ﺱﺎﻤﻟﺍ", Play(Right, "click GunStore/lockPanel", Yes, "screen"));
            Currency.AddGem(40, Core.Managers.AnalyticsManager.ResourceItems.Test, Core.Managers.AnalyticsManager.ResourceID.Test);
            // With 50 gems again, the panel offers the 15-gem unlock. Confirming it leaves 35 and
            // removes lockLevelNeeded, which is still gone after Restart.
            Assert.Contains("؟ﯽﻨﮐ‌ﯽﻣ ﺵﺯﺎﺑ ﺱﺎﻤﻟﺍ 15 ﺎﺑ ﻥﻻﺍ ،ﺩﻮﺷ‌ﯽﻣ ﺯﺎﺑ 3 ﺢﻄﺳ ﺭﺩ", Play("click GunStore/lockPanel", "screen"));
            string unlocked = Play(Yes, "screen");
            Assert.Contains("gemTxt: 35", unlocked);
            Assert.DoesNotContain("lockLevelNeeded", unlocked);
            Restart();
            Assert.DoesNotContain("lockLevelNeeded", Play(Store, Right, Right, "screen"));
        }

        [Fact]
        public void AGemUnlockPastAHiddenGunUnlocksTheGunShown()
        {
            // Hiding gun 1 makes the single Right land on gun 2, and that is the gun the 15 gems
            // unlock.
            DatabaseManager.Instance.GunsData.Guns[1].visible = false;
            Assert.Contains("gemTxt: 35", Play(Store, Right, "click GunStore/lockPanel", Yes, "screen"));
            Assert.True(DatabaseManager.Instance.GunsData.Guns[2].unlockedLevel);
        }

        [Fact]
        public void OpenedWithAPlayActionThePlayButtonRunsIt()
        {
            bool played = false;
            // Show's second argument is the action the play button is expected to run.
            UI.GunStorePageController.Instance.Show(null, () => played = true);
            Play("click GunStore/playBtn");
            Assert.True(played);
        }
    }
}
