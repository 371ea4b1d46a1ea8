/*
 * Checks when TaskCacheService starts a new task under a key and when it shares one it already
 * has. A failed task is replaced on the next call, and that replacement is then shared. A finished
 * task runs again only if it failed or a start is forced.
 */
using System;
using System.Threading.Tasks;
using Renledor.Services;
using Xunit;

namespace AlvoNia.Tests
{
    public class TaskCacheServiceTests
    {
        [Fact]
        public void RetryAfterAFailureIsCachedAndShared()
        {
            var cache = new TaskCacheService();
            var runs = 0;
            // Trace: the first call fails (runs 1), the second runs again and succeeds (runs 2),
            // and the third gets the second's task without running (still 2).
            Task<int> Fetch() => ++runs == 1 ? Task.FromException<int>(new Exception()) : Task.FromResult(runs);
            cache.Cache(Fetch, "k", r => true);
            var retry = cache.Cache(Fetch, "k", r => true);
            Assert.Same(retry, cache.Cache(Fetch, "k", r => true));
            Assert.Equal(2, runs);
        }

        [Theory]
        [InlineData(false, false, 1)]
        [InlineData(false, true, 2)]
        [InlineData(true, false, 2)]
        public void FinishedTaskIsSharedUnlessItFailedOrAStartIsForced(bool fails, bool forceStart, int runs)
        {
            var cache = new TaskCacheService();
            var started = 0;
            Func<Task> run = () => ++started == 1 && fails ? Task.FromException(new Exception()) : Task.CompletedTask;
            cache.Cache(run, "k");
            cache.Cache(run, "k", forceStart);
            Assert.Equal(runs, started);
        }
    }
}
