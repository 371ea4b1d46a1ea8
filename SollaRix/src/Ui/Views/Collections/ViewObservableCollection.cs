using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SollaRix.Ui.Views.Collections
{
	/// <summary>
	/// A list of views that XAML can fill as a property value, e.g. RadialButtonView.ItemsSource.
	/// </summary>
	public class ViewObservableCollection : ObservableCollection<View>
	{
	}
}
