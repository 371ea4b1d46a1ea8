using System;
using System.Windows.Input;

namespace DORTALIX.Commands
{
    /// <summary>
    /// An <see cref="OneTimeCommand{T}"/> that does not specify a type of command parameter
    /// </summary>
    public class OneTimeCommand : OneTimeCommand<object>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OneTimeCommand"/> class.
        /// </summary>
        /// <param name="command">The inner command being triggered</param>
        public OneTimeCommand(ICommand command)
            : base(command)
        {
        }

        /// <summary>
        /// Runs the command without a parameter.
        /// </summary>
        public void Execute()
        {
            Execute(null);
        }
    }

    /// <summary>
    /// A command that can be executed only once.
    /// </summary>
    /// <typeparam name="T">The expected type of command parameter</typeparam>
    public class OneTimeCommand<T> : ICommand, IRaiseCanExecuteChanged
    {
        /// <summary>
        /// The inner command being triggered
        /// </summary>
        private readonly ICommand _command;

        /// <summary>
        /// Whether the command has already been executed or not
        /// </summary>
        private bool _hasExecuted;

        /// <summary>
        /// Initializes a new instance of the <see cref="OneTimeCommand{T}"/> class.
        /// </summary>
        /// <param name="command">The inner command being triggered.</param>
        public OneTimeCommand(ICommand command)
        {
            // The wrapped command must not be null; the constructor subscribes to it right away
            // and would throw.
            _command = command;
            // Forwards the inner command's CanExecuteChanged so bound controls re-query both the
            // inner state and the one-time flag. The lambda keeps this wrapper alive for as long
            // as the inner command lives.
            _command.CanExecuteChanged += (sender, e) => this.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Raised when the inner command's CanExecute has changed or when the state of the OneTimeCmmand has changed
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command.
        /// If the command does not require data to be passed, this object can be set to a null reference
        /// </param>
        /// <returns>
        /// true if this command can be executed; otherwise, false.
        /// </returns>
        bool ICommand.CanExecute(object parameter)
        {
            // A parameter that is not a T throws InvalidCastException here. A null parameter
            // throws if T is a non-nullable value type.
            return this.CanExecute((T)parameter);
        }

        /// <summary>
        /// Raises the <see cref="CanExecuteChanged"/> event
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // Returns quietly when no handler is attached, so raising is safe before any binding
            // exists.
            if (this.CanExecuteChanged == null)
            {
                return;
            }

            // Passes null event args rather than EventArgs.Empty, so handlers must not read the
            // args.
            this.CanExecuteChanged(this, null);
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command.
        /// If the command does not require data to be passed, this object can be set to null.
        /// </param>
        void ICommand.Execute(object parameter)
        {
            this.Execute((T)parameter);
        }

        /// <summary>
        /// Determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command. If the command does not require data to be passed, this value can be null.
        /// </param>
        /// <returns>true if the command can execute; otherwise, false</returns>
        public bool CanExecute(T parameter)
        {
            // After the first successful run this short-circuits to false without consulting the
            // inner command, until Reset is called.
            if (this._hasExecuted)
            {
                return false;
            }

            return this._command.CanExecute(parameter);
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command.
        /// If the command does not require data to be passed, this value can be null
        /// </param>
        public virtual void Execute(T parameter)
        {
            // Goes through CanExecute rather than the flag alone, so the call also does nothing
            // while the inner command reports it cannot run.
            if (!this.CanExecute(parameter))
            {
                return;
            }

            // The flag is set and listeners are notified before the inner command runs. A
            // re-entrant call made during execution is therefore refused, and the button disables
            // even if the inner command throws.
            this._hasExecuted = true;
            this.RaiseCanExecuteChanged();
            this._command.Execute(parameter);
        }

        /// <summary>
        /// Enable the command to be executable again
        /// </summary>
        public void Reset()
        {
            // Clears the flag and raises the event so bound controls enable again. Whether the
            // command can actually run still depends on the inner command.
            this._hasExecuted = false;
            this.RaiseCanExecuteChanged();
        }
    }
}
