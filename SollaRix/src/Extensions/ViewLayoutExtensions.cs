using System;
using Xamarin.Forms;


namespace SollaRix.Extensions
{
    public static class ViewLayoutExtensions
    {
        /// <summary>
        /// Gets the width of the view.
        /// </summary>
        /// <returns>The view width.</returns>
        /// <param name="view">View.</param>
        /// <param name="parentRelativeLayout">Parent element to base sizing on.</param>
        public static Func<RelativeLayout, double> GetViewWidth(this View view, RelativeLayout parentRelativeLayout)
        {        
            // Measures against the captured layout's size rather than the parent passed to the
            // constraint, and remeasures on each call.
            return (parent) => view.Measure(parentRelativeLayout.Width, parentRelativeLayout.Height).Request.Width;
        }

        /// <summary>
        /// Gets the height of the view.
        /// </summary>
        /// <returns>The view height.</returns>
        /// <param name="view">View.</param>
        /// <param name="parentRelativeLayout">Parent element to base sizing on.</param>
        public static Func<RelativeLayout, double> GetViewHeight(this View view, RelativeLayout parentRelativeLayout)
        {
            return (parent) => view.Measure(parentRelativeLayout.Width, parentRelativeLayout.Height).Request.Height;
        }
    }
}
