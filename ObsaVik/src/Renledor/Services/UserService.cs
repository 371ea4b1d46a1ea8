/*
 * Keeps one current user in memory, mirrors it to local storage and a remote service, and tracks
 * interruptions that the server has not yet confirmed. InitAsync loads the stored user. If the
 * REST service holds an access token, it also restores the pending count, replaces the user with
 * the server copy, saves that copy locally and posts it back. InterruptAsync raises both counts,
 * stores them, notifies Interrupted subscribers and starts a loop that retries the upload until
 * the pending count reaches zero.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using ObsaVik.Extensions;

namespace Renledor.Services
{
    public class UserService : IUserService
    {
        const string _userStorageName = "User";
        const string _pendingInterruptionStorageName = "PendingInterruption";

        private ILocalDataService _storageService;
        private IUserRestService _restService;
        private Task _initTask;
        private Task _postInterruptionTask;

        /// <summary>
        /// Interruptions recorded locally but not yet accepted by the server. The count is saved
        /// under its own storage key, so it survives a restart and is reloaded during
        /// initialization.
        /// </summary>
        private int _pendingInterruptionCount = 0;

        public UserService(ILocalDataService storageService, IUserRestService restService, IMapper mapper)
        {
            _storageService = storageService;
            _restService = restService;

            CurrentUser = new User();
        }

        public Task InitAsync()
        {
            // Caches the first task, so repeated or overlapping calls share one initialization
            // instead of loading, fetching and posting again.
            _initTask = _initTask ?? InitInternalAsync();
            return _initTask;
        }

        private async Task InitInternalAsync()
        {
            await LoadUserAsync();

            if (_restService.HasAccessToken)
            {
                await LoadPendingInterruptionAsync();
                await FetchUserAsync();
                await SaveUserAsync();
                await PostUserAsync();
            }
        }

        public User CurrentUser { get; private set; }

        public async Task<bool> LoadUserAsync()
        {
            try
            {
                CurrentUser = await _storageService.LoadAsync<User>(_userStorageName);
                // A null from storage is replaced with an empty User, so CurrentUser is never null
                // after loading.
                if (CurrentUser == null)
                    CurrentUser = new User();
            }
            catch(Exception)
            {
                CurrentUser = new User();
                return false;
            }

            return true;
        }

        //Pull the latest user off the server
        public async Task<bool> FetchUserAsync()
        {
            try
            {
                var interruptionCount = CurrentUser.InterruptionCount;
                CurrentUser = await _restService.FetchUserAsync();

                if (_pendingInterruptionCount > 0)
                {
                    // Keeps the higher count while uploads are pending. For example, if the stored
                    // user has 5, the server returns 3 and 2 are pending, the user keeps 5, and 5
                    // is what gets posted.
                    CurrentUser.InterruptionCount = Math.Max(CurrentUser.InterruptionCount, interruptionCount);
                    // Awaited, so the fetch does not finish until every pending interruption is
                    // posted, and that can take many one-second retries.
                    await CheckPostInterruptionAsync();
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        //Push the current user to the server
        public Task<bool> PostUserAsync()
        {
            return _restService.PostUserAsync(CurrentUser);
        }

        public async Task<bool> PostAndSaveUserAsync(User user = null)
        {
            // A null argument means the current user. The user becomes CurrentUser and is stored
            // locally only after the server accepts it.
            user = user ?? CurrentUser;
            var result = await _restService.PostUserAsync(user);
            if (result)
            {
                CurrentUser = user;
                result = await SaveUserAsync();
            }

            return result;
        }

        public Task<bool> SaveUserAsync()
        {
            return _storageService.SaveAsync(_userStorageName, CurrentUser);
        }

        //Remove all user account and reset state
        public async Task<bool> ClearUserAsync()
        {
            CurrentUser = new User();
            _pendingInterruptionCount = 0;
            await SavePendingInterruptionAsync();

            return true;
        }

        //Remove all user account and reset state
        public async Task<bool> ClearAndSaveUserAsync()
        {        
            // ClearUserAsync stores only the zeroed pending count. The empty user is written to
            // storage here.
            var result = await ClearUserAsync();
            if (result)
            {
                result = await SaveUserAsync();
            }

            if (result)
            {
                _pendingInterruptionCount = 0;
                result = await SavePendingInterruptionAsync();
            }
            
            return result;
        }

        private async Task LoadPendingInterruptionAsync()
        {
            _pendingInterruptionCount = await _storageService.LoadAsync<int>(_pendingInterruptionStorageName);
        }

        private Task<bool> SavePendingInterruptionAsync()
        {
            return _storageService.SaveAsync(_pendingInterruptionStorageName, _pendingInterruptionCount);
        }

        public async Task InterruptAsync()
        {
            CurrentUser.InterruptionCount++;
            _pendingInterruptionCount++;
            await SavePendingInterruptionAsync();

            RaiseInterrupted(CurrentUser.InterruptionCount);

            await SaveUserAsync();

            // Not awaited, so the caller returns while the upload keeps retrying in the
            // background. An upload still running posts this interruption too, so only one runs.
            if (_postInterruptionTask == null || _postInterruptionTask.IsCompleted)
                _postInterruptionTask = CheckPostInterruptionAsync();
        }

        public async Task CheckPostInterruptionAsync()
        {
            while (_pendingInterruptionCount > 0)
            {
                var posted = false;
                while (!posted)
                {
                    // Snapshot of the pending count. Interrupts that arrive during the await stay
                    // pending after the subtraction, so the outer loop posts again. For example,
                    // with 2 pending and a total of 7, one more interrupt during the post leaves 1
                    // pending, and a total of 8 is sent next.
                    var interruptionCount = _pendingInterruptionCount;
                    var userInterruptionCount = CurrentUser.InterruptionCount;

                    // Sends the user's total count, not the number pending.
                    posted = await _restService.PostInterruptionCountAsync(userInterruptionCount);
                    if (posted)
                    {
                        _pendingInterruptionCount -= interruptionCount;
                        await SavePendingInterruptionAsync();
                    }
                    else
                    {
                        // After a failed post, waits one second and retries with freshly read
                        // counts.
                        await Task.Delay(1000);
                    }
                }
            }
        } 

        public event Action<int> Interrupted;

        private void RaiseInterrupted(int interruptionCount)
        {
            // Copies the handler, so a subscriber removed between the null check and the call
            // cannot cause a null invocation.
            var handler = Interrupted;
            if (handler == null)
                return;

            handler(interruptionCount);
        }

        public bool ShouldCheckForInterrupts { get; set; }
    }
}
