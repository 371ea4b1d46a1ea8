using System.Threading.Tasks;
using DORTALIX.Commands;
using Xunit;

namespace ObsaVik.Tests
{
    public class AsyncDelegateCommandTests
    {
        [Fact]
        public async Task ARunningCommandIsSharedAndAFinishedOneRunsAgain()
        {
            var runs = 0;
            var gate = new TaskCompletionSource<bool>();
            var command = new AsyncDelegateCommand(() => { runs++; return gate.Task; });

            var first = command.ExecuteAsync();
            Assert.Same(first, command.ExecuteAsync());
            Assert.False(command.CanExecute(null));
            gate.SetResult(true);
            await first;
            await command.ExecuteAsync();

            Assert.Equal(2, runs);
            Assert.True(command.CanExecute(null));
        }
    }
}
