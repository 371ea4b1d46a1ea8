/*
 * Runs the application submitting view model against a fake scheme service whose ApplyToScheme
 * returns true, false or a faulted task. A true reply must end in Success, while both a false
 * reply and a network exception end in Failed.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ObsaVik.ModelTypes;
using Renledor.Services;
using Xunit;

namespace ObsaVik.Tests
{
    public class SchemesTests
    {
        [Theory]
        [InlineData("sent", ApplicationSubmitStatus.Success)]
        [InlineData("refused", ApplicationSubmitStatus.Failed)]
        [InlineData("unreachable", ApplicationSubmitStatus.Failed)]
        public async Task AnApplicationEndsSentOrFailed(string reply, ApplicationSubmitStatus expected)
        {
            RecordingDispatcher.Register();
            ISchemeService schemes;
            Fake<ISchemeService>.Create(out schemes).On("ApplyToScheme", a => reply == "unreachable"
                ? Task.FromException<bool>(new HttpRequestException("Network is unreachable"))
                : Task.FromResult(reply == "sent"));
            var viewModel = new ApplicationSubmittingViewModel(schemes);
            viewModel.Init(new Scheme { Id = "3" });

            viewModel.Start();
            // Polls every 20 ms, for up to 100 rounds or about two seconds, until the status
            // leaves Submitting.
            for (var i = 0; i < 100 && viewModel.SubmitStatus == ApplicationSubmitStatus.Submitting; i++)
                await Task.Delay(20);

            Assert.Equal(expected, viewModel.SubmitStatus);
        }
    }
}
