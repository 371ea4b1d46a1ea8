using System.Windows.Input;

namespace SollaRix.Ui.Views
{
	public delegate void EntryTapped(TitleInfoEntryView sender, object objectSender);

	public interface IRadialButtonItem
	{
		bool IsEnabled { get; set; }

		ICommand Command { get; set; }
	}

	public enum ChildShape
	{
		Hexagon,
		Circle
	}
}

namespace SollaRix
{
	/// <summary>
	/// Declared in the root namespace, unlike the types above, so it is referenced as
	/// SollaRix.ItemSelectedCallback.
	/// </summary>
	public delegate void ItemSelectedCallback(SollaRix.Ui.Views.TitleInfoEntryView receiver, object selectedItem);
}
