using Xamarin.Forms;

namespace SollaRix.Views.Controls
{
	/// <summary>
	/// A Button drawn as an outline: its look (BorderColor, BorderWidth, a clear fill) comes from the
	/// style or attributes a page gives it.
	/// </summary>
	public class BorderButton : Button
	{
	}
}
