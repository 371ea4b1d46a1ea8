/*
 * An Entry subclass that adds no members beyond its constructor.
 */
using Xamarin.Forms;

namespace SollaRix.Views.Controls
{
	public class PasswordEntry : Entry
	{
		public PasswordEntry ()
		{
		}
	}
}
