/*
 * Caches tasks under string keys, where one overload adds a predicate over the result and
 * forceStart defaults to false. Remove drops one entry and Clear drops them all.
 */
using System;
using System.Threading.Tasks;

namespace Renledor.Services
{
    public interface ITaskCacheService
    {
        T Cache<T>(Func<T> taskFunc, string key, bool forceStart = false) where T : Task;
        Task<T> Cache<T>(Func<Task<T>> taskFunc, string key, Func<T, bool> keepPredicate, bool forceStart = false);
        void Remove(string key);
        void Clear();
    }
}
