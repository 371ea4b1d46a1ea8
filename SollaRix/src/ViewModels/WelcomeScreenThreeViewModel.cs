namespace SollaRix.ViewModels
{
	/// <summary>
	/// The carousel item that WelcomeScreenThreeView shows.
	/// </summary>
	public class WelcomeScreenThreeViewModel
	{
	}
}
