/*
 * Current-user contract: async init plus fetch, post, save, load and clear operations that return
 * success flags. It also handles interruptions, with an Interrupted event carrying an int and a
 * settable flag for checking them.
 */
using System;
using System.Threading.Tasks;

namespace Renledor.Services
{
    public interface IUserService
    {
        User CurrentUser { get; }

        Task InitAsync();
        Task<bool> FetchUserAsync();
        Task<bool> PostUserAsync();
        /// <summary>
        /// The user argument defaults to null, so callers may omit it.
        /// </summary>
        Task<bool> PostAndSaveUserAsync(User user = null);
        Task<bool> SaveUserAsync();
        Task<bool> LoadUserAsync();
        Task<bool> ClearUserAsync();
        Task<bool> ClearAndSaveUserAsync();
        Task CheckPostInterruptionAsync();
        Task InterruptAsync();
        event Action<int> Interrupted;
        bool ShouldCheckForInterrupts { get; set; }
    }
}
