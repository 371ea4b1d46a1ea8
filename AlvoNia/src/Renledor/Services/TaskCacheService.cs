using System.Threading.Tasks;
using System;
using System.Collections.Concurrent;

namespace Renledor.Services
{
	public class TaskCacheService : ITaskCacheService
	{
		ConcurrentDictionary<string, Task> _tasks = new ConcurrentDictionary<string, Task> ();

		#region ITaskCacheService implementation

		/// <summary>
		/// Returns the task stored under key, or starts a new one when there is none, it failed or
		/// was cancelled, its result fails keepPredicate, or forceStart is set and it has finished.
		/// A task still running is always shared.
		/// </summary>
		public Task<T> Cache<T>(Func<Task<T>> taskFunc, string key, Func<T, bool> keepPredicate, bool forceStart = false)
		{
			Task cachedTask = null;
			_tasks.TryGetValue (key, out cachedTask);

			var task = cachedTask as Task<T>;

			if (task == null
				|| task.IsFaulted
				|| task.IsCanceled) {
				task = taskFunc ();
				// Overwrites a faulted or cancelled entry, so the retry is shared and cached.
				_tasks [key] = task;
			} else if (task.IsCompleted
				&& !keepPredicate (task.Result)) {
				// Have to remove before re adding else
				// will always remove new task instead
				_tasks.TryRemove (key, out cachedTask);
				task = taskFunc ();
				_tasks.TryAdd (key, task);	
			} else if (task.IsCompleted
				&& forceStart) {
				// Have to remove before re adding else
				// will always remove new task instead
				_tasks.TryRemove (key, out cachedTask);
				task = taskFunc ();
				_tasks.TryAdd (key, task);
			}

			return task;
		}

		/// <summary>
		/// Returns the task stored under key, or starts a new one when there is none, it failed or
		/// was cancelled, or forceStart is set and it has finished.
		/// </summary>
		public T Cache<T>(Func<T> taskFunc, string key, bool forceStart = false) where T : Task
		{
			Task cachedTask = null;
			_tasks.TryGetValue (key, out cachedTask);

			var task = cachedTask as T;

			if (task == null
				|| task.IsFaulted
				|| task.IsCanceled
				|| (task.IsCompleted && forceStart)) {
				task = taskFunc ();
				_tasks [key] = task;
			}

			return task;
		}

		public void Remove (string key)
		{
			Task res;
			_tasks.TryRemove(key, out res);
		}

		public void Clear ()
		{
			_tasks.Clear ();
		}

		#endregion
	}
}
