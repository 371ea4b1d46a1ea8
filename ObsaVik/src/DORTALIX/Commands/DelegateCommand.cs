/*
 * Adapts parameterless execute and can-execute delegates to DelegateCommand<object> by ignoring
 * the argument.
 */
using System;

namespace DORTALIX.Commands
{
    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action executeMethod) : base(o => executeMethod()) { }
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod) : base(o => executeMethod(), o => canExecuteMethod()) { }
    }

}
