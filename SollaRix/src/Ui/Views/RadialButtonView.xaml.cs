using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace SollaRix.Ui.Views
{
	/// <summary>
	/// Radial button view, consisting of items arranged in a radial fashion with
	/// an optional center item.
	/// See http://stackoverflow.com/a/19727241.
	/// </summary>
	public partial class RadialButtonView : RelativeLayout
	{
		#region Fields

		/// <summary>
		/// The 'center' item property. This is the 'bindable' equivalent to
		/// <see cref="CenterItem"/>.
		/// </summary>
		public static readonly BindableProperty CenterItemProperty =
			BindableProperty.Create (propertyName: "CenterItem", returnType: typeof(View), declaringType: typeof(RadialButtonView),
				defaultValue: default(View), propertyChanged: CenterItemChanged, defaultBindingMode: BindingMode.OneWay);


		/// <summary>
		/// The 'child-shape' property. This is the 'bindable' equivalent to
		/// <see cref="ChildShape"/>.
		/// </summary>
		public static readonly BindableProperty ChildShapeProperty =
			BindableProperty.Create (propertyName: "ChildShape", returnType: typeof(ChildShape), declaringType: typeof(RadialButtonView),
				defaultValue: ChildShape.Hexagon, propertyChanged: ChildShapeChanged, defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// The 'shape-radial-margin' property. This is the 'bindable' equivalent to
		/// <see cref="ShapesRadialMargin"/>.
		/// </summary>
		public static readonly BindableProperty ShapesRadialMarginProperty =
			BindableProperty.Create (propertyName: "ShapesRadialMargin", returnType: typeof(double), declaringType: typeof(RadialButtonView),
				defaultValue: 5d, propertyChanged: ShapesRadialMarginChanged, defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// The 'items-source' property. This is the bindable equivalent to
		/// <see cref="ItemsSource"/>.
		/// </summary>
		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create (propertyName: "ItemsSource", returnType: typeof(IList<View>), declaringType: typeof(RadialButtonView),
				defaultValue: default(View), propertyChanged: ItemsSourceChanged, propertyChanging: ItemsSourceChanging, defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Aspect ratio of every item, width to height; only the ratio 120/107 is used, so a
		/// 90-wide item is about 100.9 tall.
		/// </summary>
		private static double s_itemAspectWidth = 107.0;
		private static double s_itemAspectHeight = 120.0;
		/// <summary>
		/// These dictionaries are static, so all RadialButtonView instances share one set of cached
		/// angles, sizes and centres; they hold those of s_dictionariesOwner, the instance they were
		/// last initialised for (held weakly, so it does not keep its page alive).
		/// </summary>
		private static WeakReference s_dictionariesOwner;
		private static readonly Dictionary<int, double> s_angleToItemCenterDictionary = new Dictionary<int, double> ();
		private static readonly Dictionary<string, double> s_itemDimensionsDictionary = new Dictionary<string, double> ();
		private static readonly Dictionary<string, double> s_parentDimensionsDictionary = new Dictionary<string, double> ();
		private static readonly Dictionary<int, double> s_itemCenterXDictionary = new Dictionary<int, double> ();
		private static readonly Dictionary<int, double> s_itemCenterYDictionary = new Dictionary<int, double> ();

		#endregion


		#region Constructor

		/// <summary>
		/// Initializes a new instance of
		/// <see cref="RadialButtonView" />.
		/// </summary>
		public RadialButtonView ()
		{
			InitializeComponent ();
		}

		#endregion


		#region Properties

		/// <summary>
		/// Items that make up the actual 'center'
		/// of the exclusive layered-list view. The center item, if applicable,
		/// is logically considered to be of equal height and width as all other items.
		/// </summary>
		/// <value>The "center" item of the button view.</value>
		public View CenterItem {
			get { return (View)GetValue (CenterItemProperty); }
			set { SetValue (CenterItemProperty, value); }
		}

		private static void CenterItemChanged (BindableObject bindable, object oldValue, object newValue)
		{
			var control = (RadialButtonView)bindable;
			// The previous centre view is removed first, so a new value replaces it and null clears it.
			if (oldValue != null)
				control.Children.Remove ((View)oldValue);
			if (newValue == null)
				return;
			var view = (View)newValue;
			control.Children.Add (view,
				Constraint.RelativeToParent((parent) => GetCenterViewX(control, parent)),
				Constraint.RelativeToParent((parent) => GetCenterViewY(control, parent)),
				Constraint.RelativeToParent((parent) => GetCenterViewWidth(control, parent)),
				Constraint.RelativeToParent((parent) => GetCenterViewHeight(control, parent)));
		}

		private static double GetCenterViewX(RadialButtonView control, RelativeLayout parent) {
			// The item width is a third of the shorter side less the margin, as in the ring items,
			// so the centre matches them; e.g. a 300 by 400 parent with margin 5 gives 95.
			var itemWidth = Math.Min (parent.Width, parent.Height) / 3.0 - control.ShapesRadialMargin;
			return parent.Width / 2.0 - (itemWidth / 2.0);
		}

		private static double GetCenterViewY(RadialButtonView control, RelativeLayout parent) {
			var itemWidth = Math.Min (parent.Width, parent.Height) / 3.0 - control.ShapesRadialMargin;
			// The height is the width scaled by 120/107, so the centre is offset by half the
			// scaled height to sit in the middle vertically.
			return parent.Height / 2.0 - ((itemWidth * s_itemAspectHeight / s_itemAspectWidth) / 2.0);
		}

		private static double GetCenterViewWidth(RadialButtonView control, RelativeLayout parent) {
			return Math.Min (parent.Width, parent.Height) / 3.0 - control.ShapesRadialMargin;
		}

		private static double GetCenterViewHeight(RadialButtonView control, RelativeLayout parent) {
			var itemWidth = Math.Min (parent.Width, parent.Height) / 3.0 - control.ShapesRadialMargin;
			return itemWidth * s_itemAspectHeight / s_itemAspectWidth;
		}


		/// <summary>
		/// Returns the shape of the child items.
		/// Note that the whole set of items taken together must, possibly
		/// after accounting for a margin, tesselate space they are placed into.
		/// </summary>
		/// <value>Shape of the child items.</value>
		public ChildShape ChildShape {
			get { return (ChildShape)GetValue (ChildShapeProperty); }
			set { SetValue (ChildShapeProperty, value); }
		}

		private static void ChildShapeChanged (BindableObject bindable, object oldValue, object newValue)
		{
		}


		/// <summary>
		/// Returns the radial distance between the items.
		/// See http://stackoverflow.com/a/19727241 for a description of what
		/// this dimension means.
		/// </summary>
		/// <value>The shapes radial margin.</value>
		public double ShapesRadialMargin {
			get { return (double)GetValue (ShapesRadialMarginProperty); }
			set { SetValue (ShapesRadialMarginProperty, value); }
		}

		private static void ShapesRadialMarginChanged (BindableObject bindable, object oldValue, object newValue)
		{
		}


		/// <summary>
		/// Returns the list of (non-center) items.
		/// </summary>
		/// <value>List of (non-center) items.</value>
		public IList<View> ItemsSource {
			get { return (IList<View>)GetValue (ItemsSourceProperty); }
			set { SetValue (ItemsSourceProperty, value); }
		}

		#endregion


		#region Protected methods

		/// <summary>
		/// Executes whenever a bindable property of this instance changes
		/// </summary>
		/// <param name="propertyName">Name of the property that changed.</param>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged (propertyName);

			// Items are placed only once the layout has a size, because RecomputeItems returns
			// early while width or height is not positive.
			if (propertyName == VisualElement.WidthProperty.PropertyName || propertyName == VisualElement.HeightProperty.PropertyName) {
				RecomputeItems (this);
			}
		}

		#endregion


		#region Private methods

		private static void RecomputeItems(RadialButtonView rbv)
		{
			// Skipping until both dimensions are positive and a list exists stops items being
			// sized from a zero parent.
			if (rbv.Width <= 0 || rbv.Height <= 0 || rbv.ItemsSource == null) {
				return;
			}
			// Now we add the child views:

			InitialiseDictionaries (rbv, s_itemAspectWidth, s_itemAspectHeight);

			var itemSourceCount = rbv.ItemsSource.Count;

			// Each call sets every item's constraints again; a view already among the children is
			// not added a second time.
			foreach (var view in rbv.ItemsSource) {
				rbv.Children.Add (view, 
					Constraint.RelativeToParent ((parent) => GetViewX (rbv, parent, itemSourceCount, rbv.ItemsSource.IndexOf (view))),
					Constraint.RelativeToParent ((parent) => GetViewY (rbv, parent, itemSourceCount, rbv.ItemsSource.IndexOf (view))),
					Constraint.RelativeToParent ((parent) => GetViewWidth (rbv, parent, itemSourceCount, rbv.ItemsSource.IndexOf (view))),
					Constraint.RelativeToParent((parent) => GetViewHeight(rbv, parent, itemSourceCount, rbv.ItemsSource.IndexOf(view))));
			};
		}

		private static void ItemsSourceChanged (BindableObject bindable, object oldValue, object newValue)
		{
			var control = (RadialButtonView)bindable;
			RecomputeItems (control);
		}

		private static void ItemsSourceChanging (BindableObject bindable, object oldValue, object newValue)
		{
			var control = (RadialButtonView)bindable;
			// The old list's views leave while it is still the list their constraints look them up in.
			if (oldValue != null)
				foreach (var view in (IList<View>)oldValue)
					control.Children.Remove (view);
		}

		private static double GetViewX(RadialButtonView control, VisualElement parent, int itemSourceCount, int itemIndex) {
			// All four getters run the same updates first, so whichever constraint is evaluated
			// first fills the caches the others then read.
			UpdateItemDimensionsDictionary (control, parent.Width, parent.Height);
			UpdateParentDimensionsDictionary (parent);
			UpdateItemCenterCoordDictionaries (control, itemSourceCount);

			return s_itemCenterXDictionary[itemIndex] - (s_itemDimensionsDictionary["Width"] / 2.0);
		}

		private static double GetViewY(RadialButtonView control, VisualElement parent, int itemSourceCount, int itemIndex) {
			UpdateItemDimensionsDictionary (control, parent.Width, parent.Height);
			UpdateParentDimensionsDictionary (parent);
			UpdateItemCenterCoordDictionaries (control, itemSourceCount);

			return s_itemCenterYDictionary[itemIndex] - (s_itemDimensionsDictionary["Height"] / 2.0);
		}

		private static double GetViewWidth(RadialButtonView control, VisualElement parent, int itemSourceCount, int itemIndex) {
			UpdateItemDimensionsDictionary (control, parent.Width, parent.Height);
			UpdateParentDimensionsDictionary (parent);
			UpdateItemCenterCoordDictionaries (control, itemSourceCount);

			return s_itemDimensionsDictionary["Width"];
		}

		private static double GetViewHeight(RadialButtonView control, VisualElement parent, int itemSourceCount, int itemIndex) {
			UpdateItemDimensionsDictionary (control, parent.Width, parent.Height);
			UpdateParentDimensionsDictionary (parent);
			UpdateItemCenterCoordDictionaries (control, itemSourceCount);

			return s_itemDimensionsDictionary["Height"];
		}

		// Create a dictionary:
		//		item index |-> angle in degrees between tangential line and distance to center
		//		item index |-> rectangular coords
		private static void InitialiseDictionaries(RadialButtonView control, double itemAspectWidth, double itemAspectHeight) {
			s_dictionariesOwner = new WeakReference (control);
			InitialiseAnglesFromParentCenterToItemCenterDictionary (control.ItemsSource.Count);
			InitialiseParentDimensionsDictionary ();
			InitialiseItemDimensionsDictionary (itemAspectWidth, itemAspectHeight);
			InitialiseItemCenterCoordDictionaries (control.ItemsSource.Count);
		}

		private static void InitialiseItemCenterCoordDictionaries(int itemCount) {
			for (int i = 0; i < itemCount; i++) {
				s_itemCenterXDictionary [i] = -1.0;
				s_itemCenterYDictionary [i] = -1.0;
			}
		}

		private static void InitialiseParentDimensionsDictionary() {
			s_parentDimensionsDictionary ["Width"] = -1.0;
			s_parentDimensionsDictionary ["Height"] = -1.0;
			s_parentDimensionsDictionary ["CenterX"] = -1.0;
			s_parentDimensionsDictionary ["CenterY"] = -1.0;
		}

		private static void InitialiseItemDimensionsDictionary(double itemAspectWidth, double itemAspectHeight) {
			s_itemDimensionsDictionary ["AspectWidth"] = itemAspectWidth;
			s_itemDimensionsDictionary ["AspectHeight"] = itemAspectHeight;
			s_itemDimensionsDictionary ["Width"] = -1.0;
			s_itemDimensionsDictionary ["Height"] = -1.0;
		}

		private static void InitialiseAnglesFromParentCenterToItemCenterDictionary(int itemCount) {
			// Half a step offsets the start so items sit between the axes; with 6 items the angles
			// are 30, 90, 150 and so on.
			var degreesOffset = 360.0 / itemCount / 2.0;		// adjust starting angle
			for (int i = 0; i < itemCount; i++) {
				s_angleToItemCenterDictionary [i] = (360.0 / itemCount) * i + degreesOffset;
			}
		}

		private static void UpdateParentDimensionsDictionary(VisualElement parent) {
			s_parentDimensionsDictionary ["Width"] = parent.Width;
			s_parentDimensionsDictionary ["Height"] = parent.Height;
			s_parentDimensionsDictionary ["CenterX"] = parent.Width / 2.0;
			s_parentDimensionsDictionary ["CenterY"] = parent.Height / 2.0;
		}

		private static void UpdateItemDimensionsDictionary(RadialButtonView control, double width, double height) {
			// The switch decides the size; Circle throws, and any other shape keeps a third of the
			// shorter side with no margin.
			var itemWidth = Math.Min (width, height) / 3.0;

			switch (control.ChildShape) {
			case ChildShape.Hexagon:
				itemWidth = Math.Min (width, height) / 3.0 - control.ShapesRadialMargin;
				break;
			case ChildShape.Circle:
				throw new NotImplementedException ();
			default:
				break;
			}

			// Caches filled for another instance are reinitialised for this one before use.
			if (s_dictionariesOwner?.Target != control)
				InitialiseDictionaries (control, s_itemAspectWidth, s_itemAspectHeight);

			// Once set, the item size is kept until the dictionaries are reinitialised, so a later
			// size change does not resize items unless RecomputeItems ran first.
			if (s_itemDimensionsDictionary ["Width"] != -1.0)
				return;
			    
			s_itemDimensionsDictionary ["Width"] = itemWidth;
			s_itemDimensionsDictionary ["Height"] = itemWidth * (s_itemDimensionsDictionary ["AspectHeight"] / s_itemDimensionsDictionary ["AspectWidth"]);
		}

		private static void UpdateItemCenterCoordDictionaries(RadialButtonView control, int itemSourceCount) {
			// Item 0's X acts as the flag for the whole set; centres are computed once per
			// reinitialisation. With no items this lookup throws because no key 0 exists.
			if (s_itemCenterXDictionary [0] != -1.0)
				return;

			Dictionary<int, Double> cCoord = new Dictionary<int, Double> ();
			Dictionary<int, Double> sCoord = new Dictionary<int, Double> ();

			var degreesOffset = 360.0 / itemSourceCount / 2.0;		// adjust starting angle

			// The loop runs one step past the count because step 0 is only the starting vector,
			// straight along the Y axis at one item width plus the margin from the centre.
			for (int i = 0; i < itemSourceCount + 1; i++) {
				if (i == 0) {
					cCoord [0] = 0.0;
					sCoord [0] = s_itemDimensionsDictionary ["Width"] + control.ShapesRadialMargin;
				} else {
					// Each step rotates the previous (c, s) vector clockwise by degreesOffset,
					// keeping its length, so all items lie on a circle of that radius.
					cCoord [i] = (cCoord [i-1] * CosTheta (degreesOffset)) + (sCoord [i-1] * SinTheta (degreesOffset));
					sCoord [i] = (-cCoord [i-1] * SinTheta (degreesOffset)) + (sCoord [i-1] * CosTheta (degreesOffset));
				}

				// The first rotation is half a step and every later one a full step; with 6 items
				// and width 95 plus margin 5 the centres lie 100 from the middle at 30, 90, 150
				// degrees and so on.
				if (i == 1) {		// Subsequent items added in pairs going around clock, adj for offset
					degreesOffset = 360.0 / itemSourceCount;
				}
			}

			for (int i = 0; i < itemSourceCount; i++) {
				// The parent size is taken from the cached dictionary, so it must have been set by
				// UpdateParentDimensionsDictionary before this runs, or the -1 placeholders give
				// wrong centres.
				s_itemCenterXDictionary [i] = cCoord [i + 1] + (s_parentDimensionsDictionary ["Width"] / 2.0);
				s_itemCenterYDictionary [i] = sCoord [i + 1] + (s_parentDimensionsDictionary ["Height"] / 2.0);
			}
		}

		private static double CosTheta(double degrees) {
			var radians = (Math.PI * degrees) / 180.0;
			return Math.Cos (radians);
		}

		private static double SinTheta(double degrees) {
			var radians = (Math.PI * degrees) / 180.0;
			return Math.Sin (radians);
		}

		#endregion


		#region Public methods

		/// <summary>
		/// Response to a request for a specific child view in the <see cref="RadialButtonView"/>
		/// </summary>
		/// <returns>The child item with the specified <c>StyleId</c> or <c>null</c>.</returns>
		/// <param name="styleId">The <c>StyleId</c> of the desired child view.</param>
		public View GetItem(string styleId)
		{
			if (this.ItemsSource != null)
				foreach (var view in this.ItemsSource) {
					// Returns the first item whose StyleId matches; the centre item is not
					// searched.
					if (view.StyleId == styleId)
						return view;
				}
			return null;
		}
		#endregion
	}
}
