using ObsaVik;
using Xamarin.Forms;

namespace SollaRix.Views.Controls
{
	/// <summary>
	/// The app's error message strip. Setting a message shows it (and logs it); hiding is done
	/// through IsVisible.
	/// </summary>
	public class ErrorBanner : ContentView
	{
		readonly ILogService _logService;
		readonly Label _label = new Label { TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center };

		public ErrorBanner(ILogService logService)
		{
			_logService = logService;
			BackgroundColor = Color.FromHex("#C0392B");
			Padding = new Thickness(10);
			Content = _label;
			IsVisible = false;
		}

		public string Message
		{
			get { return _label.Text; }
			set
			{
				_label.Text = value;
				if (string.IsNullOrEmpty(value))
					return;
				_logService.Warning(value);
				IsVisible = true;
			}
		}
	}
}
