/*
 * Exercises the garage, upgrades, customising, repairs, exhibition cards and the snapshot through
 * typed commands. The tests check screen text, the saved vehicle data after Restart, and the coin
 * and gem counters. A fresh save shows 50000 coins and 50 gems, so each price can be read from the
 * change in those counters. Damage stands in for a mission's wear, and the constructor seeds
 * Random before every test.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace PolicePatrol2.Tests
{
    public class GarageTests : GameTest
    {
        /// <summary>
        /// The tile at index [1] under itemParent; its first tap previews the item and a second tap
        /// acts on it.
        /// </summary>
        const string Tile2 = "click Garage/itemParent/itemPrefab(Clone)[1]/btn";

        public GarageTests()
        {
            // Seeds UnityEngine.Random with 1, so every test gets the same sequence of random
            // draws.
            UnityEngine.Random.InitState(1);
        }

        static DatabaseManager.VehiclesDataClass Vehicles { get { return DatabaseManager.Instance.VehiclesData; } }

        /// <summary>The player car's health drops through its Health component and is saved, as at a mission's end.</summary>
        string Damage(int damage)
        {
            // Lowers health through the Health component and then saves it, so the garage reads a
            // damaged, saved car.
            return Play("press Health.ApplyDamage " + damage, "press VehicleCarPlayerManager.SaveHealth");
        }

        [Fact]
        public void BuyingAVehicleTakesItsCoinsAndTheSelectionIsSaved()
        {
            string shown = Play("press MainPageController.GoToGarage", "press GarageMenuController.ChangeItem true", "screen");
            // Worked price: 48,000 is taken from 50000, leaving the 2000 shown next.
            Assert.Contains("Garage/pricePanel/priceTxt: 48,000", shown);
            Assert.Contains("Canvas/coinTxt: 2000", Play("press GarageMenuController.ApplyBuy", "press PopUpController.Yes", "screen"));
            Restart();
            // After Restart the garage shows VehiclesSorted[1]'s name, so both the purchase and
            // the selection were saved.
            Assert.Contains("Garage/carNameTxt: " + Vehicles.VehiclesSorted[1].persianName, Play("press MainPageController.GoToGarage", "screen"));
        }

        [Fact]
        public void ALockedVehicleUnlocksForGemsAndTooFewCoinsAsksForMore()
        {
            // Buys the second vehicle first, leaving 2000 coins for the checks that follow.
            Play("press MainPageController.GoToGarage", "press GarageMenuController.ChangeItem true", "press GarageMenuController.ApplyBuy", "press PopUpController.Yes");
            string locked = Play("press GarageMenuController.ChangeItem true", "screen");
            Assert.Contains("Garage/lockPanel/lockLevelNeeded: 3", locked);
            Assert.Contains("؟ﯽﻨﮐ‌ﯽﻣ ﺵﺯﺎﺑ ﺱﺎﻤﻟﺍ 20 ﺎﺑ ﻥﻻﺍ ،ﺩﻮﺷ‌ﯽﻣ ﺯﺎﺑ 3 ﺢﻄﺳ ﺭﺩ", Play("click Garage/lockPanel", "screen"));
            // Yes pays 20 gems, so 50 becomes 30 and the lock panel's level label disappears.
            string unlocked = Play("press PopUpController.Yes", "screen");
            Assert.Contains("Canvas/gemTxt: 30", unlocked);
            Assert.DoesNotContain("lockLevelNeeded", unlocked);
            // 2000 coins are not enough for the third vehicle, so the buy is refused and the
            // balance stays at 2000.
            string refused = Play("press GarageMenuController.ApplyBuy", "press PopUpController.Yes", "screen");
            Assert.Contains("ﯼﺭﺍﺪﻧ ﯽﻓﺎﮐ ﻪﮑﺳ", refused);
            Assert.Contains("Canvas/coinTxt: 2000", refused);
        }

        [Fact]
        public void AnUpgradesFirstTapShowsItsGainAndTheSecondBuysAndSavesIt()
        {
            string preview = Play("press MainPageController.GoToGarage", "press GarageMenuController.ShowUpgradeItems", Tile2, "screen");
            // The first tap only previews the +5 gain, and the coins stay at 50000.
            Assert.Contains("Garage/offsetValueAfterUpgradeTxt: + 5", preview);
            Assert.Contains("Canvas/coinTxt: 50000", preview);
            // The second tap plus Yes spends 16600: 50000 less 16600 is 33400.
            Assert.Contains("Canvas/coinTxt: 33400", Play(Tile2, "press PopUpController.Yes", "screen"));
            Restart();
            // After Restart the engine upgrade at index 1 is both selected and marked bought.
            Assert.Equal(1, Vehicles.vehicleNow.EngineUpgrade.indexSelected);
            Assert.True(Vehicles.vehicleNow.EngineUpgrade.Upgrades[1].bought);
        }

        [Fact]
        public void AShieldWaitsForItsLevel()
        {
            Play("press MainPageController.GoToGarage", "press GarageMenuController.ShowShieldUpgradeItems", Tile2);
            // The second tap shows the level-2 message; the XP grant, a Yes, a new tap and a Yes
            // then buy the shield, costing 8000 of 50000.
            Assert.Contains("ﯽﺳﺮﺑ 2 ﺢﻄﺳ ﻪﺑ ﺪﯾﺎﺑ", Play(Tile2, "screen"));
            DatabaseManager.Instance.CurrencyData.AddXP(100, true);
            Assert.Contains("Canvas/coinTxt: 42000", Play("press PopUpController.Yes", Tile2, "press PopUpController.Yes", "screen"));
        }

        [Fact]
        public void CustomisingIsSavedForThatVehicleOnly()
        {
            // Two customisations are bought on the current vehicle, with SelectCustomizeItem 10
            // switching category between them; 47000 after Restart means 3000 was spent in all.
            Play("press MainPageController.GoToGarage", "press GarageMenuController.ShowCustomizeItems", Tile2, Tile2, "press PopUpController.Yes",
                "press GarageMenuController.SelectCustomizeItem 10", Tile2, Tile2, "press PopUpController.Yes");
            Restart();
            Assert.Equal(1, Vehicles.VehiclesSorted[0].BodyColorCustomize.indexSelected);
            Assert.Equal(1, Vehicles.VehiclesSorted[0].HornCustomize.indexSelected);
            // The second vehicle keeps index 0, so the choices are stored per vehicle.
            Assert.Equal(0, Vehicles.VehiclesSorted[1].BodyColorCustomize.indexSelected);
            Assert.Equal(47000, DatabaseManager.Instance.CurrencyData.Coin);
        }

        [Fact]
        public void ABrokenCarRepairsOnATimerOrAtOnceForGems()
        {
            Damage(450);
            // The repair clock counts whole saved seconds from the wall clock, so the last digit may vary.
            Assert.Contains("Garage/root/timerTxt: 01:4", Play("press MainPageController.GoToGarage", "wait 1", "screen"));
            // After 110 more seconds the timer is gone, repairing is false and health is back to
            // 100.
            Assert.DoesNotContain("timerTxt", Play("wait 110", "screen"));
            Assert.False(Vehicles.vehicleNow.repairing);
            Assert.Equal(100, Vehicles.vehicleNow.curHealth);
            Damage(450);
            // The second breakage is repaired at once for one gem, so 50 becomes 49.
            Assert.Contains("Canvas/gemTxt: 49", Play("key Escape", "wait 1", "press MainPageController.GoToGarage", "press GarageMenuController.RepairNow", "screen"));
            Assert.Equal(100, Vehicles.vehicleNow.curHealth);
        }

        [Fact]
        public void CoinsShortenTheRepairOnlyWhenPaid()
        {
            // The second vehicle is bought, leaving 2000 coins, which is too few to shorten the
            // repair.
            Play("press MainPageController.GoToGarage", "press GarageMenuController.ChangeItem true", "press GarageMenuController.ApplyBuy", "press PopUpController.Yes");
            Damage(450);
            Play("key Escape", "wait 1", "press MainPageController.GoToGarage");
            string refused = Play("press GarageMenuController.RepairIncreaseTime", "wait 1", "screen");
            Assert.Contains("ﯼﺭﺍﺪﻧ ﯽﻓﺎﮐ ﻪﮑﺳ", refused);
            // The refusal leaves the timer untouched at three minutes and thirty-some seconds.
            Assert.Contains("Garage/root/timerTxt: 03:3", refused);
            DatabaseManager.Instance.CurrencyData.AddCoin(10000, Core.Managers.AnalyticsManager.ResourceItems.Test, Core.Managers.AnalyticsManager.ResourceID.Test);
            // With 12000 coins, Yes closes the refusal, and the paid shortening brings the timer
            // down to twenty-some seconds.
            Assert.Contains("Garage/root/timerTxt: 00:2", Play("press PopUpController.Yes", "press GarageMenuController.RepairIncreaseTime", "wait 1", "screen"));
        }

        [Fact]
        public void AMechanicRepairsAtOnceAndTheGemsStayShown()
        {
            Damage(450);
            string shown = Play("press MainPageController.GoToGarage", "click Garage/mechanicRepairBtn", "screen");
            // The mechanic count drops to 9 and health returns to 100, while the gems stay at 50.
            Assert.Equal(9, DatabaseManager.Instance.CurrencyData.Mechanic);
            Assert.Equal(100, Vehicles.vehicleNow.curHealth);
            Assert.Contains("Canvas/gemTxt: 50", shown);
            Assert.Contains("Garage/mechanicCountTxt: 9", shown);
        }


        [Fact]
        public void AnExhibitionCardBuysAndItsChoiceIsSaved()
        {
            const string Card206 = "click Exhibition/itemsRoot/itemPrefab(Clone)[1]";
            const string CardPersia = "click Exhibition/itemsRoot/itemPrefab(Clone)[2]";
            // Card [1] is bought, taking coins from 50000 down to 2000.
            Assert.Contains("Canvas/coinTxt: 2000", Play("press MainPageController.GoToExhibition", Card206, "press PopUpController.Yes", "screen"));
            Assert.Contains("؟ﯽﻨﮐ‌ﯽﻣ ﺵﺯﺎﺑ ﺱﺎﻤﻟﺍ 20 ﺎﺑ ﻥﻻﺍ ،ﺩﻮﺷ‌ﯽﻣ ﺯﺎﺑ 3 ﺢﻄﺳ ﺭﺩ", Play(CardPersia, "screen"));
            // Paying 20 gems unlocks card [2]; its level label goes and its price of 128000 is
            // shown instead.
            string unlocked = Play("press PopUpController.Yes", "screen");
            Assert.Contains("Canvas/gemTxt: 30", unlocked);
            Assert.DoesNotContain("lvlNeededTxt", unlocked);
            Assert.Contains("priceRoot/priceTxt: 128000", unlocked);
            Restart();
            // After Restart the bought card's vehicle is still the selected index, 1.
            Assert.Equal(1, Vehicles.indexSelected);
            // 2000 coins are far below 128000, so the buy is refused.
            Assert.Contains("ﯼﺭﺍﺪﻧ ﯽﻓﺎﮐ ﻪﮑﺳ", Play("press MainPageController.GoToExhibition", CardPersia, "press PopUpController.Yes", "screen"));
        }

        [Fact]
        public void ABrokenExhibitionCardRepairsForGems()
        {
            Damage(450);
            // The damaged car's card shows its repair time under fixRoot.
            Assert.Contains("Exhibition/itemsRoot/itemPrefab(Clone)/fixRoot/repairingTimeTxt: 01:4", Play("press MainPageController.GoToExhibition", "wait 1", "screen"));
            // A redrawn card shows only the roots of its new state.
            Vehicles.VehiclesSorted[0].notAvailable = true;
            Assert.DoesNotContain("fixRoot", Play("key Escape", "wait 1", "press MainPageController.GoToExhibition", "screen"));
            Vehicles.VehiclesSorted[0].notAvailable = false;
            Play("key Escape", "wait 1", "press MainPageController.GoToExhibition");
            // With availability restored, the card's unavilableRoot is hidden again.
            Assert.False(Host.Commands.Find("Exhibition/itemsRoot/itemPrefab(Clone)/unavilableRoot").activeSelf);
            Assert.Contains("؟ﯽﻨﮐ‌ﯽﻣ ﺵﺮﯿﻤﻌﺗ ﺱﺎﻤﻟﺍ 1 ﺎﺑ ﻥﻻﺍ", Play("click Exhibition/itemsRoot/itemPrefab(Clone)[0]", "screen"));
            // Yes pays the one-gem repair, so gems go from 50 to 49 and health is back to 100.
            Assert.Contains("Canvas/gemTxt: 49", Play("press PopUpController.Yes", "screen"));
            Assert.Equal(100, Vehicles.vehicleNow.curHealth);
        }

        [Fact]
        public void ASnapshotWritesAPngAndSharesItOnce()
        {
            // The share count is taken first, so only this snapshot's share is measured.
            int shared = NativeShare.Shared.Count;
            // Records whether /storage existed, so cleanup deletes that tree only if this test
            // created it.
            bool hadStorage = Directory.Exists("/storage");
            Play("press MainPageController.GoToGarage", "press GarageMenuController.ApplyOrbitMode", "click Snapshot/root/btn", "wait 2");
            // The last saved file is the one this snapshot wrote.
            string file = NativeGallery.SavedFiles.Last();
            try
            {
                Assert.StartsWith("/storage/emulated/0/Pictures/PolicePatrol2/PolicePatrol2_Samand_", file);
                // Only the file's first four bytes are compared, not the whole image.
                Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(file).Take(4).ToArray());
                Assert.Equal(shared + 1, NativeShare.Shared.Count);
                // The newest share entry must contain the saved file's path.
                Assert.Contains(file, NativeShare.Shared.Last());
            }
            finally
            {
                File.Delete(file);
                if (!hadStorage) Directory.Delete("/storage", true);
            }
        }
    }
}
