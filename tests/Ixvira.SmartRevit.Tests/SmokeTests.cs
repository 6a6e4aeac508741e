using Xunit;
namespace Ixvira.SmartRevit.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Loads()
        {
            Assert.Equal("2015", ApplicationControllers.CurrentRevitVersion);
            Assert.NotNull(ApplicationControllers.News);
        }
    }
}
