namespace SollaRix.ViewModels
{
	/// <summary>
	/// The carousel item that WelcomeScreenTwoView shows.
	/// </summary>
	public class WelcomeScreenTwoViewModel
	{
	}
}
