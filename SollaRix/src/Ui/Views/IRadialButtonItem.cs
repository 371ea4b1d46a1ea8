/*
 * An item exposing an enabled flag and a settable command.
 */
using System.Windows.Input;

namespace SollaRix.Ui.Views
{
	public interface IRadialButtonItem
	{
		bool IsEnabled { get; set; }

		ICommand Command { get; set; }
	}
}
