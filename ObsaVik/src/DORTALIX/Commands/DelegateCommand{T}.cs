using System;
using System.Windows.Input;

namespace DORTALIX.Commands {
	public class DelegateCommand<T> : ICommand, IRaiseCanExecuteChanged
	{
		
		readonly Func<T, bool> _canExecuteMethod;
		readonly Action<T> _executeMethod;
		bool _isExecuting;
		
		public DelegateCommand(Action<T> executeMethod)
			: this(executeMethod, null)
		{
		}
		
		public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
		{
			if (executeMethod == null && canExecuteMethod == null)
			{
				throw new ArgumentNullException("executeMethod", "Execute Method cannot be null");
			}
			
			_executeMethod = executeMethod;
			_canExecuteMethod = canExecuteMethod;
		}

		bool ICommand.CanExecute(object parameter)
		{
			// A null parameter cast to a value-type T throws here.
			return CanExecute((T)parameter);
		}

		public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            if(CanExecuteChanged != null)
                CanExecuteChanged (this, null);
        }

		void ICommand.Execute(object parameter)
		{
			Execute((T)parameter);
		}
		
		public bool CanExecute(T parameter)
		{
			// if we are currently executing an action, 
			// prevent reentrance and report that we can't execute
			if (_isExecuting)
			{
				return false;
			}

			//No Can Execute method was given, executable at all times
			if (_canExecuteMethod == null)
			{
				return true;
			}

			return _canExecuteMethod(parameter);
		}
		
		public virtual void Execute(T parameter)
		{
			// make sure the command can execute at this time.
			if (!CanExecute(parameter))
			{
				// Calls made while busy or rejected by the check are dropped without notice.
				return;
			}
			
			_isExecuting = true;
			
			try
			{
				// Raised before the action runs, so bound controls see the busy state and disable
				// themselves until it finishes.
				RaiseCanExecuteChanged();
				_executeMethod(parameter);
			}
			finally
			{
				// Runs even if the action throws, so the command never stays stuck as busy.
				_isExecuting = false;
				RaiseCanExecuteChanged();
			}
		}
	}
}
