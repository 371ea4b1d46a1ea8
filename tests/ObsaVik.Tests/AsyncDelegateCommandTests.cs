/*
 * Checks AsyncDelegateCommand, Command and AsyncCommand. A call made while the command is running
 * gets the running task, and CanExecute is false until that task finishes. After that, each call
 * runs again, with or without a parameter. Base commands run through ICommand.Execute as a binding
 * would.
 */
using System.Threading.Tasks;
using System.Windows.Input;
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
            // The gate holds the task open, so the command stays running until the test sets its
            // result.
            var command = new AsyncDelegateCommand(() => { runs++; return gate.Task; });

            var first = command.ExecuteAsync();
            Assert.Same(first, command.ExecuteAsync());
            Assert.False(command.CanExecute(null));
            gate.SetResult(true);
            await first;
            await command.ExecuteAsync();
            await command.ExecuteAsync("x");
            await command.ExecuteAsync("x");

            // Trace: the first two calls share one run, then the three awaited calls after it each
            // run once, giving 4.
            Assert.Equal(4, runs);
            Assert.True(command.CanExecute(null));
        }

        class Counted : Command
        {
            public int Runs;
            protected override bool InternalCanExecute(object parameter) => true;
            protected override void InternalExecute(object parameter) => Runs++;
        }

        class Gated : AsyncCommand
        {
            /// <summary>
            /// Keeps InternalExecuteAsync pending so CanExecute can be read while the command runs.
            /// </summary>
            public readonly TaskCompletionSource<bool> Gate = new TaskCompletionSource<bool>();
            protected override bool InternalCanExecute(object parameter) => true;
            protected override Task InternalExecuteAsync(object parameter) => Gate.Task;
        }

        [Fact]
        public async Task BaseCommandsRunThroughABindingAndBlockWhileRunning()
        {
            var command = new Counted();
            ((ICommand)command).Execute(null);
            Assert.Equal(1, command.Runs);

            var asyncCommand = new Gated();
            var run = asyncCommand.ExecuteAsync(null);
            Assert.False(asyncCommand.CanExecute(null));
            asyncCommand.Gate.SetResult(true);
            await run;
            Assert.True(asyncCommand.CanExecute(null));
        }
    }
}
