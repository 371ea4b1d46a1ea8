/*
 * Extends the Xamarin.Forms Image with a MaximumAnimationTime value that is stored as a bindable
 * property, so it can be bound.
 */
using System;
using Xamarin.Forms;

namespace GifImageView.FormsPlugin.Abstractions
{
  public class GifImageViewControl : Image
  {
    public GifImageViewControl()
    {
    }

    public TimeSpan MaximumAnimationTime {
      get { return (TimeSpan)GetValue(MaximumAnimationTimeProperty); }
      set {SetValue(MaximumAnimationTimeProperty, value);}
    }

    /// <summary>
    /// Unless a value is set, reads return TimeSpan.MinValue.
    /// </summary>
    public static readonly BindableProperty MaximumAnimationTimeProperty =
      BindableProperty.Create(
        "MaximumAnimationTime",
        typeof(TimeSpan),
        typeof(GifImageViewControl), TimeSpan.MinValue);


  }
}
