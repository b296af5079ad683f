using Xunit;

namespace PolicePatrol2.Tests
{
    public class PersianTextTests : GameTest
    {
        [Fact]
        public void TypedPersianShowsShaped()
        {
            string screen = Play("type PersianInput سلام", "screen");
            Assert.Contains("PersianInput/PersianTxt: " + "\uFEE1\uFEFC\uFEB3" + " ", screen);
        }
    }
}
