using System.Threading.Tasks;
using Xunit;

namespace VelriLio.Tests
{
    public partial class VelriLioTests
    {
        [Fact]
        public async Task ContentStaysAsStoredWhenTheServerCannotBeReached()
        {
            var (questions, _) = await OpenAsync();
            Server.Unreachable = true;
            try
            {
                Assert.False(await questions.UpdateContentPagesAsync());
            }
            finally
            {
                Server.Unreachable = false;
            }
            Assert.Equal("<html></html>", await First(questions.AboutZenroZoText()));
        }
    }
}
