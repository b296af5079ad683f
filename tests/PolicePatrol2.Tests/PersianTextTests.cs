/*
 * Types Persian text into the profile's username field and checks that PersianTxt shows it shaped,
 * and that an empty entry removes the line from the screen.
 */
using Xunit;

namespace PolicePatrol2.Tests
{
    public class PersianTextTests : GameTest
    {
        [Fact]
        public void TypedPersianShowsShapedAndAnEmptyFieldStaysEmpty()
        {
            // The escaped characters are the expected shaped output, followed by a space.
            Assert.Contains("RegisterLogin/usernameInput/PersianTxt: " + "\uFEE1\uFEFC\uFEB3" + " ",
                Play("press MainPageController.GoToProfile", "type RegisterLogin/usernameInput سلام", "screen"));
            Assert.DoesNotContain("RegisterLogin/usernameInput/PersianTxt", Play("type RegisterLogin/usernameInput ", "screen"));
        }
    }
}
