namespace SollaRix.ViewModels
{
	/// <summary>
	/// The carousel item that WelcomeScreenOneView shows.
	/// </summary>
	public class WelcomeScreenOneViewModel
	{
	}
}
