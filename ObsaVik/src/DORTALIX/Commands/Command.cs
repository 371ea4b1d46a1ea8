/*
 * Abstract base for synchronous commands. ICommand.Execute checks CanExecute and marks the command
 * busy, then raises CanExecuteChanged and runs InternalExecute. In finally it clears the flag and
 * raises the event again. The typed Execute(T) only checks CanExecute and calls InternalExecute,
 * without touching the busy flag or raising events. The non-generic form fixes T to object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace DORTALIX.Commands
{
    public abstract class Command : Command<object>
    {
    }

    public abstract class Command<T> : ICommand, IRaiseCanExecuteChanged
    {
        private bool _isExecuting;

        bool ICommand.CanExecute(object parameter)
        {
            return !_isExecuting && CanExecute((T)parameter);
        }

        protected abstract bool InternalCanExecute(T parameter);

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, null);
            }
        }

        void ICommand.Execute(object parameter)
        {
            if (!CanExecute((T)parameter))
                return;
            // The flag is set before raising, so handlers that re-query during the run see false.
            // It also makes a re-entrant ICommand.Execute from inside InternalExecute return
            // early.
            _isExecuting = true;
            try
            {
                RaiseCanExecuteChanged();
                InternalExecute((T)parameter);
            }
            finally
            {
                _isExecuting = false;
                RaiseCanExecuteChanged();
            }
        }

        public bool CanExecute(T parameter)
        {
            return !_isExecuting && InternalCanExecute(parameter);
        }

        protected abstract void InternalExecute(T parameter);

        /// <summary>
        /// Unlike the interface method, this path leaves _isExecuting false, so nested calls are
        /// not blocked.
        /// </summary>
        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                InternalExecute(parameter);
        }
    }
}
