using UnityEngine;
using Xunit;

namespace PolicePatrol2.Tests
{
    public class ConsoleTests : GameTest
    {
        string Redeem(string code)
        {
            // Enters a cheat code through the shop's cheat-code page, confirms both popups,
            // presses Escape twice and returns the final screen dump.
            return Play("press MainPageController.GoToShop", "wait 1", "click PopUp/yesBtn", "press ShopPageController.ShowCheatCode",
                "type CheatCode/codeInput " + code, "click CheatCode/applyBtn", "click PopUp/yesBtn", "key Escape", "key Escape", "screen");
        }

        [Fact]
        public void TheToggleShowsTheWindowThatRecordsLogsOnlyWhileShown()
        {
            // The console window is not drawn at all until it is toggled on.
            Assert.DoesNotContain("Console", Play("screen"));
            string shown = Play("press Console.ChangeState", "screen");
            Assert.Contains("Window 123456: Console", shown);
            Assert.Contains("Label: No Force Ads: False", shown);
            // Redeeming POLICE2 while the window is open adds a resource log line of amount 5000.
            Assert.Contains("Label: GameAnalytics Resource:Source:Coin:CheatCode:Cheatcode amount 5000", Redeem("POLICE2"));
            Assert.DoesNotContain("Window 123456: Console", Play("press Console.ChangeState", "screen"));
            // PATROLGEM is redeemed while the window is hidden; after reopening, the earlier 5000
            // line is still there but no gem line, so nothing was recorded in between.
            Redeem("PATROLGEM");
            string again = Play("press Console.ChangeState", "screen");
            Assert.Contains("amount 5000", again);
            Assert.DoesNotContain("Gem:CheatCode", again);
        }

        [Fact]
        public void WarningsShowOnlyWhenAllowedAndOnlyErrorsHidesTheRest()
        {
            // Opening the window and clicking Clear leaves an empty log before the three messages.
            Play("press Console.ChangeState", "click Clear", "wait 0.1");
            var console = Console.Instance;
            Debug.Log("plain"); Debug.LogWarning("warned"); Debug.LogError("failed");
            string all = Play("wait 0.1", "screen");
            Assert.Contains("Label: plain", all);
            Assert.DoesNotContain("warned", all);
            Assert.Contains("Label: failed", all);
            // Warnings are hidden until this flag is set, and only a warning logged after that
            // appears.
            console.allowShowWarnings = true;
            Debug.LogWarning("warned");
            Assert.Contains("Label: warned", Play("wait 0.1", "screen"));
            // With onlyErrors set, plain logs and warnings are both dropped even though warnings
            // are allowed.
            console.onlyErrors = true;
            Debug.Log("plain2"); Debug.LogWarning("warned2"); Debug.LogError("failed2");
            string errors = Play("wait 0.1", "screen");
            Assert.DoesNotContain("plain2", errors);
            Assert.DoesNotContain("warned2", errors);
            Assert.Contains("Label: failed2", errors);
        }

        [Fact]
        public void CollapseHidesOnlyBackToBackRepeatsAndClearEmptiesTheLog()
        {
            Play("press Console.ChangeState", "click Clear", "wait 0.1");
            // Worked case: same, same, other, same gives three "same" labels; collapse merges only
            // the adjacent pair, leaving two "same" and one "other".
            Debug.Log("same"); Debug.Log("same"); Debug.Log("other"); Debug.Log("same");
            Assert.Equal(3, Count(Play("wait 0.1", "screen"), "Label: same"));
            string collapsed = Play("click Collapse", "wait 0.1", "screen");
            Assert.Contains("Toggle [x]: Collapse", collapsed);
            Assert.Equal(2, Count(collapsed, "Label: same"));
            Assert.Equal(1, Count(collapsed, "Label: other"));
            Assert.DoesNotContain("Label:", Play("click Clear", "wait 0.1", "screen"));
        }

        static int Count(string text, string part)
        {
            // Splitting on the substring gives one piece more than its occurrences, so "xAyA"
            // split on "A" gives three pieces, and the count is 2.
            return text.Split(part).Length - 1;
        }
    }
}
