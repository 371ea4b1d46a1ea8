/*
 * User REST calls to post the user, post an interruption count and fetch the user, plus an
 * access-token flag.
 */
using System.Threading.Tasks;

namespace Renledor.Services
{
    public interface IUserRestService
    {
        Task<bool> PostUserAsync(User user);
        Task<bool> PostInterruptionCountAsync(int interruptionCount);
        Task<User> FetchUserAsync();
        bool HasAccessToken { get; }
    }
}
