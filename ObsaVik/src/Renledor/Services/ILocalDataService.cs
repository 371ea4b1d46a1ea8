/*
 * Generic, name-keyed asynchronous save and load of items, where save reports success.
 */
using System.Threading.Tasks;

namespace Renledor.Services
{
    public interface ILocalDataService
    {
        Task<bool> SaveAsync<T>(string name, T item);
        Task<T> LoadAsync<T>(string name);
    }
}
