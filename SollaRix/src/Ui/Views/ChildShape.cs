/*
 * An enumeration with two values, Hexagon and Circle.
 */
namespace SollaRix.Ui.Views
{
	public enum ChildShape
	{
		Hexagon,
		Circle
	}
}
