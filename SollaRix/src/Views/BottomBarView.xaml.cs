using Xamarin.Forms;

namespace SollaRix.Views
{
	/// <summary>
	/// The tab bar of the main pages, bound to a BottomBarViewModel; the current page's button takes
	/// the BottomBarViewButtonSelectedStyle resource, the others BottomBarViewButtonUnselectedStyle.
	/// </summary>
	public partial class BottomBarView : Grid
	{
		public BottomBarView()
		{
			InitializeComponent();
		}
	}
}
