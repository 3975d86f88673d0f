using Xunit;

namespace Garderel.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void TrigTablesLoad()
        {
            Boot.Init();
            Assert.Equal(1f, (float)FEFixed.Sin(90), 3);
        }
    }
}
