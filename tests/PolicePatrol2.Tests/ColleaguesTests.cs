/*
 * Drives the colleague screens and one mission through typed commands, then checks the screen dump
 * and the saved data. The tests cover buying ground and air partners, refusals for a level lock or
 * too few coins, a second partner call during a mission, and the order of the level-up
 * announcements. Each test starts on the fresh save that GameTest prepares, and Restart boots
 * again on the same data to show what was kept.
 */
using Xunit;

namespace PolicePatrol2.Tests
{
    public class ColleaguesTests : GameTest
    {
        /// <summary>
        /// Each item tap is followed by Yes, the popup's confirm button, so one purchase is always
        /// this pair of commands.
        /// </summary>
        const string Page = "press MainPageController.GoToColleague", Car = "click Colleague/itemsRoot/PatrolCar",
            Helicopter = "click Colleague/itemsRoot/Helicopter", Yes = "click PopUp/yesBtn";

        static DatabaseManager.CurrencyDataClass Currency { get { return DatabaseManager.Instance.CurrencyData; } }

        [Fact]
        public void BoughtGroundAndAirColleaguesAreCountedAndKeptAfterRestart()
        {
            Currency.AddXP(900, true);
            string bought = Play(Page, Car, Yes, Helicopter, Yes, "screen");
            // The next test shows a PatrolCar count of 1 after a refused buy, so here one car is
            // added to that 1 while the helicopter goes from none to one.
            Assert.Contains("PatrolCar/counterPannel/countTxt: 2", bought);
            Assert.Contains("Helicopter/counterPannel/countTxt: 1", bought);
            Assert.Contains("coinTxt: 43000", bought);
            // After Restart the counts come only from saved data, and HaveAirItem must also see
            // the bought helicopter.
            Restart();
            string again = Play(Page, "screen");
            Assert.Contains("PatrolCar/counterPannel/countTxt: 2", again);
            Assert.Contains("Helicopter/counterPannel/countTxt: 1", again);
            Assert.True(DatabaseManager.Instance.Colleague.HaveAirItem());
        }

        [Fact]
        public void LockedOrUnaffordableColleagueIsNotBought()
        {
            Currency.AddXP(250, true);
            // Level 5 is needed for the Helicopter, so this XP grant leaves it locked and its lock
            // panel shows that level.
            string locked = Play(Page, Helicopter, "screen");
            Assert.Contains("ﯽﺳﺮﺑ 5 ﺢﻄﺳ ﻪﺑ ﺪﯾﺎﺑ", locked);
            Assert.Contains("Helicopter/lockPannel/levelNeededTxt: 5", locked);
            // Before this line the balance must be 50000, since taking 49000 leaves the 1000
            // checked at the end; the refused car buy must not spend any of it.
            Currency.AddCoin(-49000, Core.Managers.AnalyticsManager.ResourceItems.Test, Core.Managers.AnalyticsManager.ResourceID.Test);
            string poor = Play(Car, "screen");
            Assert.Contains("ﯼﺭﺍﺪﻧ ﯽﻓﺎﮐ ﻪﮑﺳ", poor);
            Assert.Contains("PatrolCar/counterPannel/countTxt: 1", poor);
            Assert.Equal(1000, Currency.Coin);
        }

        [Fact]
        public void ASecondPartnerCalledBeforeTheFirstIsCountedTakesItsOwnSlot()
        {
            // Gives the first colleague item a count of 2 before the mission begins.
            DatabaseManager.Instance.Colleague.items[0].count = 2;
            // Completes levels 0 and 1 of the first chapter ahead of opening map item [2].
            foreach (int done in new[] { 0, 1 })
                DatabaseManager.Instance.ChapterData.ChaptersData[0].levels[done].Done(3, Core.Managers.AnalyticsManager.ResourceID.Test);
            // The first partner is called once the cinematic is skipped, then the game stays
            // paused for 21 seconds before resuming.
            Play("press MainPageController.GoToMap", "click Map/itemsAnimator", "click Map/parent/prefabItem(Clone)[2]/btn",
                "click Map/nextFooterBtn", "click Garage/playBtn", "wait 5.3", "click HUD/CinematicSkip/cinematicSkipBtn", "wait 3",
                "press VehicleControlHUDController.Colleague", "click HUD/pauseBtn", "wait 21", "click HUD/resumeBtn");
            // The HUD's partner button is active again, so a second call can be made.
            Assert.True(Host.Commands.Find("HUD/ColleagueButton").activeSelf);
            Play("press VehicleControlHUDController.Colleague", "wait 4");
            var partners = Core.Managers.ColleagueManager.Instance;
            // Two counted partners held in two different objects: the second call must not reuse
            // the first partner's slot.
            Assert.Equal(2, partners.colleagueCounter);
            Assert.NotSame(partners.Colleague[0], partners.Colleague[1]);
        }

        [Fact]
        public void ItemsOfANewLevelAreAnnouncedOneByOne()
        {
            Restart();
            // With no XP gained, key P brings up no PopUpInfo popup.
            Assert.DoesNotContain("PopUpInfo popup", Play("wait 4", "key P", "wait 1", "screen"));
            Currency.AddXP(250, true);
            // Each close, wait and screen dump uncovers the next popup, so five dumps show the
            // four messages in turn and then the screen after the last close.
            string shown = Play("key P", "wait 1", "screen", "click PopUpInfo/closeBtn", "wait 1", "screen",
                "click PopUpInfo/closeBtn", "wait 1", "screen", "click PopUpInfo/closeBtn", "wait 1", "screen", "click PopUpInfo/closeBtn", "wait 1", "screen");
            Assert.Contains("titleTxt: 3 ﺢﻄﺳ", shown);
            // IndexOf gives each message's first position in the whole output, or -1 when a
            // message never appears.
            int vehicle = shown.IndexOf("messageTxt: ﺪﺷ ﺯﺎﺑ ﺎﯿﺷﺮﭘ ﻦﯿﺷﺎﻣ"), chapter = shown.IndexOf("messageTxt: ﺪﺷ ﺯﺎﺑ ۲ ﻞﺼﻓ ﻪﻠﺣﺮﻣ"),
                colleague = shown.IndexOf("messageTxt: ﺪﺷ ﺯﺎﺑ ﯽﮑﻤﮐ ﯼﻭﺮﯿﻧ"), gun = shown.IndexOf("messageTxt: ﺪﺷ ﺯﺎﺑ ﻥﺎﮕﺗﺎﺷ ﮓﻨﻔﺗ");
            // 0 < vehicle also fails on a missing message; the chain requires the order vehicle,
            // chapter, colleague, gun, and the full output becomes the failure text.
            Assert.True(0 < vehicle && vehicle < chapter && chapter < colleague && colleague < gun, shown);
            // The text after the last "[Canvas]" is the final dump, taken after the fourth close,
            // and it must hold no popup.
            Assert.DoesNotContain("PopUpInfo popup", shown.Substring(shown.LastIndexOf("[Canvas]")));
        }
    }
}
