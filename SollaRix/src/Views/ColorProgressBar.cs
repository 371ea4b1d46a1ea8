/*
 * Adds a bindable bar color to the Xamarin.Forms progress bar, stored in the bindable property
 * system so bindings can set it.
 */
using System;
using System.Linq.Expressions;

using Xamarin.Forms;

namespace SollaRix.Views
{
	public class ColorProgressBar : ProgressBar
	{
		public ColorProgressBar ()
		{
		}

		public Color BarColor {
			get {
				return (Color)base.GetValue (BarColorProperty);
			}
			set {
				base.SetValue (BarColorProperty, value);
			}
		}

		/// <summary>
		/// The property name comes from the lambda; with no value set, the color is default(Color),
		/// and binding defaults to one-way.
		/// </summary>
		public static BindableProperty BarColorProperty =
			BindableProperty.Create<ColorProgressBar, Color>(
				p => p.BarColor, default(Color), BindingMode.OneWay,
				null, null, null, null, null);
	}
}
