/*
 * Builds an async command from delegates. The can-execute predicate and the CanExecuteChanged
 * subscribers live in an inner DelegateCommand<T> whose execute action does nothing. The real work
 * runs through _executeMethod. ExecuteAsync does not start duplicate runs: while a task for the
 * same argument, or for a null argument, is unfinished, that task is returned instead of starting
 * another. Each run sets _isExecuting and raises CanExecuteChanged around the awaited work.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DORTALIX.Commands
{
    public class AsyncDelegateCommand : AsyncDelegateCommand<object>, IAsyncCommand
    {
        /// <summary>
        /// The parameterless delegates are wrapped in lambdas that ignore the object argument.
        /// </summary>
        public AsyncDelegateCommand(Func<Task> executeMethod) : base(o => executeMethod()) { }
        public AsyncDelegateCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod) : base(o => executeMethod(), o => canExecuteMethod()) { }
    }

	public class AsyncDelegateCommand<T> : ICommand, IAsyncCommand<T>, IRaiseCanExecuteChanged
	{
		private readonly Func<T, Task> _executeMethod;
		private readonly DelegateCommand<T> _underlyingCommand;
		bool _isExecuting;
        private Task _nullExecutingTask;

		public AsyncDelegateCommand(Func<T, Task> executeMethod) : this(executeMethod, _ => true) {}
		public AsyncDelegateCommand(Func<T, Task> executeMethod, Func<T, bool> canExecuteMethod)
		{
			_executeMethod = executeMethod;
			// The inner command holds only the predicate and the event subscribers, and its
			// execute action is a no-op.
			_underlyingCommand = new DelegateCommand<T>(x => { }, canExecuteMethod);
		}

		/// <summary>
		/// Null arguments share one cached task. A call made while that task is running returns it.
		/// Once it has completed, a new run starts and replaces it.
		/// </summary>
		public Task ExecuteAsync()
		{
            //this null-oriented executing task should only get reset to null if REALLY need to add that behaviour, otherwise do not
            var executingTask = _nullExecutingTask;
            if (executingTask == null || executingTask.IsCompleted)
            {
                executingTask = InternalExecuteAsync(default(T));
                _nullExecutingTask = executingTask;
            }
		    return executingTask;
		}

        /// <summary>
        /// Entries are keyed by T's equality, and they are overwritten but never removed, so each
        /// distinct argument keeps its last task.
        /// </summary>
        private Dictionary<T, Task> _executingTasks = new Dictionary<T,Task>();

		public Task ExecuteAsync(T obj)
		{
            // A null key would make the dictionary throw, so null goes to the separate single-slot
            // cache instead.
            if (obj == null)
                return ExecuteAsync();
            Task executingTask = null;
            try
            {
                // Any exception from the lookup is swallowed, leaving executingTask null, so a new
                // run starts.
                executingTask = _executingTasks.ContainsKey(obj) ? _executingTasks[obj] : null;
            }
            catch (Exception)
            {
			}
            if (executingTask == null || executingTask.IsCompleted)
            {
                executingTask = InternalExecuteAsync(obj);
                // Example: calling ExecuteAsync(5) twice before the first run finishes returns the
                // same task, and _executeMethod runs once.
                _executingTasks[obj] = executingTask;
            }
		    return executingTask;
		}

		private async Task InternalExecuteAsync(T obj)
		{
			_isExecuting = true;
			RaiseCanExecuteChanged();
			try
			{
				await _executeMethod(obj);
			}
			finally
			{
				_isExecuting = false;
				RaiseCanExecuteChanged();
			}
		}

		public ICommand Command { get { return this; } }

		public bool CanExecute(object parameter)
		{
			// _isExecuting is one flag for the whole command, so CanExecute is false for every
			// parameter while a run is in progress.
			return !_isExecuting && _underlyingCommand.CanExecute((T)parameter);
		}

		/// <summary>
		/// Subscriptions are forwarded to the inner command, so raising on it notifies these
		/// handlers.
		/// </summary>
		public event EventHandler CanExecuteChanged { add { _underlyingCommand.CanExecuteChanged += value; } remove { _underlyingCommand.CanExecuteChanged -= value; } }

		public async void Execute(object parameter)
		{
			await ExecuteAsync((T)parameter);
		}

		public void RaiseCanExecuteChanged()
		{
			_underlyingCommand.RaiseCanExecuteChanged();
		}
    }
}
