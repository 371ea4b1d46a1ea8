/*
 * Builds a large header view for a question-set category: a hero image over a matching background,
 * on top of a content container, with title, image and main-text slots filled through bindable
 * properties. The constructor loads the application's resources, inflates the XAML, then positions
 * Container, HeroBackgroundImage and HeroImage with parent-relative constraints. Each bindable
 * property's change callback edits the visual tree: HasTitleBar moves ImageContainer between grid
 * rows, Category sets the hero image source, and TitleView, ImageView and MainText each swap one
 * child in their own container.
 */
using ObsaVik.ModelTypes;
using SollaRix.Extensions;

using MvvmCross.Platform;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SollaRix.Views
{
  public partial class LargeChiselView : BaseChiselView
  {
    public LargeChiselView ()
    {
      // Assigned before InitializeComponent so that resource lookups made while the XAML loads
      // resolve against the application-wide dictionary.
      Resources = Xamarin.Forms.Application.Current.Resources;
      // If any step throws, the remaining children are not added and the constructor still returns
      // normally.
      try
      {
        this.InitializeComponent ();
        // A function of the parent rather than a fixed number, so both hero images get the same
        // height, recomputed from the parent each layout pass.
        var heroImageHeight = this.HeroImage.GetViewHeight(this);
        // Container sits at the origin at full parent width; passing null for the height leaves
        // its height to its own measured size.
        this.Children.Add(this.Container, Constraint.RelativeToParent(parent => 0), Constraint.RelativeToParent(parent => 0), Constraint.RelativeToParent(parent =>
        {
          return parent.Width;
        }), null);

        // Added after Container and before HeroImage, so the background is layered over the
        // container and under the hero image.
        this.Children.Add(this.HeroBackgroundImage, Constraint.RelativeToParent(parent => 0), Constraint.RelativeToParent(parent => 0), Constraint.RelativeToParent(parent =>
        {
          return parent.Width;
        }), Constraint.RelativeToParent(parent => heroImageHeight(parent)));

        this.Children.Add(this.HeroImage, Constraint.RelativeToParent(parent => 0), Constraint.RelativeToParent(parent => 0), Constraint.RelativeToParent(parent =>
        {
          return parent.Width;
        }), Constraint.RelativeToParent(parent => heroImageHeight(parent)));
      }
      catch (Exception)
      {
      }
    }

    // Backbutton never shows.
    protected override ImageButton BackButton => null;

    protected override ImageButton CloseButton => this._closeButton;
    protected override Label TextLabel => this._textLabel;


    /// <summary>
    /// True puts ImageContainer in row 1 only, leaving row 0 free for the title bar; false
    /// stretches it over rows 0 and 1. The default is true and the callback runs only on a change,
    /// so until HasTitleBar is first set to false the rows set in XAML apply.
    /// </summary>
    private static void HasTitleBarChanged (BindableObject bindable, object oldValue, object newValue)
    {
      var @this = (LargeChiselView)bindable;
      var value = (bool)newValue;

      if (value) {
        Grid.SetRow (@this.ImageContainer, 1);
        Grid.SetRowSpan (@this.ImageContainer, 1);

      } else {
        Grid.SetRow (@this.ImageContainer, 0);
        Grid.SetRowSpan (@this.ImageContainer, 2);
      }
    }

    public bool HasTitleBar
    {
      get { return (bool)GetValue (HasTitleBarProperty); }
      set { SetValue (HasTitleBarProperty, value); }
    }


    /// <summary>
    /// Reads the new value back through the Category property and maps it to an image source with
    /// GetLargeChiselImageSource.
    /// </summary>
    private static void CategoryChanged (BindableObject bindable, object oldValue, object newValue)
    {
      var @this = (LargeChiselView)bindable;
      var category = @this.Category;
      @this.HeroImage.Source = category.GetLargeChiselImageSource ();
    }


    public QuestionSetCategory Category
    {
      get { return (QuestionSetCategory)GetValue (CategoryProperty); }
      set { SetValue (CategoryProperty, value); }
    }


    /// <summary>
    /// The previous view is removed before the new one is added, so only the latest assigned view
    /// from this property stays in TitleContainer; assigning null just removes the old one.
    /// ImageViewChanged and MainTextChanged follow the same pattern for their containers.
    /// </summary>
    private static void TitleViewChanged (BindableObject bindable, object oldValue, object newValue)
    {
      var @this = bindable as LargeChiselView;
      var oldView = oldValue as View;
      var newView = newValue as View;

      if (oldView != null) {
        @this.TitleContainer.Children.Remove (oldView);
      }

      if (newView != null) {
        @this.TitleContainer.Children.Add (newView);
      }
    }


    public View TitleView
    {
      get { return (View)GetValue (TitleViewProperty); }
      set { SetValue (TitleViewProperty, value); }
    }


    private static void ImageViewChanged (BindableObject bindable, object oldValue, object newValue)
    {
      var @this = bindable as LargeChiselView;
      var oldView = oldValue as View;
      var newView = newValue as View;

      if (oldView != null) {
        @this.ImageContainer.Children.Remove (oldView);
      }

      if (newView != null) {
        @this.ImageContainer.Children.Add (newView);
      }
    }


    public View ImageView
    {
      get { return (View)GetValue (ImageViewProperty); }
      set { SetValue (ImageViewProperty, value); }
    }


    private static void MainTextChanged (BindableObject bindable, object oldValue, object newValue)
    {
      var @this = bindable as LargeChiselView;
      var oldView = oldValue as View;
      var newView = newValue as View;

      if (oldView != null) {
        @this.MainTextContainer.Children.Remove (oldView);
      }

      if (newView != null) {
        @this.MainTextContainer.Children.Add (newView);
      }
    }


    public View MainText
    {
      get { return (View)GetValue (MainTextProperty); }
      set { SetValue (MainTextProperty, value); }
    }

    /// <summary>
    /// Defaults to true, so a new view starts in the title-bar layout without calling
    /// HasTitleBarChanged.
    /// </summary>
    public static readonly BindableProperty HasTitleBarProperty =
      BindableProperty.Create (
        propertyName: "HasTitleBar",
        returnType: typeof (bool),
        declaringType: typeof (LargeChiselView),
        defaultValue: true,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: HasTitleBarChanged);

    public static readonly BindableProperty CategoryProperty =
      BindableProperty.Create (
        propertyName: "Category",
        returnType: typeof (QuestionSetCategory),
        declaringType: typeof (LargeChiselView),
        defaultValue: default (QuestionSetCategory),
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: CategoryChanged);

    public static readonly BindableProperty TitleViewProperty =
      BindableProperty.Create (
        propertyName: "TitleView",
        returnType: typeof (View),
        declaringType: typeof (LargeChiselView),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: TitleViewChanged);

    public static readonly BindableProperty ImageViewProperty =
      BindableProperty.Create (
        propertyName: "ImageView",
        returnType: typeof (View),
        declaringType: typeof (LargeChiselView),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: ImageViewChanged);

    public static readonly BindableProperty MainTextProperty =
      BindableProperty.Create (
        propertyName: "MainText",
        returnType: typeof (View),
        declaringType: typeof (LargeChiselView),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: MainTextChanged);
  }
}
