namespace SollaRix.ViewModels
{
	/// <summary>
	/// The carousel item that WelcomeScreenFourView shows.
	/// </summary>
	public class WelcomeScreenFourViewModel
	{
	}
}
