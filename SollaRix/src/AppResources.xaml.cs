using Xamarin.Forms;

namespace SollaRix
{
	/// <summary>
	/// The application resource dictionary (AppResources.xaml).
	/// </summary>
	public partial class AppResources : ResourceDictionary
	{
		public AppResources()
		{
			InitializeComponent();
		}
	}
}
