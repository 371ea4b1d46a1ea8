// Stand-in for the Android.Graphics.Drawables the app sets on views: nothing is drawn on the stand-in.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable
    {
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
        }

        public void SetTileModeXY(Shader.TileMode xmode, Shader.TileMode ymode)
        {
        }
    }

    /// <summary>The layered drawable a progress bar draws itself with.</summary>
    public class LayerDrawable : Drawable
    {
    }
}
