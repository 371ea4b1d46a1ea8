// Stand-in for the Android.Graphics.Drawables the app sets on views: they keep what they are told to draw.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable
    {
        public Color? FilterColor { get; private set; }

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => FilterColor = color;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        /// <summary>Nothing is painted on the stand-in, so the tiling is not kept.</summary>
        public void SetTileModeXY(Shader.TileMode xmode, Shader.TileMode ymode)
        {
        }
    }

    /// <summary>The layered drawable a progress bar draws itself with.</summary>
    public class LayerDrawable : Drawable
    {
    }
}
