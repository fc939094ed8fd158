using Xunit;

namespace CalmeRex.PathLab.Tests
{
    [Collection("Service")]
    public class CoreServiceTests
    {
        [Fact]
        public void GetIPAddress_AnswersTheCallersAddress()
        {
            Assert.Equal("127.0.0.1", ServiceFixture.Get<string>("GetIPAddress"));
        }
    }
}
