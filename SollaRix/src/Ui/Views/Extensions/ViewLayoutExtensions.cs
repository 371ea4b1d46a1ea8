using System;

using Xamarin.Forms;

namespace SollaRix.Ui.Views.Extensions
{
	/// <summary>
	/// Extension methods for layouting child views within a view that
	/// descends from resizable layouts with constant absolute dimensions,
	/// such as parents of <see cref="RelativeLayout"/>.
	/// </summary>
	public static class ViewLayoutExtensions
	{
		/// <summary>
		/// Returns a constraint-calculating function that computes the width of
		/// a child view based on the parent's dimensions.</summary>
		/// <returns>The calculating function.</returns>
		/// <param name="view">The view whose width needs to be calculated.</param>
		/// <param name="parentRelativeLayout">The parent view whose dimensions
		/// are used to compute <paramref name="view"/>'s width. Note: this
		/// does not make the layout "relative" to the parent; rather, it
		/// simply uses the <paramref name="parentRelativeLayout"/> dimensions
		/// to compute any dimension calculations in a <c>RelativeLayout</c>
		/// constraint. See Remarks.</param>
		/// <remarks>
		/// <para>
		/// As per the
		/// <a href="https://developer.xamarin.com/api/type/Xamarin.Forms.RelativeLayout/" /> documentation,
		/// "It is not recommended to use a RelativeLayout as a child view,
		/// since a child layout might depend on its size for layout behavior."
		/// Accordingly, this extension method is not expected to be used to
		/// specify width of a child <see cref="RelativeLayout"/>.</para>
		/// <para>
		/// As per the
		/// <a href="https://developer.xamarin.com/api/type/Xamarin.Forms.RelativeLayout/" /> documentation,
		/// "The absolute dimensions of the RelativeLayout parent various [sic]
		/// depending on constraints, so it is not recommended to base a
		/// constraint on the dimensions or location of another RelativeLayout
		/// item." Accordingly, this extension method is not expected to be used
		/// to specify width of a <see cref="RelativeLayout"/>, unless by
		/// (non-recommended) chance the <paramref name="view"/> and the
		/// <paramref name="parentRelativeLayout"/> are the same.</para>
		/// </remarks>
		public static Func<RelativeLayout, double> GetViewWidth (this View view, RelativeLayout parentRelativeLayout)
		{
			// The lambda ignores the parent it is handed and measures against the captured
			// parentRelativeLayout, so the size always follows that layout's current width and
			// height even if the constraint is evaluated for another layout.
			// Each call builds a fresh closure over view and parentRelativeLayout; nothing is
			// measured until the constraint is evaluated, so a parent with no size yet yields a
			// request made against its unset dimensions.
			return (parent) => view.GetSizeRequest(parentRelativeLayout.Width, parentRelativeLayout.Height).Request.Width;
		}


		/// <summary>
		/// Returns a constraint-calculating function that computes the height of
		/// a child view.
		/// </summary>
		/// <returns>The calculating function.</returns>
		/// <param name="view">The view whose height needs to be calculated.</param>
		/// <param name="parentRelativeLayout">The parent view whose dimensions
		/// are used to compute <paramref name="view"/>'s height. Note: this
		/// does not make the layout "relative" to the parent; rather, it
		/// simply uses the <paramref name="parentRelativeLayout"/> dimensions
		/// to compute any dimension calculations in a <c>RelativeLayout</c>
		/// constraint. See Remarks.</param>
		/// <remarks>
		/// <para>
		/// As per the
		/// <a href="https://developer.xamarin.com/api/type/Xamarin.Forms.RelativeLayout/" /> documentation,
		/// "It is not recommended to use a RelativeLayout as a child view,
		/// since a child layout might depend on its size for layout behavior."
		/// Accordingly, this extension method is not expected to be used to
		/// specify height of a child <see cref="RelativeLayout"/>.</para>
		/// <para>
		/// As per the
		/// <a href="https://developer.xamarin.com/api/type/Xamarin.Forms.RelativeLayout/" /> documentation,
		/// "The absolute dimensions of the RelativeLayout parent various [sic]
		/// depending on constraints, so it is not recommended to base a
		/// constraint on the dimensions or location of another RelativeLayout
		/// item." Accordingly, this extension method is not expected to be used
		/// to specify height of a <see cref="RelativeLayout"/>, unless by
		/// (non-recommended) chance the <paramref name="view"/> and the
		/// <paramref name="parentRelativeLayout"/> are the same.</para>
		/// </remarks>
		public static Func<RelativeLayout, double> GetViewHeight(this View view, RelativeLayout parentRelativeLayout)
		{
			// As with the width helper, the parent argument is unused and the captured
			// parentRelativeLayout supplies the bounds passed to GetSizeRequest.
			// Only the Height of the size request is returned; width and height come from separate
			// calls to GetSizeRequest, so each helper measures the view on its own.
			return (parent) => view.GetSizeRequest(parentRelativeLayout.Width, parentRelativeLayout.Height).Request.Height;
		}

	}
}
