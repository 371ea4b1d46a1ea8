/*
 * Names three keyboard kinds a view can request: default, text and numerical.
 */
namespace SollaRix.Ui.Views
{
	public enum KeyboardTypes
	{
		Default,
		Text,
		Numerical
	}

}
