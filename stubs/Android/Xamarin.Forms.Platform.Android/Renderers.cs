// Stand-in for the renderer side of Xamarin.Forms.Platform.Android: the Platform that creates the exported renderers
// of shown pages' elements, the renderer bases the app's renderers derive from (ViewRenderer, EntryRenderer,
// ProgressBarRenderer), the image source handlers (reading the app's Resources/drawable), ToAndroid, and
// Forms.ViewInitialized. A renderer is itself the native view of its element.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms.Internals;
using AColor = Android.Graphics.Color;
using AProgressBar = Android.Widget.ProgressBar;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    public static partial class Forms
    {
        /// <summary>Raised for each element that gets its renderer, with the renderer's native view.</summary>
        public static event EventHandler<ViewInitializedEventArgs> ViewInitialized;

        internal static void SendViewInitialized(VisualElement self, AView nativeView) =>
            ViewInitialized?.Invoke(self, new ViewInitializedEventArgs { View = self, NativeView = nativeView });
    }

    public class ViewInitializedEventArgs : EventArgs
    {
        public VisualElement View { get; internal set; }

        public AView NativeView { get; internal set; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement newElement)
        {
            NewElement = newElement;
        }

        public TElement NewElement { get; private set; }
    }

    /// <summary>What the platform knows of a renderer: its element, its native view, and how to give it an element.</summary>
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    /// <summary>
    /// What Android's Forms platform does for the pages it shows: the application's main page, pages pushed in it,
    /// modals, and elements added to them later. Each element is backed by the platform (so Forms lays it out), and
    /// one with an exported renderer gets it, once, made with the activity as its context and given the element.
    /// </summary>
    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> s_renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static VisualElement s_focused;

        static IVisualElementRenderer GetRenderer(VisualElement bindable) =>
            s_renderers.TryGetValue(bindable, out var renderer) ? renderer : null;

        internal static void Attach(Application application)
        {
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(application.MainPage);
            };
            application.ModalPushed += (sender, e) => Show(e.Modal);
            // Each descendant added is reported on its own.
            application.DescendantAdded += (sender, e) => Render(e.Element);
        }

        static void Show(Element element)
        {
            Render(element);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Show(child);
        }

        static void Render(Element element)
        {
            var visual = element as VisualElement;
            if (visual == null || GetRenderer(visual) != null)
                return;
            visual.IsPlatformEnabled = true;
            visual.FocusChangeRequested -= OnFocusChangeRequested;
            visual.FocusChangeRequested += OnFocusChangeRequested;
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(visual, Forms.Context);
            if (renderer == null)
                return;
            s_renderers.Add(visual, renderer);
            renderer.SetElement(visual);
        }

        /// <summary>As Android's window does: one view has the focus; Focus moves it there (the one that had it loses it), Unfocus clears it.</summary>
        static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            var visual = (VisualElement)sender;
            if (e.Focus && s_focused != visual)
                s_focused?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            if (e.Focus || s_focused == visual)
                s_focused = e.Focus ? visual : null;
            visual.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
            e.Result = true;
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer
        where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ViewRenderer(Context) instead.")]
        protected ViewRenderer() : this(Forms.Context)
        {
        }

        public TNativeView Control { get; private set; }

        public TView Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => this;

        /// <summary>Follows the element's property changes and tells the renderer of the change, then announces the element.</summary>
        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = (TView)element;
            if (Element != null)
                Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(Element));
            if (Element != null)
                Forms.SendViewInitialized(Element, (AView)Control ?? this);
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    /// <summary>An entry backed by an edit text.</summary>
    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use EntryRenderer(Context) instead.")]
        public EntryRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new FormsEditText(Context));
        }
    }

    /// <summary>An Android progress bar (0 to 10000) showing the element's progress.</summary>
    public class ProgressBarRenderer : ViewRenderer<ProgressBar, AProgressBar>
    {
        public ProgressBarRenderer(Context context) : base(context)
        {
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ProgressBarRenderer(Context) instead.")]
        public ProgressBarRenderer()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ProgressBar> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new AProgressBar(Context));
            Control.Progress = (int)(Element.Progress * 10000);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == ProgressBar.ProgressProperty.PropertyName)
                Control.Progress = (int)(Element.Progress * 10000);
        }
    }

    public interface IImageSourceHandler : IRegisterable
    {
        Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken));
    }

    /// <summary>A file image is the drawable of that name (any extension) in the app's Resources/drawable; null when there is none.</summary>
    public sealed class FileImageSourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            var file = ((FileImageSource)imagesource).File;
            var folder = Path.Combine(global::Android.App.Application.AppFolder, "Resources", "drawable");
            var name = Path.GetFileNameWithoutExtension(file).ToLowerInvariant();
            var path = Directory.Exists(folder) ? Directory.EnumerateFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).ToLowerInvariant() == name) : null;
            return path != null ? new Bitmap(await File.ReadAllBytesAsync(path, cancelationToken)) : null;
        }
    }

    public sealed class StreamImagesourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            var streamsource = imagesource as StreamImageSource;
            if (streamsource?.Stream == null)
                return null;
            using (var stream = await ((IStreamImageSource)streamsource).GetStreamAsync(cancelationToken))
                return stream != null ? await ReadBitmapAsync(stream, cancelationToken) : null;
        }

        internal static async Task<Bitmap> ReadBitmapAsync(Stream stream, CancellationToken cancelationToken)
        {
            var data = new MemoryStream();
            await stream.CopyToAsync(data, cancelationToken);
            return new Bitmap(data.ToArray());
        }
    }

    /// <summary>A uri image, downloaded through the platform services.</summary>
    public sealed class ImageLoaderSourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
        {
            var uri = (imagesource as UriImageSource)?.Uri;
            if (uri == null)
                return null;
            using (var stream = await Device.PlatformServices.GetStreamAsync(uri, cancelationToken))
                return await StreamImagesourceHandler.ReadBitmapAsync(stream, cancelationToken);
        }
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            new AColor((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
    }
}
