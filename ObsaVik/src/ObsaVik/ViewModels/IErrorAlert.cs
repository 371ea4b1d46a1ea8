/*
 * Error alert contract: a message, a default message key, and a method returning a dismiss
 * command.
 */
using System.Windows.Input;

namespace ObsaVik.ViewModels
{
    public interface IErrorAlert
    {
        string ErrorMessage { get; }
        string DefaultErrorMessageKey { get; }
        ICommand DismissAction();
    }
}
