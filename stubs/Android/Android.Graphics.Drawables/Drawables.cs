// Stand-in for the Android.Graphics.Drawables the app sets on views: they keep what they are told to draw.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable
    {
        public Color? FilterColor { get; private set; }
        public PorterDuff.Mode FilterMode { get; private set; }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            FilterColor = color;
            FilterMode = mode;
        }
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
        public Shader.TileMode TileModeX { get; private set; }
        public Shader.TileMode TileModeY { get; private set; }

        public void SetTileModeXY(Shader.TileMode xmode, Shader.TileMode ymode)
        {
            TileModeX = xmode;
            TileModeY = ymode;
        }
    }

    /// <summary>The layered drawable a progress bar draws itself with.</summary>
    public class LayerDrawable : Drawable
    {
    }
}
