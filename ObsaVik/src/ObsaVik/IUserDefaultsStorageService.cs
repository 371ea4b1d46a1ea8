/*
 * Saves and loads a whole UserDefaultProperties snapshot asynchronously, and Persist reports
 * success as a bool.
 */
using System.Threading.Tasks;

namespace ObsaVik
{
    public interface IUserDefaultsStorageService
    {
        Task<bool> Persist(UserDefaultProperties userDefaults);
        Task<UserDefaultProperties> Get();
    }
}
