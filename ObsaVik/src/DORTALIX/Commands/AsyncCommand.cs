/*
 * Abstract base for asynchronous commands. ExecuteAsync sets a busy flag and raises
 * CanExecuteChanged, then awaits the subclass's InternalExecuteAsync. In a finally block it clears
 * the flag and raises the event again, so CanExecute is false while the work runs. Both Execute
 * entry points cast the parameter to T and go through ExecuteAsync. The non-generic form fixes T
 * to object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DORTALIX.Commands
{
    public abstract class AsyncCommand : AsyncCommand<object>, IAsyncCommand
    {
    }

    public abstract class AsyncCommand<T> : IAsyncCommand<T>, ICommand, IRaiseCanExecuteChanged
    {
        private bool _isExecuting;

        public async Task ExecuteAsync(T obj)
        {
            // The flag is set before the first raise, so handlers that re-query CanExecute already
            // see false.
            _isExecuting = true;
            RaiseCanExecuteChanged();
            try
            {
                await InternalExecuteAsync(obj);
            }
            finally
            {
                // Running in finally means the command becomes executable again and listeners are
                // told even when the work throws.
                _isExecuting = false;
                RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The interface demands a void method, so the task is awaited here instead of being
        /// returned.
        /// </summary>
        async void ICommand.Execute(object parameter)
        {
            await ExecuteAsync((T)parameter);
        }

        public async Task Execute(object parameter)
        {
            await ExecuteAsync((T)parameter);
        }

        public ICommand Command { get { return this; } }

        public bool CanExecute(object parameter)
        {
            // The cast throws if parameter is not a T, which includes a null parameter when T is a
            // value type.
            return (!_isExecuting && InternalCanExecute((T)parameter));
        }

        protected abstract bool InternalCanExecute(T parameter);
        protected abstract Task InternalExecuteAsync(T parameter);

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, null);
            }
        }
    }
}
