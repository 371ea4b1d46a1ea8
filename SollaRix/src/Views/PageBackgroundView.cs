using SollaRix.Views.Controls;

namespace SollaRix.Views
{
	/// <summary>
	/// The full-page backdrop behind white text: the app's standard colour with the onboarding
	/// texture tiled over it.
	/// </summary>
	public class PageBackgroundView : TiledImageView
	{
		public PageBackgroundView()
		{
			SetDynamicResource(BackgroundColorProperty, "StandardBackground");
			Source = "on_boarding_background_rect.png";
		}
	}
}
