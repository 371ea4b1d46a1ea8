/*
 * Maps each test category to a colour and to image sources built from the category's UI name. The
 * image methods return strings, which convert implicitly to file image sources. For example, a UI
 * name N gives the file "TimerIcon" + N. When the UI name is null, each method returns its fixed
 * fallback file instead.
 */
using ObsaVik.ModelTypes;
using Xamarin.Forms;

namespace SollaRix.Extensions
{
	/// <summary>
	/// The colour and images of each test category. Image names follow the app's drawable naming
	/// ("HexagonPretest" + the category's UI name); without a category the app's default art is used.
	/// </summary>
	public static class QuestionSetCategoryExtensions
	{
		/// <summary>
		/// Any value without a case of its own, None included, takes the default colour. DoTestPage
		/// fills the highlighted answer button with this colour.
		/// </summary>
		public static Color GetColor(this QuestionSetCategory category)
		{
			switch (category)
			{
				case QuestionSetCategory.SituationalJudgement:
					return Color.FromHex("#E5412D");
				case QuestionSetCategory.Verbal:
					return Color.FromHex("#F39200");
				case QuestionSetCategory.Personality:
					return Color.FromHex("#8E44AD");
				case QuestionSetCategory.InductiveReasoning:
					return Color.FromHex("#27AE60");
				case QuestionSetCategory.CriticalThinking:
					return Color.FromHex("#2980B9");
				case QuestionSetCategory.Numerical:
					return Color.FromHex("#16A3A0");
				default:
					return Color.FromHex("#1B3D6D");
			}
		}

		public static ImageSource GetSmallChiselImageSource(this QuestionSetCategory category)
		{
			return ImageFor(category, "HeaderSmall", "header_grad_d_n_a_blue.png");
		}

		public static ImageSource GetLargeChiselImageSource(this QuestionSetCategory category)
		{
			return ImageFor(category, "HeaderLarge", "header_grad_d_n_a_blue.png");
		}

		public static ImageSource GetTimerImageSource(this QuestionSetCategory category)
		{
			return ImageFor(category, "TimerIcon", "timer_icon_white.png");
		}

		/// <summary>
		/// The UI name sits between "HexagonPretest" and "Instructions", so this cannot use
		/// ImageFor's prefix-only form.
		/// </summary>
		public static ImageSource GetTestInstructionsImageSource(this QuestionSetCategory category)
		{
			var name = category.ToUserInterfaceName();
			return name == null ? "instructions_icon.png" : "HexagonPretest" + name + "Instructions";
		}

		/// <summary>
		/// Concatenates prefix and UI name, so "HeaderSmall" with name N yields "HeaderSmall" + N.
		/// Both header sizes share one fallback file.
		/// </summary>
		static ImageSource ImageFor(QuestionSetCategory category, string prefix, string fallback)
		{
			var name = category.ToUserInterfaceName();
			return name == null ? fallback : prefix + name;
		}
	}
}
