using Xunit;

namespace PolicePatrol2.Tests
{
    public class PersianTextTests : GameTest
    {
        [Fact]
        public void TypedPersianShowsShapedAndAnEmptyFieldStaysEmpty()
        {
            Assert.Contains("PersianInput/PersianTxt: " + "\uFEE1\uFEFC\uFEB3" + " ", Play("type PersianInput سلام", "screen"));
            Assert.DoesNotContain("PersianInput/PersianTxt", Play("type PersianInput ", "screen"));
        }
    }
}
